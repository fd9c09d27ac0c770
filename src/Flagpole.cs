using System.Collections;
using UnityEngine;

/// <summary>
/// The flag at the end of a level. The player touching its trigger captures it: score by the
/// height of the touch (ScoreValues.FlagPole, lowest band first), the player slides down the pole,
/// walks right for WalkTime, the seconds left turn into score (with fireworks) and the result
/// panel shows (EndSceneScores), whose Continue loads the next level.
/// </summary>
public class Flagpole : MonoBehaviour
{
    public static Flagpole Instance { get; private set; }

    /// <summary>
    /// Height of the pole above this object's position (the foot of the pole)
    /// </summary>
    public float Height = 9;
    /// <summary>
    /// Optional flag that slides down with the player
    /// </summary>
    public Transform Flag;
    /// <summary>
    /// Sliding speed in units per second
    /// </summary>
    public float SlideSpeed = 6;
    /// <summary>
    /// Seconds the player walks right after leaving the pole
    /// </summary>
    public float WalkTime = 2;

    public bool IsCaptured { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void OnTriggerEnter(Collider other)
    {
        var player = Player.Instance;
        if (IsCaptured || player == null || player.IsDead || other.GetComponentInParent<Player>() != player)
            return;

        IsCaptured = true;
        int[] scores = ScoreValues.FlagPole;
        float height = Mathf.Clamp01((player.transform.position.y - transform.position.y) / Height);
        int score = scores[Mathf.Min(Mathf.FloorToInt(height * scores.Length), scores.Length - 1)];
        SaveGame.AddScore(score);
        ScoreHud.ShowScore(player.transform.position, score, 1);
        if (MusicPlayer.Instance != null)
            MusicPlayer.Instance.Stop();
        StartCoroutine(EndLevel(player));
    }

    private IEnumerator EndLevel(Player player)
    {
        player.GetFlag(transform.position.x);
        float bottom = transform.position.y;
        while (player.transform.position.y > bottom)
        {
            float dy = Mathf.Min(SlideSpeed * Time.deltaTime, player.transform.position.y - bottom);
            player.transform.position += Vector3.down * dy;
            if (Flag != null && Flag.position.y > bottom)
                Flag.position += Vector3.down * dy;
            yield return null;
        }
        player.FlagDown();
        yield return WalkToResult(WalkTime);
    }

    /// <summary>
    /// The end of a level, by the flag or a castle: the player walks right for walkTime, the
    /// seconds left turn into score (with fireworks) and the result panel shows.
    /// </summary>
    public static IEnumerator WalkToResult(float walkTime)
    {
        GameInput.ForceRight = true;
        yield return new WaitForSeconds(walkTime);
        GameInput.ForceRight = false;
        GameInput.DisableMove = true;
        GameInput.DisableJump = true;

        int fireworks = GameTimer.Instance.AddLeftToScore();
        if (fireworks > 0)
        {
            yield return null;
            while (Lighting.Instance.enabled)
                yield return null;
        }
        yield return new WaitForSeconds(1);
        if (Hud.Instance != null)
            Hud.Instance.ResultPanel.SetActive(true);
    }
}
