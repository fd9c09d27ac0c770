namespace Skill.Framework.AI
{
    /// <summary>
    /// A state of a behavior tree: its children are tried in order of priority on each update, and
    /// the first one that does not fail is the result. A child that was running is dropped (reset)
    /// when one before it takes over.
    /// </summary>
    public class BehaviorTreeState : Composite
    {
        private int _Running = -1;

        public BehaviorTreeState(string name) : base(name) { }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            for (int i = 0; i < Count; i++)
            {
                BehaviorResult result = ExecuteChild(i, tree);
                if (result != BehaviorResult.Failure)
                {
                    if (_Running != i)
                        ResetChild(_Running);
                    _Running = result == BehaviorResult.Running ? i : -1;
                    return result;
                }
                if (_Running == i)
                    _Running = -1;
            }
            ResetChild(_Running);
            _Running = -1;
            return BehaviorResult.Failure;
        }

        internal override void ResetBehavior()
        {
            ResetChild(_Running);
            _Running = -1;
        }
    }
}
