using UnityEngine;
using Skill.Framework;
using Skill.Framework.Audio;

/// <summary>
/// Plays the level's music in a loop: the normal music, or the fast one when time is short.
/// Each area may set its own clips (ChangeAudio).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    public static MusicPlayer Instance { get; private set; }

    public AudioClip Music;
    public AudioClip FastMusic;

    private AudioSource _Audio;

    void Awake()
    {
        Instance = this;
        _Audio = GetComponent<AudioSource>();
        _Audio.playOnAwake = false;
        _Audio.loop = true;
    }

    void Start()
    {
        PlayMusic(false);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void Stop()
    {
        _Audio.Stop();
    }

    /// <summary>
    /// Play the normal music (from the start when restart is true)
    /// </summary>
    public void PlayMusic(bool restart)
    {
        Play(Music, restart);
    }

    /// <summary>
    /// Play the fast music (from the start when restart is true)
    /// </summary>
    public void PlayFastMusic(bool restart)
    {
        Play(FastMusic, restart);
    }

    private void Play(AudioClip clip, bool restart)
    {
        if (!restart && _Audio.isPlaying && _Audio.clip == clip) return;
        _Audio.Stop();
        _Audio.clip = clip;
        if (clip == null) return;
        if (Global.Instance != null)
            _Audio.volume = Global.Instance.Settings.GetVolume(SoundCategory.Music);
        _Audio.Play();
    }
}
