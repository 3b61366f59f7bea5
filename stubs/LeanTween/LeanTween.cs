// Stand-in for the LeanTween tween library: cancel, move and delayedCall, run on the Unity
// stand-in's frame clock by a hidden runner object. Not LeanTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInOutQuad
}

public class LTDescr
{
    internal GameObject target;
    internal float duration;
    internal float elapsed;
    internal Action<float> update;
    internal Action onComplete;
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween runner;

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.target == gameObject);
    }

    /// <summary>Moves the rect's local position to the target over the time, linearly.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        // This stub tweens localPosition, whereas LeanTween's RectTransform overload of move sets
        // anchoredPosition3D, which can differ from localPosition depending on the rect's anchors
        // and pivot.
        Vector3 from = rectTrans.localPosition;
        return Add(new LTDescr
        {
            target = rectTrans.gameObject,
            duration = time,
            update = f => rectTrans.localPosition = new Vector3(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f, from.z + (to.z - from.z) * f)
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(new LTDescr { duration = delayTime, onComplete = callback });
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (runner == null)
        {
            runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
            {
                continue;
            }
            if ((object)tween.target != null && tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            tween.elapsed += Time.deltaTime;
            float f = tween.duration <= 0f ? 1f : Math.Min(1f, tween.elapsed / tween.duration);
            if (tween.update != null)
            {
                tween.update(f);
            }
            if (f >= 1f)
            {
                tweens.Remove(tween);
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }
    }
}
