using System.Linq;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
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
    static MainSceneStart game;

    static Vector3 Screen(int row, int column)
    {
        Vector3 world = TestGame.Service<IsoTransform>().CartToIsoCenter(row, column);
        Vector3 camera = Camera.main.transform.position;
        return new Vector3((world.x - camera.x) * Camera.PIXELS_PER_UNIT, (world.y - camera.y) * Camera.PIXELS_PER_UNIT, 0f);
    }

    static void Tap(int row, int column)
    {
        EngineHost.SetPointer(Screen(row, column), true);
        EngineHost.Step(0.05f);
        EngineHost.SetPointer(Screen(row, column), false);
        EngineHost.Step(0.05f);
    }

    static Entity Place(string objectId, int row, int column)
    {
        return TestGame.Service<ObjectFactory>().CreateGameEntity(objectId, game.gridController.GetCell(row, column));
    }

    static bool Highlighted(int row, int column, string type)
    {
        return game.gridRenderController.GetCellController(game.gridController.GetCell(row, column)).transform.Find("Highlights").Find(type).gameObject.activeSelf;
    }

    static int Count(string objectId)
    {
        return Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Count(e => e.gameObject.id == objectId);
    }

    static UIDataContext Context
    {
        get { return UIDataContext.instance; }
    }

    [Fact]
    public void ReachedCloudZonesClearOneCloudAtATime()
    {
        game = TestGame.Start();
        TutorialSystem.Begin(new[] { "unlock_cloud" });
        Frames(1, 0.1f);
        Entity zoneOneAnchor = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Single(c => c.cloud.row == 6 && c.cloud.col == 1);
        Assert.Equal("2", zoneOneAnchor.transform.Find("cloudLevel").GetComponentInChildren<Text>().text);

        TestGame.Service<DataProvider>().GetPlayerData().experience = 100;
        Frames(1, 0.1f);
        Entity zoneTwoAnchor = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Single(c => c.cloud.row == 6 && c.cloud.col == 5);
        Assert.Equal("3", zoneTwoAnchor.transform.Find("cloudLevel").GetComponentInChildren<Text>().text);
        Context.SetValue("game.ui.selectionPopup.item", false);
        Tap(6, 1);
        Assert.False(Context.GetValue<bool>("game.ui.selectionPopup.item"));

        zoneOneAnchor.transform.Find("cloudUnlockButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(TutorialSystem.IsTutorialActive());
        Frames(3, 0.1f);
        int left = Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Count(c => c.cloud.castleLevel == 1);
        Assert.InRange(left, 1, 6);
        Frames(20, 0.1f);
        Assert.Equal(0, Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Count(c => c.cloud.castleLevel == 1));
        Assert.Equal(7, Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud).Length);
    }

    [Fact]
    public void ASpiritDroppedOnDeadLandHealsItAndItsOccupant()
    {
        game = TestGame.Start();
        DataProvider data = TestGame.Service<DataProvider>();
        game.missionController.TryAddMission();
        Place("phoenix_spirit_1", 0, 2);
        int chests = Count("chest_1");

        EngineHost.SetPointer(Screen(0, 2), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(0, 4), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(1, 4, "Heal"));
        Assert.True(Highlighted(4, 0, "Heal"));
        Assert.False(Highlighted(5, 1, "Heal"));
        EngineHost.SetPointer(Screen(0, 4), false);
        Frames(1, 0.1f);
        Assert.False(Highlighted(1, 4, "Heal"));
        Assert.Null(game.gridController.GetCell(0, 2).GetOccupant());

        Frames(30, 0.1f);
        Cell healed = game.gridController.GetCell(0, 4);
        Assert.False(healed.IsDead());
        Assert.True(healed.GetOccupant().isEntityIsHealed);
        Assert.Equal(chests + 1, Count("chest_1"));
        Assert.True(data.HasDiscoveredItem("tree_2"));
        Assert.Equal(1, Pools.sharedInstance.game.GetEntities(GameMatcher.Mission)[0].mission.currentGoalCount);
        Assert.Equal(1f, game.gridController.GetCell(0, 5).deadHP);

        Tap(1, 4);
        Assert.True(game.gridRenderController.GetCellController(game.gridController.GetCell(1, 4)).transform.Find("HPBar").gameObject.activeSelf);

        string save = System.IO.Path.Combine(Application.persistentDataPath, "player.json");
        if (System.IO.File.Exists(save))
        {
            System.IO.File.Delete(save);
        }
        foreach (var cell in new[] { game.gridController.GetCell(1, 5), game.gridController.GetCell(1, 6), game.gridController.GetCell(0, 6) })
        {
            cell.deadHP = 0;
        }
        game.gridController.GetCell(0, 5).deadHP = 0;
        Place("keep", 0, 5);
        game.healController.ExecuteOnHealAction(game.gridController.GetCell(0, 5), Vector3.zero);
        Assert.True(System.IO.File.Exists(save));
    }

    [Fact]
    public void DraggingAnObjectHighlightsWhereItWouldGo()
    {
        game = TestGame.Start();
        EngineHost.SetPointer(Screen(3, 0), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(3, 1), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(3, 1, "Drag"));
        Assert.False(Highlighted(3, 0, "Drag"));
        EngineHost.SetPointer(Screen(4, 1), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(4, 1, "InvalidDrag"));
        Assert.False(Highlighted(3, 1, "Drag"));
        EngineHost.SetPointer(Screen(4, 1), false);
        Frames(1, 0.1f);
        Assert.False(Highlighted(4, 1, "InvalidDrag"));

        Place("chest_1", 3, 3);
        EngineHost.SetPointer(Screen(3, 3), true);
        Frames(1, 0.1f);
        EngineHost.SetPointer(Screen(3, 2), true);
        Frames(1, 0.1f);
        Assert.True(Highlighted(3, 2, "UnMergable"));
        EngineHost.SetPointer(Screen(3, 2), false);
        Frames(1, 0.1f);
    }

    [Fact]
    public void AContainerShowsTheStateOfItsCount()
    {
        game = TestGame.Start();
        Entity barrel = Place("barrel", 3, 3);
        Vector3 position = barrel.GetPosition();
        barrel.objectContainer.currObjectCount = 4;

        new ContainerStateController(game.gridRenderController, game.gridController).Initialize();
        Assert.Equal("barrel_half(Clone)", barrel.viewObject.name);
        Assert.Equal(position, barrel.GetPosition());
    }

    [Fact]
    public void PedestalsAndQuestBuildingsShowTheirOverlays()
    {
        game = TestGame.Start();
        Entity pedestal = Place("hero_pedestal", 3, 3);
        Entity guild = Place("hero_quest_building", 3, 2);
        Entity deadPedestal = Place("hero_pedestal", 5, 0);
        TestGame.Service<DataProvider>().GetPlayerData().heroQuestObjects.Add(new PlayerHeroQuestObject { questState = "in_progress" });
        Frames(1, 0.1f);
        Assert.Equal("0/3", pedestal.transform.Find("heroPedestal").GetComponentInChildren<Text>().text);
        Assert.Equal("icons/knight_1", pedestal.transform.Find("heroPedestal").GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.Null(deadPedestal.transform.Find("heroPedestal"));
        Assert.Null(guild.transform.Find("heroQuestBuidlingCooldown"));

        guild.isEntityIsHealed = true;
        Tap(3, 3);
        Assert.NotNull(pedestal.transform.Find("heroPedestalExpanded"));
        Assert.Null(pedestal.transform.Find("heroPedestal"));
        Assert.NotNull(guild.transform.Find("heroQuestBuidlingCooldown"));
        Tap(3, 2);
        Assert.True(TestGame.Service<GramGUI>().IsPanelOpen("hero_quest_panel_popup"));
    }

    [Fact]
    public void TheSelectionPopupSellsTrashesAndExplains()
    {
        game = TestGame.Start();
        DataProvider data = TestGame.Service<DataProvider>();
        AudioSource.played.Clear();

        Tap(3, 0);
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.item"));
        Assert.Equal("Sapling", Context.GetValue<string>("game.ui.selectionPopup.name"));
        Assert.Contains("audio/select_item", AudioSource.played);
        Click("top_bar", "sellSelectionPopup");
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.confirmation"));
        Click("top_bar", "confirmSelectionPopup");
        Assert.Equal(105, data.GetSoftCurrency());
        Assert.Null(game.gridController.GetCell(3, 0).GetOccupant());

        Place("chest_1", 3, 3);
        Tap(3, 3);
        Click("top_bar", "trashSelectionPopup");
        Assert.Null(game.gridController.GetCell(3, 3).GetOccupant());
        Assert.Contains("audio/trash_item", AudioSource.played);

        Place("tree_1", 3, 2);
        Tap(3, 2);
        Assert.True(Context.GetValue<bool>("game.ui.selectionPopup.info"));
        Click("top_bar", "infoSelectionPopup");
        Assert.Equal("discovery_journal_object_details", TestGame.Service<GramGUI>().CurrentState);
        Assert.Equal("trees", Context.GetValue<string>("game.ui.journal.chain"));

        Click("top_bar", "openSelectionPopup");
        Frames(4, 0.1f);
        RectTransform popup = TestGame.Service<GramGUI>().GetPanelView("top_bar").GetView("selectionPopup").GetComponent<RectTransform>();
        Assert.Equal(0f, popup.localPosition.y);
        Click("top_bar", "closeSelectionPopup");
        Frames(4, 0.1f);
        Assert.Equal(-180f, popup.localPosition.y);
    }

    [Fact]
    public void TheDupePopupBuysTheDupeOrSendsToTheGemPacks()
    {
        game = TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        Entity dupe = Place("tree_1", 3, 3).AddDupe("tree_2", 5).AddTimedAction(true, 30f, 120f, 0);
        Context.SetValue("ui.popup.dupe.selected", dupe);
        int trees = Count("tree_2");

        gui.OpenPanelView("dupe_popup");
        Frames(1, 0.1f);
        Assert.Equal("Tree", Context.GetValue<string>("ui.popup.dupe.title"));
        Assert.Equal("0:30", Context.GetValue<string>("ui.popup.dupe.time.text"));
        Assert.Equal(0.25f, Context.GetValue<float>("ui.popup.dupe.time.slider"));
        Click("dupe_popup", "buy");
        Assert.Equal(15, TestGame.Service<DataProvider>().GetPlayerData().hardCurrency);
        Assert.Equal(trees + 1, Count("tree_2"));
        Assert.Equal("tree_2", game.gridController.GetCell(3, 3).GetOccupant().gameObject.id);
        Assert.False(gui.IsPanelOpen("dupe_popup"));

        Entity costly = Place("tree_1", 3, 2).AddDupe("tree_2", 100).AddTimedAction(true, 30f, 120f, 0);
        Context.SetValue("ui.popup.dupe.selected", costly);
        gui.OpenPanelView("dupe_popup");
        Click("dupe_popup", "buy");
        Assert.Equal("currency_shop_popup", gui.CurrentState);

        gui.OpenPanelView("dupe_popup");
        costly.RemoveDupe();
        Frames(1, 0.1f);
        Assert.False(gui.IsPanelOpen("dupe_popup"));
    }

    [Fact]
    public void ClosingTheLevelUpPopupRunsItsFollowUps()
    {
        game = TestGame.Start();
        GramGUI gui = TestGame.Service<GramGUI>();
        TestGame.Service<DataProvider>().GetPlayerData().experience = 100;
        Frames(1, 0.1f);
        Assert.True(Context.GetValue<bool>("game.ui.castle_power.show"));
        Assert.Equal(100, Context.GetValue<int>("game.ui.castle_power.experience"));

        gui.OpenPanelView("levelup_popup");
        Assert.Equal("2", Context.GetValue<string>("game.ui.levelup.level"));
        Click("levelup_popup", "close");
        Assert.False(gui.IsPanelOpen("levelup_popup"));
        Assert.True(gui.IsPanelOpen("kingdom_name"));
        Assert.Equal("starter_pack_0", gui.CurrentState);
        Assert.False(gui.IsPanelOpen("ask_for_review"));
        Assert.Single(Pools.sharedInstance.game.GetEntities(GameMatcher.Mission));
    }
}
