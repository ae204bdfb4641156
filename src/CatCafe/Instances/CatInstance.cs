/*
 * A cat the player has, by item ID; its data is looked up again after loading.
 */
using CatCafe.Data;
using Newtonsoft.Json;

namespace CatCafe.Instances
{
    public class CatInstance
    {
        public string ItemID;
        [JsonIgnore]
        public ItemData Data;
    }
}
