/*
 * Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service not rebuilt here.
 * Works offline: Init and log-in succeed at once (the token holds the permissions asked for), and a
 * feed share is recorded in FB.Posts and answered with a post id. Only the members the project calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
    }

    internal class Result : ILoginResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    /// <summary>What a feed share posted.</summary>
    public class FeedPost
    {
        public string PostId;
        public Uri Link;
        public string LinkName;
        public Uri Picture;
    }

    public static class FB
    {
        /// <summary>Every feed share made, oldest first (host hook).</summary>
        public static readonly List<FeedPost> Posts = new List<FeedPost>();
        /// <summary>App activations logged (host hook).</summary>
        public static readonly List<string> AppEvents = new List<string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => AppEvents.Add("fb_mobile_activate_app");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

        /// <summary>Ends the session (host hook for a player who is not logged in).</summary>
        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else
            {
                var post = new FeedPost { PostId = AccessToken.CurrentAccessToken.UserId + "_" + (Posts.Count + 1), Link = link, LinkName = linkName, Picture = picture };
                Posts.Add(post);
                result.PostId = post.PostId;
                result.RawResult = "{\"id\":\"" + post.PostId + "\"}";
            }
            callback?.Invoke(result);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = AccessToken.CurrentAccessToken ?? new AccessToken { TokenString = Guid.NewGuid().ToString("N"), UserId = "10000", Permissions = new string[0] };
            token.Permissions = token.Permissions.Union(permissions ?? new string[0]).ToList();
            AccessToken.CurrentAccessToken = token;
            callback?.Invoke(new Result { AccessToken = token, RawResult = "{\"access_token\":\"" + token.TokenString + "\"}" });
        }
    }
}
