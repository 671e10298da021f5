/*
 * Sits on the UI canvas: gives the scripts the canvas's scale factor and the screen size in pixels.
 */
using UnityEngine;

public class uiCanvas : MonoBehaviour
{
    public static uiCanvas dis;

    public float scaleFactor
    {
        get { return GetComponent<Canvas>().scaleFactor; }
    }

    public uiCanvas()
    {
        dis = this;
    }

    public static Vector2 GetMainGameViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}
