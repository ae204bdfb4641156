/*
 * A scene object that native share code calls back by name (OnResultCallback) with a JSON message
 * {"action", "result", "reason", "data"}; it raises OnResultReceived for the object it serves.
 */
using System;
using Newtonsoft.Json.Linq;
using Talbefen.Extensions.Social;
using UnityEngine;

namespace Talbefen.Extensions.Utilities
{
    public class ShareCallbackObject<T> : MonoBehaviour
    {
        public delegate void ResultReceivedHandler(T original, string action, ShareResult result, string reason, string data);

        public event ResultReceivedHandler OnResultReceived;

        T _original;

        public void Initialise(T original)
        {
            _original = original;
        }

        public void OnResultCallback(string message)
        {
            string action = null, reason = null, data = null;
            ShareResult result = ShareResult.ServerResponseError;
            try
            {
                JObject json = JObject.Parse(message);
                action = (string)json["action"];
                reason = (string)json["reason"];
                data = (string)json["data"];
                if (!Enum.TryParse((string)json["result"], out result))
                    result = ShareResult.ServerResponseError;
            }
            catch (Exception exception)
            {
                reason = "Unreadable share result: " + exception.Message;
            }

            OnResultReceived?.Invoke(_original, action, result, reason, data);
        }
    }
}
