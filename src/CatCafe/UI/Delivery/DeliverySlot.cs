/*
 * A slot of the delivery UI showing one of the free deliveries waiting to be opened (SlotIndex
 * into DeliveryManager.FreeDeliveries); collecting takes that delivery off the waiting list.
 */
namespace CatCafe.UI.Delivery
{
    using CatCafe.Managers;
    using UnityEngine;
    using Zenject;

    public class DeliverySlot : MonoBehaviour
    {
        public int SlotIndex;

        private DeliveryManager _deliveryManager;

        [Inject]
        private void Initialise(DeliveryManager deliveryManager)
        {
            this._deliveryManager = deliveryManager;
        }

        public void CollectDelivery()
        {
            this._deliveryManager.FreeDeliveries.RemoveAt(this.SlotIndex);
        }
    }
}
