/*
 * Runs the post-battle screen. ShowBattleResult picks a reward on a win, records the outcome and
 * starts the result animation. Each close press then goes through CollectReward, which grants
 * reward entries one index at a time, plays the follow-up animation when they run out and sets
 * trophyChange. The next press leaves through CloseAfterTrophyChange, which returns to the camp
 * and commits any rank change to the player data. OnDisappear clears the per-visit state.
 */
using UnityEngine;
using UnityEngine.Events;
using Entitas;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.MergeKingdom.UI.Controller;
using BrataRen.Framework.Tutorial;

public class BattleRewardPanelController : IGramGUIController
{
	private DataProvider dataProvider;
	private GramGUI gramGUI;
	private GramGUIPanelView panelView;
	private GameConfig gameConfig;
	private PersistenceManager persistenceManager;
		
	/// <summary>
	/// When set, ChooseRewards uses the tutorial rewards from the game config instead of a weighted
	/// draw, and GiveBattleRewards skips chest tracking; OnDisappear sets it back to false.
	/// </summary>
	public bool mock;
	private int sequenceIndex;
	private BattleReward reward;
	private ActionController actionController;
	private BattleController battleController;
	private BattleRemoteController battleRemoteController;
	private TopBarController topBarController;
	/// <summary>
	/// Set once the final animation has started; the next close press then leaves the screen
	/// instead of granting more rewards.
	/// </summary>
	private bool trophyChange;
	GameObject sideSmallRankBadge;
	/// <summary>
	/// Counts tutorial rewards handed out: 0 selects the first tutorial reward and any later value
	/// the second. It is not reset in OnDisappear.
	/// </summary>
	private int tutorialRewardIndex;

	public BattleRewardPanelController(
		ActionController actionController,
		BattleController battleController,
		BattleRemoteController battleRemoteController,
		PersistenceManager persistenceManager,
		TopBarController topBarController
	)
	{
		this.actionController = actionController;
		this.battleController = battleController;
		this.battleRemoteController = battleRemoteController;
		this.persistenceManager = persistenceManager;
		this.topBarController = topBarController;
		dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
		gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
		panelView = gramGUI.GetPanelView("battle_reward");
		panelView.AssignController(this);
		panelView.GetView<GramGUIButtonView>("bl_close").AddListener(CollectReward);
		gameConfig = dataProvider.GetGameConfig();
	}

	/// <summary>
	/// Close button handler. Example with two entries: press one grants index 0 and shows index 1,
	/// press two grants index 1 and, with sequenceIndex now 2, plays the animation, press three
	/// closes. After a loss reward is null, so the first press closes.
	/// </summary>
	private void CollectReward()
	{
		if (trophyChange) {
			CloseAfterTrophyChange ();
			return;
		}
		if (reward!=null && sequenceIndex < reward.displayObject.Count) {
				GiveBattleRewards ();
				sequenceIndex++;
				// A null or empty id or action at the next index ends the sequence early, the same
				// as running past the last entry.
				if (sequenceIndex >= reward.displayObject.Count || string.IsNullOrEmpty (reward.displayObject [sequenceIndex]) || string.IsNullOrEmpty(reward.rewardAction[sequenceIndex])) {
					PlayAnimationSequence ();
				} else {
					ShowBattleRewards ();
				}
		} else {
				CloseAfterTrophyChange ();
		}
	}

	private void Close()
	{
		SystemsAdapter.SetCurrent ("camp");
		gramGUI.ChangeState("game");
	}

	private void PlayAnimationSequence() {
		GramGUIRectView view = panelView.GetView<GramGUIRectView>("battleResult");
		view.GetComponent<Animator> ().SetTrigger (animationSequence);
		Debug.Log("[REWARD SCREEN] playing " + animationSequence + " animation");
		// change rank counter on update panel
		int numTrophies = persistenceManager.GetNumPlayerTrophies ();
		UIDataContext.instance.SetValue ("game.ui.player.trophies_after", numTrophies, false);

		trophyChange = true;
	}

	string currentAnimation;
	string animationSequence;

