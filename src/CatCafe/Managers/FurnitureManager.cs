/*
 * The player's furniture: grants what their level unlocks, finds new unlocks and places the owned
 * pieces in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class FurnitureManager
    {
        /// <summary>
        /// Furniture unlocked at the player's level that they do not own yet.
        /// </summary>
        public List<string> NewFurniture { get; private set; } = new List<string>();
        public GameObject DraggingFurniture { get; set; }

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

        public void CheckForNewFurniture()
        {
            NewFurniture = Unlocked().Where(f => !_worldManager.WorldInstance.Furniture.Contains(f.ID)).Select(f => f.ID).ToList();
        }

        public void CreateLoadedFurnitureInstancesInWorld()
        {
            foreach (string id in _worldManager.WorldInstance.Furniture)
            {
                new GameObject("Furniture_" + id);
            }
        }

        /// <summary>
        /// Gives the furniture unlocked at the player's level (only the wall pieces when wallsOnly).
        /// </summary>
        public void GiveNewGameFurniture(bool wallsOnly = false)
        {
            foreach (var furniture in Unlocked().Where(f => !wallsOnly || f.IsWall))
            {
                if (!_worldManager.WorldInstance.Furniture.Contains(furniture.ID))
                {
                    _worldManager.WorldInstance.Furniture.Add(furniture.ID);
                }
            }

            Debug.Log("Furniture owned: " + _worldManager.WorldInstance.Furniture.Count);
        }

        public void ResetDraggingFurniture()
        {
            DraggingFurniture = null;
        }

        private IEnumerable<FurnitureItemData> Unlocked()
        {
            int level = _inventoryManager.GetPlayerLevel();
            return _dataManager.FurnitureDB.Items.Where(f => f.UnlockLevel <= level);
        }
    }
}
