/*
 * Drives the on-screen move, scale and rotate handles for the selected shape. In LateUpdate, a
 * left click sphere-casts against the handle layer. Hitting a handle snapshots the shape's
 * position, scale, rotation and cursor angle. Each later frame rebuilds the transform from those
 * snapshots plus the total mouse offset since the press, optionally snapped. On release the
 * handle's material is restored, the mesh data refreshed and undoRedo called. gizmosIndex picks
 * the tool and also indexes snapValues, which the three settings fields fill through doneSnap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GizmosManager : MonoBehaviour
{

    public ObjectsManager objectsManager;
    public Sculpter Sculpter;
    public Cam cam;

    public Camera mainCam;
    public bool isGizmos;
    /// <summary>
    /// True from the press on a handle until release; while set, every frame applies the drag.
    /// </summary>
    public bool holdin = false;
    /// <summary>
    /// The grabbed handle collider; its up or forward axis picks which local axis the drag acts on.
    /// </summary>
    GameObject gm;
    /// <summary>
    /// Mouse position at the press; drags use the total offset from it, not per-frame deltas, and
    /// apply it to the press-time transform below.
    /// </summary>
    Vector3 oldMousePos;
    Vector3 oldObjectPos;
    Vector3 oldObjectScale;
    Vector3 oldObjectRotation;
    public Material highlightedGizmosMat;
    public int gizmosIndex;

    ObjectsManager.Objects Object;

    Vector3[] vertices;
    Vector3[] oldVerts;
    /// <summary>
    /// Set during a drag and cleared once the release is committed, so the commit runs once per
    /// drag.
    /// </summary>
    bool wasHoldin;
    /// <summary>
    /// Cursor angle around the shape's screen position at the press, in radians; rotation uses the
    /// change from it.
    /// </summary>
    float atan;
    Vector3 gmForward;

    public uiGizmos uiGizmos;

    InputField[] fields;
    public InputField snapPos, snapScale, snapRot;
    public GameObject settingsPanel;
    /// <summary>
    /// Bit mask for layer 8, set in Start; the sphere cast only hits colliders on that layer.
    /// </summary>
    int layerMask;

    public Material[] Materials = new Material[3];
    public GameObject gizmosHolder;

    /// <summary>
    /// Snap steps for move (0), scale (1) and rotate in degrees (2); zero means no snapping. Same
    /// indices as gizmosIndex and the settings fields.
    /// </summary>
    float[] snapValues = new float[3];


    Vector3[] axisDir = { Vector3.right, Vector3.up, Vector3.forward };
    Color[] axisColor = { Color.red, Color.blue, Color.green };
    string[] axisName = { "x", "y", "z" };

    public List<GameObject> GizmosObjectsHolders;
    [System.Serializable]
    public class MovingAxis
    {
        public GameObject Holder;
        public List<GameObject> Axis = new List<GameObject>() { null, null, null };
    }
    public MovingAxis movingAxis;


    public Material gizmosMat;
    public GameObject axesRender;
    [System.Serializable]
    public class Scalers
    {
        public GameObject Holder;
        public List<GameObject> Axis = new List<GameObject>() { null, null, null };

        public List<GameObject> Pointers = new List<GameObject>() { null, null, null };
    }
    public Scalers scalers;
    [System.Serializable]
    public class Rotaters
    {
        public GameObject Holder;
        public List<GameObject> Axis = new List<GameObject>() { null, null, null };
    }
    public Scalers rotaters;

    //ButtonsFormat
    public Button gizmosBtn;
    public GameObject gizmosTools;
    void Start()
    {
        layerMask = (1 << 8);

        isGizmos = true;
        // isGizmos was just set true and setGizmosOn toggles it, so the handles start switched
        // off.
        setGizmosOn();

        // currentTool is still 0 here, so the move tool is selected first.
        setCurrentTool(currentTool);


        snapValues[0] = 0;
        snapValues[1] = 0;
        snapValues[2] = 0;
        // Must be filled before the doneSnap calls below, which read fields by index.
        fields = new InputField[] { snapPos, snapScale, snapRot };

        snapPos.onEndEdit.AddListener(delegate {
            doneSnap(0);
        });
        snapScale.onEndEdit.AddListener(delegate {
            doneSnap(1);
        });
        snapRot.onEndEdit.AddListener(delegate {
            doneSnap(2);
        });
        // Parses the text the fields already hold so snapValues matches them from the start.
        doneSnap(0);
        doneSnap(1);
        doneSnap(2);

        for (int i = 0; i < 3; i++)
        {
            // 3005 is after Unity's Transparent queue (3000), so handles render after ordinary
            // transparent geometry.
            Materials[i].renderQueue = 3005;
        }
        highlightedGizmosMat.renderQueue = 3005;
    }

    public static float RoundToNearest(float n, float x)
    {
        // Example: n = 2.3, x = 0.5 gives Round(4.6) = 5, so 2.5. Callers only pass positive
        // steps, so x is never zero.
        return Mathf.Round(n / x) * x;
    }

    public void showSettings()
    {
        settingsPanel.SetActive(!settingsPanel.activeInHierarchy);
    }


    public void doneSnap(int index)
    {
        // Unparsable text is replaced by the previous step, so the Parse below succeeds.
        if (float.TryParse(fields[index].text, out var a) == false)
        {
            fields[index].text = snapValues[index].ToString();
        }
        // Negative input becomes positive and anything above 500 is capped; "-3.456" stores 3.456
        // and shows "3.46", the stored value staying unrounded.
        snapValues[index] = System.Math.Min(Mathf.Abs(float.Parse(fields[index].text)), 500);
        fields[index].text = snapValues[index].ToString("0.00");
    }

    void LateUpdate()
    {
        if (Inputs.wasOverUi)
            return;
        // With nothing selected, setting true before the toggle in setGizmosOn always leaves the
        // handles off and any drag ended.
        if (objectsManager.currentSculpter == null)
        {
            isGizmos = true;
            holdin = false;
            setGizmosOn();
            return;
        }
        if (!isGizmos)
        {
            holdin = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            updateGizmos();
        }

        gizmosHolder.SetActive(isGizmos && !cam.rendering && objectsManager.currentSculpter.activeInHierarchy);
        uiGizmos.gameObject.SetActive(isGizmos && !cam.rendering && objectsManager.currentSculpter.activeInHierarchy);

        // Keeps the handles aligned to the shape's local axes every frame.
        gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        // On release the grabbed handle gets back its axis material, looked up by its position in
        // the current tool's list.
        if (!Input.GetMouseButton(0))
            if (holdin == true)
            {
                holdin = false;
                if (gizmosIndex == 0)
                    gm.GetComponentInChildren<MeshRenderer>().material = Materials[movingAxis.Axis.IndexOf(gm)];
                else if (gizmosIndex == 1)
                    gm.GetComponentInChildren<MeshRenderer>().material = Materials[scalers.Axis.IndexOf(gm)];
                else if (gizmosIndex == 2)
                    gm.GetComponentInChildren<MeshRenderer>().material = Materials[rotaters.Axis.IndexOf(gm)];
            }
        if (Input.GetMouseButtonDown(0))
        {
            // Recorded on every press, including the frame a handle is grabbed, so the first drag
            // frame has zero offset.
            oldMousePos = Input.mousePosition;
        }



        if (isGizmos == true)
        {



            // The pick radius grows with camera distance: at 500 units it is 5, keeping far
            // handles easy to hit.
            float distanceFromCam = 1 * (Vector3.Distance(cam.transform.position, objectsManager.currentSculpter.transform.position) / 100f);

            if (holdin == false && Input.GetMouseButtonDown(0) && Physics.SphereCast(mainCam.ScreenPointToRay(Input.mousePosition),
                 distanceFromCam, out RaycastHit hit, 1000, layerMask))
            {
                if (hit.collider.tag == "Gm" || hit.collider.tag == "Gs" || hit.collider.tag == "Gr")
                {

                    gm = hit.collider.gameObject;
                    gm.GetComponentInChildren<MeshRenderer>().material = highlightedGizmosMat;
                    oldObjectPos = objectsManager.currentSculpter.transform.position;
                    Object = objectsManager.objects[objectsManager.currentSculpterIndex];
                    oldVerts = (Vector3[])Object.mesh.vertices.Clone();
                    vertices = Object.mesh.vertices;
                    oldObjectScale = objectsManager.currentSculpter.transform.localScale;
                    oldObjectRotation = objectsManager.currentSculpter.transform.eulerAngles;

                    gmForward = gm.transform.forward;
                    var screenPos = Camera.main.WorldToScreenPoint(Object.Position);
                    var mousePos = Input.mousePosition;
                    // Cursor angle in radians around the shape's centre on screen; directly right
                    // is 0, directly above is π/2.
                    atan = Mathf.Atan2(mousePos.y - screenPos.y, mousePos.x - screenPos.x);
                    holdin = true;
                }
            }

            if (holdin == true)
            {
                wasHoldin = true;
                // Pixel offset from the press, turned by the camera's rotation into world space
                // and then into the handle holder's local space.
                Vector3 dir = (Input.mousePosition - oldMousePos);
                dir = mainCam.transform.rotation * dir;
                dir = Quaternion.Inverse(gizmosHolder.transform.rotation) * dir;
                float value = 0;
                // The handle's up axis decides which local component drives the drag; Unity's
                // Vector3 equality is approximate, so tiny float errors still match.
                if (gm.transform.up == gizmosHolder.transform.right)
                    value = dir.x;
                else if (gm.transform.up == gizmosHolder.transform.up)
                    value = dir.y;
                else
                    value = dir.z;



                // Pixels to units: 100 pixels of drag gives 2.
                value = value / 50;
                if (snapValues[gizmosIndex] > 0)
                {
                    value = RoundToNearest(value, snapValues[gizmosIndex]);
                }
                if (gizmosIndex == 0)
                {
                    // Offsets the press-time position, so moving the cursor back to the press
                    // point restores it exactly.
                    objectsManager.currentSculpter.transform.position = oldObjectPos + gm.transform.up * value;
                    // A shape that started at y = 0 stays there when dragged along a non-vertical
                    // axis.
                    if (oldObjectPos.y == 0 && gm.transform.up != gizmosHolder.transform.up)
                    {
                        Vector3 pos = objectsManager.currentSculpter.transform.position;
                        pos.y = 0;
                        objectsManager.currentSculpter.transform.position = pos;
                    }



                    gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
                    Object.Position = objectsManager.currentSculpter.transform.position;
                }
                else if (gizmosIndex == 1)
                {



                    Vector3 scale = oldObjectScale;



                    if (gm.transform.up == gizmosHolder.transform.right)
                        scale.x += value;
                    else if (gm.transform.up == gizmosHolder.transform.up)
                        scale.y += value;
                    else
                        scale.z += value;

                    // Each component is clamped at zero; start x = 1 with value -1.5 gives 0, not
                    // -0.5.
                    scale = new Vector3(Mathf.Max(0, scale.x), Mathf.Max(0, scale.y), Mathf.Max(0, scale.z));
                    Object.Scale = scale;

                    objectsManager.currentSculpter.transform.localScale = Object.Scale;
                }
                else if (gizmosIndex == 2)
                {
                    Vector3 Rotation = Vector3.zero;
                    // Reset to the press-time rotation each frame, so the Rotate below applies the
                    // whole angle since the press instead of accumulating.
                    objectsManager.currentSculpter.transform.eulerAngles = oldObjectRotation;
                    var screenPos = Camera.main.WorldToScreenPoint(Object.Position);
                    var mousePos = Input.mousePosition;
                    // Change in cursor angle in degrees; starting right of the centre and moving
                    // to directly above gives 90.
                    float atan2 = (Mathf.Atan2(mousePos.y - screenPos.y, mousePos.x - screenPos.x) - atan) * Mathf.Rad2Deg;
                    if (snapValues[2] > 0)
                    {
                        atan2 = RoundToNearest(atan2, snapValues[2]);
                    }
                    // When the handle's forward points toward the camera the sign flips, so the
                    // shape turns the same way the cursor circles on screen.
                    if (Vector3.Angle(gm.transform.forward, cam.transform.position - gizmosHolder.transform.position) < 90)
                        atan2 *= -1;
                    if (gm.transform.forward == gizmosHolder.transform.right)
                        Rotation.x += atan2;

                    else if (gm.transform.forward == gizmosHolder.transform.up)
                        Rotation.y += atan2;
                    else
                        Rotation.z += atan2;
                    // Rotate works in the shape's local space by default; the resulting angles are
                    // then stored and the holder follows.
                    objectsManager.currentSculpter.transform.Rotate(Rotation);
                    Object.Rotation = objectsManager.currentSculpter.transform.eulerAngles;
                    gizmosHolder.transform.rotation = objectsManager.currentSculpter.transform.rotation;

                }
                objectsManager.updateGround();
            }
            // Runs once, in the frame the release is seen: resyncs the handles, refreshes the mesh
            // data, calls undoRedo(0) and updates the ground.
            if (wasHoldin && holdin == false)
            {
                wasHoldin = false;

                { updateGizmos();
                    Object.newMeshData();}

                objectsManager.undoRedo(0);

                // Disabling and re-enabling runs the shape's OnDisable and OnEnable callbacks
                // again.
                Object.go.SetActive(false);
                Object.go.SetActive(true);

                objectsManager.updateGround();
            }


        }

    }
    public void scaleGizmos()
    {
        if (!isGizmos)
            return;


        float screenF = 3.5f;
        // Size grows with camera distance: 60 units gives 3.5 and 120 gives 7, so the handles keep
        // a steady size on screen.
        gizmosHolder.transform.localScale = Vector3.Distance(gizmosHolder.transform.position, cam.transform.position) / 60 * screenF * Vector3.one;
    }
    public void positionGizmos()
    {
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
        }
    }
    Vector3 scale(Vector3 v, Vector3 s)
    {
        return new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
    }

    public void setGismos()
    {
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
            gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        }
    }

    public void updateGizmos()
    {
        // The off-on toggle below refreshes the holder's children; restoring the saved state keeps
        // it hidden if it was hidden.
        bool state = gizmosHolder.gameObject.activeInHierarchy;
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
            gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        }
        gizmosHolder.SetActive(false);
        gizmosHolder.SetActive(state);

    }
    //Buttons
    public void setGizmosOn()
    {
        // A toggle, so callers needing a fixed result set isGizmos to the opposite first.
        isGizmos = !isGizmos;
        if (!isGizmos)
            settingsPanel.SetActive(false);

        uiGizmos.gameObject.SetActive(isGizmos);

        SetButton.State(gizmosBtn, isGizmos);
        gizmosTools.SetActive(isGizmos);
        gizmosHolder.SetActive(isGizmos);
        setGismos();
        updateGizmos();
    }
    static Color setAlpha(Color col, float alpha)
    {
        col = new Color(col.r, col.g, col.b, alpha);
        return col;
    }

    void gizmosState()
    {
        uiGizmos.gameObject.SetActive(isGizmos);
        gizmosHolder.SetActive(isGizmos);
        updateGizmos();
    }

    public Button[] toolButtons;

    int currentTool;
    public void setCurrentTool(int index)
    {
        currentTool = index;
        gizmosState();
            gizmosIndex = index;

        // The uiGizmos button shows only for move and scale, not for rotate or an out-of-range
        // index.
        uiGizmos.button.gameObject.SetActive(gizmosIndex < 2 && gizmosIndex > -1);
        for (int i = 0; i < toolButtons.Length; i++)
        {
            // toolButtons may outnumber the handle holders; extra buttons only change their
            // highlight.
            if (i < GizmosObjectsHolders.Count)
                GizmosObjectsHolders[i].SetActive(i == index);
            SetButton.State(toolButtons[i], i == index);
        }


    }
}
