using UnityEngine;
using UnityEngine.Events;

public class OutEvent : MonoBehaviour
{
    public bool
    hideOnClickOutside = false;


    public RectTransform
    containerRect;

    public RectTransform[]
    containerRects;

    public GameObject
        disableWithMe;

    public GameObject
        enableWhenDisable;

    float disableTime;

    void OnEnable()
    {
        if(Mathf.Abs(Time.realtimeSinceStartup-disableTime)<0.2f)
        {
            gameObject.SetActive(false);

        }
    }
    void OnDisable()
    {
        disableTime = Time.realtimeSinceStartup;
        if(enableWhenDisable)
        {
            enableWhenDisable.SetActive(true);
        }
    }
    void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0) && hideOnClickOutside)
        {
            bool contains = false;
            if (containerRect != null)
            {
                contains =
                RectTransformUtility.RectangleContainsScreenPoint(containerRect, Input.mousePosition);
            }
            else
            {
                for (int i = 0; i < containerRects.Length; i++)
                {
                    contains = contains ||
                        (containerRects[i].gameObject.activeInHierarchy
                        && RectTransformUtility.RectangleContainsScreenPoint(containerRects[i], Input.mousePosition));
                }
            }
            if (!contains)
            {
                if (myEvent != null)
                    myEvent.Invoke();
            }



        }
    }
    [System.Serializable]
    public class MyEvent : UnityEvent { }
    public MyEvent myEvent;
}
