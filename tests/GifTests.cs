/*
 * Encodes two 16×6 frames into a temporary GIF and decodes the file again with StbImageSharp.
 * Every pixel of every decoded frame is then checked against the colour it was drawn with. Frame
 * builds each texture from a colour chosen per column, so each column has a single colour in all 6
 * rows.
 */
using System.IO;
using GifEncoder;
using StbImageSharp;
using UnityEngine;
using Xunit;

public class GifTests
{
    /// <summary>The palette comes from the first frame, so it holds both colours; the second frame is all the second colour.</summary>
    [Fact]
    public void GifFromTwoFramesDecodesToTheirColours()
    {
        Color32 red = new Color32(200, 30, 40, 255), blue = new Color32(20, 60, 210, 255);
        // A new GUID in the name gives each run its own file, so no run reads a file left by an
        // earlier one.
        string path = Path.Combine(Path.GetTempPath(), "gif-test-" + System.Guid.NewGuid().ToString("N") + ".gif");
        AnimatedGifEncoder encoder = new AnimatedGifEncoder(path);
        encoder.SetDelay(100);
        // Columns 0-7 are red and columns 8-15 are blue; the palette is built from this frame, so
        // it holds both colours.
        encoder.AddFrame(Frame(x => x < 8 ? red : blue));
        encoder.AddFrame(Frame(x => blue));
        encoder.Finish();

        int n = 0;
        using (FileStream stream = File.OpenRead(path))
        {
            foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(stream, ColorComponents.RedGreenBlueAlpha))
            {
                Assert.Equal(16, frame.Width);
                Assert.Equal(6, frame.Height);
                for (int i = 0; i < 16 * 6; i++)
                {
                    // Pixel i lies in column i % 16. For example, i = 21 is column 5, so it is red
                    // in frame 0; in frame 1 it is blue.
                    Color32 expected = n == 0 && i % 16 < 8 ? red : blue;
                    byte[] e = { expected.r, expected.g, expected.b, 255 };
                    // Each channel may differ from the drawn colour by up to 8, which leaves room
                    // for the colours of the GIF palette.
                    for (int c = 0; c < 4; c++) Assert.InRange(frame.Data[i * 4 + c], e[c] - 8, e[c] + 8);
                }
                n++;
            }
        }
        File.Delete(path);
        // The count is checked after the loop, so a decoder that yields more or fewer than the two
        // encoded frames fails here.
        Assert.Equal(2, n);
    }

    static Texture2D Frame(System.Func<int, Color32> colorAt)
    {
        Texture2D t = new Texture2D(16, 6, TextureFormat.RGB24, false);
        Color32[] pixels = new Color32[16 * 6];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = colorAt(i % 16);
        t.SetPixels32(pixels);
        return t;
    }
}
