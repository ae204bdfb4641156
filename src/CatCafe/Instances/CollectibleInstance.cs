/*
 * A reward waiting in the world to be collected (a finished cuddle session's hearts, coins).
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace CatCafe.Instances
{
    public class CollectibleInstance
    {
        public List<CustomerComponentInstance> CustomerComponents = new List<CustomerComponentInstance>();
        public string CatID;
        public string CustomerName;
        public float CurrencyAmount;
        public Currency Currency;
        [JsonIgnore]
        public MonoBehaviour Behaviour;
        public TimeSpan _timeTaken;
        public bool ShouldDisplayBonusRibbon;
    }
}
