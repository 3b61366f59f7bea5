/*
 * Adds GetWidth to RectTransform, returning the width of its rect in local space.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static float GetWidth(this RectTransform rt)
    {
        return rt.rect.width;
    }
}