	/// <summary>
	/// Compares the rank stored in player data with the rank the current trophy count maps to, and
	/// picks the animation triggers from the index difference. It also shows the icon and small
	/// badge of the rank to display, replacing any earlier badge.
	/// </summary>
	private void SelectAnimationSequence() {
		int numTrophies = persistenceManager.GetNumPlayerTrophies();
		PlayerData playerData = dataProvider.GetData<PlayerData> ("playerData");
		RankData playerRank = dataProvider.GetRankData (playerData.rankId);
		RankData currentRank = dataProvider.GetCurrentRank(numTrophies);

		RankData showRank;
		int diffIndex = currentRank.index - playerRank.index;
		if (diffIndex > 0) {  // do rankup
			showRank = currentRank;
			currentAnimation = "victory";
			animationSequence = "win_rank_up";
		}
		else if (diffIndex < 0 && !playerRank.cantDrop) {  // do rankdown
			showRank = currentRank;
			currentAnimation = "lose_rank_down";
		}
		else { // no rank change,just play win or lose anim
			showRank = playerRank;
			bool success = UIDataContext.instance.GetValue<bool> ("ui.popup.attack.battle.success");
			if (success) {
				currentAnimation = "victory";
				animationSequence = "win_no_rank";
			}
			else {
				currentAnimation = "lose_no_rank";
			}
		}
		UIDataContext.instance.SetValue ("game.ui.rank.rankIcon", showRank.rankIcon, false);

		CleanupSideSmallBadge();
		sideSmallRankBadge = PositionObject (showRank.rankSmallBadgePrefab, "smallBadgeContainer");
	}

	private void CloseAfterTrophyChange() {
		Close ();

		PlayerData playerData = dataProvider.GetData<PlayerData> ("playerData");
		// check rank change
		int numTrophies = persistenceManager.GetNumPlayerTrophies();
		RankData playerRank = dataProvider.GetRankData (playerData.rankId);
		RankData currentRank = dataProvider.GetCurrentRank(numTrophies);

		int diffIndex = currentRank.index - playerRank.index;
		// && binds tighter than ||, so this reads diffIndex > 0 || (diffIndex < 0 && !cantDrop).
		// Example: stored index 5, current index 3, cantDrop true gives -2 and no change.
		bool rankUpOrDrop = diffIndex > 0 || diffIndex < 0 && !playerRank.cantDrop;
		if (rankUpOrDrop) {  // rank changed
			if (currentRank.rankId != playerData.rankId) {  // rank changed, need to update
				MultiplayerTracker.TrackRank (diffIndex > 0 ? "up" : "down", "battle", playerData.rankId, currentRank.rankId);
				Debug.Log("[REWARD SCREEN] change rank from " + playerData.rankId + " to " + currentRank.rankId);
				
				// rank up reward, but only once
				if (!playerData.passedRanks.Contains (currentRank.rankId)) {
					// passedRanks lives on the player data, so a rank's one-time action runs only
					// the first time that rank is reached, in either direction.
					playerData.passedRanks.Add (currentRank.rankId);
					actionController.HandleAction (currentRank.oneTimeRewardAction, null, new Vector3 (-9, 25, 0), null, null, null);
				}
				
				// call rank popup and switch to old rank then focus to new rank, so there is animation between these two rank
				string oldRankId = playerData.rankId;
				playerData.rankId = currentRank.rankId;

				if (!TutorialSystem.IsTutorialActive ()) {
				gramGUI.ChangeState ("rank");
					RankPanelController.FocusOnRank (oldRankId, false);
				if (diffIndex > 0)
				{
						RankPanelController.FocusOnRank (playerData.rankId, true, true);
				}
				else if (diffIndex < 0)
				{
						RankPanelController.FocusOnRank (playerData.rankId, true, false);
				}
				}
			}
		}
	}

	private void CleanupSideSmallBadge() {
		if (sideSmallRankBadge != null) {
			GameObject.Destroy (sideSmallRankBadge);
			sideSmallRankBadge = null;
		}
	}

	/// <summary>
	/// Loads the prefab at the Resources path, instantiates it and parents it under the named
	/// view's RectTransform without keeping world position; the caller frees it through
	/// CleanupSideSmallBadge.
	/// </summary>
	private GameObject PositionObject(string resourcesPath, string viewId) {
		MonoBehaviour battleResultRect = panelView.GetView (viewId);
		RectTransform smallBadgeRectTransform = battleResultRect.GetComponent<RectTransform> ();
		GameObject sideSmallRankBadgePrefab = Resources.Load<GameObject> (resourcesPath);
		GameObject sideSmallRankBadge = Object.Instantiate (sideSmallRankBadgePrefab);
		sideSmallRankBadge.transform.SetParent (smallBadgeRectTransform, false);

		return sideSmallRankBadge;
	}
		
