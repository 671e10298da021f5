/*
 * Reads a two-finger gesture from the two current touches and where they were a frame before
 * (position less deltaPosition): pinchDistanceDelta is the change of the distance between them in
 * pixels, turnAngleDelta the signed change in degrees of the angle of the line between them. Both
 * are 0 with fewer than two touches.
 */
using UnityEngine;

public static class DetectTouchMovement
{
    public static float pinchDistanceDelta;
    public static float turnAngleDelta;

    public static void Calculate()
    {
        pinchDistanceDelta = 0;
        turnAngleDelta = 0;
        if (Input.touchCount < 2)
            return;

        Touch touch0 = Input.GetTouch(0);
        Touch touch1 = Input.GetTouch(1);
        Vector2 prev0 = touch0.position - touch0.deltaPosition;
        Vector2 prev1 = touch1.position - touch1.deltaPosition;

        pinchDistanceDelta = Vector2.Distance(touch0.position, touch1.position) - Vector2.Distance(prev0, prev1);
        turnAngleDelta = Mathf.DeltaAngle(angle(prev0, prev1), angle(touch0.position, touch1.position));
    }

    static float angle(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
    }
}
