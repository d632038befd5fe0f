/*
 * Draws MicData samples as a heatmap: each sample fills a column 3 seconds wide, split into one
 * band per value and coloured by HeatmapUtility. CreateDataList does nothing here, so dataList
 * keeps what it holds. Draw reads from one minute before begin, so columns that start before the
 * visible range still appear.
 */
using System;
using System.Drawing;
using BluetoothMicrophone;

namespace BioTagger
{
    class MicDataLoader : AsyncDataLoader
    {

        #region public properties

        #endregion

        #region constructor
        public MicDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.MIC, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            // 先頭データと表示情報を重ねるので、表示時間より時間を長く取ってデータを参照

            DeviceData[] lst = GetData(begin.AddMinutes(-1), end);

            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    HeatmapUtility heatmapRng = new HeatmapUtility(-25, 20);
                    HeatmapUtility heatmapDB = new HeatmapUtility(0, 100);

                    Single width = bitmap.Width;
                    Single height = bitmap.Height;
                    Single fromX, toX, fromY, toY;

                    // データポイント
                    for (Int32 progress = 0; progress < lst.Length; progress++)
                    {
                        MicData item = (MicData)lst[progress];

                        fromX = width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end);
                        // Each column spans 3000 ms from the sample time, however far away the
                        // next sample is.
                        toX = width * DateTimeUtils.GetRateFromDateTime(item.dt.AddMilliseconds(3000), begin, end);

                        // Every value gets a row; index 12 uses the second colour map.
                        for (Int32 idx = 0; idx < item.values.Length; idx++)
                        {
                            Color color = idx != 12 ? heatmapRng.GetColor(item.values[idx]) : heatmapDB.GetColor(item.values[idx]);
                            // The bands share the height evenly by value count. With 12 values and
                            // a height of 240, each band is 20 px; with 13 values the same height
                            // gives about 18.5 px.
                            fromY = ((Single)idx / item.values.Length) * height;
                            toY = ((Single)(idx + 1) / item.values.Length) * height;
                            using (SolidBrush brush = new SolidBrush(color))
                            {
                                g.FillRectangle(brush, fromX, fromY, toX - fromX, toY - fromY);
                            }
                        }
                    }
                }
            }
        }
    }
}
