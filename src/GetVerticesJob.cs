/*
 * Holds two thread jobs built on ThreadedJob. SubJob passes the mesh arrays in datain to
 * MeshHelper.Subdivide4 and keeps the result in dataout. GetVerticesJob scans vertices from
 * startingIndex up to endingIndex and moves each one into world space with the hit object's
 * transform. It tests each one against every brush, and vertices inside at least one brush (and,
 * with back-face culling, facing that brush) are packed from startingIndex onward into the output
 * arrays. The end of that packed range is written back to the Sculpter for the vertex-moving job.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using Unity.Jobs;

[System.Serializable]
public class SubJob : ThreadedJob
{
    //設定
    public bool isDone;
    public MeshHelper.data datain;//分割後の
    public MeshHelper.data dataout;//分割後の

    protected override void ThreadFunction()
    {
        //重い処理
        dataout = new MeshHelper.data();
        dataout = MeshHelper.Subdivide4(
                            datain.vertices_,
                            datain.normals_,
                            datain.triangles_,
                            datain.colors_,
                            datain.uv_,
                            datain.uv1_,
                            datain.uv2_);
        // isDone turns true only after dataout has been assigned.
        isDone = true;
    }
}

[Serializable]
public class GetVerticesJob : ThreadedJob
{
    public bool done;
    public Sculpter Sculpter;
    public int id;
    /// <summary>
    /// The range is half-open, and startingIndex is also the first output slot. The output index
    /// grows at most once per vertex, so the output arrays need at least endingIndex entries.
    /// </summary>
    public int startingIndex, endingIndex;
    [HideInInspector]
    public Vector3[] vertices;
    public Vector3[] normals;
    [HideInInspector]
    public int[] foundVerts;
    [HideInInspector]

    public Sculpter.Vect2array[] ap__;
    public Sculpter.Vect2array[] strengths;

    public Vector3 hitTransformPos;
    public Vector3 hitTransformScale;
    public Quaternion hitTransformRot;
    public int HitsCount;
    public Vector3[] brushPosition;
    public Quaternion[] brushRotation;
    public Quaternion[] reversed;
    public int foundVertsCount;
    public float brushRadius;
    [HideInInspector]
    public string[] hitIndexs;
    [HideInInspector]
    public int[] intersects;

    public bool getHeights;
    public Vector3[] brushForward;

    [HideInInspector]
    public float[] depths;
    public float maxDepth;
    public float minDepth;
    public string exep;
    public float avgDepth;

    protected override void ThreadFunction()
    {
        //重い処理
        foundVertsCount = 0;
        // The minimum starts at infinity and the maximum at 0, so the first positive depth sets
        // both, and if no depth is recorded minDepth stays infinite.
        minDepth = float.PositiveInfinity;
        maxDepth = 0;
        bool BFC = Sculpter.backFaceCulling;
        // avgDepth collects a running sum of depths and still holds that sum when the method ends.
        avgDepth = 0;
        int index = startingIndex;
        done = false;
        // Object-to-world matrix of the hit object, made from its position, rotation and scale.
        Matrix4x4 m = Matrix4x4.TRS(hitTransformPos, hitTransformRot, hitTransformScale);
            // Squared once, so each test can use sqrMagnitude without a square root: a radius of 2
            // is compared as 4.
            float brushRad = brushRadius * brushRadius;
            for (int x = startingIndex; x < endingIndex; x++)
            {
                Vector3 point = m.MultiplyPoint3x4(vertices[x]);
                intersects[index] = 0;

                string hitIndex = string.Empty;

                ap__[index] = new Sculpter.Vect2array();
                ap__[index].Vect = new Vector2[HitsCount];

                strengths[index] = new Sculpter.Vect2array();
                strengths[index].Vect = new Vector2[HitsCount];
                for (int i = 0; i < HitsCount; i++)
                {

                    Vector3 p = point - brushPosition[i];

                    // The world offset is rotated by reversed[i]. The x and y of the result are
                    // used below as brush-plane coordinates and z as the depth.
                    Vector3 p2 = reversed[i] * p;

                    float magnitude = p2.sqrMagnitude;

                        if (magnitude <= brushRad)
                        {
                            // The normal is rotated by the object's rotation only and compared
                            // with the reversed brush forward, so an angle under 90 degrees means
                            // the surface faces the brush.
                            if (!BFC || Vector3.Angle(-brushForward[i], hitTransformRot * normals[x]) < 90)
                            {
                                intersects[index]++;

                                hitIndex += i;

                                foundVerts[index] = x;

                                Vector2 v = new Vector2(p2.x, p2.y) / brushRadius;

                                ap__[index].Vect[i] = (v + Vector2.one) / 2;

                                strengths[index].Vect[i].x = 1 - (magnitude / brushRad);

                                // Depth is recorded only for the first brush that hits this
                                // vertex.
                                if (intersects[index] > 1) continue;

                                if (!getHeights) continue;

                                // Vertices at or behind the brush plane get depth 0 and leave the
                                // minimum, maximum and sum alone.
                                if (p2.z <= 0)
                                {
                                    depths[index] = 0;
                                }
                                else
                                {
                                    float z = p2.z;
                                    avgDepth += z;
                                    depths[index] = z;

                                    if (maxDepth < z) { maxDepth = z; }
                                    if (minDepth > z) { minDepth = z; }
                                }
                            }
                        }

                    }
                    if (intersects[index] != 0)
                    {
                        hitIndexs[index] = hitIndex;
                        index++;
                    }

                }
        // The index began at startingIndex, so this is the end of the packed range, and it equals
        // the number of hits only when startingIndex is 0.
        foundVertsCount = index;
        Sculpter.foundVertsCount = foundVertsCount;
        done = true;
    }
}
