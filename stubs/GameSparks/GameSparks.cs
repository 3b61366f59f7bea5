// Stand-in for the GameSparks SDK and the game's server behind it, answered in process from what
// it is sent; as with the SDK, a reply reaches its callback on a later frame. Not GameSparks's code. The SDK part: GS (availability, authentication), the device
// authentication and event requests, and the team chat message. The server part, GameSparksServer,
// keeps per player what it was sent (chat, player data, healed knights), checks purchase receipts
// with the billing stand-in, and holds its settings as plain values that a run or a test can set.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace GameSparks.Core
{
    public static class GS
    {
        /// <summary>The server can be reached: it is up and the device has a network.</summary>
        public static bool Available
        {
            get { return GameSparksServer.available && UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable; }
        }

        public static bool Authenticated
        {
            get { return Available && GameSparksServer.authenticatedPlayer != null; }
        }
    }
}

namespace GameSparks.Api.Messages
{
    /// <summary>A chat message of the player's team, pushed by the server to Listener.</summary>
    public class TeamChatMessage
    {
        public static Action<TeamChatMessage> Listener;

        public string Who { get; internal set; }

        public string Message { get; internal set; }
    }
}

namespace GameSparks.Api.Requests
{
    public class GSResponse
    {
        public bool HasErrors
        {
            get { return Errors != null; }
        }

        public GSData Errors { get; internal set; }

        public GSData ScriptData { get; internal set; }
    }

    public class AuthenticationResponse : GSResponse
    {
        public string UserId { get; internal set; }
    }

    /// <summary>Signs the device's player in; the server knows a device by its id.</summary>
    public class DeviceAuthenticationRequest
    {
        private string deviceId;

        public DeviceAuthenticationRequest SetDeviceId(string id)
        {
            deviceId = id;
            return this;
        }

        public void Send(Action<AuthenticationResponse> callback)
        {
            AuthenticationResponse response = new AuthenticationResponse();
            if (!GS.Available)
            {
                response.Errors = GameSparksServer.Error("timeout");
            }
            else
            {
                response.UserId = GameSparksServer.Authenticate(deviceId);
            }
            GameSparksServer.Reply(() => callback(response));
        }
    }

    /// <summary>A named event with attributes, answered by the server's script for that event.</summary>
    public class LogEventRequest
    {
        private string eventKey;
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string key)
        {
            eventKey = key;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, object value)
        {
            attributes[name] = value;
            return this;
        }

        public void Send(Action<GSResponse> callback)
        {
            GSResponse response = new GSResponse();
            if (!GS.Authenticated)
            {
                response.Errors = GameSparksServer.Error(GS.Available ? "not authenticated" : "timeout");
            }
            else
            {
                IDictionary<string, object> reply = GameSparksServer.Handle(eventKey, attributes);
                if (reply == null)
                {
                    response.Errors = GameSparksServer.Error("unknown event " + eventKey);
                }
                else
                {
                    response.ScriptData = new GSData(reply);
                }
            }
            GameSparksServer.Reply(() => callback(response));
        }
    }
}

namespace GameSparks
{
    /// <summary>The game's server, in process.</summary>
    public static class GameSparksServer
    {
        /// <summary>Hands the replies to their callbacks on the next frame.</summary>
        private class Replies : UnityEngine.MonoBehaviour
        {
            internal readonly Queue<Action> queue = new Queue<Action>();

            private void Update()
            {
                for (int count = queue.Count; count > 0; count--)
                {
                    queue.Dequeue()();
                }
            }
        }

        private static Replies replies;

        internal static void Reply(Action reply)
        {
            if (replies == null)
            {
                replies = new UnityEngine.GameObject("~GameSparks").AddComponent<Replies>();
            }
            replies.queue.Enqueue(reply);
        }

        public class ChatEntry
        {
            public string who;
            public string message;
            /// <summary>Milliseconds since 1970.</summary>
            public double when;
        }

        internal static bool available = true;
        internal static string authenticatedPlayer;
        private static readonly Dictionary<string, string> players = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> playerData = new Dictionary<string, string>();

        /// <summary>Whether the server can be reached.</summary>
        public static bool Available
        {
            get { return available; }
            set { available = value; }
        }

        /// <summary>The oldest client version the server accepts.</summary>
        public static string RequiredClientVersion = "1.0.0";

