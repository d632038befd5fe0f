/*
 * Writes each WifiData scan as text boxes along the time axis, with two lines per tab-separated
 * entry, or a grey NONE when the scan has no entries. CreateDataList does nothing here, so
 * dataList keeps what it holds. Draw fetches from a minute before begin and makes each box reach
 * to the next scan.
 */
using System;
using System.Drawing;

namespace BioTagger
{
    class WifiDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public WifiDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.WIFI, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 先頭データと表示情報を重ねるので、表示時間より時間を長く取ってデータを参照
            DeviceData[] lst = GetData(begin.AddMinutes(-1), end);
            Font font = new Font("Arial", 7.5f);

            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {

                    Single width = bitmap.Width;
                    Single height = bitmap.Height;
                    Single fromX, toX, y;

                    // データポイント
                    for (Int32 i = 0; i < lst.Length; i++)
                    {
                        WifiData item = (WifiData)lst[i];
                        // The next scan sets where this scan's text box ends.
                        WifiData itemNext = (i != lst.Length - 1) ? (WifiData)lst[i + 1] : null;

                        fromX = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);
                        if (itemNext != null)
                        {
                            toX = width * DateTimeUtils.GetRateFromDateTime(itemNext.dt, begin, end);
                        }
                        else
                        {
                            // The last scan gets a box 60 seconds wide.
                            toX = width * DateTimeUtils.GetRateFromDateTime(item.dt.AddSeconds(60), begin, end);
                        }

                        String[] splits = item.value.Split('\t');
                        if (splits.Length > 1)
                        {
                            for (Int32 idx = 1; idx < splits.Length; idx++)
                            {
                                String[] attrs = splits[idx].Split(',');
                                y = (idx - 1) * 25;

                                // The entry's first comma field is shown without its first six
                                // characters, and its fourth field goes underneath. Each entry
                                // needs at least four comma fields and a first field of six or
                                // more characters, otherwise the indexing or Substring throws.
                                String value = attrs[0].Trim().Substring(6);
                                Rectangle drawRect = new Rectangle((Int32)fromX, (Int32)y, (Int32)(toX - fromX), 13);
                                g.DrawString(value, font, Brushes.Blue, drawRect);

                                value = attrs[3].Trim();
                                drawRect = new Rectangle((Int32)fromX, (Int32)y + 10, (Int32)(toX - fromX), 13);
                                g.DrawString(value, font, Brushes.Blue, drawRect);
                            }
                        }
                        else
                        {
                            Rectangle drawRect = new Rectangle((Int32)fromX, 0, (Int32)(toX - fromX), 13);
                            g.DrawString("NONE", font, Brushes.Gray, drawRect);
                        }
                    }
                }
            }
            // The font is created on each call and disposed of once drawing is done.
            font.Dispose();
        }
    }
}
