/*
 * Takes a clickEvent parent controller and handles pointer-down events on its UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvisibleBGCtrl : MonoBehaviour, IPointerDownHandler
{
    private clickEvent _parentCtrl;

    public void setParentCtrl(clickEvent ctrl)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
