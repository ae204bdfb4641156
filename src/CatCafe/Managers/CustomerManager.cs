/*
 * The customers in the cafe: places the customers of the loaded collectibles in the scene, fills
 * the waiting area and says whether new customers may arrive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class CustomerManager
    {
        /// <summary>
        /// Whether new customers may arrive; set once startup has finished.
        /// </summary>
        public bool CheckForCustomerArrival { get; set; }

        public bool WaitingCustomersInView { get; private set; }

        public List<GameObject> Customers { get; } = new List<GameObject>();

        private WorldManager _worldManager;

        [Inject]
        private void Initialize(WorldManager worldManager)
        {
            _worldManager = worldManager;
        }

        public IEnumerator CreateLoadedCustomerInstancesInWorld()
        {
            foreach (var collectible in _worldManager.WorldInstance.Collectibles)
            {
                Customers.Add(new GameObject("Customer_" + collectible.CustomerName));
                yield return null;
            }
        }

        public void CheckAllCustomersShouldBeInGame(bool firstEntry)
        {
            foreach (var customer in Customers)
            {
                customer.SetActive(true);
            }
        }

        public void SetWaitingCustomerPosition(bool inView)
        {
            WaitingCustomersInView = inView;
        }

        public IEnumerator PopulateWaitingArea(bool instant)
        {
            CheckAllCustomersShouldBeInGame(false);
            yield return null;
        }
    }
}
