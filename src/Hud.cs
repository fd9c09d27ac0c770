using Skill.Framework;
using Skill.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// قاب دور صفحه
/// </summary>
[RequireComponent(typeof(AvoidScreenSleep))]
public class Hud : DynamicBehaviour
{
    /// <summary>
    /// دکمه ی توقف بازی
    /// </summary>
    public Button Pause;
    /// <summary>
    /// پنجره نمایش نتیجه
    /// </summary>
    public GameObject ResultPanel;
    /// <summary>
    /// میله های افقی بالا و پایین
    /// </summary>
    public GameObject[] TopBars;
    /// <summary>
    /// نمایشگر زمان تمام شده
    /// </summary>
    public GameObject TimeOverInfo;
    /// <summary>
    /// صدا زدن رفیقان
    /// </summary>
    public GameObject SaveMe;
    /// <summary>
    /// آیتم اطلاعاتی رفیقان درخواست کمک
    /// </summary>
    public GameObject SaveMeInfo;

    /// <summary>
    /// کامپوننت مشترک
    /// </summary>
    private CanvasGroup _CanvasGroup;
    /// <summary>
    /// کلید موشآ جهت مصرف در زمینه پد
    /// </summary>
    private int _MushroomKey;

    /// <summary>
    /// نمونه کار
    /// </summary>
    public static Hud Instance { get; private set; }

    #region Unit methods

    /// <summary>
    /// Instance is set first. The panels are hidden here, so they start hidden whatever their state
    /// in the scene.
    /// </summary>
    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        ResultPanel.SetActive(false);
        SaveMe.SetActive(false);
        SaveMeInfo.SetActive(false);
        TimeOverInfo.SetActive(false);

        // SetInteractive relies on this, so a CanvasGroup is expected on this object.
        _CanvasGroup = GetComponent<CanvasGroup>();
    }

    protected override void Start()
    {
        base.Start();
        // The key index is cached so that Update only checks an index each frame.
        _MushroomKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Mushroom).Index;
    }

    #endregion

    #region Unit methods

    /// <summary>
    /// غیر فعالسازی توقف بازی
    /// </summary>
    public void DisablePause()
    {
        Pause.interactable = false;
        if (PauseMenu.Instance != null)
            PauseMenu.Instance.enabled = false;
    }

    /// <summary>
    /// فعال سازی توقف بازی
    /// </summary>
    public void EnablePause()
    {
        Pause.interactable = true;
        if (PauseMenu.Instance != null)
            PauseMenu.Instance.enabled = true;
    }

    /// <summary>
    /// توقف بازی
    /// </summary>
    public void PauseGame()
    {
        if (PauseMenu.Instance != null)
            PauseMenu.Instance.PauseGame();
    }

    /// <summary>
    /// تعاملی کردن جی یو آی
    /// </summary>
    /// <param name="value">آیا تعاملی است</param>
    public void SetInteractive(bool value)
    {
        _CanvasGroup.interactable = value;
    }

    protected override void Update()
    {
        base.Update();

        // Gamepad players get the mushroom action from the mapped key instead of the on-screen
        // button.
        if (GlobalSettings.MyInstance.Controller == ControllerType.GamePad && Global.Instance.Settings.IsKeyDown(_MushroomKey))
            Mushroom();
    }

    #endregion

    #region Events

    /// <summary>
    /// کنترل اشتراک وضعیت قهرمان به قارچ آبی
    /// </summary>
    public void Mushroom()
    {
        // Ignored when the timer is stopped outside a tutorial, when time runs slower than 0.9
        // (for example while paused), or once the flagpole is captured.
        if (((!GameTimer.Instance.TimerEnable && TutorialManager.Instance == null) || Time.timeScale < 0.9f || (Flagpole.Instance != null && Flagpole.Instance.IsCaptured)))
            return;

        // In the tutorial the player may grow without owning mushrooms.
        if ((SaveGame.Mushrooms > 0) || TutorialManager.Instance != null)
        {
            // At BigFire the player cannot grow further, so nothing is spent.
            if (Player.Instance != null && Player.Instance.Size != PlayerSize.BigFire)
            {
                Player.Instance.Grow();
                SaveGame.AddMushroom(-1);
                // Saved at once so the changed count persists.
                Skill.Framework.IO.SaveGame.Instance.Save();

                // Tutorial use is not tracked.
                if (TutorialManager.Instance == null)
                    Skill.Piwik.PiwikTracker.TrackEvent("Mushroom", "Blue", string.Empty, string.Empty);
            }
        }
        else
            if (Global.IsGamePaused == false)
                if (PauseMenu.Instance != null)
                {
                    // With no mushrooms left, the game pauses and the store opens with the
                    // mushroom item highlighted.
                    PauseMenu.Instance.PauseGame();
                    SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.Store);
                    SharedMenu.Instance.Store.MushroomHighLight.Show();
                }
    }

    #endregion
}
