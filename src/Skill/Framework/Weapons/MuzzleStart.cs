/*
 * Shows a muzzle effect object for a limited time each time its Weapon starts firing. Awake hides
 * the object, and the weapon's FireStarted event shows it again. Each enable starts a LifeTime
 * timer and spawns the Particle prefab at the weapon's selected projectile index. Update hides the
 * object once the timer runs out.
 */
namespace Skill.Framework.Weapons {

	using UnityEngine;
	using Skill.Framework.Managers;

	public class MuzzleStart : DynamicBehaviour {

		public Weapon Weapon;
		public GameObject[] Particle;
		public float LifeTime = 1f;

		private TimeWatch _LifeTimeTW;

		#region Methods

		protected override void Awake() {
			base.Awake();
			gameObject.SetActive(false);
		}

		protected override void OnEnable() {
			base.OnEnable();
			_LifeTimeTW.Begin(LifeTime, Weapon.IgnoreTimeScale);

			// spawn in the new position
			if (Particle != null && Particle.Length > Weapon.SelectedProjectileIndex) {
				CacheManager.Spawn(Particle[Weapon.SelectedProjectileIndex], transform.position, transform.rotation);
			}

		}

		protected override void Update() {
			if (_LifeTimeTW.IsEnabledAndOver) {
				_LifeTimeTW.End();
				gameObject.SetActive(false);
			}
			base.Update();
		}

		protected override void HookEvents() {
			base.HookEvents();
			if (Weapon != null) {
				Weapon.FireStarted += Weapon_FireStarted;
			}
		}

		protected override void UnhookEvents() {
			base.UnhookEvents();
			if (Weapon != null) {
				Weapon.FireStarted -= Weapon_FireStarted;
			}
		}

		#endregion Methods

		#region Events

		void Weapon_FireStarted() {
			gameObject.SetActive(true);
		}

		#endregion Events

	}

}
