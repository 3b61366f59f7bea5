using System.Collections.Generic;
using BrataRen.MergeKingdom.Components;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Missions (data/missions), one at a time, in the data's order: each counts the game events
    /// of its type and, at its goal, gives its experience and is done for good.
    /// </summary>
    public class MissionController
    {
        private readonly DataProvider dataProvider;

        public MissionController(DataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Starts the next mission not done yet, unless one is running.
        /// </summary>
        public void TryAddMission()
        {
            if (Pools.sharedInstance.game.GetEntities(GameMatcher.Mission).Length > 0)
            {
                return;
            }
            PlayerData playerData = dataProvider.GetPlayerData();
            MissionData next = dataProvider.GetData<MissionDataRoot>("missions").root.Find(m => !playerData.completedMissions.Contains(m.id));
            if (next != null)
            {
                Pools.sharedInstance.game.CreateEntity().AddMission(next.id, MissionState.ACTIVE, next.missionType, 0f, 0, 0f);
            }
        }

        public void HandleMissionEvent(MissionType type, int amount, string objectId, GameObjectType objectType, Vector3 position)
        {
            List<MissionData> missions = dataProvider.GetData<MissionDataRoot>("missions").root;
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.Mission))
            {
                MissionComponent mission = entity.mission;
                if (mission.missionType != type || mission.currentState != MissionState.ACTIVE)
                {
                    continue;
                }
                mission.currentGoalCount += amount;
                MissionData data = missions.Find(m => m.id == mission.id);
                if (mission.currentGoalCount >= data.goalCount)
                {
                    mission.currentState = MissionState.COMPLETED;
                    dataProvider.GetPlayerData().completedMissions.Add(mission.id);
                    dataProvider.GetPlayerData().experience += data.rewardExperience;
                    Pools.sharedInstance.game.DestroyEntity(entity);
                }
            }
        }
    }
}
