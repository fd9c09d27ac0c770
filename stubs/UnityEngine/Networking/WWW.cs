// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP with HttpClient and reading file:// URLs. No rendering and no physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A web request on a background task: GET, or POST of the given bytes or form. The frame loop waits
    /// at the start of each frame for the requests made before it, so a request made in one frame is done
    /// when the next frame begins (coroutines yielding it resume after that frame's Update).
    /// </summary>
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private static readonly List<WWW> _Pending = new List<WWW>();
        private Task _Task;
        private bool _Done;
        private byte[] _Bytes = new byte[0];
        private string _Error;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> requestHeaders = headers == null ? null : new Dictionary<string, string>(headers);
            byte[] body = postData == null ? null : (byte[])postData.Clone();
            _Task = Task.Run(() => Fetch(url, body, requestHeaders));
            lock (_Pending)
                _Pending.Add(this);
        }

        public string url { get; private set; }

        public bool isDone { get { return _Done; } }

        public override bool keepWaiting { get { return !_Done; } }

        /// <summary>
        /// Null on success; the status ("404 Not Found") or the failure otherwise.
        /// </summary>
        public string error { get { return _Done ? _Error : null; } }

        public byte[] bytes { get { return _Done ? _Bytes : new byte[0]; } }

        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>
        /// A new texture from the downloaded image.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose()
        {
        }

        private void Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    _Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                        request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage response = _Client.SendAsync(request).GetAwaiter().GetResult())
                    {
                        _Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                            _Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _Bytes = new byte[0];
                _Error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        /// <summary>
        /// Waits for the requests made so far (each ends within the client's timeout) and only then
        /// shows them done, so a request is never seen done in the frame that made it.
        /// </summary>
        internal static void CompletePending()
        {
            WWW[] requests;
            lock (_Pending)
            {
                requests = _Pending.ToArray();
                _Pending.Clear();
            }
            foreach (WWW request in requests)
            {
                request._Task.Wait();
                request._Done = true;
            }
        }

        internal static void Clear()
        {
            lock (_Pending)
                _Pending.Clear();
        }
    }

    /// <summary>
    /// Form fields, posted as application/x-www-form-urlencoded.
    /// </summary>
    public partial class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { _Fields.Add(new KeyValuePair<string, string>(fieldName, value != null ? value : string.Empty)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>
        /// A new dictionary on each call, as in Unity (adding to it changes nothing).
        /// </summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in _Fields)
                {
                    if (body.Length > 0)
                        body.Append('&');
                    body.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Only makes the namespace exist (the scripts import it and use nothing from it).
    /// </summary>
    internal static partial class NamespaceMarker
    {
    }
}
