using UnityEngine;
using Skill.Framework;

/// <summary>
/// Corpo do player.
/// </summary>
public class PlayerBody : MonoBehaviour
{
    #region -- Properties --
	   
	/// <summary>
	/// Animator do Player.
	/// </summary>
	public PlayerAnimator Animator { get; private set; }


	/// <summary>
	/// SkinedMesh do player.
	/// </summary>
	public SkinnedMeshRenderer SkinnedMesh { get; private set; }

	/// <summary>
	/// Efeito de piscar na mesh.
	/// </summary>
	public BlinkRenderer Blink { get; private set; }
	
	#endregion
	
	#region -- Methods --

	/// <summary>
	/// Inicia as propriedades.
	/// </summary>
	void Awake()
	{
		// Components are cached once on Awake; they must be on this object, or for the mesh on a
		// child, before it wakes.
		this.Animator = this.GetComponent<PlayerAnimator>();
		this .SkinnedMesh = this.GetComponentInChildren<SkinnedMeshRenderer>();
		this.Blink = this.GetComponent<BlinkRenderer>();
	}

	/// <summary>
	/// Ativa ou desativa a mesh.
	/// </summary>
	/// <param name="enable">Ativa ou desativa.</param>
	public void SetEnable(bool enable)
	{
		this.SkinnedMesh.enabled = enable;
	}
	
	/// <summary>
	/// Atirar.
	/// </summary>
	void Fire()
	{
		Player.Instance.Fire();
	}
	
	/// <summary>
	/// Connecta ao FootStep da animação.
	/// </summary>
	public void FootStep()
	{
		// No footstep plays while the mesh is hidden through SetEnable.
		if (this.SkinnedMesh.enabled)
		{
			PlayerSounds.PlayFootStep();
		}
	}

	#endregion
}
