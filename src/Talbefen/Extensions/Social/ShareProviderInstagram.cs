/*
 * Shares a local image to Instagram through native functions linked into the app binary. Readiness
 * comes from the native availability check. A share only checks that the file exists before it
 * hands the caption and path to native code. Results from native code reach the game through a
 * ShareCallbackObject component, whose event is forwarded to the stored result callback.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Talbefen.Extensions.Utilities;
using UnityEngine;

namespace Talbefen.Extensions.Social
{
    public class ShareProviderInstagram  : IShareProvider
    {
        Action<ShareResult, string> _resultCallback;
        ShareCallbackObject<ShareProviderInstagram> _feedbackObject;

        public ShareProviderInstagram()
        {
        }

        /// <summary>
        /// "__Internal" binds these declarations to functions statically linked into the app rather
        /// than to a separate library.
        /// </summary>
        [DllImport("__Internal")]
        static extern bool TalbefenInstagramSetUnityCallback(string callbackFunction, string gameObjectName);

        [DllImport("__Internal")]
        static extern bool TalbefenInstagramIsAvailable();

        [DllImport("__Internal")]
        static extern bool TalbefenInstagramPostImage(string message, string imagePath);

        public bool IsLoggedInForShare 
        {
            get 
            {
                return TalbefenInstagramIsAvailable();
            }
        }

        /// <summary>
        /// For an existing file this registers the native callback and returns what the native post
        /// returns; a missing file returns false with no callback. fileDisplayName and hashTag are not
        /// passed on.
        /// </summary>
        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {
            _resultCallback = resultCallback;

            if (File.Exists(filePath))
            {
                EnsureShareObject();
                return TalbefenInstagramPostImage(message, filePath);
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

        void EnsureShareObject()
        {
            // Reuses any callback component already in the scene; otherwise it creates a new
            // GameObject to host one.
            _feedbackObject = UnityEngine.Object.FindObjectOfType<ShareCallbackObject<ShareProviderInstagram>>();

            if (_feedbackObject == null)
            {
                GameObject go = new GameObject("TwitterFeedbackObject");
                _feedbackObject = go.AddComponent<ShareCallbackObject<ShareProviderInstagram>>();
            }

            if (_feedbackObject == null)
            {
                Debug.LogError("Unable to create Instagram Share Object");
                return;
            }

            _feedbackObject.Initialise(this);
            // One subscription per instance; results reach only the instance that last shared.
            _feedbackObject.OnResultReceived -= HandleOnResultReceived;
            _feedbackObject.OnResultReceived += HandleOnResultReceived;
            TalbefenInstagramSetUnityCallback("OnResultCallback", _feedbackObject.name);
        }

        void HandleOnResultReceived(ShareProviderInstagram originalObject, string actionName, ShareResult result, string reason, string data)
        {
            // Only the result and reason are forwarded; the action name and data are dropped.
            if (originalObject == this)
                TriggerResultCallback(result, reason);
        }
    }
}
