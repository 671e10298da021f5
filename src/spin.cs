/*
 * Turns the object about its z axis in steps: every space seconds the angle grows by interval
 * degrees, and once it passes 360 it goes back to 0.
 */
using UnityEngine;

public class spin : MonoBehaviour
{
    public float interval;
    float second;
    public float space;
    public float angle;
    void Update()
    {
        second += Time.deltaTime;
        if (second >= space)
        {
            angle += interval;
            second = 0;
        }
        transform.eulerAngles = new Vector3(0, 0, angle);
        if (angle > 360) angle = 0;
    }
}
