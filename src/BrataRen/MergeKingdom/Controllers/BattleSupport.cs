using System;
using System.Collections.Generic;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// The battle under way: the opponent, and the line-up shuffle. The top bar's attack button
    /// starts looking for an opponent.
    /// </summary>
    public class BattleController
    {
        public MemberAttackDetails memberToAttack;
        public event Action OnShuffleCompleteEvent;

        /// <summary>
        /// Shows dungeon results, set by whoever builds the game.
        /// </summary>
        public DungeonCampaignRewardPanelController dungeonCampaignRewardPanelController;

        private readonly GramGUI gramGUI;

        public BattleController()
        {
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("attack").AddListener(FindOpponent);
        }

        public void FindOpponent()
        {
            SystemsAdapter.SetCurrent("battle");
            gramGUI.OpenPanelView("find_opponent_panel");
        }

        public void ShuffleComplete()
        {
            if (OnShuffleCompleteEvent != null)
            {
                OnShuffleCompleteEvent();
            }
        }
    }

    /// <summary>
    /// One side of a battle: its deployed heroes and their power.
    /// </summary>
    public class BattleAIController
    {
        public List<RemoteCombatData> team = new List<RemoteCombatData>();

        public void Deploy(List<RemoteCombatData> heroes)
        {
            team = heroes ?? new List<RemoteCombatData>();
        }

        public float GetTeamPower(DataProvider dataProvider)
        {
            float power = 0f;
            foreach (RemoteCombatData hero in team)
            {
                power += dataProvider.GetHeroPower(dataProvider.GetObject(hero.id).objectType, hero.experience, hero.promotionLevel, hero.starLevel, hero.equipmentIds);
            }
            return power;
        }
    }

    /// <summary>
    /// Reports how battles end.
    /// </summary>
    public class BattleRemoteController
    {
        public void TrackBattleEnd(string rewardId, bool win, string playerId, string opponentId)
        {
            MultiplayerTracker.BattleFunnel(playerId, opponentId, win ? "battle_won" : "battle_lost", -1, -1, -1, -1);
            Debug.Log("[track] battle reward=" + rewardId);
        }

        public void TrackBattleEndDungeon(bool win, string levelLootId)
        {
            Debug.Log("[track] dungeon " + (win ? "won" : "lost") + " loot=" + levelLootId);
        }
    }

    /// <summary>
    /// The top bar's player counters, and its chat button.
    /// </summary>
    public class TopBarController
    {
        private readonly PersistenceManager persistenceManager;

        public TopBarController(PersistenceManager persistenceManager)
        {
            this.persistenceManager = persistenceManager;
            GramGUI gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("chat").AddListener(() => gramGUI.OpenPanelView("chat_popup"));
            RefreshTrophies();
        }

        public void RefreshTrophies()
        {
            UIDataContext.instance.SetValue("game.ui.player.trophies", persistenceManager.GetNumPlayerTrophies());
        }
    }

    /// <summary>
    /// The dungeon campaign screen, opened from the top bar: its fight button sends the player
    /// against the level reached, while there is one, and its close button goes back to the game.
    /// After a boss is beaten the screen plays its win animation. Loot cached for want of a free
    /// cell comes out as the screen opens.
    /// </summary>
    public class DungeonCampaignPanelController : IGramGUIController
    {
        public bool triggerBossWinAnimation;

        private readonly BattleController battleController;
        private readonly GramGUI gramGUI;
        private readonly GramGUIPanelView panelView;

        public DungeonCampaignPanelController(BattleController battleController)
        {
            this.battleController = battleController;
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            panelView = gramGUI.GetPanelView("dungeon_campaign");
            panelView.AssignController(this);
            panelView.GetView<GramGUIButtonView>("fight").AddListener(Fight);
            panelView.GetView<GramGUIButtonView>("close").AddListener(() => gramGUI.ChangeState("game"));
            gramGUI.GetPanelView("top_bar").GetView<GramGUIButtonView>("dungeonCampaign").AddListener(() => gramGUI.ChangeState("dungeon_campaign"));
        }

        private void Fight()
        {
            DataProvider dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            int level = dataProvider.GetPlayerCampaignProgression();
            DungeonCampaignData levelData = dataProvider.GetDungeonCampaignData(level);
            if (levelData == null)
            {
                return;
            }
            MemberAttackDetails opponent = new MemberAttackDetails { id = "dungeon_" + level, displayName = "Dungeon " + level };
            opponent.SetDungeonData(levelData);
            battleController.memberToAttack = opponent;
            SystemsAdapter.SetCurrent("battle");
            gramGUI.ChangeState("battle");
        }

        public void OnRefresh()
        {
        }

        public void OnAppear()
        {
            battleController.dungeonCampaignRewardPanelController.SpawnCachedRewards();
            if (triggerBossWinAnimation)
            {
                triggerBossWinAnimation = false;
                panelView.GetComponent<Animator>().SetTrigger("bossWin");
            }
        }

        public void OnDisappear()
        {
        }
    }
}
