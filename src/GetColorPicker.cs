/*
 * Turns the Button on its own GameObject into a colour swatch. On Start it creates a hidden
 * ColorPicker prefab under the shared canvas and gives it the swatch Image as its display and
 * changeColor as its callback. When the picker changes the swatch, changeColor copies that colour
 * into Color and raises Onchange. setColor and updateColor push Color to the swatch and picker,
 * skipping whichever is not set up yet.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class GetColorPicker : MonoBehaviour
{
    public Color startingColor = Color.white;
    [SerializeField]
    public Event_ Onchange;

    [System.Serializable] // <- for using with inspector
    public class Event_ : UnityEvent
    {

    }

    [HideInInspector]
    public Button colorSource;
    public GameObject myColorPicker;
    public Color Color;

    public int side = 1;
    public bool centerPosition = true;
    public string title;

    CustomColorPicker ccp;
    // Start is called before the first frame update
    void Start()
    {
        colorSource = this.GetComponent<Button>();
        colorSource.image.color = Color;
        colorSource.onClick.AddListener(delegate
        {
            showPicker();
        });
        GameObject prefab = Resources.Load("Prefabs/UI/ColorPicker", typeof(GameObject)) as GameObject;
        myColorPicker = Instantiate(prefab, MyPrefabs.dis.Canvas.transform);
        myColorPicker.SetActive(false);
        ccp = myColorPicker.GetComponent<CustomColorPicker>();
        ccp.startingColor = Color;
        ccp.colorDisplay = colorSource.image;
        ccp.delgate = delegate { changeColor(); };
        if(title!= string.Empty) {
            ccp.headerText.text = title;
        }
    }
    public void setColor(Color color)
    {
        Color = color;
        if (colorSource != null)
            colorSource.image.color = Color;
        if (myColorPicker != null)
        {
            ccp.setColor(Color);
        }
    }
    public void updateColor() {
        if (colorSource != null)
            colorSource.image.color = Color;
        if (myColorPicker != null)
        {
            ccp.setColor(Color);
        }
    }
    /// <summary>
    /// With a y offset of half the picker's height minus half the source's height, the picker's top
    /// lines up with the source's top. Example: picker half size (100,150) and source half size
    /// (20,20) give an offset of (120,130). The sizes are multiplied by the scale factor to match
    /// transform positions. A source on the right half of the screen opens the picker to its left;
    /// otherwise x is negated and it opens to the right.
    /// </summary>
    void showPicker()
    {
        // position on top of colorSource;
        Vector2 pickerHalfSize = myColorPicker.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta / 2;
        Vector2 sourceHalfSize = colorSource.GetComponent<RectTransform>().sizeDelta / 2;
        Vector2 offset = pickerHalfSize + sourceHalfSize;
        offset.y -= sourceHalfSize.y * 2;
        Vector3 difference = new Vector3(offset.x,offset.y,0);

        // Zero offsets stretch the picker root to fill its parent before its panel, child 1, is
        // positioned.
        myColorPicker.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        myColorPicker.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        Vector2 size = uiCanvas.GetMainGameViewSize();
        difference.x *= uiCanvas.dis.scaleFactor;
        difference.y *= uiCanvas.dis.scaleFactor;
        if (colorSource.transform.position.x > size.x / 2) {
            myColorPicker.transform.GetChild(1).transform.position = colorSource.transform.position - difference;
        }
        else {
            difference.x *= -1; myColorPicker.transform.GetChild(1).transform.position = colorSource.transform.position - difference;
        }
        myColorPicker.SetActive(true);
    }
    /// <summary>
    /// Reads the colour from the swatch Image, which the picker writes through colorDisplay.
    /// </summary>
    public void changeColor()
    {
        Color = colorSource.image.color;
        if (Onchange != null)
            Onchange.Invoke();
    }
}
