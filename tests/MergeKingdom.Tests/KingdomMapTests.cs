/*
 * Plays the started game through its map: missions completed by healing land, level-ups and the
 * panels that follow them, cloud zones, spirits healing dead cells, drag highlights, container and
 * pedestal overlays, the selection popup and the dupe popup. Each test starts the game with
 * TestGame.Start and drives it through the statically imported TestGame input and frame helpers.
 * It then checks the grid, the game pool's entities, the UI data context and the open GUI panels.
 */
using System.Linq;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Rendering;
using Entitas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class KingdomMapTests
{
    /// <summary>
    /// Each test sets this from TestGame.Start and the cell helpers read it; a test that restarts
    /// the game reassigns it so the helpers look at the new grid.
    /// </summary>
    static MainSceneStart game;

    static bool Highlighted(int row, int column, string type)
    {
        // Reads whether the named child under the cell view's Highlights object is active.
        // Transform.Find returns null for a missing name, so an unknown type throws instead of
        // reading false.
        return game.gridRenderController.GetCellController(game.gridController.GetCell(row, column)).transform.Find("Highlights").Find(type).gameObject.activeSelf;
    }

    static float Tint(int row, int column)
    {
        // Returns the red channel of the occupant's sprite colour: the tests expect 0.5 on dead
        // land and 1 once the land is healed. The cell must have an occupant.
        return game.gridController.GetCell(row, column).GetOccupant().viewObject.GetComponent<SpriteRenderer>().color.r;
    }

    static UIDataContext Context
    {
        get { return UIDataContext.instance; }
    }

    static GramGUI Gui
    {
        get { return TestGame.Service<GramGUI>(); }
    }

    [Fact]
    public void HealingLandCompletesAMissionAndTheLevelUpRunsItsFollowUps()
    {
        game = TestGame.Start();
        Entity mission = Pools.sharedInstance.game.GetEntities(GameMatcher.Mission).Single();
        Assert.Equal("heal_land_3", mission.mission.id);
        Assert.False(Gui.GetPanelView("top_bar").GetView<GramGUIRectView>("selectionPopup").transform.parent.Find("castlePower").gameObject.activeSelf);
        Click("top_bar", "shopButton");
        Tab("shop_popup", "chestGroupToggle");
        // At level one the first chest in the shop is locked and its button cannot be pressed;
        // later in this test it becomes waitingForUnlock and then available.
        Assert.Equal("locked", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));
        Assert.False(Items("shop_popup")[0].GetComponentInChildren<Button>().interactable);
        Click("shop_popup", "close");

        ReachLevelTwo();
        Assert.Equal(100, TestGame.Service<DataProvider>().GetPlayerData().experience);
        Assert.Contains("heal_land_3", TestGame.Service<DataProvider>().GetPlayerData().completedMissions);
        Assert.True(Gui.GetPanelView("top_bar").transform.Find("castlePower").gameObject.activeSelf);
        Assert.Equal("2", Context.GetValue<string>("game.ui.levelup.level"));

        Click("levelup_popup", "close");
        Assert.False(Gui.IsPanelOpen("levelup_popup"));
        Assert.True(Gui.IsPanelOpen("kingdom_name"));
        // Confirming while the name field is still empty leaves the panel open. Only after a name
        // is typed does ok close the panel and write the name into player.json.
        Click("kingdom_name", "ok");
        Assert.True(Gui.IsPanelOpen("kingdom_name"));
        Gui.GetPanelView("kingdom_name").GetView<GramGUIRectView>("nameField").GetComponent<InputField>().text = "Avalon";
        Click("kingdom_name", "ok");
        Assert.False(Gui.IsPanelOpen("kingdom_name"));
        Assert.Contains("\"Avalon\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "player.json")));
        // After naming, the first level-up leads to the starter pack rather than the review
        // request, and the next mission, heal_land_5, replaces the completed one.
        Assert.Equal("starter_pack_0", Gui.CurrentState);
        Assert.False(Gui.IsPanelOpen("ask_for_review"));
        Assert.Equal("heal_land_5", Pools.sharedInstance.game.GetEntities(GameMatcher.Mission).Single().mission.id);

        Click("starter_pack_0", "close_1");
        Click("top_bar", "shopButton");
        Tab("shop_popup", "chestGroupToggle");
        Assert.Equal("waitingForUnlock", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));
        Buy(Items("shop_popup")[0]);
        Assert.Equal("available", Context.GetValue<string>("game.ui.shop.items_list.0.itemState"));
        Click("shop_popup", "close");

        // Five more revived cells complete the second mission; the next level-up asks for a review.
        foreach (var (row, column) in new[] { (1, 4), (1, 6), (2, 4), (2, 5) })
        {
            Entity spirit = BuySpirit();
            Drag(spirit.row, spirit.col, row, column);
            // Each drop gets frames to play out before the next spirit is bought; after the loop,
            // the level-up popup and then the review request are there to be closed.
            Frames(30, 0.1f);
        }
        Click("levelup_popup", "close");
        Click("ask_for_review", "close");
        Assert.False(Gui.IsPanelOpen("ask_for_review"));
    }

    [Fact]
    public void ReachedCloudZonesClearOneCloudAtATime()
    {
        game = TestGame.Start();
        // Starts the unlock_cloud tutorial, which ends when the unlock button is pressed further
        // down.
        TutorialSystem.Begin(new[] { "unlock_cloud" });
        Frames(1, 0.1f);
        Entity zoneOneAnchor = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Single(c => c.cloud.row == 6 && c.cloud.col == 1);
        Assert.Equal("2", zoneOneAnchor.transform.Find("cloudLevel").GetComponentInChildren<Text>().text);
        // Before level two, the zone one anchor shows its required level but has no unlock button.
        Assert.Null(zoneOneAnchor.transform.Find("cloudUnlockButton"));

        ReachLevelTwo();
        Frames(1, 0.1f);
        Entity zoneTwoAnchor = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Single(c => c.cloud.row == 6 && c.cloud.col == 5);
        Assert.Equal("3", zoneTwoAnchor.transform.Find("cloudLevel").GetComponentInChildren<Text>().text);
        Tap(3, 0);
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.item"));
        Tap(6, 1);
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.item"));

        Press(zoneOneAnchor.transform.Find("cloudUnlockButton").GetComponent<Button>());
        Assert.False(TutorialSystem.IsTutorialActive());
        Frames(3, 0.1f);
        int left = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Count(c => c.cloud.castleLevel == 1);
        // Clouds clear one at a time, so a few frames after the unlock some of zone one's castle
        // level 1 clouds are still present.
        Assert.InRange(left, 1, 6);
        Frames(20, 0.1f);
        Assert.Equal(0, Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Count(c => c.cloud.castleLevel == 1));
        // Once zone one has cleared, only the seven clouds that need a higher castle level are
        // left.
        Assert.Equal(7, Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Length);
    }

    [Fact]
    public void ASpiritDroppedOnDeadLandHealsItAndItsOccupant()
    {
        game = TestGame.Start();
        Assert.Equal(0.5f, Tint(0, 4));
        int chests = Count("chest_1");
        Entity spirit = BuySpirit();
        Cell bought = spirit.cell;
        Cell living = game.worldController.GetClosestEmptyCell(Vector3.zero);

        // Moves the pointer by hand instead of calling Drag so the highlights can be checked
        // mid-drag: it presses on the bought spirit, moves over a living empty cell, then moves
        // over the dead cell.
        EngineHost.SetPointer(Screen(bought.row, bought.column), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(living.row, living.column), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(living.row, living.column, "UnMergable"));
        EngineHost.SetPointer(Screen(0, 4), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(1, 4, "Heal"));
        Assert.True(Highlighted(4, 0, "Heal"));
        Assert.False(Highlighted(5, 1, "Heal"));
        Assert.False(Highlighted(4, 5, "Heal"));
        Assert.False(Highlighted(6, 0, "Heal"));
        Assert.False(Highlighted(7, 1, "Heal"));
        EngineHost.SetPointer(Screen(0, 4), false);
        Frames(1, 0.1f);
        Assert.False(Highlighted(1, 4, "Heal"));
        // Releasing clears the Heal highlights and removes the spirit from the cell it was bought
        // on.
        Assert.Null(bought.GetOccupant());

        Frames(30, 0.1f);
        Cell healed = game.gridController.GetCell(0, 4);
        Assert.False(healed.IsDead());
        Assert.True(healed.GetOccupant().isEntityIsHealed);
        Assert.Equal(1f, Tint(0, 4));
        Assert.Equal(chests + 1, Count("chest_1"));
        Assert.True(TestGame.Service<DataProvider>().HasDiscoveredItem("tree_2"));
        Assert.Equal(1, Pools.sharedInstance.game.GetEntities(GameMatcher.Mission)[0].mission.currentGoalCount);
        Assert.Equal(1f, game.gridController.GetCell(0, 5).deadHP);

        Tap(1, 4);
        Assert.True(game.gridRenderController.GetCellController(game.gridController.GetCell(1, 4)).transform.Find("HPBar").gameObject.activeSelf);

        // Wisps still flying to the tree when a spirit revives it: the tree gives one chest.
        game = TestGame.Start();
        chests = Count("chest_1");
        Entity first = BuySpirit();
        Entity second = BuySpirit();
        Drag(first.row, first.col, 1, 4);
        // Steps one frame at a time, at most 20, until the dead HP of (0, 4) is no longer 3, so
        // the second spirit lands on it while the first one's effect is under way.
        for (int frame = 0; frame < 20 && game.gridController.GetCell(0, 4).deadHP == 3f; frame++)
        {
            Frames(1, 0.1f);
        }
        Drag(second.row, second.col, 0, 4);
        Frames(30, 0.1f);
        Assert.False(game.gridController.GetCell(0, 4).IsDead());
        Assert.Equal(chests + 1, Count("chest_1"));
    }

    [Fact]
    public void DraggingAnObjectHighlightsWhereItWouldGo()
    {
        game = TestGame.Start();
        EngineHost.SetPointer(Screen(3, 0), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(3, 1), true);
        Frames(1, 0.1f);
        // The Drag highlight follows the pointer: the cell under it lights up and the start cell
        // does not.
        Assert.True(Highlighted(3, 1, "Drag"));
        Assert.False(Highlighted(3, 0, "Drag"));
        EngineHost.SetPointer(Screen(4, 1), true);
        Frames(1, 0.1f);
        // Cell (4, 1) is not a valid drop here, so it shows InvalidDrag and the previous cell's
        // Drag highlight turns off.
        Assert.True(Highlighted(4, 1, "InvalidDrag"));
        Assert.False(Highlighted(3, 1, "Drag"));
        EngineHost.SetPointer(Screen(4, 1), false);
        Frames(1, 0.1f);
        Assert.False(Highlighted(4, 1, "InvalidDrag"));
    }

    [Fact]
    public void AContainerShowsTheStateOfItsCount()
    {
        game = TestGame.Start();
        Entity barrel = OnMap("barrel");

        Assert.Equal(4, barrel.objectContainer.currObjectCount);
        // A count of 4 picks the half-full barrel prefab; the Clone suffix is the name Unity gives
        // an instantiated copy.
        Assert.Equal("barrel_half(Clone)", barrel.viewObject.name);
        Assert.Equal(game.worldController.GetWorldPosOfCell(barrel.cell), barrel.GetPosition());
    }

    [Fact]
    public void PedestalsAndQuestBuildingsShowTheirOverlays()
    {
        game = TestGame.Start();
        Entity pedestal = OnMap("hero_pedestal");
        Entity guild = OnMap("hero_quest_building");
        Frames(1, 0.1f);
        Assert.Equal("0/3", pedestal.transform.Find("heroPedestal").GetComponentInChildren<Text>().text);
        Assert.Equal("icons/knight_1", pedestal.transform.Find("heroPedestal").GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.NotNull(guild.transform.Find("heroQuestBuidlingIdle"));

        Tap(pedestal.row, pedestal.col);
        // Tapping the pedestal swaps its compact overlay for the expanded one, and opening the
        // guild's panel swaps it back.
        Assert.NotNull(pedestal.transform.Find("heroPedestalExpanded"));
        Assert.Null(pedestal.transform.Find("heroPedestal"));
        Tap(guild.row, guild.col);
        Assert.True(Gui.IsPanelOpen("hero_quest_panel_popup"));
        Assert.NotNull(pedestal.transform.Find("heroPedestal"));
        Click("hero_quest_panel_popup", "close");
        Assert.False(Gui.IsPanelOpen("hero_quest_panel_popup"));
    }

    [Fact]
    public void TheSelectionPopupSellsTrashesAndExplains()
    {
        game = TestGame.Start();
        DataProvider data = TestGame.Service<DataProvider>();
        // Cleared so that the sound assertions below only see sounds played during this test.
        AudioSource.played.Clear();

        Tap(3, 0);
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.item"));
        Assert.Equal("Sapling", Context.GetValue<string>("game.ui.selectionPopup.name"));
        Assert.Contains("audio/select_item", AudioSource.played);
        // The info button opens the journal details for the selected object's chain, and closing
        // them returns to the game state.
        Click("top_bar", "infoSelectionPopup");
        Assert.Equal("discovery_journal_object_details", Gui.CurrentState);
        Assert.Equal("trees", Context.GetValue<string>("game.ui.journal.chain"));
        Click("discovery_journal_object_details", "close");
        Assert.Equal("game", Gui.CurrentState);

        Click("top_bar", "sellSelectionPopup");
        Click("top_bar", "confirmSelectionPopup");
        // Selling the sapling needs both sell and confirm, after which the soft currency reads 105
        // and the cell is empty.
        Assert.Equal(105, data.GetSoftCurrency());
        Assert.Null(game.gridController.GetCell(3, 0).GetOccupant());
        Assert.False(Gui.GetPanelView("top_bar").transform.Find("selectionPopup").Find("item").gameObject.activeSelf);

        Tap(2, 3);
        // The object at (2, 3) has no info, so the info button is disabled, but the object can
        // still be trashed.
        Assert.False(Context.GetValue<bool>("game.ui.selectionPopup.info"));
        Assert.False(Gui.GetPanelView("top_bar").GetView<GramGUIButtonView>("infoSelectionPopup").button.interactable);
        Click("top_bar", "trashSelectionPopup");
        Assert.Null(game.gridController.GetCell(2, 3).GetOccupant());
        Assert.Contains("audio/trash_item", AudioSource.played);

        Click("top_bar", "openSelectionPopup");
        Frames(4, 0.1f);
        RectTransform popup = Gui.GetPanelView("top_bar").GetView("selectionPopup").GetComponent<RectTransform>();
        Assert.Equal(0f, popup.localPosition.y);
        Click("top_bar", "closeSelectionPopup");
        Frames(4, 0.1f);
        // The popup slides when it opens and closes; four frames are enough for it to reach y 0
        // when open and -180 when closed.
        Assert.Equal(-180f, popup.localPosition.y);
    }

    [Fact]
    public void TheDupePopupBuysTheDupeOrSendsToTheGemPacks()
    {
        game = TestGame.Start();
        Entity dupe = game.gridController.GetCell(1, 3).GetOccupant();
        int trees = Count("tree_2");

        Tap(1, 3);
        Assert.True(Gui.IsPanelOpen("dupe_popup"));
        Assert.Equal("Tree", Context.GetValue<string>("ui.popup.dupe.title"));
        Frames(9, 10f);
        // After these long frames the remaining time is expected to lie between 20 and 30. The
        // popup shows it both as formatted text and as a slider fraction of 120.
        Assert.InRange(dupe.timedAction.targetTime, 20f, 30f);
        Assert.Equal(MergeKingdomUtils.GetFormattedTime(dupe.timedAction.targetTime), Context.GetValue<string>("ui.popup.dupe.time.text"));
        Assert.Equal(dupe.timedAction.targetTime / 120f, Context.GetValue<float>("ui.popup.dupe.time.slider"));
        Click("dupe_popup", "buy");
        Assert.Equal(15, TestGame.Service<DataProvider>().GetPlayerData().hardCurrency);
        Assert.Equal(trees, Count("tree_2"));
        Assert.False(game.gridController.GetCell(1, 3).GetOccupant().hasDupe);
        Assert.False(Gui.IsPanelOpen("dupe_popup"));

        game = TestGame.Start();
        for (int i = 0; i < 2; i++)
        {
            Click("top_bar", "openCurrencyShopSC");
            // After two coin packs the hard currency is at 0, so the dupe can no longer be bought.
            Buy(CoinPack());
        }
        Assert.Equal(0, TestGame.Service<DataProvider>().GetPlayerData().hardCurrency);
        Tap(1, 3);
        Click("dupe_popup", "buy");
        Assert.Equal("currency_shop_popup", Gui.CurrentState);
        Frames(5, 0.1f);
        // With no hard currency, buy opens the currency shop and scrolls its list; the x offset is
        // compared to three decimal places.
        Assert.Equal(-15f, Gui.GetPanelView("currency_shop_panel").GetView("shopListComponentBindingRect").transform.localPosition.x, 3);

        Click("currency_shop_panel", "close");
        Tap(1, 3);
        // Left alone, the dupe runs out after these frames and is removed from its cell.
        Frames(13, 10f);
        Assert.Null(game.gridController.GetCell(1, 3).GetOccupant());
        Assert.False(Gui.IsPanelOpen("dupe_popup"));
    }

    /// <summary>
    /// The coin pack of the open currency shop.
    /// </summary>
    static BrataRen.Framework.DataBinding.UnityComponents.ListItemComponentBinding CoinPack()
    {
        // Single throws unless exactly one listed item has the id coins_small in the data context.
        return Items("currency_shop_panel").Single(i => Context.GetValue<string>(i.ContextPath + ".id") == "coins_small");
    }
}
