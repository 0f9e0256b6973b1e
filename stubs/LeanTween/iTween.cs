// Stand-in for the iTween plug-in: the one helper src/ calls (PotSlotPanel).
using System;
using UnityEngine;

/// <summary>
/// Frame-rate independent easing of a value toward a target.
/// </summary>
public class iTween
{
    /// <summary>
    /// Moves currentValue toward targetValue by the fraction speed per second of the remaining
    /// distance, using this frame's Time.deltaTime.
    /// </summary>
    public static float FloatUpdate(float currentValue, float targetValue, float speed)
    {
        float step = Math.Min(speed * Time.deltaTime, 1f);
        return currentValue + (targetValue - currentValue) * step;
    }
}
