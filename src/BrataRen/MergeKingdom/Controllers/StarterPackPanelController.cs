/*
 * Runs the starter pack offer. Update counts down the offer timer and publishes its time and
 * visibility to the UI data context. The top bar button opens one of two panel variants, chosen by
 * whether any listed dragoon item has been discovered. When the panel appears it fetches store
 * items and shows the price or an error. Buy runs the store purchase, applies the configured
 * reward action, marks the pack bought and saves, then verifies the transaction, and verification
 * only affects tracking. OpenStarterPack sets panelId, hasDiscoveredDragoon and funnelSuffix,
 * which FetchSuccess and Buy read afterwards.
 */
using UnityEngine;
using BrataRen.MergeKingdom.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.GUI;
using BrataRen.DungeonRaiders.Shopping;
using BrataRen.Framework.Services.Store;

using BrataRen.MergeKingdom.Tracker;

namespace BrataRen.MergeKingdom.Controllers
{
	public class StarterPackPanelController : IGramGUIController
	{
		private GameConfig gameConfig;
		private PlayerData playerData;
		private WorldController worldController;
		private ActionController actionController;
		private PersistenceManager persistenceManager;

		private GramGUI gramGUI;
		private StoreProvider storeProvider;
		private PurchaseVerifier purchaseVerifier;
		private DataProvider dataProvider;

		/// <summary>
		/// These four fields are set together in OpenStarterPack, so they always describe the same
		/// panel variant; panelId is null until OpenStarterPack has run.
		/// </summary>
		private string panelId;
		private string stateId;
		/// <summary>
		/// Buy's success callback uses this flag to pick between starterPackOnBuyAction_1 and _0,
		/// so the reward matches the variant the player saw.
		/// </summary>
		private bool hasDiscoveredDragoon;
		private string funnelSuffix;

		public StarterPackPanelController(WorldController worldController, ActionController actionController, PersistenceManager persistenceManager)
		{
			this.worldController = worldController;
			this.actionController = actionController;
			this.persistenceManager = persistenceManager;

			storeProvider = ServiceLocator.Instance.GetService<StoreProvider>();
			gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
			dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
			gameConfig = dataProvider.GetGameConfig();

			// Both panel variants share this controller and the same Buy and Close handlers; only
			// which one is shown differs.
			var panelView = gramGUI.GetPanelView("starter_pack_0");
			panelView.AssignController(this);

			panelView.GetView<GramGUIButtonView>("buy").AddListener(Buy);
			panelView.GetView<GramGUIButtonView>("close_1").AddListener(Close);
			panelView.GetView<GramGUIButtonView>("close_2").AddListener(Close);

			panelView = gramGUI.GetPanelView("starter_pack_1");
			panelView.AssignController(this);

			panelView.GetView<GramGUIButtonView>("buy").AddListener(Buy);
			panelView.GetView<GramGUIButtonView>("close_1").AddListener(Close);
			panelView.GetView<GramGUIButtonView>("close_2").AddListener(Close);

			panelView = gramGUI.GetPanelView("top_bar");
			panelView.GetView<GramGUIButtonView>("open_starter_pack").AddListener(OpenStarterPack);

			playerData = dataProvider.GetData<PlayerData>("playerData");
			purchaseVerifier = new PurchaseVerifier();
		}

