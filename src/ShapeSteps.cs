/*
 * The other part of Shape: one angular step of the ring. The outer edge lies at distance xPos and
 * the inner edge at xMax from the centre (both measured along x before turning by the step's angle),
 * and each quad joins the previous step's two points to this step's two points.
 */
using UnityEngine;

public partial class Shape
{
    void StepThroughPointsAndFill(float xPos, float xMax, ref Vector2 prevPoint, ref Vector2 prevPoint2, out Vector2 v0, out Vector2 v1, out Vector2 v2, out Vector2 v3, float cos, float sin)
    {
        v0 = prevPoint;
        v1 = new Vector2(xPos * cos, xPos * sin);
        v2 = new Vector2(xMax * cos, xMax * sin);
        v3 = prevPoint2;
        prevPoint = v1;
        prevPoint2 = v2;
    }
}
