/*
 * Tests the labelling window FormMain, opened on a one-animal Logbot dataset with the activity
 * flying and a two-second capture window from 19:40:00 to 19:40:02. Tests drive the strip canvases
 * with mouse events raised through reflection by Mouse and Drag, read private fields with
 * TestHome.Get, and check the labels, devices and configuration tables. They also cover the
 * capture calendar, the label statistics window, the background loading of AsyncDataLoader and the
 * lookup of camera images. In the examples below the canvases map x to time at 375 pixels a second
 * from the capture begin, as the drag and camera tests show: x 75 is 0.2 s and x 150 is 0.4 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsFormExtensions;
using Xunit;

namespace BioTagger.Tests
{
    /// <summary>
    /// The labelling window as the start window opens it, on a Logbot dataset with camera counts
    /// (strips acc, acc_mag, gps, depth, cam, class for animal B7), driven by mouse events on its
    /// strips.
    /// </summary>
    public class FormMainTests
    {
        public static FormMain Open(TestHome home, string name)
        {
            using (var dataset = new FormDataset(home.Start))
            {
                DatasetImportTests.Import(home, dataset, name, "logbot", DatasetImportTests.WriteLogbot(home, name, "B7"));
            }
            // The flying activity with target class 0 is the one a drag labels with.
            home.Exec("INSERT INTO activities (activity, target_class) VALUES ('flying', 0)");
            var main = new FormMain(home.Start);
            main.Show();
            // The capture window is stored in configuration, where the capture test finds it.
            main.ChangeCaptureTime(new DateTime(2019, 8, 2, 19, 40, 0), new DateTime(2019, 8, 2, 19, 40, 2));
            return main;
        }

        public static LayeredCanvas Canvas(FormMain main, string strip)
        {
            // Strips are named by device kind and animal tag, such as "acc.B7".
            return ((ADLDataLayout)TestHome.Get(main, "mADLDataLayout")).GetCanvas(strip);
        }

        /// <summary>Raises a mouse event on a strip's canvas, as a real click does.</summary>
        public static void Mouse(Control canvas, string kind, int x, int clicks = 1, int y = 40)
        {
            // Invokes Control's protected On<kind> method, e.g. "MouseDown" calls OnMouseDown, so
            // the canvas handlers run without a window message; an unknown kind makes GetMethod
            // return null and the call throw.
            typeof(Control).GetMethod("On" + kind, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0) });
        }

        public static void Drag(Control canvas, int from, int to)
        {
            // Press, one move at the midpoint and release, e.g. Drag(75, 300) moves at 187.
            Mouse(canvas, "MouseDown", from);
            Mouse(canvas, "MouseMove", (from + to) / 2);
            Mouse(canvas, "MouseUp", to);
        }

        [Fact]
        public void OpensWithStripsAndStoredStateAndSavesChanges()
        {
            using (var home = new TestHome())
            {
                using (var main = Open(home, "Open"))
                {
                    var layout = (ADLDataLayout)TestHome.Get(main, "mADLDataLayout");
                    // Six strips for B7 in this order.
                    Assert.Equal(new[] { "acc.B7", "acc_mag.B7", "gps.B7", "depth.B7", "cam.B7", "class.B7" }, layout.GetNames());
                    // Stored defaults: acc hidden with option 2G and a camera delay of 3500 ms.
                    Assert.False(layout.GetVisible("acc.B7"));
                    Assert.Equal("2G", layout.GetOption("acc.B7"));
                    Assert.Equal(3500, main.UserConfig.CameraDelay);

                    layout.SetVisible("acc.B7", true);
                    var loaders = (System.Collections.Generic.List<AsyncDataLoader>)TestHome.Get(main, "mLoaders");
                    loaders[0].DrawOption = "8G";
                    // Closing the window writes the changed visibility and option back to devices.
                    main.Close();
                }
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM devices WHERE device_type = 'acc' AND visible = 1 AND option = '8G'"));
                Assert.True(((Button)TestHome.Get(home.Start, "LabelingButton")).Enabled);

                // An empty capture window falls back to the range of the data.
                home.Exec("UPDATE configuration SET capture_begin = '', capture_end = ''");
                using (var main = new FormMain(home.Start))
                {
                    Assert.Equal(new DateTime(2019, 8, 2, 19, 40, 0), main.CaptureBegin);
                    Assert.Equal(new DateTime(2019, 8, 2, 19, 40, 1, 500), main.CaptureEnd);
                    // The visibility saved on close is read back.
                    Assert.True(main.ADLDataContainer.DeviceList.Single(d => d.Type == "acc").Visible);
                }
            }
        }

        [Fact]
        public void DragStoresLabelOverlapIsRefusedDoubleClickRemoves()
        {
            using (var home = new TestHome())
            using (var main = Open(home, "Drag"))
            using (var answers = new DialogAnswers())
            {
                var canvas = Canvas(main, "acc.B7");
                // From x 75 to 300 gives a label from 0.2 s to 0.8 s, stored as ISO strings with
                // milliseconds.
                Drag(canvas, 75, 300);
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM labels WHERE animal_tag = 'B7' AND activity = 'flying' AND stt_timestamp = '2019-08-02T19:40:00.200Z' AND stp_timestamp = '2019-08-02T19:40:00.800Z'"));
                Assert.Single(main.ADLDataContainer.LabelList);

                // From x 250 to 500 is about 0.667 s to 1.333 s, which overlaps the label ending
                // at 0.8 s and is refused with a message.
                Drag(Canvas(main, "depth.B7"), 250, 500);
                Assert.Contains("Overlapping label", answers.Texts.Single());
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM labels"));

                // A double click at x 150, 0.4 s, falls inside the label and removes it from the
                // table and the list.
                Mouse(canvas, "MouseDoubleClick", 150, 2);
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM labels"));
                Assert.Empty(main.ADLDataContainer.LabelList);
            }
        }

        [Fact]
        public void CaptureTimeIsSavedAndMovesCalendarAndStatistics()
        {
            using (var home = new TestHome())
            using (var main = Open(home, "Capture"))
            {
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM configuration WHERE capture_begin = '2019-08-02T19:40:00.000Z' AND capture_end = '2019-08-02T19:40:02.000Z'"));
                var loaders = (System.Collections.Generic.List<AsyncDataLoader>)TestHome.Get(main, "mLoaders");
                // Only a visible loader loads data for a new range.
                loaders[0].Visible = true;
                main.ChangeCaptureTime(new DateTime(2019, 8, 2, 19, 40, 1), new DateTime(2019, 8, 2, 19, 40, 2));
                DateTime second = new DateTime(2019, 8, 2, 19, 40, 1);
                // The load runs in the background, so this polls every 50 ms for up to 5 s until
                // the row at 19:40:01 is there.
                for (int i = 0; i < 100 && (loaders[0].GetData(second) == null || loaders[0].GetData(second).dt != second); i++)
                {
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(second, loaders[0].GetData(second).dt);
                // x 0 is the new capture begin, 19:40:01, whose acc row the tooltip shows.
                Mouse(Canvas(main, "acc.B7"), "MouseMove", 0);
                Assert.Equal("x=0.2, y=0.2, z=1", ((ToolTip)TestHome.Get(main, "StripToolTip")).GetToolTip(Canvas(main, "acc.B7")));

                // The calendar marks the hours of the chosen animal's loggers.
                TestHome.Call(main, "CalendarButton_Click", null, null);
                var calendar = Application.OpenForms.OfType<FormCaptureTimeCalendar>().Single();
                var current = (System.Collections.Generic.HashSet<DateTime>)TestHome.Get(calendar, "mmCurrentList");
                // All of B7's data lies in the hour starting 19:00 that day.
                Assert.Equal(new[] { new DateTime(2019, 8, 2, 19, 0, 0) }, current.ToArray());
                Assert.Equal("B7", calendar.VisibleTag);

                // A calendar with no handlers and no date set starts at this month and steps back.
                using (var bare = new ExCalendar { Size = new System.Drawing.Size(202, 220) })
                {
                    // A click at (5, 5) on the bare calendar steps back one month from the first
                    // of the current month.
                    Mouse(bare, "MouseClick", 5, 1, 5);
                    Assert.Equal(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1), TestHome.Get(bare, "mFirstDate"));
                }

                // Choosing a label in the statistics window moves the capture window to it.
                home.Exec("INSERT INTO labels (animal_tag, stt_timestamp, stp_timestamp, activity, source) VALUES ('B7', '2019-08-02T19:40:00.000Z', '2019-08-02T19:42:30.000Z', 'flying', 'x'), " +
                    "('B7', '2019-08-02T20:00:00.000Z', '2019-08-02T21:30:30.000Z', 'resting', 'x')");
                TestHome.Call(main, "LoadLabels");
                TestHome.Call(main, "StatisticsButton_Click", null, null);
                var statistics = Application.OpenForms.OfType<FormLabelStatistics>().Single();
                var groups = (ListBox)TestHome.Get(statistics, "ListBoxLabelStatistics");
                // Lets the statistics window process pending messages so its lists are filled
                // before they are read.
                Application.DoEvents();
                Assert.Contains("2 m 30 s", groups.Items[2].ToString());
                Assert.Contains("1 h 30 m", groups.Items[3].ToString());
                groups.SelectedIndex = 2;
                var list = (ListBox)TestHome.Get(statistics, "ListBoxLabelList");
                list.SelectedIndex = list.Items.Count - 1;
                // Double-clicking the last label moves the capture window to one second before its
                // start and just under one second after its stop, 19:39:59 to 19:42:31.999.
                TestHome.Call(statistics, "ListBoxLabelList_MouseDoubleClick", null, null);
                Assert.Equal(new DateTime(2019, 8, 2, 19, 39, 59), main.CaptureBegin);
                Assert.Equal(new DateTime(2019, 8, 2, 19, 42, 31, 999), main.CaptureEnd);

                // Grouped by label type, the list names the animal in a row of its own, which
                // holds no label to jump to.
                ((CheckBox)TestHome.Get(statistics, "labelTypeCheckBox")).Checked = true;
                groups.SelectedIndex = 2;
                list.SelectedIndex = 2;
                TestHome.Call(statistics, "ListBoxLabelList_MouseDoubleClick", null, null);
                // The capture window stays where the previous jump put it.
                Assert.Equal(new DateTime(2019, 8, 2, 19, 39, 59), main.CaptureBegin);

                statistics.Close();
                TestHome.Call(main, "StatisticsButton_Click", null, null);
                // Once closed, the statistics window is not reused; the button opens a new one.
                Assert.NotSame(statistics, Application.OpenForms.OfType<FormLabelStatistics>().Single());

                main.Close();
                // Closing the main window disposes the calendar it opened.
                Assert.True(calendar.IsDisposed);
            }
        }

        /// <summary>A loader whose load waits for the test, so the range can change meanwhile.</summary>
        private class HeldLoader : AsyncDataLoader
        {
            /// <summary>
            /// Started is set when the load begins, and Release lets it finish, after at most 5 s
            /// of waiting.
            /// </summary>
            public readonly System.Threading.ManualResetEvent Started = new System.Threading.ManualResetEvent(false);
            public readonly System.Threading.ManualResetEvent Release = new System.Threading.ManualResetEvent(false);

            /// <summary>
            /// An ACC loader for animal B7 and logger 1, lb0001, made visible so it loads.
            /// </summary>
            public HeldLoader() : base(DeviceConfig.DeviceType.ACC, "acc", "B7", 1, "lb0001") { Visible = true; }

            protected override void CreateDataList()
            {
                Started.Set();
                Release.WaitOne(5000);
            }
        }

        [Fact]
        public void StripLoadersFollowRangeChanges()
        {
            using (var home = new TestHome())
            using (var main = Open(home, "Loaders"))
            {
                var loaders = (System.Collections.Generic.List<AsyncDataLoader>)TestHome.Get(main, "mLoaders");
                var layout = (ADLDataLayout)TestHome.Get(main, "mADLDataLayout");
                layout.SetVisible("acc.B7", true);
                layout.SetVisible("acc_mag.B7", true);
                DateTime second = new DateTime(2019, 8, 2, 19, 40, 1);
                // Polls until both visible loaders hold a row at 19:40:01, at most 5 s.
                for (int i = 0; i < 100 && (loaders[0].GetData(second) == null || loaders[1].GetData(second) == null); i++)
                {
                    System.Threading.Thread.Sleep(50);
                }

                // The static magnitude with the window size left unset draws the plain magnitude.
                loaders[1].AccType = "Static";
                using (var bitmap = new System.Drawing.Bitmap(300, 80))
                {
                    // The test only needs this draw to finish without an exception.
                    loaders[1].Draw(bitmap, main.CaptureBegin, main.CaptureEnd);
                }

                // A lookup after a new range is set, before its list is built, still finds the
                // nearest loaded row.
                loaders[0].Visible = false;
                // The hidden loader is asked for an earlier range; the lookup at 1.400 still
                // returns the nearest row already loaded, at 1.500.
                loaders[0].AsyncRead(null, new DateTime(2019, 8, 2, 19, 39, 58), new DateTime(2019, 8, 2, 19, 39, 59));
                Assert.Equal(new DateTime(2019, 8, 2, 19, 40, 1, 500), loaders[0].GetData(new DateTime(2019, 8, 2, 19, 40, 1, 400)).dt);
            }

            // A range asked for while a long load runs is loaded once that load ends.
            var held = new HeldLoader();
            var loaded = new System.Collections.Concurrent.ConcurrentQueue<DateTime>();
            // Records the begin of each range whose load the loader reports as complete.
            held.DelegateAllLoaded = (loader, begin, end) => loaded.Enqueue(begin);
            var rows = new System.Data.DataTable().Select();
            held.AsyncRead(rows, new DateTime(2019, 8, 2, 19, 0, 0), new DateTime(2019, 8, 2, 19, 1, 0));
            held.Started.WaitOne(5000);
            // The second range is requested while the first load is held inside CreateDataList.
            held.AsyncRead(rows, new DateTime(2019, 8, 2, 20, 0, 0), new DateTime(2019, 8, 2, 20, 1, 0));
            held.Release.Set();
            for (int i = 0; i < 100 && loaded.IsEmpty; i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            // Only the second range is reported loaded; the first load's completion is not.
            Assert.Equal(new[] { new DateTime(2019, 8, 2, 20, 0, 0) }, loaded.ToArray());
        }

        [Fact]
        public void CameraShowsNearestFrameAfterTheDelay()
        {
            using (var home = new TestHome())
            using (var main = Open(home, "Camera"))
            {
                // Images are stored in year, month, day, hour and minute folders and named by
                // timestamp with milliseconds.
                string minute = Path.Combine(home.Dir, "images", "Camera", "B7", "2019", "08", "02", "19", "39");
                Directory.CreateDirectory(minute);
                foreach (string name in new[] { "20190802_193956_000", "20190802_193956_400", "20190802_193957_000" })
                {
                    using (var image = new System.Drawing.Bitmap(8, 8))
                    {
                        image.Save(Path.Combine(minute, name + ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                // x = 150 is 19:40:00.400; less the 3.5 s delay it is 19:39:56.900.
                Mouse(Canvas(main, "gps.B7"), "MouseMove", 150);
                // 19:39:57.000 is 0.1 s from 19:39:56.900, nearer than 56.400 at 0.5 s.
                Assert.EndsWith("20190802_193957_000.jpg", ((PictureBox)TestHome.Get(main, "CameraPictureBox")).ImageLocation);
                Mouse(Canvas(main, "gps.B7"), "MouseMove", 0);
                // x 0 is 19:40:00.000, less 3.5 s is 19:39:56.500, nearest to the 56.400 frame.
                Assert.EndsWith("20190802_193956_400.jpg", ((PictureBox)TestHome.Get(main, "CameraPictureBox")).ImageLocation);
            }
        }
    }
}
