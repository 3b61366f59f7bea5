/*
 * Checks A* search on a small grid with walls, where cells are read as grid[y][x] and IntVector2
 * holds (x, y). A path lists the steps after the start and ends on the goal. Searching from a cell
 * to itself gives an empty path, and an unreachable goal gives null.
 */
using BrataRen.MergeKingdom.Pathfinding;
using Xunit;

public class AStarSearchTests
{
    // grid[y][x]: a wall across the middle row leaves one gap on the right.
    static readonly bool[][] Grid =
    {
        new[] { true, true, true },
        new[] { false, false, true },
        new[] { true, true, true },
    };

    [Fact]
    public void FindsTheShortestFourWayPathAroundWalls()
    {
        AStarSearch search = new AStarSearch(new RectangleGrid(Grid), PathDistance);

        IntVector2[] path = search.Search(new IntVector2(0, 0), new IntVector2(0, 2));

        // From (0,0) the only way down is the gap at x = 2: right along row 0, down through (2,1),
        // then left along row 2, which makes six steps.
        Assert.Equal(new[] { new IntVector2(1, 0), new IntVector2(2, 0), new IntVector2(2, 1), new IntVector2(2, 2), new IntVector2(1, 2), new IntVector2(0, 2) }, path);
        Assert.Empty(search.Search(new IntVector2(1, 2), new IntVector2(1, 2)));
    }

    [Fact]
    public void AnEnclosedGoalHasNoPath()
    {
        bool[][] closed = { new[] { true, false, true }, new[] { false, false, true } };
        AStarSearch search = new AStarSearch(new RectangleGrid(closed), PathDistance);

        // Goal (0,0) is cut off because its neighbours (1,0) and (0,1) are both walls; the goal
        // (2,0) is one step above the start.
        Assert.Null(search.Search(new IntVector2(2, 1), new IntVector2(0, 0)));
        Assert.Equal(new[] { new IntVector2(2, 0) }, search.Search(new IntVector2(2, 1), new IntVector2(2, 0)));
    }

    /// <summary>
    /// Manhattan distance, given to AStarSearch as its distance function; on a four-way grid it
    /// never exceeds the real number of steps.
    /// </summary>
    static int PathDistance(IntVector2 a, IntVector2 b)
    {
        return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);
    }
}
