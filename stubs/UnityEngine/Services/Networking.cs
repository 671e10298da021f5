// Stand-in for Unity's WWW, WWWForm and UnityWebRequest (engine not on these machines): requests run
// asynchronously on the thread pool through one HttpClient (10 s timeout) and the coroutines poll
// isDone. `file://` URLs read the local file. When the environment variable SCULPT_WEB_BASE is set
// (e.g. http://127.0.0.1:5123), a request for scheme://host/path?query goes to <base>/path?query with
// path and query kept as written (not re-escaped); when unset, to the address itself. Dispose releases
// a request: reading its results after it throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    /// <summary>Requests in flight; the host keeps frames in real time while it is above zero.</summary>
    public static class NetworkActivity
    {
        internal static int count;

        public static int pending { get { return Volatile.Read(ref count); } }
    }

    /// <summary>One request and its outcome, shared by WWW and UnityWebRequest.</summary>
    internal sealed class Fetch
    {
        /// <summary>
        /// Every request through this client is cut off after 10 seconds and reported as a network
        /// error ("request timed out"), unlike Unity, where UnityWebRequest and WWW wait with no
        /// time limit unless a timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        internal byte[] body = new byte[0];
        internal string error;
        internal long responseCode;
        internal bool networkError;
        readonly AsyncOperation operation;
        volatile bool done;

        internal bool isDone { get { return done; } }

        internal Fetch(string url, HttpContent content, Dictionary<string, string> headers, AsyncOperation operation = null)
        {
            this.operation = operation;
            Interlocked.Increment(ref NetworkActivity.count);
            Task.Run(() => Run(url, content, headers));
        }

        async Task Run(string url, HttpContent content, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = "/" + url.Substring(7).TrimStart('/');
                    if (File.Exists(path)) body = await File.ReadAllBytesAsync(path);
                    else Fail("Cannot read file: " + path);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(content != null ? HttpMethod.Post : HttpMethod.Get, Target(url));
                request.Content = content;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    responseCode = (int)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                Fail("Cannot connect to destination host: " + (e is TaskCanceledException ? "request timed out" : e.Message));
            }
            finally
            {
                done = true;
                if (operation != null)
                {
                    operation.progress_ = 1;
                    operation.done = true;
                }
                Interlocked.Decrement(ref NetworkActivity.count);
            }
        }

        void Fail(string message)
        {
            networkError = true;
            body = new byte[0];
            error = message;
        }

        /// <summary>The address the request goes to: the web base's path and query when the setting is on.</summary>
        static Uri Target(string url)
        {
            string webBase = Environment.GetEnvironmentVariable("SCULPT_WEB_BASE");
            if (!string.IsNullOrEmpty(webBase))
            {
                int scheme = url.IndexOf("://", StringComparison.Ordinal);
                int slash = scheme < 0 ? -1 : url.IndexOf('/', scheme + 3);
                url = webBase.TrimEnd('/') + (slash < 0 ? "/" : url.Substring(slash));
            }
            return new Uri(url, UriKind.Absolute);
        }
    }

    public class DownloadHandler
    {
        readonly UnityWebRequest owner;

        internal DownloadHandler(UnityWebRequest owner) { this.owner = owner; }

        public bool isDone { get { return owner.isDone; } }

        public byte[] data { get { ObjectDisposedException.ThrowIf(owner.disposed, owner); return owner.fetch != null && owner.isDone ? owner.fetch.body : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        internal bool disposed;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        internal Fetch fetch;
        public readonly DownloadHandler downloadHandler;

        UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler(this);
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation { request = this };
            fetch = new Fetch(url, null, headers, operation);
            return operation;
        }

        public bool isDone { get { return fetch != null && fetch.isDone; } }

        public bool isNetworkError { get { return isDone && fetch.networkError; } }

        public bool isHttpError { get { return isDone && fetch.responseCode >= 400; } }

        public string error { get { return isDone ? fetch.error : null; } }

        public void Dispose() { disposed = true; }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            ByteArrayContent part = new ByteArrayContent(contents);
            part.Headers.TryAddWithoutValidation("Content-Type", mimeType);
            content.Add(part, fieldName, fileName);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Fetch fetch;
        Texture2D decoded;
        bool disposed;

        public WWW(string url) { fetch = new Fetch(url, null, null); }

        /// <summary>POST of the form as multipart/form-data.</summary>
        public WWW(string url, WWWForm form) { fetch = new Fetch(url, form.content, null); }

        public override bool keepWaiting { get { return !fetch.isDone; } }

        public bool isDone { get { return fetch.isDone; } }

        public string error { get { return fetch.isDone ? fetch.error : null; } }

        public byte[] bytes { get { ObjectDisposedException.ThrowIf(disposed, this); return fetch.isDone && fetch.error == null ? fetch.body : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>The downloaded image, or null when the bytes are not one.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded) return decoded;
                byte[] b = bytes;
                if (b.Length == 0) return null;
                Texture2D tex = new Texture2D(2, 2);
                if (!tex.LoadImage(b)) return null;
                decoded = tex;
                return decoded;
            }
        }

        /// <summary>Releases the request; a texture taken from it before stays.</summary>
        public void Dispose() { disposed = true; decoded = null; }
    }
}
