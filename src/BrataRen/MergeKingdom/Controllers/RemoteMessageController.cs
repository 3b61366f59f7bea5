using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// The game's requests to its server: each sends one event and hands the reply's data to
    /// OnResponse, or the error to OnFail.
    /// </summary>
    public static class RemoteMessageController
    {
        private static void Send(LogEventRequest request, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            request.Send(response =>
            {
                if (response.HasErrors)
                {
                    OnFail(new GameBackendServiceException(response.Errors.JSON));
                }
                else
                {
                    OnResponse(response.ScriptData);
                }
            });
        }

        /// <summary>
        /// The reply is an opponent (MemberAttackDetails) for the player's campaign progression.
        /// </summary>
        public static void GetBotForCombat(int campaignProgression, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("getBotForCombat").SetEventAttribute("campaignProgression", campaignProgression), OnResponse, OnFail);
        }

        public static void SendGlobalChatMessage(string message, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("sendGlobalChat").SetEventAttribute("message", message), OnResponse, OnFail);
        }

        public static void GetGlobalChatHistory(Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("getGlobalChat"), OnResponse, OnFail);
        }

        public static void GetRequiredClientVersion(Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("getRequiredClientVersion"), OnResponse, OnFail);
        }

        public static void SetKnightsHealed(string playerId, List<string> knightIds, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("setKnightsHealed").SetEventAttribute("playerId", playerId).SetEventAttribute("knightIds", knightIds), OnResponse, OnFail);
        }

        public static void SavePlayerData(string playerData, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("savePlayerData").SetEventAttribute("data", playerData), OnResponse, OnFail);
        }

        /// <summary>
        /// The reply's "data" is the saved player data, or null for a player the server has none of.
        /// </summary>
        public static void LoadPlayerData(Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("loadPlayerData"), OnResponse, OnFail);
        }

        /// <summary>
        /// The reply's "verified" tells whether the order was paid.
        /// </summary>
        public static void VerifyPurchase(string productId, string orderId, Action<GSData> OnResponse, Action<GameBackendServiceException> OnFail)
        {
            Send(new LogEventRequest().SetEventKey("verifyPurchase").SetEventAttribute("productId", productId).SetEventAttribute("orderId", orderId), OnResponse, OnFail);
        }
    }
}
