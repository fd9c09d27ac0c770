/*
 * Runs xUnit facts against a level built in-process and driven frame by frame through the engine
 * loop. The facts feed axes, keys, touches, triggers and collisions, then check the game's shared
 * state: the pause flag, the time scale, the save data and the active scene. Most facts begin with
 * StartLevel. The scene parts a fact needs come from the private helpers at the end, several of
 * them built inactive so their fields are set before they wake. Facts that cross a reload call
 * Restart and then BuildLevel again, so only the persisted save carries state from the first half
 * of the fact to the second.
 */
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
    /// Issue 7: around a level — pause, game over and free lives, checkpoints and save-me, pipes
    /// and beanstalks, buy time. Each test builds the level (LevelScene) with the parts its scene
    /// holds for the job: the pause menu always, and the checkpoint button, Saver, pipes, bean box,
    /// buy-time page or game-over scene where the job needs them.
    /// </summary>
    public class LevelTests : GameTest
    {
        /// <summary>
        /// Pausing via the HUD button and the gamepad key: time stops, the pause page's Settings
        /// and Store pages stack and pop, and Quit asks first, then goes to the main menu with time
        /// running again.
        /// </summary>
        [Fact]
        public void PauseButtonAndGamepadKeyPauseTheLevelAndThePageContinuesOpensPagesAndQuits()
        {
            LevelScene level = StartLevel();
            GamePauseMenu pause = GamePauseMenu.MyInstance;
            PausePage page = (PausePage)pause.StartPage;
            // The button built by LevelScene has no listener, so PauseGame is added here; without
            // it the Invoke below would reach nothing.
            level.Hud.Pause.onClick.AddListener(level.Hud.PauseGame);

            level.Hud.Pause.onClick.Invoke();
            // TimeLeft is taken before a full second of frames: while paused with timeScale 0 it
            // must stay equal, and after Continue it must fall below it.
            float left = level.Timer.TimeLeft;
            Run(1);
            Assert.True(Global.IsGamePaused);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(left, level.Timer.TimeLeft);
            Assert.True(page.gameObject.activeSelf);
            Assert.True(pause.BackBlock.activeSelf);
            Assert.False(level.Hud.GetComponent<CanvasGroup>().interactable);

            // Settings and Store each push onto the pause menu's stack and Back pops each, so
            // after two pushes and two Backs the pause page is on top again.
            page.ShowSettings();
            Assert.Same(SharedMenu.Instance.Settings, pause.TopPage);
            Assert.True(pause.TopPage.gameObject.activeSelf);
            pause.Back();
            page.ShowStore();
            Assert.Same(SharedMenu.Instance.Store, pause.TopPage);
            pause.Back();
            Assert.Same(page, pause.TopPage);

            page.Continue();
            Run(1);
            Assert.False(Global.IsGamePaused);
            Assert.Equal(1, Time.timeScale);
            Assert.True(level.Timer.TimeLeft < left);
            Assert.False(pause.BackBlock.activeSelf);
            Assert.True(level.Hud.GetComponent<CanvasGroup>().interactable);

            // The controller setting is switched to GamePad before the press, and the key is held
            // over Run(0.1f) so frames see it down before the release.
            GlobalSettings.MyInstance.Controller = ControllerType.GamePad;
            EngineLoop.Press(KeyCode.Joystick1Button11);
            Run(0.1f);
            EngineLoop.Release(KeyCode.Joystick1Button11);
            Assert.True(Global.IsGamePaused);

            // Quit only puts the ask dialog on top; the Yes result is what leads, 3 s of frames
            // later, to the main menu with pause cleared and timeScale 1.
            page.Quit();
            Assert.Same(SharedMenu.Instance.AskDialog, pause.TopDialog);
            SharedMenu.Instance.AskDialog.Close(DialogResult.Yes);
            Run(3);
            Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
            Assert.False(Global.IsGamePaused);
            Assert.Equal(1, Time.timeScale);

            // The engine builds the menu's scene again: its hole opens.
            Program.BuildMainMenu();
            // Two seconds let the fade run; an alpha of 0 is a fully transparent fade screen.
            Run(2);
            Assert.Equal(0f, HoleFadeScreen.Instance.Fading.Alpha);
        }

        /// <summary>
        /// The flag is built inactive so Sound, FlagRenderer and PassTexture are set before
        /// CheckPoint wakes; the first entry swings it, swaps the material's texture and disables
        /// the trigger collider, so a second entry changes nothing.
        /// </summary>
        [Fact]
        public void AFixedFlagSwingsAndMarksItselfPassedOnTheFirstEntryOnly()
        {
            LevelScene level = StartLevel();
            GameObject go = new GameObject("CheckPoint");
            go.SetActive(false);
            go.transform.position = new Vector3(2, 0, 0);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            go.AddComponent<AudioSource>();
            Animator animator = Child("Flag", go).AddComponent<Animator>();
            CheckPoint flag = go.AddComponent<CheckPoint>();
            flag.Sound = AudioClip.Create("Pass", 44100, 1, 44100, false);
            flag.FlagRenderer = animator.gameObject.AddComponent<SkinnedMeshRenderer>();
            flag.PassTexture = new Texture2D(1, 1);
            go.SetActive(true);
            // It hides itself when it wakes; the level shows it again.
            Assert.False(go.activeSelf);
            go.SetActive(true);

            level.EnterTrigger(box);
            Assert.True(animator.GetBool("Swing"));
            Assert.Same(flag.PassTexture, flag.FlagRenderer.material.mainTexture);
            Assert.False(box.enabled);
            // Swing is cleared by hand so the second entry can show that no new swing is set.
            animator.SetBool("Swing", false);
            level.EnterTrigger(box);
            Assert.False(animator.GetBool("Swing"));
        }

        /// <summary>
        /// A checkpoint round trip: position, time, coins, one deactivated and one moved SaveObject
        /// are saved by the click, then compared with the level rebuilt after Restart.
        /// </summary>
        [Fact]
        public void TheCheckPointButtonSavesForALifeAndTheNextStartOfTheLevelRestoresIt()
        {
            LevelScene level = StartLevel();
            SaveObject[] objects = AddSaveObjects("Goomba", "Lift");
            DynamicCheckPointSaver saver = BuildCheckPointButton(level);
            Button button = saver.GetComponent<Button>();
            WalkRight(3);
            SaveGame.AddCoin(7, false);
            // Deactivating one object and moving the other covers both kinds of saved state, the
            // active flag and the position.
            objects[0].gameObject.SetActive(false);
            objects[1].transform.position = new Vector3(5, 3, 0);
            // WalkRight already stood 0.5 s, so at 1 s of standing still the button is still
            // charging and by 2 s it is ready.
            Run(0.5f);
            Assert.False(button.interactable);
            Run(1);
            Assert.True(button.interactable);

            Vector3 position = level.Player.transform.position;
            float time = level.Timer.TimeLeft;
            button.onClick.Invoke();
            Run(0.1f);

            // The save costs one life, from StartLifeCount down by one.
            Assert.Equal(SaveGame.StartLifeCount - 1, SaveGame.Lifes);
            Assert.NotNull(Object.FindObjectOfType<DynamicCheckPoint>());
            // More than 10 units from the start at x 0, so the restored position can't be mistaken
            // for a fresh start.
            Assert.True(position.x > 10);

            // The rebuilt level gets the same names and so the same Ids 1 and 2, which is what
            // lets the saved states find their objects.
            Restart();
            level = BuildLevel();
            objects = AddSaveObjects("Goomba", "Lift");
            BuildCheckPointButton(level);
            // After only 0.05 s the player must be within 0.1 of the saved spot and TimeLeft at
            // half the saved time, so a save at 100 s left restores 50 ± 0.1.
            Run(0.05f);
            Assert.True(Vector3.Distance(position, level.Player.transform.position) < 0.1f);
            Assert.Equal(time / 2, level.Timer.TimeLeft, 0.1f);
            Assert.Equal(7, SaveGame.LevelCoins);
            Assert.False(objects[0].gameObject.activeSelf);
            Assert.Equal(new Vector3(5, 3, 0), objects[1].transform.position);
            Assert.NotNull(Object.FindObjectOfType<DynamicCheckPoint>());
        }

        /// <summary>
        /// A death after a checkpoint: the rebuilt level has one life fewer than just after the
        /// save, and the player comes back Small although it was Big when saved.
        /// </summary>
        [Fact]
        public void ADeathIsSavedAndTheLevelComesBackSmallAtTheCheckPoint()
        {
            LevelScene level = StartLevel();
            Button button = BuildCheckPointButton(level).GetComponent<Button>();
            level.Player.Size = PlayerSize.Big;
            // 1.5 s of standing on top of StartLevel's 0.5 s lets the button charge before the
            // click.
            Run(1.5f);
            button.onClick.Invoke();
            Run(0.1f);
            int lifes = SaveGame.Lifes;
            level.Player.Die();
            // DeadTime plus 2 s covers the death and the switch to the Loading scene.
            Run(level.Player.DeadTime + 2);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);

            Restart();
            level = BuildLevel();
            BuildCheckPointButton(level);
            Run(0.05f);
            Assert.Equal(lifes - 1, SaveGame.Lifes);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
        }

        /// <summary>
        /// Save-me after a death: the offered video's SaveMe button brings in the marker, a tap
        /// places the new player, who comes back Small with 30 s left and blinking, without a
        /// reload.
        /// </summary>
        [Fact]
        public void AfterADeathTheSaveMeVideoLetsThePlayerTapWhereToComeBackSmallWith30SecondsAndBlinking()
        {
            LevelScene level = StartLevel();
            // The video, the Saver with its marker and a Button on SaveMe are all set up before
            // the death, since the SaveMe panel is checked right after it.
            OfferVideo(InterstitialUI.MyInstance.SaveMeZone);
            BuildSaver(level);
            level.Hud.SaveMe.AddComponent<Button>();
            level.Player.Size = PlayerSize.Big;
            // ReTime(40) gives a known time, so a TimeLeft of 29–30 after the revive comes from
            // the 30 s the save-me gives and not from the 40 left before.
            level.Timer.ReTime(40);
            Player dead = level.Player;
            dead.Die();
            Run(dead.DeadTime + 0.1f);
            Assert.True(level.Hud.SaveMe.activeSelf);

            level.Hud.SaveMe.GetComponent<Button>().onClick.Invoke();
            Run(0.5f);
            PlayerSaveDummy dummy = Object.FindObjectOfType<PlayerSaveDummy>();
            Assert.NotNull(dummy);
            Assert.False(level.Hud.SaveMe.activeSelf);
            Assert.True(level.Hud.SaveMeInfo.activeSelf);

            // One touch begins at screen point (100, 100) for a single frame, then the touches are
            // cleared; that tap chooses where the player comes back.
            EngineLoop.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(100, 100) });
            EngineLoop.Frame();
            EngineLoop.SetTouches();
            // The revive makes a new Player instance, so up to 100 frames wait for Player.Instance
            // to differ from the dead one.
            for (int i = 0; i < 100 && level.Player == dead; i++)
                EngineLoop.Frame();
            Player player = level.Player;
            Run(0.1f);
            level.StandOnGround();
            Run(0.5f);

            Assert.NotSame(dead, player);
            Assert.False(player.IsDead);
            Assert.Equal(PlayerSize.Small, player.Size);
            Assert.True(level.Timer.TimeLeft >= 29 && level.Timer.TimeLeft <= 30);
            // blinking: the shown body's mesh is hidden and shown again within an interval or so
            Renderer mesh = player.GetComponentInChildren<SkinnedMeshRenderer>();
            // Up to 10 frames are watched for the mesh's enabled flag to flip; a flip within them
            // is the blink.
            bool shown = mesh.enabled;
            for (int i = 0; i < 10 && mesh.enabled == shown; i++)
                EngineLoop.Frame();
            Assert.NotEqual(shown, mesh.enabled);
            Assert.False(level.Hud.SaveMeInfo.activeSelf);
            // Lives at StartLifeCount - 1 and the scene still world1-1 show the revive happened in
            // place, with no reload.
            Assert.Equal(SaveGame.StartLifeCount - 1, SaveGame.Lifes);
            Assert.Equal("world1-1", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// A down-pipe moves the player, camera height and dead height to the bonus room; the bonus
        /// pipe there asks first, pausing the game, and its Yes runs the way back.
        /// </summary>
        [Fact]
        public void DownOnAPipeTakesThePlayerToTheBonusRoomAndTheConfirmedPipeThereBack()
        {
            LevelScene level = StartLevel();
            // The first pipe stands at x 0 under the player and leads to (100, 0, 0); CameraY 20
            // and DeadHeight -30 are what the transition must hand to the camera and
            // LevelSettings.
            Transition down = BuildPipe("Pipe", 0, new Vector3(100, 0, 0)).GetComponent<Transition>();
            down.CameraY = 20;
            down.DeadHeight = -30;
            // The bonus pipe at x 101 leads back to (20, 0, 0).
            Transition back = BuildPipe("BonusPipe", 101, new Vector3(20, 0, 0)).GetComponent<Transition>();
            PipeTrigger trigger = down.gameObject.AddComponent<PipeTrigger>();
            trigger.Pipe = down.GetComponent<Pipe>();
            PipeConfirmTrigger confirm = back.gameObject.AddComponent<PipeConfirmTrigger>();
            confirm.Pipe = back.GetComponent<Pipe>();
            confirm.InDirection = PipeDirection.Right;
            confirm.Dialog = BuildPipeDialog();
            Collider player = level.Player.GetComponent<Collider>();

            // A stay with no input starts nothing: TansitionEnable is still false 0.5 s later.
            EngineLoop.SendTrigger(trigger.gameObject, "OnTriggerStay", player);
            Run(0.5f);
            Assert.False(Transition.TansitionEnable);
            // Down is held only while the one OnTriggerStay is sent, then released; the transition
            // it starts runs on its own.
            EngineLoop.SetAxis("Vertical", -1);
            EngineLoop.SendTrigger(trigger.gameObject, "OnTriggerStay", player);
            EngineLoop.SetAxis("Vertical", 0);
            RunTransition();
            Assert.Equal(new Vector3(100, 0, 0), level.Player.transform.position);
            Assert.Equal(20, level.Camera.transform.position.y);
            Assert.Equal(-30, level.Settings.DeadHeight);

            // Land waits for the player to come down at the bonus room before the confirm trigger
            // sees it.
            Land(level);
            EngineLoop.SendTrigger(confirm.gameObject, "OnTriggerStay", player);
            Assert.True(Global.IsGamePaused);
            Assert.True(confirm.Dialog.StartPage.gameObject.activeSelf);
            // The question's yes button, as the scene's persistent listener calls the trigger's GoTo
            Button yes = Child("Yes", confirm.Dialog.StartPage.gameObject).AddComponent<Button>();
            // GoTo is non-public, so reflection calls it on the confirm trigger.
            yes.onClick.AddListener(() => typeof(PipeConfirmTrigger).GetMethod("GoTo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(confirm, null));
            yes.onClick.Invoke();
            // Back closes the question; the game must be unpaused before the transition's frames
            // can run.
            confirm.Dialog.Back();
            Assert.False(Global.IsGamePaused);
            RunTransition();
            Assert.Equal(new Vector3(20, 0, 0), level.Player.transform.position);
        }

        /// <summary>
        /// A head hit from below on the question box spawns a bean above it carrying the box's
        /// destination; once it stops growing, entering it runs the climb to (200, 10, 0) with the
        /// camera at the box's CameraY.
        /// </summary>
        [Fact]
        public void ABeanFromAQuestionBoxGrowsAndClimbingItTakesThePlayerToTheSky()
        {
            LevelScene level = StartLevel();
            // The box is 3 up over the player on the ground, and its bean leads to (200, 10, 0).
            QBoxMagicBean box = BuildBeanBox(new Vector3(0, 3, 0), new Vector3(200, 10, 0));
            // Space is pressed for one frame to start the jump.
            EngineLoop.Press(KeyCode.Space);
            EngineLoop.Frame();
            EngineLoop.Release(KeyCode.Space);
            Vector3 head = level.Player.transform.position + Vector3.up * level.Player.Height;
            // The normal points to the first object, the player below the box, so the head hit is
            // sent with Vector3.down.
            LevelScene.Collide(level.Player.gameObject, box.GetComponent<Collider>(), head, Vector3.down);
            Land(level);
            Run(0.5f);
            MagicBean bean = Object.FindObjectOfType<MagicBean>();
            Assert.NotNull(bean);
            // SpawnPosition is one unit above the box, so a box at (0, 3, 0) spawns the bean at
            // (0, 4, 0).
            Assert.Equal(box.SpawnPosition.position, bean.transform.position);
            Assert.Equal(box.GetComponent<Transition>().DestPosition, bean.GetComponent<Transition>().DestPosition);
            Run(1);
            // A further second on, the MagicBean component must be disabled before the player
            // enters the bean's trigger.
            Assert.False(bean.enabled);

            level.EnterTrigger(bean.GetComponent<Collider>());
            RunTransition();
            Assert.Equal(new Vector3(200, 10, 0), level.Player.transform.position);
            // The camera's height after the climb is the CameraY 12 of the box's Transition.
            Assert.Equal(12, level.Camera.transform.position.y);
        }

        /// <summary>
        /// With no lives left the death goes to GameOver, whose options come after its music: a
        /// video life, a life bought with coins, then Continue back into the level.
        /// </summary>
        [Fact]
        public void WithNoLivesGameOverOffersAVideoLifeABoughtLifeAndContinue()
        {
            LevelScene level = StartLevel();
            // AddLife(1 - Lifes) leaves exactly one life whatever the count, 3 lives getting -2,
            // so the death below takes the last one.
            SaveGame.AddLife(1 - SaveGame.Lifes);
            // The 100 coins pay for the bought life; the check below subtracts the first life
            // package's cost from them.
            SaveGame.AddCoin(100, false);
            level.Player.Die();
            Run(level.Player.DeadTime + 2);
            Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
            Assert.Equal(0, SaveGame.Lifes);

            GameOver gameOver = BuildGameOver();
            OfferVideo(InterstitialUI.MyInstance.GameOverZone);
            // With the 6 s clip from BuildGameOver, the options are still hidden at 4 s and shown
            // by 7 s.
            Run(4);
            Assert.False(gameOver.Options.activeSelf);
            Run(3);
            Assert.True(gameOver.Options.activeSelf);
            Assert.True(gameOver.VideoOption.activeSelf);

            // The watched video adds one life, 0 to 1, and hides the video option.
            gameOver.GetExtraLife();
            Run(0.5f);
            Assert.Equal(1, SaveGame.Lifes);
            Assert.False(gameOver.VideoOption.activeSelf);

            // BuyLife opens the store with its life highlight; Buy goes through the cost dialog,
            // and Yes adds a life, 1 to 2, taking the package's coins, so a 30-coin package leaves
            // 70.
            gameOver.BuyLife();
            Assert.Same(SharedMenu.Instance.Store, gameOver.TopPage);
            Assert.True(SharedMenu.Instance.Store.LifeHighLight.gameObject.activeSelf);
            BuyPackageItem life = SharedMenu.Instance.Store.GetComponentInChildren<BuyPackageItem>();
            Run(0.1f);
            life.Buy();
            SharedMenu.Instance.CostDialog.Close(DialogResult.Yes);
            Run(1.5f);
            Assert.Equal(2, SaveGame.Lifes);
            Assert.Equal(100 - GameDatabase.Instance.Lifes[0].Coins, SaveGame.Coins);
            gameOver.Back();

            // Continue with lives left heads for the Loading scene with world1-1 as the next
            // scene.
            gameOver.Continue();
            Run(2);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Assert.Equal("world1-1", Skill.Framework.SceneLoadManager.NextScene);
        }

        /// <summary>
        /// With no lives, the free-life countdown starts a 110–120 s wait, schedules a notification
        /// and shows its text; when the clock reaches the end, the world's free lives are granted
        /// and the wait is cleared.
        /// </summary>
        [Fact]
        public void TheFreeLifeTimerCountsDownAndGrantsTheFreeLivesOfTheWorld()
        {
            // No level is built: only the first scene, then the GameOver scene with zero lives.
            BuildFirstScene();
            Run(0.5f);
            // A profile saved before the game's reset (new profiles start with GameReset set).
            SaveGame.MyInstance.Profile.GameReset = false;
            // AddLife(-Lifes) sets the count to 0 whatever it was.
            SaveGame.AddLife(-SaveGame.Lifes);
            SceneManager.LoadScene("GameOver");
            Run(0.1f);
            GameOver gameOver = BuildGameOver();
            Text text = Child("FreeLife", gameOver.gameObject).AddComponent<Text>();
            text.gameObject.AddComponent<FreeLifeText>();
            Run(1.1f);

            // 1.1 s after GameOver wakes, the next free life must be 110–120 s away, with a
            // notification scheduled and the countdown text filled.
            System.TimeSpan wait = SaveGame.MyInstance.Profile.NextFreeLifeTime.ToSystem() - System.DateTime.Now;
            Assert.InRange(wait.TotalSeconds, 110, 120);
            Assert.NotEmpty(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled);
            Assert.NotEmpty(text.text);
            Assert.Equal(0, SaveGame.Lifes);

            // The device clock reaches the end of the wait.
            SaveGame.MyInstance.Profile.NextFreeLifeTime = new Skill.Framework.IO.DateTime(System.DateTime.Now, false, false);
            // After 1.1 s more the free lives, 3 here, have been added, the text is empty and
            // NextFreeLifeTime holds a year below 1000, the cleared value this check looks for.
            Run(1.1f);
            Assert.Equal(3, SaveGame.FreeLifeCount);
            Assert.Equal(SaveGame.FreeLifeCount, SaveGame.Lifes);
            Assert.Empty(text.text);
            Assert.True(SaveGame.MyInstance.Profile.NextFreeLifeTime.Year < 1000);
        }

        /// <summary>
        /// When time runs out the time-over info shows; buying 30 s with coins takes their cost,
        /// sets the time to 30 and lets the level go on past the buy wait.
        /// </summary>
        [Fact]
        public void WhenTimeRunsOutTheOfferAdds30SecondsForItsCoins()
        {
            LevelScene level = StartLevel();
            BuyTimePage page = BuildBuyTimePage();
            SaveGame.AddCoin(50, false);
            // ReTime(1) makes the time run out within the next 1.5 s, which shows TimeOverInfo.
            level.Timer.ReTime(1);
            Run(1.5f);
            Assert.True(level.Hud.TimeOverInfo.activeSelf);

            GamePauseMenu.MyInstance.ShowPage(page);
            // The cost label holds CoinsFor30Secons as Format.Convert writes it.
            Assert.Equal(Format.Convert(GameDatabase.Instance.CoinsFor30Secons), page.CoinsCost.text);
            // Buying takes the cost from the 50 coins and sets TimeLeft to exactly 30, hiding the
            // time-over info.
            page.BuyTimeByCoin();
            Assert.Equal(50 - GameDatabase.Instance.CoinsFor30Secons, SaveGame.Coins);
            Assert.Equal(30, level.Timer.TimeLeft);
            Assert.False(level.Hud.TimeOverInfo.activeSelf);
            GamePauseMenu.MyInstance.Back();
            // Past BuyTimeWait plus 1 s the player still lives and the time has begun falling from
            // 30.
            Run(level.Timer.BuyTimeWait + 1);
            Assert.False(level.Player.IsDead);
            Assert.True(level.Timer.TimeLeft < 30);
        }

        #region Rules and error paths

        /// <summary>
        /// Escape pauses, goes back a page from Settings and then resumes, but is ignored while the
        /// interstitial's Loading object is shown or the player is dead.
        /// </summary>
        [Fact]
        public void EscapePausesGoesBackAPageAndResumesButNotOverAVideoOrWhileDead()
        {
            LevelScene level = StartLevel();
            GamePauseMenu pause = GamePauseMenu.MyInstance;
            // Each PressKey is a single press: one frame down, one frame up.
            PressKey(KeyCode.Escape);
            Assert.True(Global.IsGamePaused);
            ((PausePage)pause.StartPage).ShowSettings();
            PressKey(KeyCode.Escape);
            Assert.Same(pause.StartPage, pause.TopPage);
            Assert.True(Global.IsGamePaused);
            PressKey(KeyCode.Escape);
            Assert.False(Global.IsGamePaused);

            // While InterstitialUI's Loading object is active, Escape doesn't pause; it is turned
            // off again so the death case is checked alone.
            InterstitialUI.MyInstance.Loading.SetActive(true);
            PressKey(KeyCode.Escape);
            Assert.False(Global.IsGamePaused);
            InterstitialUI.MyInstance.Loading.SetActive(false);

            // The death disables the HUD's Pause button, and Escape then doesn't pause either.
            level.Player.Die();
            Assert.False(level.Hud.Pause.interactable);
            PressKey(KeyCode.Escape);
            Assert.False(Global.IsGamePaused);
        }

        /// <summary>
        /// Reset shows only once a checkpoint is saved; No keeps the pause and the checkpoint, Yes
        /// clears the checkpoint, unpauses and reloads world1-1 through Loading.
        /// </summary>
        [Fact]
        public void ResetIsOfferedWithACheckPointAndOnYesClearsItAndReloadsTheLevel()
        {
            LevelScene level = StartLevel();
            GamePauseMenu pause = GamePauseMenu.MyInstance;
            level.Hud.PauseGame();
            // Without a saved checkpoint the reset button is hidden; saving one while unpaused
            // makes the next pause show it.
            Assert.False(pause.ResetLevelButton.activeSelf);
            pause.Unpause();
            SaveGame.MyInstance.SaveDynamicCheckPoint();

            level.Hud.PauseGame();
            Assert.True(pause.ResetLevelButton.activeSelf);
            pause.ResetLevel();
            // With No, after 1.5 s the game is still paused and the checkpoint still valid.
            SharedMenu.Instance.AskDialog.Close(DialogResult.No);
            Run(1.5f);
            Assert.True(Global.IsGamePaused);
            Assert.True(SaveGame.MyInstance.Profile.CheckPoint.IsValid);

            pause.ResetLevel();
            SharedMenu.Instance.AskDialog.Close(DialogResult.Yes);
            Run(3);
            Assert.False(Global.IsGamePaused);
            Assert.False(SaveGame.MyInstance.Profile.CheckPoint.IsValid);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Assert.Equal("world1-1", Skill.Framework.SceneLoadManager.NextScene);
        }

        /// <summary>
        /// The button charges only while standing still and far enough from the last save; with no
        /// lives a click opens the store instead of saving, and an infinite-life account makes the
        /// gamepad's save free.
        /// </summary>
        [Fact]
        public void TheCheckPointButtonChargesOnlyStandingStillAwayFromTheLastSaveAndWithoutLivesOpensTheStore()
        {
            LevelScene level = StartLevel();
            Button button = BuildCheckPointButton(level).GetComponent<Button>();
            // One second of walking leaves the player too close to the start, so even 2 s standing
            // still don't charge the button.
            WalkRight(1);
            Run(2);
            Assert.False(button.interactable);
            WalkRight(2);
            // After 2 s more of walking, holding right for 1.5 s still doesn't charge it;
            // releasing and standing 1.5 s does.
            EngineLoop.SetAxis("Horizontal", 1);
            Run(1.5f);
            Assert.False(button.interactable);
            EngineLoop.SetAxis("Horizontal", 0);
            Run(1.5f);
            Assert.True(button.interactable);

            // With zero lives the click pauses and opens the store with its life highlight, and no
            // checkpoint is saved.
            SaveGame.AddLife(-SaveGame.Lifes);
            button.onClick.Invoke();
            Assert.True(Global.IsGamePaused);
            Assert.Same(SharedMenu.Instance.Store, GamePauseMenu.MyInstance.TopPage);
            Assert.True(SharedMenu.Instance.Store.LifeHighLight.gameObject.activeSelf);
            Assert.False(SaveGame.MyInstance.Profile.CheckPoint.IsValid);
            GamePauseMenu.MyInstance.Unpause();

            // With an account of infinite lives the gamepad's key saves for nothing; the next save
            // needs 10 units more.
            SaveGame.MyInstance.Profile.ActiveAccount = new Profile.Account { Id = 1, Days = 3, InfiniteLife = true, StartDate = new Skill.Framework.IO.DateTime(System.DateTime.UtcNow, false, false) };
            GlobalSettings.MyInstance.Controller = ControllerType.GamePad;
            // The gamepad key saves at once; with no further walking the button is not charged
            // again 2 s later.
            PressKey(KeyCode.Joystick1Button14);
            Assert.True(SaveGame.MyInstance.Profile.CheckPoint.IsValid);
            Assert.Equal(0, SaveGame.Lifes);
            Run(2);
            Assert.False(button.interactable);
        }

        /// <summary>
        /// Restored objects take their saved state, a QBox active with its ResetPosition gone and a
        /// destroyed Coin inactive, while a checkpoint saved in another world restores nothing.
        /// </summary>
        [Fact]
        public void RestoredObjectsKeepTheirSavedStateAndACheckPointOfAnotherWorldIsNotRestored()
        {
            LevelScene level = StartLevel();
            SaveObject[] objects = AddSaveObjects("QBox", "Coin");
            // The QBox's ReplaceBlock and IsDeactive and the Coin's destruction are the states the
            // checkpoint saves.
            objects[0].ReplaceBlock = true;
            objects[0].IsDeactive = true;
            Object.Destroy(objects[1].gameObject);
            WalkRight(3);
            SaveGame.MyInstance.SaveDynamicCheckPoint();

            Restart();
            level = BuildLevel();
            objects = AddSaveObjects("QBox", "Coin");
            objects[0].ReplaceBlock = true;
            // ResetPosition on the rebuilt QBox must be gone after the restore, with the box still
            // active.
            objects[0].gameObject.AddComponent<ResetPosition>();
            Run(0.1f);
            Assert.True(objects[0].gameObject.activeSelf);
            Assert.Null(objects[0].GetComponent<ResetPosition>());
            Assert.False(objects[1].gameObject.activeSelf);
            Assert.True(level.Player.transform.position.x > 10);

            // Switching the world and saving makes the stored checkpoint another world's, so the
            // rebuilt level starts at x 0 with about its full LevelTime and the coin active.
            SaveGame.SetWorld(WorldVersion.SuperMario1);
            Skill.Framework.IO.SaveGame.Instance.Save();
            Restart();
            level = BuildLevel();
            objects = AddSaveObjects("QBox", "Coin");
            Run(0.1f);
            Assert.Equal(0, level.Player.transform.position.x);
            Assert.Equal(level.Timer.LevelTime, level.Timer.TimeLeft, 0.5f);
            Assert.True(objects[1].gameObject.activeSelf);
        }

        /// <summary>
        /// A pipe needs down while grounded; a confirm pipe declined with Back is ignored for about
        /// a second, then asks again.
        /// </summary>
        [Fact]
        public void APipeWantsItsOwnInputOnTheGroundAndADeclinedPipeIsOfferedAgainAfterASecond()
        {
            LevelScene level = StartLevel();
            GameObject pipe = BuildPipe("Pipe", 0, new Vector3(100, 0, 0));
            PipeTrigger trigger = pipe.AddComponent<PipeTrigger>();
            trigger.Pipe = pipe.GetComponent<Pipe>();
            Collider player = level.Player.GetComponent<Collider>();
            // Up at the pipe starts nothing.
            EngineLoop.SetAxis("Vertical", 1);
            EngineLoop.SendTrigger(pipe, "OnTriggerStay", player);
            Assert.False(Transition.TansitionEnable);
            EngineLoop.SetAxis("Vertical", -1);
            // JumpSpring puts the player in the air, so down doesn't start the pipe either.
            level.Player.JumpSpring(1, false);
            EngineLoop.SendTrigger(pipe, "OnTriggerStay", player);
            Assert.False(Transition.TansitionEnable);
            EngineLoop.SetAxis("Vertical", 0);
            Land(level);

            // The plain trigger is replaced by a confirm trigger on the same pipe.
            Object.Destroy(trigger);
            PipeConfirmTrigger confirm = pipe.AddComponent<PipeConfirmTrigger>();
            confirm.Pipe = pipe.GetComponent<Pipe>();
            confirm.Dialog = BuildPipeDialog();
            EngineLoop.SendTrigger(pipe, "OnTriggerStay", player);
            Assert.True(Global.IsGamePaused);
            confirm.Dialog.Back();
            Assert.False(Global.IsGamePaused);
            // 0.5 s after the decline a stay is ignored; at 1.1 s it pauses with the question
            // again, and no transition has begun.
            Run(0.5f);
            EngineLoop.SendTrigger(pipe, "OnTriggerStay", player);
            Assert.False(Global.IsGamePaused);
            Run(0.6f);
            EngineLoop.SendTrigger(pipe, "OnTriggerStay", player);
            Assert.True(Global.IsGamePaused);
            Assert.False(Transition.TansitionEnable);
        }

        /// <summary>
        /// Zero lives and no coins: GameOver shows no video option, buying a life ends at the coin
        /// store with lives still 0, and Continue goes to the main menu.
        /// </summary>
        [Fact]
        public void GameOverWithoutLivesOrCoinsOffersNoVideoOpensTheCoinStoreAndContinuesToTheMainMenu()
        {
            BuildFirstScene();
            Run(0.5f);
            SaveGame.AddLife(-SaveGame.Lifes);
            SceneManager.LoadScene("GameOver");
            Run(0.1f);
            GameOver gameOver = BuildGameOver();
            // 7 s is past the 6 s game-over clip, so the options are shown; with OfferVideo never
            // called the video option stays hidden.
            Run(7);
            Assert.True(gameOver.Options.activeSelf);
            Assert.False(gameOver.VideoOption.activeSelf);

            gameOver.BuyLife();
            Run(0.1f);
            // Without coins, Yes in the cost dialog ends with the coin store on top and lives
            // unchanged.
            SharedMenu.Instance.Store.GetComponentInChildren<BuyPackageItem>().Buy();
            SharedMenu.Instance.CostDialog.Close(DialogResult.Yes);
            Run(1.5f);
            Assert.Same(SharedMenu.Instance.BuyCoin, gameOver.TopPage);
            Assert.Equal(0, SaveGame.Lifes);

            // Continue with no lives goes to the main menu rather than the Loading scene.
            gameOver.Continue();
            Run(2);
            Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// With no video offered and no coins, buying opens the coin store and leaves TimeLeft at
        /// 0; once the buy wait has passed the player dies and the time-over info hides.
        /// </summary>
        [Fact]
        public void WithoutEnoughCoinsTheTimeOfferOpensTheCoinStoreAndThePlayerDiesWhenItEnds()
        {
            LevelScene level = StartLevel();
            GamePauseMenu pause = GamePauseMenu.MyInstance;
            BuyTimePage page = BuildBuyTimePage();
            level.Timer.ReTime(1);
            Run(1.5f);
            pause.ShowPage(page);
            // The movie button isn't interactable here, OfferVideo never having been called.
            Assert.False(page.BuyTimeMovieButton.interactable);
            page.BuyTimeByCoin();
            Assert.Same(SharedMenu.Instance.BuyCoin, pause.TopPage);
            Assert.Equal(0, level.Timer.TimeLeft);
            pause.Unpause();

            // BuyTimeWait plus 0.5 s is long enough for the death, with the info hidden.
            Run(level.Timer.BuyTimeWait + 0.5f);
            Assert.True(level.Player.IsDead);
            Assert.False(level.Hud.TimeOverInfo.activeSelf);
        }

        #endregion

        #region The level's parts

        /// <summary>
        /// The level with its pause menu; the player lands on the ground
        /// </summary>
        private static LevelScene StartLevel()
        {
            // The pause menu is built before any frame runs; 0.1 s lets LevelSettings bring the
            // player in before the landing is sent.
            LevelScene level = BuildLevel();
            BuildPauseMenu();
            Run(0.1f);
            level.StandOnGround();
            // Half a second settles the landing before the fact starts.
            Run(0.5f);
            return level;
        }

        /// <summary>
        /// The level's pause menu as its scene holds it: GamePauseMenu with PausePage (its start
        /// page), the back block and the reset button.
        /// </summary>
        private static GamePauseMenu BuildPauseMenu()
        {
            // Inactive first so StartPage, BackBlock and ResetLevelButton are set before
            // GamePauseMenu wakes.
            GameObject go = new GameObject("PauseMenu");
            go.SetActive(false);
            GamePauseMenu menu = go.AddComponent<GamePauseMenu>();
            menu.StartPage = Child("PausePage", go).AddComponent<PausePage>();
            menu.BackBlock = Child("BackBlock", go);
            menu.ResetLevelButton = Child("ResetLevelButton", go);
            go.SetActive(true);
            return menu;
        }

        /// <summary>
        /// Walk right with the arrow key for that many seconds, then stand
        /// </summary>
        private static void WalkRight(float seconds)
        {
            // After the axis goes back to 0, 0.5 s brings the player to rest; the checkpoint facts
            // count that 0.5 s as standing time.
            EngineLoop.SetAxis("Horizontal", 1);
            Run(seconds);
            EngineLoop.SetAxis("Horizontal", 0);
            Run(0.5f);
        }

        /// <summary>
        /// Objects of the level that a checkpoint keeps (SaveObjects with Ids 1, 2, ...) under the
        /// level's root; its Activation wakes again to gather them, as it does with the scene.
        /// </summary>
        private static SaveObject[] AddSaveObjects(params string[] names)
        {
            // The old Activation is replaced so the new one, added after the children, gathers
            // them when it wakes.
            Activation activation = Object.FindObjectOfType<Activation>();
            GameObject root = activation.gameObject;
            // Object.Destroy only takes effect at the end of the frame, so the old component is
            // also disabled now.
            activation.enabled = false;
            Object.Destroy(activation);
            SaveObject[] objects = new SaveObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                objects[i] = Child(names[i], root).AddComponent<SaveObject>();
                // Ids start at 1 in the order of the names, so a rebuilt level given the same
                // names matches each saved state.
                objects[i].Id = i + 1;
            }
            root.AddComponent<Activation>();
            return objects;
        }

        /// <summary>
        /// The HUD's checkpoint button (DynamicCheckPointSaver with its button, fill image, sound
        /// and pulse) and the prefab of the flag it puts down.
        /// </summary>
        private static DynamicCheckPointSaver BuildCheckPointButton(LevelScene level)
        {
            // The flag prefab is registered as a resource for the saver to put down.
            GameObject flag = new GameObject("DynamicCheckPoint");
            EngineLoop.SetResource("Tests/DynamicCheckPoint", flag);
            flag.AddComponent<DynamicCheckPoint>();
            flag.AddComponent<CheckPointAnimatorManager>();

            GameObject go = new GameObject("CheckPointButton");
            go.SetActive(false);
            go.transform.SetParent(level.Hud.transform);
            go.AddComponent<Button>();
            go.AddComponent<Image>();
            go.AddComponent<AudioSource>();
            // The pulse curve stays at scale 1 over 0.3 s.
            go.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1));
            DynamicCheckPointSaver saver = go.AddComponent<DynamicCheckPointSaver>();
            saver.Prefab = flag;
            // Save is wired to the click as the scene's button would be; facts click with
            // onClick.Invoke.
            saver.GetComponent<Button>().onClick.AddListener(saver.Save);
            go.SetActive(true);
            return saver;
        }

        /// <summary>
        /// The level's Saver, the player's save-me marker under "Characters/MarioDummy", and a
        /// blink on each body of the player's prefab.
        /// </summary>
        private static void BuildSaver(LevelScene level)
        {
            // Saver goes on an active object and so wakes at once.
            new GameObject("Saver").AddComponent<Saver>();
            GameObject dummy = new GameObject("MarioDummy");
            EngineLoop.SetResource("Characters/MarioDummy", dummy);
            dummy.AddComponent<PlayerSaveDummy>();
            // GetComponentsInChildren(true) includes inactive bodies, so each size's body gets a
            // BlinkRenderer, not only the one shown.
            foreach (PlayerBody body in level.PlayerPrefab.GetComponentsInChildren<PlayerBody>(true))
                body.gameObject.AddComponent<BlinkRenderer>();
        }

        /// <summary>
        /// The server's zone list turns the video zone on, and the ad network has one video, watched
        /// to the end (the first scene's InterstitialUI; the game's own videos have none here).
        /// </summary>
        private static void OfferVideo(string zone)
        {
            // The |= keeps zones already on and turns on the one named; the rest are left
            // unchanged.
            foreach (Skill.ServerControl.InterstitialManager.AdZone z in InterstitialUI.MyInstance.Zones)
                z.IsEnable |= z.Name == zone;
            Skill.ServerControl.TapsellInterstitialService.OfferAd(true);
        }

        /// <summary>
        /// A pipe at x (Pipe with its Transition: out of a pipe whose top is at destination) and
        /// its trigger collider
        /// </summary>
        private static GameObject BuildPipe(string name, float x, Vector3 destination)
        {
            // Built active; its trigger collider is where the facts send OnTriggerStay.
            GameObject go = new GameObject(name);
            go.transform.position = new Vector3(x, 0, 0);
            go.AddComponent<BoxCollider>().isTrigger = true;
            Transition transition = go.AddComponent<Transition>();
            transition.PipeOut = true;
            transition.DestPosition = new GameObject(name + "Out").transform;
            transition.DestPosition.position = destination;
            go.AddComponent<Pipe>();
            return go;
        }

        /// <summary>
        /// The pipe's question: a PauseMenu (woken after the level's) with its page
        /// </summary>
        private static PauseMenu BuildPipeDialog()
        {
            // Inactive first so StartPage is set when PauseMenu wakes, after the level's pause
            // menu, which was built earlier.
            GameObject go = new GameObject("PipeDialog");
            go.SetActive(false);
            PauseMenu dialog = go.AddComponent<PauseMenu>();
            dialog.StartPage = Child("Question", go).AddComponent<MenuPage>();
            go.SetActive(true);
            return dialog;
        }

        /// <summary>
        /// Frames until the transition that runs has ended (at most 10 s)
        /// </summary>
        private static void RunTransition()
        {
            // Asserting before and after means a transition that never started, or hasn't ended
            // within 600 frames, fails here and not at a later check.
            Assert.True(Transition.TansitionEnable);
            for (int i = 0; i < 600 && Transition.TansitionEnable; i++)
                EngineLoop.Frame();
            Assert.False(Transition.TansitionEnable);
        }

        /// <summary>
        /// The player, out of a transition or a jump, lands on the ground
        /// </summary>
        private static void Land(LevelScene level)
        {
            // One frame first lets the player start moving; up to 300 frames then wait until it is
            // at or below GroundTop, where the landing is sent.
            EngineLoop.Frame();
            for (int i = 0; i < 300 && level.Player.transform.position.y > LevelScene.GroundTop; i++)
                EngineLoop.Frame();
            level.StandOnGround();
            Run(0.1f);
        }

        /// <summary>
        /// A question box at position that gives a beanstalk (the prefab: trigger, Transition,
        /// Bean with its top, TransitionTrigger, MagicBean with two bones) leading to destination,
        /// where the player climbs up into sight.
        /// </summary>
        private static QBoxMagicBean BuildBeanBox(Vector3 position, Vector3 destination)
        {
            // The bean prefab is registered as a resource; Bean's Top sits 6 units above it.
            GameObject prefab = new GameObject("MagicBean");
            EngineLoop.SetResource("Tests/MagicBean", prefab);
            prefab.AddComponent<BoxCollider>().isTrigger = true;
            prefab.AddComponent<Transition>();
            prefab.AddComponent<Bean>().Top = Child("Top", prefab).transform;
            prefab.GetComponent<Bean>().Top.localPosition = new Vector3(0, 6, 0);
            prefab.AddComponent<TransitionTrigger>();
            MagicBean bean = prefab.AddComponent<MagicBean>();
            // MagicBean gets a root with a two-bone chain under it, matching HierarchyCount 2.
            bean.Root = Child("Root", prefab).transform;
            Child("Bone2", Child("Bone1", bean.Root.gameObject));
            bean.HierarchyCount = 2;
            bean.GrowSpeed = 2;

            GameObject go = new GameObject("BeanBox");
            go.SetActive(false);
            go.transform.position = position;
            // Inactive until its Transition and QBoxMagicBean fields are set; a unit-size collider
            // for the head hit.
            go.AddComponent<BoxCollider>().size = Vector3.one;
            go.AddComponent<AudioSource>();
            Transition transition = go.AddComponent<Transition>();
            // BeanUp and CameraY 12 are on the box's Transition; the bean fact checks the bean
            // takes this Transition's destination.
            transition.BeanUp = true;
            transition.CameraY = 12;
            transition.DestPosition = new GameObject("Sky").transform;
            transition.DestPosition.position = destination;
            QBoxMagicBean box = go.AddComponent<QBoxMagicBean>();
            box.BeanPrefab = prefab;
            box.SpawnPosition = Child("SpawnPosition", go).transform;
            box.SpawnPosition.localPosition = Vector3.up;
            go.SetActive(true);
            return box;
        }

        /// <summary>
        /// The game-over scene: GameOver with its 6 s music, the two sliding panels and the
        /// options (the video option among them)
        /// </summary>
        private static GameOver BuildGameOver()
        {
            // Inactive until its music, slides and options are set; VideoOption is a child of
            // Options, so it can only be seen while Options is active.
            GameObject go = new GameObject("GameOver");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            GameOver gameOver = go.AddComponent<GameOver>();
            gameOver.Music = AudioClip.Create("GameOver", 44100 * 6, 1, 44100, false);
            gameOver.Slide1 = Child("Slide1", go).AddComponent<InOutTransform>();
            gameOver.Slide2 = Child("Slide2", go).AddComponent<InOutTransform>();
            gameOver.Options = Child("Options", go);
            gameOver.VideoOption = Child("Video", gameOver.Options);
            go.SetActive(true);
            return gameOver;
        }

        /// <summary>
        /// The buy-time page of the level's menu (the time-over offer's button shows it): its cost
        /// label and the video button
        /// </summary>
        private static BuyTimePage BuildBuyTimePage()
        {
            GameObject go = new GameObject("BuyTime");
            go.SetActive(false);
            // Parented under the pause menu and left inactive, for ShowPage to bring up.
            go.transform.SetParent(GamePauseMenu.MyInstance.transform);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1));
            BuyTimePage page = go.AddComponent<BuyTimePage>();
            page.CoinsCost = Child("Cost", go).AddComponent<Text>();
            page.BuyTimeMovieButton = Child("Video", go).AddComponent<Button>();
            // An empty Images array gives DisableImage nothing to dim.
            page.BuyTimeMovieButton.gameObject.AddComponent<DisableImage>().Images = new Image[0];
            return page;
        }

        /// <summary>
        /// Press and release a key over a frame
        /// </summary>
        private static void PressKey(KeyCode key)
        {
            // Down for one frame, then up for one frame, so input read per frame sees a single
            // press.
            EngineLoop.Press(key);
            EngineLoop.Frame();
            EngineLoop.Release(key);
            EngineLoop.Frame();
        }

        /// <summary>
        /// Unlike LevelPartsTest's Child, SetParent here keeps the world position,
        /// worldPositionStays defaulting to true: the new object stays at the world origin, and its
        /// local position becomes minus the parent's position.
        /// </summary>
        private static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        #endregion
    }
}
