/*
 * Maps a number in the range [min, max) onto a six-band colour ramp that runs black, blue, cyan,
 * green, yellow, red and towards white. The constructor fixes the range and the width of one band.
 * GetColor clamps the value into the range and can mirror it. It then picks a band from the whole
 * part of the value divided by the band width, and blends within that band by the fractional part.
 */
using System.Drawing;

namespace BluetoothMicrophone
{
    class HeatmapUtility
    {
        private bool reverse;

        public const uint WHITE = 0xFFFFFFFF;
        public const uint RED = 0xFFFF0000;
        public const uint YELLOW = 0xFFFFFF00;
        public const uint GREEN = 0xFF00FF00;
        public const uint LIGHTBLUE = 0xFF00FFFF;
        public const uint BLUE = 0xFF0000FF;
        public const uint BLACK = 0xFF000000;

        public HeatmapUtility(double max) : this(0.0, max, false) {}

        public HeatmapUtility(double min, double max) : this(min, max, false) { }

        public HeatmapUtility(double max, bool reverse) : this(0.0, max, reverse) { }

        private double min = -1;
        private double max = -1;
        private double scale = -1;
        private double onescale = -1;

        public HeatmapUtility(double min, double max, bool reverse)
        {

            this.scale = max - min;
            this.max = max;
            this.min = min;
            this.reverse = reverse;

            // The +1 keeps the top clamped value inside six bands: for min 0 and max 100 a band is
            // 101/6 ≈ 16.83, so 99 gives 5.88, which is band 5.
            this.onescale = (this.scale + 1.0) / 6;

        }

        public Color GetColor(double value)
        {
            if (value < min)
            {
                value = min;
            }
            if (value >= max)
            {
                value = max - 1;
            }

            value -= min;

            if (reverse)
            {
                value = scale - value;
            }

            // For the 0..100 range, 50 gives div 2.97, so band 2 with mod255 247 and minusmod255
            // 8, which is green with blue 8.
            double div = value / onescale;
            double mod = div - (int)div;
            uint mod255 = (uint)(255 * mod);
            uint minusmod255 = 255 - mod255;

            uint argb = 0;
            // A band outside 0–5 matches no case and leaves argb at 0, which yields black.
            switch ((int)div)
            {
                case 0: 
                    argb = BLACK | mod255; 
                    break;
                case 1: 
                    argb = BLUE | (mod255 << 8); 
                    break;
                case 2: 
                    argb = GREEN | minusmod255; 
                    break;
                case 3: 
                    argb = GREEN | (mod255 << 16); 
                    break;
                case 4: 
                    argb = RED | (minusmod255 << 8); 
                    break;
                case 5: 
                    argb = RED | (mod255 << 8) | mod255; 
                    break;
            }

            // Only the red, green and blue bytes are kept; the three-argument FromArgb returns an
            // opaque colour.
            int r = ((int)argb & 0xff0000) >> 16;
            int g = ((int)argb & 0x00ff00) >> 8;
            int b = ((int)argb & 0x0000ff);

            return Color.FromArgb(r, g, b);
        }
    }
}
