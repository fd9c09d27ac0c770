/*
 * Exercises the first scene's server-driven services against the per-test GameServer that
 * ServerTest starts: server gift, version check, inbox, cross-promotion, error logger, analytics
 * and the cheat-app list. Most tests build the scene and run it for a while. They then assert on
 * the profile, on the managers, on what the server recorded in Server.Requests and Server.State,
 * or on the URLs and movies EngineLoop collected. Persistence is tested with RestartScene, often
 * after StopServer, so that a passing assertion can only come from what the earlier run kept. Data
 * variants are made by rewriting files in DataFolder before a scene is built or rebuilt, and the
 * private builders at the end assemble pages and a promotion manager the way a scene holds them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Piwik;
using Skill.Plugins;
using Skill.ServerControl;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 10: the services of the first scene against the server stand-in: server gift, version
    /// check, inbox, cross-promotion, logger, analytics and the cheat-app list.
    /// </summary>
    public class ServicesTests : ServerTest
    {
        [Fact]
        public void ServerGiftAddsItsCoinsOnceAndShowsTheTransaction()
        {
            BuildScene();
            Run(1);
            // The coins after the first run are the baseline; the gift of 50 is expected only once
            // the scene has been restarted.
            int coins = Profile.Coins;

            RestartScene();
            Run(1.5f);
            Assert.Equal(coins + 50, Profile.Coins);
            Assert.Equal(1, Profile.LastServerGiftId);
            Assert.Same(SharedMenu.Instance.TransactionDialog, GameMainMenu.Instance.TopDialog);
            Assert.Equal(Localization.GetText("TransactionSuccess"), SharedMenu.Instance.TransactionDialog.Title.text);
            Assert.Equal(Format.Convert(50), SharedMenu.Instance.TransactionDialog.Message.text);

            // A second restart must not pay again: with LastServerGiftId already 1, coins stay at
            // baseline plus 50 and no dialog is left on top.
            RestartScene();
            Run(1.5f);
            Assert.Equal(coins + 50, Profile.Coins);
            Assert.Null(GameMainMenu.Instance.TopDialog);
        }

        [Fact]
        public void ServerGiftIsNotGivenForABadSignatureOrABadAnswer()
        {
            BuildScene();
            Run(1);
            int coins = Profile.Coins;

            RestartScene();
            // A wrong MD5 secret makes the server reject the request's signature, which the
            // recorded answer failed|hash shows.
            GameSettings.Instance.MD5 = "not the server's secret";
            Run(1.5f);
            Assert.Equal("failed|hash", Server.Requests.Last(r => r.Path == Routes.GiftCheck).Answer);

            // A list file served as the gift-check answer: it starts with success but is
            // malformed, so it checks the client's own validation rather than the server's.
            File.WriteAllText(Path.Combine(DataFolder, "lists", "bad.txt"), "success|one|50");
            RestartScene();
            GameSettings.Instance.GiftCheckUrl = Server.Url(Routes.Lists + "bad.txt");
            Run(1.5f);
            // Neither rejected case may touch the profile: coins stay at the baseline and
            // LastServerGiftId stays 0.
            Assert.Equal(coins, Profile.Coins);
            Assert.Equal(0, Profile.LastServerGiftId);
        }

        [Fact]
        public void VersionCheckAnswersFromTheDownloadedListAndKeepsIt()
        {
            BuildScene();
            Run(1);
            Assert.False(AppVersionManager.HasNewVersion());

            // By the later time the downloaded list reports version 2, without forcing the
            // upgrade.
            Run(2.5f);
            Assert.True(AppVersionManager.HasNewVersion());
            Assert.Equal(2, AppVersionManager.GetNewVersionNumber());
            Assert.False(AppVersionManager.ForceUpgradeToThisVersion());

            // Restarting with the server stopped leaves nothing to download, so HasNewVersion
            // being true proves the list from the last download was kept.
            RestartScene();
            StopServer();
            Run(3.5f);
            Assert.True(AppVersionManager.HasNewVersion());
        }

        [Fact]
        public void VersionListThatIsNotXmlChangesNothing()
        {
            // A truncated XML document replaces the version list; it is still fetched exactly
            // once, and the manager stays at its defaults of no new version and number 0.
            File.WriteAllText(Path.Combine(DataFolder, "lists", "version.xml"), "<Data><Apps><Item><Id>platformerBazaar");
            BuildScene();
            Run(3.5f);

            Assert.Equal(1, Requests(Routes.Lists + "version.xml"));
            Assert.False(AppVersionManager.HasNewVersion());
            Assert.Equal(0, AppVersionManager.GetNewVersionNumber());
        }

        [Fact]
        public void InboxListsThisAppsCurrentMessagesMarksThemReadAndOpensTheirLinks()
        {
            BuildScene();
            Run(1.5f);
            EmailPage page = BuildInbox();

            // Showing the page fills Content with one EmailItem per message. Only Ids 1 and 2
            // appear, all are marked read, the first has an icon and its link button is hidden.
            GameMainMenu.Instance.ShowPage(page);
            EmailItem[] items = page.Content.GetComponentsInChildren<EmailItem>();
            Assert.Equal(new int[] { 1, 2 }, items.Select(i => i.Notification.Id).ToArray());
            Assert.All(items, i => Assert.True(i.Notification.Read));
            Assert.NotNull(items[0].Icon.sprite);
            Assert.False(items[0].Link.gameObject.activeSelf);

            items[1].OpenLink();
            Assert.Equal("bazaar://details?id=com.example.othergame", EngineLoop.OpenedUrls.Last());

            GameMainMenu.Instance.Back();
            // After the restart the list is downloaded a second time, yet both messages keep their
            // read flags, so read state survives a new download.
            RestartScene();
            Run(1.5f);
            Assert.Equal(2, Requests(Routes.Lists + "NotificationList.xml"));
            NotificationData.Notification[] kept = NotificationManager.Instance.GetNotifications();
            Assert.Equal(2, kept.Length);
            Assert.All(kept, n => Assert.True(n.Read));
        }

        [Fact]
        public void InboxKeepsMessagesListedWithoutMarkets()
        {
            string list = Path.Combine(DataFolder, "lists", "NotificationList.xml");
            // Removes the Markets element listing item 1 from the notification list. After a
            // restart with the server stopped, both messages are still returned from what was
            // kept.
            File.WriteAllText(list, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(list), @"<Markets>\s*<Item>1</Item>\s*</Markets>", ""));
            BuildScene();
            Run(1.5f);

            RestartScene();
            StopServer();
            Run(0.1f);
            Assert.Equal(2, NotificationManager.Instance.GetNotifications().Length);
        }

        [Fact]
        public void InboxAndPromotionWithAMediaIdAndNoAppSettingDownloadTheirLists()
        {
            GameObject go = new GameObject("ServerControl");
            // The GameObject stays inactive while Url and MediaId are set, so the component's
            // activation callbacks see them. No app settings are built here, only the MediaId.
            go.SetActive(false);
            NotificationManager inbox = go.AddComponent<NotificationManager>();
            inbox.Url = Server.Url(Routes.Lists + "NotificationList.xml");
            inbox.MediaId = "platformer";
            go.SetActive(true);
            Promotion("platformerBazaar");
            Run(1.5f);

            // Each list is requested exactly once.
            Assert.Equal(1, Requests(Routes.Lists + "NotificationList.xml"));
            Assert.Equal(1, Requests(Routes.Lists + "GameList.xml"));
        }

        [Fact]
        public void CrossPromotionShowsTheNextAppByPriorityAndViewsAndPostsTheViews()
        {
            BuildScene();
            Run(1.5f);
            AdvertisementManager manager = Object.FindObjectOfType<AdvertisementManager>();
            AdvertisementPage page = BuildPromotionPage(manager);

            // Next picks the app by priority and views. Showing the page loads its title, image
            // and localized movie, and OpenPage opens that app's store link.
            manager.Next();
            GameMainMenu.Instance.ShowPage(page);
            Assert.Equal("بازی دیگر ما", page.GameTitle.text);
            Assert.NotNull(page.Image.sprite);
            Assert.EndsWith("OtherGame_V_Persian.mp4", EngineLoop.PlayedMovies.Last());
            page.OpenPage();
            Assert.Equal("bazaar://details?id=com.example.othergame", EngineLoop.OpenedUrls.Last());

            // Posting sends the views; the server stores the result as a serialized pair of app
            // name and count, here 1, together with the media id.
            manager.PostViewedApps();
            Run(0.1f);
            Assert.Equal(new string[] { "OtherGame", "1" }, ArrayUtil.Deserialize(Server.State.AdViews.Last()["result"]));
            Assert.Equal("platformerBazaar", Server.State.AdViews.Last()["media"]);
        }

        [Fact]
        public void CrossPromotionSkipsAnAppViewedItsMaxViewCountTimes()
        {
            BuildScene();
            Run(2.5f);
            AdvertisementManager manager = Object.FindObjectOfType<AdvertisementManager>();
            manager.Next();
            Assert.Equal("OtherGame", manager.GetAppName());
            // The test expects three opens of OtherGame to use up its views, so the later Next
            // calls land on ThirdGame instead.
            for (int i = 0; i < 3; i++)
                manager.OpenPage();

            manager.Next();
            manager.Next();
            Assert.Equal("ThirdGame", manager.GetAppName());
        }

        [Fact]
        public void CrossPromotionOpensTheProductsPageForAnAppWithNoIdentifierOrNoMedia()
        {
            string list = Path.Combine(DataFolder, "lists", "GameList.xml");
            // Removes ThirdGame's identifier entry for market 1, so opening it falls back to the
            // products page URL.
            File.WriteAllText(list, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(list), @"<Item>\s*<Id>com.example.thirdgame</Id>\s*<Market>1</Market>\s*</Item>", ""));
            BuildScene();
            Run(2.5f);
            AdvertisementManager manager = Object.FindObjectOfType<AdvertisementManager>();
            manager.Next();
            manager.Next();
            Assert.Equal("ThirdGame", manager.GetAppName());
            manager.OpenPage();
            Assert.EndsWith("products?lang=fa", EngineLoop.OpenedUrls.Last());

            // With the list's AppId changed to another media, the restarted scene still shows
            // ThirdGame and opens only the products page. Single checks that exactly one URL has
            // been opened since the restart.
            File.WriteAllText(list, File.ReadAllText(list).Replace("<AppId>platformerBazaar</AppId>", "<AppId>othermedia</AppId>"));
            RestartScene();
            Run(1.5f);
            manager = Object.FindObjectOfType<AdvertisementManager>();
            Assert.Equal("ThirdGame", manager.GetAppName());
            manager.OpenPage();
            Assert.EndsWith("products?lang=fa", EngineLoop.OpenedUrls.Single());
        }

        [Fact]
        public void CrossPromotionListOfAMediaSetInTheInspectorIsReadBackFromTheLastDownload()
        {
            Promotion("platformerBazaar");
            Run(1.5f);
            string list = Path.Combine(DataFolder, "lists", "GameList.xml");
            // The first run downloaded the list. The file then switches products to news, a second
            // run downloads the changed list, and a third, with no Run at all, must open news from
            // that last download.
            File.WriteAllText(list, File.ReadAllText(list).Replace("products?lang=fa", "news?lang=fa"));
            Restart();
            Promotion("platformerBazaar");
            Run(1.5f);

            Restart();
            Promotion("platformerBazaar").ShowProductsPage();
            Assert.EndsWith("news?lang=fa", EngineLoop.OpenedUrls.Last());
        }

        [Fact]
        public void LoggerPostsErrorsAndKeepsThemWhileTheServerIsAway()
        {
            BuildScene();
            Run(0.1f);
            // An error logged after the scene starts is posted with its condition, type Error and
            // game id platformer.
            Debug.LogError("first error");
            Run(1.5f);
            Assert.Contains(Server.State.Logs, l => l["condition"] == "first error" && l["type"] == "Error" && l["gameid"] == "platformer");

            // While the server is away the second error is queued in PostExp.txt under
            // persistentDataPath. After the server and scene restart, it is posted from that file.
            StopServer();
            Debug.LogError("second error");
            Run(1.5f);
            Assert.Contains("second error", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PostExp.txt")));

            Server.Start();
            RestartScene();
            Run(2.5f);
            Assert.Contains(Server.State.Logs, l => l["condition"] == "second error");
        }

        [Fact]
        public void LoggerThatCannotSaveItsQueueStillPostsTheErrorAndQueuesNotItsOwnReport()
        {
            BuildScene();
            Run(0.1f);
            // A directory at the queue file's path makes the queue unwritable. The error must
            // still be posted, and no Exception report about the failed write may be sent.
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "PostExp.txt"));

            Debug.LogError("first error");
            Run(1.5f);

            Assert.Contains(Server.State.Logs, l => l["condition"] == "first error");
            Assert.DoesNotContain(Server.State.Logs, l => l["type"] == "Exception");
        }

        [Fact]
        public void AnalyticsSendsWhatTheCallersTrackAndQueuesItWhileTheServerIsAway()
        {
            BuildScene();
            Run(0.1f);
            // Four tracked items arrive in call order, each with idsite 1: the store-life screen
            // event from the top bar, the download action, goal 3 and the Menu page view.
            GameMainMenu.Instance.GetComponentInChildren<MenuTopBar>().ShowStoreLife();
            PiwikTracker.TrackAction("http://example/page", ActionType.Download);
            PiwikTracker.TrackGoal(3, 1.5f);
            PiwikTracker.DoTrackPageView("Menu");
            Run(4.5f);

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> sent = Server.State.Analytics;
            Assert.Equal(4, sent.Count);
            Assert.All(sent, a => Assert.Equal("1", a["idsite"]));
            Assert.Equal("Screen", sent[0]["e_c"]);
            Assert.Equal("Store", sent[0]["e_a"]);
            Assert.Equal("http://example/page", sent[1]["download"]);
            Assert.Equal("3", sent[2]["idgoal"]);
            Assert.Equal("Menu", sent[3]["action_name"]);

            StopServer();
            // With the server stopped the event lands in analytics.txt, and after the restart it
            // is the last one sent.
            PiwikTracker.TrackEvent("Rate", "Click");
            Run(1.5f);
            Assert.Contains("Rate", File.ReadAllText(Path.Combine(Application.persistentDataPath, "analytics.txt")));

            Server.Start();
            RestartScene();
            Run(2.5f);
            Assert.Equal("Rate", Server.State.Analytics.Last()["e_c"]);
        }

        [Fact]
        public void CheatAppListIsDownloadedAndCached()
        {
            BuildScene();
            // The longer run lets the cheat-app list finish downloading; both listed package names
            // are then present.
            Run(5.5f);
            Assert.True(CheatApps.Instance.IsDownloadCompleted);
            Assert.Contains("com.example.cheattool", CheatApps.Apps);
            Assert.Contains("cn.lm.sq", CheatApps.Apps);

            // Restarting with the server stopped still yields the list, so it comes from the
            // cached copy.
            RestartScene();
            StopServer();
            Run(0.1f);
            Assert.Contains("com.example.cheattool", CheatApps.Apps);
        }

        /// <summary>
        /// The cross-promotion manager as a scene holds it with its MediaId set in the inspector
        /// </summary>
        private AdvertisementManager Promotion(string mediaId)
        {
            GameObject go = new GameObject("Promotion");
            // Kept inactive until Url and MediaId are set, so the manager sees them when it
            // activates, as a MediaId set in the inspector would be.
            go.SetActive(false);
            AdvertisementManager promotion = go.AddComponent<AdvertisementManager>();
            promotion.Url = Server.Url(Routes.Lists + "GameList.xml");
            promotion.MediaId = mediaId;
            go.SetActive(true);
            return promotion;
        }

        /// <summary>
        /// The inbox page of the main menu, with its list and item prefab, as the scene holds it
        /// </summary>
        private static EmailPage BuildInbox()
        {
            GameObject go = Page("Inbox");
            EmailPage page = go.AddComponent<EmailPage>();
            page.ScrollView = go.AddComponent<ScrollRect>();
            page.Content = new GameObject("Content").AddComponent<RectTransform>();
            page.Content.SetParent(go.transform);
            GameObject prefab = new GameObject("EmailItem");
            // The prefab is also registered as a resource under Tests/EmailItem, besides being set
            // as the page's ItemPrefab.
            EngineLoop.SetResource("Tests/EmailItem", prefab);
            EmailItem item = prefab.AddComponent<EmailItem>();
            item.Title = Child<Text>("Title", prefab);
            item.Text = Child<Text>("Text", prefab);
            item.Icon = Child<Image>("Icon", prefab);
            item.Link = Child<Button>("Link", prefab);
            page.ItemPrefab = prefab;
            return page;
        }

        /// <summary>
        /// The cross-promotion page of the main menu, as the scene holds it
        /// </summary>
        private static AdvertisementPage BuildPromotionPage(AdvertisementManager manager)
        {
            GameObject go = Page("Promotion");
            AdvertisementPage page = go.AddComponent<AdvertisementPage>();
            page.Manager = manager;
            page.Image = Child<Image>("Image", go);
            page.GameTitle = Child<Text>("Title", go);
            page.GameDescription = Child<Text>("Description", go);
            return page;
        }

        private static GameObject Page(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(GameMainMenu.Instance.transform);
            go.AddComponent<CanvasGroup>();
            // The page scale curve runs from 0.8 at time 0 to 1 at 0.3; pages start inactive under
            // the main menu's transform with a CanvasGroup.
            go.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(0.3f, 1f));
            return go;
        }

        private static T Child<T>(string name, GameObject parent) where T : Component
        {
            // Each call makes a fresh child GameObject carrying a single component of type T and
            // returns that component.
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }
    }
}
