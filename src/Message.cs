/*
 * Builds pop-up dialogs from a prefab at runtime and fills in their title, text, buttons and icon.
 * The constructor loads and places the prefab, sets the labels, wires the callbacks, and starts
 * fadeIn on the new dialog's own Message component. Button callbacks are parameterless Delegate
 * values run through callVoid. close destroys the dialog (also when called on the object the
 * constructor returned), and nothing in this class calls it after a button press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Usage: 
//Message message = new Message("title", "message", Message.type.ok, "ok", "no", Message.icon.confirm, YesVoid, NoVoid, "cancel", CancelVoid);

public class Message : MonoBehaviour
{
    public Sprite[] icons;

    public bool hasLink;
    public string link;
    public string linkText;
    public Message.icon myicon;
    public Text title;
    public Text message;
    GameObject dialog;

    public Message(string title, string message,
        Message.type type, string yes = "yes", string no = "no", Message.icon icon = Message.icon.none,
        Delegate yesVoid = null, Delegate noVoid = null, string cancel = "cancel", Delegate cancelVoid = null)
    {
        // The prefab comes from the Resources path Prefabs/UI/Message. It is parented under the
        // object named "Canvas", and passing false keeps its local layout values rather than its
        // world position.
        var prefab = Resources.Load("Prefabs/UI/Message", typeof(GameObject)) as GameObject;
        var obj = Instantiate(prefab);
        dialog = obj;
        obj.transform.SetParent(GameObject.Find("Canvas").transform, false);

        Message m = obj.GetComponent<Message>();
        m.title.text = title;
        m.message.text = message;
        m.myicon = icon;
        RectTransform rt = obj.GetComponent<RectTransform>();
        // Zeroing both offsets makes the rect's edges sit exactly on its anchors.
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;

        // Buttons are found by position: child 1 of the dialog holds yes, no and cancel at indexes
        // 0, 1 and 2, so reordering the prefab changes which button is which.
        GameObject yBtn = obj.transform.GetChild(1).transform.GetChild(0).gameObject;
        GameObject nBtn = obj.transform.GetChild(1).transform.GetChild(1).gameObject;
        GameObject cBtn = obj.transform.GetChild(1).transform.GetChild(2).gameObject;


        // A button whose delegate is null gets no listener, so clicking it does nothing.
        if (yesVoid != null)
            yBtn.GetComponent<Button>().onClick.AddListener(() => { callVoid(yesVoid); });
        if (noVoid != null)
            nBtn.GetComponent<Button>().onClick.AddListener(() => { callVoid(noVoid); });
        if (cancelVoid != null)
            cBtn.GetComponent<Button>().onClick.AddListener(() => { callVoid(cancelVoid); });

        // type.ok shows only the yes button, yes_no hides cancel, and any other value shows all
        // three buttons with their labels.
        if (type == type.ok)
        {
            nBtn.gameObject.SetActive(false);
            cBtn.gameObject.SetActive(false);
            yBtn.GetComponentInChildren<Text>().text = yes;
        }
        else if (type == type.yes_no)
        {
            cBtn.gameObject.SetActive(false);
            yBtn.GetComponentInChildren<Text>().text = yes;
            nBtn.GetComponentInChildren<Text>().text = no;
        }
        else
        {
            yBtn.GetComponentInChildren<Text>().text = yes;
            nBtn.GetComponentInChildren<Text>().text = no;
            cBtn.GetComponentInChildren<Text>().text = cancel;
        }

        if (m.hasLink)
        {
            obj.transform.Find("Link").gameObject.SetActive(true);
            obj.transform.Find("Link").GetComponentInChildren<Text>().text = m.linkText;
            // The link is copied into a local so the lambda keeps the value it had at this point.
            string l = m.link;
            obj.transform.Find("Link").GetComponent<Button>().onClick.AddListener(() => { clickLink(l); });
        }

        // The coroutine runs on the spawned dialog's component, so it stops when that dialog is
        // destroyed.
        obj.GetComponent<Message>().StartCoroutine(obj.GetComponent<Message>().fadeIn());
    }

    public IEnumerator fadeIn()
    {
        // The CanvasGroup at alpha 0 makes the whole dialog invisible until the loop below raises
        // it.
        var cr = gameObject.AddComponent<CanvasGroup>();
        cr.alpha = 0;
        // Each icon uses the sprite at its enum value minus one; for example, warning (3) uses
        // icons[2]. Icons therefore needs at least four entries.
        if (myicon != icon.none)
        {
            var imageC = transform.Find("icon/Image").gameObject.GetComponent<Image>();
            if (imageC != null)
            {
                if (myicon == icon.success)
                {
                    imageC.sprite = icons[0];
                }

                if (myicon == icon.confirm)
                {
                    imageC.sprite = icons[1];
                }

                if (myicon == icon.warning)
                {
                    imageC.sprite = icons[2];
                }

                if (myicon == icon.error)
                {
                    imageC.sprite = icons[3];
                }

                imageC.color = Color.white;
            }
        }

        // Alpha goes 0, 0.1 … 1.0 in eleven steps, each waiting at least 0.01 s, and ends fully
        // opaque.
        for (int x = 0; x <= 10; x++)
        {
            cr.alpha = x / 10f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    public void callVoid(Delegate dv)
    {
        dv();
    }

    void clickLink(string link)
    {
        Application.OpenURL(link);
        //Do Open URLS
    }

    /// <summary>
    /// Parameterless void callback type used for all button actions.
    /// </summary>
    public delegate void Delegate();

    public enum icon
    {
        none,
        success,
        confirm,
        warning,
        error
    }

    public enum type
    {
        ok,
        yes_no,
        yes_no_cancel
    }

    public void close()
    {
        // The object the constructor returned has no game object: it destroys the dialog it made
        // (?? keeps a dialog a button already closed, which Destroy then skips).
        Destroy(dialog ?? gameObject);
    }
}
