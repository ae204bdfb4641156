/*
 * The player's account on the game's server, kept on the device to log in again.
 */
namespace CatCafe.Instances
{
    public class AccountInformationInstance
    {
        public string UserID;
        public string AccountKey;
    }
}
