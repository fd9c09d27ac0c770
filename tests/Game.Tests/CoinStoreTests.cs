/*
 * Checks the coin store and coin purchases against a local GameServer, the InAppBilling market and
 * PriceManager's price list. Start and Run start the game and let the price and purchase requests
 * finish. Pay has the market pay for the next purchase and registers it on the server with a
 * chosen state, after which IAP sends it for checking. A price list is written as an XML file in
 * persistentDataPath, and PriceManager.Url points at it before its first download. Assertions read
 * the store's CoinsPackage rows, SaveGame.Coins, the server's PurchaseChecks and the dialogs
 * shown.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using SaveUtil = Skill.Framework.IO.SaveUtil;
using Skill.ServerControl;
using MarketPlugin;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 5: the coin store (packages of the database with the server's prices and sales),
    /// coins bought with money through the market and the purchase check of the market's server.
    /// </summary>
    public class CoinStoreTests : StoreTest
    {
        private static BuyCoinPage CoinStore { get { return (BuyCoinPage)SharedMenu.Instance.BuyCoin; } }

        [Fact]
        public void CoinStoreListsThePackagesWithServerPricesAndBuyShowsTheNotGenuineMessage()
        {
            GameServer server = StartServer();
            Start(0);
            Run(3.5f);
            Open(SharedMenu.Instance.BuyCoin);

            CoinsPackage coins1 = Package(MarketCoinPackage.Coins1), coins2 = Package(MarketCoinPackage.Coins2), coins3 = Package(MarketCoinPackage.Coins3);
            Assert.Equal(3, CoinStore.Content.GetComponentsInChildren<CoinsPackage>().Length);
            // With no sale, Coins1 shows 100 coins at a price of 1000.
            Assert.Equal(Format.Convert(100), coins1.CoinsCount.text);
            Assert.Equal(Format.ConvertMoney(1000), coins1.Price.text);
            // The server's sale (20% off Coins2) and the server's package for Coins3.
            Assert.True(coins2.Off.activeSelf);
            // Coins2 is on sale: 2000 instead of 4000, marked as 20 percent off.
            Assert.Equal(Format.ConvertMoney(2000), coins2.Price.text);
            Assert.Equal(Format.ConvertMoney(4000), coins2.PrePrice.text);
            Assert.Equal(Format.Convert(20) + "٪ تخفیف", coins2.OffPercent.text);
            Assert.False(coins3.Off.activeSelf);
            Assert.Equal("+" + Format.Convert(50) + " جایزه", coins3.PlusText.text);

            // The market would pay the next purchase, but buying from this row ends with the
            // not-genuine message, no payment and no coins.
            InAppBilling.PayNextPurchase("token");
            coins1.Buy();
            Run(1.5f);

            Assert.Equal(Localization.GetText("NotGenuineMsg"), Menu.GetComponent<Skill.Framework.UI.InfoDialog>().MediumDialog.Message.text);
            Assert.Empty(InAppBilling.Paid);
            Assert.Equal(0, SaveGame.Coins);
        }

        [Fact]
        public void PaidPurchaseAddsTheCoinsItsRowShowsOnceTheMarketsServerVerifiesIt()
        {
            GameServer server = StartServer();
            Start(0);
            Run(3.5f);

            MarketPurchase paid = Pay(server, MarketCoinPackage.Coins2, 0);
            Run(1f);

            // The single purchase check carries the paid purchase's token.
            Assert.Equal(paid.PurchaseToken, server.State.PurchaseChecks.Single().Token);
            // Coins2 is on sale in the server's price list: its row shows the database package,
            // 500 coins and 50 more, not the server's 300 and 20.
            Assert.Equal(550, SaveGame.Coins);
            Assert.Same(SharedMenu.Instance.TransactionDialog, Menu.TopDialog);
            // After a restart the coins are still 550, so they were saved and not only shown.
            Restart();
            Start(0);
            Assert.Equal(550, SaveGame.Coins);
        }

        [Fact]
        public void PurchaseTheServerDoesNotKnowYetStaysAndIsVerifiedWhenTheCoinStoreOpensAfterARestart()
        {
            GameServer server = StartServer();
            Start(0);
            // The server doesn't know this purchase yet, so its check fails and no coins are
            // added.
            InAppBilling.PayNextPurchase("later");
            IAP.MyInstance.Buy(MarketCoinPackage.Coins2);
            Run(1f);
            Assert.Equal(0, SaveGame.Coins);

            Restart();
            MarketPurchase paid = InAppBilling.Paid.Single();
            // The server learns of the purchase while the game is stopped. Start alone doesn't
            // credit it, but opening the coin store checks it again.
            server.AddPurchase(paid.PurchaseToken, paid.ProductId, paid.DeveloperPayload);
            Start(0);
            Assert.Equal(0, SaveGame.Coins);
            Open(SharedMenu.Instance.BuyCoin);
            Run(1f);

            // No server price list yet: Coins2 of the database, 500 coins and 50 more.
            Assert.Equal(550, SaveGame.Coins);
            // Two checks in total: the failed one before the restart and the one that paid.
            Assert.Equal(2, server.State.PurchaseChecks.Count);
        }

        [Fact]
        public void PurchaseTheServerRefusesAddsNoCoinsAndIsNotCheckedAgain()
        {
            GameServer server = StartServer();
            Start(0);

            Pay(server, MarketCoinPackage.Coins1, 1);
            // One purchase the server knows as unpaid and one with a different payload: both are
            // checked once and both are refused.
            MarketPurchase other = Pay(server, MarketCoinPackage.Coins1, -1);
            Run(1.5f);
            Assert.Equal(2, server.State.PurchaseChecks.Count);
            // A new Verify sends neither of them again, so the check count stays at 2.
            IAP.MyInstance.Verify();
            Run(1f);

            Assert.Equal(0, SaveGame.Coins);
            Assert.Equal(2, server.State.PurchaseChecks.Count);
        }

        [Fact]
        public void PurchaseIsNotCheckedWithoutTheMarketsTokenForTheGamesSecrets()
        {
            GameServer server = StartServer();
            Start(0);
            // Without the refresh token the game's secrets expect, the game sends no purchase
            // check at all.
            GameSettings.Instance.BZRefreshToken = "another token";

            Pay(server, MarketCoinPackage.Coins1, 0);
            Run(1.5f);

            Assert.Empty(server.State.PurchaseChecks);
            Assert.Equal(0, SaveGame.Coins);
        }

        [Fact]
        public void SaleOfThePriceListGivesBadgesNewPricesPercentOffAndTheCountdown()
        {
            Start(0);
            // The extra 30 s keeps the countdown at 2 hours and 30 minutes even after the 3.5 s of
            // running below.
            PriceList(DateTime.UtcNow.AddHours(2.5).AddSeconds(30), "platformer");
            Text description = new GameObject("OffDescription", typeof(Text), typeof(OffDescription)).GetComponent<Text>();
            description.transform.SetParent(CoinStore.transform);
            Run(3.5f);
            GameObject badge = Badge();
            // The badge is built after the price list has loaded, and it needs this extra time to
            // turn on.
            Run(0.5f);
            Assert.True(badge.activeSelf);

            Open(SharedMenu.Instance.BuyCoin);

            CoinsPackage coins3 = Package(MarketCoinPackage.Coins3);
            // The description comes from the sale's Persian entry.
            Assert.Equal("Big sale", description.text);
            Assert.True(coins3.Off.activeSelf);
            // Coins3 takes the sale price of 5000 at 30 percent off, while Coins1 has no sale.
            Assert.Equal(Format.ConvertMoney(5000), coins3.Price.text);
            Assert.Equal(Format.Convert(30) + "٪ تخفیف", coins3.OffPercent.text);
            Assert.False(Package(MarketCoinPackage.Coins1).Off.activeSelf);
            Assert.Equal("2 ساعت و 30 دقیقه تا پایان تخفیف", CoinStore.OffTitle.text);
        }

        [Fact]
        public void SaleEndingCountsSecondsThenPricesAndBadgesGoBack()
        {
            // The sale ends by the device's clock (UniversalTime), which frames do not move.
            Start(0);
            DateTime end = DateTime.UtcNow.AddSeconds(3);
            PriceList(end, "platformer");
            Run(3.5f);
            GameObject badge = Badge();
            Open(SharedMenu.Instance.BuyCoin);
            // With under ten seconds left, the countdown shows a single digit of seconds.
            Assert.Matches("^[0-9] ثانیه تا پایان تخفیف$", CoinStore.OffTitle.text);
            Assert.True(badge.activeSelf);

            // Frames don't move the device clock, so the test sleeps in real time until 0.2 s past
            // the end.
            System.Threading.Thread.Sleep(end - DateTime.UtcNow + TimeSpan.FromSeconds(0.2));
            Run(3f);

            CoinsPackage coins3 = Package(MarketCoinPackage.Coins3);
            Assert.False(coins3.Off.activeSelf);
            // After the sale, Coins3 goes back to its price of 7000 and the countdown text is
            // emptied.
            Assert.Equal(Format.ConvertMoney(7000), coins3.Price.text);
            Assert.Equal(string.Empty, CoinStore.OffTitle.text);
            Menu.Back();
            // Going back to the menu lets the badge see that the sale is over.
            Run(0.5f);
            Assert.False(badge.activeSelf);
        }

        [Fact]
        public void PriceListOfTheAppsEntryIsKeptForTheNextStartWithoutADownload()
        {
            Start(0);
            // The decoy entry "platformerBazaar" comes first in the file, with prices of 1; the
            // values 900 and 5000 show the entry named "platformer" was used.
            PriceList(DateTime.UtcNow.AddHours(1), "platformer", "platformerBazaar");
            Run(3.5f);
            Assert.Equal(5000, PriceManager.GetNewPrice("Coins3"));
            Assert.Equal(900, PriceManager.GetPackage("Coins1").Price);

            Restart();
            // The file isn't downloaded again, so the sale and the prices must come from the copy
            // kept at the last start.
            Start(0);

            Assert.True(PriceManager.HasOff("Coins3"));
            Assert.Equal(5000, PriceManager.GetNewPrice("Coins3"));
            Assert.Equal(900, PriceManager.GetPackage("Coins1").Price);
        }

        #region Helpers

        private static CoinsPackage Package(MarketCoinPackage id)
        {
            return CoinStore.Content.GetComponentsInChildren<CoinsPackage>().Single(p => p.PackageId == id);
        }

        /// <summary>
        /// The market answers the purchase of the package paid (its server knows it with that state:
        /// 0 paid, 1 not; -1 another payload): the purchase goes to the check at once.
        /// </summary>
        private static MarketPurchase Pay(GameServer server, MarketCoinPackage id, int state)
        {
            // The token is numbered by the count of purchases so far, so each purchase in a test
            // gets its own token.
            InAppBilling.PayNextPurchase("token" + InAppBilling.Paid.Count);
            IAP.MyInstance.Buy(id);
            MarketPurchase paid = InAppBilling.Paid.Last();
            // A negative state registers another payload with state 0; 0 and 1 are passed on as
            // given.
            server.AddPurchase(paid.PurchaseToken, paid.ProductId, state < 0 ? "another payload" : paid.DeveloperPayload, Math.Max(0, state));
            return paid;
        }

        /// <summary>
        /// PriceManager's Url set to a price list file (before its first download) with the entry
        /// of the app name given: a sale of Coins3 (30% off, 5000) from an hour ago to end, and a
        /// server package for Coins1 (120 coins for 900). A decoy entry before it has other values.
        /// </summary>
        private static void PriceList(DateTime end, string name, string decoy = null)
        {
            PriceCollection prices = new PriceCollection();
            // The Where drops the decoy when no decoy name is given.
            prices.Games = new[] { Entry(decoy, DateTime.UtcNow.AddYears(1), 1, 1), Entry(name, end, 900, 5000) }.Where(g => g.Name != null).ToArray();
            string file = Path.Combine(Application.persistentDataPath, "prices.xml");
            File.WriteAllText(file, SaveUtil.SaveToXmlContent(prices));
            // The local file is given as a file URI, so it loads like a download.
            UnityEngine.Object.FindObjectOfType<PriceManager>().Url = new Uri(file).AbsoluteUri;
        }

        private static PriceCollection.Game Entry(string name, DateTime end, int price, int salePrice)
        {
            return new PriceCollection.Game()
            {
                Name = name,
                Packages = new[] { new PriceCollection.BuyPackage() { Id = "Coins1", Credits = 120, Price = price, Extra = 0 } },
                Offs = new[] { new PriceCollection.OffPrice()
                {
                    // The sale started an hour ago, so it is already running when the list loads.
                    Name = "Sale",
                    Start = new Skill.Framework.IO.DateTime(DateTime.UtcNow.AddHours(-1)),
                    End = new Skill.Framework.IO.DateTime(end),
                    Packages = new[] { new PriceCollection.OffPackage() { Name = "Coins3", Price = salePrice, Percent = 30 } },
                    Descriptions = new[] { new PriceCollection.OffDescription() { Language = Localization.Language.Persian, Description = "Big sale" } },
                } },
            };
        }

        /// <summary>
        /// A sale badge of the main menu (OffSign)
        /// </summary>
        private static GameObject Badge()
        {
            GameObject sign = new GameObject("OffSign");
            // The sign stays inactive until its Signs are set, so its components wake with the
            // badge already in place.
            sign.SetActive(false);
            sign.transform.SetParent(Menu.StartPage.transform);
            GameObject badge = new GameObject("Badge");
            badge.transform.SetParent(sign.transform);
            sign.AddComponent<OffSign>().Signs = new[] { badge };
            sign.SetActive(true);
            return badge;
        }

        #endregion
    }
}