		public void OpenStarterPack()
		{
			// Always using exploration igloo and tower in first funnel, so don't need them
			// dragoon_upper_point_0, dragoon_chest_entrance_0, dragoon_knight_training_0, dragoon_skull_fountain_0
			hasDiscoveredDragoon = dataProvider.HasDiscoveredItem("dragoon_summoning_stone_0")
				|| dataProvider.HasDiscoveredItem("dragoon_pedestal")
				|| dataProvider.HasDiscoveredItem("dragoon_pedestal_cracked")
				|| dataProvider.HasDiscoveredItem("dragoon_hut_0")
				|| dataProvider.HasDiscoveredItem("dragoon_hut_1");
			// Example: if only "dragoon_hut_0" has been discovered, the panel and state become
			// "starter_pack_1" and the suffix "_1", so the store funnel source reads "in_game_1".
			panelId = hasDiscoveredDragoon ? "starter_pack_1" : "starter_pack_0";
			stateId = hasDiscoveredDragoon ? "starter_pack_1" : "starter_pack_0";
			funnelSuffix = hasDiscoveredDragoon ? "_1" : "_0";

			gramGUI.ChangeState(stateId);
			// The store funnel receives the remaining time truncated to whole seconds (125.7
			// becomes 125), while the offer funnel below receives the float unchanged.
			EconomyTracker.TrackStoreFunnel("starterPackOpen", gameConfig.starterPackId, "in_game" + funnelSuffix, (int)playerData.starterPackRemainingTime);
			// ITA
			StoreItemData itaData = this.storeProvider.GetStoreItemWithID(this.gameConfig.starterPackId);
			if (itaData != null)
			{
				EconomyTracker.TrackOfferFunnel("click", itaData.id, playerData.starterPackRemainingTime);
			}
			// ITA
		}

		public void Update()
		{
			// The countdown only runs while the pack is unpurchased and the player level has
			// reached starterPackLevelEnable; in every other case the entry point is hidden.
			if (!playerData.starterPackPurchase 
				&& dataProvider.GetPlayerLevel() >= gameConfig.starterPackLevelEnable)
			{
				if (playerData.starterPackRemainingTime > 0f)
				{
					// Unscaled delta time keeps the countdown running even when Time.timeScale is
					// changed.
					playerData.starterPackRemainingTime -= Time.unscaledDeltaTime;
					if (playerData.starterPackRemainingTime < 0f)
					{
						playerData.starterPackRemainingTime = 0f;
					}

					// Example: 1800 seconds remaining of a 3600 second starterPackTime gives 0.5.
					float perc = playerData.starterPackRemainingTime / gameConfig.starterPackTime;
					UIDataContext.instance.SetValue("game.ui.starter_pack.time_perc", perc);
					UIDataContext.instance.SetValue("game.ui.starter_pack.time", MergeKingdomUtils.GetFormattedTime(playerData.starterPackRemainingTime));
				}

				// This method never refills the timer, so once it hits zero the block above is
				// skipped and the offer stays disabled.
				UIDataContext.instance.SetValue("game.ui.starter_pack.enabled", playerData.starterPackRemainingTime > 0f);
			}
			else
			{
				UIDataContext.instance.SetValue("game.ui.starter_pack.enabled", false);
			}
		}

		private void Close()
		{
			gramGUI.ChangeState("game");
		}

		public void OnRefresh()
		{
			// OnDisappear is empty, so a refresh amounts to re-running the store fetch in
			// OnAppear.
			OnDisappear();
			OnAppear();
		}

		public void OnAppear()
		{
			// Both the panel content and the error are hidden until FetchSuccess reports the fetch
			// result.
			UIDataContext.instance.SetValue("game.ui.starter_pack.error", false);
			UIDataContext.instance.SetValue("game.ui.starter_pack.panel", false);

			gramGUI.OpenPanelView("loading_transparent");
			storeProvider.FetchStoreItem(FetchSuccess);
		}

