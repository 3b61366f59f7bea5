using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.IsoMath;
using BrataRen.MergeKingdom.Controllers.Grid;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Rendering
{
    /// <summary>
    /// Draws the grid: one CellController view per non-void cell, built from prefabs/cell, with
    /// the tile state "alive" or "dead", an HP bar (prefabs/hpBar, "HPBar" under the cell's view)
    /// for dead cells, and the colouring of entities that stand on dead land.
    /// </summary>
    public class GridRenderController
    {
        public const string ALIVE = "alive";
        public const string DEAD = "dead";

        private static readonly Color deadTint = new Color(0.5f, 0.5f, 0.5f, 1f);

        private readonly GridController gridController;
        private readonly IsoTransform isoTransform;
        private readonly Dictionary<Cell, CellController> cellControllers = new Dictionary<Cell, CellController>();
        private readonly Dictionary<Cell, float> fullDeadHP = new Dictionary<Cell, float>();
        private readonly Dictionary<Cell, GameObject> hpBars = new Dictionary<Cell, GameObject>();
        private readonly GameObject root;

        public GridRenderController(GridController gridController, IsoTransform isoTransform)
        {
            this.gridController = gridController;
            this.isoTransform = isoTransform;
            root = new GameObject("Grid");
            GameObject cellPrefab = Resources.Load<GameObject>("prefabs/cell");
            for (int row = 0; row < gridController.rows; row++)
            {
                for (int column = 0; column < gridController.columns; column++)
                {
                    Cell cell = gridController.GetCell(row, column);
                    if (cell.IsVoidCell())
                    {
                        continue;
                    }
                    GameObject view = Object.Instantiate(cellPrefab);
                    view.name = "Cell_" + row + "_" + column;
                    view.transform.SetParent(root.transform, false);
                    view.transform.position = isoTransform.CartToIsoCenter(row, column);
                    CellController cellController = view.GetComponent<CellController>();
                    cellController.ownerCell = cell;
                    cellController.gridController = gridController;
                    // Nearer rows and columns draw on top.
                    cellController.SetSortingOrder(row + column);
                    cellController.SetCellState(cell.IsDead() ? DEAD : ALIVE);
                    cellControllers[cell] = cellController;
                    fullDeadHP[cell] = cell.deadHP;
                }
            }
        }

        public CellController GetCellController(Cell cell)
        {
            CellController cellController;
            return cell != null && cellControllers.TryGetValue(cell, out cellController) ? cellController : null;
        }

        /// <summary>
        /// Takes the healing power off the cell's dead HP at once and shows what is left.
        /// </summary>
        public void HealCell(Cell cell, float healingPower)
        {
            cell.deadHP = Mathf.Max(0f, cell.deadHP - healingPower);
            ShowHPBar(cell, 0f);
        }

        /// <summary>
        /// Shows the healing land: a cell brought back to life gets the living tile, and whatever
        /// stands on it loses its dead tint.
        /// </summary>
        public void HealCellVisually(Cell cell, float healingPower)
        {
            GetCellController(cell).SetCellState(cell.IsDead() ? DEAD : ALIVE);
            ShowHPBar(cell, 0f);
            UpdateEntityColorOnCell(cell);
        }

        /// <summary>
        /// Shows a dead cell's HP bar, filled to the share of its dead HP that is left after the
        /// given extra healing; a living cell's bar is hidden.
        /// </summary>
        public void ShowHPBar(Cell cell, float value)
        {
            GameObject bar;
            if (!hpBars.TryGetValue(cell, out bar))
            {
                bar = Object.Instantiate(Resources.Load<GameObject>("prefabs/hpBar"));
                bar.name = "HPBar";
                bar.transform.SetParent(GetCellController(cell).transform, false);
                hpBars[cell] = bar;
            }
            float full;
            fullDeadHP.TryGetValue(cell, out full);
            float left = Mathf.Max(0f, cell.deadHP - value);
            bar.SetActive(left > 0f);
            Transform fill = bar.transform.Find("Fill");
            fill.localScale = new Vector3(full > 0f ? left / full : 0f, 1f, 1f);
        }

        /// <summary>
        /// Tints the views of the entity on the cell grey while the cell is dead.
        /// </summary>
        public void UpdateEntityColorOnCell(Cell cell)
        {
            Entity occupant = cell.GetOccupant();
            if (occupant == null || !occupant.hasView)
            {
                return;
            }
            foreach (SpriteRenderer renderer in occupant.viewObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                renderer.color = cell.IsDead() ? deadTint : Color.white;
            }
        }

        /// <summary>
        /// Reveals the cells under the entity's footprint one after another, nearest to its anchor
        /// first: each gets its tile state and plays its reveal animation.
        /// </summary>
        public IEnumerator DoRevealFootprintAnimation(Entity entity)
        {
            List<CellRevealAnimData> reveal = new List<CellRevealAnimData>();
            foreach (Cell cell in gridController.GetFootprintCells(entity) ?? new List<Cell>())
            {
                reveal.Add(new CellRevealAnimData { cell = cell, position = System.Math.Abs(cell.row - entity.row) + System.Math.Abs(cell.column - entity.col) });
            }
            reveal.Sort((a, b) => a.position.CompareTo(b.position));
            foreach (CellRevealAnimData data in reveal)
            {
                CellController cellController = GetCellController(data.cell);
                if (cellController != null)
                {
                    cellController.SetCellState(data.cell.IsDead() ? DEAD : ALIVE);
                    if (cellController.Animator != null)
                    {
                        cellController.Animator.SetTrigger("reveal");
                    }
                }
                UpdateEntityColorOnCell(data.cell);
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
