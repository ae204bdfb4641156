/*
 * The game's clock: the current time, the world's start time and friendly time strings.
 */
using System;
using Zenject;

namespace CatCafe.Managers
{
    public class TimeManager
    {
        private WorldManager _worldManager;

        [Inject]
        private void Initialize(WorldManager worldManager)
        {
            _worldManager = worldManager;
        }

        public DateTime GetTime()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Sets the world's start time once, on its first start.
        /// </summary>
        public void InitialiseGameStartTime()
        {
            if (_worldManager.WorldInstance.GameStartTime == DateTime.MinValue)
            {
                _worldManager.WorldInstance.GameStartTime = GetTime();
            }
        }

        /// <summary>
        /// "1h 05m", "5m 03s" in short form; "1 hours 5 minutes" otherwise.
        /// </summary>
        public static string GetFriendlyTimeString(TimeSpan time, bool shortForm)
        {
            int hours = (int)time.TotalHours;

            if (shortForm)
            {
                return hours > 0 ? $"{hours}h {time.Minutes:00}m" : $"{time.Minutes}m {time.Seconds:00}s";
            }

            return hours > 0 ? $"{hours} hours {time.Minutes} minutes" : $"{time.Minutes} minutes {time.Seconds} seconds";
        }
    }
}
