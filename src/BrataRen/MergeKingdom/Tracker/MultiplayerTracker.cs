using UnityEngine;

namespace BrataRen.MergeKingdom.Tracker
{
    /// <summary>
    /// Analytics of multiplayer: each event is one log line.
    /// </summary>
    public static class MultiplayerTracker
    {
        public static void Chat(string playerId, string channel)
        {
            Debug.Log("[track] chat player=" + playerId + " channel=" + channel);
        }
    }
}
