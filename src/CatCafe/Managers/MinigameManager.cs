/*
 * Minigames: their states, open from MINIGAME_LEVEL.
 */
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class MinigameManager
    {
        private const int MINIGAME_LEVEL = 5;

        public bool MinigamesReady { get; private set; }
        public bool PlayerEligible { get; private set; }

        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(InventoryManager inventoryManager)
        {
            _inventoryManager = inventoryManager;
        }

        public void InitializeMinigameStates()
        {
            // The flag is set unconditionally and is never cleared in this class.
            MinigamesReady = true;
        }

        public void CheckIfPlayerEligibleForMinigames()
        {
            // The level is read fresh on each call, so eligibility only changes when this runs
            // again. Level 4 gives false and level 5 gives true.
            PlayerEligible = _inventoryManager.GetPlayerLevel() >= MINIGAME_LEVEL;
            Debug.Log("Minigames open: " + PlayerEligible);
        }
    }
}
