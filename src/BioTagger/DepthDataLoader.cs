/*
 * Loads pressure rows from the loader's data table and draws them as a blue line over a time
 * window. CreateDataList keeps only rows with a usable pressure and sorts the result. Draw picks a
 * vertical range from DrawOption and joins every pair of neighbouring samples.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BioTagger
{
    class DepthDataLoader : AsyncDataLoader
    {
        public DepthDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.DEPTH, type, animalTag, loggerId, loggerTag, new string[] { "80m", "40m", "20m", "5m"}, duplicateAnimalTags)
        {
        }

        protected override void CreateDataList()
        {
            dataList.Clear();

            foreach (System.Data.DataRow row in mDataTable)
            {
                DateTime dt = DateTimeUtils.UtcStringToUtcDatetime((string)row["timestamp"]);
                double? double_pressure = null;

                // Rows with a null or empty pressure are skipped here, and NaN values are skipped
                // below, so only real numbers reach the list.
                if (row["pressure"] != null && row["pressure"].ToString() != string.Empty)
                {
                    double_pressure = (double)row["pressure"];
                }

                if ((null != double_pressure) && (false == Double.IsNaN(double_pressure.Value)))
                {
                    dataList.Add(new DepthData(dt, (float)double_pressure));
                }
            }

            dataList.Sort();
        }
        private float CalcY(float value, float maxValue, float height)
        {
            // This mapping grows downward from the top: 900 maps to y = 0 and maxValue to the
            // bottom, so with range 5000 a value of 2950 lands at 2050 / 4100, half the height.
            return ((float)value - 900.0F) / (maxValue - 900F) * height;
        }
        public override void Draw(Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] data = GetData(begin, end);
            // Options outside the four listed keep 5000, the same range as 40m.
            float range = 5000F;

            if (DrawOption == "80m")
            {
                range = 9000F;
            }
            else if (DrawOption == "40m")
            {
                range = 5000F;
            }
            else if (DrawOption == "20m")
            {
                range = 3000F;
            }
            else if (DrawOption == "5m")
            {
                range = 1500F;
            }

            lock (bitmap)
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    float width = bitmap.Width;
                    float height = bitmap.Height;
                    float x, x2, y, y2;

                    // scale
                    for (int i = -12; i <= 12; i += 4)
                    {
                        // The -12..12 reference lines go through the same mapping, so for every
                        // range here they all fall above the top edge.
                        y = CalcY(i, range, height);
                        Pen pen;
                        if (i == 0)
                        {
                            pen = new Pen(Color.DarkGray);
                        }
                        else
                        {
                            pen = new Pen(Color.LightGray);
                            pen.DashStyle = DashStyle.Dash;
                        }
                        g.DrawLine(pen, 0, y, width, y);
                        pen.Dispose();
                    }

                    // Every neighbouring pair is joined, with no check for time gaps between
                    // samples.
                    for (int i = 1; i < data.Length; ++i)
                    {
                        DepthData data1 = (DepthData)data[i - 1];
                        DepthData data2 = (DepthData)data[i];
                        
                        x = width * DateTimeUtils.GetRateFromDateTime(data1.dt, begin, end);
                        x2 = width * DateTimeUtils.GetRateFromDateTime(data2.dt, begin, end);
                        y = CalcY(data1.d, range, height);
                        y2 = CalcY(data2.d, range, height);
                        g.DrawLine(Pens.Blue, x, y, x2, y2);
                        
                    }
                }
            }
        }
    }
}
