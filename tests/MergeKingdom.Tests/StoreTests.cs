using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services.Store;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Data;
using Entitas;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class StoreTests
{
    static UIDataContext Context
    {
        get { return UIDataContext.instance; }
    }

    static ListItemComponentBinding[] Items(string panel)
    {
        EngineHost.Step(0.2f);
        return TestGame.Service<GramGUI>().GetPanelView(panel).GetView("shopListComponentBindingRect").GetComponentsInChildren<ListItemComponentBinding>(false);
    }

    static void Buy(ListItemComponentBinding item)
    {
        item.GetComponentInChildren<Button>().onClick.Invoke();
    }

    [Fact]
    public void TheStoreFetchesPurchasesConsumesAndRestores()
    {
        TestGame.Start();
        StoreProvider store = TestGame.Service<StoreProvider>();
        StoreError? error = null;
        string order = null;
        List<string> restored = new List<string>();
        GoogleIAB.Prices["gems_small"] = "$0.99";

        store.FetchStoreItem(ok => Assert.True(ok));
        Assert.Equal("$0.99", store.GetStoreItemWithID("gems_small").priceText);
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => order = orderId);
        Assert.Equal(StoreError.STORE_ERROR, error);
        Assert.Null(order);

        GoogleIAB.ApproveNextPurchase();
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => order = orderId);
        Assert.NotNull(order);
        error = null;
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => { });
        Assert.Equal(StoreError.STORE_ERROR, error);

        GoogleIAB.ApproveNextPurchase();
        GoogleIAB.purchaseProduct("gems_chest");
        store.FetchStoreItem(ok => { }, restored.Add);
        Assert.Equal(new[] { "gems_chest" }, restored);
        restored.Clear();
        store.FetchStoreItem(ok => { }, restored.Add);
        Assert.Empty(restored);

        AndroidStoreAdapter unfetched = new AndroidStoreAdapter();
        unfetched.Awake();
        unfetched.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => { });
        Assert.Equal(StoreError.PRODUCTS_NOT_FETCHED, error);
    }

    [Fact]
    public void TheCurrencyShopListsPacksAndSellsGoldForGems()
    {
        TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        DataProvider data = TestGame.Service<DataProvider>();
        Click("top_bar", "openCurrencyShopSC");
        Click("currency_shop_panel", "close");
        ShopCurrencyPanelController.SlideToFirstType(StoreItemType.CoinPack);

        Click("top_bar", "openCurrencyShopSC");
        ListItemComponentBinding[] items = Items("currency_shop_panel");
        Assert.Equal(3, items.Length);
        Assert.Equal(250, Context.GetValue<int>("game.ui.currency_shop.items_list.2.amount"));
        EngineHost.Step(0.5f);
        Transform list = gui.GetPanelView("currency_shop_panel").GetView("shopListComponentBindingRect").transform;
        Assert.Equal(-15f - 125f - 125f, list.localPosition.x, 3);

        Buy(items[0]);
        Assert.Equal(20, data.GetPlayerData().hardCurrency);
        Buy(items[2]);
        Assert.Equal(350, data.GetSoftCurrency());
        Assert.Equal(10, data.GetPlayerData().hardCurrency);
        Assert.Equal("game", gui.CurrentState);

        data.GetPlayerData().hardCurrency = 0;
        data.GetPlayerData().packsPurchaseCount["gems_chest"] = 1;
        Click("top_bar", "openCurrencyShopSC");
        items = Items("currency_shop_panel");
        Assert.Equal(2, items.Length);
        EngineHost.Step(0.5f);
        Buy(items[1]);
        EngineHost.Step(0.5f);
        Assert.Equal(-15f, list.localPosition.x, 3);
        Assert.Equal(350, data.GetSoftCurrency());
    }

    [Fact]
    public void TheStarterPackMatchesDiscoveriesCountsDownAndGoesToBilling()
    {
        MainSceneStart game = TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        DataProvider data = TestGame.Service<DataProvider>();
        GoogleIAB.Prices["starter_pack"] = "$4.99";
        data.GetPlayerData().starterPackRemainingTime = 100f;

        EngineHost.Step(10f);
        Assert.True(Context.GetValue<bool>("game.ui.starter_pack.enabled"));
        Assert.Equal("1:30", Context.GetValue<string>("game.ui.starter_pack.time"));

        Click("top_bar", "open_starter_pack");
        Assert.Equal("starter_pack_0", gui.CurrentState);
        Assert.Equal("$4.99", Context.GetValue<string>("game.ui.starter_pack.price"));
        data.DiscoverItem("dragoon_hut_0");
        Click("top_bar", "open_starter_pack");
        Assert.Equal("starter_pack_1", gui.CurrentState);

        Click("starter_pack_1", "buy");
        Assert.False(data.GetPlayerData().starterPackPurchase);
        Assert.False(gui.IsPanelOpen("loading_transparent"));
        Assert.Equal("starter_pack_1", gui.CurrentState);
    }

    [Fact]
    public void TheItemShopSellsUnlocksAndRestocks()
    {
        MainSceneStart game = TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        DataProvider data = TestGame.Service<DataProvider>();
        data.GetPlayerData().timedShopRemainingTime = 0.05f;
        EngineHost.Step(0.1f);
        Assert.Equal(3, data.GetTimedShopSlotData().Count);
        Assert.Equal(3600f, data.GetTimedShopItemsRemainingTime());

        Click("top_bar", "shopButton");
        Assert.Equal(3, Items("shop_popup").Length);
        gui.GetPanelView("shop_popup").GetView<GramGUIToggleView>("itemGroupToggle").toggle.onValueChanged.Invoke(true);
        int trees = Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Count(e => e.gameObject.id == "tree_1");
        Buy(Items("shop_popup")[0]);
        Assert.Equal(80, data.GetSoftCurrency());
        Assert.Equal(25, data.GetPurchaseCostOfObjectId("tree_1"));
        Assert.Equal(trees + 1, Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Count(e => e.gameObject.id == "tree_1"));

        data.GetPlayerData().experience = 100;
        gui.GetPanelView("shop_popup").GetView<GramGUIToggleView>("chestGroupToggle").toggle.onValueChanged.Invoke(true);
        Assert.Equal("waitingForUnlock", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));
        Buy(Items("shop_popup")[0]);
        Assert.Equal("available", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));

        data.GetPlayerData().hardCurrency = 0;
        Buy(Items("shop_popup")[0]);
        Assert.Equal("currency_shop_popup", gui.CurrentState);

        ObjectFactory objects = TestGame.Service<ObjectFactory>();
        for (var cell = game.worldController.GetClosestEmptyCell(Vector3.zero); cell != null; cell = game.worldController.GetClosestEmptyCell(Vector3.zero))
        {
            objects.CreateGameEntity("treasury_1", cell);
        }
        Assert.Equal(data.GetSoftCurrency(), Context.GetValue<double>("game.ui.shop.available_sc"));
        Click("top_bar", "shopButton");
        gui.GetPanelView("shop_popup").GetView<GramGUIToggleView>("itemGroupToggle").toggle.onValueChanged.Invoke(true);
        Buy(Items("shop_popup")[0]);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "Land is full!");
    }
}
