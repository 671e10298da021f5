/*
 * Runs an in-app file browser panel. getPath stores a request (title, callback, start folder,
 * directory-only flag, extension filter, save mode) and shows the panel. setCurrentPath records
 * and persists the folder, and setUp rebuilds the button list from that folder's subdirectories
 * and matching files. A directory button navigates into it, a file button goes through
 * setSelectedFile (highlight and image preview), and selectFile passes the resulting path to the
 * stored callback and hides the panel. Favourite folders live in PlayerPrefs as newline-terminated
 * text, and paths are joined with splitChar and expected to end with a separator.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class FileManager : MonoBehaviour
{
    public GameObject container;
    public Text fullPath;
    public static FileManager instance;

    List<string> imageExt = new List<string>() { "png", "jpg", "jpeg" };

    public delegate void FileDelg(string path);

    public GameObject warningText;

    string currentPath;

    public static char splitChar = '\\';

    public Sprite DirectorySpr;
    List<Button> filesBtn = new List<Button>();

    public GameObject favsMenu;
    public GameObject favsContainer;
    public Button favButtons;
    public Text titleText;
    public GameObject selectBtn;
    FileDelg fileDelg;

    bool onlyDirectory;
    string extension;
    string[] extensions;
    public GameObject savingFilePanel;
    public InputField savingFileInput;
    public Text savingFileExtText;
    bool savingAFile;
    string savingFileExt;
    public static bool isON;

    public GameObject imageDisplay;
    Texture2D imageTex;
    string selectedFile =string.Empty;
    public GameObject backButton;
    /// <summary>
    /// The constructor replaces the field initializer's backslash with '/', so after any
    /// FileManager is constructed every split and join uses forward slashes; it also makes the
    /// newest instance the static one.
    /// </summary>
    public FileManager()
    {
        splitChar = '/';
        instance = this;
    }
    void Start()
    {
        savingFileInput.onValueChanged.AddListener(delegate { checkSavingName(); });
    }
    /// <summary>
    /// An empty result from Save_Load.checkName is treated as a valid name. Only a valid name is
    /// checked against an existing file at currentPath + name + savingFileExt, so the two warnings
    /// never show together.
    /// </summary>
    void checkSavingName() {
        warningText.SetActive(false);
        string t = Save_Load.checkName(savingFileInput.text);
        selectBtn.GetComponent<Button>().interactable = t == string.Empty;
        if (selectBtn.GetComponent<Button>().interactable)
        {

            string file = currentPath + savingFileInput.text + savingFileExt;
            if (System.IO.File.Exists(file)) {
                warningText.transform.GetChild(0).GetComponent<Text>().text = "File with the same name exist.";
                selectBtn.GetComponent<Button>().interactable = false;
                warningText.SetActive(true);
                return;
            }
        }
            if (t != string.Empty) {
                warningText.transform.GetChild(0).GetComponent<Text>().text = "Invalid file name";
                selectBtn.GetComponent<Button>().interactable = false;
                warningText.SetActive(true);
            }
    }
    /// <summary>
    /// Returns the last folder saved by setCurrentPath if it still exists on disk, otherwise the
    /// default folder.
    /// </summary>
    string GetDP() {
        string dp = getDefaultPath();
        string cp = PlayerPrefs.GetString("defaultPath", dp);
        if (!Directory.Exists(cp))
        {
            cp = dp;
        }
        return cp;
    }
    /// <summary>
    /// Drops the last four '/' segments of persistentDataPath and appends "Sculpt+/", creating that
    /// folder if needed. Example: "/a/b/c/d/e/f" splits into 7 parts, the first 3 give "/a/b/", and
    /// the result is "/a/b/Sculpt+/".
    /// </summary>
    public static string getDefaultPath()
    {
        string[] q = Application.persistentDataPath.Split('/');
        string myad = string.Empty;
        for (int t = 0; t < q.Length - 4; t++)
        {
            myad += q[t] + "/";
        }
        myad += "Sculpt+" + "/";
        if (!Directory.Exists(myad))
        {
            Directory.CreateDirectory(myad);
        }
        return myad;
    }
    /// <summary>
    /// Container child 0 is a hidden template that is cloned for every entry; all later children
    /// are destroyed first. Directories come before files, and directory-only mode stops at the
    /// first file. This reads onlyDirectory, extension and extensions, which getPath sets, so
    /// getPath is expected to run first.
    /// </summary>
    void setUp() {
        GameObject bu = container.transform.GetChild(0).gameObject;
        bu.SetActive(false);
        string[] directoriesInPath = Directory.GetDirectories(currentPath);
        string[] filesInPath = Directory.GetFiles(currentPath);
        int dirNum = directoriesInPath.Length;
        int filesNum = filesInPath.Length;
        filesBtn = new List<Button>();
        for (int t = 1; t < container.transform.childCount; t++)
        {
            Destroy(container.transform.GetChild(t).gameObject);
        }
        int filb = 0;
        for (int t = 0; t < dirNum + filesNum; t++)
        {
            if (onlyDirectory && t >= dirNum)
                break;
            // Directory.GetDirectories and GetFiles return full paths; getLastName keeps only the
            // last segment for display and for building the next path.
            string name = t < dirNum ? directoriesInPath[t] : filesInPath[t - dirNum];
            name = getLastName(name);
            // "*" disables filtering. Otherwise a file is kept if its name ends with any
            // comma-separated entry, compared as a plain suffix.
            if (t >= dirNum && extension != "*")
            {
                bool accepted = false;
                for (int i = 0; i < extensions.Length; i++)
                {
                    if (name.EndsWith(extensions[i]))
                    {
                        {
                            accepted = true;
                            break;
                        }
                    }
                }
                if(!accepted)
                continue;
            }

            GameObject NBU = Instantiate(bu);
            string nname = name;
            // Long names show the first and last 10 characters, so a 30-character name is
            // displayed as 23 characters.
            if (nname.Length > 28)
            {
                nname = nname.Substring(0, 10) + "..." + nname.Substring(nname.Length - 10, 10);
            }
            NBU.transform.GetChild(0).GetComponent<Text>().text = nname;
            NBU.transform.SetParent(container.transform, false);
            NBU.transform.GetChild(1).gameObject.SetActive(t < dirNum);
            if (t < dirNum)
                NBU.transform.GetChild(1).GetComponent<Image>().sprite = DirectorySpr;
            if (t < dirNum)
            {
                // Copying name into a per-iteration local gives each click handler its own value
                // instead of sharing the loop variable.
                string nn = name;
                NBU.GetComponent<Button>().onClick.AddListener(delegate {
                    //open
                    string prePath = currentPath;
                    try
                    {
                        // setCurrentPath stores the new path before setUp lists it, so if listing
                        // throws, the previous path has to be restored explicitly.
                        setCurrentPath(currentPath + nn + splitChar);
                    }
                    catch {
                        popMessage.show("access denied", popMessage.type.error);
                        setCurrentPath(prePath);
                    }
                });
            }
            else {
                string nn = name;
                // filb counts only file buttons, so idd matches the button's position in filesBtn,
                // which setSelectedFile uses to highlight it.
                int idd = filb;
                filb++;
                filesBtn.Add(NBU.GetComponent<Button>());
                NBU.GetComponent<Button>().onClick.AddListener(delegate {
                    //select
                    setSelectedFile(nn, idd);
                });
            }
            NBU.SetActive(true);
        }
    }
    /// <summary>
    /// Toggles the favourites menu. On opening, the buttons are rebuilt from the stored list using
    /// the same template-at-child-0 scheme as setUp.
    /// </summary>
    public void showFavsMenu() {
        if (favsMenu.activeInHierarchy) {
            favsMenu.SetActive(false);
            return;
        }
        GameObject bu = favsContainer.transform.GetChild(0).gameObject;
        bu.SetActive(false);

        string x = PlayerPrefs.GetString("favFolders", string.Empty);
        string[] names = x.Split('\n');
        for (int t = 1; t < favsContainer.transform.childCount; t++)
        {
            Destroy(favsContainer.transform.GetChild(t).gameObject);
        }
        for (int t = 0; t < names.Length; t++)
        {
            // Every stored entry ends with '\n', so splitting leaves a trailing empty entry that
            // is skipped here.
            if (names[t] == string.Empty)
                continue;
            string myn = getLastName(names[t]);
            GameObject NBU = Instantiate(bu);
            NBU.transform.GetChild(0).GetComponent<Text>().text = myn;
            NBU.transform.SetParent(favsContainer.transform, false);
            string path = names[t];
            NBU.GetComponent<Button>().onClick.AddListener(delegate {
                //open
                string prePath = currentPath;
                try
                {
                    setCurrentPath(path);
                }
                catch
                {
                    popMessage.show("access denied", popMessage.type.error);
                    setCurrentPath(prePath);
                }
                favsMenu.SetActive(false);
            });
            NBU.SetActive(true);
        }
        favsMenu.SetActive(true);
    }
    /// <summary>
    /// Toggles the current folder in the favourites list. Example: "A\nB\n" with current folder B
    /// becomes "A\n", and with current folder C it becomes "A\nB\nC\n".
    /// </summary>
    public void addToFavs()
    {
        string x = PlayerPrefs.GetString("favFolders", string.Empty);
        string[] names = x.Split('\n');
        bool isFaved = false;
        for (int t = 0; t < names.Length; t++)
        {
            if (names[t] == currentPath)
            {
                isFaved = true;
            }
        }

        string nx = string.Empty;
        if (isFaved)
        {
            for (int t = 0; t < names.Length; t++)
            {
                if (names[t] != currentPath && names[t] != string.Empty)
                {
                    nx += names[t] + '\n';
                }
            }
        }
        else
        {
            nx = x + currentPath + '\n';
        }
        
        PlayerPrefs.SetString("favFolders", nx);
        PlayerPrefs.Save();
        checkFav();
    }
    /// <summary>
    /// Colours the favourite button one way when the current folder is in the list and another way
    /// when it is not.
    /// </summary>
    void checkFav() {
        string x = PlayerPrefs.GetString("favFolders", string.Empty);
        string[] names = x.Split('\n');
        bool isFaved = false;
        for (int t = 0; t < names.Length; t++)
        {
            if (names[t] == currentPath)
            {
                isFaved = true;
                break;
            }
        }
        favButtons.GetComponent<Image>().color = isFaved ? new Color32(200, 200, 120, 255) : new Color32(50, 50, 50, 255);
    }
    /// <summary>
    /// ext may be a comma-separated list such as "png,jpg" for filtering. In save mode it is
    /// appended as-is to the typed name, so typing "model" with ext ".obj" gives currentPath +
    /// "model.obj".
    /// </summary>
    public void getPath(string title, FileDelg fileDelg_ = null, string path = "", bool onlyDirectory_ = false, string ext = "*", bool returnIfExit_ = false, bool savingFile = false, string savingButtonText = "Save", string defaultFileName = "")
    {
        warningText.SetActive(false);
        
        savingFilePanel.SetActive(savingFile);
        savingAFile = savingFile;
        if (savingAFile) {
            savingFileExt = ext;
            savingFileExtText.text = ext;
            savingFileInput.text = defaultFileName;
            // This runs before setCurrentPath, so it checks against the previous folder;
            // setCurrentPath checks again once the new folder is set.
            checkSavingName();
        }
        titleText.text = title;
        // A missing or empty start path falls back to getDefaultPath, not to the saved folder.
        if (path == string.Empty || !System.IO.Directory.Exists(path))
            path = getDefaultPath();
        fileDelg = fileDelg_;
        this.onlyDirectory = onlyDirectory_;
        this.extension = ext;
        extensions = extension.Split(',');
        setCurrentPath(path);
        if (!savingFile)
        {
            selectBtn.transform.GetChild(0).GetComponent<Text>().text = "Select " + (onlyDirectory ? "Directory" : "File (" + ext + ")");
        }
        else
        {
            selectBtn.transform.GetChild(0).GetComponent<Text>().text = savingButtonText;
        }
        // When picking a file, Select stays disabled until setSelectedFile enables it.
        if (!onlyDirectory && !savingAFile)
        {
            selectBtn.GetComponent<Button>().interactable = false;
        }
        this.gameObject.SetActive(true);
        isON = true;
        favsMenu.SetActive(false);
        imageDisplay.SetActive(false);
    }
    /// <summary>
    /// Directory mode returns the current folder, file mode returns the folder plus the clicked
    /// name, and save mode returns the folder plus the typed name and extension. The panel hides
    /// only after the callback runs, so an all-space name leaves it open.
    /// </summary>
    public void selectFile() {
        if (onlyDirectory)
        {
            fileDelg(currentPath);
        }
        else if (!savingAFile)
        {
            fileDelg(currentPath + selectedFile);
        }
        else {
            if (savingFileInput.text.Replace(" ", string.Empty) == string.Empty)
            {
                popMessage.show("Enter a file name", popMessage.type.alert);
                return;
            }
            fileDelg(currentPath + savingFileInput.text + savingFileExt);
        }
        this.gameObject.SetActive(false);
        isON = false;

    }
    /// <summary>
    /// Keeps isON in step with the panel's active state however it is shown or hidden.
    /// </summary>
    private void OnDisable()
    {
        isON = false;
    }
    private void OnEnable()
    {
        isON = true;
    }
    void setSelectedFile(string name, int index)
    {
        selectedFile = name;
        string x = currentPath + selectedFile;
        // Paths over 44 characters keep their first and last 22 characters around "...".
        if (x.Length > 44)
        {
            x = x.Substring(0,22) + "..." + x.Substring(x.Length - 22, 22);
        }
        fullPath.text = x;
        for (int t = 0; t < filesBtn.Count; t++)
        {
            filesBtn[t].GetComponent<Image>().color = t == index ? new Color32(38, 100, 38, 255) : new Color32(38, 38, 38, 255);
        }
        selectBtn.GetComponent<Button>().interactable = true;
        imageDisplay.SetActive(false);
        // The preview check uses the text after the last '.', lowercased, so "Photo.JPG" matches
        // "jpg".
        string[] grabImageType = selectedFile.Split('.');
        if (grabImageType.Length > 1)
        {
            if (imageExt.Contains(grabImageType[grabImageType.Length - 1].ToLower()) && System.IO.File.Exists(currentPath + selectedFile)) {
                byte[] file_u = System.IO.File.ReadAllBytes(currentPath + selectedFile);
                // The previous preview texture is destroyed before a new one is created, so
                // repeated selections do not accumulate textures.
                if (imageTex != null)
                    Destroy(imageTex);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                imageTex = new Texture2D(2, 2);
                if (imageTex.LoadImage(file_u)) {
                    imageDisplay.transform.GetChild(0).GetComponent<RawImage>().texture = imageTex;
                    float w = imageTex.width, h = imageTex.height;
                    // Fits the image into 80% of the display box while keeping its aspect ratio.
                    // Example: a 1000x500 image in a 500x500 box gives 400x400 scaled by (1, 0.5),
                    // which is 400x200.
                    Vector2 si = imageDisplay.transform.GetComponent<RectTransform>().sizeDelta*0.8f ;
                    if (w > h) {
                        
                        si = Vector2.Scale(si, new Vector2(1, h / w));
                    }
                    else
                    {
                        si = Vector2.Scale(si, new Vector2(w / h, 1));

                    }
                    imageDisplay.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = si;
                    imageDisplay.SetActive(true);
                }
            }
        }
    }
    public void setCurrentPath(string path) {
        currentPath = path;
        string x = path;
        if (x.Length > 44)
        {
            x = x.Substring(0, 22) + "..." + x.Substring(x.Length - 22, 22);
        }
        fullPath.text = x;
        // Back is enabled only when the path has more than two split parts. "/a/" splits into 3
        // parts and is enabled; "/" splits into 2 and is disabled.
        backButton.GetComponent<Button>().interactable = calculateSub(path) > 2;
        PlayerPrefs.SetString("defaultPath", path);
        PlayerPrefs.Save();
        // After the listing is rebuilt, a file selected in the previous folder no longer applies,
        // so Select is disabled again in pick-file mode, and the save name is rechecked against
        // the new folder.
        setUp();
        if (!onlyDirectory && !savingAFile)
        {
            selectBtn.GetComponent<Button>().interactable = false;
        }
        if (savingAFile)
        {
            checkSavingName();
        }
        checkFav();
        imageDisplay.SetActive(false);

    }
    /// <summary>
    /// Needs a trailing separator. "/a/b/" splits into ["", "a", "b", ""]; keeping the first two
    /// parts rebuilds "/a/".
    /// </summary>
    public void Back() {
        if (calculateSub(currentPath) > 2)
        {
            string[] xz = splitPath(currentPath);
            string path = string.Empty;
            for (int t = 0; t < xz.Length - 2; t++)
            {
                path += xz[t] + splitChar;
            }
            setCurrentPath(path);
        }
    }
    /// <summary>
    /// Handles a trailing separator: "/a/b/" ends in an empty part, so "b" is returned.
    /// </summary>
    string getLastName(string path)
    {
        string[] xz = path.Split(splitChar);
        return xz[xz.Length - 1] == string.Empty ? xz[xz.Length - 2] : xz[xz.Length - 1];
    }
    string[] splitPath(string path)
    {
        string[] xz = path.Split(splitChar);
        return xz;
    }
    int calculateSub(string path)
    {
        string[] xz = path.Split(splitChar);
        return xz.Length;
    }
}
