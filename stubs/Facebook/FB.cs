// Stand-in for the Facebook SDK for Unity (Facebook.Unity; not available here): init succeeds, but nobody is ever
// logged in: logins are refused, and graph calls and shares answer with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult { string Error { get; } bool Cancelled { get; } string RawResult { get; } }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public override string ToString() => $"Error={Error} Cancelled={Cancelled} RawResult={RawResult}";
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken => null;
    }

    public static class FB
    {
        const string NotLoggedIn = "Facebook is not available: not logged in";
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;
        /// <summary>
        /// Always empty in this stub; the SDK gives the app id from its settings.
        /// </summary>
        public static string AppId => "";

        /// <summary>
        /// onHideUnity is ignored here, unlike the SDK, which calls it when its dialogs hide or
        /// show the game; onInitComplete runs at once inside Init.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => Refuse(callback);
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => Refuse(callback);
        public static void LogOut() { }
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null) => Refuse(callback);
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) => Refuse(callback);

        static void Refuse<T>(FacebookDelegate<T> callback) where T : IResult
        {
            Debug.Log(NotLoggedIn);
            callback?.Invoke((T)(IResult)new Result { Error = NotLoggedIn, Cancelled = true, RawResult = "" });
        }
    }
}
