/*
 * Plays level endings on the GameTest harness with the LevelPlay helpers imported statically. Play
 * builds a level and Run advances time, while the facts drive the level timer, buying time, the
 * flagpole, the end-of-level tally and the tutorial. They then check the player, the HUD, the
 * saved profile and the scene manager. Helpers build the components a scene would hold: a trigger
 * flagpole, a tally wired to children of the HUD result panel with an enemy item prefab and one
 * icon per enemy type, and the character page with one voice clip per character.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Skill.Framework;
using Xunit;
using static Game.Tests.LevelPlay;

namespace Game.Tests
{
    /// <summary>
    /// How a level ends (issue 6): the timer and time over, the flag with the tally and the next
    /// level, the tutorial.
    /// </summary>
    public class PlayerLevelEndTests : GameTest
    {
        #region Jobs

        [Fact]
        public void TimerCountsDownAndHarrySwitchesToFastMusic()
        {
            LevelScene level = Play();
            // One second of play should remove one second, compared to one decimal place to allow
            // for frame steps.
            float left = level.Timer.TimeLeft;
            Run(1);
            Assert.Equal(left - 1, level.Timer.TimeLeft, 1);
            AudioSource music = level.Music.GetComponent<AudioSource>();
            Assert.Same(level.Music.Music, music.clip);

            // Half a second above HarryTime means the next second of play crosses the threshold,
            // switching the music source to FastMusic while it keeps playing.
            level.Timer.ReTime(level.Timer.HarryTime + 0.5f);
            Run(1);
            Assert.True(level.Timer.Harry);
            Assert.Same(level.Music.FastMusic, music.clip);
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void TimeOverKillsPlayer()
        {
            LevelScene level = Play();
            int lifes = SaveGame.Lifes;
            // At time over the HUD shows the info and horizontal input is zeroed, but the player
            // dies only after BuyTimeWait more seconds, costing one life.
            level.Timer.ReTime(0.5f);
            Run(1);
            Assert.True(level.Hud.TimeOverInfo.activeSelf);
            Assert.Equal(0f, GameInput.Horizontal);
            Assert.False(level.Player.IsDead);

            Run(level.Timer.BuyTimeWait);
            Assert.True(level.Player.IsDead);
            Assert.Equal(lifes - 1, SaveGame.Lifes);
            Assert.False(level.Hud.TimeOverInfo.activeSelf);
        }

        [Fact]
        public void BoughtTimeSavesPlayerFromTimeOver()
        {
            LevelScene level = Play();
            // Exactly the price of 30 seconds, so buying leaves zero coins.
            SaveGame.AddCoin(GameDatabase.Instance.CoinsFor30Secons, false);
            level.Timer.ReTime(0.5f);
            Run(1);
            Assert.True(level.Hud.TimeOverInfo.activeSelf);

            BuyTimePage page = new GameObject("BuyTime").AddComponent<BuyTimePage>();
            page.BuyTimeByCoin();
            Assert.Equal(0, SaveGame.Coins);
            Assert.False(level.Hud.TimeOverInfo.activeSelf);
            // The timer now holds 30 s minus the time run since buying; for example, with a
            // BuyTimeWait of 3 it holds 30 − 3 − 1 = 26, compared to whole seconds.
            Run(level.Timer.BuyTimeWait + 1);
            Assert.False(level.Player.IsDead);
            Assert.Equal(30 - level.Timer.BuyTimeWait - 1, level.Timer.TimeLeft, 0);
        }

        [Fact]
        public void FlagEndsLevelWithTallyAndContinueLoadsNextLevel()
        {
            LevelScene level = Play();
            EndSceneScores tally = Tally(level);
            // Two Goomba stomps later appear in the tally as one enemy row entry with a count of
            // 2.
            level.Stomp(Goomba(Vector3.zero).GetComponent<Collider>());
            level.Stomp(Goomba(Vector3.zero).GetComponent<Collider>());
            level.StandOnGround();
            Flagpole flag = Flag(new Vector3(1, 0, 0));
            int coins = SaveGame.Coins;

            // Touching the trigger captures the flag at once; the player is put back on ground so
            // the walk after the flag can carry it past x = 3.
            level.EnterTrigger(flag.GetComponent<Collider>());
            Assert.True(flag.IsCaptured);
            Run(0.1f);
            level.StandOnGround();
            Run(flag.WalkTime + 1.5f);

            Assert.True(level.Player.transform.position.x > 3);
            Assert.True(level.Hud.ResultPanel.activeSelf);
            // Integer division, so a LevelScore of 3150 with 100 per coin gives 31; the result
            // text must end with that number formatted and followed by " X".
            int levelCoins = SaveGame.LevelScore / GameDatabase.Instance.ScorePerCoin;
            Assert.True(levelCoins > 30);
            Assert.EndsWith(Format.Convert(levelCoins) + " X", tally.ResultCoins.text);
            Assert.Equal(1, tally.EnemyRow1.childCount);
            Assert.Equal(Format.Convert(2), tally.EnemyRow1.GetChild(0).GetComponent<EnemyCountItem>().Count.text);

            // Continue adds the level coins to the saved coins at once, and two seconds later the
            // Loading scene is active with world1-2 as its next scene.
            tally.Continue();
            Assert.Equal(coins + levelCoins, SaveGame.Coins);
            Run(2);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Assert.Equal("world1-2", SceneLoadManager.NextScene);

            // After a restart, the coins and the continue level both come back from the save.
            Restart();
            BuildFirstScene();
            Assert.Equal(coins + levelCoins, SaveGame.Coins);
            Assert.Equal("world1-2", SaveGame.ContinueLevel);
        }

        [Fact]
        public void TutorialLoadsFromCharacterSelectAndCostsNoLife()
        {
            BuildFirstScene();
            // The tutorial has not been seen, so continuing from the character page goes straight
            // to the Tutorial scene and marks it seen.
            GlobalSettings.MyInstance.Controller = ControllerType.Modern1;
            CharacterSelect().ContinueWithTutorial();
            Run(2);
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            Assert.True(SaveGame.IsTutorialSeen());

            // The tutorial scene: a level with the TutorialManager (the shared builder loads it
            // under the continue level's name).
            LevelScene level = LevelScene.Build();
            new GameObject("TutorialManager").AddComponent<TutorialManager>();
            // Set to Big before the first frame; the tutorial must still start the player small
            // with the timer off.
            SaveGame.MyInstance.Profile.PlayerSize = PlayerSize.Big;
            int lifes = SaveGame.Lifes;
            Run(0.1f);
            Assert.Equal(PlayerSize.Small, level.Player.Size);
            Assert.False(level.Timer.TimerEnable);

            // The player dies within 2 s in the tutorial, yet the life count stays the same.
            Run(2);
            Assert.True(level.Player.IsDead);
            Assert.Equal(lifes, SaveGame.Lifes);
        }

        #endregion

        #region Rules

        [Fact]
        public void BoughtTimeAboveHarryTimeBringsNormalMusicBack()
        {
            LevelScene level = Play();
            // Adding 30 s when time is just under HarryTime lifts it above the threshold again,
            // which clears Harry and restores the normal clip.
            level.Timer.ReTime(level.Timer.HarryTime + 0.5f);
            Run(1);
            level.Timer.AddMoreTime(30);
            Assert.False(level.Timer.Harry);
            Assert.Same(level.Music.Music, level.Music.GetComponent<AudioSource>().clip);
        }

        [Fact]
        public void TimerStopsWhilePlayerIsDead()
        {
            LevelScene level = Play();
            // Exact equality: no time at all may pass on the timer while the player is dead.
            level.Player.Die();
            float left = level.Timer.TimeLeft;
            Run(1);
            Assert.Equal(left, level.Timer.TimeLeft);
        }

        [Fact]
        public void FlagTouchedHighScoresMostAndOnlyOnce()
        {
            LevelScene level = Play();
            // Placed so the player's contact counts as high on the pole and scores the last,
            // highest FlagPole value; a second contact adds nothing.
            Flagpole flag = Flag(new Vector3(0, -8.5f, 0));
            level.EnterTrigger(flag.GetComponent<Collider>());
            int[] scores = GameDatabase.Instance.Values.FlagPole;
            Assert.Equal(scores[scores.Length - 1], SaveGame.LevelScore);
            level.EnterTrigger(flag.GetComponent<Collider>());
            Assert.Equal(scores[scores.Length - 1], SaveGame.LevelScore);
        }

        [Fact]
        public void TallyContinueAsksCommentFirstAndWithoutLivesGoesToMenu()
        {
            LevelScene level = Play();
            EndSceneScores tally = Tally(level);
            // With GetComment set, the first Continue shows it and hides the result panel; the
            // second, with zero lives, goes to mainmenu instead of a level.
            tally.GetComment = new GameObject("GetComment");
            tally.GetComment.SetActive(false);
            SaveGame.MyInstance.Profile.Lifes = 0;
            level.Hud.ResultPanel.SetActive(true);

            tally.Continue();
            Assert.True(tally.GetComment.activeSelf);
            Assert.False(level.Hud.ResultPanel.activeSelf);
            tally.Continue();
            Run(2);
            Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TutorialOfferedOnceThenPlayTutorialReplaysIt()
        {
            BuildFirstScene();
            GlobalSettings.MyInstance.Controller = ControllerType.Modern1;
            // Once the tutorial has been seen, continuing goes to Loading with the continue level
            // as its next scene, while PlayTutorial still opens the Tutorial scene.
            SaveGame.SeeTutorial();
            CharacterSelect().ContinueWithTutorial();
            Run(2);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Assert.Equal(SaveGame.ContinueLevel, SceneLoadManager.NextScene);

            new GameObject("Tutorial").AddComponent<PlayTutorial>().Play();
            Run(2);
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TutorialDeathWithoutLivesReloadsLevel()
        {
            LevelScene level = BuildLevel();
            new GameObject("TutorialManager").AddComponent<TutorialManager>();
            // With zero lives, a death in the tutorial reloads through the Loading scene after
            // DeadTime.
            SaveGame.MyInstance.Profile.Lifes = 0;
            Run(0.1f);
            level.Player.Die();
            Run(level.Player.DeadTime + 2);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        }

        #endregion

        #region Helpers

        private static Flagpole Flag(Vector3 position)
        {
            // Kept inactive while the trigger collider and then Flagpole are added, so both are in
            // place before the object wakes.
            GameObject go = new GameObject("Flagpole");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            Flagpole flag = go.AddComponent<Flagpole>();
            go.SetActive(true);
            return flag;
        }

        /// <summary>
        /// The tally on the Hud's result panel, as the level scene holds it
        /// </summary>
        internal static EndSceneScores Tally(LevelScene level)
        {
            GameObject panel = level.Hud.ResultPanel;
            // Each reference is a new child of the panel, made by Child below.
            EndSceneScores tally = panel.AddComponent<EndSceneScores>();
            tally.LevelCoins = Child<Text>("LevelCoins", panel);
            tally.ResultCoins = Child<Text>("ResultCoins", panel);
            tally.DoubleCoinsButton = Child<Button>("DoubleCoins", panel).gameObject;
            tally.ContinueButton = Child<Button>("Continue", panel);
            tally.EnemyRow1 = Child<RectTransform>("Row1", panel);
            tally.EnemyRow2 = Child<RectTransform>("Row2", panel);
            tally.Fading = Child<Fading>("Fading", panel);
            // One icon for each EnemyType value below Count, stored at the index of that value.
            tally.Icons = new EndSceneScores.EnemyIcon[(int)EnemyType.Count];
            for (int i = 0; i < tally.Icons.Length; i++)
                tally.Icons[i] = new EndSceneScores.EnemyIcon { Type = (EnemyType)i };

            GameObject item = new GameObject("EnemyItem", typeof(RectTransform));
            // Registered with EngineLoop under Tests/EnemyItem and also set as the tally's
            // EnemyPrefab.
            EngineLoop.SetResource("Tests/EnemyItem", item);
            EnemyCountItem count = item.AddComponent<EnemyCountItem>();
            count.Icon = Child<Image>("Icon", item);
            count.Count = Child<Text>("Count", item);
            tally.EnemyPrefab = item;
            return tally;
        }

        /// <summary>
        /// The menu's character page, as the main menu holds it
        /// </summary>
        private static CharacterSelectPage CharacterSelect()
        {
            GameObject go = new GameObject("CharacterSelect");
            // Kept inactive until the clips and SelectInput are set, so the page wakes with them
            // in place.
            go.SetActive(false);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<AudioSource>();
            CharacterSelectPage page = go.AddComponent<CharacterSelectPage>();
            // One 0.1 s clip for each Characters value: 4410 samples at 44100 Hz.
            page.CharSounds = new AudioClip[System.Enum.GetValues(typeof(Characters)).Length];
            for (int i = 0; i < page.CharSounds.Length; i++)
                page.CharSounds[i] = AudioClip.Create("Voice" + i, 4410, 1, 44100, false);
            page.SelectInput = new GameObject("SelectInput");
            go.SetActive(true);
            return page;
        }

        private static T Child<T>(string name, GameObject parent) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            // A component the new object already has, such as its Transform, is returned rather
            // than added again; any other type, including RectTransform, is added.
            return go.GetComponent<T>() != null ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        #endregion
    }
}
