// Stand-in for Unity's Texture (engine not on these machines): the base of Texture2D and
// RenderTexture, holding the size and the pixels (row-major, row 0 at the bottom as Unity's origin).

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int width_;
        internal int height_;
        internal Color32[] pixels;

        internal Texture(int width, int height)
        {
            width_ = width;
            height_ = height;
            pixels = new Color32[width * height];
        }

        public int width { get { return width_; } }

        public int height { get { return height_; } }

        internal override void OnDestroyObject()
        {
            pixels = null;
            base.OnDestroyObject();
        }
    }
}
