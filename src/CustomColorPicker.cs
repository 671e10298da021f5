/*
 * Implements an HSV color picker: a hue pointer dragged around a ring over a color-wheel texture
 * and a saturation/value pointer dragged inside a box. Update moves the pointers while their drag
 * flags are set. updateColor turns the pointer positions into col and pushes it to the displays
 * and the delgate callback, and setColor does the reverse mapping. Recent colors persist in
 * PlayerPrefs under "recentColors" as space-separated "r,g,b" entries, and the add button is
 * offered only while fewer than ten are stored. Each edit method rewrites that string and then
 * calls OnEnable to rebuild the buttons from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomColorPicker : MonoBehaviour
{
    public delegate void Delegate_();
    public UnityEngine.UI.Image PointerCol;
    public UnityEngine.UI.Image PointerBox;
    public UnityEngine.UI.Image Circle;
    public UnityEngine.UI.Image Box;
    public UnityEngine.UI.Image colorDisplay;
    public UnityEngine.UI.Image boxDisplay;
    public Texture2D colorCircle;
    public Color startingColor;
    private Vector2 colPos;
    private Vector2 boxPos;
    public UnityEngine.UI.Text headerText;
    private bool pointerColClicked;
    private bool pointerBoxClicked;
    public GameObject recentColorsHolder;
    public UnityEngine.UI.Image myColorDisplay;
    public GameObject addColBtn;
    public CustomColorPicker.Delegate_ delgate;
    /// <summary>
    /// Recent colors in saved order; each index matches the button index recorded in lastBtnIndex.
    /// </summary>
    private List<Color32> recentColors = new List<Color32>();
    /// <summary>
    /// Stays -1 until a recent-color button is clicked; with -1 no entry matches, so replace and
    /// delete rewrite the list unchanged.
    /// </summary>
    private int lastBtnIndex = -1;
    [Range(0, 1)]
    public float hue;
    [Range(0, 1)]
    public float sat;
    [Range(0, 1)]
    public float value;
    public Color color;
    public GameObject deletePanel;
    public Color col = Color.white;

    public CustomColorPicker()
    {
        
    }
    public void pointerColClick()
    {
        this.pointerColClicked = true;
    }

    public void pointerBoxClick()
    {
        this.pointerBoxClicked = true;
    }
    private void OnEnable()
    {
        this.recentColors = new List<Color32>();
        // A trailing space in the saved string yields an empty last token, which splits into one
        // part and is skipped by the length check below. Unparsable numbers become 0.
        string[] _colors = PlayerPrefs.GetString("recentColors", string.Empty).Split(' ');
        for (int index = 0; index < _colors.Length; ++index)
        {
            string[] rgb = _colors[index].Split(',');
            if (rgb.Length == 3)
            {
                byte red = 0;
                byte green = 0;
                byte blue = 0;
                byte.TryParse(rgb[0], out red);
                byte.TryParse(rgb[1], out green);
                byte.TryParse(rgb[2], out blue);
                this.recentColors.Add(new Color32(red, green, blue, 255));
            }
        }
        // Child 0 is the hidden button template; children between it and the last child are
        // earlier buttons, removed before rebuilding. The last child is left in place.
        this.recentColorsHolder.transform.GetChild(0).gameObject.SetActive(false);
        for (int childIndex = 1; childIndex < this.recentColorsHolder.transform.childCount - 1; ++childIndex)
            Destroy(this.recentColorsHolder.transform.GetChild(childIndex).gameObject);
        this.addColBtn.SetActive(this.recentColors.Count < 10);
        GameObject colorBtnTemplate = this.recentColorsHolder.transform.GetChild(0).gameObject;
        for (int ind = 0; ind < this.recentColors.Count; ++ind)
        {
            GameObject colorBtn = Instantiate(colorBtnTemplate);
            colorBtn.transform.SetParent(this.recentColorsHolder.transform);
            colorBtn.transform.localScale = Vector3.one;
            colorBtn.GetComponent<Image>().color = recentColors[ind];
            colorBtn.SetActive(true);
            // Sibling index ind + 1 keeps the buttons in saved order right after the template.
            colorBtn.transform.SetSiblingIndex(ind + 1);
            // These per-iteration copies are needed because the lambda would otherwise capture the
            // loop variable, and every button would see its final value.
            Color col = this.recentColors[ind];
            int idx = ind;
            colorBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // While the delete panel is open, a click only selects the entry for replace or
                // delete instead of applying it.
                if (!this.deletePanel.activeInHierarchy)
                    this.setColor(col);
                this.lastBtnIndex = idx;
            });
        }
    }

    private void Start()
    {
        this.setColor(this.startingColor);
        this.updateColor();
    }

    private void Update()
    {
        // Releasing the left button ends both drags; the flags are set by pointerColClick and
        // pointerBoxClick.
        if (!Input.GetMouseButton(0))
        {
            this.pointerColClicked = false;
            this.pointerBoxClicked = false;
        }
        if (this.pointerColClicked)
            this.PointerCol.transform.localPosition = ((Vector2)Input.mousePosition - (Vector2)this.Circle.transform.position).normalized * 110f;
        if (this.pointerBoxClicked)
        {
            this.PointerBox.transform.localPosition = (Vector2)Input.mousePosition - (Vector2)this.Box.transform.position;
            Vector2 pointerPos = this.PointerBox.transform.localPosition;
            Vector2 sizeDelta = this.Box.GetComponent<RectTransform>().sizeDelta;
            // Clamp to the box bounds: in a 200×200 box the pointer stays within ±100 on each
            // axis.
            this.PointerBox.transform.localPosition = new Vector2(Mathf.Clamp(pointerPos.x, -sizeDelta.x / 2f, sizeDelta.x / 2f), Mathf.Clamp(pointerPos.y, -sizeDelta.y / 2f, sizeDelta.y / 2f));
        }
        if (this.pointerColClicked || this.pointerBoxClicked)
            this.updateColor();
    }

    public void updateColor()
    {
        // Shift the centered local position into the 0..1 range, dividing both axes by the circle
        // width. Example: a 256-wide circle with the pointer at (110, 0) gives ((110+128)/256,
        // 128/256) ≈ (0.93, 0.5).
        this.colPos = this.PointerCol.transform.localPosition;
        this.colPos += this.Circle.GetComponent<RectTransform>().sizeDelta / 2f;
        this.colPos /= this.Circle.GetComponent<RectTransform>().sizeDelta.x;
        this.boxPos = this.PointerBox.transform.localPosition;
        this.boxPos += this.Box.GetComponent<RectTransform>().sizeDelta / 2f;
        this.boxPos /= this.Box.GetComponent<RectTransform>().sizeDelta;
        // Only the hue of this texture sample is kept; boxDisplay shows the raw sample.
        this.col = this.colorCircle.GetPixel(Mathf.FloorToInt(this.colPos.x * this.colorCircle.width), Mathf.FloorToInt(this.colPos.y * this.colorCircle.height));
        this.boxDisplay.color = this.col;
        float h, s, v;
        Color.RGBToHSV(col, out h, out s, out v);
        // Box x sets saturation and box y sets value: pointer (-100, 100) in a 200×200 box gives s
        // = 0, v = 1.
        s = this.boxPos.x;
        v = this.boxPos.y;
        this.col = Color.HSVToRGB(h, s, v);
        if (this.colorDisplay)
            this.colorDisplay.color = this.col;
        this.myColorDisplay.color = this.col;
        if (this.delgate != null)
            this.delgate();
    }

    public void setColor(Color col)
    {
        // The hue/sat/value fields are filled from the color, then both pointers are placed, and
        // updateColor recomputes col from them.
        Color.RGBToHSV(col, out this.hue, out this.sat, out this.value);
        Vector2 sizeDelta = this.Box.GetComponent<RectTransform>().sizeDelta;
        // Saturation 0.8 in a 200-wide box gives x = (0.8 - 0.499) × 200 ≈ 60.2, inside the ±100
        // clamp.
        this.PointerBox.transform.localPosition = new Vector2(Mathf.Clamp((this.sat - 0.499f) * sizeDelta.x, -sizeDelta.x / 2f, sizeDelta.x / 2f), Mathf.Clamp((this.value - 0.499f) * sizeDelta.y, -sizeDelta.y / 2f, sizeDelta.y / 2f));
        // Rotates Vector2.up counterclockwise by hue × 360 degrees: hue 0.25 points to (-1, 0).
        Vector2 hueDirection = (Quaternion.Euler(0.0f, 0.0f, this.hue * 360f) * Vector2.up).normalized;
        this.PointerCol.transform.localPosition = hueDirection * 110f;
        this.updateColor();
    }
    public void done()
    {
        this.gameObject.SetActive(false);
    }
    public void addColor()
    {
        string saved = string.Empty;
        Color32 newColor = this.col;
        // Existing entries are rewritten and the current color is appended; OnEnable then reloads
        // the string and rebuilds the buttons.
        for (int index = 0; index < this.recentColors.Count; ++index)
            saved = saved + this.recentColors[index].r + "," + this.recentColors[index].g + "," + this.recentColors[index].b + " ";
        string str = saved + newColor.r + "," + newColor.g + "," + newColor.b + " ";
        PlayerPrefs.SetString("recentColors", str);
        PlayerPrefs.Save();
        this.OnEnable();
    }
    public void hold()
    {
        StartCoroutine(hold_());
    }
    /// <summary>
    /// Opens deletePanel once the left button has been held for more than 0.3 seconds; releasing
    /// earlier ends the coroutine with no effect.
    /// </summary>
    IEnumerator hold_()
    {
        float t = 0;
        while (Input.GetMouseButton(0))
        {
            t += Time.deltaTime;
            if(t > 0.3f)
            {
                deletePanel.SetActive(true);
                yield break;
            }
            yield return 0;
        }
        yield return 0;
    }
    public void replace()
    {
        string saved = string.Empty;
        Color32 newColor = this.col;
        for (int index = 0; index < this.recentColors.Count; ++index)
        {
            // Only the entry at lastBtnIndex is swapped for the current color, so order and count
            // stay the same.
            if (this.lastBtnIndex != index)
                saved = saved + this.recentColors[index].r + "," + this.recentColors[index].g + "," + this.recentColors[index].b + " ";
            else
                saved = saved + newColor.r + "," + newColor.g + "," + newColor.b + " ";
        }
        PlayerPrefs.SetString("recentColors", saved);
        PlayerPrefs.Save();
        deletePanel.SetActive(false);
        this.OnEnable();
    }
    public void delete()
    {
        string saved = string.Empty;
        for (int index = 0; index < this.recentColors.Count; ++index)
        {
            // Drops the entry at lastBtnIndex by leaving it out of the rewritten string.
            if (this.lastBtnIndex != index)
                saved = saved + this.recentColors[index].r + "," + this.recentColors[index].g + "," + this.recentColors[index].b + " ";
        }
        PlayerPrefs.SetString("recentColors", saved);
        PlayerPrefs.Save();
        deletePanel.SetActive(false);
        this.OnEnable();
    }
}
