/*
 * On collision with the player, calls OnDamage and then ignores further collisions until the
 * Interval timer is over; only the first contact is checked.
 */
using Skill.Framework;
using UnityEngine;

public class DamageOnCollid : MonoBehaviour
{

	private TimeWatch _IntervalTW;

	public float Interval = 1f;

	private void OnCollisionEnter(Collision collision)
	{
		if (!_IntervalTW.IsOver)
		{
			return;
		}

		if (collision.contacts[0].otherCollider.gameObject == Player.Instance.gameObject)
		{
			Player.Instance.OnDamage();
			_IntervalTW.Begin(Interval);
		}
	}
}
