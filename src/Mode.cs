/*
 * Drives the mode picker button. Clicking it opens a container of entries, and picking entry i
 * sets the shared CurrentMode to the i-th enum value. The button then copies that entry's label
 * and icon and shows only the tools that belong to the mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mode : MonoBehaviour
{
    public GameObject container;
    public myToggle colorsTog;
    public Cam cam;
    public GameObject smoothBrush;
    public GameObject flipStrength;
    public GameObject sculptToolsBtn;
    public GameObject sculptToolsPanel;
    public GameObject paintColorBtn;

    /// <summary>
    /// The order of these values must match the order of the children in container, because the
    /// child index is cast straight to this enum.
    /// </summary>
    public enum modes
    {
        sculptmode,
        vertexpaint,
        masking
    }

    /// <summary>
    /// Static, so every script reads the same current mode.
    /// </summary>
    public static modes CurrentMode = modes.sculptmode;

    // Start is called before the first frame update
    void Start()
    {
        container.SetActive(false);
        GetComponent<Button>().onClick.AddListener(() =>
        {
            container.SetActive(true);
        });

        for (int x = 0; x < container.transform.childCount; x++)
        {
            // Each listener gets its own copy of the index; without it, all of them would capture
            // the shared loop variable.
            var idx = x;
            container.transform.GetChild(x).GetComponent<Button>().onClick.AddListener(() =>
            {
                setMode(idx);
            });
        }

        // Applying entry 0 at start makes the button's look and the visible tools match
        // sculptmode.
        setMode(0);
    }

    void setMode(int index)
    {
        CurrentMode = (modes) index;
        // Child 0 is a Text and child 1 an Image, both on this button and on each container entry.
        transform.GetChild(0).GetComponent<Text>().text = container.transform.GetChild(index).transform.GetChild(0)
            .GetComponent<Text>().text;
        transform.GetChild(1).GetComponent<Image>().sprite = container.transform.GetChild(index).transform.GetChild(1)
            .GetComponent<Image>().sprite;
        sculptToolsBtn.gameObject.SetActive(CurrentMode == modes.sculptmode);
        paintColorBtn.gameObject.SetActive(CurrentMode == modes.vertexpaint);
        smoothBrush.SetActive(CurrentMode == modes.sculptmode);
        // The flipStrength control appears in sculpt and masking modes but not in vertex painting.
        flipStrength.SetActive(CurrentMode == modes.sculptmode || CurrentMode == modes.masking);
        
        cam.colorsInSculptMode(colorsTog.isOn);
        container.SetActive(false);

        a_d.showAnAd();
    }
}
