// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): sign-in, Graph API and app requests,
// as FacebookManager.cs calls them. Written for this project from the callers; there is no Facebook behind it.
// It initialises, is never logged in, cancels every login, and answers every Graph call and app request with an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isGameShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    public class AccessToken
    {
        /// <summary>Null: nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
    }

    public static class FB
    {
        const string NotLoggedIn = "Not logged in: this build has no Facebook sign-in";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        /// <summary>No Facebook app is configured.</summary>
        public static string AppId { get { return string.Empty; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>The login is cancelled.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
        {
            if (callback != null)
            {
                callback(new Result(null, true, "{\"cancelled\":true}", new Dictionary<string, object> { { "cancelled", true } }));
            }
        }

        public static void LogOut()
        {
        }

        /// <summary>Answers with an error. formData is a Dictionary&lt;string, string&gt;, a WWWForm or null.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, object formData)
        {
            if (callback != null)
            {
                callback(Result.Failed(NotLoggedIn));
            }
        }

        /// <summary>Answers with an error.</summary>
        public static void AppRequest(string message, string[] to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IResult> callback)
        {
            if (callback != null)
            {
                callback(Result.Failed(NotLoggedIn));
            }
        }
    }

    class Result : IGraphResult, IPayResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }

        public Result(string error, bool cancelled, string rawResult, IDictionary<string, object> resultDictionary)
        {
            Error = error;
            Cancelled = cancelled;
            RawResult = rawResult;
            ResultDictionary = resultDictionary;
        }

        public static Result Failed(string error)
        {
            return new Result(error, false, "{\"error\":{\"message\":\"" + error + "\"}}",
                new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } });
        }
    }
}
