/*
 * Moves a bullet in a straight line and detects hits by raycasting over each frame's step, so a
 * fast bullet does not pass through colliders between frames. While the game is paused or the
 * bullet is dead, nothing happens. On a hit, any EventManager on the struck collider is notified,
 * and the bullet then dies.
 */
using UnityEngine;

namespace Skill.Framework.Weapons
{
    public class RaycastBullet : StraightLineBullet
    {
        RaycastHit _Hit;
        Ray _Ray = new Ray();

        protected   override void Update()
        {
            if (Global.IsGamePaused)
                return;

            if (!IsDead)
            {
                // The position is captured before base.Update moves the bullet, so the ray covers
                // exactly this frame's movement.
                var pos = transform.position;

                base.Update();

                _Ray.direction = Direction;
                _Ray.origin = pos;


                float dst = Vector3.Distance(transform.position, pos);

                // A step of zero length is skipped, so a bullet that did not move casts no ray.
                if (dst > Mathf.Epsilon &&
                    Physics.Raycast(_Ray, out _Hit, dst, LayerMask))
                {
                    var eventManager = _Hit.collider.GetComponent<EventManager>();
                    if (eventManager != null)
                    {
                        // Converts the hit distance from this step to the whole flight, for
                        // example 50 - (2 - 0.5) = 48.5 when TravelledDistance is 50, the step is
                        // 2 and the hit is at 0.5.
                        _Hit.distance = TravelledDistance - (dst - _Hit.distance);
                        var  eventArgs = new RaycastHitEventArgs(Shooter, Type | HitType.Raycast, Source, Collider);

                        eventArgs.Damage = Damage;
                        eventArgs.Tag = tag;
                        eventArgs.AffectedCollider = _Hit.collider;
                        eventArgs.Normal = _Hit.normal;
                        eventArgs.Point = _Hit.point;
                        eventArgs.RaycastHit = _Hit;

                        eventManager.RaiseHit(this, eventArgs);
                    }

                    // Dies on any hit, even when the collider has no EventManager.
                    OnDie(_Hit.collider);
                }
            }
        }
    }
}
