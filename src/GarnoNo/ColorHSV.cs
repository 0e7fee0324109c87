/*
 * HSV colour with alpha, where the numeric constructors clamp every channel to 0..1, converting
 * implicitly to Unity's Color. Lerp blends two colours and takes the shorter way round the hue
 * circle.
 */
using UnityEngine;

namespace GarnoNo
{
    public struct ColorHSV
    {
        public float h;
        public float s;
        public float v;
        public float a;

        // constructors
        public ColorHSV(float h, float s, float v, float a)
        {
            this.h = Mathf.Clamp01(h);
            this.s = Mathf.Clamp01(s);
            this.v = Mathf.Clamp01(v);
            this.a = Mathf.Clamp01(a);
        }

        public ColorHSV(float h, float s, float v)
        {
            this.h = Mathf.Clamp01(h);
            this.s = Mathf.Clamp01(s);
            this.v = Mathf.Clamp01(v);
            this.a = 1.0f;
        }

        /// <summary>
        /// Byte-style inputs are divided by 255, so 255 maps to 1 and 128 to about 0.5.
        /// </summary>
        public ColorHSV(int h, int s, int v, int a)
        {
            this.h = Mathf.Clamp01(h / 255.0f);
            this.s = Mathf.Clamp01(s / 255.0f);
            this.v = Mathf.Clamp01(v / 255.0f);
            this.a = Mathf.Clamp01(a / 255.0f);
        }

        public ColorHSV(int h, int s, int v)
        {
            this.h = Mathf.Clamp01(h / 255.0f);
            this.s = Mathf.Clamp01(s / 255.0f);
            this.v = Mathf.Clamp01(v / 255.0f);
            this.a = 1.0f;
        }

        public ColorHSV(Color c)
        {
            // Components come straight from Color.RGBToHSV, and alpha is copied without clamping.
            Color.RGBToHSV(c, out this.h, out this.s, out this.v);
            this.a = c.a;
        }

        // operators & conversions
        public static implicit operator Color(ColorHSV c)
        {
            Color new_c = Color.HSVToRGB(c.h, c.s, c.v);
            new_c.a = c.a;
            return new_c;
        }

        public static ColorHSV Lerp(ColorHSV c1, ColorHSV c2, float t)
        {
            // Hue wraps, so the lower hue is lifted by 1 when that makes the gap shorter. Example:
            // 0.9 and 0.1 differ by 0.8 one way and 0.2 the other, so 0.1 becomes 1.1; t 0.5 gives
            // 1.0, which Repeat turns into 0.
            if (c1.h < c2.h)
            {
                if ((c2.h - c1.h) > ((c1.h + 1.0f) - c2.h))
                    c1.h += 1.0f;
            }
            else
            {
                if ((c1.h - c2.h) > ((c2.h + 1.0f) - c1.h))
                    c2.h += 1.0f;
            }

            // normal lerp code
            float h = Mathf.Repeat(Mathf.Lerp(c1.h, c2.h, t), 1.0f);
            float s = Mathf.Lerp(c1.s, c2.s, t);
            float v = Mathf.Lerp(c1.v, c2.v, t);
            // The three-argument constructor sets alpha to 1, so the input alphas do not carry
            // into the result.
            return new ColorHSV(h, s, v);
        }

        public static ColorHSV Lerp(Color c1, Color c2, float t)
        {
            return Lerp(new ColorHSV(c1), new ColorHSV(c2), t);
        }
    }
}
