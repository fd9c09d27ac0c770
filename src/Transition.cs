using System.Collections;
using UnityEngine;
using Skill.Framework;

/// <summary>
/// Takes the player to another part of the level (a bonus room down a pipe, the sky up a
/// beanstalk, and back). The player first goes out of sight (into the pipe along its way in, or up
/// the Bean of this object to its Top), the screen closes, the camera, dead height, water, music and
/// backgrounds of the destination are set and the player is put at DestPosition, the screen opens,
/// and the player comes into sight (up out of a pipe with PipeOut, climbing up from below with
/// BeanUp). The moves run on scaled time, so a pause holds them.
/// </summary>
public class Transition : MonoBehaviour
{
    /// <summary>
    /// Speed of the moves into and out of sight, in units per second.
    /// </summary>
    private const float MoveSpeed = 2f;
    /// <summary>
    /// How far below DestPosition the player starts climbing with BeanUp.
    /// </summary>
    private const float BeanClimb = 3f;

    /// <summary>
    /// True while a transition runs: the transition moves the player, and no checkpoint is saved.
    /// </summary>
    public static bool TansitionEnable { get; private set; }

    /// <summary>
    /// The player arrives up out of a pipe whose top is DestPosition
    /// </summary>
    public bool PipeOut;
    /// <summary>
    /// The player arrives climbing up to DestPosition from below
    /// </summary>
    public bool BeanUp;
    /// <summary>
    /// Where the player arrives (the player stays in place when null)
    /// </summary>
    public Transform DestPosition;
    /// <summary>
    /// Height of the camera at the destination
    /// </summary>
    public float CameraY = 2f;
    /// <summary>
    /// Below this height the player dies at the destination (LevelSettings.DeadHeight)
    /// </summary>
    public float DeadHeight = -5f;
    /// <summary>
    /// The camera stays still at the destination instead of following the player
    /// </summary>
    public bool FixedCamera;
    /// <summary>
    /// X of the fixed camera, from DestPosition
    /// </summary>
    public float FixedCameraOffset;
    /// <summary>
    /// The destination is under water
    /// </summary>
    public bool Swim;
    /// <summary>
    /// Music of the destination (the music does not change when null)
    /// </summary>
    public AudioClip Music;
    /// <summary>
    /// Music of the destination when time is short
    /// </summary>
    public AudioClip FastMusic;
    /// <summary>
    /// Damage sound of the destination
    /// </summary>
    public AudioClip DamageSound;
    /// <summary>
    /// Objects shown at the destination
    /// </summary>
    public GameObject[] EnableBacks;
    /// <summary>
    /// Objects hidden at the destination
    /// </summary>
    public GameObject[] DisableBacks;

    /// <summary>
    /// Take the player to the destination. Ignored while a transition runs or without a player.
    /// </summary>
    public void StartTansition()
    {
        Begin(Vector3.zero);
    }

    /// <summary>
    /// Take the player into a pipe, moving along the way in, then to the destination.
    /// </summary>
    /// <param name="inDirection">The way the player moves to go in</param>
    public void StartTansition(PipeDirection inDirection)
    {
        switch (inDirection)
        {
            case PipeDirection.Up: Begin(Vector3.up); break;
            case PipeDirection.Left: Begin(Vector3.left); break;
            case PipeDirection.Right: Begin(Vector3.right); break;
            default: Begin(Vector3.down); break;
        }
    }

    private void Begin(Vector3 inDirection)
    {
        if (TansitionEnable || Player.Instance == null)
            return;
        TansitionEnable = true;
        // Run by the player, which no area change hides.
        Player.Instance.StartCoroutine(Run(inDirection));
    }

    private IEnumerator Run(Vector3 inDirection)
    {
        Transform player = Player.Instance.transform;

        // Out of sight
        Bean bean = GetComponent<Bean>();
        if (inDirection != Vector3.zero)
        {
            PlayerSounds.PlayPipe();
            yield return Move(player, player.position + inDirection * Player.Instance.Height);
        }
        else if (bean != null && bean.Top != null)
        {
            yield return Move(player, new Vector3(bean.Top.position.x, bean.Top.position.y, player.position.z));
        }

        HoleFadeScreen fade = HoleFadeScreen.Instance;
        if (fade != null)
        {
            fade.FadeOut();
            yield return new WaitForSeconds(fade.Fading.FadeOutTime);
        }

        // The destination
        Vector3 dest = DestPosition != null ? DestPosition.position : player.position;
        dest.z = player.position.z;
        Vector3 start = dest;
        if (PipeOut)
            start.y -= Player.Instance.Height;
        else if (BeanUp)
            start.y -= BeanClimb;
        player.position = start;
        SetDestination(dest.x);

        if (fade != null)
        {
            fade.FadeIn();
            yield return new WaitForSeconds(fade.Fading.FadeInTime);
        }

        // Into sight
        if (PipeOut)
            PlayerSounds.PlayPipe();
        if (PipeOut || BeanUp)
            yield return Move(player, dest);

        TansitionEnable = false;
    }

    private IEnumerator Move(Transform player, Vector3 target)
    {
        while (player != null && player.position != target)
        {
            player.position = Vector3.MoveTowards(player.position, target, MoveSpeed * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Camera, dead height, water, music and backgrounds of the destination.
    /// </summary>
    private void SetDestination(float x)
    {
        Utility.Activate(DisableBacks, false);
        Utility.Activate(EnableBacks, true);

        if (PlayerCamera.Instance != null)
        {
            PlayerCamera cam = PlayerCamera.Instance;
            cam.Y = CameraY;
            cam.FollowPlayer = !FixedCamera;
            cam.ResetCamera(FixedCamera ? x + FixedCameraOffset : x);
            Vector3 p = cam.transform.position;
            p.y = CameraY;
            cam.transform.position = p;
        }

        if (LevelSettings.Instance != null)
            LevelSettings.Instance.DeadHeight = DeadHeight;

        Player.Instance.Swim = Swim;

        if (Music != null && MusicPlayer.Instance != null)
        {
            MusicPlayer.Instance.Stop();
            MusicPlayer.Instance.Music = Music;
            MusicPlayer.Instance.FastMusic = FastMusic;
            if (PlayerSounds.Instance != null)
                PlayerSounds.Instance.Damage = DamageSound;
            if (GameTimer.Instance != null && GameTimer.Instance.Harry)
                MusicPlayer.Instance.PlayFastMusic(true);
            else
                MusicPlayer.Instance.PlayMusic(true);
        }
    }
}
