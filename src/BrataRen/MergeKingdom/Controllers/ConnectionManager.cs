/*
 * Tracks whether the game backend is reachable and keeps a server time that other code reads
 * through static members. SetupGame is a coroutine that waits until the backend is available and
 * authenticated, then loads server player data and requests server UTC. It waits for both the time
 * and the data load before starting CheckConnection. CheckConnection polls every 0.2 seconds: on
 * connect it fires OnConnectionFound, closes the error panel and starts a new session. On loss it
 * opens the panel, clears the time flag, requests a new time and fires OnConnectionLost. A
 * reconnect needs a fresh successful time request, because isTimeUpdated gates it.
 */
using Entitas;
using System;
using System.Collections;
using UnityEngine;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeKingdom.Tracker;
using BrataRen.Framework.GUI;
using BrataRen.Framework.Tutorial;
using System.Net.NetworkInformation;
using BrataRen.MergeKingdom.Data;
using Newtonsoft.Json;
using System.Runtime.InteropServices.ComTypes;
using GameSparks.Core;
using GameSparks.Api.Messages;

namespace BrataRen.MergeKingdom.Controllers
{
	public class ConnectionManager : IInitializeSystem, IExecuteSystem
	{
		public delegate void ConnectionEventDelegate();
		/// <summary>
		/// Static events, raised from CheckConnection each time the connected state changes.
		/// </summary>
		public static event ConnectionEventDelegate OnConnectionLost;
		public static event ConnectionEventDelegate OnConnectionFound;

		private static bool isInited = false;
		private static bool isConnected = false;
        /// <summary>
        /// Server UTC in seconds from the last successful time request; shared by all instances.
        /// </summary>
        private static double time = 0;
		/// <summary>
		/// Set by a successful time request and cleared on disconnect and in EndSession, which
		/// blocks reconnecting until a new time arrives.
		/// </summary>
		private bool isTimeUpdated = false;

		private float eventTimerThreshold = 20f;
		private float eventTimer = 0f;
		private GramGUI gramGUI;
		private System.Action onSetupCompleteCallback;
		private System.Action onSessionCreated;
		PersistenceManager persistenceManager;

		public ConnectionManager (PersistenceManager persistenceManager)
		{
			this.persistenceManager = persistenceManager;
			gramGUI = ServiceLocator.Instance.GetService<GramGUI> ();
		}

		public static double GetTime()
		{
			return time;
		}

		public bool IsTimeUpdated()
		{
			return isTimeUpdated;
		}

		public static bool IsConnected()
		{
			return isConnected;
		}

		public void SetTimeStatus(bool val)
		{
			this.isTimeUpdated = val;
		}

		public void Initialize()
		{
			isInited = true;
        }

        public void Execute() 
        {
			if(!isInited)
				return;
		
			if (isTimeUpdated)
			{
				// Adds up frame time while the server time is valid, and wraps back to zero after
				// 20 seconds.
				eventTimer += Time.deltaTime;
				if (eventTimer > eventTimerThreshold)
				{
					eventTimer = 0F;
				}
			}
            
     	}

		public IEnumerator SetupGame ( System.Action onSetupCompleted, System.Action onSessionCreated )
		{
			Debug.Log("<color=green>Setup Game!</color>");
			this.onSetupCompleteCallback = onSetupCompleted;
			this.onSessionCreated = onSessionCreated;
			// Polls every 0.1 seconds, with no timeout, until the backend is both available and
			// authenticated.
			while (!MergeKingdomServices.GetGameBackendService ().IsAvailable || !MergeKingdomServices.GetGameBackendService ().IsAuthenticated) 
			{
				Debug.Log ("<color=green>Connecting</color>");
				yield return new WaitForSeconds (0.1f);
			}
			
			Debug.Log ("<color=green>Connection established</color>");
			
			persistenceManager.LoadServerPlayerData ();

            MergeKingdomServices.GetGBSCommonModule().GetCurrentServerUTC("tSync", onGetCurrentServerUTCSuccess, onGetCurrentServerUTCError);
			

			while (!isTimeUpdated)
			{
				// Yielding a plain value resumes on the next frame, so this checks once per frame
				// until the time request succeeds.
				yield return 0.1f;
			}

			//we have currentServerUTC and scheduled tasks from server
			while(!persistenceManager.IsDataLoadComplete())
			{
				yield return new WaitForSeconds(0.25f);
			}

			SceneAttachment.AttachCoroutine(this.CheckConnection());
		}

