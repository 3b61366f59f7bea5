/*
 * Reacts to the destruction of an empty knight hut by removing its context UI and reporting the
 * knight of the same level as healed to the game backend. The report waits until the backend is
 * available and authenticated, polling every half second.
 */
using Entitas;
using BrataRen.Framework.GameBackend;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeKingdom.Data;
using System;
using System.Collections;

using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.GameBackend;
using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Controllers
{
    public class KnightHealController : IInitializeSystem
    {
        private ContextUIController contextUIController;
        private DataProvider dataProvider;
        private IPersistencyService dataStore;

        public KnightHealController(ContextUIController contextUIController)
        {
            this.contextUIController = contextUIController;
        }

        public void Initialize()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            dataStore = ServiceLocator.Instance.GetService<IPersistencyService>();

            // The handler is added here and never removed in this class, so it runs for every
            // entity ObjectFactory destroys from then on.
            ObjectFactory.OnDestroyEntity += HealKnight;
        }

        private void HealKnight(Entitas.Entity destroyed)
        {
            if(destroyed.hasGameObject && destroyed.gameObject.type.Equals(GameObjectType.EMPTY_KNIGHT_HUT))
            {

                contextUIController.DisableContextUI(destroyed.transform);
                int level = destroyed.gameObject.level;

                // The knight is matched to the hut only by level; the first KNIGHT object with the
                // hut's level supplies the id.
                string healedKnightId = dataProvider.GetObjects(GameObjectType.KNIGHT).Find(o => { return o.level == level; }).id;

                SceneAttachment.AttachCoroutine(SetTowerHealed(healedKnightId));
            }
        }

        private IEnumerator SetTowerHealed(string knightId)
        {
            // Wait until GS is authenticated

            while (!MergeKingdomServices.GetGameBackendService().IsAvailable
                || !MergeKingdomServices.GetGameBackendService().IsAuthenticated)
            {
                // Realtime seconds keep the polling going even when time scale is zero.
                yield return new WaitForSecondsRealtime(0.5f);
            }

            string playerId = GameBackendServiceUtils.GetGameSparksDeviceAuthPlayerID();

            // Sends a one-element list with the knight id; success and failure are only logged.
            RemoteMessageController.SetKnightsHealed(playerId, new List<string>(){knightId}, gsData =>
            {
                Debug.Log("Successfully healed " + knightId);
            }, (exception) =>
            {
                Debug.LogError("Could not heal " + knightId + " " + exception.Message + " will try again");
            });
        }
    }
}
