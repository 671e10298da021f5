/*
 * Writes an animated GIF directly to a file. The constructor opens the file and writes the
 * signature, and each AddFrame turns a texture into RGB bytes, maps them to palette indices and
 * writes that frame's blocks. The first frame also writes the screen descriptor, the global
 * palette and, when repeat is at least 0, a looping extension. One palette is built by NeuQuant
 * from the first frame and reused for every frame. Call SetDelay and AddFrame as needed, then
 * Finish or Cancel exactly once.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace GifEncoder {
    public class AnimatedGifEncoder
    {
        protected int width;
        protected int height;
        protected int repeat;
        protected int delay;

        protected bool firstFrame = true;

        protected int sample = 10;

        protected FileStream fs;

        protected Color32[] currentFramePixels;
        protected byte[] pixels;
        protected byte[] visiblePixels;
        protected byte[] indexedPixels;
        protected int colorDepth;
        protected byte[] colorTab;
        protected int palSize;
        protected bool[] usedEntry = new bool[256];

        protected bool sizeSet = false;

        protected NeuQuant nq = null;

        public AnimatedGifEncoder(string filePath) {
            fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
            WriteString("GIF89a");
        }

        /// <summary>
        /// GIF delays are counted in hundredths of a second, so 130 ms is stored as 13.
        /// </summary>
        public void SetDelay(int ms)
        {
            delay = (int)System.Math.Round(ms / 10.0f);
        }

        public void AddFrame(Texture2D frame)
        {
            // Width and height come from the first frame only; later frames are read with those
            // dimensions, so they must be the same size.
            if (!sizeSet)
            {
                width = frame.width;
                height = frame.height;
                sizeSet = true;
            }

            currentFramePixels = frame.GetPixels32();
            GetImagePixels();

            AnalyzePixels();
            if (firstFrame)
            {
                WriteLSD();
                WritePalette();
                if (repeat >= 0)
                    WriteNetscapeExt();
            }
            WriteGraphicCtrlExt();
            WriteImageDesc();

            WritePixels();
            firstFrame = false;
        }

        /// <summary>
        /// visiblePixels holds the last colour written for each pixel. On later frames, a pixel
        /// whose channels all changed by at most 3 is given the transparent index
        /// NeuQuant.PaletteSize, so the earlier frame shows through. colorDepth is log2(PaletteSize
        /// + 1); with PaletteSize 255 that is 8, and palSize is 7.
        /// </summary>
        private void AnalyzePixels()
        {
            if (firstFrame)
            {
                nq = new NeuQuant(pixels, pixels.Length, sample);
                colorTab = nq.Process();
                visiblePixels = new byte[pixels.Length];
            }

            int pixelNum = pixels.Length / 3;
            indexedPixels = new byte[pixelNum];

            for (int i = 0; i < pixelNum; i++)
            {
                int index = i * 3;
                int gIndex = index + 1;
                int bIndex = gIndex + 1;

                bool visible = (firstFrame || Math.Abs(pixels[index] - visiblePixels[index]) > 3
                    || Math.Abs(pixels[gIndex] - visiblePixels[gIndex]) > 3
                    || Math.Abs(pixels[bIndex] - visiblePixels[bIndex]) > 3);

                int paletteIndex;
                if (visible)
                {
                    visiblePixels[index] = pixels[index];
                    visiblePixels[gIndex] = pixels[gIndex];
                    visiblePixels[bIndex] = pixels[bIndex];

                    paletteIndex = nq.Map(pixels[index], pixels[gIndex], pixels[bIndex]);
                }
                else
                {
                    paletteIndex = NeuQuant.PaletteSize; // transparent
                }

                usedEntry[paletteIndex] = true;
                indexedPixels[i] = (byte)paletteIndex;
            }

            colorDepth = (int)(Math.Log(NeuQuant.PaletteSize + 1) / Math.Log(2));
            palSize = colorDepth - 1;

        }

        /// <summary>
        /// GetPixels32 rows start at the bottom of the texture and GIF rows start at the top, so
        /// rows are read in reverse.
        /// </summary>
        private void GetImagePixels()
        {
            pixels = new byte[3 * currentFramePixels.Length];

            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 curPixel = currentFramePixels[(height - 1 - y) * width + x];
                    pixels[y * width * 3 + x * 3] = curPixel.r;
                    pixels[y * width * 3 + x * 3 + 1] = curPixel.g;
                    pixels[y * width * 3 + x * 3 + 2] = curPixel.b;
                }
        }

        public void Finish()
        {
            fs.WriteByte(0x3b);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// The file name is read first because Finish closes the stream, and the file is then
        /// deleted.
        /// </summary>
        public void Cancel() {
            string n = fs.Name;
            Finish();
            File.Delete(n);
        }

        #region GIF Encoding
        private void WriteGraphicCtrlExt()
        {
            fs.WriteByte(0x21);
            fs.WriteByte(0xf9);
            fs.WriteByte(4);
            // The packed byte 0 sets no disposal and no transparency for the first frame. Later
            // frames use 5, which sets "do not dispose" plus the transparency flag, so unchanged
            // pixels keep the previous frame.
            if (firstFrame)
                fs.WriteByte(0);
            else
                fs.WriteByte(5);

            WriteShort(delay);
            // The transparent colour index matches the index AnalyzePixels gives to unchanged
            // pixels.
            fs.WriteByte((byte)NeuQuant.PaletteSize);
            fs.WriteByte(0);
        }

        private void WriteImageDesc()
        {
            // Each frame covers the full canvas from (0,0); the packed byte 0 means no local
            // colour table and no interlacing.
            fs.WriteByte(0x2c);
            WriteShort(0);
            WriteShort(0);
            WriteShort(width);
            WriteShort(height);

            fs.WriteByte(0);
        }

        private void WriteLSD()
        {
            WriteShort(width);
            WriteShort(height);

            fs.WriteByte(Convert.ToByte(0x80 | // 1 : global color table flag = 1 (gct used)
                0x70 |                // 2-4 : color resolution = 7
                0x00 |               // 5 : gct sort flag = 0
                palSize));       // 6-8 : gct size

            // Background colour index 0 and pixel aspect ratio 0.
            fs.WriteByte(0);
            fs.WriteByte(0);
        }

        /// <summary>
        /// Application extension: an 11-byte identifier, then a 3-byte sub-block holding 1 and the
        /// little-endian loop count, then the terminator.
        /// </summary>
        private void WriteNetscapeExt()
        {
            fs.WriteByte(0x21);
            fs.WriteByte(0xff);
            fs.WriteByte(11);
            WriteString("NETSCAPE2.0");
            fs.WriteByte(3);
            fs.WriteByte(1);
            WriteShort(repeat);
            fs.WriteByte(0);
        }

        /// <summary>
        /// Zero-pads the table to 3 * (PaletteSize + 1) bytes so it matches the size declared in
        /// the screen descriptor.
        /// </summary>
        private void WritePalette()
        {
            fs.Write(colorTab, 0, colorTab.Length);
            int n = (3 * (NeuQuant.PaletteSize + 1)) - colorTab.Length;
            for (int i = 0; i < n; i++)
                fs.WriteByte(0);
        }

        private void WritePixels()
        {
            LZWEncoder encoder = new LZWEncoder(width, height, indexedPixels, colorDepth);
            encoder.Encode(fs);
        }

        /// <summary>
        /// Little-endian: 300 is written as 0x2C then 0x01.
        /// </summary>
        private void WriteShort(int value)
        {
            fs.WriteByte(Convert.ToByte(value & 0xff));
            fs.WriteByte(Convert.ToByte((value >> 8) & 0xff));
        }

        /// <summary>
        /// Each char is cast to a single byte, so only ASCII text is written correctly.
        /// </summary>
        private void WriteString(string s)
        {
            char[] chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                fs.WriteByte((byte)chars[i]);
        }
        #endregion
    }
}
