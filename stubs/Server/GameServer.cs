// Stand-in for the game's own server: a loopback HTTP server (127.0.0.1, a free port) that does the server's
// part of each request the game sends. It checks the md5 signatures with the secrets of its data folder
// (Data/server.txt, the values a run gives the game's settings), keeps what it is sent (accounts and cloud saves,
// logs, analytics, views, purchase checks) in its storage folder, and serves the lists the game downloads from
// Data/lists (with "{server}" replaced by its address) and Data/media. The game's fixed hosts are never called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Server
{
    /// <summary>
    /// The game's server, bound to 127.0.0.1. Start it, point the game's URL settings at Url(Routes.X), give the
    /// game's settings the secrets of Secrets, and Stop it at the end.
    /// </summary>
    public sealed partial class GameServer
    {
        private HttpListener _Listener;
        private Thread _Thread;
        private readonly object _Lock = new object();
        private readonly List<ReceivedRequest> _Requests = new List<ReceivedRequest>();
        private int _Port;

        /// <summary>
        /// Data folder of the sample data that comes with the server (ServerData beside this assembly)
        /// </summary>
        public static string DefaultDataFolder { get { return Path.Combine(AppContext.BaseDirectory, "ServerData"); } }

        /// <summary>
        /// Folder of the lists, media, gifts, purchases and secrets the server answers from
        /// </summary>
        public string DataFolder { get; private set; }
        /// <summary>
        /// Folder where the server keeps what it was sent (state.json)
        /// </summary>
        public string StorageFolder { get; private set; }
        /// <summary>
        /// Secrets of Data/server.txt
        /// </summary>
        public ServerSecrets Secrets { get; private set; }
        /// <summary>
        /// "http://127.0.0.1:port/" while started
        /// </summary>
        public string BaseUrl { get; private set; }
        public bool IsRunning { get { return _Listener != null && _Listener.IsListening; } }
        /// <summary>
        /// When set, one line per request handled
        /// </summary>
        public TextWriter Log { get; set; }

        /// <param name="dataFolder"> Folder of the server's data (DefaultDataFolder when null) </param>
        /// <param name="storageFolder"> Folder where it keeps what it is sent (a new temporary folder when null) </param>
        public GameServer(string dataFolder = null, string storageFolder = null)
        {
            DataFolder = Path.GetFullPath(dataFolder != null ? dataFolder : DefaultDataFolder);
            StorageFolder = Path.GetFullPath(storageFolder != null ? storageFolder : Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(StorageFolder);
            Secrets = ServerSecrets.Load(Path.Combine(DataFolder, "server.txt"));
            LoadState();
        }

        /// <summary>
        /// Full URL of a route, e.g. Url(Routes.SaveGame)
        /// </summary>
        public string Url(string route)
        {
            if (BaseUrl == null)
                throw new InvalidOperationException("The server is not started");
            return BaseUrl + route;
        }

        /// <summary>
        /// Binds to 127.0.0.1 on a free port (after a Stop, the port it had, so the game finds it at the same
        /// address again) and answers requests on a background thread
        /// </summary>
        public void Start()
        {
            if (IsRunning)
                return;
            for (int attempt = 0; ; attempt++)
            {
                int port = attempt == 0 && _Port != 0 ? _Port : FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (attempt < 10)
                        continue;
                    throw;
                }
                _Listener = listener;
                _Port = port;
                BaseUrl = string.Format("http://127.0.0.1:{0}/", port);
                break;
            }
            _Thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _Thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = _Listener;
            _Listener = null;
            if (listener != null)
                listener.Close();
            if (_Thread != null && _Thread != Thread.CurrentThread)
                _Thread.Join(2000);
            _Thread = null;
            BaseUrl = null;
        }

        /// <summary>
        /// Every request handled so far, oldest first
        /// </summary>
        public List<ReceivedRequest> Requests
        {
            get { lock (_Lock) return new List<ReceivedRequest>(_Requests); }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            HttpListener listener = _Listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    TryAnswer(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            ReceivedRequest received = new ReceivedRequest();
            received.Time = DateTime.UtcNow;
            received.Method = request.HttpMethod;
            received.Path = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
            received.Query = ParseFields(request.Url.Query.TrimStart('?'));
            string body = string.Empty;
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
            }
            received.Form = ParseFields(body);

            Answer answer;
            lock (_Lock)
            {
                answer = Route(received);
                received.Status = answer.Status;
                received.Answer = answer.IsText ? Encoding.UTF8.GetString(answer.Body) : string.Format("({0} bytes)", answer.Body.Length);
                _Requests.Add(received);
            }
            TextWriter log = Log;
            if (log != null)
                log.WriteLine("[server] {0} /{1} -> {2} {3}", received.Method, received.Path, received.Status, Shorten(received.Answer));
            TryAnswer(context, answer.Status, answer.ContentType, answer.Body);
        }

        private static string Shorten(string text)
        {
            return text.Length > 80 ? text.Substring(0, 80) + "..." : text;
        }

        private static void TryAnswer(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        /// <summary>
        /// Fields of a query string or of an application/x-www-form-urlencoded body
        /// </summary>
        private static Dictionary<string, string> ParseFields(string text)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
                return fields;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int i = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                string value = i < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(i + 1));
                fields[key] = value;
            }
            return fields;
        }

        /// <summary>
        /// Lower-case hexadecimal md5 of the UTF-8 text, as the game signs its requests
        /// </summary>
        public static string Md5(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static bool IsSigned(Dictionary<string, string> form, string signedText)
        {
            string hash;
            return form.TryGetValue("hash", out hash) && string.Equals(hash, Md5(signedText), StringComparison.OrdinalIgnoreCase);
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : string.Empty;
        }

        #region Answers

        private struct Answer
        {
            public int Status;
            public string ContentType;
            public byte[] Body;
            public bool IsText;
        }

        private static Answer Text(string text, int status = 200)
        {
            return new Answer() { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text), IsText = true };
        }

        private static Answer Json(string json, int status = 200)
        {
            return new Answer() { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json), IsText = true };
        }

        private static Answer NotFound(string path)
        {
            return Text("not found: " + path, 404);
        }

        #endregion

        #region Routing

        private Answer Route(ReceivedRequest r)
        {
            if (r.Path.StartsWith(Routes.Lists, StringComparison.Ordinal))
                return ServeFile(Path.Combine(DataFolder, "lists"), r.Path.Substring(Routes.Lists.Length), true);
            if (r.Path.StartsWith(Routes.Media, StringComparison.Ordinal))
                return ServeFile(Path.Combine(DataFolder, "media"), r.Path.Substring(Routes.Media.Length), false);
            if (r.Path.StartsWith(Routes.BazaarValidate, StringComparison.Ordinal))
                return BazaarValidate(r);

            switch (r.Path)
            {
                case Routes.RequestUserId: return RequestUserId(r.Form);
                case Routes.LoadGame: return LoadGame(r.Form);
                case Routes.SaveGame: return SaveGame(r.Form);
                case Routes.RegisterEmail: return RegisterEmail(r.Form);
                case Routes.VerifyEmail: return VerifyEmail(r.Form);
                case Routes.FreeUserId: return FreeUserId(r.Form);
                case Routes.GiftCheck: return GiftCheck(r.Form);
                case Routes.Log: return PostLog(r.Form);
                case Routes.Piwik: return Track(r);
                case Routes.AdViews: return PostAdViews(r.Form);
                case Routes.VideoSuccess: return PostVideoSuccess(r.Form);
                case Routes.BazaarToken: return BazaarToken(r.Form);
            }
            return NotFound(r.Path);
        }

        /// <summary>
        /// A file of the folder; a text list has "{server}" replaced by the server's address, so the URLs it holds
        /// (images, videos) point back here.
        /// </summary>
        private Answer ServeFile(string folder, string relativePath, bool isText)
        {
            string root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(folder, relativePath));
            if (relativePath.Length == 0 || !file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
                return NotFound(relativePath);
            if (isText)
            {
                Answer answer = Text(File.ReadAllText(file).Replace("{server}", BaseUrl));
                if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    answer.ContentType = "text/xml; charset=utf-8";
                return answer;
            }
            return new Answer() { Status = 200, ContentType = "application/octet-stream", Body = File.ReadAllBytes(file) };
        }

        #endregion
    }

    /// <summary>
    /// Path of each request the game sends, relative to the server's address (GameServer.Url)
    /// </summary>
    public static class Routes
    {
        /// <summary>
        /// GameSettings.RequestUserIdUrl (CloudInterface.RequestId): devid, devmodel, market → "success|id"
        /// </summary>
        public const string RequestUserId = "account/requestid";
        /// <summary>
        /// GameSettings.LoadUrl (CloudInterface.LoadFromCloudById): userid → "success|content" or "success|empty"
        /// </summary>
        public const string LoadGame = "account/load";
        /// <summary>
        /// GameSettings.SaveUrl (SaveGame cloud save, CloudInterface.SaveCloudById): userid, content → "success"
        /// </summary>
        public const string SaveGame = "account/save";
        /// <summary>
        /// GameSettings.RegisterEmailUrl (CloudInterface.SendVerification): email, lang → "success", the code is mailed
        /// </summary>
        public const string RegisterEmail = "account/email";
        /// <summary>
        /// GameSettings.VerifyUrl (CloudInterface.VerifyCode): email, code, userid, devid → "success|id of the e-mail's account"
        /// </summary>
        public const string VerifyEmail = "account/verify";
        /// <summary>
        /// GameSettings.FreeUserIdUrl (CloudInterface, DeviceIdVerifier): userid, devid → "success"
        /// </summary>
        public const string FreeUserId = "account/freeid";
        /// <summary>
        /// GameSettings.GiftCheckUrl (GiftChecker): userid → "success|giftId|v1|v2..." or "nogift"
        /// </summary>
        public const string GiftCheck = "gift/check";
        /// <summary>
        /// Logger.PostUrl: gameid, type, version, condition, stacktrace, device → "success"
        /// </summary>
        public const string Log = "log";
        /// <summary>
        /// PiwikTracker.PiwikBaseUrl (the tracker appends "piwik.php?...")
        /// </summary>
        public const string PiwikBase = "piwik/";
        public const string Piwik = "piwik/piwik.php";
        /// <summary>
        /// AdvertisementManager.PostViewUrl: id, media, result → "success"
        /// </summary>
        public const string AdViews = "ads/views";
        /// <summary>
        /// CustomInterstitialManager.PostUrl: vidid, devid, gameid → "success"
        /// </summary>
        public const string VideoSuccess = "videoads/success";
        /// <summary>
        /// DefaultServerSideVerification.BazaarAddress1 (the market's developer API, token)
        /// </summary>
        public const string BazaarToken = "bazaar/token/";
        /// <summary>
        /// DefaultServerSideVerification.BazaarAddress2: Url(BazaarValidate) + "{0}/inapp/{1}/purchases/{2}/?access_token={3}"
        /// </summary>
        public const string BazaarValidate = "bazaar/validate/";
        /// <summary> Lists: Url(Lists + "interstitial.xml") for InterstitialManager.Url, "custominterstitial.xml" for
        /// CustomInterstitialManager.GetUrl, "GameList.xml" for AdvertisementManager.Url, "NotificationList.xml" for
        /// NotificationManager.Url, "version.xml" for AppVersionManager.Url, "prices.xml" for PriceManager.Url,
        /// "cheatapps.xml" for CheatApps.Url </summary>
        public const string Lists = "lists/";
        /// <summary>
        /// Images and videos the lists name
        /// </summary>
        public const string Media = "media/";
    }

    /// <summary>
    /// One request the server handled
    /// </summary>
    public class ReceivedRequest
    {
        public DateTime Time;
        public string Method;
        /// <summary>
        /// Path without the leading '/', e.g. "account/save"
        /// </summary>
        public string Path;
        public Dictionary<string, string> Query;
        public Dictionary<string, string> Form;
        public int Status;
        /// <summary>
        /// The answer's text (or its length for a file)
        /// </summary>
        public string Answer;
    }

    /// <summary>
    /// The secrets the server checks signatures with (Data/server.txt, "key=value" lines): the values a run puts in
    /// GameSettings (MD5, CustomInterstitialHash, BZClientId, BZClientSecret, BZRefreshToken) and in
    /// AdvertisementManager.HashSecurity.
    /// </summary>
    public class ServerSecrets
    {
        /// <summary>
        /// GameSettings.MD5: account, cloud save and gift requests
        /// </summary>
        public string Md5;
        /// <summary>
        /// GameSettings.CustomInterstitialHash: success posts of the game's own videos
        /// </summary>
        public string CustomInterstitial;
        /// <summary>
        /// AdvertisementManager.HashSecurity: view reports of the cross-promotion
        /// </summary>
        public string Advertisement;
        /// <summary>
        /// GameSettings.BZClientId / BZClientSecret / BZRefreshToken: the market's developer API
        /// </summary>
        public string BazaarClientId;
        public string BazaarClientSecret;
        public string BazaarRefreshToken;

        public static ServerSecrets Load(string file)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string text = line.Trim();
                    int i = text.IndexOf('=');
                    if (text.Length == 0 || text[0] == '#' || i < 0)
                        continue;
                    values[text.Substring(0, i).Trim()] = text.Substring(i + 1).Trim();
                }
            }
            string v;
            return new ServerSecrets()
            {
                Md5 = values.TryGetValue("md5", out v) ? v : string.Empty,
                CustomInterstitial = values.TryGetValue("custominterstitial", out v) ? v : string.Empty,
                Advertisement = values.TryGetValue("advertisement", out v) ? v : string.Empty,
                BazaarClientId = values.TryGetValue("bazaar.clientid", out v) ? v : string.Empty,
                BazaarClientSecret = values.TryGetValue("bazaar.clientsecret", out v) ? v : string.Empty,
                BazaarRefreshToken = values.TryGetValue("bazaar.refreshtoken", out v) ? v : string.Empty,
            };
        }
    }
}
