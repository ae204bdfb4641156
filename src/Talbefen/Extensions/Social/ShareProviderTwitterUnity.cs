/*
 * Shares a local image as a tweet through Twitter Kit for Unity. A share stores the image URI,
 * message and hashtag in fields. It then either composes straight away with the current session or
 * logs in first, passing LoginCompleteWithCompose as the login success handler, which reads those
 * fields. Compose success, failure and cancel each map to a ShareResult through the stored
 * callback.
 */
using System;
using System.IO;
using TwitterKit.Unity;
using UnityEngine;

namespace Talbefen.Extensions.Social
{
    public class ShareProviderTwitterUnity : IShareProvider
    {
        Action<ShareResult, string> _resultCallback;
        string _shareImagePath;
        string _message;
        string _hashTag;

        public ShareProviderTwitterUnity()
        {
            // Each new provider instance initialises the Twitter kit again.
            Twitter.Init();
        }

        public bool IsLoggedInForShare
        {
            get
            {
                // Logged in means that a session exists and carries an auth token.
                return Twitter.Session != null && Twitter.Session.authToken != null;
            }
        }

        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {

           _resultCallback = resultCallback;

            if (File.Exists(filePath))
            {
                if (filePath.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase) == false)
                {
                    _shareImagePath = string.Format("file://{0}", filePath);
                }

                // The stored path is the Uri string built from filePath, and that is what Compose
                // receives.
                _shareImagePath = new Uri(filePath).ToString();
                Debug.LogFormat("filepath: {0}", _shareImagePath);
                _message = message;
                _hashTag = hashTag;

                // This is the same test as IsLoggedInForShare; the login error handler reports
                // LogInError with the kit's message.
                if (Twitter.Session == null || Twitter.Session.authToken == null)
                {
                    Debug.LogFormat("ShareProviderTwitterUnity-Logging In to share");

                    Twitter.LogIn(LoginCompleteWithCompose, error =>
                    {
                        Debug.LogFormat("ShareProviderTwitterUnity-Error logging in to twitter:{0}", error.message);
                        TriggerResultCallback(ShareResult.LogInError, error.message);
                    });
                }
                else
                {
                    Debug.LogFormat("ShareProviderTwitterUnity-Already logged in - immediately sharing");
                    LoginCompleteWithCompose(Twitter.Session);
                }

                // true means the login or compose flow has started, and the result comes later
                // through the callback. A missing file returns false with no callback.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Public because it is passed to Twitter.LogIn as the success handler; it does nothing
        /// until ShareLocalImage has stored a path.
        /// </summary>
        public void LoginCompleteWithCompose(TwitterSession session)
        {
            if (!string.IsNullOrEmpty(_shareImagePath))
            {
                // The single hashtag is wrapped in a one-element array because Compose takes a
                // list of hashtags.
                Twitter.Compose(session, _shareImagePath, _message, new[] {_hashTag}, tweetId =>
                {
                    Debug.LogFormat("Tweet Success, tweetId={0}", tweetId);
                    TriggerResultCallback(ShareResult.Success, "Image tweeted Successfully");

                }, error =>
                {
                    Debug.LogFormat("Tweet Failed: {0}", error.message);
                    TriggerResultCallback(ShareResult.ServerPostError, error.message);

                },
                () =>
                {
                    Debug.Log("Tweet Compose cancelled");
                    TriggerResultCallback(ShareResult.Cancelled, "Operation Cancelled");

                });
            }
        }

        void TriggerResultCallback(ShareResult shareResult, string message)
        {
            if (_resultCallback != null)
            {
                _resultCallback(shareResult, message);
            }
        }
    }
}
