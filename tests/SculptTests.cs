// Tests of sculpt strokes and brush settings, the gizmos and transform fields, the mesh menu, the
// modes and the shading. The sphere sits at the origin and the main camera looks at it from
// (0,0,-10), so a drag near the screen centre (360,640) runs over it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SculptTests
{
    const string Stroke = "drag 400 640 440 660";
    const string Undo = "click Canvas/ObjectsManager/undoBtn";
    const string Symmetry = "click Canvas/Sculpter/symmetryPanel/symmetry";
    const string Mesh = "type Canvas/MeshManager/meshMenu/";
    const string Gizmos = "click Canvas/GizmosManager/gizmosTools/";
    const string Snap = "type Canvas/GizmosManager/settingsPanel/";

    static Vector3[] Verts() { return App.Get<ObjectsManager>().objects[0].mesh.vertices; }

    /// <summary>Runs the commands and returns how far each vertex of the first object moved.</summary>
    static Vector3[] Moves(App app, out Vector3[] before, params string[] commands)
    {
        Vector3[] b = before = Verts();
        app.Run(commands);
        return Verts().Select((v, i) => v - b[i]).ToArray();
    }

    static int Count(Vector3[] moves) { return moves.Count(m => m.magnitude > 1e-5f); }

    /// <summary>1 when every moved vertex went outward, -1 when every one went inward, 0 otherwise.</summary>
    static int Direction(Vector3[] before, Vector3[] moves)
    {
        int[] signs = moves.Select((m, i) => m.magnitude > 1e-5f ? Math.Sign(Vector3.Dot(m, before[i])) : 0).Where(s => s != 0).ToArray();
        return signs.Length > 0 && signs.All(s => s == signs[0]) ? signs[0] : 0;
    }

    /// <summary>How far the moves are from mirror images of each other across the plane normal to an axis.</summary>
    static float Asymmetry(Vector3[] before, Vector3[] moves, int axis)
    {
        float sum = 0;
        for (int i = 0; i < before.Length; i++)
        {
            Vector3 mirror = before[i];
            mirror[axis] = -mirror[axis];
            int k = 0;
            for (int j = 1; j < before.Length; j++) if ((before[j] - mirror).sqrMagnitude < (before[k] - mirror).sqrMagnitude) k = j;
            Vector3 flipped = moves[i];
            flipped[axis] = -flipped[axis];
            sum += (flipped - moves[k]).magnitude;
        }
        return sum;
    }

    /// <summary>A data root whose app folder holds a black image in its subfolder FOLDER, loaded at start.</summary>
    static string RootWithBlackImage(string folder)
    {
        string root = Path.Combine(Path.GetTempPath(), "sculpt-tests", Guid.NewGuid().ToString("N"));
        folder = Path.Combine(App.FolderOf(root), folder);
        Directory.CreateDirectory(folder);
        Texture2D black = new Texture2D(4, 4);
        black.SetPixels32(Enumerable.Repeat(new Color32(0, 0, 0, 255), 16).ToArray());
        File.WriteAllBytes(Path.Combine(folder, "black.png"), black.EncodeToPNG());
        return root;
    }

    /// <summary>A tap on a UI object that has no unique path (copies of a template).</summary>
    static void Click(App app, GameObject target)
    {
        Assert.True(PointerInput.Click(target));
        app.Player.Settle();
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
    }

    static string DragFrom(GameObject handle, float dx, float dy)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(handle.transform.position);
        return $"drag {p.x} {p.y} {p.x + dx} {p.y + dy}";
    }

    [Fact]
    public void ToolZeroStrokeMovesHitVerticesOutwardUndoRestoresAndSymmetryMirrors()
    {
        using App app = new App();
        Vector3[] moves = Moves(app, out Vector3[] before, Stroke);
        Assert.InRange(Count(moves), 50, 641);
        Assert.Equal(1, Direction(before, moves));
        app.Run(Undo);
        Assert.Equal(before, Verts());

        // Symmetry x is on at start; -1 is none. Off-centre, so that no mirror plane holds the stroke.
        app.Run("call Sculpter.showSymmetry");
        foreach (int axis in new[] { -1, 0, 1, 2 })
        {
            moves = Moves(app, out before, Symmetry + new[] { "None", "X", "Y", "Z" }[axis + 1], "drag 420 700 440 720");
            app.Run(Undo);
            for (int a = 0; a < 3; a++)
            {
                float asymmetry = Asymmetry(before, moves, a);
                Assert.True(a == axis ? asymmetry < 0.01f : asymmetry > 1, "axis " + a + " with symmetry " + axis);
            }
        }
        Assert.Equal("z", App.Get<Sculpter>().currentSymmetryText.text);
    }

    [Fact]
    public void EveryOtherToolChangesTheMesh()
    {
        using App app = new App();
        app.Run("click Canvas/Sculpter/sculptToolsBtn");
        for (int tool = 1; tool < 10; tool++)
        {
            Vector3[] moves = Moves(app, out _, "click Canvas/Mode/sculptToolsPanel/tool" + tool, Stroke);
            Assert.Equal(tool, App.Get<sculptToolsSelection>().selectedToolIndex);
            Assert.True(Count(moves) > 10, "tool " + tool);
        }
    }

    [Fact]
    public void InvertAndQuickInvertFlipTheDirection()
    {
        using App app = new App();
        Sculpter sculpter = App.Get<Sculpter>();
        // A tap on the quick invert button inverts the strokes.
        Vector3[] moves = Moves(app, out Vector3[] before, "click Canvas/Sculpter/quickInvertBtn", Stroke);
        Assert.Equal(-1, Direction(before, moves));
        app.Run(Undo);

        // Held by one finger through another finger's stroke, it flips that stroke back outward.
        moves = Moves(app, out before, "press Canvas/Sculpter/quickInvertBtn 600 100", "touch down 400 640 1", "touch move 420 650 1",
            "touch move 440 660 1", "touch up 440 660 1", "touch up 600 100");
        Assert.Equal(1, Direction(before, moves));
        Assert.True(sculpter.isInvert);
        Assert.Equal(1, sculpter.quickInvert);
    }

    [Fact]
    public void SizeStrengthAndBackFaceCullingSetWhatAStrokeReaches()
    {
        using App app = new App();
        Sculpter sculpter = App.Get<Sculpter>();
        // A drag anywhere on the size panel sets the size (the camera stays still); the release closes the panel.
        Quaternion view = Camera.main.transform.rotation;
        app.Run("call Sculpter.showSize", "press Canvas/Sculpter/dragPanel 100 200", "touch move 400 200");
        Assert.Equal(1, sculpter.brushRadius);
        Assert.Equal(1, sculpter.sizeFill.fillAmount);
        Assert.True(sculpter.previewBrushTrack.activeSelf);
        Assert.Equal(720, sculpter.previewBrushTrack.GetComponent<Shape>().size);
        app.Run("touch up 400 200");
        Assert.False(sculpter.previewBrushTrack.activeSelf || sculpter.dragPanel.activeSelf);
        Assert.Equal(view, Camera.main.transform.rotation);

        // A brush this size takes the whole sphere, unless back-face culling keeps the far side.
        app.Run("call Sculpter.showSymmetry", Symmetry + "None");
        string centre = "drag 350 640 370 640";
        Assert.Equal(642, Count(Moves(app, out _, centre)));
        Vector3[] moves = Moves(app, out Vector3[] before, "click Canvas/Sculpter/backFaceCulling", centre);
        Vector3 forward = Camera.main.transform.forward;
        Assert.True(Sculpter.backFaceCulling);
        Assert.InRange(Count(moves), 100, 500);
        Assert.DoesNotContain(Enumerable.Range(0, 642), i => moves[i].magnitude > 1e-5f && Vector3.Dot(before[i].normalized, forward) > 0.2f);

        app.Run("call Sculpter.showStrength", "press Canvas/Sculpter/dragPanel 400 200", "touch move 100 200", "touch up 100 200");
        Assert.Equal(0, sculpter.strength);
        Assert.Equal(0, sculpter.strengthFill.fillAmount);
        Assert.Equal(0, Count(Moves(app, out _, Stroke)));
    }

    [Fact]
    public void SmoothingPreviewBrushAlphaAndFalloffShapeTheStroke()
    {
        using App app = new App(RootWithBlackImage("Alphas"));
        Vector3[] moves = Moves(app, out Vector3[] before, "click Canvas/Sculpter/smoothingBtn", Stroke);
        Assert.Equal(-1, Direction(before, moves));
        app.Run(Undo);
        Assert.Equal(0, Count(Moves(app, out _, "click Canvas/Sculpter/smoothingBtn", "call Sculpter.PreviewBrush on", Stroke)));

        // Alpha 2 is the black image of the app folder: it lets nothing through...
        brushSelection brushes = App.Get<brushSelection>();
        app.Run("call Sculpter.PreviewBrush off", "call brushSelection.ShowAlphaMenu on", "click Canvas/brushSelection/alphaMenu/alphas/container/brusheButton#2");
        Assert.Same(brushes.brushes[2], brushes.BrushDisplay.texture);
        Assert.False(brushes.alphaMenu.activeSelf);
        Assert.Equal(0, Count(Moves(app, out _, Stroke)));

        // ...but the falloff curve, averaged with it, does.
        moves = Moves(app, out before, "click Canvas/Sculpter/falloffToggle", Stroke);
        Assert.True(App.Get<Sculpter>().falloffToggle.isOn);
        Assert.Equal(100, App.Get<Bezier>().PreviewImage.texture.width);
        Assert.Equal(1, Direction(before, moves));
        // The samples run evenly from anchor to anchor, so those of the scene's S curve mirror each other through its centre.
        Vector2[] samples = App.Get<Bezier>().curve.points;
        Assert.All(Enumerable.Range(0, samples.Length), k => Near(-samples[k], samples[samples.Length - 1 - k]));

        // An alpha white in its lower rows only: the brush reads x as its column and y as its row.
        brushes.brushes[2].SetPixels32(Enumerable.Range(0, 16).Select(i => i < 8 ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 255)).ToArray());
        app.Run("call brushSelection.ShowAlphaMenu on", "click Canvas/brushSelection/alphaMenu/alphas/container/brusheButton#2");
        Assert.Equal((1f, 0f), (brushes.brushesAlphas[2].getValue(0.9f, 0.1f), brushes.brushesAlphas[2].getValue(0.1f, 0.9f)));
    }

    [Fact]
    public void GizmoDragsMoveScaleAndRotateWithSnapping()
    {
        using App app = new App();
        GizmosManager gizmos = App.Get<GizmosManager>();
        ObjectsManager.Objects sphere = App.Get<ObjectsManager>().objects[0];
        Transform t = sphere.go.transform;
        app.Run("click Canvas/GizmosManager/gizmosBtn", Gizmos + "move", "call GizmosManager.showSettings");
        Assert.True(gizmos.gizmosHolder.activeInHierarchy);

        app.Run(DragFrom(gizmos.movingAxis.Axis[0], -110, 0));
        Near(new Vector3(-2.2f, 0, 0), t.position);
        app.Run(Snap + "snapPos 0.75", DragFrom(gizmos.movingAxis.Axis[0], 110, 0));
        Near(new Vector3(0.05f, 0, 0), t.position);
        Assert.Equal(t.position, sphere.Position);

        app.Run(Gizmos + "scale", Snap + "snapScale 0.5", DragFrom(gizmos.scalers.Axis[1], 0, 60));
        Near(new Vector3(1, 2, 1), t.localScale);
        Assert.Equal(t.localScale, sphere.Scale);

        // Rotate: the cursor turns 80 degrees about the object's centre on screen, snapped to 90.
        app.Run(Gizmos + "rotate", Snap + "snapRot 45");
        Vector3 centre = Camera.main.WorldToScreenPoint(t.position);
        Vector3 start = Camera.main.WorldToScreenPoint(gizmos.rotaters.Axis[0].transform.position);
        app.Run($"drag {start.x} {start.y} {centre.x + 35} {centre.y + 197}");
        Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0), t.rotation) < 0.01f, t.eulerAngles.ToString());
        Assert.Equal("45.00", gizmos.snapRot.text);
    }

    [Fact]
    public void TransformFieldsAndResetSetTheObjectTransform()
    {
        using App app = new App();
        ObjectsManager.Objects sphere = App.Get<ObjectsManager>().objects[0];
        Transform t = sphere.go.transform;
        app.Run("call MeshManager.showMeshMenu", Mesh + "posX 2", Mesh + "scaleY -3", Mesh + "rotZ 30");
        Near(new Vector3(2, 0, 0), t.position);
        Near(new Vector3(1, 3, 1), t.localScale);
        Assert.Equal("3", App.Get<MeshManager>().scaleInput[1].text);
        Near(new Vector3(0, 0, 30), t.eulerAngles);
        Near(t.eulerAngles, sphere.Rotation);

        app.Run("call MeshManager.resetTransform 0", "call MeshManager.resetTransform 1", "call MeshManager.resetTransform 2");
        Near(Vector3.zero, t.position);
        Near(Vector3.one, t.localScale);
        Near(Vector3.zero, t.eulerAngles);
        Assert.Equal(Vector3.one, sphere.Scale);
        MeshManager meshManager = App.Get<MeshManager>();
        Assert.Equal(new[] { "0", "1", "0" }, new[] { meshManager.positionInput[0].text, meshManager.scaleInput[1].text, meshManager.rotationInput[2].text });
        app.Run(Mesh + "posY 1");
        Near(new Vector3(0, 1, 0), t.position);
    }

    [Fact]
    public void MeshMenuFlipsSubdividesAndWorksTheMask()
    {
        using App app = new App();
        ObjectsManager objects = App.Get<ObjectsManager>();
        for (int axis = 0; axis < 3; axis++)
        {
            Vector3[] before = Verts();
            app.Run("call MeshManager.flipMesh " + axis);
            Vector3 flip = Vector3.one;
            flip[axis] = -1;
            Assert.Equal(before.Select(v => Vector3.Scale(v, flip)), Verts());
            // It still faces outward, and its collider holds it: the triangle a ray hits lies where the ray hits.
            Vector3[] now = Verts();
            Assert.All(objects.objects[0].mesh.normals.Zip(now), p => Assert.True(Vector3.Dot(p.First, p.Second) > 0));
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(420, 640)), out RaycastHit hit));
            Assert.True(Vector3.Distance(now[objects.objects[0].mesh.triangles[3 * hit.triangleIndex]], hit.point) < 0.3f);
        }

        // Subdivision runs on a worker thread while frames go on; the waiting screen goes when it is done.
        app.Run("call MeshManager.subdevideMesh");
        GameObject waiting = App.Get<Sculpter>().waitingScreen;
        app.Until(() => !waiting.activeSelf);
        Mesh mesh = objects.objects[0].mesh;
        Assert.Equal(4 * 1280, mesh.triangles.Length / 3);
        Assert.Equal(2562, mesh.vertexCount);

        // Flipping a clear mask masks everything: the new object is the whole mesh.
        app.Run("call MeshManager.flipMask");
        Assert.All(mesh.colors, c => Assert.Equal(0, c.a));
        app.Run("call MeshManager.createMeshFromMask");
        Assert.Equal(2, objects.objects.Count);
        Assert.Equal("Sphere mask", objects.currentSculpter.name);
        Assert.Equal(5120, objects.objects[1].mesh.triangles.Length / 3);
        app.Run("call MeshManager.clearMask");
        Assert.All(objects.objects[1].mesh.colors, c => Assert.Equal(1, c.a));

        app.Run("call MeshManager.hideMask on", "call MeshManager.remesh");
        Assert.All(objects.objects, o => Assert.Equal(1, o.mat.GetFloat("_hideMask")));
        Assert.True(objects.objects[1].mesh.colors.Distinct().Count() > 10);

        // Solo view hides layer 11, the objects not selected.
        app.Run("call MeshManager.soloView on");
        Assert.Equal(0, Camera.main.cullingMask & (1 << 11));
        app.Run("call MeshManager.soloView off");
        Assert.NotEqual(0, Camera.main.cullingMask & (1 << 11));
    }

    [Fact]
    public void VertexPaintColoursAndMaskingProtectsVertices()
    {
        using App app = new App();
        Mesh mesh = App.Get<ObjectsManager>().objects[0].mesh;
        app.Run("click Canvas/Mode", "click Canvas/Mode/container/Vertex paint");
        Assert.Equal(Mode.modes.vertexpaint, Mode.CurrentMode);
        Assert.Equal("Vertex paint", Commands.Find("Canvas/Mode/Text").GetComponent<UnityEngine.UI.Text>().text);
        Color[] colours = mesh.colors;
        Assert.Equal(0, Count(Moves(app, out _, Stroke)));
        Color[] painted = mesh.colors;
        Color red = App.Get<Sculpter>().paintColor.Color;
        int[] changed = Enumerable.Range(0, painted.Length).Where(i => painted[i] != colours[i]).ToArray();
        Assert.InRange(changed.Length, 50, 641);
        Func<Color, float> off = c => Math.Abs(c.r - red.r) + Math.Abs(c.g - red.g) + Math.Abs(c.b - red.b);
        Assert.All(changed, i => Assert.True(off(painted[i]) < off(colours[i]) && painted[i].a == 1));

        // A masking stroke lowers the mask alpha; a sculpt stroke then leaves the fully masked vertices.
        app.Run("click Canvas/Mode", "click Canvas/Mode/container/Masking");
        Assert.Equal(0, Count(Moves(app, out _, Stroke)));
        Color[] masked = mesh.colors;
        Assert.Contains(masked, c => c.a == 0);
        app.Run("click Canvas/Mode", "click Canvas/Mode/container/Sculpt");
        Vector3[] moves = Moves(app, out _, Stroke);
        Assert.True(Count(moves) > 50);
        Assert.DoesNotContain(Enumerable.Range(0, moves.Length), i => masked[i].a == 0 && moves[i] != Vector3.zero);
    }

    [Fact]
    public void MatcapFlatShadingAndObjectColourWithRecentColours()
    {
        using App app = new App(RootWithBlackImage("Matcaps"));
        ObjectsManager.Objects sphere = App.Get<ObjectsManager>().objects[0];
        MatSelection mats = App.Get<MatSelection>();
        app.Run("call MatSelection.ShowMatsMenu on");
        Click(app, mats.matsBtns[1].gameObject);
        Assert.Equal(1, sphere.matIndex);
        Assert.Same(mats.mats[1].sprite, sphere.mat.GetTexture("_MatCap"));

        app.Run("click Canvas/MatSelection/matsMenu/flatShadedToggle");
        Assert.Equal("Flat", sphere.mat.shader.name);
        app.Run("click Canvas/MatSelection/matsMenu/flatShadedToggle");
        Assert.Equal("Matcap", sphere.mat.shader.name);

        // The object colour: the picker opens; a press on its box sets saturation and value, a press on its ring
        // the hue: green at the lower left, blue at the lower right. Nothing is sculpted through it.
        GetColorPicker objectColor = App.Get<ColorPicker>().GetColorPicker;
        app.Run("click Canvas/ColorPicker/objectColor");
        CustomColorPicker picker = objectColor.myColorPicker.GetComponent<CustomColorPicker>();
        Assert.True(picker.gameObject.activeSelf);
        Assert.Equal("Object color", picker.headerText.text);
        const string Body = "Canvas/ColorPicker(Clone)/body/";
        Vector3 centre = picker.Circle.transform.position;
        string[] Tap(string part, float dx, float dy) => new[] { $"press {Body}{part} {centre.x + dx} {centre.y + dy}", $"touch up {centre.x + dx} {centre.y + dy}" };
        Vector3[] before = Verts();
        foreach ((float dx, float hue) in new[] { (-87f, 1 / 3f), (87f, 2 / 3f) })
        {
            app.Run(Tap("Box", 60, 60));
            app.Run(Tap("Circle", dx, -50));
            Color.RGBToHSV(sphere.color, out float h, out float sat, out float v);
            Assert.Equal(hue, h, 2);
            Assert.Equal((1f, 1f), (sat, v));
            Assert.Equal(sphere.color, sphere.mat.GetColor("_Color"));
        }
        Assert.Equal(before, Verts());

        // Recent colours: add, then a long press on one for replace (by the current colour) and delete.
        Transform recent = picker.recentColorsHolder.transform;
        app.Run("click " + Body + "recentColors/add");
        Color32 blue = picker.col;
        Assert.Equal($"{blue.r},{blue.g},{blue.b} ", PlayerPrefs.GetString("recentColors"));
        Assert.Equal(3, recent.childCount);
        app.Run(Tap("Circle", -87, -50));
        Color32 green = picker.col;
        string longPress = "press " + Body + "recentColors/recent(Clone) 10 10";
        app.Run(longPress, "wait 0.5", "touch up 10 10", "click " + Body + "deletePanel/replace");
        Assert.Equal($"{green.r},{green.g},{green.b} ", PlayerPrefs.GetString("recentColors"));
        Assert.Equal(green, (Color32)sphere.color);
        app.Run(longPress, "wait 0.5", "touch up 10 10", "click " + Body + "deletePanel/delete");
        Assert.Equal(string.Empty, PlayerPrefs.GetString("recentColors"));
        Assert.Equal(2, recent.childCount);
        app.Run("click " + Body + "done");
        Assert.False(picker.gameObject.activeSelf);
    }
}
