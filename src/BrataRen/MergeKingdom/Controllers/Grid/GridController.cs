using System.Collections.Generic;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Managers;
using Entitas;

namespace BrataRen.MergeKingdom.Controllers.Grid
{
    /// <summary>
    /// The grid model of a map: its cells, and queries over dead land and footprints.
    /// </summary>
    public class GridController
    {
        public readonly int rows;
        public readonly int columns;
        private readonly Cell[,] cells;

        public GridController(TiledMap map)
        {
            rows = map.rows;
            columns = map.columns;
            cells = new Cell[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    cells[row, column] = new Cell
                    {
                        row = row,
                        column = column,
                        typeId = map.GetTileType(row, column),
                        deadHP = map.GetDeadHP(row, column),
                        isVoid = map.IsVoid(row, column)
                    };
                }
            }
        }

        /// <summary>
        /// Null outside the grid.
        /// </summary>
        public Cell GetCell(int row, int column)
        {
            if (row < 0 || row >= rows || column < 0 || column >= columns)
            {
                return null;
            }
            return cells[row, column];
        }

        /// <summary>
        /// The dead, non-void cell nearest to (row, column) in four-way steps, other than
        /// ignoreCell; the first in row order wins a tie. Null when no dead cell is left.
        /// </summary>
        public Cell GetClosestDeadCell(int row, int column, Cell ignoreCell)
        {
            Cell closest = null;
            int closestDistance = int.MaxValue;
            foreach (Cell cell in cells)
            {
                if (cell != ignoreCell && cell.IsDead() && !cell.IsVoidCell())
                {
                    int distance = System.Math.Abs(cell.row - row) + System.Math.Abs(cell.column - column);
                    if (distance < closestDistance)
                    {
                        closest = cell;
                        closestDistance = distance;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// True when every cell under the footprint of the cell's occupant lives; for an empty
        /// cell or an occupant without a footprint, when the cell itself lives.
        /// </summary>
        public bool AreAllCellsInFootprintHealed(Cell cell)
        {
            foreach (Cell covered in GetFootprintCells(cell.GetOccupant()) ?? new List<Cell> { cell })
            {
                if (covered.IsDead())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Of the entities whose footprint covers the cell, the one of the highest level, leaving
        /// out ignore; null when there is none.
        /// </summary>
        public Entity GetHighestPriorityFootprintEntity(Cell cell, Entity ignore)
        {
            Entity highest = null;
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.Footprint))
            {
                if (entity != ignore && entity.hasGameObject && (highest == null || entity.gameObject.level > highest.gameObject.level))
                {
                    List<Cell> covered = GetFootprintCells(entity);
                    if (covered != null && covered.Contains(cell))
                    {
                        highest = entity;
                    }
                }
            }
            return highest;
        }

        /// <summary>
        /// The cells that the entity's footprint covers from its anchor cell; null when the entity
        /// has no grid cell or no footprint.
        /// </summary>
        public List<Cell> GetFootprintCells(Entity entity)
        {
            if (entity == null || entity.cell == null || !entity.hasFootprint || entity.footprint.footprint == null)
            {
                return null;
            }
            return GetCellsUnder(entity.cell, entity.footprint.footprint).FindAll(cell => cell != null);
        }

        /// <summary>
        /// The cells a footprint covers from the anchor cell, laid out as HighlightController lays
        /// a footprint out (a null footprint covers the anchor alone); a cell outside the grid is
        /// listed as null.
        /// </summary>
        public List<Cell> GetCellsUnder(Cell anchor, FootprintDataVO footprint)
        {
            List<Cell> covered = new List<Cell>();
            if (footprint == null)
            {
                covered.Add(anchor);
                return covered;
            }
            for (int r = 0; r < footprint.Rows; r++)
            {
                for (int c = 0; c < footprint.Cols; c++)
                {
                    if (footprint.IsOccupiedOrAreaOfEffect(r, c))
                    {
                        covered.Add(GetCell(MergeKingdomUtils.FootprintColToCartCoord(anchor.row, c, footprint),
                                            MergeKingdomUtils.FootprintRowToCartCoord(anchor.column, r, footprint)));
                    }
                }
            }
            return covered;
        }
    }
}
