/*
 * Plots the current of EmfData samples as a brown line on a bitmap, using a scale picked from
 * DrawOption. CreateDataList does nothing here, so dataList keeps whatever it already holds. Draw
 * reads a range through GetData and maps each value with CalcY.
 */
using System;

namespace BioTagger
{
    class EmfDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public EmfDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.BATTERY, type, animalTag, loggerId, loggerTag, new String[] { "4096", "2048", "1024", "512", "64" }, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        private Single CalcY(UInt16 value, Single maxValue, Single height)
        {
            // Puts 2048 at half height and offsets other values by their distance from 2048 over
            // maxValue; larger values are drawn lower. With maxValue 4096 and height 200, 2048
            // gives 100 and 4096 gives 200. A smaller maxValue keeps 2048 in the middle and
            // stretches the rest.
            return (((value - 2048f) / maxValue) + 0.5f) * height;
        }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] lst = GetData(begin, end);
            // An empty option means 4096; any other option must parse as a number.
            Single maxValue = this.DrawOption != String.Empty ? Single.Parse(this.DrawOption) : 4096.0f;

            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {

                    Single width = bitmap.Width;
                    Single height = bitmap.Height;
                    Single fromX, toX, fromY, toY;

                    // 原点線
                    for (Int32 i = 512; i < 4096; i += 512)
                    {
                        // Gridlines sit at 512 to 3584 in steps of 512. They are solid grey at
                        // multiples of 1024 and dashed otherwise, and with the smaller scales many
                        // of them fall outside the bitmap.
                        fromY = CalcY((UInt16)i, maxValue, height);
                        System.Drawing.Pen pen;
                        if (i % 1024 == 0)
                        {
                            pen = new System.Drawing.Pen(System.Drawing.Color.DarkGray);
                        }
                        else
                        {
                            pen = new System.Drawing.Pen(System.Drawing.Color.LightGray);
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        }
                        g.DrawLine(pen, (Single)0, fromY, width, fromY);
                        pen.Dispose();
                    }

                    // データポイント
                    for (Int32 i = 1; i < lst.Length; i++)
                    {
                        EmfData preItem = (EmfData)lst[i - 1];
                        EmfData item = (EmfData)lst[i];

                        // Neighbours a second or more apart are not joined.
                        if ((item.dt - preItem.dt).TotalSeconds >= 1.0)
                        {
                            continue;
                        }

                        fromX = width * DateTimeUtils.GetRateFromDateTime(preItem.dt, begin, end);
                        toX = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);

                        fromY = CalcY(preItem.current, maxValue, height);
                        toY = CalcY(item.current, maxValue, height);

                        g.DrawLine(System.Drawing.Pens.Brown, fromX, fromY, toX, toY);
                        // A small red cross at the top edge marks a sample at or above 4096.
                        if (preItem.current >= 4096)
                        {
                            g.DrawLine(System.Drawing.Pens.Red, fromX - 2, 0, fromX + 2, 4);
                            g.DrawLine(System.Drawing.Pens.Red, fromX + 2, 0, fromX - 2, 4);
                        }
                    }
                }
            }
        }
    }
}
