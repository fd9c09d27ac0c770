/*
 * Singleton component that talks to the game server through WWW form posts to URLs taken from
 * GameSettings, signing each request with a lowercase MD5 of selected fields followed by
 * GameSettings.Instance.MD5. RequestId obtains a user id and stores it in the active SaveGame
 * profile. LoadFromCloudById fetches cloud content, marks GameLoaded, and hands the content to
 * subscribers; LoadGame decrypts it and may replace the local profile. SaveCloudById uploads only
 * after such a load. An email check runs in two steps, SendVerification then VerifyCode, and a
 * user id replaced by verification is freed on the server through a pending id kept in
 * PlayerPrefs. Busy flags serialize requests: IsLoading covers id and load requests, IsVerifing
 * covers both verification steps, and IsSaving and _IsBusy cover saving and freeing.
 */
using System;
using System.Collections;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.ServerControl;

namespace Skill.Plugins
{
    public class CloudInterface : MonoBehaviour
    {
        public static CloudInterface Instance { get; private set; }

        /// <summary>
        /// The first instance becomes the singleton and survives scene loads; later copies destroy
        /// themselves before registering.
        /// </summary>
        protected virtual void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        #region RequestId
        /// <summary>
        /// Raised with success and the user id; success means the active profile ends up with a
        /// non-empty id.
        /// </summary>
        public event Action<bool, string> RequestIdResult;
        public bool IsLoading { get; private set; }
        /// <summary>
        /// Hook called on every failed id or load request; it does nothing here, and subclasses
        /// override it to report the error.
        /// </summary>
        protected virtual void ShowError()
        {

        }

        public void RequestId()
        {
            if (IsLoading)
            {
                Debug.LogError("you can't call RequestId while CloudInterface is busy");
                return;
            }

            // When the profile already has an id, no request is sent and the event fires at once
            // with true.
            if (!string.IsNullOrEmpty(SaveGame.Instance.ActiveProfile.UserId))
            {
                if (RequestIdResult != null)
                {
                    RequestIdResult(true, SaveGame.Instance.ActiveProfile.UserId);
                }
            }
            else
            {
                StartCoroutine(RequestIdCoroutine());
            }     
        }

        IEnumerator RequestIdCoroutine()
        {
            IsLoading = true;
            WWWForm form = new WWWForm();
  
            // Fields
            form.AddField("devid", SystemInfo.deviceUniqueIdentifier);
            form.AddField("devmodel", SystemInfo.deviceModel);
            form.AddField("market", AppSetting.Instance.Market.ToString());

            //Hash
            string text = string.Format("{0}{1}{2}", SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceModel, GameSettings.Instance.MD5);
            // The signature is the lowercase MD5 of device id, device model and the shared MD5
            // setting concatenated with no separators.
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);

            using (WWW www = new WWW(GameSettings.Instance.RequestUserIdUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                    this.ShowError();
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    // A successful reply has the form "success|id"; "success|u42 " splits into two
                    // parts and stores "u42", while a reply holding a second '|' gives three parts
                    // and is rejected.
                    if (www.text.StartsWith("success"))
                    {
                        var items = www.text.Split('|');
                        if (items.Length == 2)
                        {
                            SaveGame.Instance.ActiveProfile.UserId = items[1].Trim();
                            // The new id is saved immediately, so it survives even if no
                            // subscriber handles the event.
                            SaveGame.Instance.Save();
                        }
                        else
                        {
                            Debug.Log("invalid RequestId result format : " + www.text);
                            this.ShowError();
                        }
                    }
                    else
                    {
                        Debug.Log(www.text);
                        this.ShowError();
                    }
                }
                else
                {
                    this.ShowError();
                }

            }

            IsLoading = false;

            // Fires after IsLoading is cleared, so a handler may start another request at once.
            if (RequestIdResult != null)
            {
                RequestIdResult(!string.IsNullOrEmpty(SaveGame.Instance.ActiveProfile.UserId), SaveGame.Instance.ActiveProfile.UserId);
            }
        }
        #endregion

        #region LoadFromCloudByIdResult
        /// <summary>
        /// Receives the loaded content, or null on any failure.
        /// </summary>
        public event Action<string> LoadFromCloudByIdResult;

        public void LoadFromCloudById()
        {
            if (IsLoading)
            {
                Debug.LogError("you can't call LoadFromCloudById while CloudInterface is busy");
                return;
            }

            if (!string.IsNullOrEmpty(SaveGame.Instance.ActiveProfile.UserId))
            {
                // Requires an id obtained earlier through RequestId or VerifyCode; otherwise only
                // an error is logged and no event fires.
                StartCoroutine(LoadFromCloudByIdCoroutine(SaveGame.Instance.ActiveProfile.UserId));
            }
            else
            {
                Debug.LogError("Invalid userId: you have to get valid userId before calling LoadFromCloudById");
            }
        }