		private IEnumerator CheckConnection()
		{
			while(true)
			{
				// A reconnect needs a valid server time, device reachability and an available
				// backend all at once.
				if (isTimeUpdated && !isConnected && Application.internetReachability != NetworkReachability.NotReachable && MergeKingdomServices.GetGameBackendService().IsAvailable) {
					if (OnConnectionFound != null) {
						OnConnectionFound ();
					}
					gramGUI.ClosePanelView ("connection_error");
					Debug.Log("<color=green>Connected</color>");

					isConnected = true;
					// Yields on the attached session coroutine, so polling pauses until the
					// version check and the save in NewSession finish.
					yield return SceneAttachment.AttachCoroutine(NewSession());
				}
				else if (!TutorialSystem.IsTutorialActive() && isConnected){
					if(!isTimeUpdated || Application.internetReachability == NetworkReachability.NotReachable || !MergeKingdomServices.GetGameBackendService().IsAvailable){
						gramGUI.OpenPanelView ("connection_error", false);
						Debug.Log("<color=green>Disconnected</color>");

						isConnected = false;
						isTimeUpdated = false;
						EndSession();
						if (OnConnectionLost != null) {
							OnConnectionLost ();
						}
					}
				}
				yield return new WaitForSeconds(0.2f);
			}
		}

		private IEnumerator NewSession()
		{
			float timeDiff = 0;
			if (persistenceManager.SavedTime > 0) {
				// Example: a SavedTime of 1,000 and a server time of 1,090 give 90 extra seconds;
				// a SavedTime of 0 counts as none and leaves the gap at 0.
				timeDiff = (float)(GetTime () - persistenceManager.SavedTime);
			}
			persistenceManager.SavedTime = GetTime ();
			Debug.Log("<color=green> New session: Game continue with: " + timeDiff + " extra seconds</color>");

			if (this.onSetupCompleteCallback != null)
			{
				this.onSetupCompleteCallback ();
				// Cleared after one call so setup completion runs only once, while
				// onSessionCreated runs on every reconnect.
				this.onSetupCompleteCallback = null;
			}

			if (this.onSessionCreated != null)
			{
				this.onSessionCreated ();
			}
				
			yield return SceneAttachment.AttachCoroutine(CheckServerVersion());
			persistenceManager.SaveServerPlayerData ();
		}

		private IEnumerator CheckServerVersion()
		{
			bool didServerRespond = false;
			RemoteMessageController.GetRequiredClientVersion (
				OnResponse: (GSData gsData) => 
				{
					string gsDataJSON = gsData.JSON;
					ServerVersion serverVersion = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerVersion>(gsDataJSON);

					Version svServerVersion = new Version(serverVersion.version);
					Version svCurrentVersion = new Version(VersionManager.APP_VERSION);

					Debug.Log("SERVER VERSION: " + serverVersion.version + ", CLIENT VERSION: " + VersionManager.APP_VERSION); 
				
					// Example: server "1.2.0" compared with client "1.1.9" is greater, so the
					// update panel opens; an equal or older server version opens nothing.
					if(svServerVersion.CompareTo(svCurrentVersion) > 0)
					{
						gramGUI.OpenPanelView("update_version", true);
					}

					didServerRespond = true;
				},
				OnFail: (GameBackendServiceException exception) => 
				{
					Debug.LogError(exception.Message);
					didServerRespond = true;
				}
			);

			// Waits until a response or a failure; the data save after it runs either way.
			while(!didServerRespond)
				yield return null;
		}

		private void OnApplicationPause(bool isPaused){
			if (isPaused){
				isTimeUpdated = false;
			}
		}

		private void EndSession()
		{
			Debug.Log ("<color=green>Session quit</color>");
			isTimeUpdated = false;
			// Starts a fresh time request right away; its success sets isTimeUpdated again, which
			// CheckConnection needs before it can reconnect.
			MergeKingdomServices.GetGBSCommonModule().GetCurrentServerUTC("tSync", onGetCurrentServerUTCSuccess, onGetCurrentServerUTCError);
		}

		private void onGetCurrentServerUTCSuccess(string i_callbackPayload, double? i_serverUTCAsS, double? i_serverUTCAsMS)
        {
            Debug.Log("<color=green>TimerManager.UpdateRemoteTime.Success (i_callbackPayload:" + i_callbackPayload + " - serverUTCAsS:" + i_serverUTCAsS + " - serverUTCAsMS: " + i_serverUTCAsMS + ")</color>");

			time = (double)i_serverUTCAsS;
			isTimeUpdated = true;
		}	

		private void onGetCurrentServerUTCError(GameBackendServiceException i_ex)
        {
            Debug.Log("<color=green>TimerManager.UpdateRemoteTime.Error " + i_ex + ". Trying again</color>");
            // Retries one second later through GetTimeProcess; failures keep retrying with no
            // limit.
            SceneAttachment.AttachCoroutine(GetTimeProcess());
        }

        private IEnumerator GetTimeProcess()
        {
            yield return new WaitForSeconds(1f);
            MergeKingdomServices.GetGBSCommonModule().GetCurrentServerUTC("tSync", onGetCurrentServerUTCSuccess, onGetCurrentServerUTCError);
        }
    }
}
