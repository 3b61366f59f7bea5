/*
 * Runs the popup that shows and acts on the item the player has selected on the grid. A tap
 * selects a ground-spawned grid entity: it puts a particle marker over the entity's cell and
 * publishes the entity's data to UIDataContext. Top-bar buttons slide the popup in or out, or
 * sell, trash, confirm or inspect the selected entity; removing it destroys it through
 * ObjectFactory and then clears the selection. selectedEntity and selectedFX hold the shared
 * state. A static ObjectFactory.OnDestroyEntity subscription clears the selection when that entity
 * is destroyed by other code.
 */
using Entitas;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Tracker;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Every input handler here returns false; only TapDown changes the selection, while drag and
    /// double tap hide the marker and leave the entity selected.
    /// </summary>
    public class SelectionPopupController : IGramGUIController, TapHandler, DragHandler, DoubleTapHandler
    {
        private GramGUI gramGUI;
        private DataProvider dataProvider;
        private ObjectFactory objectFactory;
        private IsoTransform isoTransform;
        /// <summary>
        /// The entity shown in the popup, or null when nothing is selected; sell, trash, confirm
        /// and info all act on it.
        /// </summary>
        private Entity selectedEntity;
        private RectTransform selectionPopup;
        /// <summary>
        /// The marker particle over the selected cell; when replaced, the old one is deactivated
        /// rather than destroyed.
        /// </summary>
        private GameObject selectedFX;
        private AudioService audioService;


        /// <summary>
        /// All services must already be registered with ServiceLocator, and the "top_bar" panel
        /// views must exist, because the constructor resolves and wires them immediately.
        /// </summary>
        public SelectionPopupController()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
            isoTransform = ServiceLocator.Instance.GetService<IsoTransform>();
            audioService = ServiceLocator.Instance.GetService<AudioService>();
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            GramGUIPanelView topBarView = gramGUI.GetPanelView("top_bar");
            topBarView.GetView<GramGUIButtonView>("openSelectionPopup").AddListener(OpenSelectionPopup);
            topBarView.GetView<GramGUIButtonView>("closeSelectionPopup").AddListener(CloseSelectionPopup);
            topBarView.GetView<GramGUIButtonView>("sellSelectionPopup").AddListener(SellItem);
            topBarView.GetView<GramGUIButtonView>("trashSelectionPopup").AddListener(DestroyItem);
            topBarView.GetView<GramGUIButtonView>("confirmSelectionPopup").AddListener(ConfirmAction);
            topBarView.GetView<GramGUIButtonView>("infoSelectionPopup").AddListener(OpenItemInfo);
            // Leaving the item-details panel returns the GUI to the "game" state, which
            // OpenItemInfo left.
            gramGUI.GetPanelView("discovery_journal_object_details").GetView<GramGUIButtonView>("close").AddListener(() => gramGUI.ChangeState("game"));

            selectionPopup = topBarView.GetView("selectionPopup").GetComponent<RectTransform>();
            // The popup starts with no item shown until the first valid selection.
            UIDataContext.SetSelectionPopupItemState(false);
            // The event is static, so the subscription outlives any single panel; the finalizer
            // removes it.
            ObjectFactory.OnDestroyEntity += UpdateSelectionPopupWhenDestroyingEntity;
        }

        ~SelectionPopupController()
        {
            ObjectFactory.OnDestroyEntity -= UpdateSelectionPopupWhenDestroyingEntity;
        }

        /// <summary>
        /// When the selected entity is destroyed elsewhere, passing null runs the deselect branch
        /// of PopulateSelectionPopup.
        /// </summary>
        private void UpdateSelectionPopupWhenDestroyingEntity(Entity entity)
        {
            if (selectedEntity == entity)
            {
                PopulateSelectionPopup(null);
            }
        }

        private void OpenSelectionPopup()
        {
            // Cancelling first stops an open and a close tween from fighting when the buttons are
            // pressed in quick succession.
            LeanTween.cancel(selectionPopup.gameObject);
            LeanTween.move(selectionPopup, Vector3.zero, 0.3f);
            UIDataContext.SetSelectionPopupState(true);
        }

        public void CloseSelectionPopup()
        {
            LeanTween.cancel(selectionPopup.gameObject);
            // The popup slides 180 units down over 0.3 s instead of being hidden.
            LeanTween.move(selectionPopup, new Vector3(0, -180, 0), 0.3f);		
			UIDataContext.SetSelectionPopupState(false);
			// Closing the popup also drops any pending sell or trash confirmation.
			UIDataContext.SetSelectedPopupConfirmation(false);
        }

        private void SellItem()
        {
            if (selectedEntity != null)
            {
                ObjectDataVO objectData = dataProvider.GetObject(selectedEntity.gameObject.id);
                // Items flagged requestSellConfirmation only raise the confirmation state here;
                // the sale itself happens in ConfirmAction.
                if (objectData.requestSellConfirmation)
                {
                    UIDataContext.SetSelectedPopupConfirmation(true);
                }
                else
                {
                    dataProvider.AddSoftCurrency(objectData.goldValue, true);
                    // The effect position is read from selectedEntity before the entity is
                    // destroyed two lines below.
                    objectFactory.CreateParticleFX("spawnCoinFromTreasury", selectedEntity.GetPosition());
                    audioService.PlayEffect("sell_tem");
                    objectFactory.DestroyGameEntity(selectedEntity);
                    PopulateSelectionPopup(null);

                    // Update the shop button when needed
                    if (!dataProvider.IsShopEnabled())
                    {
                        UIDataContext.SetShopAvailable(true, dataProvider.GetGameConfig().startCoinAmount);
                    }

                    EconomyTracker.TrackEarn("gold", "sell", objectData.goldValue, objectData.objectType.ToString(), objectData.id, objectData.level);
                }

            }
        }

        private void DestroyItem()
        {
            if (selectedEntity != null)
            {
                ObjectDataVO objectData = dataProvider.GetObject(selectedEntity.gameObject.id);
                // The same flag as in SellItem, so trashing a flagged item also waits for
                // ConfirmAction.
                if (objectData.requestSellConfirmation)
                {
                    UIDataContext.SetSelectedPopupConfirmation(true);
                }
                else
                {
                    objectFactory.CreateParticleFX("itemTrashFX", selectedEntity.GetPosition());
                    audioService.PlayEffect("trash_item");
                    objectFactory.DestroyGameEntity(selectedEntity);
                    PopulateSelectionPopup(null);

                    // Removals are tracked with currency "NULL" and amount -1, since no gold is
                    // earned.
                    EconomyTracker.TrackEarn("NULL", "remove", -1, objectData.objectType.ToString(), objectData.id, objectData.level);
                }
            }
        }

        /// <summary>
        /// The outcome depends on goldValue, not on which button raised the confirmation: goldValue
        /// 50 sells for 50 gold, while goldValue 0 plays the trash effect and pays nothing.
        /// selectedEntity must be non-null here.
        /// </summary>
        private void ConfirmAction()
        {
            ObjectDataVO objectData = dataProvider.GetObject(selectedEntity.gameObject.id);

            if (objectData.goldValue > 0)
            {
                dataProvider.AddSoftCurrency(objectData.goldValue, true);
                objectFactory.CreateParticleFX("spawnCoinFromTreasury", selectedEntity.GetPosition());
                audioService.PlayEffect("sell_tem");

                EconomyTracker.TrackEarn("gold", "sell", objectData.goldValue, objectData.objectType.ToString(), objectData.id, objectData.level);
            }
            else
            {
                objectFactory.CreateParticleFX("itemTrashFX", selectedEntity.GetPosition());
                audioService.PlayEffect("trash_item");

                EconomyTracker.TrackEarn("NULL", "remove", -1, objectData.objectType.ToString(), objectData.id, objectData.level);
            }

            objectFactory.DestroyGameEntity(selectedEntity);
            PopulateSelectionPopup(null);
        }

        private void OpenItemInfo()
        {
            // The popup is closed before the state changes to the details panel.
            CloseSelectionPopup();

            UIDataContext.SetSelectedChainElement(selectedEntity.gameObject.id);

            // The chain is only published when one lists this item's id; the details state opens
            // either way.
            DiscoveryChain chain = GetSelectedObjectChain();
            if (chain != null)
            {
                UIDataContext.SetSelectedDiscoveryChain(chain);
            }

            gramGUI.ChangeState("discovery_journal_object_details");

        }

        /// <summary>
        /// A non-null entity that has game-object and grid components selects it, but only if its
        /// data says SpawnType.ONGROUND; other entities leave the current selection unchanged. A
        /// null or unusable entity deselects. The confirmation flag is reset in every case.
        /// </summary>
        private void PopulateSelectionPopup(Entity entity)
        {
            // NEW SELECT
            if (entity != null && entity.hasGameObject && entity.hasGrid)
            {
                ObjectDataVO objectData = dataProvider.GetObject(entity.gameObject.id);

                if (objectData.spawnType.Equals(SpawnType.ONGROUND))
                {
                    // The previous marker is hidden before the new selection takes over.
                    if (selectedFX != null)
                    {
                        selectedFX.SetActive(false);
                    }

                    selectedEntity = entity;

                    // A marker is only created when the entity sits in a cell.
                    if (selectedEntity.hasGrid && selectedEntity.grid.cell != null)
                    {
                        // The cell's row and column are converted to the centre of the isometric
                        // tile, where the marker is placed.
                        Vector2 cellPosition = isoTransform.CartToIsoCenter(selectedEntity.grid.cell.row, selectedEntity.grid.cell.column);
                        selectedFX = objectFactory.CreateParticleFX("selectedObjectFX", cellPosition);
                    }

                    UIDataContext.SetSelectionPopupItemState(true);
                    UIDataContext.SetSelectedPopupInfo(objectData);
                    audioService.PlayEffect("select_item");

                    //Update view of item info btn if necessary
                    UIDataContext.instance.SetValue("game.ui.selectionPopup.info", GetSelectedObjectChain() != null);
                }
            }
            // DESELECT
            else if (selectedEntity != null)
            {
                selectedEntity = null;

                // The deselect sound only plays when a marker was still showing; after a drag or
                // double tap it has already been cleared.
                if (selectedFX != null)
                {
                    selectedFX.SetActive(false);
                    selectedFX = null;
                    audioService.PlayEffect("deselect_item");
                }

                UIDataContext.SetSelectionPopupItemState(false);
            }

            UIDataContext.SetSelectedPopupConfirmation(false);
        }

        /// <summary>
        /// Linear search over the journal chains; the first chain listing the selected id is
        /// returned, and null if none does. selectedEntity must be non-null.
        /// </summary>
        private DiscoveryChain GetSelectedObjectChain()
        {
            List<DiscoveryChain> chains = dataProvider.GetData<DiscoveryChainRoot>("discovery_journal_data").root;

            foreach (DiscoveryChain chain in chains)
            {
                if (chain.elementsId.Contains(selectedEntity.gameObject.id))
                {
                    return chain;
                }
            }

            return null;
        }

        public bool TapDown(Vector2 touchPos, Entity tapped)
        {
            // Tapping empty ground passes a null entity, which deselects.
            PopulateSelectionPopup(tapped);
            return false;
        }

        public bool TapUp(Vector2 touchPos, Entity tapped)
        {
            return false;
        }

        /// <summary>
        /// Dragging hides the marker but keeps selectedEntity, so the popup buttons still act on
        /// it.
        /// </summary>
        public bool StartDrag(Vector2 touchPos, Entity dragged)
        {
            if (selectedFX != null)
            {
                selectedFX.SetActive(false);
                selectedFX = null;
            }

            return false;
        }

        public bool Drag(Vector2 touchPos, Entity dragged)
        {
            return false;
        }

        public bool EndDrag(Vector2 touchPos, Entity dragged)
        {
            return false;
        }

        /// <summary>
        /// Double tap clears the marker in the same way as StartDrag.
        /// </summary>
        public bool DoubleTap(Vector2 touchPos, Entity doubleTapped)
        {
            if (selectedFX != null)
            {
                selectedFX.SetActive(false);
                selectedFX = null;
            }

            return false;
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
    }
}
