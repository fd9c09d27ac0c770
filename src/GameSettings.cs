/*
 * Keeps game configuration in the settings stream inherited from Skill.Plugins.Settings and
 * exposes each value to an editor through ExposeProperty with an order number. One shared instance
 * is created lazily. The encryption key is stored as entered; every other value passes through
 * SaveString and LoadString, which encrypt and decrypt with that key via SecurePlayerPrefs. Each
 * property caches its value in a field on first read, with null meaning not yet loaded.
 */
#region Include

using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Plugins;

#endregion

/// <summary>
/// Game setting plugin.
/// </summary>
public class GameSettings : Skill.Plugins.Settings
{

    /// <summary>
    /// Created on first access to Instance and reused afterward.
    /// </summary>
    static GameSettings _Instance;
    /// <summary>
    /// sigleton instance
    /// </summary>
    public static GameSettings Instance
    {
        get
        {               
               if (_Instance == null)
                _Instance = new GameSettings();


            return _Instance;
        }
    }


    public override string Name
    {
        get
        {
            // Display name of this settings plugin.
            return "Game Settings";
        }
    }


    #region Properties

    string _EncryptionKey;
    [ExposeProperty(10, "Encryption Key", "")]
    public string EncryptionKey
    {
        get
        {
            // Read from the stream once; later reads return the cached field. A new key does not
            // re-encrypt values already saved, and LoadString always decrypts with the current
            // key. Set the key before the other values.
            if (_EncryptionKey == null)
                _EncryptionKey = Stream.GetString("GS_ENCRYPTION", string.Empty);

            return _EncryptionKey;
        }
        set
        {
            Stream.Set("GS_ENCRYPTION", value);
            _EncryptionKey = value;
        }
    }



    string LoadString(string key)
    {
        // Empty or missing entries return empty without decrypting. This matches SaveString, which
        // stores empty text for null or empty input.
        string cryptText = Stream.GetString(key, string.Empty);

        if (string.IsNullOrEmpty(cryptText))
            return string.Empty;



        string sr;

        // Decrypts with the current EncryptionKey. The method returns whatever TryDecrypt writes
        // to sr.
        SecurePlayerPrefs.TryDecrypt(cryptText, EncryptionKey, out sr);

        return sr;
    }

    void SaveString(string key, string text)
    {
        // Null and empty are both stored as empty text. Setting MD5 = null leaves the field null
        // and the stream empty, so the next get reloads and returns empty instead of null.
        if (string.IsNullOrEmpty(text))
        {
            Stream.Set(key, string.Empty);
        }
        else
        {
            string cryptText = SecurePlayerPrefs.Encrypt(text, EncryptionKey);
            Stream.Set(key, cryptText);
        }
    }

    /// <summary>
    /// Each property below follows the same pattern: a lazy load through LoadString into its field,
    /// and a write-through via SaveString on set. Only the stream key and order number differ.
    /// </summary>
    string _MD5;
    /// <summary>
    ///  key to encrypt data by server
    /// </summary>
    [ExposeProperty(11, "MD5 Key", "key to encrypt data by server")]
    public string MD5
    {
        get
        {
            if (_MD5 == null)
                _MD5 = LoadString("GS_MD5");

            return _MD5;
        }
        set
        {
            // Updating the field along with the stream means later reads need not go back to the
            // stream.
            _MD5 = value;
            SaveString("GS_MD5", value);
        }
    }


    /// <summary>
    /// Kept under its own stream key, apart from MD5, even though both use order 11.
    /// </summary>
    string _CustomInterstitialHash;
    /// <summary>
    ///  key to encrypt data by CustomInterstitialManager
    /// </summary>
    [ExposeProperty(11, "Custom Interstitial MD5", "key to encrypt data by CustomInterstitialManager")]
    public string CustomInterstitialHash
    {
        get
        {
            if (_CustomInterstitialHash == null)
                _CustomInterstitialHash = LoadString("GS__CUSINTHASH");

            return _CustomInterstitialHash;
        }
        set
        {
            _CustomInterstitialHash = value;
            SaveString("GS__CUSINTHASH", value);
        }
    }


    /// <summary>
    /// Encrypted under EncryptionKey like the others, so reading it depends on that key being set
    /// first.
    /// </summary>
    string _SaveSecretKey;
    /// <summary>
    /// secret key to encrypt savegame
    /// </summary>
    [ExposeProperty(12, "Secret Key", "secret key to encrypt savegame")]
    public string SaveSecretKey
    {
        get
        {
            if (_SaveSecretKey == null)
                _SaveSecretKey = LoadString("GS_SECRET");

            return _SaveSecretKey;
        }
        set
        {
            _SaveSecretKey = value;
            SaveString("GS_SECRET", value);
        }
    }

    /// <summary>
    /// The field name differs from the property name RegisterEmailUrl; only the stream key is
    /// persisted.
    /// </summary>
    string _RegisterUrl;
    [ExposeProperty(13, "Register Email Url", "")]
    public string RegisterEmailUrl
    {
        get
        {
            if (_RegisterUrl == null)
                _RegisterUrl = LoadString("GS_REGADRESS");

            return _RegisterUrl;
        }
        set
        {
            SaveString("GS_REGADRESS", value);
            _RegisterUrl = value;
        }
    }


    string _VerifyEmailUrl;
    [ExposeProperty(14, "Verify Email Url", "")]
    public string VerifyUrl
    {
        get
        {
            if (_VerifyEmailUrl == null)
                _VerifyEmailUrl = LoadString("GS_CONFADRESS");

            return _VerifyEmailUrl;
        }
        set
        {
            SaveString("GS_CONFADRESS", value);
            _VerifyEmailUrl = value;
        }
    }

