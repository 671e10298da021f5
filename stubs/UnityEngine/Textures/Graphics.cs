// Stand-in for Unity's Graphics (engine not on these machines): Blit copies the source pixels into
// the render texture (nearest sampling when the sizes differ); there are no shaders, so the material
// is ignored. As in Unity, the destination becomes RenderTexture.active.

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (dest == null) return;
            for (int y = 0; y < dest.height_; y++)
            {
                int sy = y * source.height_ / dest.height_;
                for (int x = 0; x < dest.width_; x++)
                {
                    int sx = x * source.width_ / dest.width_;
                    dest.pixels[y * dest.width_ + x] = source.pixels[sy * source.width_ + sx];
                }
            }
            RenderTexture.active = dest;
        }
    }
}
