// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Facebook is not available on this machine.
// FB.Init completes, and every login, Graph API call and app request answers with a result whose Error
// says so.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult { }

    internal class UnavailableResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get { return "Facebook is not available"; } }
        public IDictionary<string, object> ResultDictionary { get { return null; } }
        public string RawResult { get { return string.Empty; } }
        public bool Cancelled { get { return false; } }
        public override string ToString() { return Error; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only onInitComplete is used, and it runs before Init returns; the real SDK finishes
        /// initializing and calls it back later, and may also call onHideUnity.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // The callback runs at once, inside this call, whereas the real SDK calls it back only
            // after its login dialog closes.
            if (callback != null) callback(new UnavailableResult());
        }

        public static void LogOut() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null) callback(new UnavailableResult());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(new UnavailableResult());
        }
    }
}

namespace Facebook.Unity.Editor
{
    public class EditorFacebook
    {
        public static string accessToken { get; set; }
    }
}
