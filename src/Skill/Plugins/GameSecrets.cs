/*
 * Holds the game's secret strings and server URLs as editor-exposed properties backed by the
 * shared settings stream. Every property except EncryptionKey is stored encrypted with
 * EncryptionKey through SecurePlayerPrefs. Each is decrypted on its first read and then cached in
 * its field, where null means it has not been loaded yet. Because all reads and writes go through
 * EncryptionKey, that key has to be set before the other values are saved, and the same key must
 * be in place when they are read back.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;

namespace Skill.Plugins
{
    public class GameSecrets : Settings
    {
        /// <summary>
        /// Created on first access to Instance. Instances built elsewhere, such as by
        /// Settings.GetSettings, keep their own caches apart from this one.
        /// </summary>
        private static GameSecrets _Instance;

        public static GameSecrets Instance
        {
            get
            {
                if(_Instance == null)
                {
                    _Instance = new GameSecrets();
                }

                return _Instance;
            }
        }

        public override string Name
        {
            get
            {
                return "Game Secrets";
            }
        }

        private string _EncryptionKey;

        /// <summary>
        /// Stored as plain text, unlike every other property here, because it is the key the rest
        /// are encrypted with.
        /// </summary>
        [ExposeProperty(10, "Encryption Key", "")]
        public string EncryptionKey
        {
            get
            {
                // A missing entry loads as empty text, not null, so the stream is read only once
                // per instance.
                if(_EncryptionKey == null)
                {
                    _EncryptionKey = Stream.GetString("GS_ENCRYPTION", string.Empty);
                }

                return _EncryptionKey;
            }
            // Values saved earlier stay encrypted with the previous key, because changing this key
            // does not re-encrypt them.
            set
            {
                Stream.Set("GS_ENCRYPTION", value);
                _EncryptionKey = value;
            }
        }

        /// <summary>
        /// Returns string.Empty for a missing or empty entry without decrypting it. Otherwise it
        /// returns the text that TryDecrypt writes to result.
        /// </summary>
        private string LoadString(string key)
        {
            string text = Stream.GetString(key, string.Empty);
            if(!string.IsNullOrEmpty(text))
            {
                string result;
                SecurePlayerPrefs.TryDecrypt(text, EncryptionKey, out result);
                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Null and empty are both stored as an empty string without encryption, and LoadString
        /// maps that back to string.Empty. Assigning null to a property therefore caches null, and
        /// the next read yields an empty string.
        /// </summary>
        private void SaveString(string key, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Stream.Set(key, string.Empty);
            }
            else
            {
                string encrypted = SecurePlayerPrefs.Encrypt(text, EncryptionKey);
                Stream.Set(key, encrypted);
            }
        }

        private string _MD5;
        [ExposeProperty(11, "MD5 Key", "key to encrypt data by server")]
        public string MD5
        {
            get
            {
                // The first read decrypts the GS_MD5 entry. Later reads return the cached copy
                // until the setter replaces it.
                if(_MD5 == null)
                {
                    _MD5 = LoadString("GS_MD5");
                }

                return _MD5;
            }
            // The cache is updated before saving, while the URL and token setters below save
            // first. Both orders leave the same state once SaveString returns.
            set
            {
                _MD5 = value;
                SaveString("GS_MD5", value);
            }
        }

        private string _CustomInterstitialHash;
        [ExposeProperty(11, "Custom Interstitial MD5", "key to encrypt data by CustomInterstitialManager")]
        public string CustomInterstitialHash
        {
            get
            {
                // The key has a double underscore, and the stored entry is found only by this
                // exact string.
                if (_CustomInterstitialHash == null)
                {
                    _CustomInterstitialHash = LoadString("GS__CUSINTHASH");
                }

                return _CustomInterstitialHash;
            }
            set
            {
                _CustomInterstitialHash = value;
                SaveString("GS__CUSINTHASH", value);
            }
        }

        private string _SaveSecretKey;

        /// <summary>
        /// Follows the same pattern as MD5: the field is assigned first, then the value is saved
        /// encrypted under GS_SECRET.
        /// </summary>
        [ExposeProperty(12, "Secret Key", "secret key to encrypt savegame")]
        public string SaveSecretKey
        {
            get
            {
                if(_SaveSecretKey == null)
                {
                    _SaveSecretKey = LoadString("GS_SECRET");
                }

                return _SaveSecretKey;
            }
            set
            {
                _SaveSecretKey = value;
                SaveString("GS_SECRET", value);
            }
        }

        private string _RegisterEmailUrl;

        [ExposeProperty(13, "Register Email Url", "")]
        public string RequestEmailUrl
        {
            get
            {
                if(_RegisterEmailUrl == null)
                {
                    _RegisterEmailUrl = LoadString("GS_REGEMAILADRESS");
                }

                return _RegisterEmailUrl;
            }
            set
            {
                // Saved before caching, so if SaveString throws, the field keeps its old value.
                SaveString("GS_REGEMAILADRESS", value);
                _RegisterEmailUrl = value;
            }
        }

        private string _VerifyEmailUrl;

        [ExposeProperty(14, "Verify Email Url", "")]
        public string VerifyEmailUrl
        {
            get
            {
                if(_VerifyEmailUrl == null)
                {
                    _VerifyEmailUrl = LoadString("GS_VEREMAILADRESS");
                }

                return _VerifyEmailUrl;
            }
            set
            {
                SaveString("GS_VEREMAILADRESS", value);
                _VerifyEmailUrl = value;
            }
        }

        private string _FreeUserIdUrl;

        [ExposeProperty(15, "Free UserId Url", "")]
        public string FreeUserIdUrl
        {
            get
            {
                if (_FreeUserIdUrl == null)
                {
                    _FreeUserIdUrl = LoadString("GS_FREEIDADRESS");
                }

                return _FreeUserIdUrl;
            }
            set
            {
                SaveString("GS_FREEIDADRESS", value);
                _FreeUserIdUrl = value;
            }
        }

        private string _SaveGameUrl;

        [ExposeProperty(16, "Save Game Url", "")]
        public string SaveGameUrl
        {
            get
            {
                if (_SaveGameUrl == null)
                {
                    _SaveGameUrl = LoadString("GS_SAVEGAMEADRESS");
                }

                return _SaveGameUrl;
            }
            set
            {
                SaveString("GS_SAVEGAMEADRESS", value);
                _SaveGameUrl = value;
            }
        }
       
        private string _LoadGameUrl;

        [ExposeProperty(18, "Load Game Url", "")]
        public string LoadGameUrl
        {
            get
            {
                if (_LoadGameUrl == null)
                {
                    // Renaming this key leaves the value stored under the old key unreachable.
                    _LoadGameUrl = LoadString("GS_LOADIDGAME");
                }

                return _LoadGameUrl;
            }
            set
            {
                SaveString("GS_LOADIDGAME", value);
                _LoadGameUrl = value;
            }
        }

        private string _RequestUserIdUrl;

        [ExposeProperty(19, "Request UsetId Url", "")]
        public string RequestUserIdUrl
        {
            get
            {
                if (_RequestUserIdUrl == null)
                {
                    _RequestUserIdUrl = LoadString("GS_RQUSERID");
                }

                return _RequestUserIdUrl;
            }
            set
            {
                SaveString("GS_RQUSERID", value);
                _RequestUserIdUrl = value;
            }
        }

        private string _GiftCheckUrl;

        [ExposeProperty(20, "Gift Check Url", "")]
        public string GiftCheckUrl
        {
            get
            {
                if (_GiftCheckUrl == null)
                {
                    _GiftCheckUrl = LoadString("GS_GIFTCHECK");
                }

                return _GiftCheckUrl;
            }
            set
            {
                SaveString("GS_GIFTCHECK", value);
                _GiftCheckUrl = value;
            }
        }

        private string _BZClientId;

        [ExposeProperty(21, "Bazaar Cliend Id", "")]
        public string BZClientId
        {
            get
            {
                if (_BZClientId == null)
                {
                    // BZClientId, BZClientSecret and BZRefreshToken are three separate encrypted
                    // entries, and each is loaded on its own first access.
                    _BZClientId = LoadString("GS_BZCLIENTID");
                }

                return _BZClientId;
            }
            set
            {
                SaveString("GS_BZCLIENTID", value);
                _BZClientId = value;
            }
        }

        private string _BZClientSecret;

        [ExposeProperty(22, "Bazaar Cliend Secret", "")]
        public string BZClientSecret
        {
            get
            {
                if (_BZClientSecret == null)
                {
                    _BZClientSecret = LoadString("GS_BZCLIENTSECRET");
                }

                return _BZClientSecret;
            }
            set
            {
                SaveString("GS_BZCLIENTSECRET", value);
                _BZClientSecret = value;
            }
        }

        private string _BZRefreshToken;

        [ExposeProperty(23, "Bazaar Refresh Token", "")]
        public string BZRefreshToken
        {
            get
            {
                if (_BZRefreshToken == null)
                {
                    _BZRefreshToken = LoadString("GS_BZREFRESHTOKEN");
                }

                return _BZRefreshToken;
            }
            set
            {
                SaveString("GS_BZREFRESHTOKEN", value);
                _BZRefreshToken = value;
            }
        }

        private string _MKAccessToken;

        [ExposeProperty(24, "Myket Access Token", "")]
        public string MKAccessToken
        {
            get
            {
                if (_MKAccessToken == null)
                {
                    // An entry that was never set reads as an empty string, not null, because the
                    // stream default is string.Empty and LoadString returns early for it.
                    _MKAccessToken = LoadString("GS_MKACCESSTOKEN");
                }

                return _MKAccessToken;
            }
            set
            {
                SaveString("GS_MKACCESSTOKEN", value);
                _MKAccessToken = value;
            }
        }

        private string _IRAClientId;

        [ExposeProperty(25, "IranApps Cliend Id", "")]
        public string IRAClientId
        {
            get
            {
                if (_IRAClientId == null)
                {
                    // Like the BZ entries, the IRA values are cached per instance. A change
                    // written through another GameSecrets object is not seen here until a new
                    // instance loads it.
                    _IRAClientId = LoadString("GS_IRACLIENTID");
                }

                return _IRAClientId;
            }
            set
            {
                SaveString("GS_IRACLIENTID", value);
                _IRAClientId = value;
            }
        }

        private string _IRAClientSecret;

        [ExposeProperty(26, "IranApps Cliend Secret", "")]
        public string IRAClientSecret
        {
            get
            {
                if (_IRAClientSecret == null)
                {
                    _IRAClientSecret = LoadString("GS_IRACLIENTSECRET");
                }

                return _IRAClientSecret;
            }
            set
            {
                SaveString("GS_IRACLIENTSECRET", value);
                _IRAClientSecret = value;
            }
        }

        private string _IRARefreshToken;

        [ExposeProperty(27, "IranApps Refresh Token", "")]
        public string IRARefreshToken
        {
            get
            {
                if (_IRARefreshToken == null)
                {
                    _IRARefreshToken = LoadString("GS_IRAREFRESHTOKEN");
                }

                return _IRARefreshToken;
            }
            set
            {
                // Assigning an empty or null value stores an empty string in place of the
                // encrypted text.
                SaveString("GS_IRAREFRESHTOKEN", value);
                _IRARefreshToken = value;
            }
        }
    }
}
