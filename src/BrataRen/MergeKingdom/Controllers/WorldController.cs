using System.Collections.Generic;
using BrataRen.Framework.IsoMath;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Queries over the world: the grid, the clouds on it and the entities standing on it.
    /// </summary>
    public class WorldController
    {
        private readonly GridController gridController;
        private readonly IsoTransform isoTransform;

        public WorldController(GridController gridController, IsoTransform isoTransform)
        {
            this.gridController = gridController;
            this.isoTransform = isoTransform;
        }

        public Cell GetCell(int row, int column)
        {
            return gridController.GetCell(row, column);
        }

        public Cell GetCell(Vector3 worldPos)
        {
            Vector2 cart = isoTransform.WorldToCart(worldPos);
            return gridController.GetCell(Mathf.FloorToInt(cart.x), Mathf.FloorToInt(cart.y));
        }

        public Vector3 GetWorldPosOfCell(Cell cell)
        {
            return isoTransform.CartToIsoCenter(cell.row, cell.column);
        }

        public bool HasCloudAt(int row, int column)
        {
            foreach (Entity cloud in Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud))
            {
                if (cloud.cloud.row == row && cloud.cloud.col == column)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An object may stand on living, non-void cells that no cloud covers.
        /// </summary>
        private bool IsFreeLand(Cell cell)
        {
            return cell != null && !cell.IsVoidCell() && !cell.IsDead() && !HasCloudAt(cell.row, cell.column);
        }

        /// <summary>
        /// True when every cell the entity's footprint would cover from the cell is free land.
        /// </summary>
        public bool IsValidCellForFootprint(Cell cell, Entity entity)
        {
            foreach (Cell covered in gridController.GetCellsUnder(cell, entity.hasFootprint ? entity.footprint.footprint : null))
            {
                if (!IsFreeLand(covered))
                {
                    return false;
                }
            }
            return IsFreeLand(cell);
        }

        private bool IsEmptyLand(Cell cell, FootprintDataVO footprint)
        {
            foreach (Cell covered in gridController.GetCellsUnder(cell, footprint))
            {
                if (!IsFreeLand(covered) || !covered.IsEmpty())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A random cell from which the footprint covers only empty free land; null when none is left.
        /// </summary>
        public Cell GetRandomEmptyCell(FootprintDataVO footprint)
        {
            List<Cell> empty = new List<Cell>();
            for (int row = 0; row < gridController.rows; row++)
            {
                for (int column = 0; column < gridController.columns; column++)
                {
                    Cell cell = gridController.GetCell(row, column);
                    if (IsEmptyLand(cell, footprint))
                    {
                        empty.Add(cell);
                    }
                }
            }
            return empty.Count > 0 ? empty[Random.Range(0, empty.Count)] : null;
        }

        /// <summary>
        /// The empty free cell whose centre is nearest to the world position; null when none is left.
        /// </summary>
        public Cell GetClosestEmptyCell(Vector3 worldPos)
        {
            Cell closest = null;
            float closestDistance = float.MaxValue;
            for (int row = 0; row < gridController.rows; row++)
            {
                for (int column = 0; column < gridController.columns; column++)
                {
                    Cell cell = gridController.GetCell(row, column);
                    if (IsEmptyLand(cell, null))
                    {
                        float distance = Vector3.Distance(GetWorldPosOfCell(cell), worldPos);
                        if (distance < closestDistance)
                        {
                            closest = cell;
                            closestDistance = distance;
                        }
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// The first entity of the type; with healedOnly, the first that has been healed.
        /// </summary>
        public Entity GetEntityOfType(GameObjectType type, bool healedOnly)
        {
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject))
            {
                if (entity.gameObject.type == type && (!healedOnly || entity.isEntityIsHealed))
                {
                    return entity;
                }
            }
            return null;
        }
    }
}
