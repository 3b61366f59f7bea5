/*
 * Holds one entity's movement tween. TweenToPosition records the start and end positions,
 * duration, easing and completion callback, then zeroes the elapsed time and marks the tween
 * dirty.
 */
using System;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Components
{
    /// <summary>
    /// Movement tween state; TweenSystem moves the entity while the tween is dirty.
    /// </summary>
    public class TweenComponent : IComponent
    {
        public Vector3 startPosition;
        public Vector3 targetPosition;
        public Easing.Functions easeType;
        public bool isDirty;
        public float currDuration;
        public float duration;
        public Action onComplete;

        public void TweenToPosition(Vector3 start, Vector3 end, float duration, Easing.Functions easeType, Action onComplete)
        {
            startPosition = start;
            targetPosition = end;
            this.duration = duration;
            this.easeType = easeType;
            this.onComplete = onComplete;
            // Zeroing the elapsed time restarts a tween already running, so a new call replaces
            // the old progress.
            currDuration = 0f;
            isDirty = true;
        }
    }
}
