using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

/// <summary>
/// The level's countdown. Below HarryTime the fast music plays; at 0 the time-over offer shows
/// (Hud.TimeOverInfo) and, unless time is bought within BuyTimeWait seconds, the player dies. In
/// the tutorial the timer does not run.
/// </summary>
public class GameTimer : MonoBehaviour
{
    public static GameTimer Instance { get; private set; }

    /// <summary>
    /// Seconds of the level
    /// </summary>
    public float LevelTime = 300;
    /// <summary>
    /// Below this many seconds the fast music plays
    /// </summary>
    public float HarryTime = 100;
    /// <summary>
    /// Seconds the time-over offer waits for a purchase
    /// </summary>
    public float BuyTimeWait = 5;
    /// <summary>
    /// Optional label of the seconds left
    /// </summary>
    public Text Text;

    private TimeWatch _TimeOverTW;

    public float TimeLeft { get; private set; }
    public bool TimerEnable { get; private set; }
    /// <summary>
    /// Time is short (fast music)
    /// </summary>
    public bool Harry { get; private set; }

    void Awake()
    {
        Instance = this;
        TimeLeft = LevelTime;
    }

    void Start()
    {
        TimerEnable = TutorialManager.Instance == null;
        UpdateText();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void Update()
    {
        if (Global.IsGamePaused) return;

        if (TimerEnable)
        {
            if (Player.Instance != null && !Player.Instance.IsDead && (Flagpole.Instance == null || !Flagpole.Instance.IsCaptured))
            {
                TimeLeft = Mathf.Max(0, TimeLeft - Time.deltaTime);
                if (!Harry && TimeLeft <= HarryTime)
                {
                    Harry = true;
                    if (MusicPlayer.Instance != null)
                        MusicPlayer.Instance.PlayFastMusic(true);
                }
                if (TimeLeft <= 0)
                    TimeOver();
            }
        }
        else if (_TimeOverTW.IsEnabledAndOver)
        {
            EndTimeOver();
            if (Player.Instance != null)
                Player.Instance.Die();
        }
        UpdateText();
    }

    private void TimeOver()
    {
        TimerEnable = false;
        GameInput.DisableMove = true;
        GameInput.DisableJump = true;
        if (Hud.Instance != null)
            Hud.Instance.TimeOverInfo.SetActive(true);
        _TimeOverTW.Begin(BuyTimeWait);
    }

    private void EndTimeOver()
    {
        if (!_TimeOverTW.IsEnabled) return;
        _TimeOverTW.End();
        GameInput.DisableMove = false;
        GameInput.DisableJump = false;
        if (Hud.Instance != null)
            Hud.Instance.TimeOverInfo.SetActive(false);
    }

    /// <summary>
    /// Add seconds (bought time); the music follows the new hurry state
    /// </summary>
    public void AddMoreTime(float time)
    {
        bool harry = Harry;
        ReTime(TimeLeft + time);
        if (harry != Harry && MusicPlayer.Instance != null)
        {
            if (Harry) MusicPlayer.Instance.PlayFastMusic(true);
            else MusicPlayer.Instance.PlayMusic(true);
        }
    }

    /// <summary>
    /// Set the seconds left and run the timer again (the caller picks the music)
    /// </summary>
    public void ReTime(float time)
    {
        EndTimeOver();
        TimeLeft = time;
        Harry = TimeLeft <= HarryTime;
        TimerEnable = TutorialManager.Instance == null;
        UpdateText();
    }

    /// <summary>
    /// Turn the seconds left into score (ScoreValues.Second each) and stop the timer
    /// </summary>
    public void AddLeftToScoreNoFirework()
    {
        SaveGame.AddScore(Mathf.FloorToInt(TimeLeft) * ScoreValues.Second);
        TimeLeft = 0;
        TimerEnable = false;
        UpdateText();
    }

    /// <summary>
    /// Turn the seconds left into score; when the last digit of the seconds is 1, 3 or 6, that
    /// many fireworks follow.
    /// </summary>
    /// <returns>the number of fireworks started</returns>
    public int AddLeftToScore()
    {
        int digit = Mathf.FloorToInt(TimeLeft) % 10;
        AddLeftToScoreNoFirework();
        if ((digit == 1 || digit == 3 || digit == 6) && Lighting.Instance != null)
        {
            Lighting.Instance.DoLighting(digit);
            return digit;
        }
        return 0;
    }

    private void UpdateText()
    {
        if (Text != null)
            Text.text = Format.Convert(Mathf.FloorToInt(TimeLeft));
    }
}
