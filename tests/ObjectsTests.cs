/*
 * Drives the app with player commands to test its objects. The tests cover creating primitives
 * from the prims panel (at once or by dragging), the objects list and its long-press menu,
 * mirroring with OBJ and STL export, undo and redo, and the unsaved-changes dialogs. Each test
 * starts a new App, with its static fields reset and a fresh data root, and reads state back
 * through App.Get and Commands.Find. The constants are UI paths and command prefixes. The helpers
 * chain the usual steps: Create opens a prims page, clicks a list entry, then calls createNow.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ObjectsTests
{
    /// <summary>
    /// Buttons of the pop-up message, which exists only as an instantiated clone while a dialog is
    /// open.
    /// </summary>
    const string Dialog = "Canvas/Message(Clone)/buttons/";
    const string Prims = "Canvas/PrimitiveManager/primsPanel/";
    const string ShowPrims = "call PrimitiveManager.showPrims";
    const string Mesh = "type Canvas/MeshManager/meshMenu/";
    const string ShowMesh = "call MeshManager.showMeshMenu";
    const string New = "click Canvas/Manager/menu/New";
    const string Menu = "call Manager.ShowMenu";
    const string Row = "Canvas/ObjectsManager/objectsList/container/object(Clone)";

    /// <summary>
    /// Looked up on each access, so it always gives the instance of the current App.
    /// </summary>
    static ObjectsManager Objects { get { return App.Get<ObjectsManager>(); } }

    /// <summary>Picks primitive i in the prims list (0-3 primitives, 4 the base mesh) and creates it.</summary>
    static void Create(App app, int i)
    {
        // Indices 0-3 open the primitives page and 4 opens the base-mesh page.
        app.Run(ShowPrims, "click " + Prims + (i < 4 ? "primsBtn" : "baseBtn"));
        Transform list = Commands.Find(Prims + "primsList/container").transform;
        // Child 0 of the container is skipped: primitive i is child i + 1 and the base mesh is
        // child 1. For example, i = 2 clicks child 3 and i = 4 clicks child 1.
        PointerInput.Click(list.GetChild(i < 4 ? i + 1 : 1).GetChild(0).gameObject);
        app.Run("call PrimitiveManager.createNow");
    }

    static string Screen(Vector3 world)
    {
        // Truncated to whole pixels and joined as "x y", the form the press and drag commands
        // take.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return (int)p.x + " " + (int)p.y;
    }

    static void LongPress(App app, int row, int item)
    {
        // Holding the row for 0.5 s opens its pop-up menu; the item index then picks the menu
        // entry.
        app.Run($"press {Row}#{row} 40 40", "wait 0.5");
        Assert.True(Objects.popUp.activeSelf);
        app.Run("touch up 40 40", "call ObjectsManager.popSelectedItem " + item);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void NewProjectAndExitAskOnlyWhenThereAreUnsavedChanges()
    {
        using App app = new App();
        // Kept so the test can show below that New destroyed it: a destroyed GameObject tests as
        // false.
        GameObject first = Objects.objects[0].go;
        app.Run(Menu, New);
        Assert.False(first);
        Assert.Single(Objects.objects);
        // With nothing unsaved, New shows no dialog, so looking the dialog up throws.
        Assert.Throws<System.ArgumentException>(() => Commands.Find("Canvas/Message(Clone)"));

        Create(app, 2);
        app.Run(Menu, New);
        Assert.Contains("title \"Unsaved changes\"", app.Run("show Canvas/Message(Clone)"));
        // Clicking "no" keeps the project as it is, so both objects remain.
        app.Run("click " + Dialog + "no");
        Assert.Equal(2, Objects.objects.Count);
        app.Run(Menu, New, "click " + Dialog + "yes");
        Assert.Equal(new[] { "Sphere" }, Objects.objects.Select(o => o.go.name));
        Assert.True(Save_Load.saved);

        // Right after New nothing is unsaved, and this button of the exit dialog leaves the app
        // running.
        app.Run("call Manager.exit", "click " + Dialog + "yes"); // the saved project's dialog: labelled "No"
        Assert.False(EngineHost.quitRequested);
        Create(app, 1);
        app.Run("call Manager.exit");
        Assert.Contains("You have unsaved changes", app.Run("show Canvas/Message(Clone)"));
        app.Run("click " + Dialog + "yes");
        // With a new primitive unsaved, confirming the warning quits.
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void EachPrimitiveAndTheBaseMeshIsCreatedFromThePrimsList()
    {
        using App app = new App();
        string[] names = { "Sphere", "Plane", "Cube", "Torus", "Pebble" };
        // Expected vertex counts, index-matched to the names above.
        int[] verts = { 642, 121, 602, 1152, 6 };
        for (int i = 0; i < 5; i++)
        {
            Create(app, i);
            // Object 0 is the starting sphere, so the i-th created object sits at i + 1 and
            // becomes the selected one.
            ObjectsManager.Objects o = Objects.objects[i + 1];
            Assert.Equal(names[i], o.go.name);
            Assert.Equal(verts[i], o.mesh.vertexCount);
            Assert.Equal(i + 1, Objects.currentSculpterIndex);
            // Object k's row is child k + 1 of the list container, so the row of the new object
            // (index i + 1) is child i + 2.
            Assert.Equal(names[i], Commands.Find(Row).transform.parent.GetChild(i + 2).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        }
        // The prims panel closes after each creation.
        Assert.False(Objects.PrimitiveManager.primsPanel.activeSelf);
        // The chosen button is the highlighted one, on either page.
        Transform list = Commands.Find(Prims + "primsList/container").transform;
        // The last pick was the base mesh, child 1 of its page, and that button is the highlighted
        // one.
        Assert.True(list.GetChild(1).GetChild(2).gameObject.activeSelf);
        app.Run(ShowPrims, "click " + Prims + "primsBtn");
        // Back on the primitives page, only the entry at child 1 is highlighted.
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(1, 4).Select(i => list.GetChild(i).GetChild(2).gameObject.activeSelf));
    }

    [Fact]
    public void DragCreatePlacesTheNewObjectAtTheHitPointWithTheChosenMirror()
    {
        using App app = new App();
        app.Run(ShowPrims, "click " + Prims + "primMirrorX", "click " + Prims + "primMirrorY", "click " + Prims + "dragCreate");
        // After clicking X and then Y, mirrorIndex is 1; clicking Y again at the end gives -1.
        Assert.Equal(1, PrimitiveManager.mirrorIndex);
        app.Run("call PrimitiveManager.createNow");
        // With drag create on, createNow only opens the creating panel; the object is made by the
        // drag.
        Assert.True(Objects.PrimitiveManager.creatingPanel.activeSelf);
        string from = Screen(new Vector3(0.5f, 0.5f, 0));
        // A drag of 150 pixels straight up, starting at the screen point of (0.5, 0.5, 0).
        app.Run("drag " + from + " " + from.Split(' ')[0] + " " + (int.Parse(from.Split(' ')[1]) + 150));

        Assert.Equal(2, Objects.objects.Count);
        ObjectsManager.Objects made = Objects.objects[1];
        Vector3 p = made.go.transform.position;
        // The new object sits where the drag hit the starting sphere, about 1 from the origin.
        Assert.InRange(p.magnitude, 0.99f, 1.01f);
        Assert.True(p.x > 0.3f && p.y > 0.3f && p.z < 0, p.ToString());
        AssertNear(Vector3.one * 1.5f, made.go.transform.localScale);
        AssertNear(p, made.Position);
        Assert.Equal(1, made.mirrorAxes);
        // Mirror axis 1 flips y, so the mirror's position is the object's with y negated.
        AssertNear(new Vector3(p.x, -p.y, p.z), made.mirror.transform.position);
        // Without continuous mode, drag create ends after one object and closes its panel.
        Assert.False(PrimitiveManager.isDrag);
        Assert.False(Objects.PrimitiveManager.creatingPanel.activeSelf);

        app.Run(ShowPrims, "click " + Prims + "primMirrorY");
        Assert.Equal(-1, PrimitiveManager.mirrorIndex);
    }

    [Fact]
    public void ContinuousDragCreateWithMergeJoinsEachNewObjectIntoTheFirst()
    {
        using App app = new App();
        // Continuous mode keeps drag create on after each object, and merge joins each new object
        // into the first one made.
        app.Run(ShowPrims, "click " + Prims + "dragCreate", "click " + Prims + "continuousTog", "click " + Prims + "mergeTog", "call PrimitiveManager.createNow");
        foreach (float y in new[] { 0.5f, -0.5f, 0 })
        {
            string at = Screen(new Vector3(-0.5f, y, 0));
            // Each drag starts at a point on the sphere's left side and moves 50 pixels left.
            app.Run("drag " + at + " " + (int.Parse(at.Split(' ')[0]) - 50) + " " + at.Split(' ')[1]);
        }
        Assert.Equal(2, Objects.objects.Count);
        // Three 642-vertex spheres merged into a single object.
        Assert.Equal(3 * 642, Objects.objects[1].mesh.vertexCount);
        Assert.True(PrimitiveManager.isDrag);
    }

    [Fact]
    public void ObjectsListSelectsARowAndShowsOrHidesItsObject()
    {
        using App app = new App();
        Create(app, 2);
        // Clicking the first row selects object 0, the sphere.
        app.Run("click " + Row);
        Assert.Equal(0, Objects.currentSculpterIndex);
        // The selected object and the other one end on different layers, 10 and 11.
        Assert.Equal(10, Objects.objects[0].go.layer);
        Assert.Equal(11, Objects.objects[1].go.layer);
        Assert.True(Commands.Find(Row + "/highlight").activeSelf);
        // The button toggles visibility: the first click hides object 0.
        app.Run("click " + Row + "/showHide");
        Assert.False(Objects.objects[0].go.activeSelf);
        Assert.False(Objects.objects[0].active);
        // Held, the button still only shows it: the row under it does not get the press for its long-press menu.
        app.Run("press " + Row + "/showHide 40 40", "wait 0.5", "touch up 40 40");
        // The held press still toggles it, back to shown.
        Assert.True(Objects.objects[0].go.activeSelf);
        Assert.False(Objects.popUp.activeSelf);

        // A project imported on top that fails after its first object takes only that one back; the cube left stays selected.
        app.AllowExceptions = true;
        // One object with three vertices, three normals and one triangle. The project text is "2
        // 0" followed by two copies of it; in the second copy the index "x" cannot be parsed.
        string whole = "Whole 3 3 0,0,0 0,0,0 1,1,1 0 1,1,1,1 1\nv 0 0 0\nv 1 0 0\nv 0 1 0\nn 0 0 1\nn 0 0 1\nn 0 0 1\nt 0 1 2\n";
        File.WriteAllText(app.Project("broken"), "2 0\n" + whole + whole.Replace("t 0 1 2", "t 0 x 2"));
        app.Run("call Cam.ShowBoundsPlane on", "call Manager.ShowMenu", "click Canvas/Manager/menu/Open", "click Canvas/Manager/menu/Open/sub/ImportProject");
        foreach (string name in new[] { "Projects", "broken" })
        {
            Transform files = Commands.Find("Canvas/FileManager/list/container").transform;
            // Clicks the first visible file entry whose label starts with the name: first the
            // Projects folder, then the broken file.
            PointerInput.Click(Enumerable.Range(0, files.childCount).Select(files.GetChild).First(f => f.gameObject.activeSelf && f.GetComponentInChildren<UnityEngine.UI.Text>().text.StartsWith(name)).gameObject);
            app.Player.Settle();
        }
        // The parse error on "x" reaches the log, which is why AllowExceptions is set above.
        Assert.Contains("System.FormatException", app.Run("call FileManager.selectFile", "click " + Dialog + "yes"));
        // The first imported object was added and then taken back, leaving only the sphere and the
        // cube.
        Assert.Equal(new[] { "Sphere", "Cube" }, Objects.objects.Select(o => o.go.name));
        Assert.Equal(1, Objects.currentSculpterIndex);
        // The rows left after the rollback still work without throwing.
        Assert.DoesNotContain("Exception", app.Run("click " + Row + "/showHide"));
        Assert.False(Objects.objects[0].go.activeSelf);
    }

    [Fact]
    public void LongPressMenuGoesToSubdividesRenamesAndDuplicates()
    {
        using App app = new App();
        // Moves the sphere to x 5 through the mesh menu.
        app.Run(ShowMesh, Mesh + "posX 5");
        LongPress(app, 0, 0);
        // Item 0 moves the camera axes to the object.
        AssertNear(new Vector3(5, 0, 0), Objects.camAxes.transform.position);
        LongPress(app, 0, 1);
        // Subdivision runs on its own thread; Until runs frames until the waiting screen closes,
        // giving up after 200 rounds of 20 ms.
        app.Until(() => !App.Get<Sculpter>().waitingScreen.activeSelf);
        // One subdivision gives 642 + 1920 = 2562 vertices, the count the copy shows below.
        Assert.Equal(642 + 1920, Objects.objects[0].mesh.vertexCount);
        LongPress(app, 0, 2);
        // Item 2 asks for a new name, which is answered through the keyboard command.
        app.Run("keyboard Rock");
        Assert.Equal("Rock", Objects.objects[0].go.name);
        Assert.Contains("name \"Rock\"", app.Run("show Canvas/ObjectsManager"));
        // Item 7 duplicates the object; the copy keeps the name, the mesh and the position.
        LongPress(app, 0, 7);
        Assert.Equal(2, Objects.objects.Count);
        ObjectsManager.Objects copy = Objects.objects[1];
        Assert.Equal("Rock", copy.go.name);
        Assert.Equal(2562, copy.mesh.vertexCount);
        AssertNear(new Vector3(5, 0, 0), copy.go.transform.position);
        // The copy has its own mesh, so sculpting one object does not change the other.
        Assert.NotSame(Objects.objects[0].mesh, copy.mesh);
    }

    [Fact]
    public void LongPressMenuResetsTheTransformAndDeletesAfterTheDialog()
    {
        using App app = new App();
        // Sets y to 2, x scale to 3 and z rotation to 40 degrees.
        app.Run(ShowMesh, Mesh + "posY 2", Mesh + "scaleX 3", Mesh + "rotZ 40");
        Transform t = Objects.objects[0].go.transform;
        // Item 4 resets only the position; scale and rotation stay.
        LongPress(app, 0, 4);
        AssertNear(Vector3.zero, t.position);
        AssertNear(new Vector3(3, 1, 1), t.localScale);
        // Item 5 resets only the scale.
        LongPress(app, 0, 5);
        AssertNear(Vector3.one, t.localScale);
        Assert.InRange(t.eulerAngles.z, 39.9f, 40.1f);
        // Item 6 resets the rotation.
        LongPress(app, 0, 6);
        AssertNear(Vector3.zero, t.eulerAngles);
        // The object's stored Scale follows the transform.
        AssertNear(Vector3.one, Objects.objects[0].Scale);

        LongPress(app, 0, 3);
        Assert.Contains("title \"Delete Sphere\"", app.Run("show Canvas/Message(Clone)"));
        app.Run("click " + Dialog + "no"); // the button labelled "Yes"
        // Confirming deletes the only object: the list is empty and its GameObject is destroyed.
        Assert.Empty(Objects.objects);
        Assert.False(t);
    }

    [Fact]
    public void MirrorReflectsTheObjectAcrossEachAxisAndIsExportedAsASecondObject()
    {
        using App app = new App();
        app.Run(ShowMesh, Mesh + "posX 2", Mesh + "posY 1", Mesh + "posZ 3");
        ObjectsManager.Objects o = Objects.objects[0];
        // Reflections of (2, 1, 3) across x, y and z, in that order.
        Vector3[] reflected = { new Vector3(-2, 1, 3), new Vector3(2, -1, 3), new Vector3(2, 1, -3) };
        for (int axis = 0; axis < 3; axis++)
        {
            app.Run("call Mirror.mirrorObject " + axis);
            Assert.Equal(axis, o.mirrorAxes);
            AssertNear(reflected[axis], o.mirror.transform.position);
            // The mirror is a copy with scale -1 on the chosen axis, and it shares the object's
            // mesh.
            Assert.Equal(-1, o.mirror.transform.localScale[axis]);
            Assert.Same(o.mesh, o.mirror.GetComponent<MeshFilter>().sharedMesh);
        }
        // Exports an OBJ file named "both".
        app.Run(Menu, "click Canvas/Manager/menu/Export", "click Canvas/Manager/menu/Export/sub/OBJ", "type Canvas/Save_Load/exportMenu/exportName both",
            "call Save_Load.ExportMesh");
        string[] obj = File.ReadAllLines(Path.Combine(app.Folder, "Exports", "both.obj"));
        // The mirror is written as a second object after the original.
        Assert.Equal(new[] { "o Sphere.001", "o Sphere.002" }, obj.Where(l => l.StartsWith("o ")));
        Assert.Equal(2 * 642, obj.Count(l => l.StartsWith("v ")));
        Assert.Equal(2 * 1280, obj.Count(l => l.StartsWith("f ")));
        // Among the mirror's lines, which are centred on (2, 1, -3), is the vertex (2, 1, -4).
        Assert.Contains(obj.Skip(obj.ToList().IndexOf("o Sphere.002")), l => l.StartsWith("v 2 1 -4 "));
        // Every face of both spheres (at z 3 and -3) faces outward; in the STL each facet agrees with its normal.
        Vector3[] v = obj.Where(l => l.StartsWith("v ")).Select(l => l.Substring(2).StringToVector3(' ')).ToArray();
        Assert.All(obj.Where(l => l.StartsWith("f ")).Select(l => l.Split(' ').Skip(1).Select(c => v[int.Parse(c.Split('/')[0]) - 1]).ToArray()),
            f => Assert.True(Vector3.Dot(Vector3.Cross(f[1] - f[0], f[2] - f[0]), f[0] - new Vector3(2, 1, Mathf.Sign(f[0].z) * 3)) > 0));
        // "yes" closes the export message, and showExportMenu 1 makes the next export an STL file.
        app.Run("click " + Dialog + "yes", "call Save_Load.showExportMenu 1", "call Save_Load.ExportMesh");
        // Each facet: its normal, then its three corners ("normal x y z", "vertex x y z" lines).
        Vector3[][] facets = File.ReadAllText(Path.Combine(app.Folder, "Exports", "both.stl")).Split("facet ").Where(f => f.StartsWith("normal"))
            .Select(f => f.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("normal") || l.StartsWith("vertex")).Select(l => l.Substring(7).StringToVector3(' ')).ToArray()).ToArray();
        // The STL has as many facets as the OBJ has faces.
        Assert.Equal(2 * 1280, facets.Length);
        // f[0] is the facet's stated normal and f[1]-f[3] are its corners; their winding must
        // agree with it.
        Assert.All(facets, f => Assert.True(Vector3.Dot(Vector3.Cross(f[2] - f[1], f[3] - f[1]), f[0]) > 0));

        GameObject mirror = o.mirror;
        // Mirroring again on the current axis, 2, removes the mirror.
        app.Run("call Mirror.mirrorObject 2");
        Assert.Equal(-1, o.mirrorAxes);
        Assert.Null(o.mirror);
        // The old mirror GameObject is destroyed.
        Assert.False(mirror);
    }

    [Fact]
    public void UndoAndRedoRestoreThePreviousAndNextStates()
    {
        using App app = new App();
        ObjectsManager.Objects o = Objects.objects[0];
        app.Run(ShowMesh, Mesh + "posX 2");
        Vector3[] before = o.mesh.vertices;
        string at = Screen(new Vector3(1.5f, 0.3f, 0));
        // Drags across the moved sphere's surface, which sculpts a stroke into its vertices.
        app.Run("drag " + at + " " + Screen(new Vector3(2.5f, 0.3f, 0)));
        Assert.NotEqual(before, o.mesh.vertices);
        Vector3[] stroke = o.mesh.vertices;

        // Each click undoes one step: the first removes the stroke, the second the move.
        app.Run("click Canvas/ObjectsManager/undoBtn");
        Assert.Equal(before, o.mesh.vertices);
        app.Run("click Canvas/ObjectsManager/undoBtn");
        AssertNear(Vector3.zero, o.go.transform.position);
        Assert.Equal("0", MeshManager.instance.positionInput[0].text);
        // At the start of the history undo is dimmed to alpha 0.2, and redo is at full alpha.
        Assert.Equal(0.2f, Objects.undoBtn.colors.normalColor.a, 3);
        Assert.Equal(1f, Objects.redoBtn.colors.normalColor.a, 3);
        // Two redos apply the move and then the stroke again.
        app.Run("click Canvas/ObjectsManager/redoBtn", "click Canvas/ObjectsManager/redoBtn");
        AssertNear(new Vector3(2, 0, 0), o.go.transform.position);
        Assert.Equal(stroke, o.mesh.vertices);
        Assert.Equal(0.2f, Objects.redoBtn.colors.normalColor.a, 3);

        // Cleared history keeps only the present state: nothing to undo or redo.
        o.clearePreviousMeshData();
        Assert.False(o.canUndo() || o.canRedo());
        app.Run("click Canvas/ObjectsManager/undoBtn");
        // With no history, undo changes nothing.
        Assert.Equal(stroke, o.mesh.vertices);
    }
}
