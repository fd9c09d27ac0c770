/*
 * Fires Killer bullets from a launcher on randomised timers. Each launcher has its own fire timer,
 * but a static timer shared by every launcher lets at most one of them take a shot per 1–2 s
 * window. A launcher that finds the window closed retries within a second. A shot is skipped when
 * the player stands within 3.5 units horizontally or the flagpole has been captured, and a spawned
 * bullet is turned toward the player's side.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

[RequireComponent(typeof(AudioSource))]
public class KillerLauncher : DynamicBehaviour
{
    const float MaxInterval = 5.5f;
    const float MinInterval = 3f;
    const float DisableDistance = 3.5f;

    static TimeWatch _GlobalIntervalTW;

    public GameObject BulletPrefab;
    public Transform SpawnPosition;
    public AudioClip FireSound;

    private Collider _ParentCollider;
    private TimeWatch _FireTW;
    private Animator _Animator;
    private AudioSource _Audio;

    protected override void GetReferences()
    {
        base.GetReferences();

        _ParentCollider = GetComponentInParent<Collider>();
        _Animator = GetComponent<Animator>();
        _Audio = GetComponent<AudioSource>();
    }

    protected override void OnEnable()
    {
        // A random first delay of 0–3 s keeps launchers that are enabled together from firing in
        // step.
        _FireTW.Begin(Random.Range(0, MinInterval));

        base.OnEnable();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (_FireTW.IsEnabledAndOver)
        {
            if (_GlobalIntervalTW.IsOver)
            {
                // The shared window is claimed before the distance check, so a launcher skipped
                // for being too close still holds off the others for 1–2 s.
                _GlobalIntervalTW.Begin(Random.Range(1f, 2f));
                float launcherX = transform.position.x;
                float playerX = Player.Instance.transform.position.x;

                if (Mathf.Abs(launcherX - playerX) > DisableDistance)
                {
                    Fire();
                }

                _FireTW.Begin(Random.Range(MinInterval, MaxInterval));
            }
            else
            {
                _FireTW.Begin(Random.Range(0f, 1f));
            }
        }

        base.Update();
    }

    void Fire()
    {
        if (BulletPrefab != null && SpawnPosition != null)
        {
            if (Flagpole.Instance == null || !Flagpole.Instance.IsCaptured)
            {
                GameObject go = CacheManager.Spawn(BulletPrefab, SpawnPosition.position, SpawnPosition.rotation);

                Killer killer = go.GetComponent<Killer>();
                if (killer != null)
                {
                    // The bullet's Z shift and collider offset wait one second. It keeps its
                    // default facing unless the player is to the right.
                    killer.DelayOffsetZ(1f);


                    float shooterX = transform.position.x;
                    float playerX = Player.Instance.transform.position.x;
                    if (playerX > shooterX)
                    {
                        killer.TurnRight();
                    }
                }

                // Stops the launcher's own collider from colliding with the bullet it just
                // spawned.
                Physics.IgnoreCollision(_ParentCollider, go.GetComponent<Collider>());

                _Animator.SetTrigger(_FireId);

                if (FireSound != null)
                {
                    Global.Instance.PlayOneShot(_Audio, FireSound, Skill.Framework.Audio.SoundCategory.FX);
                }
            }
        }
    }

    static int _FireId = Animator.StringToHash("Fire");
}
