using System.Collections.Generic;

namespace Skill.Framework.AI
{
    /// <summary>
    /// A behavior with ordered children, each added with its own parameters.
    /// </summary>
    public abstract class Composite : Behavior
    {
        private readonly List<Behavior> _Children = new List<Behavior>();
        private readonly List<BehaviorParameterCollection> _Parameters = new List<BehaviorParameterCollection>();

        protected Composite(string name) : base(name) { }

        public void Add(Behavior child)
        {
            Add(child, null);
        }

        public void Add(Behavior child, BehaviorParameterCollection parameters)
        {
            _Children.Add(child);
            _Parameters.Add(parameters);
        }

        protected int Count { get { return _Children.Count; } }

        /// <summary>
        /// Run the child at index with the parameters it was added with.
        /// </summary>
        protected BehaviorResult ExecuteChild(int index, BehaviorTree tree)
        {
            return _Children[index].Execute(tree, _Parameters[index]);
        }

        protected void ResetChild(int index)
        {
            if (index >= 0 && index < _Children.Count)
                _Children[index].ResetBehavior();
        }

        protected Behavior GetChild(int index)
        {
            return _Children[index];
        }
    }
}
