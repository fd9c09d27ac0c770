using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine;

public class BridgeKey : DynamicBehaviour
{

	public float Size = 0.5f;

	public GameObject Lamp;

	private bool _Acted;

	private TopBottom _TopBottom;

	private Collider _Collider;

	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		// This runs once. It plays the end cutscene, hides Lamp, disables the collider and then
		// disables this component.
		if (!_Acted && IsPlayerOn())
		{
			if (EndCastleCutscene.Instance != null)
			{
				EndCastleCutscene.Instance.Play();
			}
			if (Lamp != null)
			{
				Lamp.SetActive(false);
			}
			if (_Collider != null)
			{
				_Collider.enabled = false;
			}
			_Acted = true;
			enabled = false;
		}

		base.Update();
	}

	protected override void GetReferences()
	{
		base.GetReferences();
		_TopBottom = GetComponent<TopBottom>();
		_Collider = GetComponent<Collider>();
	}

	/// <summary>
	/// The player counts as on the key only if grounded, within Size of the key in x, and less than
	/// 1 unit from the height of TopBottom.Top. A TopBottom component is required.
	/// </summary>
	private bool IsPlayerOn()
	{
		if (Player.Instance != null && Player.Instance.IsGrounded)
		{
			Vector3 playerPos = Player.Instance.transform.position;
			Vector3 objPos = transform.position;
			objPos.y = _TopBottom.Top.position.y;

			if (playerPos.x >= objPos.x - Size && playerPos.x <= objPos.x + Size)
			{
				float y = Mathf.Abs(playerPos.y - objPos.y);
				return y < 1;
			}
		}
		return false;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Vector3 o = transform.position;
		// The gizmo shows the horizontal range, plus or minus Size, used by IsPlayerOn.
		o.y += 0.5f;

		Vector3 p1 = o;
		p1.x -= Size;
		Vector3 p2 = o;
		p2.x += Size;
		Gizmos.DrawLine(p1, p2);

		Gizmos.DrawLine(p1, p1 + new Vector3(0, 0.5f, 0));
		Gizmos.DrawLine(p2, p2 + new Vector3(0, 0.5f, 0));
	}

}
