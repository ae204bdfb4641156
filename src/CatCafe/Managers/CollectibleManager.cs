/*
 * Collectibles in the world (hearts, coins): creates their objects, collects them into the
 * inventory, and keeps the customer notes on screen.
 */
using System.Collections.Generic;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI.Delivery;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class CollectibleManager
    {
        public List<CustomerNote> CustomerNotes { get; } = new List<CustomerNote>();

        private WorldManager _worldManager;
        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(WorldManager worldManager, InventoryManager inventoryManager)
        {
            _worldManager = worldManager;
            _inventoryManager = inventoryManager;
        }

        /// <summary>
        /// Creates a collectible at the position and adds it to the world; autoCollect collects it at once.
        /// </summary>
        public CollectibleBehaviour CreateCollectible(Currency currency, long amount, Vector3 position, bool autoCollect, bool fromUI)
        {
            var instance = new CollectibleInstance { Currency = currency, CurrencyAmount = amount };
            _worldManager.WorldInstance.Collectibles.Add(instance);
            CollectibleBehaviour behaviour = CreateObject(instance);
            behaviour.transform.position = position;

            if (autoCollect)
            {
                _inventoryManager.ModifyCurrency(currency, amount);
                _worldManager.RemoveCollectibleFromWorld(instance);
            }

            return behaviour;
        }

        /// <summary>
        /// Creates the objects of the collectibles loaded with the world.
        /// </summary>
        public void InitializeLoadedCollectibleInstances()
        {
            foreach (var instance in _worldManager.WorldInstance.Collectibles)
            {
                CreateObject(instance);
            }
        }

        private CollectibleBehaviour CreateObject(CollectibleInstance instance)
        {
            var collectible = new GameObject("Collectible");
            new GameObject("Sprite").AddComponent<SpriteRenderer>().transform.SetParent(collectible.transform, false);
            var particles = new GameObject("Particles");
            particles.AddComponent<ParticleSystem>();
            particles.AddComponent<ParticleSystemRenderer>();
            particles.transform.SetParent(collectible.transform, false);

            var behaviour = collectible.AddComponent<CollectibleBehaviour>();
            behaviour.CollectibleInstance = instance;
            instance.Behaviour = behaviour;
            return behaviour;
        }
    }
}
