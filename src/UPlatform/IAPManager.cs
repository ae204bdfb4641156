/*
 * Runs in-app purchasing through Unity IAP on behalf of a game storefront. InitialisePurchasing
 * must come first. It registers the storefront's consumable, non-consumable and subscription SKUs
 * and starts asynchronous initialisation, after which OnInitialized stores the store controller
 * that purchases and price lookups need. Purchases start by SKU, and Unity IAP then calls either
 * ProcessPurchase, which sends the receipt to the game server and keeps the transaction pending
 * until the server replies, or OnPurchaseFailed, which maps the store's reason to an IAPErrors
 * code. Outcomes reach the game only through the storefront's callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using System.Collections.Generic;

using Object = UnityEngine.Object;

namespace UPlatform
{
    /// <summary>
    ///     IAPManager handles this platforms version of the IAP process 
    ///     (Sending purchases via the Server, confirming purchases, getting 
    ///     price of globulines, restoring purchases, etc.)
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {

        #region Static Fields
        /// <summary>
        /// Static, so every IAPManager instance shares the controller and it survives the creation
        /// of a new instance; IsInitialised also needs this instance's storefront.
        /// </summary>
        static IStoreController _storeController;
        #endregion

        #region Fields
        ITalbefenStorefront _storeFront;
        IPlatformServer _platformServer;
        /// <summary>
        /// Set only in OnInitialized; OnPromotedPurchase dereferences it.
        /// </summary>
        IAppleExtensions _appleExtensions;
        #endregion


        #region Start
        void Start()
        {
       }
        #endregion

        #region Interface
        /// <summary>
        ///     DEBUG TOOL method. Doesn't check with IAP on whether the purchase may proceed.
        ///     Simply performs a callback immediately granting the player the requested product.
        ///     Only use this method in development builds for testing purposes.
        ///     
        ///     Actual IAP purchasing should be done via the PurchaseProduct method.
        /// </summary>
        /// <param name="sku"></param>
        public void _debugGiveFreePurchase(string sku)
        {
            // Needs _storeFront, so InitialisePurchasing must have run first.
            _storeFront.OnPurchaseCompleted(sku);
        }
        #endregion

        #region Interface: IIAPManager
        public void InitialisePurchasing(
            ITalbefenStorefront sf,
            IPlatformServer svr
        )
        {
            // This stays false until OnInitialized has stored the controller, so a second call
            // before then builds and starts another initialisation.
            if (IsInitialised())
                return;

            _storeFront = sf;
            _platformServer = svr;

            // Create a builder, first passing in a suite of Unity provided stores.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Store-promoted purchases are held and passed to OnPromotedPurchase, which decides
            // whether they continue.
            builder.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(this.OnPromotedPurchase);

            // Add desired products
            AddProducts(builder, sf);

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void PurchaseProduct(string sku)
        {
            if (IsInitialised())
            {
                // A purchase needs both the store controller and a product the store marks
                // available; each failure is reported to the storefront synchronously with its own
                // error code.
                Product p = _storeController.products.WithID(sku);

                if (p != null && p.availableToPurchase)
                {
                    Debug.Log("Initiating purchase of " + sku + ".");

                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    _storeController.InitiatePurchase(sku);
                }
                else
                {
                    Debug.LogError("PurchaseProduct() FAIL: Product with sku " + sku + " not found or unavailable.");
                    _storeFront.OnPurchaseFailed(sku, IAPErrors.ProductUnavailable);
                }
            }
            else
            {
                Debug.LogError("PurchaseProduct() FAIL: Store not initialised at time of attempted purchase.");
                _storeFront.OnPurchaseFailed(sku, IAPErrors.StoreNotInitialised);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        ///     Called when Unity IAP is ready to make purchases.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="extensions"></param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            _storeController = controller;

            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            
            // Every product the store marks available is made visible in store promotions.
            foreach (var p in _storeController.products.all)
            {
                if (p.availableToPurchase)
                    _appleExtensions.SetStorePromotionVisibility(p, AppleStorePromotionVisibility.Show);
            }
        }
        /// <summary>
        /// Called when Unity IAP encounters an unrecoverable initialization error.
        /// </summary>
        /// <param name="error"></param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Every initialisation failure reason is reported as PurchasingUnavailable.
            _storeFront.OnInitialiseFailed(IAPErrors.PurchasingUnavailable);
        }
        /// <summary>
        ///     Get the price of the product in it's local currency as a decimal
        /// type.
        /// </summary>
        public decimal getLocalisedPrice(string sku)
        {
            // The price and currency lookups need OnInitialized to have run, and they throw
            // ArgumentOutOfRangeException for an SKU the controller does not know.
            Product product = _storeController.products.WithID(sku);
            if(product != null)
            {
                return product.metadata.localizedPrice;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "sku",
                    "No product with matching sku found. sku: " + sku
                );
            }
        }

        /// <summary>
        /// If the storefront lets the player buy this SKU, the held promotional purchases resume;
        /// otherwise only the storefront's blocked handler is called.
        /// </summary>
        public void OnPromotedPurchase(Product item)
        {
            // Check that the player is able to proceed with the purchase
            if(_storeFront.PlayerCanPurchase(item.definition.id))
                _appleExtensions.ContinuePromotionalPurchases();
            else
                _storeFront.OnPromotedPurchaseBlocked(item.definition.id);
        }
        /// <summary>
        ///     Get the localised currency code from the IAP e.g. "GBP" or "USD"
        /// </summary>
        public string getLocalisedCurrencyCode(string sku)
        {
            Product product = _storeController.products.WithID(sku);
            if (product != null)
            {
                return product.metadata.isoCurrencyCode;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "sku",
                    "No product with matching sku found. sku: " + sku
                );
            }
        }
        /// <summary>
        ///     Get the price of the IAP as a fully formed string e.g ("17.99 USD")
        /// </summary>
        public string getLocalisedPriceString(string sku)
        {
            Product product = _storeController.products.WithID(sku);
            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "sku",
                    "No product with matching sku found. sku: " + sku
                );
            }
        }

        public void RestorePurchases()
        {
        }

        /// <summary>
        ///     Process the purchase by sending the confirmation data to our confirmation
        /// endpoint on our server.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            IAPConfirmationData confirmationFields = _getConfirmationFields(args);

            // The server reply decides the outcome, and the SKU reported to the storefront comes
            // from that reply rather than from args.
            _platformServer.ConfirmIAP(confirmationFields, (r) =>
            {
                // Handle error if purchase couldn't be confirmed.
                if (r.HasErrors())
                {
                    IAPErrors reason = IAPErrors.UnknownError;
                    // A reply with a success status whose errors include code 43 becomes
                    // PurchasePending, other errors with a success status become UnknownError, and
                    // any non-success status becomes TransportError.
                    if(r.IsSuccessStatusCode)
                    {
                        if(r.errors.Contains(43))
                            reason = IAPErrors.PurchasePending;
                        else
                            reason = IAPErrors.UnknownError;
                    }
                    else
                    {
                        reason = IAPErrors.TransportError;
                    }
                    _storeFront.OnPurchaseFailed(r.sku, reason);
                }
                else
                {
                    // Confirm to the player they have purchased the item.
                    _storeFront.OnPurchaseCompleted(r.sku);
                }

                // Close the transaction
                _platformServer.CloseIAPTransaction(r.transactionId);

                //The below is required by some platforms, Apple's Store Kit for example.
                _storeController.ConfirmPendingPurchase(args.purchasedProduct);
            });
            // Returning Pending keeps the transaction open in Unity IAP. ConfirmPendingPurchase in
            // the server callback completes it on both the success and failure paths, after the
            // server-side transaction is closed.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The map is rebuilt on each call, and any reason not listed falls back to
            // UnknownError.
            Dictionary<PurchaseFailureReason, IAPErrors> map
                = new Dictionary<PurchaseFailureReason, IAPErrors>();

            map.Add(PurchaseFailureReason.DuplicateTransaction, IAPErrors.DuplicatePurchase);
            map.Add(PurchaseFailureReason.ExistingPurchasePending, IAPErrors.PurchasePending);
            map.Add(PurchaseFailureReason.PaymentDeclined, IAPErrors.PurchaseDeclined);
            map.Add(PurchaseFailureReason.ProductUnavailable, IAPErrors.ProductUnavailable);
            map.Add(PurchaseFailureReason.SignatureInvalid, IAPErrors.UnknownError);
            map.Add(PurchaseFailureReason.UserCancelled, IAPErrors.PurchaseCancelled);
            map.Add(PurchaseFailureReason.Unknown, IAPErrors.UnknownError);

            IAPErrors reason;
            if (!map.TryGetValue(failureReason, out reason))
                reason = IAPErrors.UnknownError;

            // Sometimes a user cancelling a purchase gets reported as "unknown"
            if(_platformServer.IsAmazon() && reason == IAPErrors.UnknownError)
            {
                // On Amazon this also turns SignatureInvalid, Unknown and any unmapped reason into
                // PurchaseCancelled, because all of them map to UnknownError.
                _storeFront.OnPurchaseFailed(product.definition.id, IAPErrors.PurchaseCancelled);
            }
            else
            {
                _storeFront.OnPurchaseFailed(product.definition.id, reason);
            }

        }

        public bool IsInitialised()
        {
            // Both must be set: the storefront by InitialisePurchasing and the static controller
            // by OnInitialized.
            return _storeFront != null &&
                _storeController != null;
        }

        #endregion

        #region Private Methods

        private void AddProducts(ConfigurationBuilder bldr, ITalbefenStorefront sf)
        {
            // A null SKU list for any type is skipped, so a storefront can leave a product type
            // out.
            AddProductsByType(bldr, sf.GetConsumableSkus(), ProductType.Consumable);
            AddProductsByType(bldr, sf.GetNonConsumableSkus(), ProductType.NonConsumable);
            AddProductsByType(bldr, sf.GetSubscriptionSkus(), ProductType.Subscription);
        }

        private void AddProductsByType(ConfigurationBuilder bldr, List<string> skus, ProductType type)
        {
            if (skus == null)
                return;

            foreach(string sku in skus)
            {
                bldr.AddProduct(sku, type);
            }
        }

        private IAPConfirmationData _getConfirmationFields(PurchaseEventArgs args)
        {
            IAPConfirmationData data = new IAPConfirmationData();

            // Every platform sends the transaction ID. receipt starts as the raw Unity receipt and
            // is replaced below on platforms that are neither Amazon nor Android.
            data.transactionId = args.purchasedProduct.transactionID;
            data.receipt = args.purchasedProduct.receipt;

            // For IOS, we just pass the whole bundle
            // IAP has already validated the JSON bundle so should decode without
            // errors
            if (_platformServer.IsAmazon())
            {
                data.amazon = true;
                data.android = false;
                data.sku = args.purchasedProduct.definition.id;
                data.unity_receipt = args.purchasedProduct.receipt;
            }
            else if (_platformServer.IsAndroid())
            {
                data.unity_receipt = args.purchasedProduct.receipt;
                data.sku = args.purchasedProduct.definition.id;
                data.amazon = false;
                data.android = true;
            }
            else
            {
                // A Unity receipt such as
                // {"Store":"AppleAppStore","TransactionID":"t1","Payload":"abc"} yields receipt
                // "abc". A receipt with no Payload key throws KeyNotFoundException, and sku stays
                // unset in this branch.
                var jsonDic = new Dictionary<string, string>();
                JsonConvert.PopulateObject(args.purchasedProduct.receipt, jsonDic);
                data.receipt = jsonDic["Payload"];
                data.amazon = data.android = false;
            }

            return data;
        }

        #endregion
    }
}
