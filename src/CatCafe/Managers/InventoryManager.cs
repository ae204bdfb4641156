/*
 * The player's currencies, level (from hearts earned) and the cats their level has unlocked.
 */
using System.Linq;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class InventoryManager
    {
        private WorldManager _worldManager;
        private DataManager _dataManager;

        [Inject]
        private void Initialize(WorldManager worldManager, DataManager dataManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
        }

        public long GetCurrency(Currency currency)
        {
            long amount;
            return _worldManager.GetInventory().Currencies.TryGetValue(currency, out amount) ? amount : 0;
        }

        public void ModifyCurrency(Currency currency, long delta)
        {
            _worldManager.GetInventory().Currencies[currency] = GetCurrency(currency) + delta;
            Debug.LogFormat("{0} {1:+#;-#;0} -> {2}", currency, delta, GetCurrency(currency));
        }

        /// <summary>
        /// The number of levels whose heart threshold has been reached, at least 1.
        /// </summary>
        public int GetPlayerLevel()
        {
            long hearts = GetCurrency(Currency.Hearts);
            return System.Math.Max(1, _dataManager.MiscConfigData.LevelHearts.Count(h => h <= hearts));
        }

        /// <summary>
        /// Adds to the world each cat unlocked at or below the player's level that it lacks.
        /// </summary>
        public void CheckForUnlockedCats()
        {
            int level = GetPlayerLevel();

            foreach (var cat in _dataManager.CatsDB.Items.Where(c => c.UnlockLevel <= level))
            {
                if (_worldManager.GetCatForItemID(cat.ID) == null)
                {
                    _worldManager.WorldInstance.Cats.Add(new CatInstance { ItemID = cat.ID, Data = cat });
                    Debug.Log("Cat unlocked: " + cat.ID);
                }
            }
        }
    }
}
