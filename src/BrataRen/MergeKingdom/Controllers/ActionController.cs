using System;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Runs game actions: by id from data/actions, or built in code.
    /// </summary>
    public class ActionController
    {
        private readonly WorldController worldController;

        /// <summary>
        /// Runs the healing of the HEAL actions, set by whoever builds the world.
        /// </summary>
        public HealController healController;

        public ActionController(WorldController worldController)
        {
            this.worldController = worldController;
        }

        private static DataProvider Data
        {
            get { return ServiceLocator.Instance.GetService<DataProvider>(); }
        }

        private static ActionData GetAction(string actionId)
        {
            return Data.GetData<ActionDataRoot>("actions").root.Find(a => a.id == actionId);
        }

        /// <summary>
        /// An id that names no action (such as an item without a sound action) does nothing.
        /// </summary>
        public void HandleAction(string actionId, Cell triggerCell, Vector3 triggerPos, Entity triggerEntity = null, Entity targetEntity = null, Action onComplete = null)
        {
            ActionData actionData = GetAction(actionId);
            if (actionData != null)
            {
                HandleAction(actionData, triggerCell, triggerPos, triggerEntity);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void HandleAction(string actionId, Entity triggerEntity, Entity targetEntity)
        {
            ActionData actionData = GetAction(actionId);
            if (actionData != null)
            {
                HandleAction(actionData, triggerEntity, targetEntity);
            }
        }

        /// <summary>
        /// Runs at the trigger entity's cell; without a trigger, anywhere on the map.
        /// </summary>
        public List<Entity> HandleAction(ActionData actionData, Entity triggerEntity, Entity targetEntity)
        {
            Cell cell = triggerEntity != null ? triggerEntity.cell : null;
            Vector3 position = triggerEntity != null && triggerEntity.hasView ? triggerEntity.GetPosition() : Vector3.zero;
            return HandleAction(actionData, cell, position, triggerEntity);
        }

        /// <summary>
        /// SPAWN and PURCHASE_SHOP_ITEM put resultCount objects on the empty cells nearest to the
        /// trigger cell (or position), as long as there are any, and return them; the trigger is
        /// destroyed first when the action says so. COLLECT_SC_OVERFLOW adds resultCount soft
        /// currency, even past the capacity. HEAL sends the trigger spirit's healing power to the
        /// dead land nearest to the trigger cell.
        /// </summary>
        public List<Entity> HandleAction(ActionData actionData, Cell triggerCell, Vector3 triggerPos, Entity triggerEntity = null)
        {
            List<Entity> created = new List<Entity>();
            switch (actionData.type)
            {
            case ActionType.SPAWN:
            case ActionType.PURCHASE_SHOP_ITEM:
                ObjectFactory objectFactory = ServiceLocator.Instance.GetService<ObjectFactory>();
                if (actionData.destroyTrigger && triggerEntity != null)
                {
                    objectFactory.DestroyGameEntity(triggerEntity);
                }
                Vector3 origin = triggerCell != null ? worldController.GetWorldPosOfCell(triggerCell) : triggerPos;
                for (int i = 0; i < actionData.resultCount; i++)
                {
                    Cell cell = worldController.GetClosestEmptyCell(origin);
                    if (cell == null)
                    {
                        break;
                    }
                    Entity entity = objectFactory.CreateGameEntity(actionData.resultId, cell);
                    if (!string.IsNullOrEmpty(actionData.resultFX))
                    {
                        objectFactory.CreateParticleFX(actionData.resultFX, entity.GetPosition());
                    }
                    created.Add(entity);
                }
                break;
            case ActionType.HEAL:
                ObjectDataVO spirit = Data.GetObject(triggerEntity.gameObject.id);
                SceneAttachment.AttachCoroutine(healController.Heal(spirit, spirit.landHealingPower, triggerCell));
                if (actionData.destroyTrigger)
                {
                    ServiceLocator.Instance.GetService<ObjectFactory>().DestroyGameEntity(triggerEntity);
                }
                break;
            case ActionType.COLLECT_SC_OVERFLOW:
                Data.AddSoftCurrency(actionData.resultCount, false);
                break;
            }
            return created;
        }
    }
}
