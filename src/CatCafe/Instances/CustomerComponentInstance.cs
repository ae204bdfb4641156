/*
 * A customer's body part, by part ID, and its mixes: each mix names a skeleton slot, the
 * attachment key in that slot, and the sprite loaded for it.
 */
namespace CatCafe.Instances
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    public class CustomerComponentInstance
    {
        public string PartID;
        public List<CustomerPartMixInstance> Mixes = new List<CustomerPartMixInstance>();
    }

    public class CustomerPartMixInstance
    {
        public string slot;
        public string key;

        [JsonIgnore]
        public Sprite sprite { get; private set; }

        public CustomerPartMixInstance(string slot, string key)
        {
            this.slot = slot;
            this.key = key;
        }

        public void SetSprite(Sprite sprite)
        {
            this.sprite = sprite;
        }
    }
}
