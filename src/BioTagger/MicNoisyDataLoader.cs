/*
 * Plots the three values of MicNoisyData samples as red, green and blue lines, each on its own
 * fixed scale. CreateDataList does nothing here, so dataList keeps what it holds. Draw fetches
 * from a minute before begin and joins only neighbours under five seconds apart.
 */
using System;
using System.Drawing;

namespace BioTagger
{
    class MicNoisyDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public MicNoisyDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.NOISY, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        private Single CalcY(Single value, Single maxValue, Single height)
        {
            // maxValue maps to the top and 0 to the bottom row. With height 101, x = 32 on the 64
            // scale gives (64 - 32) / 64 * 100 = 50.
            return (((maxValue - value) / maxValue) * (height - 1));
        }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 先頭データと表示情報を重ねるので、表示時間より時間を長く取ってデータを参照
            DeviceData[] lst = GetData(begin.AddMinutes(-1), end);

            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {

                    Single width = bitmap.Width;
                    Single height = bitmap.Height;
                    Single fromX, toX, fromY, toY;

                    // データポイント
                    for (Int32 i = 1; i < lst.Length; i++)
                    {
                        MicNoisyData preItem = (MicNoisyData)lst[i - 1];
                        MicNoisyData item = (MicNoisyData)lst[i];

                        if ((item.dt - preItem.dt).TotalSeconds >= 5)
                        {
                            continue;
                        }

                        fromX = width * DateTimeUtils.GetRateFromDateTime(preItem.dt, begin, end);
                        toX = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);

                        // The full scales are 64 for x, 1 for y and 500 for z, so y values of 0
                        // and 1 draw at the bottom and top edges.
                        fromY = CalcY(preItem.x, 64, height);     // int
                        toY = CalcY(item.x, 64, height);
                        g.DrawLine(System.Drawing.Pens.Red, fromX, fromY, toX, toY);

                        fromY = CalcY(preItem.y, 1, height);     // bool
                        toY = CalcY(item.y, 1, height);
                        g.DrawLine(System.Drawing.Pens.Green, fromX, fromY, toX, toY);

                        fromY = CalcY(preItem.z, 500, height);     // int
                        toY = CalcY(item.z, 500, height);
                        g.DrawLine(System.Drawing.Pens.Blue, fromX, fromY, toX, toY);
                    }
                }
            }
        }
    }
}
