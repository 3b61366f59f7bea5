/*
 * Runs the shop popup. Five tab toggles each reload the item list for one category into
 * currShopItems through UIDataContext. A listener re-binds click handlers whenever the list
 * binding recreates its items. A click either unlocks an item waiting for unlock or, when the
 * world has an empty cell near the camera, charges gold or gems and spawns the item through
 * ActionController, opening the currency shop if the charge fails. Update counts down the timed
 * shop and, once time runs out, clears the timed items and reloads the timed tab if it is
 * selected. lastSelectedTab decides which category every reload and state update applies to.
 */
using System;
using UnityEngine;
using Entitas;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.Framework.Services;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services.Store;
using BrataRen.DungeonRaiders.Shopping;
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.UnityComponents;

namespace BrataRen.MergeKingdom.UI.Controller
{
    public class ShopPanelController : IGramGUIController
    {
        BrataRen.MergeKingdom.Data.DataProvider dataProvider;
        BrataRen.Framework.GUI.GramGUI gramGUI;
        GramGUIPanelView panelView;
        GameObject shopRoot;
        ObjectFactory objectFactory;
        WorldController worldController;
        BrataRen.Framework.IsoMath.IsoTransform isoTransform;
        BrataRen.MergeKingdom.Controllers.ActionController actionController;
        GameConfig gameConfig;
        CameraContainerController cameraContainerController;
        PersistenceManager persistenceManager;
        /// <summary>
        /// Starting on the timed tab means the first OnAppear loads and tracks the timed shop.
        /// </summary>
        private ShopItemCategory lastSelectedTab = ShopItemCategory.TIMED_ITEM;
        private float lastRemainTime = -1f;
        public ShopPanelController(WorldController worldController, ActionController actionController, CameraContainerController cameraContainerController, PersistenceManager persistenceManager)
        {

            this.worldController = worldController;
            this.actionController = actionController;
            this.cameraContainerController = cameraContainerController;
            this.persistenceManager = persistenceManager;

            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
            isoTransform = ServiceLocator.Instance.GetService<BrataRen.Framework.IsoMath.IsoTransform>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            gameConfig = dataProvider.GetGameConfig();

            panelView = gramGUI.GetPanelView("shop_popup");
            panelView.AssignController(this);

            panelView.GetView<GramGUIButtonView>("close").button.onClick.AddListener(OnPanelClose);
            // The wrapper passes track = true so a user switching to this tab sends an "enter"
            // event; ClearShopItems calls the handler with false to reload silently.
            panelView.GetView<GramGUIToggleView>("timedItemGroupToggle").toggle.onValueChanged.AddListener((bool value) => OnTimedItemGroupToggled(value, true));
            panelView.GetView<GramGUIToggleView>("itemGroupToggle").toggle.onValueChanged.AddListener(OnItemGroupToggled);
            panelView.GetView<GramGUIToggleView>("buildingGroupToggle").toggle.onValueChanged.AddListener(OnBuildingGroupToggled);
            panelView.GetView<GramGUIToggleView>("heroGroupToggle").toggle.onValueChanged.AddListener(OnHeroGroupToggled);
            panelView.GetView<GramGUIToggleView>("chestGroupToggle").toggle.onValueChanged.AddListener(OnChestGroupToggled);

            shopRoot = panelView.GetView("shopListComponentBindingRect").gameObject;
            UIDataContext.SetCurrShopTabState(lastSelectedTab);
            // List items are recreated whenever the binding rebuilds, so handlers are attached
            // here rather than once in the constructor. Each lambda captures its own shopElement,
            // so a click reports the row it came from.
            shopRoot.GetComponent<ListComponentBinding>().OnListItemsCreatedEvent += () =>
             {
                 var shopElements = shopRoot.GetComponentsInChildren<ListItemComponentBinding>();
                 foreach (var shopElement in shopElements)
                 {
                     var button = shopElement.gameObject.GetComponentInChildren<UnityEngine.UI.Button>();
                     // Removing old listeners first leaves exactly one click handler per button,
                     // even if the same button object survives a rebuild.
                     button.onClick.RemoveAllListeners();
                     button.onClick.AddListener(() => OnShopItemClicked(shopElement));
                 }
             };
            lastSelectedTab = ShopItemCategory.TIMED_ITEM;
        }

