/*
 * Wraps four billing calls (setup, inventory query, purchase and consume) as request objects. Each
 * Execute subscribes a pair of handlers to the GoogleIABManager success and failure events, then
 * starts the matching GoogleIAB call. Whichever handler fires first removes both through its
 * class's static Done, then passes the result to the callbacks given to the constructor.
 * Subscribing before the call means that an answer raised during the call itself still reaches the
 * handlers.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeKingdom.Data;
using Prime31;

namespace BrataRen.Framework.Services.Store
{
    /// <summary>
    /// One call to Google Play billing; it listens to the billing events until its answer comes.
    /// </summary>
    public abstract class StoreRequest
    {
        public abstract void Execute();
    }

    public class Init : StoreRequest
    {
        private readonly string publicKey;
        private readonly Action<bool> onComplete;

        public Init(string publicKey, Action<bool> onComplete)
        {
            this.publicKey = publicKey;
            this.onComplete = onComplete;
        }

        public override void Execute()
        {
            // Both handlers start as null so that each lambda can capture itself and its partner;
            // C# does not let a lambda use its own variable inside that variable's initializer.
            Action supported = null;
            Action<string> notSupported = null;
            // Unsubscribing before the callback means at most one of the two handlers ever runs,
            // and a callback that starts a new request is not caught by these handlers.
            supported = () => { Done(supported, notSupported); onComplete(true); };
            // The error text is dropped, so the caller only learns false.
            notSupported = error => { Done(supported, notSupported); onComplete(false); };
            GoogleIABManager.billingSupportedEvent += supported;
            GoogleIABManager.billingNotSupportedEvent += notSupported;
            GoogleIAB.init(publicKey);
        }

        /// <summary>
        /// Removing the same delegate instances that were added is what detaches them; new lambdas
        /// with the same body would not match.
        /// </summary>
        private static void Done(Action supported, Action<string> notSupported)
        {
            GoogleIABManager.billingSupportedEvent -= supported;
            GoogleIABManager.billingNotSupportedEvent -= notSupported;
        }
    }

    public class QueryInventory : StoreRequest
    {
        private readonly string[] skus;
        private readonly Action<GoogleSkuInfo[]> onSuccess;
        private readonly Action<GooglePurchase[]> onRestore;
        private readonly Action onError;
        /// <summary>
        /// Set to true only when the query succeeds, before the callbacks run; it stays false after
        /// a failure or while the answer is pending.
        /// </summary>
        internal bool fetched;

        public QueryInventory(string[] skus, Action<GoogleSkuInfo[]> onSuccess, Action<GooglePurchase[]> onRestore, Action onError)
        {
            this.skus = skus;
            this.onSuccess = onSuccess;
            this.onRestore = onRestore;
            this.onError = onError;
        }

        /// <summary>
        /// Hands on the products' details, then the purchases still owned.
        /// </summary>
        public override void Execute()
        {
            Action<List<GooglePurchase>, List<GoogleSkuInfo>> succeeded = null;
            Action<string> failed = null;
            succeeded = (purchases, products) =>
            {
                Done(succeeded, failed);
                fetched = true;
                // Products go first, then the owned purchases; ToArray copies each list into a new
                // array.
                onSuccess(products.ToArray());
                onRestore(purchases.ToArray());
            };
            // The error text is not passed on, because onError takes no arguments.
            failed = error => { Done(succeeded, failed); onError(); };
            GoogleIABManager.queryInventorySucceededEvent += succeeded;
            GoogleIABManager.queryInventoryFailedEvent += failed;
            GoogleIAB.queryInventory(skus);
        }

        private static void Done(Action<List<GooglePurchase>, List<GoogleSkuInfo>> succeeded, Action<string> failed)
        {
            GoogleIABManager.queryInventorySucceededEvent -= succeeded;
            GoogleIABManager.queryInventoryFailedEvent -= failed;
        }
    }

    public class Purchase : StoreRequest
    {
        /// <summary>
        /// Failure response code that maps to StoreError.ALREADY_OWNED; every other code maps to
        /// STORE_ERROR.
        /// </summary>
        public const int ITEM_ALREADY_OWNED = 7;

        private readonly StoreItemData product;
        private readonly Action<GooglePurchase> onSuccess;
        private readonly Action<StoreError> onFailure;

        public Purchase(StoreItemData product, Action<GooglePurchase> onSuccess, Action<StoreError> onFailure)
        {
            this.product = product;
            this.onSuccess = onSuccess;
            this.onFailure = onFailure;
        }

        public override void Execute()
        {
            Action<GooglePurchase> succeeded = null;
            Action<string, int> failed = null;
            succeeded = purchase => { Done(succeeded, failed); onSuccess(purchase); };
            // For example, code 7 gives ALREADY_OWNED and code 3 gives STORE_ERROR; the error text
            // is not passed on.
            failed = (error, code) => { Done(succeeded, failed); onFailure(code == ITEM_ALREADY_OWNED ? StoreError.ALREADY_OWNED : StoreError.STORE_ERROR); };
            GoogleIABManager.purchaseSucceededEvent += succeeded;
            GoogleIABManager.purchaseFailedEvent += failed;
            // Starts the purchase with the product's id; no other part of the StoreItemData is
            // sent.
            GoogleIAB.purchaseProduct(product.id);
        }

        private static void Done(Action<GooglePurchase> succeeded, Action<string, int> failed)
        {
            GoogleIABManager.purchaseSucceededEvent -= succeeded;
            GoogleIABManager.purchaseFailedEvent -= failed;
        }
    }

    public class Consume : StoreRequest
    {
        private readonly string productId;
        private readonly Action<bool> onComplete;

        public Consume(string productId, Action<bool> onComplete)
        {
            this.productId = productId;
            this.onComplete = onComplete;
        }

        public override void Execute()
        {
            Action<GooglePurchase> succeeded = null;
            Action<string> failed = null;
            // The consumed purchase from the event is ignored, and the caller gets only true or
            // false.
            succeeded = purchase => { Done(succeeded, failed); onComplete(true); };
            failed = error => { Done(succeeded, failed); onComplete(false); };
            GoogleIABManager.consumePurchaseSucceededEvent += succeeded;
            GoogleIABManager.consumePurchaseFailedEvent += failed;
            GoogleIAB.consumeProduct(productId);
        }

        private static void Done(Action<GooglePurchase> succeeded, Action<string> failed)
        {
            GoogleIABManager.consumePurchaseSucceededEvent -= succeeded;
            GoogleIABManager.consumePurchaseFailedEvent -= failed;
        }
    }
}
