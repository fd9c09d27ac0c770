namespace Skill.Framework.AI
{
    /// <summary>
    /// Condition of a Decorator.
    /// </summary>
    public delegate bool DecoratorHandler(object sender, BehaviorParameterCollection parameters);

    /// <summary>
    /// Runs its child only while its condition holds. When the condition does not hold it fails,
    /// or succeeds without running the child when NeverFail is set.
    /// </summary>
    public class Decorator : Behavior
    {
        private readonly DecoratorHandler _Handler;
        private Behavior _Child;

        public Decorator(string name, DecoratorHandler handler) : base(name)
        {
            _Handler = handler;
            NeverFail = true;
        }

        /// <summary>
        /// Succeed instead of failing when the condition does not hold (default true).
        /// </summary>
        public bool NeverFail { get; set; }

        public void SetChild(Behavior child)
        {
            _Child = child;
        }

        internal override BehaviorResult Execute(BehaviorTree tree, BehaviorParameterCollection parameters)
        {
            bool pass = _Handler == null || _Handler(this, parameters);
            if (!pass)
            {
                if (_Child != null)
                    _Child.ResetBehavior();
                return NeverFail ? BehaviorResult.Success : BehaviorResult.Failure;
            }
            if (_Child == null)
                return BehaviorResult.Success;
            return _Child.Execute(tree, null);
        }

        internal override void ResetBehavior()
        {
            if (_Child != null)
                _Child.ResetBehavior();
        }
    }
}
