/*
 * Tests the Feature Extraction window by calling RunExtractionButton_Click through reflection on
 * small generated Logbot datasets and checking the rows written to acc_features and gps_features.
 * Prepare imports one animal's data with a label and returns a new FormExtraction; Run answers
 * dialogs in order and returns every message text; Control fetches a private control by its field
 * name so a test can set options between runs. Several tests run the same form more than once to
 * show that a rerun replaces earlier rows and that option changes take effect. The cancel and
 * failure test reuses DatasetMaintenanceTests.WaitForCancel with a trigger on acc_features.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BioTagger.Tests
{
    /// <summary>
    /// Feature Extraction window jobs, run through RunExtractionButton_Click on a generated Logbot
    /// dataset: 25 Hz acc rows for three seconds, GPS once a second, one label.
    /// </summary>
    public class ExtractionTests
    {
        public static FormExtraction Prepare(TestHome home, string name, int seconds = 3)
        {
            using (var dataset = new FormDataset(home.Start))
            {
                // Row i lies in second i / 25 at millisecond (i % 25) × 40, so 25 rows 40 ms apart
                // fill each second; only a second's first row has a GPS fix, and x is 0.1 ×
                // (second + 1) + 0.01 × (i % 5), e.g. i = 32 gives second 1, 280 ms, x = 0.22.
                var lines = Enumerable.Range(0, seconds * 25).Select(i =>
                    "2019,8,2,19,40," + (i / 25) + "," + (i % 25 * 40) + "," +
                    (i % 25 == 0 ? (34.8 + 0.01 * i / 25) + ",135.5,G3," : ",,NF,") +
                    (0.1 * (i / 25 + 1) + 0.01 * (i % 5)) + ",0.2,1.0,1010,-1,-1");
                string folder = DatasetImportTests.WriteInput(home, name, "B7.csv", new[] { DatasetImportTests.LogbotHeader }.Concat(lines).ToArray());
                DatasetImportTests.Import(home, dataset, name, "logbot", folder);
            }
            // One flying label from 19:40:00.000 to 19:40:02.000 for animal B7.
            home.Exec("INSERT INTO labels (animal_tag, stt_timestamp, stp_timestamp, activity, source) VALUES ('B7', '2019-08-02T19:40:00.000Z', '2019-08-02T19:40:02.000Z', 'flying', 'obs.xml')");
            return new FormExtraction(home.Start);
        }

        public static string[] Run(FormExtraction form, params DialogResult[] answers)
        {
            // The answers go to the dialogs in the order they appear, and the texts are copied out
            // before DialogAnswers is disposed.
            using (var dialogs = new DialogAnswers(answers))
            {
                TestHome.Call(form, "RunExtractionButton_Click", null, null);
                return dialogs.Texts.ToArray();
            }
        }

        public static T Control<T>(FormExtraction form, string name)
        {
            // The cast throws if the named field holds another type.
            return (T)TestHome.Get(form, name);
        }

        [Fact]
        public void AccFeaturesPerWindowWithCoveringLabel()
        {
            using (var home = new TestHome())
            using (var form = Prepare(home, "Acc"))
            {
                // By default only labelled windows are written, and here that is the single 1 s
                // window starting at 19:40:01.
                Assert.Contains("Feature extraction complete", Run(form).Last());
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM acc_features WHERE timestamp = '2019-08-02T19:40:01.000Z' AND label = 'flying' AND window_size_sec = 1"));
                // The labelled window holds second 1: x = 0.2 + 0.00..0.04, mean 0.22.
                Assert.Equal(0.22, home.Double("SELECT acc_X_mean FROM acc_features"), 4);
                // z is 1.0 in every generated row.
                Assert.Equal(1.0, home.Double("SELECT acc_Z_mean FROM acc_features"), 4);

                // A second run replaces the earlier rows instead of adding to them.
                Run(form);
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM acc_features"));

                Control<CheckBox>(form, "OnlyLabeledCheckBox").Checked = false;
                Run(form);
                // With every window written, three seconds give three windows, two of them
                // unlabelled.
                Assert.Equal(3, home.Count("SELECT COUNT(*) FROM acc_features"));
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM acc_features WHERE label IS NULL"));

                Control<CheckBox>(form, "OnlyLabeledCheckBox").Checked = true;
                Control<RadioButton>(form, "LabelOverlapsEndRadioButton").Checked = true;
                Run(form);
                // With the overlaps-end option, two windows take the flying label.
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM acc_features WHERE label = 'flying'"));
            }
        }

        [Fact]
        public void AccCrossingsAreCountedInTimeOrder()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Seven seconds at 25 Hz, x and z at 0.5 in even seconds and 1.5 in odd ones: each
                // 5 s window crosses its mean and 1 four times. Later windows wrap the ring buffer.
                var lines = Enumerable.Range(0, 7 * 25).Select(i =>
                    "2019,8,2,19,40," + (i / 25) + "," + (i % 25 * 40) + ",,,NF," + (i / 25 % 2 + 0.5) + ",0.2," + (i / 25 % 2 + 0.5) + ",1010,-1,-1");
                // Imports the seven seconds of data as dataset Cross.
                DatasetImportTests.Import(home, dataset, "Cross", "logbot", DatasetImportTests.WriteInput(home, "cross", "B7.csv", new[] { DatasetImportTests.LogbotHeader }.Concat(lines).ToArray()));
                using (var form = new FormExtraction(home.Start))
                {
                    Control<CheckBox>(form, "OnlyLabeledCheckBox").Checked = false;
                    // A 5 s window over this data gives the three windows counted below.
                    Control<TextBox>(form, "AccWindowSizeTextBox").Text = "5";
                    Assert.Contains("Feature extraction complete", Run(form).Last());
                }
                Assert.Equal(3, home.Count("SELECT COUNT(*) FROM acc_features WHERE acc_X_mc = 4 AND acc_X_1c = 4 AND acc_Z_mc = 4 AND acc_Z_1c = 4"));
                Assert.Equal(3, home.Count("SELECT COUNT(*) FROM acc_features"));
            }
        }

        [Fact]
        public void AccRateMismatchWarnsAndNoStopsTheRun()
        {
            using (var home = new TestHome())
            using (var form = Prepare(home, "Rate"))
            {
                Control<TextBox>(form, "accRateTextBox").Text = "10";
                // The 10 Hz setting disagrees with the 25 Hz data; OK answers the first dialog and
                // No the rate warning.
                string[] texts = Run(form, DialogResult.OK, DialogResult.No);
                Assert.Contains("ACC set to 10 Hz", texts[1]);
                // No further message after No, and no feature rows written.
                Assert.Equal(2, texts.Length);
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM acc_features"));
            }
        }

        [Fact]
        public void GpsFeaturesLeaveUncheckedDistanceSetNull()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Twelve minutes, 25 rows a minute, a fix on each minute's first row moving north.
                var lines = Enumerable.Range(0, 12 * 25).Select(i =>
                    "2019,8,2,19," + (i / 25) + "," + (i % 25 * 2) + ",0," + (i % 25 == 0 ? (34.8 + 0.01 * (i / 25)) + ",135.5,G3," : ",,NF,") + "0.1,0.2,1.0,1010,-1,-1");
                DatasetImportTests.Import(home, dataset, "Gps", "logbot", DatasetImportTests.WriteInput(home, "gps", "B7.csv", new[] { DatasetImportTests.LogbotHeader }.Concat(lines).ToArray()));
                using (var form = new FormExtraction(home.Start))
                {
                    Control<RadioButton>(form, "ExtractGPSRadioButton").Checked = true;
                    Control<CheckBox>(form, "OnlyLabeledCheckBox").Checked = false;
                    // GPS mode, every window, and the Manhattan distance switched off.
                    Control<CheckBox>(form, "ManhCheckBox").Checked = false;
                    Assert.Contains("Feature extraction complete", Run(form).Last());
                }
                // Twelve minutes give three 10-minute windows here.
                Assert.Equal(3, home.Count("SELECT COUNT(*) FROM gps_features WHERE window_size_min = 10"));
                // The unchecked Manhattan column stays NULL while the Euclidean one is filled in
                // every row.
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM gps_features WHERE gps_manh_distance IS NOT NULL OR gps_eucl_distance IS NULL"));
            }
        }

        [Fact]
        public void GpsManhattanDistanceScalesLongitudeWithLatitude()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Twelve minutes at latitude 60, a fix each minute 0.01 degrees further east.
                var lines = Enumerable.Range(0, 12 * 25).Select(i =>
                    "2019,8,2,19," + (i / 25) + "," + (i % 25 * 2) + ",0," + (i % 25 == 0 ? "60," + (135.5 + 0.01 * (i / 25)) + ",G3," : ",,NF,") + "0.1,0.2,1.0,1010,-1,-1");
                DatasetImportTests.Import(home, dataset, "East", "logbot", DatasetImportTests.WriteInput(home, "east", "B7.csv", new[] { DatasetImportTests.LogbotHeader }.Concat(lines).ToArray()));
                using (var form = new FormExtraction(home.Start))
                {
                    // GPS mode over every window, with the Manhattan option left at its default.
                    Control<RadioButton>(form, "ExtractGPSRadioButton").Checked = true;
                    Control<CheckBox>(form, "OnlyLabeledCheckBox").Checked = false;
                    Assert.Contains("Feature extraction complete", Run(form).Last());
                }
                // Due east the taxicab and straight-line distances agree.
                Assert.Equal(3, home.Count("SELECT COUNT(*) FROM gps_features WHERE ABS(gps_manh_distance - gps_eucl_distance) < 0.001 AND gps_eucl_distance > 0"));
            }
        }

        [Fact]
        public void InvalidInputAndOverwriteCancelLeaveTablesAlone()
        {
            using (var home = new TestHome())
            using (var form = Prepare(home, "Invalid"))
            {
                // A sentinel row shows later whether the table was touched.
                home.Exec("INSERT INTO acc_features (logger_id, animal_tag, timestamp) VALUES (1, 'B7', 'kept')");
                Control<TextBox>(form, "accRateTextBox").Text = "fast";
                Assert.Contains("Invalid integer passed for ACC sample rate", Run(form)[1]);
                // An invalid rate is reported and the box is reset to 1.
                Assert.Equal("1", Control<TextBox>(form, "accRateTextBox").Text);

                // 25 Hz for 11 s is over the extraction's 255-sample buffer.
                Control<TextBox>(form, "accRateTextBox").Text = "25";
                Control<TextBox>(form, "AccWindowSizeTextBox").Text = "11";
                Assert.Contains("Currently limited to 255 ACC samples per window", Run(form)[1]);

                Control<RadioButton>(form, "ExtractGPSRadioButton").Checked = true;
                Control<TextBox>(form, "gpsRateTextBox").Text = "0";
                // Zero samples per minute is rejected like a non-integer and also reset to 1.
                Assert.Contains("Invalid integer passed for gps samples per min", Run(form)[1]);
                Assert.Equal("1", Control<TextBox>(form, "gpsRateTextBox").Text);

                // Cancel on the first dialog ends the run with that one text, leaving the sentinel
                // and the empty GPS table as they were.
                Assert.Single(Run(form, DialogResult.Cancel));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM acc_features WHERE timestamp = 'kept'"));
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM gps_features"));
            }
        }

        [Fact]
        public void CancelOrFailureRollsTheExtractionBack()
        {
            // Resets the event shared with DatasetMaintenanceTests before registering the
            // function.
            DatasetMaintenanceTests.WaitForCancel.Pressed.Reset();
            System.Data.SQLite.SQLiteFunction.RegisterFunction(typeof(DatasetMaintenanceTests.WaitForCancel));
            using (var home = new TestHome())
            using (var form = Prepare(home, "Cancel"))
            {
                // The sentinel must survive both the cancelled and the failed run.
                home.Exec("INSERT INTO acc_features (logger_id, animal_tag, timestamp) VALUES (1, 'B7', 'kept')");
                // Holds the extraction worker before each insert until the test has pressed
                // Cancel.
                home.Exec("CREATE TRIGGER hold BEFORE INSERT ON acc_features BEGIN SELECT wait_for_cancel(); END");
                using (var answers = new DialogAnswers())
                {
                    // Presses the progress window's first button as Cancel and then releases the
                    // held insert; other dialogs are left unhandled.
                    answers.Handle = dialog =>
                    {
                        var progress = dialog as FormProgressBar;
                        if (progress != null)
                        {
                            progress.Controls.OfType<Button>().First().PerformClick();
                            DatasetMaintenanceTests.WaitForCancel.Pressed.Set();
                        }
                        return progress != null;
                    };
                    TestHome.Call(form, "RunExtractionButton_Click", null, null);
                    Assert.Contains("Feature extraction aborted", answers.Texts.Last());
                }
                // Cancelling rolls back the whole run, so the earlier row is not lost.
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM acc_features WHERE timestamp = 'kept'"));

                // A failing insert rolls back too and still closes the progress window.
                home.Exec("DROP TRIGGER hold");
                // RAISE(ABORT) makes every insert fail.
                home.Exec("CREATE TRIGGER fail BEFORE INSERT ON acc_features BEGIN SELECT RAISE(ABORT, 'disk full'); END");
                Assert.Contains("Feature extraction aborted", Run(form).Last());
                // Only the sentinel remains after the failed run.
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM acc_features"));
            }
        }
    }
}
