namespace Skill.Framework.AI
{
    /// <summary>
    /// Result of one execution of a behavior.
    /// </summary>
    public enum BehaviorResult
    {
        /// <summary>
        /// The behavior could not run or did not reach its goal
        /// </summary>
        Failure,
        /// <summary>
        /// The behavior is done
        /// </summary>
        Success,
        /// <summary>
        /// The behavior needs more updates; it is resumed on the next update
        /// </summary>
        Running
    }
}
