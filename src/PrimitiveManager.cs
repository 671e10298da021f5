/*
 * Drives the primitive picker and the two ways of placing a shape: created at once from the
 * selected index, or in a drag mode where LateUpdate raycasts the sculpt layers, spawns an object
 * through ObjectsManager and sizes it by mouse travel. loadPrims rebuilds the button grid from the
 * prims array, split at primsEndIndex into a primitives page and a bases page, and setSelected
 * marks one entry. createNow then either creates right away or sets the static isDrag flag that
 * LateUpdate checks. When merging is on, each later object of a drag session is folded into the
 * first object's mesh by mergeObject. Three mirror buttons also set the static mirrorIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrimitiveManager : MonoBehaviour
{
    public ObjectsManager ObjectsManager;
    public Button[] mirrorButtons;

    /// <summary>
    /// Mirror choice from the three mirror buttons, 0 to 2, or -1 when no mirror button is
    /// highlighted.
    /// </summary>
    public static int mirrorIndex = -1;

    public myToggle continuousTog, mergeTog;


    public Button primsBtn;
    public Button baseBtn;
    public GameObject primsPanel;
    public prim[] prims;
    /// <summary>
    /// True while the primitives page is shown, false for the bases page.
    /// </summary>
    bool isPrims = true;
    public myToggle dragCreate;
    public GameObject primsContainer, creatingPanel;
    public static bool isDrag;
    /// <summary>
    /// Index into prims that is passed to CreateNewObject; set by setSelected.
    /// </summary>
    int primIndex;
    public LayerMask sculptMask;


    [Space(50)]
    public int primsEndIndex = 4;//the index between base and primitives
    [System.Serializable]
    public class prim
    {
        public string name;
        public Sprite sprite;
        public MeshFilter meshFilter;
    }
    void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            // Copy the loop counter so each listener keeps its own button index instead of the
            // final value of i.
            int inx = i;
            mirrorButtons[i].onClick.AddListener(() =>
            {
                setMirrorButton(inx);
            });
        }
        primsPanel.SetActive(false);
        CancelDrag();
    }
    void setMirrorButton(int index)
    {

        // Clicking the highlighted button again turns mirroring off: index becomes -1, so no
        // button matches in the colour loop below.
        if (index == mirrorIndex)
        {
            index = -1;
            mirrorIndex = -1;
        }
        mirrorIndex = index;

        for (int i = 0; i < 3; i++)
        {
            mirrorButtons[i].GetComponent<Image>().color = i == index ? new Color32(24, 100, 24, 255) : new Color32(24, 24, 24, 255);
        }
    }
    public void setDarg(bool ison)
    {
        continuousTog.GetComponent<Button>().interactable = ison;
        mergeTog.GetComponent<Button>().interactable = ison;
    }


    public void loadPrims(int index)//0:prims , 1: bases
    {
        isPrims = index == 0;
        SetButton.State(primsBtn, !isPrims);
        SetButton.State(baseBtn, isPrims);

        setUpPrims();
        // Preselect the first entry of the page just built, prims[0] or prims[primsEndIndex].
        setSelected(isPrims ? 0 : primsEndIndex);
    }
    public void showPrims()
    {
        CancelDrag();
        primsPanel.SetActive(true);
    }
    void setUpPrims()
    {


        // Child 0 is a hidden template copied for every button and is never destroyed, which is
        // why both loops start at 1.
        GameObject clone = primsContainer.transform.GetChild(0).gameObject;
        clone.SetActive(false);
        //delete old buttons from last time
        for (int i = 1; i < primsContainer.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so these old buttons still count as
            // children when setSelected runs right after; the new ones are appended behind them.
            Destroy(primsContainer.transform.GetChild(i).gameObject);
        }

        // c to m is the half-open range of the current page, e.g. 0 to 4 for primitives or 4 to
        // prims.Length for bases when primsEndIndex is 4.
        int c = isPrims ? 0 : primsEndIndex, m = isPrims ? primsEndIndex : prims.Length;
        //create new buttons
        for (int i = c; i < m; i++)
        {
            GameObject go = Instantiate(clone);
            go.SetActive(true);
            go.transform.SetParent(primsContainer.transform, false);
            // The template is expected to have the Button and image on child 0, the label on child
            // 1 and the selection marker, used by setSelected, on child 2.
            go.transform.GetChild(1).gameObject.GetComponentInChildren<Text>().text = prims[i].name;
            int lastI = i;
            go.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = prims[i].sprite;
            go.transform.GetChild(0).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                setSelected(lastI);
            });
        }
        ObjectsMethodes.refrech(primsContainer.transform.parent.gameObject);
    }
    void setSelected(int index)
    {
        primIndex = index;
        // Buttons are matched from the end, the last child being the page's last prim. Example on
        // the primitives page with primsEndIndex 4, three old buttons awaiting destruction and
        // four new ones: childCount is 8, child 7 maps to 4-(8-7)=3 and child 4 to 0, while old
        // child 3 maps to -1 and never lights up.
        for (int i = 1; i < primsContainer.transform.childCount; i++)
        {
            //the page's buttons are the last children (old ones go at the end of the frame), the last one its last prim
            primsContainer.transform.GetChild(i).transform.GetChild(2).gameObject.SetActive((isPrims ? primsEndIndex : prims.Length) - (primsContainer.transform.childCount - i) == index);
        }
    }

    public void createNow()
    {
        primsPanel.SetActive(false);

        // Without drag mode the object is created at once; with it, only the creating panel shows
        // and LateUpdate waits for a click on a sculpt surface.
        if (!dragCreate.isOn)
        {
            creatingPanel.SetActive(false);
            ObjectsManager.CreateNewObject(primIndex, null, false);
        }
        else
        {
            creatingPanel.SetActive(true);
        }
        isDrag = dragCreate.isOn;
    }


    public void CancelDrag()
    {
        // creatingPanel may be unassigned, so it is checked first; resetting firstObj makes the
        // next drag session start a new merge target.
        if (creatingPanel)
            creatingPanel.SetActive(false);
        isDraggingNow = false;
        isDrag = false;
        firstObj = null;
    }
    Vector3 hitPos, mouseHitPos;
    GameObject hitObject, newObject;
    void OnDisable()
    {

    }
    void OnEnable()
    {
    }
    void dragCreating()
    {

    }

    /// <summary>
    /// Appends o2's geometry to o1's mesh and then deletes o2, leaving o1 as one object that holds
    /// both shapes.
    /// </summary>
    void mergeObject(ObjectsManager.Objects o1, ObjectsManager.Objects o2)
    {



        Mesh m = o1.go.GetComponent<MeshFilter>().sharedMesh;
        Mesh m2 = o2.go.GetComponent<MeshFilter>().sharedMesh;





        List<Vector3> verts = new List<Vector3>(m.vertices);
        List<Vector3> normals = new List<Vector3>(m.normals);
        List<Color> colors = new List<Color>(m.colors);
        List<int> trigs = new List<int>(m.triangles);

        // o2's triangle indices are shifted by o1's vertex count so they point at o2's vertices
        // once appended: with 100 vertices in o1, triangle (0,1,2) becomes (100,101,102).
        // Mesh.triangles returns a copy, so m2 is not changed.
        int c = verts.Count;
        int[] t2 = m2.triangles;
        for (int i = 0; i < t2.Length; i += 3)
        {
            t2[i] += c;
            t2[i + 1] += c;
            t2[i + 2] += c;
        }



        Vector3[] v2 = m2.vertices;
        Vector3[] n2 = m2.normals;
        {
            for (int i = 0; i < v2.Length; i++)
            {
                // Each vertex goes from o2's local space to world and back into o1's local space,
                // so the merged shape stays where o2 was; normals use TransformVector, which also
                // applies scale.
                v2[i] = o1.go.transform.InverseTransformPoint(o2.go.transform.TransformPoint(v2[i]));
                n2[i] = o1.go.transform.InverseTransformVector(o2.go.transform.TransformVector(n2[i]));
            }
        }


        verts.AddRange(v2);
        normals.AddRange(n2);
        colors.AddRange(m2.colors);
        trigs.AddRange(t2);

        // m is the sharedMesh, so the edit is made in place on that Mesh; vertices are assigned
        // before triangles because the new triangles index past the old vertex count.
        m.vertices = verts.ToArray();
        m.normals = normals.ToArray();
        m.colors = colors.ToArray();
        m.triangles = trigs.ToArray();
        m.RecalculateBounds();
        m.RecalculateNormals();

        o1.go.GetComponent<MeshCollider>().enabled = false;
        o1.go.GetComponent<MeshCollider>().enabled = true;
        o1.newMeshData();

        // Each index is looked up right at its call, so o1 is made current before o2 is removed
        // from the list.
        ObjectsManager.dis.setCurrentObject(ObjectsManager.dis.objects.IndexOf(o1), false, true);//set to the first object


        //delete the second object 
        ObjectsManager.dis.deleteObjectNow(ObjectsManager.dis.objects.IndexOf(o2));
        ObjectsManager.dis.updateGround(false);
    }
    void LateUpdate()
    {
        // Press raycasts up to 100 units against sculptMask and spawns the object at the hit;
        // holding sizes it; release writes the transform back into the object's data and merges if
        // asked.
        if (isDrag)
        {
            //crating new one
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 100, sculptMask))
                {
                    hitPos = hit.point;
                    mouseHitPos = Input.mousePosition;
                    hitObject = hit.collider.gameObject;
                    // The normal is inverted so the new object's forward axis points into the
                    // surface it was placed on.
                    hitNormal = -hit.normal;
                    newObjectObject = ObjectsManager.CreateNewObject(primIndex,null,false);

                    // firstObj is the first object created in this drag session; later ones are
                    // merged into it.
                    if (firstObj == null)
                    {
                        firstObj = newObjectObject;
                    }

                    newObject = ObjectsManager.currentSculpter;
                    isDraggingNow = true;
                    // In single-shot mode the panel hides as soon as the drag starts.
                    if (creatingPanel && !continuousTog.isOn)
                        creatingPanel.SetActive(false);
                }
            }
            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
            {
                if (isDraggingNow)
                {
                    newObject.transform.position = hitPos;
                    // Scale grows with the screen distance from the press point: dragging 250
                    // pixels gives a uniform scale of 2.5.
                    newObject.transform.localScale = Vector3.Distance(Input.mousePosition, mouseHitPos) / 100 * Vector3.one;
                    newObject.transform.forward = hitNormal;

                    ObjectsManager.updateGround(false);

                }

            }
            if (Input.GetMouseButtonUp(0))
            {
                if (isDraggingNow)
                {
                    newObject.SetActive(false);
                    newObject.SetActive(true);
                    // The final transform is copied into the ObjectsManager record before
                    // newMeshData is called.
                    newObjectObject.Position = newObject.transform.position;
                    newObjectObject.Scale = newObject.transform.localScale;
                    newObjectObject.Rotation = newObject.transform.eulerAngles;
                    newObjectObject.newMeshData();
                    isDraggingNow = false;

                    if (mergeTog.isOn)
                    {
                        // The first object of a session has nothing to merge into, so it is
                        // skipped.
                        if (firstObj != newObjectObject) mergeObject(firstObj, newObjectObject);
                    }

                    // With continuous mode on, isDrag and firstObj stay set, so the next click
                    // creates another object in the same session.
                    if (!continuousTog.isOn)
                    {
                        isDrag = false;
                        CancelDrag();
                    }
                }
            }
        }

    }
    Vector3 hitNormal;
    public static bool isDraggingNow;
    ObjectsManager.Objects newObjectObject, firstObj;
    int selectedPrim = -1;

}
