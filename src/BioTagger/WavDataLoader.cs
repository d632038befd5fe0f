/*
 * Marks each WavData sample as a 10-pixel dark cyan dot on the bitmap's horizontal midline.
 * CreateDataList does nothing here, so dataList keeps what it holds. Draw fetches from a minute
 * before begin and writes the sample count to the console.
 */
using System;
using System.Drawing;

namespace BioTagger
{
    class WavDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public WavDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.WAV, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 先頭データと表示情報を重ねるので、表示時間より時間を長く取ってデータを参照
            DeviceData[] lst = GetData(begin.AddMinutes(-1), end);
            Console.WriteLine("list.length={0}", lst.Length);
            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    Single width = bitmap.Width;
                    Single x;
                    Single y = bitmap.Height / 2.0f;
                    // Subtracting half of the 10 px dot size here, and from x below, centres each
                    // dot on the sample's position.
                    y -= 5;

                    // データポイント
                    for (Int32 i = 0; i < lst.Length; i++)
                    {
                        WavData item = (WavData)lst[i];

                        x = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);
                        x = x - 5;

                        g.FillEllipse(System.Drawing.Brushes.DarkCyan, x, y, 10f, 10f);
                    }
                }
            }
        }
    }
}