		private void FetchSuccess(bool success)
		{
			// The loading overlay opened in OnAppear is closed here before the result is checked,
			// so it never stays open.
			gramGUI.ClosePanelView("loading_transparent");

			if (success)
			{
				StoreItemData storeItem = storeProvider.GetStoreItemWithID(gameConfig.starterPackId);
				if (storeItem != null)
				{
					UIDataContext.instance.SetValue("game.ui.starter_pack.price", storeItem.priceText);
					UIDataContext.instance.SetValue("game.ui.starter_pack.error", false);
					UIDataContext.instance.SetValue("game.ui.starter_pack.panel", true);

					// Animate the banner
					Animator animator = gramGUI.GetPanelView(panelId).GetView("animation").GetComponent<Animator>();
					animator.SetTrigger("start");

					// ITA
					EconomyTracker.TrackOfferFunnel("pop_up", storeItem.id, playerData.starterPackRemainingTime);
					// ITA
				}
				else
				{
					UIDataContext.instance.SetValue("game.ui.starter_pack.error", true);
					UIDataContext.instance.SetValue("game.ui.starter_pack.panel", false);
				}
			}
			else
			{
				UIDataContext.instance.SetValue("game.ui.starter_pack.error", true);
				UIDataContext.instance.SetValue("game.ui.starter_pack.panel", false);
			}
		}

		public void OnDisappear()
		{
		}

		private void Buy()
		{
			StoreItemData starterPackItem = storeProvider.GetStoreItemWithID(gameConfig.starterPackId);

			// The overlay is closed again in the error and success callbacks below.
			gramGUI.OpenPanelView("loading_transparent");
			EconomyTracker.TrackStoreFunnel("itemClicked", gameConfig.starterPackId, "starter_pack_panel" + funnelSuffix, (int)playerData.starterPackRemainingTime);
			// ITA
			EconomyTracker.TrackOfferFunnel("button_click", starterPackItem.id, playerData.starterPackRemainingTime);
			// ITA
			storeProvider.PurchaseStoreItemWithID<StoreItemData>(
				gameConfig.starterPackId, 
				storeItem =>
				{
					return true;
				},
				storeError =>
				{
					// On failure the panel stays open, so the player can retry Buy.
					gramGUI.ClosePanelView("loading_transparent");
					EconomyTracker.TrackStoreFunnel("cancel", gameConfig.starterPackId, "starter_pack_panel" + funnelSuffix, (int)playerData.starterPackRemainingTime);
					Debug.LogError("Could not purchase " + gameConfig.starterPackId + " " + storeError);

					// ITA
					if (starterPackItem.isLimited)
					{
						EconomyTracker.TrackOfferFunnel("puchase_failed", starterPackItem.id, playerData.starterPackRemainingTime);
					}
					// ITA
				},
				(storeItem, transactionId) =>
				{
					// The reward is granted and the purchase is saved before verification
					// finishes; the verification result below only changes which tracking events
					// are sent.
					gramGUI.ClosePanelView("loading_transparent");

					string actionData = hasDiscoveredDragoon ? gameConfig.starterPackOnBuyAction_1 : gameConfig.starterPackOnBuyAction_0;

					actionController.HandleAction(actionData, null, new Vector3(-9f, 25f, 0f));

					// Setting this flag stops the countdown in Update and hides the starter pack
					// entry on the next frame.
					playerData.starterPackPurchase = true;
					persistenceManager.SavePlayerData();

					Close();

					purchaseVerifier.VerifyPurchase(storeItem, transactionId,
						success =>
						{
							if (success)
							{
								EconomyTracker.TrackStoreFunnel("success", gameConfig.starterPackId, "starter_pack_panel" + funnelSuffix, (int)playerData.starterPackRemainingTime);

								// ITA
								EconomyTracker.TrackOfferFunnel("purchase_completed", starterPackItem.id, playerData.starterPackRemainingTime);
								// ITA
								Debug.Log("Transaction verified " + transactionId);
							}
							else
							{
								EconomyTracker.TrackStoreFunnel("cheater_success", gameConfig.starterPackId, "starter_pack_panel" + funnelSuffix, (int)playerData.starterPackRemainingTime);

								Debug.LogError("Could not verify the transaction " + transactionId);
								// ITA
								EconomyTracker.TrackOfferFunnel("purchase_completed_cheater", starterPackItem.id, playerData.starterPackRemainingTime);
								// ITA
							}
						}
					);
				}
			);
		}
	}
}
