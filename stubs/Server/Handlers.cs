// Stand-in for the game's own server: its part of each request (accounts and cloud saves, e-mail codes, gifts,
// logs, analytics, views, video successes, the market's purchase checks) and the state it keeps of what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Server
{
    public sealed partial class GameServer
    {
        private ServerState _State;
        private readonly Random _Random = new Random();

        private string StateFile { get { return Path.Combine(StorageFolder, "state.json"); } }

        /// <summary>
        /// A copy of what the server keeps
        /// </summary>
        public ServerState State
        {
            get { lock (_Lock) return JsonSerializer.Deserialize<ServerState>(JsonSerializer.Serialize(_State)); }
        }

        private void LoadState()
        {
            _State = File.Exists(StateFile) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(StateFile)) : new ServerState();
        }

        private void SaveState()
        {
            File.WriteAllText(StateFile, JsonSerializer.Serialize(_State, new JsonSerializerOptions() { WriteIndented = true }));
        }

        private Account FindAccount(string id)
        {
            foreach (Account account in _State.Accounts)
            {
                if (account.Id == id)
                    return account;
            }
            return null;
        }

        #region Accounts and cloud saves

        private Answer RequestUserId(Dictionary<string, string> form)
        {
            string devid = Field(form, "devid"), devmodel = Field(form, "devmodel");
            if (!IsSigned(form, devid + devmodel + Secrets.Md5))
                return Text("failed|hash");
            if (devid.Length == 0)
                return Text("failed|devid");
            // A device that already has an id (not linked to an e-mail) gets it back.
            foreach (Account known in _State.Accounts)
            {
                if (known.DeviceId == devid && string.IsNullOrEmpty(known.Email))
                    return Text("success|" + known.Id);
            }
            Account account = new Account() { Id = (_State.NextUserId++).ToString(), DeviceId = devid, DeviceModel = devmodel, Market = Field(form, "market") };
            _State.Accounts.Add(account);
            SaveState();
            return Text("success|" + account.Id);
        }

        private Answer LoadGame(Dictionary<string, string> form)
        {
            string userid = Field(form, "userid");
            if (!IsSigned(form, userid + Secrets.Md5))
                return Text("failed|hash");
            Account account = FindAccount(userid);
            if (account == null)
                return Text("failed|unknown user");
            return Text("success|" + (string.IsNullOrEmpty(account.Save) ? "empty" : account.Save));
        }

        private Answer SaveGame(Dictionary<string, string> form)
        {
            string userid = Field(form, "userid"), content = Field(form, "content");
            if (!IsSigned(form, userid + Secrets.Md5))
                return Text("failed|hash");
            Account account = FindAccount(userid);
            if (account == null)
                return Text("failed|unknown user");
            if (content.Length == 0 || content.Contains("|"))
                return Text("failed|content");
            account.Save = content;
            account.SaveCount++;
            SaveState();
            return Text("success");
        }

        /// <summary>
        /// Mails a new code to the address (kept in State.Mails, the stand-in's mail box)
        /// </summary>
        private Answer RegisterEmail(Dictionary<string, string> form)
        {
            string email = Field(form, "email").Trim();
            if (!IsSigned(form, Field(form, "email") + Secrets.Md5))
                return Text("failed|hash");
            int at = email.IndexOf('@');
            if (at <= 0 || email.IndexOf('.', at) < 0)
                return Text("failed|email");
            string code = _Random.Next(10000, 100000).ToString();
            _State.Mails.Add(new Mail() { Email = email, Code = code, Language = Field(form, "lang") });
            SaveState();
            return Text("success");
        }

        /// <summary>
        /// With the code last mailed to the address: an address already linked gives its account's id (the save made
        /// elsewhere), else the sender's id is linked to it.
        /// </summary>
        private Answer VerifyEmail(Dictionary<string, string> form)
        {
            string email = Field(form, "email").Trim(), code = Field(form, "code"), userid = Field(form, "userid");
            if (!IsSigned(form, Field(form, "email") + code + userid + Secrets.Md5))
                return Text("failed|hash");
            Mail mail = null;
            foreach (Mail m in _State.Mails)
            {
                if (string.Equals(m.Email, email, StringComparison.OrdinalIgnoreCase))
                    mail = m;
            }
            if (mail == null || mail.Used || mail.Code != code)
                return Text("failed|code");
            Account sender = FindAccount(userid);
            if (sender == null)
                return Text("failed|unknown user");
            mail.Used = true;
            Account linked = null;
            foreach (Account account in _State.Accounts)
            {
                if (string.Equals(account.Email, email, StringComparison.OrdinalIgnoreCase))
                    linked = account;
            }
            if (linked == null)
            {
                linked = sender;
                linked.Email = email;
            }
            linked.DeviceId = Field(form, "devid");
            SaveState();
            return Text("success|" + linked.Id);
        }

        /// <summary>
        /// Frees an id of this device that no e-mail holds; an id already free counts as freed
        /// </summary>
        private Answer FreeUserId(Dictionary<string, string> form)
        {
            string userid = Field(form, "userid");
            if (!IsSigned(form, userid + Secrets.Md5))
                return Text("failed|hash");
            Account account = FindAccount(userid);
            if (account != null)
            {
                if (account.DeviceId != Field(form, "devid"))
                    return Text("failed|device");
                if (!string.IsNullOrEmpty(account.Email))
                    return Text("failed|linked");
                _State.Accounts.Remove(account);
            }
            _State.FreedIds.Add(userid);
            SaveState();
            return Text("success");
        }

        #endregion

        #region Gifts

        private string GiftsFile { get { return Path.Combine(DataFolder, "gifts.txt"); } }

        /// <summary>
        /// The newest gift of Data/gifts.txt for the user ("userid|giftId|v1|v2..." lines, "*" for every user).
        /// </summary>
        private Answer GiftCheck(Dictionary<string, string> form)
        {
            string userid = Field(form, "userid");
            if (!IsSigned(form, userid + Secrets.Md5))
                return Text("failed|hash");
            if (userid.Length == 0)
                return Text("failed|userid");
            string best = null;
            int bestId = int.MinValue;
            if (File.Exists(GiftsFile))
            {
                foreach (string line in File.ReadAllLines(GiftsFile))
                {
                    string[] items = line.Trim().Split('|');
                    int giftId;
                    if (items.Length < 3 || items[0].StartsWith("#") || (items[0] != userid && items[0] != "*") || !int.TryParse(items[1], out giftId))
                        continue;
                    if (giftId > bestId)
                    {
                        bestId = giftId;
                        best = string.Join("|", items, 1, items.Length - 1);
                    }
                }
            }
            return Text(best != null ? "success|" + best : "nogift");
        }

        /// <summary>
        /// Adds a gift line to Data/gifts.txt ("*" as userId for every user)
        /// </summary>
        public void AddGift(string userId, int giftId, params int[] values)
        {
            lock (_Lock)
                File.AppendAllText(GiftsFile, Environment.NewLine + userId + "|" + giftId + "|" + string.Join("|", values) + Environment.NewLine);
        }

        #endregion

        #region Reports

        private Answer PostLog(Dictionary<string, string> form)
        {
            if (Field(form, "gameid").Length == 0)
                return Text("failed|gameid");
            _State.Logs.Add(new Dictionary<string, string>(form));
            SaveState();
            return Text("success");
        }

        /// <summary>
        /// Piwik's tracking request: the site and "rec=1" are required
        /// </summary>
        private Answer Track(ReceivedRequest r)
        {
            if (Field(r.Query, "idsite").Length == 0 || Field(r.Query, "rec") != "1")
                return Text("idsite and rec=1 are required", 400);
            _State.Analytics.Add(new Dictionary<string, string>(r.Query));
            SaveState();
            return Text(string.Empty);
        }

        private Answer PostAdViews(Dictionary<string, string> form)
        {
            if (!IsSigned(form, Field(form, "result") + Field(form, "media") + Secrets.Advertisement))
                return Text("failed|hash");
            _State.AdViews.Add(new Dictionary<string, string>(form));
            SaveState();
            return Text("success");
        }

        private Answer PostVideoSuccess(Dictionary<string, string> form)
        {
            int id;
            if (!IsSigned(form, Field(form, "vidid") + Field(form, "gameid") + Secrets.CustomInterstitial))
                return Text("failed|hash");
            if (!int.TryParse(Field(form, "vidid"), out id))
                return Text("failed|vidid");
            _State.VideoViews.Add(new Dictionary<string, string>(form));
            SaveState();
            return Text("success");
        }

        #endregion

        #region The market's purchase check (developer API)

        private string PurchasesFile { get { return Path.Combine(DataFolder, "purchases.txt"); } }

        private Answer BazaarToken(Dictionary<string, string> form)
        {
            if (Field(form, "grant_type") != "refresh_token" || Secrets.BazaarClientId.Length == 0 ||
                Field(form, "client_id") != Secrets.BazaarClientId || Field(form, "client_secret") != Secrets.BazaarClientSecret ||
                Field(form, "refresh_token") != Secrets.BazaarRefreshToken)
                return Json("{\"error\":\"invalid_grant\"}", 401);
            string token = Guid.NewGuid().ToString("N");
            _State.AccessTokens.Add(token);
            SaveState();
            return Json("{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"scope\":\"androidpublisher\"}");
        }

        /// <summary>
        /// "bazaar/validate/{package}/inapp/{product}/purchases/{token}/": the purchase of Data/purchases.txt
        /// ("token|productId|developerPayload|purchaseState" lines) with that token and product.
        /// </summary>
        private Answer BazaarValidate(ReceivedRequest r)
        {
            string[] parts = r.Path.Substring(Routes.BazaarValidate.Length).Trim('/').Split('/');
            if (parts.Length != 5 || parts[1] != "inapp" || parts[3] != "purchases")
                return NotFound(r.Path);
            if (!_State.AccessTokens.Contains(Field(r.Query, "access_token")))
                return Json("{\"error\":\"invalid_credentials\"}", 401);
            PurchaseCheck check = new PurchaseCheck() { Package = parts[0], ProductId = parts[2], Token = parts[4] };
            _State.PurchaseChecks.Add(check);
            SaveState();
            if (File.Exists(PurchasesFile))
            {
                foreach (string line in File.ReadAllLines(PurchasesFile))
                {
                    string[] items = line.Trim().Split('|');
                    int state;
                    if (items.Length == 4 && items[0] == check.Token && items[1] == check.ProductId && int.TryParse(items[3], out state))
                    {
                        check.Found = true;
                        SaveState();
                        return Json(JsonSerializer.Serialize(new Dictionary<string, object>()
                        {
                            { "kind", "androidpublisher#inappPurchase" },
                            { "purchaseState", state },
                            { "consumptionState", 1 },
                            { "developerPayload", items[2] },
                        }));
                    }
                }
            }
            return Json("{\"error\":\"not_found\",\"error_description\":\"The requested purchase is not found!\"}", 404);
        }

        /// <summary>
        /// Adds a purchase the market knows of to Data/purchases.txt (purchaseState 0 = paid)
        /// </summary>
        public void AddPurchase(string token, string productId, string developerPayload, int purchaseState = 0)
        {
            lock (_Lock)
                File.AppendAllText(PurchasesFile, Environment.NewLine + token + "|" + productId + "|" + developerPayload + "|" + purchaseState + Environment.NewLine);
        }

        #endregion
    }

    /// <summary>
    /// What the server keeps of what it was sent (saved as state.json in its storage folder)
    /// </summary>
    public class ServerState
    {
        public int NextUserId { get; set; } = 1001;
        public List<Account> Accounts { get; set; } = new List<Account>();
        /// <summary>
        /// Codes mailed by the e-mail registration, oldest first
        /// </summary>
        public List<Mail> Mails { get; set; } = new List<Mail>();
        public List<string> FreedIds { get; set; } = new List<string>();
        /// <summary>
        /// Fields of each error report (gameid, type, version, condition, stacktrace, device)
        /// </summary>
        public List<Dictionary<string, string>> Logs { get; set; } = new List<Dictionary<string, string>>();
        /// <summary>
        /// Query of each tracking request (idsite, e_c, e_a, ...)
        /// </summary>
        public List<Dictionary<string, string>> Analytics { get; set; } = new List<Dictionary<string, string>>();
        /// <summary>
        /// Fields of each view report of the cross-promotion (id, media, result)
        /// </summary>
        public List<Dictionary<string, string>> AdViews { get; set; } = new List<Dictionary<string, string>>();
        /// <summary>
        /// Fields of each watched video of the game's own ads (vidid, devid, gameid)
        /// </summary>
        public List<Dictionary<string, string>> VideoViews { get; set; } = new List<Dictionary<string, string>>();
        public List<string> AccessTokens { get; set; } = new List<string>();
        public List<PurchaseCheck> PurchaseChecks { get; set; } = new List<PurchaseCheck>();

        public Account FindAccount(string id)
        {
            return Accounts.Find(a => a.Id == id);
        }

        /// <summary>
        /// The code last mailed to the address (null if none)
        /// </summary>
        public string LastCode(string email)
        {
            Mail mail = Mails.FindLast(m => string.Equals(m.Email, email, StringComparison.OrdinalIgnoreCase));
            return mail != null ? mail.Code : null;
        }
    }

    public class Account
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string Market { get; set; }
        /// <summary>
        /// E-mail the account is linked to (empty until verified)
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// The cloud save as the game sent it (encrypted by the game)
        /// </summary>
        public string Save { get; set; }
        public int SaveCount { get; set; }
    }

    public class Mail
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public string Language { get; set; }
        public bool Used { get; set; }
    }

    public class PurchaseCheck
    {
        public string Package { get; set; }
        public string ProductId { get; set; }
        public string Token { get; set; }
        public bool Found { get; set; }
    }
}
