/*
 * Event args of the login scene's load sequence: each carries the action that continues it.
 */
using System;
using UPlatform;

namespace CatCafe.Events
{
    public class GDPRAcceptanceRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Call once the player accepts the privacy terms; it loads the main scene.
        /// </summary>
        public Action OnAccepted { get; }

        public GDPRAcceptanceRequiredEventArgs(Action onAccepted)
        {
            OnAccepted = onAccepted;
        }
    }

    public class PlatformSettingsErrorEventArgs : EventArgs
    {
        public JsonData Response { get; }
        /// <summary>
        /// Continues the load sequence, e.g. after a retry succeeded.
        /// </summary>
        public Action OnSettingsSuccessful { get; }

        public PlatformSettingsErrorEventArgs(JsonData response, Action onSettingsSuccessful)
        {
            Response = response;
            OnSettingsSuccessful = onSettingsSuccessful;
        }
    }
}