        /// <summary>The global chat, oldest first.</summary>
        public static readonly List<ChatEntry> Chat = new List<ChatEntry>();

        /// <summary>The knights each player has healed.</summary>
        public static readonly Dictionary<string, HashSet<string>> HealedKnights = new Dictionary<string, HashSet<string>>();

        /// <summary>Forgets every player and message and takes the settings back to their defaults.</summary>
        public static void Reset()
        {
            available = true;
            authenticatedPlayer = null;
            players.Clear();
            playerData.Clear();
            Chat.Clear();
            HealedKnights.Clear();
            RequiredClientVersion = "1.0.0";
        }

        internal static GSData Error(string error)
        {
            return new GSData(new Dictionary<string, object> { { "error", error } });
        }

        internal static string Authenticate(string deviceId)
        {
            string key = deviceId ?? "";
            string playerId;
            if (!players.TryGetValue(key, out playerId))
            {
                playerId = "player" + (players.Count + 1);
                players[key] = playerId;
            }
            authenticatedPlayer = playerId;
            return playerId;
        }

        private static double NowMilliseconds()
        {
            return Math.Round((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
        }

        internal static IDictionary<string, object> Handle(string eventKey, Dictionary<string, object> attributes)
        {
            string player = authenticatedPlayer;
            switch (eventKey)
            {
            case "getServerTime":
                double ms = NowMilliseconds();
                return new Dictionary<string, object> { { "serverUTC", Math.Floor(ms / 1000) }, { "serverUTCms", ms } };
            case "getRequiredClientVersion":
                return new Dictionary<string, object> { { "version", RequiredClientVersion } };
            case "sendGlobalChat":
                ChatEntry entry = new ChatEntry { who = player, message = (string)attributes["message"], when = NowMilliseconds() };
                Chat.Add(entry);
                if (TeamChatMessage.Listener != null)
                {
                    TeamChatMessage.Listener(new TeamChatMessage { Who = entry.who, Message = entry.message });
                }
                return new Dictionary<string, object>();
            case "getGlobalChat":
                return new Dictionary<string, object> { { "messages", new List<ChatEntry>(Chat) } };
            case "setKnightsHealed":
                HashSet<string> healed;
                if (!HealedKnights.TryGetValue((string)attributes["playerId"], out healed))
                {
                    healed = new HashSet<string>();
                    HealedKnights[(string)attributes["playerId"]] = healed;
                }
                healed.UnionWith((IEnumerable<string>)attributes["knightIds"]);
                return new Dictionary<string, object>();
            case "savePlayerData":
                playerData[player] = (string)attributes["data"];
                return new Dictionary<string, object>();
            case "getBotForCombat":
                // An AI opponent whose knight grows with the player's campaign progression.
                int progression = (int)attributes["campaignProgression"];
                return new Dictionary<string, object>
                {
                    { "id", "bot" + progression }, { "isAI", true }, { "trophiesReward", 10 + 5 * progression }, { "kingdomLevel", progression + 1 }, { "keepId", "keep" },
                    { "team", new[] { "knight_1" } },
                    { "combatData", new[] { new Dictionary<string, object> { { "id", "knight_1" }, { "experience", 50 * progression }, { "promotionLevel", 0 }, { "starLevel", 0 }, { "equipmentIds", new string[0] }, { "uniqueId", -1 } } } }
                };
            case "verifyPurchase":
                return new Dictionary<string, object> { { "verified", Prime31.GoogleIAB.IsPaidOrder((string)attributes["productId"], (string)attributes["orderId"]) } };
            case "loadPlayerData":
                string data;
                playerData.TryGetValue(player, out data);
                return new Dictionary<string, object> { { "data", data } };
            }
            return null;
        }
    }
}

namespace GameSparks.Core
{
    /// <summary>A data object of the server's replies.</summary>
    public class GSData
    {
        private readonly IDictionary<string, object> data;

        public GSData(IDictionary<string, object> data)
        {
            this.data = data;
        }

        /// <summary>The data as a JSON document.</summary>
        public string JSON
        {
            get { return Newtonsoft.Json.JsonConvert.SerializeObject(data); }
        }

        public string GetString(string name)
        {
            object value;
            return data.TryGetValue(name, out value) && value != null ? value.ToString() : null;
        }
    }
}
