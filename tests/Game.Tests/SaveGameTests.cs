/*
 * Tests SaveGame, the static counters and profile store that the first scene brings up, by
 * building that scene, changing the profile, saving and restarting the program with its data
 * folder kept. WriteSaveFile forges a save file with the same layers the game reads back:
 * serialised binary, Base64, then encryption with the save key. Instance handlers count the four
 * change events. Dispose unsubscribes them, because the events are static and would outlive the
 * test. The free-life tests watch NotificationManager.Scheduled and a FreeLifeText label.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.IO;
using Assets.SimpleAndroidNotifications;
using Xunit;
using IODateTime = Skill.Framework.IO.DateTime;

namespace Game.Tests
{
    /// <summary>
    /// Issue 3: the game's SaveGame as the first scene holds it: the profile, its counters, the
    /// save file, level progression, free lives and accounts.
    /// </summary>
    public class SaveGameTests : GameTest
    {
        /// <summary>
        /// Event counts for this test only; xUnit makes a new instance per test, so they start at
        /// zero.
        /// </summary>
        private int _CoinEvents, _LifeEvents, _MushroomEvents, _ScoreEvents;

        /// <summary>
        /// Today's UTC date at midnight, fixed once for the class, so Fill and AssertFilled compare
        /// the same account start.
        /// </summary>
        private static readonly System.DateTime AccountStart = System.DateTime.UtcNow.Date;

        /// <summary>
        /// Read fresh on every use, so after RestartGame it points at the reloaded profile.
        /// </summary>
        private static Profile P { get { return SaveGame.MyInstance.Profile; } }

        public override void Dispose()
        {
            // Removing a handler that was never added does nothing, so every test can share this
            // teardown.
            SaveGame.CoinsChanged -= OnCoins;
            SaveGame.LifesChanged -= OnLifes;
            SaveGame.MushroomChanged -= OnMushrooms;
            SaveGame.ScoreChanged -= OnScore;
            base.Dispose();
        }

        private void OnCoins() { _CoinEvents++; }
        private void OnLifes() { _LifeEvents++; }
        private void OnMushrooms() { _MushroomEvents++; }
        private void OnScore() { _ScoreEvents++; }

        /// <summary>
        /// A new start of the program with the data folder kept
        /// </summary>
        private static void RestartGame()
        {
            // Restart keeps the data folder; building the first scene again loads the save file,
            // as a new start of the program would.
            Restart();
            BuildFirstScene();
        }

        /// <summary>
        /// The save file as SaveGame writes it, holding this one profile
        /// </summary>
        private static void WriteSaveFile(Profile profile)
        {
            // The layers are binary, then Base64, then encryption with SaveSecretKey, the order
            // the unreadable-file test peels back. Writing the file before BuildFirstScene makes
            // the game load this profile.
            SaveData data = new SaveData();
            data.AddProfile(profile);
            string text = System.Convert.ToBase64String(SaveUtil.SaveToBinary(data));
            File.WriteAllText(SaveGame.FilePath, SecurePlayerPrefs.Encrypt(text, GameSettings.Instance.SaveSecretKey));
        }

        /// <summary>
        /// A profile far from the default one, every field set
        /// </summary>
        private static void Fill(Profile p)
        {
            // Every value differs from the defaults of a first run (0 coins, 5 lives, 3 mushrooms,
            // Small), so any field that fails to round-trip shows up.
            p.UserId = "user-7";
            p.GoogleId = "player@example.com";
            p.Score = 123456789012L;
            p.Coins = 321;
            p.Lifes = 9;
            p.Mushrooms = 4;
            p.PlayerSize = PlayerSize.BigFire;
            p.CurrentLevel1 = "world3-2";
            p.CurrentLevel2 = "world7-4";
            p.World = WorldVersion.SuperMario1;
            p.CompleteCount = 2;
            p.RealCompleteCount = 1;
            p.BoughtMario1 = true;
            p.SelectedCharacter = Characters.Toad;
            p.Commented = true;
            p.Tutorial = true;
            p.GameReset = false;
            p.DisableAds = true;
            p.LifeScore = 4500;
            p.Hiddens = new int[] { 3, 11 };
            p.LastGiftTime = new IODateTime(new System.DateTime(2024, 5, 6, 7, 8, 9));
            p.GiftIndex = 3;
            p.LastServerGiftId = 12;
            p.NextFreeLifeTime = new IODateTime(new System.DateTime(2030, 1, 2, 3, 4, 5));
            // Thirteen slots with one nonzero entry check that both the array length and an
            // element survive.
            int[] killed = new int[13];
            killed[2] = 6;
            p.CheckPoint = new Profile.DynamicCheckPoint
            {
                IsValid = true,
                Version = WorldVersion.SuperMario1,
                InWater = true,
                PlayerPosition = new Vector3(12.5f, 3, -1),
                PlayerSize = PlayerSize.Big,
                Time = 150.5f,
                ObjectStates = new Profile.SaveObjectState[] { new Profile.SaveObjectState { Id = 5, Active = true, Position = new Vector2(4, 2.5f) } },
                KilledEnemies = killed,
                LevelScore = 800,
                LevelCoins = 7,
                LevelIndex = 4,
            };
            // A nonzero Id with InfiniteLife set, since the tampered-profile test shows accounts
            // with Id 0 or with nothing infinite dropped on load.
            p.ActiveAccount = new Profile.Account { Id = 2, Days = 30, InfiniteLife = true, StartDate = new IODateTime(AccountStart) };
        }

        private static void AssertFilled(Profile p)
        {
            Assert.Equal("user-7", p.UserId);
            Assert.Equal("player@example.com", p.GoogleId);
            Assert.Equal(123456789012L, p.Score);
            Assert.Equal(new[] { 321, 9, 4 }, new[] { p.Coins, p.Lifes, p.Mushrooms });
            Assert.Equal(PlayerSize.BigFire, p.PlayerSize);
            Assert.Equal(new[] { "world3-2", "world7-4" }, new[] { p.CurrentLevel1, p.CurrentLevel2 });
            Assert.Equal(WorldVersion.SuperMario1, p.World);
            Assert.Equal(new[] { 2, 1 }, new[] { p.CompleteCount, p.RealCompleteCount });
            Assert.Equal(Characters.Toad, p.SelectedCharacter);
            Assert.Equal(new[] { true, true, true, false, true }, new[] { p.BoughtMario1, p.Commented, p.Tutorial, p.GameReset, p.DisableAds });
            Assert.Equal(4500, p.LifeScore);
            Assert.Equal(new[] { 3, 11 }, p.Hiddens);
            // Times are compared through ToSystem, so the saved form must keep every field down to
            // seconds.
            Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 9), p.LastGiftTime.ToSystem());
            Assert.Equal(new[] { 3, 12 }, new[] { p.GiftIndex, p.LastServerGiftId });
            Assert.Equal(new System.DateTime(2030, 1, 2, 3, 4, 5), p.NextFreeLifeTime.ToSystem());
            Profile.DynamicCheckPoint cp = p.CheckPoint;
            Assert.True(cp.IsValid && cp.InWater);
            Assert.Equal(WorldVersion.SuperMario1, cp.Version);
            Assert.Equal(new Vector3(12.5f, 3, -1), cp.PlayerPosition);
            Assert.Equal(PlayerSize.Big, cp.PlayerSize);
            Assert.Equal(150.5f, cp.Time);
            Profile.SaveObjectState state = Assert.Single(cp.ObjectStates);
            Assert.Equal(5, state.Id);
            Assert.True(state.Active);
            Assert.Equal(new Vector2(4, 2.5f), state.Position);
            Assert.Equal(13, cp.KilledEnemies.Length);
            Assert.Equal(6, cp.KilledEnemies[2]);
            Assert.Equal(new[] { 800, 7, 4 }, new[] { cp.LevelScore, cp.LevelCoins, cp.LevelIndex });
            Assert.Equal(2, p.ActiveAccount.Id);
            Assert.Equal(30, p.ActiveAccount.Days);
            Assert.True(p.ActiveAccount.InfiniteLife);
            // InfiniteMushroom was never set by Fill, so it must load as false.
            Assert.False(p.ActiveAccount.InfiniteMushroom);
            Assert.Equal(AccountStart, p.ActiveAccount.StartDate.ToSystem());
        }

        #region Profile and save file

        [Fact]
        public void FirstRunCreatesTheDefaultProfile()
        {
            // Needs a clean data folder, with no save file before the first scene builds.
            Assert.False(File.Exists(SaveGame.FilePath));

            BuildFirstScene();

            Assert.Equal(new[] { 0, 5, 3 }, new[] { SaveGame.Coins, SaveGame.Lifes, SaveGame.Mushrooms });
            Assert.Equal(0, SaveGame.Score);
            Assert.Equal(WorldVersion.SuperMario2, P.World);
            Assert.Equal("world1-1", SaveGame.ContinueLevel);
            Assert.Equal("world1-1", P.CurrentLevel1);
            Assert.Equal(Characters.Mario, P.SelectedCharacter);
            Assert.Equal(PlayerSize.Small, P.PlayerSize);
            Assert.Empty(P.Hiddens);
            Assert.True(P.GameReset);
            Assert.False(P.CheckPoint.IsValid);
            Assert.Null(P.ActiveAccount);
            // The default profile is stamped with the current time.
            Assert.Equal(System.DateTime.UtcNow.Year, P.LastSaveDateTime.Year);
        }

        [Theory]
        [InlineData("plain text")]
        [InlineData("other key")]
        [InlineData("not base64")]
        [InlineData("cut short")]
        public void UnreadableSaveFileGivesTheDefaultProfile(string content)
        {
            // The four cases damage a real save file at each layer. "plain text" is written
            // unencrypted, "other key" encrypts valid content with another key, "not base64"
            // prefixes '#' so decoding breaks, and "cut short" keeps half the bytes. Each must
            // fall back to the defaults.
            BuildFirstScene();
            Fill(P);
            SaveGame.MyInstance.Save();
            string key = GameSettings.Instance.SaveSecretKey;
            string saved;
            Assert.True(SecurePlayerPrefs.TryDecrypt(File.ReadAllText(SaveGame.FilePath), key, out saved));
            // Decoded so that "cut short" can re-encode only the first half; 200 bytes become 100.
            byte[] bytes = System.Convert.FromBase64String(saved);
            switch (content)
            {
                case "other key": content = SecurePlayerPrefs.Encrypt(saved, key + "-other"); break;
                case "not base64": content = SecurePlayerPrefs.Encrypt("#" + saved, key); break;
                case "cut short": content = SecurePlayerPrefs.Encrypt(System.Convert.ToBase64String(bytes, 0, bytes.Length / 2), key); break;
            }
            File.WriteAllText(SaveGame.FilePath, content);

            RestartGame();

            Assert.Equal(new[] { 0, 5, 3 }, new[] { SaveGame.Coins, SaveGame.Lifes, SaveGame.Mushrooms });
            Assert.Equal("world1-1", SaveGame.ContinueLevel);
            // A null UserId shows that nothing of the filled profile came through.
            Assert.Null(P.UserId);
        }

        [Fact]
        public void CountersChangeTheProfileAndRaiseTheirEvents()
        {
            BuildFirstScene();
            Run(0.1f);
            // The handlers are attached after the scene has run, so only the calls below are
            // counted.
            SaveGame.CoinsChanged += OnCoins;
            SaveGame.LifesChanged += OnLifes;
            SaveGame.MushroomChanged += OnMushrooms;
            SaveGame.ScoreChanged += OnScore;

            SaveGame.AddCoin(10);
            SaveGame.AddLife(2);
            SaveGame.GetLife();
            SaveGame.AddMushroom();
            SaveGame.AddScore(500);

            // Lives traced: 5 + 2 − 1 = 6, with two LifesChanged events. Mushrooms: 3 + 1 = 4.
            // Coins also add 10 × Coin to the score, so ScoreChanged fires twice.
            Assert.Equal(new[] { 10, 6, 4 }, new[] { SaveGame.Coins, SaveGame.Lifes, SaveGame.Mushrooms });
            Assert.Equal(10 * ScoreValues.Coin + 500, SaveGame.Score);
            Assert.Equal(10, SaveGame.LevelCoins);
            Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { _CoinEvents, _LifeEvents, _MushroomEvents, _ScoreEvents });
            // The top bar's labels follow the events.
            Assert.Equal(Format.Convert(10), Object.FindObjectOfType<CoinText>().GetComponent<Text>().text);
            Assert.Equal(Format.Convert(6), Object.FindObjectOfType<LifeText>().GetComponent<Text>().text);
        }

        [Fact]
        public void SavedProfileIsLoadedAgainAtTheNextStart()
        {
            BuildFirstScene();
            Fill(P);
            SaveGame.MyInstance.Save();

            RestartGame();

            AssertFilled(P);
        }

        [Fact]
        public void SaveAddsThePlayTimeSinceTheLastSave()
        {
            BuildFirstScene();
            // Each save adds the play time since the previous save: two seconds, then one more,
            // give totals near 2 and 3, checked within 0.1.
            Run(2);
            SaveGame.MyInstance.Save();
            float first = P.TotalPlayTime;
            Run(1);
            SaveGame.MyInstance.Save();

            Assert.InRange(first, 1.9f, 2.1f);
            Assert.InRange(P.TotalPlayTime - first, 0.9f, 1.1f);
        }

        [Fact]
        public void TamperedProfileIsClampedWhenLoaded()
        {
            Profile tampered = new Profile();
            tampered.Coins = -50;
            tampered.Lifes = -2;
            tampered.Score = long.MaxValue;
            tampered.PlayerSize = (PlayerSize)7;
            tampered.CurrentLevel1 = "world13-1";
            tampered.CurrentLevel2 = null;
            tampered.Hiddens = null;
            tampered.ActiveAccount = new Profile.Account { Id = 0, Days = 30, InfiniteLife = true, StartDate = new IODateTime(System.DateTime.UtcNow) };
            // Traced on load: negative coins and lives clamp to 0, and a score of long.MaxValue is
            // cut 100000 below it. Size 7, outside the enum, becomes Small. world13-1 and the null
            // level become world1-1, null Hiddens an empty array, and the Id 0 account is removed.
            WriteSaveFile(tampered);

            BuildFirstScene();

            Assert.Equal(new[] { 0, 0 }, new[] { SaveGame.Coins, SaveGame.Lifes });
            Assert.Equal(long.MaxValue - 100000, SaveGame.Score);
            Assert.Equal(PlayerSize.Small, P.PlayerSize);
            Assert.Equal(new[] { "world1-1", "world1-1" }, new[] { P.CurrentLevel1, P.CurrentLevel2 });
            Assert.Empty(P.Hiddens);
            Assert.Null(P.ActiveAccount);
            Assert.Equal(System.DateTime.UtcNow.Year, P.LastSaveDateTime.Year);

            // An account that gives nothing infinite is dropped too (here from a cloud profile).
            Profile cloud = new Profile();
            Fill(cloud);
            cloud.ActiveAccount.InfiniteLife = false;
            // The replacement profile goes through the same account check as one loaded from the
            // file.
            SaveGame.Instance.ReplaceActiveProfile(cloud);
            Assert.Null(P.ActiveAccount);
        }

        [Fact]
        public void CountersStopAtZeroAndIgnoreNothingToAdd()
        {
            BuildFirstScene();
            SaveGame.CoinsChanged += OnCoins;
            SaveGame.ScoreChanged += OnScore;
            // AddCoin(3) gives 3 coins and 3 × Coin score. Spending 100 stops at 0, zero amounts
            // raise nothing and a negative score is ignored, so there are two CoinsChanged events
            // and one ScoreChanged.
            SaveGame.AddCoin(3);

            SaveGame.AddCoin(-100);
            SaveGame.AddCoin(0);
            SaveGame.AddScore(0);
            SaveGame.AddScore(-5);
            // Lives 5 − 9 stop at 0 and GetLife at 0 stays there; mushrooms 3 − 9 stop at 0.
            SaveGame.AddLife(-9);
            SaveGame.GetLife();
            SaveGame.AddMushroom(-9);

            Assert.Equal(new[] { 0, 0, 0 }, new[] { SaveGame.Coins, SaveGame.Lifes, SaveGame.Mushrooms });
            // Coins spent count neither in the level's coins nor in the score.
            Assert.Equal(3, SaveGame.LevelCoins);
            Assert.Equal(3 * ScoreValues.Coin, SaveGame.Score);
            Assert.Equal(new[] { 2, 1 }, new[] { _CoinEvents, _ScoreEvents });
        }

        [Fact]
        public void TutorialSpendsNoLivesOrMushrooms()
        {
            BuildFirstScene();
            // A TutorialManager in the scene alone stops every change: gains as well as spending
            // leave 5 lives and 3 mushrooms.
            new GameObject("Tutorial").AddComponent<TutorialManager>();

            SaveGame.GetLife();
            SaveGame.AddLife(2);
            SaveGame.AddMushroom(-1);

            Assert.Equal(new[] { 5, 3 }, new[] { SaveGame.Lifes, SaveGame.Mushrooms });
        }

        #endregion

        #region Level progression

        [Fact]
        public void BadLevelNameHasNoInfoAndLeadsToTheFirstLevel()
        {
            // A name of the right shape whose part is out of range: no info, not a main level, and
            // it leads to the first level.
            string name = "world1-5";
            BuildFirstScene();
            int w, p;
            Assert.False(SaveGame.GetLevelInfo(name, out w, out p));
            Assert.False(SaveGame.IsMainLevel(name));
            Assert.Equal("world1-1", SaveGame.GetNextLevel(name));
            P.CurrentLevel2 = name;
            Assert.Equal("world1-1", SaveGame.ContinueLevel);
        }

        [Fact]
        public void ContinueLevelIsKeptForEachWorldVersion()
        {
            BuildFirstScene();
            // Each world version keeps its own continue level. Names set in the World2_4 form read
            // back as world2-4.
            SaveGame.SetWorld(WorldVersion.SuperMario1);
            SaveGame.ContinueLevel = "World2_4";
            SaveGame.SetWorld(WorldVersion.SuperMario2);
            SaveGame.ContinueLevel = "World9_1";
            SaveGame.SetWorld(WorldVersion.SuperMario1);

            Assert.Equal("world2-4", SaveGame.ContinueLevel);
            // The setter saved: the next start continues there.
            RestartGame();
            // After the restart the continue level is world9-1, and switching the version brings
            // back world2-4.
            Assert.Equal("world9-1", SaveGame.ContinueLevel);
            SaveGame.SetWorld(WorldVersion.SuperMario1);
            Assert.Equal("world2-4", SaveGame.ContinueLevel);
        }

        [Fact]
        public void NextLevelWrapsAtTheLastWorldOfTheVersion()
        {
            BuildFirstScene();
            // Parts run 1 to 4 before the next world; the default version goes past world 8 to
            // world 9 and wraps after world 12.
            Assert.Equal("world1-3", SaveGame.GetNextLevel("world1-2"));
            Assert.Equal("world2-1", SaveGame.GetNextLevel("world1-4"));
            Assert.Equal("world9-1", SaveGame.GetNextLevel("world8-4"));
            Assert.Equal("world1-1", SaveGame.GetNextLevel("world12-4"));

            SaveGame.SetWorld(WorldVersion.SuperMario1);
            // The other version wraps after world 8.
            Assert.Equal("world1-1", SaveGame.GetNextLevel("world8-4"));
        }

        [Fact]
        public void FinishedGameCountsACompletionAndStartsTheWorldAgain()
        {
            BuildFirstScene();
            P.CurrentLevel1 = "world8-4";
            P.CurrentLevel2 = "world12-4";

            // Finishing the default version counts one completion, real and total, and resets only
            // its own level to world1-1.
            SaveGame.SetGameFinished();

            Assert.True(SaveGame.IsGameFinished);
            Assert.Equal(new[] { 1, 1 }, new[] { P.CompleteCount, P.RealCompleteCount });
            Assert.Equal("world1-1", P.CurrentLevel2);
            Assert.Equal("world8-4", P.CurrentLevel1);

            // Super Mario 1 finished: its level starts again, no completion counted.
            SaveGame.SetWorld(WorldVersion.SuperMario1);
            // In the other version only its level restarts, and CompleteCount stays 1.
            SaveGame.SetGameFinished();
            Assert.Equal("world1-1", P.CurrentLevel1);
            Assert.Equal(1, P.CompleteCount);
        }

        [Fact]
        public void CompletionsAndPurchasesUnlockCharacters()
        {
            BuildFirstScene();
            Assert.True(SaveGame.IsCharacterUnlocked(Characters.Mario));
            Assert.False(SaveGame.IsCharacterUnlocked(Characters.Luigi));

            SaveGame.SetGameFinished();
            // One completion unlocks the character after the starting one.
            Assert.True(SaveGame.IsCharacterUnlocked(Characters.Luigi));
            Assert.False(SaveGame.IsCharacterUnlocked(Characters.Toad));

            // The two UnlockCharacter calls take CompleteCount from 1 to 3, which unlocks the
            // remaining characters too.
            SaveGame.UnlockCharacter(Characters.Princess);
            SaveGame.UnlockCharacter(Characters.Luigi);
            Assert.True(SaveGame.IsCharacterUnlocked(Characters.Toad));
            Assert.True(SaveGame.IsCharacterUnlocked(Characters.Princess));
            Assert.Equal(3, P.CompleteCount);
        }

        [Fact]
        public void HiddenOneUpSeenIsRememberedAfterARestart()
        {
            BuildFirstScene();
            Assert.False(SaveGame.IsHiddenSeen(7));

            // Seeing the same id twice stores it once.
            SaveGame.SeeHidden(7);
            SaveGame.SeeHidden(7);

            Assert.Equal(new[] { 7 }, P.Hiddens);
            RestartGame();
            Assert.True(SaveGame.IsHiddenSeen(7));
            Assert.False(SaveGame.IsHiddenSeen(8));
        }

        #endregion

        #region Free lives and accounts

        /// <summary>
        /// The menu's free-life label (a Text with FreeLifeText), as a scene holds it
        /// </summary>
        private static Text FreeLifeLabel()
        {
            GameObject go = new GameObject("FreeLife");
            // The Text is added before FreeLifeText, so the label exists when that component
            // wakes.
            Text text = go.AddComponent<Text>();
            go.AddComponent<FreeLifeText>();
            return text;
        }

        [Fact]
        public void StartingFreeLifeSetsItsTimeAndSchedulesANotification()
        {
            BuildFirstScene();
            P.CurrentLevel2 = "world2-3";
            System.DateTime before = System.DateTime.Now;

            // Traced for world2-3: (2 − 1) × 10 + 3 + 1 = 14 minutes, or 840 s, checked one second
            // either way. The single notification carries the same delay, and the time survives a
            // restart.
            SaveGame.MyInstance.StarFreeLife();

            // (world - 1) * 10 + part + 1 minutes.
            System.DateTime next = P.NextFreeLifeTime.ToSystem();
            Assert.InRange(next, before.AddSeconds(839), System.DateTime.Now.AddSeconds(841));
            ScheduledNotification note = Assert.Single(NotificationManager.Scheduled);
            Assert.Equal(System.TimeSpan.FromMinutes(14), note.Delay);
            RestartGame();
            Assert.Equal(next, P.NextFreeLifeTime.ToSystem());
        }

        [Fact]
        public void FreeLivesAreGrantedOnceTheirTimeHasCome()
        {
            BuildFirstScene();
            P.GameReset = false;
            P.Lifes = 0;
            // The time is a minute past and GameReset is off. The label's 1.5 s of frames lets it
            // grant 3 lives, clear the time to a year below 1000, and save.
            P.NextFreeLifeTime = new IODateTime(System.DateTime.Now.AddMinutes(-1));

            FreeLifeLabel();
            Run(1.5f);

            Assert.Equal(3, SaveGame.Lifes);
            Assert.True(P.NextFreeLifeTime.Year < 1000);
            RestartGame();
            Assert.Equal(3, SaveGame.Lifes);
        }

        [Fact]
        public void FreeLivesWaitForTheirTime()
        {
            BuildFirstScene();
            P.GameReset = false;
            P.Lifes = 0;
            // Ten minutes ahead: no lives yet, the label shows the wait, and no notification is
            // scheduled for a time already set.
            P.NextFreeLifeTime = new IODateTime(System.DateTime.Now.AddMinutes(10));

            Text label = FreeLifeLabel();
            Run(2.5f);

            Assert.Equal(0, SaveGame.Lifes);
            Assert.NotEmpty(label.text);
            Assert.Empty(NotificationManager.Scheduled);
        }

        [Theory]
        [InlineData(Localization.Language.English)]
        [InlineData(Localization.Language.Persian)]
        public void FreeLifeLabelShowsItsTimeInTheChosenLanguage(Localization.Language language)
        {
            // The language goes into the default settings string before the scene builds, so
            // Localization starts with it.
            PlayerPrefs.SetString(Global.DefaultSettingsKey, "Language=" + (int)language + "\n");
            BuildFirstScene();
            P.GameReset = false;
            P.Lifes = 0;
            P.NextFreeLifeTime = new IODateTime(System.DateTime.Now.AddMinutes(10));

            Text label = FreeLifeLabel();
            Run(1.5f);

            Assert.Equal(language, Localization.SelectedLanguage);
            // After 1.5 s of a ten-minute wait the remainder has not dropped below nine minutes,
            // so the first six characters of Format.Time(540) appear.
            Assert.Contains(Format.Time(9 * 60).Substring(0, 6), label.text);
            Assert.DoesNotContain("FreeLifeDesc", label.text);
        }

        [Fact]
        public void FreeLifeLabelStartsTheTimerOnlyWithNoLivesAndTooFewCoins()
        {
            BuildFirstScene();
            // A reset game schedules nothing.
            FreeLifeLabel();
            P.Lifes = 0;
            Run(0.1f);
            Assert.Empty(NotificationManager.Scheduled); // a new (reset) game has no free-life timer

            P.GameReset = false;
            // With GameReset off and coins equal to the last GameDatabase Lifes entry's Coins,
            // nothing is scheduled; one coin fewer starts the timer and one notification.
            P.Coins = GameDatabase.Instance.Lifes[GameDatabase.Instance.Lifes.Length - 1].Coins;
            FreeLifeLabel();
            Run(0.1f);
            Assert.Empty(NotificationManager.Scheduled);

            P.Coins -= 1;
            FreeLifeLabel();
            Run(0.1f);
            Assert.Single(NotificationManager.Scheduled);
            Assert.True(P.NextFreeLifeTime.Year > 1000);
        }

        [Theory]
        [InlineData(WorldVersion.SuperMario2, "world1-1", "world2-4", 3)]
        [InlineData(WorldVersion.SuperMario2, "world1-1", "world3-1", 2)]
        [InlineData(WorldVersion.SuperMario2, "world1-1", "world6-1", 1)]
        [InlineData(WorldVersion.SuperMario1, "world5-4", "world1-1", 2)]
        public void FreeLifeCountFallsWithTheWorldInPlay(WorldVersion version, string level1, string level2, int count)
        {
            BuildFirstScene();
            SaveGame.SetWorld(version);
            P.CurrentLevel1 = level1;
            P.CurrentLevel2 = level2;

            // Free lives fall as the world rises: 3 in world 2, 2 in world 3 and 1 in world 6 of
            // the default version. The other version counts from its own level, where world 5
            // gives 2. Each count adds to the starting 5.
            SaveGame.MyInstance.AddFreeLifes();

            Assert.Equal(count, SaveGame.FreeLifeCount);
            Assert.Equal(5 + count, SaveGame.Lifes);
        }

        [Fact]
        public void InfiniteLifeAccountKeepsEveryLife()
        {
            BuildFirstScene();
            // As BuyAccountItem stores a bought account.
            P.ActiveAccount = new Profile.Account { Id = 1, Days = 30, InfiniteLife = true, StartDate = new IODateTime(UniversalTime.Instance.Now) };

            // With an active infinite-life account, GetLife leaves the 5 lives untouched.
            SaveGame.GetLife();

            Assert.Equal(5, SaveGame.Lifes);
        }

        [Fact]
        public void ExpiredOrMushroomOnlyAccountLetsLivesBeSpent()
        {
            BuildFirstScene();
            P.ActiveAccount = new Profile.Account { Id = 1, Days = 30, InfiniteLife = true, StartDate = new IODateTime(UniversalTime.Instance.Now.AddDays(-30)) };
            // An account started 30 days ago with 30 Days has run out: GetLife spends a life and
            // the account is removed.
            SaveGame.GetLife();
            Assert.Equal(4, SaveGame.Lifes);
            Assert.Null(P.ActiveAccount);

            P.ActiveAccount = new Profile.Account { Id = 2, Days = 30, InfiniteMushroom = true, StartDate = new IODateTime(UniversalTime.Instance.Now) };
            // A mushroom-only account lets lives go from 4 to 3 but keeps the mushrooms at 3.
            SaveGame.GetLife();
            SaveGame.AddMushroom(-1);
            Assert.Equal(new[] { 3, 3 }, new[] { SaveGame.Lifes, SaveGame.Mushrooms });
        }

        #endregion
    }
}
