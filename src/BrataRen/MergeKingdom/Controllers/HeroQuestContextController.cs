/*
 * Shows context UI over hero quest buildings and opens the hero quest popup when such a building
 * is tapped. Initialize must run before Execute, since it loads the player data that Execute reads
 * and wires the popup's close button.
 */
using Entitas;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.UI;
using BrataRen.MergeKingdom.UI.Context;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    public class HeroQuestContextController : IInitializeSystem, IExecuteSystem, TapHandler
    {
        WorldController worldController;
        ContextUIController contextUiController;
        private DataProvider dataProvider;

        private GramGUI gramGui;

        PlayerData playerData;

        public HeroQuestContextController(WorldController worldController, ContextUIController contextUiController)
        {
            this.worldController = worldController;
            this.contextUiController = contextUiController;
        }

        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            gramGui = ServiceLocator.Instance.GetService<GramGUI>();
            gramGui.GetPanelView("hero_quest_panel_popup").GetView<GramGUIButtonView>("close").AddListener(() => gramGui.ClosePanelView("hero_quest_panel_popup"));

            // Execute reads heroQuestObjects from this object each frame, so quest state changes
            // show up without a refresh call.
            playerData = dataProvider.GetData<PlayerData>("playerData"); 
        }

        public void Execute()
        {
            UpdateHeroQuestState();
        }

        private void UpdateHeroQuestState()
        {
            // Only buildings whose EntityIsHealed flag is set qualify; HealController sets that
            // flag once the building's footprint is healed.
            Entitas.Entity[] entities = Pools.sharedInstance.game.GetEntities(
                Entitas.Matcher.AllOf
                (
                    GameMatcher.GameObject
                    , GameMatcher.View
                    , GameMatcher.Grid
                    , GameMatcher.HeroQuestBuilding
                    , GameMatcher.EntityIsHealed
                )
            );

            foreach (var entity in entities)
            {
                // The first quest marked completed or in_progress decides the UI. Example: states
                // [in_progress, completed] show the cooldown UI. The return ends the whole method,
                // so any later buildings are left untouched on that call.
                foreach (PlayerHeroQuestObject playerHeroQuestObject in playerData.heroQuestObjects)
                {
                    switch (playerHeroQuestObject.questState)
                    {
                        case "completed" :
                            contextUiController.AssignContextUI("heroQuestBuidlingComplete", entity.transform);
                            return;
                        case "in_progress" :
                            contextUiController.AssignContextUI("heroQuestBuidlingCooldown", entity.transform);
                            return;
                    }
                }
                contextUiController.AssignContextUI("heroQuestBuidlingIdle", entity.transform); //shows the idle state no active or completed quest available
            }
        }

        public bool TapDown(Vector2 touchPos, Entitas.Entity tapped)
        {
            return false;
        }

        public bool TapUp(Vector2 touchPos, Entitas.Entity tapped)
        {
            // Only taps on a HERO_QUEST_BUILDING object open the popup; all other taps are
            // ignored.
            if (tapped != null && tapped.hasGameObject && tapped.gameObject.type == GameObjectType.HERO_QUEST_BUILDING)
            {
                gramGui.OpenPanelView("hero_quest_panel_popup");
            }
            return false;
        }
    }
}
