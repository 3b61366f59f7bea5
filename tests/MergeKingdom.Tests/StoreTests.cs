/*
 * These tests drive the game through TestGame's helpers. Each test starts a fresh game, presses
 * buttons only on open panels and steps frames. It then checks the StoreProvider, the player's
 * saved data and the values bound in UIDataContext. The first test calls the store directly, with
 * GoogleIAB set up by the test to decide prices and approvals; the others buy through the shop
 * panels.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Data;
using Entitas;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class StoreTests
{
    /// <summary>
    /// Read anew on each access because TestGame.Start replaces UIDataContext.instance on every
    /// start, so a kept reference would show the previous game's values.
    /// </summary>
    static UIDataContext Context
    {
        get { return UIDataContext.instance; }
    }

    static GramGUI Gui
    {
        get { return TestGame.Service<GramGUI>(); }
    }

    static DataProvider Data
    {
        get { return TestGame.Service<DataProvider>(); }
    }

    /// <summary>
    /// Items steps two frames first. Single throws when no listed pack, or more than one, has the
    /// id, which fails the test.
    /// </summary>
    static ListItemComponentBinding Pack(string id)
    {
        return Items("currency_shop_panel").Single(i => Context.GetValue<string>(i.ContextPath + ".id") == id);
    }

    /// <summary>
    /// Five 0.1 s frames let the list's slide settle before its local x is read; the tests expect
    /// -15 or -15 - 125 - 125 = -265.
    /// </summary>
    static float CurrencyShopSlide()
    {
        Frames(5, 0.1f);
        return Gui.GetPanelView("currency_shop_panel").GetView("shopListComponentBindingRect").transform.localPosition.x;
    }

    [Fact]
    public void TheStoreFetchesPurchasesConsumesAndRestores()
    {
        TestGame.Start();
        StoreProvider store = TestGame.Service<StoreProvider>();
        StoreError? error = null;
        string order = null;
        List<string> restored = new List<string>();
        // Set before FetchStoreItem so the fetch reports it as the item's priceText.
        GoogleIAB.Prices["gems_small"] = "$0.99";
        Assert.Equal(EnumServiceStatus.STARTED, ServiceLocator.Instance.GetServiceStatus(typeof(StoreProvider)));
        Assert.True(ServiceLocator.Instance.IsServiceStarted(typeof(StoreProvider)));

        store.FetchStoreItem(ok => Assert.True(ok));
        Assert.Equal("$0.99", store.GetStoreItemWithID("gems_small").priceText);
        // With no approval queued, a purchase ends in STORE_ERROR and the success callback never
        // runs, so order stays null.
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => order = orderId);
        Assert.Equal(StoreError.STORE_ERROR, error);
        Assert.Null(order);

        // One approval covers one purchase: the next buy of the same item fails again.
        GoogleIAB.ApproveNextPurchase();
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => order = orderId);
        Assert.NotNull(order);
        error = null;
        store.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => { });
        Assert.Equal(StoreError.STORE_ERROR, error);

        // A purchase made on GoogleIAB outside the store reaches the restore callback on the next
        // fetch, and only once, as the second fetch shows.
        GoogleIAB.ApproveNextPurchase();
        GoogleIAB.purchaseProduct("gems_chest");
        store.FetchStoreItem(ok => { }, restored.Add);
        Assert.Equal(new[] { "gems_chest" }, restored);
        restored.Clear();
        store.FetchStoreItem(ok => { }, restored.Add);
        Assert.Empty(restored);

        // An adapter that is only awoken has fetched nothing, so it stays NOT_STARTED and refuses
        // purchases with PRODUCTS_NOT_FETCHED.
        AndroidStoreAdapter unfetched = new AndroidStoreAdapter();
        unfetched.Awake();
        Assert.Equal(EnumServiceStatus.NOT_STARTED, unfetched.Status);
        unfetched.PurchaseStoreItemWithID("gems_small", item => true, e => error = e, (item, orderId) => { });
        Assert.Equal(StoreError.PRODUCTS_NOT_FETCHED, error);
    }

    [Fact]
    public void TheCurrencyShopListsPacksAndSellsGoldForGems()
    {
        TestGame.Start();
        Click("top_bar", "openCurrencyShopSC");
        Assert.Equal(3, Items("currency_shop_panel").Length);
        Assert.Equal(250, Context.GetValue<int>("game.ui.currency_shop.items_list.2.amount"));

        // Buying this pack is expected to leave 350 gold and 10 gems and to return the UI to the
        // "game" state.
        Buy(Pack("coins_small"));
        Assert.Equal(350, Data.GetSoftCurrency());
        Assert.Equal(10, Data.GetPlayerData().hardCurrency);
        Assert.Equal("game", Gui.CurrentState);

        GoogleIAB.ApproveNextPurchase();
        Click("top_bar", "openCurrencyShop");
        // Buying gems_chest raises gems to 310, and a few frames later the pack leaves the list,
        // which drops from 3 items to 2.
        Buy(Pack("gems_chest"));
        Frames(5, 0.1f);
        Assert.Equal(310, Data.GetPlayerData().hardCurrency);
        Click("top_bar", "openCurrencyShopSC");
        Assert.Equal(2, Items("currency_shop_panel").Length);
        Assert.Null(Items("currency_shop_panel").FirstOrDefault(i => Context.GetValue<string>(i.ContextPath + ".id") == "gems_chest"));
        Click("currency_shop_panel", "close");

        // A restart brings a new player, so the earlier purchases no longer count.
        TestGame.Start();
        for (int i = 0; i < 2; i++)
        {
            Click("top_bar", "openCurrencyShopSC");
            Buy(Pack("coins_small"));
        }
        Click("top_bar", "openCurrencyShopSC");
        Buy(Pack("coins_small"));
        // After the third buy the list sits at -15 and gold reads 600.
        Assert.Equal(-15f, CurrencyShopSlide(), 3);
        Assert.Equal(600, Data.GetSoftCurrency());
    }

    [Fact]
    public void TheStarterPackMatchesDiscoveriesCountsDownAndGoesToBilling()
    {
        TestGame.Start();
        // Set before the popup opens so its bound price shows it.
        GoogleIAB.Prices["starter_pack"] = "$4.99";
        Assert.False(Gui.GetPanelView("top_bar").GetView<GramGUIButtonView>("open_starter_pack").gameObject.activeSelf);
        ReachLevelTwo();
        Click("levelup_popup", "close");
        Assert.Equal("starter_pack_0", Gui.CurrentState);
        Assert.Equal("$4.99", Context.GetValue<string>("game.ui.starter_pack.price"));
        Click("starter_pack_0", "close_1");

        // One 10 s frame must lower the bound countdown text by exactly 10 s.
        float left = Data.GetPlayerData().starterPackRemainingTime;
        Frames(1, 10f);
        Assert.True(Context.GetValue<bool>("game.ui.starter_pack.enabled"));
        Assert.Equal(MergeKingdomUtils.GetFormattedTime(left - 10f), Context.GetValue<string>("game.ui.starter_pack.time"));
        // Discovering dragoon_hut_0 by merging a spirit at (4, 2) is what makes the button open
        // starter_pack_1 instead of starter_pack_0.
        Entity spirit = BuySpirit();
        Drag(spirit.row, spirit.col, 4, 2);
        Frames(30, 0.1f);
        Assert.True(Data.HasDiscoveredItem("dragoon_hut_0"));
        Click("top_bar", "open_starter_pack");
        Assert.Equal("starter_pack_1", Gui.CurrentState);

        // No approval is queued, so the purchase is not recorded, the loading panel does not stay
        // open and the popup remains.
        Click("starter_pack_1", "buy");
        Assert.False(Data.GetPlayerData().starterPackPurchase);
        Assert.False(Gui.IsPanelOpen("loading_transparent"));
        Assert.Equal("starter_pack_1", Gui.CurrentState);
    }

    [Fact]
    public void TheItemShopSellsUnlocksAndRestocks()
    {
        TestGame.Start();
        Assert.Equal(3, Data.GetTimedShopSlotData().Count);
        Assert.InRange(Data.GetTimedShopItemsRemainingTime(), 3590f, 3600f);

        Click("top_bar", "shopButton");
        Assert.Equal(3, Items("shop_popup").Length);
        Assert.True(Gui.GetPanelView("shop_popup").transform.Find("timedShopTimer").gameObject.activeSelf);
        // Buying from slot 0 lowers its stock to 1. A one-hour frame then restocks every slot to 2
        // and restarts the timer.
        Buy(Items("shop_popup")[0]);
        Assert.Equal(1, Data.GetNumTimedObjectRemaining(0));
        Click("shop_popup", "close");
        Frames(1, 3600f);
        Assert.All(Data.GetTimedShopSlotData(), slot => Assert.Equal(2, slot.remaining));
        Assert.InRange(Data.GetTimedShopItemsRemainingTime(), 3590f, 3600f);

        Click("top_bar", "shopButton");
        Tab("shop_popup", "itemGroupToggle");
        Assert.False(Gui.GetPanelView("shop_popup").transform.Find("timedShopTimer").gameObject.activeSelf);
        Assert.True(Gui.GetPanelView("shop_popup").transform.Find("itemGroupToggle").Find("selected").gameObject.activeSelf);
        // The first item costs 20 gold, the next costs 25, and each buy adds one tree_1 to the
        // map.
        double gold = Data.GetSoftCurrency();
        int trees = Count("tree_1");
        Buy(Items("shop_popup")[0]);
        Assert.Equal(gold - 20, Data.GetSoftCurrency());
        Assert.Equal(25, Data.GetPurchaseCostOfObjectId("tree_1"));
        Assert.Equal(trees + 1, Count("tree_1"));

        // An item the player cannot afford is bound as cantAfford, drawn greyscale, and buying it
        // opens the currency shop slid to -265.
        Tab("shop_popup", "buildingGroupToggle");
        Assert.Equal("cantAfford", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));
        Assert.Equal("Material/Greyscale", Items("shop_popup")[0].transform.Find("image").GetComponent<Image>().material.name);
        Buy(Items("shop_popup")[0]);
        Assert.Equal("currency_shop_popup", Gui.CurrentState);
        Assert.Equal(-15f - 125f - 125f, CurrencyShopSlide(), 3);

        Click("currency_shop_panel", "close");
        Click("top_bar", "shopButton");
        Tab("shop_popup", "heroGroupToggle");
        // The hero costs 15 gems. A second buy without enough gems opens the currency shop at -15.
        int gems = Data.GetPlayerData().hardCurrency;
        Buy(Items("shop_popup")[0]);
        Assert.Equal(gems - 15, Data.GetPlayerData().hardCurrency);
        Buy(Items("shop_popup")[0]);
        Assert.Equal("currency_shop_popup", Gui.CurrentState);
        Assert.Equal(-15f, CurrencyShopSlide(), 3);

        // Once no empty cell is left, buying a sapling shows "Land is full!".
        TestGame.Start();
        FillTheLand();
        Click("top_bar", "shopButton");
        Tab("shop_popup", "itemGroupToggle");
        Buy(Items("shop_popup")[0]);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "Land is full!");
    }
}
