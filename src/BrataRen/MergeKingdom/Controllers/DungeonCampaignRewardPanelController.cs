/*
 * Shows the result of a dungeon campaign battle and delivers that level's loot into the world.
 * ShowBattleResult is the entry point: it stores the completed level, publishes the win or lose
 * state through UIDataContext, sets the state and animation trigger, and tracks the result.
 * MoveNext then fills the loot rows and, on the next press, spawns the loot. Loot lands as one
 * "dungeon_campaign_box" entity carrying a loot container, spawned from the dungeon entity. If the
 * map has no empty cell, the loot is cached by loot id on the player data instead;
 * SpawnCachedRewards drains that cache later, and TapUp empties a box onto the grid.
 */
using System.Collections.Generic;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using Entitas;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Drives the dungeon battle result popup as a small state machine: a win goes ShowWinChest,
    /// then ShowLootContent, then closes; a loss goes Lost, then closes. Each state reaches Close
    /// only through the "move_next" button. A tap on a loot box spawns its loot.
    /// </summary>
    public class DungeonCampaignRewardPanelController : IGramGUIController, TapHandler
    {
        /// <summary>
        /// In None, either before a result or after Close, a move_next press changes nothing and
        /// only logs.
        /// </summary>
        public enum BattleEndState
        {
            None,
            ShowWinChest,
            ShowLootContent,
            Lost
        }

        private DataProvider dataProvider;
        private GramGUI gramGui;
        private ActionController actionController;
        private GramGUIPanelView panelView;
        private Animator animator;
        private BattleEndState currentState = BattleEndState.None;

        /// <summary>
        /// Set by ShowBattleResult; MoveNext and SpawnLootInMap read the level's data through it,
        /// so ShowBattleResult must run before either.
        /// </summary>
        private int completedLevel;

        private WorldController worldController;
        private BattleRemoteController battleRemoteController;
        private DungeonCampaignPanelController dungeonCampaignPanelController;


        public DungeonCampaignRewardPanelController(ActionController actionController, WorldController worldController,
            BattleRemoteController battleRemoteController, DungeonCampaignPanelController dungeonCampaignPanelController)
        {
            this.worldController = worldController;
            this.actionController = actionController;
            this.battleRemoteController = battleRemoteController;
            this.dungeonCampaignPanelController = dungeonCampaignPanelController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gramGui = ServiceLocator.Instance.GetService<GramGUI>();

            panelView = gramGui.GetPanelView("dungeon_campaign_reward_panel");
            panelView.AssignController(this);
            panelView.GetView<GramGUIButtonView>("move_next").button.onClick.AddListener(MoveNext);
            animator = panelView.GetComponent<Animator>();
        }

        public void OnRefresh()
        {
        }

        public void OnAppear()
        {
        }

        public void OnDisappear()
        {
        }

        private void MoveNext()
        {
            if (currentState == BattleEndState.ShowWinChest)
            {
                var completedLevelData = dataProvider.GetDungeonCampaignData(completedLevel);
                var lootData = dataProvider.GetLootData(completedLevelData.levelLootId);
                int i = 0;
                if (lootData != null)
                {
                    foreach (var item in lootData.item)
                    {
                        // Row keys are indexed by position: two loot items give prefixes
                        // "game.ui.dungeon_reward.loot.item.0" and "...item.1", each with
                        // ".imagePath" and ".amount" keys.
                        var itemUIPrefix = "game.ui.dungeon_reward.loot.item." + i;
                        var objectData = dataProvider.GetObjectFast(item);
                        var imagePathKey = itemUIPrefix + ".imagePath";
                        var amountKey = itemUIPrefix + ".amount";

                        UIDataContext.instance.SetValue(imagePathKey, objectData.imagePath, false);
                        // count is read at the same index as item, so a count of 3 is shown as
                        // "x3".
                        UIDataContext.instance.SetValue(amountKey, $"x{lootData.count[i]}", false);

                        i++;
                    }
                }

                // i now holds the number of rows written, which is 0 when the level has no loot
                // data, and the list is built from the same prefix and that count.
                var loot = UIDataContext.BuildCommaSeparatedList("game.ui.dungeon_reward.loot.item", i);
                UIDataContext.instance.SetValue("game.ui.dungeon_reward.loot", loot, false);

                currentState = BattleEndState.ShowLootContent;

                animator.SetTrigger("showLoot");
            }
            else if (currentState == BattleEndState.ShowLootContent)
            {
                // The loot is spawned before Close switches the GUI to the dungeon campaign state.
                SpawnLootInMap();
                Close();
            }
            else if (currentState == BattleEndState.Lost)
            {
                Close();
            }

            Debug.LogFormat("[{0}] Current state {1}", GetType(), currentState);
        }


        /// <summary>
        /// The completed level's loot goes into a box, or into the cache when no cell is free.
        /// </summary>
        private void SpawnLootInMap()
        {
            var completedLevelData = dataProvider.GetDungeonCampaignData(completedLevel);
            var lootData = dataProvider.GetLootData(completedLevelData.levelLootId);
            // The empty cell is only tested for existence; where the box lands is left to
            // HandleAction inside SpawnLootBox.
            var emptyCell = worldController.GetRandomEmptyCell(null);
            if (emptyCell != null)
            {
                SpawnLootBox(lootData);
            }
            else if (lootData != null)
            {
                // With no free cell, the loot id is cached on the player data instead of being
                // spawned.
                dataProvider.GetPlayerData().playerDungeonCampaignData.cachedLevelRewards.Add(lootData.id);
            }
        }

        /// <summary>
        /// Expands the parallel item and count lists into one flat list: items [a, b] with counts
        /// [2, 1] give [a, a, b]. It then spawns one box and stores that list as the box's loot
        /// container. Null loot data, or counts that sum to nothing, spawn no box.
        /// </summary>
        private void SpawnLootBox(LootData lootData)
        {
            if (lootData != null)
            {
                List<string> allItems = new List<string>();
                for (int i = 0; i < lootData.item.Count; i++)
                {
                    var item = lootData.item[i];
                    var count = lootData.count[i];
                    for (int j = 0; j < count; j++)
                    {
                        allItems.Add(item);
                    }
                }

                if (allItems.Count > 0)
                {
                    var actionData = new ActionData();
                    actionData.resultCount = 1;
                    actionData.resultId = "dungeon_campaign_box";
                    actionData.type = ActionType.SPAWN;
                    actionData.destroyTrigger = false;
                    actionData.resultFX = "orbSpawn";

                    // The dungeon entity is the spawn trigger, and destroyTrigger is false, so the
                    // dungeon stays on the map.
                    var dungeon = worldController.GetEntityOfType(GameObjectType.DUNGEON, false);

                    // The first entity returned by the spawn is taken as the chest that holds the
                    // loot.
                    var itemChest = actionController.HandleAction(actionData, dungeon, null)[0];
                    itemChest.AddLootContainer(allItems);
                }
            }
        }

        /// <summary>
        /// Cached loot comes out as boxes, oldest first, while there is a free cell; each spawned
        /// loot leaves the cache.
        /// </summary>
        public void SpawnCachedRewards()
        {
            // This is the list held on the player data itself, so RemoveAt below shrinks the
            // stored cache.
            List<string> cached = dataProvider.GetPlayerData().playerDungeonCampaignData.cachedLevelRewards;
            // Each pass spawns at most one box, so the loop ends when the cache is empty or the
            // map is full. A cached id whose loot has no items is still removed without spawning
            // anything.
            while (cached.Count > 0 && worldController.GetRandomEmptyCell(null) != null)
            {
                SpawnLootBox(dataProvider.GetLootData(cached[0]));
                cached.RemoveAt(0);
            }
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        /// <summary>
        /// A tap on a box holding loot: its items come out on the free cells nearest to it, and
        /// what finds no free cell stays in the box. The box goes with its last item, which may
        /// take the box's own cell.
        /// </summary>
        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            if (tapped != null && tapped.hasLootContainer)
            {
                Cell boxCell = tapped.cell;
                List<string> loot = tapped.lootContainer.loot;
                // loot is the container's own list, so each removed entry leaves the box. If a
                // spawn returns no entities, the loop stops and the remaining items stay for a
                // later tap.
                while (loot.Count > 0)
                {
                    var actionData = new ActionData();
                    actionData.type = ActionType.SPAWN;
                    actionData.resultId = loot[0];
                    actionData.resultCount = 1;
                    actionData.resultFX = "spawn";
                    // Only the final item destroys the box: for [a, b, c], a and b spawn with
                    // destroyTrigger false and c with true.
                    actionData.destroyTrigger = loot.Count == 1;
                    if (actionController.HandleAction(actionData, boxCell, Vector3.zero, tapped).Count == 0)
                    {
                        break;
                    }
                    loot.RemoveAt(0);
                }
            }
            return false;
        }

        /// <summary>
        /// A loss and a win are both tracked with the level's loot id; only a win shows the
        /// collected loot image and leads to the chest state.
        /// </summary>
        public void ShowBattleResult(bool win, int completedLevel)
        {
            this.completedLevel = completedLevel;
            var stringState = win ? "win" : "lose";
            UIDataContext.instance.SetValue("game.ui.dungeon_reward.state", stringState, false);
            var completedLevelData = dataProvider.GetDungeonCampaignData(completedLevel);

            if (win)
            {
                UIDataContext.instance.SetValue("game.ui.dungeon_reward.rewardImage",
                    completedLevelData.collectedLevelLootImage, false);
                currentState = BattleEndState.ShowWinChest;

                animator.SetTrigger("win");
            }
            else
            {
                currentState = BattleEndState.Lost;
                animator.SetTrigger("lose");
            }

            battleRemoteController.TrackBattleEndDungeon(win, completedLevelData.levelLootId);

            Debug.LogFormat("[{0}] Current state {1}", GetType(), currentState);
        }

        private void Close()
        {
            // Every state except Lost sets the boss win animation; within this flow that is the
            // ShowLootContent path.
            if (currentState != BattleEndState.Lost)
            {
                dungeonCampaignPanelController.triggerBossWinAnimation = true;
            }

            SystemsAdapter.SetCurrent("camp");
            gramGui.ChangeState("dungeon_campaign");
            // Resetting to None makes further move_next presses do nothing until the next
            // ShowBattleResult.
            currentState = BattleEndState.None;
        }
    }
}
