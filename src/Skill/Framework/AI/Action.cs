namespace Skill.Framework.AI
{
    /// <summary>
    /// Work of an Action: returns Running while it needs more updates.
    /// </summary>
    public delegate BehaviorResult ActionHandler(object sender, BehaviorParameterCollection parameters);

    /// <summary>
    /// A leaf that runs a handler.
    /// </summary>
    public class Action : Behavior
    {
        private readonly ActionHandler _Handler;

        public Action(string name, ActionHandler handler) : base(name)
        {
            _Handler = handler;
        }

        /// <summary>
        /// True while a run of this action is in progress: false on the first execution of a run,
        /// true on the executions that resume it after it answered Running.
        /// </summary>
        public bool IsBegined { get; private set; }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            BehaviorResult result = _Handler != null ? _Handler(this, parameters) : BehaviorResult.Success;
            IsBegined = result == BehaviorResult.Running;
            return result;
        }

        internal override void ResetBehavior()
        {
            IsBegined = false;
        }
    }
}
