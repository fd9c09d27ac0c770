namespace Skill.Framework.AI
{
    /// <summary>
    /// Parameters given with a behavior when it is added to a composite.
    /// </summary>
    public class BehaviorParameterCollection
    {
        private readonly BehaviorParameter[] _Parameters;

        public BehaviorParameterCollection(params BehaviorParameter[] parameters)
        {
            _Parameters = parameters != null ? parameters : new BehaviorParameter[0];
        }

        /// <summary>
        /// Value of the parameter of that name, or null when there is none.
        /// </summary>
        public object GetValue(string name)
        {
            foreach (var p in _Parameters)
            {
                if (p != null && p.Name == name)
                    return p.Value;
            }
            return null;
        }
    }
}
