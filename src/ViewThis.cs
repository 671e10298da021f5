/*
 * Opens this object's RawImage in ImageViewer when clicked, unless ifDisabled is assigned and
 * active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ViewThis : MonoBehaviour, IPointerClickHandler
{
	private RawImage ri;

	public GameObject ifDisabled;

	void Start()
	{
		ri = GetComponent<RawImage>();
	}

	public void OnPointerClick(PointerEventData pointerEventData)
	{
		if (ifDisabled && ifDisabled.activeInHierarchy) return;

		ImageViewer.showImage(ri);
	}

}
