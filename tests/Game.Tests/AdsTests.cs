/*
 * Each test builds the first scene or a level through the ServerTest helpers, advances the game
 * with Run, arranges which ad service has an ad, and then checks the panels, the callback's
 * answer, the daily counters and the reward each caller gives. The answer is true for a watched
 * ad, false for a skipped or cancelled one, and null when the callback never came. The served zone
 * config arrives between one and 3.5 seconds after start, so most tests wait 3.5 seconds before
 * showing an ad. Files in the data folder are changed before the scene is built, since the scene
 * fetches them when it starts, and PlayerPrefs carries state across RestartScene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.ServerControl;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 11: video ads through InterstitialUI (zone config from the server, the services in
    /// turn, daily caps, load timeout), the game's own videos, the rewarded callers and the banner.
    /// The ad networks have no ad unless a test offers one.
    /// </summary>
    public class AdsTests : ServerTest
    {
        /// <summary>
        /// A property rather than a stored field, so each use reads InterstitialUI.MyInstance again
        /// and follows whatever instance the current scene has set, which matters once RestartScene
        /// has built a new scene.
        /// </summary>
        private static InterstitialUI Ads { get { return InterstitialUI.MyInstance; } }

        [Fact]
        public void ZoneConfigFromTheServerTurnsTheZonesOn()
        {
            BuildScene();
            // At one second the zone config has not arrived, so rewarded is off and Show answers
            // with the ZoneNotAvailable panel instead of calling back.
            Run(1);
            bool called = false;
            Assert.False(InterstitialUI.IsRewardedEnable);
            Ads.Show(Ads.RewardedZone, r => called = true);
            Assert.True(Ads.ZoneNotAvailable.activeSelf);

            // Another 2.5 seconds brings the config in. The callback of the refused Show is still
            // not called afterwards.
            Run(2.5f);
            Assert.True(InterstitialUI.IsRewardedEnable);
            Assert.True(InterstitialUI.IsSaveMeEnable);
            Assert.Equal(1, Ads.Zones[4].MaxDaily);
            Assert.False(called);
        }

        [Fact]
        public void AdWatchedToTheEndComesFromTheFirstServiceThatHasOne()
        {
            NetworkAdsOnly();
            // Tapsell alone offers an ad that is watched to the end, and the completed view counts
            // one daily use on Zones[0].
            TapsellInterstitialService.OfferAd(true);
            bool? watched = Show("Rewarded");

            Assert.True(watched);
            Assert.False(InterstitialManager.IsOnTop);
            Assert.Equal(1, Ads.Zones[0].DailyUseCount);
        }

        [Fact]
        public void SkippedAdAnswersFalseWithTheNotCompletePanel()
        {
            NetworkAdsOnly();
            // A skipped ad answers false, shows NotComplete and is not counted against the zone's
            // daily use.
            TaplighInterstitialService.OfferAd(false);
            bool? watched = Show("Rewarded");

            Assert.False(watched);
            Assert.True(Ads.NotComplete.activeSelf);
            Assert.Equal(0, Ads.Zones[0].DailyUseCount);
        }

        [Fact]
        public void NoAdAnywhereShowsTheNotAvailablePanelUntilCancelled()
        {
            NetworkAdsOnly();
            // With nothing offered, the callback stays uncalled and the NotAvailable panel waits;
            // Cancel closes it.
            bool? watched = Show("Rewarded");
            Assert.Null(watched);
            Assert.True(Ads.NotAvailable.activeSelf);

            Ads.Cancel();
            Assert.False(Ads.NotAvailable.activeSelf);
        }

        [Fact]
        public void SlowAdLoadTimesOutAfterSixSecondsWithTheNotAvailablePanel()
        {
            NetworkAdsOnly();
            // The offered ad needs ten seconds to load. Trace: the ad is shown at 3.5 s; 5.5 s
            // later it is still loading; at 6.5 s the NotAvailable panel has replaced it; at 10.5
            // s, past the load time, the late ad is still not shown. Only Cancel gives the
            // callback its false.
            TapsellInterstitialService.OfferAd(true, 10);
            bool? watched = null;
            BuildScene();
            Run(3.5f);
            Ads.Show(Ads.RewardedZone, r => watched = r);

            Run(5.5f);
            Assert.True(Ads.Loading.activeSelf);
            Run(1);
            Assert.True(Ads.NotAvailable.activeSelf);
            Run(4);
            Assert.False(Ads.Showing.activeSelf);
            Assert.Null(watched);
            Ads.Cancel();
            Assert.False(watched);
        }

        [Fact]
        public void DailyCapStopsTheZoneUntilTheNextDay()
        {
            NetworkAdsOnly();
            TapsellInterstitialService.OfferAd(true);
            // One watched ad already closes the DailyGift zone for the day, and a later Show is
            // refused with ZoneNotAvailable even with an ad on offer.
            Assert.True(Show("DailyGift"));
            Assert.False(Ads.IsZoneAvailable(Ads.DailyGiftZone));

            TapsellInterstitialService.OfferAd(true);
            bool called = false;
            Ads.Show(Ads.DailyGiftZone, r => called = true);
            Run(0.2f);
            Assert.False(called);
            Assert.True(Ads.ZoneNotAvailable.activeSelf);

            // Storing yesterday's date as the last ad day and restarting makes the zone available
            // again.
            PlayerPrefs.SetString("INMALASTDAY", DateTime.Today.AddDays(-1).ToShortDateString());
            PlayerPrefs.Save();
            RestartScene();
            Assert.True(Ads.IsZoneAvailable(Ads.DailyGiftZone));
        }

        [Fact]
        public void ServicePriorityOfTheZoneConfigPutsTheNetworksBeforeTheOwnVideosFromTheNextStart()
        {
            string list = Path.Combine(DataFolder, "lists", "interstitial.xml");
            // Every Priority of 5 in the served zone list becomes 0. After the scene has loaded
            // this config and PlayerPrefs are saved, the restarted scene sends a rewarded ad to
            // the network instead of an own video, so no movie is played.
            File.WriteAllText(list, File.ReadAllText(list).Replace("<Priority>5</Priority>", "<Priority>0</Priority>"));
            BuildScene();
            Run(3.5f);
            PlayerPrefs.Save();

            RestartScene();
            Run(0.1f);
            TapsellInterstitialService.OfferAd(true);
            bool? watched = null;
            Ads.Show(Ads.RewardedZone, r => watched = r);
            Run(2);

            Assert.True(watched);
            Assert.Empty(EngineLoop.PlayedMovies);
        }

        [Fact]
        public void OwnVideoIsFetchedAndPlayedThenItsBannerOpensTheLinkAndTheViewIsPosted()
        {
            // With the own-video list still served, the rewarded zone plays a video downloaded
            // into CustomAds. It pauses the game with timeScale 0 and shows a banner with its
            // sprite, and the answer waits for the banner.
            bool? watched = null;
            BuildScene();
            Run(3.5f);
            Ads.Show(Ads.RewardedZone, r => watched = r);
            Run(2);

            CustomInterstitialBannerView banner = Ads.GetComponent<CustomInterstitialManager>().BannerView;
            Assert.EndsWith(Path.Combine("CustomAds", "promo1.mp4"), EngineLoop.PlayedMovies.Single());
            Assert.True(banner.gameObject.activeSelf);
            Assert.NotNull(banner.Banner.sprite);
            Assert.Equal(0, Time.timeScale);
            Assert.Null(watched);

            // Click opens the store link from the list. Close answers true and restores timeScale
            // 1, and half a second later the server holds one view post naming the video and the
            // game.
            banner.Click();
            Assert.Equal("bazaar://details?id=com.example.othergame", EngineLoop.OpenedUrls.Last());
            banner.Close();
            Assert.True(watched);
            Assert.Equal(1, Time.timeScale);
            Run(0.5f);
            System.Collections.Generic.Dictionary<string, string> view = Server.State.VideoViews.Single();
            Assert.Equal("1", view["vidid"]);
            Assert.Equal("platformerBazaar", view["gameid"]);
        }

        [Fact]
        public void OwnVideoNotPlayedLongEnoughAnswersFalseAndPostsNothing()
        {
            string list = Path.Combine(DataFolder, "lists", "custominterstitial.xml");
            // A required duration of 30 seconds makes the played movie fall short: the answer is
            // false, the banner stays hidden and no view is posted.
            File.WriteAllText(list, File.ReadAllText(list).Replace("<Duration>1</Duration>", "<Duration>30</Duration>"));

            bool? watched = Show("Rewarded", 2);

            Assert.False(watched);
            Assert.Single(EngineLoop.PlayedMovies);
            Assert.False(Ads.GetComponent<CustomInterstitialManager>().BannerView.gameObject.activeSelf);
            Run(0.5f);
            Assert.Empty(Server.State.VideoViews);
        }

        [Fact]
        public void OwnVideoNotPlayedLongEnoughTurnsTheBannerBackOnAlsoWithNoCallback()
        {
            string list = Path.Combine(DataFolder, "lists", "custominterstitial.xml");
            File.WriteAllText(list, File.ReadAllText(list).Replace("<Duration>1</Duration>", "<Duration>30</Duration>"));
            BuildScene();
            Run(3.5f);
            Assert.True(AdadPlugin.Instance.IsBannerEnabled);

            // The same shortfall with no callback at all; the ad banner is still enabled after the
            // movie.
            Ads.GetComponent<CustomInterstitialManager>().ShowVideo(null);
            Run(0.2f);

            Assert.Single(EngineLoop.PlayedMovies);
            Assert.True(AdadPlugin.Instance.IsBannerEnabled);
        }

        [Fact]
        public void OwnVideoListIsDownloadedWithAMediaIdAndNoAppSetting()
        {
            // The object stays inactive while its fields are set, so the manager starts with its
            // list URL, media id and banner view in place. Within 3.5 s it requests the list
            // exactly once.
            GameObject go = new GameObject("Ads");
            go.SetActive(false);
            GameCustomInterstitialManager videos = go.AddComponent<GameCustomInterstitialManager>();
            videos.GetUrl = Server.Url(Routes.Lists + "custominterstitial.xml");
            videos.MediaId = "platformer";
            videos.BannerView = Child("BannerView", go).AddComponent<CustomInterstitialBannerView>();
            go.SetActive(true);
            Run(3.5f);

            Assert.Equal(1, Requests(Routes.Lists + "custominterstitial.xml"));
        }

        [Fact]
        public void GameOverGivesALifeOnlyForAWatchedAd()
        {
            NetworkAdsOnly();
            BuildScene();
            Run(3.5f);
            GameObject go = new GameObject("GameOver");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            GameOver over = go.AddComponent<GameOver>();
            // Four seconds of mono audio: 44100 × 4 samples at 44100 Hz. Run(5) lets the clip
            // finish, and by then the video option is on.
            over.Music = AudioClip.Create("GameOver", 44100 * 4, 1, 44100, false);
            over.Options = Child("Options", go);
            over.VideoOption = Child("VideoOption", over.Options);
            over.Slide1 = Child("Slide1", go).AddComponent<InOutTransform>();
            over.Slide2 = Child("Slide2", go).AddComponent<InOutTransform>();
            go.SetActive(true);
            Run(5);
            Assert.True(over.VideoOption.activeSelf);
            int lives = SaveGame.Lifes;

            // A skipped ad leaves the lives and the video option as they were; a watched one adds
            // one life and removes the option.
            TapsellInterstitialService.OfferAd(false);
            over.GetExtraLife();
            Run(0.2f);
            Assert.Equal(lives, SaveGame.Lifes);
            Assert.True(over.VideoOption.activeSelf);

            TapsellInterstitialService.OfferAd(true);
            over.GetExtraLife();
            Run(0.2f);
            Assert.Equal(lives + 1, SaveGame.Lifes);
            Assert.False(over.VideoOption.activeSelf);
        }

        [Fact]
        public void DailyGiftDialogGivesTheGiftForAWatchedAd()
        {
            NetworkAdsOnly();
            BuildScene();
            Run(3.5f);
            // The gift dialog is taken from the scene's DailyGift and pushed on the menu. A
            // watched ad pays the first gift's coins, moves GiftIndex to 1 and replaces the dialog
            // with the transaction dialog.
            GetGiftDialog dialog = UnityEngine.Object.FindObjectOfType<DailyGift>().GetGiftDialog;
            GameMainMenu.Instance.ShowDialog(dialog);
            int coins = Profile.Coins;

            TapsellInterstitialService.OfferAd(true);
            dialog.Get();
            Run(0.2f);

            Assert.Equal(coins + GameDatabase.Instance.Gifts[0].Coins, Profile.Coins);
            Assert.Equal(1, Profile.GiftIndex);
            Assert.Same(SharedMenu.Instance.TransactionDialog, GameMainMenu.Instance.TopDialog);
            Assert.False(GameMainMenu.Instance.IsInStack(dialog));
        }

        [Fact]
        public void BuyTimePageAddsThirtySecondsForAWatchedAd()
        {
            NetworkAdsOnly();
            BuildLevel();
            GameObject go = new GameObject("BuyTime");
            go.SetActive(false);
            BuyTimePage page = go.AddComponent<BuyTimePage>();
            page.CoinsCost = Child("Cost", go).AddComponent<Text>();
            page.BuyTimeMovieButton = Child("Movie", go).AddComponent<Button>();
            page.BuyTimeMovieButton.gameObject.AddComponent<DisableImage>().Images = new Image[0];
            float left = GameTimer.Instance.TimeLeft;

            TapsellInterstitialService.OfferAd(true);
            page.BuyTimeByMovie();
            Run(0.2f);

            // The timer keeps counting during the 0.2 s run, so the range allows up to a second
            // less than the full thirty seconds added; the movie button is then disabled.
            Assert.InRange(GameTimer.Instance.TimeLeft, left + 29, left + 30);
            Assert.False(page.BuyTimeMovieButton.interactable);
        }

        [Fact]
        public void EndSceneScoresDoublesTheCoinsForAWatchedAd()
        {
            NetworkAdsOnly();
            BuildLevel();
            GameObject go = new GameObject("EndScene");
            go.SetActive(false);
            EndSceneScores scores = go.AddComponent<EndSceneScores>();
            scores.Fading = go.AddComponent<Fading>();
            scores.LevelCoins = Child("LevelCoins", go).AddComponent<Text>();
            scores.ResultCoins = Child("ResultCoins", go).AddComponent<Text>();
            scores.DoubleCoinsButton = Child("Double", go);
            scores.ContinueButton = Child("Continue", go).AddComponent<Button>();
            scores.EnemyRow1 = Child("Row1", go).transform;
            scores.EnemyRow2 = Child("Row2", go).transform;
            // Ten icons, one for each EnemyType from 0 to 9.
            scores.Icons = Enumerable.Range(0, 10).Select(i => new EndSceneScores.EnemyIcon() { Type = (EnemyType)i }).ToArray();
            SaveGame.SetCommented();
            go.SetActive(true);
            // Integer division: a LevelScore of 250 at 100 per coin earns 2. earned must be above
            // zero so that the doubled payout differs from the single one.
            int earned = SaveGame.LevelScore / GameDatabase.Instance.ScorePerCoin, coins = Profile.Coins;
            Assert.True(earned > 0);

            TapsellInterstitialService.OfferAd(true);
            scores.ShowVideo();
            Run(0.2f);
            scores.Continue();

            Assert.Equal(coins + 2 * earned, Profile.Coins);
        }

        [Fact]
        public void SaveMeOfferBringsThePlayerBackForAWatchedAd()
        {
            NetworkAdsOnly();
            LevelScene level = BuildLevel();
            // The button is added under the HUD's SaveMe panel. After the player's DeadTime plus
            // 0.1 s the panel is on, and a click with a watched ad saves the player once more,
            // shows SaveMeInfo and hides the offer.
            Button button = Child("Button", level.Hud.SaveMe).AddComponent<Button>();
            level.Player.Die();
            Run(level.Player.DeadTime + 0.1f);
            Assert.True(level.Hud.SaveMe.activeSelf);
            int saves = Saver.SaveCount;

            TapsellInterstitialService.OfferAd(true);
            button.onClick.Invoke();
            Run(0.2f);

            Assert.Equal(saves + 1, Saver.SaveCount);
            Assert.True(level.Hud.SaveMeInfo.activeSelf);
            Assert.False(level.Hud.SaveMe.activeSelf);
        }

        [Fact]
        public void BannerIsOnInTheMenuUnlessAdsAreDisabledAndAdOffsetLiftsTheUi()
        {
            BuildScene();
            // anchorMin starts at zero. With the banner on, AdOffset raises its y to 0.08, and
            // disabling ads puts it back at once; after a restart the banner and AdOffset both
            // stay off.
            RectTransform ui = Child("Buttons", GameMainMenu.Instance.gameObject).AddComponent<RectTransform>();
            ui.anchorMin = Vector2.zero;
            ui.gameObject.AddComponent<AdOffset>();
            Run(0.1f);
            Assert.True(AdadPlugin.Instance.IsBannerEnabled);
            Assert.Equal(new Vector2(0, 0.08f), ui.anchorMin);

            SaveGame.MyInstance.DisableAds();
            SaveGame.MyInstance.Save();
            Assert.False(AdadPlugin.Instance.IsBannerEnabled);
            Assert.Equal(Vector2.zero, ui.anchorMin);

            RestartScene();
            Run(0.1f);
            Assert.False(AdadPlugin.Instance.IsBannerEnabled);
            Assert.False(AdOffset.IsEnable);
        }

        /// <summary>
        /// The game's own videos are not listed: the networks are the only services with ads
        /// </summary>
        private void NetworkAdsOnly()
        {
            // Must run before the scene is built: once the list is gone, the own-video manager has
            // no videos, so only the network services can answer.
            File.Delete(Path.Combine(DataFolder, "lists", "custominterstitial.xml"));
        }

        /// <summary>
        /// The first scene once its zone config is in, then an ad shown in the zone: what the callback got
        /// </summary>
        private bool? Show(string zone, float seconds = 0.2f)
        {
            // Waits 3.5 s so the zone config is in, then shows the ad; null means the callback did
            // not come within the given seconds.
            bool? watched = null;
            BuildScene();
            Run(3.5f);
            Ads.Show(zone, r => watched = r);
            Run(seconds);
            return watched;
        }

        /// <summary>
        /// The first scene pointed at the server, then the profile's level as its scene holds it, its zones in
        /// </summary>
        private new LevelScene BuildLevel()
        {
            // new hides the base BuildLevel, so calls in this class get a level whose zone config
            // is already loaded.
            BuildScene();
            LevelScene level = LevelScene.Build();
            Run(3.5f);
            return level;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }
    }
}
