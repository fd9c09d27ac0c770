/*
 * Runs a bullet enemy that travels in a straight horizontal line at Speed and passes through walls
 * and other enemies. After an optional delay set by DelayOffsetZ, it moves to Z depth -2 and
 * shifts its capsule collider. Its collision handler never calls the base class, so only enemy
 * hits are acted on.
 */
using Skill.Framework;
using UnityEngine;

public class Killer : Enemy
{
    public GameObject BackFire;

    private TimeWatch _OffsetZTW;

    protected override float FaceYawOffset
    {
        get { return 0; }
    }

    public override bool BlockEnemies { get { return false; } }

    protected override bool IgnoreWalls { get { return true; } }

    public void DelayOffsetZ(float delay)
    {
        _OffsetZTW.Begin(delay);
    }

    protected override void Update()
    {
        base.Update();

        if (_OffsetZTW.IsEnabledAndOver)
        {
            // Ending the timer makes this block run once per DelayOffsetZ call.
            _OffsetZTW.End();
            _LockZ = -2;

            Vector3 capsuleCenter = ((CapsuleCollider)this.Colliders[0]).center;

            // The capsule centre moves to the side opposite the facing: facing left (-1) puts it
            // at x = 2, and facing right puts it at x = -2.
            if (_FaceDirectionX < 0)
            {
                capsuleCenter.x = 2;
            }
            else
            {
                capsuleCenter.x = -2;
            }

            ((CapsuleCollider)this.Colliders[0]).center = capsuleCenter;
        }
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (!IsDead)
        {
            Vector3 position = transform.position;
            // Only the sign of the facing is used, so the bullet moves Speed units per second
            // whatever the magnitude of the facing.
            position.x += Mathf.Sign(_FaceDirectionX) * Time.deltaTime * Speed;
            Rigidbody.MovePosition(position);
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Enemy" && collision.collider.enabled && collision.collider.gameObject.activeInHierarchy)
        {
            this.IgnoreCollision(collision.collider);
        }
    }

    public override int Score
    {
        get { return ScoreValues.Killer; }
    }

    public override void OnDie(int scoreFactor = 1)
    {
        if (BackFire != null)
        {
            BackFire.SetActive(false);
        }

        base.OnDie(scoreFactor);
    }

    public void TurnRight()
    {
        ChangeDirection(true);
    }
}
