/*
 * Lets a header element drag its parent panel around the screen, keeping the panel inside margins
 * scaled by uiCanvas.dis.scaleFactor. Pointer down records the start positions, and OnDrag moves
 * the parent by the mouse delta. LateUpdate re-clamps after a screen size change; while held or
 * after a resize, it also repositions the optional close and reset buttons and shrinks Container
 * when it would drop below the bottom margin. Start creates those buttons when hasCloseButton is
 * set; they appear once the panel leaves its initial position and hide after about three seconds
 * without a press or drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class DragHeader : MonoBehaviour, IPointerUpHandler, IDragHandler, IPointerDownHandler
{
    public GameObject headPointer;

    Vector2 mousePos;
    Vector2 parentPos;
    Vector2 parentInitPos;
    public GameObject lastSiblingObject;
    bool hold;
    Image myImage, pointerImage;
    RectTransform myRect;
    public Sprite closeSprite;
    public Sprite resetSprite;
    GameObject disClose, disReset;
    public RectTransform Container;
    Vector2 Container_initSize, Container_initPos;
    float Screenheight, Screenwidth;
    Vector2 oldSize;
    bool hidden;
    float autoTime;
    public bool hasCloseButton;
    public void OnPointerDown(PointerEventData data)
    {
        hold = true;
        mousePos = Input.mousePosition;
        parentPos = transform.parent.transform.position;
        // Places the panel just before lastSiblingObject, so it draws over the other siblings but
        // under that object.
        transform.parent.SetSiblingIndex(lastSiblingObject.transform.GetSiblingIndex() - 1);
        myImage.color = new Color32(50, 50, 50, 255);
        if (pointerImage)
            pointerImage.color = myImage.color;
        // Restarts the auto-hide countdown and allows the buttons to be hidden again later.
        autoTime = 0;
        hidden=false;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector2 deltaPos = (Vector2)Input.mousePosition - mousePos;
        Vector2 toPos = parentPos + deltaPos;

        float panelWidth = myRect.rect.width * uiCanvas.dis.scaleFactor/ 2f;
        float panelHeight = myRect.rect.height * uiCanvas.dis.scaleFactor / 2f;

        // Clamps the panel center so half its scaled size stays on screen, with 70 scaled units
        // kept free at the bottom and 80 at the top.
        toPos.x = Mathf.Clamp(toPos.x, panelWidth, Screenwidth - panelWidth);
        toPos.y = Mathf.Clamp(toPos.y, panelHeight + 70 * uiCanvas.dis.scaleFactor, Screenheight - panelHeight - 80 * uiCanvas.dis.scaleFactor);

        transform.parent.transform.position = toPos;
        autoTime =0;
        hidden = false;
        // While dragging, click handling on the parent is switched off; only the reset button or
        // Start switches it back on.
        checkEvents(false);
        headPointerState(false);
    }
    /// <summary>
    /// Applies the same bounds as OnDrag to the current position; LateUpdate calls it after a
    /// screen size change.
    /// </summary>
    void ClampPos()
    {
        Vector3 toPos = transform.parent.transform.position;
        float panelWidth = myRect.rect.width * uiCanvas.dis.scaleFactor / 2f;
        float panelHeight = myRect.rect.height * uiCanvas.dis.scaleFactor / 2f;

        toPos.x = Mathf.Clamp(toPos.x, panelWidth, Screenwidth - panelWidth);
        toPos.y = Mathf.Clamp(toPos.y, panelHeight + 70 * uiCanvas.dis.scaleFactor, Screenheight - panelHeight - 80 * uiCanvas.dis.scaleFactor);

        transform.parent.transform.position = toPos;
        autoTime =0;
    }
    void headPointerState(bool state)
    {
        if (headPointer)
            headPointer.SetActive(state);
    }
    public void OnPointerUp(PointerEventData data)
    {
        myImage.color = new Color32(20, 20, 20, 255);
        if (pointerImage)
            pointerImage.color = myImage.color;
        hold = false;
    }

    void Start()
    {
        oldSize = uiCanvas.GetMainGameViewSize();
        // The saved anchored position and container geometry are what the reset button restores.
        parentInitPos = transform.parent.GetComponent<RectTransform>().anchoredPosition;
        myRect = GetComponent<RectTransform>();
        myImage = GetComponent<Image>();
        if (headPointer)
            pointerImage = headPointer.GetComponent<Image>();

        Container_initSize.x = Container.rect.width;
        Container_initSize.y = Container.rect.height;
        Container_initPos = Container.localPosition;

        transform.parent.SetSiblingIndex(lastSiblingObject.transform.GetSiblingIndex() - 1);

        if (hasCloseButton)
        {
            disClose = new GameObject("closeBtn", typeof(Image));
            if (closeSprite != null)
                disClose.GetComponent<Image>().sprite = closeSprite;
            // Buttons are square, with sides equal to the header's height.
            disClose.GetComponent<RectTransform>().sizeDelta = new Vector2(myRect.rect.height, myRect.rect.height);
            disClose.transform.parent = transform.parent.transform;
            disClose.AddComponent<Button>().onClick.AddListener(() =>
            {
                transform.parent.gameObject.SetActive(false);
            });
            disClose.SetActive(false);

            disReset = new GameObject("resetBtn", typeof(Image));
            if (resetSprite != null)
                disReset.GetComponent<Image>().sprite = resetSprite;
            disReset.GetComponent<RectTransform>().sizeDelta = new Vector2(myRect.rect.height, myRect.rect.height);
            disReset.transform.parent = transform.parent.transform;
            disReset.AddComponent<Button>().onClick.AddListener(() =>
            {
                transform.parent.GetComponent<RectTransform>().anchoredPosition = parentInitPos;
                Container.localPosition = Container_initPos;
                Container.sizeDelta = Container_initSize;
                disReset.SetActive(false);
                disClose.SetActive(false);
                headPointerState(true);
                checkEvents(true);
            });
            checkEvents(true);
            disReset.SetActive(false);
            updateCloseBtnPos();
        }
    }

    void updateScale()
    {
        Container.transform.localPosition = Container_initPos;

        Vector2 toPos = Container.position;
        float toheight = toPos.y;
        // Lowest allowed container center: the bottom margin plus half the initial height, all in
        // screen units.
        float panelHeight = 70 * uiCanvas.dis.scaleFactor + Container_initSize.y * uiCanvas.dis.scaleFactor / 2f;

        toPos.y = Mathf.Max(toPos.y, panelHeight);
        // This is negative when the container sits too low. Example at scale 1, initial height
        // 400, center at y 150: the minimum is 270, toheight is -120, the new height is 280 and
        // the center moves to 210, so the top edge stays at 350 and the bottom sits at 70.
        toheight = toheight - toPos.y;

        toheight /= uiCanvas.dis.scaleFactor;

        Vector2 toSize = new Vector2(Container.sizeDelta.x, Container_initSize.y + toheight);

        toPos.y += (toheight / 2f) * uiCanvas.dis.scaleFactor;

        toSize.y = Mathf.Max(toSize.y, 0);
        Container.sizeDelta = toSize;
        // Buttons are hidden once the container is shorter than 65 units.
        if (toSize.y < 65 && disClose != null)
        {
            disClose.SetActive(false);
            disReset.SetActive(false);
        }

        Container.transform.position = toPos;

        Vector2 tempPos = Container.transform.localPosition;
        Container.transform.localPosition = tempPos;
    }

    private void LateUpdate()
    {
        Vector2 currSize = uiCanvas.GetMainGameViewSize();
        Screenheight = currSize.y;
        Screenwidth = currSize.x;
        autoHide();
        bool sizeChanged = oldSize != currSize;
        oldSize = currSize;
        // Without a resize, the rest of this method runs only while the header is held.
        if (!sizeChanged) {
            if (!hold)
                return;
        }
        else
        {
            //to prevent the panel to go out of screen if window resized or device changed.
            ClampPos();
        }

        // Buttons reappear once the panel has moved away from its initial anchored position.
        if (disClose != null && transform.parent.GetComponent<RectTransform>().anchoredPosition != parentInitPos && (!disClose.activeInHierarchy))
        {
            disClose.SetActive(true);
            disReset.SetActive(true);
        }
        updateCloseBtnPos();
            updateScale();
    }
   
    void autoHide()
    {
        // autoTime stops growing near 10. After 3 seconds the buttons are hidden once, and hidden
        // prevents repeated calls until the next press or drag.
        if (autoTime < 10)
            autoTime += Time.deltaTime;
        if (autoTime >= 3)
            if (!hidden && disClose != null)
            {
            disReset.SetActive(false);
                disClose.SetActive(false);
            hidden=true;
            }
    }
    void updateCloseBtnPos()
    {
        if (disClose == null)
            return;
        // Half the header width plus half a button height puts the close button's center just past
        // the header's edge.
        float offset = (myRect.rect.width * uiCanvas.dis.scaleFactor / 2f + myRect.rect.height * uiCanvas.dis.scaleFactor / 2f);

        Vector3 btnPos = transform.position;
        // If the button would pass the right screen edge, both buttons go on the left side and are
        // mirrored with a -1 x scale.
        if ((btnPos.x + offset + myRect.rect.height * uiCanvas.dis.scaleFactor / 2f) < Screenwidth)
        {
            disClose.transform.localScale = Vector2.one;
            disReset.transform.localScale = Vector2.one;

            btnPos.x += offset;
        }
        else
        {
            disClose.transform.localScale = new Vector2(-1, 1);
            disReset.transform.localScale = new Vector2(-1, 1);

            btnPos.x -= offset;
        }

        disClose.transform.position = btnPos;

        // The reset button sits one header height below the close button.
        btnPos.y -= myRect.rect.height * uiCanvas.dis.scaleFactor;
        disReset.transform.position = btnPos;
    }
    void checkEvents(bool on)
    {
        // work and enabled are set together on the parent's clickEvent, and any events component
        // on the parent is enabled or disabled to match.
        if (transform.parent.GetComponent<clickEvent>() != null)
        {
            transform.parent.GetComponent<clickEvent>().work = on;
            transform.parent.GetComponent<clickEvent>().enabled = on;
        }
        if (transform.parent.GetComponent<events>() != null)
            transform.parent.GetComponent<events>().enabled = on;
    }
}
