namespace Skill.Framework.AI
{
    /// <summary>
    /// Succeeds and moves the tree to another state, from its next update on.
    /// </summary>
    public class ChangeState : Behavior
    {
        public ChangeState(string name, string destinationState) : base(name)
        {
            DestinationState = destinationState;
        }

        public string DestinationState { get; private set; }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            tree.ChangeState(DestinationState);
            return BehaviorResult.Success;
        }
    }
}
