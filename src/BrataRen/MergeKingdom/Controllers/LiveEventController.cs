/*
 * Holds a live event definition built from a backend result: success stores a new
 * GGEventDefinition, while an error logs the message and sets isEventLoaded.
 */
using Entitas;
using BrataRen.Framework.GameBackend;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeKingdom.UI;
using BrataRen.MergeKingdom.Data;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    public class LiveEventController : IInitializeSystem
    {
        private GGEventDefinition eventDefinition;
        private bool isEventLoaded;

        public LiveEventController()
        {
        }

        public void Initialize()
        {
        }

        private void LoadEvent()
        {
        }

        private void OnEventSuccess(BrataRen.Framework.Services.GameBackend.LiveEvent.LiveEventRO liveEventRO)
        {
            eventDefinition = new GGEventDefinition(liveEventRO);
        }

        private void OnEventError(GameBackendServiceException ex)
        {
            Debug.Log("--------------------->>> GetLiveEvent-->onError " + ex.Message);
            // Only the error handler sets this flag; OnEventSuccess leaves it unchanged.
            isEventLoaded = true;
        }
    }
}
