/*
 * Drives battles and the dungeon campaign through clicks and frames, then checks the screen state,
 * the UI data context, player data and the spawned entities. The static properties look up the
 * GUI, data provider and context on each use, so they still hold after TestGame.Start starts the
 * game again inside a test. EnterBattle and WinTheFirstDungeon chain the clicks that several tests
 * share.
 */
using System.Linq;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;
using Xunit;
using static TestGame;

public class BattleTests
{
    static GramGUI Gui
    {
        get { return TestGame.Service<GramGUI>(); }
    }

    static DataProvider Data
    {
        get { return TestGame.Service<DataProvider>(); }
    }

    static UIDataContext Context
    {
        get { return UIDataContext.instance; }
    }

    /// <summary>
    /// The versus dialog inside the find-opponent panel; its activeSelf shows whether an opponent
    /// has been found and is on show.
    /// </summary>
    static GameObject Versus()
    {
        return Gui.GetPanelView("find_opponent_panel").GetView<GramGUIRectView>("versusDialog").gameObject;
    }

    /// <summary>
    /// From the camp to the battle screen against the server's opponent.
    /// </summary>
    static void EnterBattle()
    {
        Click("top_bar", "attack");
        Frames(1, 0.3f);
        // Eight more frames of 0.3 s let the opponent search finish and the battle screen open;
        // the first test checks the same timing step by step.
        Frames(8, 0.3f);
    }

    /// <summary>
    /// The first dungeon level, fought from the top bar and won: its box comes out, and the
    /// dungeon screen shows again.
    /// </summary>
    static void WinTheFirstDungeon()
    {
        Click("top_bar", "dungeonCampaign");
        Click("dungeon_campaign", "fight");
        Click("battle", "battle");
        // The result is read before the two move_next clicks, which first show the loot and then
        // spawn it or cache it.
        Assert.Equal("win", Context.GetValue<string>("game.ui.dungeon_reward.state"));
        Click("dungeon_campaign_reward_panel", "move_next");
        Click("dungeon_campaign_reward_panel", "move_next");
    }

    [Fact]
    public void FindingAnOpponentEntersTheBattleUnlessCancelledOrDisconnected()
    {
        TestGame.Start();
        // Clicking attack switches the systems to battle and opens the search panel at once; the
        // opponent only shows after a frame.
        TutorialSystem.Begin(new[] { "enter_region_map" });
        Click("top_bar", "attack");
        Assert.Equal("battle", SystemsAdapter.CurrentId);
        Assert.True(Gui.IsPanelOpen("find_opponent_panel"));
        Frames(1, 0.3f);
        Assert.True(Versus().activeSelf);
        Assert.Contains(Context.GetValue<string>("ui.popup.attack.opponent.name"), Data.GetGameConfig().battleNames);
        Assert.Equal(15, Context.GetValue<int>("ui.popup.attack.opponent.trophies_reward"));
        Frames(8, 0.3f);
        Assert.Equal("battle", Gui.CurrentState);
        Assert.True(Gui.IsPanelOpen("region_hud"));
        // Reaching the battle screen ends the tutorial that was begun with enter_region_map.
        Assert.False(TutorialSystem.IsTutorialActive());
        Assert.Equal(4, Data.GetPlayerData().battleTokens);

        Click("battle", "camp");
        Assert.False(Gui.IsPanelOpen("region_hud"));
        Click("top_bar", "attack");
        Click("find_opponent_panel", "cancelButton");
        Frames(10, 0.3f);
        // After a cancel and ten frames the search never reaches the battle: the dialog is hidden
        // and both the GUI and the systems are back at the camp.
        Assert.False(Versus().activeSelf);
        Assert.Equal("game", Gui.CurrentState);
        Assert.Equal("camp", SystemsAdapter.CurrentId);

        Click("top_bar", "attack");
        Frames(1, 0.3f);
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Frames(8, 0.3f);
        Assert.NotEqual("battle", Gui.CurrentState);
        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Frames(10, 0.3f);
        Assert.Equal("game", Gui.CurrentState);
        // A search cut short by a lost connection ends back at the camp with the same four battle
        // tokens as after the first search.
        Assert.Equal(4, Data.GetPlayerData().battleTokens);

        // The searches are over: a later drop of the connection leaves an open shop as it is.
        Click("top_bar", "shopButton");
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        Frames(3, 0.3f);
        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Frames(10, 0.3f);
        // The shop is opened after both searches are over, so the outage and reconnect here must
        // leave it open.
        Assert.True(Gui.IsPanelOpen("shop_popup"));
    }

