/*
 * Push notifications, a service stand-in: setup records whether the first-game reminder is sent.
 */
using UnityEngine;

namespace CatCafe.Managers
{
    public class PushNotificationManager
    {
        public bool FirstGameNotificationScheduled { get; private set; }

        public void Setup(bool sendFirstGame)
        {
            FirstGameNotificationScheduled = sendFirstGame;
            Debug.Log("Push notifications set up, first game reminder: " + sendFirstGame);
        }
    }
}
