/*
 * Manages three reference sides, each with a left and a right image plane that show pictures the
 * user picks around the model. Loaded textures live in references at slot side*2+plane, and
 * referencePlanes uses the same numbering. setUp pushes every Ref's textures, sizes, offsets and
 * visibility onto the six planes and their materials, while setRef copies the selected side's
 * values into the UI. Loading takes two steps: LoadRef stores the plane in index_ and asks
 * FileManager for a path, and setRefImage reads that file, replaces the slot's texture and
 * rebuilds. The size and offset fields write back only the current side, through updateSize and
 * updateOffset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class References : MonoBehaviour
{
    /// <summary>
    /// Six slots, side*2 for the left image and side*2+1 for the right; null means no picture is
    /// loaded.
    /// </summary>
    public Texture2D[] references;
    /// <summary>
    /// Placeholder that setUp puts into Ref.image for empty slots; the materials still get the
    /// real, possibly null, texture.
    /// </summary>
    public Texture2D noRef;
    public Dropdown selection;
    public Button refDisplay, refDisplay2;
    public InputField widthField, heightField, offsetXField, offsetYField;
    /// <summary>
    /// State of one side: images for the UI, file paths, size and offset for placement, visibility
    /// flags and one material per plane.
    /// </summary>
    public class Ref
    {
        public Texture2D image, image2;//left, right
        public string path;
        public string path2;
        public float width, height;
        public Material mat, mat2;
        public Vector2 offset;
        public Vector3 defaultScale,defaultScale2;
        public bool active = true, active2 = true;
    }
    public Ref[] refs;

    public Shader backShader, frontShader;
    public Dropdown renderMode;

    /// <summary>
    /// Start positions of the six planes, the base that offsets are added to.
    /// </summary>
    Vector3[] refsPoses;
    public myToggle enableTog, enableTog2;
    public Button removeBtn, removeBtn2;
    public GameObject ReferencesHolder, refsMenu;

  
   


    /// <summary>
    /// Side, 0 to 2, that the UI fields, toggles and remove buttons act on.
    /// </summary>
    public int currentRefIndex = 0;


    public Material refMat;
    public GameObject[] referencePlanes;
    public void LoadRef(int index)
    {
        
        // The file picker's callback receives only a path, so the plane (0 left, 1 right) is kept
        // in index_ for setRefImage.
        index_ = index;

        FileManager.instance.getPath("Select an image reference", setRefImage, string.Empty, false, ".jpg,.jpeg,.png");
    }
   public  int index_;

    public void setRefImage(string path)
    {
       
        // An empty path or the literal "null" counts as a cancelled pick, and nothing changes.
        if (path == string.Empty||path=="null")
        {
            return;
        }

        byte[] bytes = System.IO.File.ReadAllBytes(path);
        // LoadImage resizes the 2x2 texture to the size of the decoded image.
        Texture2D newTexture = new Texture2D(2, 2);
        newTexture.LoadImage(bytes);
        // Any earlier texture in the slot is destroyed before it is replaced.
        if (references[currentRefIndex * 2+index_] != null)
            Destroy(references[currentRefIndex * 2+index_]);
        references[currentRefIndex * 2+index_] = newTexture;
        if (index_ == 0)
        {
            refs[currentRefIndex].path = path;
        }
        else
        {
            refs[currentRefIndex].path2 = path;
        }
        // setUp rebuilds planes and materials from references, then setRef refreshes the UI for
        // the current side.
        setUp();
        setRef(currentRefIndex);
    }
    
    public void allClear()
    {
        // Every texture is destroyed and all six slots are set to null, then each side goes back
        // to width 1, height 1, no offset, both planes visible and no texture.
        foreach (Texture2D item in references)
        {
            if (item != null)
                Destroy(item);
        }
        System.Array.Clear(references, 0, references.Length);
        foreach (Ref item in refs)
        {
            item.path = string.Empty;
            item.path2 = string.Empty;
            if (item.image != null && item.image != noRef)
                Destroy(item.image);
            if (item.image2 != null && item.image2 != noRef)
                Destroy(item.image2);
            item.width = 1;
            item.height = 1;
            item.active = true;
            item.active2 = true;
            item.offset = Vector2.zero;
            item.mat.mainTexture = null;
            item.mat.SetFloat("_hasRef", 0);
            item.mat2.mainTexture = null;
            item.mat2.SetFloat("_hasRef", 0);
        }
        setUp();
        setRef(currentRefIndex);
        setUp();
    }
    void Start()
    {
        // Recorded before setUp moves any plane, so offsets are measured from the scene's layout.
        refsPoses = new Vector3[6];
        for (int i = 0; i < referencePlanes.Length; i++)
        {
            refsPoses[i] = referencePlanes[i].transform.position;
        }

        widthField.onEndEdit.AddListener((string s) =>
        {
            updateSize();
        });
        heightField.onEndEdit.AddListener((string s) =>
        {
            updateSize();
        });
        offsetXField.onEndEdit.AddListener((string s) =>
        {
            updateOffset();
        });
        offsetYField.onEndEdit.AddListener((string s) =>
        {
            updateOffset();
        });

        refsMenu.SetActive(false);
        ReferencesHolder.SetActive(false);
        refDisplay.GetComponent<Button>().onClick.AddListener(() =>
        {
           LoadRef(0);
        });
        refDisplay2.GetComponent<Button>().onClick.AddListener(() =>
        {
            LoadRef(1);
        });

        // All entries are null here, so setUp creates each Ref with its two materials; this must
        // come before setRef and the loop below, which read refs[i].mat.
        refs = new Ref[3];
        setUp();

        setRef(0);

        selection.onValueChanged.AddListener((int s) =>
        {
            setRef(selection.value);
        });
        for (int i = 0; i < 3; i++)
        {
            // Render mode 0 uses backShader with render queue 3001; any other value uses
            // frontShader with queue 3005.
            refs[i].mat.shader = renderMode.value == 0 ? backShader : frontShader;
            refs[i].mat.renderQueue = renderMode.value == 0 ? 3001 : 3005;

            refs[i].mat2.shader = renderMode.value == 0 ? backShader : frontShader;
            refs[i].mat2.renderQueue = renderMode.value == 0 ? 3001 : 3005;

            // Recorded after setUp has already scaled the planes from width 1 and height 1.
            refs[i].defaultScale = referencePlanes[i * 2].transform.localScale;
            refs[i].defaultScale2 = referencePlanes[i * 2 + 1].transform.localScale;
        }

        // The same shader and queue choice is reapplied to all six materials whenever the mode
        // changes.
        renderMode.onValueChanged.AddListener((int i) =>
        {
            for (int j = 0; j < 3; j++)
            {
                refs[j].mat.shader = renderMode.value == 0 ? backShader : frontShader;
                refs[j].mat.renderQueue = renderMode.value == 0 ? 3001 : 3005;

                refs[j].mat2.shader = renderMode.value == 0 ? backShader : frontShader;
                refs[j].mat2.renderQueue = renderMode.value == 0 ? 3001 : 3005;
            }

        });
    }
    /// <summary>
    /// enableRef and enableRef2 take an explicit side, while the Tog variants below act on
    /// currentRefIndex.
    /// </summary>
    public void enableRef(int index, bool on)
    {
        refs[index].active = on;
        referencePlanes[index * 2].SetActive(on);
    }
    public void enableRef2(int index, bool on)
    {
        refs[index].active2 = on;
        referencePlanes[index * 2 + 1].SetActive(on);
    }
    public void enableRefTog(bool on)
    {
        refs[currentRefIndex].active = on;
        referencePlanes[currentRefIndex * 2].SetActive(on);
    }
    public void enableRefTog2(bool on)
    {
        refs[currentRefIndex].active2 = on;
        referencePlanes[currentRefIndex * 2 + 1].SetActive(on);
    }
    public void remove(int index)
    {

        // Clears one plane of the current side: its path, loaded texture, UI image, and the
        // material's texture and _hasRef flag, then refreshes the UI.
        if (index == 0)
        {
            refs[currentRefIndex].path = string.Empty;
        }
        else
        {
            refs[currentRefIndex].path2 = string.Empty;
        }



        if (references[currentRefIndex * 2+index] != null)
            Destroy(references[currentRefIndex * 2+index]);

        if (index == 0)
        {
            refs[currentRefIndex].image = null;
        }
        else
        {
            refs[currentRefIndex].image2 = null;
        }


        if (index == 0)
        {
            refs[currentRefIndex].mat.mainTexture = null;
            refs[currentRefIndex].mat.SetFloat("_hasRef", 0);
        }
        else
        {
            refs[currentRefIndex].mat2.mainTexture = null;
            refs[currentRefIndex].mat2.SetFloat("_hasRef", 0);
        }

        setRef(currentRefIndex);
    }
    public void setRefOn(bool on)
    {
        ReferencesHolder.SetActive(on);
    }
    public void chnageOpacity(float value)
    {
        // Opacity is set on all six materials together, not per side.
        for (int i = 0; i < 3; i++)
        {
            refs[i].mat.SetFloat("_opacityValue", value);
            refs[i].mat2.SetFloat("_opacityValue", value);
        }
    }
    public void showRefsMenu()
    {
        setUp();
        // setUp runs first so the menu opens on current data; the menu then toggles between shown
        // and hidden.
        refsMenu.SetActive(!refsMenu.activeInHierarchy);
    }
    public void setRef(int index)
    {
        currentRefIndex = index;
        refDisplay.GetComponent<RawImage>().texture = refs[index].image;
        refDisplay2.GetComponent<RawImage>().texture = refs[index].image2;

        // A missing image gets a dark tint (24,24,25) and a loaded one a white tint.
        refDisplay.GetComponent<RawImage>().color = refs[index].image == null ? new Color32(24, 24, 25, 255) : new Color32(255, 255, 255, 255);
        refDisplay2.GetComponent<RawImage>().color = refs[index].image2 == null ? new Color32(24, 24, 25, 255) : new Color32(255, 255, 255, 255);

        widthField.text = refs[index].width.ToString();
        heightField.text = refs[index].height.ToString();
        offsetXField.text = refs[index].offset.x.ToString();
        offsetYField.text = refs[index].offset.y.ToString();

        enableTog.set(refs[index].active, true);
        enableTog2.set(refs[index].active2, true);

        // Remove buttons are enabled only while their image is present.
        removeBtn.interactable = refs[index].image != null;
        removeBtn2.interactable = refs[index].image2 != null;
    }
    void setUp()
    {

        // axes gives each plane its side (0,0,1,1,2,2) for the shader's _Axes; flipArr negates the
        // left plane's width so it is mirrored against the right one.
        int[] axes = new int[6] { 0, 0, 1, 1, 2, 2 };
        int[] flipArr = new int[6] { -1, 1, -1, 1, -1, 1 };

        for (int i = 0; i < 3; i++)//3 sides
        {
            int index = i * 2;
            int index2 = i * 2 + 1;
            // A Ref is created only once, with two copies of refMat set on its planes; later calls
            // keep its values.
            if (refs[i] == null)
            {

                refs[i] = new Ref();
                refs[i].mat = new Material(refMat);
                refs[i].mat2 = new Material(refMat);
                referencePlanes[index].GetComponent<MeshRenderer>().material = refs[i].mat;
                referencePlanes[index2].GetComponent<MeshRenderer>().material = refs[i].mat2;
                refs[i].width = 1;
                refs[i].height = 1;
                refs[i].offset = Vector2.zero;
            }
            refs[i].image = references[index] == null ? noRef : references[index];
            refs[i].image2 = references[index2] == null ? noRef : references[index2];

            // Example: width 2 and height 3 scale the left plane to (-2,1,-3) and the right one to
            // (2,1,-3); height is always negated on z.
            referencePlanes[i * 2].transform.localScale = new Vector3(refs[i].width * flipArr[i * 2], 1, -refs[i].height);
            referencePlanes[i * 2 + 1].transform.localScale = new Vector3(refs[i].width * flipArr[i * 2 + 1], 1, -refs[i].height);

            // Offsets follow each side's plane: side 0 moves in x and y, side 1 puts offset.x on z
            // and offset.y on y, side 2 puts offset.x on x and offset.y on z.
            if (i == 0)
            {
                referencePlanes[i * 2].transform.position = new Vector3(refs[i].offset.x, refs[i].offset.y, 0) + refsPoses[i * 2];
                referencePlanes[i * 2 + 1].transform.position = new Vector3(refs[i].offset.x, refs[i].offset.y, 0) + refsPoses[i * 2 + 1];
            }
            else if (i == 1)
            {
                referencePlanes[i * 2].transform.position = new Vector3(0, refs[i].offset.y, refs[i].offset.x) + refsPoses[i * 2];
                referencePlanes[i * 2 + 1].transform.position = new Vector3(0, refs[i].offset.y, refs[i].offset.x) + refsPoses[i * 2 + 1];
            }
            else
            {
                referencePlanes[i * 2].transform.position = new Vector3(refs[i].offset.x, 0, refs[i].offset.y) + refsPoses[i * 2];
                referencePlanes[i * 2 + 1].transform.position = new Vector3(refs[i].offset.x, 0, refs[i].offset.y) + refsPoses[i * 2 + 1];
            }

            // Visibility follows the saved active flags, so planes switched off stay off after a
            // rebuild.
            enableRef(i, refs[i].active);
            enableRef2(i, refs[i].active2);

            // _hasRef is 1 only when a real texture is loaded; noRef is never given to the
            // materials.
            refs[i].mat.mainTexture = references[index];
            refs[i].mat.SetFloat("_hasRef", references[index] == null ? 0 : 1);
            refs[i].mat.SetFloat("_Axes", axes[index]);

            refs[i].mat2.mainTexture = references[index2];
            refs[i].mat2.SetFloat("_hasRef", references[index2] == null ? 0 : 1);
            refs[i].mat2.SetFloat("_Axes", axes[index2]);
        }
        
    }

    public void updateSize()
    {
        int index = currentRefIndex;
        // TryParse keeps the old value when the text is not a number, e.g. "abc" leaves the width
        // unchanged; parsing follows the current culture.
        refs[index].width = float.TryParse(widthField.text, out float w) ? w : refs[index].width;
        refs[index].height = float.TryParse(heightField.text, out float h) ? h : refs[index].height;

        int[] flipArr = new int[6] { -1, 1, -1, 1, -1, 1 };
        // Only the current side's two planes are rescaled, with the same flip rule as setUp.
        referencePlanes[index * 2].transform.localScale = new Vector3(refs[index].width * flipArr[index * 2], 1, -refs[index].height);
        referencePlanes[index * 2 + 1].transform.localScale = new Vector3(refs[index].width * flipArr[index * 2 + 1], 1, -refs[index].height);
    }
    public void updateOffset()
    {
        int index = currentRefIndex;
        refs[index].offset.x = float.TryParse(offsetXField.text, out float x) ? x : refs[index].offset.x;
        refs[index].offset.y = float.TryParse(offsetYField.text, out float y) ? y : refs[index].offset.y;
        // Same per-side offset mapping as setUp, applied only to the current side.
        if (currentRefIndex == 0)
        {
            referencePlanes[index * 2].transform.position = new Vector3(refs[index].offset.x, refs[index].offset.y, 0) + refsPoses[index * 2];
            referencePlanes[index * 2 + 1].transform.position = new Vector3(refs[index].offset.x, refs[index].offset.y, 0) + refsPoses[index * 2 + 1];
        }
        else if (currentRefIndex == 1)
        {
            referencePlanes[index * 2].transform.position = new Vector3(0, refs[index].offset.y, refs[index].offset.x) + refsPoses[index * 2];
            referencePlanes[index * 2 + 1].transform.position = new Vector3(0, refs[index].offset.y, refs[index].offset.x) + refsPoses[index * 2 + 1];
        }
        else
        {
            referencePlanes[index * 2].transform.position = new Vector3(refs[index].offset.x, 0, refs[index].offset.y) + refsPoses[index * 2];
            referencePlanes[index * 2 + 1].transform.position = new Vector3(refs[index].offset.x, 0, refs[index].offset.y) + refsPoses[index * 2 + 1];
        }
    }


}
