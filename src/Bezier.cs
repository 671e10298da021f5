/*
 * Draws an editable cubic Bézier falloff curve in the UI and renders a preview texture of it. Two
 * end anchors and two handles are RectTransforms. updateBezier samples the curve into a
 * UILineRenderer and keeps the samples in a Curve for strength lookups, while savePreview
 * rasterises the same curve into a 100×100 texture. clickHandle starts a drag; while the left
 * button is held, Update moves the chosen handle and rebuilds the line every frame, and the
 * preview is redrawn once on release. savePreview reads the points array that updateBezier fills,
 * so updateBezier must run first, as UpdateMe does.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
[ExecuteInEditMode]
public class Bezier : MonoBehaviour
{

   
    /// <summary>
    /// Number of samples between the two anchors; the drawn line gets pointsCount + 4 points and
    /// the Curve gets pointsCount + 2.
    /// </summary>
    [Range(3, 50)]
    public int pointsCount;
    public RectTransform beginBezier;
    public RectTransform beginBezierHandle;
    public RectTransform endBezier;
    public RectTransform endBezierHandle;
    UILineRenderer lr;
    Vector2[] points;
    public Curve curve;
    public RawImage PreviewImage;
    Color32[] cols;
    /// <summary>
    /// Half the side of the square stamped at each preview sample: the stamp spans 2*thikness
    /// pixels per side, so zero draws nothing.
    /// </summary>
    public int thikness;
    Texture2D tex;
  bool clickedHandle;
  int handleIndex;

    public void UpdateMe()
    {
        updateBezier();
        savePreview();
    }
    public void showBezier()
    {
        transform.parent.gameObject.SetActive(!transform.parent.gameObject.activeInHierarchy);
    }
   
    private void Update()
    {
        // Release is checked before moving, so the frame the button goes up does not move the
        // handle, and the preview is redrawn only then, not during the drag.
        if (clickedHandle && !Input.GetMouseButton(0))
        {
            clickedHandle = false;
            savePreview();
        }
        if (clickedHandle)
        {
            moveHandle();
        }

    }
    void updateBezier()
    {
        lr = GetComponent<UILineRenderer>();
        lr.enabled = false;

        // Line order is begin handle, begin anchor, pointsCount samples, end anchor, end handle,
        // so the handles show as stubs at both ends of the polyline.
        points = new Vector2[pointsCount + 4];
        
        points[0] = beginBezierHandle.anchoredPosition;
        points[1] = beginBezier.anchoredPosition;
        points[points.Length - 2] = endBezier.anchoredPosition;
        points[points.Length - 1] =  endBezierHandle.anchoredPosition;

        Vector2[] pointss = new Vector2[pointsCount+2];

        pointss[0] = points[1];
        pointss[pointss.Length-1] = points[points.Length - 2];

        for (int i = 2; i < points.Length - 2; i++)
        {
           
            // The anchors at 1 and pointsCount + 2 are t = 0 and 1: with pointsCount 3, i runs
            // from 2 to 4, giving t = 1/4, 2/4 and 3/4.
            float time = (float)(i - 1) / (pointsCount+1);

            // The anchors are the curve ends (p0, p3) and the handles are the control points (p1,
            // p2).
            points[i] = CalculatePosition(time,points[1],points[0],points[points.Length-1],points[points.Length-2]);
            pointss[i-1] = points[i];

        }

        curve = new Curve(pointss);

    

        lr.Points = points;
        lr.SetVerticesDirty();
        lr.enabled = true;
    }
    void savePreview()
    {
        int texs = 100;

        if (cols == null || cols.Length != texs * texs)
        {
            tex = new Texture2D(texs, texs,TextureFormat.ARGB32, true);
            cols = new Color32[texs * texs];

            for (int i = 0; i < cols.Length; i++)
            {
                cols[i] = new Color(0.1f, 0.1f, 0.1f, 1);
            }
        }

        // Resets the whole texture to the grey fill on every call, because cols is filled only
        // once and then cached.
        tex.SetPixels32(cols);

        int arrayLenth = texs * texs;

        for(int i = 0; i < arrayLenth; i++)
        {
            // Takes 10000 evenly spaced t values; (p + 100) / 2 maps a curve point in -100..100 to
            // a pixel, so (-100,-100) lands at 0,0 and (100,100) at 100, which the clamp turns
            // into 99.
            Vector2 position = CalculatePosition((float)i / arrayLenth , points[1], points[0], points[points.Length - 1], points[points.Length - 2]);
            position += Vector2.one * texs;
            position /= 2;

            position = new Vector2(Mathf.Clamp(position.x,0,texs-1), Mathf.Clamp(position.y, 0, texs-1));

            for (int t1 = -thikness; t1 < thikness; t1++)
            {
                for(int t2 = -thikness; t2 < thikness; t2++)
                {
                    Vector2 pos2 = new Vector2(Mathf.Clamp(position.x + t1, 0, texs - 1), Mathf.Clamp(position.y + t2, 0, texs - 1));

                    tex.SetPixel((int)pos2.x, (int)pos2.y, Color.white);
                }
            }

        }

        tex.Apply();

        PreviewImage.texture = tex;

    }

     /// <summary>
     /// Cubic Bézier (1-t)^3 p0 + 3(1-t)^2 t p1 + 3(1-t) t^2 p2 + t^3 p3; t = 0 gives p0 and t = 1
     /// gives p3.
     /// </summary>
     Vector3 CalculatePosition ( float t, Vector3 p0, Vector3  p1, Vector3  p2, Vector3  p3 )
    {
        float u = 1f - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * p0;
        p += 3f * uu * t * p1;
        p += 3f * u * tt * p2;
        p += ttt * p3;

        return p;
    }
   public void clickHandle(int index)
    {
        clickedHandle = true;
        handleIndex = index;
    }
    public void moveHandle()
    {
        RectTransform h;

        // Index 1 selects the begin handle, and any other index selects the end handle.
        h = handleIndex == 1 ? beginBezierHandle : endBezierHandle;

        h.localPosition = (Vector2)Input.mousePosition - (Vector2)beginBezierHandle.transform.parent.position;
        // Keeps the handle within ±150 anchored units of its parent.
        h.anchoredPosition = new Vector2(Mathf.Clamp(h.anchoredPosition.x, -150, 150), Mathf.Clamp(h.anchoredPosition.y, -150, 150));
        updateBezier();
    }

    public class Curve
    {
        public Vector2[] points;
        int pointsLength;
        Vector2 vecton100;
        public Curve(Vector2[] p)
        {
            points = (Vector2[])p.Clone();
            pointsLength = points.Length;
            vecton100 = Vector2.one * 100;

        }
        public float getStrenght(float time)
        {

            time = Mathf.Clamp01(time);


            float firstBlend;

            // Takes the sample at or below time, with no interpolation, and returns its y remapped
            // from -100..100 to 0..1: with 5 points and time 0.6 the index is floor(2.4) = 2, and
            // a y of 20 gives 0.6.
            int FirstIndex = Mathf.FloorToInt((pointsLength -1)  * time);
         

            firstBlend = ((points[FirstIndex] + vecton100) / 200f).y;

             

            return(firstBlend);
        

           
        }
    }
}
