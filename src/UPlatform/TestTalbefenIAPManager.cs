/*
 * Simulates an in-app store for tests. InitialisePurchasing records the storefront and gathers its
 * consumable, non-consumable and subscription SKUs; PurchaseProduct then starts a coroutine that
 * waits Delay seconds and reports completion or a specific failure back to the storefront, chosen
 * by keywords inside the SKU text. Prices are a fixed string for any known SKU.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UPlatform
{
    public class TestTalbefenIAPManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds the coroutine waits before reporting each simulated purchase result.
        /// </summary>
        public float Delay = 1f;
        private bool isInited;
        private ITalbefenStorefront storeFront;
        private List<String> skus; 

        // Use this for initialization
        void Start ()
        {
        }
        /// <summary>
        /// Must run before getLocalisedPriceString, which reads skus directly; purchases made
        /// earlier report StoreNotInitialised.
        /// </summary>
        public void InitialisePurchasing(ITalbefenStorefront sf)
        {
            storeFront = sf;
            isInited = true;
            skus = sf.GetConsumableSkus();
            skus.AddRange(sf.GetNonConsumableSkus());
            skus.AddRange(sf.GetSubscriptionSkus());
        }

        public void PurchaseProduct(string sku)
        {
            StartCoroutine(DoDelayedPurchase(sku));
        }

        /// <summary>
        /// Returns the same price text for every known SKU and throws ArgumentOutOfRangeException
        /// for any other.
        /// </summary>
        public string getLocalisedPriceString(string sku)
        {
            if (skus.Contains(sku))
                return "$2.99";
            throw new System.ArgumentOutOfRangeException("sku", "No product with matching sku found. sku: "+ sku);
        }

        public bool IsInitialised()
        {
            return isInited;
        }
        IEnumerator DoDelayedPurchase(string sku)
        {
            yield return new WaitForSeconds(Delay);

            // A SKU containing "NotInitialised" reports StoreNotInitialised even on an initialised
            // store.
            if (IsInitialised() && !sku.Contains("NotInitialised"))
            {
                if (skus.Contains(sku))
                {
                    // Keywords are checked in this order and the first match wins:
                    // "x_Duplicate_Declined" reports PurchaseDeclined, since Declined is tested
                    // before Duplicate; a known SKU with no keyword completes.
                    if (sku.Contains("NoPurchasing"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchasingUnavailable);

                    }
                    else if (sku.Contains("PreviousPending"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchasePending);
                    }
                    else if (sku.Contains("InvalidReceipt"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.InvalidReceipt);
                    }
                    else if (sku.Contains("Cancelled"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchaseCancelled);
                    }
                    else if (sku.Contains("Declined"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchaseDeclined);
                    }
                    else if (sku.Contains("Duplicate"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.DuplicatePurchase);
                    }
                    else if (sku.Contains("Unknown"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.UnknownError);
                    }
                    else
                    {
                        storeFront.OnPurchaseCompleted(sku);
                    }
                }
                else
                {
                    // Reached for SKUs absent from all three lists gathered at initialisation.
                    storeFront.OnPurchaseFailed(sku, IAPErrors.ProductUnavailable);
                }
            }
            else
            {
                storeFront.OnPurchaseFailed(sku, IAPErrors.StoreNotInitialised);
            }
        }
    }
}
