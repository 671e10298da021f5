/*
 * Provides an on/off switch whose handle slides between two resting points and whose colour turns
 * green or grey. A click flips isOn, fires Onchange, then redraws. The set method changes the
 * state with no event. Drawing either snaps at once or animates through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class myToggle : MonoBehaviour
{
    /// <summary>
    /// A serializable subclass of UnityEvent&lt;bool&gt;, so handlers can be bound in the inspector
    /// and receive the new state.
    /// </summary>
    [System.Serializable]
    public class Event : UnityEngine.Events.UnityEvent<bool>
    {
    }

    public bool executeATstart = false;

    [SerializeField] public Event Onchange;

    public bool isOn;
    public Sprite toggleOn;
    public Sprite toggleOff;
    public RectTransform handle;

    public RectTransform thisRect;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            isOn = !isOn;
            Onchange.Invoke(isOn);
            updateVisual();
        });

        // The first draw snaps so the switch starts in place.
        updateVisual(true);
    }

    /// <summary>
    /// Changes the state without invoking Onchange.
    /// </summary>
    public void set(bool state, bool now = false)
    {
        isOn = state;
        updateVisual(now);
    }

    private void updateVisual(bool now = false)
    {
        // Coroutines cannot start on an inactive object, so an inactive object always snaps.
        if (gameObject.activeInHierarchy && !now)
            StartCoroutine(updateV());
        else
        {
            // The handle rests a quarter width from centre; for a width of 200 it sits at x = 50
            // when on and -50 when off.
            float size = thisRect.sizeDelta.x / 4;
            float xPos = isOn ? size : -size;
            handle.anchoredPosition = new Vector2(xPos, handle.anchoredPosition.y);
            GetComponent<Image>().color = isOn
                ? new Color32(24, 150, 24, 255)
                : new Color32(105, 105, 105, 255); //Green : Grey;
        }
    }

    private IEnumerator updateV()
    {
        float size = thisRect.sizeDelta.x / 4;
        // The slide starts at the opposite end; turning on with size 50 moves through -50, -40, …
        // up to 50.
        float xPos = isOn ? -size : size;
        handle.anchoredPosition = new Vector2(xPos, handle.anchoredPosition.y);
        if (isOn)
        {
            for (int x = 0; x <= 10; x++)
            {
                handle.anchoredPosition = new Vector2(xPos + ((size * 2) * (x / 10f)), handle.anchoredPosition.y);
                yield return new WaitForSeconds(0.005f);
            }
        }
        else
        {
            for (int x = 0; x <= 10; x++)
            {
                handle.anchoredPosition = new Vector2(xPos - ((size * 2) * (x / 10f)), handle.anchoredPosition.y);
                yield return new WaitForSeconds(0.005f);
            }
        }

        yield return 0;

        // The colour changes one frame after the slide, not during it.
        GetComponent<Image>().color = isOn
            ? new Color32(24, 150, 24, 255)
            : new Color32(105, 105, 105, 255); //Green : Grey;

        yield return 0;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
