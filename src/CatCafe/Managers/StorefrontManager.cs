/*
 * The game's storefront: the HC packs it sells, run through Unity IAP with the platform server. A
 * completed purchase grants the pack's HC; a failure is logged and kept as LastPurchaseError.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// HCPacks alone decides which SKUs exist, which are consumable and which can be bought. This
    /// object passes itself to IAPManager when purchasing is set up.
    /// </summary>
    public class StorefrontManager : ITalbefenStorefront
    {
        /// <summary>HC granted by each pack.</summary>
        private static readonly Dictionary<string, long> HCPacks = new Dictionary<string, long>
        {
            { "hc_pack_small", 100 },
            { "hc_pack_medium", 550 },
            { "hc_pack_large", 1200 }
        };

        private InventoryManager _inventoryManager;
        private IAPManager _iapManager;
        private IPlatformServer _platformServer;

        /// <summary>
        /// Null means no failure has been recorded. The failure handlers set it, and only a
        /// completed purchase of a known SKU clears it.
        /// </summary>
        public IAPErrors? LastPurchaseError { get; private set; }

        [Inject]
        private void Initialize(InventoryManager inventoryManager, IAPManager iapManager, IPlatformServer platformServer)
        {
            _inventoryManager = inventoryManager;
            _iapManager = iapManager;
            _platformServer = platformServer;
        }

        /// <summary>
        /// StartableManager.GameStarted calls this method, handing this object and the platform
        /// server to IAPManager.
        /// </summary>
        public void InitialisePurchasing()
        {
            _iapManager.InitialisePurchasing(this, _platformServer);
        }

        public void Purchase(string sku)
        {
            _iapManager.PurchaseProduct(sku);
        }

        public List<string> GetConsumableSkus()
        {
            // Every pack is a consumable. The keys are copied into a new list, so callers can
            // change it without touching the table.
            return new List<string>(HCPacks.Keys);
        }

        public List<string> GetNonConsumableSkus()
        {
            // Always a new, empty list, as is the subscription list below.
            return new List<string>();
        }

        public List<string> GetSubscriptionSkus()
        {
            return new List<string>();
        }

        public bool PlayerCanPurchase(string sku)
        {
            // Checks only that the SKU is in the table.
            return HCPacks.ContainsKey(sku);
        }

        public void OnPurchaseCompleted(string sku)
        {
            long hc;
            // An unknown SKU is logged, grants nothing and leaves LastPurchaseError unchanged.
            if (!HCPacks.TryGetValue(sku, out hc))
            {
                Debug.LogError("Purchase completed for unknown sku " + sku);
                return;
            }
            LastPurchaseError = null;
            // For example, "hc_pack_medium" adds 550 HC through ModifyCurrency.
            _inventoryManager.ModifyCurrency(Currency.HC, hc);
            Debug.Log("Purchased " + sku + ": +" + hc + " HC");
        }

        public void OnPurchaseFailed(string sku, IAPErrors error)
        {
            LastPurchaseError = error;
            Debug.LogWarning("Purchase of " + sku + " failed: " + error);
        }

        public void OnInitialiseFailed(IAPErrors error)
        {
            LastPurchaseError = error;
            Debug.LogWarning("Purchasing failed to initialise: " + error);
        }

        public void OnPromotedPurchaseBlocked(string sku)
        {
            // Only logs and leaves LastPurchaseError unchanged.
            Debug.Log("Promoted purchase of " + sku + " blocked");
        }
    }
}
