using Skill.Framework;
using Skill.Framework.Audio;
using UnityEngine;

/// <summary>
/// Sounds of the boss, played once each on its AudioSource at the FX volume.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BowserSounds : MonoBehaviour
{
    public AudioClip BigJump;
    public AudioClip Dead;
    public AudioClip Fall;
    public AudioClip JumpGroundHit;

    private AudioSource _Audio;

    void Awake()
    {
        _Audio = GetComponent<AudioSource>();
    }

    public void PlayBigJump() { Play(BigJump); }
    public void PlayDead() { Play(Dead); }
    public void PlayFall() { Play(Fall); }
    public void PlayJumpGroundHit() { Play(JumpGroundHit); }

    private void Play(AudioClip clip)
    {
        if (clip != null && Global.Instance != null)
            Global.Instance.PlayOneShot(_Audio, clip, SoundCategory.FX);
    }
}
