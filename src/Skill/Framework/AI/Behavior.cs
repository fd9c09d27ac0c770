namespace Skill.Framework.AI
{
    /// <summary>
    /// A node of a behavior tree.
    /// </summary>
    public abstract class Behavior
    {
        protected Behavior(string name)
        {
            Name = name;
            Weight = 1;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Chance of this behavior among the children of a RandomSelector, relative to the others.
        /// </summary>
        public float Weight { get; set; }

        /// <summary>
        /// Run the behavior once.
        /// </summary>
        /// <param name="tree">tree that runs it</param>
        /// <param name="parameters">parameters given with this behavior to its parent (may be null)</param>
        internal abstract BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters);

        /// <summary>
        /// Forget a run that was left unfinished, so the next execution starts over.
        /// </summary>
        internal virtual void ResetBehavior() { }

        public override string ToString() { return Name; }
    }
}
