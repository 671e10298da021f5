/*
 * Drives an orbiting editor camera and switches the app between sculpting and a render view. The
 * camera sits under a pivot parent. Preset views, auto-rotation, two-finger quick navigation and
 * the position and rotation fields all move that parent, while zooming slides the camera along its
 * local z. render() toggles the mode, swaps button sets and material flags, and on entering render
 * mode starts renderNow. renderNow draws a copy of the view into a render texture and reads it
 * into tex_render with a fade-in. saveRender later passes tex_render through the HSV material,
 * optionally stamps a logo, and writes a PNG or JPG; sharing and uploadRender reuse it through a
 * temp file. Start must run first, since it resolves cam and fills the static handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Cam : MonoBehaviour
{
    /// <summary>
    /// Static handle to this component, assigned in Start and null before it runs.
    /// </summary>
    public static Cam dis = null;
    public Vector3[] rotations;
    public float zoomSpeed;
    /// <summary>
    /// Keeps zoomCor looping; zoomInOut(0) clears it and ends every running zoom loop.
    /// </summary>
    private bool zoomin;
    public GizmosManager GizmosManager;
    public Light light;
    /// <summary>
    /// Set by saveRender only when it writes a temp file; read by sharing, uploadRender and
    /// deleteTempRend.
    /// </summary>
    public static string currentTempRenderPath;
    /// <summary>
    /// Set only by shareRenderNow, so the temp save it starts opens the share sheet; uploadRender's
    /// temp save leaves it false and shares nothing.
    /// </summary>
    private bool sharing = false;
    public Texture2D logo;
    public Texture2D logo2;
    public GameObject opsPanel;
    public GameObject editingPanel;
    /// <summary>
    /// Flipped by editRender, so setting it to true right before that call leaves the editing panel
    /// closed.
    /// </summary>
    private bool editing = false;
    public GameObject boxBoundsObj;
    public GameObject boundsPlaneObj;
    public static bool planeBoundsIsOn;
    private Color32[] texcols;
    public Camera cam;
    public static Camera cam_;
    public Camera RenderCam;
    public RawImage RenderImage;
    public RenderTexture mainCam_rt;
    public RawImage renderImage;
    private ScreenOrientation SO;
    public SpriteRenderer prespectiveLayer;
    public float rotSpeed;
    private Vector3 mouseDelta;
    private Vector3 oldMousePos;
    public bool autoRotate;
    public Toggle autoRotateToggle;
    public Button[] sculptBtns;
    public Button[] RenderBtns;
    public ObjectsManager objectsManager;
    public Button renderBtn;
    public GameObject RenderObj;
    public Button saveRenderBtn;
    private Coroutine renderCoroutine;
    public Canvas backgroundCanvas;
    /// <summary>
    /// Projection mode from before render mode was entered; renderNow forces the main camera to
    /// perspective, and leaving render mode restores this value.
    /// </summary>
    private bool wasOrtho;
    public myToggle transparentTog;
    /// <summary>
    /// Reused between renders and rebuilt only when the screen size changes; saveRender also uses
    /// it as the blit target for the colour effects.
    /// </summary>
    private RenderTexture rt;
    private Texture2D tex;
    public RectTransform Section;
    /// <summary>
    /// CPU copy of the latest render, shown by RenderImage and used as the source for every save.
    /// </summary>
    private Texture2D tex_render;
    public InputField[] colorEffectInputs;
    public Slider hueSlider;
    public Slider satSlider;
    public Slider valueSlider;
    public Slider ContrastSlider;
    public Material hsvRenderMat;
    public Toggle wireframToggle;
    public bool isWireFrame;
    public Button[] quickNavButtons;
    private bool quickNavOn;
    private int QuickNavIndex;
    public Button lockRotationBtn;
    public bool lockRotationOn;
    private float oldAngle;
    public Sculpter Sculpter;
    private bool wasOverUi;
    private int renderRate = 0;
    private bool isPhone = false;
    private float ortho;
    public InputField[] positionInput;
    public InputField[] scaleInput;
    public InputField[] rotationInput;
    private static bool camRender = false;
    public static int renderTime;
    private bool haveToRender;
    public LayerMask layermask;
    private Vector3 oldMousePos_;
    private bool wasSculpting;
    private LayerMask layermaksObjects;
    public static bool WasOverUIStatic;
    public Image rotatingImage;
    private Vector3 oldPos;
    private Vector3 oldRot;
    public GameObject camMenu;
    public MySlider FieldOfViewSlider;
    public Dropdown projectionDropDown;
    public Save_Load Save_Load;
    public user user;
    public webData webData;


    /// <summary>
    /// Starts as true so that Start's call to render() flips it to false, opening the app in sculpt
    /// mode with the sculpt buttons shown.
    /// </summary>
    public bool rendering = true;
    public float Ratio = 3;
    public int antiAliasing = 5;
    /// <summary>
    /// Zoom multiplier that zoomCor ramps from 4 toward its cap of 10 while a zoom button is held.
    /// </summary>
    private float zoomSpeed_ = 1f;
    public float perspectiveZoomSpeed = 0.1f;
    public float orthoZoomSpeed = 0.5f;

    /// <summary>
    /// An index inside rotations selects a preset Euler view. Any index past the end instead
    /// inverts the pivot's current rotation, which flips to the opposite side; with six presets,
    /// index 6 does this.
    /// </summary>
    public void setViewRotaion(int index)
    {
        if (index >= rotations.Length)
        {
            transform.parent.rotation = Quaternion.Inverse(transform.parent.rotation);
        }
        else
        {
            transform.parent.rotation = Quaternion.Euler(rotations[index]);
        }
    }

    /// <summary>
    /// Each nonzero dir starts its own zoomCor with the multiplier reset to 4, and dir 0 stops all
    /// of them through the shared flag.
    /// </summary>
    public void zoomInOut(int dir)
    {
        if (dir != 0)
        {
            zoomin = true;
            zoomSpeed_ = 4f;
            StartCoroutine(zoomCor(dir));
        }
        else
        {
            zoomin = false;
        }
    }

    /// <summary>
    /// Each frame the multiplier grows by deltaTime/1.5, so it climbs from 4 to its cap of 10 in
    /// about 9 seconds. z is clamped to at most 0, so the camera never passes in front of the
    /// pivot. With zoomSpeed 2, dir 1 and 60 fps, the first step moves about 2*0.0167*4 ≈ 0.13
    /// units.
    /// </summary>
    private IEnumerator zoomCor(float dir)
    {
        while (zoomin)
        {
            zoomSpeed_ += Time.deltaTime / 1.5f;
            zoomSpeed_ = Mathf.Min(zoomSpeed_, 10f);
            Vector3 pos = transform.localPosition;
            pos.z += zoomSpeed * Time.deltaTime * dir * zoomSpeed_;
            pos.z = Mathf.Min(pos.z, 0f);
            transform.localPosition = pos;
            yield return 0;
        }
        yield return null;
    }

    /// <summary>
    /// cam has to be fetched before setCamMode and setFieldOfView use it. lockRotation toggles, so
    /// the lock starts switched on. setHue copies the slider values into the material and the text
    /// fields.
    /// </summary>
    void Start()
    {
        camMenu.SetActive(false);
        dis = GetComponent<Cam>();
        cam = GetComponent<Camera>();
        cam_ = cam;
        setCamMode();
        setFieldOfView(60);
        if (Application.platform == RuntimePlatform.Android)
        {
            isPhone = true;
        }

        rendering = true;
        render();
        lockRotation();
        LoadSettings();
        SO = Screen.orientation;
        setHue();
        setUpTransformInput();
        updateTransformInput();
        setUpColorEffectInputs();
    }

    void checkScreen()
    {
    }

    /// <summary>
    /// Routes the main camera into a new screen-sized render texture and shows that texture through
    /// renderImage.
    /// </summary>
    void setRenderImage()
    {
        mainCam_rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        cam.targetTexture = mainCam_rt;
        renderImage.texture = mainCam_rt;
        renderImage.color = Color.white;
    }

    /// <summary>
    /// Waits 0.2 seconds, then draws one manual frame.
    /// </summary>
    IEnumerator renderLate()
    {
        yield return new WaitForSeconds(0.2f);
        cam.Render();
    }

    /// <summary>
    /// Moves the pivot to the origin and then places the camera on the pivot's -z axis, at the same
    /// distance it had from the old pivot. For example, a camera 5 units from a pivot at (2,0,0)
    /// ends up at local (0,0,-5) around a pivot at (0,0,0).
    /// </summary>
    public void resetPosition()
    {
        float distance = Vector3.Distance(this.transform.position, this.transform.parent.transform.position);
        Vector3 pos = this.transform.position;
        this.transform.parent.transform.position = Vector3.zero;
        this.transform.position = pos;
        this.transform.localPosition = new Vector3(0, 0, -distance);

    }

    /// <summary>
    /// Shrinks the camera viewport to the normalized rect r while cropping the image instead of
    /// squeezing it. The full-screen projection p is read only after the rect and matrix are reset,
    /// and o and tr then map the chosen part of p onto the new viewport. For r = (0.5,0,0.5,1),
    /// clip x of the right half, [0,1], is scaled to [0,2], shifted by +1 to [1,3] and then by -2
    /// to [-1,1], so it fills the viewport.
    /// </summary>
    public static void SetScissorRect(Camera cam, Rect r)
    {
        cam.rect = new Rect(0, 0, 1, 1);
        cam.ResetProjectionMatrix();

        // A rect hanging off the left or bottom edge is trimmed. For example, x = -0.2 with width
        // 0.5 becomes x = 0 with width 0.3.
        if (r.x < 0)
        {
            r.width += r.x;
            r.x = 0;
        }

        if (r.y < 0)
        {
            r.height += r.y;
            r.y = 0;
        }

        r.width = Mathf.Min(1 - r.x, r.width);
        r.height = Mathf.Min(1 - r.y, r.height);

        Matrix4x4 p = cam.projectionMatrix;

        cam.rect = r;

        Matrix4x4 s = Matrix4x4.TRS(new Vector3(r.x, r.y, 0), Quaternion.identity, new Vector3(r.width, r.height, 1));
        Matrix4x4 o = Matrix4x4.TRS(new Vector3((1 / r.width - 1), (1 / r.height - 1), 0), Quaternion.identity, new Vector3(1 / r.width, 1 / r.height, 1));
        Matrix4x4 tr = Matrix4x4.TRS(new Vector3(-r.x * 2 / r.width, -r.y * 2 / r.height, 0), Quaternion.identity, Vector3.one);
        // Any exception from assigning the matrix is swallowed, and the viewport rect stays as
        // set.
        try
        {
            cam.projectionMatrix = tr * o * p;
        }
        catch (Exception)
        {
        }
    }

    public void AutoRotate()
    {
        autoRotate = autoRotateToggle.isOn;
    }

    /// <summary>
    /// Toggles between sculpt and render mode. It swaps the button sets, sets each material's
    /// _render flag, and closes the editing panel, because editRender flips editing from true to
    /// false.
    /// </summary>
    public void render()
    {
        rendering = !rendering;
        foreach (Button b in sculptBtns)
        {
            b.gameObject.SetActive(!rendering);
        }

        foreach (Button b in RenderBtns)
        {
            b.gameObject.SetActive(rendering);
        }

        RenderObj.gameObject.SetActive(rendering);
        SetButton.State(renderBtn, rendering, false);
        prepareMats(rendering);

        editing = true;
        editRender();

        if (rendering)
        {
            wasOrtho = cam.orthographic;

            // When transparency is off, RenderCam draws the background canvas and clears with an
            // opaque colour. When it is on, the canvas stays on the main camera and RenderCam
            // clears with alpha 0, so saveRender writes a PNG with a see-through background.
            if (!transparentTog.isOn)
            {
                backgroundCanvas.worldCamera = RenderCam;
                Color col = RenderCam.backgroundColor;
                col.a = 1f;
                RenderCam.backgroundColor = col;
            }
            else
            {
                backgroundCanvas.worldCamera = cam;
                Color col = RenderCam.backgroundColor;
                col.a = 0f;
                RenderCam.backgroundColor = col;
            }

            saveRenderBtn.interactable = false;
            objectsManager.prepareObjectsForRendering();
            RenderImage.color = Color.clear;
            // The handle is kept so that leaving render mode can stop a capture or fade that is
            // still running.
            renderCoroutine = StartCoroutine(renderNow());
        }
        else
        {
            cam.orthographic = wasOrtho;
            backgroundCanvas.worldCamera = cam;
            RenderImage.color = Color.clear;
            if (renderCoroutine != null)
            {
                StopCoroutine(renderCoroutine);
            }
        }
    }

    /// <summary>
    /// Forces a fresh render whatever the value of on: clearing rendering makes render() enter
    /// render mode again and rerun renderNow. The panel state is then flipped again so the editing
    /// panel stays open.
    /// </summary>
    public void setRenderTrans(bool on)
    {
        rendering = false;
        render();
        editing = false;
        editRender();
    }

    private void prepareMats(bool rendering)
    {
        for (int i = 0; i < objectsManager.objects.Count; i++)
        {
            objectsManager.objects[i].mat.SetFloat("_render", (rendering ? 1 : 0));
        }
    }

    /// <summary>
    /// Vertex colours stay visible when on is set, or while the mode is vertex paint.
    /// </summary>
    public void colorsInSculptMode(bool on)
    {
        for (int i = 0; i < objectsManager.objects.Count; i++)
        {
            objectsManager.objects[i].mat.SetFloat("_vertColors", (on || Mode.CurrentMode == Mode.modes.vertexpaint) ? 1 : 0);
        }
    }

    /// <summary>
    /// Copies the main camera's pose and projection so the render matches the current view.
    /// </summary>
    IEnumerator renderNow()
    {
        RenderImage.gameObject.SetActive(false);
        RenderCam.transform.position = cam.transform.position;
        RenderCam.transform.rotation = cam.transform.rotation;
        RenderCam.fieldOfView = cam.fieldOfView;
        RenderCam.orthographicSize = cam.orthographicSize;
        RenderCam.orthographic = cam.orthographic;
        Vector2 res = new Vector2(Screen.width, Screen.height);
        int rtWidth = (int)res.x;
        int rtHeight = (int)res.y;
        if (rt != null)
        {
            rtWidth = rt.width;
            rtHeight = rt.height;
        }

        bool oneOneRatio = false;
        int size = 0;
        int w = 0;
        int h = 0;
        if (oneOneRatio)
        {
            if (res.x > res.y)
            {
                size = (int)res.y;
                h = size;
                w = Mathf.FloorToInt(size / res.y * res.x);
            }
            else
            {
                size = (int)res.x;
                w = size;
                h = Mathf.FloorToInt(size / res.x * res.y);
            }
        }

        // The texture is rebuilt when the screen size no longer matches, such as after rotating
        // from 1080x1920 to 1920x1080.
        if (rt == null || res.x != rtWidth || res.y != rtHeight)
        {
            Destroy(rt);
            Destroy(tex_render);
            rt = new RenderTexture((int)res.x, (int)res.y, 24, RenderTextureFormat.ARGB32);
            if (antiAliasing > 0)
            {
                rt.antiAliasing = antiAliasing;
            }

            if (oneOneRatio)
            {
                tex_render = new Texture2D(size, size, TextureFormat.ARGB32, false);
            }
            else
            {
                tex_render = new Texture2D((int)res.x, (int)res.y, TextureFormat.ARGB32, false);
            }

            Debug.Log("new rt");
        }

        // One frame passes before drawing, and RenderCam renders into rt manually.
        yield return 0;
        RenderCam.targetTexture = rt;
        RenderCam.Render();
        // ReadPixels reads from the active render texture, so rt has to be made active first.
        // Apply then uploads the copied pixels, and clearing the active texture returns rendering
        // to the screen.
        RenderTexture.active = rt;
        if (oneOneRatio)
        {
            if (res.x > res.y)
            {
                int j = Mathf.FloorToInt((w - size) / 2);
                tex_render.ReadPixels(new Rect(j, 0, size, size), 0, 0);
            }
            else
            {
                int j = Mathf.FloorToInt((h - size) / 2);
                tex_render.ReadPixels(new Rect(0, j, size, size), 0, 0);
            }
        }
        else
        {
            tex_render.ReadPixels(new Rect(0, 0, res.x, res.y), 0, 0);
        }

        tex_render.Apply();
        RenderTexture.active = null;
        RenderImage.texture = tex_render;
        yield return 0;
        a_d.showAnAd();
        yield return 0;
        // Switches the main camera to perspective after the capture. Leaving render mode restores
        // wasOrtho.
        cam.orthographic = false;
        RenderImage.gameObject.SetActive(true);
        // The alpha is i/8, which gives 0, 0.125 and so on up to 1 over nine steps of at least
        // 0.01 seconds each.
        int time = 8;
        for (int i = 0; i <= time; i++)
        {
            RenderImage.color = new Color(1, 1, 1, 1 - ((float)(time - i) / time));
            yield return new WaitForSeconds(0.01f);
        }

        yield return 0;
        objectsManager.resetObjects();
        // Saving is allowed only after tex_render holds the finished capture.
        saveRenderBtn.interactable = true;
        RenderCam.targetTexture = null;
        yield return 0;
    }

    /// <summary>
    /// Copying i into u gives each listener its own index. The for-loop variable is shared by all
    /// closures, so without the copy every listener would read 4 and go out of range.
    /// </summary>
    void setUpColorEffectInputs()
    {
        Slider[] sliders = new Slider[4] { hueSlider, satSlider, valueSlider, ContrastSlider };
        for (int i = 0; i < 4; i++)
        {
            int u = i;
            colorEffectInputs[u].onEndEdit.AddListener(delegate (string inStr)
            {
                float value = 0f;
                float.TryParse(colorEffectInputs[u].text, out value);
                // Text that fails to parse becomes 0, and values are clamped to 0..1. For example,
                // "1.7" becomes 1 and "abc" becomes 0.
                value = Mathf.Clamp01(value);
                colorEffectInputs[u].text = value.ToString();
                sliders[u].value = value;
            });
        }
    }

    /// <summary>
    /// Neutral settings: hue 0 and the other three at the midpoint 0.5.
    /// </summary>
    public void resetEffects()
    {
        hueSlider.value = 0f;
        satSlider.value = 0.5f;
        valueSlider.value = 0.5f;
        ContrastSlider.value = 0.5f;
        setHue();
    }

    /// <summary>
    /// These material properties affect only the blit in saveRender, not the preview; the text
    /// fields mirror the sliders.
    /// </summary>
    public void setHue()
    {
        hsvRenderMat.SetFloat("_Hue", hueSlider.value);
        hsvRenderMat.SetFloat("_Saturation", satSlider.value);
        hsvRenderMat.SetFloat("_Brightness", valueSlider.value);
        hsvRenderMat.SetFloat("_Contrast", ContrastSlider.value);
        colorEffectInputs[0].text = hueSlider.value.ToString();
        colorEffectInputs[1].text = satSlider.value.ToString();
        colorEffectInputs[2].text = valueSlider.value.ToString();
        colorEffectInputs[3].text = ContrastSlider.value.ToString();
    }

    public void setWireFrame()
    {
        isWireFrame = wireframToggle.isOn;
        foreach (ObjectsManager.Objects obj in objectsManager.objects)
        {
            wireframe wf = obj.go.GetComponent<wireframe>();
            if (wf)
            {
                wf.enabled = isWireFrame;
            }
        }
    }

    /// <summary>
    /// The index selects the gesture QuickNavUpdate runs: 0 pans, 1 orbits and 2 dollies. It must
    /// also be a valid index into quickNavButtons.
    /// </summary>
    public void QuickNav(int index)
    {
        quickNavOn = true;
        QuickNavIndex = index;
        Sculpter.setQuickToolDisplay(true, quickNavButtons[index]);
    }

    public void QuickNavOff()
    {
        quickNavOn = false;
        QuickNavIndex = -1;
        Sculpter.setQuickToolDisplay(false, null);
    }

    void Update()
    {
        QuickNavUpdate();
        if (autoRotate)
        {
            transform.parent.Rotate(0, rotSpeed * Time.deltaTime, 0);
        }
    }

    /// <summary>
    /// Acts only while exactly two fingers are down, and in that case index is 1, the second touch.
    /// </summary>
    private void QuickNavUpdate()
    {
        int index = Input.touchCount - 1;
        if (!quickNavOn || Input.touchCount != 2)
        {
            return;
        }

        if (QuickNavIndex == 0)
        {
            // The screen delta is scaled, turned into camera space and negated, then passed to the
            // pivot's addVector.
            Vector2 deltaPos = Input.GetTouch(index).deltaPosition * Time.deltaTime * 0.5f;
            Vector3 v = transform.rotation * -deltaPos;
            transform.parent.transform.addVector(v);
        }
        else if (QuickNavIndex == 1)
        {
            Vector3 deltaPos = Input.GetTouch(index).deltaPosition;
            // Swapping the axes makes a horizontal drag yaw around y and a vertical drag pitch
            // around x.
            deltaPos = new Vector3(-deltaPos.y, deltaPos.x, 0);
            transform.parent.Rotate(deltaPos * Time.deltaTime * rotSpeed);
        }
        else if (QuickNavIndex == 2)
        {
            // A horizontal drag moves the camera along its local z toward or away from the pivot.
            float deltaPos = Input.GetTouch(index).deltaPosition.x * Time.deltaTime * 0.5f;
            transform.addVector(new Vector3(0, 0, deltaPos));
        }
    }

    /// <summary>
    /// Flips the flag; Start calls this once, so the lock begins switched on.
    /// </summary>
    public void lockRotation()
    {
        lockRotationOn = !lockRotationOn;
        SetButton.State(lockRotationBtn, lockRotationOn, false);
    }

    /// <summary>
    /// Rescales the gizmos before each frame this camera draws.
    /// </summary>
    void OnPreRender()
    {
        if (GizmosManager.isGizmos)
        {
            GizmosManager.scaleGizmos();
        }
    }

    void OnPostRender()
    {
    }

    void setUpTransformInput()
    {
        foreach (InputField input in positionInput)
        {
            input.onEndEdit.AddListener(delegate (string val)
            {
                updatePos();
            });
        }

        foreach (InputField input in rotationInput)
        {
            input.onEndEdit.AddListener(delegate (string val)
            {
                updateRotation();
            });
        }
    }

    /// <summary>
    /// Shows the pivot's transform, not the camera's own.
    /// </summary>
    public void updateTransformInput()
    {
        Vector3 position = transform.parent.transform.position;
        Vector3 eulerAngles = transform.parent.transform.eulerAngles;
        positionInput[0].text = position.x.ToString();
        positionInput[1].text = position.y.ToString();
        positionInput[2].text = position.z.ToString();
        rotationInput[0].text = eulerAngles.x.ToString();
        rotationInput[1].text = eulerAngles.y.ToString();
        rotationInput[2].text = eulerAngles.z.ToString();
    }

    /// <summary>
    /// TryParse leaves 0 in any field it cannot parse, so bad text moves that axis to 0.
    /// </summary>
    public void updatePos()
    {
        Vector3 position = Vector3.zero;
        float.TryParse(positionInput[0].text, out position.x);
        float.TryParse(positionInput[1].text, out position.y);
        float.TryParse(positionInput[2].text, out position.z);
        transform.parent.transform.position = position;
    }

    public void updateRotation()
    {
        Vector3 eulerAngles = Vector3.zero;
        float.TryParse(rotationInput[0].text, out eulerAngles.x);
        float.TryParse(rotationInput[1].text, out eulerAngles.y);
        float.TryParse(rotationInput[2].text, out eulerAngles.z);
        transform.parent.transform.eulerAngles = eulerAngles;
    }

    public static void CamRender()
    {
        camRender = true;
    }

    /// <summary>
    /// Toggles the menu regardless of show.
    /// </summary>
    public void showCamMenu(bool show)
    {
        bool actv = camMenu.activeInHierarchy;
        camMenu.SetActive(!actv);
    }

    public void setFieldOfView(float value)
    {
        cam.fieldOfView = value;
    }

    /// <summary>
    /// Dropdown value 1 means orthographic, and any other value means perspective; the
    /// field-of-view slider is hidden while orthographic.
    /// </summary>
    public void setCamMode()
    {
        int camMode = projectionDropDown.value;
        bool orthographic = camMode == 1;
        FieldOfViewSlider.gameObject.SetActive(!orthographic);
        cam.orthographic = orthographic;
        renderTime = 2;
    }

    /// <summary>
    /// Needs two touches. Each finger's previous position is its current position minus its delta.
    /// For example, if the fingers move from 300 px to 200 px apart, dif is 100 and the camera
    /// moves -100*0.1*deltaTime along z, away from the pivot.
    /// </summary>
    void zoom()
    {
        Touch t1 = Input.GetTouch(0);
        Touch t2 = Input.GetTouch(1);
        Vector2 t1b = t1.position - t1.deltaPosition;
        Vector2 t2b = t2.position - t2.deltaPosition;
        float old = (t1b - t2b).magnitude;
        float cur = (t1.position - t2.position).magnitude;
        float dif = old - cur;
        transform.addVector(new Vector3(0, 0, -dif * perspectiveZoomSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Both alerts can appear together before the method returns.
    /// </summary>
    public void UploadRender()
    {
        if (!user.currentUser.connected)
        {
            popMessage.show("you need to Login before uploading. (Preferences)", popMessage.type.alert);
        }

        if (Save_Load.currentProject == string.Empty)
        {
            popMessage.show("You have to save this project before uploading.", popMessage.type.alert);
        }

        if (!user.currentUser.connected || Save_Load.currentProject == string.Empty)
        {
            return;
        }

        StartCoroutine(uploadRender());
    }

    /// <summary>
    /// Steps the webData enumerators by hand, one frame per MoveNext; any wait objects they yield
    /// are not waited on. If the connection fails, nothing has been saved yet, so only the waiting
    /// screen is closed.
    /// </summary>
    private IEnumerator uploadRender()
    {
        user.waitingScreen(true);
        IEnumerator e = webData.checkConnection();
        while (e.MoveNext())
        {
            yield return 0;
        }

        if (webData.timeOut)
        {
            popMessage.show("connection-timeout", popMessage.type.alert);
            user.waitingScreen(false);
            yield break;
        }

        if (!webData.conn)
        {
            user.waitingScreen(false);
            yield break;
        }

        e = webData.getRandKey();
        while (e.MoveNext())
        {
            yield return 0;
        }

        if (!webData.gotRandKey)
        {
            Debug.Log("failed to get rand_key");
            user.waitingScreen(false);
            deleteTempRend();
            yield break;
        }

        user.info i = user.currentUser;
        string website = webData.website;
        string username = i.username;
        string password = i.password;
        string projectName = Save_Load.currentProject;
        string uploadURL = website + "/sculpt+/gallery/upload.php?username=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password) + "&projectname=" + Uri.EscapeDataString(projectName);
        // The URL is encoded with the user's key, and the result is used as the address for the
        // post.
        string data = webData.encData(uploadURL, user.currentUser.key);
        yield return 0;
        // Waiting for saveRender ensures currentTempRenderPath points at the new file before it is
        // read.
        yield return StartCoroutine(saveRender(true, false));
        string filePath = Cam.currentTempRenderPath;
        yield return 0;
        WWW localFile = new WWW("file:///" + filePath);
        yield return localFile;
        if (localFile.error == null)
        {
            Debug.Log("Loaded file successfully");
        }
        else
        {
            Debug.Log("Open file error");
            localFile.Dispose();
            user.waitingScreen(false);
            deleteTempRend();
            new Message("Upload failed", "Failed to uploaded Current Render to the gallery. please try again later.", Message.type.ok, "Ok", string.Empty, Message.icon.error, null, null);
            yield break;
        }

        WWWForm postForm = new WWWForm();
        // Sends the temp render as the multipart field uploaded_file, named after its local path.
        postForm.AddBinaryData("uploaded_file", localFile.bytes, filePath, "text/plain");
        localFile.Dispose();
        WWW upload = new WWW(data, postForm);
        yield return upload;
        if (upload.error == null)
        {
            Message m2 = new Message("Upload sccess", "Current Render has been uploaded to the gallery!\n", Message.type.ok, "Ok", string.Empty, Message.icon.success, null, null);
            m2.hasLink = true;
            m2.link = webData.website + "/sculpt+/gallery/?search=" + Uri.EscapeDataString(user.currentUser.username);
            m2.linkText = "View your Uploads";
        }
        else
        {
            new Message("Upload failed", "Failed to uploaded Current Render to the gallery. please try again later.", Message.type.ok, "Ok", string.Empty, Message.icon.error, null, null);
        }

        deleteTempRend();
        user.waitingScreen(false);
        Debug.Log(upload.text);
        upload.Dispose();
    }

    /// <summary>
    /// Truncates the file to empty before deleting it. File.Exists returns false for a null path,
    /// so this does nothing before any temp save.
    /// </summary>
    public void deleteTempRend()
    {
        if (File.Exists(currentTempRenderPath))
        {
            File.Create(currentTempRenderPath).Dispose();
            File.Delete(currentTempRenderPath);
            if (!File.Exists(currentTempRenderPath))
            {
                Debug.Log("temp has been deleted");
            }
        }
    }

    public void saveRenderNow()
    {
        StartCoroutine(saveRender(false, Preferences.renderWatermark));
    }
    public void shareRenderNow()
    {
        sharing = true;
        StartCoroutine(saveRender(true, Preferences.renderWatermark));
    }

    /// <summary>
    /// Does nothing outside render mode. Waits 0.3 seconds after showing the waiting screen, and
    /// the render counter comes from PlayerPrefs, starting at 1.
    /// </summary>
    public IEnumerator saveRender(bool temp_ = false, bool waterMark = true)
    {
        if (!rendering)
        {
            yield break;
        }

        user.waitingScreen(true, true);
        yield return new WaitForSeconds(0.3f);
        int id = PlayerPrefs.GetInt("renderId", 1);
        string path = string.Empty;
        if (temp_)
        {
            path = Application.persistentDataPath + "/";
        }
        else
        {
            path = Preferences.rendersPath;
        }

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        RenderTexture.active = null;
        // Works on a copy of tex_render, blitted through hsvRenderMat into rt and read back. The
        // colour effects therefore reach only the saved file, and repeated saves never stack them.
        Texture2D tex_ = new Texture2D(tex_render.width, tex_render.height, tex_render.format, false);
        tex_.SetPixels(tex_render.GetPixels());
        tex_.Apply();
        Graphics.Blit(tex_, rt, hsvRenderMat);
        RenderTexture.active = rt;
        tex_.ReadPixels(new Rect(0f, 0f, tex_.width, tex_.height), 0, 0);
        tex_.Apply();
        // Transparent renders are never watermarked.
        if (waterMark && !transparentTog.isOn)
        {
            AddLogo(tex_);
        }

        byte[] b = (transparentTog.isOn ? tex_.EncodeToPNG() : tex_.EncodeToJPG());
        Destroy(tex_);
        string currentProject = Save_Load.getProjectName(Save_Load.currentProject);
        string projectName = ((Save_Load.currentProject == string.Empty) ? "untitled_" : (currentProject + "_"));
        // The name is the project name or "untitled", then "_", an optional "temp_", "Render_", a
        // five-digit id and the extension; for example, untitled_Render_00001.jpg.
        path += projectName + (temp_ ? "temp_" : string.Empty) + "Render_";
        string extension = (transparentTog.isOn ? ".png" : ".jpg");
        string id_ = id.ToString("00000");
        string p;
        if (!temp_)
        {
            p = path + id_ + extension;
            // The id increases until the name is free, and the next save starts one past the id
            // used.
            while (File.Exists(p))
            {
                id++;
                id_ = id.ToString("00000");
                p = path + id_ + extension;
            }
        }
        else
        {
            // Temp files carry no id, so each temp save overwrites the one before.
            p = path + extension;
        }

        File.Create(p).Dispose();
        File.WriteAllBytes(p, b);
        if (temp_)
        {
            currentTempRenderPath = p;
        }

        if (!temp_)
        {
            PlayerPrefs.SetInt("renderId", id + 1);
        }

        user.waitingScreen(false, true);
        yield return 0;
        if (temp_ && sharing)
        {
            try
            {
                Native.dis.shareFile(Cam.currentTempRenderPath, "My creation", "Made using Sculpt+");
            }
            catch (Exception e)
            {
                new Message("sharing", e.Message + "\n" + e.Message, Message.type.ok, "yes", "no", Message.icon.none, null, null, "cancel");
            }

            sharing = false;
        }

        yield return 0;
        popMessage.show("Render has been saved");
    }

    /// <summary>
    /// Blends a logo into the bottom-right corner; Texture2D's pixel origin is at the bottom left.
    /// The logo is sized from its own dimensions divided by 2.5 and then scaled by the image's
    /// width over 720 in portrait or its height over 1280 otherwise.
    /// </summary>
    public void AddLogo(Texture2D render, bool useratio = true)
    {
        Vector2 logoSize = new Vector2(logo.width / 2.5f, logo.height / 2.5f);
        if (render.width < render.height)
        {
            logoSize *= render.width / 720f;
        }
        else
        {
            logoSize *= render.height / 1280f;
        }

        float m = ((render.width < render.height) ? ((float)render.width) : ((float)render.height));
        float n = ((render.width < render.height) ? 720 : 1280);
        int xs = 0;
        // Ratio cancels out, so the margin is 25*m/n. For a 1080x1920 image and a 500x200 logo,
        // the logo becomes 300x120 and the margin is 37. That gives x from 743 to 1042 and y from
        // 0 to 119.
        int ws = Mathf.FloorToInt(25f * ((useratio ? Ratio : 1f) * (m / (useratio ? Ratio : 1f) / n)));
        int xe = render.width - (int)logoSize.x - ws;
        int xn = render.width - ws;
        int ys = 0;
        int ye = (int)logoSize.y + 0;
        float lr = logo.width / logoSize.x;
        float l2r = logo.height / logoSize.y;
        for (int x = xe; x < xn; x++)
        {
            for (int y = ys; y < ye; y++)
            {
                Color c = render.GetPixel(x, y);
                // Nearest-neighbour sampling: lr maps each output pixel back to a logo pixel, so
                // in the example 299 maps to 498.
                Color lp = logo.GetPixel(Mathf.FloorToInt((x - xe) * lr), Mathf.FloorToInt(y * l2r));
                // Halving the alpha caps the logo at 50% coverage, and the result is always fully
                // opaque.
                lp.a /= 2f;
                Color result = new Color(1f, 1f, 1f, 1f);
                result.r = lp.r * lp.a + c.r * (1f - lp.a);
                result.g = lp.g * lp.a + c.g * (1f - lp.a);
                result.b = lp.b * lp.a + c.b * (1f - lp.a);
                render.SetPixel(x, y, result);
            }
        }

        render.Apply();
    }

    /// <summary>
    /// Flips between the operations panel and the editing panel, showing exactly one of them.
    /// </summary>
    public void editRender()
    {
        editing = !editing;
        opsPanel.SetActive(!editing);
        editingPanel.SetActive(editing);
    }

    public void ShowObjectBounds(bool ison)
    {
        boxBoundsObj.SetActive(ison);
    }

    /// <summary>
    /// The ground is updated only when the plane is switched on, and the static flag lets other
    /// code see its state.
    /// </summary>
    public void ShowBoundsPlane(bool ison)
    {
        planeBoundsIsOn = ison;
        if (planeBoundsIsOn)
        {
            objectsManager.updateGround(true);
        }

        boundsPlaneObj.SetActive(ison);
    }

    void LoadSettings()
    {
    }
}
