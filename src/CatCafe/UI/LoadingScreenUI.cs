/*
 * The loading screen over the main scene while it is built. ForceLoadingScreen keeps it up.
 */
using UnityEngine;

namespace CatCafe.UI
{
    public class LoadingScreenUI
    {
        public bool ForceLoadingScreen { get; set; } = true;

        public bool IsShowing { get; private set; } = true;

        public void Show(bool instant, bool forceLoadingScreen)
        {
            IsShowing = true;
            ForceLoadingScreen |= forceLoadingScreen;
        }

        public void Hide(bool instant)
        {
            if (ForceLoadingScreen)
            {
                return;
            }
            IsShowing = false;
            Debug.Log("Loading screen hidden");
        }
    }
}
