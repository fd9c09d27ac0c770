using UnityEngine;
using Skill.Framework;

/// <summary>
/// Animator do player.
/// </summary>
public class PlayerAnimator : AnimatorManager
{
	#region -- Parameters --

	/// <summary>
	/// Pular.
	/// </summary>
	public IntegerParameter Jump { get; private set; }
	
	/// <summary>
	/// Velocidade.
	/// </summary>
	public FloatParameter Speed { get; private set; }

	/// <summary>
	/// Angulo do ultimo frame e o atual.
	/// </summary>
	public FloatParameter DeltaAngle { get; private set; }
	
	/// <summary>
	/// Direção. -1 é esquerda e 1 é direita.
	/// </summary>
	public FloatParameter Direction { get; private set; }
	
	/// <summary>
	/// Está Agachado.
	/// </summary>
	public BooleanParameter Crouch { get; private set; }
	
	/// <summary>
	/// Está no chão.
	/// </summary>
	public BooleanParameter IsGround { get; private set; }

	/// <summary>
	/// Morreu.
	/// </summary>
	public TriggerParameter IsDead { get; private set; }

	/// <summary>
	/// Atirar.
	/// </summary>
	public TriggerParameter Fire { get; private set; }
	
	/// <summary>
	/// Pegar a bandeira.
	/// </summary>
	public TriggerParameter GetFlag { get; private set; }	
	
	/// <summary>
	/// Abaixou a bandeira.
	/// </summary>
	public BooleanParameter FlagDown { get; private set; }	

	/// <summary>
	/// Está nadando.
	/// </summary>
	public BooleanParameter Swim { get; private set; }		

	/// <summary>
	/// Estado do agachar.
	/// </summary>
	public AnimatorStateGroup CrouchState { get; private set; }

	/// <summary>
	/// Dash.
	/// </summary>
	public AnimatorStateGroup Dash { get; private set; }

	/// <summary>
	/// Frear.
	/// </summary>
	public AnimatorStateGroup TurnState { get; private set; }

	/// <summary>
	/// Está escalando.
	/// </summary>
	public BooleanParameter Climb { get; private set; }
	
	/// <summary>
	/// Id do pipe.
	/// </summary>
	public IntegerParameter Pipe { get; private set; }

	
	#endregion		

	#region -- Methods --

	/// <summary>
	/// Inicializa as propriedades.
	/// </summary>
	protected override void CreateParameters()
	{
		// Runs the base setup first so parameters it creates exist before the player's own are
		// added.
		base.CreateParameters();

		// Each name string must match a parameter in the Animator Controller exactly, including
		// case, or the wrapper points at nothing.
		this.Jump = this.CreateIntegerParameter("Jump");
		this.Speed = this.CreateFloatParameter("Speed");
		this.DeltaAngle = this.CreateFloatParameter("DeltaAngle");
		this.Direction = this.CreateFloatParameter("Direction");		
		this.Crouch = this.CreateBooleanParameter("Crouch");
		this.IsGround = this.CreateBooleanParameter("IsGround");
		// Trigger parameters reset after the transition that consumes them, so death, fire and
		// flag grab are one-shot events rather than held states.
		this.IsDead = this.CreateTriggerParameter("IsDead");
		this.Fire = this.CreateTriggerParameter("Fire");
		this.GetFlag = this.CreateTriggerParameter("GetFlag");
		this.FlagDown = this.CreateBooleanParameter("FlagDown");
		this.Swim = this.CreateBooleanParameter("Swim");
		this.Climb = this.CreateBooleanParameter("Climb");
		// Holds which pipe the player is using as an integer id, so the controller can branch per
		// pipe.
		this.Pipe = this.CreateIntegerParameter("Pipe");
	}
	
	/// <summary>
	/// Inicializa STATES.
	/// </summary>
	protected override void CreateStates()
	{
		base.CreateStates();

		#region -- CrouchState --

		// Every group sits on layer 0, the same layer as the base movement states.
		this.CrouchState = this.CreateStateGroup("CrouchState", 0);
		
		this.CrouchState.AddState("Crouch");

		#endregion

		#region -- Dash --

		// The group name is "DashState" while the property is Dash; the string, not the property
		// name, must match the controller.
		this.Dash = this.CreateStateGroup("DashState", 0);
		
		this.Dash.AddState("Dash");

		#endregion

		#region -- Run --
		
		// Turning states live in this group so code can tell whether any turn or turn-end clip is
		// playing on layer 0.
		this.TurnState = this.CreateStateGroup("TurnState", 0);

		this.TurnState.AddState("TurnLeft");
		this.TurnState.AddState("TurnEndLeft");

		this.TurnState.AddState("TurnRight");
		this.TurnState.AddState("TurnEndRight");

		#endregion
	}
	
	#endregion
}
