/*
 * Runs the search for a battle opponent and holds the opponent's details. When the find-opponent
 * panel appears, a bot request goes out with the player's campaign progression. The JSON reply is
 * deserialized into MemberAttackDetails, handed to BattleController and shown in the versus
 * dialog. After a configured wait, a battle token is spent and the GUI moves to the battle state.
 * The shared wasCanceled flag is set by the cancel button or a lost connection and cleared on each
 * appearance; once set, it makes the reply and delayed callbacks return early, and a later
 * connection-found event closes the panel.
 */
using System;
using System.Collections.Generic;
using Entitas;
using BrataRen.Framework;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Public field names act as the JSON keys of the bot reply, because Newtonsoft maps members by
    /// name; displayName is overwritten for AI opponents.
    /// </summary>
    public class MemberAttackDetails
    {
        public List<string> units = new List<string>();
        public List<string> towers = new List<string>();
        public string displayName;
        public string id;
        public int trophiesReward;
        /// <summary>
        /// When this is left empty, the find-opponent panel shows the "keep_0" image instead of
        /// looking up a keep object.
        /// </summary>
        public string keepId = string.Empty;
        public int kingdomLevel;
        public float difficultyMod = 0.0f;
        public bool isAI;
        public List<string> team;
        public List<string> expedition_items;
        public List<RemoteCombatData> combatData;
        public int teamPower;

        /// <summary>
        /// Set only through SetDungeonData, so IsDungeon is false for a plain deserialized
        /// opponent.
        /// </summary>
        private DungeonCampaignData dungeonCampaignData;

        public bool IsDungeon()
        {
            return dungeonCampaignData != null;
        }

        /// <summary>
        /// Replaces any existing combatData with one base-stat entry per dungeon unit id, kept in
        /// the same order. Each entry has no equipment, zero experience, promotion and star level
        /// 1, and uniqueId -1. A duplicate unit id gives a duplicate entry.
        /// </summary>
        public void SetDungeonData(DungeonCampaignData data)
        {
            dungeonCampaignData = data;

            combatData = new List<RemoteCombatData>();

            foreach (var UnitId in dungeonCampaignData.units)
            {
                var combatData = new RemoteCombatData()
                {
                    id = UnitId,
                    equipmentIds = new List<string>(),
                    experience = 0,
                    promotionLevel = 1,
                    starLevel = 1,
                    uniqueId = -1
                };

                // The prefix is required because the loop's local combatData hides the field of
                // the same name.
                this.combatData.Add(combatData);
            }
        }
    }

    public class FindOpponentDialogController : IGramGUIController
    {
        public bool mock;
        private GramGUI gramGUI;
        private DataProvider dataProvider;
        private GramGUIRectView versusDialog;
        private Animator animator;
        private Button cancelButton;
        private GameConfig gameConfig;
        private BattleController battleController;
        private bool wasCanceled;

        public FindOpponentDialogController(BattleController battleController)
        {
            this.battleController = battleController;
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            var panelView = gramGUI.GetPanelView("find_opponent_panel");
            panelView.AssignController(this);
            versusDialog = panelView.GetView<GramGUIRectView>("versusDialog");
            cancelButton = panelView.GetView<GramGUIButtonView>("cancelButton").button;
            gameConfig = dataProvider.GetGameConfig();

            // Cancel logs a funnel event and sets wasCanceled, so a reply or delayed call still in
            // flight does nothing, then fades the panel out.
            cancelButton.onClick.AddListener(() =>
            {
                var gamesparksDeviceAuthPlayerID = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();
                MultiplayerTracker.BattleFunnel(gamesparksDeviceAuthPlayerID, "null", "cancel_battle", -1, -1, -1, -1);
                wasCanceled = true;
                ClosePanel();
            });
            animator = panelView.GetComponent<Animator>();
        }

        private void OnSearchOpponentClicked()
        {
            RemoteMessageController.GetBotForCombat(dataProvider.GetPlayerCampaignProgression(),
                gsData =>
                {
                    // A reply that arrives after cancel or a lost connection is dropped, so no
                    // opponent is stored and no token is spent.
                    if (wasCanceled)
                        return;
                    // Cancel is locked once an opponent is found; ClosePanel and OnDisappear
                    // enable it again.
                    cancelButton.interactable = false;
                    var memberAttack = JsonConvert.DeserializeObject<MemberAttackDetails>(gsData.JSON);
                    if (memberAttack.isAI)
                    {
                        // Random.Range with int arguments excludes the upper bound: with 5 names,
                        // the index is 0 to 4.
                        memberAttack.displayName =
                            gameConfig.battleNames[Random.Range(0, gameConfig.battleNames.Length)];
                    }


                    UIDataContext.SetOpponentFindOpponentPanelData(memberAttack.displayName,
                        memberAttack.trophiesReward, 0,
                        memberAttack.kingdomLevel,
                        !string.IsNullOrEmpty(memberAttack.keepId) ? dataProvider.GetObject(memberAttack.keepId).imagePath : "keep_0");

                    battleController.memberToAttack = memberAttack;
                    versusDialog.gameObject.SetActive(true);

                    MergeKingdomUtils.DelayedCall(gameConfig.battleUIWaitTime, () =>
                    {
                        // Checked again because cancel or a lost connection can happen during the
                        // battleUIWaitTime delay.
                        if (wasCanceled)
                            return;
                        var tutorial_events = dataProvider.GetData<TutorialEvents>("tutorial_events", null);


                        TutorialSystem.Notify(tutorial_events.enterRegionMap);

                        var gamesparksDeviceAuthPlayerID = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();
                        MultiplayerTracker.BattleFunnel(gamesparksDeviceAuthPlayerID, memberAttack.id, "battle_match", -1, -1, -1, -1);
                        // The token is consumed only after the wait has passed uncanceled, just
                        // before entering battle.
                        dataProvider.ConsumeBattleToken();
                        gramGUI.ChangeState("battle");
                    }, false);
                },
                error =>
                {
                    // On request failure the systems switch to camp and the GUI to the game state
                    // directly, without the disappear animation ClosePanel plays.
                    SystemsAdapter.SetCurrent("camp");
                    gramGUI.ChangeState("game");
                }
            );
        }

        private void ClosePanel()
        {
            cancelButton.interactable = true;
            animator.SetTrigger("OnDisappear");
            // The state change and panel close wait one second after the disappear trigger.
            MergeKingdomUtils.DelayedCall(1.0f, () =>
            {
                SystemsAdapter.SetCurrent("camp");
                gramGUI.ChangeState("game");
                gramGUI.ClosePanelView("find_opponent_panel");
            }, false);
        }

        public void OnRefresh()
        {
        }

        public void OnAppear()
        {
            animator.SetTrigger("OnAppear");
            wasCanceled = false;
            // Each appearance clears the cancel flag and starts a new search; the versus dialog
            // stays hidden until a reply fills it.
            OnSearchOpponentClicked();
            versusDialog.gameObject.SetActive(false);
            // These handlers are added on every appearance and removed when the panel disappears.
            ConnectionManager.OnConnectionLost += ConnectionManagerOnOnConnectionLost;
            ConnectionManager.OnConnectionFound += ConnectionManagerOnOnConnectionFound;
        }

        /// <summary>
        /// The panel closes on reconnection only if the search was canceled meanwhile, by the
        /// button or by a lost connection.
        /// </summary>
        private void ConnectionManagerOnOnConnectionFound()
        {
            if (wasCanceled)
            {
                ClosePanel();
            }
        }

        private void ConnectionManagerOnOnConnectionLost()
        {
            // A lost connection marks the search as canceled, so a late reply is ignored and the
            // next reconnection closes the panel.
            wasCanceled = true;
        }

        public void OnDisappear()
        {
            cancelButton.interactable = true;
            mock = false;
            ConnectionManager.OnConnectionLost -= ConnectionManagerOnOnConnectionLost;
            ConnectionManager.OnConnectionFound -= ConnectionManagerOnOnConnectionFound;
        }
    }
}
