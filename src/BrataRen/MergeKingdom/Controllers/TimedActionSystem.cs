using BrataRen.Framework.Services;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Counts every enabled timed action down each frame. A dupe whose time runs out is gone.
    /// </summary>
    public class TimedActionSystem : IExecuteSystem
    {
        public void Execute()
        {
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.TimedAction))
            {
                if (!entity.timedAction.enabled)
                {
                    continue;
                }
                entity.timedAction.targetTime = Mathf.Max(0f, entity.timedAction.targetTime - Time.deltaTime);
                if (entity.timedAction.targetTime <= 0f && entity.hasDupe)
                {
                    ServiceLocator.Instance.GetService<ObjectFactory>().DestroyGameEntity(entity);
                }
            }
        }
    }
}