    [Fact]
    public void TheBattleScreenDeploysTheTeamsAndFightsByPower()
    {
        TestGame.Start();
        EnterBattle();
        // Start gives a player power of 139 against 134, so a plain battle is won, and reset keeps
        // the same power.
        Assert.Equal("139", Context.GetValue<string>("game.ui.battle.player.power"));
        Assert.Equal("134", Context.GetValue<string>("game.ui.battle.enemy.power"));
        Assert.Equal("knight_1", Context.GetValue<string>("game.ui.battle.skills"));
        Click("battle", "reset");
        Assert.Equal("139", Context.GetValue<string>("game.ui.battle.player.power"));
        Click("battle", "battle");
        Assert.Equal("battle_reward", Gui.CurrentState);
        // The single win gives 15 trophies, the reward that the versus dialog promised in the
        // first test.
        Assert.Equal(15, Data.GetPlayerData().trophies);
        Assert.True(Context.GetValue<bool>("ui.popup.attack.battle.success"));

        TestGame.Start();
        EnterBattle();
        Click("battle", "camp");
        Assert.Equal("game", Gui.CurrentState);
        Assert.Equal("camp", SystemsAdapter.CurrentId);
    }

    [Fact]
    public void ABattleRewardIsGrantedItemByItemAndARankUpOpensTheRankPanel()
    {
        TestGame.Start();
        WinTheFirstDungeon();
        Click("dungeon_campaign", "close");
        Assert.Equal("game", Gui.CurrentState);

        EnterBattle();
        // After the dungeon win the server opponent shows 148 power; a battle without the skill is
        // lost, and the trophies stay at 0.
        Assert.Equal("148", Context.GetValue<string>("game.ui.battle.enemy.power"));
        Click("battle", "battle");
        Assert.False(Context.GetValue<bool>("ui.popup.attack.battle.success"));
        Click("battle_reward", "bl_close");
        Assert.Equal("game", Gui.CurrentState);
        Assert.Equal(0, Data.GetPlayerData().trophies);

        int objects = Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Length;
        for (int battle = 0; battle < 5; battle++)
        {
            EnterBattle();
            Click("battle", "skill");
            Click("battle", "battle");
            Assert.True(Context.GetValue<bool>("ui.popup.attack.battle.success"));
            // The reward screen is closed up to three times while it stays open, because a rank-up
            // can move the state to rank instead of back to game.
            for (int i = 0; i < 3 && Gui.CurrentState == "battle_reward"; i++)
            {
                Click("battle_reward", "bl_close");
            }
        }
        Assert.True(Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Length > objects);
        // Five wins with the skill end at 100 trophies and move the rank from bronze to silver.
        Assert.Equal(100, Data.GetPlayerData().trophies);
        Assert.Equal("rank", Gui.CurrentState);
        Assert.Equal("silver", Data.GetPlayerData().rankId);
        Assert.Equal("up", Context.GetValue<string>("game.ui.rank.move"));
        // The rank panel needs one frame before its silver child is active and its bronze child is
        // hidden.
        Frames(1, 0.1f);
        Assert.True(Gui.GetPanelView("rank").transform.Find("silver").gameObject.activeSelf);
        Assert.False(Gui.GetPanelView("rank").transform.Find("bronze").gameObject.activeSelf);
        Assert.Contains("silver", Data.GetPlayerData().passedRanks);
        Click("rank", "close");
        Assert.Equal("game", Gui.CurrentState);
    }

