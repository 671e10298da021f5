using UnityEngine;
using UnityEngine.EventSystems;

public class objBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler// required interface when using the OnPointerDown method.
{
    public int index;
    public ObjectsManager objectsManager;

    float holdTime_;
    bool down;
    //Do this when the mouse is clicked over the selectable object this script is attached to.
    public void OnPointerDown(PointerEventData eventData)
    {
        down = true;
        holdTime_ = 0;
        objectsManager.holdTime = 0;
        objectsManager.popUp.SetActive(false);
        Debug.Log("OnPointerDown " + index);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
        holdTime_ = 0;
        Debug.Log("OnPointerUp " + index);
    }
    void Update()
    {
        if (holdTime_ < 2 && down)
        {
            holdTime_ += Time.deltaTime;
            objectsManager.holdTime = holdTime_;
        }

        if (holdTime_ >= 0.3f && down)
        {
            down = false;
            objectsManager.showPopUp(index);
        }
    }
}
