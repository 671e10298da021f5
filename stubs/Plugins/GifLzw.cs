// Stand-in for the GIF encoder's LZW coder (the LZWEncoder class AnimatedGifEncoder calls): writes
// one image's data as GIF wants it: the minimum code size byte, variable-length LZW codes (clear
// code first and whenever the 4096-entry table is full, end code last) packed LSB-first into
// sub-blocks of at most 255 bytes, then a zero-length block.
using System.Collections.Generic;
using System.IO;

namespace GifEncoder
{
    public class LZWEncoder
    {
        int width;
        int height;
        byte[] pixels;
        int initCodeSize;

        List<byte> data = new List<byte>();
        int bitBuffer;
        int bitCount;

        public LZWEncoder(int width, int height, byte[] indexedPixels, int colorDepth)
        {
            this.width = width;
            this.height = height;
            pixels = indexedPixels;
            initCodeSize = System.Math.Max(2, colorDepth);
        }

        public void Encode(Stream os)
        {
            int clearCode = 1 << initCodeSize;
            int endCode = clearCode + 1;
            int codeSize = initCodeSize + 1;
            int nextCode = endCode + 1;
            Dictionary<int, int> table = new Dictionary<int, int>();
            int count = width * height;

            WriteCode(clearCode, codeSize);
            if (count > 0)
            {
                int prefix = pixels[0];
                for (int i = 1; i < count; i++)
                {
                    int c = pixels[i];
                    int key = (prefix << 8) | c;
                    int code;
                    if (table.TryGetValue(key, out code))
                    {
                        prefix = code;
                        continue;
                    }
                    WriteCode(prefix, codeSize);
                    table[key] = nextCode++;
                    // The decoder adds each entry one code later, so it widens its codes once
                    // nextCode - 1 reaches the current limit.
                    if (nextCode > (1 << codeSize) && codeSize < 12)
                    {
                        codeSize++;
                    }
                    if (nextCode == 4096)
                    {
                        WriteCode(clearCode, codeSize);
                        table.Clear();
                        codeSize = initCodeSize + 1;
                        nextCode = endCode + 1;
                    }
                    prefix = c;
                }
                WriteCode(prefix, codeSize);
                // The decoder adds an entry for this last code before reading the end code.
                if (nextCode == (1 << codeSize) && codeSize < 12)
                {
                    codeSize++;
                }
            }
            WriteCode(endCode, codeSize);
            if (bitCount > 0)
            {
                data.Add((byte)bitBuffer);
            }

            os.WriteByte((byte)initCodeSize);
            for (int start = 0; start < data.Count; start += 255)
            {
                int n = System.Math.Min(255, data.Count - start);
                os.WriteByte((byte)n);
                for (int i = 0; i < n; i++)
                {
                    os.WriteByte(data[start + i]);
                }
            }
            os.WriteByte(0);
        }

        void WriteCode(int code, int size)
        {
            bitBuffer |= code << bitCount;
            bitCount += size;
            while (bitCount >= 8)
            {
                data.Add((byte)(bitBuffer & 0xff));
                bitBuffer >>= 8;
                bitCount -= 8;
            }
        }
    }
}
