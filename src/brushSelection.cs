/*
 * Builds the brush alpha picker. It loads built-in textures from Resources and any user alphas
 * from AssetsLoader, makes a clickable button for each texture, and turns the chosen texture into
 * a brightness grid for sampling. setupAlphas runs as a coroutine: it fills brushes and creates an
 * empty BrushesAlphas per brush. clickedBrush then computes that brush's grid on demand, shows the
 * texture and passes it to the Sculpter preview. The alpha menu position recorded in Start decides
 * whether a pick closes the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class brushSelection :MonoBehaviour
{
    Vector2 initPosition;
    public RawImage BrushDisplay;
    List<Button> buttons = new List<Button>();
    public List<Texture2D> brushes;
    public int brusheIndex;
    public GameObject container;
    public GameObject customBtn;
    public GameObject alphaMenu;
    public float loadingState;
    public BrushesAlphas[] brushesAlphas;

    [System.Serializable]
    public class BrushesAlphas
    {
        [System.Serializable]
        public class floatarray
        {
            public float[] values;
        }

        /// <summary>
        /// values[x].values[y] holds the HSV value (brightness) of a pixel, in the range 0..1.
        /// </summary>
        public  floatarray[] values;
        int width;
        int height;

        /// <summary>
        /// x and y are fractions below 1: with width 64, x = 0.5 reads column 32, while x = 1 would
        /// index past the end.
        /// </summary>
        public float getValue(float x, float y)
        {
            return values[(int)(x * width)].values[(int)(y * height)];
        }

        public  void setUp(Color32[] cols,int wi, int he)
        {
            width = wi;
            height = he;
            values = new floatarray[wi];

            // The pixel array is row by row (index y * wi + x): values[x] is column x, read from
            // every row.
            for (int i = 0; i < wi; i++)
            {
                values[i] = new floatarray();
                values[i].values = new float[he];
                
                for (int t = 0; t < he; t++)
                {
                    float h1, s1, v1;
                    
                        Color.RGBToHSV(cols[t * wi + i], out h1, out s1, out v1);
                    
                    values[i].values[t] = v1;
                }
            }

        }
    }
    public Sculpter Sculpter;

    void Start()
    {
        initPosition = alphaMenu.transform.position;
    }
    void loadTextures()
    {
        brusheIndex = 0;


        string[] Bdir = {"Basic","More" };
        int builtInCount = 0;
        for (int d = 0; d < Bdir.Length; d++)
        {
            // Only the last path segment is used; a name without '/' passes through whole.
            string[] name = Bdir[d].Split('/');
            Object[] loaded = Resources.LoadAll("Brushes/" + name[name.Length - 1]);

            for (int i = 0; i < loaded.Length; i++)
            {
                Texture2D img = loaded[i] as Texture2D;
                brushes.Add(img);
            }
            // builtInCount counts the built-in textures, which marks where user alphas start among the
            // container's children.
            builtInCount += loaded.Length;
        }
        

        if (AssetsLoader.alphasLoaded != null)
        {
            for(int i = 0; i < AssetsLoader.alphasLoaded.Count; i++)
            {
                brushes.Add(AssetsLoader.alphasLoaded[i]);
            }
        }
        for (int i = 0; i < brushes.Count; i++)
        {
            GameObject Button = new GameObject("brusheButton", typeof(RawImage), typeof(Button));
            Button.GetComponent<RawImage>().texture = brushes[i];
            Button.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            Button.transform.SetParent(container.transform, false);
            // A per-iteration copy of the index, so each listener keeps its own brush number
            // instead of the final value of i.
            int idx = i;

            Button.GetComponent<Button>().onClick.AddListener(() => {
                this.clickedBrush(idx);


            });
            buttons.Add(Button.GetComponent<Button>());

        }

        customBtn.SetActive(AssetsLoader.alphasLoaded.Count > 0);




        // Places the custom-alpha button right after the built-in buttons.
        customBtn.transform.SetSiblingIndex(builtInCount);
       
        if(AssetsLoader.alphasLoaded.Count > 0)
        {
            // With 10 built-ins, cnt = 2 spacers inserted at index 10 push the custom button to
            // 12. The three further spacers then go at 13, after it and ahead of the user alphas.
            int cnt = builtInCount % 4;
            for (int i = 0; i < cnt; i++)
            {
                GameObject sap = new GameObject("sap", typeof(RectTransform));
                sap.transform.SetParent(container.transform, false);
                sap.transform.SetSiblingIndex(builtInCount );
            }
            for (int i = 0; i < 3; i++)
            {
                GameObject sap = new GameObject("sap", typeof(RectTransform));
                sap.transform.SetParent(container.transform, false);
                sap.transform.SetSiblingIndex(builtInCount + 1 + cnt);
            }
        }
        container.transform.parent.gameObject.refrech();
        
    }
    public void ShowAlphaMenu(bool show)
    {
        alphaMenu.SetActive(!alphaMenu.activeInHierarchy);
    }
    public IEnumerator setupAlphas()
    {
        loadTextures();
        brushesAlphas = new BrushesAlphas[brushes.Count];




        for (int i = 0; i < brushes.Count; i++)
        {
            
            brushesAlphas[i] = new BrushesAlphas();

        }


        loadingState = 100;

        // Brush 0 is selected one frame after the buttons are created.
        yield return 0;
        clickedBrush(0);

    }
    public void clickedBrush(int index)
    {
        brusheIndex = index;
        
            
                   
            // The grid is rebuilt on every click and only for the clicked brush; the other entries
            // stay as the empty objects made in setupAlphas.
            brushesAlphas[brusheIndex].setUp(brushes[brusheIndex].GetPixels32(),brushes[brusheIndex].width,brushes[brusheIndex].height);
                    
      

        BrushDisplay.texture = buttons[index].GetComponent<RawImage>().texture;
        Sculpter.previewBrushTrack.GetComponentInChildren<RawImage>().texture = BrushDisplay.texture;
        // If the menu has been moved away from its start position, it stays open after a pick.
        if (initPosition != (Vector2)alphaMenu.transform.position)
        {

            return;
        }

        alphaMenu.SetActive(false);
    }
}
