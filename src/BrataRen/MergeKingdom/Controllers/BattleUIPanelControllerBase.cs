using System.Collections.Generic;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// The battle screen: the opponent's team (battleAIController) faces the player's
    /// (playerAIController). The fight compares the teams' hero power, the opponent's raised by its
    /// difficulty and the player's by a tenth once the player's skill is used; the player wins a
    /// tie. The result shows on the battle reward panel, or the dungeon reward panel for a dungeon.
    /// </summary>
    public abstract class BattleUIPanelControllerBase : IGramGUIController
    {
        public const float SKILL_POWER_BONUS = 0.1f;

        protected GramGUI gramGUI;
        protected DataProvider dataProvider;
        protected GramGUIPanelView panelView;

        private readonly BattleController battleController;
        private readonly BattleRewardPanelController battleRewardPanelController;
        private readonly BattleAIController battleAIController;
        private readonly BattleAIController playerAIController;
        private readonly PersistenceManager persistenceManager;
        private bool skillUsed;

        protected BattleUIPanelControllerBase(WorldController worldController, BattleController battleController, BattleRewardPanelController battleRewardPanelController, BattleAIController battleAIController, ActionController actionController, PersistenceManager persistenceManager, BattleAIController playerAIController)
        {
            this.battleController = battleController;
            this.battleRewardPanelController = battleRewardPanelController;
            this.battleAIController = battleAIController;
            this.playerAIController = playerAIController;
            this.persistenceManager = persistenceManager;
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        protected void GotoCamp()
        {
            SystemsAdapter.SetCurrent("camp");
            gramGUI.ChangeState("game");
        }

        /// <summary>
        /// A won dungeon level moves the campaign on; a normal battle wins the opponent's trophies
        /// or loses half of them.
        /// </summary>
        protected void Battle()
        {
            MemberAttackDetails opponent = battleController.memberToAttack;
            float playerPower = playerAIController.GetTeamPower(dataProvider) * (skillUsed ? 1f + SKILL_POWER_BONUS : 1f);
            bool win = playerPower >= battleAIController.GetTeamPower(dataProvider) * (1f + opponent.difficultyMod);
            PlayerData playerData = dataProvider.GetPlayerData();
            if (opponent.IsDungeon())
            {
                int level = dataProvider.GetPlayerCampaignProgression();
                if (win)
                {
                    playerData.playerDungeonCampaignData.currentLevel++;
                }
                gramGUI.ChangeState("dungeon_campaign_reward");
                battleController.dungeonCampaignRewardPanelController.ShowBattleResult(win, level);
                return;
            }
            playerData.trophies = win ? playerData.trophies + opponent.trophiesReward : Mathf.Max(0, playerData.trophies - opponent.trophiesReward / 2);
            gramGUI.ChangeState("battle_reward");
            battleRewardPanelController.ShowBattleResult(win);
        }

        protected void ResetLineup()
        {
            DoDeployPlayerTeam();
        }

        protected void SetupHeroDeployButton()
        {
            panelView.GetView<GramGUIButtonView>("deploy").AddListener(DoDeployPlayerTeam);
        }

        /// <summary>
        /// The skill can be used once a battle.
        /// </summary>
        protected void SetupPlayerSkillExecutionButton()
        {
            panelView.GetView<GramGUIButtonView>("skill").AddListener(() => skillUsed = true);
        }

        /// <summary>
        /// Each deployed hero brings its skill, in line-up order.
        /// </summary>
        protected void PresentAssignedHeroSkills()
        {
            UIDataContext.instance.SetValue("game.ui.battle.skills", string.Join(",", playerAIController.team.ConvertAll(hero => hero.id)));
        }

        protected abstract void DoDeployPlayerTeam();

        /// <summary>
        /// Lines the team up in a shuffled order: each hero with the level and gear of the hut it
        /// lives in, or as it starts when it has none.
        /// </summary>
        protected void DeployPlayerTeam(List<string> teamHeroes)
        {
            List<RemoteCombatData> team = new List<RemoteCombatData>();
            foreach (string heroId in teamHeroes)
            {
                Entity hut = System.Array.Find(Pools.sharedInstance.game.GetEntities(GameMatcher.Hut), h => h.hut.harvestersId == heroId && h.hasHeroLevel);
                team.Insert(Random.Range(0, team.Count + 1), new RemoteCombatData
                {
                    id = heroId,
                    equipmentIds = hut != null ? hut.gearHolder.GetAllGearsId(true) : new List<string>(),
                    experience = hut != null ? hut.heroLevel.experience : 0f,
                    promotionLevel = hut != null ? hut.heroLevel.promotionLevel : 1,
                    starLevel = hut != null ? hut.heroLevel.starLevel : 1,
                    uniqueId = hut != null ? hut.gameObject.uniqueId : -1
                });
            }
            playerAIController.Deploy(team);
            UIDataContext.instance.SetValue("game.ui.battle.player.power", MergeKingdomUtils.GetFormattedCeilingValue(playerAIController.GetTeamPower(dataProvider)));
            battleController.ShuffleComplete();
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        public void OnRefresh()
        {
        }

        /// <summary>
        /// Both teams are deployed as the screen opens.
        /// </summary>
        public void OnAppear()
        {
            skillUsed = false;
            battleAIController.Deploy(battleController.memberToAttack.combatData);
            UIDataContext.instance.SetValue("game.ui.battle.enemy.power", MergeKingdomUtils.GetFormattedCeilingValue(battleAIController.GetTeamPower(dataProvider)));
            DoDeployPlayerTeam();
        }

        public void OnDisappear()
        {
        }
    }
}
