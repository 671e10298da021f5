// Stand-in for Unity's Sprite (engine not on these machines): a texture and the rectangle of it
// that the sprite shows.

namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D texture_;
        Rect rect_;

        public Texture2D texture { get { return texture_; } }

        public Rect rect { get { return rect_; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture_ = texture;
            sprite.rect_ = rect;
            return sprite;
        }
    }
}
