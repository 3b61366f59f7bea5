/*
 * Finds a shortest path on a weighted graph of grid points using A*. Search expands points from a
 * PriorityQueue ordered by cost so far plus the heuristic, recording how each point was reached.
 * It then walks back from the goal to rebuild the path. Both maps are cleared before returning, so
 * one instance can run searches one after another.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BrataRen.MergeKingdom.Pathfinding
{
    public class AStarSearch
    {

        public delegate int Heuristic(IntVector2 a, IntVector2 b);

        /// <summary>
        /// Per-search state: cameFrom holds each reached point's predecessor and costSoFar holds
        /// its best known cost. Both are emptied at the end of every Search.
        /// </summary>
        Dictionary<IntVector2, IntVector2> cameFrom = new Dictionary<IntVector2, IntVector2>();
        Dictionary<IntVector2, int> costSoFar = new Dictionary<IntVector2, int>();

        WeightedGraph<IntVector2> graph;
        Heuristic heuristic;

        public AStarSearch(WeightedGraph<IntVector2> graph, Heuristic heuristic)
        {
            this.graph = graph;
            this.heuristic = heuristic;
        }

        public IntVector2[] Search(IntVector2 start, IntVector2 goal)
        {
            PriorityQueue frontier = new PriorityQueue();
            frontier.Enqueue(start, 0);
            // Making the start its own predecessor marks it as reached.
            cameFrom[start] = start;
            costSoFar[start] = 0;
            while (frontier.Count > 0)
            {
                IntVector2 current = frontier.Dequeue();
                // Stopping once the goal is dequeued is enough, because a consistent heuristic
                // such as Manhattan distance on unit steps means its cost is already final.
                if (current.Equals(goal))
                {
                    break;
                }
                foreach (IntVector2 next in graph.Neighbors(current))
                {
                    int newCost = costSoFar[current] + graph.Cost(current, next);
                    // Only a first visit or a cheaper route updates the point. Re-enqueueing
                    // replaces its old priority in the queue.
                    if (!costSoFar.ContainsKey(next) || newCost < costSoFar[next])
                    {
                        costSoFar[next] = newCost;
                        int priority = newCost + heuristic(next, goal);
                        frontier.Enqueue(next, priority);
                        cameFrom[next] = current;
                    }
                }
            }
            List<IntVector2> path = new List<IntVector2>();
            IntVector2 nextPos = goal;
            // The rebuilt path leaves out the start and ends at the goal. If start equals goal,
            // the result is an empty array.
            while (nextPos != start)
            {
                // A point with no predecessor means the goal was never reached, so the result is
                // null.
                if (!cameFrom.ContainsKey(nextPos))
                {
                    cameFrom.Clear();
                    costSoFar.Clear();
                    return null;
                }
                path.Insert(0, nextPos);
                nextPos = cameFrom[nextPos];
            }
            cameFrom.Clear();
            costSoFar.Clear();
            return path.ToArray();
        }
    }
}
