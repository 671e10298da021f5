/*
 * The on-screen gizmo panel; GizmosManager shows its button for the move and scale gizmos only.
 */
using UnityEngine;
using UnityEngine.UI;

public class uiGizmos : MonoBehaviour
{
    public Button button;
}
