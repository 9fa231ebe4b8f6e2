using UnityEngine;

public static class Utils {

    /* Determine the direction (right/left) of A relative to B. */
    public static float AngleDir(Vector2 A, Vector2 B)
    {
        return -A.x * B.y + A.y * B.x;
    }

    /* Determine the direction (right/left) of A relative to B. */
    public static float AngleDir(Vector3 A, Vector3 B)
    {
        return -A.x * B.y + A.y * B.x;
    }
}
