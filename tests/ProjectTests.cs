// Tests of projects, OBJ import, OBJ and STL export, the file manager, messages.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ProjectTests
{
    /// <summary>
    /// The trailing space means the name is appended straight after the path. With SaveName alone
    /// the field is typed empty, which is how the empty-name case is produced further down.
    /// </summary>
    const string SaveName = "type Canvas/Save_Load/SaveProjectMenu/Menu/InputField ";
    /// <summary>
    /// The file manager's row container. Shown, Rows and Tap read or tap its active children.
    /// </summary>
    const string Files = "Canvas/FileManager/list/container";
    /// <summary>
    /// The load menu's row container, whose rows are the saved projects.
    /// </summary>
    const string Loads = "Canvas/Save_Load/LoadProjectMenu/loadProjects";
    const string OpenSelected = "click Canvas/Save_Load/LoadProjectMenu/openProjectBtn";
    /// <summary>
    /// Ends in a slash, so a field name and a value follow. For example, Mesh + "posX 2" types 2
    /// into the mesh menu's posX field.
    /// </summary>
    const string Mesh = "type Canvas/MeshManager/meshMenu/";
    // The main menu: opened, then a button of it or of a submenu.
    const string Menu = "call Manager.ShowMenu";
    /// <summary>
    /// Open and Export are click commands. Appending a path such as "/sub/Projects" clicks a button
    /// under that menu entry.
    /// </summary>
    const string Open = "click Canvas/Manager/menu/Open";
    const string Export = "click Canvas/Manager/menu/Export";
    /// <summary>
    /// The spawned message dialog. Its title, message and buttons are looked up below this path.
    /// </summary>
    const string Dialog = "Canvas/Message(Clone)";

    /// <summary>
    /// Returns the active direct children of the object at the path, in child order. Inactive
    /// children are skipped, so a hidden row never counts.
    /// </summary>
    static Transform[] Shown(string list)
    {
        Transform t = Commands.Find(list).transform;
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// Each shown row's label is the first Text found in its children. Assertions on Rows therefore
    /// check both the labels and their displayed order.
    /// </summary>
    static string[] Rows(string list)
    {
        return Shown(list).Select(t => t.GetComponentInChildren<Text>().text).ToArray();
    }

    /// <summary>Taps the row of a list whose label reads text (the rows are copies with one name).</summary>
    static void Tap(App app, string list, string text)
    {
        // First throws if no shown row carries the label. A Click that returns false fails the
        // test. Settle lets the app handle the tap before the next step.
        Assert.True(PointerInput.Click(Shown(list).First(t => t.GetComponentInChildren<Text>().text == text).gameObject));
        app.Player.Settle();
    }

    static string Text(string path)
    {
        return Commands.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Only active pop-message clones placed directly under Canvas count. Each note's text is read
    /// from the clone's third child (index 2), and the notes keep child order.
    /// </summary>
    static string[] Notes()
    {
        return Shown("Canvas").Where(t => t.name == "popMessage(Clone)").Select(t => t.GetChild(2).GetComponent<Text>().text).ToArray();
    }

    /// <summary>What a project holds: each object's name, mesh, transform, colour, matcap, mirror, visibility, and the selection.</summary>
    static string Scene()
    {
        // Builds one string: the selected index, then a line per object. vertices[7] samples one
        // vertex, so each mesh needs at least eight. The colour channels use two decimals, so
        // small float differences from a save round trip still compare equal. "F2" and the vector
        // text follow the current culture, and both calls run under the invariant culture.
        ObjectsManager om = App.Get<ObjectsManager>();
        return om.currentSculpterIndex + string.Concat(om.objects.Select(o => "\n" + o.go.name + " " + o.mesh.vertexCount + " " + o.mesh.vertices[7]
            + o.go.transform.position + o.go.transform.eulerAngles + o.go.transform.localScale + " " + o.color.r.ToString("F2") + o.color.g.ToString("F2")
            + o.color.b.ToString("F2") + " " + o.matIndex + " " + o.mirrorAxes + (o.mirror != null) + o.active));
    }

    [Fact]
    public void SavedProjectOpensBackFromTheLoadMenu()
    {
        using App app = new App();
        // Builds a scene whose saved state exercises each part Scene compares: a created
        // primitive, a position, a rotation, a scale, and a mirror on object 0.
        app.Run("call PrimitiveManager.showPrims", "click Canvas/PrimitiveManager/primsPanel/primsBtn", "call PrimitiveManager.createNow",
            "call MeshManager.showMeshMenu", Mesh + "posX 2", Mesh + "rotY 30", Mesh + "scaleZ 1.5", "call Mirror.mirrorObject 0");
        // The colour is set on the picker and changeColor is called. The scene captured next
        // includes each object's colour.
        GetColorPicker colour = App.Get<ObjectsManager>().colorPicker;
        colour.setColor(new Color(1, 0.5f, 0.5f));
        colour.changeColor();
        // Captured before any save. Comparing it after loading alpha proves the full save/open
        // round trip.
        string saved = Scene();
        // Saved and opened on a phone whose numbers have decimal commas.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        // alpha is written under a culture with decimal commas.
        app.Run("call Save_Load.showSaveProjectMenu on", SaveName + "alpha", "call Save_Load.saveNewProject");
        // Switched back so that zeta is saved with points.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // posX 5 after saving zeta leaves unsaved changes, which brings up the dialog when a
        // project is opened.
        app.Run("call Save_Load.showSaveProjectMenu on", SaveName + "zeta", "call Save_Load.saveNewProject", Mesh + "posX 5",
            Menu, Open, Open + "/sub/Projects");
        // The default order puts zeta, the project saved second, first. Option 1 of the order
        // dropdown gives the opposite order for these two.
        Assert.Equal(new[] { "zeta", "alpha" }, Rows(Loads));
        app.Run("choose Canvas/Save_Load/LoadProjectMenu/orderDrop 1");
        Assert.Equal(new[] { "alpha", "zeta" }, Rows(Loads));
        Tap(app, Loads, "alpha");
        // Unsaved changes: cancel keeps the scene, yes opens the project.
        app.Run(OpenSelected);
        Assert.Equal("Unsaved changes", Text(Dialog + "/title"));
        app.Run("click " + Dialog + "/buttons/no");
        // The unsaved edit (posX 5) is still there, so nothing was loaded.
        Assert.Equal(5, App.Get<ObjectsManager>().currentSculpter.transform.position.x);
        // alpha is read back under the decimal-comma culture it was saved with.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        app.Run(OpenSelected, "click " + Dialog + "/buttons/yes");
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(saved, Scene());
        Assert.Equal("alpha", Text("Canvas/Manager/projectName"));
        // recentProjects holds full project paths separated by "|", newest first. alpha, opened
        // last, leads, and zeta follows.
        Assert.StartsWith(app.Project("alpha") + "|" + app.Project("zeta") + "|", PlayerPrefs.GetString("recentProjects"));
    }

    [Fact]
    public void ProjectSavedAsOpensThroughTheFileManagerAndTheRecentList()
    {
        // Kept so that a second App can start on the same data, as after a restart.
        string root;
        using (App app = new App())
        {
            root = app.DataRoot;
            // SaveProjectAs goes through the file manager's saving panel, and selectFile confirms
            // the name. The posX 3 edit afterwards is unsaved.
            app.Run("call Save_Load.SaveProjectAs", "type Canvas/FileManager/savingFilePanel/savingFileInput beta", "call FileManager.selectFile",
                "call MeshManager.showMeshMenu", Mesh + "posX 3", Menu, Open, Open + "/sub/OpenFile");
            Assert.True(File.Exists(app.Project("beta")));
            // This unsaved-changes dialog offers no cancel button.
            Assert.False(Commands.Find(Dialog + "/buttons/cancel").activeSelf);
            // Answering no drops the request, so the file manager never opens.
            app.Run("click " + Dialog + "/buttons/no");
            Assert.False(Commands.Find("Canvas/FileManager").activeSelf);
            app.Run(Menu, Open, Open + "/sub/OpenFile", "click " + Dialog + "/buttons/yes");
            // The file manager starts in a folder that lists Projects. Rows show file names, hence
            // Path.GetFileName.
            Tap(app, Files, "Projects");
            Tap(app, Files, Path.GetFileName(app.Project("beta")));
            app.Run("call FileManager.selectFile");
            // The saved position was zero. The unsaved posX 3 is gone after opening.
            Assert.Equal(Vector3.zero, App.Get<ObjectsManager>().objects.Single().go.transform.position);
        }
        // A new App on the same data root. The recent list is read back from what the first run
        // stored.
        using (App app = new App(root))
        {
            Assert.Equal(new[] { "beta" }, Rows("Canvas/Save_Load/welcome/recentProjects"));
            // An edit here makes the unsaved-changes dialog appear when beta is tapped.
            app.Run("call MeshManager.showMeshMenu", Mesh + "posX 4");
            Tap(app, "Canvas/Save_Load/welcome/recentProjects", "beta");
            app.Run("click " + Dialog + "/buttons/yes");
            Assert.Equal(Vector3.zero, App.Get<ObjectsManager>().objects.Single().go.transform.position);
            Assert.Equal("beta", Text("Canvas/Manager/projectName"));
        }
    }

    [Fact]
    public void ProjectImportsIntoTheCurrentOneAndDeletes()
    {
        using App app = new App();
        // The path is taken before saving, for the file checks at the end.
        string gamma = app.Project("gamma");
        // gamma holds the object at x 2. After delta is saved, New clears the scene before gamma
        // is imported into it.
        app.Run("call MeshManager.showMeshMenu", Mesh + "posX 2", "call Save_Load.showSaveProjectMenu on", SaveName + "gamma", "call Save_Load.saveNewProject",
            "call Save_Load.showSaveProjectMenu on", SaveName + "delta", "call Save_Load.saveNewProject", Menu, "click Canvas/Manager/menu/New", Menu, Open, Open + "/sub/ImportProject");
        Tap(app, Files, "Projects");
        Tap(app, Files, Path.GetFileName(gamma));
        app.Run("call FileManager.selectFile");
        // The new scene's object stays at x 0 and gamma's object is added at x 2.
        Assert.Equal(new[] { 0f, 2f }, App.Get<ObjectsManager>().objects.Select(o => o.go.transform.position.x));
        // Importing does not make gamma the current project, so the scene stays unnamed.
        Assert.Equal("", App.Get<Save_Load>().currentProject);
        // An import that fails at its first object leaves the current objects as they were.
        app.AllowExceptions = true;
        // A file whose only object has x where a triangle index is expected.
        File.WriteAllText(app.Project("torn"), "1 0\nTorn 3 3 0,0,0 0,0,0 1,1,1 0 1,1,1,1 1\nv 0 0 0\nv 1 0 0\nv 0 1 0\nn 0 0 1\nn 0 0 1\nn 0 0 1\nt 0 x 2\n");
        app.Run(Menu, Open, Open + "/sub/ImportProject");
        Tap(app, Files, "Projects");
        Tap(app, Files, Path.GetFileName(app.Project("torn")));
        app.Run("call FileManager.selectFile", "click " + Dialog + "/buttons/yes");
        // The objects are exactly those from before the failed import.
        Assert.Equal(new[] { 0f, 2f }, App.Get<ObjectsManager>().objects.Select(o => o.go.transform.position.x));
        app.Run(Menu, Open, Open + "/sub/Projects");
        Tap(app, Loads, "gamma");
        // The first row's delete button twice, the last row selected: after a delete the rows are those of the list again.
        foreach (string name in Rows(Loads))
        {
            // "#0" picks the first project row and child1 is its delete button. Rows(Loads) was
            // read once before the loop, so there are two rounds, for gamma and delta.
            app.Run("click " + Loads + "/project(Clone)#0/child1");
            // The message names the path of the row expected in list order. In the second round
            // this shows that the rows were rebuilt after the first delete.
            Assert.Equal(("Delete Project", "Are you sure you want to delete \"" + app.Project(name) + "\" ?"), (Text(Dialog + "/title"), Text(Dialog + "/message")));
            app.Run("click " + Dialog + "/buttons/no");
        }
        // After both rounds gamma's file is gone, the list is empty, the recent list drops the
        // path, and a note reports the delete.
        Assert.False(File.Exists(gamma));
        Assert.Empty(Rows(Loads));
        Assert.DoesNotContain(gamma, PlayerPrefs.GetString("recentProjects"));
        Assert.Contains("\"" + gamma + "\" has been deleted.", Notes());
    }

    [Fact]
    public void ProjectNamesAreCheckedWithPopNotesThatFade()
    {
        using App app = new App();
        // In order: one is saved; a/b is rejected for its slash; one again is a duplicate; then an
        // empty name is submitted twice.
        app.Run("call Save_Load.showSaveProjectMenu on", SaveName + "one", "call Save_Load.saveNewProject", "call Save_Load.showSaveProjectMenu on",
            SaveName + "a/b", "call Save_Load.saveNewProject", SaveName + "one", "call Save_Load.saveNewProject", SaveName, "call Save_Load.saveNewProject",
            "call Save_Load.saveNewProject");
        // The same note twice: the second replaces the first.
        Assert.Equal(new[] { "Enter a valid name. \"/\" is an invalid character.", "a project with this name already exist!", "Enter a name for this project." }, Notes());
        // Only the first save wrote a file.
        Assert.Equal(new[] { app.Project("one") }, Directory.GetFiles(app.Folder + "/Projects"));
        // Failed saves leave the save menu open.
        Assert.True(App.Get<Save_Load>().SaveProjectMenu.activeSelf);
        // One second later the last note is still shown. Three more seconds later every note has
        // faded.
        app.Run("wait 1");
        Assert.Contains("Enter a name for this project.", Notes());
        app.Run("wait 3");
        Assert.Empty(Notes());
    }

    [Fact]
    public void CorruptProjectFileFailsToLoadAndLeavesNoHalfLoadedObject()
    {
        using App app = new App();
        app.AllowExceptions = true;
        // One object record with three vertices, three normals and one triangle.
        string whole = "Whole 3 3 0,0,0 0,0,0 1,1,1 0 1,1,1,1 1\nv 0 0 0\nv 1 0 0\nv 0 1 0\nn 0 0 1\nn 0 0 1\nn 0 0 1\nt 0 1 2\n";
        // The header is followed by a whole copy and a torn copy whose triangle line holds x. The
        // first object is fully read before the second fails.
        File.WriteAllText(app.Project("broken"), "2 0\n" + whole + whole.Replace("t 0 1 2", "t 0 x 2").Replace("Whole", "Torn"));
        app.Run(Menu, Open, Open + "/sub/Projects");
        Tap(app, Loads, "broken");
        string log = app.Run(OpenSelected);
        Assert.Contains("Exception: System.FormatException", log);
        Assert.Equal("failed to load project", Text(Dialog + "/title"));
        // The objects list is empty and no mesh named Whole remains. The object already built from
        // the first record was removed as well.
        Assert.Empty(App.Get<ObjectsManager>().objects);
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<MeshFilter>(), f => f.name == "Whole");
        // slp_panel, the progress panel, is closed after the failure.
        Assert.False(App.Get<Save_Load>().slp_panel.activeSelf);
        // Saving the empty scene writes nothing and closes its progress panel.
        app.Run("call Save_Load.showSaveProjectMenu on", SaveName + "none", "call Save_Load.saveNewProject");
        Assert.False(File.Exists(app.Project("none")));
        Assert.False(App.Get<Save_Load>().slp_panel.activeSelf);
    }

    [Fact]
    public void ImportedObjBecomesAnObjectScaledAndRotated()
    {
        using App app = new App();
        // A square base face written with v/vt/vn indices and four triangular sides, using CRLF
        // line ends.
        File.WriteAllText(app.Folder + "/pyramid.obj", ("o Pyramid\nv 1 0 0\nv 0 0 1\nv -1 0 0\nv 0 0 -1\nv 0 1.5 0\nvn 0 1 0\nvn 0 -1 0\n"
            + "f 1/1/2 4/4/2 3/3/2 2/2/2\nf 1 5 4\nf 4 5 3\nf 3 5 2\nf 2 5 1\n").Replace("\n", "\r\n")); // Windows line ends
        Save_Load saveLoad = App.Get<Save_Load>();
        // Scale and rotation are set before the import, so they apply to the read vertices.
        saveLoad.importScale = 2;
        saveLoad.importRot = new Vector3(0, 90, 0);
        app.Run(Menu, Open, Open + "/sub/ImportOBJ");
        Tap(app, Files, "pyramid.obj");
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE"); // a phone with decimal commas reads the file's points
        app.Run("call FileManager.selectFile");
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        ObjectsManager.Objects imported = App.Get<ObjectsManager>().objects.Last();
        Assert.Equal("Pyramid", imported.go.name);
        // The quad base gives two triangles and the four sides give four: six triangles, 18
        // indices.
        Assert.Equal(5, imported.mesh.vertexCount);
        Assert.Equal(18, imported.mesh.triangles.Length);
        // Vertex 1 (1,0,0) times 2 is (2,0,0). Turned 90 degrees about Y it becomes (0,0,-2). The
        // tolerance absorbs rotation rounding.
        Assert.True(Vector3.Distance(new Vector3(0, 0, -2), imported.mesh.vertices[0]) < 1e-4f);
        // The apex (0,1.5,0) times 2 is (0,3,0). A turn about Y leaves it where it is.
        Assert.Equal(new Vector3(0, 3, 0), imported.mesh.vertices[4]);
        // The import is added beside the existing object rather than replacing it.
        Assert.Equal(2, App.Get<ObjectsManager>().objects.Count);
    }

    [Fact]
    public void ExportedObjAndStlHoldTheSphereInWorldSpace()
    {
        using App app = new App();
        Directory.CreateDirectory(app.Folder + "/Out");
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE"); // a phone with decimal commas still writes points
        // posX 3 moves the object first. setExportPath opens the file manager to pick the output
        // folder.
        app.Run("call MeshManager.showMeshMenu", Mesh + "posX 3", Menu, Export, Export + "/sub/OBJ", "call Save_Load.setExportPath");
        Tap(app, Files, "Out");
        app.Run("call FileManager.selectFile", "type Canvas/Save_Load/exportMenu/exportName ball", "call Save_Load.ExportMesh");
        // The chosen folder is shown with a trailing slash.
        Assert.Equal(app.Folder + "/Out/", Text("Canvas/Save_Load/exportMenu/exportPath"));
        Assert.Equal("Exported", Text(Dialog + "/title"));
        Assert.Equal(new[] { "Ok" }, Rows(Dialog + "/buttons"));
        string[] obj = File.ReadAllLines(app.Folder + "/Out/ball.obj");
        string[] v = obj.Where(l => l.StartsWith("v ")).ToArray();
        // Vertex and face counts are those of the mesh in the scene.
        Assert.Equal(642, v.Length);
        Assert.Equal(1280, obj.Count(l => l.StartsWith("f ")));
        // Every x is parsed with the invariant culture, so a decimal comma would fail. The range
        // of 2 to 4 shows the coordinates are in world space, around x 3.
        Assert.All(v, l => Assert.InRange(float.Parse(l.Split(' ')[1], CultureInfo.InvariantCulture), 1.999f, 4.001f));
        // The largest x, 4, is written as "4" followed by a space.
        Assert.Contains(v, l => l.StartsWith("v 4 "));
        // The Exported dialog is closed through its yes button, which is labelled Ok.
        app.Run("click " + Dialog + "/buttons/yes", Menu, Export, Export + "/sub/STL", "call Save_Load.ExportMesh");
        string stl = File.ReadAllText(app.Folder + "/Out/ball.stl");
        // Splitting on "facet normal" gives one more piece than there are facets.
        Assert.Equal(1280, stl.Split("facet normal").Length - 1);
        // The text after each "vertex " begins with the x coordinate.
        Assert.All(stl.Split("vertex ").Skip(1), l => Assert.InRange(float.Parse(l.Split(' ')[0], CultureInfo.InvariantCulture), 1.999f, 4.001f));
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void ExportNamesAreChecked()
    {
        using App app = new App();
        Directory.CreateDirectory(app.Folder + "/Exports");
        // An empty existing file. The name check must leave it untouched.
        File.WriteAllText(app.Folder + "/Exports/taken.obj", "");
        app.Run(Menu, Export, Export + "/sub/OBJ");
        // Each case: the typed name, and part of the note it must produce.
        foreach ((string name, string note) in new[] { ("", "Enter a name"), ("a/b", "Enter a valid name"), ("taken", "file with this name already exist") })
        {
            app.Run("type Canvas/Save_Load/exportMenu/exportName " + name, "call Save_Load.ExportMesh");
            Assert.Contains(note, Notes());
        }
        // taken.obj is still empty and no other file appeared, so no rejected name was written.
        Assert.Equal("", File.ReadAllText(app.Folder + "/Exports/taken.obj"));
        Assert.Single(Directory.GetFiles(app.Folder + "/Exports"));
    }

    [Fact]
    public void FileManagerBrowsesKeepsFavouritesChecksNamesAndPreviewsImages()
    {
        using App app = new App();
        Directory.CreateDirectory(app.Folder + "/Pics/Sub");
        File.WriteAllBytes(app.Folder + "/Pics/shot.png", new Texture2D(4, 2).EncodeToPNG());
        File.WriteAllText(app.Folder + "/Pics/notes.txt", "");
        // The file manager opens to pick a background image.
        app.Run("call Preferences.setBackgroundPath");
        Tap(app, Files, "Pics");
        // Only the folder and the image are listed; notes.txt is not offered for a background.
        Assert.Equal(new[] { "Sub", "shot.png" }, Rows(Files));
        // Pics is added to the favourites, then the back button goes up to its parent.
        app.Run("click Canvas/FileManager/favButtons", "click Canvas/FileManager/backButton");
        Assert.Contains("Pics", Rows(Files));
        app.Run("call FileManager.showFavsMenu");
        // Choosing the favourite closes the favourites menu and opens Pics.
        Tap(app, "Canvas/FileManager/favsMenu/favsContainer", "Pics");
        Assert.False(Commands.Find("Canvas/FileManager/favsMenu").activeSelf);
        Assert.Equal(new[] { "Sub", "shot.png" }, Rows(Files));
        // Select stays disabled until a file is tapped.
        Assert.False(Commands.Find("Canvas/FileManager/selectBtn").GetComponent<Button>().interactable);
        Tap(app, Files, "shot.png");
        Assert.True(Commands.Find("Canvas/FileManager/imageDisplay").activeSelf);
        Texture shown = Commands.Find("Canvas/FileManager/imageDisplay/image").GetComponent<RawImage>().texture;
        Assert.Equal((4, 2), (shown.width, shown.height));
        // Tapped again: the new preview replaces the old one, which is destroyed.
        Tap(app, Files, "shot.png");
        // Unity's == reports a destroyed object as null, which Assert.Null would not detect.
        Assert.True(shown == null);
        Assert.NotNull(Commands.Find("Canvas/FileManager/imageDisplay/image").GetComponent<RawImage>().texture);
        app.Run("click Canvas/FileManager/selectBtn");
        // Selecting stores the full path and closes the file manager.
        Assert.Equal(app.Folder + "/Pics/shot.png", Preferences.backgroundPath);
        Assert.False(Commands.Find("Canvas/FileManager").activeSelf);

        // Saving a file: the name is checked as it is typed.
        File.WriteAllText(app.Project("old"), "");
        app.Run("call Save_Load.SaveProjectAs");
        // A null warning marks a name that is accepted.
        foreach ((string name, string warning) in new[] { ("old", "File with the same name exist."), ("a/b", "Invalid file name"), ("new", null) })
        {
            app.Run("type Canvas/FileManager/savingFilePanel/savingFileInput " + name);
            // Select is enabled only when no warning is shown.
            Assert.Equal(warning == null, Commands.Find("Canvas/FileManager/selectBtn").GetComponent<Button>().interactable);
            Assert.Equal(warning != null, Commands.Find("Canvas/FileManager/warningText").activeSelf);
            if (warning != null) Assert.Equal(warning, Text("Canvas/FileManager/warningText/Text"));
        }
        // The typed value is a single space. It passes the typing check, but submitting it brings
        // a note and keeps the file manager open.
        app.Run("type Canvas/FileManager/savingFilePanel/savingFileInput  ", "click Canvas/FileManager/selectBtn");
        Assert.Contains("Enter a file name", Notes());
        Assert.True(Commands.Find("Canvas/FileManager").activeSelf);
        // The phone's back key closes it.
        app.Run("key Escape");
        Assert.False(Commands.Find("Canvas/FileManager").activeSelf);
    }

    [Fact]
    public void DialogButtonsRunTheirCallbacksAndCloseTheDialog()
    {
        using App app = new App();
        string pressed = "";
        // Three dialogs, each closed with a different button.
        foreach (string button in new[] { "yes", "no", "cancel" })
        {
            // Each button has its own callback appending one letter.
            new Message("Title", "Text", Message.type.yes_no_cancel, "Y", "N", Message.icon.warning, () => pressed += "y", () => pressed += "n", "C", () => pressed += "c");
            // The wait lets the dialog appear; after it the alpha is 1.
            app.Run("wait 0.5");
            Assert.Equal(("Title", "Text"), (Text(Dialog + "/title"), Text(Dialog + "/message")));
            Assert.Equal(new[] { "Y", "N", "C" }, Rows(Dialog + "/buttons"));
            Assert.Equal(1, Commands.Find(Dialog).GetComponent<CanvasGroup>().alpha);
            app.Run("click " + Dialog + "/buttons/" + button);
            // After each click the dialog is gone.
            Assert.DoesNotContain(Shown("Canvas"), t => t.name == "Message(Clone)");
        }
        // Each button ran its own callback once, in loop order.
        Assert.Equal("ync", pressed);

        // The object the constructor returns closes its dialog.
        Message kept = new Message("Title", "Text", Message.type.ok);
        app.Run("wait 0.5");
        kept.close();
        // The wait lets close finish removing the dialog.
        app.Run("wait 0.1");
        Assert.DoesNotContain(Shown("Canvas"), t => t.name == "Message(Clone)");

        // A link configured on the prefab shows in the dialog and opens.
        Message prefab = Resources.Load<GameObject>("Prefabs/UI/Message").GetComponent<Message>();
        (prefab.hasLink, prefab.link, prefab.linkText) = (true, "https://example.com/gallery", "Gallery");
        new Message("Title", "Text", Message.type.ok);
        // Run returns the log, in which opening a link appears as an OpenURL line.
        Assert.Contains("OpenURL: https://example.com/gallery", app.Run("click " + Dialog + "/Link"));
    }
}
