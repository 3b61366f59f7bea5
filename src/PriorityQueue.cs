/*
 * Min-priority queue of grid points, keyed by point in a dictionary. Enqueueing a point again
 * replaces its priority instead of adding a duplicate. Dequeue scans every entry, so it runs in
 * linear time. Among equal priorities, the first entry enumerated wins. Dequeue on an empty queue
 * throws InvalidOperationException when reading the empty nullable.
 */
using System.Collections.Generic;

using UnityEngine;

public class PriorityQueue
{
    Dictionary<IntVector2, int> elements = new Dictionary<IntVector2, int>();

    public int Count
    {
        get { return elements.Keys.Count; }
    }

    public void Enqueue(IntVector2 item, int priority)
    {
        if (elements.ContainsKey(item))
        {
            elements.Remove(item);
        }
        elements.Add(item, priority);
    }

    public IntVector2 Dequeue()
    {
        IntVector2? smallestValue = null;
        foreach (KeyValuePair<IntVector2, int> kvp in elements)
        {
            if (!smallestValue.HasValue)
            {
                smallestValue = kvp.Key;
            }
            else if (kvp.Value < elements[smallestValue.Value])
            {
                smallestValue = kvp.Key;
            }
        }
        elements.Remove(smallestValue.Value);
        return smallestValue.Value;//Treated as if this part will never be null
    }
}
