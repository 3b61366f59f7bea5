/*
 * Runs the currency shop panel. Initialize, which must be called after construction, wires the
 * buttons and reattaches click listeners whenever the list binding recreates its items. On
 * appearing, the panel fetches store items behind a loading overlay. FetchSuccess then writes the
 * visible items into indexed UIDataContext paths and, after a short delay, marks them fetched and
 * runs any deferred slide. Clicks either grant non-IAP packs directly or run the store purchase,
 * which counts, rewards and then verifies. Several fields are static so that the static
 * SlideToFirstType can use them, which means they hold the state of the last initialized instance.
 */
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Tutorial;
using BrataRen.DungeonRaiders.Shopping;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Controllers
{
    public class ShopCurrencyPanelController : IGramGUIController
    {
        private GramGUIPanelView panelView;
        private GramGUI gramGUI;
        /// <summary>
        /// Static so SlideToFirstType can reach it; it stays null until Initialize runs.
        /// </summary>
        private static GameObject shopRoot;
        private PurchaseVerifier purchaseVerifier;
        private static StoreProvider storeProvider = null;
        private DataProvider dataProvider;
        private Vector3 shopRootInitPos;
        private WorldController worldController;
        private ActionController actionController;
        private CameraContainerController cameraContainerController;
        /// <summary>
        /// A slide requested before items are fetched is stored here; only the most recent request
        /// is kept.
        /// </summary>
        private static StoreItemType? slideToType = null;
        /// <summary>
        /// True only from the delayed call after a successful fetch until the next OnDisappear.
        /// </summary>
        private static bool itemFetched = false;
        private IsoTransform isoTransform;
        private GameConfig gameConfig;

        /// <summary>
        /// The constructor only stores collaborators; services and panel wiring wait for
        /// Initialize.
        /// </summary>
        public ShopCurrencyPanelController(WorldController worldController, CameraContainerController cameraContainerController, ActionController actionController)
        {
            this.worldController = worldController;
            this.actionController = actionController;
            this.cameraContainerController = cameraContainerController;
        }

        public void Initialize()
        {
			storeProvider = ServiceLocator.Instance.GetService<StoreProvider>();
			gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gameConfig = dataProvider.GetGameConfig();

            panelView = gramGUI.GetPanelView("currency_shop_panel");
            panelView.AssignController(this);
            panelView.GetView<GramGUIButtonView>("close").AddListener(Close);
            isoTransform = ServiceLocator.Instance.GetService<IsoTransform>();
            shopRoot = panelView.GetView("shopListComponentBindingRect").gameObject;
            // The starting position is kept so OnDisappear can undo any slide.
            shopRootInitPos = shopRoot.transform.localPosition;
            // List items are recreated on each rebind, so listeners are attached again; clearing
            // first leaves each button with exactly this one listener.
            shopRoot.GetComponent<ListComponentBinding>().OnListItemsCreatedEvent += () =>
            {
                ListItemComponentBinding[] shopElements = shopRoot.GetComponentsInChildren<ListItemComponentBinding>();
                foreach (ListItemComponentBinding shopElement in shopElements)
                {
                    Button button = shopElement.gameObject.GetComponentInChildren<Button>();
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() =>
                    {
                        OnShopItemClicked(shopElement);
                    });
                }
            };

            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("openCurrencyShop").AddListener(() =>
            {
                OpenCurrenyShopPanel();
                // Items are not fetched yet when the panel opens, so this slide is stored in
                // slideToType and applied after the fetch.
                SlideToFirstType(StoreItemType.GemPack);
            });
            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("openCurrencyShopSC").AddListener(OpenCurrenyShopPanel);
            purchaseVerifier = new PurchaseVerifier();
        }

        private void OpenCurrenyShopPanel()
        {
            gramGUI.ChangeState("currency_shop_popup");
            EconomyTracker.TrackStoreFunnel("storeOpen", "null", "camp");
        }

        public void OnRefresh()
        {
            OnDisappear();
            OnAppear();
        }

        public void OnAppear()
        {
            // The overlay is closed in FetchSuccess whether or not the fetch succeeded.
            gramGUI.OpenPanelView("loading_transparent", true);
            storeProvider.FetchStoreItem(FetchSuccess);
        }

        public void OnDisappear()
        {
            // Resetting itemFetched makes slide requests made while the panel is hidden wait for
            // the next fetch.
            shopRoot.GetComponent<ListComponentBinding>().Clear();
            UIDataContext.instance.SetValue("game.ui.currency_shop.fetch_error", false);
            shopRoot.transform.localPosition = shopRootInitPos;
            itemFetched = false;
        }

        private void Close()
        {
            gramGUI.ChangeState("game");
            EconomyTracker.TrackStoreFunnel("cancel", "null", "shop");
        }

        private void FetchSuccess(bool success)
        {
            gramGUI.ClosePanelView("loading_transparent");

            if (success)
            {
                PlayerData playerData = dataProvider.GetData<PlayerData>("playerData");
                int index = 0;
                foreach (StoreItemData itemData in storeProvider.storeItems)
                {
                    // Hidden items are skipped, and a limited pack disappears once bought up to
                    // its limit: with limitedPurchaseAmount 1 and a count of 1, the test fails.
                    if (itemData.showInShop)
                    {
                        int count = playerData.packsPurchaseCount.ContainsKey(itemData.id) ? playerData.packsPurchaseCount[itemData.id] : 0;
                        if (!itemData.isLimited || count < itemData.limitedPurchaseAmount)
                        {
                            // index only counts items that are shown, so the paths run 0..n-1 with
                            // no gaps, matching the count passed to BuildCommaSeparatedList.
                            string elementID = "game.ui.currency_shop.items_list." + index + ".id";
                            string imagePath = "game.ui.currency_shop.items_list." + index + ".imagePath";
                            string title = "game.ui.currency_shop.items_list." + index + ".title";
                            string amount = "game.ui.currency_shop.items_list." + index + ".amount";
                            string price = "game.ui.currency_shop.items_list." + index + ".priceText";
                            string dealText = "game.ui.currency_shop.items_list." + index + ".dealText";
                            string amountIcon = "game.ui.currency_shop.items_list." + index + ".amountIcon";
                            string enableAmountIcon = "game.ui.currency_shop.items_list." + index + ".enableAmountIcon";
                            string priceIcon = "game.ui.currency_shop.items_list." + index + ".priceIcon";
                            string enablePriceIcon = "game.ui.currency_shop.items_list." + index + ".enablePriceIcon";
                            string enableDeal = "game.ui.currency_shop.items_list." + index + ".enableDeal";
                            string isLimited = "game.ui.currency_shop.items_list." + index + ".isLimited";
                            string limitAmount = "game.ui.currency_shop.items_list." + index + ".limitedPurchaseAmount";

                            if (!itemData.isIAP)
                            {
                                // The "##" format rounds the price to a whole number, so 12.6
                                // becomes "13".
                                itemData.priceText = itemData.price.ToString("##");
                            }

							// A coin pack's amount is a percentage of the maximum soft-currency
							// capacity: amount 25 with a capacity of 4000 shows 1000. Other types
							// show amount as it is. HandlePackReward uses the same formula.
							int realAmount = itemData.type.Equals(StoreItemType.CoinPack) ? (int)((itemData.amount / 100f) * dataProvider.GetMaxSoftCurrCapacity()) : itemData.amount;
                            UIDataContext.SetCurrencyItem(
                                elementID,
                                imagePath,
                                title,
                                price,
                                amount,
                                dealText,
                                amountIcon,
                                enableAmountIcon,
                                priceIcon,
                                enablePriceIcon,
                                enableDeal,
                                isLimited,
                                limitAmount,
                                itemData.id,
                                itemData.iconPath,
                                itemData.title,
                                itemData.priceText,
                                realAmount,
                                itemData.dealText,
                                itemData.amountIcon,
                                !string.IsNullOrEmpty(itemData.amountIcon),
                                itemData.priceIcon,
                                !string.IsNullOrEmpty(itemData.priceIcon),
                                !string.IsNullOrEmpty(itemData.dealText),
                                itemData.isLimited,
                                itemData.limitedPurchaseAmount
                                );
                            index++;
                        }
                    }
                }
                string itms = UIDataContext.BuildCommaSeparatedList("game.ui.currency_shop.items_list", index);
                UIDataContext.instance.SetValue("game.ui.currency_shop.items", itms);
                // Items are marked fetched, and a stored slide is run and cleared, only after this
                // 0.1 s delay.
                LeanTween.delayedCall(0.1f, () =>
                {
                    itemFetched = true;
                    if (slideToType != null)
                    {
                        SlideToFirstType((StoreItemType)slideToType);
                        slideToType = null;
                    }
                });
            }
            else
            {
                // On failure the list is emptied and the error flag is raised for the UI.
                shopRoot.GetComponent<ListComponentBinding>().Clear();
                UIDataContext.instance.SetValue("game.ui.currency_shop.fetch_error", true);
            }
        }

        private void OnShopItemClicked(ListItemComponentBinding shopElement)
        {
            gramGUI.OpenPanelView("loading_transparent", true);
            // The item's store id is read back from the UIDataContext path bound to this list
            // element.
            string id = UIDataContext.instance.GetValue<string>(shopElement.ContextPath + ".id");
            StoreItemData storeItemData = storeProvider.GetStoreItemWithID(id);

            EconomyTracker.TrackStoreFunnel("itemClicked", id, "shop");

            // Non-IAP items skip the store purchase and are rewarded at once, and their purchase
            // count is not increased.
            if (!storeItemData.isIAP)
            {
                gramGUI.ClosePanelView("loading_transparent");
                HandlePackReward(storeItemData, shopElement.transform.position);
                return;
            }

            // The purchase takes three callbacks: one returning true for the item, an error
            // handler that closes the overlay and logs, and a success handler with the transaction
            // id.
            storeProvider.PurchaseStoreItemWithID(id,
            (storeItem) => { return true; },
            (storeError) =>
            {
                EconomyTracker.TrackStoreFunnel("fail", id, "shop");
                gramGUI.ClosePanelView("loading_transparent");
                Debug.LogError("Could not purchase " + id + " " + storeError.ToString());
            },
            (storeItem, transactionId) =>
            {
                gramGUI.ClosePanelView("loading_transparent");
                // The reward is granted before verification; the verification result is only
                // tracked and logged.
                HandlePackReward(storeItem, shopElement.transform.position);

                PlayerData playerData = dataProvider.GetData<PlayerData>("playerData");
                // This count is what FetchSuccess compares with limitedPurchaseAmount.
                if (playerData.packsPurchaseCount.ContainsKey(storeItem.id))
                {
                    playerData.packsPurchaseCount[storeItem.id] += 1;
                }
                else
                {
                    playerData.packsPurchaseCount.Add(storeItem.id, 1);
                }

                if (storeItem.isLimited)
                {
                    // Refreshing rebuilds the list, so a limited pack that has reached its limit
                    // drops out.
                    OnRefresh();
                }

                purchaseVerifier.VerifyPurchase(storeItem, transactionId, (success) =>
                {
                    if (success)
                    {
                        EconomyTracker.TrackStoreFunnel("success", id, "shop");
                        Debug.Log("Transaction verified " + transactionId);
                    }
                    else
                    {
                        EconomyTracker.TrackStoreFunnel("cheater_success", id, "shop");
                        Debug.LogError("Could not verify the transaction " + transactionId);
                    }

                });
            });
        }

        /// <summary>
        /// Gem packs add amount in gems. Coin packs are paid with price in gems and give a share of
        /// the soft-currency capacity; if the player lacks the gems, the list slides to the gem
        /// packs instead. Other types grant nothing here.
        /// </summary>
        private void HandlePackReward(StoreItemData storeItem, Vector3 pos)
        {
            if (storeItem.type.Equals(StoreItemType.GemPack))
            {
                dataProvider.AddHardCurrency(storeItem.amount);
                EconomyTracker.TrackEarn("gem", "shop", storeItem.amount, "null", "null", -1);
            }
            else if (storeItem.type.Equals(StoreItemType.CoinPack))
            {
                if (dataProvider.HasHC(storeItem.price))
                {
                    ActionData actionData = new ActionData();
                    actionData.type = ActionType.COLLECT_SC_OVERFLOW;
                    // For example, amount 10 with a capacity of 5000 gives 500 coins, delivered
                    // through a COLLECT_SC_OVERFLOW action at the clicked item's position.
                    int resultCount = (int)((storeItem.amount / 100f) * dataProvider.GetMaxSoftCurrCapacity());
                    actionData.resultCount = resultCount;
                    actionController.HandleAction(actionData, null, pos);
                    EconomyTracker.TrackEarn("gold", "convert", resultCount, "null", "null", -1);
                    EconomyTracker.TrackSpend("gem", "convert", storeItem.price, storeItem.id, "null", -1);
                    dataProvider.SpendGem(storeItem.price);
                    // The shop closes only after a successful conversion.
                    Close();
                }
                else
                {
                    SlideToFirstType(StoreItemType.GemPack);
                }
            }
        }

        /// <summary>
        /// Walks the list children in order, starting the x offset at -15 and lowering it by each
        /// element's width minus 75 until the first item of the given type. With widths of 300, the
        /// third element slides to -15 - 225 - 225 = -465. When nothing matches, the list does not
        /// move. Before items are fetched, the request is stored instead.
        /// </summary>
        public static void SlideToFirstType(StoreItemType storeItemType)
        {
            if (itemFetched)
            {
                ListItemComponentBinding[] shopElements = shopRoot.GetComponentsInChildren<ListItemComponentBinding>();
                float currPosX = -15;
                foreach (ListItemComponentBinding shopElement in shopElements)
                {
                    string id = UIDataContext.instance.GetValue<string>(shopElement.ContextPath + ".id");
                    StoreItemData storeItemData = storeProvider.GetStoreItemWithID(id);

                    if (storeItemData.type.Equals(storeItemType))
                    {
                        LeanTween.cancel(shopRoot);
                        LeanTween.move(shopRoot.GetComponent<RectTransform>(), new Vector2(currPosX, 0), 0.4f);
                        break;
                    }

                    currPosX -= shopElement.GetComponent<RectTransform>().GetWidth() - 75;
                }
            }
            else
            {
                slideToType = storeItemType;
            }
        }
    }
}
