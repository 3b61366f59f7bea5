using BrataRen.MergeKingdom.Components;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Moves every entity whose tween is dirty along its easing curve, one frame at a time. On
    /// the last frame the entity stands exactly on the target, the tween is cleared and its
    /// onComplete runs.
    /// </summary>
    public class TweenSystem : IExecuteSystem
    {
        public void Execute()
        {
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.DirtyTween))
            {
                if (!entity.hasTween || !entity.hasView)
                {
                    entity.isDirtyTween = false;
                    continue;
                }
                TweenComponent tween = entity.tween;
                tween.currDuration += Time.deltaTime;
                bool done = tween.currDuration >= tween.duration;
                Vector3 position = tween.targetPosition;
                if (!done)
                {
                    float eased = Easing.Interpolate(tween.currDuration / tween.duration, tween.easeType);
                    position = tween.startPosition + (tween.targetPosition - tween.startPosition) * eased;
                }
                entity.transform.position = position;
                if (entity.hasPosition)
                {
                    entity.position.position = position;
                }
                if (done)
                {
                    tween.isDirty = false;
                    entity.isDirtyTween = false;
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
        }
    }
}
