/*
 * Hides its GameObject on Escape or on a click outside the given container rects, and switches
 * disableWithMe on and off along with itself. LateUpdate skips all checks right after a tap.
 * Unless hideAnyWay is set, it also skips them while FileManager.isON is true, for any object
 * other than FileManager.instance's.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class events : MonoBehaviour {
	public bool    hideOnBackspace;
	public GameObject ifThisIsDisabled;
	public bool    hideOnClickOutside;

	public RectTransform     containerRect;
	public RectTransform[]   containerRects;
	public GameObject        disableWithMe;
	float disableTime;
	public bool hideAnyWay;

	private       float lastTapTime;

	void OnEnable () {
		// Re-enabling within 0.2 seconds of real time after a disable turns the object straight
		// off again.
		if(Mathf.Abs(Time.realtimeSinceStartup - disableTime)< 0.2f)
		{
			gameObject.SetActive(false);
		}
		if (disableWithMe)
			if (!disableWithMe.activeInHierarchy)
				disableWithMe.SetActive(true);
	}
	private void OnDisable()
	{
		disableTime = Time.realtimeSinceStartup;

		if (disableWithMe)
			disableWithMe.SetActive(false);
	}

	private void LateUpdate()
	{

		// No checks run while Inputs.lastTapTime is below 0.1.
		if (Inputs.lastTapTime < 0.1f)
			return;

		if ((!hideAnyWay)&&(FileManager.isON) && (this.gameObject != FileManager.instance.gameObject))
			return;
		if (hideOnBackspace&&Input.GetKeyDown(KeyCode.Escape)) {
                              // Escape is ignored while a child input field is focused or
                              // ifThisIsDisabled is active.
                              if (GetComponentInChildren<InputField> () && GetComponentInChildren<InputField> ().isFocused)
                                     return;
			if (ifThisIsDisabled != null && ifThisIsDisabled.activeInHierarchy)
				return;
			gameObject.SetActive (false);
		} 
		if (Input.GetMouseButtonDown(0) && hideOnClickOutside)
		{
			  bool withInContainer = false;
                              // containerRect takes precedence. Otherwise a click counts as inside
                              // if any active rect in containerRects contains it, and an empty
                              // array hides the object on every click.
                              if (containerRect != null) {
			        withInContainer = RectTransformUtility.RectangleContainsScreenPoint (containerRect,Input.mousePosition);
			  } else
			  {
				  for (int i = 0; i < containerRects.Length; i++)
				  {
					  withInContainer = withInContainer|| containerRects[i].gameObject.activeInHierarchy &&RectTransformUtility.RectangleContainsScreenPoint(containerRects[i], Input.mousePosition);
				  }
			  }
			if (!withInContainer)
			{
					  
					gameObject.SetActive (false);
                              }
		}

	}

}
