// Stands in for Unity's web access: UnityEngine.WWW / WWWForm and UnityEngine.Networking.UnityWebRequest /
// DownloadHandler, doing real HTTP with HttpClient in the background; a coroutine may yield them until done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    // GET without a form, a url-encoded POST with one. error is null on success and tells the failure otherwise
    // (an HTTP status other than 2xx included); text and bytes hold the body received.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient http = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        byte[] body;
        string failure;
        Texture2D tex;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            task = Run(request);
        }

        async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await http.SendAsync(request, cancel.Token))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e is OperationCanceledException ? "Request aborted" : e.Message; }
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        // Images are not decoded: a blank texture stands for the one downloaded.
        public Texture2D texture { get { return tex ?? (tex = new Texture2D(8, 8) { name = url }); } }

        public void Dispose() { if (!isDone) cancel.Cancel(); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        Task task;

        public string url { get; private set; }
        public string method { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, method = "GET" }; }

        /// <summary>
        /// Each call starts a new request here; Unity throws InvalidOperationException when a
        /// request that was already sent is sent again.
        /// </summary>
        public AsyncOperation Send()
        {
            task = Run();
            return new AsyncOperation { finished = () => isDone };
        }

        async Task Run()
        {
            try
            {
                using (HttpResponseMessage response = await WWW.http.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    isHttpError = responseCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Dispose frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
