/*
 * Draws charge and icon context UI over hero pedestals on living cells every frame. Each such
 * pedestal gets the compact "heroPedestal" UI, except the entity stored in selected, which gets
 * "heroPedestalExpanded". TapUp sets selected to whatever was tapped, and StartDrag clears it, so
 * beginning any drag collapses the expanded view.
 */
using Entitas;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.UI;
using BrataRen.MergeKingdom.UI.Context;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    public class HeroPedestalContextController : TapHandler, DragHandler, IExecuteSystem
    {
        ContextUIController contextUiController;

        private Entitas.Entity selected;
        private DataProvider dataProvider;

        public HeroPedestalContextController (ContextUIController contextUiController)
        {
            this.contextUiController = contextUiController;
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        public bool TapDown(Vector2 touchPos, Entitas.Entity tapped)
        {
            return false;
        }

        public bool TapUp(Vector2 touchPos, Entitas.Entity tapped)
        {
            // Any tap replaces the selection, including a tap on nothing, which passes null and so
            // collapses every pedestal back to the compact UI.
            selected = tapped;

            return false;
        }

        public bool StartDrag(Vector2 touchPos, Entitas.Entity dragged)
        {
            selected = null;

            return false;
        }

        public bool Drag(Vector2 touchPos, Entitas.Entity dragged)
        {
            return false;
        }

        public bool EndDrag(Vector2 touchPos, Entitas.Entity dragged)
        {
            return false;
        }

        public void Execute()
        {
            Entitas.Entity[] entities = Pools.sharedInstance.game.GetEntities(
                Entitas.Matcher.AllOf
                (
                        GameMatcher.HeroPedestal
                        , GameMatcher.View
                        , GameMatcher.GameObject
                )
            );

            foreach (Entitas.Entity entity in entities)
            {
                // Pedestals on a dead cell get no UI assigned on this pass.
                if(entity.grid.cell != null && !entity.grid.cell.IsDead())
                {
                    if (entity != selected)
                    {
                        var pedestalContextUi = contextUiController.AssignContextUI<PedestalContextUI>("heroPedestal", entity.transform);
                        // The fill is passed currentCharges against targetCharges; the icon is the
                        // image of the object the pedestal contains.
                        pedestalContextUi.SetFill(entity.heroPedestal.currentCharges, entity.heroPedestal.targetCharges);
                        var objectDataVo = dataProvider.GetObjectFast(entity.heroPedestal.containedObject);
                        pedestalContextUi.SetIcon(objectDataVo.imagePath);
                    }
                    else
                    {
                        var pedestalDisplayUi = contextUiController.AssignContextUI<PedestalContextUI>("heroPedestalExpanded", selected.transform);
                        pedestalDisplayUi.SetFill(selected.heroPedestal.currentCharges, selected.heroPedestal.targetCharges);
                        var objectDataVo = dataProvider.GetObjectFast(selected.heroPedestal.containedObject);
                        pedestalDisplayUi.SetIcon(objectDataVo.imagePath);
                    }
                }
            }
        }
    }
}
