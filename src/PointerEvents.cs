using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEvents : MonoBehaviour, IPointerUpHandler
{
    [System.Serializable]
	public class MyEvent : UnityEvent { }

	public MyEvent downEvent,upEvent,dragEvent;

	public void OnPointerUp(PointerEventData data)
	{
			if (upEvent != null)
				upEvent.Invoke();
	}
}
