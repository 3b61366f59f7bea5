using System.Collections.Generic;

/// <summary>
/// A graph that AStarSearch walks: the neighbours of a node and the cost of one move.
/// </summary>
public interface WeightedGraph<L>
{
    int Cost(L a, L b);
    IEnumerable<L> Neighbors(L id);
}
