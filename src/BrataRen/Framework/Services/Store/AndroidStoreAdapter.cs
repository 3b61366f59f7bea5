/*
 * Connects Google Play in-app billing through Prime31 to the game's StoreProvider interface. Start
 * queues an Init request. When billing is supported, it moves on to FetchStoreItem, which queries
 * the store for the ids in storeItems, fills in matching items and finishes any purchases the
 * store returns. PurchaseStoreItemWithID refuses to run until products have been fetched, then
 * queues a Purchase whose outcome goes through FinishTransaction. FinishTransaction consumes
 * consumables and passes non-consumables straight through. Request callbacks end by calling
 * OnRequestComplete.
 */
using System;
using BrataRen.MergeKingdom.Data;
using UnityEngine;
using Prime31;

namespace BrataRen.Framework.Services.Store
{
	public class AndroidStoreAdapter : StoreProvider
	{
		// Put your key here
		public string GOOGLE_STOREKEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		public override event OnPurchaseProductHandler OnPurchaseProduct;

		public AndroidStoreAdapter() : base()
		{
		}

		#region StoreProvider inherited methods
		public override void Start()
		{
			Debug.Log("Will make init request");
			// The Init result sets canMakePurchase. Products are fetched only when billing is
			// supported, and the fetch gets null callbacks, so no caller hears its outcome.
			var init = new Init(GOOGLE_STOREKEY, (isBillingSupported) => {
				Debug.Log("Init completed. Is billing supported: " + isBillingSupported);
				canMakePurchase = isBillingSupported;

				// This is called before FetchStoreItem queues its own request with MakeRequest.
				OnRequestComplete();

				if (canMakePurchase)
				{
					Debug.Log("Will fetch products");
					FetchStoreItem(null, null);
				}
			});

			MakeRequest(init);
		}

		public override void Destroy()
		{
			// Releases the Google billing service binding.
			GoogleIAB.unbindService();
		}

		public override void PurchaseStoreItemWithID(string productID, Func<StoreItemData, bool> confirmCallback, Action<StoreError> failureCallback, Action<StoreItemData, string> onFinishedPurchase)
		{
			// Until products are fetched, the caller gets PRODUCTS_NOT_FETCHED and no request is
			// queued.
			if (!didFetchProducts) {
                Debug.Log("@@@ Cannot make purchase before fetching");
				if (failureCallback != null) {
					failureCallback(StoreError.PRODUCTS_NOT_FETCHED);
				}
				return;

			}
			var product = GetStoreItemWithID(productID);

			var purchase = new Purchase(product,
			    (result) =>
			    {
                    Debug.Log("@@@ Purchase success");
                    Debug.Log("@@@ Finishing transaction");
					// Consumables are consumed before the item is granted. purchaseData is stored
					// only after FinishTransaction succeeds. confirmCallback is invoked without a
					// null check and its bool result is ignored.
					FinishTransaction(product, result,
						(success, isConsumable) =>
						{
							if (success)
							{
                                Debug.Log("@@@ Transaction success");
								product.purchaseData = result;
								confirmCallback(product);

								if (onFinishedPurchase != null)
								{
									onFinishedPurchase(product, product.purchaseData.orderId);
								}
							} else {
                                Debug.Log("@@@ Transaction fail");
                                if (failureCallback != null) {
                                    failureCallback(StoreError.STORE_ERROR);
                                }
                            }
							OnRequestComplete();
						});
			    },
			    (error) =>
			    {
                    // On Google Play, a consumable reported as already owned has not been consumed
                    // yet. Consuming it here and then granting it recovers the purchase. No
                    // purchaseData is set in this branch, so onFinishedPurchase reads whatever the
                    // product already holds.
                    if( error == StoreError.ALREADY_OWNED && !product.isNonConsumable)
                    {
                        Debug.Log("@@@ Consumable product is already owned. Trying to consume it");
                        FinishTransaction(product, null,
                            (success, _) =>
                            { 
                                if (success)
                                {
                                    Debug.Log("@@@ Transaction success");
                                    confirmCallback(product);
                                    
                                    if (onFinishedPurchase != null)
                                    {
                                        onFinishedPurchase(product, product.purchaseData.orderId);
                                    }
                                } else {
                                    Debug.Log("@@@ Transaction fail");
                                    if (failureCallback != null) {
                                        failureCallback(StoreError.STORE_ERROR);
                                    }
                                }
                                OnRequestComplete();
                            }
                        );
                        return;
                    }

                    // A non-consumable that is already owned falls through to the generic failure
                    // path and keeps the ALREADY_OWNED error.
                    if( error == StoreError.ALREADY_OWNED )
                    {
                        Debug.Log("@@@ Already own product with id: " + product.id);
                    }
                    Debug.Log("@@@ Purchase failure");
					if (failureCallback != null)
					{
						failureCallback(error);
					}
						OnRequestComplete();
				});

            Debug.Log("@@@ Making the purchase: " + productID);
            MakeRequest(purchase);
        }

