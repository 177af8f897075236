using UnityEngine;

/// <summary>
/// Extensions for Transform
/// </summary>
public static class ExtensionsTransform
{
    /// <summary>
    /// Turns the transform about z so that its local axis points at the target.
    /// </summary>
    /// <param name="me">Transform to turn</param>
    /// <param name="target">World point to face</param>
    /// <param name="axis">Local forward axis, such as Vector2.up or Vector2.right</param>
    public static void LookAt2D(this Transform me, Vector2 target, Vector2 axis)
    {
        Vector2 direction = target - me.position.ToVector2();
        // The axis' own angle is taken off, so Vector2.up facing (1,0) gives -90 degrees.
        me.rotation = Quaternion.Euler(0f, 0f, direction.ToDegrees() - axis.ToDegrees());
    }

    /// <summary>
    /// Sets only the x of the local position.
    /// </summary>
    public static void SetLocalPosX(this Transform me, float x)
    {
        Vector3 localPosition = me.localPosition;
        localPosition.x = x;
        me.localPosition = localPosition;
    }
}
