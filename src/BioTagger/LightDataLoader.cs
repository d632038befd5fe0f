/*
 * Two loaders that read rows from a data table into sorted sample lists and draw them on a
 * timeline bitmap. LightDataLoader turns illumination rows into LightData and plots a green line
 * against a selectable full scale. LocationDataLoader turns latitude and longitude rows into
 * LocationData and marks each fix with a black dot. In both, CreateDataList fills dataList from
 * mDataTable and sorts it, and Draw reads the samples back through GetData while holding a lock on
 * the bitmap.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace BioTagger
{
    class LightDataLoader : AsyncDataLoader
    {
        public LightDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.LIGHT, type, animalTag, loggerId, loggerTag, new string[] { "10000", "5000", "2500", "100" }, duplicateAnimalTags)
        {
        }

        protected override void CreateDataList()
        {
            // Clearing first makes a reload replace earlier samples instead of appending to them.
            this.dataList.Clear();
            foreach (DataRow row in this.mDataTable)
            {
                // timestamp
                DateTime ts = DateTimeUtils.UtcStringToUtcDatetime((string)row["timestamp"]);
                double illum = double.NaN;
                // A DBNull cell's ToString is empty, so rows with missing illumination are
                // skipped. A present cell is unboxed straight to double, so the column must hold
                // doubles.
                if (row["illumination"] != null && row["illumination"].ToString() != string.Empty)
                {
                    illum = (double)row["illumination"];
                }
                if (!double.IsNaN(illum))
                {
                    this.dataList.Add(new LightData(ts, (float)illum));
                }
            }
            // The drawing loop joins neighbouring entries, so it relies on this sorted order.
            this.dataList.Sort();
        }

        private float CalcY(float value, float maxValue, float height)
        {
            // 데이터의 값이 클수록 위치는 우로 이동하므로, 데이터 값을 반전하여 계산함.
            return (maxValue - value) / maxValue * (height - 1);
        }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] dd = this.GetData(begin, end);
            // Any option other than 5000, 2500 or 100, including an empty one, leaves the full
            // scale at 10000.
            float maxValue = 10000;
            if (this.DrawOption == "5000")
            {
                maxValue = 5000;
            }
            else if (this.DrawOption == "2500")
            {
                maxValue = 2500;
            }
            else if (this.DrawOption == "100")
            {
                maxValue = 100;
            }
            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // 배경 격자 그리기
                    float width = bitmap.Width;
                    float height = bitmap.Height;

                    // Grid lines sit at illumination values 50 to 450 in steps of 50. With full
                    // scale 10000 and height 101, the 450 line sits at 9550/10000 * 100 = 95.5.
                    for (int mark = 50; mark < 500; mark += 50)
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
                        LightData prev = (LightData)dd[i - 1];
                        LightData curr = (LightData)dd[i];
                        // Only samples less than one second apart are joined by a line.
                        if ((curr.dt - prev.dt).TotalSeconds >= 1)
                        {
                            continue;
                        }
                        float x0 = width * DateTimeUtils.GetRateFromDateTime(prev.dt, begin, end);
                        float x1 = width * DateTimeUtils.GetRateFromDateTime(curr.dt, begin, end);
                        float y0 = CalcY(prev.illum, maxValue, height);
                        float y1 = CalcY(curr.illum, maxValue, height);
                        g.DrawLine(Pens.Green, x0, y0, x1, y1);
                    }
                }
            }
        }

    }
    class LocationDataLoader : AsyncDataLoader
    {
        public LocationDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.GPS, type, animalTag, loggerId, loggerTag, new string[] { "S", "M", "L" }, duplicateAnimalTags)
        {
        }

        protected override void CreateDataList()
        {
            this.dataList.Clear();
            foreach (DataRow row in this.mDataTable)
            {
                // timestamp
                DateTime ts = DateTimeUtils.UtcStringToUtcDatetime((string)row["timestamp"]);
                double latVal = double.NaN;
                if (row["latitude"] != null && row["latitude"].ToString() != string.Empty)
                {
                    latVal = (double)row["latitude"];
                }
                double lonVal = double.NaN;
                if (row["longitude"] != null && row["longitude"].ToString() != string.Empty)
                {
                    lonVal = (double)row["longitude"];
                }
                string status = "UN";
                if (row["gps_status"] != null && row["gps_status"].ToString() != string.Empty)
                {
                    status = row["gps_status"].ToString();
                }
                // A row is kept only when both coordinates are present; a missing status has
                // already become "UN" above.
                if (!double.IsNaN(latVal) && !double.IsNaN(lonVal))
                {
                    this.dataList.Add(new LocationData(ts, (float)latVal, (float)lonVal, status));
                }
            }
            this.dataList.Sort();
        }

        public override void Draw(Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 그릴 영역 이전 1분부터 데이터를 불러옴.
            DeviceData[] dd = this.GetData(begin.AddMinutes(-1), end);
            lock (bitmap)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    float width = bitmap.Width;
                    float x;
                    // Dots are 10 pixels wide, so starting them at x - 5 and at half the height
                    // minus 5 centres each one on its time and on the middle row. Example: height
                    // 100 gives a dot spanning 45 to 55.
                    float height = (float)bitmap.Height / 2;
                    height -= 5f;
                    for (int i = 0; i < dd.Length; i++)
                    {
                        LocationData ld = (LocationData)dd[i];
                        x = width * DateTimeUtils.GetRateFromDateTime(ld.dt, begin, end);
                        x -= 5f;
                        Brush brush = System.Drawing.Brushes.Black;
                        g.FillEllipse(brush, x, height, 10, 10);
                    }
                }
            }
        }
    }
}
