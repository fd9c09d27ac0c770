/*
 * Switches the shared music player and the player damage sound to this object's clips, then
 * restarts music, using the fast track when the game timer's Harry flag is set.
 */
using UnityEngine;

[RequireComponent(typeof(SaveObject))]
public class ChangeAudio : MonoBehaviour 
{
    public AudioClip Music;
    public AudioClip FastMusic;
    public AudioClip DamageSound;

    public void Change()
    {
        MusicPlayer.Instance.Stop();
        MusicPlayer.Instance.Music = Music;
        MusicPlayer.Instance.FastMusic = FastMusic;

        PlayerSounds.Instance.Damage = DamageSound;

        if(GameTimer.Instance.Harry)
        {
            MusicPlayer.Instance.PlayFastMusic(true);
        }
        else
        {
            MusicPlayer.Instance.PlayMusic(true);
        }
    }

    
}
