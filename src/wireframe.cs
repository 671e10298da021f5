/*
 * The wireframe overlay of a sculpt object; Cam.setWireFrame enables and disables it.
 */
using UnityEngine;

public class wireframe : MonoBehaviour
{
}
