namespace Skill.Framework.AI
{
    /// <summary>
    /// A named value given to a behavior by its parent.
    /// </summary>
    public class BehaviorParameter
    {
        public BehaviorParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }
}
