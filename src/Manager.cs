/*
 * Drives the app's main screen. At start it wires the menu buttons so a button either opens its
 * "sub" panel or closes the menu, then runs a coroutine that shows a progress slider until brush
 * alphas report 100, checks for a first launch and may show recent projects. Other methods answer
 * UI buttons: they refresh mesh counts and the project title, toggle the grid, and put a
 * confirmation before exit or a new project when Save_Load.saved is false. Static helpers write
 * scene objects to OBJ or STL text, numbering object names with a running index, and read an OBJ
 * file back into a single mesh. VertexConnection turns a triangle list into a vertex adjacency
 * map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

public class Manager : MonoBehaviour {
	/// <summary>
	/// Set in the constructor, so it refers to the last Manager built.
	/// </summary>
	public static Manager instance = null;

    public ObjectsManager objectsManager;
    [Header("References")]
    public GameObject axesRenderCam; //AxesRenderCam
    public GameObject MainCam;
    public GameObject[] objectsToRefrech; //_ToRefresh

    public Save_Load Save_Load;

    //Show Version
    public static string appVersion;
    public Text welcomeVersion; //appVersion

    public Bezier Bezier;

    //LoadingScreen
    public brushSelection brushSelection;
    public GameObject loading; //LoadingScreen
    public Text loadingText; //LoadingScreen/loadingText
    public Slider loadingSlider; //LoadingScreen/loadingSlider

    //Welcome screen
    bool shownGuide = false;
    /// <summary>
    /// Set by checkFirstLunch once alphas finish loading. It is true when the stored version key is
    /// missing or differs from appVersion.
    /// </summary>
    public static bool firstTime = false;

    public GameObject quickGuide;
    public GetColorPicker colorPicker;
    public GameObject castBlocker;
    public GameObject menu;
    public GameObject sculpttoolsMenu;
    public GameObject logo;
    /// <summary>
    /// Holds every "sub" panel found under a menu button in Start, so hideSubs can deactivate them
    /// all.
    /// </summary>
    List<GameObject> subs = new List<GameObject>();
    /// <summary>
    /// Upper bound for the fps bar. SetFps clamps the measured rate to this and scales the bar by
    /// the ratio.
    /// </summary>
    int frate = 30; //FPS

    bool wasPaused = false;
    public Text batntime; //BatTime

    public Text projectName; //projectName
    public Text polyCount; //polyCount
    public Text camPos; //camPos
    public Text vertsCountText; //vertsCountText
    public Text trisCountText; //trisCountText
    public Text objectNameText; //objectNameText

    /// <summary>
    /// Its vertical scale shows fpsCount/frate, from 0 to 1.
    /// </summary>
    public Image fps; //fps

    int faceCount;

    public GameObject grid; //grid
	public Button gridBtn;
	public References references;
    public Sculpter Sculpter;
    public GameObject about;
    public Text aboutText;
    public TextAsset AboutText;
	public GameObject donateButton;
	public GameObject donationMenu;

	public Manager(){
		instance = this;
	}

    // Use this for initialization
    void Start () {

		// appVersion is static so the OBJ exporter header and the first-launch check can read it.
		// Both rely on Start having set it first.
		appVersion = "Sculpt+ " + Application.version;
		welcomeVersion.text = appVersion;

		//SearchForRayCasts
		int testCount = 0;
		// FindObjectsOfTypeAll also returns inactive objects. Every clickEvent object is switched
		// on and then off, so each one ends inactive.
		foreach (clickEvent go in Resources.FindObjectsOfTypeAll<clickEvent>()) {
			go.gameObject.SetActive (true);
			go.gameObject.SetActive (false);
			testCount++;
		}


		//SetupMenus

		//RollOverMenus
		for (int i = 0; i < menu.transform.childCount; i++) {
			// Only children that carry a Button get click handlers.
			if (menu.transform.GetChild (i).GetComponent<Button> () == null) {
				continue;
			}

			// An optional child named "sub" holds a submenu, and clicking any of its buttons hides
			// the whole menu.
			Transform s = menu.transform.GetChild (i).transform.Find ("sub");
			GameObject sub = null;
			if (s != null) {
				sub = s.gameObject;
			}
			if (sub != null) {
				subs.Add (sub);

				for (int ii = 0; ii < sub.transform.childCount; ii++) {
					sub.transform.GetChild (ii).GetComponent<Button> ().onClick.AddListener (
						delegate
						    {
							    hideMenus();
						    }
					    );
				}
			}
			// sub is declared inside the loop, so each delegate captures its own panel. A click
			// closes open submenus first; a button without a sub then hides the menu, and one with
			// a sub shows that panel.
			menu.transform.GetChild (i).GetComponent<Button> ().onClick.AddListener (
				delegate
                {
					hideSubs();

					if (sub == null) {
						hideMenus();
						return;
					} else {
						for (int ii = 0; ii < sub.transform.childCount; ii++) {
							sub.SetActive(true);
						}
					}
                }
				);
		}
		// The app starts with the menu and all submenus hidden.
		hideMenus();
		hideSubs ();

		objectsManager.showHide ();

        // showHideGrid toggles, so after start the grid's visibility is the opposite of how it was
        // saved in the scene.
        showHideGrid();

        // The coroutine spreads over later frames, while newS clears the scene in this same frame.
        StartCoroutine(loadEverything());
		newS ();
    }

	void hideSubs(){
		for (int i = 0; i < subs.Count; i++) {
			subs [i].SetActive (false);
		}
	}

    /// <summary>
    /// Polls brushSelection.loadingState once a frame and mirrors it on the slider. Only when it
    /// reaches 100 does the loop hide the screen, record the launch and maybe show recent projects;
    /// if it never reaches 100, the screen stays up.
    /// </summary>
    IEnumerator loadEverything()
    {
        loading.SetActive(true);

       // The alpha coroutine runs on the brushSelection component, not on this one.
       brushSelection.StartCoroutine( brushSelection.setupAlphas());
        while (brushSelection.loadingState < 100)
        {
            loadingText.text = "Loading: Alphas";
            loadingSlider.value =  brushSelection.loadingState;
            yield return 0;
        }

        loading.SetActive(false);
        checkFirstLunch();
		showWelcome ();
	}
	/// <summary>
	/// Opens the community group page through the system URL handler.
	/// </summary>
	public void facebookGroup(){
		Application.OpenURL ("https://www.facebook.com/groups/SculptPlus/");
	}
	public void Reddit(){
		Application.OpenURL ("https://www.reddit.com/r/SculptPlus/");
	}

    void showWelcome()
    {
        // Recent projects are shown only when the user preference asks for them.
        if (Preferences.showRecentProjectsAtStart)
        {
            Save_Load.showWelcome(true);
        }
    }

    /// <summary>
    /// A launch counts as first when no VERSION key is stored or the stored value differs from
    /// appVersion, for example after the version string changes. The current value is then stored,
    /// so firstTime is true only on the first run of each version.
    /// </summary>
    void checkFirstLunch()
    {
        bool first = PlayerPrefs.HasKey("VERSION");
        if (first)
        {
            first = PlayerPrefs.GetString("VERSION") != appVersion;
        }else{
            first = true;
        }

		// Writing now means the stored version is recorded even if the app stops later in this
		// session.
		PlayerPrefs.SetString ("VERSION", appVersion);
		PlayerPrefs.Save();

		firstTime = first;
        if (firstTime)
        {
            Debug.Log("first time");
        }else{
            Debug.Log("NOT first time");
            
        }
    }
    public void showGuide()
    {
        showGuideNow(true);

    }

    public void showGuideNow(bool state)
    {
        quickGuide.SetActive(state);
    }
	/// <summary>
	/// Hides the menu and every submenu by calling ShowMenu(true).
	/// </summary>
	public void hideMenus(bool show = false){
		ShowMenu (true);
	}
    /// <summary>
    /// With hide true the menu is forced off; otherwise it toggles. Submenus close in both cases.
    /// </summary>
    public void ShowMenu(bool hide = false)
    {
		hideSubs ();

		menu.SetActive(hide ? false : !menu.activeInHierarchy);
    }

    public void ShowsculpttoolsMenu(bool hide = false)
    {
		sculpttoolsMenu.SetActive(!sculpttoolsMenu.activeInHierarchy);
    }


    // Update is called once per frame
    void Update ()
    {
    }

    void OnApplicationPause()
    {
        wasPaused = true;
    }

	void LateUpdate(){
	}
    /// <summary>
    /// Fills the vertex, triangle and object-name labels from the selected sculpter's mesh, then
    /// the title. With no sculpter selected nothing changes, not even the title.
    /// </summary>
    public void updateInfo()
    {
        if (objectsManager.currentSculpter)
        {
            Mesh m = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
            //顶点数
            int verts = m.vertexCount;
            //三角形数
            int tris = Mathf.FloorToInt((float)m.triangles.Length / 3);

			vertsCountText.text = "" +verts;
			trisCountText.text = "" +tris;
            objectNameText.text = objectsManager.currentSculpter.name;
            updateProjectTitle();
        }
    }
    /// <summary>
    /// Builds the header label. The name is cut to 15 characters plus "..." when longer, "Untitled"
    /// is used when empty, and "*" is added while unsaved. For example, "MyDragonSculpture01" with
    /// unsaved changes becomes "MyDragonSculptu...*".
    /// </summary>
    public void updateProjectTitle()
    {
        string t = Save_Load.currentProject;

        string temp = string.Empty;
        // With no current project, getProjectName is not called and temp stays empty.
        if (t != string.Empty)
        {
            temp = Save_Load.getProjectName(Save_Load.currentProject);
        }

        if (temp.Length > 15)
        {
            temp = temp.Substring(0, 15) + "...";
        }
        else if (temp.Length == 0)
        {
            temp = "Untitled";
        }

        projectName.text  = temp == string.Empty ? "new_project" : temp;
        projectName.text += global::Save_Load.saved ? string.Empty : "*";
    }
    void SetFps()
    {
        // 1/deltaTime is the rate of this frame. A deltaTime of 0.05 gives 20 and a scale of 20/30
        // ≈ 0.67; anything above frate fills the bar.
        fpsCount = Mathf.Clamp(1 / Time.deltaTime, 0, frate);
        this.fps.transform.localScale = new Vector2(1, fpsCount / frate);
    }

    float fpsCount = 30;
    public void showHideGrid()
    {
        // activeInHierarchy is read after SetActive, so the button shows the new state.
        grid.SetActive(!grid.activeInHierarchy);
		SetButton.State(gridBtn,grid.activeInHierarchy,false);
    }
    /// <summary>
    /// The dialog text depends on whether there are unsaved changes. exitNow runs only from a
    /// dialog callback.
    /// </summary>
    public void exit()
    {
		if (!global::Save_Load.saved) {
			new Message ("Unsaved changes", "You have unsaved changes, are you sure you want to exit?", Message.type.yes_no,"Yes","Cancel",Message.icon.warning, delegate {exitNow();});
		} else {
			new Message ("Exit", "Are you sure you want to exit?", Message.type.yes_no,"No","Yes",Message.icon.confirm,null,delegate {exitNow();});
		}
	}
	void exitNow(){
		UnityEngine.Debug.Log ("exit...");
		Application.Quit ();
	}

	/// <summary>
	/// Asks for confirmation only when there are unsaved changes; otherwise it resets at once.
	/// </summary>
	public void newSession(){
		if (!global::Save_Load.saved) {
			new Message ("Unsaved changes", "You have unsaved changes, are you sure you want to start a new project?", Message.type.yes_no,"Yes","Cancel",Message.icon.warning, delegate {newS();});
		} else {
			newS ();
		}
	}
	/// <summary>
	/// Resets to an empty, saved project. It also runs from Start, so every launch begins with a
	/// cleared scene. The path is cleared before updateInfo, so any title it writes reads
	/// "Untitled" without "*".
	/// </summary>
	void newS(){
		Save_Load.currentProject = string.Empty;
		global::Save_Load.saved = true;
        objectsManager.clearALl(true, 0);
		references.allClear ();
		updateInfo ();
		a_d.showAnAd();
	}

	public void showAbout(){
		about.SetActive (!about.activeInHierarchy);
	}

	/// <summary>
	/// Opens the app's store listing.
	/// </summary>
	public void review(){
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Cylemex.SculptPlus");
	}
	public void privacypolicy(){
        Application.OpenURL ("https://cylemex.net/SculptPlus-Privacy-Policy.html");
	}
	public void sendMail(){
		Application.OpenURL ("mailto:contact@cylemex.net");
	}
	/// <summary>
	/// Index 0, 1 or 2 picks the bug, feature or improvement tag for the mail subject; any other
	/// index leaves the subject empty.
	/// </summary>
	public void sendFeedback(int index){
		string type = string.Empty;
		if (index == 0) {
			type = "[sculpt+][bug]";
		}else if (index == 1) {
			type = "[sculpt+][Feature]";
		}else if (index == 2) {
			type = "[sculpt+][Improvement]";
		}

		Application.OpenURL ("mailto:feedback@cylemex.net?subject=" + type);
	}

	public void shareIt(){
		Native.dis.shareApp ();
	}
	public void openFacebookPage(){
		Application.OpenURL("https://www.facebook.com/Cylemex.page");
	}
	public void showDonationMenu(bool show){
		donationMenu.SetActive (show);
	}
}
public static class SetButton
{
	/// <summary>
	/// On gives alpha 0.4+0.6=1, off gives 0.4, and off with totaly gives 0.2. The highlight copies
	/// the normal color, so hovering changes nothing. ColorBlock is a struct, so it has to be
	/// assigned back to the button.
	/// </summary>
	public static void State(this Button btn,bool on,bool totaly = false){
		ColorBlock cb = btn.colors;
		cb.normalColor = new Color(1, 1, 1, 0.4f/(!on && totaly?2:1) + (on?0.6f:0));
		cb.highlightedColor = cb.normalColor;
		btn.colors = cb;
	}
}
public static class ObjectsMethodes
{
    /// <summary>
    /// Deactivates and then reactivates the object, and returns it so calls can be chained.
    /// </summary>
    public static GameObject refrech(this GameObject obj)
    {
        obj.SetActive(false);
        obj.SetActive(true);
        return obj;
    }
    /// <summary>
    /// Linear remap: x=5 from 0..10 to 0..100 gives 50. When in_min equals in_max the float
    /// division by zero gives infinity or NaN.
    /// </summary>
    public static float Map(float x, float in_min, float in_max, float out_min, float out_max)
    {
        return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }
    /// <summary>
    /// Reads "x,y,z" (or "x y z" with ' ') as Save_Load writes positions and vertices.
    /// </summary>
    public static Vector3 StringToVector3(this string s, char separator)
    {
        string[] p = s.Split(separator);
        return new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Reads "r,g,b,a" as Save_Load writes colours.
    /// </summary>
    public static Color StringToColor(this string s, char separator)
    {
        string[] p = s.Split(separator);
        return new Color(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Moves the transform's local position by v.
    /// </summary>
    public static void addVector(this Transform t, Vector3 v)
    {
        t.localPosition += v;
    }
}
public static class uiMeth{
    /// <summary>
    /// Gives the field keyboard focus and makes it the EventSystem's selected object. It needs an
    /// EventSystem in the scene.
    /// </summary>
    public static void FocusOn(this InputField inf)
    {
        inf.ActivateInputField();
        inf.Select();
        EventSystem.current.SetSelectedGameObject(inf.gameObject);
    }

}
public static class MeshMethodes
{
    /// <summary>
    /// When true, both exporters also write each object's mirror mesh under the original object's
    /// name.
    /// </summary>
    public static bool exportMirrored = true;

    /// <summary>
    /// The three indices of triangle number index start at index*3, so index 2 reads
    /// triangles[6..8].
    /// </summary>
    public static Vector3 getVertsCenter(Vector3[] vertices, int[] triangles, int index)
    {
        Vector3 v0 = vertices[triangles[index * 3]];
        Vector3 v1 = vertices[triangles[index * 3 + 1]];
        Vector3 v2 = vertices[triangles[index * 3 + 2]];
        return (v0 + v1 + v2) / 3;
    }

    /// <summary>
    /// prevVertsCount and index are static and shared, so MeshToFile resets both. Calling
    /// MeshToString directly continues the numbering of the last export.
    /// </summary>
    public class ObjExporter
    {
        /// <summary>
        /// OBJ indices are 1-based and count across the whole file, so each object's face indices
        /// are offset by the vertices already written.
        /// </summary>
        private static int prevVertsCount;
        private static int index = 1;
        public static void MeshToFile(List<ObjectsManager.Objects> objects, string filename)
        {
            index = 1;
            prevVertsCount = 0;
            string meshString = "# Sculpt+ " + Manager.appVersion + "\n# https://play.google.com/store/apps/details?id=com.Cylemex.SculptPlus\n";

            for (int i = 0; i < objects.Count; i++)
            {
                // Each mirror is written right after its object, which keeps the vertex offsets in
                // file order.
                meshString +=  MeshToString(objects[i].go.GetComponent<MeshFilter>(), string.Empty, false);
                if (exportMirrored && objects[i].mirror != null)
                {
                    meshString += MeshToString(objects[i].mirror.GetComponent<MeshFilter>(), objects[i].go.name, true);
                }
            }
            // The whole text is built in memory and written once; this StreamWriter overwrites an
            // existing file.
            using (StreamWriter sw = new StreamWriter(filename))
            {
                sw.Write(meshString);
            }
        }

        /// <summary>
        /// Writes one object block: its name, world-space vertices with RGB color, normals, then
        /// faces. The name gets a three-digit suffix, so "My Head" written as the third block
        /// becomes "My_Head.003".
        /// </summary>
        public static string MeshToString(MeshFilter mf, string mirror = "",bool mirrored = false)
        {
            Mesh m = mf.mesh;

            StringBuilder sb = new StringBuilder();

            string name = mirror == string.Empty ? mf.name : mirror;
            name = name.Replace(" ","_") + "." + index.ToString("000");

            sb.Append("o ").Append(name).Append("\n");
			int i = 0;
			// Colors are read by vertex index, so the mesh needs one color per vertex.
			var colors = m.colors;
            foreach (Vector3 v in m.vertices)
            {
                Vector3 _vert = mf.transform.TransformPoint(v);
				Color c = colors [i];
                sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2} {3} {4} {5}\n", _vert.x, _vert.y, _vert.z,c.r,c.g,c.b ));
				i++;
            }

            foreach (Vector3 v in m.normals)
            {
                // TransformVector applies rotation and scale but no translation, so a scaled
                // transform changes the length of the normals.
                Vector3 _normal = mf.transform.TransformVector(v);
                
                sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n", _normal.x, _normal.y, _normal.z));
            }

            sb.Append("usemtl None\ns off\n");

            int[] triangles = m.triangles;
            for (int t = 0; t < triangles.Length; t += 3)
            {
                // One number fills the vertex, texture and normal slots, because vertices and
                // normals share indices. With 100 earlier vertices, local index 0 becomes 101.
                sb.Append(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n", triangles[t] + 1 + prevVertsCount, triangles[t + (mirrored ? 2 : 1)] + 1 + prevVertsCount, triangles[t + (mirrored ? 1 : 2)] + 1 + prevVertsCount));
            }

            prevVertsCount += m.vertexCount;

            index += 1;
            return sb.ToString();
        }

    }
    /// <summary>
    /// Writes ASCII STL. Like the OBJ writer, it numbers solids with a static index that MeshToFile
    /// resets.
    /// </summary>
    public class StlExporter
    {
        static int index = 1;
        public static void MeshToFile(List<ObjectsManager.Objects> objects, string filename)
        {
            index = 1;
            StringBuilder meshString = new StringBuilder();
            
            for (int i = 0; i < objects.Count; i++)
            {
                meshString.Append(meshToStl(objects[i].go.GetComponent<MeshFilter>()));
                if (exportMirrored && objects[i].mirror != null)
                {
                    meshString.Append(meshToStl(objects[i].mirror.GetComponent<MeshFilter>(), objects[i].go.name, true));
                }
            }

            string r = meshString.ToString();
            using (StreamWriter sw = new StreamWriter(filename))
            {
                sw.Write(r);
            }
        }

        /// <summary>
        /// Writes one world-space facet per triangle. The facet normal is the first corner's vertex
        /// normal, so the mesh needs normals for every index used.
        /// </summary>
        static string meshToStl(MeshFilter meshFilter,string mirror = "", bool mirrored = false)
        {
            StringBuilder stringBuilder = new StringBuilder();
            Mesh mesh = meshFilter.mesh;
            int[] triangles = mesh.triangles;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;

            string name = mirror == string.Empty ? meshFilter.name : mirror;
            name = name.Replace(" ", "_") + "." + index.ToString("000");

            Quaternion fixMeshDir = Quaternion.Euler(0, 0, 0);

            stringBuilder.Append("solid " + name + "\n");
            for (int i = 0; i < triangles.Length; i += 3)
            {
                int idx1 = triangles[i + 0];
                int idx2 = triangles[i + (mirrored ? 2 : 1)];
                int idx3 = triangles[i + (mirrored ? 1 : 2)];

                Vector3 vert1 = fixMeshDir * meshFilter.transform.TransformPoint(vertices[idx1]);
                Vector3 vert2 = fixMeshDir * meshFilter.transform.TransformPoint(vertices[idx2]);
                Vector3 vert3 = fixMeshDir * meshFilter.transform.TransformPoint(vertices[idx3]);

                Vector3 normal = fixMeshDir * meshFilter.transform.TransformVector(normals[idx1]);

                stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "facet normal {0} {1} {2} \r\n\touter loop \r\n\t\tvertex {3} {4} {5} \r\n\t\tvertex {6} {7} {8} \r\n\t\tvertex {9} {10} {11} \r\n\tendloop \r\nendfacet", normal.x, normal.y, normal.z, vert1.x, vert1.y, vert1.z, vert2.x, vert2.y, vert2.z, vert3.x, vert3.y, vert3.z) + "\n");
            }
            stringBuilder.Append("endsolid  " + name + "\n");

            

            index += 1;
            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// The lists are static and rebuilt by each FileToMesh. StringToTris writes into normals while
    /// faces are read, so normals must be allocated before that.
    /// </summary>
    public class objImport
    {
        public static List<Vector3> vertices = new List<Vector3>();
        public static Vector3[] normals;
        public static List<Vector3> norms = new List<Vector3>();
        public static List<int> triangles = new List<int>();
        public static int vertsCount = 0;
        public static int normsCount = 0;
        public class objStruct
        {
            public string name;
            public Mesh mesh;
        

        }
        public static List<objStruct> objects;


        public class counted
        {

            public int vertexCount;
            public int trisCount;
            public counted(int v, int t)
            {

                vertexCount = v;
                trisCount = t;
            }
        }
        public static List<counted> counter;
        /// <summary>
        /// Runs two passes over the lines. The first collects vertices, which are scaled and
        /// rotated, and normals, which are only rotated. The second reads faces, because normals is
        /// sized from the vertex count. All "o" blocks merge into one mesh, named after the first
        /// block or else after the file.
        /// </summary>
        public static List<objStruct> FileToMesh(string path ,float importScale, Vector3 importRot)
        {

            objects = new List<objStruct>();
            counter = new List<MeshMethodes.objImport.counted>();
            string text = System.IO.File.ReadAllText(path);
            string[] lines = text.Split('\n');

            vertices = new List<Vector3>();
            norms = new List<Vector3>();
            triangles = new List<int>();

            
            int len = lines.Length;
            int index = 0;
            List<string> names = new List<string>();
            for (int i = 0; i < len; i++)
            {
                if (lines[i].StartsWith("o "))
                {

                    // The object name is the second space-separated token.
                    names.Add( lines[i].Split(' ')[1].TrimEnd('\r'));
                    index++;
                    counter.Add(new MeshMethodes.objImport.counted(vertices.Count, triangles.Count));
                }

                else if (lines[i].StartsWith("v "))
                {
                    // Rotation is applied after scaling: importRot (0,90,0) turns (1,0,0) into
                    // about (0,0,-1).
                    vertices.Add(Quaternion.Euler(importRot) * StringToVect(lines[i], importScale));
                }
                else if (lines[i].StartsWith("vn "))
                {
                    norms.Add(Quaternion.Euler(importRot) * StringToVect(lines[i]));
                }

            }
            // One normal slot per vertex, filled from face references. Vertices that no face with
            // a normal reference touches keep a zero normal.
            normals = new Vector3[vertices.Count];

            index = 0;
            for (int i = 0; i < len; i++)
            {
                if (lines[i].StartsWith("o "))
                {
                    index++;
                }
                else if(lines[i].StartsWith("f "))
                {
                     int[] tri = StringToTris(lines[i]);
                    // Triangles are kept as they are; quads split along the 0–2 diagonal into
                    // (0,1,2) and (2,3,0). Faces with any other corner count are dropped.
                    if (tri.Length == 3)
                    {
                        triangles.Add(tri[0]);
                        triangles.Add(tri[1]);
                        triangles.Add(tri[2]);
                    }
                    else if(tri.Length == 4)
                    {
                        triangles.Add(tri[0]);
                        triangles.Add(tri[1]);
                        triangles.Add(tri[2]);
                        triangles.Add(tri[2]);
                        triangles.Add(tri[3]);
                        triangles.Add(tri[0]);
                    }
                }

            }


            // The last path segment, split on FileManager.splitChar, is the fallback name.
            string[] spl = path.Split(FileManager.splitChar);
            string name = spl[spl.Length -1];

            objStruct o = new objStruct();
            o.name = names.Count > 0 ? names[0] : name;

            Mesh m = new Mesh();
            m.setIndex();
            Vector3[] vert = vertices.ToArray();
            int[] triArr = triangles.ToArray();

            // Vertices are assigned before triangles because Unity rejects indices beyond the
            // current vertex count.
            m.vertices = vert;
            m.normals = normals;
            m.triangles = triArr;

            o.mesh = m;
            objects.Add(o);

            return objects;
        }



    }
    /// <summary>
    /// Tokens 1–3 become x, y and z. A line with fewer than four tokens, or a token that does not
    /// parse, leaves that component at zero. "v 1 2 3" at scale 2 gives (2,4,6).
    /// </summary>
    static Vector3 StringToVect(string s, float scale = 1)
    {
        Vector3 o = Vector3.zero;
        string[] spl = s.Split(' ');
        if (spl.Length >= 4)
        {
            float.TryParse(spl[1], NumberStyles.Float, CultureInfo.InvariantCulture, out o.x);
            float.TryParse(spl[2], NumberStyles.Float, CultureInfo.InvariantCulture, out o.y);
            float.TryParse(spl[3], NumberStyles.Float, CultureInfo.InvariantCulture, out o.z);
        }
        o *= scale;
        return o;
    }
    /// <summary>
    /// Turns "f a/b/c ..." into zero-based vertex indices, so "f 1/1/1 2/2/2 3/3/3" gives 0,1,2. A
    /// corner with all three parts copies its referenced normal into that vertex's slot, so a
    /// vertex shared by several faces keeps the normal of the last face read.
    /// </summary>
    static int[] StringToTris(string s)
    {
        string[] spl = s.Split(' ');
        // A line with fewer than four tokens returns an array still full of zeros.
        int[] l = new int[spl.Length - 1];
        if (spl.Length >= 4)
        {
            int temp;
            for (int i = 0; i < l.Length; i++)
            {
                string[] tsp = spl[1 + i].Split('/');
                int.TryParse(tsp[0], out l[i]);
                l[i] -= 1;

                if (tsp.Length == 3)
                {
                    int.TryParse(tsp[2], out temp);
                    objImport.normals[l[i]] = objImport.norms[temp - 1];
                }
            }
        }
        return l;
    }

}
public class MeshSmoothing
{
}
/// <summary>
/// Holds the vertex indices that share a triangle with one vertex; the HashSet drops repeats from
/// shared edges.
/// </summary>
public class VertexConnection
{
    private HashSet<int> connection;
    public HashSet<int> Connection { get { return connection; } }
    public VertexConnection()
    {
        connection = new HashSet<int>();
    }
    public void Connect(int to)
    {
        connection.Add(to);
    }

    /// <summary>
    /// Maps each index used in the triangles to its neighbors. Triangles {0,1,2, 2,1,3} give 1 →
    /// {0,2,3} and 0 → {1,2}. Indices that appear in no triangle get no entry.
    /// </summary>
    public static Dictionary<int,VertexConnection> BuildNetwork(int[] triangles)
    {
        Dictionary<int, VertexConnection> vertexConnections = new Dictionary<int, VertexConnection>();
        int triCount = triangles.Length;
        for (int i = 0; i < triCount; i+=3)
        {
            int index0 = triangles[i];
            int index1 = triangles[i+1];
            int index2 = triangles[i+2];

            if (!vertexConnections.ContainsKey(index0)) vertexConnections.Add(index0, new VertexConnection());
            if (!vertexConnections.ContainsKey(index1)) vertexConnections.Add(index1, new VertexConnection());
            if (!vertexConnections.ContainsKey(index2)) vertexConnections.Add(index2, new VertexConnection());

            vertexConnections[index0].Connect(index1);
            vertexConnections[index0].Connect(index2);
            
            vertexConnections[index1].Connect(index0);
            vertexConnections[index1].Connect(index2);
            
            vertexConnections[index2].Connect(index0);
            vertexConnections[index2].Connect(index1);
        }
        return vertexConnections;
    }
}
