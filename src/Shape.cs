/*
 * Builds the mesh of a UI graphic as a run of quads, one per angular step, each made from the
 * cosine and sine of that step's angle and from a pair of points carried by reference from one
 * step to the next. Update_ copies inspector values onto the rect (square size, non-negative
 * thickness, FixedToSegments as the inverse of fill) and marks the graphic dirty so OnPopulateMesh
 * runs again. In segment mode every quad gets the same corner UVs and fillRate limits how many
 * steps are drawn. Otherwise every step is drawn and UVs come from each vertex position relative
 * to the rect size.
 */
using UnityEngine;
using UnityEngine.UI;

   public partial class Shape : Graphic
   {
       [SerializeField]
       Texture Texture;
   	public bool FixedToSegments;

       [Space(20)]
       public float size = 100;
       public int fillPercent = 100;
       public bool fill = true;
       public float thickness = 5;
       [Space(10)]
       [Range(3, 360)]
       public int segments = 360;
       [Range(0, 1)]
       public float fillRate = 1;


       public override Texture mainTexture
       {
           get
           {
               // Falls back to the built-in white texture, so a shape with no texture still draws
               // in the graphic's color.
               return Texture == null ? s_WhiteTexture : Texture;
           }
       }

       public Texture texture
       {
           get
           {
               return Texture;
           }
           set
           {
               // Assigning the texture it already has skips the vertex and material rebuild.
               if (Texture == value)
                   return;

               Texture = value;
               SetVerticesDirty();
               SetMaterialDirty();
           }
       }

       public void Update_()
       {
           GetComponent<Shape>().SetAllDirty();
           // Because this is the inverse of fill, fill set to true picks the branch whose UVs
           // follow vertex positions.
           FixedToSegments = !fill;
           rectTransform.sizeDelta = Vector2.one * size;
           thickness = Mathf.Max(thickness, 0);
       }

       protected override void OnPopulateMesh(VertexHelper vh)
       {
           float xPos = -rectTransform.pivot.x * rectTransform.rect.width;
           // The offset from xPos is capped at half the size: with size 100 and thickness 80 it is
           // 50.
           float xMax = -rectTransform.pivot.x * rectTransform.rect.width + Mathf.Clamp(thickness, 0, (size / 2));

           vh.Clear();
           // These two points start at zero and are updated by reference on every call below, so
           // the quads depend on being built in step order.
           Vector2 prevPoint = Vector2.zero, prevPoint2 = Vector2.zero;
           Vector2 _0 = new Vector2(0, 0);
           Vector2 _1 = new Vector2(0, 1);
           Vector2 _2 = new Vector2(1, 1);
           Vector2 _3 = new Vector2(1, 0);
           if (FixedToSegments)
           {
               float sizePerSegment = 360f / segments;

               // One step more than segments, so a fillRate of 1 also emits the step at 360
               // degrees, which lands on the 0 degree step.
               int amount = segments + 1;
               // With 360 segments and fillRate 0.5 this gives floor(180.5) = 180 quads, covering
               // 0 to 179 degrees.
               int quadCount = Mathf.FloorToInt(fillRate * amount);

               for (int i = 0; i < quadCount; i++)
               {
                   float radian = sizePerSegment * i * Mathf.Deg2Rad;
                   float cos    = Mathf.Cos(radian);
                   float sin    = Mathf.Sin(radian);

                   _0 = new Vector2(0, 1);
                   _1 = new Vector2(1, 1);
                   _2 = new Vector2(1, 0);
                   _3 = new Vector2(0, 0);

                   Vector2 v0, v1, v2, v3;

                   StepThroughPointsAndFill(xPos, xMax, ref prevPoint, ref prevPoint2, out v0, out v1, out v2, out v3, cos, sin);

                   vh.AddUIVertexQuad(SetVbo(
                       new Vector2[] { v0,  v1, v2, v3 },
                       new Vector2[] { _0, _1, _2, _3 }));
               }
           }
           else
           {
               float width  = rectTransform.rect.width;
               float height = rectTransform.rect.height;
               // Uses segments + 1 steps here as well, so the last step reaches a full turn back
               // to angle 0.
               float addPerStepRadians = (2 * Mathf.PI) / segments;
               float angle = 0;
               for (int i = 0; i < segments +1; i++)
               {
                   float cos = Mathf.Cos(angle);
                   float sin = Mathf.Sin(angle);

                   Vector2 v0, v1, v2, v3;

                   StepThroughPointsAndFill(xPos, xMax, ref prevPoint, ref prevPoint2, out v0, out v1, out v2, out v3, cos, sin);

                   // Dividing by the rect size and adding 0.5 maps a position into the 0 to 1 UV
                   // range: with width 100, x = -50 gives u = 0 and x = 50 gives u = 1.
                   _0 = new Vector2(v0.x / width + 0.5f, (v0.y / height) + 0.5f);
                   _1 = new Vector2(v1.x / width + 0.5f, (v1.y / height) + 0.5f);
                   _2 = new Vector2(v2.x / width + 0.5f, (v2.y / height) + 0.5f);
                   _3 = new Vector2(v3.x / width + 0.5f, (v3.y / height) + 0.5f);

                   vh.AddUIVertexQuad(SetVbo(
                     new Vector2[] { v0,  v1,  v2,  v3 },
                     new Vector2[] { _0, _1, _2, _3 }));

                   angle += addPerStepRadians;
               }
           }
       }

       protected UIVertex[] SetVbo(Vector2[] vertices, Vector2[] uvs)
       {
           // Always four entries, because AddUIVertexQuad takes one quad, so the caller must pass
           // at most four vertices and at least as many UVs.
           UIVertex[] vbo = new UIVertex[4];
           for (int i = 0; i < vertices.Length; i++)
           {
               var vert = UIVertex.simpleVert;
               // Every vertex is tinted with the Graphic color, which multiplies the texture.
               vert.color    = color;
               vert.position = vertices[i];
               vert.uv0      = uvs[i];
               vbo[i] = vert;
           }
           return vbo;
       }

   }
