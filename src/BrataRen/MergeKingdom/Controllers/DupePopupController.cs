/*
 * Controls the popup for buying a pending dupe early with gems. TapUp stores the tapped entity
 * under "ui.popup.dupe.selected" and opens the panel. OnAppear reads it back into selected and
 * fills the title, image, level and price, or closes when the entity is no longer a timed dupe.
 * Buying spends the price and runs a spawn action for the duplicated object that destroys the dupe
 * entity. With too few gems, the player is sent to the currency shop at the gem packs instead.
 */
using Entitas;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Tutorial;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Shows the gem purchase for a pending duplicate. As an execute system it refreshes the timer
    /// every frame and closes itself once the entity loses its dupe or timed action. A tap on a
    /// dupe opens it.
    /// </summary>
    public class DupePopupController : IGramGUIController, IExecuteSystem, TapHandler
    {
        private DataProvider dataProvider;
        private GramGUI gramGui;
        private GramGUIPanelView panelView;
        private ActionController actionController;
        /// <summary>
        /// Null while the popup is closed, which makes Execute and OnBuyDupe do nothing.
        /// </summary>
        private Entity selected;

        public DupePopupController(ActionController actionController)
        {
            this.actionController = actionController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            gramGui = ServiceLocator.Instance.GetService<GramGUI>();
            panelView = gramGui.GetPanelView("dupe_popup");
            panelView.AssignController(this);
            panelView.GetView<GramGUIButtonView>("close").button.onClick.AddListener(Close);
            panelView.GetView<GramGUIButtonView>("buy").button.onClick.AddListener(OnBuyDupe);
        }

        private void Close()
        {
            gramGui.ClosePanelView("dupe_popup");
            selected = null;
            GameTracker.TrackUI("dupe_panel_close", "dupe_panel");
        }

        /// <summary>
        /// Rerunning OnAppear re-reads the selected entity from UIDataContext and refreshes all
        /// fields; OnDisappear has no work of its own.
        /// </summary>
        public void OnRefresh()
        {
            OnDisappear();
            OnAppear();
        }

        public void OnAppear()
        {
            selected = UIDataContext.instance.GetValue<Entity>("ui.popup.dupe.selected");
            // Both components are required because the price comes from dupe and the countdown
            // from timedAction.
            if (selected == null || !selected.hasDupe || !selected.hasTimedAction)
            {
                Close();
            }
            else
            {
                var objectDataVo = dataProvider.GetObjectFast(selected.dupe.dupedObjectId);
                UIDataContext.instance.SetValue("ui.popup.dupe.title", objectDataVo.displayName, false);
                UIDataContext.instance.SetValue("ui.popup.dupe.image", objectDataVo.imagePath, false);
                UIDataContext.instance.SetValue("ui.popup.dupe.level", $"lvl {objectDataVo.level}", false);
                UIDataContext.instance.SetValue("ui.popup.dupe.price", selected.dupe.dupePrice, false);

                GameTracker.TrackUI("dupe_panel_open", "game");
            }
        }

        public void OnDisappear()
        {
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            if (tapped != null && tapped.hasDupe)
            {
                UIDataContext.instance.SetValue("ui.popup.dupe.selected", tapped);
                gramGui.OpenPanelView("dupe_popup");
            }
            return false;
        }

        public void Execute()
        {
            if (selected != null)
            {
                if (selected.hasDupe && selected.hasTimedAction)
                {
                    UIDataContext.instance.SetValue("ui.popup.dupe.time.text",
                        MergeKingdomUtils.GetFormattedTime(selected.timedAction.targetTime), false);
                    // The slider value is targetTime over initTime: with 30 and 120 it shows 0.25.
                    UIDataContext.instance.SetValue("ui.popup.dupe.time.slider",
                        selected.timedAction.targetTime / selected.timedAction.initTime, false);
                }
                else
                {
                    Close();
                }
            }
        }

        private void OnBuyDupe()
        {
            if (selected != null && selected.hasDupe)
            {
                // The gem balance is checked against the price before anything is tracked or
                // spent.
                if (dataProvider.HasHC(selected.dupe.dupePrice))
                {
                    var dupeVo = dataProvider.GetObjectFast(selected.dupe.dupedObjectId);
                    GameTracker.TrackDupe("purchase", (int) selected.timedAction.targetTime,
                        dupeVo.objectType.ToString(), dupeVo.id, dupeVo.level,
                        selected.dupe.dupePrice, selected.gameObject.uniqueId, false);

                    // Both trackers and SpendGem read dupePrice before it is overwritten with -1
                    // on the next lines.
                    EconomyTracker.TrackSpend("gem", "dupe", selected.dupe.dupePrice, dupeVo.objectType.ToString(),
                        dupeVo.id, dupeVo.level);

                    dataProvider.SpendGem(selected.dupe.dupePrice);
                    selected.dupe.dupePrice = -1;
                    var actionData = new ActionData();
                    actionData.type = ActionType.SPAWN;
                    actionData.resultCount = 1;
                    actionData.id = "dupe_spawn";
                    actionData.resultId = selected.dupe.dupedObjectId;
                    // With destroyTrigger true the dupe entity is removed by the spawn, and the
                    // popup is closed right after.
                    actionData.destroyTrigger = true;
                    actionData.resultFX = "dupeFX";
                    actionController.HandleAction(actionData, selected, null);
                    Close();
                }
                else
                {
                    // The shop opens while the popup stays open and selected is kept, so the
                    // countdown keeps updating.
                    gramGui.ChangeState("currency_shop_popup");
                    ShopCurrencyPanelController.SlideToFirstType(StoreItemType.GemPack);
                    EconomyTracker.TrackStoreFunnel("storeOpen", "null", "dupe_panel", -1);
                }
            }
        }
    }
}
