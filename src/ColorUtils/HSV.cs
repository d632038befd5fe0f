/*
 * Holds a colour as an integer hue in degrees, with saturation and value on a 0–255 scale, and
 * converts between that and System.Drawing.Color. The Color constructor takes V from the brightest
 * channel, S from the spread between channels, and H from which channel is largest. ToColor and
 * both FromRgb overloads end in FromRgb(int, int, int), which builds an RGB Color from HSV
 * components.
 */
using System;
using System.Drawing;

//HSV (h,s,v)

namespace ColorUtils
{

    /// <summary>
    /// HSV (Hue, Saturation, Value)
    /// </summary>
    public struct HSV
    {
        public int H;
        public int S;
        public int V;

        public HSV(int h, int s, int v)
        {
            H = h;
            S = s;
            V = v;
        }

        public HSV(Color rgb)
        {
            double max = Math.Max(Math.Max(rgb.R, rgb.G), rgb.B);
            double min = Math.Min(Math.Min(rgb.R, rgb.G), rgb.B);

            V = (int)max;

            // Grey, black included, has equal channels, so it has no hue and no spread. H and S
            // are set to 0 and the divisions by max - min and by max below are skipped.
            if (max == min)
            {
                H = 0;
                S = 0;

            }
            else
            {
                S = (int)((max - min) * 255 / max);

                H = 0;
                if (max == rgb.R)
                {
                    // Example: (255, 128, 0) gives S 255 and H = 60 × 128 / 255 ≈ 30; a negative
                    // result, where blue exceeds green, wraps into 0–359.
                    H = (int)(60 * (rgb.G - rgb.B) / (max - min));
                    if (H < 0)
                    {
                        H += 360;
                    }
                }
                else if (max == rgb.G)
                {
                    H = (int)(60.0 * (2.0 + ((rgb.B - rgb.R) / (max - min))));
                    if (H < 0)
                    {
                        H += 360;
                    }
                }
                else if (max == rgb.B)
                {
                    H = (int)(60.0 * (4.0 + ((rgb.R - rgb.G) / (max - min))));
                    if (H < 0)
                    {
                        H += 360;
                    }
                }
            }
        }


        /// <summary>
        /// Convert current HSV structure to Color structures
        /// </summary>
        public Color ToColor()
        {
            return HSV.FromRgb(this.H, this.S, this.V);
        }


        /// <summary>
        /// Convert HSV structure to Color structures
        /// </summary>
        public static Color FromRgb(HSV hsv)
        {
            return FromRgb(hsv.H, hsv.S, hsv.V);
        }

        /// <summary>
        /// Convert HSV structure to Color structures
        /// </summary>
        public static Color FromRgb(int h, int s, int v)
        {
            // Without this, 360 would give sector 0 with f = 6, far outside the 0–1 fraction the
            // formulas below expect.
            if (h == 360) {
                h = 0;
            }
            // hi is the 60-degree sector and f the position inside it; h 30, s 255, v 255 gives hi
            // 0, f 0.5, p 0, t 127.5 and the colour (255, 127, 0).
            int hi = (int)Math.Floor(((h) / 60.0)) % 6;
            float f = h / 60f - hi;
            float p = (v / 255.0f) * (1 - (s / 255.0f));
            float q = (v / 255.0f) * (1 - (f * (s / 255.0f)));
            float t = (v / 255.0f) * (1 - ((1 - f)) * (s / 255.0f));

            p *= 255;
            q *= 255;
            t *= 255;

            // Channels are clamped to 0–255 because Color.FromArgb throws on components outside
            // that range.
            v = Math.Max(0, Math.Min(255, v));

            t = (float)Math.Max(0.0, Math.Min(255.0, t));
            p = (float)Math.Max(0.0, Math.Min(255.0, p));
            q = (float)Math.Max(0.0, Math.Min(255.0, q));

            Color ret = new Color();

            // A negative h makes hi negative, so no case matches and the default empty Color is
            // returned.
            switch (hi)
            {
                case 0:
                    ret = Color.FromArgb(v, (int)t, (int)p);
                    break;
                case 1:
                    ret = Color.FromArgb((int)q, v, (int)p);
                    break;
                case 2:
                    ret = Color.FromArgb((int)p, v, (int)t);
                    break;
                case 3:
                    ret = Color.FromArgb((int)p, (int)q, v);
                    break;
                case 4:
                    ret = Color.FromArgb((int)t, (int)p, v);
                    break;
                case 5:
                    ret = Color.FromArgb(v, (int)p, (int)q);
                    break;
            }

            return ret;
        }


        public override string ToString()
        {
            return "HSV [H=" + H + ", S=" + S + ", V=" + V + "]";
        }
    }

}
