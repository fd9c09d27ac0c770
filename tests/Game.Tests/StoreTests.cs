/*
 * Drives the main menu's store page, the character page and the daily gift through a real first
 * scene. StoreTest supplies the flow: StartServer can copy the server's sample data into a temp
 * folder and run it, Start builds the scene against that server and adds coins, Open shows a page,
 * and Confirm answers the cost dialog. Each test checks SaveGame and Profile after a purchase,
 * then usually calls Restart and Start(0) to prove the result was saved. Dispose tears down the
 * scene, resets InAppBilling, stops the server and deletes its data copy.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.UI;
using Skill.ServerControl;
using Skill.Framework.Numerical;
using Xunit;
using Server;
using MarketPlugin;

namespace Game.Tests
{
    /// <summary>
    /// Issue 5: the store page of the main menu (coins buy packs, characters and accounts), the
    /// character page and the daily gift, as the first scene joins them.
    /// </summary>
    public class StoreTests : StoreTest
    {
        [Fact]
        public void CoinsBuyALifePackAfterConfirmAndTheSaveKeepsIt()
        {
            // 250 coins less the 200 pack price leaves 50.
            Start(250);
            Open(SharedMenu.Instance.Store);
            BuyPackageItem pack = Row<BuyPackageItem>("Life1");
            Assert.Equal(Format.Convert(200), pack.Price.text);

            pack.Buy();
            // The cost dialog's Persian message carries the price of 200.
            Assert.Equal("خرید با 200 سکه؟", SharedMenu.Instance.CostDialog.Message.text);
            Confirm(DialogResult.Yes);

            Assert.Equal(50, SaveGame.Coins);
            // The life pack adds 5 lives to the starting count.
            Assert.Equal(SaveGame.StartLifeCount + 5, SaveGame.Lifes);
            Restart();
            // Start(0) adds no coins, so the values checked come only from the save.
            Start(0);
            Assert.Equal(50, SaveGame.Coins);
            Assert.Equal(SaveGame.StartLifeCount + 5, SaveGame.Lifes);
        }

        [Fact]
        public void TooFewCoinsOrNoBuyNothingAndTooFewOpensTheCoinStore()
        {
            Start(100);
            Open(SharedMenu.Instance.Store);

            // Answering No leaves the store on top; answering Yes without enough coins opens the
            // coin store instead of spending.
            Row<BuyPackageItem>("Mushroom1").Buy();
            Confirm(DialogResult.No);
            Assert.Same(SharedMenu.Instance.Store, Menu.TopPage);
            Row<BuyPackageItem>("Mushroom1").Buy();
            Confirm(DialogResult.Yes);
            Assert.Same(SharedMenu.Instance.BuyCoin, Menu.TopPage);
            // Back and wait so the store is on top again before the next row is tried.
            Menu.Back();
            Run(0.5f);
            Row<BuyCharacterItem>("BuyLuigi").Buy();
            Confirm(DialogResult.Yes);
            Assert.Same(SharedMenu.Instance.BuyCoin, Menu.TopPage);
            Menu.Back();
            Run(0.5f);
            Row<BuyAccountItem>("Account0").Buy();
            Confirm(DialogResult.Yes);
            Assert.Same(SharedMenu.Instance.BuyCoin, Menu.TopPage);

            Assert.Equal(100, SaveGame.Coins);
            Assert.Equal(SaveGame.StartMushroomCount, SaveGame.Mushrooms);
            // Nothing was bought: no character unlocked and no account active.
            Assert.Equal(0, Profile.CompleteCount);
            Assert.Null(Profile.ActiveAccount);
        }

        [Fact]
        public void CharacterIsForSaleOnlyAfterTheOneBeforeItAndBuyingUnlocksAndSelectsIt()
        {
            // 600 coins less the character price leaves the 100 checked after buying.
            Start(600);
            Open(SharedMenu.Instance.Store);
            BuyCharacterItem luigi = Row<BuyCharacterItem>("BuyLuigi");
            BuyCharacterItem toad = Row<BuyCharacterItem>("BuyToad");
            Assert.True(luigi.BuyButton.activeSelf);
            // Toad cannot be bought until Luigi is unlocked, so it shows its lock instead of a buy
            // button.
            Assert.False(toad.BuyButton.activeSelf);
            Assert.True(toad.Lock.activeSelf);

            luigi.Buy();
            Confirm(DialogResult.Yes);

            Assert.Equal(100, SaveGame.Coins);
            Assert.Equal(Characters.Luigi, Profile.SelectedCharacter);
            Assert.True(luigi.CheckMark.activeSelf);
            Assert.False(luigi.BuyButton.activeSelf);
            Assert.True(toad.BuyButton.activeSelf);
            // With Toad now for sale, the next character in line still shows an info text naming
            // the one before it.
            Assert.Equal("اول تود را باز کنید", Row<BuyCharacterItem>("BuyPrincess").Info.GetComponent<UnityEngine.UI.Text>().text);
            Restart();
            Start(0);
            // CompleteCount counts the unlocked characters; buying Luigi makes it 1.
            Assert.Equal(1, Profile.CompleteCount);
            Assert.Equal(Characters.Luigi, Profile.SelectedCharacter);
        }

        [Fact]
        public void UnlimitedAccountDisablesItsPackAndEveryAccountWhileActive()
        {
            // 700 coins less the account price of 300 leaves 400.
            Start(700);
            Open(SharedMenu.Instance.Store);
            BuyAccountItem lifeAccount = Row<BuyAccountItem>("Account0");

            lifeAccount.Buy();
            Confirm(DialogResult.Yes);

            Assert.Equal(400, SaveGame.Coins);
            Assert.Equal(1, Profile.ActiveAccount.Id);
            Assert.True(Profile.ActiveAccount.InfiniteLife);
            // While the infinite-life account is active, the life pack and every account are
            // disabled, but the mushroom pack stays on sale.
            Assert.False(Row<BuyPackageItem>("Life0").BuyButton.interactable);
            Assert.True(Row<BuyPackageItem>("Mushroom0").BuyButton.interactable);
            Assert.All(SharedMenu.Instance.Store.GetComponentsInChildren<BuyAccountItem>(), a => Assert.False(a.BuyButton.interactable));
            Assert.True(lifeAccount.Remain.enabled);
            // The remaining-days text takes the place of the price.
            Assert.Equal(3.Convert() + " روز مانده", lifeAccount.Remain.text);
            Assert.False(lifeAccount.Price.enabled);

            // A second account while one is active: no dialog, no coins taken.
            Row<BuyAccountItem>("Account1").Buy();
            Run(0.5f);
            Assert.Null(Menu.TopDialog);
            Assert.Equal(400, SaveGame.Coins);

            Restart();
            Start(0);
            Assert.Equal(1, Profile.ActiveAccount.Id);

            // The account's days are over: the next start sells packs and accounts again.
            Profile.ActiveAccount.StartDate = new Skill.Framework.IO.DateTime(DateTime.UtcNow.AddDays(-4));
            SaveGame.Instance.Save();
            Restart();
            Start(0);
            Open(SharedMenu.Instance.Store);
            Assert.Null(Profile.ActiveAccount);
            Assert.True(Row<BuyPackageItem>("Life0").BuyButton.interactable);
            Assert.True(Row<BuyAccountItem>("Account1").BuyButton.interactable);
        }

        [Fact]
        public void CharacterPageSelectsUnlockedOpensStoreForLockedAndContinueLoadsTheSavedLevel()
        {
            Start(0);
            // A CompleteCount of 1 unlocks Luigi only, and CurrentLevel2 is the level that
            // Continue should load.
            Profile.CompleteCount = 1;
            Profile.CurrentLevel2 = "world2-3";
            CharacterSelectPage page = Menu.GetComponentInChildren<CharacterSelectPage>(true);
            Open(page);
            SelectCharacterItem luigi = Item(page, Characters.Luigi);
            Assert.True(Item(page, Characters.Mario).IsSelected);
            // Locked characters are drawn at 0.3 alpha.
            Assert.Equal(0.3f, Item(page, Characters.Toad).Image.color.a);

            luigi.Select();
            Assert.True(luigi.IsSelected);
            Assert.Equal(Characters.Luigi, Profile.SelectedCharacter);
            // Selecting a locked character opens the store and leaves the selection unchanged.
            Item(page, Characters.Toad).Select();
            Assert.Same(SharedMenu.Instance.Store, Menu.TopPage);
            Assert.Equal(Characters.Luigi, Profile.SelectedCharacter);
            Menu.Back();
            Run(0.5f);

            page.Continue();
            // 3 seconds is long enough for Continue to reach the Loading scene.
            Run(3f);

            Assert.Equal("world2-3", SaveGame.ContinueLevel);
            Assert.Equal("world2-3", SceneLoadManager.NextScene);
            Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CharacterPageDropsALockedSelectionAndAsksAGamepadPlayerBeforeTheFirstLevel()
        {
            Start(0);
            // Toad is locked, so opening the page falls back to Mario.
            Profile.SelectedCharacter = Characters.Toad;
            SaveGame.SetWorld(WorldVersion.SuperMario1);
            GlobalSettings.MyInstance.Controller = ControllerType.GamePad;
            CharacterSelectPage page = Menu.GetComponentInChildren<CharacterSelectPage>(true);
            Open(page);
            Assert.Equal(Characters.Mario, Profile.SelectedCharacter);

            page.Continue();
            Run(1f);

            // With GamePad controls, Continue shows the input choice and does not start loading
            // the level.
            Assert.True(page.SelectInput.activeSelf);
            Assert.False(LevelLoader.MyInstance.IsLoading);
        }

        [Fact]
        public void ContinueWithTutorialLoadsTheTutorialOnceForTheFirstModernControls()
        {
            Start(0);
            GlobalSettings.MyInstance.Controller = ControllerType.Modern1;
            CharacterSelectPage page = Menu.GetComponentInChildren<CharacterSelectPage>(true);
            Open(page);

            // With Modern1 controls and no tutorial seen yet, the tutorial scene loads and is
            // marked as seen.
            page.ContinueWithTutorial();
            Run(3f);

            Assert.Equal("Tutorial", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(SaveGame.IsTutorialSeen());
        }

        [Fact]
        public void DailyGiftIsLiveADayAfterTheLastAndAWatchedVideoGivesItsCoins()
        {
            // The custom interstitial list is left out of the server data, so the first gift
            // request finds no video.
            StartServer("lists/custominterstitial.xml");
            Start(0);
            // A last gift 25 hours ago is more than a day, so the gift is live after the restart;
            // GiftIndex 2 selects Gifts[2].
            Profile.LastGiftTime = new Skill.Framework.IO.DateTime(DateTime.UtcNow.AddHours(-25));
            Profile.GiftIndex = 2;
            SaveGame.Instance.Save();
            Restart();
            Start(0);
            Run(3.5f);
            DailyGift daily = Menu.GetComponentInChildren<DailyGift>();
            Assert.True(daily.Button.interactable);
            Menu.ShowDialog(daily.GetGiftDialog);
            Run(0.5f);
            Assert.Equal(Format.Convert(GameDatabase.Instance.Gifts[2].Coins), daily.GetGiftDialog.CoinsCount.text);

            // No video to watch: the ad panel says so and nothing is given.
            daily.GetGift();
            Run(1f);
            Assert.True(InterstitialManager.Instance.NotAvailable.activeSelf);
            Assert.Equal(0, SaveGame.Coins);
            InterstitialManager.Instance.Cancel();

            // A video is offered for the next request, so this GetGift pays out.
            TapsellInterstitialService.OfferAd(true);
            daily.GetGift();
            Run(1f);

            Assert.Equal(GameDatabase.Instance.Gifts[2].Coins, SaveGame.Coins);
            // The index moves on to the next gift, and the button locks with a countdown.
            Assert.Equal(3, Profile.GiftIndex);
            Assert.Same(SharedMenu.Instance.TransactionDialog, Menu.TopDialog);
            Assert.False(daily.Button.interactable);
            Assert.NotEqual(string.Empty, daily.Timer.text);
            Restart();
            Start(0);
            Assert.Equal(GameDatabase.Instance.Gifts[2].Coins, SaveGame.Coins);
        }

        [Fact]
        public void DailyGiftCountsDownBeforeADayAndIsHiddenWhenEveryGiftIsTaken()
        {
            Start(0);
            // 23 hours ago leaves about an hour; only the first five characters of the 3540-second
            // format are compared, so the seconds that pass during the test do not matter.
            Profile.LastGiftTime = new Skill.Framework.IO.DateTime(DateTime.UtcNow.AddHours(-23));
            SaveGame.Instance.Save();
            Restart();
            Start(0);
            DailyGift daily = Menu.GetComponentInChildren<DailyGift>();
            Assert.False(daily.Button.interactable);
            Assert.StartsWith(Format.Time(3540).Substring(0, 5), daily.Timer.text);

            // An index equal to the gift count means every gift is taken, so the gift object
            // hides.
            Profile.GiftIndex = GameDatabase.Instance.Gifts.Length;
            Run(0.1f);

            Assert.False(daily.gameObject.activeSelf);
        }

        private static T Row<T>(string name) where T : Component
        {
            // Includes inactive rows, and Single requires exactly one row with that name.
            return SharedMenu.Instance.Store.GetComponentsInChildren<T>(true).Single(r => r.name == name);
        }

        private static SelectCharacterItem Item(CharacterSelectPage page, Characters character)
        {
            // Finds the page item for a character, inactive ones included; Single requires exactly
            // one.
            return page.GetComponentsInChildren<SelectCharacterItem>(true).Single(i => i.Character == character);
        }
    }

    /// <summary>
    /// The first scene as the start builds it (in Persian, the first run's language), and, for the
    /// server-driven jobs, the server stand-in on 127.0.0.1.
    /// </summary>
    public abstract class StoreTest : GameTest
    {
        /// <summary>
        /// Set only by StartServer; Dispose uses both fields to stop the server and delete its data
        /// folder.
        /// </summary>
        private GameServer _Server;
        private string _ServerData;

        protected static GameMainMenu Menu { get { return GameMainMenu.Instance; } }
        protected static Profile Profile { get { return SaveGame.MyInstance.Profile; } }

        /// <summary>
        /// The base teardown runs first; then the billing state shared across tests is reset and
        /// any server is stopped, with its temp data folder deleted.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            InAppBilling.PayNextPurchase(null);
            InAppBilling.Paid.Clear();
            if (_Server != null)
            {
                _Server.Stop();
                Directory.Delete(_ServerData, true);
            }
        }

        /// <summary>
        /// The server stand-in with a copy of its sample data, less its gift and the files named
        /// </summary>
        protected GameServer StartServer(params string[] leftOut)
        {
            // A fresh folder per test, so tests never share or change the server's sample data.
            _ServerData = Path.Combine(Path.GetTempPath(), "store-server-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(GameServer.DefaultDataFolder, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the data folder, so left-out names such as
                // "lists/custominterstitial.xml" resolve in the copy.
                string copy = Path.Combine(_ServerData, Path.GetRelativePath(GameServer.DefaultDataFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // No server gift: coins come only from what a test does.
            File.Delete(Path.Combine(_ServerData, "gifts.txt"));
            // Left-out files are deleted after the copy, so a test can run the server without a
            // given list.
            foreach (string file in leftOut)
                File.Delete(Path.Combine(_ServerData, file));
            _Server = new GameServer(_ServerData, Path.Combine(_ServerData, "storage"));
            _Server.Start();
            return _Server;
        }

        /// <summary>
        /// The first scene (pointed at the server when one is started), run until the menu is up, with that many coins
        /// </summary>
        protected void Start(int coins)
        {
            // The server is passed only when it was started and is running; otherwise the scene is
            // built without one.
            Program.BuildFirstScene(_Server != null && _Server.IsRunning ? _Server : null);
            Run(0.5f);
            SaveGame.AddCoin(coins, false);
        }

        protected static void Open(MenuPage page)
        {
            Menu.ShowPage(page);
            Run(0.5f);
        }

        /// <summary>
        /// The cost dialog is on top: answer it as the player would
        /// </summary>
        protected static void Confirm(DialogResult result)
        {
            // Fails if the cost dialog is not on top, so a purchase that skipped confirmation is
            // caught here.
            Assert.Same(SharedMenu.Instance.CostDialog, Menu.TopDialog);
            SharedMenu.Instance.CostDialog.Close(result);
            Run(0.5f);
        }
    }
}
