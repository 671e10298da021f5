/*
 * Drives a fresh App per test through Run command strings and then checks component state, the
 * returned log or written files. It covers the render screen, GIF recording, camera views and
 * touch gestures, reference images, preferences, add-ons, ads, menus, the image viewer and small
 * widgets. Saved images are decoded with StbImageSharp into RGBA bytes, and Pixel indexes into
 * them. The preferences test disposes its App and starts another on the same data root to check
 * what persists. The reference-image test saves under a decimal-comma culture and reads back under
 * the invariant one.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    const string Menu = "call Manager.ShowMenu";
    const string ShowPrefs = "click Canvas/Manager/menu/Preferences";
    /// <summary>
    /// Prefs and Refs end in a slash, so a control name follows directly.
    /// </summary>
    const string Prefs = "Canvas/Preferences/PrefsMenu/";
    const string Refs = "Canvas/References/refsMenu/";

    static GameObject Find(string path) { return Commands.Find(path); }

    static ImageResult Decode(string path)
    {
        // Whatever the file's own format, each pixel comes back as four bytes, R, G, B, A.
        return ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
    }

    static byte[] Pixel(ImageResult image, int x, int y)
    {
        // Rows are stored top to bottom. For x 2, y 1 in a 4-wide image, i is (1*4+2)*4 = 24, so
        // bytes 24 to 27 are returned.
        int i = (y * image.Width + x) * 4;
        return image.Data.Skip(i).Take(4).ToArray();
    }

    [Fact]
    public void RenderSavesJpgOrTransparentPngSharesAndEdits()
    {
        using App app = new App();
        Cam cam = App.Get<Cam>();
        // The wait lets the render finish. After it, saving is enabled.
        app.Run("click Canvas/Cam/renderBtn", "wait 1");
        Assert.True(cam.saveRenderBtn.interactable);
        // The "show" command adds the screen's text to the log, which carries the saved note.
        Assert.Contains("Render has been saved", app.Run("click Canvas/Cam/saveRenderBtn", "wait 1", "show"));
        // The first render is numbered 00001 and saved as JPG. On the bottom row (y 1279), the
        // blue byte at x 693 must exceed the one at x 600 by more than 30.
        ImageResult jpg = Decode(Path.Combine(app.Folder, "Renders", "untitled_Render_00001.jpg"));
        Assert.Equal(1280, jpg.Height);
        // The logo (blank white art) lightens the bottom right corner, left of a margin.
        Assert.True(Pixel(jpg, 693, 1279)[2] > Pixel(jpg, 600, 1279)[2] + 30);

        // The edit panel: the first section starts open, the others folded; a tap on a header flips it.
        app.Run("click Canvas/Cam/editRenderBtn");
        // Opening the edit panel hides the operations panel.
        Assert.True(cam.editingPanel.activeSelf);
        Assert.False(cam.opsPanel.activeSelf);
        RectTransform effects = Find("Canvas/Cam/editingPanel/RenderEditing/content/SubEffects").GetComponent<RectTransform>();
        RectTransform background = Find("Canvas/Cam/editingPanel/RenderEditing/content/SubBackground").GetComponent<RectTransform>();
        // The first section is open at height 300 and the folded one is 60. Tapping both headers
        // swaps them.
        Assert.Equal(new[] { 300f, 60 }, new[] { effects.sizeDelta.y, background.sizeDelta.y });
        app.Run("click Canvas/Cam/editingPanel/RenderEditing/content/SubBackground/Background", "click Canvas/Cam/editingPanel/RenderEditing/content/SubEffects/Effects");
        Assert.Equal(new[] { 60f, 300 }, new[] { effects.sizeDelta.y, background.sizeDelta.y });

        // Colour effects: a field clamps to the slider's range.
        app.Run("type Canvas/Cam/editingPanel/hue 2", "slide Canvas/Cam/editingPanel/satSlider 0.25", "call Cam.setHue");
        Assert.Equal(1, cam.hueSlider.value);
        Assert.Equal(1, cam.hsvRenderMat.GetFloat("_Hue"));
        Assert.Equal(0.25f, cam.hsvRenderMat.GetFloat("_Saturation"));
        Assert.Equal("0.25", cam.colorEffectInputs[1].text);
        // Reset returns the hue to 0.
        app.Run("call Cam.resetEffects");
        Assert.Equal(0, cam.hsvRenderMat.GetFloat("_Hue"));

        // A transparent background renders again and saves a PNG without the logo.
        app.Run("click Canvas/Cam/editingPanel/transparentTog", "wait 1", "click Canvas/Cam/saveRenderBtn", "wait 1");
        // The transparent render is saved as the second file, a PNG, and the edit panel stays
        // open. Alpha 0 at the pixel where the JPG showed the logo means no logo was drawn.
        Assert.True(cam.editingPanel.activeSelf);
        ImageResult png = Decode(Path.Combine(app.Folder, "Renders", "untitled_Render_00002.png"));
        Assert.Equal(0, Pixel(png, 693, 1279)[3]);

        // Sharing writes a temporary copy into persistentDataPath. The log shows the native calls
        // that pass the path on.
        string log = app.Run("click Canvas/Cam/shareRenderBtn", "wait 1");
        Assert.True(File.Exists(Cam.currentTempRenderPath));
        Assert.Equal(Application.persistentDataPath, Path.GetDirectoryName(Cam.currentTempRenderPath));
        Assert.Contains("Main.filePath(\"" + Cam.currentTempRenderPath + "\")", log);
        Assert.Contains("Main.initialize(com.unity3d.player.UnityPlayerActivity, 0)", log);
    }

    [Fact]
    public void TurntableGifIsRecordedToTheChosenFile()
    {
        using App app = new App();
        Transform axes = App.Get<ObjectsManager>().camAxes.transform;
        // View preset 2 turns the camera to 270 degrees. startRecording opens the file manager's
        // saving panel with "untitled" as the name.
        app.Run("call Cam.setViewRotaion 2", "call GifRecorder.startRecording");
        Assert.Equal("untitled", Find("Canvas/FileManager/savingFilePanel/savingFileInput").GetComponent<InputField>().text);
        // Eight seconds lets the recording finish.
        app.Run("type Canvas/FileManager/savingFilePanel/savingFileInput turn", "click Canvas/FileManager/selectBtn", "wait 8");
        // Afterwards the axes are back at the 270 degrees set before recording, and the wait
        // screen is gone.
        Assert.Equal(270, axes.eulerAngles.y, 3);
        Assert.False(App.Get<GifRecorder>().waitScreen.activeSelf);

        using FileStream stream = File.OpenRead(Path.Combine(app.Folder, "turn.gif"));
        // Each frame is decoded to RGBA.
        AnimatedFrameResult[] frames = ImageResult.AnimatedGifFramesFromStream(stream, ColorComponents.RedGreenBlueAlpha).ToArray();
        // A frame every 5 degrees from 0 to 360, half the screen's size, the render camera's background.
        Assert.Equal(73, frames.Length);
        Assert.Equal(360, frames[0].Width);
        Assert.Equal(640, frames[0].Height);
        Color32 background = App.Get<Cam>().RenderCam.backgroundColor;
        byte[] pixel = Pixel(frames[72], 10, 10);
        // The tolerance of 8 allows for the GIF's limited palette.
        Assert.InRange(pixel[0], background.r - 8, background.r + 8);
        Assert.InRange(pixel[2], background.b - 8, background.b + 8);
    }

    [Fact]
    public void CameraViewsZoomFieldOfViewProjectionAndFields()
    {
        using App app = new App();
        Cam cam = App.Get<Cam>();
        Transform axes = cam.transform.parent;
        // Preset 2 sets 270 degrees and writes it into the Y rotation field.
        app.Run("call Cam.setViewRotaion 2");
        Assert.Equal(270, axes.eulerAngles.y, 3);
        Assert.Equal("270", cam.rotationInput[1].text);
        // Past the presets the view turns to the opposite side.
        app.Run("call Cam.setViewRotaion 6");
        // Preset 6 gives 90 degrees.
        Assert.Equal(90, axes.eulerAngles.y, 3);
        app.Run("type Canvas/Cam/camRotY 45", "type Canvas/Cam/camPosX 3");
        Assert.Equal(45, axes.eulerAngles.y, 3);
        Assert.Equal(new Vector3(3, 0, 0), axes.position);
        // Reset puts the pivot back at the origin and the camera 10 units behind it.
        app.Run("call Cam.resetPosition");
        Assert.Equal(Vector3.zero, axes.position);
        Assert.Equal(-10, cam.transform.localPosition.z, 3);

        // -1 starts a zoom out and 0 stops it at once. z is read right after; it is further than
        // 10 and unchanged a second later.
        app.Run("call Cam.zoomInOut -1", "call Cam.zoomInOut 0");
        float z = cam.transform.localPosition.z;
        app.Run("wait 1");
        Assert.True(z < -10);
        Assert.Equal(z, cam.transform.localPosition.z);
        // Zooming in stops at the pivot.
        app.Run("call Cam.zoomInOut 1", "wait 1", "call Cam.zoomInOut 0");
        // A held zoom in ends at local z 0, the pivot itself.
        Assert.Equal(0, cam.transform.localPosition.z);

        app.Run("slide Canvas/Cam/FieldOfViewSlider/Slider 80");
        Assert.Equal(80, cam.cam.fieldOfView);
        Assert.Equal("80", cam.FieldOfViewSlider.InputField.text);
        // A typed 500 is clamped to 120, and the field shows the clamped value.
        app.Run("type Canvas/Cam/FieldOfViewSlider/InputField 500");
        Assert.Equal(120, cam.cam.fieldOfView);
        Assert.Equal("120", cam.FieldOfViewSlider.InputField.text);
        // Orthographic projection hides the field-of-view slider.
        app.Run("choose Canvas/Cam/projectionDropDown 1");
        Assert.True(cam.cam.orthographic);
        Assert.False(cam.FieldOfViewSlider.gameObject.activeSelf);

        app.Run("toggle Canvas/Cam/autoRotateToggle off");
        Assert.False(cam.autoRotate);
        float turned = cam.transform.parent.eulerAngles.y;
        app.Run("toggle Canvas/Cam/autoRotateToggle on", "wait 1");
        Assert.True(cam.autoRotate);
        // One second of auto-rotation turns the view by 10 to 30 degrees. DeltaAngle keeps this
        // right across the 0/360 wrap.
        Assert.InRange(Mathf.DeltaAngle(turned, cam.transform.parent.eulerAngles.y), 10, 30);
        app.Run("toggle Canvas/Cam/autoRotateToggle off");
        // Quick rotate held with one finger, a second finger turns the view.
        turned = cam.transform.parent.eulerAngles.y;
        // Finger 0 holds the quick-rotate button and finger 1 goes down on the view. The
        // quick-tool display shows the second quick-nav sprite.
        app.Run("press Canvas/Cam/quickRotate 600 100", "touch down 300 640 1");
        Image display = App.Get<Sculpter>().quickToolDisplay;
        Assert.True(display.gameObject.activeSelf);
        Assert.Same(cam.quickNavButtons[1].image.sprite, display.sprite);
        // Lifting both fingers turns the view and hides the display.
        app.Run("touch move 400 640 1", "touch up 400 640 1 600 100 0");
        Assert.NotEqual(turned, cam.transform.parent.eulerAngles.y);
        Assert.False(display.gameObject.activeSelf);
    }

    [Fact]
    public void TouchesRotatePanAndPinchTheCamera()
    {
        using App app = new App();
        Cam cam = App.Get<Cam>();
        Transform axes = cam.transform.parent;
        // One finger on empty space turns the view, unless rotation is locked.
        app.Run("drag 50 1200 250 1200");
        // A 200 pixel drag gives 66.67 degrees, a third of a degree per pixel. The same drag with
        // rotation locked changes nothing, and the second tap unlocks.
        Assert.Equal(66.67f, axes.eulerAngles.y, 1);
        app.Run("click Canvas/Cam/lockRotationBtn", "drag 50 1200 250 1200", "click Canvas/Cam/lockRotationBtn");
        Assert.Equal(66.67f, axes.eulerAngles.y, 1);
        Assert.False(cam.lockRotationOn);

        // Two fingers moving apart pinch the camera in.
        app.Run("touch down 300 640 0 420 640 1", "touch move 250 640 0 470 640 1", "touch up 250 640 0 470 640 1");
        // The fingers go from 120 to 220 pixels apart. The 100 pixel spread moves the camera
        // 100/30 units in, to about -6.667.
        Assert.Equal(-10 + 100 / 30f, cam.transform.localPosition.z, 3);
        Assert.Equal(66.67f, axes.eulerAngles.y, 1);

        // Two fingers moving together turn the view about the screen's horizontal axis.
        Quaternion before = axes.rotation;
        // Both fingers rise 60 pixels with their spacing kept. The view turns 20 degrees, again a
        // third of a degree per pixel.
        app.Run("touch down 300 400 0 420 400 1", "touch move 300 460 0 420 460 1", "touch up 300 460 0 420 460 1");
        Assert.Equal(20, Quaternion.Angle(before, axes.rotation), 2);

        // Three fingers pan the pivot.
        app.Run("touch down 200 400 0 300 400 1 400 400 2", "touch move 500 400 0 600 400 1 700 400 2", "touch up 500 400 0 600 400 1 700 400 2");
        // Each of three fingers moves 300 pixels and the pivot moves 1 unit from the origin.
        Assert.Equal(1, axes.position.magnitude, 3);
    }

    /// <summary>Taps the file manager's row that shows the label, then settles.</summary>
    static void ClickRow(App app, string label)
    {
        // Child 0 is never considered, and each row's label is its first child's Text. First
        // throws when no row matches. Inactive rows are included, and Click's result is not
        // checked.
        Transform list = Find("Canvas/FileManager/list/container").transform;
        Transform row = Enumerable.Range(1, list.childCount - 1).Select(list.GetChild).First(r => r.GetChild(0).GetComponent<Text>().text == label);
        PointerInput.Click(row.gameObject);
        app.Player.Settle();
    }

    static void WritePng(string path, int width, int height, Color32 color)
    {
        Texture2D t = new Texture2D(width, height);
        // Fills all width*height pixels with the one colour before encoding.
        t.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
        File.WriteAllBytes(path, t.EncodeToPNG());
    }

    [Fact]
    public void ReferenceImageIsLoadedSetUpAndKeptInTheProject()
    {
        using App app = new App();
        References refs = App.Get<References>();
        string png = Path.Combine(app.Folder, "ref.png");
        WritePng(png, 4, 2, new Color32(255, 0, 0, 255));
        // Tapping the reference display opens the file manager to pick an image.
        app.Run("call References.showRefsMenu", "click Canvas/References/refsMenu/refDisplay");
        ClickRow(app, "ref.png");
        app.Run("click Canvas/FileManager/selectBtn");
        // The picked PNG becomes the front texture. The slot's material uses it, and _hasRef is 1.
        Assert.Equal(png, refs.refs[0].path);
        Texture front = refs.refDisplay.GetComponent<RawImage>().texture;
        Assert.Equal(4, front.width);
        Assert.Same(front, refs.refs[0].mat.mainTexture);
        Assert.Equal(1, refs.refs[0].mat.GetFloat("_hasRef"));
        Assert.True(refs.removeBtn.interactable);

        // Width 2, X offset 1.5, the enable toggle flipped, opacity 0.5, render mode 1, references
        // on.
        app.Run("type " + Refs + "widthField 2", "type " + Refs + "offsetXField 1.5", "click " + Refs + "enableTog",
            "slide " + Refs + "opacity 0.5", "choose " + Refs + "renderMode 1", "toggle " + Refs + "refsOn on");
        // For the 4×2 image, width 2 gives an x size of 2 and a y size of 1.
        Assert.Equal(new Vector3(-2, 1, -1), refs.referencePlanes[0].transform.localScale);
        Assert.Equal(new Vector3(1.5f, 0, 20), refs.referencePlanes[0].transform.position);
        // enableTog turned this plane off.
        Assert.False(refs.referencePlanes[0].activeSelf);
        Assert.Equal(0.5f, refs.refs[0].mat.GetFloat("_opacityValue"));
        Assert.Same(refs.frontShader, refs.refs[0].mat.shader);
        // Render mode 1 puts the second material in queue 3005.
        Assert.Equal(3005, refs.refs[0].mat2.renderQueue);
        Assert.True(refs.ReferencesHolder.activeSelf);

        // Saved on a phone whose numbers have decimal commas, opened on one with points.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        // withRef is saved, then New clears the scene.
        app.Run("call Save_Load.showSaveProjectMenu on", "type Canvas/Save_Load/SaveProjectMenu/Menu/InputField withRef", "call Save_Load.saveNewProject", "wait 1",
            Menu, "click Canvas/Manager/menu/New", "wait 1");
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        // After New the slot is empty and the material's _hasRef is back to 0.
        Assert.Equal(string.Empty, refs.refs[0].path);
        Assert.Equal(0, refs.refs[0].mat.GetFloat("_hasRef"));
        Assert.True(refs.noRef != null); // the placeholder of the empty slots
        // The one saved project row is tapped and opened.
        app.Run(Menu, "click Canvas/Manager/menu/Open", "click Canvas/Manager/menu/Open/sub/Projects", "click Canvas/Save_Load/LoadProjectMenu/loadProjects/project(Clone)",
            "click Canvas/Save_Load/LoadProjectMenu/openProjectBtn", "wait 2");
        // Path, texture, width, offset and the off state come back from the file.
        Assert.Equal(png, refs.refs[0].path);
        Assert.Equal(4, refs.refDisplay.GetComponent<RawImage>().texture.width);
        Assert.Equal(2, refs.refs[0].width);
        Assert.Equal(1.5f, refs.refs[0].offset.x);
        Assert.False(refs.refs[0].active);

        // Removing clears the path, texture and flag, and disables the remove button.
        app.Run("click " + Refs + "removeBtn");
        Assert.Equal(string.Empty, refs.refs[0].path);
        Assert.Null(refs.refDisplay.GetComponent<RawImage>().texture);
        Assert.Equal(0, refs.refs[0].mat.GetFloat("_hasRef"));
        Assert.False(refs.removeBtn.interactable);

        // A width that is no number leaves the width as it was.
        app.Run("type " + Refs + "widthField abc");
        // The width stays 2.
        Assert.Equal(2, refs.refs[0].width);
    }

    [Fact]
    public void PreferencesCancelApplyAndPersistAcrossARestart()
    {
        // Not in a using block: it is disposed below, before the restart on the same data root.
        App app = new App();
        Preferences prefs = App.Get<Preferences>();
        // Changes followed by cancel are dropped: background stays 2 and the watermark stays on.
        app.Run(Menu, ShowPrefs, "choose " + Prefs + "background 0", "click " + Prefs + "RenderWatermarkTog", "call Preferences.cancel");
        Assert.False(prefs.PrefsMenu.activeSelf);
        Assert.Equal(2, prefs.background.value);
        Assert.True(prefs.RenderWatermarkTog.isOn);

        string matcaps = Path.Combine(app.Folder, "MyMatcaps");
        Directory.CreateDirectory(matcaps);
        WritePng(Path.Combine(matcaps, "m.png"), 4, 4, new Color32(90, 90, 200, 255));
        WritePng(Path.Combine(app.Folder, "back.png"), 6, 2, new Color32(0, 200, 0, 255));
        app.Run(Menu, ShowPrefs, "choose " + Prefs + "orientation 1");
        // A phone asks before turning to landscape.
        Assert.Contains("landscape mode is meant for devices with big screens", Commands.Show("Canvas"));
        // Yes accepts landscape. Background option 3 and setBackgroundPath pick back.png.
        app.Run("click Canvas/Message(Clone)/buttons/yes", "choose " + Prefs + "background 3", "call Preferences.setBackgroundPath");
        ClickRow(app, "back.png");
        // The matcaps folder is chosen by moving up with back and tapping MyMatcaps.
        app.Run("click Canvas/FileManager/selectBtn", "call Preferences.setMatcapsPath", "click Canvas/FileManager/backButton");
        ClickRow(app, "MyMatcaps");
        // No render yet, so no Renders folder: the file manager opens the app folder.
        app.Run("click Canvas/FileManager/selectBtn", "call Preferences.setRendersPath");
        ClickRow(app, "MyMatcaps");
        app.Run("click Canvas/FileManager/selectBtn");
        prefs.backgroundColorPicker.Color = new Color32(10, 20, 30, 255); // as the colour picker leaves it
        // Ads option 1 is logged as the Reduced state.
        Assert.Contains("Analytics: Ads State=Reduced", app.Run("choose " + Prefs + "adsDrop 1"));
        // Each click flips a toggle from its current state. Only applyPrefs stores them.
        app.Run("click " + Prefs + "showRecent", "click " + Prefs + "RenderWatermarkTog", "click " + Prefs + "startWithEmptySceneTog",
            "click " + Prefs + "stylusOnlyModeTog", "call Preferences.applyPrefs");
        Assert.False(prefs.PrefsMenu.activeSelf);
        Assert.Equal(6, prefs.backgroundImage.texture.width);
        // The current scene is untouched; the empty-scene option acts at start.
        Assert.Single(App.Get<ObjectsManager>().objects);

        // A finger stroke does not sculpt in stylus only mode.
        Vector3[] before = App.Get<ObjectsManager>().objects[0].mesh.vertices;
        // A finger drag across the object leaves every vertex as it was.
        app.Run("drag 340 640 380 640");
        Assert.Equal(before, App.Get<ObjectsManager>().objects[0].mesh.vertices);

        app.Dispose();
        using App again = new App(app.DataRoot);
        // After the restart: an empty scene, no welcome screen, landscape, the same background
        // texture and colour, the stored options, and one matcap, from the folder's single PNG.
        prefs = App.Get<Preferences>();
        Assert.Empty(App.Get<ObjectsManager>().objects);
        Assert.False(App.Get<Save_Load>().welcome.activeSelf);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        Assert.Equal(6, prefs.backgroundImage.texture.width);
        Assert.Equal(new Color32(10, 20, 30, 255), (Color32)prefs.backgroundImage.color);
        Assert.False(Preferences.renderWatermark);
        Assert.True(Preferences.stylusOnlyMode);
        Assert.Equal(1, prefs.adsDrop.value);
        Assert.Equal(matcaps + "/", Preferences.rendersPath);
        Assert.Single(AssetsLoader.matcapsLoaded);
    }

    static Transform[] AddOnRows(IAPmanager iap)
    {
        // Child 0 of the holder is skipped; the remaining children are the add-on rows.
        Transform holder = iap.iapsHolder.transform;
        return Enumerable.Range(1, holder.childCount - 1).Select(holder.GetChild).ToArray();
    }

    static string[] Prices(IAPmanager iap)
    {
        // Each row's price label is the Text at child 2, then child 0.
        return AddOnRows(iap).Select(r => r.GetChild(2).GetChild(0).GetComponent<Text>().text).ToArray();
    }

    /// <summary>The billing stand-in is unpaid; only a test may make it paid.</summary>
    [Fact]
    public void AddOnsAreListedUnpaidPurchasesFailPaidOnesAreAdded()
    {
        using App app = new App();
        IAPmanager iap = App.Get<IAPmanager>();
        // loadIaps shows the panel with three add-ons at $0.99.
        app.Run("call IAPmanager.loadIaps");
        Assert.True(iap.iapPanel.activeSelf);
        Transform[] rows = AddOnRows(iap);
        Assert.Equal(new[] { "Import formats", "Custom matcaps", "Custom alphas" }, rows.Select(r => r.GetChild(1).GetComponent<Text>().text));
        Assert.Equal(new[] { "$0.99", "$0.99", "$0.99" }, Prices(iap));

        // In order: a buy on the first add-on, three donations and a restore, all unpaid.
        string log = app.Run("click Canvas/IAPmanager/iapPanel/iaps/addon(Clone)/buy", "call Manager.showDonationMenu on", "call IAPmanager.Donation1",
            "call IAPmanager.Donation5", "call IAPmanager.Donation10", "call IAPmanager.RestorePurchases");
        foreach (string id in new[] { "import_formats", "donation1", "donation5", "donation10" }) Assert.Contains("purchase of " + id + " failed", log);
        Assert.Contains("RestorePurchases FAIL. Not supported", log);
        Assert.Equal(new[] { "$0.99", "$0.99", "$0.99" }, Prices(iap));
        Assert.False(IAPmanager.check.import_formats());
        // A failed donation leaves the donate menu open.
        Assert.True(iap.donateMenu.activeSelf);

        // The private static field "paid" on UnityPurchasing is set by reflection.
        FieldInfo paid = typeof(UnityEngine.Purchasing.UnityPurchasing).GetField("paid", BindingFlags.NonPublic | BindingFlags.Static);
        paid.SetValue(null, true);
        // finally resets the field even when Run throws, so later tests see it unpaid.
        try
        {
            app.Run("click Canvas/IAPmanager/iapPanel/iaps/addon(Clone)/buy", "call IAPmanager.Donation5");
        }
        finally
        {
            paid.SetValue(null, false);
        }
        // The bought add-on reads Added and its check passes. The paid donation closes the donate
        // menu.
        Assert.Equal(new[] { "Added", "$0.99", "$0.99" }, Prices(iap));
        Assert.True(IAPmanager.check.import_formats());
        Assert.False(iap.donateMenu.activeSelf);
    }

    [Fact]
    public void InterstitialAdIsShownAfterAnActionOnceLoaded()
    {
        using App app = new App();
        // No ad is loaded yet, so an action shows none.
        Assert.DoesNotContain("Ad: interstitial shown", app.Run(Menu, "click Canvas/Manager/menu/New", "wait 1"));
        // The loader asks for an ad three minutes after start.
        app.Run(Menu, "click Canvas/Manager/menu/Preferences", "choose Canvas/Preferences/PrefsMenu/adsDrop 1", "wait 200");
        // After 200 seconds, past three minutes, an undo shows the ad and clears the wait screen.
        // The redo right after finds no ad.
        Assert.Contains("Ad: interstitial shown", app.Run("click Canvas/ObjectsManager/undoBtn", "wait 1"));
        Assert.False(App.Get<a_d>().waitAdScreen.activeSelf);
        Assert.DoesNotContain("Ad: interstitial shown", app.Run("click Canvas/ObjectsManager/redoBtn", "wait 1"));
        // With "Reduce ads" the next one loads four minutes after the last, not three.
        Assert.DoesNotContain("Ad: interstitial shown", app.Run("wait 200", "click Canvas/ObjectsManager/undoBtn", "wait 1"));
        // About 203 seconds after the last ad, an undo shows none. About 60 seconds later, past
        // four minutes, a redo does.
        Assert.Contains("Ad: interstitial shown", app.Run("wait 60", "click Canvas/ObjectsManager/redoBtn", "wait 1"));
    }

    [Fact]
    public void MenuScreensLinksAndOutsideTaps()
    {
        using App app = new App();
        Manager manager = App.Get<Manager>();
        // The grid button flips the grid's visibility.
        bool grid = manager.grid.activeSelf;
        app.Run("click Canvas/Manager/gridBtn");
        Assert.NotEqual(grid, manager.grid.activeSelf);

        string log = app.Run("call Manager.facebookGroup", "call Manager.sendMail", "call Manager.sendFeedback 1", "call Manager.shareIt");
        // The patterns check only the shape of each link and mail address.
        Assert.Matches(@"OpenURL: https://www\.facebook\.com/groups/\w+/\n", log);
        Assert.Matches(@"OpenURL: mailto:contact@[\w.]+\n", log);
        Assert.Matches(@"OpenURL: mailto:feedback@[\w.]+\?subject=\[[^\]]+\]\[Feature\]\n", log);
        // Sharing reaches the native initialize call with 4.
        Assert.Contains("Main.initialize(com.unity3d.player.UnityPlayerActivity, 4)", log);

        // About and the quick guide stay up for a tap on their page and go for a tap outside it.
        foreach (string[] show in new[] { new[] { Menu, "click Canvas/Manager/menu/About" }, new[] { "call Manager.showGuideNow on" } })
        {
            // A one-command list opens the quick guide, and the other list opens About.
            app.Run(show);
            GameObject screen = show.Length == 1 ? manager.quickGuide : manager.about;
            Vector2 page = PointerInput.ScreenPosition(screen.transform.Find("page").gameObject);
            // A tap at the centre of the page keeps the screen open. A tap at (5,5), outside the
            // page, closes it.
            app.Run("wait 1", "touch down " + page.x + " " + page.y, "touch up " + page.x + " " + page.y, "wait 1");
            Assert.True(screen.activeSelf);
            app.Run("touch down 5 5", "touch up 5 5");
            Assert.False(screen.activeSelf);
        }
    }

    [Fact]
    public void ImageViewerShowsTheTappedRender()
    {
        using App app = new App();
        ImageViewer viewer = App.Get<ImageViewer>();
        // After the render, tapping its image opens the viewer on the same texture.
        app.Run("click Canvas/Cam/renderBtn", "wait 1", "click Canvas/Cam/RenderObj/RenderImage");
        Assert.True(viewer.gameObject.activeSelf);
        Assert.Same(App.Get<Cam>().RenderImage.texture, viewer.imageDisplay.texture);
        Vector2 size = viewer.imageDisplayRect.sizeDelta;
        // Two fingers moving apart zoom in, up to twice the size.
        app.Run("touch down 300 640 0 420 640 1", "touch move 200 640 0 520 640 1", "touch up 200 640 0 520 640 1");
        // The fingers go from 120 to 320 pixels apart, more than double, so the size stops at
        // twice.
        Assert.Equal(size * 2, viewer.imageDisplayRect.sizeDelta);
        app.Run("call ImageViewer.close");
        Assert.False(viewer.gameObject.activeSelf);
        // Closing drops the texture.
        Assert.Null(viewer.imageDisplay.texture);

        // A square community render keeps its shape: as high as the screen's render, as wide as high.
        using WebSiteProcess site = new WebSiteProcess();
        // Opens the community page and taps the first work's image.
        app.Run("call LoadWork.show", "click Canvas/Community/content/work(Clone)#0/frame/image");
        Assert.Equal(new Vector2(size.y, size.y), viewer.imageDisplayRect.sizeDelta);
    }

    [Fact]
    public void StatusDebuggerAndWidgets()
    {
        using App app = new App();
        SystemStatus status = App.Get<SystemStatus>();
        // The clock shows hours and minutes, and the battery bar's x scale is the battery level.
        Assert.Matches(@"^\d\d:\d\d$", status.timeText.text);
        Assert.Equal(SystemInfo.batteryLevel, status.batterieRect.localScale.x);
        // The text is keyed by "fps". After a short wait the panel shows it followed by a newline.
        Debugger.Log("fps", "30 fps");
        app.Run("wait 0.1");
        Assert.Equal("30 fps\n", App.Get<Debugger>().textContent.text);

        // A switch flips and tells its handler.
        myToggle culling = Find("Canvas/Sculpter/backFaceCulling").GetComponent<myToggle>();
        // The toggle's state and Sculpter.backFaceCulling flip together.
        bool on = culling.isOn;
        app.Run("click Canvas/Sculpter/backFaceCulling");
        Assert.Equal(!on, culling.isOn);
        Assert.Equal(!on, Sculpter.backFaceCulling);

        // A header drags its panel, which then offers close and reset.
        app.Run("click Canvas/Sculpter/sculptToolsBtn");
        // The tools button shows the panel, and the header's parent is the panel.
        GameObject header = Find("Canvas/Mode/sculptToolsPanel/header");
        Transform panel = header.transform.parent;
        Vector3 start = panel.position;
        Vector2 at = PointerInput.ScreenPosition(header);
        // The header is pressed where it is drawn, then the finger moves by (+100, -200).
        app.Run($"press Canvas/Mode/sculptToolsPanel/header {at.x} {at.y}", $"touch move {at.x + 100} {at.y - 200}", $"touch up {at.x + 100} {at.y - 200}");
        // The panel moves by exactly the finger's offset. Reset brings it back and hides the close
        // button.
        Assert.Equal(start + new Vector3(100, -200, 0), panel.position);
        app.Run("click Canvas/Mode/sculptToolsPanel/resetBtn");
        Assert.Equal(start, panel.position);
        Assert.False(panel.Find("closeBtn").gameObject.activeSelf);

        // Spinners turn and blinkers fade while shown.
        GameObject spinner = App.Get<LoadWork>().spinner, blink = Find("Canvas/Sculpter/waitingScreen/blink");
        // Activating the parents shows the spinner and the blinker.
        spinner.transform.parent.gameObject.SetActive(true);
        blink.transform.parent.gameObject.SetActive(true);
        float alpha = blink.GetComponent<Image>().color.a;
        // 0.3 seconds later the spinner has turned and the blinker's alpha has changed.
        app.Run("wait 0.3");
        Assert.NotEqual(0, spinner.transform.eulerAngles.z);
        Assert.NotEqual(alpha, blink.GetComponent<Image>().color.a);
    }
}