        IEnumerator LoadFromCloudByIdCoroutine(string userid)
        {
            IsLoading = true;
            WWWForm form = new WWWForm();

            // Fields
            form.AddField("userid", userid);			

            //Hash
            string text = string.Format("{0}{1}", userid, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);
            string loadedContent = null;
            using (WWW www = new WWW(GameSettings.Instance.LoadUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                    this.ShowError();
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    if (www.text.StartsWith("success"))
                    {
                        var items = www.text.Split('|');
                        if (items.Length == 2)
                        {
                            // Raw reply text after the separator, still encrypted; LoadGame is
                            // what decrypts it.
                            loadedContent = items[1].Trim();
                        }
                        else
                        {
                            Debug.Log("invalid LoadFromCloudById result format : " + www.text);
                            this.ShowError();
                        }
                    }
                    else
                    {
                        Debug.Log(www.text);
                        this.ShowError();
                    }
                }
                else
                {
                    this.ShowError();
                }

            }
            IsLoading = false;

            // Any non-empty content, including the literal "empty", counts as loaded and unlocks
            // SaveCloudById.
            GameLoaded = !string.IsNullOrEmpty(loadedContent);
            if (LoadFromCloudByIdResult != null)
            {
                LoadFromCloudByIdResult(loadedContent);
            }
        }

