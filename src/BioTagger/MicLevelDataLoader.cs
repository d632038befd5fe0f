/*
 * Plots MicLevelData values as a red line on a bitmap, scaled by DrawOption. CreateDataList does
 * nothing here, so dataList keeps what it holds. Draw fetches from a minute before begin, joins
 * only neighbours under five seconds apart, and maps the values with CalcY.
 */
using System;

namespace BioTagger
{
    class MicLevelDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public MicLevelDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.MICLEVEL, type, animalTag, loggerId, loggerTag, new String[] { "1024", "4096", "16384", "65536" }, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        private Single CalcY(Single value, Single maxValue, Single height)
        {
            // maxValue goes to the top row and 0 to the bottom row, height - 1. With maxValue 1024
            // and height 101, 512 gives 50; values above maxValue land above the bitmap and
            // negative values below it.
            return (((maxValue - value) / maxValue) * (height - 1));
        }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 先頭データと表示情報を重ねるので、表示時間より時間を長く取ってデータを参照
            DeviceData[] lst = GetData(begin.AddMinutes(-1), end);
            // The empty default means 1024; an option that is set must parse as a number.
            Single maxValue = this.DrawOption != String.Empty ? Single.Parse(this.DrawOption) : 1024.0f;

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
                        MicLevelData preItem = (MicLevelData)lst[i - 1];
                        MicLevelData item = (MicLevelData)lst[i];

                        if ((item.dt - preItem.dt).TotalSeconds >= 5)
                        {
                            continue;
                        }

                        fromX = width * DateTimeUtils.GetRateFromDateTime(preItem.dt, begin, end);
                        toX = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);

                        fromY = CalcY(preItem.value, maxValue, height);
                        toY = CalcY(item.value, maxValue, height);

                        g.DrawLine(System.Drawing.Pens.Red, fromX, fromY, toX, toY);
                    }
                }
            }
        }
    }
}
