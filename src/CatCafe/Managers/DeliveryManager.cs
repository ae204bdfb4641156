/*
 * Free deliveries: one arrives each FreeDeliveryInterval while fewer than MaxFreeDeliveries wait,
 * and a free video delivery is ready once VideoDeliveryInterval has passed since the last.
 */
using System;
using System.Collections.Generic;
using CatCafe.Instances;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class DeliveryManager
    {
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private TimeManager _timeManager;

        private FreeDeliveryTrackerInstance Tracker => _worldManager.WorldInstance.FreeDeliveryTrackerInstance;

        public List<DateTime> FreeDeliveries => Tracker.FreeDeliveries;

        [Inject]
        private void Initialize(WorldManager worldManager, DataManager dataManager, TimeManager timeManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _timeManager = timeManager;
        }

        public bool IsVideoHurryableDeliveryRunning()
        {
            return Tracker.RunningDeliveryEndTime > _timeManager.GetTime();
        }

        public bool IsReadyForFreeVideoDelivery()
        {
            return Tracker.LastVideoDeliveryTime + _dataManager.MiscConfigData.VideoDeliveryInterval <= _timeManager.GetTime();
        }

        /// <summary>
        /// Adds the free deliveries that arrived while the game was closed.
        /// </summary>
        public void DeliveryInitialization()
        {
            TimeSpan interval = _dataManager.MiscConfigData.FreeDeliveryInterval;
            DateTime now = _timeManager.GetTime();

            while (Tracker.LastDeliveryArrivedTime + interval <= now)
            {
                Tracker.LastDeliveryArrivedTime += interval;

                if (FreeDeliveries.Count < _dataManager.MiscConfigData.MaxFreeDeliveries)
                {
                    FreeDeliveries.Add(Tracker.LastDeliveryArrivedTime);
                }
                else
                {
                    // Full: the next one is due an interval from now.
                    Tracker.LastDeliveryArrivedTime = now;
                }
            }

            Debug.Log("Free deliveries waiting: " + FreeDeliveries.Count);
        }
    }
}
