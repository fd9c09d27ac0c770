/*
 * Straight-line projectile that lives for LifeTime seconds after Move and then removes itself,
 * optionally spawning an explosion. Move launches or relaunches it by setting direction, speed and
 * sound volume, restarting the lifetime watch and clearing IsExploded; before that call the speed
 * is 0 and it stays put.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;
using Skill.Framework.Unity;
using Skill.Framework.Audio;

/// <summary>
/// Moves a fire bullet in a straight line and explodes it on expiry or collision
/// </summary>
public class FireBullet : DynamicBehaviour
{
    public float LifeTime = 3;
    public bool ExplodeOnExpire = true;
    public bool ExplodeOnCollision = true;
    public GameObject ExplosionPrefab;
    public bool IsExploded { get; private set; }

    private Vector3 _Direction;
    private float _Speed = 0;
    private TimeWatch _LifeTimeTW = new TimeWatch();
    private SoundVolume _SoundVolume;

    protected override void Awake()
    {
        base.Awake();
        _SoundVolume = GetComponent<SoundVolume>();
    }

    public void Move(Vector3 direction, Vector3 position, float speed, float volume)
    {
        _Direction = direction;
        _Speed = speed;
        // Assumes a SoundVolume component was found in Awake.
        _SoundVolume.VolumeFactor = volume;
        _SoundVolume.SetVolume();
        _LifeTimeTW.Begin(LifeTime);
        IsExploded = false;
        transform.position = position;
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
            return;

        // Expiry is checked before moving, so the bullet still takes one last step in the frame it
        // expires.
        if (_LifeTimeTW.IsEnabledAndOver)
            Explode(true);

        // The step is direction times speed times frame time: speed 10 over 0.02 s moves a unit
        // direction 0.2 units.
        transform.position += (_Direction * (Time.deltaTime * _Speed));

        base.Update();
    }

    private void Explode(bool expired)
    {
        // ExplodeOnExpire gates the effect on expiry only; a collision (if ExplodeOnCollision) shows it.
        if (ExplosionPrefab != null && (this.ExplodeOnExpire || !expired))
            CacheManager.Spawn(ExplosionPrefab, transform.position, Quaternion.identity, true);
        _LifeTimeTW.End();
        // Marked exploded before DestroySelf, so a collision arriving in the same step is ignored.
        IsExploded = true;
        DestroySelf();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (IsExploded)
            return;

        // Only Ground, Wall and QBox tags stop it; other contacts pass without exploding.
        if (ExplodeOnCollision && (collision.collider.tag == "Ground" || collision.collider.tag == "Wall" || collision.collider.tag == "QBox"))
        {
            Explode(false);
        }
    }
}
