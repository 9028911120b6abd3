using UnityEngine;

public static class MyTools
{
    public static RaycastHit2D CreateOffsetRaycast2D(Vector2 origin, Vector2 offset, Vector2 direction, float distance,
        int layerMask)
    {
        return Physics2D.Raycast(origin + offset, direction, distance, layerMask);
    }

    public static float GetAbs(float value)
    {
        return Mathf.Abs(value);
    }
}
