/*
 * The world object of a collectible (hearts, coins): holds its CollectibleInstance and can show
 * the collected amount as a text over its sprite.
 */
namespace CatCafe.Behaviours
{
    using CatCafe.Instances;
    using UnityEngine;
    using UnityEngine.UI;

    public class CollectibleBehaviour : MonoBehaviour
    {
        public CollectibleInstance CollectibleInstance;

        public void PutAmountTextOverImage()
        {
            Text amountText = new GameObject("AmountText").AddComponent<Text>();
            amountText.transform.SetParent(this.transform, false);
            amountText.text = this.CollectibleInstance.CurrencyAmount.ToString();
        }
    }
}
