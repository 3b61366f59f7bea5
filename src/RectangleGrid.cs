/*
 * Exposes a jagged bool array indexed [y][x] as a graph, where true means passable. Each step
 * costs 1, and neighbors are the four orthogonal passable points.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class RectangleGrid : WeightedGraph<IntVector2>
{
    bool[][] grid;
    static readonly IntVector2[] DIRECTIONS =
    {
        new IntVector2(1, 0),
        new IntVector2(0, -1),
        new IntVector2(-1, 0),
        new IntVector2(0, 1)
    };

    public RectangleGrid(bool[][] grid)
    {
        this.grid = grid;
    }

    public bool InBounds(IntVector2 id)
    {
        // Each row's own length is checked, so rows of different lengths are handled.
        return 0 <= id.y && id.y < grid.Length &&
               0 <= id.x && id.x < grid[id.y].Length;
    }

    public int Cost(IntVector2 a, IntVector2 b)
    {
        return 1;
    }

    public IEnumerable<IntVector2> Neighbors(IntVector2 id)
    {
        // Neighbors come in a fixed order: +x, -y, -x, +y. Points out of bounds or blocked are
        // skipped.
        foreach (IntVector2 direction in DIRECTIONS)
        {
            IntVector2 next = id + direction;
            if (InBounds(next) && grid[next.y][next.x])
            {
                yield return next;
            }
        }
    }
}
