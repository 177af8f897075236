using UnityEngine;

/// <summary>
/// Extensions for vector library
/// </summary>
public static class ExtensionsVector
{
    /// <summary>
    /// Lerp a vector to a target by mathematics.
    /// </summary>
    /// <param name="me">Current vector 2</param>
    /// <param name="target">Target vector 2</param>
    /// <param name="progress">Lerp progress</param>
    /// <returns>New lerped</returns>
    public static Vector2 Lerp(this Vector2 me, Vector2 target, float progress)
    {
        // Progress is not clamped, so values outside 0..1 extrapolate; (0,0) to (2,4) at 0.5 gives
        // (1,2).
        return me + (target - me) * progress;
    }

    /// <summary>
    /// Lerp a vector to a target by half cosine lerp.
    /// </summary>
    /// <param name="me">Current vector 2</param>
    /// <param name="target">Target vector 2</param>
    /// <param name="progress">Lerp progress</param>
    /// <returns>New lerped</returns>
    public static Vector2 LerpHalfCos(this Vector2 me, Vector2 target, float progress)
    {
        // Progress is remapped through ExtensionsFloat.LerpHalfCos over 0..1, then scales the
        // whole delta like Lerp.
        return me + (target - me) * ExtensionsFloat.LerpHalfCos(0f, 1f, progress);
    }

    /// <summary>
    /// Get degrees of a vector point
    /// </summary>
    public static float ToDegrees(this Vector2 me)
    {
        // Atan2 takes y before x, so the angle runs from the +x axis; (0,1) gives a quarter turn.
        return Mathf.Atan2(me.y, me.x).ToDegrees();
    }

    /// <summary>
    /// Convert Vector3 to Vector2.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 me)
    {
        // Drops z.
        return new Vector2(me.x, me.y);
    }

    /// <summary>
    /// Convert Vector2 to Vector3.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 me)
    {
        return new Vector3(me.x, me.y, 0f);
    }

    /// <summary>
    /// Same as ToVector3 but with an explicit depth, for placing sprites on a chosen z layer.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 me, float zVal)
    {
        return new Vector3(me.x, me.y, zVal);
    }
}
