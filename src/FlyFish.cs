/*
 * Enemy that leaps out of water or lava on a ballistic arc, passes through walls and other
 * enemies, hurts the player on touch and splashes whenever it crosses the surface. Start, run
 * after a spawner has set Speed, Angle, facing and the water fields, splits Speed into horizontal
 * and vertical parts. FixedUpdate then advances x at a constant rate along the facing and sets y
 * from the elapsed time. It compares that y with the previous one to detect surface crossings.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Unity;
using Skill.Framework.Managers;

public delegate bool IsFlyFishEvent(FlyFish fish);

public class FlyFish : Enemy
{
    public GameObject SplashInWater;
    public GameObject SplashOutWater;

    public float WaterHeight { get; set; }
    public float WaterSplash { get; set; }
    public Lava Lava { get; set; }
    public float Angle = 45;

    /// <summary>
    /// Vertical and horizontal parts of the launch speed, fixed by ResetMove.
    /// </summary>
    private float _V0SinAlpha;
    private float _V0CosAlpha;
    private float _Time;
    private float _StartY;
    private float _Gravity;
    private float _PreY;

    protected override bool IgnoreWalls { get { return true; } }
    public override bool BlockEnemies { get { return false; } }

    protected override void Start()
    {
        base.Start();
        ResetMove(Angle);
        _Gravity = Physics.gravity.y;
        _PreY = transform.position.y;
    }

    private void ResetMove(float startAngle)
    {
        var rAngle = startAngle * Mathf.Deg2Rad;
        _V0SinAlpha = Speed * Mathf.Sin(rAngle);
        _V0CosAlpha = Speed * Mathf.Cos(rAngle);
        _Time = 0;
        var pos = transform.position;
        // The flight plane is fixed at z 0, and the arc starts from the current height with the
        // clock reset.
        pos.z = 0;
        transform.position = pos;
        _StartY = pos.y;
        _PreY = pos.y;
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
            return;

        if (!IsDead)
        {
            float dx = _V0CosAlpha * Time.deltaTime;
            this._Time += Time.deltaTime;
            var pos = transform.position + this._FaceDirectionX * new Vector3(1, 0, 0) * dx;
            // y = StartY + v0·sin·t + ½·g·t². With Speed 12, Angle 45 and gravity -9.81, the fish
            // is about 3.6 above its start after 1 s.
            pos.y = _StartY + (.5F * _Gravity * _Time + _V0SinAlpha) * _Time;
            if (pos.y < -20)
                DestroySelf();
            Rigidbody.MovePosition(pos);
            // Rising through the surface makes the out-of-water splash with positive strength;
            // falling through it makes the in-water splash with negative strength.
            if (_PreY < WaterHeight && pos.y > WaterHeight)
            {
                MakeSplash(WaterSplash, this.SplashOutWater);
            }
            else if (_PreY > WaterHeight && pos.y < WaterHeight)
            {
                MakeSplash(-WaterSplash, this.SplashInWater);
            }
            _PreY = pos.y;
        }
    }

    private void MakeSplash(float speed, GameObject prefab)
    {
        // With Lava set, the ripple goes to the lava and the effect is Bowser's lava splash
        // prefab; the prefab argument is used only over water.
        if (this.Lava != null)
        {
            var pos = this.transform.position;
            this.Lava.MakeSplash(pos.x, speed);
            if (Bowser.Instance != null && Bowser.Instance.SplashLavaPrefab != null)
                CacheManager.Spawn(Bowser.Instance.SplashLavaPrefab, pos, Bowser.Instance.SplashLavaPrefab.transform.rotation, true);
        }
        else if (Water.Instance != null)
        {
            var pos = this.transform.position;
            Water.Instance.MakeSplash(pos.x, speed);
            if (prefab != null)
            {
                // The water effect is placed half a unit below the surface at z -2.
                pos.y = WaterHeight - .5F;
                pos.z = -2;
                CacheManager.Spawn(prefab, pos, prefab.transform.rotation, true);
            }
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (IsDead)
            return;

        var contact = collision.contacts[0];
        var tag = contact.otherCollider.tag;
        // Only a touch on the player's dedicated enemy collider counts as a hit, for 10 damage at
        // the contact point.
        if (tag == "Player" && Player.Instance != null && Player.Instance.EnemyCollider == contact.otherCollider)
        {
            Player.Instance.Events.RaiseHit(this, new HitEventArgs(gameObject, HitType.Collision, HitSource.Enemy, Colliders[0]) { AffectedCollider = contact.otherCollider, Damage = 10, Point = contact.point, Normal = contact.normal });
        }

        // This override skips the base reversal logic; instead it stops all further collisions
        // between this fish and that enemy.
        if (collision.collider.tag == "Enemy")
        {
            if (collision.collider.enabled && collision.collider.gameObject.activeInHierarchy)
                this.IgnoreCollision(collision.collider);
        }
    }

	public override int Score {get { return ScoreValues.Fish; }}
}
