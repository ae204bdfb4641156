/*
 * Tests in-app purchases through IAPManager and StorefrontManager against the platform store and
 * server, and separately through TestTalbefenIAPManager. Every game is started, so it holds the 10
 * HC start grant, and an HC of 10 after a purchase means nothing was granted. Each outcome is read
 * back from StorefrontManager.LastPurchaseError, which records the latest failure and stays null
 * after a success.
 */
using System;
using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using UPlatform;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>In-app purchases through IAPManager and the platform server, and the test store.</summary>
    public class PurchaseTests
    {
        [Fact]
        public void StartedGameOffersPricedPacksAndAnUnpaidPurchaseGrantsNothing()
        {
            using (var game = new TestGame().Start())
            {
                var iap = game.Get<IAPManager>();
                var store = game.Get<StorefrontManager>();
                Assert.True(iap.IsInitialised());
                // The small pack is priced at 0.99 USD, and an unknown product id throws
                // ArgumentOutOfRangeException.
                Assert.Equal(0.99m, iap.getLocalisedPrice("hc_pack_small"));
                Assert.Equal("USD", iap.getLocalisedCurrencyCode("hc_pack_small"));
                Assert.Equal("0.99 USD", iap.getLocalisedPriceString("hc_pack_small"));
                Assert.Throws<ArgumentOutOfRangeException>(() => iap.getLocalisedPriceString("unknown"));
                // The large pack is set to show as an Apple store promotion.
                Assert.Equal(AppleStorePromotionVisibility.Show, UnityPurchasing.Store.products.WithID("hc_pack_large").promotionVisibility);

                // The store declines the purchase after two frames and no HC is granted.
                store.Purchase("hc_pack_small");
                HostLoop.RunFrames(2);
                Assert.Equal(IAPErrors.PurchaseDeclined, store.LastPurchaseError);
                Assert.Equal(10, game.Get<InventoryManager>().GetCurrency(Currency.HC));

                // An unknown id fails at once with ProductUnavailable, with no frames run.
                store.Purchase("unknown");
                Assert.Equal(IAPErrors.ProductUnavailable, store.LastPurchaseError);

                // A promoted pack the player can buy goes on to the store, which declines it.
                store.OnPurchaseFailed("x", IAPErrors.UnknownError);
                UnityPurchasing.Store.PromotePurchase("hc_pack_medium");
                HostLoop.RunFrames(2);
                Assert.Equal(IAPErrors.PurchaseDeclined, store.LastPurchaseError);
            }
        }

        [Fact]
        public void ServerConfirmationThatFailsOrCannotBeReachedIsReportedAndClosed()
        {
            using (var game = new TestGame().Start())
            {
                var iap = game.Get<IAPManager>();
                var store = game.Get<StorefrontManager>();
                var product = UnityPurchasing.Store.products.WithID("hc_pack_small");
                product.transactionID = "t1";
                product.receipt = "{\"Store\":\"AppleAppStore\",\"Payload\":\"receipt-data\"}";

                // ProcessPurchase returns Pending while the server confirms. The fake server's
                // confirmation fails, which is reported as UnknownError.
                Assert.Equal(PurchaseProcessingResult.Pending, iap.ProcessPurchase(new PurchaseEventArgs(product)));
                HostLoop.RunFrames(2);
                Assert.Equal(IAPErrors.UnknownError, store.LastPurchaseError);

                // With the server stopped the confirmation cannot be delivered, giving
                // TransportError; neither attempt grants any HC.
                game.Server.Stop();
                iap.ProcessPurchase(new PurchaseEventArgs(product));
                HostLoop.RunFrames(2);
                Assert.Equal(IAPErrors.TransportError, store.LastPurchaseError);
                Assert.Equal(10, game.Get<InventoryManager>().GetCurrency(Currency.HC));
            }
        }

        [Fact]
        public void StoreFailuresAreMappedToStorefrontErrors()
        {
            using (var game = new TestGame().Start())
            {
                var iap = game.Get<IAPManager>();
                var store = game.Get<StorefrontManager>();
                var product = UnityPurchasing.Store.products.WithID("hc_pack_small");

                // UserCancelled and DuplicateTransaction map to their own storefront errors, while
                // SignatureInvalid falls back to UnknownError.
                iap.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                Assert.Equal(IAPErrors.PurchaseCancelled, store.LastPurchaseError);
                iap.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                Assert.Equal(IAPErrors.DuplicatePurchase, store.LastPurchaseError);
                iap.OnPurchaseFailed(product, PurchaseFailureReason.SignatureInvalid);
                Assert.Equal(IAPErrors.UnknownError, store.LastPurchaseError);
            }
        }

        [Fact]
        public void TestStoreCompletesKnownPacksAfterItsDelayAndRefusesOthers()
        {
            using (var game = new TestGame().Start())
            {
                var store = game.Get<StorefrontManager>();
                var testStore = new GameObject("TestStore").AddComponent<TestTalbefenIAPManager>();
                // With a 0.5 s delay, nothing has been granted by 0.3 s. By 0.6 s the pack's 100
                // HC brings the 10 to 110, and no error is recorded.
                testStore.Delay = 0.5f;

                testStore.InitialisePurchasing(store);
                // This store reports its own price string, not the platform store's 0.99 USD.
                Assert.Equal("$2.99", testStore.getLocalisedPriceString("hc_pack_small"));
                testStore.PurchaseProduct("hc_pack_small");
                HostLoop.RunSeconds(0.3f);
                Assert.Equal(10, game.Get<InventoryManager>().GetCurrency(Currency.HC));
                HostLoop.RunSeconds(0.3f);
                Assert.Equal(110, game.Get<InventoryManager>().GetCurrency(Currency.HC));
                Assert.Null(store.LastPurchaseError);

                // A pack this store does not know fails with ProductUnavailable once the delay has
                // passed.
                testStore.PurchaseProduct("gem_pack");
                HostLoop.RunSeconds(0.6f);
                Assert.Equal(IAPErrors.ProductUnavailable, store.LastPurchaseError);
            }
        }
    }
}
