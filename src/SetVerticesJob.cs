/*
 * Applies the newest stroke to the vertices that GetVerticesJob found, working in the mesh's local
 * space. For each found vertex and each brush in its digit string it builds a weight from the
 * brush alpha, the falloff curve or both. It then paints or edits the mask alpha in meshColors,
 * moves the vertex according to selectedToolIndex, or, with smoothing or tool 7, pulls it toward
 * the average of its triangle neighbours. Tools 3, 4 and 9 work from a clone of oldVerts rather
 * than from the current positions, and mask alpha scales the weight of sculpting and smoothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Unity.Jobs;

[Serializable]
public class SetVerticesJob : ThreadedJob
{
    public bool done;
    public Sculpter Sculpter;
    public Vector3[] vertices;
    public Vector3[] normals;
    public int[] triangles;
    public int[] verticesIndexs;
    public Sculpter.Vect2array[] ap_;
    public Sculpter.Vect2array[] strengths;

    public int foundVertsCount;
    public int[] foundVertsCountList;

    public float[] depths;
    public float minDepth;
    public float maxDepth;

    public List<Sculpter.stroke> strokes;

    public float strength;
    public bool isInvert;
    public bool moving;
    public Vector3[] oldVerts;

    public int[] intersects;
    public bool smoothing;

    public ObjectsManager.Objects.Nears nears;

    public float avgDepth;
    public float quickInvert;
    public string[] hitIndexs;

    public Vector3 mainCamPos;
    public Quaternion mainCamRot;
    public Sculpter.FH[] firstHit;
    public Vector3 clickedPos;
    public Transform hitTransform;
    public int selectedToolIndex;
    public Vector3[] dirs;
    public Vector3 hitTransformPos;
    public Vector3 hitTransformScale;
    public Quaternion hitTransformRot;
    public brushSelection.BrushesAlphas BrushesAlphas;
    public Bezier bezier;
    public bool usingAlpha;
    public bool usingFalloff;
    public AnimationCurve ac;
    public bool painting;
    public bool masking;
    public Color[] meshColors;
    public Color paintColor;
    protected override void ThreadFunction()
    {
        // Only the newest stroke is used, so the list must not be empty.
        Sculpter.stroke stroke = strokes[strokes.Count-1];
   
        float pressure = Inputs.penSupported ? Inputs.pressure : 1;

        // Signed step size: strength 5, not inverted and quickInvert 1 give -0.5, so v3 is -1 and
        // v2 is 0.5.
        float v = strength * (isInvert ? 1 : -1) / 10 * quickInvert;
        float v3 = v > 0 ? 1 : -1;
        float v2 = Mathf.Abs(v);


        // The clone means that updates to oldv during this run never change oldVerts.
        Vector3[] oldv = (Vector3[]) oldVerts.Clone();

        Quaternion invr = Quaternion.Inverse(hitTransformRot);

        // Rotates the stroke's own array into mesh space in place, so the change stays on the
        // stroke after this run.
        for (int i = 0; i < stroke.brushForward.Length; i++)
        {
            stroke.brushForward[i] = invr * stroke.brushForward[i];
        }
        for (int i = 0; i < foundVertsCount; i++)
        {
            // A stroke marked first moves nothing.
            if (stroke.first) break;

            // intersects[i] says how many brush digits to read from this slot's hit string.
            for (int hits = intersects[i], I = 0; I < hits; I++)
            {

                // Each brush index is read as one character, the I-th of the hit string.
                int j = int.Parse(hitIndexs[i].Substring(I, 1));
                // Maps the packed slot back to the mesh vertex index.
                int ui = verticesIndexs[i];
                float strengh = 1f;

                // With alpha or falloff on, the weight is built only from them; otherwise it stays
                // 1.
                if (usingAlpha || usingFalloff)
                {
                    strengh = 0;
                }

                if (selectedToolIndex == 8)
                {
                    // Tool 8 uses the negated radial strength times ac, taken at 1 minus the
                    // normalized distance from the brush center: a vertex at ap (0.5, 0.5)
                    // evaluates ac(1).
                    strengh = strengths[i].Vect[j].x * -1
                       * ac.Evaluate(1 - ((new Vector2(ap_[i].Vect[j].x, ap_[i].Vect[j].y) - (Vector2.one / 2)) * 2).magnitude);
                }
                else
                {
                 

                if (usingAlpha) {
                    strengh += BrushesAlphas.getValue(ap_[i].Vect[j].x, ap_[i].Vect[j].y) * strengths[i].Vect[j].x;
                }
                if (usingFalloff) {
                    // The distance from the brush center is normalized to 0 to 1: ap (1, 0.5)
                    // gives (0.5, 0) times 2, which has length 1.
                    strengh += strengths[i].Vect[j].x * bezier.curve.
                    getStrenght(((new Vector2(ap_[i].Vect[j].x, ap_[i].Vect[j].y) 
                    - (Vector2.one / 2))
                    * 2).magnitude);
                } 
                // With both sources on, the sum is halved to give their average.
                if (usingAlpha && usingFalloff)
                {
                    strengh /= 2;
                }
                }

                if (!painting && !masking)
                {
                    // Mask alpha scales sculpting, so a vertex with alpha 0 does not move.
                    strengh *= meshColors[ui].a;
                }
               
                if (painting || masking)
                {
                    Color c = paintColor;
                    Color mc = meshColors[ui];
                    if (!masking)
                    {
                        // Paint keeps the vertex's existing alpha, so painting never changes the
                        // mask.
                        c.a = mc.a;
                        meshColors[ui] = Color.Lerp(meshColors[ui], c, strengh * strength  * mc.a);
                    }
                    else
                    {
                        if (selectedToolIndex == 8) strengh *= -1;
                        // The mask alpha moves by the signed weight and is clamped to 0 to 1:
                        // alpha 0.5, weight 1, v3 1 and strength 1 give 1.
                        mc.a = Mathf.Clamp01(mc.a + (strengh * v3 * strength * 0.5f));
                        meshColors[ui] = mc;
                    }
                }
               else if (!smoothing && selectedToolIndex != 7)
                {
                    if (selectedToolIndex == 0 || selectedToolIndex == 8)
                    {
                        // Tools 0 and 8 push along the brush forward by the signed step times the
                        // weight.
                        vertices[ui] += stroke.brushForward[j] * v * strengh;
                    }
                    else if (selectedToolIndex == 1)
                    {
                        float z = quickInvert * (isInvert ? -1 : 1);
                        if (z == 1)
                        {
                            // Flatten moves vertices deeper than the avgDepth value back by 10% of
                            // the difference, and the other branch moves shallower ones forward.
                            float diff = depths[i] - avgDepth;
                            if (diff > 0)
                            {
                                vertices[ui] += -stroke.brushForward[j] * (diff) * 0.1f * strengh;
                            }
                        }

                        else
                        {
                            float diff = avgDepth - depths[i];
                            if (diff > 0)
                            {
                                vertices[ui] += stroke.brushForward[j] * (diff) * 0.1f * strengh;
                            }
                        }
                        // The normal push is added on top of the flattening.
                        vertices[ui] += stroke.brushForward[j] * strengh * v;
                    }
                    else if (selectedToolIndex == 2)
                    {

                        // Tool 2 moves along the negative vertex normal.
                        vertices[ui] += -normals[ui] * v * strengh;
                    }
                    else if (selectedToolIndex == 3)
                    {
                        moving = true;
                        // Tool 3 turns the screen drag since clickedPos by the camera, then into
                        // mesh space, and scales it by 1/100. x is mirrored for every brush but
                        // brush 0.
                        Vector3 n = invr * ((mainCamRot * (Inputs.positon - clickedPos)) / 100);

                        n.x *= (j == 0) ? 1 : -1;


                        vertices[ui] = oldv[ui] + (n) * strengh * strength;

                        // After the first brush, oldv holds the moved position, so later brushes
                        // build on it.
                        if (I == 0) oldv[ui] = vertices[ui];
                    }
                    else if (selectedToolIndex == 4)
                    {
                        moving = true;
                        // Tool 4 uses only the horizontal drag. Its sign sets the direction along
                        // dirs[j] and its size sets the distance.
                        Vector2 n = Inputs.positon - clickedPos;
                        n.y = 0;
                        float mg = Mathf.Sign(n.x + n.y);
                        Vector3 su = invr * dirs[j] * (mainCamRot * n / 100).magnitude * mg;

                        vertices[ui] = oldv[ui] + (su) * strengh;
                        // The update here depends on the brush index j, not on the loop counter I.
                        if (j == 0) oldv[ui] = vertices[ui];
                    }
                    else if (selectedToolIndex==5 || selectedToolIndex == 6)
                    {
                        // Tools 5 and 6 compare the vertex with the brush's first hit point. DoY
                        // is their distance in the rotated x and y, DoY2 is the full distance, and
                        // by Pythagoras DoY3 is the part along the hit normal: 5 and 3 give 4.
                        Vector3 p0 = firstHit[j].pointLocal;
                        Quaternion sqr = Quaternion.Inverse(invr * firstHit[j].brushRot);

                        Vector2 p1 = sqr * p0;
                        Vector2 p2 = sqr * vertices[ui];
                        float DoY = Vector2.Distance(p1, p2);

                        float DoY2 = Vector3.Distance(p0, vertices[ui]);
                        float DoY3 = Mathf.Sqrt(DoY2 * DoY2 - DoY * DoY);

                        // A negative value under the root gives NaN, and that brush is then
                        // skipped.
                        if (float.IsNaN(DoY3)) continue;
                        Vector3 pa3 =vertices[ui]+ invr * firstHit[j].normal.normalized * DoY3;

                        float l = Vector3.Distance(p0, pa3);
                        float l2 = Vector3.Distance(p0, vertices[ui]);

                        if(l==l2) continue;

                        // e is -1 when stepping along the normal moves the vertex away from the
                        // hit point, and 1 otherwise.
                        float e = (l > l2) ? -1 : 1;

                        // Tool 5 moves only when e is -1, while tool 6 moves both ways.
                        if (selectedToolIndex == 5 && e == 1) continue;

                        vertices[ui] = vertices[ui] + (invr * firstHit[j].normal.normalized * DoY3 * e * strengh * v2*10);


                    }else if (selectedToolIndex == 9)
                    {
                        moving = true;
                        // Tool 9 turns the vertex's starting position about the first hit point.
                        // The Euler angles are the hit normal times the horizontal drag times the
                        // weight, and the second brush turns the other way.
                        int k = j == 0 ? 1 : -1;
                        float v4 = (Inputs.positon.x - clickedPos.x) * k;
                       
                        Vector3 v5 = (oldv[ui] - firstHit[j].pointLocal);
                        v5 = Quaternion.Euler(invr * firstHit[j].normal.normalized * v4 *(strengh))*v5;

                        Vector3 po = v5 + firstHit[j].pointLocal;

                        vertices[ui] = po;

                        if (I == 0) oldv[ui] = vertices[ui];
                    }
                }
                else
                {
                    Vector3 averagePos = vertices[ui];
                    int pointCount = 1;
                    // Each triangle listed for the vertex adds its corners other than the vertex
                    // itself, so a neighbour shared by two triangles counts twice. Two triangles
                    // give pointCount = 1 + 4 = 5.
                    for (int e = 0; e < nears.count[ui]; e++)
                    {
                        for (int f = 0; f < 3; f++)
                        {
                            int t = triangles[nears.indexs[ui, e] + f];

                            if (t == ui) continue;

                            averagePos += vertices[t];
                            pointCount++;
                        }
                    }

                    averagePos /= pointCount;

                    // The blend factor is strength times mask alpha: 1 and 1 move the vertex all
                    // the way to the average, and Lerp clamps larger values.
                    float x = 1 * strength  * meshColors[ui].a;
                    Vector3 smoothed = Vector3.Lerp(vertices[ui], averagePos, x);
                  
                        vertices[ui] = smoothed;
                }
            }
        }

        // done is set only after every found vertex has been processed.
        done = true;
    }
}