    [Fact]
    public void ADungeonWinSpawnsItsLootBoxOrCachesIt()
    {
        MainSceneStart game = TestGame.Start();
        Click("top_bar", "dungeonCampaign");
        Click("dungeon_campaign", "fight");
        Assert.Equal("battle", Gui.CurrentState);
        Click("battle", "battle");
        Assert.Equal("dungeon_campaign_reward", Gui.CurrentState);
        Assert.Equal("icons/dungeon_1_loot", Context.GetValue<string>("game.ui.dungeon_reward.rewardImage"));
        // Winning level 1 moves the campaign progression to 2.
        Assert.Equal(2, Data.GetPlayerCampaignProgression());
        Click("dungeon_campaign_reward_panel", "move_next");
        Assert.Equal("x2", Context.GetValue<string>("game.ui.dungeon_reward.loot.item.0.amount"));
        Click("dungeon_campaign_reward_panel", "move_next");
        // The second move_next spawns a single loot container holding two saplings and a chest,
        // and the campaign screen plays its bossWin trigger.
        Entity box = Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer).Single();
        Assert.Equal(new[] { "tree_1", "tree_1", "chest_1" }, box.lootContainer.loot);
        Assert.Equal("dungeon_campaign", Gui.CurrentState);
        Assert.Contains("bossWin", Gui.GetPanelView("dungeon_campaign").GetComponent<Animator>().triggers);

        Click("dungeon_campaign", "fight");
        Click("battle", "battle");
        // Level 2 is lost, and one move_next returns to the campaign screen with no box.
        Assert.Equal("lose", Context.GetValue<string>("game.ui.dungeon_reward.state"));
        Click("dungeon_campaign_reward_panel", "move_next");
        Assert.Equal("dungeon_campaign", Gui.CurrentState);
        Click("dungeon_campaign", "close");

        int saplings = Count("tree_1");
        Tap(box.row, box.col);
        Assert.Empty(Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer));
        // Tapping the box removes it and places its two saplings on the map.
        Assert.Equal(saplings + 2, Count("tree_1"));

        game = TestGame.Start();
        FillTheLand();
        WinTheFirstDungeon();
        // With the land full, the reward is cached under its level id and no box is spawned.
        Assert.Equal(new[] { "dungeon_1" }, Data.GetPlayerData().playerDungeonCampaignData.cachedLevelRewards);
        Assert.Empty(Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer));
        Click("dungeon_campaign", "close");
        Tap(3, 0);
        Click("top_bar", "sellSelectionPopup");
        Click("top_bar", "confirmSelectionPopup");
        Click("top_bar", "dungeonCampaign");
        // Selling the object at (3,0) frees a cell, and reopening the campaign spawns the cached
        // box there with the same loot and clears the cache.
        Assert.Empty(Data.GetPlayerData().playerDungeonCampaignData.cachedLevelRewards);
        Assert.Equal(new[] { "tree_1", "tree_1", "chest_1" }, Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer).Single().lootContainer.loot);

        // One knight cannot beat the last level's two, so the player is put past it here.
        Data.GetPlayerData().playerDungeonCampaignData.currentLevel = 3;
        Click("dungeon_campaign", "fight");
        // Past the last level, fight starts no battle and the campaign screen stays open.
        Assert.Equal("dungeon_campaign", Gui.CurrentState);

        // With no free cell the box keeps its loot; the last item takes the box's own cell.
        Click("dungeon_campaign", "close");
        box = Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer).Single();
        int row = box.row, column = box.col;
        saplings = Count("tree_1");
        // Each round sells one sapling to free a cell, and a tap on the box then puts one sapling
        // back out, so the count returns to its starting value.
        for (int sold = 1; sold <= 2; sold++)
        {
            Entity sapling = OnMap("tree_1");
            Tap(sapling.row, sapling.col);
            Click("top_bar", "sellSelectionPopup");
            Click("top_bar", "confirmSelectionPopup");
            Tap(row, column);
            Assert.Equal(saplings, Count("tree_1"));
        }
        Assert.Empty(Pools.sharedInstance.game.GetEntities(GameMatcher.LootContainer));
        // Once the two saplings are out, the chest is the last item and it lands on the box's own
        // cell.
        Assert.Equal("chest_1", game.gridController.GetCell(row, column).GetOccupant().gameObject.id);
    }
}
