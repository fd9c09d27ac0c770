using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Behavior of the Magic bean used for going to the secret location
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MagicBean : DynamicBehaviour 
{
	public Transform Root;
	public float GrowSpeed;
	public AudioClip GrowSound;
	public Collider GroundCollider;
	
	/// <summary>
	/// Total of bone hierarchy of the magic bean
	/// </summary>
	public int HierarchyCount = 16;
	/// <summary>
	/// The offset of each child hierarchy
	/// </summary>
	public float ChildOffset = -0.512f;

	private Transform[] _ChildHierarchy;
	private int _GrowingIndex;
	private AudioSource _Audio;
	
	/// <summary>
	/// Reset all the bone's of magic bean
	/// </summary>
	private void ResetChilds()
	{
		for (int i=0; i<HierarchyCount; i++)
		{
			// Collapses every bone onto its parent's origin.
			_ChildHierarchy[i].localPosition = Vector3.zero;
		}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		_Audio = GetComponent<AudioSource> ();
		_ChildHierarchy = new Transform[HierarchyCount];
		_ChildHierarchy[0] = Root.GetChild(0);
		for (int i=1; i<HierarchyCount; i++) 
		{
			_ChildHierarchy[i] = _ChildHierarchy[i-1].GetChild(0);
		}
		ResetChilds ();
	}
	
	/// <summary>
	/// Start growing
	/// </summary>
	public void Grow()
	{
		ResetChilds ();
		// Growth starts at the deepest bone and works back toward the root.
		_GrowingIndex = HierarchyCount - 1;
		enabled = true;
		if (GrowSound != null) {
			Global.Instance.PlayOneShot(_Audio, GrowSound, Skill.Framework.Audio.SoundCategory.FX);
		}
	}
	
	protected override void Update ()
	{
		if (Global.IsGamePaused) {
			return;
		}
		if (_GrowingIndex >= 0) 
		{
			// Each frame gets GrowSpeed * deltaTime of growth. Whatever is left after finishing
			// one bone carries on into the next.
			float deltaGrow = GrowSpeed * Time.deltaTime;
			// The loop ends when the frame's budget is used up (Grow returns -1) or all bones are
			// done.
			while (_GrowingIndex >= 0 && deltaGrow > 0) 
			{
				deltaGrow = Grow(_GrowingIndex, deltaGrow);
				if (deltaGrow > 0) {
					_GrowingIndex--;
				}
			}
		} 
		else 
		{
			// The component switches off on the frame after the last bone finishes.
			enabled = false;
		}

		base.Update ();
	}
	
	/// <summary>
	/// Grow a bone for the specific index
	/// </summary>
	/// <returns>The remaining growing time on the current timeframe</returns>
	private float Grow(int index, float deltaGrow)
	{
		// A return of -1 means the bone is unfinished and the whole budget was used.
		float remaining = -1;
		Vector3 pos = _ChildHierarchy[index].localPosition;
		
		pos.x -= deltaGrow;
		// Example: ChildOffset -0.512, x -0.5 and delta 0.1 give -0.6, so 0.088 is returned and x
		// is clamped to -0.512. Landing exactly on the offset returns 0, which ends the frame, and
		// the bone is passed on next frame.
		if (pos.x <= ChildOffset) {
			remaining = ChildOffset - pos.x;
			pos.x = ChildOffset;
		}
		_ChildHierarchy[index].localPosition = pos;
		return remaining;
	}
}