    string _FreeUserIdUrl;
    [ExposeProperty(15, "Free UserId Url", "")]
    public string FreeUserIdUrl
    {
        get
        {
            if (_FreeUserIdUrl == null)
                _FreeUserIdUrl = LoadString("GS_FREEIDADRESS");

            return _FreeUserIdUrl;
        }
        set
        {
            SaveString("GS_FREEIDADRESS", value);
            _FreeUserIdUrl = value;
        }
    }

    string _SaveUrl;
    [ExposeProperty(16, "Save Url", "")]
    public string SaveUrl
    {
        get
        {
            if (_SaveUrl == null)
                _SaveUrl = LoadString("GS_SAVEGAME");

            return _SaveUrl;
        }
        set
        {
            SaveString("GS_SAVEGAME", value);
            _SaveUrl = value;
        }
    }

    /// <summary>
    /// Order 17 is not used; LoadUrl takes 18.
    /// </summary>
    string _LoadUrl;
    [ExposeProperty(18, "Load Url", "")]
    public string LoadUrl
    {
        get
        {
            if (_LoadUrl == null)
                _LoadUrl = LoadString("GS_LOADIDGAME");

            return _LoadUrl;
        }
        set
        {
            SaveString("GS_LOADIDGAME", value);
            _LoadUrl = value;
        }
    }


    string _RequestUserIdUrl;
    [ExposeProperty(19, "Request UsetId Url", "")]
    public string RequestUserIdUrl
    {
        get
        {
            if (_RequestUserIdUrl == null)
                _RequestUserIdUrl = LoadString("GS_RQUSERID");

            return _RequestUserIdUrl;
        }
        set
        {
            SaveString("GS_RQUSERID", value);
            _RequestUserIdUrl = value;
        }
    }

    string _GiftCheckUrl;
    [ExposeProperty(20, "Gift Check Url", "")]
    public string GiftCheckUrl
    {
        get
        {
            if (_GiftCheckUrl == null)
                _GiftCheckUrl = LoadString("GS_GIFTCHECK");

            return _GiftCheckUrl;
        }
        set
        {
            SaveString("GS_GIFTCHECK", value);
            _GiftCheckUrl = value;
        }
    }


    /// <summary>
    /// The BZ, MK and IRA properties hold client ids, secrets and tokens, each encrypted and cached
    /// like the rest.
    /// </summary>
    string _BZClientId;
    [ExposeProperty(21, "Bazaar Cliend Id", "")]
    public string BZClientId
    {
        get
        {
            if (_BZClientId == null)
                _BZClientId = LoadString("GS_BZCLIENTID");

            return _BZClientId;
        }
        set
        {
            SaveString("GS_BZCLIENTID", value);
            _BZClientId = value;
        }
    }

    string _BZClientSecret;
    [ExposeProperty(22, "Bazaar Cliend Secret", "")]
    public string BZClientSecret
    {
        get
        {
            if (_BZClientSecret == null)
                _BZClientSecret = LoadString("GS_BZCLIENTSECRET");

            return _BZClientSecret;
        }
        set
        {
            SaveString("GS_BZCLIENTSECRET", value);
            _BZClientSecret = value;
        }
    }

    string _BZRefreshToken;
    [ExposeProperty(23, "Bazaar Refresh Token", "")]
    public string BZRefreshToken
    {
        get
        {
            if (_BZRefreshToken == null)
                _BZRefreshToken = LoadString("GS_BZREFRESHTOKEN");

            return _BZRefreshToken;
        }
        set
        {
            SaveString("GS_BZREFRESHTOKEN", value);
            _BZRefreshToken = value;
        }
    }

    /// <summary>
    /// A single access token, with no client id or refresh token alongside it as the BZ and IRA
    /// groups have.
    /// </summary>
    string _MKAccessToken;
    [ExposeProperty(24, "Myket Access Token", "")]
    public string MKAccessToken
    {
        get
        {
            if (_MKAccessToken == null)
                _MKAccessToken = LoadString("GS_MKACCESSTOKEN");

            return _MKAccessToken;
        }
        set
        {
            SaveString("GS_MKACCESSTOKEN", value);
            _MKAccessToken = value;
        }
    }

    string _IRAClientId;
    [ExposeProperty(25, "IranApps Cliend Id", "")]
    public string IRAClientId
    {
        get
        {
            if (_IRAClientId == null)
                _IRAClientId = LoadString("GS_IRACLIENTID");

            return _IRAClientId;
        }
        set
        {
            SaveString("GS_IRACLIENTID", value);
            _IRAClientId = value;
        }
    }

    string _IRAClientSecret;
    [ExposeProperty(26, "IranApps Cliend Secret", "")]
    public string IRAClientSecret
    {
        get
        {
            if (_IRAClientSecret == null)
                _IRAClientSecret = LoadString("GS_IRACLIENTSECRET");

            return _IRAClientSecret;
        }
        set
        {
            SaveString("GS_IRACLIENTSECRET", value);
            _IRAClientSecret = value;
        }
    }

    string _IRARefreshToken;
    [ExposeProperty(27, "IranApps Refresh Token", "")]
    public string IRARefreshToken
    {
        get
        {
            if (_IRARefreshToken == null)
                _IRARefreshToken = LoadString("GS_IRAREFRESHTOKEN");

            return _IRARefreshToken;
        }
        set
        {
            SaveString("GS_IRAREFRESHTOKEN", value);
            _IRARefreshToken = value;
        }
    }
    #endregion
}
