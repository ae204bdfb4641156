/*
 * Shares a local image to Facebook through the Facebook SDK for Unity. A share first checks that
 * the file exists and can be read. Only when a Facebook session is already active does it request
 * publish permission, and if the returned token holds that permission it starts a feed share whose
 * result HandleResult maps to a ShareResult. The result callback is kept in a field so the
 * asynchronous SDK callbacks can report back, and a later call on the same instance replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Zenject;

namespace Talbefen.Extensions.Social
{
    public class ShareProviderFacebook : IShareProvider
    {
        Action<ShareResult, string> _resultCallback;

        public ShareProviderFacebook()
        {

        }

        public bool IsLoggedInForShare
        {
            get
            {
                // Requests SDK initialisation on first access and then returns the current
                // IsInitialized flag; this property checks initialisation only, not whether a user
                // is logged in.
                if (FB.IsInitialized == false)
                    FB.Init();

                return FB.IsInitialized;
            }
        }

        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {
            _resultCallback = resultCallback;

            // A missing file returns false without invoking the callback.
            if (File.Exists(filePath))
            {
                // first check if files exists locally - fail if not
                try
                {
                    // The bytes are read and thrown away; this only proves the file can be opened.
                    File.ReadAllBytes(filePath);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogFormat("Facebook Share - Unable to open photo file : {0}\nException: {1}", filePath, exception.Message);
                    TriggerResultCallback(ShareResult.SourceFileError, "Unable to open image file");
                    return false;
                }

                try
                {
                    List<string> perms = new List<string>() { "publish_actions" };

                    if (FB.IsLoggedIn)
                    {
                        // The method returns true as soon as the permission request starts; the
                        // final outcome arrives later through this lambda or through HandleResult.
                        FB.LogInWithPublishPermissions(perms, result =>
                        {
                            if (FB.IsLoggedIn && !result.Cancelled)
                            {
                                Debug.LogFormat("Publish Permissions: IsLoggedIn, and not Cancelled");

                                // The feed share starts only when the session is still logged in,
                                // the dialog was not cancelled and the token lists
                                // publish_actions; every other combination falls through to the
                                // Cancelled report below.
                                if (result.AccessToken.Permissions.Contains("publish_actions"))
                                {
                                    Debug.LogFormat("Access token has publish_actions");
                                    // got publish_actions permission
                                    FB.FeedShare("", null, "", "", "", new Uri(filePath), "", HandleResult);
                                    return;
                                }
                            }

                            // Example message: logged in but cancelled gives "Failed to get
                            // publish permission (Logged in)/Cancelled flag".
                            TriggerResultCallback(ShareResult.Cancelled, string.Format("Failed to get publish permission {0}/{1}", FB.IsLoggedIn ? "(Logged in)" : "Facebook not logged in", result.Cancelled ? "Cancelled flag" : "(not cancelled)"));
                        });


                        return true;
                    }
                    else
                    {
                        // Not being logged in is reported through the callback, and the method
                        // still ends with the false return at the bottom.
                        TriggerResultCallback(ShareResult.LogInError, "Not logged in to Facebook");
                    }
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogFormat("Facebook Share - Unable to post file to Facebook : {0}\nException: {1}", filePath, exception.Message);
                    TriggerResultCallback(ShareResult.ServerPostError, "Unable to post file to Facebook");
                    return false;
                }
            }


            return false;
        }

        void TriggerResultCallback(ShareResult shareResult, string message)
        {
            if (_resultCallback != null)
            {
                _resultCallback(shareResult, message);
            }
        }

        void HandleResult(IResult result)
        {
            // Checks run in order: null or error text, then cancellation, then a non-empty raw
            // response as success. A result with no error, not cancelled and with empty raw text
            // counts as an empty server response.
            if (result == null || string.IsNullOrEmpty(result.Error) == false)
            {
                Debug.LogFormat("Facebook Share Error - {0}", result == null ? "null" : result.Error);
                TriggerResultCallback(ShareResult.ServerResponseError, "Null response from server");
            }
            else if (result.Cancelled)
            {
                Debug.LogFormat("Facebook Share Cancelled - {0}", result.RawResult);
                TriggerResultCallback(ShareResult.Cancelled, "Unable to post file to Facebook");
            }
            else if (string.IsNullOrEmpty(result.RawResult) == false)
            {
                Debug.LogFormat("Facebook Share Success - {0}", result.RawResult);
                TriggerResultCallback(ShareResult.Success, "Success");
            }
            else
            {
                Debug.LogFormat("Empty response from Facebook server");
                TriggerResultCallback(ShareResult.ServerResponseError, "Empty response from server");
            }
        }



        /// <summary>
        /// Lets a Zenject container create instances; ShareProvider itself builds providers with
        /// new.
        /// </summary>
        public class Factory : Zenject.Factory<ShareProviderFacebook>
        {
        }

    }
}
