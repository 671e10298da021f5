using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Navigation : MonoBehaviour
{
    private bool isPhone;
    public static bool isRotating;
    public static bool isMoving;
    Vector3 oldPos;
    Vector3 oldRot;

    public Cam cam;
    public Camera mainCam;

    bool wasSculpting;

    Vector3 oldMousePos;
    Vector3 oldMousePos_;
    bool wasOverUi;

    public float rotSpeed;

    void Start()
    {
        mainCam = GetComponent<Camera>();
        if (Application.platform == RuntimePlatform.Android)
            isPhone = true;
    }
    void LateUpdate()
    {
        if (oldPos != transform.parent.transform.position || oldRot != transform.parent.transform.eulerAngles)
        {
            cam.updateTransformInput();
        }
        oldPos = transform.parent.transform.position;
        oldRot = transform.parent.transform.eulerAngles;
        if (isPhone && Input.touchCount == 0)
            isRotating = false;

        if (cam.Sculpter.Sculpting)
            wasSculpting = true;

        if (Input.GetKey(KeyCode.V) || Input.GetMouseButton(2))
        {
            if (!isMoving)
                oldMousePos_ = Input.mousePosition;
            isMoving = true;
            Vector3 move = (oldMousePos_ - Input.mousePosition) * Time.deltaTime;
            Vector3 mov = transform.rotation * move;
            transform.parent.transform.addVector(mov);

        }
        else
            isMoving = false;
        oldMousePos_ = Input.mousePosition;
        bool isOverUi = Input.touchCount > 0 ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : false;
        if (Input.GetMouseButtonDown(0))
            wasOverUi = (isOverUi);
        if (!Input.GetMouseButton(0))
            wasOverUi = false;

        if (cam.rendering||ZSpheres.holdin||cam.Sculpter.Sculpting||cam.GizmosManager.isGizmos&&cam.GizmosManager.holdin||PrimitiveManager.isDraggingNow)
            return;
        if ((isPhone && Input.touchCount == 1) || !isPhone)
        {
            if (Input.GetMouseButtonDown(0) && !wasOverUi && !cam.lockRotationOn)
            {
                RaycastHit hit;
                if (Physics.Raycast(mainCam.ScreenPointToRay(Inputs.positon), out hit, 1000, cam.layermask))
                    return;
                isRotating = true;
            }


            if (Input.mouseScrollDelta.y != 0)
                transform.addVector(new Vector3(0, 0, Input.mouseScrollDelta.y));
            
            if (!Input.GetMouseButton(0))
                isRotating = false;





            if (Input.GetMouseButtonDown(0))
                oldMousePos = Inputs.positon;

            Vector3 velocity = Inputs.positon-oldMousePos;
            velocity = new Vector3(-velocity.y, velocity.x, 0);
            oldMousePos = Inputs.positon;
            if (isRotating)
            {
                transform.parent.Rotate(velocity* Time.deltaTime * rotSpeed);
            }
        }

        if (isPhone&&!wasOverUi)
        {
            if (Input.touchCount == 2)
            {
                
                if (Vector2.Angle(Input.GetTouch(0).deltaPosition, Input.GetTouch(1).deltaPosition) < 30)
                {
                    // rotate camera
                    if (!cam.lockRotationOn)
                    {
                        Vector2 velocity = new Vector3(-Input.GetTouch(0).deltaPosition.y, Input.GetTouch(0).deltaPosition.x, 0);
                        transform.parent.Rotate(velocity * Time.deltaTime * rotSpeed);
                    }
                }
                else
                {
                    camPhone();
                }
                
            }
            else if (Input.touchCount == 3)
            {
                
                    Vector2 vec = ((Input.GetTouch(0).deltaPosition + Input.GetTouch(1).deltaPosition + Input.GetTouch(2).deltaPosition) / 3)*Time.deltaTime*0.1f;
                    Vector3 mov = transform.rotation * -vec;
                    transform.parent.transform.addVector(mov);

                    
                
            }
        }
        if(camPos!=transform.localPosition)
        {
            cam.cam.orthographicSize = Mathf.Abs(transform.localPosition.z / 2);
            camPos = transform.localPosition;
        }
        oldMousePos = Input.mousePosition;
    }
    void camPhone()
    {
        float disTravel = 0;


        Quaternion rt = transform.rotation;

        DetectTouchMovement.Calculate();
        if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0f)
        {
            disTravel = DetectTouchMovement.pinchDistanceDelta * Time.deltaTime;
        }
        if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0f)
        {
            Vector3 rotationDeg = Vector3.zero;
            rotationDeg.z = -DetectTouchMovement.turnAngleDelta / 2;
            rt *= Quaternion.Euler(rotationDeg);
        }
        if (!cam.lockRotationOn)
        {
            transform.parent.rotation = rt;
        }
        transform.addVector(new Vector3(0, 0, disTravel));
    }
    Vector3 camPos;
}
