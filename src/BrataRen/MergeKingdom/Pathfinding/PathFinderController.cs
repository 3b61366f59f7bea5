/*
 * Answers path queries between grid positions by running A* over a passable/blocked map of the
 * grid. Initialize must run before GetPath, because it creates the map controller. Each GetPath
 * wraps the current map in a RectangleGrid and uses Manhattan distance as the heuristic.
 */
using BrataRen.MergeKingdom.Controllers.Grid;
using UnityEngine;
using Entitas;

using BrataRen.Framework;
using BrataRen.MergeKingdom.Pathfinding;

namespace BrataRen.MergeKingdom.Pathfinding {
	public class PathFinderController : IInitializeSystem
	{
		GridController gridController;
		PathfindingMapController mapController;
		
		public PathFinderController(GridController gridController)
		{
			this.gridController = gridController;
		}

        public IntVector2[] GetPath(IntVector2 from, IntVector2 to)
        {
            var graph = new RectangleGrid(mapController.PathMap);
            var astar = new AStarSearch(graph, GetManhattanDistance);
            return astar.Search(from, to);
        }

        /// <summary>
        /// Manhattan distance never overestimates a path made of four-way unit steps, so A* with it
        /// returns a shortest path.
        /// </summary>
        public static int GetManhattanDistance(IntVector2 a, IntVector2 b)
        {
            return (Mathf.Abs(b.x - a.x) + Mathf.Abs(b.y - a.y));
        }

		public void Initialize()
		{
            mapController = new PathfindingMapController(gridController);
		}
	}

	/// <summary>
	/// Holds a square bool map whose side is the next power of two above the grid's larger
	/// dimension. It is filled as PathMap[col][row]. RectangleGrid reads it as [y][x], so an
	/// IntVector2's x is the row and its y is the column.
	/// </summary>
	public class PathfindingMapController {
        private bool[][] pathMap = new bool[1][];
        GridController gridController;

        public bool[][] PathMap { get => pathMap; private set => pathMap = value; }

        public PathfindingMapController (GridController gridController) {
            pathMap = new bool[1][];
            pathMap[0] = new bool[1];
            this.gridController = gridController;
            int nextPow2 = getNextPowerOf2(Mathf.Max (gridController.rows, gridController.columns));
            // Padding outside the grid keeps the default false, so it counts as blocked.
            pathMap = RequestResize (pathMap, new IntVector2 (nextPow2, nextPow2));
            UpdateMap (gridController);
        }

        public void UpdateMap (GridController gridController) {
            for (int row = 0; row < gridController.rows; row++) {
                for (int col = 0; col < gridController.columns; col++) {
                    Cell cell = gridController.GetCell (row, col);
                    // A cell is walkable only if it is neither a void cell nor dead.
                    PathMap[col][row] = !cell.IsVoidCell() && !cell.IsDead();
                }
            }
        }

        /// <summary>
        /// Builds a pos.y by pos.x array, copying old values where indices overlap. Every other
        /// entry is false.
        /// </summary>
        private bool[][] RequestResize (bool[][] oldMap, IntVector2 pos) {
            bool[][] newMap = new bool[pos.y][];
            for (int i = 0; i < newMap.Length; i++) {
                newMap[i] = new bool[pos.x];
                for (int j = 0; j < newMap[i].Length; j++) {
                    if (i < oldMap.Length && j < oldMap[i].Length) {
                        newMap[i][j] = oldMap[i][j];
                    }
                }
            }
			return newMap;
		}

		/// <summary>
		/// Returns a power of two strictly greater than val. For example, 5 gives 8 and 8 gives 16.
		/// </summary>
		private int getNextPowerOf2 (int val) {
            int power = 1;
            while (val >= power){
                power = power * 2;
            }
            return power;
		}
	}
}
