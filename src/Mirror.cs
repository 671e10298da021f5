using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Mirror : MonoBehaviour
{
    public ObjectsManager ObjectsManager;
    public Button[] mirrorButtons;

    public static Mirror dis;

    Vector3[] symetryDirs = new Vector3[3] { Vector3.right, Vector3.up, Vector3.forward };
    void Start()
    {
        dis = this;

        for (int i = 0; i < 3; i++)
        {
            int index = i;
            mirrorButtons[i].onClick.AddListener(() => { mirrorObject(index); });
        }
    }

    public void mirrorObject(int axes)
    {
        List<ObjectsManager.Objects> obs = ObjectsManager.objects;
        int index = ObjectsManager.currentSculpterIndex;
        if (obs[index].mirrorAxes == axes)
        {
            obs[index].mirrorAxes = -1;
            Destroy(obs[index].mirror);
            obs[index].mirror = null;
            updateButtons();
            ObjectsManager.updateGround();
        }
        else
        {
            obs[index].mirrorAxes = axes;
            setUp();
            updateButtons();
            LateUpdate();
        }
    }
    public void setUp()
    {
        List<ObjectsManager.Objects> obs = ObjectsManager.objects;
        int index = ObjectsManager.currentSculpterIndex;
        if (obs[index].mirrorAxes == -1)
            return;
        if (obs[index].mirror == null)
        {
            obs[index].mirror = new GameObject("mirror of " + index);
            obs[index].mirror.layer = 11;
            MeshRenderer mr = obs[index].mirror.AddComponent<MeshRenderer>();
            mr.material = obs[index].mat;

            MeshFilter mf = obs[index].mirror.AddComponent<MeshFilter>();
            mf.mesh = obs[index].go.GetComponent<MeshFilter>().mesh;
            ObjectsManager.updateGround();
        }
    }
    public void updateButtons()
    {
        int axes = ObjectsManager.objects[ObjectsManager.currentSculpterIndex].mirrorAxes;
        for (int i = 0; i < 3; i++)
        {
            mirrorButtons[i].GetComponent<Image>().color = axes == i ? new Color32(24, 100, 24, 255) : new Color32(24, 24, 24, 255);
        }
    }

    public void LateUpdate()
    {
        int i = ObjectsManager.currentSculpterIndex;
        if (i < 0)
            return;
        if (ObjectsManager.objects[i].mirror == null || ObjectsManager.objects[i].mirrorAxes == -1)
            return;

        GameObject g = ObjectsManager.objects[i].go;
        int axes = ObjectsManager.objects[i].mirrorAxes;
        Vector3 dir = symetryDirs[axes];

        GameObject mirror = ObjectsManager.objects[i].mirror;

        mirror.transform.position = Vector3.Reflect(g.transform.position, dir);






        Vector3 scale = g.transform.localScale;
        if (axes == 0)
            scale.x *= -1;
        else if (axes == 1)
            scale.y *= -1;
        else if (axes == 2)
            scale.z *= -1;

        Quaternion rot = g.transform.localRotation;
        mirror.transform.localScale = scale;
        mirror.transform.localRotation = rot;




        mirror.transform.forward = Vector3.Reflect(g.transform.forward, symetryDirs[axes]);
        if (axes == 2)
            mirror.transform.forward = -mirror.transform.forward;

    }

}
