/*
 * Drives interactive mesh sculpting and painting on the current object. Each frame Update reads
 * pointer input and raycasts against the object. When a symmetry axis is chosen it also casts a
 * mirrored ray, then places the on-screen brush tracks and queues stroke snapshots into strokes.
 * When a stroke is waiting and no pass is running, UpdateSculpting sizes the per-vertex buffers
 * and runs GetVerticesJob to find the vertices under the brush. Sculpt then runs SetVerticesJob to
 * move or colour those vertices and writes them back through updateMesh. setCurrentObject must
 * load vertices, normals, triangles, nears, mesh and hitTransform first. When the gesture ends,
 * the collider is rebuilt and an undo step is recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;

public class Sculpter : MonoBehaviour
{
    /// <summary>
    /// Taken from the size slider in setRadius. It is read as a fraction: setRadius multiplies it
    /// by 720 for the on-screen track size, and UpdateSculpting turns it into a world radius.
    /// </summary>
    [Range(0, 2)]
    public float brushRadius = 1;

    public bool Sculpting;
    public sculptToolsSelection sculptToolsSelection;
    public brushSelection brushSelection;
    public GizmosManager gizmosManager;

    /// <summary>
    /// Debug switches shown in the inspector. Start calls notDebuging outside the editor, so builds
    /// always run with them off and at normal speed.
    /// </summary>
    [System.Serializable]
    public class ThisDebug
    {
        public bool debugBrush;
        public bool drawMeshLines;
        public bool drawRays;
        [UnityEngine.Range(0.01f, 1f)]
        public float gameSpeed = 1f;

        public void notDebuging()
        {
            drawMeshLines = false;
            drawRays = false;
            debugBrush = false;
            gameSpeed = 1f;
        }
    }
    public ThisDebug thisDebug;

    /// <summary>
    /// Runs in the editor when inspector values change, so editing gameSpeed slows or restores
    /// Time.timeScale at once (0.01 to 1).
    /// </summary>
    private void OnValidate()
    {
        Time.timeScale = thisDebug.gameSpeed;
    }
    public Camera mainCam;
    public Cam cam;
    //---------
    //BRUSH TRACK
    //---------
    #region BRUSH TRACK
    #region SLIDERS INPUTS
    private float value;
    /// <summary>
    /// Selects what a horizontal drag edits: 0 means strength (set by showStrength), 1 means size
    /// (set by showSize).
    /// </summary>
    private int stg_size;
    private Vector3 dMousePos;
    public GameObject dragPanel, stgPanel, radPanel;
    public UnityEngine.UI.Image sizeFill;
    public UnityEngine.UI.Image strengthFill;
    public UnityEngine.UI.Text sizeStrengthText;
    public UnityEngine.UI.Slider stg;
    public UnityEngine.UI.Slider rad;
    [Range(-0.5f, 0.5f)]
    public float strength;
    public Shape presureDisplay;
    public GameObject previewBrushTrack;
    /// <summary>
    /// Call with start=true when a drag begins, to store the current slider value and mouse
    /// position as a baseline. Later calls add the horizontal offset at 500 px per full unit.
    /// Example: baseline 0.4 and the mouse 100 px to the right gives 0.2 + 0.4 = 0.6, which is
    /// clamped to 0..1 and applied through setStrength or setRadius.
    /// </summary>
    public void dragingValue(bool start)
    {
        if (start)
        {
            value = stg_size == 0 ? stg.value : rad.value;
            dMousePos = Input.mousePosition;
            return;
        }
        float newVal = (Input.mousePosition.x - dMousePos.x) / 500;
        float clmp = Mathf.Clamp01(newVal + value);
        if (stg_size == 0)
        {
            stg.value = clmp;
            setStrength();
        }
        else
        {
            rad.value = clmp;
            setRadius();
        }
    }
    /// <summary>
    /// Closes every size/strength panel and the preview, and shows both fill indicators again.
    /// </summary>
    public void endInput()
    {
        dragPanel.SetActive(false);
        stgPanel.SetActive(false);
        radPanel.SetActive(false);
        previewBrushTrack.SetActive(false);
        sizeFill.gameObject.SetActive(true);
        strengthFill.gameObject.SetActive(true);
    }
    /// <summary>
    /// Toggles the size panel. Opening it closes the strength panel, sets the drag text and shows a
    /// centred preview of the brush. Closing it hides the drag panel and preview only while the
    /// strength panel is also closed.
    /// </summary>
    public void showSize()
    {
        dragPanel.SetActive(true);
        stg_size = 1;
        bool wasOpen = radPanel.activeInHierarchy;
        radPanel.SetActive(!wasOpen);
        if (!wasOpen) stgPanel.SetActive(false);
        if (!wasOpen)
        {
            sizeStrengthText.text = "Drag anywhere to change the Size";
            previewBrushTrack.SetActive(true);
            PreviewBrushTrack();
        }
        else if (!stgPanel.activeInHierarchy)
        {
            dragPanel.SetActive(false);
            previewBrushTrack.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles the strength panel in the same way as showSize, but sets stg_size to 0 so drags edit
    /// strength.
    /// </summary>
    public void showStrength()
    {
        dragPanel.SetActive(true);
        stg_size = 0;
        bool wasOpen = stgPanel.activeInHierarchy;
        stgPanel.SetActive(!wasOpen);
        if (!wasOpen) radPanel.SetActive(false);
        if (!wasOpen)
        {
            sizeStrengthText.text = "Drag anywhere to change the Strength";
            previewBrushTrack.SetActive(true);
            PreviewBrushTrack();
        }
        else if (!stgPanel.activeInHierarchy)
        {
            dragPanel.SetActive(false);
            previewBrushTrack.SetActive(false);
        }
    }
    /// <summary>
    /// Copies the slider into strength, which Sculpt passes to the job. The fill indicator and the
    /// preview's brightness follow it.
    /// </summary>
    public void setStrength()
    {
        strength = stg.value;
        strengthFill.fillAmount = strength;
        PreviewBrushTrack();
    }
    /// <summary>
    /// Only the first track, the primary brush, scales with the radius: radius 0.5 gives size 360.
    /// Every other track, such as the mirrored symmetry brush, stays at size 8. Update_ must follow
    /// each size change so the shape is redrawn.
    /// </summary>
    public void setRadius(bool preview = false)
    {
        brushRadius = rad.value;
        sizeFill.fillAmount = brushRadius;
        int o = 0;
        foreach (var item in brushTracks)
        {
            if (o == 0) item.GetComponent<Shape>().size = brushRadius * 720;
            else item.GetComponent<Shape>().size = 8f;
            item.GetComponent<Shape>().Update_();
            o++;
        }
        PreviewBrushTrack();
    }
    /// <summary>
    /// Copies the primary track's size into a preview centred on screen. It is tinted white scaled
    /// by strength, so strength 0.5 gives half-intensity colour and alpha. brushTracks[0] must
    /// exist.
    /// </summary>
    private void PreviewBrushTrack()
    {
        Shape orginal = brushTracks[0].GetComponent<Shape>();
        Shape prev = previewBrushTrack.GetComponent<Shape>();
        previewBrushTrack.GetComponentInChildren<RawImage>().color = Color.white * strength;
        prev.size = orginal.size;
        previewBrushTrack.transform.position = new Vector2(Screen.width / 2f, Screen.height / 2f);
        previewBrushTrack.SetActive(true);
        previewBrushTrack.transform.eulerAngles = Vector3.zero;
        prev.Update_();
    }

    #endregion
    #endregion
    /// <summary>
    /// Holds this component so it can be handed to both jobs as their Sculpter reference.
    /// </summary>
    private Sculpter instance;
    public Vector3 lastSculptPosition;
    private BrushWorldCords[] brushWorldCords;
    private MeshCollider meshCollider;
    private Mesh mesh;
    private bool wasOverUI;
    public bool isInvert = true;
    private List<Vector3> positions = new List<Vector3>();
    private List<GameObject> points = new List<GameObject>();
    private List<Vector3> sculptPositions = new List<Vector3>();
    /// <summary>
    /// Sets up the UI state. Symmetry() and smoothingClick() each flip their flag once, so
    /// symmetryOn and smoothing both end up opposite to their initial values. QuickInvert(true)
    /// followed at once by QuickInvert(false) counts as a quick tap (quickToolTime is 0, under
    /// 0.3), so isInvert is flipped once and the invert sprite is refreshed.
    /// </summary>
    private void Start()
    {
         endInput();
        instance = GetComponent<Sculpter>();
        previewBrushTrack.SetActive(false);
        if (!Application.isEditor) thisDebug.notDebuging();
        sculptPosition = Inputs.positon;
        setStrength();
        setRadius();
        Symmetry();
        smoothingClick();
        setSymmetry(0);
        QuickInvert(true);
        QuickInvert(false);
        previewBrushTrack.SetActive(false);
    }
    #region SYMMETRY
    public float brushAccuracy = 1;
    int selectedSymmetry = -1;
    /// <summary>
    /// Index -1 turns mirroring off; 0, 1 and 2 choose x, y and z, which Update uses to index its
    /// axis array. Buttons are offset by one so button 0 stands for "off": index 1 (y) highlights
    /// button 2 green and greys the rest.
    /// </summary>
    public void setSymmetry(int index)
    {
        selectedSymmetry = index;
        string[] ss = { "x", "y", "z" };
        currentSymmetryText.text = selectedSymmetry > -1 ? ss[selectedSymmetry] : string.Empty;

        for (int i = 0; i < symmetryBtns.Length; i++)
        {
            symmetryBtns[i].GetComponent<Image>().color = (selectedSymmetry + 1 == i) ? new Color32(24, 100, 24, 255) : new Color32(24, 24, 24, 255);
        }
    }
    #region SYMMETRY

    public Text currentSymmetryText;

    public Button[] symmetryBtns;

    #endregion
    
    public Button SymmetryBtn;
    public bool symmetryOn = false;
    /// <summary>
    /// Flips symmetryOn and shows the new state on SymmetryBtn.
    /// </summary>
    public void Symmetry()
    {
        symmetryOn = !symmetryOn;
        SetButton.State(SymmetryBtn, symmetryOn);
    }

    public GameObject symmetryPanel;
    public void showSymmetry() { symmetryPanel.SetActive(!symmetryPanel.activeInHierarchy); }

    #endregion
    [Space(20)]
    public int vertsLimit = 10000;
    /// <summary>
    /// Vertex caps for 16-bit (first entry) and 32-bit (second entry) index buffers, picked by
    /// hardware support in Subdevide.
    /// </summary>
    public static int[] subLimits = { 65000, 170000 };
    /// <summary>
    /// Estimates the vertex count after subdivision as four times the current count and refuses
    /// when that exceeds the cap. Example: 20000 vertices gives 80000, which is over 65000 on
    /// 16-bit hardware but under 170000 on 32-bit. A null object returns without a message.
    /// </summary>
    public void Subdevide(GameObject object_ = null)
    {
        if (!object_) return;
        int Vlimit = subLimits[SystemInfo.supports32bitsIndexBuffer ? 1 : 0];
        if (object_.GetComponent<MeshFilter>().mesh.vertexCount * 4 > Vlimit)
        {
            popMessage.show("Subdivision limit reached");
            return;
        }
        waitingScreen.gameObject.SetActive(true);
        StartCoroutine(subCarountine(object_));
    }

    /// <summary>
    /// Yields one frame after the waiting screen is shown, then copies the mesh arrays into the job
    /// data and polls SubJob each frame. It rebuilds the mesh from the job's result, rebinds the
    /// collider and object record, and rebuilds the neighbour table. It then runs one averaging
    /// pass over every vertex, records an undo step and reloads the sculpter's cached arrays.
    /// </summary>
    private IEnumerator subCarountine(GameObject object_)
    {
        yield return 0;
        SubJob SubJob = new SubJob();
        Mesh mesh = object_.GetComponent<MeshFilter>().sharedMesh;
        MeshHelper.data d = new MeshHelper.data();
        d.vertices_ = mesh.vertices;
        Vector3[] verts = mesh.vertices;
        d.normals_ = mesh.normals;
        d.triangles_ = mesh.triangles;
        d.colors_ = mesh.colors;
        d.uv_ = mesh.uv;
        d.uv1_ = mesh.uv2;
        d.uv2_ = mesh.uv2;
        SubJob.datain = d;
        SubJob.join = false;
        SubJob.Start();
        while (!SubJob.isDone)
        {
            yield return 0;
        }
        MeshHelper.data dataOut = SubJob.dataout;
        // Clear first because the vertex count changes. Vertices are assigned before triangles so
        // the new indices point at existing vertices.
        mesh.Clear();
        mesh.vertices = dataOut.vertices_;
        mesh.normals = dataOut.normals_;
        mesh.colors = dataOut.colors_;
        mesh.uv = dataOut.uv_;
        mesh.uv2 = dataOut.uv1_;
        mesh.uv2 = dataOut.uv2_;
        mesh.triangles = dataOut.triangles_;
        mesh.MarkDynamic();
        object_.GetComponent<MeshCollider>().sharedMesh = mesh;
        MeshCollider mc = object_.GetComponent<MeshCollider>();
        objectsManager.objects[objectsManager.currentSculpterIndex].mesh = mesh;
        objectsManager.objects[objectsManager.currentSculpterIndex].meshCol = mc;

        // The neighbour table must be rebuilt for the new topology before the averaging loop reads
        // it by vertex index.
        objectsManager.objects[objectsManager.currentSculpterIndex].setNears();
         verts = mesh.vertices;
        Vector3[] nverts = new Vector3[verts.Length];
        int[] triangles = mesh.triangles;
        ObjectsManager.Objects.Nears nears = objectsManager.objects[objectsManager.currentSculpterIndex].nears_;
        for (int i = 0; i < verts.Length; i++)
        {
            Vector3 ver = verts[i];
            // c counts the vertex itself. Each adjacent triangle listed in nears adds its two
            // other corners, so a vertex shared by 6 triangles is averaged over 1 + 12 = 13
            // positions, and neighbours on two of those triangles count twice. nears.indexs[i, j]
            // is an offset into the triangles array, and +u walks its three corners.
            int c = 1;
            for (int j = 0; j < nears.count[i]; j++)
            {
                for (int u = 0; u < 3; u++)
                {
                    int indx = triangles[nears.indexs[i, j] + u];
                    if (indx == i) continue;
                    ver += verts[indx];
                    c++;
                }

            }
            ver /= c;
            nverts[i] = ver;
        }
        mesh.vertices = nverts;
        updateMesh(mesh, mc, mesh.vertices, true);
        mc.enabled = false;
        mc.enabled = true;

        // The vertex count has changed, so the object's data and undo history are refreshed, and
        // setCurrentObject reloads vertices, normals, triangles and nears.
        objectsManager.objects[objectsManager.currentSculpterIndex].newMeshData();
        objectsManager.undoRedo(0);
        setCurrentObject();
        waitingScreen.gameObject.SetActive(false);
        a_d.showAnAd();
        yield return null;
    }
    /// <summary>
    /// Splits each triangle in place into four, using its edge midpoints. A midpoint gets a new
    /// vertex unless both edge endpoints were already used by an earlier triangle. In that case it
    /// is looked up by exact value in nverts, which is a linear search. New vertices take the first
    /// corner's normal. Example: a single triangle grows from 3 to 6 vertices and from 3 to 12
    /// indices.
    /// </summary>
    void sub(Mesh mesh)
    {
        Vector3[] verts = mesh.vertices;
        Vector3[] normals = mesh.normals;
        int[] triangles = mesh.triangles;
        int triangleCount = 0;

        int triLenth = triangles.Length;

        int indecisCount = verts.Length;

        bool[] alerdy = new bool[indecisCount];

        int multiplayer = 4;

        int[] ntriangles = new int[triLenth * multiplayer];
        List<Vector3> nverts = new List<Vector3>();
        List<Vector3> nnornamls = new List<Vector3>();


        // triangleCount actually counts appended midpoint vertices, so indecisCount +
        // triangleCount is the next free vertex index.
        int trianlgeIndex = 0;





        for (int i = 0; i < triLenth; i += 3)
        {
            int aIndex = triangles[i + 0];
            int bIndex = triangles[i + 1];
            int cIndex = triangles[i + 2];

            Vector3 aVert = verts[aIndex];
            Vector3 bVert = verts[bIndex];
            Vector3 cVert = verts[cIndex];

            Vector3 normal = normals[aIndex];


            Vector3 aV = (aVert + bVert) / 2;
            Vector3 bV = (bVert + cVert) / 2;
            Vector3 cV = (cVert + aVert) / 2;

            bool alerdySpoted = alerdy[aIndex] && alerdy[bIndex];


            int iaV, ibV, icV;


            if (!alerdySpoted)
            {
                iaV = indecisCount + triangleCount;
                triangleCount++;
                nverts.Add(aV);
                nnornamls.Add(normal);
            }
            else
            {
                int ii = nverts.IndexOf(aV);
                iaV = indecisCount + ii;
            }

            alerdySpoted = alerdy[bIndex] && alerdy[cIndex];

            if (!alerdySpoted)
            {
                ibV = indecisCount + triangleCount;
                triangleCount++;
                nverts.Add(bV);
                nnornamls.Add(normal);
            }
            else
            {
                int ii = nverts.IndexOf(bV);
                ibV = indecisCount + ii;
            }

            alerdySpoted = alerdy[cIndex] && alerdy[aIndex];

            if (!alerdySpoted)
            {
                icV = indecisCount + triangleCount;
                triangleCount++;
                nverts.Add(cV);
                nnornamls.Add(normal);
            }
            else
            {
                int ii = nverts.IndexOf(cV);
                icV = indecisCount + ii;
            }


            alerdy[aIndex] = true;
            alerdy[bIndex] = true;
            alerdy[cIndex] = true;


            // The four children are (a, ab, ca), (ab, b, bc), (bc, c, ca) and the centre (ab, bc,
            // ca), each wound in the same order as the parent so faces keep their direction.
            ntriangles[trianlgeIndex] = aIndex;
            ntriangles[trianlgeIndex + 1] = iaV;
            ntriangles[trianlgeIndex + 2] = icV;
            trianlgeIndex += 3;
            ntriangles[trianlgeIndex] = iaV;
            ntriangles[trianlgeIndex + 1] = bIndex;
            ntriangles[trianlgeIndex + 2] = ibV;
            trianlgeIndex += 3;
            ntriangles[trianlgeIndex] = ibV;
            ntriangles[trianlgeIndex + 1] = cIndex;
            ntriangles[trianlgeIndex + 2] = icV;
            trianlgeIndex += 3;
            ntriangles[trianlgeIndex] = iaV;
            ntriangles[trianlgeIndex + 1] = ibV;
            ntriangles[trianlgeIndex + 2] = icV;
            trianlgeIndex += 3;
        }

        // Original vertices stay at their old indices and midpoints are appended after them,
        // matching the indecisCount + k indices used above.
        int nvC = nverts.Count;

        Vector3[] vertss = new Vector3[indecisCount + nvC];
        Vector3[] nnorms = new Vector3[indecisCount + nvC];

        for (int i = 0; i < indecisCount; i++)
        {
            vertss[i] = verts[i];
            nnorms[i] = normals[i];
        }
        for (int i = 0; i < nvC; i++)
        {
            vertss[indecisCount + i] = nverts[i];
            nnorms[indecisCount + i] = nnornamls[i];
        }


        // Vertices are assigned before triangles so every new index is valid when the triangles
        // are set.
        mesh.Clear();
        mesh.vertices = vertss;
        mesh.triangles = ntriangles;
        mesh.normals = nnorms;

    }
    #region SCULPT
    #region SCULPT Job
    public static bool backFaceCulling = false;
    Dictionary<string, int> dic = new Dictionary<string, int>();
    /// <summary>
    /// Slot 0 holds the primary ray hit and slot 1 the mirrored symmetry hit. The array length of
    /// two also fixes the size of brushWorldCords and the highest HitsCount.
    /// </summary>
    RaycastHit[] Hits = new RaycastHit[2];

    /// <summary>
    /// Per-vertex buffers are reallocated whenever the vertex count changes, for example after
    /// subdivision. With refrech=true only that sizing happens. Otherwise it processes
    /// strokes[Count-1], the oldest queued stroke, because Update inserts new strokes at index 0.
    /// </summary>
    IEnumerator UpdateSculpting(bool refrech = false)
    {
        mainCamforward = mainCam.transform.forward;
        mainCamRot = mainCam.transform.rotation;
        #region ResetBeforeCalc
        if (foundVerts == null || foundVerts.Length != mesh.vertexCount)
        {
            int vertexCount = mesh.vertexCount;
            foundVerts = new int[vertexCount];
            hitIndexs = new string[vertexCount];
            intersects = new int[vertexCount];
            ap__ = new Vect2array[vertexCount];
            strengths = new Vect2array[vertexCount];
            depths = new float[vertexCount];
            oldVerts = new Vector3[vertexCount];
            cols = new Color32[vertexCount];

            vcount = vertices.Length;
        }
        #endregion

        if (refrech) yield break;

        UpdatingSculpting = true;

        stroke current = strokes[strokes.Count - 1];
        // While a moving tool drags past its first stroke, the vertex search is skipped, and
        // Sculpt reuses the vertices found at the start of the gesture. getHeights is set for
        // tools 1 and 7.
        if (!moving || current.first)
        {
            bool getHeights = sculptToolsSelection.selectedToolIndex == 7 || sculptToolsSelection.selectedToolIndex == 1;
            // With brush preview on, nothing is searched. UpdatingSculpting is cleared so Update
            // can try again on a later frame.
            if (previewBrush)
            {
                UpdatingSculpting = false;
                yield break;
            }
            // Inverse brush rotations, one per hit, computed once per stroke and passed to the
            // job.
            Quaternion[] reversed = new Quaternion[current.hitsCount];
            for (int i = 0; i < reversed.Length; i++) reversed[i] = Quaternion.Inverse(current.brushRotation[i]);

            // Only on the first stroke of a sculpt-mode gesture, with smoothing and masking off,
            // do tools 3, 4 and 9 snapshot the vertices into oldVerts and enter moving mode.
            if (current.first && !smoothing && !moving && Mode.CurrentMode == Mode.modes.sculptmode && !isMasking)
            {
                if (sculptToolsSelection.selectedToolIndex == 3 || sculptToolsSelection.selectedToolIndex == 4 || sculptToolsSelection.selectedToolIndex == 9)
                {
                    oldVerts = (Vector3[])vertices.Clone();
                    moving = true;
                    Debug.Log("movin!");
                }
            }

            jobOn = true;
            GetVerticesJob job_ = new GetVerticesJob();
            startingIndex = 0;
            endingIndex = vcount;
            minDepth = Mathf.Infinity;
            maxDepth = 0;
            foundVertsCount = 0;

            job_.startingIndex = startingIndex;
            job_.endingIndex = endingIndex;
            job_.foundVerts = foundVerts;
            job_.ap__ = ap__;
            job_.strengths = strengths;
            job_.depths = depths;
            job_.hitIndexs = hitIndexs;
            job_.intersects = intersects;
            job_.vertices = vertices;
            job_.normals = normals;
            job_.HitsCount = HitsCount;
            job_.brushForward = current.brushForward;
            job_.brushPosition = current.brushPosition;
            job_.brushRotation = current.brushRotation;
            // Turns the screen-relative radius into world units that grow with camera distance, so
            // the brush keeps its size on screen. Example: radius 0.5 at distance 10 gives 0.5 /
            // 360 × 100 × 10 ≈ 1.39.
            job_.brushRadius = (brushRadius / 360) * 100 * Vector3.Distance(current.brushPosition[0], mainCam.transform.position);
            job_.brushForward = current.brushForward;
            job_.reversed = reversed;
            job_.getHeights = getHeights;
            job_.hitTransformPos = hitTransform.position;
            job_.hitTransformRot = hitTransform.rotation;
            job_.hitTransformScale = hitTransform.localScale;
            job_.Sculpter = instance;
            yield return 0;
            job_.Start();
            // Polls once per frame so the main thread keeps rendering while the job runs.
            while (!job_.done)
            {
                yield return 0;
            }
        }
        // Sculpt receives the counts and depth bounds as they stand once the search has finished.
        // When the search was skipped, they keep their values from the last search.
        StartCoroutine(Sculpt(foundVerts, ap__, strengths, foundVertsCount, foundVertsCountList, depths, minDepth, maxDepth));
        yield return 0;
    }
    #endregion
    #region SCULPT VARIABLES
    #region RESULT VARIABLES
    /// <summary>
    /// Result buffers are sized to the mesh's vertex count in UpdateSculpting and are filled by
    /// GetVerticesJob through the references it is given.
    /// </summary>
    [HideInInspector]
    public int[] foundVerts;
    private Vector3[] oldVerts;
    [HideInInspector]
    public string[] hitIndexs;
    [HideInInspector]
    public int[] intersects;

    public Vect2array[] ap__;
    public Vect2array[] strengths;

    public float[] depths;
    Color32[] cols;

    public int foundVertsCount;
    public int[] foundVertsCountList;


    public float maxDepth;
    public float minDepth;
    public float avgDepth;


    RaycastHit rht;
    #endregion

    public int HitsCount;
    int nextVerts;
    int vcount;


    #region JOB VARIABLES
    [Space(20)]
    int startingIndex;
    int endingIndex;


    #endregion
    #region STATUS
    /// <summary>
    /// Together with jobOn, this lets Update start only one sculpt pass at a time. Both are cleared
    /// at the end of Sculpt or on the preview early exit.
    /// </summary>
    bool UpdatingSculpting = false;
    bool jobOn;
    [Header("JObs Done")]
    public bool[] jobsDone;
    public static bool[] tDone;

    #endregion
    #endregion
    public Vector3 mainCamforward;
    public Quaternion mainCamRot;
    #endregion

    public Bezier Falloff;
    public Color32[] colsVerts;
    public int indexOfVerts;
    public GetColorPicker paintColor;
    public Dropdown mode;
    public myToggle alphaToggle;
    public myToggle falloffToggle;
    public AnimationCurve ac;

    int strokesC;
    /// <summary>
    /// Gives SetVerticesJob the brush, mesh, tool and falloff state, then waits for it frame by
    /// frame. Colours are copied back only in vertex-paint or masking mode; vertices are always
    /// copied back. The render mesh is updated without a collider rebuild except on a gesture's
    /// first stroke, which only resets strokesC. Rebuilding the collider is left to Update once the
    /// gesture ends. Finally the consumed stroke is removed and the busy flags are cleared.
    /// </summary>
    IEnumerator Sculpt(int[] verticesIndexs, Vect2array[] ap_, Vect2array[] strengths, int foundVertsCount, int[] foundVertsCountList, float[] depths, float minDepth, float maxDepth)
    {
        stroke current = strokes[strokes.Count - 1];
        SetVerticesJob job = new SetVerticesJob();
        job.meshColors = mesh.colors;
        job.paintColor = paintColor.Color;
        job.painting = Mode.CurrentMode == Mode.modes.vertexpaint;
        job.masking = isMasking;
        job.ap_ = ap_;
        job.strengths = strengths;
        job.avgDepth = avgDepth;             
        job.clickedPos = clickedPos;
        job.depths = depths;
        job.dirs = dirs;
        job.firstHit = firstHit;
        job.Sculpter = instance;
        job.foundVertsCount = foundVertsCount;
        job.foundVertsCountList = foundVertsCountList;
        job.hitIndexs = hitIndexs;
        job.hitTransform = hitTransform;
        job.intersects = intersects;
        job.isInvert = isInvert;

        job.mainCamPos = mainCam.transform.position;
        job.mainCamRot = mainCam.transform.rotation;
        job.maxDepth = maxDepth;
        job.minDepth = minDepth;
        job.moving = moving;
        job.normals = normals;
        job.triangles = triangles;
        job.nears = nears;
        job.oldVerts = oldVerts;
        job.quickInvert = quickInvert;
        job.selectedToolIndex = sculptToolsSelection.selectedToolIndex;
        job.smoothing = smoothing;
        job.strength = strength;
        job.strokes = strokes;
        job.vertices = vertices;
        job.verticesIndexs = verticesIndexs;
        // The alpha data of the brush currently selected in brushSelection.
        job.BrushesAlphas = brushSelection.brushesAlphas[brushSelection.brusheIndex];
        job.usingAlpha = alphaToggle.isOn;
        job.bezier = Falloff;
        job.ac = ac;
        job.usingFalloff = falloffToggle.isOn;
        job.hitTransformRot = hitTransform.rotation;
        job.Start();
        while (!job.done)
        {
            yield return 0;
        }
        if (Mode.CurrentMode == Mode.modes.vertexpaint || isMasking) mesh.colors = job.meshColors;
        vertices = job.vertices;
        if (!current.first)
        {
            updateMesh(mesh, meshCollider, vertices, false);
            wasSculpting = true;
        }
        else
        {
            strokesC = 0;
        }
        strokes.RemoveAt(strokes.Count - 1);
        UpdatingSculpting = false;
        jobOn = false;
    }




    #region STROKES
    /// <summary>
    /// A snapshot of one queued input sample. The hit arrays are cloned so later frames reusing
    /// Hits do not change it. hitsCount comes from brushWorldCords.Length, which Update always
    /// creates with two entries. Entries for a missed ray stay at default values.
    /// </summary>
    [System.Serializable]
    public class stroke
    {
        public RaycastHit[] hits;
        public FH[] firstHits;
        public int hitsCount;
        public Vector3[] brushPosition;
        public Quaternion[] brushRotation;
        public Vector3[] brushForward;
        public bool first;
        public stroke(RaycastHit[] h, FH[] fh, int hc, BrushWorldCords[] brushWorldCords, bool first_)
        {
            hits = (RaycastHit[])h.Clone();
            firstHits = (FH[])fh.Clone();
            hitsCount = brushWorldCords.Length;

            brushPosition = new Vector3[hitsCount];
            brushRotation = new Quaternion[hitsCount];
            brushForward = new Vector3[hitsCount];
            for (int i = 0; i < hitsCount; i++)
            {
                if (brushWorldCords[i] == null) continue;
                brushPosition[i] = brushWorldCords[i].pos;
                brushRotation[i] = brushWorldCords[i].rot;
                brushForward[i] = brushWorldCords[i].forward;

            }
            first = first_;
        }
    }
    /// <summary>
    /// A brush frame at one hit. forward and rot face into the surface along the negated hit
    /// normal.
    /// </summary>
    public class BrushWorldCords
    {
        public Vector3 pos;
        public Vector3 forward;
        public Quaternion rot;
    }
    /// <summary>
    /// A surface hit recorded at the start of a gesture. pointLocal is the same point in
    /// hitTransform's local space, so it stays fixed to the object.
    /// </summary>
    [System.Serializable]
    public class FH
    {
        public Vector3 point;
        public Vector3 pointLocal;
        public Vector3 normal;
        public int triIndex;
        public Quaternion brushRot;
        public FH(Vector3 p, Vector3 pl, Vector3 n, int t, Quaternion br)
        {
            point = p;
            pointLocal = pl;
            normal = n;
            triIndex = t;
            brushRot = br;
        }
    }
    public List<stroke> strokes;

    #endregion
    int strokesCount;
    Vector3 sculptPosition;
    Vector3 oldSculptPOs;

    bool Navigating;
    bool wasSculpting;
    public Texture2D tex2;
    public RawImage Go;
    int lastTriangleIndex;

    public LayerMask sculptMask;

    bool checkPenSupported;

    bool brushsOff;
    float fillRate;
    int nextpos;
    public FH[] firstHit;
    int hitsCount;
    bool firstHitOn;



    public bool isMasking;

    bool regAtan;
    #region InputsVariables
    Vector3 oldMousePosAtan;
    public static float atanAngle = 0;
    Vector3 atanPos;
    int atanTurns;
    float oldAtan;

    #endregion

    Vector3[] dirs;

    public Button paintColorBtn;
    public Button sculptToolsBtn;
    #region BRUSH PREVIEW
    public bool previewBrush;
    public Button previewBrushBtn;
    /// <summary>
    /// Sets the flag that makes UpdateSculpting search nothing and makes Update stop before queuing
    /// strokes while smoothing is off.
    /// </summary>
    public void PreviewBrush(bool state)
    {
        previewBrush = state;
    }
    #endregion
    #region QUICKTOOL
    public Image quickToolDisplay;
    public bool quickTool;
    /// <summary>
    /// btn must be given when show is true, because its sprite is copied into the display.
    /// </summary>
    public void setQuickToolDisplay(bool show, Button btn = null)
    {
        if (show)
        {
            quickToolDisplay.sprite = btn.image.sprite;
            quickToolDisplay.gameObject.SetActive(true);
        }
        else quickToolDisplay.gameObject.SetActive(false);
    }
    #region SMOOTHING
    public Button smoothingBtn;
    bool smoothing = true;
    /// <summary>
    /// Flips smoothing and shows or hides the button's first child to reflect it.
    /// </summary>
    public void smoothingClick()
    {
        smoothing = !smoothing;
        smoothingBtn.transform.GetChild(0).gameObject.SetActive(smoothing);
    }
    #endregion
    #region QUICKINVERT

    private float quickToolTime;
    public Sprite[] quickInvertSprites;
    public Button quickInvertBtn;
    public float quickInvert = 1;
    /// <summary>
    /// Pressing (true) sets quickInvert to -1, so the brush is inverted only while held. Releasing
    /// within 0.3 s of the press also toggles the lasting isInvert. The effective sign is
    /// isInvert's sign times quickInvert. Example: isInvert true (-1) while held (-1) gives +1, so
    /// the normal sprite shows.
    /// </summary>
    public void QuickInvert(bool state)
    {
        if (state) quickToolTime = 0;
        quickInvert = state ? -1 : 1;
        if (!state && quickToolTime < 0.3f) isInvert = !isInvert;
        bool inverted = (isInvert ? -1 : 1) * quickInvert == -1;
        quickInvertBtn.image.sprite = quickInvertSprites[inverted ? 1 : 0];
        setQuickToolDisplay(state, quickInvertBtn);
        quickTool = true;
    }
    #endregion
    bool sculptClick;
    private float avrageHeight;
    private float scale = 1;

    #endregion
    /// <summary>
    /// Each frame: reset state when input is released, detect two-finger navigation, count new
    /// input positions and end finished gestures. It also starts a sculpt pass when one is due,
    /// raycasts with optional symmetry, places brush tracks, records first hits and queues strokes.
    /// </summary>
    private void Update()
    {
        isMasking = Mode.CurrentMode == Mode.modes.masking;


        #region QuickTool
        if (quickToolTime < 1)
        {
            quickToolTime += Time.deltaTime;
        }
        #endregion
        // Without a held input, per-gesture state is reset: tracks hidden, first hit cleared,
        // counters zeroed. Navigation ends only once no touches remain.
        if (!Inputs.hold)
        {
            fillRate = 0;
            if (!brushsOff) foreach (var item in brushTracks) item.SetActive(false);
            brushsOff = true;
            quickTool = false;

            firstHitOn = false;
            InputPositions = 0;
            strokesCount = 0;
            if (Input.touchCount == 0) Navigating = false;
            Sculpting = false;
        }
        else
        {
            // Grows by one third per second while input is held.
            fillRate += Time.deltaTime / 3;
            brushsOff = false;
        }
        // A second finger early in a gesture (at most one stroke queued) switches to navigation
        // until all fingers lift, and hides the brush tracks.
        if (!Navigating && strokesCount <= 1 && Input.touchCount > 1 && !quickTool)
        {
            Navigating = true;
            foreach (var item in brushTracks)
            {
                item.SetActive(false);
            }
        }
        if (cam.rendering || Navigating || gizmosManager.isGizmos || PrimitiveManager.isDrag) return;

        #region INPUT POSITION
        // && binds tighter than ||: a position counts when the button is pressed this frame, or
        // when the pointer has moved more than 5 px from the last queued stroke.
        if (Input.GetMouseButtonDown(0) || oldSculptPOs != Inputs.positon && Vector3.Distance(Inputs.positon, oldSculptPOs) > 5)
        {
            InputPositions++;
            strokesCount++;
        }
        else
        {
            InputPositions = 0;
        }
        #endregion
        #region WAS OVER THE UI (to make sure not to continue if clicking on the ui)

        sculptPosition = Inputs.positon;
        // A touch that starts over UI latches wasOverUI until the button is released, so a drag
        // that begins on a control never sculpts.
        bool touchBeganOverUI = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        if (touchBeganOverUI && !wasOverUI && !quickTool) wasOverUI = true;
        if (wasOverUI && !Input.GetMouseButton(0)) wasOverUI = false;
        #endregion
        #region Update Mesh On Stop Sculpting
        // Gesture end: once the queue is empty and the button is up after sculpting, the collider
        // is rebuilt without writing vertices, an undo step is recorded and the per-gesture flags
        // are cleared.
        if (strokes.Count == 0 && wasSculpting && mesh != null && !Input.GetMouseButton(0))
        {
            updateMesh(mesh, meshCollider, null, true);
            objectsManager.objects[objectsManager.currentSculpterIndex].newMeshData();
            objectsManager.undoRedo(0);
            objectsManager.updateGround(false);
            wasSculpting = false;
            Sculpting = false;
            firstHitOn = false;
            hitsCount = 0;
            return;
        }
        #endregion
        #region if not updating and there is some sculpting positions and the frame delay is reached update the mesh

        // frameCount is 0 only on the frame right after a stroke was queued, because it is reset
        // below after this check. Trace: stroke queued on frame N; pass starts on N+1 (count
        // becomes 1); next stroke allowed on N+2 (count 2 > 1).
        if (strokes.Count > 0 && !jobOn && !UpdatingSculpting && frameCount == 0)
        {
            Sculpting = true;
            StartCoroutine(UpdateSculpting(false));
        }

        #endregion
        #region Frame Delay
        frameCount++;
        #endregion
        #region MOVING
        // Moving mode lasts only while the button stays down.
        if (moving && !Input.GetMouseButton(0)) moving = false;
        if (Input.GetMouseButtonDown(0))
        {
            oldSculptPos = Inputs.positon;
            clickedPos = oldSculptPos;
        }
        #endregion
        currentSculpter = objectsManager.currentSculpter;



        #region ATAN VARIABLES
        // While a quick tool is held, sculpting continues only with exactly two touches.
        if (quickTool && Input.touchCount != 2) return;
        #endregion

        bool stylusOnlyOn = false;
        // In stylus-only mode the most recent touch must be a stylus, or sculpting is blocked.
        if (Preferences.stylusOnlyMode && Input.touchCount > 0 && Inputs.Touches[Input.touchCount - 1].type != Inputs.Touch.Type.stylus)
        {
            stylusOnlyOn = true;
        }
        Ray ray = mainCam.ScreenPointToRay(sculptPosition);
        // The raycast runs only if every earlier condition is false, because || stops at the first
        // true one. In moving mode a miss does not stop the stroke, so the drag can leave the
        // surface.
        bool notSculpting = (Navigation.isRotating || Navigation.isMoving || wasOverUI || !Input.GetMouseButton(0) || (!Physics.Raycast(ray, out Hits[0], 100, sculptMask) && !moving) || stylusOnlyOn);
        // Counts frames with a primary hit; the first-hit block below needs it above zero.
        if (Hits[0].collider != null) hitsCount++;
        if (notSculpting)
        {
            // When not sculpting, the primary track follows the mouse as a cursor. It is visible
            // only while the button is held, outside UI and rotation, and not on the press frame
            // itself. For tools 5 and 6 outside vertex paint it faces the first hit's normal;
            // otherwise it faces the screen.
            for (int i = 0; i < brushTracks.Length; i++)
            {
                if (i == 0)
                {
                    if (Input.GetMouseButton(0) && !wasOverUI && !Navigation.isRotating && !Input.GetMouseButtonDown(0)) brushTracks[0].SetActive(true);
                    else brushTracks[0].SetActive(false);
                    brushTracks[0].transform.position = Input.mousePosition;
                    if (Mode.CurrentMode == Mode.modes.vertexpaint || (sculptToolsSelection.selectedToolIndex != 5 && sculptToolsSelection.selectedToolIndex != 6)) brushTracks[0].transform.rotation = Quaternion.Euler(0, 0, 0);
                    else
                    {
                        if (firstHit.Length > 0) brushTracks[0].transform.forward = cam.transform.InverseTransformDirection(firstHit[0].normal);
                    }
                }
                else brushTracks[i].SetActive(false);
            }
            return;
        }
        lastSculptPosition = Hits[0].point;
        #region Symmetry
        // Reflects the hit across a plane through the object's origin whose normal is the chosen
        // local axis in world space, then casts back toward the surface from 50 units out.
        // Example: object at the origin with x symmetry, a hit at (1, 2, 0) mirrors to (-1, 2, 0).
        Vector3[] axis = { Vector3.right, Vector3.up, Vector3.forward };
        if (selectedSymmetry > -1)
        {
            Vector3 zAxis = hitTransform.rotation * axis[selectedSymmetry];
            Vector3 lp = Hits[0].point - hitTransform.position;
            lp = Vector3.Reflect(lp, zAxis);
            lp += hitTransform.position;
            Vector3 newDir = Vector3.Reflect(ray.direction, zAxis);
            lp += -newDir.normalized * 50;
            if (Physics.Raycast(lp, newDir, out Hits[1], 100, sculptMask))
            {
                Debug.DrawRay(lp, newDir, Color.cyan);
            }
        }
        else Hits[1] = new RaycastHit();
        #endregion
        // The brush frames are rebuilt each frame except while the button is held in moving mode,
        // which keeps the frame from when the move began.
        if (!Input.GetMouseButton(0) || !moving)
        {

            brushWorldCords = new BrushWorldCords[Hits.Length];
            if (dirs == null || dirs.Length < 2) dirs = new Vector3[2];
            for (int i = 0; i < Hits.Length; i++)
            {
                if (Hits[i].collider != null)
                {
                    // dirs keeps each hit's surface normal. The brush faces the opposite way, into
                    // the surface.
                    dirs[i] = Hits[i].normal.normalized.normalized;
                    if (i < brushTracks.Length)
                    {
                        brushTracks[i].transform.position = mainCam.WorldToScreenPoint(Hits[i].point);
                        brushTracks[i].transform.forward = Quaternion.Inverse(mainCam.transform.rotation) * -dirs[i];
                    }

                    brushWorldCords[i] = new BrushWorldCords();
                    brushWorldCords[i].pos = Hits[i].point;
                    brushWorldCords[i].forward = -dirs[i];
                    brushWorldCords[i].rot = Quaternion.LookRotation(-dirs[i]);
                }
                // brushTracks needs at least as many entries as Hits (two); a track is shown only
                // when its ray hit.
                brushTracks[i].SetActive(Hits[i].collider != null);
            }
        }
        if (sculptToolsSelection.selectedToolIndex == 5 || sculptToolsSelection.selectedToolIndex == 6)
        {
            if (firstHit.Length > 0 && Mode.CurrentMode != Mode.modes.vertexpaint) brushTracks[0].transform.forward = cam.transform.InverseTransformDirection(firstHit[0].normal);
        }
        #region If a Brush preview return
        if (previewBrush && !smoothing) return;
        #endregion
        #region if left click is down
        // 0 to 2 depending on which of the primary and mirrored rays hit.
        HitsCount = (Hits[0].collider == null ? 0 : 1) + (Hits[1].collider == null ? 0 : 1);
        bool first = false;
        #region first hit
        // Runs once per gesture on the first frame with a hit, storing one FH per hit. For tool 5
        // the stored point is pushed inward along the normal by |strength|, and its local copy is
        // recomputed.
        if (!firstHitOn && hitsCount > 0)
        {
            Debug.Log("first hit");
            first = true;
            firstHitOn = true;
            firstHit = new FH[HitsCount];
            for (int i = 0; i < HitsCount; i++)
            {
                if (Hits[i].collider == null) continue;
                firstHit[i] = new FH(Hits[i].point, hitTransform.InverseTransformPoint(Hits[i].point), Hits[i].normal, Hits[i].triangleIndex, brushWorldCords[i].rot);
                if (sculptToolsSelection.selectedToolIndex == 5)
                {
                    firstHit[i].point -= dirs[i].normalized * Mathf.Abs(strength);
                    firstHit[i].pointLocal = hitTransform.InverseTransformPoint(firstHit[i].point);
                }
            }
        }
        #endregion
        // A stroke is queued only when at least two frames have passed since the last one, a new
        // input position was counted this frame and a first hit exists. Inserting at index 0 while
        // UpdateSculpting reads the last element makes strokes a first-in, first-out queue.
        if (frameCount > 1 && InputPositions > 0 && firstHitOn)
        {
            strokes.Insert(0, new stroke(Hits, firstHit, HitsCount, brushWorldCords, first));
            first = false;
            oldSculptPOs = Inputs.positon;
            frameCount = 0;
        }

        #endregion
        oldSculptPos = Inputs.positon;
        lastTriangleIndex = Hits[0].triangleIndex;
        sculptClick = false;

    }
    #region triangle detector
    public Vector3[] normals;
    int[] triangles;
    public ObjectsManager.Objects.Nears nears;
    #endregion

    public Manager Manager;
    /// <summary>
    /// Loads the current object's cached arrays and references. mesh is then taken from the
    /// collider's sharedMesh, so sculpting edits the mesh that raycasts hit. If no object is
    /// current, nothing changes.
    /// </summary>
    public void setCurrentObject()
    {
        if (objectsManager.currentSculpter != null)
        {
            mesh = objectsManager.objects[objectsManager.currentSculpterIndex].mesh;
            vertices = mesh.vertices;
            normals = mesh.normals;
            triangles = mesh.triangles;
            nears = objectsManager.objects[objectsManager.currentSculpterIndex].nears_;
            collider = objectsManager.currentSculpter.GetComponent<Collider>();
            hitTransform = collider.transform;
            meshCollider = objectsManager.objects[objectsManager.currentSculpterIndex].meshCol;
            mesh = meshCollider.sharedMesh;
            Manager.updateInfo();
        }
    }
    public Vector3[] vertices;

    #region TRACK PREVIEWS
    public GameObject[] brushTracks;

    #endregion
    #region SCULPTER PARAMETERS
    public bool moving;
    private Transform hitTransform;
    public int frameCount;
    private float idx;

    #region SCULPT VERTICES
    #region INPUT POSITIONS

    Vector3[] oldVerts_;


    #endregion
    /// <summary>
    /// Splits a segment into 50-unit steps. A segment shorter than 50 returns its two endpoints;
    /// otherwise it returns floor(dist / 50) - 1 interior points. Example: length 160 gives 3 steps
    /// and points at 1/3 and 2/3.
    /// </summary>
    private Vector3[] getPositions(Vector3 first, Vector3 sec)
    {
        Vector3 v = sec - first;
        float orginalDist = 50;
        float dist = Vector3.Distance(first, sec);
        if (dist < orginalDist) return new Vector3[2] { first, sec };
        int befinLerp = Mathf.FloorToInt(dist / orginalDist);
        if (befinLerp <= 0) return new Vector3[2] { first, sec };
        Vector3[] pos = new Vector3[befinLerp - 1];
        for (int i = 0; i < pos.Length; i++)
        {

            first += v / befinLerp;
            pos[i] = first;
        }
        return pos;
    }
    private void newP(Vector3 pos, bool g = false)
    {

    }
    Collider collider;
    public GameObject canvas;


    #region MAKE CUBES
    float sculptTime;
    float tapTime;
    int taps;
    bool doubleTap;

    /// <summary>
    /// Double-tap detection: the first press opens a 0.4 s window, and a second press before it
    /// runs out sets doubleTap and resets the counters. The window counts down each call.
    /// </summary>
    private void tap()
    {
        if (doubleTap = true) doubleTap = false;
        if (tapTime <= 0) taps = 0;
        if (Inputs.down && tapTime > 0) taps++;
        if (Inputs.down && tapTime <= 0)
        {
            taps++;
            tapTime = 0.4f;
        }
        if (tapTime > 0) tapTime -= Time.deltaTime;
        if (taps == 2)
        {
            taps = 0;
            tapTime = 0;
            doubleTap = true;

            Debug.Log("double tap");
        }
    }
    #endregion
    int InputPositions;
    #endregion
    Vector3 clickedPos;
    public AnimationCurve curve;
    #region UPDATE MESH
    public void setBackfaceCulling(bool on)
    {
        backFaceCulling = on;
    }
    #endregion
    public GameObject waitingScreen;
    /// <summary>
    /// Works only once Update has set currentSculpter. A null mesh falls back to the current
    /// object's shared mesh. A null verts skips the vertex write, which Update uses at gesture end
    /// to only rebuild the collider. Normals are recalculated after every vertex write, and the
    /// ground is refreshed on every call.
    /// </summary>
    public void updateMesh(Mesh mesh, MeshCollider meshCollider, Vector3[] verts = null, bool update = false)
    {
        if (currentSculpter == null)
        {
            Debug.Log("currentSculpter is null, cant update");
            return;
        }
        if (mesh == null) mesh = currentSculpter.GetComponent<MeshFilter>().sharedMesh;
        if (verts != null)
        {
            mesh.MarkDynamic();
            mesh.vertices = verts;
            mesh.RecalculateNormals();
        }
        if (update)
        {
            // Turning the collider off and on makes it re-read the changed shared mesh, so later
            // raycasts match the new shape.
            meshCollider.enabled = false;
            meshCollider.enabled = true;
        }

        #region Updating the ground floow
        objectsManager.updateGround(false);
        #endregion
    }
    #endregion
    Vector3 oldSculptPos;

    private GameObject currentSculpter;
    public ObjectsManager objectsManager;
    #region MULTI THREADING CLASS
    /// <summary>
    /// Wraps a Vector2 array so each vertex can carry its own list inside an ordinary array. It
    /// starts empty, never null.
    /// </summary>
    [System.Serializable]
    public class Vect2array
    {
        public Vector2[] Vect = new Vector2[0];
    }
    private static Color Blend(Color color, Color backColor, double amount = 0.1f)
    {
        byte r = (byte)(color.r * amount + backColor.r * (1 - amount));
        byte g = (byte)(color.g * amount + backColor.g * (1 - amount));
        byte b = (byte)(color.b * amount + backColor.b * (1 - amount));
        return new Color(r, g, b);
    }
    #endregion


}
