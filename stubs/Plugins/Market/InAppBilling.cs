// Stand-in for the Android market's in-app billing plugin (Cafe Bazaar's purchase SDK): no market
// app runs here, so every purchase answers unpaid. Only a test's own call (PayNextPurchase) makes
// the next purchase answer paid, with the purchase token the test gives.
using System;
using System.Collections.Generic;

namespace MarketPlugin
{
    /// <summary>
    /// A purchase the market reports paid.
    /// </summary>
    public class MarketPurchase
    {
        public string ProductId;
        public string PurchaseToken;
        public string DeveloperPayload;
    }

    public static class InAppBilling
    {
        private static string _PaidToken;

        /// <summary>
        /// Purchases answered paid, as the market's server keeps them (token, product, developer
        /// payload) for its validation API: a test tells the server stand-in of them.
        /// </summary>
        public static readonly List<MarketPurchase> Paid = new List<MarketPurchase>();

        /// <summary>
        /// Test's own call: the next purchase answers paid with this token (null: unpaid again).
        /// </summary>
        public static void PayNextPurchase(string purchaseToken)
        {
            _PaidToken = purchaseToken;
        }

        /// <summary>
        /// Asks the market to buy a product; the answer comes through one of the two callbacks.
        /// </summary>
        public static void Purchase(string productId, string developerPayload, Action<MarketPurchase> succeeded, Action<string> failed)
        {
            if (_PaidToken == null)
            {
                failed("unpaid");
                return;
            }
            var purchase = new MarketPurchase { ProductId = productId, PurchaseToken = _PaidToken, DeveloperPayload = developerPayload };
            _PaidToken = null;
            Paid.Add(purchase);
            succeeded(purchase);
        }
    }
}
