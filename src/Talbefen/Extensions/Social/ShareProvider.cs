/*
 * Dispatches a request to share a local image to the provider class for the chosen social
 * platform, after that provider reports it is ready to share. Unsupported platforms and failed
 * readiness checks are reported through the result callback and return false. Otherwise the
 * provider's own return value and its asynchronous callbacks decide the outcome. Two test helpers
 * exercise this on a device: one calls a static method of an Android library class, and the other
 * copies a bundled test image into persistent storage and shares it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using Talbefen.Runtime.Settings;
using TwitterKit.Unity;
using UnityEngine;

namespace Talbefen.Extensions.Social
{
    public static class ShareProvider
    {
        public static bool ShareLocalImage(SharePlatform targetPlatform, string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {
            // provider stays null for any SharePlatform value without a case below, and that
            // routes to the InvalidProvider report.
            IShareProvider provider = null;
            switch (targetPlatform)
            {
                case SharePlatform.Facebook:
                    provider = new ShareProviderFacebook();
                    break;

                case SharePlatform.Twitter:
                    provider = new ShareProviderTwitterUnity();
                    break;

                case SharePlatform.Instagram:
                    provider = new ShareProviderInstagram();
                    break;
            }

            // Both failure branches invoke the callback synchronously and then return false, so a
            // caller can get a callback and a false return for the same request.
            if (provider == null)
            {
                TriggerCallback(ShareResult.InvalidProvider, string.Format("{0} share platform not implemented", targetPlatform),  resultCallback);
            }
            else if (provider.IsLoggedInForShare == false)
            {
                TriggerCallback(ShareResult.LogInError, "ShareProviderUser not logged in", resultCallback);
            }
            else
            {
               return provider.ShareLocalImage(filePath, fileDisplayName, message, hashTag, resultCallback);
            }
            return false;
        }

        static void TriggerCallback(ShareResult shareResult, string message,  Action<ShareResult, string> resultCallback)
        {
            // A null callback is allowed, and failures then show only through the false return.
            if (resultCallback != null)
            {
                resultCallback(shareResult, message);
            }
        }
        public static void TestFacebookShare()
        {
            try
            {
                // Calls the same static getMessage method twice, once through an AndroidJavaObject
                // instance and once through AndroidJavaClass, and logs each result; any exception
                // from the Java side is caught and logged.
                AndroidJavaObject sharerObject = new AndroidJavaObject("com.talbefenplay.unityextensions.FacebookImageSharer");
                string objectResult = sharerObject.CallStatic<string>("getMessage");
                Debug.LogFormat("Result from Android AAR:{0}", objectResult);

                AndroidJavaClass sharerClass = new AndroidJavaClass("com.talbefenplay.unityextensions.FacebookImageSharer");
                string classResult = sharerClass.CallStatic<string>("getMessage");
                Debug.LogFormat("Result from Android AAR:{0}", classResult);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
            }
        }

        public static void TestImageShare(SharePlatform sharePlatform)
        {
            Debug.LogFormat("Running {0} share test", sharePlatform);

            string testFile = "testimage.png";
            string sourcePath = Application.streamingAssetsPath + "/" + testFile;
            string destPath = Application.persistentDataPath + "/" + testFile;

            // Stops here if the copy failed; CopyTestFile has already logged the reason.
            if (CopyTestFile(sourcePath, destPath) == false)
                return;

            ShareLocalImage(sharePlatform, destPath, testFile, "This is a test image from CatCafe", "#furistas", (result, message) => {Debug.LogFormat("Share image result = {0}, with message {1}", result, message); });
        }

        static bool CopyTestFile(string sourceFile, string destFile)
        {
            try
            {
                // Reads the source through WWW, which can load streaming assets packed inside the
                // Android APK; the loop blocks the calling thread in 500 ms steps until the read
                // finishes.
                using (WWW reader = new WWW(sourceFile))
                {
                    while (!reader.isDone)
                    {
                        Thread.Sleep(500);
                    }

                    if (string.IsNullOrEmpty(reader.error) == false)
                    {
                        Debug.LogFormat("Failed to copy file from {0} ==> {1}\n{2}", sourceFile, destFile, reader.error);
                        return false;
                    }

                    // FileMode.Create overwrites any earlier copy at the destination.
                    using (FileStream writer = new FileStream(destFile, FileMode.Create))
                    {
                        writer.Write(reader.bytes, 0, reader.bytes.Length);
                    }
                    Debug.LogFormat("Success copying file from {0} ==> {1}", sourceFile, destFile);
                    return true;
                }
            }
            catch (Exception exception)
            {
                Debug.LogFormat("Failed to copy file from {0} ==> {1}\n{2}", sourceFile, destFile, exception.Message);
            }
            return false;
        }
    }
}
