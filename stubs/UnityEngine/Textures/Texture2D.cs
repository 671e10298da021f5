// Stand-in for Unity's Texture2D (engine not on these machines): pixels kept in memory (origin
// bottom-left), decoded from PNG/JPG by StbImageSharp and encoded by StbImageWriteSharp; image files
// hold the top row first, so rows are flipped on the way in and out. Apply and mipmaps do nothing.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Texture formats and a Texture2D whose pixels live in the Color32 array it inherits from
    /// Texture. Set and Get calls write and read that array directly, and ReadPixels copies into it
    /// from RenderTexture.active. LoadImage replaces its size, format and pixels, and the two
    /// encoders turn it back into top-first bytes through TopFirst. Stored forces alpha to 255 on
    /// every write to an RGB24 texture.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        static Texture2D white;
        TextureFormat format_;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height)
        {
            format_ = format;
            if (format == TextureFormat.RGB24)
            {
                for (int i = 0; i < pixels.Length; i++) pixels[i].a = 255;
            }
        }

        public TextureFormat format { get { return format_; } }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    white.name = "UnityWhite";
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = new Color32(255, 255, 255, 255);
                }
                return white;
            }
        }

        // An RGB24 texture has no alpha channel: it reads back opaque.
        Color32 Stored(Color32 c)
        {
            if (format_ == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width_ - 1);
            y = Mathf.Clamp(y, 0, height_ - 1);
            return pixels[y * width_ + x];
        }

        /// <summary>Writes outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width_ || y >= height_) return;
            pixels[y * width_ + x] = Stored(color);
        }

        public Color[] GetPixels()
        {
            Color[] colors = new Color[pixels.Length];
            for (int i = 0; i < colors.Length; i++) colors[i] = pixels[i];
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        public void Apply()
        {
        }

        /// <summary>Copies a rectangle of RenderTexture.active (bottom-left origin) to (destX, destY); parts outside either texture are skipped.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            // With no active render texture nothing is copied, unlike Unity, which then reads from
            // the screen.
            if (src == null) return;
            int sx0 = (int)source.x, sy0 = (int)source.y;
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int sy = sy0 + y, dy = destY + y;
                if (sy < 0 || sy >= src.height_ || dy < 0 || dy >= height_) continue;
                for (int x = 0; x < w; x++)
                {
                    int sx = sx0 + x, dx = destX + x;
                    if (sx < 0 || sx >= src.width_ || dx < 0 || dx >= width_) continue;
                    pixels[dy * width_ + dx] = Stored(src.pixels[sy * src.width_ + sx]);
                }
            }
        }

        /// <summary>Decodes a PNG/JPG (or GIF's first frame) and takes its size; false and unchanged on bad data.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null) return false;
            width_ = image.Width;
            height_ = image.Height;
            bool alpha = image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha || image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
            // A PNG without alpha becomes RGB24 here, unlike Unity, which loads every PNG as
            // ARGB32.
            format_ = alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            pixels = new Color32[width_ * height_];
            byte[] d = image.Data;
            for (int y = 0; y < height_; y++)
            {
                int row = (height_ - 1 - y) * width_ * 4;
                for (int x = 0; x < width_; x++)
                {
                    int i = row + x * 4;
                    pixels[y * width_ + x] = new Color32(d[i], d[i + 1], d[i + 2], d[i + 3]);
                }
            }
            return true;
        }

        /// <summary>PNG with alpha, except for RGB24 textures.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = format_ != TextureFormat.RGB24;
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(TopFirst(alpha), width_, height_, alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopFirst(false), width_, height_, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }

        // The pixels as bytes with the top row first, as image files store them.
        byte[] TopFirst(bool alpha)
        {
            int n = alpha ? 4 : 3;
            byte[] d = new byte[width_ * height_ * n];
            int i = 0;
            for (int y = height_ - 1; y >= 0; y--)
            {
                for (int x = 0; x < width_; x++)
                {
                    Color32 c = pixels[y * width_ + x];
                    d[i++] = c.r;
                    d[i++] = c.g;
                    d[i++] = c.b;
                    if (alpha) d[i++] = c.a;
                }
            }
            return d;
        }
    }
}
