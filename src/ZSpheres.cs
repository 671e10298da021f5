/*
 * The ZSpheres tool's component; while holdin is true Navigation leaves the camera still.
 */
using UnityEngine;

public class ZSpheres : MonoBehaviour
{
    public static bool holdin;
}
