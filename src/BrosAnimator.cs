/// <summary>
/// Declares typed handles for this animator's parameters and state groups. It fills them by
/// overriding the two creation hooks of Skill.Framework.AnimatorManager, and each override calls
/// the base version before adding its own entries. Afterwards, other code reads Jump, Dead, Throw,
/// Speed, IsGrounded and the three state groups as properties.
/// </summary>
public class BrosAnimator : Skill.Framework.AnimatorManager
{
    public Skill.Framework.AnimatorManager.IntegerParameter Jump { get; private set; }
    public Skill.Framework.AnimatorManager.TriggerParameter Dead { get; private set; }
    public Skill.Framework.AnimatorManager.TriggerParameter Throw { get; private set; }
    public Skill.Framework.AnimatorManager.FloatParameter Speed { get; private set; }
    public Skill.Framework.AnimatorManager.BooleanParameter IsGrounded { get; private set; }
    public Skill.Framework.AnimatorManager.AnimatorStateGroup ThrowState { get; private set; }
    public Skill.Framework.AnimatorManager.AnimatorStateGroup JumpState { get; private set; }
    public Skill.Framework.AnimatorManager.AnimatorStateGroup WalkState { get; private set; }
    /// <summary>
    /// Each property is set from the Create call whose string matches its own name. Because the
    /// setters are private, they stay null until this method has run.
    /// </summary>
    protected override void CreateParameters()
    {
        base.CreateParameters();
        this.Jump = this.CreateIntegerParameter("Jump");
        this.Dead = this.CreateTriggerParameter("Dead");
        this.Throw = this.CreateTriggerParameter("Throw");
        this.Speed = this.CreateFloatParameter("Speed");
        this.IsGrounded = this.CreateBooleanParameter("IsGrounded");
    }
    protected override void CreateStates()
    {
        base.CreateStates();
        // All three groups pass 0 as their second argument. Each group then gets its states from
        // the AddState calls that follow it.
        this.ThrowState = this.CreateStateGroup("ThrowState", 0);
        this.ThrowState.AddState("Throw");
        this.WalkState = this.CreateStateGroup("WalkState", 0);
        this.WalkState.AddState("Walk");
        this.WalkState.AddState("Walk_Back");
        // JumpState brings Jump_st, Jump_md and Jump_ed under one group, as WalkState does with
        // Walk and Walk_Back.
        this.JumpState = this.CreateStateGroup("JumpState", 0);
        this.JumpState.AddState("Jump_st");
        this.JumpState.AddState("Jump_md");
        this.JumpState.AddState("Jump_ed");
    }
}
