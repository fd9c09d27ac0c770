/*
 * Drives the main menu through xunit facts on the GameTest harness. Each fact builds the first
 * scene, advances simulated time with Run and feeds the menu key through EngineLoop. It then
 * checks the menu singleton, the save data and the scene manager. Scene loads are watched by a
 * sceneLoaded handler from BuildLoadingSceneOnLoad, which also fills the Loading scene with its
 * components. MenuCloudQuitTests repeats the quit path on the ServerTest harness, where a cloud
 * account exists, and Dispose fails any test during which EngineLoop collected an exception.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Framework.GUI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 4: the main menu the start builds (fade, start page, top bar, music, banner), back and
    /// quit, scene changes through the loading screen, and the menu framework's page stack.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Read from the singleton on every access rather than stored, so after Restart and a
        /// second BuildFirstScene it reaches the menu that is current then.
        /// </summary>
        private GameMainMenu Menu { get { return GameMainMenu.Instance; } }

        [Fact]
        public void StartBringsUpTheMainMenuWithTheSavedCountersMusicOneAndTheBanner()
        {
            BuildFirstScene();
            SaveGame.AddCoin(120);
            SaveGame.AddLife(2);
            // Saving and then restarting before the scene under test is built means the top bar
            // must show counters read back from the save, not values still held in memory.
            SaveGame.MyInstance.Save();
            Restart();
            BuildFirstScene();
            // A second page parented under the menu lets the test check that only the start page
            // is activated while other pages stay hidden.
            GameObject other = new GameObject("OptionsPage", typeof(MenuPage));
            other.transform.SetParent(Menu.transform);

            // At 0.2 s the hole fade is still running, so its alpha lies strictly between the
            // ends; one more second must bring it to exactly zero.
            Run(0.2f);
            Fading hole = HoleFadeScreen.Instance.Fading;
            Assert.True(hole.IsFadeIn);
            Assert.InRange(hole.Alpha, 0.01f, 0.99f);
            Run(1f);

            Assert.Equal(0f, hole.Alpha);
            Assert.Same(Menu.StartPage, Menu.TopPage);
            Assert.True(Menu.StartPage.gameObject.activeSelf);
            Assert.False(other.activeSelf);
            // Labels are compared as exact strings, so these expectations depend on how the top
            // bar formats the saved numbers.
            Assert.Equal("۱۲۰", TopBarText("Coins"));
            Assert.Equal("۷", TopBarText("Lifes"));
            Assert.Equal("۳", TopBarText("Mushrooms"));
            // Instantiated prefabs carry the (Clone) suffix, and exactly one of the two menu
            // tracks may exist.
            Assert.True(Exists("MenuMusic1(Clone)"));
            Assert.False(Exists("MenuMusic2(Clone)"));
            Assert.True(AdadPlugin.Instance.IsBannerEnabled);
            Assert.True(AdOffset.IsEnable);
        }

        [Fact]
        public void MenuMusicTwoAndNoBannerForAPlayerWithoutLivesWhoDisabledAds()
        {
            BuildFirstScene();
            // Zero lives and disabled ads are set after BuildFirstScene but before the first Run,
            // and the music and banner choice must still follow them.
            SaveGame.MyInstance.Profile.Lifes = 0;
            SaveGame.MyInstance.Profile.DisableAds = true;

            Run(0.2f);

            Assert.True(Exists("MenuMusic2(Clone)"));
            Assert.False(Exists("MenuMusic1(Clone)"));
            Assert.False(AdadPlugin.Instance.IsBannerEnabled);
            Assert.False(AdOffset.IsEnable);
        }

        [Fact]
        public void BackTwiceOnTheStartPageSavesLocallyAndQuitsWithoutAServer()
        {
            BuildFirstScene();
            // 1.5 s lets the start fade finish before the menu key is used.
            Run(1.5f);
            // Changed only in memory; the value read after Restart shows that quitting wrote it to
            // the local save.
            SaveGame.MyInstance.Profile.Coins = 77;

            // Two presses within the same few frames count as the double back that quits from the
            // start page.
            PressBack();
            PressBack();
            Run(0.5f);

            // Half a second later the game is marked unloaded and the loader's screen is fading
            // out, but quit is only called after a further 1.5 s.
            Assert.False(InitializeGame.GameLoaded);
            Assert.True(LevelLoader.MyInstance.FadeScreen.IsFadeOut);
            Assert.False(EngineLoop.QuitCalled);
            Run(1.5f);
            Assert.True(EngineLoop.QuitCalled);
            Restart();
            BuildFirstScene();
            Assert.Equal(77, SaveGame.Coins);
        }

        [Fact]
        public void BackOnAnotherPageReturnsToThePreviousPage()
        {
            BuildFirstScene();
            Run(1.5f);
            // Opening the life store pushes the store page and hides the start page.
            Menu.GetComponentInChildren<MenuTopBar>().ShowStoreLife();
            Run(0.5f);
            Assert.Same(SharedMenu.Instance.Store, Menu.TopPage);
            Assert.False(Menu.StartPage.gameObject.activeSelf);

            // Back on a page other than the start page pops it and must not reach the quit path.
            PressBack();
            Run(0.5f);

            Assert.Same(Menu.StartPage, Menu.TopPage);
            Assert.True(Menu.StartPage.gameObject.activeSelf);
            Assert.False(SharedMenu.Instance.Store.gameObject.activeSelf);
            Assert.False(EngineLoop.QuitCalled);
        }

        [Fact]
        public void Loading2GoesThroughTheLoadingSceneToTheLevel()
        {
            // Registered before the first scene, so the returned list records every later scene
            // load in order.
            List<string> scenes = BuildLoadingSceneOnLoad(null);
            BuildFirstScene();
            Run(1.5f);
            SaveGame.ContinueLevel = "world1-2";

            LevelLoader.MyInstance.Loading2(SaveGame.ContinueLevel);
            // At 1.4 s the hole fade has reached full black, but no scene has loaded yet; the
            // Loading scene and then the level follow within the next 2 s.
            Run(1.4f);
            Assert.Equal(1f, HoleFadeScreen.Instance.Fading.Alpha);
            Assert.Empty(scenes);
            Run(2f);

            Assert.Equal(new[] { "Loading", "world1-2" }, scenes);
            Assert.Equal("world1-2", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LoadingALevelFourWaitsForTheBowserPreviewBeforeActivatingTheLevel()
        {
            GameObject bowser = null;
            // The callback captures the Bowser object built when the Loading scene arrives, so its
            // activity can be checked.
            BuildLoadingSceneOnLoad(b => bowser = b);
            BuildFirstScene();
            Run(1.5f);
            SaveGame.ContinueLevel = "world1-4";

            LevelLoader.MyInstance.Loading2(SaveGame.ContinueLevel);
            // After 3.1 s the preview is active and the Loading scene is still the active one;
            // world1-4 becomes active only within the next half second.
            Run(3.1f);

            Assert.True(bowser.activeSelf);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Run(0.5f);
            Assert.Equal("world1-4", SceneManager.GetActiveScene().name);
        }

        #region Rules the menu rests on

        [Fact]
        public void PageStackShowsAPageOnceGoesBackOnlyFromTheTopAndKeepsTheStartPage()
        {
            BuildFirstScene();
            // Both pages start hidden under the menu, as Page builds them.
            MenuPage a = Page("PageA"), b = Page("PageB");
            Run(1.5f);

            // Showing a page already on the stack is ignored, so three calls leave the start page,
            // a and b, with b on top and a hidden.
            Menu.ShowPage(a);
            Menu.ShowPage(b);
            Menu.ShowPage(a);
            Assert.Equal(3, Menu.PageStackCount);
            Assert.Same(b, Menu.TopPage);
            Assert.False(a.gameObject.activeSelf);
            // Back for a page that is not on top, whether called on the page or on the menu,
            // leaves the stack unchanged.
            a.Back();
            Menu.Back(a);
            Assert.Equal(3, Menu.PageStackCount);

            Menu.Back();
            Assert.True(a.gameObject.activeSelf);
            Assert.False(b.gameObject.activeSelf);
            // Back calls past the start page are ignored: it stays as the single entry and stays
            // visible.
            Menu.Back();
            Menu.Back();
            Assert.Equal(1, Menu.PageStackCount);
            Assert.True(Menu.StartPage.gameObject.activeSelf);
        }

        [Fact]
        public void DialogCoversThePageRefusesBackWithoutAResultAndShowsQueuedRequestsInTurn()
        {
            BuildFirstScene();
            Run(1.5f);
            Dialog ask = SharedMenu.Instance.AskDialog;
            List<DialogResult> answers = new List<DialogResult>();

            // Both requests go to the same dialog; only the first is shown, and each callback
            // later receives the result for its own request.
            ask.ShowDialog("First", "?", null, r => answers.Add(r));
            ask.ShowDialog("Second", "?", null, r => answers.Add(r));
            Run(0.5f);
            // The dialog sits above the page stack without hiding the start page under it.
            Assert.Same(ask, Menu.TopDialog);
            Assert.Same(Menu.StartPage, Menu.TopPage);
            Assert.True(Menu.StartPage.gameObject.activeSelf);
            // With no BackResult set, the menu key neither closes the dialog nor reaches the start
            // page's double-back quit.
            PressBack();
            PressBack();
            Run(2.5f);
            Assert.Same(ask, Menu.TopDialog);
            Assert.Empty(answers);
            Assert.False(EngineLoop.QuitCalled);

            // Closing with Yes answers the first request and brings up the queued one, so the same
            // dialog is still on top.
            ask.Close(DialogResult.Yes);
            Run(0.5f);
            Assert.Equal(new[] { DialogResult.Yes }, answers);
            Assert.Same(ask, Menu.TopDialog);
            // Once BackResult is set, the menu key closes the dialog and reports that result to
            // the second callback.
            ask.BackResult = DialogResult.No;
            PressBack();
            Run(0.5f);

            Assert.Equal(new[] { DialogResult.Yes, DialogResult.No }, answers);
            Assert.Null(Menu.TopDialog);
            Assert.False(ask.gameObject.activeSelf);
            Assert.True(Menu.StartPage.gameObject.activeSelf);
        }

        [Fact]
        public void DialogShownAgainWhileItsHideIsPendingStaysShown()
        {
            BuildFirstScene();
            Run(1.5f);
            Dialog ask = SharedMenu.Instance.AskDialog;
            ask.ShowDialog("First", "?", null);
            Run(0.1f);

            // Close starts a hide that is still pending when the second ShowDialog comes in; the
            // dialog must end up shown, not hidden by that earlier close.
            ask.Close(DialogResult.Yes);
            ask.ShowDialog("Second", "?", null);
            Run(1.5f);

            Assert.Same(ask, Menu.TopDialog);
            Assert.True(ask.gameObject.activeSelf);
        }

        [Fact]
        public void BackOnTheStartPageDoesNotQuitWhenPressedTooSlowlyOrDuringATutorial()
        {
            BuildFirstScene();
            Run(1.5f);

            // Two presses half a second apart are too slow to count as a double back.
            PressBack();
            Run(0.5f);
            PressBack();
            Run(2.5f);
            Assert.False(EngineLoop.QuitCalled);
            // Any Tutorial object in the scene blocks the quit, even for a quick double press.
            new GameObject("Tutorial", typeof(Tutorial));
            PressBack();
            PressBack();
            Run(2.5f);

            Assert.False(EngineLoop.QuitCalled);
            Assert.Same(Menu.StartPage, Menu.TopPage);
        }

        [Fact]
        public void TopBarOpensTheStoreOnlyFromTheStartPageWithoutADialog()
        {
            BuildFirstScene();
            MenuPage other = Page("Other");
            Run(1.5f);
            MenuTopBar bar = Menu.GetComponentInChildren<MenuTopBar>();

            // Store requests from the top bar are ignored while another page is on top or a dialog
            // is open, so the store never becomes active here.
            Menu.ShowPage(other);
            bar.ShowStoreLife();
            Assert.Same(other, Menu.TopPage);
            Menu.Back();
            SharedMenu.Instance.AskDialog.ShowDialog("Ask", "?", null);
            bar.ShowStoreMushroom();

            Assert.Equal(2, Menu.PageStackCount);
            Assert.False(SharedMenu.Instance.Store.gameObject.activeSelf);
        }

        [Fact]
        public void StartPageOffersContinueAfterItsDelayOnceTheCloudAccountWasTried()
        {
            BuildFirstScene();
            InitGameContinue resume = Menu.StartPage.GetComponent<InitGameContinue>();

            // The continue control shows its loading indicator first and switches to the button
            // after its delay, here somewhere between 1 s and 3.5 s.
            Run(1f);
            Assert.True(resume.Loading.activeSelf);
            Assert.False(resume.Button.activeSelf);
            Run(2.5f);

            Assert.True(resume.Button.activeSelf);
            Assert.False(resume.Loading.activeSelf);
        }

        [Fact]
        public void LoadFadesTheScreenAndLoadsDirectlyWhileTheGameIsFrozenAndIgnoresASecondRequest()
        {
            List<string> scenes = BuildLoadingSceneOnLoad(null);
            BuildFirstScene();
            Run(1.5f);
            Fading screen = LevelLoader.MyInstance.FadeScreen;
            // With timeScale at zero, the fade and the load below must still run to completion.
            Time.timeScale = 0;

            // The second request, made while the first is still running, is dropped; Load also
            // goes straight to its scene, so the Loading scene never appears in the list.
            LevelLoader.MyInstance.Load("Tutorial");
            LevelLoader.MyInstance.Load2("mainmenu");
            Run(1.2f);
            // The screen is fully black by 1.2 s and clear again by 2.7 s.
            Assert.Equal(1f, screen.Alpha);
            Run(1.5f);

            Assert.Equal(new[] { "Tutorial" }, scenes);
            Assert.Equal(0f, screen.Alpha);
        }

        [Fact]
        public void LoadNextLevelContinuesWithTheLevelAfterTheActiveOne()
        {
            List<string> scenes = BuildLoadingSceneOnLoad(null);
            BuildFirstScene();
            // Loading world1-4 directly makes it the active scene that LoadNextLevel counts from;
            // after the fourth level the next one is world2-1, reached through the Loading scene.
            SceneManager.LoadScene("world1-4");
            Run(0.5f);

            LevelLoader.MyInstance.LoadNextLevel();
            Run(4f);

            Assert.Equal("world2-1", SaveGame.ContinueLevel);
            Assert.Equal(new[] { "world1-4", "Loading", "world2-1" }, scenes);
        }

        #endregion

        public override void Dispose()
        {
            // Copied before base.Dispose so the check uses what was collected during the test;
            // asserting after teardown lets teardown run even when this fails.
            System.Exception[] exceptions = System.Linq.Enumerable.ToArray(EngineLoop.Exceptions);
            base.Dispose();
            Assert.Empty(exceptions);
        }

        #region Helpers

        /// <summary>
        /// The menu key pressed and released (two frames)
        /// </summary>
        internal static void PressBack()
        {
            // Press and release each get their own frame, so input sees a key-down and then a
            // key-up.
            EngineLoop.Press(KeyCode.Escape);
            EngineLoop.Frame();
            EngineLoop.Release(KeyCode.Escape);
            EngineLoop.Frame();
        }

        /// <summary>
        /// Whether an object of that name is in the world
        /// </summary>
        private static bool Exists(string name)
        {
            // FindObjectsOfType skips inactive objects, so a hidden object of that name counts as
            // absent.
            return System.Array.Exists(Object.FindObjectsOfType<Transform>(), t => t.name == name);
        }

        /// <summary>
        /// A plain page of the main menu, hidden, as the scene holds it before it wakes
        /// </summary>
        private MenuPage Page(string name)
        {
            // Left inactive under the menu, so it starts hidden like a page the menu has not shown
            // yet.
            GameObject go = new GameObject(name, typeof(MenuPage));
            go.SetActive(false);
            go.transform.SetParent(Menu.transform);
            return go.GetComponent<MenuPage>();
        }

        private string TopBarText(string name)
        {
            // The label has to sit at the path TopBar/name under the menu root and carry a Text
            // component.
            return FindChild(Menu.transform, "TopBar/" + name).GetComponent<Text>().text;
        }

        /// <summary>
        /// Records each scene loaded; the "Loading" scene gets what it holds: the game's Loading
        /// with its Fading and the Bowser preview (a 2 s clip), given to bowserBuilt.
        /// </summary>
        private static List<string> BuildLoadingSceneOnLoad(System.Action<GameObject> bowserBuilt)
        {
            List<string> scenes = new List<string>();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Every loaded scene name is recorded, not only Loading.
                scenes.Add(scene.name);
                if (scene.name != "Loading") return;
                // The root stays inactive while Fading and Loading are added and Bowser is
                // attached, so the components first wake with their references already set.
                GameObject root = new GameObject("Loading");
                root.SetActive(false);
                root.AddComponent<Fading>();
                Loading loading = root.AddComponent<Loading>();
                loading.Bowser = new GameObject("Bowser");
                loading.Bowser.transform.SetParent(root.transform);
                // 44100 * 2 samples at 44100 Hz mono makes a clip of 2 s.
                loading.Bowser.AddComponent<AudioSource>().clip = AudioClip.Create("Bowser", 44100 * 2, 1, 44100, false);
                root.SetActive(true);
                if (bowserBuilt != null) bowserBuilt(loading.Bowser);
            };
            return scenes;
        }

        #endregion
    }

    /// <summary>
    /// Issue 4: quitting from the main menu once the cloud game was loaded from the server stand-in.
    /// </summary>
    public class MenuCloudQuitTests : ServerTest
    {
        [Fact]
        public void BackTwiceWithTheCloudGameLoadedSavesToTheCloudThenQuits()
        {
            // Half a second on the ServerTest scene is enough for the cloud game to load, which
            // switches quitting to the cloud path.
            BuildScene();
            Run(0.5f);
            Assert.True(InitializeGame.GameLoaded);

            MenuTests.PressBack();
            MenuTests.PressBack();
            // The quit overlay is already up right after the second press, before any time runs.
            Assert.True(GameMainMenu.Instance.QuitOverlay.activeSelf);
            Run(0.3f);
            // Within 0.3 s the account on the server has a non-empty save, so the cloud save comes
            // first and quit follows within a further 3 s.
            Assert.False(string.IsNullOrEmpty(Server.State.FindAccount(Profile.UserId).Save));
            Run(3f);

            Assert.True(EngineLoop.QuitCalled);
        }

        [Fact]
        public void QuitIsNotHeldWhenTheCloudSaveFails()
        {
            BuildScene();
            Run(0.5f);
            // With the server stopped the cloud save fails, and quit must still follow within 3 s.
            StopServer();

            MenuTests.PressBack();
            MenuTests.PressBack();
            Run(3f);

            Assert.True(EngineLoop.QuitCalled);
        }
    }
}
