namespace Skill.Framework.AI
{
    /// <summary>
    /// Runs its children one after another: a child that is running is resumed on the next update,
    /// a failing child fails the sequence, and the sequence succeeds when the last child does.
    /// </summary>
    public class SequenceSelector : Composite
    {
        private int _Index;

        public SequenceSelector(string name) : base(name) { }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            for (; _Index < Count; _Index++)
            {
                BehaviorResult result = ExecuteChild(_Index, tree);
                if (result == BehaviorResult.Running)
                    return BehaviorResult.Running;
                if (result == BehaviorResult.Failure)
                {
                    _Index = 0;
                    return BehaviorResult.Failure;
                }
            }
            _Index = 0;
            return BehaviorResult.Success;
        }

        internal override void ResetBehavior()
        {
            ResetChild(_Index);
            _Index = 0;
        }
    }
}
