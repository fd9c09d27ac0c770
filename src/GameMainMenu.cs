/*
 * Main menu controller. On start it fades in, turns banner ads on or off from the profile, and
 * picks the menu music by whether the player has lives or an active account. After one second it
 * credits any pending server gift. A normal quit saves, turns on cloud save with a callback, and
 * waits behind an overlay for up to five seconds for that callback before quitting.
 */
using UnityEngine;
using System.Collections;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Framework.IO;
using Skill.ServerControl;
using Skill.Social;
using Skill.Plugins;
using Skill.Framework.GUI;
using UnityEngine.UI;

public class GameMainMenu : MainMenu
{
    public static GameMainMenu Instance { get; private set; }

    public GameObject QuitOverlay;
    private bool _DisableSaveOnQuit;
    private bool _Quitting;
    private TimeWatch _ContinueQuit;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        HoleFadeScreen.Instance.FadeIn();
        Fading = SceneLoadManager.Instance.FadeScreen;
        InputManager.Instance.enabled = true;
        SaveGame.MyInstance.EnableCloudSave(null);
        if (SaveGame.MyInstance.Profile.DisableAds)
        {
            BannerAdManager.DisableBanner();
            AdOffset.IsEnable = false;
        }
        else
        {
            BannerAdManager.EnableBanner();
            AdOffset.IsEnable = true;
        }
        StartCoroutine(CheckGift());
        if (SaveGame.Lifes > 0 || SaveGame.MyInstance.Profile.ActiveAccount != null)
        {
            Instantiate(Resources.Load<GameObject>("Audio/MenuMusic1"));
        }
        else
        {
            Instantiate(Resources.Load<GameObject>("Audio/MenuMusic2"));
        }
    }

    private IEnumerator CheckGift()
    {
        yield return new WaitForSeconds(1f);
        if (GiftChecker.Instance != null && GiftChecker.Instance.GiftCoins > 0)
        {
            // Credits the gift coins and shows a confirmation, then records the gift id in the
            // profile and saves.
            SaveGame.AddCoin(GiftChecker.Instance.GiftCoins);
            SharedMenu.Instance.TransactionDialog.ShowDialog(Localization.GetText("TransactionSuccess"), Format.Convert(GiftChecker.Instance.GiftCoins), SharedMenu.Instance.CoinIcon);
            SaveGame.MyInstance.Profile.LastServerGiftId = GiftChecker.Instance.GiftId;
            SaveGame.MyInstance.Save();
        }
    }

    public void DisableSaveOnQuit()
    {
        _DisableSaveOnQuit = true;
    }

    /// <summary>
    /// _Quitting blocks repeated quit requests while SaveAndQuit runs.
    /// </summary>
    public override void QuitGame()
    {
        if (_Quitting)
            return;
        // When saving on quit was turned off, or the game has not finished loading, it saves and
        // quits at once without the cloud wait.
        if (_DisableSaveOnQuit || !InitializeGame.GameLoaded)
        {
            SaveGame.MyInstance.Save();
            base.QuitGame();
        }
        else
        {
            _Quitting = true;
            StartCoroutine(SaveAndQuit());
        }
    }

    private IEnumerator SaveAndQuit()
    {
        QuitOverlay.SetActive(true);
        QuitOverlay.transform.SetAsLastSibling();
        SaveGame.MyInstance.EnableCloudSave(NotifyCloudSave);
        SaveGame.MyInstance.Save();
        // The loop polls every 0.2 s until five seconds pass or NotifyCloudSave ends the watch,
        // then waits one more second. For example, a callback after 2 s means the app quits about
        // 3 s after the quit began.
        _ContinueQuit.Begin(5);
        while (!_ContinueQuit.IsOver)
            yield return new WaitForSeconds(0.2f);
        yield return new WaitForSeconds(1f);
        base.QuitGame();
    }

    private void NotifyCloudSave(bool success)
    {
        // Success and failure both end the wait, because the flag is not read.
        _ContinueQuit.End();
    }

    protected override void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        base.OnDestroy();
    }

    protected override bool UserPressedMenuButton()
    {
        // Menu key presses are ignored while an interstitial is on top.
        if (InterstitialManager.IsOnTop)
            return false;
        return base.UserPressedMenuButton();
    }

}
