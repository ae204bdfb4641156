/*
 * Analytics service stand-in: logs each event and keeps the list of what was sent.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class AnalyticsManager
    {
        public List<string> LoggedEvents { get; } = new List<string>();

        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(InventoryManager inventoryManager)
        {
            _inventoryManager = inventoryManager;
        }

        public void LogAnalytic(TrackedEvent trackedEvent)
        {
            Send(trackedEvent.ToString());
        }

        /// <summary>
        /// Sends the player's balance of each currency.
        /// </summary>
        public void UpdateAllCurrencies()
        {
            foreach (Currency currency in System.Enum.GetValues(typeof(Currency)))
            {
                Send(currency + "=" + _inventoryManager.GetCurrency(currency));
            }
        }

        private void Send(string analyticEvent)
        {
            LoggedEvents.Add(analyticEvent);
            Debug.Log("Analytics: " + analyticEvent);
        }
    }
}