        /// <summary>
        /// Holds the items of the current tab only. The UIDataContext load and update calls return
        /// the list that replaces this reference, so every tab switch clears and rebuilds it.
        /// </summary>
        private List<ShopItemDataVO> currShopItems = new List<ShopItemDataVO>();

        //called when the Panel is open initially and every time the user switches tabs
        public void SetLastSelectedPanel(ShopItemCategory category)
        {
            lastSelectedTab = category;
            UIDataContext.SetCurrShopTabState(lastSelectedTab);
        }

        /// <summary>
        /// called when a shop item is clicked and also when the unlock button is clicked
        /// </summary>
        /// <param name="clickedItem"></param>
        private void OnShopItemClicked(ListItemComponentBinding clickedItem)
        {
            // the itemState variable is set along with the objectToSpawn and other variables in the UIDataContext.LoadAllShopItemsOfItemType(ShopItemCategory category) function 
            string id = UIDataContext.instance.GetValue<string>(clickedItem.ContextPath + ".id");
            // These values are written per row by UIDataContext when the tab is loaded, under the
            // row's ContextPath.
            string objectToSpawn = UIDataContext.instance.GetValue<string>(clickedItem.ContextPath + ".objectToSpawn");
            string itemState = UIDataContext.instance.GetValue<string>(clickedItem.ContextPath + ".itemState");
            int slotNum = UIDataContext.instance.GetValue<int>(clickedItem.ContextPath + ".slotNum");
            double purchaseCost = dataProvider.GetPurchaseCostOfObjectId(id);
            // Unlocking costs nothing. It marks the item unlocked, adds it to the current list
            // unless already present, plays its unlock effect at the centre of the clicked row in
            // world space, refreshes the row states and runs the unlock audio action.
            if (itemState == "waitingForUnlock")
            {
                dataProvider.SetHasUnlockedItemInShop(objectToSpawn);
                ShopItemDataVO shopItem = dataProvider.GetShopItemById(objectToSpawn);

                if (!currShopItems.Contains(shopItem))
                {
                    currShopItems.Add(shopItem);
                }
                RectTransform rect = clickedItem.gameObject.GetComponent<RectTransform>();
                objectFactory.CreateParticleFX(dataProvider.GetShopItemById(objectToSpawn).unlockEffect, rect.TransformPoint(rect.rect.center));

                UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);

                ShopItemDataVO shopItemData = dataProvider.GetShopItemById(objectToSpawn);
                actionController.HandleAction(shopItemData.onUnlockAudioAction, null, Vector3.zero, null, null, null);
            }
            else
            {
                ShopItemDataVO shopItem = dataProvider.GetShopItemById(id);
                // The nearest free cell to the camera is where a bought item will be placed; null
                // means the land is full.
                var emptyCell = worldController.GetClosestEmptyCell(cameraContainerController.activeController.Camera.transform.position);
                if (emptyCell != null)
                {
                    ShopItemDataVO shopItemData = dataProvider.GetShopItemById(id);
                    bool spendStatus = false;
                    string purchaseId = string.Empty;

                    // For gold, SpendGold both checks the balance and deducts it. For gems, the
                    // balance is checked with HasHC before SpendGem deducts. Any other currency
                    // type leaves spendStatus false, which opens the currency shop on the soft
                    // currency page.
                    if (shopItemData.currencyType.Equals(CurrencyType.GOLD))
                    {
                        spendStatus = dataProvider.SpendGold(purchaseCost);
                        purchaseId = "gold";
                    }
                    if (shopItemData.currencyType.Equals(CurrencyType.GEM))
                    {
                        spendStatus = dataProvider.HasHC(purchaseCost);
                        if (spendStatus)
                        {
                            dataProvider.SpendGem(purchaseCost);
                        }
                        purchaseId = "gem";
                    }

                    // timed shop tracking
                    if (spendStatus && shopItem.shopCategory == ShopItemCategory.TIMED_ITEM)
                    {
                        spendStatus = (dataProvider.GetNumTimedObjectRemaining(slotNum) > 0);
                        List<TimedShopSlotData> shopSlotData = dataProvider.GetTimedShopSlotData();
                        ObjectDataVO itemPurchased = dataProvider.GetObject(objectToSpawn);
                        // this kind of sucks, due to how the ui is set up, must use Ternaries. More code but this lets us track what will be in every slot at time of purchase
                        BrataRen.MergeKingdom.Tracker.GameTracker.TrackTimedShop("clicks",
                            shopSlotData.Count > 0 ? shopSlotData[0].shopItemId : string.Empty,
                            shopSlotData.Count > 1 ? shopSlotData[1].shopItemId : string.Empty,
                            shopSlotData.Count > 2 ? shopSlotData[2].shopItemId : string.Empty,
                            id,
                            itemPurchased != null ? itemPurchased.objectType.ToString() : string.Empty,
                            dataProvider.GetTimedShopItemsRemainingTime());
                    }

                    // Order matters here. The item is spawned and its buy audio plays at the
                    // cell's iso centre before a timed slot's remaining count is decremented.
                    if (spendStatus)
                    {
                        AwardPurchaseItem(shopItem, purchaseCost, emptyCell, purchaseId);
                        actionController.HandleAction(shopItemData.onBuyAudioAction, emptyCell, (Vector3)isoTransform.CartToIsoCenter(emptyCell.row, emptyCell.column), null, null, null);

                        if (shopItem.shopCategory == ShopItemCategory.TIMED_ITEM)
                        {
                            dataProvider.DeductTimedItemCount(slotNum);
                        }

                    }
                    else
                    {
                        // The currency shop opens on the gem page for gem items and on the soft
                        // currency page otherwise.
                        gramGUI.ChangeState("currency_shop_popup");
                        ShopCurrencyPanelController.SlideToFirstType(shopItemData.currencyType.Equals(CurrencyType.GEM) ? StoreItemType.CURRENCY_HARD : StoreItemType.CURRENCY_SOFT);
                    }
                }
                else
                {
                    // The "Land is full!" text is shown at the camera position minus the
                    // configured offset, with z set to 0 so it lies on the world plane.
                    Vector3 cameraPosition = cameraContainerController.activeController.Camera.transform.position;
                    cameraPosition = cameraPosition - new Vector3(gameConfig.landIsFullCameraOffset.x, gameConfig.landIsFullCameraOffset.y, 0f);
                    cameraPosition.z = 0f;
                    objectFactory.ShowFloatingTextInWorld("Land is full!", cameraPosition, 1f, Color.white, 80f, 100f, LeanTweenType.easeInOutQuad, "floatingText");
                }
            }

