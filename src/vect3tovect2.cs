/*
 * Extension that drops a Vector3's z to give a Vector2.
 */
using UnityEngine;

public static class vect3tovect2  {
    public static Vector2 toVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
