/*
 * Stand-in for Twitter Kit for Unity (TwitterKit.Unity), a sign-in service not rebuilt here.
 * Works offline: LogIn opens a session at once, and Compose records the tweet in Twitter.Posts
 * (failing when there is no session or the image file is missing). Only the members the project calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TwitterKit.Unity
{
    public class TwitterAuthToken
    {
        public string token;
        public string secret;
    }

    public class TwitterSession
    {
        public long id;
        public string userName;
        public TwitterAuthToken authToken;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    /// <summary>What a compose posted.</summary>
    public class Tweet
    {
        public string id;
        public string imageUri;
        public string text;
        public string[] hashtags;
    }

    public static class Twitter
    {
        /// <summary>Every tweet composed, oldest first (host hook).</summary>
        public static readonly List<Tweet> Posts = new List<Tweet>();

        public static TwitterSession Session { get; private set; }

        public static void Init() { }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            Session = new TwitterSession { id = 1, userName = "player", authToken = new TwitterAuthToken { token = Guid.NewGuid().ToString("N"), secret = "" } };
            successCallback(Session);
        }

        public static void LogOut() => Session = null;

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags, Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            if (session == null || session.authToken == null)
            {
                failureCallback(new ApiError { code = 89, message = "Invalid or expired token" });
                return;
            }
            if (!File.Exists(new Uri(imageUri).LocalPath))
            {
                failureCallback(new ApiError { code = 324, message = "Image not found: " + imageUri });
                return;
            }
            var tweet = new Tweet { id = (1000 + Posts.Count).ToString(), imageUri = imageUri, text = text, hashtags = hashtags };
            Posts.Add(tweet);
            successCallback(tweet.id);
        }
    }
}
