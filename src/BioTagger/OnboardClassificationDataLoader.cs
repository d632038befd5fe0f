/*
 * Loads activity class rows from the loader's data table, optionally shifting their timestamps by
 * a per-logger offset, and draws each class as a short horizontal bar at a height set by the class
 * number. The constructor picks the offset from the logger tag, and CreateDataList applies it
 * while building the sorted list. Draw uses DrawOption to pick how many class bands the bitmap is
 * split into.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BioTagger
{
    class OnboardClassificationDataLoader : AsyncDataLoader
    {
        /// <summary>
        /// Seconds added to each timestamp in CreateDataList.
        /// </summary>
        private int timestampOffset;

        public OnboardClassificationDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.CLASS, type, animalTag, loggerId, loggerTag, new string[] { "7", "6", "5", "4", "3", "2" }, duplicateAnimalTags)
        {
            // "lbs" is checked first because every tag containing it also contains "lb"; a tag
            // like "lb01" gets -1 second and "lbs01" gets none.
            if(loggerTag.Contains("lbs"))
            {
                timestampOffset = 0;
            }
            else if (loggerTag.Contains("lb"))
            {
                timestampOffset = -1;
            }
            else
            {
                timestampOffset = 0;
            }
        }

        protected override void CreateDataList()
        {
            dataList.Clear();

            foreach (System.Data.DataRow row in mDataTable)
            {
                // Rows whose activity class is null are skipped.
                if (!row.IsNull("activity_class"))
                {
                    DateTime dt = DateTimeUtils.UtcStringToUtcDatetime((string)row["timestamp"]);
                    dt = dt.AddSeconds(this.timestampOffset);
                    dataList.Add(new OnboardClassificationData(dt, (int)row["activity_class"]));
                }
            }

            dataList.Sort();
        }
        private float CalcY(float value, float maxValue, float height)
        {
            // Splits the height into maxValue bands and centres each class in its band: with range
            // 7 and height 70, class 0 lands at (1 - 0.5 / 7) * 70 = 65, and class 6 at 5.
            return (1.0F - (value + 0.5F) / maxValue) * height;
        }
        public override void Draw(Bitmap bitmap, DateTime begin, DateTime end)
        {
            // Options outside the listed ones, including 7, keep seven bands; classes at or above
            // the range land above the top edge.
            float range = 7f;

            if(DrawOption == "6")
            {
                range = 6;
            }
            else if(DrawOption == "5")
            {
                range = 5;
            }
            else if (DrawOption == "4")
            {
                range = 4;
            }
            else if (DrawOption == "3")
            {
                range = 3;
            }
            else if (DrawOption == "2")
            {
                range = 2;
            }

            lock (bitmap)
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    float width = bitmap.Width;
                    float height = bitmap.Height;
                    float x, x2, y;

                    var pen = new Pen(Color.LightGray);
                    var font = new Font("Arial", 5);
                    var fontBrush = new SolidBrush(Color.DimGray);

                    // One dashed line per band centre, labelled with its class number at the left
                    // edge.
                    for (int i = 0; i < range; i++)
                    {
                        y = CalcY(i, (float)range, height);

                        pen.DashStyle = DashStyle.Dash;
                        g.DrawLine(pen, 0, y, width, y);

                        if (i == 0)
                            g.DrawString(i.ToString("0"), font, fontBrush, 0, y);
                        else
                            g.DrawString(i.ToString("0"), font, fontBrush, 0, y);
                    }

                    foreach (OnboardClassificationData data in GetData(begin, end))
                    {
                        x = width * DateTimeUtils.GetRateFromDateTime(data.dt, begin, end);
                        // Each sample is drawn as a bar from its own time to 990 ms later.
                        x2 = width * DateTimeUtils.GetRateFromDateTime(data.dt.AddMilliseconds(990), begin, end);
                        y = CalcY(data.acty, (float)range, height);
                        g.DrawLine(Pens.Black, x, y, x2, y);
                    }
                    pen.Dispose();
                    font.Dispose();
                    fontBrush.Dispose();
                }
            }
        }
    }
}
