/*
 * Marks a panel that hides on outside taps; work says whether that is switched on.
 */
using UnityEngine;

public class clickEvent : MonoBehaviour
{
    public bool work;
}
