/*
 * Manages sculpt project files for the scene. It lists saved projects from a save folder and from
 * a '|'-separated "recentProjects" PlayerPrefs string, and writes every ObjectsManager object into
 * a line-based text format. It reads that format back into meshes, either replacing the scene or
 * adding to it, and it also deletes projects, imports OBJ meshes and exports OBJ or STL. Save,
 * load and import run as coroutines that open the progress panel with showSLPpanel and close it
 * with a second call, and the static saved flag decides whether loading first asks for
 * confirmation. Start must run first, because it sets saveExtension and savePath, which listing,
 * saving and deleting all use.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class Save_Load : MonoBehaviour
{
    /// <summary>
    /// True after a save or a replacing load, false after an import; LoadProject and openFile show
    /// an unsaved-changes dialog while it is false.
    /// </summary>
    public static bool saved = false;
    /// <summary>
    /// Also refreshes the title through Manager.instance, so that instance must already exist when
    /// this is called.
    /// </summary>
    public static void setSave(bool on)
    {
        saved = on;
        Manager.instance.updateProjectTitle();
    }
    public Manager Manager;
    public ObjectsManager ObjectsManager;
    public MatSelection MatSelection;
    public GetColorPicker ColorPicker;
    /// <summary>
    /// Full path of the file the scene saves to; SaveProject treats an empty string as "no file
    /// yet" and asks for a path instead of writing.
    /// </summary>
    public string currentProject;
    string saveExtension;

    public GameObject welcome;
    bool shownGuide;

    public GameObject LoadProjectMenu;
    public GameObject subRecentProjectsMenu;
    public GameObject recentProjectsHolder;
    public GameObject loadProjectsHolder;
    /// <summary>
    /// Full file paths, rebuilt by every loadRecentProjects call; the index given to LoadProject,
    /// setProject, renameProject and deleteProject refers to this list as it was last built.
    /// </summary>
    public List<string> projects;
    public GameObject noRecent;
    public Texture2D noThumb;
    public Dropdown orderDrop;
    public GameObject openProjectBtn;
    /// <summary>
    /// Parallel to projects: entry i is the button built for projects[i] in the most recent
    /// listing.
    /// </summary>
    public List<Button> projectButtons;
    /// <summary>
    /// Index into projectButtons of the highlighted entry in the full list, or -1 for none.
    /// </summary>
    int selectedProject = -1;

    public string savePath;

    public GameObject slp_panel;
    public Text State;
    public Slider Progress;

    public GameObject SaveProjectMenu;
    public References References;
    string openPath;

    public Material sculptMat;

    public Camera mainCam;

    public GameObject projectPopUpMenu;
    int currentProjectIndex;
    public GameObject renameProjectObj;
    int currentnameindex;

    /// <summary>
    /// Set by importMesh; selectImportingFile starts an import only when it is 0.
    /// </summary>
    int importIndex;
    public string importPath;
    public Vector3 importRot;
    public float importScale = 1;

    public GameObject exportMenu;
    public Text exportPath;
    public Text extentionText;
    public Text exportNameText;
    /// <summary>
    /// 0 exports OBJ and 1 exports STL; -1 until showExportMenu is called.
    /// </summary>
    int exportIndex = -1;

    /// <summary>
    /// Changing the sort dropdown rebuilds the full project list right away, in the new order.
    /// </summary>
    void Start()
    {
        orderDrop.onValueChanged.AddListener(delegate
        {
            loadRecentProjects(true);
        });
        saveExtension = ".sculpt+";
        setSavePath();
    }
    /// <summary>
    /// Hiding the welcome screen shows the guide only when Manager.firstTime is set, and shownGuide
    /// keeps it to once per instance.
    /// </summary>
    public void showWelcome(bool show)
    {
        if (show)
        {
            loadRecentProjects();
        }
        welcome.SetActive(show);
        if (!show && !shownGuide && Manager.firstTime)
        {
            shownGuide = true;
            Manager.showGuide();
        }
    }

    /// <summary>
    /// Subtracts the remainder, so (37, 10) gives 30; because C# remainders keep the dividend's
    /// sign, (-37, 10) gives -30. A multiple of 0 returns the input unchanged, which avoids a
    /// division by zero.
    /// </summary>
    int roundUp(int numToRound, int multiple)
    {
        if (multiple == 0)
            return numToRound;

        int remainder = numToRound % multiple;
        if (remainder == 0)
            return numToRound;

        return numToRound - remainder;
    }

    /// <summary>
    /// The full list is rebuilt before the menu is shown, so files added or removed on disk since
    /// the last listing appear.
    /// </summary>
    public void showLoadProjectMenu(bool show)
    {
        if (show)
        {
            loadRecentProjects(true);
            LoadProjectMenu.SetActive(true);
        }
        else
        {
            LoadProjectMenu.SetActive(false);
        }
    }
    /// <summary>
    /// Fills projects from the recent list without touching either holder, then builds menu entries
    /// from child 0, which is kept hidden as a template.
    /// </summary>
    public void recentProjectDropDown()
    {
        loadRecentProjects(false, true);
        GameObject temp = subRecentProjectsMenu.transform.GetChild(0).gameObject;
        temp.SetActive(false);

        // Starts at 1 so the template survives; Destroy takes effect at the end of the frame, so
        // childCount does not shrink during the loop.
        for (int i = 1; i < subRecentProjectsMenu.transform.childCount; i++)
        {
            Destroy(subRecentProjectsMenu.transform.GetChild(i).gameObject);
        }

        if (projects.Count == 0)
        {
            GameObject t = Instantiate(temp);
            t.transform.SetParent(subRecentProjectsMenu.transform, false);
            t.transform.GetChild(0).gameObject.GetComponent<Text>().text = "No recent projects";
            t.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.gray;
            t.transform.GetComponent<Button>().interactable = false;
            // With the single placeholder entry the menu sits at y 0.
            subRecentProjectsMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(subRecentProjectsMenu.GetComponent<RectTransform>().anchoredPosition.x, 0);
            t.SetActive(true);
        }
        else
        {
            for (int i = 0; i < projects.Count; i++)
            {
                GameObject t = Instantiate(temp);
                t.transform.SetParent(subRecentProjectsMenu.transform, false);
                // Copies i so each click handler keeps its own index instead of sharing the loop
                // variable.
                int idx = i;
                t.transform.GetChild(0).gameObject.GetComponent<Text>().text = getProjectName(projects[i]);
                t.transform.GetComponent<Button>().onClick.AddListener(delegate
                {
                    LoadProject(idx);
                    Manager.hideMenus(false);
                });
                t.SetActive(true);
            }
            // Moves the menu down 35 units for each entry after the first, so 3 projects give y =
            // -70.
            subRecentProjectsMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(subRecentProjectsMenu.GetComponent<RectTransform>().anchoredPosition.x, -(projects.Count - 1) * 35);
        }

    }

    /// <summary>
    /// With all, lists every file in savePath that has saveExtension, ordered newest-first by write
    /// time when orderDrop is 0 and by name otherwise. Without all, it takes the PlayerPrefs recent
    /// list in its stored order and keeps only paths that still exist. With show set, it only fills
    /// projects; otherwise it also rebuilds the matching holder's buttons.
    /// </summary>
    void loadRecentProjects(bool all = false, bool show = false)
    {
        DirectoryInfo di = new DirectoryInfo(savePath);
        FileInfo[] files;
        if (orderDrop.value == 0)
        {
            files = di.GetFiles().OrderBy(p => p.LastWriteTime).Reverse().ToArray();
        }
        else
        {
            files = (di.GetFiles().
                      OrderBy(p => p.Name).
                      ToArray());
        }
        string rp = PlayerPrefs.GetString("recentProjects", string.Empty);
        projects = new List<string>();
        if (all)
        {
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Extension == saveExtension)
                {
                    projects.Add(files[i].FullName);
                }
            }
        }
        else
        {
            // An empty preference or the trailing '|' produces empty elements, and File.Exists
            // rejects them, so an empty preference yields an empty list.
            string[] recProjs = rp.Split('|');
            int c = 0;
            if (recProjs.Length > 0)
            {
                for (int i = 0; i < recProjs.Length; i++)
                {
                    string recProj = recProjs[i];
                    if (File.Exists(recProj))
                    {
                        projects.Add(recProjs[i]);
                        c++;
                        // c is checked after the add, so the loop stops once the sixth existing
                        // project has been added.
                        if (c > 5)
                            break;
                    }
                }
            }
        }
        // recentProjectDropDown builds its own entries and needs only the projects list.
        if (show)
            return;
        GameObject holder = all ? loadProjectsHolder : recentProjectsHolder;
        // Child 0 of each holder is the template, so only the clones from the previous listing are
        // destroyed.
        for (int i = 1; i < holder.transform.childCount; i++)
        {
            Destroy(holder.transform.GetChild(i).gameObject);
        }
        if (!all)
        {
            noRecent.SetActive(projects.Count == 0);
        }
        GameObject template = holder.transform.GetChild(0).gameObject;
        template.SetActive(false);
        projectButtons = new List<Button>();
        if (all)
        {
            // In the full list, a click only highlights the entry through setProject, and child 1
            // of the entry opens projectPopUp for that index; Open then loads the highlighted
            // project.
            for (int i = 0; i < projects.Count; i++)
            {
                GameObject t = Instantiate(template);
                t.SetActive(true);
                t.transform.SetParent(holder.transform, false);
                int idx = i;
                t.transform.GetChild(0).gameObject.GetComponent<Text>().text = getProjectName(projects[i]);
                t.GetComponent<Button>().onClick.AddListener(delegate
                {
                    setProject(idx);
                });
                if (all)
                {
                    t.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
                    {
                        projectPopUp(idx);
                    });
                }
                projectButtons.Add(t.GetComponent<Button>());
            }
            // Starts each new listing with nothing highlighted and the Open button hidden.
            setProject(-1);
        }
        else
        {
            // In the recent list, a click loads the project at once, and projectButtons stores the
            // button on child 0 rather than the entry's own button.
            for (int i = 0; i < projects.Count; i++)
            {
                GameObject t = Instantiate(template);
                t.SetActive(true);
                t.transform.SetParent(holder.transform, false);
                int idx = i;
                t.transform.GetChild(0).gameObject.GetComponent<Text>().text = getProjectName(projects[i]);
                t.transform.GetComponent<Button>().onClick.AddListener(delegate
                {
                    LoadProject(idx);
                });
                projectButtons.Add(t.transform.GetChild(0).GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// Restores the previous entry to the dark gray (38,38,38) and tints the new one green
    /// (38,100,38); -1 clears the highlight, and the Open button is visible only while something is
    /// selected.
    /// </summary>
    void setProject(int index)
    {
        if (selectedProject > -1)
        {
            projectButtons[selectedProject].GetComponent<Image>().color = new Color32(38, 38, 38, 255);
            selectedProject = -1;
        }
        if (index > -1)
        {
            selectedProject = index;
            projectButtons[selectedProject].GetComponent<Image>().color = new Color32(38, 100, 38, 255);
        }
        openProjectBtn.SetActive(selectedProject > -1);
    }
    public void openProject()
    {
        LoadProject(selectedProject);
    }

    /// <summary>
    /// Keeps every segment except the last and adds a separator after each, so with '/' as
    /// splitChar "a/b/c.sculpt+" becomes "a/b/".
    /// </summary>
    public string getProjectPath(string projectPath)
    {
        string[] a = projectPath.Split(FileManager.splitChar);
        string t = string.Empty;
        for (int i = 0; i < a.Length - 1; i++)
        {
            t += a[i] + FileManager.splitChar;
        }
        return t;
    }
    /// <summary>
    /// Takes the last segment up to its first '.', so "a/my.model.sculpt+" gives "my".
    /// </summary>
    public string getProjectName(string projectPath)
    {
        string[] a = projectPath.Split(FileManager.splitChar);
        string n = a[a.Length - 1].Split('.')[0];
        return n;
    }

    /// <summary>
    /// The recent list is stored most-recent-first, with every entry followed by '|'. In delete
    /// mode, entries equal to replace are dropped and the rest are rewritten. Otherwise projectPath
    /// goes first, followed by up to 7 other non-empty entries, so at most 8 are stored.
    /// </summary>
    public void updateRecentProjects(string projectPath, string replace = "", bool delete = false)
    {
        string rp = PlayerPrefs.GetString("recentProjects", string.Empty);
        string[] recProjs = rp.Split('|');
        if (delete)
        {
            string revRp = string.Empty;
            for (int i = 0; i < recProjs.Length; i++)
            {
                if (replace == recProjs[i])
                    continue;
                revRp += recProjs[i] + "|";

            }
            PlayerPrefs.SetString("recentProjects", revRp);
            return;
        }
        // The new or reopened path always goes to the front of the list.
        string newRp = projectPath + "|";
        if (recProjs.Length > 0)
        {
            int replaceIndex = -1;
            for (int i = 0; i < recProjs.Length; i++)
            {
                if (recProjs[i] == projectPath)
                {
                    replaceIndex = i;
                    break;
                }
            }
            int c = 0;
            if (replaceIndex > -1)
            {
                // Reopening a listed project moves it to the front: with stored "A|B|", saving B
                // gives "B|A|".
                for (int i = 0; i < recProjs.Length; i++)
                {
                    if (i == replaceIndex)
                        continue;
                    if (recProjs[i] != string.Empty && c < 7)
                    {
                        newRp += recProjs[i] + "|";
                        c++;
                    }
                }
            }
            else
            {
                // Stops one element early, which drops the empty element after the final '|': with
                // stored "A|B|", adding C splits into A, B and "" and gives "C|A|B|".
                for (int i = 0; i < recProjs.Length - 1; i++)
                {
                    if (recProjs[i] != string.Empty && c < 7)
                    {
                        newRp += recProjs[i] + "|";
                        c++;
                    }
                }
            }
        }
        PlayerPrefs.SetString("recentProjects", newRp);
        PlayerPrefs.Save();
        UnityEngine.Debug.Log(newRp);
    }

    /// <summary>
    /// Splits persistentDataPath on '/', drops the last four segments and appends
    /// "Sculpt+/Projects/", so "a/b/c/d/e/f" gives "a/b/Sculpt+/Projects/". The folder is created
    /// if it is missing.
    /// </summary>
    public string setSavePath()
    {
        string[] folders = Application.persistentDataPath.Split('/');
        string newPath = string.Empty;
        for (int i = 0; i < folders.Length - 4; i++)
        {
            string t = folders[i] + "/";
            newPath += t;
        }
        newPath += "Sculpt+/Projects/";
        if (!Directory.Exists(newPath))
        {
            Directory.CreateDirectory(newPath);
        }
        savePath = newPath;
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }
        return savePath;
    }

    /// <summary>
    /// Toggles the panel rather than setting it, so every operation must call this an even number
    /// of times: once to open and once to close, on each exit path.
    /// </summary>
    void showSLPpanel()
    {
        slp_panel.SetActive(!slp_panel.activeInHierarchy);
    }
    /// <summary>
    /// Converts v out of f into a percentage for the slider, so (2, 4) sets 50; an f of 0 gives a
    /// non-finite value.
    /// </summary>
    void setProgress(float v, float f, string state = "")
    {
        Progress.value = (v / f) * 100;
        State.text = state;
    }

    /// <summary>
    /// An empty name is rejected first. Then the file is created only if no project file with that
    /// name exists and the name has no invalid character; an existing file takes priority over the
    /// invalid-character message.
    /// </summary>
    public void saveNewProject()
    {
        string n = SaveProjectMenu.transform.Find("Menu/InputField").GetComponent<InputField>().text;

        if (n.Length == 0)
        {
            popMessage.show("Enter a name for this project.", popMessage.type.alert);
            return;
        }
        string check = checkName(n);
        // This local shadows the savePath field and holds the full target file path.
        string savePath = this.savePath + n + saveExtension;
        bool exist = File.Exists(savePath);
        if (!exist && check == string.Empty)
        {
            showSaveProjectMenu(false);
            // currentProject is set before SaveProject runs, so SaveProject writes straight to
            // this path instead of opening the file dialog.
            currentProject = savePath;
            SaveProject(n);
        }
        else if (!exist)
        {
            popMessage.show("Enter a valid name. \"" + check + "\" is an invalid character.", popMessage.type.error);
        }
        else
        {
            popMessage.show("a project with this name already exist!", popMessage.type.alert);
        }
    }

    /// <summary>
    /// Returns the first character of name that appears in the platform's invalid file-name
    /// characters, or an empty string when there is none.
    /// </summary>
    public static string checkName(string name)
    {
        List<char> invalids = new List<char>(Path.GetInvalidFileNameChars());
        char[] newName = name.ToCharArray();
        for (int i = 0; i < newName.Length; i++)
        {
            if (invalids.Contains(newName[i]))
            {
                return newName[i].ToString();
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Compares file names exactly, including case, against name plus saveExtension inside
    /// savePath.
    /// </summary>
    bool checkProjectNameExist(string name)
    {
        DirectoryInfo di = new DirectoryInfo(savePath);
        FileInfo[] files = di.GetFiles();

        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].Name == name + saveExtension)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Always asks for a target path, even when currentProject is set; saveProjectNow receives the
    /// chosen path.
    /// </summary>
    public void SaveProjectAs()
    {
        string files = FileManager.getDefaultPath() + "Projects" + FileManager.splitChar;
        FileManager.instance.getPath("Save project", saveProjectNow, files, false, saveExtension, false, true, "Save As");
    }

    public void SaveProject(string name = "")
    {
        if (currentProject == string.Empty)
        {
            string files = FileManager.getDefaultPath() + "Projects" + FileManager.splitChar;
            FileManager.instance.getPath("Save project", saveProjectNow, files, false, saveExtension, false, true, "Save");
        }
        else
        {
            showSLPpanel();
            StartCoroutine(SaveProject_());
        }
    }
    /// <summary>
    /// An empty path from the dialog leaves currentProject unchanged and saves nothing.
    /// </summary>
    void saveProjectNow(string path)
    {
        if (path != string.Empty)
        {
            currentProject = path;
            showSLPpanel();
            StartCoroutine(SaveProject_());
        }
    }

    /// <summary>
    /// When there are unsaved changes, the load runs only from the dialog's callback; otherwise it
    /// starts at once. In both cases the panel is opened first, and LoadProject_ closes it.
    /// </summary>
    public void LoadProject(int index)
    {
        if (!saved)
        {
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to open another project?",
                        Message.type.yes_no,
                        "Yes",
                        "Cancel",
                        Message.icon.warning,
                        () =>
                        {
                            showSLPpanel();
                            StartCoroutine(LoadProject_(index));
                        });
        }
        else
        {
            showSLPpanel();
            StartCoroutine(LoadProject_(index));
        }
    }

    public void showSaveProjectMenu(bool show)
    {
        if (show)
        {
            SaveProjectMenu.transform.Find("Menu/InputField").GetComponent<InputField>().text = string.Empty;
        }
        SaveProjectMenu.SetActive(show);
    }

    /// <summary>
    /// Writes a header line "objectCount currentSculpterIndex". Each object gets a line with its
    /// name (spaces written as %20), vertex count, triangle index count, comma-separated position,
    /// Euler rotation and scale, material index, RGBA color and a 1/0 active flag. That is followed
    /// by an optional "Mirror axes" line, then a "v" and an "n" line for each vertex and a "t" line
    /// for each triangle, and finally one "Ref" line for each reference slot.
    /// </summary>
    IEnumerator SaveProject_()
    {
        // With no objects, the panel is closed and nothing is written, so the file and the saved
        // flag stay as they were.
        if (ObjectsManager.objects.Count == 0)
        {
            showSLPpanel();
            yield break;
        }
        StringBuilder data = new StringBuilder();
        int oCount = ObjectsManager.objects.Count;
        setProgress(0, oCount, "Saving Project...");
        // Waits a frame so the panel and the first progress value are drawn before the work
        // starts.
        yield return 0;
        data.Append(oCount + " " + ObjectsManager.currentSculpterIndex + "\n");
        for (int o = 0; o < oCount; o++)
        {
            ObjectsManager.Objects obj = ObjectsManager.objects[o];
            Mesh mesh = obj.mesh;
            mesh.setIndex();
            Vector3[] v = mesh.vertices;
            Vector3[] n = mesh.normals;
            int[] t = mesh.triangles;
            Color[] c = mesh.colors;
            int vertexCount = mesh.vertexCount;
            int tCount = mesh.triangles.Length;
            data.Append(obj.go.name.Replace(" ", "%20") + " " + vertexCount.ToString() + " " + tCount.ToString() + " ");
            Vector3 pos = obj.go.transform.position;
            Vector3 rot = obj.go.transform.eulerAngles;
            Vector3 scale = obj.go.transform.localScale;
            // Invariant culture keeps '.' as the decimal separator, because ',' already separates
            // vector components and LoadProject_ parses the colors with the invariant culture.
            data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", pos.x, pos.y, pos.z));
            data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", rot.x, rot.y, rot.z));
            data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", scale.x, scale.y, scale.z));
            data.Append(obj.matIndex + " ");
            Color col = obj.color;
            data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", col.r, col.g, col.b, col.a) + " ");
            data.Append(obj.active ? 1 : 0);
            data.Append("\n");
            if (obj.mirror != null)
            {
                data.Append("Mirror " + obj.mirrorAxes + "\n");
            }
            for (int j = 0; j < vertexCount; j++)
            {
                // Writes only RGB; a loaded vertex color gets full alpha. This indexes colors by
                // vertex, so the mesh needs one color per vertex.
                data.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2} {3} {4} {5}\n", v[j].x, v[j].y, v[j].z, c[j].r, c[j].g, c[j].b));
                data.Append(string.Format(CultureInfo.InvariantCulture, "n {0} {1} {2}\n", n[j].x, n[j].y, n[j].z));
            }
            for (int i = 0; i < tCount; i += 3)
            {
                int v1 = t[i];
                int v2 = t[i + 1];
                int v3 = t[i + 2];
                data.Append(string.Format("t {0} {1} {2}\n", v1, v2, v3));
            }
            setProgress(o, oCount, "Saving Project...");
            yield return 0;
        }
        for (int i = 0; i < References.refs.Length; i++)
        {
            // Gives "Ref<i> \"path\"|\"path2\" offsetX offsetY width height active active2". The
            // loader reads the slot number from the single character after "Ref" and strips the
            // quotes from both paths.
            string imagePath = string.Format("Ref" + i + " {0}|{1}", "\"" + References.refs[i].path + "\"", "\"" + References.refs[i].path2 + "\"");
            string refActive = References.refs[i].active ? "1" : "0";
            string refActive2 = References.refs[i].active2 ? "1" : "0";
            data.Append(imagePath + " " + References.refs[i].offset.x.ToString(CultureInfo.InvariantCulture) + " " + References.refs[i].offset.y.ToString(CultureInfo.InvariantCulture) + " " + References.refs[i].width.ToString(CultureInfo.InvariantCulture) + " " + References.refs[i].height.ToString(CultureInfo.InvariantCulture) + " " + refActive + " " + refActive2 + "\n");
        }
        string savePath = currentProject;
        // Creates or truncates the file first; WriteAllText then replaces its contents with the
        // whole buffer in a single call.
        File.Create(savePath).Dispose();
        File.WriteAllText(savePath, data.ToString());
        showSLPpanel();
        Manager.updateInfo();
        // Moves the saved file to the front of the recent list.
        updateRecentProjects(savePath);
        bool saveThumb = false;

        if (saveThumb)
        {
            int thumbSize = 100;
            Vector2 VC = uiCanvas.GetMainGameViewSize();
            int texWidth, texHeigth;
            if (VC.x > VC.y)
            {
                texHeigth = thumbSize;
                texWidth = Mathf.FloorToInt((thumbSize / VC.y) * VC.x);
            }
            else
            {
                texWidth = thumbSize;
                texHeigth = Mathf.FloorToInt((thumbSize / VC.x) * VC.y);
            }
            RenderTexture renderTexture = new RenderTexture(texWidth, texHeigth, 24);
            UnityEngine.Camera.main.targetTexture = renderTexture;
            UnityEngine.Camera.main.Render();
            RenderTexture.active = renderTexture;
            Texture2D screenshot = new Texture2D(thumbSize, thumbSize, TextureFormat.ARGB32, false);
            if (VC.x > VC.y)
            {
                int xOffset = Mathf.FloorToInt((texWidth - thumbSize) / 2);
                screenshot.ReadPixels(new Rect(xOffset, 0, thumbSize, thumbSize), 0, 0);
            }
            else
            {
                int yOffset = Mathf.FloorToInt((texHeigth - thumbSize) / 2);
                screenshot.ReadPixels(new Rect(0, yOffset, thumbSize, thumbSize), 0, 0);
            }
            byte[] bytes = screenshot.EncodeToJPG();

            savePath = getProjectPath(currentProject) + FileManager.splitChar + getProjectName(currentProject) + ".thumb";
            File.Create(savePath).Dispose();
            File.WriteAllBytes(savePath, bytes);

            UnityEngine.Camera.main.targetTexture = null;
            RenderTexture.active = null;
            Destroy(screenshot);
            Destroy(renderTexture);
        }
        yield return 0;
        // The project is marked saved only after the file is written and the recent list is
        // updated.
        setSave(true);
        Manager.updateInfo();
        yield return 0;
        a_d.showAnAd();
    }

    /// <summary>
    /// Both branches ask for a .sculpt+ file and call LoadProject_ with index -1, so the chosen
    /// path is used instead of the projects list; the unsaved branch first waits for the dialog.
    /// </summary>
    public void openFile()
    {
        if (!saved)
        {
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to open another project?",
                        Message.type.yes_no,
                        "Yes",
                        "Cancel",
                        Message.icon.warning,
                        () =>
                        {
                            openPath = string.Empty;
                            FileManager.instance.getPath("Open a project", (p) =>
                            {
                                if (p != string.Empty)
                                {
                                    openPath = p;
                                    showSLPpanel();
                                    StartCoroutine(LoadProject_(-1, openPath));
                                }
                            }, string.Empty, false, saveExtension);
                        });
        }
        else
        {
            openPath = string.Empty;
            FileManager.instance.getPath("Open a project", (p) =>
            {
                if (p != string.Empty)
                {
                    openPath = p;
                    showSLPpanel();
                    StartCoroutine(LoadProject_(-1, openPath));
                }
            }, string.Empty, false, saveExtension);
        }


    }

    /// <summary>
    /// clearExisting is false here, so the file's objects are added to the current scene while
    /// currentProject and the references are kept, and the scene ends up marked unsaved.
    /// </summary>
    public void importFile()
    {
        FileManager.instance.getPath("Import a project", (p) =>
        {
            if (p != string.Empty)
            {
                showSLPpanel();
                StartCoroutine(LoadProject_(-1, p, false));
            }
        }, string.Empty, false, saveExtension);
    }

    /// <summary>
    /// Reads the file line by line. While fewer than objectCount objects have been built, a line is
    /// either an object header (when newObject is true) or a v, n, t or Mirror line for the current
    /// object; once the object's triangle index count is reached, the mesh is built and registered.
    /// Lines after the last object are Ref lines. Any exception before done is set runs the failure
    /// branch of the finally block.
    /// </summary>
    public IEnumerator LoadProject_(int index, string path = "", bool clearExisting = true)
    {
        bool done = false;
        int addedObject = 0;
        StreamReader reader = null;
        try
        {
            showLoadProjectMenu(false);
            showWelcome(false);
            if (clearExisting)
            {
                // A replacing load empties the scene before reading, so a failed load never leaves
                // the old project mixed with a partial one.
                ObjectsManager.clearALl(false);
            }
            string savePath = string.Empty;
            if (path == string.Empty)
            {
                // An empty path means the project comes from the projects list as last built.
                savePath = projects[index];
            }
            else
            {
                savePath = path;
            }
            //if objects are imported on top of an existing project, keep the current project
            if (clearExisting)
                currentProject = savePath;
            reader = new StreamReader(savePath);
            string nextLine = reader.ReadLine();
            string[] projectInfo = nextLine.Split(' ');
            // projectInfo[1] is kept until the end, where it selects the object that was current
            // when the file was saved.
            int objectCount = int.Parse(projectInfo[0]);
            nextLine = reader.ReadLine();
            int lineIndex = 0;
            GameObject newObj = null;
            Mesh mesh = null;
            int tCount = 0;
            Vector3[] vertices = new Vector3[0];
            Vector3[] normals = new Vector3[0];
            int[] triangles = new int[0];
            Color[] colors = new Color[0];
            int vIndex = 0;
            int nIndex = 0;
            int tIndex = 0;
            bool newObject = true;
            string[] info = new string[0];
            int loaded = 0;
            // Starts at the number of objects already in the scene and increases at each header,
            // so after a header LoadedOffset - 1 is the new object's index: importing into a scene
            // of 3 objects gives index 3 for the first added object.
            int LoadedOffset = ObjectsManager.objects.Count;
            int mirrorAxes = -1;
            setProgress(loaded, objectCount, "Loading Project...");
            if (clearExisting)
            {
                References.allClear();
            }
            yield return 0;
            while (nextLine != null)
            {
                if (addedObject < objectCount)
                {
                    if (newObject)
                    {
                        // Header tokens: 0 is the name, 1 the vertex count, 2 the triangle index
                        // count, 3 to 5 position, rotation and scale, 6 the material, 7 the color
                        // and 8 the active flag; info keeps them until the object is finished.
                        info = nextLine.Split(' ');
                        newObj = new GameObject(info[0].Replace("%20", " "));
                        MeshRenderer mr = newObj.AddComponent<MeshRenderer>();
                        Material m = new Material(sculptMat);
                        mr.material = m;
                        MeshFilter filter = newObj.AddComponent<MeshFilter>();
                        mesh = filter.mesh;
                        mesh.setIndex();
                        mesh.Clear();
                        mesh.MarkDynamic();

                        newObj.transform.position = info[3].StringToVector3(',');
                        newObj.transform.eulerAngles = info[4].StringToVector3(',');
                        newObj.transform.localScale = info[5].StringToVector3(',');

                        int vertexCount = int.Parse(info[1]);
                        tCount = int.Parse(info[2]);
                        vertices = new Vector3[vertexCount];
                        colors = new Color[vertexCount];
                        normals = new Vector3[vertexCount];
                        triangles = new int[tCount];
                        vIndex = 0; nIndex = 0; tIndex = 0;
                        newObject = false;
                        mirrorAxes = -1;
                        loaded++;
                        LoadedOffset++;
                        setProgress(loaded, objectCount, "Loading Project...");
                        // Yields once for each object header, so the progress bar updates between
                        // objects.
                        yield return 0;
                    }
                    else
                    {
                        // An empty line makes this index throw, which sends the load into the
                        // corrupted-file branch.
                        char c = nextLine[0];
                        if (c == 'v')
                        {
                            string vertStr = nextLine.Substring(2);
                            string[] vertInfo = vertStr.Split(' ');
                            // A line with three values gives a white vertex; otherwise tokens 3 to
                            // 5 are read as RGB with alpha 1, and a token that fails to parse
                            // becomes 0.
                            if (vertInfo.Length == 3)
                            {
                                vertices[vIndex] = vertStr.StringToVector3(' ');
                                colors[vIndex] = Color.white;
                            }
                            else
                            {
                                vertices[vIndex] = (vertInfo[0] + " " + vertInfo[1] + " " + vertInfo[2]).StringToVector3(' ');
                                float r; float.TryParse(vertInfo[3], NumberStyles.Float, CultureInfo.InvariantCulture, out r);
                                float g; float.TryParse(vertInfo[4], NumberStyles.Float, CultureInfo.InvariantCulture, out g);
                                float b; float.TryParse(vertInfo[5], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
                                colors[vIndex] = new Color(r, g, b);
                            }
                            vIndex++;
                        }
                        else if (c == 'n')
                        {
                            // These normals are replaced when the mesh is finished, because
                            // RecalculateNormals derives them from the triangles.
                            normals[nIndex] = nextLine.Substring(2).StringToVector3(' ');
                            nIndex++;
                        }
                        else if (c == 't')
                        {
                            string[] triStr = nextLine.Substring(2).Split(' ');
                            triangles[tIndex] = int.Parse(triStr[0]);
                            triangles[tIndex + 1] = int.Parse(triStr[1]);
                            triangles[tIndex + 2] = int.Parse(triStr[2]);
                            tIndex += 3;
                        }
                        else if (nextLine.StartsWith("Mirror"))
                        {
                            // TryParse writes 0 on failure, so a Mirror line whose value is not a
                            // number mirrors on axis 0.
                            int.TryParse(nextLine.Split(' ')[1], out mirrorAxes);
                        }
                    }
                }
                else
                {
                    //reference images
                    if (clearExisting && nextLine.StartsWith("Ref"))
                    {
                        int currentRefIndex = -1;
                        // Only one character after "Ref" is read, and TryParse writes 0 when that
                        // character is not a digit, so such a line is applied to slot 0; slots 0
                        // to 5 are accepted.
                        int.TryParse(nextLine[3].ToString(), out currentRefIndex);
                        if (currentRefIndex > -1 && currentRefIndex < 6)
                        {
                            References.currentRefIndex = currentRefIndex;
                            string[] refInfo = nextLine.Split(' ');
                            string[] imagesPath = refInfo[1].Split('|');
                            float x; float.TryParse(refInfo[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                            float y; float.TryParse(refInfo[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                            float w; float.TryParse(refInfo[4], NumberStyles.Float, CultureInfo.InvariantCulture, out w);
                            float h; float.TryParse(refInfo[5], NumberStyles.Float, CultureInfo.InvariantCulture, out h);
                            References.refs[currentRefIndex].offset = new Vector2(x, y);
                            References.refs[currentRefIndex].width = w;
                            References.refs[currentRefIndex].height = h;
                            // A line without the two active flags leaves the slot's current flags
                            // as they are.
                            if (refInfo.Length > 6)
                            {
                                References.refs[currentRefIndex].active = refInfo[6] == "1";
                                References.refs[currentRefIndex].active2 = refInfo[7] == "1";
                            }
                            // index_ is set to 0 for the first path and to 1 for the second before
                            // setRefImage, and a missing image file is skipped.
                            for (int i = 0; i < imagesPath.Length; i++)
                            {
                                References.index_ = i;
                                imagesPath[i] = imagesPath[i].Substring(1, imagesPath[i].Length - 2);
                                if (File.Exists(imagesPath[i]))
                                {
                                    References.setRefImage(imagesPath[i]);
                                }
                            }
                        }

                        References.selection.value = 0;
                        References.setRef(0);
                    }
                }
                // The saver writes every t line after the object's v and n lines, so filling the
                // triangle array marks the end of an object. An object with an index count of 0 is
                // finished on its own header line, before any of its v or n lines are read.
                if (tIndex >= tCount && !newObject)
                {
                    mesh.vertices = vertices;
                    mesh.normals = normals;
                    mesh.triangles = triangles;
                    // Assigns a zero UV for each vertex so the UV array matches the vertex count.
                    mesh.uv = new Vector2[vertices.Length];
                    mesh.colors = colors;
                    mesh.RecalculateBounds();
                    mesh.RecalculateNormals();

                    MeshCollider mc = newObj.AddComponent<MeshCollider>();
                    mc.sharedMesh = mesh;

                    // Material and color are applied through MatSelection and ColorPicker right
                    // after the object is created, rather than on newObj directly.
                    ObjectsManager.Objects added = ObjectsManager.CreateNewObject(-1, newObj, false);

                    MatSelection.selectMat(int.Parse(info[6]));
                    ColorPicker.setColor(info[7].StringToColor(','));
                    // Only axes 0 to 2 are mirrored; -1, the value when the object has no Mirror
                    // line, skips it.
                    if (mirrorAxes > -1 && mirrorAxes < 3)
                    {
                        ObjectsManager.MirrorManager.mirrorObject(mirrorAxes);
                    }
                    ObjectsManager.showHide(LoadedOffset - 1, int.Parse(info[8]));

                    addedObject++;
                    newObject = true;
                }


                nextLine = reader.ReadLine();
                lineIndex++;
            }
            reader.Dispose();
            Manager.updateInfo();
            if (clearExisting)
            {
                updateRecentProjects(savePath);
            }
            if (clearExisting)
            {
                ObjectsManager.clickedObjBtn(int.Parse(projectInfo[1]));
            }
            // A replacing load matches its file and counts as saved; an import has changed the
            // scene without saving it.
            if (clearExisting)
            {
                setSave(true);
            }
            else
            {
                setSave(false);
            }
            a_d.showAnAd();
            ObjectsManager.centerCamToBound();
            done = true;
        }
        finally
        {
            // Only this branch closes the panel on failure: the exception continues after the
            // finally block, so the code below it does not run.
            if (!done)
            {
                if (reader != null)
                    reader.Dispose();
                new Message("failed to load project", "the selected project file may be corrupted.",
                            Message.type.ok,
                            "ok",
                            string.Empty,
                            Message.icon.error);
                if (clearExisting || addedObject > 0) //an import takes back only what it added
                    ObjectsManager.clearALl(false, addedObject);
                showSLPpanel();
            }
        }
        // Rebuilds the reference menu while it is hidden, then restores its previous visibility.
        // Setting the dropdown to 1 and then to 0 makes the value change, so the change event runs
        // for slot 0 even when 0 was already selected.
        bool activeR = References.refsMenu.activeInHierarchy;
        References.refsMenu.SetActive(false);
        References.showRefsMenu();

        References.selection.value = 1;

        References.selection.value = 0;
        References.setRef(0);

        References.refsMenu.SetActive(activeR);
        showSLPpanel();
    }

    /// <summary>
    /// Goes straight to the delete confirmation for that entry.
    /// </summary>
    public void projectPopUp(int index)
    {
        deleteProject(index);
    }
    /// <summary>
    /// Option 0 renames and option 1 deletes the project at currentProjectIndex, after the popup is
    /// closed.
    /// </summary>
    public void opProject(int index)
    {
        projectPopUpMenu.SetActive(false);
        if (index == 0)
        {
            renameProject(currentProjectIndex);
        }
        else if (index == 1)
        {
            deleteProject(currentProjectIndex);
        }
    }

    /// <summary>
    /// Places the rename field over the entry's button, fills it with the entry's full path and
    /// focuses it; currentnameindex records which entry is being renamed.
    /// </summary>
    void renameProject(int index)
    {
        renameProjectObj.transform.position = projectButtons[index].transform.position;
        currentnameindex = index;
        renameProjectObj.GetComponentInChildren<InputField>().text = projects[index];
        renameProjectObj.GetComponentInChildren<InputField>().FocusOn();
        renameProjectObj.SetActive(true);
    }

    /// <summary>
    /// The buttons are "No" and then "Yes", and deleteProjectNow is the second callback, next to
    /// "Yes".
    /// </summary>
    void deleteProject(int index)
    {
        new Message("Delete Project", "Are you sure you want to delete \"" + projects[index] + "\" ?",
                    Message.type.yes_no,
                    "No",
                    "Yes",
                    Message.icon.confirm,
                    null,
                    () => { deleteProjectNow(index); });
    }

    void deleteProjectNow(int index)
    {
        // Compares full paths, so the project currently open cannot be deleted.
        if (currentProject == projects[index])
        {
            popMessage.show("Close \"" + projects[index] + "\" before deleting it.", popMessage.type.alert);
            return;
        }
        // When the file is already gone, nothing happens; otherwise it is removed from disk and
        // from the recent list, and the full list is rebuilt with no selection.
        if (File.Exists(projects[index]))
        {
            File.Delete(projects[index]);
            popMessage.show("\"" + projects[index] + "\" has been deleted.", popMessage.type.normal);

            updateRecentProjects(string.Empty, projects[index], true);
            setProject(-1);
            loadRecentProjects(true);
        }
    }

    // import mesh
    public void importMesh(int index)
    {
        // Only index 0 starts an import in selectImportingFile; the file dialog is filtered to
        // "obj".
        importIndex = index;
        FileManager.instance.getPath("Select a file to import", selectImportingFile, string.Empty, false, "obj", false, false, "Save", string.Empty);
    }

    void selectImportingFile(string path)
    {
        showSLPpanel();
        importPath = path;
        setProgress(0, 1, "Importing...");
        if (importIndex == 0)
        {
            StartCoroutine(importNow());
        }
    }

    /// <summary>
    /// FileToMesh applies importScale and importRot to the file's data, so each created object
    /// keeps an identity transform. Each mesh is copied into the MeshFilter's own mesh with
    /// recalculated normals and gets material 0 and a white color.
    /// </summary>
    IEnumerator importNow()
    {
        yield return 0;
        string path = importPath;
        List<MeshMethodes.objImport.objStruct> objects = MeshMethodes.objImport.FileToMesh(path, importScale, importRot);
        for (int o = 0; o < objects.Count; o++)
        {
            setProgress(o, objects.Count, "Importing...");
            yield return 0;
            GameObject obj = new GameObject(objects[o].name);
            obj.transform.position = Vector3.zero;
            obj.transform.rotation = Quaternion.Euler(0, 0, 0);
            obj.transform.localScale = Vector3.one;
            Mesh mesh = objects[o].mesh;
            MeshFilter mf = obj.AddComponent<MeshFilter>();
            Mesh m = mf.mesh;
            m.setIndex();
            m.Clear();
            m.vertices = mesh.vertices;
            m.normals = mesh.normals;
            m.colors = mesh.colors;
            m.triangles = mesh.triangles;
            m.RecalculateNormals();
            m.MarkDynamic();
            MeshRenderer mr = obj.AddComponent<MeshRenderer>();
            Material mt = new Material(sculptMat);
            mr.material = mt;
            MeshCollider mc = obj.AddComponent<MeshCollider>();
            mc.sharedMesh = m;
            ObjectsManager.CreateNewObject(-1, obj, false);
            ObjectsManager.MatSelection.selectMat(0);
            ObjectsManager.colorPicker.setColor(Color.white);
        }
        yield return 0;
        // Fills the bar, then closes the panel a frame later so the full bar is drawn first.
        setProgress(1, 1, "Importing...");
        yield return 0;
        showSLPpanel();
        yield return 0;
    }

    /// <summary>
    /// Index 0 shows ".obj" and 1 shows ".stl"; any other index is outside the array. The saved
    /// export folder is used when there is one.
    /// </summary>
    public void showExportMenu(int index)
    {
        exportIndex = index;
        string[] es = new string[] { ".obj", ".stl" };
        extentionText.text = es[index];
        exportPath.text = PlayerPrefs.GetString("exportPath", FileManager.getDefaultPath() + "Exports" + FileManager.splitChar);
        exportMenu.SetActive(true);
    }

    /// <summary>
    /// The true argument asks for a folder; the chosen folder is shown and kept in PlayerPrefs for
    /// later exports.
    /// </summary>
    public void setExportPath()
    {
        FileManager.instance.getPath("Set an export folder", (p) =>
        {
            if (p != string.Empty)
            {
                exportPath.text = p;
                PlayerPrefs.SetString("exportPath", p);
            }
        }, exportPath.text, true);
    }
    /// <summary>
    /// A name made only of spaces counts as empty. A name with a character invalid in file names is
    /// rejected, and exportIndex picks the format.
    /// </summary>
    public void ExportMesh()
    {
        if (exportNameText.text.Replace(" ", string.Empty) == string.Empty)
        {
            popMessage.show("Enter a name", popMessage.type.alert);
        }
        else if (checkName(exportNameText.text) == string.Empty)
        {
            exportMenu.SetActive(false);
            showSLPpanel();
            setProgress(1, 1, "Exporting...");
            if (exportIndex == 0)
            {
                StartCoroutine(exportNow());
            }
            if (exportIndex == 1)
            {
                StartCoroutine(exportNowStl());
            }

        }
        else
        {
            popMessage.show("Enter a valid name", popMessage.type.alert);
        }
    }
    /// <summary>
    /// Creates the export folder when needed and refuses to overwrite an existing file. path and
    /// name are joined directly, so exportPath must end with a separator; the success message shows
    /// a fixed folder text with the file name, not exportPath.
    /// </summary>
    IEnumerator exportNow()
    {
        yield return 0;
        string path = exportPath.text;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string name = exportNameText.text + ".obj";
        if (File.Exists(path + name))
        {
            popMessage.show("file with this name already exist", popMessage.type.alert);
            showSLPpanel();
            yield break;
        }
        string filename = path + name;
        MeshMethodes.ObjExporter.MeshToFile(ObjectsManager.objects, filename);
        showSLPpanel();
        a_d.showAnAd();
        new Message("Exported",
                    "Exported to Storage /Sculpt+ /Exports /" + name,
                    Message.type.ok,
                    "Ok",
                    string.Empty,
                    Message.icon.success);
    }

    /// <summary>
    /// Same steps as exportNow, but for an .stl file written by StlExporter.
    /// </summary>
    IEnumerator exportNowStl()
    {
        yield return 0;
        string path = exportPath.text;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string name = exportNameText.text + ".stl";
        if (File.Exists(path + name))
        {
            popMessage.show("file with this name already exist", popMessage.type.alert);
            showSLPpanel();
            yield break;
        }
        string filename = path + name;
        MeshMethodes.StlExporter.MeshToFile(ObjectsManager.objects, filename);
        showSLPpanel();
        a_d.showAnAd();
        new Message("Exported",
                    "Exported to Storage /Sculpt+ /Exports /" + name,
                    Message.type.ok,
                    "Ok",
                    string.Empty,
                    Message.icon.success);
    }
}
