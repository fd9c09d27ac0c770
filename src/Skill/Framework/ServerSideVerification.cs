/*
 * Keeps a persisted queue of store purchases and checks each one against a server through requests
 * built by a subclass, then raises an event for every purchase the server accepts. Add stores a
 * purchase in PlayerPrefs through SaveUtil and calls Verify, which sets a flag that Update turns
 * into a VerifyAll coroutine. The coroutine gives each unverified purchase up to three tries and
 * lets ProcessJson judge each response. Accepted purchases go into a second list, which Update
 * drains on the next frame to raise Purchase. Start must run before Add or Verify, because it
 * creates both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Skill.Framework.IO;

namespace Skill.Framework
{
    public abstract partial class ServerSideVerification : MonoBehaviour
    {
        /// <summary>
        /// Read only in Start, so the first run begins on the first Update after Start rather than
        /// in Awake.
        /// </summary>
        public bool VerifyOnAwake;

        /// <summary>
        /// Pending purchases. Items verified during a session stay here and are saved with their
        /// flags. Only the next Load drops them.
        /// </summary>
        private List<PurchaseItems.Purchase> _Purchases;
        /// <summary>
        /// Purchases that VerifyAll has marked verified, waiting for Update to raise events for the
        /// valid ones and then clear the list.
        /// </summary>
        private List<PurchaseItems.Purchase> _VerifiedPurchases;
        /// <summary>
        /// Request flag set by Start or Verify. Update consumes it by resetting it and starting
        /// VerifyAll if no run is active.
        /// </summary>
        private bool _Verify;
        /// <summary>
        /// True from the frame Update starts VerifyAll until that coroutine finishes. Verify
        /// ignores requests while it is set.
        /// </summary>
        private bool _IsVerifing;

        /// <summary>
        /// PlayerPrefs key under which the whole PurchaseItems array is stored in binary form.
        /// </summary>
        private const string PURCHASEKEY = "SSVPURCHASES";
        /// <summary>
        /// VerifyAll maps Failed to unverified, Invalid to verified but not valid, and Valid to
        /// verified and valid. Continue moves on to the next try.
        /// </summary>
        protected enum ProcessResult
        {
            /// <summary>
            /// Purchase Verification Failed
            /// </summary>
            Failed,
            /// <summary>
            /// Server returned a valid response, but did not authenticate the request
            /// </summary>
            Invalid,
            /// <summary>
            /// Server returned a valid response, and did authenticate the request
            /// </summary>
            Valid,
            /// <summary>
            /// To Try Authentication Again
            /// </summary>
            Continue,
        }

        [Serializable]
        protected partial class PurchaseItems : ISavable
        {
            /// <summary>
            /// Set by the Purchases setter. IsDirty also reports true when any contained Purchase
            /// is dirty.
            /// </summary>
            private bool _IsDirty;
            private Purchase[] _Purchases;

            [Serializable]
            public partial class Purchase : ISavable
            {
                /// <summary>
                /// Set by each property setter when the value actually changes. Cleared by
                /// SetAsClean and by both Load methods.
                /// </summary>
                private bool _IsDirty;

                private string _PurchaseToken;
                private string _ProductId;
                private string _ItemId;
                private string _Payload;
                private SafeBool _IsVerified;
                private SafeBool _IsValid;
            }
        }

        /// <summary>
        /// Passed to SaveUtil on both save and load, so a value change between runs affects reading
        /// data written earlier.
        /// </summary>
        public string Password = "1234";

        protected ServerSideVerification() {}

        public bool IsVerifing { get { return _IsVerifing; } }

        /// <summary>
        /// Creates both lists before Load fills _Purchases, since Load, Add and Update all assume
        /// they exist.
        /// </summary>
        protected virtual void Start()
        {
            _Purchases = new List<PurchaseItems.Purchase>();
            _VerifiedPurchases = new List<PurchaseItems.Purchase>();

            Load();

            if (VerifyOnAwake)
            {
                _Verify = true;
            }
        }

        /// <summary>
        /// Replaces _Purchases with the stored purchases that are not yet verified. If reading
        /// fails, the stored data is overwritten with an empty set.
        /// </summary>
        private void Load()
        {
            var items = new PurchaseItems();

            try
            {
                // With no stored key, items keeps a null array, which the check below turns into
                // an empty one.
                if (SecurePlayerPrefs.HasKey(PURCHASEKEY))
                    SaveUtil.LoadBinaryFromPlayerPrefs(items, PURCHASEKEY, Password);
            }
            catch (Exception e)
            {
                // delete old data
                Debug.LogException(e);
                // Save writes _Purchases, which Start has just created empty, so the unreadable
                // entry is replaced by an empty list.
                items = new PurchaseItems();
                items.Purchases = new PurchaseItems.Purchase[0];
                Save();
            }

            if (items.Purchases == null)
                items.Purchases = new PurchaseItems.Purchase[0];

            _Purchases.Clear();

            // The verified filter is where purchases settled in an earlier session finally leave
            // the queue. For example, a store of three items with one verified loads two.
            for (int i = 0; i < items.Purchases.Length; ++i)
            {
                if (!items.Purchases[i].IsVerified)
                    _Purchases.Add(items.Purchases[i]);
            }
        }

        /// <summary>
        /// Writes every purchase in _Purchases, verified or not. Exceptions are only logged, so a
        /// failed save leaves the previous stored copy in place.
        /// </summary>
        private void Save()
        {
            var items = new PurchaseItems();
            items.Purchases = _Purchases.ToArray();

            try
            {
                SaveUtil.SaveBinaryToPlayerPrefs(items, PURCHASEKEY, Password);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// New items start unverified and invalid. They are saved right away so they outlive a
        /// restart, and a run is requested.
        /// </summary>
        public void Add(string purchaseToken, string productId, string itemId, string payload)
        {
            var item = new PurchaseItems.Purchase()
            {
                PurchaseToken = purchaseToken,
                ProductId = productId,
                ItemId = itemId,
                Payload = payload,
                IsValid = false,
                IsVerified = false,
            };

            // While a run is active, Verify does nothing. VerifyAll still reaches the new item,
            // because its while loop re-reads _Purchases.Count on each pass.
            lock (_Purchases)
            {
                _Purchases.Add(item);
                Save();
                Verify();
            }
        }

        /// <summary>
        /// Contains keeps a purchase from being queued twice, so Update raises at most one event
        /// for it per drain.
        /// </summary>
        protected void SetAsVerified(PurchaseItems.Purchase p) 
        {
            lock (_VerifiedPurchases)
            {
                p.IsVerified = true;
                if (!_VerifiedPurchases.Contains(p))
                    _VerifiedPurchases.Add(p);
            }
        }

        /// <summary>
        /// Returns the form to post, or null for a request with no form. Also gives back the URL
        /// and optional headers. tryIndex runs from 0 to 2, so a subclass can build a different
        /// request for each attempt.
        /// </summary>
        protected abstract UnityEngine.WWWForm TryVerify(int tryIndex, PurchaseItems.Purchase purchase, out string url, out Dictionary<string, string> headers);

        /// <summary>
        /// Judges the server's response text for one attempt. Returning Continue asks for the next
        /// tryIndex. After the third try, the purchase stays unverified.
        /// </summary>
        protected abstract ProcessResult ProcessJson(int tryIndex, PurchaseItems.Purchase purchase, string jsonText);

        /// <summary>
        /// Raised from Update with the item id first and the product id second, once for each
        /// purchase the server judged valid.
        /// </summary>
        public event Action<string, string> Purchase;

        private void OnPurchase(string itemId, string productId)
        {
            if (Purchase != null)
                Purchase(itemId, productId);
        }

        /// <summary>
        /// Only sets the request flag. Nothing is sent until the next Update, and nothing is sent
        /// when the queue is empty.
        /// </summary>
        public void Verify()
        {
            if (_IsVerifing)
                return;

            if (_Purchases.Count > 0)
                _Verify = true;
        }

        /// <summary>
        /// Walks _Purchases in order, sending one request per yield and waiting a frame between
        /// purchases. It saves all flags once at the end.
        /// </summary>
        private IEnumerator VerifyAll()
        {
            _IsVerifing = true;

            int index = 0;

            // Count is re-read on each pass, so items appended by Add during the run are processed
            // before the loop ends.
            while (index < _Purchases.Count)
            {
                var p = _Purchases[index];

                // sudah diverify, lanjut yang lainnya
                if (p.IsVerified)
                {
                    ++index;
                    continue;
                }

                // At most three attempts per purchase. Only a Continue result leads to another
                // attempt. Every other outcome, including a network error or an exception, leaves
                // the loop after one try.
                for (int tryIndex = 0; tryIndex < 3; ++tryIndex)
                {
                    string url;
                    Dictionary<string, string> headers;
                    WWWForm form = TryVerify(tryIndex, p, out url, out headers);

                    WWW www = null;
                    // With a form, headers are copied into the form's headers before the form is
                    // posted.
                    if (form != null)
                    {
                        if (headers != null)
                        {
                            if (headers != null)
                            {
                                foreach (var pair in headers)
                                    form.headers.Add(pair.Key, pair.Value);
                            }
                        }
                        www = new WWW(url,form);
                    } else
                    {
                        // The WWW overload that takes headers also needs a body, so a one-byte
                        // array is sent together with the headers.
                        if (headers != null)
                        {
                            // hack yang penting ga null
                            www = new WWW(url, new byte[1], headers);
                        }
                        else
                        {
                            www = new WWW(url);
                        }
                    }

                    // Suspends the coroutine until the request completes. After that, error and
                    // text can be read.
                    yield return www;

                    var error = www.error;
                    if (String.IsNullOrEmpty(error))
                    {
                        try
                        {
                            // An exception from ProcessJson is logged and ends the tries for this
                            // purchase. Its flags stay as they were.
                            switch(ProcessJson(tryIndex, p, www.text))
                            {
                                // Failed leaves the purchase unverified, so it stays queued for a
                                // later run and for the next session.
                                case ProcessResult.Failed:
                                    p.IsValid = false;
                                    p.IsVerified = false;
                                    break;
                                // Invalid is final. The purchase is marked verified so it leaves
                                // the queue, but Update raises no event because IsValid is false.
                                case ProcessResult.Invalid:
                                    p.IsValid = false;
                                    p.IsVerified = true;
                                    break;
                                case ProcessResult.Valid:
                                    p.IsValid = true;
                                    p.IsVerified = true;
                                    break;
                                // Inside the switch, continue applies to the enclosing for loop.
                                // It skips the break below and starts the next tryIndex.
                                case ProcessResult.Continue:
                                    continue;
                            }
                            // Both Invalid and Valid reach this point, so both are queued for
                            // Update, which filters them by IsValid.
                            if (p.IsVerified) SetAsVerified(p);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        // keluar dari loop verify
                        break;
                    }
                    else
                    {
                        // kalau ada error, tampilkan error
                        AppendLog(error);
                        // A transport error ends the attempts. The purchase stays unverified and
                        // is retried on a later Verify.
                        if (!String.IsNullOrEmpty(www.text))
                            AppendLog(www.text);
                        // break loop verify
                        break;
                    }
                }

                // Reached after the try loop ends in any way, so one purchase can never stall the
                // queue.
                ++index;
                // biar smooth
                yield return new WaitForEndOfFrame();
            }

            // Saves the updated IsVerified and IsValid flags so the next Load can drop settled
            // purchases.
            Save();
            _IsVerifing = false;
            yield return null;
        }

        private void AppendLog(string text)
        {
        }

        // UNITY LOOP

        private void Update()
        {
            // Events are raised here on the main loop, not inside the coroutine. The list is
            // cleared so each purchase is reported once.
            if (_VerifiedPurchases.Count > 0)
            {
                foreach (var p in _VerifiedPurchases)
                {
                    if (p.IsValid)
                        OnPurchase(p.ItemId, p.ProductId);
                }
                _VerifiedPurchases.Clear();
            }

            // _IsVerifing is set before StartCoroutine, so another Verify in the meantime is
            // ignored rather than starting a second run.
            if (!_IsVerifing && _Verify)
            {
                _Verify = false;

                if (_Purchases.Count > 0)
                {
                    _IsVerifing = true;

                    StartCoroutine(VerifyAll());
                }
            }
        }
    }

    #region PURCHASE STORAGE MODELS

    /// <summary>
    /// MODELS
    /// </summary>
    public partial class ServerSideVerification : MonoBehaviour
    {
        partial class PurchaseItems
        {
            public PurchaseItems() { }

            #region ISavable implementation

            /// <summary>
            /// Dirty when the array reference was replaced, or when any non-null element reports
            /// IsDirty. Null entries are skipped.
            /// </summary>
            public bool IsDirty
            {
                get
                {
                    if (_IsDirty) return _IsDirty;
                    if (_Purchases != null)
                    {
                        for (int i = 0; i < _Purchases.Length; ++i)
                        {
                            if (_Purchases[i] != null)
                                if (_Purchases[i].IsDirty)
                                    return true;
                        }
                    }
                    return _IsDirty;
                }
            }

            public Purchase[] Purchases
            {
                get { return _Purchases; }
                set
                {
                    // Compares references only. Assigning a different array with the same contents
                    // still marks the object dirty.
                    if (_Purchases != value)
                    {
                        _Purchases = value;
                        _IsDirty = true;
                    }
                }
            }

            /// <summary>
            /// Clears the flag on this object and on each non-null element, so IsDirty then returns
            /// false until a setter changes something.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
                if (_Purchases != null)
                {
                    for (int i = 0; i < _Purchases.Length; ++i)
                    {
                        if (_Purchases[i] != null)
                            _Purchases[i].SetAsClean();
                    }
                }
            }

            public static PurchaseItems CreatePurchaseItems()
            {
                return new PurchaseItems();
            }

            /// <summary>
            /// Writes the whole array as one Purchases element. Load reads it back by that name.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                var PurchasesElement = stream.Create("Purchases", _Purchases);
                e.AppendChild(PurchasesElement);
            }

            /// <summary>
            /// Writes the array in one call. The binary Load reads it back with the same element
            /// factory.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_Purchases);
            }

            /// <summary>
            /// Matches child elements by name. Unknown names are ignored, and a missing Purchases
            /// element leaves the array unchanged.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // read element attributes
                for (var node = e.FirstChild; node != null; node = e.GetNextSibling(node))
                {
                    switch (node.Name)
                    {
                        case "Purchases": _Purchases = stream.ReadSavableArray<PurchaseItems.Purchase>(node, delegate { return PurchaseItems.Purchase.CreatePurchase(); }); break;
                    }
                }
                // reset dirty flag
                SetAsClean();
            }

            public void Load(BinaryLoadStream stream)
            {
                _Purchases = stream.ReadSavableArray<PurchaseItems.Purchase>(delegate { return PurchaseItems.Purchase.CreatePurchase(); });
                // reset dirty flag
                SetAsClean();
            }

            #endregion ISavable implementation

            public partial class Purchase : ISavable
            {
                public Purchase() { }

                #region ISavable implementation

                /// <summary>
                /// Reports only this purchase's own flag, which PurchaseItems.IsDirty combines with
                /// its own.
                /// </summary>
                public bool IsDirty
                {
                    get { return _IsDirty; }
                }

                public string PurchaseToken
                {
                    get { return _PurchaseToken; }
                    set
                    {
                        if (_PurchaseToken != value)
                        {
                            _PurchaseToken = value;
                            _IsDirty = true;
                        }
                    }
                }

                public string ProductId
                {
                    get { return _ProductId; }
                    set
                    {
                        if (_ProductId != value)
                        {
                            _ProductId = value;
                            _IsDirty = true;
                        }
                    }
                }

                public string ItemId
                {
                    get { return _ItemId; }
                    set
                    {
                        if (_ItemId != value)
                        {
                            _ItemId = value;
                            _IsDirty = true;
                        }
                    }
                }

                public string Payload
                {
                    get { return _Payload; }
                    set
                    {
                        if (_Payload != value)
                        {
                            _Payload = value;
                            _IsDirty = true;
                        }
                    }
                }

                /// <summary>
                /// Holds whether the server gave a final answer. Load keeps only purchases where
                /// this is false.
                /// </summary>
                public SafeBool IsVerified
                {
                    get { return _IsVerified; }
                    set
                    {
                        if (_IsVerified != value)
                        {
                            _IsVerified = value;
                            _IsDirty = true;
                        }
                    }
                }

                /// <summary>
                /// Holds the server's verdict. It is meaningful only once IsVerified is true, and
                /// Update checks it before raising the event.
                /// </summary>
                public SafeBool IsValid
                {
                    get { return _IsValid; }
                    set
                    {
                        if (_IsValid != value)
                        {
                            _IsValid = value;
                            _IsDirty = true;
                        }
                    }
                }

                public void SetAsClean()
                {
                    _IsDirty = false;
                }

                public static Purchase CreatePurchase()
                {
                    return new Purchase();
                }

                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    var PurchaseTokenElement = stream.Create("PurchaseToken", _PurchaseToken);
                    e.AppendChild(PurchaseTokenElement);

                    var ProductIdElement = stream.Create("ProductId", _ProductId);
                    e.AppendChild(ProductIdElement);

                    var ItemIdElement = stream.Create("ItemId", _ItemId);
                    e.AppendChild(ItemIdElement);

                    var PayloadElement = stream.Create("Payload", _Payload);
                    e.AppendChild(PayloadElement);

                    var IsVerifiedElement = stream.Create("IsVerified", _IsVerified);
                    e.AppendChild(IsVerifiedElement);

                    var IsValidElement = stream.Create("IsValid", _IsValid);
                    e.AppendChild(IsValidElement);
                }

                /// <summary>
                /// Field order must match the binary Load exactly: token, product, item, payload,
                /// verified, valid.
                /// </summary>
                public void Save(BinarySaveStream stream)
                {
                    stream.Write(_PurchaseToken);
                    stream.Write(_ProductId);
                    stream.Write(_ItemId);
                    stream.Write(_Payload);
                    stream.Write(_IsVerified);
                    stream.Write(_IsValid);
                }

                /// <summary>
                /// Fields whose element is missing keep their previous value. Both flags are read
                /// back as plain booleans into the SafeBool fields.
                /// </summary>
                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    // read element attributes
                    for (var node = e.FirstChild; node != null; node = e.GetNextSibling(node))
                    {
                        switch (node.Name)
                        {
                            case "PurchaseToken": _PurchaseToken = stream.ReadString(node); break;
                            case "ProductId": _ProductId = stream.ReadString(node); break;
                            case "ItemId": _ItemId = stream.ReadString(node); break;
                            case "Payload": _Payload = stream.ReadString(node); break;
                            case "IsVerified": _IsVerified = stream.ReadBoolean(node); break;
                            case "IsValid": _IsValid = stream.ReadBoolean(node); break;
                        }
                    }
                    // reset dirty flag
                    SetAsClean();
                }

                /// <summary>
                /// Reads fields in the same order the binary Save writes them. It then marks the
                /// purchase clean, since a freshly loaded state is not a change.
                /// </summary>
                public void Load(BinaryLoadStream stream)
                {
                    _PurchaseToken = stream.ReadString();
                    _ProductId = stream.ReadString();
                    _ItemId = stream.ReadString();
                    _Payload = stream.ReadString();
                    _IsVerified = stream.ReadBoolean();
                    _IsValid = stream.ReadBoolean();
                    // reset dirty flag
                    SetAsClean();
                }

                #endregion ISavable implementation
            }
        }
    }

    #endregion
}
