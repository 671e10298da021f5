/*
 * Reads user images from a matcap folder and an alpha folder into two static texture lists,
 * sliding a progress bar into view and updating a status label meanwhile. Start clears done and
 * runs Load, which creates missing folders, decodes each png, jpg or jpeg file, and sets done only
 * after both folders are handled. Other code can poll done and then read the lists.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetsLoader : MonoBehaviour
{
    public static bool done = false;
    /// <summary>
    /// Only decoded images are added, in Directory.GetFiles order, so list indices need not match
    /// the file listing. Load replaces both lists, so earlier references keep the old contents.
    /// </summary>
    public static List<Texture2D> matcapsLoaded = new List<Texture2D>();
    public static List<Texture2D> alphasLoaded = new List<Texture2D>();
    public Text progressText;
    public RectTransform progBar;
    void Start()
    {
        done = false;
        StartCoroutine(Load());
    }
    void setProgress(string p)
    {
        if (p != string.Empty)
        {
            progressText.text = "Loading: " + p;
        }
        else
        {
            progressText.text = string.Empty;
        }
    }
    IEnumerator Load()
    {
        yield return new WaitForSeconds(1);

        string defaultPath= FileManager.getDefaultPath();

        // Stored preferences override the defaults. The folder name is appended directly to the
        // default path, so that path must end with a separator.
        string matcapsPath = PlayerPrefs.GetString("matcapsPath", defaultPath + "Matcaps");
        string alphasPath = PlayerPrefs.GetString("alphasPath", defaultPath + "Alphas");

        // Creation errors are swallowed, and the later Directory.Exists checks then skip that
        // folder.
        if (!Directory.Exists(matcapsPath))
        {
            try
            {
                Directory.CreateDirectory(matcapsPath);
            }
            catch
            {

            }
        }

        if (!Directory.Exists(alphasPath))
        {
            try
            {
                Directory.CreateDirectory(alphasPath);
            }
            catch
            {

            }
        }

        matcapsLoaded = new List<Texture2D>();
        alphasLoaded = new List<Texture2D>();

        // Counts the folders that held images; it decides whether the alpha pass slides the bar in
        // and whether it slides back out.
        int exist = 0;

        if (Directory.Exists(matcapsPath))
        {
            string[] files_ = Directory.GetFiles(matcapsPath);
            List<string> files = new List<string>();
            for (int a = 0; a < files_.Length; a++)
            {
                if (files_[a].ToLower().EndsWith(".png") ||
                    files_[a].ToLower().EndsWith(".jpg") ||
                    files_[a].ToLower().EndsWith(".jpeg"))
                {
                    files.Add(files_[a]);
                }
            }
            if (files.Count > 0)
            {
                exist++;
                // Slides the bar from y=0 to y=-45, one step per frame, only when there are images
                // to load.
                for (int x = 0; x > -46; x--)
                {
                    progBar.anchoredPosition = new Vector2(0, x);
                    yield return 0;
                }
                setProgress("Matcaps");
                yield return new WaitForSeconds(0.4f);
                for (int x = 0; x < files.Count; x++)
                {
                    try
                    {
                        // LoadImage resizes the texture to the decoded image. A read or decode
                        // error skips just that file.
                        Texture2D t = new Texture2D(2, 2);
                        byte[] fileData = File.ReadAllBytes(files[x]);
                        if (t.LoadImage(fileData))
                        {
                            matcapsLoaded.Add(t);
                            // The counter uses the file index, so with 3 files where the second
                            // fails, the label goes from 1/3 to 3/3.
                            setProgress("Matcaps " + (x + 1) + "/" + files.Count);
                        }
                    }
                    catch
                    {
                    }
                    yield return 0;
                }
            }
        }

        setProgress(string.Empty);
        yield return 0;

        if (Directory.Exists(alphasPath))
        {
            string[] files_ = Directory.GetFiles(alphasPath);
            List<string> files = new List<string>();
            for (int a = 0; a < files_.Length; a++)
            {
                if (files_[a].ToLower().EndsWith(".png") ||
                    files_[a].ToLower().EndsWith(".jpg") ||
                    files_[a].ToLower().EndsWith(".jpeg"))
                {
                    files.Add(files_[a]);
                }
            }
            if (files.Count > 0)
            {
                // The bar is already down if matcaps were loaded.
                if (exist == 0)
                {
                    for (int x = 0; x > -46; x--)
                    {
                        progBar.anchoredPosition = new Vector2(0, x);
                        yield return 0;
                    }
                }
                exist++;
                setProgress("Alphas");
                yield return new WaitForSeconds(0.4f);

                for (int x = 0; x < files.Count; x++)
                {
                    try
                    {
                        Texture2D t = new Texture2D(2, 2);
                        byte[] fileData = File.ReadAllBytes(files[x]);
                        if (t.LoadImage(fileData))
                        {
                            alphasLoaded.Add(t);
                            setProgress("Alphas " + (x + 1) + "/" + files.Count);
                        }
                    }
                    catch
                    {
                    }
                    yield return 0;
                }
            }
        }
        // With images only in Alphas, exist is 1 and the bar slides back up; with none anywhere,
        // it never moved.
        yield return new WaitForSeconds(0.5f);
        if (exist > 0)
        {
            for (int x = -46; x < 0; x++)
            {
                progBar.anchoredPosition = new Vector2(0, x);
                yield return 0;
            }
        }
        done = true;
        yield return 0;
    }
}
