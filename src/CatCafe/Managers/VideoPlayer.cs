/*
 * Rewarded ad videos, an ad service stand-in: a requested video is ready at once.
 */
using UnityEngine;

namespace CatCafe.Managers
{
    public class VideoPlayer
    {
        public bool VideoReady { get; private set; }

        public void RequestVideo()
        {
            VideoReady = true;
            Debug.Log("Ad video requested");
        }
    }
}
