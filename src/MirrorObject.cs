/*
 * Keeps an object as a mirror image of its owner every frame, reflecting the owner's position,
 * scale and facing. It runs only while the owner is the current sculpting object in
 * ObjectsManager.
 */
using UnityEngine;

public class MirrorObject : MonoBehaviour
{
    public ObjectsManager ObjectsManager;
    public GameObject owner;
    public int ownerIndex;
    public bool flipRotation = false;
    public int flipScale = -1;
    
    void LateUpdate()
    {
        // When another object is being sculpted, this mirror keeps its last pose.
        if (ObjectsManager.currentSculpterIndex != ownerIndex)
        {
            return;
        }
        
        Vector3[] axis = {Vector3.right, Vector3.up, Vector3.forward};
        // mirrorAxes indexes axis: 0 is x, 1 is y, 2 is z.
        var axisIndex = ObjectsManager.objects[ownerIndex].mirrorAxes;
        var mdir = axis[axisIndex];

        // Reflect negates the component along the axis, across a plane through the world origin;
        // for example, (2,1,3) about x gives (-2,1,3).
        transform.position = Vector3.Reflect(owner.transform.position, mdir);

        // flipScale 0, 1 or 2 negates that component again, so choosing the same axis twice
        // restores a positive scale. The default of -1 leaves the reflected scale unchanged.
        var fliped = Vector3.Reflect(owner.transform.localScale, mdir);
        if (flipScale == 0)
        {
           
                fliped.x *= -1;
        }else if (flipScale == 1){
                fliped.y *= -1;
        }else if (flipScale == 2){
                fliped.z *= -1;
        }


        transform.localScale = fliped;
        // Facing is always reflected about z, whatever the chosen mirror axis.
        transform.forward = Vector3.Reflect(owner.transform.forward, axis[2]);

        Debug.DrawLine(Vector3.forward * -5, Vector3.forward, Color.blue);
        Debug.DrawLine(transform.position, transform.forward * 5, Color.blue);
        Debug.DrawLine(owner.transform.forward, owner.transform.forward * 5, Color.blue);
    }
}
