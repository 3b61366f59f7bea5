/*
 * Checks the economy through DataProvider, MetaHelpers, ActionController and HeroStatCalcHelpers
 * on a started game. The tests cover speed-up prices, currency caps, saving and loading, equipping
 * gear and spawn actions.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Meta;
using Entitas;
using Game.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    [Fact]
    public void SpeedUpPricesFollowTheRemainingTime()
    {
        TestGame.Start();

        // These are fixed expected outputs for given minutes, item ids and times.
        Assert.Equal(2, MetaHelpers.CalculateGemSpeedUpCostPerMinute(119, 2f));
        Assert.Equal(43, MetaHelpers.CalculateGemSpeedUpCost("tree_1", 1250f));
        Assert.Equal(5, MetaHelpers.GetTimedCost(120f, 1.5f));
    }

    [Fact]
    public void CurrenciesLevelsRanksAndDiscoveriesSurviveARestart()
    {
        MainSceneStart game = TestGame.Start();
        WorldController world = game.worldController;
        PersistenceManager persistence = game.persistenceManager;
        DataProvider data = TestGame.Service<DataProvider>();

        Assert.True(data.SpendGold(60));
        Assert.False(data.SpendGold(60));
        // The start gold is 100: one spend of 60 succeeds and the second fails, leaving 40.
        Assert.Equal(40, data.GetSoftCurrency());
        data.AddSoftCurrency(2000, true);
        // With the capacity flag set, adding is capped at the 1000 capacity, and a treasury raises
        // the cap to 1500.
        Assert.Equal(1000, data.GetSoftCurrency());
        TestGame.Service<ObjectFactory>().CreateGameEntity("treasury_1", world.GetCell(3, 2));
        Assert.Equal(1500, data.GetMaxSoftCurrCapacity());
        data.AddSoftCurrency(800, true);
        Assert.Equal(1500, data.GetSoftCurrency());

        Assert.False(data.HasHC(21));
        data.AddHardCurrency(5);
        data.SpendGem(4.5f);
        Assert.Equal(20, data.GetPlayerData().hardCurrency);

        // At 260 experience the player is level 2, while the stored rank stays bronze even though
        // 299 trophies would map to silver.
        data.GetPlayerData().experience = 260;
        Assert.Equal(2, data.GetPlayerLevel());
        Assert.Equal("bronze", data.GetPlayerData().rankId);
        Assert.Equal("silver", data.GetCurrentRank(299).rankId);
        Assert.True(data.DiscoverItem("tree_1"));
        // DiscoverItem gives true only the first time an item is found.
        Assert.False(data.DiscoverItem("tree_1"));

        persistence.SavePlayerData();
        data.SetPlayerData(null);
        // The player data is cleared before loading, so the asserts after it can only pass from
        // what was saved.
        persistence.LoadPlayerData();
        Assert.Equal(1500, data.GetSoftCurrency());
        Assert.Equal(2, data.GetPlayerLevel());
        Assert.True(data.HasDiscoveredItem("tree_1"));
    }

    [Fact]
    public void EquippingGearReturnsTheOldGearAndShowsTheStatGain()
    {
        TestGame.Start();
        ObjectFactory objects = TestGame.Service<ObjectFactory>();
        Entity hut = Pools.sharedInstance.game.GetEntities(GameMatcher.Hut).Single(h => h.gameObject.id == "knight_hut");
        List<GearData> gear = TestGame.Service<DataProvider>().GetData<GearDataRoot>("gear_data").root;
        AudioSource.played.Clear();

        // Equipping the first gear replaces nothing and gives null; the second gear replaces the
        // sword, so only iron_sword is left.
        Assert.Null(HeroStatCalcHelpers.CalcAndShowGearUpgradePopup(hut, gear[0], TestGame.Service<DataProvider>(), objects, TestGame.Service<AudioService>()));
        string replaced = HeroStatCalcHelpers.CalcAndShowGearUpgradePopup(hut, gear[1], TestGame.Service<DataProvider>(), objects, TestGame.Service<AudioService>());

        Assert.Equal("sword", replaced);
        Assert.Equal(new[] { "iron_sword" }, hut.gearHolder.GetAllGearsId(true));
        // Each equip plays the blade sound, so the sound is recorded twice.
        Assert.Equal(new[] { "audio/equip_blade", "audio/equip_blade" }, AudioSource.played);
        Text[] texts = Object.FindObjectsOfType<AddedStatFX>().Last().GetComponentsInChildren<Text>(true);
        // The latest stat popup shows the old and new stat at text 1 and the gain at text 3.
        Assert.Equal("17 > 20", texts[1].text);
        Assert.Equal("+6", texts[3].text);
    }

    [Fact]
    public void SpawnActionsPutObjectsOnFreeCellsAndOverflowAddsGold()
    {
        MainSceneStart game = TestGame.Start();
        WorldController world = game.worldController;
        ActionController actions = game.actionController;
        DataProvider data = TestGame.Service<DataProvider>();

        actions.HandleAction("spawn_saplings", world.GetCell(0, 1), Vector3.zero);
        Entity[] saplings = Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject).Where(e => e.gameObject.id == "tree_1" && e.row < 3).ToArray();
        // The action makes two saplings in the rows below 3, one of them on the target cell, and
        // each sapling is its cell's occupant.
        Assert.Equal(2, saplings.Length);
        Assert.Contains(saplings, s => s.cell == world.GetCell(0, 1));
        Assert.All(saplings, s => Assert.Same(s, s.cell.GetOccupant()));

        List<Entity> made = actions.HandleAction(new ActionData { type = ActionType.SPAWN, resultId = "chest_1", resultCount = 1 }, saplings[0], null);
        Assert.Equal(GameObjectType.CHEST, made[0].gameObject.type);
        Assert.False(made[0].cell.IsDead() || made[0].cell.IsVoidCell());

        actions.HandleAction(new ActionData { type = ActionType.COLLECT_SC_OVERFLOW, resultCount = 5000 }, null, Vector3.zero);
        // The overflow gold is added with no cap: 100 plus 5000 gives 5100.
        Assert.Equal(5100, data.GetSoftCurrency());
    }
}