		// Will fetch all products and filter out anyting that's not in the game's store items
		public override void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCb)
		{
            Debug.Log("@@@ ATTEMPTING STORE FETCH");
			// Store products with no matching storeItems entry are logged and skipped. Matching
			// ones take their store data through PopulateFromStore.
			Action<GoogleSkuInfo[]> onSuccessfulFetch = (storeKitProducts) =>
			{
                Debug.Log("@@@ Query successfull! " + storeKitProducts.Length);
				foreach (var googleSkuInfo in storeKitProducts)
				{
					var product = GetStoreItemWithID(googleSkuInfo.productId);

					if (product != null)
					{
						product.PopulateFromStore(googleSkuInfo);
                        Debug.Log("@@@ Fetched product with id: " + product.id);
					} else {
                        Debug.Log("@@@ Product with id " + googleSkuInfo.productId +" was not found in game");
                    }
				}

				OnRequestComplete();

				if (callback != null) {
					callback(true);
				}
			};

			// Each owned purchase whose id matches a store item is passed to FinishTransaction.
			// restoreItemCb receives the id of every item that finishes successfully.
			Action<GooglePurchase[]> onRestoreInventory = (purchases) =>
			{
				foreach (var purchase in purchases)
				{
					Debug.Log("Restored product: " + purchase.productId);
					if (GetStoreItemWithID(purchase.productId) == null)
					{
						continue;
					}

					var restoredProduct = GetStoreItemWithID(purchase.productId);

					FinishTransaction(restoredProduct, purchase,
					    (success, isConsumable) =>
					    {
							// FinishTransaction passes true for this flag on its non-consumable
							// branch and false after a Consume.
							if (success && isConsumable) {
								Debug.Log("Restored product is consumable. Consume & track purchase");
								TrackPurchase(restoredProduct, purchase);
							}

							if (success) {
								Debug.Log("Product restored successfully");
								Debug.Log("Adding restored item: " + restoredProduct.id);

								if (restoreItemCb != null)
								{
									Debug.Log("Calling restore callback: " + restoredProduct.id);
									restoreItemCb(restoredProduct.id);
								}
							}
					});

				}
			};

			// Pending requests are dropped with ClearQueue before the caller gets false.
			Action onError = () =>
			{
				ClearQueue();

				OnRequestComplete();

				Debug.Log("Fail to fetch products");

				if (callback != null) {
					callback(false);
				}
			};

			Debug.Log("Making new fetch product request");
			// Only ids from storeItems are queried, in list order. For example, three items give a
			// three-element array.
			string[] storeItemIds = new string[storeItems.Count];
			for (int i = 0; i < storeItemIds.Length; i++) {
				storeItemIds[i] = storeItems[i].id;
			}
			MakeRequest(new QueryInventory(storeItemIds, onSuccessfulFetch, onRestoreInventory, onError));
        }

		/// <summary>
		/// Does nothing, and the callback is never invoked.
		/// </summary>
		public override void RestorePurchases(Action<bool, StoreItemData[]> callback)
		{
			Debug.LogWarning("[AndroidStoreAdapter] Warning: Restore purchases not available/necessary on Android. Ignoring.");
		}

		#endregion

		/// <summary>
		/// Non-consumables report (true, true) at once with no store call. Consumables run a
		/// Consume by product id and report (success, false). The transaction argument is not read.
		/// The Consume is run directly with Execute, not queued through MakeRequest.
		/// </summary>
		void FinishTransaction(StoreItemData product, GooglePurchase transaction, Action<bool, bool> callback)
		{
			if (product.isNonConsumable)
			{
				Debug.Log("Item is non-consumable");
				if (callback != null) callback(true, true);
				return;
			}

			var consume = new Consume(product.id, (success) =>
			{
                Debug.Log("Consume is finished");
				if (callback != null) callback(success, false);
			});

			consume.Execute();
		}

		/// <summary>
		/// An empty hook that subclasses can override. It is called only from the restore path.
		/// </summary>
		protected virtual void TrackPurchase(StoreItemData product, GooglePurchase transaction)
		{

		}
	}
}
