/*
 * Turns database rows into time-sorted three-axis samples and plots them on a bitmap as red, green
 * and blue lines. CreateDataList runs on the base class worker with the list locked and converts
 * each row's timestamp and acc_x, acc_y and acc_z columns. Draw reads the samples for a range
 * through GetData and scales them with CalcY to the range chosen by DrawOption.
 */
using System;

namespace BioTagger
{
    class AccDataLoader : AsyncDataLoader
    {
        #region public properties
        public String AccType { get; set; }
        public Int32 MeanWindowSize { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// These five options are the scales Draw understands. DrawOption itself starts empty,
        /// which Draw treats as 16.
        /// </summary>
        public AccDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.ACC, type, animalTag, loggerId, loggerTag, new String[] { "16G", "12G", "8G", "4G", "2G" }, duplicateAnimalTags)
        {
            this.AccType = "raw";
            this.MeanWindowSize = 0;
        }
        #endregion

        /// <summary>
        /// 取得済みデータの参照リストを作成する
        /// </summary>
        protected override void CreateDataList()
        {
            // Clearing first makes each load replace the previous range's samples instead of
            // adding to them.
            this.dataList.Clear();

            foreach (var row in this.mDataTable)
            {
                DateTime dt = DateTimeUtils.UtcStringToUtcDatetime((String)row["timestamp"]);
                // The columns are read as Double and narrowed to Single. A row whose column holds
                // another type or DBNull makes the cast throw.
                this.dataList.Add(new AccData(dt, (Single)(Double)row["acc_x"], (Single)(Double)row["acc_y"], (Single)(Double)row["acc_z"]));
            }
            // Sort uses DeviceData.CompareTo, so the list ends up ordered by timestamp, which the
            // nearest-sample search in GetData needs.
            this.dataList.Sort();
        }

        /// <summary>
        /// 値を +maxValue～-maxValue の 0～height のスケールで値を返す
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxValue"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private Single CalcY(Single value, Single maxValue, Single height)
        {
            // Maps +maxValue to 0 (the top), 0 to height/2 and -maxValue to height (the bottom).
            // With maxValue 4 and height 200, a value of 2 gives (1 - 0.5) * 200 / 2 = 50. Values
            // beyond the scale land outside the bitmap.
            return (((1 - (value / maxValue)) * height) / 2);
        }

        /// <summary>
        /// センサデータをGraphics構造体にビットマップ描画する
        /// </summary>
        public override void Draw(System.Drawing.Bitmap bitmap, DateTime begin, DateTime end)
        {
            DeviceData[] lst = this.GetData(begin, end);
            // Any option other than the four smaller ones, including the empty default and "16G",
            // keeps the 16 scale.
            Single maxValue = 16.0f;
            if (this.DrawOption == "12G")
            {
                maxValue = 12f;
            }
            else if (this.DrawOption == "8G")
            {
                maxValue = 8f;
            }
            else if (this.DrawOption == "4G")
            {
                maxValue = 4f;
            }
            else if (this.DrawOption == "2G")
            {
                maxValue = 2f;
            }

            // prepare DrawingContext
            lock (bitmap)
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {

                    Single width = bitmap.Width;
                    Single height = bitmap.Height;
                    Single fromX, toX, fromY, toY;

                    // 原点線
                    for (Int32 i = -12; i <= 12; i += 4)
                    {
                        // Gridlines are drawn at -12 to 12 in steps of 4 whatever the scale, so
                        // with 2G or 4G many of them fall outside the bitmap. The zero line is
                        // solid dark grey and the others are dashed.
                        fromY = CalcY(i, maxValue, height);
                        System.Drawing.Pen pen;
                        if (i == 0)
                        {
                            pen = new System.Drawing.Pen(System.Drawing.Color.DarkGray);
                        }
                        else
                        {
                            pen = new System.Drawing.Pen(System.Drawing.Color.LightGray);
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        }
                        g.DrawLine(pen, 0, fromY, width, fromY);
                        pen.Dispose();
                    }

                    // データポイント
                    for (Int32 i = 1; i < lst.Length; i++)
                    {
                        AccData preItem = (AccData)lst[i - 1];
                        AccData item = (AccData)lst[i];

                        // Neighbours two seconds or more apart are not joined, so a gap in the
                        // data shows as a break instead of a straight line across it.
                        if ((item.dt - preItem.dt).TotalSeconds >= 2.0)
                        {
                            continue;
                        }

                        // X is the sample's fraction of the begin-to-end span times the width.
                        // With a 60 s span and a width of 600, a sample 15 s after begin lands at
                        // 150.
                        fromX = (width * DateTimeUtils.GetRateFromDateTime(preItem.dt, begin, end));
                        toX = (width * DateTimeUtils.GetRateFromDateTime(item.dt, begin, end));

                        // X
                        fromY = CalcY(preItem.x, maxValue, height);
                        toY = CalcY(item.x, maxValue, height);
                        g.DrawLine(System.Drawing.Pens.Red, fromX, fromY, toX, toY);

                        // Y
                        fromY = CalcY(preItem.y, maxValue, height);
                        toY = CalcY(item.y, maxValue, height);
                        g.DrawLine(System.Drawing.Pens.Green, fromX, fromY, toX, toY);

                        // Z
                        fromY = CalcY(preItem.z, maxValue, height);
                        toY = CalcY(item.z, maxValue, height);
                        g.DrawLine(System.Drawing.Pens.Blue, fromX, fromY, toX, toY);
                    }
                }
            }
        }
    }
}
