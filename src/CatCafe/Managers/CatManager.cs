/*
 * The cats in the cafe: places them in the scene and tells whether any can be upgraded.
 */
using System.Linq;
using CatCafe.Enums;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class CatManager
    {
        /// <summary>
        /// Whether the upgrade notification bubble shows.
        /// </summary>
        public bool UpgradeNotificationActive { get; private set; }

        private WorldManager _worldManager;
        private DataManager _dataManager;
        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(WorldManager worldManager, DataManager dataManager, InventoryManager inventoryManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _inventoryManager = inventoryManager;
        }

        public void CreateLoadedCatInstancesInWorld()
        {
            foreach (var cat in _worldManager.WorldInstance.Cats)
            {
                new GameObject("Cat_" + cat.ItemID);
            }
        }

        /// <summary>
        /// True when an owned upgrade is for a cat in the cafe and the player can pay for it.
        /// </summary>
        public bool CatsAreAvailableForUpgrade()
        {
            long sc = _inventoryManager.GetCurrency(Currency.SC);
            return _worldManager.GetInventory().Upgrades.Select(_dataManager.CatUpgradeItemDB.GetByID)
                .Any(u => u != null && u.Cost <= sc && _worldManager.GetCatForItemID(u.CatID) != null);
        }

        public void OnCatUpgradeStatusChanged(bool upgradesAvailable)
        {
            UpgradeNotificationActive = upgradesAvailable;
        }
    }
}
