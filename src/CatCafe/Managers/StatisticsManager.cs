/*
 * The player's event counts, kept in the world.
 */
using System;
using CatCafe.Enums;
using Zenject;

namespace CatCafe.Managers
{
    public class StatisticsManager
    {
        private WorldManager _worldManager;

        [Inject]
        private void Initialize(WorldManager worldManager)
        {
            _worldManager = worldManager;
        }

        /// <summary>
        /// Gives every tracked event a count, starting at zero.
        /// </summary>
        public void SetupEventLists()
        {
            foreach (TrackedEvent trackedEvent in Enum.GetValues(typeof(TrackedEvent)))
            {
                if (!_worldManager.WorldInstance.EventCounts.ContainsKey(trackedEvent))
                {
                    _worldManager.WorldInstance.EventCounts[trackedEvent] = 0;
                }
            }
        }
    }
}
