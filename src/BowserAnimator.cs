using Skill.Framework;

/// <summary>
/// Bowser animator.
/// Controls bowsers sprite animations
/// </summary>
public class BowserAnimator : AnimatorManager
{
	/// <summary>
	/// ========  P A R A M E T E R S  ======== 
	/// </summary>

	public FloatParameter Height { get; private set; }
	public FloatParameter JumpSpeed { get; private set; } // speed of jumping animation

	public IntegerParameter Walk { get; private set; }    // 1 f, 2 b
	public IntegerParameter Fire { get; private set; }    // 0, 1 fire, 2 jumpAndFire
	public TriggerParameter Jump { get; private set; }    // jump animation
	public IntegerParameter Dead { get; private set; }

	/// <summary>
	///  ========  S T A T E S  ======== 
	/// </summary>

	public AnimatorStateGroup FireState { get; private set; }   
	public AnimatorStateGroup WalkState { get; private set; }
	public AnimatorStateGroup JumpState { get; private set; }
	public AnimatorStateGroup JumpInAirState { get; private set; }

	/// <summary>
	/// Creates animation parameters control parameters.
	/// </summary>
	protected override void CreateParameters()
	{
		base.CreateParameters();

		this.Walk = CreateIntegerParameter("Walk");
		this.Height = CreateFloatParameter("Height");
		this.Fire = CreateIntegerParameter("Fire");
		this.Jump = CreateTriggerParameter("Jump");
		this.Dead = CreateIntegerParameter("Dead");
		this.JumpSpeed = CreateFloatParameter("JumpSpeed");
	}

	/// <summary>
	/// Creates animation state controls. also adds state callback listners.
	/// </summary>
	protected override void CreateStates()
	{
		base.CreateStates();

		// Every group uses layer 0, so these states share one layer.
		this.FireState = CreateStateGroup("Firing", 0);
		this.FireState.AddState("Fire");
		this.FireState.AddState("JumpAndFire");

		this.WalkState = CreateStateGroup("WalkState", 0);
		this.WalkState.AddState("WalkF");
		this.WalkState.AddState("WalkB");

		this.JumpState = CreateStateGroup("Jumping", 0);
		this.JumpState.AddState("JumpStart");
		this.JumpState.AddState("Jump");
		this.JumpState.AddState("JumpEnd");


		// Jump is also in the Jumping group, so both groups are relevant while it plays; JumpInAir
		// singles out the airborne part.
		this.JumpInAirState = CreateStateGroup("JumpInAir", 0);
		this.JumpInAirState.AddState("Jump");

		// Only the fire and walk groups get callbacks; jump uses a trigger parameter instead.
		this.FireState.BecameRelevant += Firing_BecameRelevantNoTransition;
		this.WalkState.BecameRelevant += Walk_BecameRelevantNoTransition;
	}

	/// <summary>
	/// Reset walk animation when we start walking
	/// </summary>
	void Walk_BecameRelevantNoTransition (object sender, System.EventArgs e)
	{
		// Walk is cleared as soon as a walk state starts, so each walk direction must be set again
		// to walk again.
		this.Walk.Value = 0;
	}

	/// <summary>
	/// Reset fire anim
	/// </summary>
	void Firing_BecameRelevantNoTransition (object sender, System.EventArgs e)
	{
		// Clearing Fire as soon as a firing state starts makes the request fire once; left at 1 or
		// 2 it would fire again after the animation ends.
		this.Fire.Value = 0;
	}

	/// <summary>
	/// Returns if firing animation is progress.
	/// </summary>
	public bool IsFiring
	{
		get{
			return this.FireState.IsRelevant;
		}
	}
}
