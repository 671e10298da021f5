/*
 * Each frame after updates, draws the screen-space outline of the current sculpt object's world
 * bounding box, or hides the line when no object is set. setBoundTo projects the eight corners of
 * the renderer's axis-aligned bounds through the main camera. It then feeds them to the UILineRenderer as
 * one polyline.
 */
using UnityEngine;

public class BoundBox : MonoBehaviour
{

    public UnityEngine.UI.UILineRenderer lr0;
    public ObjectsManager ObjectsManager;
    void Start()
    {   

    }

    void LateUpdate()
    {
        if (ObjectsManager.currentSculpter)
        {
            lr0.enabled = true;
            setBoundTo(ObjectsManager.currentSculpter);
        }
        else
        {
            lr0.enabled = false;
        }
        
    }
    public void setBoundTo(GameObject obj)
    {
        

            Bounds objBound = obj.GetComponent<MeshRenderer>().bounds;


            // Corners 0-3 lie on the +y face and 4-7 on the -y face; odd indices are at -x, and
            // indices 2, 3, 6 and 7 are at -z.
            Vector2[] corners = new Vector2[]
            {
            toScr(new Vector3( objBound.extents.x, objBound.extents.y, objBound.extents.z) + objBound.center),
            toScr(new Vector3(-objBound.extents.x, objBound.extents.y, objBound.extents.z) + objBound.center),
            toScr(new Vector3( objBound.extents.x, objBound.extents.y,-objBound.extents.z) + objBound.center),
            toScr(new Vector3(-objBound.extents.x, objBound.extents.y,-objBound.extents.z) + objBound.center),

            toScr(new Vector3( objBound.extents.x,-objBound.extents.y, objBound.extents.z) + objBound.center),
            toScr(new Vector3(-objBound.extents.x,-objBound.extents.y, objBound.extents.z) + objBound.center),
            toScr(new Vector3( objBound.extents.x,-objBound.extents.y,-objBound.extents.z) + objBound.center),
            toScr(new Vector3(-objBound.extents.x,-objBound.extents.y,-objBound.extents.z) + objBound.center),

           
               
            };

            // One continuous path over all twelve edges, with edges 0-4, 1-5, 3-7 and 2-6 each
            // walked twice so the line never has to break.
            Vector2[] outline = new Vector2[]
            {
            corners[4],corners[0],corners[1],corners[3],corners[2],corners[0],corners[4],corners[5],corners[1],corners[5],
            corners[7],corners[3],corners[7],corners[6],corners[2],corners[6],corners[4]
            };


            lr0.Points = outline;
            lr0.SetVerticesDirty();




    }

    Vector2 toScr(Vector3 v)
    {
        // The depth from WorldToScreenPoint is discarded, keeping only pixel x and y.
        Vector3 po = Camera.main.WorldToScreenPoint(v) ;
        return new Vector2(po.x, po.y);
    }


}