            // Both branches end by reloading the current tab, so prices, affordability and unlock
            // states reflect the spend or unlock that just happened.
            UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
            UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
        }

        public void Update()
        {
            // update timer 

            float remainingTime = dataProvider.GetTimedShopItemsRemainingTime();
            // Scaled delta time, so the timed shop countdown follows Time.timeScale.
            remainingTime -= Time.deltaTime;
            dataProvider.SetTimedShopItemsRemainingTime(remainingTime);

            // After expiry, the next frame subtracts from 0 again, so this clear runs on every
            // frame until a positive time is stored.
            if (remainingTime <= 0f)
            {
                ClearShopItems();
            }

            UIDataContext.instance.SetValue("ui.timed_shop.remainTime", MergeKingdomUtils.GetFormattedTime(remainingTime));
        }

        private void ClearShopItems()
        {
            // The time is stored as exactly 0 before the items are cleared, so the UI and tracking
            // read 0 rather than a negative value.
            dataProvider.SetTimedShopItemsRemainingTime(0f);
            dataProvider.ClearTimedShopItems();
            if (lastSelectedTab == ShopItemCategory.TIMED_ITEM)
            {
                // The timed tab is reloaded without tracking, because this reload is not a user
                // entering the tab.
                OnTimedItemGroupToggled(true, false);
            }
        }

