/*
 * Draws a month calendar into the LayeredCanvas background bitmap and copies it to the foreground
 * for display. A 40-pixel header holds back and forward arrows and the year and month, and a row
 * of weekday names follows. Below is a 6×7 grid of days that begins on the Sunday on or before the
 * first of the month. Clicks change the shown month (mFirstDate) or the selected date, raise
 * MonthChanged or DateChanged, and redraw through UpdateCalendar. Two date sets mark cells in
 * strong and light yellow, and nothing is drawn until EndInit has created the bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace WindowsFormExtensions
{
    public class ExCalendar : LayeredCanvas
    {
        /// <summary>
        /// HEADER_HEIGHT also serves as the width of the square arrow zones at each end of the
        /// header.
        /// </summary>
        private const int HEADER_HEIGHT = 40;
        private const int ITEMS_OFFSET_X = 3;
        private const int ITEMS_WIDTH = 28;
        private const int ITEMS_HEIGHT = 20;

        /// <summary>
        /// Always the first day, at midnight, of the month on screen; grid dates are built from it,
        /// so they carry no time of day.
        /// </summary>
        private DateTime mFirstDate;
        private HashSet<DateTime> mCurrentCheckingDate;
        private HashSet<DateTime> mAllCheckingDate;

        /// <summary>
        /// Despite its name, this property gets and sets the selected date, and the setter moves
        /// the view to that date's month.
        /// </summary>
        public DateTime Today
        {
            get { return mSelectedDate; }
            set
            {
                mSelectedDate = value;
                mFirstDate = new DateTime(mSelectedDate.Year, mSelectedDate.Month, 1);
                UpdateCalendar();
                this.Invalidate();
            }
        }

        public HashSet<DateTime> CurrentCheckingDate
        {
            get { return mCurrentCheckingDate; }
            set { mCurrentCheckingDate = value; UpdateCalendar(); this.Invalidate(); }
        }

        public HashSet<DateTime> AllCheckingDate
        {
            get { return mAllCheckingDate; }
            set { mAllCheckingDate = value; UpdateCalendar(); this.Invalidate(); }
        }

        private DateTime mSelectedDate = DateTime.MaxValue;

        public ExCalendar() : base()
        {
            // The setter runs while both sets are still null. UpdateCalendar returns at once
            // because the bitmaps do not exist yet, and its drawing loop checks both sets for null
            // anyway.
            Today = DateTime.Now;
            mCurrentCheckingDate = new HashSet<DateTime>();
            mAllCheckingDate = new HashSet<DateTime>();
        }

        public event EventHandler DateChanged;
        public event EventHandler MonthChanged;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Y < HEADER_HEIGHT) // ヘッダエリア上でクリック
            {
                if (e.X < HEADER_HEIGHT) // 戻る
                {
                    mFirstDate = mFirstDate.AddMonths(-1);
                    MonthChanged?.Invoke(this, EventArgs.Empty);
                }
                else if (this.Width - HEADER_HEIGHT <= e.X) // 進む
                {
                    mFirstDate = mFirstDate.AddMonths(1);
                    MonthChanged?.Invoke(this, EventArgs.Empty);
                }
                else // 今日
                {
                    mSelectedDate = DateTime.Now;
                    // DateChanged fires before the displayed month is switched below, so handlers
                    // see the new date while mFirstDate still holds the old month.
                    DateChanged?.Invoke(this, EventArgs.Empty);

                    DateTime selectedMonth = new DateTime(mSelectedDate.Year, mSelectedDate.Month, 1);
                    if (selectedMonth != mFirstDate) 
                    {
                        mFirstDate = selectedMonth;
                        MonthChanged?.Invoke(this, EventArgs.Empty);
                    }
                }

                UpdateCalendar();
                this.Invalidate();
            }
            else if (e.Y >= HEADER_HEIGHT + ITEMS_HEIGHT && e.Y < HEADER_HEIGHT + 7 * ITEMS_HEIGHT && e.X < ITEMS_OFFSET_X + 7 * ITEMS_WIDTH) // 日付部分でクリック
            {
                // Cell index within the 6x7 grid; clicks right of or below the grid select nothing.
                // For a click at (60,90): row (90-60)/20=1, column (60-3)/28=2, index 9.
                int index = ((e.Y - HEADER_HEIGHT - ITEMS_HEIGHT) / ITEMS_HEIGHT) * 7 + ((e.X - ITEMS_OFFSET_X) / ITEMS_WIDTH);

                DateTime date = mFirstDate;
                // Stepping back by the weekday of the first reaches the grid's Sunday; if the
                // first is a Wednesday (3), index 9 gives -3 + 9 = 6, which is the 7th.
                date = date.AddDays(-(int)date.DayOfWeek + index);

                mSelectedDate = date;
                DateChanged?.Invoke(this, EventArgs.Empty);
                // Clicking a grey day from the previous or next month also moves the view to that
                // month.
                if (date.Month != mFirstDate.Month) {
                    mFirstDate = new DateTime(date.Year, date.Month, 1);
                    MonthChanged?.Invoke(this, EventArgs.Empty);
                }
                UpdateCalendar();
                this.Invalidate();
            }


        }


        public void UpdateCalendar()
        {
            if (mBackground == null) return;

            // This font is disposed after drawing; the weekday font is created and disposed once
            // per column.
            Font baseFont = new Font("Arial", 10.5f);

            DateTime calendarDate = mFirstDate;
            // DayOfWeek counts Sunday as 0, so a month starting on Sunday needs no step back.
            calendarDate = calendarDate.AddDays(-(int)calendarDate.DayOfWeek);

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;

            // The lock is held while drawing, so CopyBackgroundToForeground, which also locks this
            // bitmap, cannot copy a half-drawn frame.
            lock (mBackground)
            {
                using (Graphics g = Graphics.FromImage(mBackground))
                {
                    g.Clear(Color.White);
                    Brush blackBrush = Brushes.Black;


                    // <<
                    Rectangle rect = new Rectangle(0, 0, HEADER_HEIGHT, HEADER_HEIGHT);
                    g.DrawString("<<", baseFont, blackBrush, rect, stringFormat);

                    // >>
                    rect = new Rectangle(this.Width - HEADER_HEIGHT, 0, HEADER_HEIGHT, HEADER_HEIGHT);
                    g.DrawString(">>", baseFont, blackBrush, rect, stringFormat);

                    // yyyy.mm
                    rect = new Rectangle(0, 0, this.Width, HEADER_HEIGHT);
                    // The month is space-padded to two characters, so March shows as " 3", not
                    // "03".
                    g.DrawString(string.Format("{0,4}.{1,2}", mFirstDate.Year, mFirstDate.Month), baseFont, blackBrush, rect, stringFormat);

                    // dayofweek
                    for (int i = 0; i < 7; i++)
                    {
                        Brush brush = Brushes.Black;
                        rect = new Rectangle(i * ITEMS_WIDTH + ITEMS_OFFSET_X, HEADER_HEIGHT, ITEMS_WIDTH, ITEMS_HEIGHT);
                        using (Font dayFont = new Font("Arial", 8))
                        {
                            g.DrawString(new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }[i], dayFont, brush, rect, stringFormat);
                        }
                    }

                    // days
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            // Days outside the displayed month are drawn in grey.
                            Brush brush = calendarDate.Month == mFirstDate.Month ? Brushes.Black : Brushes.Gray;

                            Rectangle r = new Rectangle(j * ITEMS_WIDTH + ITEMS_OFFSET_X, HEADER_HEIGHT + (i + 1) * ITEMS_HEIGHT, ITEMS_WIDTH - 1, ITEMS_HEIGHT - 1);

                            // 現在選択されている日付
                            if (mCurrentCheckingDate != null && mCurrentCheckingDate.Contains(calendarDate))
                            {
                                g.FillRectangle(Brushes.Yellow, r);
                            }
                            else if (mAllCheckingDate != null && mAllCheckingDate.Contains(calendarDate))
                            {
                                using (SolidBrush lightBrush = new SolidBrush(ControlPaint.Light(Color.Yellow, 1.3f)))
                                {
                                    g.FillRectangle(lightBrush, r);
                                }
                            }

                            // 今日
                            if (calendarDate.Date == mSelectedDate.Date)
                            {
                                g.DrawRectangle(Pens.Red, r);
                            }

                            g.DrawString(string.Format("{0, 2}", calendarDate.Day), baseFont, brush, r, stringFormat);

                            calendarDate = calendarDate.AddDays(1);
                        }
                    }
                }
            }

            baseFont.Dispose();

            // Publishes the finished frame to the foreground bitmap; the callers' Invalidate then
            // shows it.
            CopyBackgroundToForeground();
        }

        



    }
}
