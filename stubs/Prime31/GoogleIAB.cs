// Stand-in for the Prime31 Google Play billing plug-in. Not Prime31's code. Billing is reported
// supported and the products asked for are listed (with the price set in Prices, if any), but every
// purchase is answered as not paid: only a test's own call to ApproveNextPurchase lets the next one
// through. A paid product stays owned until it is consumed.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId { get; internal set; }

        public string price { get; internal set; }
    }

    public class GooglePurchase
    {
        public string productId { get; internal set; }

        public string orderId { get; internal set; }
    }

    /// <summary>The events the billing plug-in reports through.</summary>
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        /// <summary>The message and Google Play's response code (7: the item is already owned).</summary>
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void InventoryQueried(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, skus); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
        internal static void PurchaseFailed(string message, int code) { if (purchaseFailedEvent != null) purchaseFailedEvent(message, code); }
        internal static void ConsumeSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
        internal static void ConsumeFailed(string message) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(message); }
    }

    public class GoogleIAB
    {
        /// <summary>The store's price text of each product; a product not listed has none.</summary>
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        private static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
        private static readonly HashSet<string> paidOrders = new HashSet<string>();
        private static bool approveNext;
        private static int orders;

        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }

        /// <summary>Whether the order was paid for that product (what a receipt check tells the game's server).</summary>
        internal static bool IsPaidOrder(string productId, string orderId)
        {
            return orderId != null && paidOrders.Contains(productId + "/" + orderId);
        }

        public static void init(string publicKey)
        {
            GoogleIABManager.BillingSupported();
        }

        public static void unbindService()
        {
        }

        public static void queryInventory(string[] skus)
        {
            List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                string price;
                Prices.TryGetValue(sku, out price);
                found.Add(new GoogleSkuInfo { productId = sku, price = price ?? "" });
            }
            GoogleIABManager.InventoryQueried(new List<GooglePurchase>(owned.Values), found);
        }

        public static void purchaseProduct(string sku)
        {
            if (owned.ContainsKey(sku))
            {
                GoogleIABManager.PurchaseFailed("Item already owned", 7);
                return;
            }
            if (!approveNext)
            {
                GoogleIABManager.PurchaseFailed("Payment declined", 1);
                return;
            }
            approveNext = false;
            GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "GPA." + (++orders) };
            paidOrders.Add(sku + "/" + purchase.orderId);
            owned[sku] = purchase;
            GoogleIABManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase;
            if (owned.TryGetValue(sku, out purchase))
            {
                owned.Remove(sku);
                GoogleIABManager.ConsumeSucceeded(purchase);
            }
            else
            {
                GoogleIABManager.ConsumeFailed("Item not owned");
            }
        }
    }
}
