/*
 * The shop's daily offers: items picked from the game data, replaced once the day they were
 * picked has passed.
 */
using System.Linq;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class ShopManager
    {
        private readonly System.Random _random = new System.Random();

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

        /// <summary>
        /// True when the offers were picked before today, or never.
        /// </summary>
        public bool CheckShopDailyReset()
        {
            return _worldManager.WorldInstance.ShopDate.Date < _timeManager.GetTime().Date;
        }

        /// <summary>
        /// Picks the day's offers among the items unlocked at the player's level.
        /// </summary>
        public void GetNewItems()
        {
            int level = _inventoryManager.GetPlayerLevel();
            int count = _dataManager.MiscConfigData.DailyShopItemCount;
            _worldManager.WorldInstance.ShopItems = _dataManager.ShopItemsDB.Items.Where(i => i.UnlockLevel <= level).OrderBy(i => _random.Next()).Take(count).Select(i => i.ID).ToList();
            _worldManager.WorldInstance.ShopDate = _timeManager.GetTime();
            Debug.Log("New shop items: " + string.Join(", ", _worldManager.WorldInstance.ShopItems));
        }
    }
}
