/*
 * Stores the canvas and its scaler in the static field dis for other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPrefabs : MonoBehaviour
{
    public static MyPrefabs dis;
    public GameObject Canvas;
    public CanvasScaler CanvasScaler;

    private void Start()
    {
        dis = GetComponent<MyPrefabs>();
    }
}
