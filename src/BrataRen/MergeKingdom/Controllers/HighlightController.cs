/*
 * Highlights the cells an object's footprint would cover while it is dragged. StartDrag records
 * the starting cell and footprint and lights them up. Drag maps each touch to a grid cell, and
 * UpdateCellStates moves the highlight only when that cell changes. EndDrag clears the highlight
 * at the last cell visited. lastDragCell and footprint carry state between these calls.
 */
using Entitas;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Rendering;
using BrataRen.MergeKingdom.Tracker;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    public class HighlightController : IInitializeSystem, DragHandler
    {
        private Entitas.Entity currDragEntity;
        private Cell lastDragCell;
        ObjectFactory objectFactory;
        GridRenderController gridRenderController;
        WorldController worldController;
        private DataProvider dataProvider;
        private IsoTransform isoTransform;
        /// <summary>
        /// Set by StartDrag and UpdateCellStates and read by DisableAllHighlightStates; while it is
        /// null, clearing is skipped.
        /// </summary>
        private FootprintDataVO footprint;

        public HighlightController(GridRenderController gridRenderController, WorldController worldController)
        {
            objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
            this.gridRenderController = gridRenderController;
            this.worldController = worldController;

            this.isoTransform = ServiceLocator.Instance.GetService<IsoTransform>();
            this.dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
        }

        public void Initialize()
        {
        }

        public bool StartDrag(Vector2 touchPos, Entitas.Entity dragged)
        {
            lastDragCell = dragged != null && dragged.hasGrid ? dragged.grid.cell : null;
            currDragEntity = dragged;

            if (lastDragCell != null && dragged != null && !lastDragCell.IsVoidCell())
            {
                footprint = dataProvider.GetObjectFootPrint(currDragEntity.gameObject.id);
                // No highlight is drawn when the drag starts on a void cell or on an entity
                // without a grid cell.
                SetHighlightActiveFootprint(footprint, lastDragCell, GetCellHighlightType(dragged, lastDragCell), true);
            }
            return false;
        }

        public bool Drag(Vector2 touchPos, Entitas.Entity dragged)
        {
            //determine if we are still in the same cell
            Vector2 cart = isoTransform.ScreenToCart(touchPos);
            // Screen position becomes grid coordinates through the isometric transform, and the
            // casts to int drop the fractional part, so, for example, 2.7 maps to 2.
            Cell currCell = worldController.GetCell((int)cart.x, (int)cart.y);
            UpdateCellStates(dragged, currCell);
            return false;
        }

        public bool EndDrag(Vector2 touchPos, Entitas.Entity dragged)
        {
            DisableAllHighlightStates(dragged, lastDragCell);
            return false;
        }

        /// <summary>
        /// InvalidDrag wins when the footprint cannot be placed at currCell; otherwise mergeable
        /// objects show Drag and the rest show UnMergable.
        /// </summary>
        private HighlightType GetCellHighlightType(Entitas.Entity dragged, Cell currCell)
        {
            if (dragged != null && dragged.hasGameObject && !worldController.IsValidCellForFootprint(currCell, dragged))
            {
                return HighlightType.InvalidDrag;
            }

            return dragged.gameObject.isMergeable ? HighlightType.Drag : HighlightType.UnMergable;
        }

        /// <summary>
        /// All three highlight types are reset because the type last used at this cell is not
        /// stored.
        /// </summary>
        public void DisableAllHighlightStates(Entitas.Entity dragged, Cell target)
        {
            if (target != null)
            {
                if (footprint == null) return;

                SetHighlightActiveFootprint(footprint, target, HighlightType.Drag, false);
                SetHighlightActiveFootprint(footprint, target, HighlightType.InvalidDrag, false);
                SetHighlightActiveFootprint(footprint, target, HighlightType.UnMergable, false);
            }
        }

        public bool UpdateCellStates(Entitas.Entity dragged, Cell currCell)
        {
            if (dragged == null || !dragged.hasGameObject) return false;

            // Reference comparison, so moving into the same cell again leaves the highlight as it
            // is.
            bool currCellChanged = currCell != lastDragCell;

            footprint = dataProvider.GetObjectFootPrint(dragged.gameObject.id);

            if (currCellChanged)
            {
                // Old highlights are cleared before new ones are drawn, so cells the two positions
                // share end up with only the new type.
                DisableAllHighlightStates(dragged, lastDragCell);

                SetHighlightActiveFootprint(footprint, currCell, GetCellHighlightType(dragged, currCell), true);

                lastDragCell = currCell;
            }

            return currCellChanged;
        }

        /// <summary>
        /// Visits each footprint slot that is occupied or in the area of effect, converts it to
        /// grid coordinates around targetCell, and applies or resets the highlight type there.
        /// Slots that fall off the grid (null) or on void cells are skipped.
        /// </summary>
        public void SetHighlightActiveFootprint(FootprintDataVO footprint, Cell targetCell, HighlightType type, bool active)
        {
            if (targetCell == null || targetCell.IsVoidCell())
            {
                return;
            }

            for (int r = 0; r < footprint.Rows; r++)
            {
                for (int c = 0; c < footprint.Cols; c++)
                {
                    if (!footprint.IsOccupiedOrAreaOfEffect(r, c)) continue;

                    int column = MergeKingdomUtils.FootprintColToCartCoord(targetCell.row, c, footprint);
                    int row = MergeKingdomUtils.FootprintRowToCartCoord(targetCell.column, r, footprint);

                    Cell cell = worldController.GetCell(column, row);
                    if (cell != null && !cell.IsVoidCell())
                    {
                        if (active)
                        {
                            gridRenderController.GetCellController(cell).Highlight(type);
                        }
                        else
                        {
                            gridRenderController.GetCellController(cell).Reset(type);
                        }
                    }
                }
            }
        }
    }
}