        /// <summary>
        /// Spawns one objectToSpawn at the empty cell's iso centre through a PURCHASE_SHOP_ITEM
        /// action using the shop item's spawn effect. It then moves the camera toward the spawn
        /// point plus shopCameraScrollOffset, increments the item's purchase count and sends the
        /// tracking events. The caller has already deducted the currency.
        /// </summary>
        void AwardPurchaseItem(ShopItemDataVO shopItem, double costAmount, BrataRen.MergeKingdom.Controllers.Grid.Cell emptyCell, string purchaseId)
        {
            ObjectDataVO objectData = dataProvider.GetObject(shopItem.objectToSpawn);

            // spawn item in free spot
            ActionData actionData = new ActionData();
            actionData.type = ActionType.PURCHASE_SHOP_ITEM;
            actionData.resultFX = dataProvider.GetShopItemById(shopItem.id).spawnFXOnItem;
            actionData.resultCount = 1;
            actionData.resultId = shopItem.objectToSpawn;

            Vector2 spawnPosition = isoTransform.CartToIsoCenter(emptyCell.row, emptyCell.column);
            actionController.HandleAction(actionData, emptyCell, spawnPosition, null);

            Vector2 targetCameraPosition = spawnPosition + new Vector2(gameConfig.shopCameraScrollOffset.x, gameConfig.shopCameraScrollOffset.y);
            cameraContainerController.activeController.LookAtPosition = targetCameraPosition;

            dataProvider.AddObjectIdPurchaseCount(shopItem.id, 1);

            // Only chests with a positive HCunlockCost are tracked as premium chest purchases.
            if (objectData.objectType.Equals(GameObjectType.CHEST))
            {
                if (objectData.HCunlockCost > 0)
                {
                    BrataRen.MergeKingdom.Tracker.GameTracker.TrackChest(type: "premium", status: "purchased", itemId: objectData.id, action: "buy");
                }
            }

            string source = shopItem.shopCategory == ShopItemCategory.TIMED_ITEM ? "timed_shop" : "shop";
            // Example: buying a timed item with gold sends purchaseId "gold" with source
            // "timed_shop", together with the object's type, id and level.
            BrataRen.MergeKingdom.Tracker.EconomyTracker.TrackSpend(purchaseId, source, costAmount, objectData.objectType.ToString(), objectData.id, objectData.level);

            // timed shop tracking
            if (shopItem.shopCategory == ShopItemCategory.TIMED_ITEM)
            {
                List<TimedShopSlotData> shopSlotData = dataProvider.GetTimedShopSlotData();
                // this kind of sucks, due to how the ui is set up, must use Ternaries. More code but this lets us track what will be in every slot at time of purchase
                BrataRen.MergeKingdom.Tracker.GameTracker.TrackTimedShop("purchases",
                    shopSlotData.Count > 0 ? shopSlotData[0].shopItemId : string.Empty,
                    shopSlotData.Count > 1 ? shopSlotData[1].shopItemId : string.Empty,
                    shopSlotData.Count > 2 ? shopSlotData[2].shopItemId : string.Empty,
                    shopItem.id,
                    objectData != null ? objectData.objectType.ToString() : string.Empty,
                    dataProvider.GetTimedShopItemsRemainingTime());
            }

            // Save player data upon a castle piece purchase.
            if (objectData.objectType == GameObjectType.CASTLE_PIECE || objectData.objectType == GameObjectType.KNIGHT)
            {
                // Only castle pieces and knights trigger a server save of player data; other
                // purchases are not saved here.
                persistenceManager.SaveServerPlayerData();
            }
        }

        #region PanelView Events

        void OnPanelClose()
        {
            gramGUI.ChangeState("game");
        }
        #endregion

