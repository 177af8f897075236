using UnityEngine;

/// <summary>
/// Extensions for float library
/// </summary>
public static class ExtensionsFloat
{
    /// <summary>
    /// Lerp a float to a target by half cosine lerp.
    /// </summary>
    /// <param name="from">Current value</param>
    /// <param name="to">Target value</param>
    /// <param name="progress">Lerp progress</param>
    /// <returns>New lerped</returns>
    public static float LerpHalfCos(this float from, float to, float progress)
    {
        // (1 - cos(pi * progress)) / 2 runs from 0 to 1 over 0..1, slow at both ends; 0.5 gives
        // the midpoint.
        float eased = (1f - Mathf.Cos(progress * Mathf.PI)) * 0.5f;
        return from + (to - from) * eased;
    }

    /// <summary>
    /// Convert radians to degrees.
    /// </summary>
    public static float ToDegrees(this float radians)
    {
        return radians * Mathf.Rad2Deg;
    }
}
