using UnityEngine;
using Skill.Framework;

/// <summary>
/// The player's fireball: flies along its direction under its own gravity, bounces on what it
/// lands on, kills (or, for a strong enemy, damages) an enemy it hits that takes bullet damage,
/// and is gone after hitting anything else or after LifeTime.
/// </summary>
public class FireBall : DynamicBehaviour
{
    public float Speed = 8;
    public float Gravity = -25;
    public float BounceSpeed = 6;
    public float Damage = 10;
    public float LifeTime = 3;

    private float _Direction;
    private float _VerticalSpeed;
    private TimeWatch _LifeTW;

    /// <summary>
    /// Start flying (direction: 1 right, -1 left)
    /// </summary>
    public void Throw(float direction)
    {
        _Direction = direction;
        _VerticalSpeed = 0;
        _LifeTW.Begin(LifeTime);
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;
        if (_LifeTW.IsEnabledAndOver)
        {
            _LifeTW.End();
            DestroySelf();
            return;
        }
        _VerticalSpeed += Gravity * Time.deltaTime;
        transform.position += new Vector3(_Direction * Speed, _VerticalSpeed, 0) * Time.deltaTime;
        base.Update();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (IsDestroyed) return;
        Enemy enemy = collision.collider.GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            if (!enemy.IsDead && enemy.DamageByBullet)
            {
                if (enemy.Health > Damage)
                    enemy.OnDamage(Damage);
                else
                    enemy.OnDie(1);
                PlayerSounds.PlayKillEnemy();
            }
        }
        else if (collision.contacts[0].IsDown())
        {
            _VerticalSpeed = BounceSpeed;
            return;
        }
        _LifeTW.End();
        DestroySelf();
    }
}
