/*
 * Scene Main as its scene file would hold it: one object per script, created in the order their
 * Start methods need (a script's Start reads what earlier ones set up, Manager comes last), the UI
 * they use under the canvas, the templates they copy, the prefabs they load, and the inspector
 * values that matter. Blank fields are filled by SceneKit.Fill.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Build lays out the whole scene in one pass. The helpers above it read the static canvas, so they
/// only work once Build has set it.
/// </summary>
public static class MainScene
{
    static Transform canvas;

    /// <summary>
    /// A root object named after the type that carries only that script, as Script&lt;Inputs&gt;()
    /// makes "Inputs".
    /// </summary>
    static T Script<T>() where T : Component
    {
        return Node(typeof(T).Name, null).AddComponent<T>();
    }

    /// <summary>The panel under the canvas where a script's blank UI fields go.</summary>
    static Transform Holder(Component script)
    {
        // Transform.Find with a plain name looks only among direct children. A second call for the
        // same script type finds the panel the first call made, so controls added in several
        // places end up together.
        Transform t = canvas.Find(script.GetType().Name);
        return t != null ? t : UI(script.GetType().Name, canvas).transform;
    }

    static T Filled<T>(T script, params string[] skip) where T : Component
    {
        // Otherwise the fields go to the canvas panel named after the type, so a Mirror fills into
        // "Mirror". The skip names are passed on to Fill unchanged.
        return Fill(script, script is Graphic || script.transform is RectTransform ? script.transform : Holder(script), skip);
    }

    /// <summary>A list row template: child i holds the components named for it.</summary>
    static GameObject Row(string name, Transform parent, params System.Type[][] children)
    {
        // Children are named child0, child1 and so on in argument order. Row("file", ...,
        // Of(typeof(Text)), Of(typeof(Image))) gives child0 with a Text and child1 with an Image.
        GameObject row = UI(name, parent, typeof(Image), typeof(Button));
        for (int i = 0; i < children.Length; i++) UI("child" + i, row.transform, children[i]);
        return row;
    }

    /// <summary>
    /// Bundles one child's types into a single array, so Row's params can take one array per child.
    /// </summary>
    static System.Type[] Of(params System.Type[] types) { return types; }

    /// <summary>Moves UI objects into the panel that shows them.</summary>
    static void Into(GameObject panel, params Component[] parts)
    {
        // worldPositionStays false keeps each part's local position and size rather than its
        // placement in the world.
        foreach (Component part in parts) part.transform.SetParent(panel.transform, false);
    }

    /// <summary>A fold section of MeshManager and RenderEditing: child 0 a button whose child 1 is the icon.</summary>
    static void Subs(Transform holder, params string[] names)
    {
        foreach (string name in names)
        {
            GameObject sub = UI("Sub" + name, holder);
            // 600 by 300 is the unfolded size; MeshManager and RenderEditing get 600 by 60 as
            // their folded size.
            sub.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 300);
            Button b = (Button)Control(typeof(Button), name, sub.transform);
            UI("icon", b.transform, typeof(Image));
        }
    }

    public static void Build()
    {
        // Set first, because Holder, Filled and Subs all read it.
        canvas = Scenes.Canvas().transform;
        // Panels that hide on an outside tap (events) read Inputs' tap timer in LateUpdate before Inputs
        // resets it for the new tap: in the script order their components come before Inputs.
        GameObject quickGuide = UI("quickGuide", UI("Manager", canvas).transform, typeof(Image), typeof(events));
        GameObject prefsMenu = UI("PrefsMenu", UI("Preferences", canvas).transform, typeof(events));
        // A separate root canvas handed to cam.backgroundCanvas; its RawImage goes to the
        // preferences.
        GameObject background = Node("Background", null, typeof(RectTransform), typeof(Canvas));
        RawImage backgroundImage = UI("backgroundImage", background.transform, typeof(RawImage)).GetComponent<RawImage>();

        // Cameras: the main camera orbits the pivot that ObjectsManager calls camAxes.
        GameObject camAxes = Node("camAxes", null);
        GameObject mainObject = Node("Main Camera", camAxes.transform, typeof(Camera));
        // The MainCamera tag is what Camera.main looks up.
        mainObject.tag = "MainCamera";
        // The camera sits 10 units behind the pivot, so turning camAxes swings it round at that
        // distance.
        mainObject.transform.localPosition = new Vector3(0, 0, -10);
        Camera mainCam = mainObject.GetComponent<Camera>();
        Camera renderCam = Node("RenderCam", camAxes.transform, typeof(Camera)).GetComponent<Camera>();
        // Both are disabled, so they draw nothing on their own. renderCam goes to Cam and
        // GifRecorder, meshCam to MeshManager.
        renderCam.enabled = false;
        Camera meshCam = Node("MeshRenderCam", null, typeof(Camera)).GetComponent<Camera>();
        meshCam.enabled = false;
        // ground goes to ObjectsManager; grid starts inactive and goes to Manager.
        GameObject ground = Node("ground", null, typeof(MeshRenderer));
        GameObject grid = Node("grid", null, typeof(MeshRenderer));
        grid.SetActive(false);

        MyPrefabs myPrefabs = Script<MyPrefabs>();
        myPrefabs.Canvas = canvas.gameObject;
        myPrefabs.CanvasScaler = canvas.GetComponent<CanvasScaler>();
        popMessage pop = Script<popMessage>();
        pop.Canvas = canvas.gameObject;
        // This prefab is built and registered here, before any later script is created. The
        // Message and ColorPicker prefabs are only registered at the end of Build.
        pop.popMessagePrefab = PopMessagePrefab();
        References references = Script<References>();
        webData web = Script<webData>();
        user account = Script<user>();
        a_d ads = Script<a_d>();
        Preferences preferences = Script<Preferences>();
        Inputs inputs = Script<Inputs>();
        Script<Native>();
        // Added to the camera's own object, so their transform is the camera's.
        Cam cam = mainObject.AddComponent<Cam>();
        Navigation navigation = mainObject.AddComponent<Navigation>();
        MatSelection matSelection = Script<MatSelection>();
        brushSelection brushes = Script<brushSelection>();
        Sculpter sculpter = Script<Sculpter>();
        // Shares Sculpter's object.
        sculptToolsSelection tools = sculpter.gameObject.AddComponent<sculptToolsSelection>();
        GameObject bezierPanel = UI("Falloff", canvas);
        // The curve editor sits in its own "Falloff" panel on the canvas, which is hidden once its
        // points are placed.
        Bezier bezier = UI("Bezier", bezierPanel.transform, typeof(UILineRenderer), typeof(Bezier)).GetComponent<Bezier>();
        GizmosManager gizmos = Script<GizmosManager>();
        Mirror mirror = Script<Mirror>();
        PrimitiveManager primitives = Script<PrimitiveManager>();
        MeshManager meshManager = Script<MeshManager>();
        ObjectsManager objects = Script<ObjectsManager>();
        Mode mode = UI("Mode", canvas, typeof(Image), typeof(Button), typeof(Mode)).GetComponent<Mode>();
        ColorPicker colorPicker = Script<ColorPicker>();
        Save_Load saveLoad = Script<Save_Load>();
        FileManager files = UI("FileManager", canvas, typeof(Image), typeof(FileManager)).GetComponent<FileManager>();
        VersionCheck version = Script<VersionCheck>();
        LoadWork community = UI("Community", canvas, typeof(Image), typeof(LoadWork)).GetComponent<LoadWork>();
        RenderImagesManager uploads = Script<RenderImagesManager>();
        GifRecorder gif = Script<GifRecorder>();
        BoundBox bound = UI("BoundBox", canvas, typeof(UILineRenderer), typeof(BoundBox)).GetComponent<BoundBox>();
        SystemStatus status = Add<SystemStatus>("StatusBar", canvas);
        ImageViewer viewer = UI("ImageViewer", canvas, typeof(Image), typeof(ImageViewer)).GetComponent<ImageViewer>();
        RenderEditing renderEditing = Add<RenderEditing>("RenderEditing", canvas);
        Debugger debugger = Add<Debugger>("Debugger", canvas);
        // The last of the scripts; IAPmanager shares its object.
        Manager manager = Script<Manager>();
        IAPmanager iap = manager.gameObject.AddComponent<IAPmanager>();

        // The object colour and the other colour pickers, each a button.
        GetColorPicker objectColor = (GetColorPicker)Control(typeof(GetColorPicker), "objectColor", Holder(colorPicker));
        objectColor.title = "Object color";
        // Both handlers go on one picker, colorPicker's first. The same picker is then shared by
        // four scripts.
        objectColor.Onchange.AddPersistentCall(colorPicker, "updateColor");
        objectColor.Onchange.AddPersistentCall(objects, "updateMatColor");
        colorPicker.GetColorPicker = objectColor;
        objects.colorPicker = manager.colorPicker = saveLoad.ColorPicker = objectColor;
        sculpter.paintColor = (GetColorPicker)Control(typeof(GetColorPicker), "paintColor", Holder(sculpter));
        // Both the starting colour and the current colour are red.
        sculpter.paintColor.startingColor = sculpter.paintColor.Color = Color.red;
        preferences.backgroundColorPicker = (GetColorPicker)Control(typeof(GetColorPicker), "backgroundColor", prefsMenu.transform);
        preferences.brushColorPicker = (GetColorPicker)Control(typeof(GetColorPicker), "brushColor", prefsMenu.transform);

        // References: six planes, two a side, and their image slots.
        references.referencePlanes = new GameObject[6];
        // Indices pair up by axis: 0 and 1 on ±z, 2 and 3 on ±x, 4 and 5 on ±y, each 20 units from
        // the origin. Plane 2 stands at (20, 0, 0).
        Vector3[] refPositions = { new Vector3(0, 0, 20), new Vector3(0, 0, -20), new Vector3(20, 0, 0), new Vector3(-20, 0, 0), new Vector3(0, 20, 0), new Vector3(0, -20, 0) };
        GameObject refsHolder = Node("ReferencesHolder", null);
        for (int i = 0; i < 6; i++)
        {
            references.referencePlanes[i] = Node("reference" + i, refsHolder.transform, typeof(MeshRenderer));
            references.referencePlanes[i].transform.position = refPositions[i];
        }
        references.ReferencesHolder = refsHolder;
        // One texture slot for each of the six planes.
        references.references = new Texture2D[6];
        references.refMat = new Material(Shader.Find("Reference"));
        references.refsMenu = UI("refsMenu", Holder(references));
        Transform refsUI = references.refsMenu.transform;
        references.refDisplay = UI("refDisplay", refsUI, typeof(RawImage), typeof(Button)).GetComponent<Button>();
        references.refDisplay2 = UI("refDisplay2", refsUI, typeof(RawImage), typeof(Button)).GetComponent<Button>();
        // Fill returns the script, so the selection dropdown it just filled gets its three options
        // in the same statement.
        Options(Fill(references, refsUI).selection, "Front", "Side", "Top");
        Options(references.renderMode, "Back", "Front");
        references.enableTog.Onchange.AddPersistentCall(references, "enableRefTog");
        references.enableTog2.Onchange.AddPersistentCall(references, "enableRefTog2");
        // 0 and 1 pick the first or the second display's image.
        references.removeBtn.onClick.AddPersistentCall(references, "remove", 0);
        references.removeBtn2.onClick.AddPersistentCall(references, "remove", 1);
        Toggle refsOn = (Toggle)Control(typeof(Toggle), "refsOn", refsUI);
        // References start switched off, at full opacity.
        refsOn.isOn = false;
        refsOn.onValueChanged.AddPersistentCall(references, "setRefOn");
        Slider opacity = (Slider)Control(typeof(Slider), "opacity", refsUI);
        opacity.value = 1;
        opacity.onValueChanged.AddPersistentCall(references, "chnageOpacity");

        // Account: the login/sign-up panel holds the sign-up form as child 1 and the login form as child 2.
        Transform accountUI = Holder(account);
        // Child 0 holds the tabs, whose two images go into signuploginImgs, signup first.
        account.loginsigneupPanel = Panel("loginsigneupPanel", accountUI, "tabs", "signup", "login");
        Transform signup = account.loginsigneupPanel.transform.GetChild(1);
        Transform login = account.loginsigneupPanel.transform.GetChild(2);
        // Both forms have a field named "username"; their different parents keep them apart.
        account.username_signupfield = (InputField)Control(typeof(InputField), "username", signup);
        account.email_signupfield = (InputField)Control(typeof(InputField), "email", signup);
        account.username_loginfield = (InputField)Control(typeof(InputField), "username", login);
        account.password_loginfield = (InputField)Control(typeof(InputField), "password", login);
        // One Toggle serves both the account and the preferences.
        account.stayLoggedIn = preferences.stayLoggedIn = (Toggle)Control(typeof(Toggle), "stayLoggedIn", login);
        account.signuploginImgs = new[] { Add<Image>("signupTab", account.loginsigneupPanel.transform.GetChild(0)), Add<Image>("loginTab", account.loginsigneupPanel.transform.GetChild(0)) };
        // The waiting screen sits on the canvas itself, not in the account's panel.
        account.waitingscrren = UI("waitingscrren", canvas, typeof(Image));
        // The account button and state sit in the preferences, with the texts of the logged-out state.
        Button signuplogin = (Button)Control(typeof(Button), "signuploginBtn", prefsMenu.transform);
        signuplogin.GetComponentInChildren<Text>().text = "Signup/Login";
        signuplogin.onClick.AddPersistentCall(account, "loginOrsignup", 0);
        account.signuploginBtn = signuplogin.gameObject;
        account.logState = Add<Text>("logState", prefsMenu.transform);
        account.logState.text = "Not Logged In";
        // AccountPanel, editPasswordPanel and their fields are not set in this method. Filled
        // gives them, so the Into and Hide calls must come after it.
        Filled(account);
        Filled(web);
        Into(account.AccountPanel, account.username_a);
        Into(account.editPasswordPanel, account.password_ep, account.newpassword_ep, account.repassword_ep);
        Hide(account.loginsigneupPanel, account.waitingscrren, account.AccountPanel, account.editPasswordPanel);

        // Filled returns the script, so the ads' waiting screen is switched off in the same
        // statement.
        Filled(ads).waitAdScreen.SetActive(false);

        // Preferences.
        preferences.brushTracksHolder = UI("brushTracks", canvas);
        // Set before Filled(sculpter), so Fill leaves these fields as they are.
        sculpter.brushTracks = new GameObject[2];
        for (int i = 0; i < 2; i++) sculpter.brushTracks[i] = UI("brushTrack" + i, preferences.brushTracksHolder.transform, typeof(Shape));
        sculpter.previewBrushTrack = UI("previewBrushTrack", preferences.brushTracksHolder.transform, typeof(Shape));
        UI("alpha", sculpter.previewBrushTrack.transform, typeof(RawImage));
        preferences.backgroundImage = backgroundImage;
        // Two background slots.
        preferences.backgrounds = new[] { Blank, Blank };
        preferences.PrefsMenu = prefsMenu;
        // Fill, not Filled: the blank fields go straight into PrefsMenu rather than the
        // "Preferences" panel above it.
        Fill(preferences, prefsMenu.transform);
        Into(preferences.customBackPanel, preferences.backgroundPathText);
        // Options are added in order, so dropdown value 0 is the first name. For adsDrop, 0 keeps
        // the ads and 2 disables them.
        Options(preferences.orientation, "Portrait", "Landscape left", "Landscape right");
        Options(preferences.background, "Gradient", "Dark gradient", "Color", "Custom");
        Options(preferences.adsDrop, "Keep ads", "Reduce ads", "Disable ads");
        preferences.adsDrop.onValueChanged.AddPersistentCall(preferences, "Ads");
        Hide(preferences.PrefsMenu, preferences.customBackPanel);

        // Inputs: the toggles whose handlers run once at start (back-face culling).
        myToggle culling = (myToggle)Control(typeof(myToggle), "backFaceCulling", Holder(sculpter));
        culling.Onchange.AddPersistentCall(sculpter, "setBackfaceCulling");
        // The same toggle object goes into Inputs' list and calls setBackfaceCulling.
        inputs.mytoggles.Add(culling);

        // Camera: preset views, speeds, transform fields, render and colour effects.
        cam.cam = mainCam;
        // One camera for Cam and GifRecorder. Likewise, mainCam and camAxes below are each shared
        // by two scripts.
        cam.RenderCam = gif.renderCamera = renderCam;
        gif.mainCamera = meshManager.camera = mainCam;
        gif.axes = objects.camAxes = camAxes;
        // Six preset views in index order: identity, 180° about y, -90° and 90° about y, then 90°
        // and -90° about x.
        cam.rotations = new[] { Vector3.zero, new Vector3(0, 180, 0), new Vector3(0, -90, 0), new Vector3(0, 90, 0), new Vector3(90, 0, 0), new Vector3(-90, 0, 0) };
        cam.zoomSpeed = 10;
        cam.rotSpeed = navigation.rotSpeed = 10;
        cam.lockRotationOn = true; // Start flips it: the app starts with rotation unlocked
        // Layers 10 and 11: 1024 + 2048 = 3072, the same mask PrimitiveManager gets. Sculpter gets
        // layer 10 alone.
        cam.layermask = (1 << 10) | (1 << 11);
        cam.backgroundCanvas = background.GetComponent<Canvas>();
        // The render shows in RenderObj (render mode); the colour effects and the edit sections in editingPanel.
        Transform camUI = Holder(cam);
        cam.RenderObj = UI("RenderObj", camUI);
        cam.editingPanel = UI("editingPanel", camUI);
        // Controls returns the fields or buttons in name order, so index 0 is X here.
        cam.positionInput = Controls<InputField>(camUI, "camPosX", "camPosY", "camPosZ");
        cam.rotationInput = Controls<InputField>(camUI, "camRotX", "camRotY", "camRotZ");
        cam.colorEffectInputs = Controls<InputField>(cam.editingPanel.transform, "hue", "saturation", "value", "contrast");
        cam.RenderBtns = Controls<Button>(camUI, "saveRenderBtn", "shareRenderBtn", "uploadRenderBtn", "editRenderBtn");
        string[] renderCalls = { "saveRenderNow", "shareRenderNow", "UploadRender", "editRender" };
        // Button i calls renderCalls[i], so the button names and the call names must stay in step.
        for (int i = 0; i < 4; i++) cam.RenderBtns[i].onClick.AddPersistentCall(cam, renderCalls[i]);
        // The same Button as RenderBtns[0].
        cam.saveRenderBtn = cam.RenderBtns[0];
        cam.quickNavButtons = Controls<Button>(camUI, "quickMove", "quickRotate", "quickZoom");
        for (int i = 0; i < 3; i++) // held down, a second finger moves, rotates or zooms the view
        {
            // The index i tells QuickNav which button is held. PointerUp calls QuickNavOff with no
            // argument.
            Bind(cam.quickNavButtons[i].gameObject, EventTriggerType.PointerDown, cam, "QuickNav", i);
            Bind(cam.quickNavButtons[i].gameObject, EventTriggerType.PointerUp, cam, "QuickNavOff");
        }
        cam.RenderImage = UI("RenderImage", cam.RenderObj.transform, typeof(RawImage), typeof(ViewThis)).GetComponent<RawImage>();
        Filled(cam);
        // The sliders and the toggle come from Filled, which is why this Into follows it.
        Into(cam.editingPanel, cam.hueSlider, cam.satSlider, cam.valueSlider, cam.ContrastSlider, cam.transparentTog);
        cam.renderBtn.onClick.AddPersistentCall(cam, "render");
        cam.lockRotationBtn.onClick.AddPersistentCall(cam, "lockRotation");
        cam.hueSlider.value = 0;
        // Hue starts at 0 and the other three at 0.5. All four sliders call the same setHue.
        cam.satSlider.value = cam.valueSlider.value = cam.ContrastSlider.value = 0.5f;
        foreach (Slider effect in new[] { cam.hueSlider, cam.satSlider, cam.valueSlider, cam.ContrastSlider }) effect.onValueChanged.AddPersistentCall(cam, "setHue");
        // Field of view ranges from 20 to 120 and starts at 60.
        cam.FieldOfViewSlider.min = 20;
        cam.FieldOfViewSlider.max = 120;
        cam.FieldOfViewSlider.value = 60;
        cam.FieldOfViewSlider.Onchange.AddPersistentCall(cam, "setFieldOfView");
        // Value 0 is perspective, 1 orthographic.
        Options(cam.projectionDropDown, "Perspective", "Orthographic");
        cam.projectionDropDown.onValueChanged.AddPersistentCall(cam, "setCamMode");
        cam.autoRotateToggle.isOn = false;
        cam.autoRotateToggle.onValueChanged.AddPersistentCall(cam, "AutoRotate");
        cam.wireframToggle.isOn = false;
        cam.wireframToggle.onValueChanged.AddPersistentCall(cam, "setWireFrame");
        cam.transparentTog.Onchange.AddPersistentCall(cam, "setRenderTrans");
        Hide(cam.boxBoundsObj, cam.boundsPlaneObj);
        Filled(navigation);

        // Matcaps: the menu holds the list (the panel template, child 0 a button showing the matcap, then the
        // custom matcaps' heading) and the flat shading toggle.
        matSelection.matsMenu = UI("matsMenu", Holder(matSelection));
        matSelection.container = UI("container", UI("matcaps", matSelection.matsMenu.transform).transform);
        // Made in the empty container first, so GetChild(0) on the next line is this template and
        // customBtn becomes child 1.
        UI("matcap", matSelection.container.transform).AddComponent<Image>();
        UI("image", matSelection.container.transform.GetChild(0), typeof(RawImage), typeof(Button));
        matSelection.customBtn = UI("customBtn", matSelection.container.transform);
        Filled(matSelection);
        Into(matSelection.matsMenu, matSelection.flatShadedToggle);
        // This toggle also goes to ObjectsManager as its flatShadedToggle.
        matSelection.flatShadedToggle.Onchange.AddPersistentCall(objects, "changeShading");
        Hide(matSelection.customBtn, matSelection.matsMenu);

        // Brush alphas and the falloff curve.
        brushes.alphaMenu = UI("alphaMenu", Holder(brushes));
        brushes.container = UI("container", UI("alphas", brushes.alphaMenu.transform).transform);
        // The alphas' container gets only the custom button here.
        brushes.customBtn = UI("customBtn", brushes.container.transform);
        Filled(brushes);
        // 20 points, drawn 1 unit thick.
        bezier.pointsCount = 20;
        bezier.thikness = 1;
        Filled(bezier);
        // Set after Filled, which gives these RectTransforms. The curve runs from (-100, 100) to
        // (100, -100), with each handle level with its end.
        bezier.beginBezier.anchoredPosition = new Vector2(-100, 100);
        bezier.beginBezierHandle.anchoredPosition = new Vector2(0, 100);
        bezier.endBezierHandle.anchoredPosition = new Vector2(0, -100);
        bezier.endBezier.anchoredPosition = new Vector2(100, -100);
        bezierPanel.SetActive(false);

        // Sculpter: sliders, symmetry buttons (none, x, y, z) in their panel, quick tools, the brush and falloff
        // toggles; the paint colour button is the paint colour picker.
        Transform sculptUI = Holder(sculpter);
        sculpter.symmetryPanel = UI("symmetryPanel", sculptUI);
        sculpter.symmetryBtns = Controls<Button>(sculpter.symmetryPanel.transform, "symmetryNone", "symmetryX", "symmetryY", "symmetryZ");
        // i - 1 gives the four buttons -1, 0, 1, 2: none is -1, x is 0, y is 1 and z is 2.
        for (int i = 0; i < 4; i++) sculpter.symmetryBtns[i].onClick.AddPersistentCall(sculpter, "setSymmetry", i - 1);
        sculpter.paintColorBtn = sculpter.paintColor.GetComponent<Button>();
        sculpter.quickInvertSprites = new[] { BlankSprite, BlankSprite };
        sculpter.mainCam = mainCam;
        // Layer 10 only, which is 1024.
        sculpter.sculptMask = 1 << 10;
        // Each curve has two keyframes: ac rises from 0 to 1, and curve falls from 1 to 0.
        sculpter.ac = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        sculpter.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        Filled(sculpter);
        sculpter.SymmetryBtn.onClick.AddPersistentCall(sculpter, "Symmetry");
        sculpter.smoothingBtn.onClick.AddPersistentCall(sculpter, "smoothingClick");
        // The sculpt tools button calls Manager, passing false.
        sculpter.sculptToolsBtn.onClick.AddPersistentCall(manager, "ShowsculpttoolsMenu", false);
        sculpter.stg.value = 0.5f;
        sculpter.rad.value = 0.5f;
        sculpter.stg.onValueChanged.AddPersistentCall(sculpter, "setStrength");
        // Both sliders start at 0.5; setRadius is passed false.
        sculpter.rad.onValueChanged.AddPersistentCall(sculpter, "setRadius", false);
        sculpter.alphaToggle.isOn = true;
        sculpter.falloffToggle.Onchange.AddPersistentCall(bezier, "UpdateMe");
        sculpter.stg.gameObject.AddComponent<SliderSwitcher>();
        sculpter.dragPanel.AddComponent<PointerEvents>().upEvent.AddPersistentCall(sculpter, "endInput");
        // A press calls dragingValue with true, each drag event calls it with false, and a release
        // calls endInput.
        Bind(sculpter.dragPanel, EventTriggerType.PointerDown, sculpter, "dragingValue", true);
        Bind(sculpter.dragPanel, EventTriggerType.Drag, sculpter, "dragingValue", false);
        // QuickInvert gets true on press and false on release.
        Bind(sculpter.quickInvertBtn.gameObject, EventTriggerType.PointerDown, sculpter, "QuickInvert", true);
        Bind(sculpter.quickInvertBtn.gameObject, EventTriggerType.PointerUp, sculpter, "QuickInvert", false);

        // Gizmos: move, scale and rotate handles on layer 8, one a local axis.
        GameObject holder = Node("gizmos", null);
        gizmos.gizmosHolder = holder;
        gizmos.GizmosObjectsHolders = new List<GameObject>();
        // The tool order is move, scale, rotate. The tags, the holders' order and setCurrentTool's
        // index all follow it.
        string[] tags = { "Gm", "Gs", "Gr" };
        Quaternion[] ups = { Quaternion.Euler(0, 0, -90), Quaternion.identity, Quaternion.Euler(90, 0, 0) };
        Quaternion[] forwards = { Quaternion.Euler(0, 90, 0), Quaternion.Euler(-90, 0, 0), Quaternion.identity };
        Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
        gizmos.Materials = new Material[3];
        // One material per axis, shared by that axis's handles across all three tools.
        for (int i = 0; i < 3; i++) gizmos.Materials[i] = new Material(Shader.Find("Gizmos"));
        for (int tool = 0; tool < 3; tool++)
        {
            GameObject toolHolder = Node(tags[tool], holder.transform);
            gizmos.GizmosObjectsHolders.Add(toolHolder);
            List<GameObject> axis = new List<GameObject>();
            for (int a = 0; a < 3; a++)
            {
                // Named by tag plus axis letter, as "Gsy" for the scale handle on y.
                GameObject handle = Node(tags[tool] + "xyz"[a], toolHolder.transform, typeof(BoxCollider), typeof(MeshRenderer));
                handle.layer = 8;
                handle.tag = tags[tool];
                // Move handles sit 2.5 units out, scale handles 3.5 and rotate handles 4.5. The
                // rotate handle on z sits at (0, 0, 4.5).
                handle.transform.localPosition = axes[a] * (2.5f + tool);
                // ups turns a handle's local up onto its axis (-90° about z takes up to +x).
                // forwards turns its local forward onto it (90° about y takes forward to +x).
                // Rotate handles use forwards.
                handle.transform.localRotation = tool == 2 ? forwards[a] : ups[a];
                handle.GetComponent<MeshRenderer>().material = gizmos.Materials[a];
                axis.Add(handle);
            }
            // The rotate handles use the Scalers type as well.
            if (tool == 0) gizmos.movingAxis = new GizmosManager.MovingAxis { Holder = toolHolder, Axis = axis };
            else if (tool == 1) gizmos.scalers = new GizmosManager.Scalers { Holder = toolHolder, Axis = axis };
            else gizmos.rotaters = new GizmosManager.Scalers { Holder = toolHolder, Axis = axis };
        }
        gizmos.uiGizmos = Add<uiGizmos>("uiGizmos", Holder(gizmos));
        gizmos.uiGizmos.button = (Button)Control(typeof(Button), "button", gizmos.uiGizmos.transform);
        gizmos.gizmosTools = UI("gizmosTools", Holder(gizmos)); // the tool buttons, shown with the gizmos
        gizmos.toolButtons = Controls<Button>(gizmos.gizmosTools.transform, "move", "scale", "rotate");
        for (int i = 0; i < 3; i++) gizmos.toolButtons[i].onClick.AddPersistentCall(gizmos, "setCurrentTool", i);
        gizmos.mainCam = mainCam;
        Filled(gizmos);
        Into(gizmos.settingsPanel, gizmos.snapPos, gizmos.snapScale, gizmos.snapRot);
        gizmos.gizmosBtn.onClick.AddPersistentCall(gizmos, "setGizmosOn");
        // The snap steps start at "0".
        gizmos.snapPos.text = gizmos.snapScale.text = gizmos.snapRot.text = "0";

        mirror.mirrorButtons = Controls<Button>(Holder(mirror), "mirrorX", "mirrorY", "mirrorZ");
        Filled(mirror);

        // Primitives: the panel holds the list (sphere, plane, cube, torus, then the base meshes; the button
        // template), its switches, the mirror buttons and the drag-create toggles.
        primitives.primsPanel = UI("primsPanel", Holder(primitives));
        Transform primUI = primitives.primsPanel.transform;
        primitives.primsContainer = UI("container", UI("primsList", primUI).transform);
        GameObject primButton = UI("prim", primitives.primsContainer.transform);
        // The prim button template: an image with its Button, a label holding the name, and a
        // highlight.
        UI("image", primButton.transform, typeof(Image), typeof(Button));
        UI("name", UI("label", primButton.transform).transform, typeof(Text));
        UI("highlight", primButton.transform, typeof(Image));
        string[] primNames = { "Sphere", "Plane", "Cube", "Torus", "Pebble" };
        primitives.prims = new PrimitiveManager.prim[primNames.Length];
        // Every entry gets the same placeholder sprite; only Pebble gets a mesh.
        for (int i = 0; i < primNames.Length; i++) primitives.prims[i] = new PrimitiveManager.prim { name = primNames[i], sprite = BlankSprite };
        GameObject baseMesh = Node("Pebble", null, typeof(MeshFilter));
        // Inactive; it only holds the octahedron for the Pebble entry.
        baseMesh.SetActive(false);
        baseMesh.GetComponent<MeshFilter>().sharedMesh = Pebble();
        primitives.prims[4].meshFilter = baseMesh.GetComponent<MeshFilter>();
        // 4 is both the count of built-in shapes before Pebble and Pebble's own index.
        primitives.primsEndIndex = 4;
        primitives.mirrorButtons = Controls<Button>(primUI, "primMirrorX", "primMirrorY", "primMirrorZ");
        primitives.sculptMask = (1 << 10) | (1 << 11);
        Filled(primitives);
        Into(primitives.primsPanel, primitives.primsBtn, primitives.baseBtn, primitives.dragCreate, primitives.continuousTog, primitives.mergeTog);
        primitives.dragCreate.Onchange.AddPersistentCall(primitives, "setDarg");
        // 0 for the primitives list, 1 for the base meshes.
        primitives.primsBtn.onClick.AddPersistentCall(primitives, "loadPrims", 0);
        primitives.baseBtn.onClick.AddPersistentCall(primitives, "loadPrims", 1);

        // Mesh menu: fold sections, transform fields and the object's picture.
        meshManager.meshMenu = UI("meshMenu", Holder(meshManager));
        Transform meshUI = meshManager.meshMenu.transform;
        meshManager.contentHolder = UI("content", meshUI);
        Subs(meshManager.contentHolder.transform, "Transform", "Mesh", "Mask");
        // Folds to 600 by 60 from the 600 by 300 that Subs gives.
        meshManager.subFoldedSize = new Vector2(600, 60);
        meshManager.renderCam = meshCam;
        meshManager.positionInput = Controls<InputField>(meshUI, "posX", "posY", "posZ");
        meshManager.scaleInput = Controls<InputField>(meshUI, "scaleX", "scaleY", "scaleZ");
        meshManager.rotationInput = Controls<InputField>(meshUI, "rotX", "rotY", "rotZ");
        Material sculptMat = new Material(Shader.Find("Matcap"));
        // One Material instance shared by three scripts.
        meshManager.sculptMat = objects.sculptMat = saveLoad.sculptMat = sculptMat;
        Filled(meshManager);
        Into(meshManager.meshMenu, meshManager.render);
        meshManager.waitingScreen.SetActive(false);

        // Objects list: the button template (0 name, 1 show/hide button, 2 highlight).
        Transform objectsUI = Holder(objects);
        objects.objectsListobj = UI("objectsList", objectsUI);
        objects.objectsListContainer = UI("container", objects.objectsListobj.transform);
        GameObject objButton = UI("object", objects.objectsListContainer.transform, typeof(Image), typeof(Button));
        UI("name", objButton.transform, typeof(Text));
        UI("showHide", objButton.transform, typeof(Image), typeof(Button));
        UI("highlight", objButton.transform, typeof(Image));
        objects.showHideSprites = new[] { BlankSprite, BlankSprite };
        objects.groundObj = ground;
        objects.mainCam = mainCam;
        objects.line = bezier.GetComponent<UILineRenderer>();
        objects.matcapShader = Shader.Find("Matcap");
        objects.flatShader = Shader.Find("Flat");
        objects.recursionLevel = 3;
        objects.radius = 1;
        objects.flatShadedToggle = matSelection.flatShadedToggle;
        // "currentSculpter" is skipped, so Fill leaves it blank.
        Filled(objects, "currentSculpter");
        // -1 steps back and 1 steps forward.
        objects.undoBtn.onClick.AddPersistentCall(objects, "undoRedo", -1);
        objects.redoBtn.onClick.AddPersistentCall(objects, "undoRedo", 1);
        objects.showHidebtn.onClick.AddPersistentCall(objects, "showHide");
        cam.sculptBtns = new[] { objects.undoBtn, objects.redoBtn }; // the buttons of sculpt mode, hidden while rendering
        Hide(objects.popUp, objects.renamePanel, objects.optionsPanel);

        // Mode picker: entries in the order of Mode.modes, each with a label (0) and an icon (1).
        UI("Text", mode.transform, typeof(Text));
        UI("Image", mode.transform, typeof(Image));
        mode.container = UI("container", mode.transform);
        foreach (string name in new[] { "Sculpt", "Vertex paint", "Masking" })
        {
            GameObject entry = UI(name, mode.container.transform, typeof(Image), typeof(Button));
            // The entry's name and its label are the same string.
            UI("Text", entry.transform, typeof(Text)).GetComponent<Text>().text = name;
            UI("Image", entry.transform, typeof(Image));
        }
        // The same objects as Sculpter's, not copies.
        mode.sculptToolsBtn = sculpter.sculptToolsBtn.gameObject;
        mode.paintColorBtn = sculpter.paintColor.gameObject;
        mode.smoothBrush = sculpter.smoothingBtn.gameObject;
        Filled(mode);
        mode.colorsTog.Onchange.AddPersistentCall(cam, "colorsInSculptMode");
        // Filled only now, after objectColor was placed in its panel above.
        Filled(colorPicker);

        // Projects: the welcome with the recent rows, the load menu with its rows, the recent-projects list (moved
        // under the menu's Open below), the save menu's name field, the export menu, the progress panel.
        Transform saveUI = Holder(saveLoad);
        saveLoad.welcome = UI("welcome", saveUI);
        saveLoad.recentProjectsHolder = UI("recentProjects", saveLoad.welcome.transform);
        // Recent rows have one Text. The load menu's rows also get an Image with a Button as
        // child1.
        Row("project", saveLoad.recentProjectsHolder.transform, Of(typeof(Text)));
        saveLoad.LoadProjectMenu = UI("LoadProjectMenu", saveUI);
        saveLoad.loadProjectsHolder = UI("loadProjects", saveLoad.LoadProjectMenu.transform);
        Row("project", saveLoad.loadProjectsHolder.transform, Of(typeof(Text)), Of(typeof(Image), typeof(Button)));
        Button openProject = (Button)Control(typeof(Button), "openProjectBtn", saveLoad.LoadProjectMenu.transform);
        openProject.onClick.AddPersistentCall(saveLoad, "openProject");
        saveLoad.openProjectBtn = openProject.gameObject;
        saveLoad.subRecentProjectsMenu = UI("subRecentProjects", saveUI);
        // This list moves under the Open menu's Recent button further down.
        Row("project", saveLoad.subRecentProjectsMenu.transform, Of(typeof(Text)));
        saveLoad.SaveProjectMenu = UI("SaveProjectMenu", saveUI);
        // Two fields named "InputField", kept apart by their different parents.
        Control(typeof(InputField), "InputField", UI("Menu", saveLoad.SaveProjectMenu.transform).transform);
        saveLoad.renameProjectObj = UI("renameProject", saveUI);
        Control(typeof(InputField), "InputField", saveLoad.renameProjectObj.transform);
        saveLoad.exportMenu = UI("exportMenu", saveUI);
        InputField exportName = (InputField)Control(typeof(InputField), "exportName", saveLoad.exportMenu.transform);
        // Only the field's text component is kept.
        saveLoad.exportNameText = exportName.textComponent;
        saveLoad.mainCam = mainCam;
        Filled(saveLoad);
        // All the parts moved here come from Filled.
        Into(saveLoad.welcome, saveLoad.noRecent.transform);
        Into(saveLoad.LoadProjectMenu, saveLoad.orderDrop);
        Into(saveLoad.exportMenu, saveLoad.exportPath, saveLoad.extentionText);
        Into(saveLoad.slp_panel, saveLoad.State, saveLoad.Progress);
        // 0 orders by date, 1 by name.
        Options(saveLoad.orderDrop, "Date", "Name");
        Hide(saveLoad.LoadProjectMenu, saveLoad.SaveProjectMenu, saveLoad.slp_panel, saveLoad.welcome, saveLoad.projectPopUpMenu, saveLoad.renameProjectObj, saveLoad.exportMenu);

        // File manager: the row template (0 name, 1 folder icon) and the favourites row.
        files.container = UI("container", UI("list", files.transform).transform);
        // Both rows hang in their containers as templates: file rows with a name and an icon,
        // favourite rows with a name only.
        Row("file", files.container.transform, Of(typeof(Text)), Of(typeof(Image)));
        files.favsMenu = UI("favsMenu", files.transform);
        files.favsContainer = UI("favsContainer", files.favsMenu.transform);
        Row("favourite", files.favsContainer.transform, Of(typeof(Text)));
        files.warningText = UI("warningText", files.transform);
        UI("Text", files.warningText.transform, typeof(Text));
        files.selectBtn = ((Button)Control(typeof(Button), "selectBtn", files.transform)).gameObject;
        files.selectBtn.GetComponent<Button>().onClick.AddPersistentCall(files, "selectFile");
        Button back = (Button)Control(typeof(Button), "backButton", files.transform);
        back.onClick.AddPersistentCall(files, "Back");
        files.backButton = back.gameObject;
        files.imageDisplay = UI("imageDisplay", files.transform);
        UI("image", files.imageDisplay.transform, typeof(RawImage));
        files.savingFilePanel = UI("savingFilePanel", files.transform);
        Filled(files);
        Into(files.savingFilePanel, files.savingFileInput, files.savingFileExtText);
        files.favButtons.onClick.AddPersistentCall(files, "addToFavs");
        files.gameObject.AddComponent<events>().hideOnBackspace = true; // the phone's back key closes it
        // Hidden after every part is set up.
        files.gameObject.SetActive(false);

        Filled(version);
        Into(version.updatePanel, version.versTextCurrent, version.versTextLast);
        Into(version.noupdatePanel, version.versTextCurrent2);
        Hide(version.waitingScreen, version.noupdatePanel);

        // Community renders: a scroll view 900 high (LoadWork's measure) whose top-anchored content is as high
        // as its rows; the panel template (0 image frame, 2 author, 3 score).
        community.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 900);
        community.contentHolder = UI("content", community.transform, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
        RectTransform content = community.contentHolder.GetComponent<RectTransform>();
        // Anchors and pivot sit at the top centre, so the content stays pinned to the top as its
        // height changes.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0.5f, 1);
        content.anchoredPosition = Vector2.zero;
        // 720 wide, the scroll view's width, and starting 0 high.
        content.sizeDelta = new Vector2(720, 0);
        community.gameObject.AddComponent<ScrollRect>().content = content;
        GameObject work = UI("work", community.contentHolder.transform);
        // Each row is 720 by 400. Title is child 1, between the frame and the author.
        work.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 400);
        GameObject frame = UI("frame", work.transform);
        UI("image", frame.transform, typeof(RawImage), typeof(ViewThis));
        UI("loading", frame.transform, typeof(Image), typeof(spin));
        UI("title", work.transform, typeof(Text));
        UI("author", work.transform, typeof(Text));
        UI("text", UI("score", work.transform).transform, typeof(Text));
        community.spinner = UI("spinner", community.transform, typeof(Image), typeof(spin));
        // true includes inactive objects, so the template's loading spinner is set as well.
        foreach (spin s in community.GetComponentsInChildren<spin>(true))
        {
            s.interval = 30; // degrees a step, a step every 0.05 s
            s.space = 0.05f;
        }
        Filled(community);
        community.gameObject.SetActive(false);

        // Uploads: the list in its panel, the panel template (0 image frame, Title, Buttons with delete first).
        uploads.rendersPanel = UI("rendersPanel", Holder(uploads));
        Transform uploadsUI = uploads.rendersPanel.transform;
        uploads.rendersContainerUploads = UI("uploads", UI("list", uploadsUI).transform);
        GameObject upload = UI("upload", uploads.rendersContainerUploads.transform);
        UI("image", UI("frame", upload.transform).transform, typeof(RawImage), typeof(ViewThis));
        UI("Text", UI("Title", upload.transform).transform, typeof(Text));
        Controls<Button>(UI("Buttons", upload.transform).transform, "delete");
        // Fill into rendersPanel, not Filled, so the blank fields land in the panel that is hidden
        // next.
        Fill(uploads, uploadsUI);
        uploads.rendersPanel.SetActive(false);

        gif.Cam = cam;
        Filled(gif);
        gif.waitScreen.SetActive(false);
        // The BoundBox's own line renderer.
        bound.lr0 = bound.GetComponent<UILineRenderer>();
        Filled(bound);
        Filled(status);
        viewer.imageDisplay = Add<RawImage>("imageDisplay", viewer.transform);
        // The RawImage's RectTransform, kept as a second field.
        viewer.imageDisplayRect = viewer.imageDisplay.rectTransform;
        viewer.gameObject.SetActive(false);
        renderEditing.contentHolder = UI("content", renderEditing.transform);
        Subs(renderEditing.contentHolder.transform, "Effects", "Background", "Watermark");
        renderEditing.subFoldedSize = new Vector2(600, 60);
        // RenderEditing moves into Cam's editing panel, alongside the effect sliders.
        Into(cam.editingPanel, renderEditing);
        Filled(debugger);

        // Manager: the menu buttons, Open and Export with a "sub" panel of buttons. Open fills the recent projects
        // list, which its Recent button holds.
        Transform managerUI = Holder(manager);
        manager.menu = UI("menu", managerUI);
        // Indices follow the names, from 0 New to 5 About. Export (3) has no handler of its own,
        // only its sub buttons.
        Button[] menu = Controls<Button>(manager.menu.transform, "New", "Open", "Save", "Export", "Preferences", "About");
        menu[0].onClick.AddPersistentCall(manager, "newSession");
        // Open and its Recent entry both call recentProjectDropDown.
        menu[1].onClick.AddPersistentCall(saveLoad, "recentProjectDropDown");
        // SaveProject is passed an empty string.
        menu[2].onClick.AddPersistentCall(saveLoad, "SaveProject", string.Empty);
        menu[4].onClick.AddPersistentCall(preferences, "showPrefs");
        menu[5].onClick.AddPersistentCall(manager, "showAbout");
        Button[] open = Controls<Button>(UI("sub", menu[1].transform).transform, "Projects", "Recent", "OpenFile", "ImportProject", "ImportOBJ");
        open[0].onClick.AddPersistentCall(saveLoad, "showLoadProjectMenu", true);
        open[1].onClick.AddPersistentCall(saveLoad, "recentProjectDropDown");
        open[2].onClick.AddPersistentCall(saveLoad, "openFile");
        open[3].onClick.AddPersistentCall(saveLoad, "importFile");
        open[4].onClick.AddPersistentCall(saveLoad, "importMesh", 0);
        // The recent projects list made above now hangs under Recent.
        Into(open[1].gameObject, saveLoad.subRecentProjectsMenu.transform);
        Button[] export = Controls<Button>(UI("sub", menu[3].transform).transform, "OBJ", "STL");
        // 0 exports OBJ, 1 STL.
        for (int i = 0; i < 2; i++) export[i].onClick.AddPersistentCall(saveLoad, "showExportMenu", i);
        manager.grid = grid;
        manager.MainCam = mainObject;
        // An empty array, not null.
        manager.objectsToRefrech = new GameObject[0];
        manager.loading = UI("loading", managerUI);
        manager.castBlocker = UI("castBlocker", managerUI, typeof(Image), typeof(clickEvent));
        manager.quickGuide = quickGuide;
        events guide = manager.quickGuide.GetComponent<events>();
        // The events component made with the quick guide at the start of Build.
        guide.hideOnClickOutside = true;
        guide.containerRect = UI("page", manager.quickGuide.transform).GetComponent<RectTransform>();
        // The about panel uses OutEvent to hide on an outside click; its myEvent is wired to
        // showAbout below.
        manager.about = UI("about", managerUI, typeof(Image), typeof(OutEvent));
        OutEvent aboutOutside = manager.about.GetComponent<OutEvent>();
        aboutOutside.hideOnClickOutside = true;
        aboutOutside.containerRect = UI("page", manager.about.transform).GetComponent<RectTransform>();
        // mode was filled above, so its sculpt tools panel exists by this point.
        manager.sculpttoolsMenu = mode.sculptToolsPanel;
        Filled(manager);
        Into(manager.loading, manager.loadingText, manager.loadingSlider);
        Into(aboutOutside.containerRect.gameObject, manager.aboutText);
        // Manager's version text moves onto the project welcome panel.
        Into(saveLoad.welcome, manager.welcomeVersion);
        manager.gridBtn.onClick.AddPersistentCall(manager, "showHideGrid");
        aboutOutside.myEvent.AddPersistentCall(manager, "showAbout");
        Hide(manager.quickGuide, manager.about, manager.donationMenu, manager.sculpttoolsMenu);

        iap.donateMenu = manager.donationMenu; // one donation panel: Manager shows it, a processed donation hides it
        iap.iapPanel = UI("iapPanel", Holder(iap));
        iap.iapsHolder = UI("iaps", iap.iapPanel.transform);
        // The purchase row template: icon, title and buy button.
        GameObject iapRow = UI("addon", iap.iapsHolder.transform, typeof(Image));
        UI("icon", iapRow.transform, typeof(Image));
        UI("title", iapRow.transform, typeof(Text));
        Control(typeof(Button), "buy", iapRow.transform);
        Filled(iap);
        Hide(iap.iapPanel, iap.donateMenu);

        // Widgets: a draggable header on the sculpt tools panel, blinkers and the tool buttons.
        GameObject toolsPanel = mode.sculptToolsPanel;
        GameObject header = UI("header", toolsPanel.transform, typeof(Image), typeof(DragHeader), typeof(PointerEvents), typeof(alphaCast));
        DragHeader drag = header.GetComponent<DragHeader>();
        // A "last" object on the canvas, handed to the drag header.
        drag.lastSiblingObject = UI("last", canvas);
        drag.Container = UI("content", toolsPanel.transform).GetComponent<RectTransform>(); // the panel's body, cut at the screen's bottom
        drag.hasCloseButton = true;
        Filled(drag);
        // Ten tool buttons, each calling selectTool with its index, 0 to 9.
        for (int i = 0; i < 10; i++)
        {
            Button b = (Button)Control(typeof(Button), "tool" + i, toolsPanel.transform);
            b.onClick.AddPersistentCall(tools, "selectTool", i);
        }
        // The blinker on Sculpter's waiting screen, at speed 1.
        UI("blink", sculpter.waitingScreen.transform, typeof(Image), typeof(UIblink)).GetComponent<UIblink>().speed = 1;
        Hide(sculpter.waitingScreen, brushes.alphaMenu, sculpter.symmetryPanel);
        events outside = prefsMenu.GetComponent<events>();
        outside.hideOnBackspace = true;
        // The same object the events sit on, since PrefsMenu is prefsMenu.
        outside.containerRect = preferences.PrefsMenu.GetComponent<RectTransform>();

        // These two prefabs are registered last.
        MessagePrefab();
        ColorPickerPrefab();
    }

    /// <summary>A small closed base mesh: an octahedron, the placeholder of the base meshes' data.</summary>
    static Mesh Pebble()
    {
        Mesh mesh = new Mesh();
        // Unit vectors along the six axes; 2 is up and 3 is down.
        mesh.vertices = new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
        // Four triangles round the top vertex 2, then four round the bottom vertex 3. For 2, 4, 0,
        // cross(forward − up, right − up) = (1, 1, 1), which points outward, the same rule the
        // primitives follow.
        mesh.triangles = new[] { 2, 4, 0, 2, 0, 5, 2, 5, 1, 2, 1, 4, 3, 0, 4, 3, 5, 0, 3, 1, 5, 3, 4, 1 };
        // The six vertices are shared, so each normal is averaged over its four triangles and, by
        // symmetry, points along its own axis.
        mesh.RecalculateNormals();
        return mesh;
    }

    /// <summary>The pop-up note: children 0, 1 Image and 2 Text, faded by popMessageInstance.</summary>
    static GameObject PopMessagePrefab()
    {
        GameObject prefab = UI("popMessage", null, typeof(CanvasGroup), typeof(popMessageInstance));
        UI("shadow", prefab.transform, typeof(Image));
        UI("background", prefab.transform, typeof(Image));
        UI("Text", prefab.transform, typeof(Text));
        // The fading component gets the prefab's own CanvasGroup.
        prefab.GetComponent<popMessageInstance>().cg = prefab.GetComponent<CanvasGroup>();
        // Registered under this path and also returned, so popMessage holds the same object.
        Resources.RegisterPrefab("Prefabs/UI/popMessage", prefab);
        return prefab;
    }

    /// <summary>Prefabs/UI/Message: child 1 holds yes, no and cancel, each closing the dialog.</summary>
    static void MessagePrefab()
    {
        GameObject prefab = UI("Message", null, typeof(Image), typeof(Message));
        Message message = prefab.GetComponent<Message>();
        // Children in order: title 0, buttons 1, message 2, icon 3, Link 4.
        message.title = Add<Text>("title", prefab.transform);
        GameObject buttons = UI("buttons", prefab.transform);
        foreach (Button b in Controls<Button>(buttons.transform, "yes", "no", "cancel")) b.onClick.AddPersistentCall(message, "close");
        message.message = Add<Text>("message", prefab.transform);
        UI("Image", UI("icon", prefab.transform).transform, typeof(Image));
        // The Link button starts hidden.
        Control(typeof(Button), "Link", prefab.transform).gameObject.SetActive(false);
        // Four icon slots.
        message.icons = new[] { BlankSprite, BlankSprite, BlankSprite, BlankSprite };
        Resources.RegisterPrefab("Prefabs/UI/Message", prefab);
    }

    /// <summary>The picker's hue ring as data: the pixel in direction d from the centre has the hue that
    /// CustomColorPicker reads back for d (setColor turns "up" anticlockwise by hue * 360 degrees).</summary>
    static Texture2D HueRing()
    {
        const int n = 128;
        Color[] pixels = new Color[n * n];
        for (int y = 0; y < n; y++)
        {
            // Pixel centres sit at x + 0.5 and y + 0.5, and Atan2(-dx, dy) measures from up
            // towards -x. The pixel above the centre at (64, 127) gives a hue near 1, red; the one
            // left of it at (0, 64) gives 0.25. Every pixel, corners included, gets full
            // saturation and value.
            for (int x = 0; x < n; x++) pixels[y * n + x] = Color.HSVToRGB(Mathf.Repeat(Mathf.Atan2(n / 2f - x - 0.5f, y + 0.5f - n / 2f) / (2 * Mathf.PI), 1), 1, 1);
        }
        Texture2D ring = new Texture2D(n, n);
        ring.SetPixels(pixels);
        ring.Apply();
        return ring;
    }

    /// <summary>Prefabs/UI/ColorPicker: the picker with child 1 its body.</summary>
    static void ColorPickerPrefab()
    {
        GameObject prefab = UI("ColorPicker", null, typeof(CustomColorPicker));
        CustomColorPicker picker = prefab.GetComponent<CustomColorPicker>();
        Add<Image>("background", prefab.transform);
        GameObject body = UI("body", prefab.transform, typeof(Image));
        picker.Circle = Add<Image>("Circle", body.transform);
        // The hue circle is 220 square and the box 120.
        picker.Circle.rectTransform.sizeDelta = new Vector2(220, 220);
        picker.PointerCol = Add<Image>("PointerCol", picker.Circle.transform);
        picker.Box = Add<Image>("Box", body.transform);
        picker.Box.rectTransform.sizeDelta = new Vector2(120, 120);
        picker.PointerBox = Add<Image>("PointerBox", picker.Box.transform);
        picker.recentColorsHolder = UI("recentColors", body.transform);
        // The recent-colour button template answers a press with hold.
        Bind(Control(typeof(Button), "recent", picker.recentColorsHolder.transform).gameObject, EventTriggerType.PointerDown, picker, "hold");
        picker.addColBtn = ((Button)Control(typeof(Button), "add", picker.recentColorsHolder.transform)).gameObject;
        picker.addColBtn.GetComponent<Button>().onClick.AddPersistentCall(picker, "addColor");
        Control(typeof(Button), "done", body.transform).GetComponent<Button>().onClick.AddPersistentCall(picker, "done");
        Bind(picker.Circle.gameObject, EventTriggerType.PointerDown, picker, "pointerColClick");
        Bind(picker.Box.gameObject, EventTriggerType.PointerDown, picker, "pointerBoxClick");
        picker.colorCircle = HueRing();
        Fill(picker, body.transform);
        Controls<Button>(picker.deletePanel.transform, "replace", "delete")[0].onClick.AddPersistentCall(picker, "replace");
        // GetChild(1) reaches the delete button only if deletePanel had no children before these
        // two.
        picker.deletePanel.transform.GetChild(1).GetComponent<Button>().onClick.AddPersistentCall(picker, "delete");
        // Hidden after both of its buttons are wired.
        picker.deletePanel.SetActive(false);
        Resources.RegisterPrefab("Prefabs/UI/ColorPicker", prefab);
    }
}
