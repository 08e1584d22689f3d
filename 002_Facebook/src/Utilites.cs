using UnityEngine;

public static class Utilites
{
    /// <summary>
    /// True when the two points are closer than the distance given.
    /// </summary>
    public static bool IsNear(Vector3 a, Vector3 b, float distance)
    {
        return Vector3.Distance(a, b) < distance;
    }
}
