/*
 * Keeps the scene's list of sculptable objects and drives selection, visibility, undo/redo, the
 * on-screen object list and the ground plane beneath them. Each Objects entry wraps one GameObject
 * with its mesh, collider, material, color and a snapshot history that Undo and Redo replay onto
 * the mesh and transform. CreateNewObject, deleteObjectNow and clearALl change the list, then call
 * setCurrentObject, which sets currentSculpterIndex and refreshes the gizmo, sculpting, mirror,
 * material and color tools. setUplist rebuilds one UI button per object, and a held button opens a
 * pop-up whose choices act on objBtnIndexClicked. updateGround fits the ground object to the
 * combined world bounds of the shown objects and their mirrors.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ObjectsManager : MonoBehaviour
{
    /// <summary>
    /// Single shared instance, assigned in the constructor and again in Start; Objects.setData
    /// reaches the manager through it.
    /// </summary>
    public static ObjectsManager dis = null;
    /// <summary>
    /// Subdivision depth handed to the icosphere generator when CreateNewObject builds index 0.
    /// </summary>
    [Range(0, 6)] public int recursionLevel = 3;
    public float radius = 1f;
    public int verticeSubLimit = 40000;
    public bool visible = true;
    public PrimitiveManager PrimitiveManager;
    public GameObject shaderSwitchBtn;
    public Shader matcapShader, flatShader;
    public myToggle flatShadedToggle;
    public Manager Manager;
    public GizmosManager GizmosManager;
    public GameObject currentSculpter;
    /// <summary>
    /// Index into objects of the selected entry, or -1 when none is selected; most methods index
    /// objects with it directly.
    /// </summary>
    public int currentSculpterIndex;
    public List<Objects> objects;
    public GameObject optionsPanel;
    /// <summary>
    /// Read by clickedObjBtn: while above 0.3 a tap on a list button does not change the selection.
    /// </summary>
    public float holdTime;
    public GetColorPicker colorPicker;
    public Material sculptMat;
    public Mirror MirrorManager;
    private Bounds objectsBound;
    public GameObject groundObj;
    public MatSelection MatSelection;
    public Manager manager;
    public GizmosManager gm;
    public UILineRenderer line;
    public Camera mainCam;

    public GameObject objectsListContainer;
    public List<GameObject> objListBtn;
    public GameObject buttonHighlight;
    private Coroutine currentLineCo;
    public Sprite[] showHideSprites;
    public GameObject popUp;
    private bool holdOnButton;
    public GameObject objectsListobj;
    private Vector3 oldMousePos;
    /// <summary>
    /// Object index the pop-up menu acts on, set when the long press shows the pop-up or passed
    /// into deleteObjectNow.
    /// </summary>
    private int objBtnIndexClicked;
    public GameObject camAxes;
    private Vector3 AxesPos;
    public GameObject renamePanel;
    private TouchScreenKeyboard keyboard;
    public Sculpter sculpter;
    public Button showHidebtn;
    /// <summary>
    /// One snapshot of a mesh and its transform per edit, held in dataTrack; dataTrackIndex points
    /// at the snapshot currently shown.
    /// </summary>
    public static bool saved;

    public Button undoBtn, redoBtn;

    public ObjectsManager()
    {
        dis = this;
    }

    [System.Serializable]
    public class Objects
    {
        public GameObject go, mirror;
        public Vector3 Scale, Position, Rotation;
        public Mesh mesh;
        public MeshCollider meshCol;
        public Material mat;
        public int matIndex;
        public bool active;

        public int[,] nears;

        /// <summary>
        /// -1 by default; it is not read or written elsewhere in this class.
        /// </summary>
        public int mirrorAxes = -1;
        public Color color = Color.white;
        public bool flatShaded;
        public Nears nears_;

        public Color[] meshColors;

        public class Nears
        {
            public int[,] indexs;
            public int[] count;

            public Nears(int rows, int cols)
            {
                indexs = new int[rows, cols];
                count = new int[rows];
            }
        }

        [System.Serializable]
        public class meshData
        {
            public Vector3[] verts;
            public Vector3[] normals;
            public int[] tris;
            public Vector2[] uv;
            public Color[] colors;

            public Vector3 scale, position, rotation;

            public meshData(Vector3[] v, Vector3[] n, int[] t, Vector2[] uv_, Vector3 s, Vector3 p, Vector3 r, Color[] c)
            {
                // Each array is cloned, so the snapshot keeps its values even if the caller's
                // arrays are changed later.
                verts = (Vector3[])v.Clone();
                normals = (Vector3[])n.Clone();
                tris = (int[])t.Clone();
                uv = (Vector2[])uv_.Clone();
                colors = (Color[])c.Clone();
                scale = s;
                position = p;
                rotation = r;
            }
        }

        public List<meshData> dataTrack = new List<meshData>();
        /// <summary>
        /// Starts at -1 so the first newMeshData call puts it at 0, pointing at the first snapshot.
        /// </summary>
        public int dataTrackIndex = -1;

        public Objects(GameObject go_, Mesh mesh_, MeshCollider meshCol_, Material mat_, Vector3 scale, Vector3 position, Vector3 rot)
        {
            go = go_;
            Scale = scale;
            Position = position;
            Rotation = rot;
            mesh = mesh_;
            meshCol = meshCol_;
            mat = mat_;
            color = Color.white;
            active = true;
            // A missing color array, or one whose length differs from the vertex count, is
            // replaced by all-white colors, so the mesh always ends up with one color per vertex.
            if (mesh_.colors == null || mesh_.colors.Length != mesh.vertices.Length)
            {
                meshColors = new Color[mesh.vertices.Length];
                for (int i = 0; i < meshColors.Length; i++)
                    meshColors[i] = Color.white;
            }
            else
            {
                meshColors = mesh_.colors;
            }

            mesh.colors = meshColors;

            // Adjacency is built once here and again in setData, after the mesh's triangles are
            // replaced.
            setNears();
        }
        /// <summary>
        /// For each vertex, records the offset of each triangle that uses it; e.g. if
        /// triangles[3..5] are {7, 2, 9}, offset 3 is appended to the rows of vertices 7, 2 and 9.
        /// Unused slots stay -1.
        /// </summary>
        public void setNears()
        {
            Vector3[] vers = mesh.vertices;
            this.nears_ = new Nears(vers.Length, 6);

            int[] tris = mesh.triangles;

            for (int i = 0; i < vers.Length; i++)
            {
                for (int k = 0; k < 6; k++)
                    nears_.indexs[i, k] = -1;
            }

            for (int i = 0; i < tris.Length; i += 3)
            {
                for (int k = 0; k < 3; k++)
                {
                    // A vertex that belongs to more than six triangles keeps only the first six it
                    // appears in, in triangle order.
                    if (nears_.count[tris[i + k]] < 6)
                    {
                        nears_.indexs[tris[i + k], nears_.count[tris[i + k]]] = i;
                        nears_.count[tris[i + k]]++;
                    }

                }
            }
        }

        /// <summary>
        /// Snapshots the current mesh, then drops every older entry so only that snapshot remains
        /// at index 0 and nothing can be undone. The result of canUndo is not used.
        /// </summary>
        public void clearePreviousMeshData()
        {
            newMeshData();
            for (int i = dataTrack.Count - 2; i >= 0; i--)
                dataTrack.RemoveAt(i);
            dataTrackIndex = 0;

            canUndo();
        }

        /// <summary>
        /// Any redo branch above dataTrackIndex is discarded before the new snapshot is appended.
        /// Example: 5 snapshots with the index at 2 removes entries 4 and 3, appends one, and
        /// leaves the index at 3 of 4.
        /// </summary>
        public void newMeshData()
        {
            for (int i = dataTrack.Count - 1; i > dataTrackIndex; i--)
                dataTrack.RemoveAt(i);

            dataTrack.Add(new meshData(mesh.vertices, mesh.normals, mesh.triangles, mesh.uv, this.Scale, this.Position, this.Rotation, mesh.colors));
            dataTrackIndex++;
        }

        public bool canUndo()
        {
            return (dataTrackIndex > 0);
        }

        public bool canRedo()
        {
            return (dataTrackIndex < dataTrack.Count - 1);
        }

        /// <summary>
        /// Undo and Redo move dataTrackIndex by one inside the list's bounds and apply that
        /// snapshot; at either end they do nothing.
        /// </summary>
        public void Undo()
        {
            if (!canUndo())
                return;

            dataTrackIndex--;
            setData();
        }

        public void Redo()
        {
            if (!canRedo())
                return;

            dataTrackIndex++;
            setData();
        }

        private void setData()
        {
            // Clearing first lets triangles with a different vertex count be assigned without
            // failing index checks against the old vertices.
            mesh.Clear();
            mesh.vertices = dataTrack[dataTrackIndex].verts;
            mesh.normals = dataTrack[dataTrackIndex].normals;
            mesh.triangles = dataTrack[dataTrackIndex].tris;
            mesh.uv = dataTrack[dataTrackIndex].uv;
            mesh.colors = dataTrack[dataTrackIndex].colors;

            mesh.RecalculateBounds();
            // Normals are recomputed from the restored geometry, replacing the stored normals set
            // just above.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();

            setNears();

            // Setting the collider mesh to null before reassigning it makes Unity rebuild the
            // collider from the changed geometry.
            meshCol.sharedMesh = null;
            meshCol.sharedMesh = mesh;

            this.Scale = dataTrack[dataTrackIndex].scale;
            this.Position = dataTrack[dataTrackIndex].position;
            this.Rotation = dataTrack[dataTrackIndex].rotation;

            go.transform.position = this.Position;
            go.transform.localScale = this.Scale;
            go.transform.eulerAngles = this.Rotation;

            mesh.subMeshCount = mesh.subMeshCount + 1;

            bool activeState = go.activeInHierarchy;
            // Turning the object off and back on leaves its active state as it was while
            // re-running its components' disable and enable callbacks.
            go.SetActive(false);
            go.SetActive(activeState);

            // After the mesh and transform are restored, the mirror copy and the ground plane are
            // updated from them.
            Mirror.dis.LateUpdate();
            ObjectsManager.dis.updateGround();
        }
    }

    private void Start()
    {
        currentSculpter = null;
        currentSculpterIndex = -1;
        dis = GetComponent<ObjectsManager>();
        // The parameterless showHide flips visible, so the list panel starts in the state opposite
        // to the serialized value.
        showHide();
        PrimitiveManager.loadPrims(0);
        // The shader switch button is hidden on devices reporting a shader level below 3.5.
        if (SystemInfo.graphicsShaderLevel < 35)
            shaderSwitchBtn.SetActive(false);

        // The first child of the list container is a template button; it stays hidden and
        // setUplist clones it.
        GameObject originalUibtn = objectsListContainer.transform.GetChild(0).gameObject;
        originalUibtn.SetActive(false);
    }

    /// <summary>
    /// Flips the selected object's flat-shaded flag and swaps its material between the flat and
    /// matcap shaders; does nothing when nothing is selected.
    /// </summary>
    public void changeShading()
    {
        if (currentSculpter == null) return;

        objects[currentSculpterIndex].flatShaded = !objects[currentSculpterIndex].flatShaded;
        if (objects[currentSculpterIndex].flatShaded)
            objects[currentSculpterIndex].mat.shader = flatShader;
        else
            objects[currentSculpterIndex].mat.shader = matcapShader;
    }

    /// <summary>
    /// Indexes 0 to 3 are generated in code, higher ones come from PrimitiveManager.prims, and an
    /// index at or past its length returns null with no object made. When obj is given, index is
    /// ignored and obj is registered as it is; the duplicate action passes -1.
    /// </summary>
    public Objects CreateNewObject(int index, GameObject obj = null,
    bool currentMat = false)
    {
        GameObject go;
        if (obj == null)
        {
            switch (index)
            {
                case 0:
                    go = Prims.IcoSphere.Create(radius: radius, recursionLevel: recursionLevel, mat: sculptMat, pos: Vector3.zero, col: colorPicker.Color);
                    break;
                case 1:
                    go = Prims.Plane.Create(mat: sculptMat, pos: Vector3.zero, h: 6, w: 6, colors: colorPicker.Color, hSegments: 10, wSegments: 10);
                    break;
                case 2:
                    go = Prims.Cube.Create(pos: Vector3.zero, mat: sculptMat, size: 2, col: colorPicker.Color);
                    break;
                case 3:
                    go = Prims.Torus.Create(pos: Vector3.zero, mat: sculptMat, col: colorPicker.Color);
                    break;
                default:
                    if (index < PrimitiveManager.prims.Length)
                        go = Prims.baseMesh.Create(PrimitiveManager.prims[index].meshFilter.sharedMesh, sculptMat,
                        colorPicker.Color);
                    else
                        return null;
                    break;
            }

            // The name is also taken from prims for indexes 0 to 3, so prims must hold an entry
            // for each generated shape.
            go.name = PrimitiveManager.prims[index].name;
        }
        else
            go = obj; //sets the last object in mirror nd symetry obj to the current object

        int matIndex = 0;
        Color col = Color.white;

        // With currentMat set and an object selected, the new object takes that object's material
        // index and color; otherwise material 0 and white.
        if (currentSculpter != null && currentMat)
        {
            matIndex = objects[currentSculpterIndex].matIndex;
            col = objects[currentSculpterIndex].color;
        }

        // Turns off collider cooking options for the new object's mesh.
        go.GetComponent<MeshCollider>().cookingOptions = MeshColliderCookingOptions.None;

        Objects newObj = new Objects(go, go.GetComponent<MeshFilter>().sharedMesh, go.GetComponent<MeshCollider>(), go.GetComponent<MeshRenderer>().material,
            go.transform.localScale, go.transform.position, go.transform.eulerAngles);
        objects.Add(newObj);

        // While a primitive is being dragged in, no first snapshot is taken.
        if (!PrimitiveManager.isDrag)
            newObj.newMeshData();

        currentSculpterIndex = objects.Count - 1;

        // The new object becomes the selection before the list is rebuilt, so setUplist highlights
        // its button.
        setCurrentObject(currentSculpterIndex, true);
        setUplist();
        if (PrimitiveManager.mirrorIndex > -1 && PrimitiveManager.isDrag)
            MirrorManager.mirrorObject(PrimitiveManager.mirrorIndex);

        MatSelection.selectMat(matIndex);
        colorPicker.setColor(col);

        return newObj;
    }

    /// <summary>
    /// An index outside the list, including -1 on an empty list, returns before anything changes.
    /// The chosen object goes on layer 10 and every other on layer 11, then the gizmo, sculpter,
    /// info, material, color, undo/redo and mirror tools are refreshed for it.
    /// </summary>
    public void setCurrentObject(int index, bool prepare = false, bool scroll = true)
    {
        if (index >= objects.Count || index < 0) return;
        for (int i = 0; i < objects.Count; i++)
        {
            if (i == index)
            {
                currentSculpter = objects[i].go;
                objects[i].go.GetComponent<MeshRenderer>().material = objects[i].mat;
                objects[i].go.layer = 10; currentSculpterIndex = i;
            }
            else
                objects[i].go.layer = 11;
        }
        gm.setGismos();
        sculpter.setCurrentObject();
        manager.updateInfo();
        MatSelection.SetCurrentMat(objects[currentSculpterIndex].matIndex);
        colorPicker.setColor(objects[currentSculpterIndex].color);
        undoRedo();
        MirrorManager.setUp();
        MirrorManager.updateButtons();

        // Taps on a list button pass scroll as false, so the list does not jump under the finger.
        if (scroll)
            scrollToCurrentObjBtn();

        GizmosManager.updateGizmos();
        updateGround();

        GameObject curG = currentSculpter;
        bool curA = curG.activeInHierarchy;
        curG.SetActive(false);
        curG.SetActive(curA);
        MeshManager.instance.setCurrentObject();
    }

    /// <summary>
    /// Stores the picker color on the selected object and writes it to the material's _Color
    /// property.
    /// </summary>
    public void updateMatColor()
    {
        if (currentSculpter != null)
        {
            objects[currentSculpterIndex].color = colorPicker.Color;
            objects[currentSculpterIndex].mat.SetColor("_Color", colorPicker.Color);
        }
    }

    /// <summary>
    /// Returns at once when Cam.planeBoundsIsOn is false. Bounds are recalculated for the selected
    /// object and its mirror on every call, and for all objects only when all is true.
    /// </summary>
    public void updateGround(bool all = false)
    {
        if (!Cam.planeBoundsIsOn) return;

        if (objects.Count == 0)
        {
            groundObj.SetActive(false);
            return;
        }

        groundObj.SetActive(true);
        objectsBound = new Bounds();
        objects[currentSculpterIndex].go.GetComponent<MeshFilter>().mesh.RecalculateBounds();

        if (objects[currentSculpterIndex].mirror)
            objects[currentSculpterIndex].mirror.GetComponent<MeshFilter>().mesh.RecalculateBounds();

        for (int i = 0; i < objects.Count; i++)
        {
            if (all)
            {
                objects[i].go.GetComponent<MeshFilter>().mesh.RecalculateBounds();
                if (objects[i].mirror)
                    objects[i].mirror.GetComponent<MeshFilter>().mesh.RecalculateBounds();
            }

            if (objects[i].go.activeInHierarchy)
            {
                MeshRenderer meshRend = objects[i].go.GetComponent<MeshRenderer>();
                // Renderer bounds are in world space, so position, rotation and scale are already
                // applied to the box.
                Bounds meshBounds = meshRend.bounds;

                //the first shown object starts the box; each shown object and its mirror are added to it
                if (objectsBound.size == Vector3.zero)
                    objectsBound = meshBounds;
                {
                    objectsBound.Encapsulate(meshBounds);
                    if (objects[i].mirror != null)
                    {
                        meshRend = objects[i].mirror.GetComponent<MeshRenderer>();
                        meshBounds = meshRend.bounds;

                        // The mirror object's mesh filter is given the original object's mesh, so
                        // both show the same geometry.
                        objects[i].mirror.GetComponent<MeshFilter>().mesh = objects[i].go.GetComponent<MeshFilter>().mesh;
                        objectsBound.Encapsulate(meshBounds);
                    }

                }
            }
        }
        // The ground sits at the bottom centre of the combined box and is scaled by the larger
        // horizontal extent over 5. Example: extents (10, 3, 4) around centre (0, 3, 0) put it at
        // (0, 0, 0) with scale (2, 1, 2).
        Vector3 center = objectsBound.center;
        center.y = center.y - objectsBound.extents.y;
        groundObj.transform.position = center;
        float k = Mathf.Max(objectsBound.extents.x, objectsBound.extents.z) / 5;
        groundObj.transform.localScale = new Vector3(k, 1, k);
    }

    /// <summary>
    /// Moves the camera pivot to the centre of the last box computed by updateGround and sets the
    /// first child back along -z by the box's half-diagonal plus 23.
    /// </summary>
    public void centerCamToBound()
    {
        Debug.Log("centerCamToBound");
        camAxes.transform.position = objectsBound.center;
        camAxes.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, -objectsBound.extents.magnitude - 23);
    }

    public void prepareObjectsForRendering()
    {
    }

    public void resetObjects()
    {
    }

    private IEnumerator showLine()
    {
        yield break;
    }

    /// <summary>
    /// Destroys the old list buttons and clones the template once per object. On each clone, child
    /// 0 is the label, child 1 the show/hide button and child 2 the highlight.
    /// </summary>
    private void setUplist()
    {
        GameObject originalUibtn = objectsListContainer.transform.GetChild(0).gameObject;
        originalUibtn.SetActive(false);
        for (int i = 0; i < objListBtn.Count; i++)
        {
            Destroy(objListBtn[i].gameObject);
        }

        objListBtn = new List<GameObject>();

        for (int i = 0; i < objects.Count; i++)
        {
            GameObject newObjBtn = Instantiate(originalUibtn);
            newObjBtn.SetActive(true);
            newObjBtn.transform.GetChild(0).gameObject.GetComponent<Text>().text = objects[i].go.name;
            newObjBtn.transform.SetParent(objectsListContainer.transform, false);
            // The loop variable is copied so each listener captures its own index instead of the
            // single shared i.
            int idx = i;
            newObjBtn.GetComponent<Button>().onClick.AddListener(() => { clickedObjBtn(idx); });
            newObjBtn.transform.GetChild(1).gameObject.GetComponent<Button>().onClick.AddListener(() => { showHide(idx); });
            newObjBtn.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = showHideSprites[objects[i].active ? 0 : 1];
            newObjBtn.transform.GetChild(2).gameObject.SetActive(currentSculpterIndex == i);
            //long press
            newObjBtn.AddComponent<objBtn>().index = idx;
            newObjBtn.GetComponent<objBtn>().objectsManager = GetComponent<ObjectsManager>();

            objListBtn.Add(newObjBtn);
            if (i == currentSculpterIndex) clickedObjBtn(idx);
        }
        objectsListContainer.transform.parent.gameObject.refrech();
    }

    /// <summary>
    /// Selects the tapped object and lights only its button's highlight.
    /// </summary>
    public void clickedObjBtn(int index)
    {
        if (holdTime > 0.3f) return;

        currentSculpterIndex = index;
        setCurrentObject(currentSculpterIndex, false, false);
        for (int i = 0; i < objListBtn.Count; i++)
            objListBtn[i].transform.GetChild(2).gameObject.SetActive(i == index);
    }

    /// <summary>
    /// With state -1 the object's visibility is flipped; 0 hides it and any other value shows it.
    /// The mirror, the active flag, the button icon and the ground follow.
    /// </summary>
    public void showHide(int index, int state = -1)
    {
        bool stateH = objects[index].go.activeInHierarchy ? false : true;
        if (state > -1) stateH = (state == 0) ? false : true;

        objects[index].go.SetActive(stateH);
        if (objects[index].mirror != null)
            objects[index].mirror.SetActive(stateH);
        objects[index].active = stateH;
        objListBtn[index].transform.GetChild(1).gameObject.GetComponent<Image>().sprite = showHideSprites[stateH ? 0 : 1];
        updateGround();
    }

    private void Update()
    {
        // The hold flag is cleared on any frame in which the primary mouse button is up.
        if (!Input.GetMouseButton(0))
            holdOnButton = false;
    }

    //holding code
    public void showPopUp(int index)
    {
        oldMousePos = Input.mousePosition;
        StartCoroutine(spp(index));
    }

    /// <summary>
    /// Waits one frame, then shows the pop-up once the button has been held for 0.1 seconds while
    /// the pointer stays within 20 pixels of where the press began. Releasing or moving further
    /// ends the loop with no pop-up.
    /// </summary>
    private IEnumerator spp(int index)
    {
        yield return 0;
        float u = 0;
        while (Input.GetMouseButton(0) && Vector3.Distance(oldMousePos, Input.mousePosition) < 20)
        {
            u += Time.deltaTime;
            if (u >= 0.1f)
            {
                // The pop-up is first parented to the pressed button so its anchored offset is
                // relative to that button, then moved under the root and placed just after the
                // list panel so it draws above it.
                popUp.transform.SetParent(objListBtn[index].transform);
                Vector2 offset = popUp.GetComponent<RectTransform>().sizeDelta / 2;
                offset = new Vector2(-offset.x, -offset.y);
                popUp.GetComponent<RectTransform>().anchoredPosition = offset;
                popUp.transform.SetParent(objectsListobj.transform.root);
                popUp.transform.SetSiblingIndex(objectsListobj.transform.GetSiblingIndex() + 1);
                objBtnIndexClicked = index;
                popUp.SetActive(true);
                yield break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Closes the pop-up and runs the chosen entry for objBtnIndexClicked: 0 moves the camera to
    /// it, 1 subdivides, 2 renames, 3 asks to delete, 4 to 6 reset position, scale and rotation,
    /// and 7 duplicates.
    /// </summary>
    public void popSelectedItem(int index)
    {
        popUp.SetActive(false);
        switch (index)
        {
            case 0: gotToObj(); break;
            case 1: subdevideMesh(); break;
            case 2: renameObject(); break;
            case 3: deleteObject(); break;
            case 4: resetObject(0); break;
            case 5: resetObject(1); break;
            case 6: resetObject(2); break;
            case 7:
                GameObject objR = objects[objBtnIndexClicked].go;
                GameObject newGameO = new GameObject(objR.name);
                newGameO.transform.position = objR.transform.position;
                newGameO.transform.rotation = objR.transform.rotation;
                newGameO.transform.localScale = objR.transform.localScale;

                // The copy gets a new mesh whose vertices, normals, colors and triangles are taken
                // from the source, along with its own material instance and collider.
                Mesh omesh = objR.GetComponent<MeshFilter>().mesh;
                MeshFilter meshF = newGameO.AddComponent<MeshFilter>();
                Mesh mesh = meshF.mesh;

                // Switching to 32-bit indices before assigning triangles lets the copy hold more
                // than 65535 vertices where the device supports it.
                mesh.setIndex();
                mesh.Clear();

                mesh.vertices = omesh.vertices;
                mesh.normals = omesh.normals;
                mesh.colors = omesh.colors;
                mesh.triangles = omesh.triangles;
                mesh.MarkDynamic();
                MeshRenderer mRend = newGameO.AddComponent<MeshRenderer>();
                Material mat = new Material(sculptMat);
                mRend.material = mat;

                MeshCollider col = newGameO.AddComponent<MeshCollider>();
                col.sharedMesh = mesh;

                // CreateNewObject registers the copy and selects it; the source's material and
                // color are then applied in its place.
                Objects newObj = CreateNewObject(-1, newGameO);
                newObj.Position = newGameO.transform.position;
                MatSelection.selectMat(objects[objBtnIndexClicked].matIndex);
                colorPicker.setColor(objects[objBtnIndexClicked].color);
                break;
        }
    }

    /// <summary>
    /// op 0 zeroes the position, 1 sets scale to one and 2 zeroes the rotation. With index -1 the
    /// target is objBtnIndexClicked; any other value targets currentSculpterIndex.
    /// </summary>
    public void resetObject(int op, int index = -1)
    {
        int ind = (index == -1) ? objBtnIndexClicked : currentSculpterIndex;

        if (op == 0)
            objects[ind].go.transform.position = Vector3.zero;
        if (op == 1)
            objects[ind].go.transform.localScale = Vector3.one;
        if (op == 2)
            objects[ind].go.transform.eulerAngles = Vector3.zero;

        // The stored transform fields are resynced and a snapshot is taken, so the reset can be
        // undone.
        objects[ind].Scale = objects[ind].go.transform.localScale;
        objects[ind].Position = objects[ind].go.transform.position;
        objects[ind].Rotation = objects[ind].go.transform.eulerAngles;

        objects[ind].newMeshData();

        bool activeState = objects[ind].go.activeInHierarchy;
        objects[ind].go.SetActive(false);
        objects[ind].go.SetActive(activeState);

        GizmosManager.positionGizmos();
        updateGround();
    }

    private void gotToObj()
    {
        AxesPos = camAxes.transform.position;
        StartCoroutine(goTo());
    }

    /// <summary>
    /// Each frame moves the camera pivot 10% of the remaining distance toward the object and
    /// renders, then snaps exactly onto it once within one unit.
    /// </summary>
    private IEnumerator goTo()
    {
        while (Vector3.Distance(AxesPos, objects[objBtnIndexClicked].go.transform.position) > 1f)
        {
            AxesPos = Vector3.Lerp(AxesPos, objects[objBtnIndexClicked].go.transform.position, 0.1f);
            camAxes.transform.position = AxesPos;
            Cam.CamRender();
            yield return 0;
        }
        camAxes.transform.position = objects[objBtnIndexClicked].go.transform.position;
    }

    private void renameObject()
    {
        keyboard = TouchScreenKeyboard.Open(objects[objBtnIndexClicked].go.name, TouchScreenKeyboardType.Default, false,
         false, false, false, "Name of Object");
        StartCoroutine(listenToKeyboard());
    }

    /// <summary>
    /// Polls the on-screen keyboard every frame; only a finished entry renames the object and marks
    /// the scene unsaved, while a cancel changes nothing.
    /// </summary>
    private IEnumerator listenToKeyboard()
    {
        while (!keyboard.done && !keyboard.wasCanceled)
            yield return 0;

        if (keyboard.done)
        {
            applyName(keyboard.text);
            Save_Load.setSave(false);
            manager.updateInfo();
        }

        yield return 0;
    }

    public void applyName(string n)
    {
        string newName = n;
        objects[objBtnIndexClicked].go.name = newName;
        objListBtn[objBtnIndexClicked].transform.GetChild(0).gameObject.GetComponent<Text>().text = newName;
    }

    /// <summary>
    /// With index -1 the pop-up's object is subdivided; any other value subdivides the selected
    /// object.
    /// </summary>
    public void subdevideMesh(int index = -1)
    {
        int ind;
        if (index == -1)
            ind = objBtnIndexClicked;
        else
            ind = currentSculpterIndex;
        sculpter.Subdevide(objects[ind].go);
    }

    /// <summary>
    /// Asks for confirmation; only the Yes callback deletes, acting on objBtnIndexClicked.
    /// </summary>
    public void deleteObject()
    {
        new Message("Delete " + objects[objBtnIndexClicked].go.name, "Are you sure you want to delete this Object?",
        Message.type.yes_no, "No", "Yes", Message.icon.confirm, null,
        delegate ()
        {
            deleteObjectNow();
        }, "cancel", null);
    }

    /// <summary>
    /// Destroys the object, its material and any mirror, then removes the entry. The selection is
    /// clamped to the new last index, e.g. 3 objects with index 2 selected leave index 1; an
    /// emptied list gives -1, which only disables the undo and redo buttons.
    /// </summary>
    public void deleteObjectNow(int index = -1)
    {
        if (index > -1) objBtnIndexClicked = index;
        Destroy(objects[objBtnIndexClicked].go);
        Destroy(objects[objBtnIndexClicked].mat);
        if (objects[objBtnIndexClicked].mirror != null)
            Destroy(objects[objBtnIndexClicked].mirror);
        objects.RemoveAt(objBtnIndexClicked);
        if (currentSculpterIndex > objects.Count - 1) currentSculpterIndex = objects.Count - 1;

        if (currentSculpterIndex > -1)
            setCurrentObject(currentSculpterIndex);
        else
            undoRedo();
        setUplist();

        updateGround();
    }

    /// <summary>
    /// Slides the list panel by half its width, so it sits at +halfWidth when shown and -halfWidth
    /// when hidden, and turns the toggle button 180 degrees while hidden.
    /// </summary>
    public void showHide()
    {
        visible = !visible;
        showHidebtn.State(!visible, false);

        if (visible)
            scrollToCurrentObjBtn();

        float halfWidth = objectsListobj.GetComponent<RectTransform>().sizeDelta.x / 2;
        objectsListobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(visible ? halfWidth : -halfWidth, 0);
        showHidebtn.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, visible ? 0 : 180);
    }

    private void scrollToCurrentObjBtn()
    {
        // Each list row is taken as 100 units tall; toggling the container off and on makes the
        // layout refresh.
        objectsListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (currentSculpterIndex) * 100);
        objectsListContainer.SetActive(false); objectsListContainer.SetActive(true);
    }

    /// <summary>
    /// state 1 redoes, -1 undoes and 0 only refreshes the buttons. For state 0 with no selection,
    /// or with the selected object hidden, both buttons are disabled and nothing else is updated.
    /// </summary>
    public void undoRedo(int state = 0)
    {
        if (state == 0)
        {
            if (currentSculpterIndex == -1 || !objects[currentSculpterIndex].go.activeInHierarchy)
            {
                undoBtn.State(false, false);
                redoBtn.State(false, false);
                updateGround();
                return;
            }
        }

        if (currentSculpterIndex > -1)
        {
            if (state == 1)
            {
                objects[currentSculpterIndex].Redo();
                updateGround();
                a_d.showAnAd();
            }
            else if (state == -1)
            {
                if (currentSculpterIndex > -1) objects[currentSculpterIndex].Undo();
                updateGround();
                a_d.showAnAd();
            }
            // Any call that reaches this point marks the scene unsaved, including a plain refresh
            // with state 0.
            Save_Load.setSave(false);
            MeshManager.instance.updateTransformInput();

            //Status
            undoBtn.State(objects[currentSculpterIndex].canUndo(), true);
            redoBtn.State(objects[currentSculpterIndex].canRedo(), true);
            sculpter.setCurrentObject();
            manager.updateInfo();
            GizmosManager.positionGizmos();
        }
    }

    /// <summary>
    /// With last 0 every object is removed; otherwise only the last few. Example: 5 objects with
    /// last 2 sets k to 3 and removes indices 4 and 3.
    /// </summary>
    public void clearALl(bool createObj = true, int last = 0)
    {
        int k = 0;
        if (last != 0)
            k = objects.Count - last;
        for (int i = objects.Count - 1; i >= k; i--)
        {
            Destroy(objects[i].go);
            if (objects[i].mirror != null)
                Destroy(objects[i].mirror);
            Destroy(objects[i].mat);
            objects.RemoveAt(i);
        }

        currentSculpterIndex = objects.Count - 1;
        setUplist();
        currentSculpter = null;
        currentSculpterIndex = -1;
        colorPicker.setColor(colorPicker.startingColor);
        // When every object was removed this passes -1, so nothing is selected. A new icosphere
        // follows unless createObj is false or the preferences ask for an empty scene.
        setCurrentObject(objects.Count - 1); // the last object left, if only the last few were cleared
        if (!Preferences.startWithEmptyScene && createObj)
            CreateNewObject(0);

        Save_Load.setSave(true);
    }

    private static string ReplaceAll(string str, string str_)
    {
        for (int i = str.IndexOf(str_); i > 0; i = str.IndexOf(str_))
        {
            str = str.Replace(str_, string.Empty);
        }

        return str;
    }
}

////extension mesh class
public static class meshExtension
{
    /// <summary>
    /// Without this call a mesh uses 16-bit indices, which limits it to 65535 vertices.
    /// </summary>
    public static void setIndex(this Mesh mesh)
    {
        if (SystemInfo.supports32bitsIndexBuffer)
        {
            mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        }
    }
}