        void SetShopItemStateForAvailableSpace()
        {
            // When no empty cell is found, every item on the current tab is forced to
            // "cantAfford".
            var emptyCell = worldController.GetRandomEmptyCell(null);
            if (emptyCell == null)
            {
                //make all unavailable
                UIDataContext.ForceSetAllShopItemStates(lastSelectedTab, "cantAfford");
            }
        }

        void OnTimedItemGroupToggled(bool state, bool track = true)
        {
            // Only the toggle being switched on reloads; a false value is ignored. The steps run
            // in this order: clear the list, set the tab, load its items, publish the tab state,
            // then update the item states.
            if (state)
            {
                currShopItems.Clear();
                lastSelectedTab = ShopItemCategory.TIMED_ITEM;
                currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
                UIDataContext.SetCurrShopTabState(lastSelectedTab);
                currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
                
                if (track)
                {
                    List<TimedShopSlotData> shopSlotData = dataProvider.GetTimedShopSlotData();
                    BrataRen.MergeKingdom.Tracker.GameTracker.TrackTimedShop("enter",
                        shopSlotData.Count > 0 ? shopSlotData[0].shopItemId : string.Empty,
                        shopSlotData.Count > 1 ? shopSlotData[1].shopItemId : string.Empty,
                        shopSlotData.Count > 2 ? shopSlotData[2].shopItemId : string.Empty,
                        string.Empty,
                        string.Empty,
                        dataProvider.GetTimedShopItemsRemainingTime());
                }
            }
        }

        void OnItemGroupToggled(bool state)
        {
            if (state)
            {
                currShopItems.Clear();
                lastSelectedTab = ShopItemCategory.ITEM;
                currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
                UIDataContext.SetCurrShopTabState(lastSelectedTab);
                currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
            }
        }

        void OnBuildingGroupToggled(bool state)
        {
            if (state)
            {
                currShopItems.Clear();
                lastSelectedTab = ShopItemCategory.BUILDING;
                currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
                UIDataContext.SetCurrShopTabState(lastSelectedTab);
                currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
            }
        }

        void OnHeroGroupToggled(bool state)
        {
            if (state)
            {
                currShopItems.Clear();
                lastSelectedTab = ShopItemCategory.HERO;
                currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
                UIDataContext.SetCurrShopTabState(lastSelectedTab);
                currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
            }
        }

        void OnChestGroupToggled(bool state)
        {
            if (state)
            {
                currShopItems.Clear();
                lastSelectedTab = ShopItemCategory.CHEST;
                currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
                UIDataContext.SetCurrShopTabState(lastSelectedTab);
                currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
            }
        }

        public void OnRefresh()
        {
        }

        public void OnAppear()
        {
            // this refresh function is now being called every time the panel is switched to so that we don't have to save a list of shopItems for each tab screen

            currShopItems.Clear();
            // The current tab is reloaded each time the panel appears, so no per-tab item list has
            // to be kept between openings.
            currShopItems = UIDataContext.LoadAllShopItemsOfItemType(lastSelectedTab, currShopItems);
            currShopItems = UIDataContext.UpdateItemStatesForShopCategory(lastSelectedTab, currShopItems);
            // The timed shop "enter" event is sent on every appearance while the timed tab is
            // selected, and the clicked item and type fields are left empty.
            if (lastSelectedTab == ShopItemCategory.TIMED_ITEM)
            {
                List<TimedShopSlotData> shopSlotData = dataProvider.GetTimedShopSlotData();
                BrataRen.MergeKingdom.Tracker.GameTracker.TrackTimedShop("enter",
                    shopSlotData.Count > 0 ? shopSlotData[0].shopItemId : string.Empty,
                    shopSlotData.Count > 1 ? shopSlotData[1].shopItemId : string.Empty,
                    shopSlotData.Count > 2 ? shopSlotData[2].shopItemId : string.Empty,
                    string.Empty,
                    string.Empty,
                    dataProvider.GetTimedShopItemsRemainingTime());
            }
        }

        public void OnDisappear()
        {

        }


    }

}
