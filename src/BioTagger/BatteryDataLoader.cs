/*
 * Draws battery samples onto a timeline bitmap, either as a current trace over fixed grid lines or
 * as an Android charge-level trace. The first sample in the visible range decides which one is
 * used. Both paths read samples through GetData for the begin–end window, map time to x with
 * GetRateFromDateTime and value to y with CalcY, and hold a lock on the bitmap while drawing. The
 * option strings passed to the base constructor are the full-scale values the current trace can
 * use.
 */
using System;
using System.Data;
using System.Drawing;

namespace BioTagger
{
    class BatteryDataLoader : AsyncDataLoader
    {
        public BatteryDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.BATTERY, type, animalTag, loggerId, loggerTag, new string[] { "4096", "2048", "1024", "512" }, duplicateAnimalTags)
        {
        }

        /// <summary>
        /// Maps a value to a y pixel, with 0 at the bottom row (height - 1) and maxValue at the top
        /// row (0). Example: maxValue 4096, height 101 and value 1024 give 3072/4096 * 100 = 75.
        /// </summary>
        private float CalcY(UInt16 value, float maxValue, float height)
        {
            // 데이터의 값이 클수록 위치는 우로 이동하므로, 데이터 값을 반전하여 계산함.
            return (maxValue - value) / maxValue * (height - 1);
        }

        protected override void CreateDataList() { }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] dd = this.GetData(begin, end);
            if (dd.Length == 0)
            {
                return;
            }
            // Only the first sample decides the format, so a window that mixes both layouts is
            // drawn entirely in one style.
            if (((BatteryData)dd[0]).isAndroidData)
            {
                Draw_Impl_Android(bitmap, begin, end, dd);
            }
            else
            {
                Draw_Impl(bitmap, begin, end, dd);
            }
        }

        private void Draw_Impl(Bitmap bitmap, DateTime begin, DateTime end, DeviceData[] lis)
        {
            // An empty option means a full scale of 4096. Otherwise the option text is parsed as a
            // float, so it must be numeric.
            float maxValue = this.DrawOption != string.Empty ? float.Parse(this.DrawOption) : 4096;

            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // 배경 격자 그리기
                    float width = bitmap.Width;
                    float height = bitmap.Height;

                    // Grid lines sit at 512, 1024 … 3584, solid at multiples of 1024 and dashed
                    // otherwise. With a smaller full scale, marks above it map to negative y and
                    // fall outside the bitmap.
                    for (int mark = 512; mark < 4096; mark += 512)
                    {
                        float y = CalcY((UInt16)mark, maxValue, height);
                        Pen p;
                        if (mark % 1024 == 0)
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

                    for (int i = 1; i < lis.Length; i++)
                    {
                        BatteryData prev = (BatteryData)lis[i - 1];
                        BatteryData curr = (BatteryData)lis[i];
                        // Samples one second or more apart are left unconnected, so gaps in
                        // logging show as breaks in the line.
                        if ((curr.dt - prev.dt).TotalSeconds >= 1)
                        {
                            continue;
                        }
                        float x0 = width * DateTimeUtils.GetRateFromDateTime(prev.dt, begin, end);
                        float x1 = width * DateTimeUtils.GetRateFromDateTime(curr.dt, begin, end);
                        float y0 = CalcY(prev.current, maxValue, height);
                        float y1 = CalcY(curr.current, maxValue, height);
                        g.DrawLine(Pens.Brown, x0, y0, x1, y1);
                        // A current of 4096 (0x1000) or more puts a small red cross at the top
                        // edge, above the start of the segment.
                        if (prev.current >= 0x1000)
                        {
                            g.DrawLine(Pens.Red, x0 - 2, 0, x0 + 2, 4);
                            g.DrawLine(Pens.Red, x0 + 2, 0, x0 - 2, 4);
                        }
                    }
                }
            }

        }
        private void Draw_Impl_Android(Bitmap bitmap, DateTime begin, DateTime end, DeviceData[] lis)
        {
            float maxValue = this.DrawOption != string.Empty ? float.Parse(this.DrawOption) : 4096;

            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    float width = bitmap.Width;
                    float height = bitmap.Height;
                    for (int i = 1; i < lis.Length; i++)
                    {
                        System.Console.WriteLine("i={0}", i);
                        BatteryData prev = (BatteryData)lis[i - 1];
                        BatteryData curr = (BatteryData)lis[i];
                        // A sample without a scale (an empty field, or a current-format sample)
                        // gives no level, so it is not joined.
                        if (prev.scale == 0 || curr.scale == 0)
                        {
                            continue;
                        }
                        float x0 = width * DateTimeUtils.GetRateFromDateTime(prev.dt, begin, end);
                        float x1 = width * DateTimeUtils.GetRateFromDateTime(curr.dt, begin, end);
                        // level 퍼센트로 보므로 배터리 잔량의 범위가 0-100이다.
                        float y0 = CalcY((UInt16)((prev.level * 100) / prev.scale), 100, height);
                        // The level becomes an integer percent before it is mapped on the 0–100
                        // scale. Example: level 92 and scale 100 give 92, so y = 8/100 * (height -
                        // 1).
                        float y1 = CalcY((UInt16)((curr.level * 100) / curr.scale), 100, height);
                        // Each end of a segment gets a 4-pixel dot, so each interior sample is
                        // drawn twice, once as curr and once as prev.
                        g.FillEllipse(Brushes.Brown, x0 - 2, y0 - 2, 4, 4);
                        g.FillEllipse(Brushes.Brown, x1 - 2, y1 - 2, 4, 4);
                        g.DrawLine(Pens.Brown, x0, y0, x1, y1);
                    }
                }
            }
        }

    }
}
