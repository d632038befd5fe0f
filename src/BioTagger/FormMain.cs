/*
 * Builds the labelling window over the SQLite connection held by the start form. The constructor
 * reads the configuration, activities, devices and labels, and creates one loader and strip per
 * device row. The Load event then hands each loader its raw rows for the capture window. Finished
 * loaders are drawn on the UI thread, with the labels of the strip's animal laid over the loader's
 * graph. Dragging on a strip inserts a label row and double-clicking deletes one; each change
 * redraws that animal's strips and refreshes the calendar and statistics windows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WindowsFormExtensions;

namespace BioTagger
{
    /// <summary>
    /// The labelling window: one sensor strip per device of the loaded dataset for the capture
    /// window, the labels drawn over them, labels made by dragging across a strip and removed by
    /// double-clicking them, with the capture-time calendar, the label statistics and the camera
    /// frame of the time under the cursor.
    /// </summary>
    public partial class FormMain : Form
    {
        private readonly FormStart start_form;
        private readonly ADLDataLayout mADLDataLayout;
        private readonly List<AsyncDataLoader> mLoaders = new List<AsyncDataLoader>();
        /// <summary>
        /// This holds the times of the drag in progress. mDragLoader records the strip where the
        /// drag began, so moves and releases over other strips are ignored.
        /// </summary>
        private readonly MouseUtils.DragStatus<DateTime> mDragStatus = new MouseUtils.DragStatus<DateTime>();
        private readonly ADLLabelEntities mLabelEntities = new ADLLabelEntities();
        private AsyncDataLoader mDragLoader;
        /// <summary>
        /// This is created once in the constructor, and the Capture Time button only makes it
        /// visible again.
        /// </summary>
        private FormCaptureTimeCalendar mCalendarForm;
        /// <summary>
        /// This is created on the first Statistics click and created again after the user has
        /// closed and disposed it.
        /// </summary>
        private FormLabelStatistics mStatisticsForm;

        public LocaleAdapter LocaleAdapter { get; private set; }
        public UserConfig UserConfig { get; private set; }
        /// <summary>
        /// CaptureBegin and CaptureEnd mirror UserConfig's bounds. They are set together in
        /// LoadConfiguration and in ChangeCaptureTime.
        /// </summary>
        public DateTime CaptureBegin { get; private set; }
        public DateTime CaptureEnd { get; private set; }
        public ADLDataContainer ADLDataContainer { get; private set; }

        public FormMain(FormStart start_form)
        {
            this.start_form = start_form;
            // The controls must exist before the locale adapter walks them and before the combo
            // boxes are filled.
            InitializeComponent();
            // No locale file ships with the program; a missing file leaves every text as it is.
            this.LocaleAdapter = new LocaleAdapter("locale.txt");
            this.LocaleAdapter.Adapt(this);
            this.Text = "Labeling Tool - " + start_form.datasetName;
            this.ADLDataContainer = new ADLDataContainer(new List<ADLDevice>(), new List<ADLLabel>());

            // The capture window has to be known here, because AddLabel needs UserConfig and the
            // Load event reads the strips for this window.
            this.LoadConfiguration();

            mLabelEntities.LoadActivities(this.ReadStrings("SELECT activity FROM activities ORDER BY activity"));
            this.ActivityComboBox.Items.AddRange(mLabelEntities.LabelNames);
            if (this.ActivityComboBox.Items.Count > 0)
            {
                this.ActivityComboBox.SelectedIndex = 0;
            }

            // The layout must exist before LoadDevices adds each loader's strip to it.
            mADLDataLayout = new ADLDataLayout(this, this.StripTableLayoutPanel);
            mADLDataLayout.MouseDownDelegate = this.Strip_MouseDown;
            mADLDataLayout.MouseMoveDelegate = this.Strip_MouseMove;
            mADLDataLayout.MouseUpDelegate = this.Strip_MouseUp;
            mADLDataLayout.MouseDoubleClickDelegate = this.Strip_MouseDoubleClick;
            mADLDataLayout.SizeChangedDelegate = this.Strips_SizeChanged;
            this.LoadDevices();
            this.LoadLabels();

            // The calendar must be created before the animal list is filled, because setting
            // SelectedIndex raises AnimalComboBox_SelectedIndexChanged, which uses it.
            mCalendarForm = new FormCaptureTimeCalendar(this);
            this.AnimalComboBox.Items.AddRange(this.ReadStrings("SELECT animal_tag FROM animals ORDER BY animal_tag").ToArray());
            if (this.AnimalComboBox.Items.Count > 0)
            {
                // Selecting fills the calendar highlighting for the chosen animal.
                this.AnimalComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The strips are read once the window has its handle, so the loaders' results can be
        /// drawn on it.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            this.ReloadStrips();
        }

        /// <summary>
        /// Returns the first column of each row as a string, skipping NULL values, and returns an
        /// empty list when there are no rows.
        /// </summary>
        private List<string> ReadStrings(string sql)
        {
            List<string> values = new List<string>();
            using (SQLiteCommand command = new SQLiteCommand(sql, start_form.datasetConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                    {
                        values.Add(reader.GetString(0));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Reads the capture window and the labelling options. An empty capture time falls back
        /// to the range of the raw data.
        /// </summary>
        private void LoadConfiguration()
        {
            // These defaults remain when the configuration table has no row.
            string begin = "", end = "";
            bool easyMode = false, overlappedLabels = false;
            int cameraDelay = 0;
            using (SQLiteCommand command = new SQLiteCommand("SELECT capture_begin, capture_end, easy_mode, camera_delay, overlapped_labels FROM configuration", start_form.datasetConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    begin = reader.IsDBNull(0) ? "" : reader.GetString(0);
                    end = reader.IsDBNull(1) ? "" : reader.GetString(1);
                    // NULL reads as false for the flags, and any non-zero integer reads as true.
                    easyMode = !reader.IsDBNull(2) && reader.GetInt32(2) != 0;
                    cameraDelay = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                    overlappedLabels = !reader.IsDBNull(4) && reader.GetInt32(4) != 0;
                }
            }
            // If either bound is blank, both bounds are taken from the raw data range. For
            // example, a stored begin with a blank end still gives MIN and MAX of timestamp.
            if (String.IsNullOrWhiteSpace(begin) || String.IsNullOrWhiteSpace(end))
            {
                using (SQLiteCommand command = new SQLiteCommand("SELECT MIN(timestamp), MAX(timestamp) FROM raw_data", start_form.datasetConnection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // MIN is NULL when raw_data is empty. The bounds then stay blank, and the
                    // UserConfig defaults are used below.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        begin = reader.GetString(0);
                        end = reader.GetString(1);
                    }
                }
            }
            // Each bound falls back to its default on its own, so a blank end does not discard a
            // valid begin.
            UserConfig defaults = new UserConfig();
            this.UserConfig = new UserConfig(
                String.IsNullOrWhiteSpace(begin) ? defaults.CaptureBegin : begin.UtcStringToUtcDatetime(),
                String.IsNullOrWhiteSpace(end) ? defaults.CaptureEnd : end.UtcStringToUtcDatetime(),
                easyMode, cameraDelay, overlappedLabels);
            this.CaptureBegin = this.UserConfig.CaptureBegin;
            this.CaptureEnd = this.UserConfig.CaptureEnd;
        }

        /// <summary>
        /// One strip per row of devices, with its stored visibility and option.
        /// </summary>
        private void LoadDevices()
        {
            // These are animal tags carried by more than one logger. The flag is passed to every
            // loader and device of such an animal.
            HashSet<string> duplicated = new HashSet<string>(this.ReadStrings("SELECT animal_tag FROM logging_devices GROUP BY animal_tag HAVING COUNT(*) > 1"));
            string sql = "SELECT d.logger_id, d.device_type, d.visible, d.option, l.animal_tag, l.logger_tag FROM devices d " +
                "JOIN logging_devices l ON l.logger_id = d.logger_id ORDER BY l.animal_tag, d.logger_id, d.rowid";
            using (SQLiteCommand command = new SQLiteCommand(sql, start_form.datasetConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int loggerId = reader.GetInt32(0);
                    string type = reader.GetString(1);
                    bool visible = !reader.IsDBNull(2) && reader.GetInt32(2) != 0;
                    string option = reader.IsDBNull(3) ? "" : reader.GetString(3);
                    string animalTag = reader.IsDBNull(4) ? "" : reader.GetString(4);
                    string loggerTag = reader.IsDBNull(5) ? "" : reader.GetString(5);
                    // A null loader means the row gets no strip, and it is left out of DeviceList
                    // too, so mLoaders and DeviceList stay in step.
                    AsyncDataLoader loader = DeviceConfig.GetAsyncDataLoader(type, animalTag, loggerId, loggerTag, duplicated.Contains(animalTag));
                    if (loader == null)
                    {
                        continue;
                    }
                    loader.AccType = "Raw";
                    loader.DrawOption = option;
                    loader.DelegateAllLoaded = this.Loader_AllLoaded;
                    loader.DelegateChangeDrawOption = this.Loader_ChangeDrawOption;
                    mLoaders.Add(loader);
                    this.ADLDataContainer.DeviceList.Add(new ADLDevice(type, animalTag, loggerId, loggerTag, visible, option, duplicated.Contains(animalTag)));
                    mADLDataLayout.Add(loader);
                    mADLDataLayout.GetCanvas(loader.Name).Paint += this.Canvas_Paint;
                    // Option and visibility are applied by name, after the strip has been added to
                    // the layout.
                    mADLDataLayout.SetOption(loader.Name, option);
                    mADLDataLayout.SetVisible(loader.Name, visible);
                }
            }
        }

        private void LoadLabels()
        {
            // The list is cleared first, so calling this again does not duplicate labels.
            this.ADLDataContainer.LabelList.Clear();
            using (SQLiteCommand command = new SQLiteCommand("SELECT label_id, animal_tag, stt_timestamp, stp_timestamp, activity FROM labels", start_form.datasetConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Rows with a NULL animal tag, start, stop or activity are skipped.
                    if (reader.IsDBNull(1) || reader.IsDBNull(2) || reader.IsDBNull(3) || reader.IsDBNull(4))
                    {
                        continue;
                    }
                    this.ADLDataContainer.LabelList.Add(new ADLLabel(reader.GetInt32(0), reader.GetString(1), reader.GetString(4),
                        reader.GetString(2).UtcStringToUtcDatetime(), reader.GetString(3).UtcStringToUtcDatetime()));
                }
            }
            // The sorted order matters: a double-click removes the first label in this order that
            // covers the clicked time.
            this.ADLDataContainer.LabelList.Sort();
        }

        /// <summary>
        /// Hands each loader the raw rows of its logger for the capture window; the loaders read
        /// back one minute before it. Acc loaders get only rows with all three axes.
        /// </summary>
        private void ReloadStrips()
        {
            this.CaptureLabel.Text = this.CaptureBegin.ToString("yyyy/MM/dd HH:mm:ss") + " - " + this.CaptureEnd.ToString("HH:mm:ss");
            foreach (AsyncDataLoader loader in mLoaders)
            {
                string sql = "SELECT * FROM raw_data WHERE logger_id = @loggerId AND timestamp >= @begin AND timestamp <= @end";
                if (loader.DeviceType == DeviceConfig.DeviceType.ACC || loader.DeviceType == DeviceConfig.DeviceType.ACC_MAG)
                {
                    sql += " AND acc_x IS NOT NULL AND acc_y IS NOT NULL AND acc_z IS NOT NULL";
                }
                DataTable table = new DataTable();
                using (SQLiteCommand command = new SQLiteCommand(sql + " ORDER BY timestamp", start_form.datasetConnection))
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                {
                    command.Parameters.AddWithValue("loggerId", loader.LoggerId);
                    // The lower bound is widened. For a window from 10:00:00 to 10:05:00, rows
                    // from 09:59:00 through 10:05:00 are read, both ends inclusive.
                    command.Parameters.AddWithValue("begin", DateTimeUtils.UtcDatetimeToString(this.CaptureBegin.AddMinutes(-1)));
                    command.Parameters.AddWithValue("end", DateTimeUtils.UtcDatetimeToString(this.CaptureEnd));
                    adapter.Fill(table);
                }
                // Select() with no filter returns every row in table order, which is timestamp
                // order. The loader gets the real window bounds, not the widened ones.
                loader.AsyncRead(table.Select(), this.CaptureBegin, this.CaptureEnd);
                // A hidden strip does not read; its canvas is drawn when it is shown.
                if (!loader.Visible)
                {
                    this.DrawStrip(loader);
                }
            }
        }

        /// <summary>
        /// Raised on a pool thread once a loader has its data; the strip is drawn on the UI thread.
        /// </summary>
        private void Loader_AllLoaded(AsyncDataLoader loader, DateTime begin, DateTime end)
        {
            // BeginInvoke needs a live handle, so results that arrive before the handle exists or
            // after disposal are dropped. Posting the call does not block the pool thread.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() => this.DrawStrip(loader)));
            }
        }

        /// <summary>
        /// Background: the loader's own graph. Foreground: a copy of it with the labels of the
        /// strip's animal and the drag in progress on top.
        /// </summary>
        private void DrawStrip(AsyncDataLoader loader)
        {
            LayeredCanvas canvas = mADLDataLayout.GetCanvas(loader.Name);
            // Nothing is drawn for an unknown strip or one that has no bitmap yet.
            if (canvas == null || canvas.Background == null || this.IsDisposed)
            {
                return;
            }
            // The bitmaps are locked because Canvas_Paint reads the foreground under the same lock
            // on the UI thread.
            lock (canvas.Background)
            {
                using (Graphics g = Graphics.FromImage(canvas.Background))
                {
                    g.Clear(Color.White);
                }
            }
            loader.Draw(canvas.Background, this.CaptureBegin, this.CaptureEnd);
            // Labels are drawn onto a fresh copy of the graph, so earlier labels and drag
            // rectangles do not pile up.
            canvas.CopyBackgroundToForeground();
            lock (canvas.Foreground)
            {
                using (Graphics g = Graphics.FromImage(canvas.Foreground))
                using (Font font = new Font("Arial", 8, FontStyle.Bold))
                {
                    float width = canvas.Foreground.Width;
                    foreach (ADLLabel label in this.ADLDataContainer.LabelList)
                    {
                        // A label is drawn when it overlaps the window at all, for example one
                        // from 09:58 to 10:01 in a window that starts at 10:00.
                        if (label.AnimalTag == loader.AnimalTag && label.End >= this.CaptureBegin && label.Begin <= this.CaptureEnd)
                        {
                            // The ends are clamped to the canvas, so a label that runs past the
                            // window is cut at the edge. Its width is at least one pixel, so a
                            // very short label stays visible.
                            float x1 = Math.Max(0, width * DateTimeUtils.GetRateFromDateTime(label.Begin, this.CaptureBegin, this.CaptureEnd));
                            float x2 = Math.Min(width, width * DateTimeUtils.GetRateFromDateTime(label.End, this.CaptureBegin, this.CaptureEnd));
                            using (Brush brush = new SolidBrush(Color.FromArgb(96, label.GetColor())))
                            {
                                g.FillRectangle(brush, x1, 0, Math.Max(1, x2 - x1), canvas.Foreground.Height);
                            }
                            g.DrawString(label.ToString(), font, Brushes.Black, x1 + 2, 2);
                        }
                    }
                    // The drag rectangle appears only on the strip where the drag began.
                    if (mDragStatus.On && mDragLoader == loader)
                    {
                        float x1 = width * DateTimeUtils.GetRateFromDateTime(mDragStatus.Begin, this.CaptureBegin, this.CaptureEnd);
                        float x2 = width * DateTimeUtils.GetRateFromDateTime(mDragStatus.End, this.CaptureBegin, this.CaptureEnd);
                        // One pixel is taken off the height so the bottom edge of the rectangle
                        // lands inside the bitmap.
                        g.DrawRectangle(Pens.Red, x1, 0, Math.Max(1, x2 - x1), canvas.Foreground.Height - 1);
                    }
                }
            }
            canvas.Draw();
            // Invalidate raises Paint, which copies the foreground onto the screen.
            canvas.Invalidate();
        }

        /// <summary>
        /// Paints a strip's foreground in its paint event too, so a strip that is shown or
        /// uncovered later shows its drawing.
        /// </summary>
        private void Canvas_Paint(object sender, PaintEventArgs e)
        {
            LayeredCanvas canvas = (LayeredCanvas)sender;
            lock (canvas.Foreground)
            {
                e.Graphics.DrawImage(canvas.Foreground, 0, 0);
            }
        }

        /// <summary>
        /// Maps a pixel to a time linearly and clamps it to the window. With a width of 600 and a
        /// window from 10:00 to 10:10, x = 150 gives a rate of 0.25, so 10:02:30; x = -20 gives
        /// 10:00.
        /// </summary>
        private DateTime TimeAt(ADLDataLayout.ADLDataView view, int x)
        {
            double rate = Math.Min(1, Math.Max(0, x / (double)view.Panel.Width));
            return this.CaptureBegin.AddMilliseconds(rate * (this.CaptureEnd - this.CaptureBegin).TotalMilliseconds);
        }

        private void Strip_MouseDown(ADLDataLayout.ADLDataView view, MouseEventArgs e)
        {
            // Only the left button starts a drag.
            if (e.Button == MouseButtons.Left)
            {
                mDragLoader = view.AsyncDataLoader;
                mDragStatus.Start(this.TimeAt(view, e.X));
            }
        }

        private void Strip_MouseMove(ADLDataLayout.ADLDataView view, MouseEventArgs e)
        {
            DateTime time = this.TimeAt(view, e.X);
            DeviceData data = view.AsyncDataLoader.GetData(time);
            string hint = data == null ? "" : data.ToString();
            // The tooltip is set only when its text changes, not on every mouse move.
            if (this.StripToolTip.GetToolTip(view.Panel) != hint)
            {
                this.StripToolTip.SetToolTip(view.Panel, hint);
            }
            // Moving over a different strip leaves the drag where it was.
            if (mDragStatus.On && mDragLoader == view.AsyncDataLoader)
            {
                mDragStatus.Update(time);
                this.DrawStrip(view.AsyncDataLoader);
            }
            // The camera frame follows the cursor whether or not a drag is in progress.
            this.ShowCameraFrame(view.AsyncDataLoader.AnimalTag, time);
        }

        private void Strip_MouseUp(ADLDataLayout.ADLDataView view, MouseEventArgs e)
        {
            if (mDragStatus.On && mDragLoader == view.AsyncDataLoader)
            {
                mDragStatus.Finish(this.TimeAt(view, e.X));
                // Only a span whose Begin is before End becomes a label.
                if (mDragStatus.Begin < mDragStatus.End)
                {
                    this.AddLabel(view.AsyncDataLoader.AnimalTag, mDragStatus.Begin, mDragStatus.End);
                }
                // The strip is redrawn whether or not a label was added, so it shows the finished
                // drag.
                this.DrawStrip(view.AsyncDataLoader);
            }
        }

        private void Strip_MouseDoubleClick(ADLDataLayout.ADLDataView view, MouseEventArgs e)
        {
            DateTime time = this.TimeAt(view, e.X);
            // Both ends are inclusive. Only the first matching label in sorted order is removed
            // per double-click.
            ADLLabel label = this.ADLDataContainer.LabelList.FirstOrDefault(l => l.AnimalTag == view.AsyncDataLoader.AnimalTag && l.Begin <= time && time <= l.End);
            if (label != null)
            {
                // The row is deleted from the database first, then from the in-memory list.
                using (SQLiteCommand command = new SQLiteCommand("DELETE FROM labels WHERE label_id = @labelId", start_form.datasetConnection))
                {
                    command.Parameters.AddWithValue("labelId", label.LabelId);
                    command.ExecuteNonQuery();
                }
                this.ADLDataContainer.LabelList.Remove(label);
                this.LabelsChanged(label.AnimalTag);
            }
        }

        /// <summary>
        /// Stores a label of the chosen activity. Unless overlapped labels are allowed, a label
        /// that overlaps another of the same animal is refused, as in the XML import.
        /// </summary>
        private void AddLabel(string animalTag, DateTime begin, DateTime end)
        {
            string activity = this.ActivityComboBox.SelectedItem as string;
            // SelectedItem is null when no activity exists or none is chosen.
            if (activity == null)
            {
                MessageBox.Show("Please add an activity class in the Dataset window and select it before labeling.", "No activity selected");
                return;
            }
            // The overlap test is strict, so labels that only touch are allowed. A label ending at
            // 10:05 and a new one beginning at 10:05 do not overlap.
            if (!this.UserConfig.OverlappedLabel && this.ADLDataContainer.LabelList.Any(l => l.AnimalTag == animalTag && l.Begin < end && begin < l.End))
            {
                MessageBox.Show("WARNING: Overlapping label found. The new label was not added.", "Overlapping label");
                return;
            }
            ADLLabel label = new ADLLabel(animalTag, activity, begin, end);
            // The INSERT has no result set, so ExecuteScalar returns the new row id from the
            // SELECT in the same command.
            using (SQLiteCommand command = new SQLiteCommand("INSERT INTO labels (animal_tag, stt_timestamp, stp_timestamp, activity, source) VALUES (@animalTag, @stt, @stp, @activity, @source); SELECT last_insert_rowid();", start_form.datasetConnection))
            {
                command.Parameters.AddWithValue("animalTag", animalTag);
                command.Parameters.AddWithValue("stt", DateTimeUtils.UtcDatetimeToString(begin));
                command.Parameters.AddWithValue("stp", DateTimeUtils.UtcDatetimeToString(end));
                command.Parameters.AddWithValue("activity", activity);
                // When the start form has no label source, the dataset name is stored as the
                // source.
                command.Parameters.AddWithValue("source", start_form.labelSource ?? start_form.datasetName);
                label.LabelId = Convert.ToInt32(command.ExecuteScalar());
            }
            this.ADLDataContainer.LabelList.Add(label);
            // The list is sorted again so the new label takes its place for the double-click
            // lookup.
            this.ADLDataContainer.LabelList.Sort();
            this.LabelsChanged(animalTag);
        }

        private void LabelsChanged(string animalTag)
        {
            // Only the strips of the changed animal are redrawn.
            foreach (AsyncDataLoader loader in mLoaders.Where(l => l.AnimalTag == animalTag))
            {
                this.DrawStrip(loader);
            }
            mCalendarForm.UpdateLabels();
            mCalendarForm.UpdateDurationLabels();
            if (mStatisticsForm != null && !mStatisticsForm.IsDisposed)
            {
                mStatisticsForm.UpdateLabels();
            }
        }

        /// <summary>
        /// Moves the capture window, stores it in the dataset, and reloads every strip.
        /// </summary>
        public void ChangeCaptureTime(DateTime begin, DateTime end)
        {
            // The bounds are set before ReloadStrips, which reads CaptureBegin and CaptureEnd.
            this.CaptureBegin = begin;
            this.CaptureEnd = end;
            this.UserConfig.CaptureBegin = begin;
            this.UserConfig.CaptureEnd = end;
            // With no WHERE clause, every configuration row is updated. If the table has no row,
            // nothing is stored.
            using (SQLiteCommand command = new SQLiteCommand("UPDATE configuration SET capture_begin = @begin, capture_end = @end", start_form.datasetConnection))
            {
                command.Parameters.AddWithValue("begin", DateTimeUtils.UtcDatetimeToString(begin));
                command.Parameters.AddWithValue("end", DateTimeUtils.UtcDatetimeToString(end));
                command.ExecuteNonQuery();
            }
            this.ReloadStrips();
            mCalendarForm.ChangeCaptureTime(begin, end);
            if (mStatisticsForm != null && !mStatisticsForm.IsDisposed)
            {
                mStatisticsForm.UpdateLabels();
            }
        }

        /// <summary>
        /// Capture hours of the chosen animal's loggers are marked as current, all others as
        /// other animals' hours.
        /// </summary>
        private void AnimalComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no animal selected the tag is "", so every hour is marked as another animal's.
            string animalTag = this.AnimalComboBox.SelectedItem as string ?? "";
            mCalendarForm.VisibleTag = animalTag;
            mCalendarForm.ClearCalendarHighlighting();
            // The capture hours of all loggers are read. The flag is true only for rows whose
            // animal matches the selection.
            using (SQLiteCommand command = new SQLiteCommand("SELECT c.date_hour_timestamp, l.animal_tag FROM capture_times c JOIN logging_devices l ON l.logger_id = c.logger_id", start_form.datasetConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0))
                    {
                        mCalendarForm.UpdateCalendarHighlighting(reader.GetString(0).UtcStringToUtcDatetime(), !reader.IsDBNull(1) && reader.GetString(1) == animalTag);
                    }
                }
            }
            // Labels and durations are refreshed after the highlighting is rebuilt.
            mCalendarForm.UpdateLabels();
            mCalendarForm.UpdateDurationLabels();
        }

        private void CalendarButton_Click(object sender, EventArgs e)
        {
            mCalendarForm.Visible = true;
        }

        private void StatisticsButton_Click(object sender, EventArgs e)
        {
            if (mStatisticsForm == null || mStatisticsForm.IsDisposed)
            {
                mStatisticsForm = new FormLabelStatistics(this);
            }
            mStatisticsForm.Visible = true;
        }

        private void Loader_ChangeDrawOption(AsyncDataLoader loader, string option)
        {
            // The new option is written to the database before the strip is redrawn with it.
            this.SaveDevice(loader);
            this.DrawStrip(loader);
        }

        private void Strips_SizeChanged(ADLDataLayout layout)
        {
            // Any change of layout size writes the visibility and option of every device.
            foreach (AsyncDataLoader loader in mLoaders)
            {
                this.SaveDevice(loader);
            }
        }

        private void SaveDevice(AsyncDataLoader loader)
        {
            // The row is matched by logger id and device type, so every devices row with that pair
            // is updated.
            using (SQLiteCommand command = new SQLiteCommand("UPDATE devices SET visible = @visible, option = @option WHERE logger_id = @loggerId AND device_type = @type", start_form.datasetConnection))
            {
                command.Parameters.AddWithValue("visible", loader.Visible ? 1 : 0);
                command.Parameters.AddWithValue("option", loader.DrawOption);
                command.Parameters.AddWithValue("loggerId", loader.LoggerId);
                command.Parameters.AddWithValue("type", loader.Type);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Shows the stored video frame nearest to the given time for an animal with a camera
        /// strip. Frames are named by the capture start plus one frame period each, so the camera
        /// delay is taken off the time before the nearest name is looked up.
        /// </summary>
        private void ShowCameraFrame(string animalTag, DateTime time)
        {
            // Only animals with a camera strip look for frames.
            if (!mLoaders.Any(l => l.AnimalTag == animalTag && l.DeviceType == DeviceConfig.DeviceType.CAM))
            {
                return;
            }
            // For example, with a delay of 500 ms, a cursor at 10:00:00.800 looks for the frame
            // nearest 10:00:00.300.
            DateTime frameTime = time.AddMilliseconds(-this.UserConfig.CameraDelay);
            string animalDir = Path.Combine(start_form.homeDirectory, "images", start_form.datasetName, animalTag);
            string nearest = null;
            double distance = double.MaxValue;
            // The minute folders before, at and after frameTime are searched, so the nearest frame
            // is found across a minute boundary. For 10:00:00.3 that means the folders for 09:59,
            // 10:00 and 10:01.
            for (int minute = -1; minute <= 1; minute++)
            {
                DateTime t = frameTime.AddMinutes(minute);
                string dir = Path.Combine(animalDir, t.ToString("yyyy"), t.ToString("MM"), t.ToString("dd"), t.ToString("HH"), t.ToString("mm"));
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir, "*.jpg"))
                {
                    DateTime stamp;
                    // Files whose names do not fit the pattern are ignored. On a tie the first
                    // file found is kept, because the comparison is strict.
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), "yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out stamp)
                        && Math.Abs((stamp - frameTime).TotalMilliseconds) < distance)
                    {
                        distance = Math.Abs((stamp - frameTime).TotalMilliseconds);
                        nearest = file;
                    }
                }
            }
            // The image is set only when it changes. WaitOnLoad is set in the designer, so each
            // change loads the file before returning.
            if (nearest != null && nearest != this.CameraPictureBox.ImageLocation)
            {
                this.CameraPictureBox.ImageLocation = nearest;
            }
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The calendar cancels its own close, so it is disposed here.
            mCalendarForm.Dispose();
            if (mStatisticsForm != null)
            {
                mStatisticsForm.Dispose();
            }
            // Passing false tells the start form this window is closing.
            start_form.ToggleActiveButtons(false);
        }
    }
}
