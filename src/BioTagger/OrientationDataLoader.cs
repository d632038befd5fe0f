/*
 * Plots orientation samples on a timeline bitmap as three lines, red for x, green for y and blue
 * for z. All three share one vertical scale of ±π around the middle row. Samples come from GetData
 * for the visible window and are joined only when they are less than one second apart.
 */
using System;
using System.Data;
using System.Drawing;

namespace BioTagger
{
    class OrientationDataLoader : AsyncDataLoader
    {
        public OrientationDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.ORIENTATION, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }

        protected override void CreateDataList() { }

        /// <summary>
        /// Maps -maxValue to height, 0 to height/2 and +maxValue to 0. Example: height 200 and
        /// value π/2 give (1 - 0.5) * 200 / 2 = 50. Values beyond ±maxValue map outside the bitmap.
        /// </summary>
        private float CalcY(float value, float maxValue, float height)
        {
            return ((1-value / maxValue) * height) / 2;
        }
        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] dd = this.GetData(begin, end);
            float maxValue = 3.141592f;
            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // 배경 격자 그리기
                    float width = bitmap.Width;
                    float height = bitmap.Height;

                    // Marks run from -12 to 12 in steps of 4. Mark 0 is drawn as the solid centre
                    // line and the rest are dashed.
                    for (int mark = -12; mark <= 12; mark += 4)
                    {
                        float y = CalcY(mark, maxValue, height);
                        Pen p;
                        if (mark == 0)
                        {
                            p = new Pen(Color.DarkGray);
                        }
                        else
                        {
                            p = new Pen(Color.LightGray);
                            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        }
                        g.DrawLine(p, 0, y, width, y);
                        p.Dispose();
                    }

                    for (int i = 1; i < dd.Length; i++)
                    {
                        OrientationData prev = (OrientationData)dd[i - 1];
                        OrientationData curr = (OrientationData)dd[i];
                        // A gap of one second or more breaks all three lines at once, since they
                        // share one test.
                        if ((curr.dt - prev.dt).TotalSeconds >= 1)
                        {
                            continue;
                        }
                        float x0 = width * DateTimeUtils.GetRateFromDateTime(prev.dt, begin, end);
                        float x1 = width * DateTimeUtils.GetRateFromDateTime(curr.dt, begin, end);
                        float y0 = CalcY(prev.x, maxValue, height);
                        float y1 = CalcY(curr.x, maxValue, height);
                        g.DrawLine(Pens.Red, x0, y0, x1, y1);
                        y0 = CalcY(prev.y, maxValue, height);
                        y1 = CalcY(curr.y, maxValue, height);
                        g.DrawLine(Pens.Green, x0, y0, x1, y1);
                        y0 = CalcY(prev.z, maxValue, height);
                        y1 = CalcY(curr.z, maxValue, height);
                        g.DrawLine(Pens.Blue, x0, y0, x1, y1);
                    }
                }
            }
        }
    }
}
