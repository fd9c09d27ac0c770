/*
 * Runs the game-over screen. It starts the free-life timer when coins fall short of the last Lifes
 * entry's price, then plays a timed intro and finally reveals the options. Those options include a
 * rewarded-video button only when that feature is on. The buttons continue to the saved level or
 * the main menu, open the store with lives highlighted, or grant one life after a successful
 * video.
 */
using UnityEngine;
using System.Collections;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Framework.Audio;
using Skill.Framework.IO;
using Skill.ServerControl;

[RequireComponent(typeof(AudioSource))]
public class GameOver : MenuManager
{
    public static GameOver Instance { get; private set; }

    public AudioClip Music;
    public GameObject Options;
    public GameObject VideoOption;
    public InOutTransform Slide1;
    public InOutTransform Slide2;
    private AudioSource _Audio;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        _Audio = GetComponent<AudioSource>();
        _Audio.playOnAwake = false;
        _Audio.loop = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
            Instance = null;
    }

    protected override void Start()
    {
        base.Start();
        if (!GlobalSettings.ResetGame && SaveGame.Coins < GameDatabase.Instance.Lifes[GameDatabase.Instance.Lifes.Length - 1].Coins)
            SaveGame.MyInstance.StarFreeLife();
        Options.SetActive(false);
        StartCoroutine(StartUI());
    }

    private IEnumerator StartUI()
    {
        HoleFadeScreen.Instance.StayBlack();
        yield return new WaitForSeconds(1f);
        HoleFadeScreen.Instance.FadeIn();
        yield return new WaitForSeconds(0.5f);
        Global.Instance.PlayOneShot(_Audio, Music, SoundCategory.Music);
        // The two slides are timed against the music clip. With a 10 s clip, Slide1 enters 5 s
        // after the music starts, Slide2 3.5 s after that, and the options 0.5 s later.
        yield return new WaitForSeconds(Music.length * 0.5f);
        Slide1.In();
        yield return new WaitForSeconds(Music.length * 0.5f - 1.5f);
        Slide2.In();
        yield return new WaitForSeconds(0.5f);
        if (InterstitialUI.IsGameOverEnable)
        {
            VideoOption.SetActive(true);
        }
        else
        {
            VideoOption.SetActive(false);
        }
        Options.SetActive(true);
    }

    public void Continue()
    {
        // With no lives and no active account, the player goes back to the main menu instead of
        // the continue level.
        if (SaveGame.Lifes > 0 || SaveGame.MyInstance.Profile.ActiveAccount != null)
            LevelLoader.MyInstance.Loading2(SaveGame.ContinueLevel);
        else
            LevelLoader.MyInstance.Load2("mainmenu");
    }

    public void BuyLife()
    {
        ShowPage(SharedMenu.Instance.Store);
        SharedMenu.Instance.Store.LifeHighLight.Show();
    }

    public void GetExtraLife()
    {
        if (InterstitialManager.Instance != null)
        {
            InterstitialManager.Instance.Show(InterstitialUI.MyInstance.GameOverZone, (result) =>
            {
                if (result)
                {
                    SaveGame.AddLife(1);
                    // The video option is hidden after a reward, so the offer is not shown again
                    // on this screen.
                    if (VideoOption != null)
                        VideoOption.SetActive(false);
                }
            });
        }
    }
}
