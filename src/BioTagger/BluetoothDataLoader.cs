using System;
using System.Data;
using System.Drawing;

namespace BioTagger
{
    class BluetoothDataLoader : AsyncDataLoader
    {
        public BluetoothDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.WIFI, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }

        protected override void CreateDataList() { }

        public override void Draw(Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 그릴 영역 이전 1분부터 데이터를 불러옴.
            DeviceData[] dd = this.GetData(begin.AddMinutes(-1), end);

            Font font = new Font("Arial", 7.5f);

            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    float width = bitmap.Width;

                    for (int i = 0; i < dd.Length; i++)
                    {
                        BluetoothData curr = (BluetoothData)dd[i];
                        // The last sample has no successor, so null marks it and its span is
                        // worked out separately below.
                        BluetoothData next = (i != dd.Length - 1) ? (BluetoothData)dd[i + 1] : null;

                        float x0 = width * DateTimeUtils.GetRateFromDateTime(curr.dt, begin, end);
                        float x1;
                        if (next != null)
                        {
                            x1 = width * DateTimeUtils.GetRateFromDateTime(next.dt, begin, end);
                        }
                        else
                        {
                            // With no following sample, the label span is taken as 60 seconds
                            // after the sample's time.
                            x1 = width * DateTimeUtils.GetRateFromDateTime(curr.dt.AddSeconds(60), begin, end);
                        }
                        string[][] values = curr.value;
                        for (int j = 0; j < values.Length; j++)
                        {
                            float y = j * 25;
                            string s = values[j][0];
                            // Text is clipped to a rectangle as wide as the span and 13 pixels
                            // high, so labels of closely spaced samples are cut short instead of
                            // overlapping.
                            Rectangle rect = new Rectangle((int)x0, (int)y, (int)(x1 - x0), 13);
                            g.DrawString(s, font, Brushes.Blue, rect);
                            if (values[j].Length == 3)
                            {
                                // Triples print the third field followed by the second in angle
                                // brackets. Pairs print only the second field in brackets.
                                s = string.Format("{1}<{0}>", values[j][1], values[j][2]);
                            }
                            else
                            {
                                s = string.Format(" <{0}>", values[j][1]);
                            }
                            rect = new Rectangle((int)x0, (int)y + 10, (int)(x1 - x0), 13);
                            g.DrawString(s, font, Brushes.Blue, rect);
                        }
                    }
                }
            }
            // The font is created on each call and released here after drawing.
            font.Dispose();
        }
    }
}
