/*
 * Loads three-axis accelerometer rows from the loader's data table and plots their magnitude as a
 * line over a time window. CreateDataList turns each row into an AccData sample and sorts the
 * list. Draw then picks a vertical range from DrawOption, draws reference lines, computes one
 * value per sample and joins neighbouring samples. AccType and AccMeanWindowSize, set here to Raw
 * and -1, choose between raw magnitude and magnitudes built from a rolling mean over a window
 * measured in seconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace BioTagger
{
    class AccMagnitudeDataLoader : AsyncDataLoader
    {
        public AccMagnitudeDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.ACC_MAG, type, animalTag, loggerId, loggerTag, new string[] { "16G", "12G", "8G", "4G", "2G" }, duplicateAnimalTags)
        {
            // These defaults make Draw use raw magnitude until both values are changed.
            AccType = "Raw";
            AccMeanWindowSize = -1;
        }

        protected override void CreateDataList()
        {
            dataList.Clear();

            foreach (System.Data.DataRow row in mDataTable)
            {
                DateTime dt = DateTimeUtils.UtcStringToUtcDatetime((string)row["timestamp"]);
                dataList.Add(new AccData(dt, (float)(double)row["acc_x"], (float)(double)row["acc_y"], (float)(double)row["acc_z"]));
            }

            dataList.Sort();
        }
        /// <summary>
        /// Maps 0 to the bottom and maxValue to the top: with range 16 and height 80, a value of 4
        /// lands at (1 - 0.25) * 80 = 60.
        /// </summary>
        private float CalcY(float value, float maxValue, float height)
        {
            return (1.0F - value / maxValue) * height;
        }
        public override void Draw(Bitmap bitmap, DateTime begin, DateTime end)
        {
            // Any option outside the four listed, including 16G, keeps the range of 16.
            float range = 16.0F;

            if (DrawOption == "12G")
            {
                range = 12F;
            }
            else if (DrawOption == "8G")
            {
                range = 8F;
            }
            else if (DrawOption == "4G")
            {
                range = 4F;
            }
            else if (DrawOption == "2G")
            {
                range = 2F;
            }

            // Drawing holds the bitmap's lock, so other code locking the same bitmap does not use
            // it at the same time.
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
                        // Dashed lines every 4 units from -12 to 12, with a solid line at 0;
                        // values outside 0..range fall above or below the bitmap, so with 2G only
                        // the 0 line, at the bottom edge, is inside it.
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

                    DeviceData[] data = GetData(begin, end);
                    float[] values = new float[data.Length];
                    Queue<DateTime> dtQueue = new Queue<DateTime>();
                    Queue<float> xQueue = new Queue<float>();
                    Queue<float> yQueue = new Queue<float>();
                    Queue<float> zQueue = new Queue<float>();

                    for (int i = 0; i < data.Length; ++i)
                    {
                        DateTime dt = data[i].dt;
                        float x3 = ((AccData)data[i]).x;
                        float y3 = ((AccData)data[i]).y;
                        float z3 = ((AccData)data[i]).z;

                        // A window size of 0, or the unset -1, makes the smoothed modes fall back to
                        // raw magnitude.
                        if (AccType.Equals("Raw") || AccMeanWindowSize <= 0)
                        {
                           values[i] = (float)Math.Sqrt(Math.Pow(x3, 2) + Math.Pow(y3, 2) + Math.Pow(z3, 2));
                        }
                        else
                        {
                            // The queues hold the samples of the current window, oldest first; the
                            // current sample is added before trimming, so the window is never
                            // empty when averaged.
                            dtQueue.Enqueue(dt);
                            xQueue.Enqueue(x3);
                            yQueue.Enqueue(y3);
                            zQueue.Enqueue(z3);
                           
                            // Samples more than AccMeanWindowSize seconds older than the current
                            // one are dropped: with a 2-second window and samples at 0, 1, 2 and 3
                            // s, the one at 0 s goes and the mean covers 1 to 3 s.
                            while((dt - dtQueue.Peek()).TotalSeconds > AccMeanWindowSize)
                            {
                                dtQueue.Dequeue();
                                xQueue.Dequeue();
                                yQueue.Dequeue();
                                zQueue.Dequeue();
                            }
                            
                            float xBar = xQueue.Average();
                            float yBar = yQueue.Average();
                            float zBar = zQueue.Average();
                            // Static uses the magnitude of the mean vector, and Dynamic the
                            // magnitude of the current sample minus that mean; any other AccType
                            // leaves the value at 0.
                            if (AccType.Equals("Static"))
                            {
                                values[i] = (float)Math.Sqrt(Math.Pow(xBar, 2) + Math.Pow(yBar, 2) + Math.Pow(zBar, 2));
                            }
                            else if (AccType.Equals("Dynamic"))
                            {
                                values[i] = (float)Math.Sqrt(Math.Pow(x3 - xBar, 2) + Math.Pow(y3 - yBar, 2) + Math.Pow(z3 - zBar, 2));
                            }
                        }
                    }

                    // Consecutive samples are joined only when they are less than 2 seconds apart,
                    // so gaps in the data leave breaks in the line.
                    for (int i = 1; i < values.Length; ++i)
                    {
                        AccData data1 = (AccData)data[i - 1];
                        AccData data2 = (AccData)data[i];

                        if ((data2.dt - data1.dt).TotalSeconds < 2)
                        {
                            x = width * DateTimeUtils.GetRateFromDateTime(data1.dt, begin, end);
                            x2 = width * DateTimeUtils.GetRateFromDateTime(data2.dt, begin, end);
                            y = CalcY(values[i - 1], range, height);
                            y2 = CalcY(values[i], range, height);
                            g.DrawLine(Pens.Black, x, y, x2, y2);
                        }
                    }
                }
            }
        }
    }
}
