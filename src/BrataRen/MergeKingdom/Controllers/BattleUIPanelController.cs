/*
 * Sets up the battle panel on the shared base controller: it binds the "battle" panel, wires the
 * camp, battle and reset buttons to their handlers, prepares the hero deploy and skill buttons,
 * and re-presents the assigned hero skills each time the battle controller raises its
 * shuffle-complete event.
 */
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Controllers;

namespace BrataRen.MergeKingdom.Controllers
{
	public class BattleUIPanelController : BattleUIPanelControllerBase, TapHandler
	{
		public BattleUIPanelController (
				WorldController worldController,
				BattleController battleController,
				BattleRewardPanelController battleRewardPanelController,
				BattleAIController battleAIController,
				ActionController actionController,
				PersistenceManager persistenceManager,
				BattleAIController playerAIController)
			: base (worldController, battleController, battleRewardPanelController, battleAIController, actionController, persistenceManager, playerAIController)
		{
			panelView = gramGUI.GetPanelView ("battle");
			panelView.AssignController (this);
			panelView.GetView<GramGUIButtonView> ("camp").button.onClick.AddListener (GotoCamp);
			panelView.GetView<GramGUIButtonView> ("battle").button.onClick.AddListener (Battle);
			panelView.GetView<GramGUIButtonView> ("reset").button.onClick.AddListener (ResetLineup);
			SetupHeroDeployButton ();
			SetupPlayerSkillExecutionButton ();
			// The handler is added once per constructed controller and is not removed in this
			// class.
			battleController.OnShuffleCompleteEvent += () => {
				PresentAssignedHeroSkills();
			};
		}

		/// <summary>
		/// Deploys the hero list saved in the player data as the team.
		/// </summary>
		override protected void DoDeployPlayerTeam()
		{
			PlayerData playerData = dataProvider.GetData<PlayerData> ("playerData");
			DeployPlayerTeam (playerData.teamHeroes);
		}
	}
}
