using UnityEngine;

namespace BrataRen.MergeKingdom.Tracker
{
    /// <summary>
    /// Analytics of game events: each event is one log line.
    /// </summary>
    public static class GameTracker
    {
        public static void TrackChest(string type, string status, string itemId, string action)
        {
            Debug.Log("[track] chest type=" + type + " status=" + status + " item=" + itemId + " action=" + action);
        }

        public static void TrackTimedShop(string action, string slot0ItemId, string slot1ItemId, string slot2ItemId, string itemId, string itemType, float remainingTime)
        {
            Debug.Log("[track] timed shop " + action + " slots=" + slot0ItemId + "," + slot1ItemId + "," + slot2ItemId + " item=" + itemType + "/" + itemId + " remaining=" + remainingTime);
        }
    }
}
