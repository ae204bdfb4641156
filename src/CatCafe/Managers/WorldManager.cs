/*
 * Holds the player's world (WorldInstance) and answers for what is in it: event counts, the
 * inventory, the schedule, the share incentive time, cats and collectibles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using Zenject;

namespace CatCafe.Managers
{
    public class WorldManager
    {
        /// <summary>
        /// Starts as an empty WorldInstance so members can be read before a load.
        /// PersistenceManager.LoadGame replaces it, so a reference held across a load points at the
        /// old world.
        /// </summary>
        public WorldInstance WorldInstance { get; set; } = new WorldInstance();

        private DataManager _dataManager;

        [Inject]
        private void Initialize(DataManager dataManager)
        {
            _dataManager = dataManager;
        }

        public int GetEventCount(TrackedEvent trackedEvent)
        {
            int count;
            // An event with no entry reads as 0. StatisticsManager.SetupEventLists gives every
            // tracked event an entry.
            return WorldInstance.EventCounts.TryGetValue(trackedEvent, out count) ? count : 0;
        }

        /// <summary>
        /// Fills a new save's inventory: the starting currencies and the upgrades open at level 1.
        /// </summary>
        public void InitializeInventory(List<CatUpgradeItemData> upgrades)
        {
            InventoryInstance inventory = GetInventory();
            // Currencies are overwritten with the starting amounts, not added to.
            inventory.Currencies[Currency.SC] = _dataManager.MiscConfigData.StartingSC;
            inventory.Currencies[Currency.HC] = _dataManager.MiscConfigData.StartingHC;

            if (upgrades != null)
            {
                // Only upgrades with UnlockLevel at most 1 whose IDs are not already owned are
                // added, so calling this again does not duplicate owned IDs.
                inventory.Upgrades.AddRange(upgrades.Where(u => u.UnlockLevel <= 1 && !inventory.Upgrades.Contains(u.ID)).Select(u => u.ID));
            }
        }

        public InventoryInstance GetInventory()
        {
            // Returns the world's own inventory, so changes made through it go straight into the
            // save.
            return WorldInstance.Inventory;
        }

        public ScheduleInstance GetScheduleInstance()
        {
            return WorldInstance.Schedule;
        }

        public DateTime GetLastSnapshotIncentivisedShareTime()
        {
            return WorldInstance.LastSnapshotIncentivisedShareTime;
        }

        public void SetLastSnapshotIncentivisedShareTime(DateTime time)
        {
            WorldInstance.LastSnapshotIncentivisedShareTime = time;
        }

        public CatInstance GetCatForItemID(string itemID)
        {
            // Gives the first cat whose ItemID matches, or null.
            CatInstance cat = WorldInstance.Cats.FirstOrDefault(c => c.ItemID == itemID);

            // Data is fetched from CatsDB on the first lookup and kept on the instance, so later
            // calls skip the fetch.
            if (cat != null && cat.Data == null)
            {
                cat.Data = _dataManager.CatsDB.GetByID(itemID);
            }

            return cat;
        }

        public void RemoveCollectibleFromWorld(CollectibleInstance collectible)
        {
            WorldInstance.Collectibles.Remove(collectible);
        }
    }
}
