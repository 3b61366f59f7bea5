/*
 * Writes game-event analytics as single "[track]" lines through Debug.Log. Each method only
 * concatenates its arguments, keeps no state and returns nothing.
 */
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

        /// <summary>
        /// The three slot ids are joined by commas in slot order. A null id shows as an empty
        /// field, because string concatenation turns null into an empty string, so "a,,c" means
        /// slot 1 had no id.
        /// </summary>
        public static void TrackTimedShop(string action, string slot0ItemId, string slot1ItemId, string slot2ItemId, string itemId, string itemType, float remainingTime)
        {
            Debug.Log("[track] timed shop " + action + " slots=" + slot0ItemId + "," + slot1ItemId + "," + slot2ItemId + " item=" + itemType + "/" + itemId + " remaining=" + remainingTime);
        }

        public static void TrackCloudZoneUnlock(int zone)
        {
            Debug.Log("[track] cloud zone unlock zone=" + zone);
        }

        public static void TrackUI(string action, string screen)
        {
            Debug.Log("[track] ui action=" + action + " screen=" + screen);
        }

        /// <summary>
        /// isFree prints as True or False, and uniqueId, a long, prints in full, so duplicated
        /// objects can be told apart in the log.
        /// </summary>
        public static void TrackDupe(string action, int remainingTime, string objectType, string objectId, int level, int price, long uniqueId, bool isFree)
        {
            Debug.Log("[track] dupe " + action + " item=" + objectType + "/" + objectId + " level=" + level + " price=" + price + " remaining=" + remainingTime + " uid=" + uniqueId + " free=" + isFree);
        }

        public static void TrackDiscovery(string objectType, string objectId, int level)
        {
            Debug.Log("[track] discovery item=" + objectType + "/" + objectId + " level=" + level);
        }
    }
}
