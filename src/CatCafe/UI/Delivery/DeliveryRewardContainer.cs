/*
 * Shows the reward cards of a delivery. The fast-forward button asks it to skip the current card's
 * reveal (FastForwardCard) and tilts the card by how far the pointer is dragged (HandleDrag; zero
 * on release).
 */
namespace CatCafe.UI.Delivery
{
    using UnityEngine;

    public class DeliveryRewardContainer : MonoBehaviour
    {
        public bool FastForwardCard;

        public float CardAngle { get; private set; }

        public void HandleDrag(float angle)
        {
            this.CardAngle = angle;
        }
    }
}
