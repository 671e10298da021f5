// Stand-in for Unity's RenderTexture (engine not on these machines): a pixel buffer (transparent
// black at first) that a camera's Render fills and that Texture2D.ReadPixels reads through `active`.

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        int antiAliasing_ = 1;

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
        }

        public int antiAliasing
        {
            get { return antiAliasing_; }
            set { antiAliasing_ = value; }
        }
    }
}
