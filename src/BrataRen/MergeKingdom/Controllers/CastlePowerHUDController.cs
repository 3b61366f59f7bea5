/*
 * Polls player data every frame to drive the castle power HUD and the level-up popup, and chains
 * the follow-up popups shown when that popup closes. Execute pushes the castle bar visibility and
 * the experience value into UIDataContext only when they change. It reads the player level only
 * after an experience change, and opens "levelup_popup" when the level rose. The constructor wires
 * the buttons of the level-up, kingdom name and review panels, so those panels must already exist
 * in GramGUI. Closing the level-up popup runs the kingdom name, starter pack, review and mission
 * checks in that order, and starterPackPanelController has to be set before the starter pack check
 * can open its panel.
 */
using Entitas;
using UnityEngine;
using BrataRen.Framework;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using BrataRen.MergeKingdom.Data;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Controllers
{
    public class CastlePowerHUDController : IExecuteSystem, IGramGUIController
    {
        DataProvider dataProvider;
        GramGUI gramGUI;
        GramGUIPanelView panel;

        /// <summary>
        /// Last visibility pushed to UIDataContext; it is compared each frame so the state is only
        /// set when it changes.
        /// </summary>
        private bool showCastleBar = false;
        /// <summary>
        /// Starts at -1 so the first Execute pushes the current experience, even when that is zero.
        /// </summary>
        private int cachedExperience = -1;
        /// <summary>
        /// The level seen last; -1 until the first Execute, so the level the game starts at opens
        /// no popup.
        /// </summary>
        private int cachedLevel = -1;
        PersistenceManager persistanceManager;
        MissionController missionController;

        //public accessors
        public StarterPackPanelController starterPackPanelController;

        public CastlePowerHUDController(PersistenceManager persistanceManager, MissionController missionController)
        {
            this.persistanceManager = persistanceManager;
            this.missionController = missionController;
            this.dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            this.gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            panel = gramGUI.GetPanelView("levelup_popup");
            panel.AssignController(this);

            panel.GetView<GramGUIButtonView>("close").button.onClick.AddListener(Close);
            GramGUIPanelView kingdomNamePanel = gramGUI.GetPanelView("kingdom_name");
            InputField kingdomNameField = kingdomNamePanel.GetView<GramGUIRectView>("nameField").GetComponent<InputField>();
            kingdomNamePanel.GetView<GramGUIButtonView>("ok").AddListener(() => SetKingdomName(kingdomNameField.text));
            gramGUI.GetPanelView("ask_for_review").GetView<GramGUIButtonView>("close").AddListener(() => gramGUI.ClosePanelView("ask_for_review"));
            showCastleBar = false;
        }

        public void Execute()
        {
            var playerData = dataProvider.GetData<PlayerData>("playerData");
            // The bar shows once any experience is held: an experience of 0 hides it and any other
            // value shows it.
            var show = (playerData.experience != 0);
            if (showCastleBar != show)
            {
                showCastleBar = show;
                UIDataContext.SetCastlePowerState(showCastleBar);
            }
            if (cachedExperience != playerData.experience)
            {
                cachedExperience = playerData.experience;
                UIDataContext.SetPlayerExperience(playerData.experience);
                // The level-up popup opens when the level rises.
                int level = dataProvider.GetPlayerLevel();
                if (cachedLevel >= 0 && level > cachedLevel)
                {
                    gramGUI.OpenPanelView("levelup_popup");
                }
                // The level is cached after every experience change, not only after a rise, so a
                // later rise is measured against the newest level.
                cachedLevel = level;
            }
        }

        #region IGramGUIController implementation

        public void OnRefresh()
        {
            
        }

        public void OnDisappear()
        {
            
        }

        public void OnAppear()
        {
            panel.GetComponent<Animator> ().SetTrigger ("start");
            UIDataContext.SetLevelUpPopup(dataProvider.GetPlayerLevelForUI().ToString());
        }

        #endregion

        private void Close()
        {
            // The popup closes first; each of the checks below may then open another panel.
            gramGUI.ClosePanelView("levelup_popup");

            CheckKingdomNamePopup();
            CheckStarterPack();

            CheckAskForReview();

            // The test is strictly greater: with unlockMissionAtPlayerLevel at 3, closing at level
            // 4 tries to add a mission and closing at level 3 does not.
            if(this.dataProvider.GetPlayerLevel() > this.dataProvider.GetGameConfig().unlockMissionAtPlayerLevel)
            {
                missionController.TryAddMission();
            }
        }   

        public void CheckKingdomNamePopup()
        {
            // This matches one exact level, so the name panel is offered only when the popup
            // closes at displayKingdomNameAtLevel and no name has been saved yet.
            if (dataProvider.GetPlayerLevel () == dataProvider.GetGameConfig ().displayKingdomNameAtLevel && !persistanceManager.IsKingdomNameSet ()) {
                gramGUI.OpenPanelView ("kingdom_name", true);
            }
        }

        /// <summary>
        /// An empty name is refused and the panel stays open; a name is saved and closes it.
        /// </summary>
        private void SetKingdomName(string kingdomName)
        {
            if (string.IsNullOrEmpty(kingdomName))
                return;
            dataProvider.GetPlayerData().kingdomName = kingdomName;
            persistanceManager.SavePlayerData();
            gramGUI.ClosePanelView("kingdom_name");
        }

        public void CheckStarterPack()
        {
            var gameConfig = dataProvider.GetGameConfig();
            var playerData = dataProvider.GetData<PlayerData> ("playerData");
            if (gameConfig == null || playerData == null || playerData.hasShownStarterPack == true)
                return;
            // The remaining time is reset to the configured length on every call that gets this
            // far, even when the level is still too low to show the pack.
            playerData.starterPackRemainingTime = gameConfig.starterPackTime;
            if (dataProvider.GetPlayerLevel () >= gameConfig.starterPackLevelEnable)
            {
                EconomyTracker.TrackOfferFunnel("pop_up", "com.brataren.mergekingdom.starterpack", playerData.starterPackRemainingTime);
                // The flag is set before the panel opens, so the early return above keeps later
                // level-ups from offering the pack again.
                playerData.hasShownStarterPack = true;
                starterPackPanelController.OpenStarterPack();
                EconomyTracker.TrackStoreFunnel("starterPackOpen", gameConfig.starterPackId, "levelUpPanel", gameConfig.starterPackTime);
            }
        }

        public void CheckAskForReview(){
            //check to ask for review
            if (dataProvider.GetAskForReview ()) {
                gramGUI.OpenPanelView("ask_for_review", false);
            }
        }

    }

}
