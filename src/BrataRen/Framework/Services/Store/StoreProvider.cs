using System;
using System.Collections.Generic;
using BrataRen.MergeKingdom.Data;

namespace BrataRen.Framework.Services.Store
{
    public enum StoreError
    {
        STORE_ERROR,
        PRODUCTS_NOT_FETCHED,
        ALREADY_OWNED
    }

    public delegate void OnPurchaseProductHandler(StoreItemData item);

    /// <summary>
    /// The in-app store: the game's store items (data/store_items) and a queue of store requests
    /// that run one at a time, each until it reports complete. The service has started once its
    /// products are fetched.
    /// </summary>
    public abstract class StoreProvider : AbstractService
    {
        public abstract event OnPurchaseProductHandler OnPurchaseProduct;

        public List<StoreItemData> storeItems;
        protected bool canMakePurchase;
        protected bool didFetchProducts;

        private readonly Queue<StoreRequest> requests = new Queue<StoreRequest>();
        private StoreRequest current;

        protected StoreProvider()
        {
        }

        public override void Awake()
        {
            storeItems = ServiceLocator.Instance.GetService<DataProvider>().GetData<StoreItemDataRoot>("store_items").root;
        }

        public StoreItemData GetStoreItemWithID(string productId)
        {
            return storeItems.Find(item => item.id == productId);
        }

        public abstract void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCb = null);

        public abstract void PurchaseStoreItemWithID(string productID, Func<StoreItemData, bool> confirmCallback, Action<StoreError> failureCallback, Action<StoreItemData, string> onFinishedPurchase);

        public void PurchaseStoreItemWithID<T>(string productID, Func<T, bool> confirmCallback, Action<StoreError> failureCallback, Action<T, string> onFinishedPurchase) where T : StoreItemData
        {
            PurchaseStoreItemWithID(productID, item => confirmCallback((T)item), failureCallback, (item, transactionId) => onFinishedPurchase((T)item, transactionId));
        }

        public abstract void RestorePurchases(Action<bool, StoreItemData[]> callback);

        /// <summary>
        /// Queues the request; it runs at once when no other is running.
        /// </summary>
        protected void MakeRequest(StoreRequest request)
        {
            requests.Enqueue(request);
            if (current == null)
            {
                RunNext();
            }
        }

        /// <summary>
        /// The running request is done: the next queued one runs.
        /// </summary>
        protected void OnRequestComplete()
        {
            QueryInventory query = current as QueryInventory;
            if (query != null && query.fetched)
            {
                didFetchProducts = true;
                Status = EnumServiceStatus.STARTED;
            }
            current = null;
            RunNext();
        }

        protected void ClearQueue()
        {
            requests.Clear();
        }

        private void RunNext()
        {
            if (current == null && requests.Count > 0)
            {
                current = requests.Dequeue();
                current.Execute();
            }
        }
    }
}
