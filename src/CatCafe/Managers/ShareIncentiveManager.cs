/*
 * Runs a share-reward cooldown: a stored last-reward time plus the interval from the first
 * MiscConfigDB item is compared with the current time, then soft currency is granted and the timer
 * restarts. Zenject must call Initialize before any other method.
 */
using UnityEngine;
using Zenject;
using CatCafe.Enums;

namespace CatCafe.Managers
{
    public class ShareIncentiveManager
    {
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private TimeManager _timeManager;
        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(WorldManager worldManager, DataManager dataManager, TimeManager timeManager, InventoryManager inventoryManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _timeManager = timeManager;
            _inventoryManager = inventoryManager;
        }

        public bool IsSharingIncentiveActive()
        {
            // With last 100 and interval 50 the incentive becomes active once the time reaches 150.
            return _worldManager.GetLastSnapshotIncentivisedShareTime() + _dataManager.MiscConfigDB.Items[0].IncentivisedShareInterval <= _timeManager.GetTime();
        }

        public int GetIncentivisedShareReward()
        {
            return _dataManager.MiscConfigDB.Items[0].IncentivisedShareReward;
        }

        public void EndShapshotShareIncentive()
        {
            _worldManager.SetLastSnapshotIncentivisedShareTime(_timeManager.GetTime());
        }

        public void ForceIncentivisedShareRewardActive()
        {
            // This makes last plus interval equal to now, so the check turns true at once.
            _worldManager.SetLastSnapshotIncentivisedShareTime(_timeManager.GetTime()-_dataManager.MiscConfigDB.Items[0].IncentivisedShareInterval);
        }

        public void ToggleIncentivisedShareRewardActive()
        {
            if (IsSharingIncentiveActive())
            {
                Debug.Log("Toggle share incentive: OFF");
                EndShapshotShareIncentive();
            }
            else
            {
                Debug.Log("Toggle share incentive: ON");
                ForceIncentivisedShareRewardActive();
            }
        }

        public void GiveSnapshotIncentive()
        {
            // The timer restarts before the currency is added, and nothing here checks that the
            // incentive was active.
            EndShapshotShareIncentive();
            _inventoryManager.ModifyCurrency(Currency.SC, GetIncentivisedShareReward());
        }
    }
}
