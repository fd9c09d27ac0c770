/*
 * Turns a moving object to face the way it has travelled, sampling its position at most once per
 * UpdateInterval and aiming along the change since the previous sample.
 */
namespace Skill.Framework.Weapons {

	using UnityEngine;

	public class BulletDirection : MonoBehaviour {

		public Bullet Bullet;
		public float UpdateInterval = 0.1f;

		private Vector3 _PrePosition;

		private TimeWatch _IntervalTW;

		#region Methods

		void OnEnable() {
			_PrePosition = transform.position;
			// _PrePosition holds the position at enable, so the first turn uses the movement made
			// since then.
			_IntervalTW.Begin(0.01f);
		}

		void Update() {
			if (Bullet != null && !Bullet.IsDestroyed &&_IntervalTW.IsEnabledAndOver) {
				_IntervalTW.Begin(UpdateInterval, Bullet.RealTime);

				var pos = transform.position;
				var dir = pos - _PrePosition;
				_PrePosition = pos;

				// A zero step is skipped, since LookRotation needs a non-zero direction.
				if (dir.x != 0 || dir.y != 0 || dir.z != 0) {
					transform.rotation = Quaternion.LookRotation(dir);
				}
			}
		}

		#endregion Methods

	}

}
