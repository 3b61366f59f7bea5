/*
 * Logs multiplayer analytics as one "[track]" line per call through Debug.Log, with no state kept
 * between calls.
 */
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

        public static void TrackRank(string direction, string source, string fromRankId, string toRankId)
        {
            Debug.Log("[track] rank " + direction + " source=" + source + " from=" + fromRankId + " to=" + toRankId);
        }

        /// <summary>
        /// a to d are printed in that order after "values=", comma-joined and unnamed, so only the
        /// step tells what they mean.
        /// </summary>
        public static void BattleFunnel(string playerId, string opponentId, string step, int a, int b, int c, int d)
        {
            Debug.Log("[track] battle step=" + step + " player=" + playerId + " opponent=" + opponentId + " values=" + a + "," + b + "," + c + "," + d);
        }
    }
}
