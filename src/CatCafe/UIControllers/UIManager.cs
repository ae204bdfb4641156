/*
 * The game's UI canvases and the managers that the UI hands work to.
 */
using UnityEngine;

namespace CatCafe.UIControllers
{
    public class UIManager
    {
        public ItemSelectionScrollViewManager ScrollViewManager { get; private set; }

        public Vector2 CanvasSize { get; private set; }

        public void SetManagers(ItemSelectionScrollViewManager scrollViewManager)
        {
            ScrollViewManager = scrollViewManager;
        }

        /// <summary>
        /// Sizes the canvases to the screen.
        /// </summary>
        public void ResizeCanvases()
        {
            CanvasSize = new Vector2(Screen.width, Screen.height);
        }
    }
}
