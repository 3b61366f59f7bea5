using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend
{
    public class GameBackendServiceException : Exception
    {
        public GameBackendServiceException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The connection to the game backend.
    /// </summary>
    public interface IGameBackendService : IService
    {
        bool IsAvailable { get; }
        bool IsAuthenticated { get; }
        /// <summary>
        /// The backend's id of the device's player; null until authenticated.
        /// </summary>
        string PlayerId { get; }
    }

    /// <summary>
    /// Backend requests every game needs.
    /// </summary>
    public interface IGBSCommonModule : IService
    {
        void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> onSuccess, Action<GameBackendServiceException> onError);
    }

    /// <summary>
    /// The GameSparks backend: signs the device in when started, and again whenever it is asked
    /// while the backend is reachable but the device is not signed in.
    /// </summary>
    public class GameSparksBackendService : IGameBackendService, IGBSCommonModule
    {
        private string playerId;

        public void Awake()
        {
        }

        public void Start()
        {
            Authenticate();
        }

        private void Authenticate()
        {
            new DeviceAuthenticationRequest().SetDeviceId(SystemInfo.deviceUniqueIdentifier).Send(response =>
            {
                if (!response.HasErrors)
                {
                    playerId = response.UserId;
                }
            });
        }

        public bool IsAvailable
        {
            get { return GS.Available; }
        }

        public bool IsAuthenticated
        {
            get
            {
                if (GS.Available && !GS.Authenticated)
                {
                    Authenticate();
                }
                return GS.Authenticated;
            }
        }

        public string PlayerId
        {
            get { return playerId; }
        }

        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> onSuccess, Action<GameBackendServiceException> onError)
        {
            new LogEventRequest().SetEventKey("getServerTime").Send(response =>
            {
                if (response.HasErrors)
                {
                    onError(new GameBackendServiceException(response.Errors.JSON));
                }
                else
                {
                    onSuccess(i_callbackPayload, double.Parse(response.ScriptData.GetString("serverUTC")), double.Parse(response.ScriptData.GetString("serverUTCms")));
                }
            });
        }
    }

    public static class GameBackendServiceUtils
    {
        public static string GetGameSparksDeviceAuthPlayerID()
        {
            return ServiceLocator.Instance.GetService<IGameBackendService>().PlayerId;
        }
    }
}
