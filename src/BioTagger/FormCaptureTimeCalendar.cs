/*
 * Shows capture time as a grid of 7 hour rows by 60 minute columns around a movable centre hour,
 * beside a calendar, and lets the user pick a begin and end time by dragging on the grid, editing
 * the pickers or double-clicking a listed label; the choice goes to the parent FormMain through
 * ChangeCaptureTime. Setting Visible to true, or calling ChangeCaptureTime, reloads the date,
 * centre hour and pickers from the parent's CaptureBegin and CaptureEnd. DrawBackground paints
 * cells, capture-hour strips, labels of VisibleTag and hour numbers onto the panel's Background
 * layer. DrawSelectRange then copies that layer to Foreground and shades the picked range. Grid
 * cells are addressed as position n = row*60 + minute, and helpers convert between n, pixels and
 * times relative to mCenterHour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using WindowsFormExtensions;
using System.Diagnostics;

namespace BioTagger
{
	/// <summary>
	/// FormCaptureTimeCalendarクラスは連続撮影した映像を把握するためのフォームです.
    /// このクラスは.NET FrameworkのForm要素をラップしたものです.
	/// </summary>
    public class FormCaptureTimeCalendar:Form
    {
        /// <summary>
        /// Number of hour rows; with HOUR_COUNT_HALVE = 3 the rows show mCenterHour-3 through
        /// mCenterHour+3.
        /// </summary>
        private const int HOUR_COUNT          = 7;
        private const int HOUR_COUNT_HALVE    = HOUR_COUNT/2;
		/// <summary>
		/// Bounds for the centre hour: 3 and 20 keep all seven rows inside 0..23, e.g. centre 20
		/// shows 17..23. Every handler here that changes mCenterHour clamps to these bounds.
		/// </summary>
		private const int MIN_CENTER_HOUR     = 3;
		private const int MAX_CENTER_HOUR     = 20;

        /// <summary>
        /// Supplies capture times, label data, locale and user config, and receives the chosen
        /// range.
        /// </summary>
        private readonly FormMain mmParentForm;

        /// <summary>
        /// Drag over grid positions: started on mouse down, updated on move and up, finished on up
        /// or leave.
        /// </summary>
        private readonly MouseUtils.DragStatus<int> mmDragStat = new MouseUtils.DragStatus<int>();
        /// <summary>
        /// Timestamps added with curr true, shown as a 10-pixel yellow strip in matching grid rows.
        /// </summary>
        private readonly HashSet<DateTime> mmCurrentList = new HashSet<DateTime>();
        /// <summary>
        /// Timestamps added with curr false, shown as a lighter 5-pixel strip.
        /// </summary>
        private readonly HashSet<DateTime> mmAllList = new HashSet<DateTime>();
        /// <summary>
        /// Labels are drawn and listed only when their AnimalTag equals this value.
        /// </summary>
        public string VisibleTag = "";
        
        /// <summary>
        /// Hour shown in the middle row (row 3) of the grid.
        /// </summary>
        public int mCenterHour;

        private System.ComponentModel.IContainer components;
        private DateTimePicker DateTimePickerBegin;
        private DateTimePicker DateTimePickerEnd;
        private Label LabelPickerBegin;
        private Label LabelPickerEnd;
        private Button ButtonOK;
        private LayeredCanvas PanelTimeSelector;
        private Button ButtonHourMinus;
        private Button ButtonHourPlus;
        private Label LabelDragDateTime;
        private ListBox ListBoxLabels;
        private ExCalendar exCalendar1;

		/// <summary>
		/// FormCaptureTimeCalendarクラスの新しいインスタンスを初期化します.
		/// </summary>
        public FormCaptureTimeCalendar( FormMain formMain )
        {
            InitializeComponent();

            // Wheel events are taken on the form as a whole and shift the centre hour.
            this.MouseWheel += new MouseEventHandler( this.FormCaptureTimeCalendar_MouseWheel );

            this.mmParentForm = formMain;

            formMain.LocaleAdapter.Adapt( this );
        }

        /// <summary>
        /// カレンダーハイライトをクリアします.
        /// </summary>
        public void ClearCalendarHighlighting()
        {
			// The calendar's sets are null as set by the designer, so they are created here before
			// being cleared.
			this.mmCurrentList.Clear();
			this.mmAllList.Clear();

			if ( this.exCalendar1.CurrentCheckingDate == null )
			{ 
				this.exCalendar1.CurrentCheckingDate = new HashSet<DateTime>();
			}

			this.exCalendar1.CurrentCheckingDate.Clear();

			if ( this.exCalendar1.AllCheckingDate == null )
			{ 
				this.exCalendar1.AllCheckingDate = new HashSet<DateTime>();
			}

			this.exCalendar1.AllCheckingDate.Clear();
        }

        /// <summary>
        /// カレンダーハイライトを更新します.
        /// </summary>
        public void UpdateCalendarHighlighting( DateTime date_hour_timestamp, bool curr)
        {
			 // The calendar's sets may still be null if ClearCalendarHighlighting was never
			 // called.
			 if ( this.exCalendar1.CurrentCheckingDate == null )
			{ 
				this.exCalendar1.CurrentCheckingDate = new HashSet<DateTime>();
			}

			if ( this.exCalendar1.AllCheckingDate == null )
			{ 
				this.exCalendar1.AllCheckingDate = new HashSet<DateTime>();
			}

            // The full timestamp goes to the form's set for the grid. The date alone goes to the
            // calendar's set for day marking, and repeats collapse in the HashSet.
            if(curr)
            {
                this.mmCurrentList.Add( date_hour_timestamp );
                this.exCalendar1.CurrentCheckingDate.Add( new DateTime( date_hour_timestamp.Year, date_hour_timestamp.Month, date_hour_timestamp.Day ) );
            }
            else
            {
                this.mmAllList.Add( date_hour_timestamp );
                this.exCalendar1.AllCheckingDate.Add( new DateTime( date_hour_timestamp.Year, date_hour_timestamp.Month, date_hour_timestamp.Day ) );
            }
        }

		/// <summary>
		/// ビューを更新します.
		/// </summary>
		public void ChangeCaptureTime( DateTime begin, DateTime end)
		{
			// The arguments are not read; the view is reloaded from the parent's CaptureBegin and
			// CaptureEnd.
			this.InitializeCaptureTime();
		}

        /// <summary>
        /// 各ビューを更新します.
        /// </summary>
        public void UpdateLabels()
        {
            // Drawing is skipped while the centre hour is outside MIN_CENTER_HOUR..MAX_CENTER_HOUR,
            // because the grid would need hours outside 0..23.
            if (MIN_CENTER_HOUR <= this.mCenterHour && mCenterHour <= MAX_CENTER_HOUR)
            {
                this.DrawBackground();
                this.DrawSelectRange();
            }

			// The calendar is refreshed even when grid drawing is skipped.
			this.exCalendar1.UpdateCalendar();
			this.exCalendar1.Invalidate();
        }

        /// <summary>
        /// フォームの描画処理を行います.
        /// </summary>
        private void FormCaptureTimeCalendar_Paint(object sender, PaintEventArgs e)
        {
            // Repaints the panel from its current layers without redrawing them.
            this.PanelTimeSelector.Draw();
        }

        /// <summary>
        /// フォーム終了処理を行います.
        /// </summary>
        private void FormCaptureTimeCalendar_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled in every case so the same instance can be shown again. Outside
            // EasyMode the form is hidden; in EasyMode it stays visible.
            if ( !this.mmParentForm.UserConfig.EasyMode )
            {
                this.Visible = false;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// マウスホィールの回転処理を行います.
        /// </summary>
        private void FormCaptureTimeCalendar_MouseWheel(object sender, MouseEventArgs e)
        {
            // Delta is 120 per notch, so one notch forward moves the centre one hour earlier, e.g.
            // 10 to 9. Several notches in one event move several hours before the clamp.
            this.mCenterHour -= e.Delta/120;
            if (this.mCenterHour < MIN_CENTER_HOUR)
            {
                this.mCenterHour = MIN_CENTER_HOUR;
            }
            else if ( MAX_CENTER_HOUR < this.mCenterHour )
            {
                this.mCenterHour = MAX_CENTER_HOUR;
            }

            // The buttons are disabled at the bounds; this pair of lines follows every centre-hour
            // change.
            this.ButtonHourMinus.Enabled = !(this.mCenterHour == MIN_CENTER_HOUR);
            this.ButtonHourPlus.Enabled  = !(this.mCenterHour == MAX_CENTER_HOUR);

            this.UpdateLabels();
        }

        /// <summary>
        /// OKボタン押下時の処理を行います.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            this.SendCaptureTime();
        }

        /// <summary>
        /// カレンダーの日付変更時の処理を行います.
        /// </summary>
        private void exCalendar1_DateChanged(object sender, EventArgs e)
        {
			DateTime date      = this.exCalendar1.Today;
			DateTime prev_date = this.exCalendar1.Today;

			DateTime begin     = this.DateTimePickerBegin.Value;
			DateTime end       = this.DateTimePickerEnd.Value;

			this.DateTimePickerBegin.Value = new DateTime(date.Year, date.Month, date.Day, begin.Hour, begin.Minute, begin.Second);
			this.DateTimePickerEnd.Value = new DateTime(prev_date.Year, prev_date.Month, prev_date.Day, end.Hour, end.Minute, end.Second);

			this.UpdateLabels();
        }

        /// <summary>
        /// カレンダーの月送り処理を行います.
        /// </summary>
        private void exCalendar1_MonthChanged(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// カレンダーの日付変更時の処理を行います.
		/// </summary>
        private void MonthCalendarCaptureDate_DateChanged(object sender, DateRangeEventArgs e)
        {
        }

        /// <summary>
        /// 日付ピッカーの変更処理を行います.
        /// </summary>
        private void DateTimePickerBegin_ValueChanged(object sender, EventArgs e)
        {
            this.DrawSelectRange();
        }

        /// <summary>
        /// 日付ピッカーの変更処理を行います.
        /// </summary>
        private void DateTimePickerEnd_ValueChanged(object sender, EventArgs e)
        {
            this.DrawSelectRange();
        }

        /// <summary>
        /// 時間ダウンボタン押下時の処理を行います.
        /// </summary>
        private void ButtonHourMinus_Click(object sender, EventArgs e)
        {
            // Moves the view one hour earlier; the button shows an up arrow.
            this.mCenterHour--;
            if (this.mCenterHour < MIN_CENTER_HOUR)
            {
                this.mCenterHour = MIN_CENTER_HOUR;
            }
            
            this.ButtonHourMinus.Enabled = !(this.mCenterHour == MIN_CENTER_HOUR);
            this.ButtonHourPlus.Enabled = !(this.mCenterHour == MAX_CENTER_HOUR);

            this.UpdateLabels();
        }

        /// <summary>
        /// 時間アップボタン押下時の処理を行います.
        /// </summary>
        private void ButtonHourPlus_Click(object sender, EventArgs e)
        {
            // Moves the view one hour later; the button shows a down arrow.
            this.mCenterHour++;
            if ( MAX_CENTER_HOUR < this.mCenterHour )
            {
                this.mCenterHour = MAX_CENTER_HOUR;
            }
            
            this.ButtonHourMinus.Enabled = !(this.mCenterHour == MIN_CENTER_HOUR);
            this.ButtonHourPlus.Enabled = !(this.mCenterHour == MAX_CENTER_HOUR);

            this.UpdateLabels();
        }
        
        /// <summary>
        /// ドラッグパネルのマウス押下時の処理を行います.
        /// </summary>
        private void PanelTimeSelector_MouseDown(object sender, MouseEventArgs e)
        {
            // The strict comparisons ignore points on the left and top edge pixels as well as
            // points outside the panel, such as those from a drag that continues past the edge.
            if (0 < e.X && e.X < this.PanelTimeSelector.Width && 0 < e.Y && e.Y < this.PanelTimeSelector.Height)
            {
                int w   = this.PanelTimeSelector.Width;
                int h   = this.PanelTimeSelector.Height;
                // The minute column. On the 480-pixel panel each column is 8 pixels, so e.X = 100
                // gives column 12.
                int minute = (int) ( e.X / ( w/(float)60 ) );
                // Row times 60 plus column gives the position. For example, e.Y = 100 on a
                // 220-pixel panel is row 3 (rows are about 31.4 pixels), so with column 12, n =
                // 192.
                int n   = (int) ( e.Y / ( h/(float)HOUR_COUNT ) )*60 + minute;

                // The drag starts at n, and UpdateDateTimePickers then writes both pickers from
                // the drag's Begin and End.
                this.mmDragStat.Start( n );

                this.UpdateDateTimePickers();
            }
        }

        /// <summary>
        /// ドラッグパネルのマウス移動時の処理を行います.
        /// </summary>
        private void PanelTimeSelector_MouseMove(object sender, MouseEventArgs e)
        {
            if (0 < e.X && e.X < this.PanelTimeSelector.Width && 0 < e.Y && e.Y < this.PanelTimeSelector.Height)
            {
                int w   = this.PanelTimeSelector.Width;
                int h   = this.PanelTimeSelector.Height;
                int minute = (int) ( e.X / ( w/(float)60 ) );
                int n   = (int) ( e.Y / ( h/(float)HOUR_COUNT ) )*60 + minute;

                // Pickers follow the pointer only while a drag is on, but the hover time label
                // updates on every move.
                if (this.mmDragStat.On)
                {
                    this.mmDragStat.Update( n );

                    this.UpdateDateTimePickers();
                }

                // For example, n = 192 with centre 10 is row 3, minute 12, shown as 10:12.
                DateTime dt = this.GetDateTimeFromPos( n );
                this.LabelDragDateTime.Text = dt.ToString("HH:mm");
            }
        }

        /// <summary>
        /// ドラッグパネルのマウス上げ時の処理を行います.
        /// </summary>
        private void PanelTimeSelector_MouseUp(object sender, MouseEventArgs e)
        {
            if (0 < e.X && e.X < this.PanelTimeSelector.Width && 0 < e.Y && e.Y < this.PanelTimeSelector.Height)
            {
                int w   = this.PanelTimeSelector.Width;
                int h   = this.PanelTimeSelector.Height;
                int minute = (int) ( e.X / ( w/(float)60 ) );
                int n   = (int) ( e.Y / ( h/(float)HOUR_COUNT ) )*60 + minute;

                // The release position is applied before Finish, so it counts as the drag's last
                // point.
                this.mmDragStat.Update( n );

                this.UpdateDateTimePickers();
					
                this.mmDragStat.Finish();
            }
        }
        
        /// <summary>
        /// ドラッグパネルからマウスが離れた時の処理を行います.
        /// </summary>
        private void PanelTimeSelector_MouseLeave(object sender, EventArgs e)
        {
            // Ends any drag when the pointer leaves the panel; the pickers keep their last values.
            this.mmDragStat.Finish();
        }

        /// <summary>
        /// キャプチャタイムカレンダーを初期化します.
        /// </summary>
        private void InitializeCaptureTime()
        {
            // The calendar date and the centre hour both come from the parent's CaptureBegin, and
            // the hour is clamped to 3..20.
            this.exCalendar1.Today = this.mmParentForm.CaptureBegin.Date;

            this.mCenterHour = this.mmParentForm.CaptureBegin.Hour;
			if (this.mCenterHour < MIN_CENTER_HOUR)
			{
				this.mCenterHour = MIN_CENTER_HOUR;
			}
			else if ( MAX_CENTER_HOUR < this.mCenterHour )
			{
				this.mCenterHour = MAX_CENTER_HOUR;
			}
            
            this.ButtonHourMinus.Enabled = !(this.mCenterHour == MIN_CENTER_HOUR);
            this.ButtonHourPlus.Enabled = !(this.mCenterHour == MAX_CENTER_HOUR);

            // A changed picker value raises ValueChanged and so DrawSelectRange. UpdateLabels then
            // redraws background and selection for the new centre hour.
            this.DateTimePickerBegin.Value = this.mmParentForm.CaptureBegin;
            this.DateTimePickerEnd.Value = this.mmParentForm.CaptureEnd;

            this.UpdateLabels();
            this.UpdateDurationLabels();
        }

        /// <summary>
        /// キャプチャタイムを送信します.
        /// </summary>
        private void SendCaptureTime()
        {
			// Only the time of day is taken from the pickers; the date comes from the calendar.
			DateTime date   = this.exCalendar1.Today;
			DateTime begin  = this.DateTimePickerBegin.Value;
			DateTime end    = this.DateTimePickerEnd.Value;

            DateTime begin2 = new DateTime(date.Year, date.Month, date.Day, begin.Hour, begin.Minute, begin.Second);
            DateTime end2   = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);

            // The earlier time is passed first, so a drag from 10:40 back to 10:15 is sent as
            // 10:15..10:40. Equal times take the else branch and pass the same value twice.
            if ( begin2 < end2 )
            {
                this.mmParentForm.ChangeCaptureTime( begin2, end2 );
            }
            else
            {
                this.mmParentForm.ChangeCaptureTime( end2, begin2 );
            }
        }

        /// <summary>
        /// 日付ピッカーを更新します.
        /// </summary>
        private void UpdateDateTimePickers( )
        {
			DateTime begin     = this.DateTimePickerBegin.Value;
			DateTime end       = this.DateTimePickerEnd.Value;
			// Drag positions become times on 2000-01-01, which is the pickers' MinDate; only hour
			// and minute are used below.
			DateTime new_begin = this.GetDateTimeFromPos( this.mmDragStat.Begin );
			DateTime new_end   = this.GetDateTimeFromPos( this.mmDragStat.End );

            // Seconds are carried over from the current pickers, because grid positions resolve
            // only to the minute.
            new_begin =new_begin.AddSeconds(begin.Second);
            new_end = new_end.AddSeconds(end.Second);

			// When either time differs, both pickers are rewritten on the calendar's date and the
			// selection is redrawn.
			if ( new_begin != begin || new_end != end )
			{
				DateTime date = this.exCalendar1.Today;

				this.DateTimePickerBegin.Value = new DateTime(date.Year, date.Month, date.Day, new_begin.Hour, new_begin.Minute, new_begin.Second);
				this.DateTimePickerEnd.Value = new DateTime(date.Year, date.Month, date.Day, new_end.Hour, new_end.Minute, new_end.Second);
				
				this.DrawSelectRange();
			}

            // The label list is refreshed on every call, even without a picker change.
            this.UpdateDurationLabels();
        }

        /// <summary>
        /// 背景描画処理を行います.
        /// </summary>
        private void DrawBackground()
        {
            // On the 480x220 panel a cell is 8 by about 31.4 pixels.
            float panel_w  = this.PanelTimeSelector.Width;
			float panel_h  = this.PanelTimeSelector.Height;
            float block_w  = panel_w / 60f;
			float block_h  = panel_h / (float)HOUR_COUNT;
            DateTime today = this.exCalendar1.Today;

            // The Background layer is locked while drawn into; the label and hour-number passes
            // below take the same lock.
            lock(this.PanelTimeSelector.Background)
            using (Graphics g = Graphics.FromImage(this.PanelTimeSelector.Background))
            {
                g.Clear(Color.LightGray);

                for (int i = 0; i < 60; i++)
                {
                    float x = i * block_w;

                    for (int j = 0; j < HOUR_COUNT; j++ )
                    {
                        float y  = j*block_h;
                        // One pixel is left off the right and bottom of each cell so the LightGray
                        // clear shows as grid lines.
                        Rectangle rect1 = new Rectangle( (int)x, (int)y, (int)block_w-1, (int)block_h-1 );
                        
                        // Columns 10, 20, 30, 40 and 50 are tinted Beige to mark ten-minute steps.
                        Brush b = (i > 0 && i % 10 == 0) ? Brushes.Beige : Brushes.White;
                        g.FillRectangle( b, rect1 );

						// Row j shows hour mCenterHour + j - 3; the 3..20 range of the centre hour
						// keeps this within 0..23.
						DateTime dt = new DateTime(today.Year, today.Month, today.Day, this.mCenterHour + (j - HOUR_COUNT_HALVE), i, 0);
						// The lookup key is the hour with minutes and seconds set to zero, so a
						// stored timestamp matches only in that form. The strip fills the bottom
						// 10 pixels of the cell.
						if ( this.mmCurrentList.Contains(new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0)) )
                        {
                            rect1 = new Rectangle( (int)x,
								                   (int)( y + block_h ) - 10,
								                   (int)block_w - 1,
								                   10 );
                            g.FillRectangle( Brushes.Yellow, rect1 );
                        }
					
						// The lighter strip covers the bottom 5 pixels and is drawn over the
						// yellow one, so both can show in the same cell.
						if ( this.mmAllList.Contains( new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0) ) )
                        {
                            rect1 = new Rectangle( (int)x,
								                   (int)( y + block_h ) - 5,
								                   (int)block_w - 1,
								                   5 );
                            using ( SolidBrush lightBrush = new SolidBrush( ControlPaint.Light(Color.Yellow, 1.3f) ) )
                            {
                                g.FillRectangle( lightBrush, rect1 );
                            }
                        }
                    }
                }
            }

            // Labels go on after the cells and before the hour numbers, so the numbers stay on
            // top.
            this.DrawLabels();

            lock ( this.PanelTimeSelector.Background )
            using (Graphics g = Graphics.FromImage(this.PanelTimeSelector.Background))
            {
				Font font = new Font("Arial", 12, FontStyle.Bold);
                for (int i = 0; i < HOUR_COUNT; i++)
                {
                    float y = i*block_h;
					// Each hour number sits at the lower left of its row, starting 3 pixels left
					// of the panel edge.
					Rectangle rect = new Rectangle(-3,
												   (int)( y + block_h ) - 18,
												   40,
												   20 );
					// {0:00} pads to two digits, e.g. 7 becomes 07.
					g.DrawString( string.Format("{0:00}", this.mCenterHour + ( i - HOUR_COUNT_HALVE )), font, Brushes.Gray, rect );
                }
            }
        }

        /// <summary>
        /// GPSパス一覧情報を更新します.
        /// </summary>
        /// <param name="viewBegin">表示開始時間</param>
        /// <param name="viewEnd">表示終了時間</param>
        private void CreateGpsPathList( DateTime viewBegin, DateTime viewEnd )
        {
        }

        /// <summary>
        /// GPSパス一覧情報を更新します.
        /// </summary>
        /// <param name="begin">ラベル開始時間</param>
        /// <param name="end">ラベル終了時間</param>
        /// <param name="color">描画色</param>
        private void UpdateGpsPathList( DateTime begin, DateTime end, Color color )
        {
        }

        /// <summary>
        /// ラベル描画処理を行います.
        /// </summary>
        private void DrawLabels()
        {
            ADLDataContainer adlData = this.mmParentForm.ADLDataContainer;

            DateTime today           = this.exCalendar1.Today;
            // The window runs from centre-3:00 to centre+4:00, the end of the last row; e.g.
            // centre 10 gives 07:00..14:00.
            DateTime begin           = new DateTime(today.Year, today.Month, today.Day, this.mCenterHour, 0, 0);
            DateTime end             = new DateTime(today.Year, today.Month, today.Day, this.mCenterHour, 0, 0);
            begin                    = begin.AddHours( -HOUR_COUNT_HALVE );
            end                      = end.AddHours( HOUR_COUNT_HALVE+1 );
            // Label height is the row height minus 10, about 21 pixels on a 220-pixel panel.
            int h = (int)(this.PanelTimeSelector.Height/(float)HOUR_COUNT) -10;

            this.CreateGpsPathList(begin, end);

            lock (this.PanelTimeSelector.Background)
            using (Graphics g = Graphics.FromImage(this.PanelTimeSelector.Background))
            foreach (ADLLabel label in adlData.LabelList )
            {
                // Nothing is drawn while VisibleTag is empty; otherwise only labels of that tag
                // are drawn.
                if ( String.IsNullOrEmpty(this.VisibleTag) || !label.AnimalTag.Equals(this.VisibleTag) )
                {
                    continue;
                }

                    DateTime labelBegin = label.Begin;
                    DateTime labelEnd = label.End;
                    // Labels entirely outside the window are skipped; one that only touches an
                    // edge of the window is kept.
                    if(labelEnd < begin || end < labelBegin)continue;

                    Color color = label.GetColor();

                    this.UpdateGpsPathList(labelBegin, labelEnd, color);


                    // Points mark the top of the label's hour row. The 5-pixel shift and the
                    // height of row minus 10 leave a margin above and below.
                    Point p1 = this.GetPointFromDateTime( labelBegin );
                    Point p2 = this.GetPointFromDateTime( labelEnd );
                    p1.Y    += 5;
                    p2.Y    += 5;

                    // Within one hour a single box spans begin to end, e.g. 10:15 to 10:45 is x
                    // 120 to 360 on a 480-pixel panel.
                    if ( labelBegin.Hour == labelEnd.Hour )
                    {
                        Size size = new Size(p2.X - p1.X, h);
                        Rectangle rect = new Rectangle(p1, size);
                        this.DrawLabel(g, rect, color, label.Activity, label.AnimalTag);
                    }
                    else
                    {
                        {
                            Size size = new Size(PanelTimeSelector.Width - p1.X, h);
                            Rectangle rect = new Rectangle(p1, size);
                            this.DrawLabel(g, rect, color, label.Activity, label.AnimalTag);
                        }
                        {
                            Size size = new Size(p2.X, h);
                            Rectangle rect = new Rectangle( new Point(0, p2.Y), size);
                            this.DrawLabel(g, rect, color,string.Empty,string.Empty);
                        }
                    }
            }
        }

        /// <summary>
        /// ラベルタイプの変換処理を行います.
        /// </summary>
        /// <param name="labelType">ラベルタイプ</param>
        /// <returns>ラベルタイプの文字列</returns>
        private string ConvLabelType(string labelType)
        {
            // Splits at the first '-' only, so "a-b-c" gives "a" and "b-c". Each part is localized
            // in the "label" category and returned as target@action.
            string[] labelTypeItems = labelType.Split(new char[] { '-' }, 2);

            if (labelTypeItems.Length == 1)
            {
                return this.mmParentForm.LocaleAdapter.Convert("label", labelTypeItems[0]);
            }
            else
            {
                string action = this.mmParentForm.LocaleAdapter.Convert("label", labelTypeItems[0]);
                string target = this.mmParentForm.LocaleAdapter.Convert("label", labelTypeItems[1]);
                return string.Format("{0}@{1}", target, action);
            }
        }

        /// <summary>
        /// ラベルの描画処理を行います.
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="rect">矩形領域</param>
        /// <param name="color">色情報</param>
        /// <param name="labelType">ラベルタイプ</param>
        /// <param name="labelTarget">ラベル対象</param>
        private void DrawLabel( Graphics g, Rectangle rect, Color color, string labelType, string labelTarget)
        {
            Font font = new Font( "Arial", 8, FontStyle.Bold );
		    // The gradient runs vertically from white at the top to the label colour 5 pixels
		    // below the bottom.
		    LinearGradientBrush br = new LinearGradientBrush( new Point(0, rect.Top), new Point(0, rect.Bottom+5), Color.White, color );
		    g.FillRectangle( br,    rect );
            using ( Pen pen = new Pen(color) )
            {
                g.DrawRectangle( pen, rect );
            }
            br.Dispose();

            // Text is drawn only in boxes wider than 4 pixels, and an empty string skips its line,
            // as for the second piece of a split label.
            if (rect.Width > 4)
            {
                if (labelType != string.Empty)
                {
                    Rectangle rect1 = new Rectangle(rect.Left + 1, rect.Top - 2, rect.Width - 2, 15);
                    g.DrawString(labelType, font, Brushes.Black, rect1 );
                }

                if (labelTarget != string.Empty)
                {
                    Rectangle rect2 = new Rectangle(rect.Left + 1, rect.Top + 7, rect.Width - 2, 15);
                    g.DrawString(labelTarget, font, Brushes.Black, rect2);
                }
            }
            font.Dispose();
        }

        /// <summary>
        /// 選択範囲のグラフィック描画処理を行います.
        /// </summary>
        private void DrawSelectRange()
        {
            // Starting from a copy of the background discards the previous shading before the new
            // range is drawn.
            this.PanelTimeSelector.CopyBackgroundToForeground();

            lock (this.PanelTimeSelector.Foreground)
            {
                using (Graphics g = Graphics.FromImage(this.PanelTimeSelector.Foreground))
                {
                    // A cell is shaded when its position lies in begin..end inclusive. An end
                    // before the begin therefore shades nothing, and positions outside 0..419 miss
                    // the grid.
                    int minute = this.GetPosFromDateTime(this.DateTimePickerBegin.Value);
                    int minute2 = this.GetPosFromDateTime(this.DateTimePickerEnd.Value);
                    float panel_w  = this.PanelTimeSelector.Width;
		            float panel_h  = this.PanelTimeSelector.Height;
                    float block_w  = panel_w/60;
                    float block_h  = panel_h/(float)HOUR_COUNT;

                    for (int i = 0; i < 60; i++)
                    {
                        float x = i * block_w;
                        for (int j = 0; j < HOUR_COUNT; j++ )
                        {
                            int n1 = j*60 + i;
                            if ( minute <= n1 && n1 <= minute2 )
                            {
                                float y  = j*block_h;
                                Rectangle rect1 = new Rectangle( (int)x, (int)y, (int)block_w-1, (int)block_h-1 );
                                // Alpha 48 lets cells and labels show through the blue.
                                using ( SolidBrush selectionBrush = new SolidBrush( Color.FromArgb(48, 0, 0x33, 0xff)) )
                                {
                                    g.FillRectangle( selectionBrush, rect1 );
                                }
                            }
                        }
                    }
                }

                this.PanelTimeSelector.Draw();
            }
        }

        /// <summary>
        /// 時間から位置を取得する処理を行います.
        /// </summary>
        /// <param name="dt">時間情報</param>
        /// <returns>位置情報</returns>
        private int GetPosFromDateTime(DateTime dt)
        {
            // The row is the offset from the centre, e.g. 08:30 with centre 10 is row 1 and
            // position 90. Each day the picker's date lies before the calendar's day subtracts
            // 1440, moving the position before the grid.
            int hour   = dt.Hour - this.mCenterHour + HOUR_COUNT_HALVE;
            int minute = dt.Minute;

			return hour*60 + minute - 24*60*( this.exCalendar1.Today - dt.Date).Days;
        }

        /// <summary>
        /// 時間から座標を取得する処理を行います.
        /// </summary>
        /// <param name="dt">時間情報</param>
        /// <returns>位置情報</returns>
        private Point GetPointFromDateTime(DateTime dt)
        {
            float h = this.PanelTimeSelector.Height/(float)HOUR_COUNT;
            // x is the fraction of the hour, seconds included, times the panel width; e.g.
            // 10:30:00 gives 1800/3600*480 = 240. y is the top of the hour's row, e.g. row 3 is
            // 94.
            int h_minute = (int)( ( dt.Minute*60 + dt.Second ) / (3600f)  * this.PanelTimeSelector.Width );
            int count = (int)( ( dt.Hour - this.mCenterHour + HOUR_COUNT_HALVE ) * h );
            return new Point( h_minute, count );
        }

        /// <summary>
        /// 位置から時間を取得する処理を行います.
        /// </summary>
        /// <param name="pos">位置情報</param>
        /// <returns>時間情報</returns>
        private DateTime GetDateTimeFromPos(int pos)
        {
            // Inverts the grid position, e.g. n = 75 with centre 10 is row 1, minute 15, 08:15.
            // The date is fixed at 2000-01-01, so callers use only hour and minute.
            int minute = pos % 60;
            int hour = pos / 60;
            
            int h = this.mCenterHour + (hour - HOUR_COUNT_HALVE);
            int m = minute;

            return new DateTime(2000, 1, 1, h, m, 0);
        }

		/// <summary>
		/// HH:MM:SS形式の時間から時間情報を取得します.
		/// </summary>
		/// <param name="s">時間文字列(HH:MM:SS)</param>
		/// <returns>時間情報(※年月日はカレンダーの選択日と同じ)</returns>
		private DateTime getDateTimeFromHHMMSS(string s)
		{
			// Expects at least three ':'-separated integers; int.Parse throws on text that is not
			// a number.
			string[] elem = s.Split(':');
			int h = int.Parse(elem[0]);
			int m = int.Parse(elem[1]);
			int ss = int.Parse(elem[2]);
			DateTime today = this.exCalendar1.Today;
			return new DateTime(today.Year, today.Month, today.Day, h, m, ss);
		}

        /// <summary>
        /// ラベル時間情報の更新します.
        /// </summary>
        public void UpdateDurationLabels()
        {
            // Lists labels of VisibleTag that overlap the pickers' range, in the
            // "HH:mm:ss-HH:mm:ss Activity" form that the double-click handler parses back. Unlike
            // DrawLabels, an empty VisibleTag is compared like any other tag.
            DateTime begin = this.DateTimePickerBegin.Value;
            DateTime end = this.DateTimePickerEnd.Value;
            this.ListBoxLabels.Items.Clear();
            foreach (ADLLabel label in this.mmParentForm.ADLDataContainer.LabelList )
            {
                if (label.AnimalTag.Equals(this.VisibleTag))
                {
                    DateTime labelBegin = label.Begin;
                    DateTime labelEnd = label.End;
                    if (labelEnd < begin || end < labelBegin) continue;
                    string text = string.Format("{0}-{1} {2}", 
                        labelBegin.ToString("HH:mm:ss"), 
                        labelEnd.ToString("HH:mm:ss"), label.Activity);

                    this.ListBoxLabels.Items.Add(text);
                }
            }
        }

        /// <summary>
		/// 使用されているリソースをすべてクリーンアップします.
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && (components != null) )
			{
				this.components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Hides Form.Visible, so it applies only through references typed as this class. Setting
		/// it true places the form 10 pixels right of the parent's right edge and 10 below its top,
		/// then reloads the view from the parent.
		/// </summary>
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;

				if ( value )
				{
					int x = this.mmParentForm.Location.X;
					int y = this.mmParentForm.Location.Y;
					x += this.mmParentForm.Size.Width+10;
					y += 10;

					this.Location = new Point(x, y);
					this.InitializeCaptureTime();
					this.Show();
				}
				else
				{
					this.Hide();
				}
			}            
		}

        private void ListBoxLabels_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Writes the selected entry to the console.
            Console.WriteLine(this.ListBoxLabels.Text);
            if (this.ListBoxLabels.Text != string.Empty)
            {
                // The first space-separated token is the time range, split at '-'. For example,
                // "10:15:00-10:45:30 eat" gives 10:15:00 and 10:45:30, both on the calendar's
                // date.
                string[] elem = this.ListBoxLabels.Text.Split(' ')[0].Split('-');
                DateTime begin = this.getDateTimeFromHHMMSS(elem[0]);
                DateTime end = this.getDateTimeFromHHMMSS(elem[1]);
                // The range is widened by 2 seconds on each side before it is sent, e.g. 10:14:58
                // to 10:45:32.
                begin = begin.AddSeconds(-2);
                end = end.AddSeconds(2);
                this.DateTimePickerBegin.Value = begin;
                this.DateTimePickerEnd.Value = end;
                this.SendCaptureTime();
            }
        }

		/// <summary>
		/// デザイナ サポートに必要なメソッドです.
		/// </summary>
		private void InitializeComponent()
		{
			this.DateTimePickerBegin = new DateTimePicker();
			this.DateTimePickerEnd = new DateTimePicker();
			this.LabelPickerBegin = new Label();
			this.LabelPickerEnd = new Label();
			this.ButtonOK = new Button();
			this.ButtonHourMinus = new Button();
			this.ButtonHourPlus = new Button();
			this.LabelDragDateTime = new Label();
			this.ListBoxLabels = new ListBox();
			this.exCalendar1 = new ExCalendar();
			this.PanelTimeSelector = new LayeredCanvas();
			((System.ComponentModel.ISupportInitialize)(this.exCalendar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PanelTimeSelector)).BeginInit();
			this.SuspendLayout();
			// 
			// DateTimePickerBegin
			// 
			this.DateTimePickerBegin.CustomFormat = "HH:mm:ss";
			this.DateTimePickerBegin.Format = DateTimePickerFormat.Custom;
			this.DateTimePickerBegin.Location = new Point(12, 256);
			this.DateTimePickerBegin.MinDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.DateTimePickerBegin.Name = "DateTimePickerBegin";
			this.DateTimePickerBegin.ShowUpDown = true;
			this.DateTimePickerBegin.Size = new Size(90, 20);
			this.DateTimePickerBegin.TabIndex = 2;
			this.DateTimePickerBegin.ValueChanged += new EventHandler(this.DateTimePickerBegin_ValueChanged);
			// 
			// DateTimePickerEnd
			// 
			this.DateTimePickerEnd.CustomFormat = "HH:mm:ss";
			this.DateTimePickerEnd.Format = DateTimePickerFormat.Custom;
			this.DateTimePickerEnd.Location = new Point(124, 256);
			this.DateTimePickerEnd.MinDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.DateTimePickerEnd.Name = "DateTimePickerEnd";
			this.DateTimePickerEnd.ShowUpDown = true;
			this.DateTimePickerEnd.Size = new Size(90, 20);
			this.DateTimePickerEnd.TabIndex = 4;
			this.DateTimePickerEnd.ValueChanged += new EventHandler(this.DateTimePickerEnd_ValueChanged);
			// 
			// LabelPickerBegin
			// 
			this.LabelPickerBegin.AutoSize = true;
			this.LabelPickerBegin.Location = new Point(10, 239);
			this.LabelPickerBegin.Name = "LabelPickerBegin";
			this.LabelPickerBegin.Size = new Size(34, 13);
			this.LabelPickerBegin.TabIndex = 1;
			this.LabelPickerBegin.Text = "Begin";
			// 
			// LabelPickerEnd
			// 
			this.LabelPickerEnd.AutoSize = true;
			this.LabelPickerEnd.Location = new Point(122, 239);
			this.LabelPickerEnd.Name = "LabelPickerEnd";
			this.LabelPickerEnd.Size = new Size(26, 13);
			this.LabelPickerEnd.TabIndex = 3;
			this.LabelPickerEnd.Text = "End";
			// 
			// ButtonOK
			// 
			this.ButtonOK.Location = new Point(12, 283);
			this.ButtonOK.Name = "ButtonOK";
			this.ButtonOK.Size = new Size(75, 25);
			this.ButtonOK.TabIndex = 9;
			this.ButtonOK.Text = "OK";
			this.ButtonOK.UseVisualStyleBackColor = true;
			this.ButtonOK.Click += new EventHandler(this.ButtonOK_Click);
			// 
			// ButtonHourMinus
			// 
			this.ButtonHourMinus.Location = new Point(706, 13);
			this.ButtonHourMinus.Name = "ButtonHourMinus";
			this.ButtonHourMinus.Size = new Size(25, 25);
			this.ButtonHourMinus.TabIndex = 5;
			this.ButtonHourMinus.Text = "↑";
			this.ButtonHourMinus.UseVisualStyleBackColor = true;
			this.ButtonHourMinus.Click += new EventHandler(this.ButtonHourMinus_Click);
			// 
			// ButtonHourPlus
			// 
			this.ButtonHourPlus.Location = new Point(706, 208);
			this.ButtonHourPlus.Name = "ButtonHourPlus";
			this.ButtonHourPlus.Size = new Size(25, 25);
			this.ButtonHourPlus.TabIndex = 6;
			this.ButtonHourPlus.Text = "↓";
			this.ButtonHourPlus.UseVisualStyleBackColor = true;
			this.ButtonHourPlus.Click += new EventHandler(this.ButtonHourPlus_Click);
			// 
			// LabelDragDateTime
			// 
			this.LabelDragDateTime.Location = new Point(706, 192);
			this.LabelDragDateTime.Name = "LabelDragDateTime";
			this.LabelDragDateTime.Size = new Size(31, 13);
			this.LabelDragDateTime.TabIndex = 8;
			this.LabelDragDateTime.Text = "00:00";
			this.LabelDragDateTime.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// ListBoxLabels
			// 
			this.ListBoxLabels.FormattingEnabled = true;
			this.ListBoxLabels.Location = new Point(220, 239);
			this.ListBoxLabels.Name = "ListBoxLabels";
			this.ListBoxLabels.Size = new Size(480, 108);
			this.ListBoxLabels.TabIndex = 11;
			this.ListBoxLabels.MouseDoubleClick += new MouseEventHandler(this.ListBoxLabels_MouseDoubleClick);
			// 
			// exCalendar1
			// 
			this.exCalendar1.AllCheckingDate = null;
			this.exCalendar1.CurrentCheckingDate = null;
			this.exCalendar1.Location = new Point(12, 13);
			this.exCalendar1.Name = "exCalendar1";
			this.exCalendar1.Size = new Size(202, 220);
			this.exCalendar1.TabIndex = 12;
			this.exCalendar1.Today = new DateTime(2011, 9, 7, 10, 1, 11, 218);
			this.exCalendar1.DateChanged += new EventHandler(this.exCalendar1_DateChanged);
			this.exCalendar1.MonthChanged += new EventHandler(this.exCalendar1_MonthChanged);
			// 
			// PanelTimeSelector
			// 
			this.PanelTimeSelector.Location = new Point(220, 13);
			this.PanelTimeSelector.MaximumSize = new Size(480, 220);
			this.PanelTimeSelector.MinimumSize = new Size(480, 220);
			this.PanelTimeSelector.Name = "PanelTimeSelector";
			this.PanelTimeSelector.Size = new Size(480, 220);
			this.PanelTimeSelector.TabIndex = 7;
			this.PanelTimeSelector.MouseDown += new MouseEventHandler(this.PanelTimeSelector_MouseDown);
			this.PanelTimeSelector.MouseLeave += new EventHandler(this.PanelTimeSelector_MouseLeave);
			this.PanelTimeSelector.MouseMove += new MouseEventHandler(this.PanelTimeSelector_MouseMove);
			this.PanelTimeSelector.MouseUp += new MouseEventHandler(this.PanelTimeSelector_MouseUp);
			// 
			// FormCaptureTimeCalendar
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.ClientSize = new Size(743, 359);
			this.Controls.Add(this.exCalendar1);
			this.Controls.Add(this.ListBoxLabels);
			this.Controls.Add(this.LabelDragDateTime);
			this.Controls.Add(this.ButtonHourPlus);
			this.Controls.Add(this.ButtonHourMinus);
			this.Controls.Add(this.PanelTimeSelector);
			this.Controls.Add(this.ButtonOK);
			this.Controls.Add(this.LabelPickerEnd);
			this.Controls.Add(this.LabelPickerBegin);
			this.Controls.Add(this.DateTimePickerEnd);
			this.Controls.Add(this.DateTimePickerBegin);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCaptureTimeCalendar";
			this.Opacity = 0.95D;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Calendar";
			this.FormClosing += new FormClosingEventHandler(this.FormCaptureTimeCalendar_FormClosing);
			this.Paint += new PaintEventHandler(this.FormCaptureTimeCalendar_Paint);
			((System.ComponentModel.ISupportInitialize)(this.exCalendar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PanelTimeSelector)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
