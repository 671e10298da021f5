// Stand-in for the UI Extensions UILineRenderer (a UI Graphic that draws a polyline): each segment
// between consecutive Points (in the rect's local space) becomes one quad LineThickness wide,
// coloured with the Graphic's color.
namespace UnityEngine.UI
{
    public class UILineRenderer : Graphic
    {
        public Vector2[] Points;
        public float LineThickness = 2;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (Points == null)
            {
                return;
            }
            for (int i = 1; i < Points.Length; i++)
            {
                Vector2 a = Points[i - 1];
                Vector2 b = Points[i];
                Vector2 dir = (b - a).normalized;
                Vector2 side = new Vector2(-dir.y, dir.x) * (LineThickness / 2f);

                UIVertex[] quad = new UIVertex[4];
                Vector2[] corners = { a - side, a + side, b + side, b - side };
                for (int k = 0; k < 4; k++)
                {
                    UIVertex vert = UIVertex.simpleVert;
                    vert.position = corners[k];
                    vert.color = color;
                    quad[k] = vert;
                }
                vh.AddUIVertexQuad(quad);
            }
        }
    }
}
