/*
 * Lists the current user's uploaded renders from the website and shows each as a panel with its
 * image, title and delete button. showMyUploads opens the panel and starts getRenderImages, which
 * fetches the list, appends unseen entries to renderImagesList, downloads their images and clones
 * a template panel for each. Each delete button keeps an index into renderImagesList, so
 * DeleteRender, DeleteRenderNow and DeleteRenderNow_ all rely on entries never being removed or
 * reordered. Both coroutines bracket their work with user.waitingScreen and step webData's own
 * coroutines frame by frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RenderImagesManager : MonoBehaviour
{
    public user user;
    public webData webData;

    public bool getRenders;

    public GameObject rendersPanel;

    [System.Serializable]
    public class renderImage{
        public string id;
        public string name;
        public string path;
        public Texture tex;
        public GameObject panel;
        public renderImage(string i, string n, string p, Texture t = null, GameObject pa = null){
            id = i;
            name = n;
            path = p;
            tex = t;
            panel = pa;
        }
    }

    /// <summary>
    /// Persists across calls, so a repeat call downloads only ids it has not seen; entries are only
    /// ever appended.
    /// </summary>
    public List<renderImage> renderImagesList;

    /// <summary>
    /// Its first child is the hidden template that every upload panel is cloned from.
    /// </summary>
    public GameObject rendersContainerUploads;
    public GameObject rendersContainerLocal;

    void Start(){
        
    }

    public void showMyUploads(){
        if(!user.currentUser.connected){
            popMessage.show("You are not logged in.", popMessage.type.alert);
            return;
        }

        rendersPanel.SetActive(true);

        StartCoroutine(getRenderImages());
    }

    /// <summary>
    /// Nested webData coroutines are driven here by MoveNext, one frame per step, rather than
    /// started with StartCoroutine.
    /// </summary>
    IEnumerator getRenderImages(){
        user.waitingScreen(true, true);

        //checking if connected
        IEnumerator conn = webData.checkConnection();
        while(conn.MoveNext()){yield return 0;}
        
        if(webData.timeOut || !webData.conn){ user.waitingScreen(false, true); yield break; }

        //getting uploads
        user.info cu = user.currentUser;
        string uploadURL = webData.website + "/actions.php?action=getrenders&userid=" + cu.userId;

        WWW www = new WWW(uploadURL);
        while (!www.isDone && string.IsNullOrEmpty(www.error)){
            yield return null;
        }

        string[] renderImagesData = new string[0];
        // The response is read through webData.GET as keyed values: "found" picks the branch and
        // "renderimages" holds the comma-separated entries.
        if(webData.GET(www.text, "found") == "true"){
            string renderImages = webData.GET(www.text, "renderimages");

            if(renderImages != string.Empty){
                renderImagesData = renderImages.Split(',');
            }
        }else if(webData.GET(www.text, "found") == "false"){
            popMessage.show("You have no uploads.", popMessage.type.alert);
        }else{
            popMessage.show("Failed to load, please try again later.", popMessage.type.error);
        }
        www.Dispose();
        yield return 0;

        if(renderImagesData.Length > 0){
            List<renderImage> renderImagesList_ = new List<renderImage>();
            bool new_ = false;
            List<string> ids = new List<string>();
            // The loop stops one short, so the last comma-separated piece is never parsed. Each
            // parsed piece must split on '&' into at least id, name and path.
            for(int i = 0; i < renderImagesData.Length - 1; i++){
                string[] data_ = renderImagesData[i].Split('&');

                renderImage d = new renderImage(data_[0], data_[1], data_[2]);

                ids.Add(data_[0]);

                // An id already in the list is still recorded in ids, so its panel survives the
                // cleanup below.
                if(renderImagesList.Exists(ri => ri.id == data_[0])){
                    continue;
                }
                new_ = true;
                renderImagesList.Add(d);
                renderImagesList_.Add(d);
            }

            // Entries missing from the server's list lose their texture and panel but stay in the
            // list, keeping every stored index valid.
            for(int i = 0; i < renderImagesList.Count; i++){
                if(!ids.Contains(renderImagesList[i].id)){
                    Destroy(renderImagesList[i].tex);
                    Destroy(renderImagesList[i].panel);
                }
            }

            GameObject panel = rendersContainerUploads.transform.GetChild(0).gameObject;
            panel.SetActive(false);

            //loading images
            WWW[] wwws = new WWW[renderImagesList_.Count];
            // All downloads are started first, one per frame, and then awaited in order below.
            for(int i = 0; i < renderImagesList_.Count; i++){
                wwws[i] = new WWW(webData.website + "/" + renderImagesList_[i].path);
                yield return 0;
            }
            
            // New entries were appended last, so this is the position of the first one; with 7
            // entries of which 3 are new, index starts at 4.
            int index = renderImagesList.Count - renderImagesList_.Count;
            for(int i = 0; i < renderImagesList_.Count; i++){
                if(i == 1) {user.waitingScreen(true, false);}
                yield return wwws[i];
                renderImagesList[index].tex = wwws[i].texture;
                wwws[i].Dispose();

                Texture tex = renderImagesList[index].tex;
                // A failed download leaves no panel, but index still advances to stay aligned with
                // i.
                if(tex == null){ index++; continue; }
                
                GameObject newpanel = Instantiate(panel);
                newpanel.SetActive(true);
                newpanel.transform.SetParent(rendersContainerUploads.transform, false);
                newpanel.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.GetComponent<RawImage>().texture = tex;
                // Scales the image to a 300-unit width keeping its aspect ratio; a 600x400 texture
                // gives a height of 200.
                float height = tex.height * (300.0f / tex.width);
                newpanel.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(300, height);

                //title
                newpanel.transform.Find("Title").GetComponentInChildren<Text>().text = renderImagesList[index].name;

                //delete
                int idx = index;
                // idx is a fresh copy per iteration; capturing index itself would make every
                // button use its final value.
                newpanel.transform.Find("Buttons").transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { DeleteRender(idx); });


                renderImagesList[index].panel = newpanel;

                index++;

                yield return 0;
            }

            ObjectsMethodes.refrech(rendersContainerUploads.transform.parent.gameObject);
        }

        user.waitingScreen(false, true);
        yield return 0;
    }

    /// <summary>
    /// Only shows a yes/no confirmation; the delegate handed to Message is what starts the
    /// deletion.
    /// </summary>
    void DeleteRender(int x){
        new Message("Delete a Render", "\"" + renderImagesList[x].name + "\" will be deleted and you won't be able to find it anymore.\n\nAre you sure you want to delete it?",
        Message.type.yes_no, "No", "Yes", Message.icon.warning, null, delegate { DeleteRenderNow(x); }, "cancel", null);
    }

    void DeleteRenderNow(int x){
        StartCoroutine(DeleteRenderNow_(x));
    }

    IEnumerator DeleteRenderNow_(int x){
        user.waitingScreen(true, true);

        //checking if connected
        IEnumerator conn = webData.checkConnection();
        while(conn.MoveNext()){yield return 0;}
        
        // A timeout gets its own alert, while a plain lack of connection just closes the waiting
        // screen.
        if (webData.timeOut){
            popMessage.show("connection-timeout", popMessage.type.alert);
            user.waitingScreen(false, true);
            yield break;
        }

        if(!webData.conn){ user.waitingScreen(false, true); yield break; }

        //get rand_key
        IEnumerator grk = webData.getRandKey();
        while(grk.MoveNext()){yield return 0;}

        if(!webData.gotRandKey){
            Debug.Log("failed to get rand_key");
            user.waitingScreen(false, true);
            yield break;
        }

        //deleting the render
        string id = renderImagesList[x].id;
        string uploadURL = webData.website + "/actions.php?action=deleterender&renderid=" + id + "&userid=" + user.currentUser.userId;
        // The request URL is passed through webData.encData with the user's key, and its result is
        // what gets requested.
        string data = webData.encData(uploadURL, user.currentUser.key);

        WWW www = new WWW(data);
        while (!www.isDone && string.IsNullOrEmpty(www.error)){
            yield return null;
        }
        
        Debug.Log(www.text);

        if(webData.GET(www.text, "deleted") == "true"){
            string name = renderImagesList[x].name;
            // The entry itself is kept so that indices held by the other delete buttons still
            // point at the right renders.
            Destroy(renderImagesList[x].tex);
            Destroy(renderImagesList[x].panel);
            
            popMessage.show("\"" + name + "\" has been deleted.", popMessage.type.normal);
        }else{
            popMessage.show("Failed to delete \"" + renderImagesList[x].name + "\", please try again later.", popMessage.type.error);
        }
        www.Dispose();

        user.waitingScreen(false, true);
    }
}