        /// <summary>
        /// Returns true when the content was accepted, including the case of no stored game, and
        /// false on missing, undecryptable or unparsable content.
        /// </summary>
        protected bool LoadGame(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("Invalid load data");
                if (content != null)
                    print("content: " + content);

                return false;
            }
            else if (content == "empty")
            {
                return true;
            }
            string decryptedContent;
            if (SecurePlayerPrefs.TryDecrypt(content, GameSettings.Instance.SaveSecretKey, out decryptedContent))
            {
                if (decryptedContent != "empty")
                {
                    var cloudProfile = SaveGame.Instance.CreateProfile();
                    try
                    {
                        SaveUtil.LoadFromXmlContent(cloudProfile, decryptedContent);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        return false;
                    }

                    var localProfile = SaveGame.Instance.ActiveProfile;
                    // The cloud copy wins only when its TotalPlayTime is more than 30 above the
                    // local one: local 100 with cloud 131 triggers a replace, with cloud 130
                    // nothing changes.
                    if (cloudProfile.TotalPlayTime > localProfile.TotalPlayTime + 30)         // 30 seconds newer
                    {
                        // If the override declines to replace the profile, the local one is kept
                        // but still takes the cloud user id when that id is non-empty.
                        if (this.ReplaceConflictedProfile(localProfile, cloudProfile))
                        {
                            SaveGame.Instance.ReplaceActiveProfile(cloudProfile);
                        }
                        else  if (!string.IsNullOrEmpty(cloudProfile.UserId))
                        {
                            localProfile.UserId = cloudProfile.UserId;
                        }
                        SaveGame.Instance.Save();
                    }

                }
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Decides conflicts in favour of the cloud copy by default; subclasses can override it,
        /// for example to ask the player.
        /// </summary>
        protected virtual bool ReplaceConflictedProfile(IProfile localProfile, IProfile cloudProfile)
        {
            return true;

        }

        #endregion

        #region SaveCloudByIdResult
        public event Action<bool> SaveCloudByIdResult;

        public bool IsSaving { get; private set; }
        public bool GameLoaded { get; private set; }

        /// <summary>
        /// Rejects the upload with a false result until a load in this session returned content, or
        /// when the profile has no id. A call made while a save is running returns without raising
        /// any event.
        /// </summary>
        public void SaveCloudById(IProfile profile)
        {
            if (GameLoaded)
            {
                if (IsSaving)
                    return;
                if (!string.IsNullOrEmpty(profile.UserId))
                {
                    string text = SaveUtil.SaveToXmlContent(profile);
                    // The upload uses the same key that LoadGame decrypts with, so a saved profile
                    // can be loaded back.
                    string encryptContent = SecurePlayerPrefs.Encrypt(text, GameSettings.Instance.SaveSecretKey);
                    StartCoroutine(SaveCloudCoroutine(profile.UserId, encryptContent));
                }
                else if (SaveCloudByIdResult != null)
                {
                    SaveCloudByIdResult(false);
                }
            }
            else if (SaveCloudByIdResult != null)
            {
                SaveCloudByIdResult(false);
            }
        }

        IEnumerator SaveCloudCoroutine(string userId, string content)
        {
            IsSaving = true;
            bool success = false;
            WWWForm form = new WWWForm();

            // Fields
            form.AddField("userid", userId);

            form.AddField("content", content);

            //Hash
            string text = string.Format("{0}{1}", userId, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);

            using (WWW www = new WWW(GameSettings.Instance.SaveUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    // Unlike the other requests, this one needs the reply to be exactly "success";
                    // a reply only starting with it counts as failure.
                    if (www.text == "success")
                    {
                        success = true;
                    }
                    else
                    {
                        Debug.Log(www.text);

                    }
                }
            }
            IsSaving = false;

            // An error or empty reply is reported as false without calling ShowError.
            if (SaveCloudByIdResult != null)
            {
                SaveCloudByIdResult(success);
            }
        }

        #endregion

        #region SendVerificationResult

        public event Action<bool> SendVerificationResult;

        void OnSendVerificationResult(bool success)
        {
            if (SendVerificationResult != null)
            {
                SendVerificationResult(success);
            }
        }

        /// <summary>
        /// Ignored while either verification step is running; an invalid email is reported as false
        /// without any network call.
        /// </summary>
        public void SendVerification(string email)
        {
            if (IsVerifing)
                return;

            if (string.IsNullOrEmpty(email) || !Utility.IsEmailValid(email))
            {
                Debug.LogError("invalid email");
                OnSendVerificationResult(false);
            }
            else
            {
                StartCoroutine(SendVerificationCoroutine(email));
            }
        }
        public bool IsVerifing { get; private set; }
        IEnumerator SendVerificationCoroutine(string email)
        {
            IsVerifing = true;
            WWWForm form = new WWWForm();

            // Fields
            form.AddField("email", email);
            // Sends the selected language name in lower case, together with the email.
            form.AddField("lang", Localization.SelectedLanguage.ToString().ToLower());
          
            //Hash
            string text = string.Format("{0}{1}", email, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);

            using (WWW www = new WWW(GameSettings.Instance.RegisterEmailUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                    this.OnSendVerificationResult(false);
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    if (www.text.StartsWith("success"))
                    {
                        this.OnSendVerificationResult(true);
                    }
                    else
                    {
                        // Replies starting with "failed" are expected rejections and are not
                        // logged; any other text is logged before reporting failure.
                        if (!www.text.StartsWith("failed"))
                        {
                            Debug.Log(www.text);
                        }
                        this.OnSendVerificationResult(false);
                    }
                }
                else
                {
                    this.OnSendVerificationResult(false);
                }
            }
            IsVerifing = false;
        }

        #endregion

        #region VerifyCodeResult
        public event Action<bool> VerifyCodeResult;

        void OnVerifyCodeResult(bool success)
        {
            if (VerifyCodeResult != null)
            {
                VerifyCodeResult(success);
            }
        }

        public void VerifyCode(string email,string code)
        {
            if (IsVerifing)
                return;

            // Verification needs an existing user id, because the server may return a different id
            // to replace it.
            if (string.IsNullOrEmpty(SaveGame.Instance.ActiveProfile.UserId))
            {
                Debug.LogError("invalid userId");
                OnVerifyCodeResult(false);
                return;
            }

            if (string.IsNullOrEmpty(email) || !Utility.IsEmailValid(email))
            {
                Debug.LogError("invalid email");
                OnVerifyCodeResult(false);
            }
            else if (string.IsNullOrEmpty(code))
            {
                Debug.LogError("invalid code");
                OnVerifyCodeResult(false);
            }
            else
            {
                StartCoroutine(VerifyVerificationCoroutine(email,code));
            }
        }
        IEnumerator VerifyVerificationCoroutine(string email, string code)
        {
            IsVerifing = true;
            WWWForm form = new WWWForm();

            // Fields
            form.AddField("email", email);
            form.AddField("code", code);
            form.AddField("userid", SaveGame.Instance.ActiveProfile.UserId);
            form.AddField("devid", SystemInfo.deviceUniqueIdentifier);
            
            //Hash
            string text = string.Format("{0}{1}{2}{3}", email,code, SaveGame.Instance.ActiveProfile.UserId, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);
            // Kept so the id can be compared once the reply arrives; if the server assigned
            // another id, the old one is released afterwards.
            string preUserId = SaveGame.Instance.ActiveProfile.UserId;
            using (WWW www = new WWW(GameSettings.Instance.VerifyUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                    this.OnVerifyCodeResult(false);
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    if (www.text.StartsWith("success"))
                    {
                        // Empty parts are dropped here, so "success||u7" is still accepted as two
                        // parts and yields "u7".
                        var items = www.text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length == 2)
                        {
                            SaveGame.Instance.ActiveProfile.UserId = items[1].Trim();
                            // On success the verified email is stored in the profile's GoogleId
                            // field, trimmed, alongside the new id.
                            SaveGame.Instance.ActiveProfile.GoogleId = email.Trim();
                            SaveGame.Instance.Save();
                            this.OnVerifyCodeResult(true);
                        }
                        else
                        {
                            Debug.Log("invalid RequestId result format : " + www.text);
                            this.OnVerifyCodeResult(false);
                        }
                    }
                    else if (www.text.StartsWith("failed"))
                    {
                        this.OnVerifyCodeResult(false);
                    }
                    else
                    {
                        Debug.Log(www.text);
                        this.OnVerifyCodeResult(false);
                    }
                }
                else
                {
                    this.OnVerifyCodeResult(false);
                }
            }
            IsVerifing = false;
            // Runs after every outcome, but the id only changes on a successful reply holding a
            // different id.
            if (preUserId != SaveGame.Instance.ActiveProfile.UserId)
            {
                Free(preUserId);
            }
           
        }
        #endregion

