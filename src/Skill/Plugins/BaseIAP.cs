using System;
using MarketPlugin;
using Skill.Framework;
using UnityEngine;

namespace Skill.Plugins
{
    /// <summary>
    /// In-app purchase with the market. A paid purchase is handed to the ServerSideVerification
    /// on the same game object; only a purchase the server verifies reaches OnPurchased.
    /// Single persistent instance; any later copy destroys its own game object in Awake.
    /// </summary>
    public abstract class BaseIAP : MonoBehaviour
    {
        public static BaseIAP Instance { get; private set; }

        private ServerSideVerification _Verification;

        protected virtual void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void Start()
        {
            _Verification = GetComponent<ServerSideVerification>();
            _Verification.Purchase += Verification_Purchase;
        }

        protected virtual void OnDestroy()
        {
            if (_Verification != null)
                _Verification.Purchase -= Verification_Purchase;
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// Asks the market to buy productId. A fresh payload goes with it, which the verification
        /// server must give back unchanged.
        /// </summary>
        protected void Purchase(string productId, string itemId)
        {
            string payload = Guid.NewGuid().ToString("N");
            InAppBilling.Purchase(productId, payload,
                purchase => _Verification.Add(purchase.PurchaseToken, purchase.ProductId, itemId, payload),
                error => Debug.Log("Purchase of " + productId + " failed: " + error));
        }

        /// <summary>
        /// Verifies again the paid purchases that are not verified yet.
        /// </summary>
        public void Verify()
        {
            _Verification.Verify();
        }

        private void Verification_Purchase(string itemId, string productId)
        {
            OnPurchased(itemId, productId);
        }

        /// <summary>
        /// Called once for each purchase the server verified as valid.
        /// </summary>
        protected abstract void OnPurchased(string itemId, string productId);
    }
}
