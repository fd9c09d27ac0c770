using UnityEngine;
using Skill.Framework;
using Skill.Framework.Audio;

/// <summary>
/// Sounds of the player and of what it picks up, played through Global at the FX volume. The
/// static methods do nothing while no PlayerSounds is in the scene.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayerSounds : MonoBehaviour
{
    public static PlayerSounds Instance { get; private set; }

    public AudioClip Coin;
    public AudioClip FootStep;
    public AudioClip HeadBlock;
    public AudioClip KillEnemy;
    public AudioClip Life;
    public AudioClip Pause;
    public AudioClip Jump;
    public AudioClip PowerUp;
    public AudioClip Fire;
    public AudioClip Pipe;
    public AudioClip Dead;
    /// <summary>
    /// Sound of a hit that shrinks the player; each area may set its own (ChangeAudio)
    /// </summary>
    public AudioClip Damage;

    private AudioSource _Audio;

    void Awake()
    {
        Instance = this;
        _Audio = GetComponent<AudioSource>();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private static void Play(System.Func<PlayerSounds, AudioClip> clip)
    {
        if (Instance != null && Global.Instance != null)
            Global.Instance.PlayOneShot(Instance._Audio, clip(Instance), SoundCategory.FX);
    }

    public static void PlayCoin() { Play(s => s.Coin); }
    public static void PlayFootStep() { Play(s => s.FootStep); }
    public static void PlayHeadBlock() { Play(s => s.HeadBlock); }
    public static void PlayKillEnemy() { Play(s => s.KillEnemy); }
    public static void PlayLife() { Play(s => s.Life); }
    public static void PlayPause() { Play(s => s.Pause); }
    public static void PlayJump() { Play(s => s.Jump); }
    public static void PlayPowerUp() { Play(s => s.PowerUp); }
    public static void PlayFire() { Play(s => s.Fire); }
    public static void PlayPipe() { Play(s => s.Pipe); }
    public static void PlayDead() { Play(s => s.Dead); }
    public static void PlayDamage() { Play(s => s.Damage); }
}
