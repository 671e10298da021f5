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
    private List<Color32> recentColors = new List<Color32>();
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
        string[] _colors = PlayerPrefs.GetString("recentColors", string.Empty).Split(new char[1] { ' ' });
        int num = 0;
        for (int index = 0; index < _colors.Length; ++index)
        {
            string[] strArray = _colors[index].Split(new char[1]
            {
                ','
            });
            if (strArray.Length == 3)
            {
                byte result1 = 0;
                byte result2 = 0;
                byte result3 = 0;
                byte.TryParse(strArray[0], out result1);
                byte.TryParse(strArray[1], out result2);
                byte.TryParse(strArray[2], out result3);
                this.recentColors.Add(new Color32(result1, result2, result3, 255));
                ++num;
            }
        }
        this.recentColorsHolder.transform.GetChild(0).gameObject.SetActive(false);
        for (int childIndex = 1; childIndex < this.recentColorsHolder.transform.childCount - 1; ++childIndex)
            Destroy(this.recentColorsHolder.transform.GetChild(childIndex).gameObject);
        this.addColBtn.SetActive(this.recentColors.Count < 10);
        GameObject gameObject = this.recentColorsHolder.transform.GetChild(0).gameObject;
        for (int ind = 0; ind < this.recentColors.Count; ++ind)
        {
            GameObject obj = Instantiate(gameObject);
            obj.transform.SetParent(this.recentColorsHolder.transform);
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<Image>().color = recentColors[ind];
            obj.SetActive(true);
            obj.transform.SetSiblingIndex(ind + 1);
            Color col = (Color)this.recentColors[ind];
            int idx = ind;
            obj.GetComponent<Button>().onClick.AddListener((UnityAction)(() =>
            {
                if (!this.deletePanel.activeInHierarchy)
                    this.setColor(col);
                this.lastBtnIndex = idx;
            }));
        }
    }

    private void Start()
    {
        this.setColor(this.startingColor);
        this.updateColor();
    }

    private void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            this.pointerColClicked = false;
            this.pointerBoxClicked = false;
        }
        if (this.pointerColClicked)
            this.PointerCol.transform.localPosition = (Vector3)(((Vector2)Input.mousePosition - (Vector2)this.Circle.transform.position).normalized * 110f);
        if (this.pointerBoxClicked)
        {
            this.PointerBox.transform.localPosition = (Vector3)((Vector2)Input.mousePosition - (Vector2)this.Box.transform.position);
            Vector2 vector2 = (Vector2)this.PointerBox.transform.localPosition;
            Vector2 sizeDelta = this.Box.GetComponent<RectTransform>().sizeDelta;
            this.PointerBox.transform.localPosition = (Vector3)new Vector2(Mathf.Clamp(vector2.x, -sizeDelta.x / 2f, sizeDelta.x / 2f), Mathf.Clamp(vector2.y, -sizeDelta.y / 2f, sizeDelta.y / 2f));
        }
        if (this.pointerColClicked || this.pointerBoxClicked)
            this.updateColor();
    }

    public void updateColor()
    {
        this.colPos = (Vector2)this.PointerCol.transform.localPosition;
        this.colPos += this.Circle.GetComponent<RectTransform>().sizeDelta / 2f;
        this.colPos /= this.Circle.GetComponent<RectTransform>().sizeDelta.x;
        this.boxPos = (Vector2)this.PointerBox.transform.localPosition;
        this.boxPos += this.Box.GetComponent<RectTransform>().sizeDelta / 2f;
        this.boxPos /= this.Box.GetComponent<RectTransform>().sizeDelta;
        this.col = this.colorCircle.GetPixel(Mathf.FloorToInt(this.colPos.x * (float)this.colorCircle.width), Mathf.FloorToInt(this.colPos.y * (float)this.colorCircle.height));
        this.boxDisplay.color = this.col;
        float h, s, v;
        Color.RGBToHSV(col, out h, out s, out v);
        s = this.boxPos.x;
        v = this.boxPos.y;
        this.col = Color.HSVToRGB(h, s, v);
        if ((bool)(UnityEngine.Object)this.colorDisplay)
            this.colorDisplay.color = this.col;
        this.myColorDisplay.color = this.col;
        if (this.delgate != null)
            this.delgate();
    }

    public void setColor(Color col)
    {
        Color.RGBToHSV(col, out this.hue, out this.sat, out this.value);
        Vector2 sizeDelta = this.Box.GetComponent<RectTransform>().sizeDelta;
        this.PointerBox.transform.localPosition = (Vector3)new Vector2(Mathf.Clamp((this.sat - 0.499f) * sizeDelta.x, -sizeDelta.x / 2f, sizeDelta.x / 2f), Mathf.Clamp((this.value - 0.499f) * sizeDelta.y, -sizeDelta.y / 2f, sizeDelta.y / 2f));
        Vector2 normalized = (Quaternion.Euler(0.0f, 0.0f, this.hue * 360f) * (Vector3)Vector2.up).normalized;
        this.PointerCol.transform.localPosition = (Vector3)(normalized * 110f);
        this.updateColor();
    }
    public void done()
    {
        this.gameObject.SetActive(false);
    }
    public void addColor()
    {
        string empty = string.Empty;
        Color32 colorThemeEditor = (Color32)this.col;
        for (int index = 0; index < this.recentColors.Count; ++index)
            empty = empty + (object)this.recentColors[index].r + "," + (object)this.recentColors[index].g + "," + (object)this.recentColors[index].b + " ";
        string str = empty + (object)colorThemeEditor.r + "," + (object)colorThemeEditor.g + "," + (object)colorThemeEditor.b + " ";
        PlayerPrefs.SetString("recentColors", str);
        PlayerPrefs.Save();
        this.OnEnable();
    }
    public void hold()
    {
        StartCoroutine(hold_());
    }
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
        string empty = string.Empty;
        Color32 colorThemeEditor = (Color32)this.col;
        for (int index = 0; index < this.recentColors.Count; ++index)
        {
            if (this.lastBtnIndex != index)
                empty = empty + (object)this.recentColors[index].r + "," + (object)this.recentColors[index].g + "," + (object)this.recentColors[index].b + " ";
            else
                empty = empty + (object)colorThemeEditor.r + "," + (object)colorThemeEditor.g + "," + (object)colorThemeEditor.b + " ";
        }
        PlayerPrefs.SetString("recentColors", empty);
        PlayerPrefs.Save();
        deletePanel.SetActive(false);
        this.OnEnable();
    }
    public void delete()
    {
        string empty = string.Empty;
        Color32 colorThemeEditor = (Color32)this.col;
        for (int index = 0; index < this.recentColors.Count; ++index)
        {
            if (this.lastBtnIndex != index)
                empty = empty + (object)this.recentColors[index].r + "," + (object)this.recentColors[index].g + "," + (object)this.recentColors[index].b + " ";
        }
        PlayerPrefs.SetString("recentColors", empty);
        PlayerPrefs.Save();
        deletePanel.SetActive(false);
        this.OnEnable();
    }
}
