/*
 * The contracts between IAPManager, the game's storefront and the platform server, and the
 * purchase error codes reported to the storefront.
 */
using System;
using System.Collections.Generic;

namespace UPlatform
{
    public enum IAPErrors
    {
        UnknownError,
        StoreNotInitialised,
        PurchasingUnavailable,
        ProductUnavailable,
        PurchasePending,
        PurchaseCancelled,
        PurchaseDeclined,
        DuplicatePurchase,
        InvalidReceipt,
        TransportError
    }

    /// <summary>The game's store: its SKUs, and what happens when a purchase ends.</summary>
    public interface ITalbefenStorefront
    {
        List<string> GetConsumableSkus();
        List<string> GetNonConsumableSkus();
        List<string> GetSubscriptionSkus();
        bool PlayerCanPurchase(string sku);
        void OnPurchaseCompleted(string sku);
        void OnPurchaseFailed(string sku, IAPErrors error);
        void OnInitialiseFailed(IAPErrors error);
        void OnPromotedPurchaseBlocked(string sku);
    }

    /// <summary>What IAPManager needs from the platform server.</summary>
    public interface IPlatformServer
    {
        bool IsAmazon();
        bool IsAndroid();
        void ConfirmIAP(IAPConfirmationData data, ConfirmIAPDelegate callback);
        void CloseIAPTransaction(string transactionId);
    }

    /// <summary>The receipt fields sent to the server's purchase confirmation.</summary>
    [Serializable]
    public class IAPConfirmationData
    {
        public string transactionId;
        public string receipt;
        public string unity_receipt;
        public string sku;
        public bool amazon;
        public bool android;
    }
}