        #region FreeUserId
        const string _FREEUSERID_KEY = "FREEUSERID";
        static string _FreeUserId;
        /// <summary>
        /// Id waiting to be released on the server, persisted in PlayerPrefs so a release that did
        /// not finish is retried by Start after a restart. Both accessors load it on first use,
        /// null is stored as empty, and PlayerPrefs is written only when the value actually
        /// changes.
        /// </summary>
        static string UserIdToFree
        {
            get
            {
                if (!_FreeUserId_Loaded)
                {
                    _FreeUserId_Loaded = true;
                    if (PlayerPrefs.HasKey(_FREEUSERID_KEY))
                    {
                        _FreeUserId = PlayerPrefs.GetString(_FREEUSERID_KEY);
                    }
                    else
                    {
                        _FreeUserId = string.Empty;
                    }
                }
                return _FreeUserId;
            }
            set
            {
                if (!_FreeUserId_Loaded)
                {
                    _FreeUserId_Loaded = true;
                    if (PlayerPrefs.HasKey(_FREEUSERID_KEY))
                    {
                        _FreeUserId = PlayerPrefs.GetString(_FREEUSERID_KEY);
                    }
                    else
                    {
                        _FreeUserId = string.Empty;
                    }
                }
                if (value == null)
                    value = string.Empty;

                if (_FreeUserId != value)
                {
                    _FreeUserId = value;
                    PlayerPrefs.SetString(_FREEUSERID_KEY, value);
                }
            }
        }

        static bool _FreeUserId_Loaded;
        
        /// <summary>
        /// Set while a release request runs; FreeUserId returns without sending anything while it
        /// is set.
        /// </summary>
        private bool _IsBusy;

        protected virtual void Start()
        {
            if (!string.IsNullOrEmpty(UserIdToFree))
            {
                FreeUserId();
            }
        }
        /// <summary>
        /// Records the id before sending, so a release that fails or is skipped because another is
        /// running stays pending for the next Start.
        /// </summary>
        void Free(string userId)
        {
            UserIdToFree = userId;
            FreeUserId();
        }
        void FreeUserId()
        {
            if (_IsBusy)
                return;
            StartCoroutine(FreeUserIdCoroutine(UserIdToFree));
        }
        IEnumerator FreeUserIdCoroutine(string userId)
        {
            _IsBusy = true;
            WWWForm form = new WWWForm();

            // Fields
            form.AddField("userid", userId);
            form.AddField("devid", SystemInfo.deviceUniqueIdentifier);
            //Hash
            string text = string.Format("{0}{1}", userId, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(text).ToLower();
            form.AddField("hash", hash);

            using (WWW www = new WWW(GameSettings.Instance.FreeUserIdUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else if (!string.IsNullOrEmpty(www.text))
                {
                    // The pending id is cleared only when the server agrees and no newer id was
                    // queued in the meantime; a later id set by Free stays pending.
                    if (www.text.StartsWith("success") && UserIdToFree == userId)
                    {
                        UserIdToFree = string.Empty;
                    }
                    else if (www.text.StartsWith("failed"))
                    {
                        Debug.Log(www.text);
                    }
                }
            }
            _IsBusy = false;

        }

        #endregion
    }
}
