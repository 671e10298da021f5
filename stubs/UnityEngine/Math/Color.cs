// Stand-in for Unity's Color (engine not on these machines): RGBA floats with Unity's named colours,
// arithmetic, clamped Lerp, RGBToHSV/HSVToRGB (h, s, v in 0..1) and conversion to/from Vector4.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return r;
                    case 1: return g;
                    case 2: return b;
                    case 3: return a;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: r = value; break;
                    case 1: g = value; break;
                    case 2: b = value; break;
                    case 3: a = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
        }

        /// <summary>
        /// Only these named colours exist in this stub. Unity's Color also has others, such as
        /// yellow and magenta, so code that uses them will not build against it.
        /// </summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            float r = rgbColor.r, g = rgbColor.g, b = rgbColor.b;
            // The largest channel decides the hue sector (red 0, green 2, blue 4, in sixths).
            if (b > g && b > r)
                ToHSV(4f, b, r, g, out H, out S, out V);
            else if (g > r)
                ToHSV(2f, g, b, r, out H, out S, out V);
            else
                ToHSV(0f, r, g, b, out H, out S, out V);
        }

        private static void ToHSV(float offset, float top, float c1, float c2, out float H, out float S, out float V)
        {
            V = top;
            if (V == 0f)
            {
                S = 0f;
                H = 0f;
                return;
            }
            float range = V - Math.Min(c1, c2);
            if (range != 0f)
            {
                S = range / V;
                H = offset + (c1 - c2) / range;
            }
            else
            {
                S = 0f;
                H = offset + (c1 - c2);
            }
            H /= 6f;
            if (H < 0f)
                H += 1f;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            return HSVToRGB(H, S, V, true);
        }

        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            Color c = white;
            if (S == 0f)
            {
                c.r = V;
                c.g = V;
                c.b = V;
            }
            else if (V == 0f)
            {
                c.r = 0f;
                c.g = 0f;
                c.b = 0f;
            }
            else
            {
                float h = H * 6f;
                int sector = (int)Math.Floor(h);
                float f = h - sector;
                float p = V * (1f - S);
                float q = V * (1f - S * f);
                float t = V * (1f - S * (1f - f));
                switch (sector)
                {
                    case -1: c.r = V; c.g = p; c.b = q; break;
                    case 0: c.r = V; c.g = t; c.b = p; break;
                    case 1: c.r = q; c.g = V; c.b = p; break;
                    case 2: c.r = p; c.g = V; c.b = t; break;
                    case 3: c.r = p; c.g = q; c.b = V; break;
                    case 4: c.r = t; c.g = p; c.b = V; break;
                    case 5: c.r = V; c.g = p; c.b = q; break;
                    case 6: c.r = V; c.g = t; c.b = p; break;
                }
                if (!hdr)
                {
                    c.r = Mathf.Clamp01(c.r);
                    c.g = Mathf.Clamp01(c.g);
                    c.b = Mathf.Clamp01(c.b);
                }
            }
            return c;
        }

        public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public static Color operator *(float d, Color a) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public static Color operator /(Color a, float d) { return new Color(a.r / d, a.g / d, a.b / d, a.a / d); }

        public static bool operator ==(Color a, Color b)
        {
            return (Vector4)a == (Vector4)b;
        }

        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }

        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        public override bool Equals(object other)
        {
            return other is Color && Equals((Color)other);
        }

        public override int GetHashCode()
        {
            return ((Vector4)this).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})",
                r.ToString("F3", CultureInfo.InvariantCulture), g.ToString("F3", CultureInfo.InvariantCulture),
                b.ToString("F3", CultureInfo.InvariantCulture), a.ToString("F3", CultureInfo.InvariantCulture));
        }
    }
}
