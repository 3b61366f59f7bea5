using System;

/// <summary>
/// Easing curves: each maps the elapsed share of a tween (0 to 1) to the share of the way covered.
/// </summary>
public static class Easing
{
    public enum Functions
    {
        Linear,
        QuadraticEaseIn,
        BackEaseOut
    }

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.QuadraticEaseIn:
                return p * p;
            case Functions.BackEaseOut:
                // Overshoots the end a little, then settles on it.
                float f = 1f - p;
                return 1f - (f * f * f - f * (float)Math.Sin(f * Math.PI));
            default:
                return p;
        }
    }
}
