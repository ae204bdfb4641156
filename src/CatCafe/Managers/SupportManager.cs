/*
 * Player support service stand-in: logs the player in and out of the support channel.
 */
using UnityEngine;

namespace CatCafe.Managers
{
    public class SupportManager
    {
        public string PlayerID { get; private set; }

        public void LoginPlayer(string playerID)
        {
            PlayerID = playerID;
            Debug.Log("Support: player " + playerID);
        }

        public void NotifyQuit()
        {
            Debug.Log("Support: player " + PlayerID + " quit");
            PlayerID = null;
        }
    }
}
