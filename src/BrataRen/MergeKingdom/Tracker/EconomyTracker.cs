/*
 * Writes economy analytics to the Unity log. Each method builds one line starting with "[track]"
 * by string concatenation and passes it to Debug.Log. Nothing is stored, and the methods share no
 * state, so they can be called in any order.
 */
using UnityEngine;

namespace BrataRen.MergeKingdom.Tracker
{
    /// <summary>
    /// Analytics of the economy: each event is one log line.
    /// </summary>
    public static class EconomyTracker
    {
        public static void TrackOfferFunnel(string step, string offerId, float remainingTime)
        {
            Debug.Log("[track] offer step=" + step + " offer=" + offerId + " remaining=" + remainingTime);
        }

        /// <summary>
        /// remainingTime defaults to -1 and is printed as is, so a call that leaves it out logs
        /// "remaining=-1".
        /// </summary>
        public static void TrackStoreFunnel(string step, string itemId, string source, int remainingTime = -1)
        {
            Debug.Log("[track] store step=" + step + " item=" + itemId + " source=" + source + " remaining=" + remainingTime);
        }

        /// <summary>
        /// amount is a double and is formatted by its default ToString, which follows the current
        /// culture, so 2.5 may appear as 2,5.
        /// </summary>
        public static void TrackSpend(string currency, string source, double amount, string itemType, string itemId, int level)
        {
            Debug.Log("[track] spend " + currency + " " + amount + " source=" + source + " item=" + itemType + "/" + itemId + " level=" + level);
        }

        public static void TrackEarn(string currency, string source, double amount, string itemType, string itemId, int level)
        {
            Debug.Log("[track] earn " + currency + " " + amount + " source=" + source + " item=" + itemType + "/" + itemId + " level=" + level);
        }
    }
}
