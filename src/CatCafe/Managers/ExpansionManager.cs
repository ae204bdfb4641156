/*
 * The cafe's size: one area of AREA_SIZE, and one more for each EXPANSION_LEVELS levels.
 */
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class ExpansionManager
    {
        /// <summary>
        /// AREA_SIZE is both the width of each area and the fixed height of Bounds.
        /// </summary>
        private const int AREA_SIZE = 10;
        private const int EXPANSION_LEVELS = 10;

        public Vector2 Bounds { get; private set; }

        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(InventoryManager inventoryManager)
        {
            _inventoryManager = inventoryManager;
        }

        public void UpdateBoundsFromUnlockedAreas()
        {
            // Integer division sets the number of areas: levels 1 to 9 give 1 area, levels 10 to
            // 19 give 2, and level 25 gives 1 + 2 = 3, so Bounds becomes (30, 10).
            int areas = 1 + _inventoryManager.GetPlayerLevel() / EXPANSION_LEVELS;
            Bounds = new Vector2(AREA_SIZE * areas, AREA_SIZE);
        }
    }
}
