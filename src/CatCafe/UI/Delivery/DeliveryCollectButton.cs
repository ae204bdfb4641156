/*
 * Collects a finished delivery by forwarding the button tap to the DeliverySlot found above its
 * parent at Start.
 */
namespace CatCafe.UI.Delivery
{
    using UnityEngine;

    public class DeliveryCollectButton : MonoBehaviour
    {
        private DeliverySlot _deliverySlot;

        private void Start()
        {
            this._deliverySlot = this.transform.parent.GetComponentInParent<DeliverySlot>();
        }

        public void TapDeliveryCollectButton()
        {
            this._deliverySlot.CollectDelivery();
        }
    }
}
