/*
 * The game's use of the Facebook SDK outside login: app activation events.
 */
using Facebook.Unity;

namespace CatCafe.Managers
{
    public class FacebookManager
    {
        public void LogAppActivationEvent()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(FB.ActivateApp);
            }
        }
    }
}