	/// <summary>
	/// Only a win picks and shows a reward; the battle end is tracked with the text "null" when
	/// there is no reward or no target.
	/// </summary>
	public void ShowBattleResult(bool win)
	{
		if (win)
		{
			ChooseRewards (win);
			ShowBattleRewards ();
		}
		string gameSparksPlayerId = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID ();
		battleRemoteController.TrackBattleEnd (reward != null ? reward.id : "null", win, gameSparksPlayerId, battleController.memberToAttack != null ? battleController.memberToAttack.id : "null");
		UIDataContext.instance.SetValue ("ui.popup.attack.battle.success", win, false);

		// Must run after the success flag is set above, because the no-rank-change branch reads it
		// to choose between win and lose.
		SelectAnimationSequence ();

		GramGUIRectView view = panelView.GetView<GramGUIRectView>("battleResult");
		view.GetComponent<Animator> ().SetTrigger (currentAnimation);
		// change rank counter on update panel
		int numTrophies = persistenceManager.GetNumPlayerTrophies ();
		UIDataContext.instance.SetValue ("game.ui.player.trophies_after", numTrophies, false);

		topBarController.RefreshTrophies ();
		
		// Replaces the icon and badge set by SelectAnimationSequence with those of the rank still
		// stored in player data; the stored rank is updated only later, in CloseAfterTrophyChange.
		PlayerData playerData = dataProvider.GetData<PlayerData> ("playerData");
		RankData playerRank = dataProvider.GetRankData (playerData.rankId);
		UIDataContext.instance.SetValue ("game.ui.rank.rankIcon", playerRank.rankIcon, false);

		CleanupSideSmallBadge();
		sideSmallRankBadge = PositionObject (playerRank.rankSmallBadgePrefab, "smallBadgeContainer");
	}

	private void ChooseRewards(bool win) 
	{
		if (reward == null) 
		{
			if (mock) 
			{
				reward = tutorialRewardIndex == 0 ? gameConfig.tutorialBattleFirstReward : gameConfig.tutorialBattleSecondReward;
				reward.id = "tutorial_reward";
				tutorialRewardIndex = tutorialRewardIndex + 1;
			}
			else
			{
				reward = dataProvider.GetWeightedBattleReward();
			}
		}
	}

	private void ShowBattleRewards() 
	{
		string displayObjectId = reward.displayObject [sequenceIndex];
		ObjectDataVO displayObject = dataProvider.GetObject (displayObjectId);

		if (displayObject != null) 
		{
			UIDataContext.instance.SetValue ("game.ui.wheel.reward.image", displayObject.imagePath, false);
			UIDataContext.instance.SetValue ("ui.popup.region.battle_reward.description", displayObject.displayName, false);
		}
	}

	/// <summary>
	/// Runs the reward action for the current index, then reports premium chests and timed bundles
	/// whose unlock cost is above zero; nothing is reported in mock mode or when the object id is
	/// not found.
	/// </summary>
	private void GiveBattleRewards() {
		string rewardId = reward.displayObject [sequenceIndex];
		string rewardAction = reward.rewardAction [sequenceIndex];
		actionController.HandleAction (rewardAction, null, new Vector3 (-9, 25, 0), null, null, null);

		ObjectDataVO displayObject = dataProvider.GetObject (rewardId);
		if (!mock && displayObject != null) {
			if (displayObject.objectType.Equals(GameObjectType.CHEST) 
				&& displayObject.HCunlockCost > 0) 
			{
				GameTracker.TrackChest("premium", "received", displayObject.id, "victory");	
			} 
			else if (displayObject.objectType.Equals(GameObjectType.TIME_CHEST) 
				&& displayObject.HCunlockCost > 0) 
			{
				GameTracker.TrackChest("timed_bundle", "received", displayObject.id, "victory");
			}
		}
	}

	public void OnRefresh()
	 {

	}
		
	public void OnAppear()
	{

	}

	/// <summary>
	/// Resets per-visit state so the next ShowBattleResult picks a new reward and starts from the
	/// first entry.
	/// </summary>
	public void OnDisappear()
	{
		mock = false;
		sequenceIndex = 0;
		reward = null;
		trophyChange = false;
		CleanupSideSmallBadge();
	}
}
