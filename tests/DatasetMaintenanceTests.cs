/*
 * Tests the Dataset window's export, compaction and deletion jobs by calling its private button
 * handlers by name through TestHome.Call, with DialogAnswers collecting each message text and
 * answering the dialogs. Each test builds a fresh TestHome and a two-animal dataset with
 * TwoAnimals, then checks the outcome with SQL counts through home.Count and with files under the
 * home's export and images folders. Choose is plugged into DialogAnswers.Handle to tick entries in
 * the delete dialog and press OK. WaitForCancel is a SQLite scalar function that a test trigger
 * calls to hold a worker mid-job until the test has pressed Cancel; its static event is shared
 * with ExtractionTests, so each user resets it first.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BioTagger.Tests
{
    /// <summary>
    /// Export and maintenance jobs of the Dataset window, run through their button handlers on a
    /// dataset imported from two Logbot files (animals B7 and C3).
    /// </summary>
    public class DatasetMaintenanceTests
    {
        /// <summary>
        /// Both Logbot files are written under the same dataset name, and the import reads the
        /// folder returned by the second write.
        /// </summary>
        public static FormDataset TwoAnimals(TestHome home, string name)
        {
            var dataset = new FormDataset(home.Start);
            DatasetImportTests.WriteLogbot(home, name, "B7");
            string folder = DatasetImportTests.WriteLogbot(home, name, "C3");
            DatasetImportTests.Import(home, dataset, name, "logbot", folder);
            // Adds one label per animal inside the first two seconds, both with source obs.xml,
            // which the label export test later finds in the written XML.
            home.Exec("INSERT INTO labels (animal_tag, stt_timestamp, stp_timestamp, activity, source) VALUES " +
                "('B7', '2019-08-02T19:40:00.000Z', '2019-08-02T19:40:00.600Z', 'flying', 'obs.xml'), " +
                "('C3', '2019-08-02T19:40:01.000Z', '2019-08-02T19:40:01.500Z', 'resting', 'obs.xml')");
            // Creates an images folder for B7 so the delete tests can check that deleting B7
            // removes it and that a cancelled delete keeps it.
            Directory.CreateDirectory(Path.Combine(home.Dir, "images", name, "B7", "2019"));
            return dataset;
        }

        /// <summary>Checks the named entries of the delete dialog and presses OK.</summary>
        public static bool Choose(Form form, params string[] entries)
        {
            // Any other form is left untouched and reported as not handled by returning false.
            if (!(form is FormDeleteAnimalData))
            {
                return false;
            }
            var list = form.Controls.OfType<CheckedListBox>().Single();
            foreach (string entry in entries)
            {
                // Entries must match the list text exactly, such as "B7" or "lb0001 (B7)"; an
                // unknown entry gives IndexOf -1, which SetItemChecked rejects with an exception.
                list.SetItemChecked(list.Items.IndexOf(entry), true);
            }
            form.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            return true;
        }

        [Fact]
        public void ExportedLabelsImportIntoAFreshCopy()
        {
            using (var home = new TestHome())
            {
                using (var dataset = TwoAnimals(home, "Orig"))
                using (var answers = new DialogAnswers())
                {
                    // Handlers are invoked with a null sender and null event args, so they must
                    // not depend on either.
                    TestHome.Call(dataset, "ExportLabelsButton_Click", null, null);
                    Assert.Contains("Finished writing labels", answers.Texts.Last());
                }
                // Single requires exactly one export file matching the name prefix, whatever
                // suffix the export appends.
                string xml = Directory.GetFiles(Path.Combine(home.Dir, "export"), "Orig_labels_*.xml").Single();
                Assert.Contains("<source>obs.xml</source>", File.ReadAllText(xml));
                using (var copy = new FormDataset(home.Start))
                {
                    // The copy is imported from the same input folder as the original, so its
                    // animal tags and timestamps match and the exported labels can be attached to
                    // them.
                    DatasetImportTests.Import(home, copy, "Copy", "logbot", Path.Combine(home.Dir, "input", "Orig"));
                    // Two Yes answers go to the import's confirmations, and FilePath supplies the
                    // XML file the import dialog asks for.
                    using (var answers = new DialogAnswers(DialogResult.Yes, DialogResult.Yes) { FilePath = xml })
                    {
                        TestHome.Call(copy, "ImportLabelsButton_Click", null, null);
                    }
                    // Attaching the original dataset lets one query join labels across both
                    // database files.
                    home.Exec("ATTACH DATABASE '" + home.DatasetFile("Orig") + "' AS orig");
                    // Both labels must come back identical in tag, start, stop and activity.
                    Assert.Equal(2, home.Count("SELECT COUNT(*) FROM labels l JOIN orig.labels o USING (animal_tag, stt_timestamp, stp_timestamp, activity)"));
                    Assert.Equal(2, home.Count("SELECT COUNT(*) FROM labels"));

                    home.Exec("DETACH DATABASE orig");
                    // Clearing the labels drives the export down its empty path, whose message is
                    // the first text collected.
                    home.Exec("DELETE FROM labels");
                    using (var answers = new DialogAnswers())
                    {
                        TestHome.Call(copy, "ExportLabelsButton_Click", null, null);
                        Assert.Contains("No labels found", answers.Texts[0]);
                    }
                }
            }
        }

        [Fact]
        public void RawDataExportWritesOneLabelledFilePerLogger()
        {
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "Raw"))
            using (var answers = new DialogAnswers())
            {
                TestHome.Call(dataset, "ExportRawDataToCSVButton_Click", null, null);
                Assert.Contains("Finished writing raw data", answers.Texts.Last());
                // Raw export writes one file per logger, named dataset, raw_data, animal tag and
                // logger id.
                string[] lines = File.ReadAllLines(Path.Combine(home.Dir, "export", "Raw_raw_data_B7_lb0001.csv"));
                // A header line plus the four raw rows of logger lb0001.
                Assert.Equal(5, lines.Length);
                Assert.EndsWith(",label", lines[0]);
                Assert.StartsWith("lb0001,B7,2019-08-02T19:40:00.000Z,0,", lines[1]);
                // A row covered by the B7 flying label carries the activity in its last field, and
                // a row outside every label ends with an empty field.
                Assert.EndsWith(",flying", lines[2]);
                Assert.EndsWith(",", lines[3]);
                Assert.True(File.Exists(Path.Combine(home.Dir, "export", "Raw_raw_data_C3_lb0002.csv")));

                home.Exec("DELETE FROM raw_data");
                TestHome.Call(dataset, "ExportRawDataToCSVButton_Click", null, null);
                // The same DialogAnswers keeps collecting, so the empty-data warning and the
                // cancel message are the last two texts.
                Assert.Contains("No raw data found", answers.Texts[answers.Texts.Count - 2]);
                Assert.Contains("Export cancelled", answers.Texts.Last());
            }
        }

        [Fact]
        public void FeatureExportWritesNonEmptyTables()
        {
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "Feat"))
            {
                using (var answers = new DialogAnswers())
                {
                    TestHome.Call(dataset, "ExportFeaturesToCSVButton_Click", null, null);
                    // On a fresh dataset both feature tables are empty and the export stops with
                    // this message.
                    Assert.Contains("No extracted features", answers.Texts[0]);
                }
                // Two acc rows, one labelled and one with a NULL label, plus one GPS row, so both
                // tables have data to write.
                home.Exec("INSERT INTO acc_features (logger_id, animal_tag, timestamp, window_size_sec, acc_X_mean, label) VALUES " +
                    "(1, 'B7', '2019-08-02T19:40:00.000Z', 1, 0.05, 'flying'), (1, 'B7', '2019-08-02T19:40:01.000Z', 1, 0.25, NULL)");
                home.Exec("INSERT INTO gps_features (logger_id, animal_tag, timestamp, window_size_min) VALUES (2, 'C3', '2019-08-02T19:40:00.000Z', 10)");
                using (var answers = new DialogAnswers())
                {
                    TestHome.Call(dataset, "ExportFeaturesToCSVButton_Click", null, null);
                    Assert.Contains("Finished writing features", answers.Texts.Last());
                }
                string[] files = Directory.GetFiles(Path.Combine(home.Dir, "export"), "Feat_*features_*.csv");
                // One file per non-empty feature table.
                Assert.Equal(2, files.Length);
                string[] acc = File.ReadAllLines(files.Single(f => Path.GetFileName(f).StartsWith("Feat_acc_")));
                Assert.Equal(3, acc.Length);
                // Header plus the two acc rows; logger_id, though inserted, does not lead the
                // header.
                Assert.StartsWith("animal_tag,timestamp,window_size_sec,", acc[0]);
                Assert.StartsWith("B7,2019-08-02T19:40:00.000Z,1,", acc[1]);
                Assert.EndsWith(",flying", acc[1]);
            }
        }

        [Fact]
        public void CompactRunsVacuumAndCloses()
        {
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "Compact"))
            using (var answers = new DialogAnswers())
            {
                // Deleting every raw row leaves free pages in the file for compaction to reclaim.
                home.Exec("DELETE FROM raw_data");
                long before = new FileInfo(home.DatasetFile("Compact")).Length;
                TestHome.Call(dataset, "CompactDatabaseButton_Click", null, null);
                Assert.Contains("Database compaction complete", answers.Texts.Single());
                // After compaction the free-page list is empty and the file has not grown.
                Assert.Equal(0, home.Count("PRAGMA freelist_count"));
                Assert.True(new FileInfo(home.DatasetFile("Compact")).Length <= before);
            }
        }

        [Fact]
        public void DeleteAnimalRemovesItsRowsAndImages()
        {
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "DelA"))
            using (var answers = new DialogAnswers(DialogResult.Yes))
            {
                // Choose ticks B7 in the delete dialog, and the Yes answer goes to the
                // confirmation.
                answers.Handle = form => Choose(form, "B7");
                TestHome.Call(dataset, "DeleteAnimalsButton_Click", null, null);
                Assert.Contains("Animal data deletion completed", answers.Texts.Last());
                // Every table keyed by animal tag loses its B7 rows while C3's rows remain.
                foreach (string table in new[] { "animals", "logging_devices", "raw_data", "labels" })
                {
                    Assert.Equal(0, home.Count("SELECT COUNT(*) FROM " + table + " WHERE animal_tag = 'B7'"));
                    Assert.NotEqual(0, home.Count("SELECT COUNT(*) FROM " + table + " WHERE animal_tag = 'C3'"));
                }
                // B7's logger has logger_id 1, so its devices and capture_times rows must go too.
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM devices WHERE logger_id = 1") + home.Count("SELECT COUNT(*) FROM capture_times WHERE logger_id = 1"));
                Assert.False(Directory.Exists(Path.Combine(home.Dir, "images", "DelA", "B7")));
            }
        }

        [Fact]
        public void DeleteLoggerRemovesItsRowsAndTheAnimalLeftWithout()
        {
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "DelL"))
            using (var answers = new DialogAnswers(DialogResult.Yes))
            {
                // Loggers are listed as logger id followed by the animal tag in brackets.
                answers.Handle = form => Choose(form, "lb0001 (B7)");
                TestHome.Call(dataset, "DeleteLoggersButton_Click", null, null);
                Assert.Contains("Logger data deletion completed", answers.Texts.Last());
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM raw_data WHERE logger_id = 1") + home.Count("SELECT COUNT(*) FROM devices WHERE logger_id = 1"));
                // B7 had only this logger, so its animal row is removed with it.
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM animals WHERE animal_tag = 'B7'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM logging_devices"));
                // C3's logger 2 keeps all four of its raw rows.
                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM raw_data WHERE logger_id = 2"));
                Assert.False(Directory.Exists(Path.Combine(home.Dir, "images", "DelL", "B7")));
            }
        }

        /// <summary>
        /// SQL function a test trigger calls, so a worker waits inside its loop until the test has
        /// pressed Cancel.
        /// </summary>
        [SQLiteFunction(Name = "wait_for_cancel", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class WaitForCancel : SQLiteFunction
        {
            /// <summary>
            /// Static so the trigger's function instance and the test share it; it stays set after
            /// use, so each test resets it before registering the function.
            /// </summary>
            public static readonly System.Threading.ManualResetEvent Pressed = new System.Threading.ManualResetEvent(false);

            public override object Invoke(object[] args)
            {
                // Blocks the calling worker until the test signals, at most 10 s, and returns 0,
                // which the trigger's SELECT discards.
                Pressed.WaitOne(10000);
                return 0;
            }
        }

        [Fact]
        public void CancelledDeleteKeepsTheDataset()
        {
            // An earlier test may have left the event set, which would let the worker pass
            // straight through.
            WaitForCancel.Pressed.Reset();
            // Registers the function so the trigger created below can call wait_for_cancel.
            SQLiteFunction.RegisterFunction(typeof(WaitForCancel));
            using (var home = new TestHome())
            using (var dataset = TwoAnimals(home, "Keep"))
            using (var answers = new DialogAnswers(DialogResult.Yes))
            {
                // The trigger fires before every delete on animals, holding the delete worker
                // inside its loop.
                home.Exec("CREATE TRIGGER hold BEFORE DELETE ON animals BEGIN SELECT wait_for_cancel(); END");
                // For the progress window, clicks its first button as Cancel and only then
                // releases the held worker; any other form is the delete dialog, where both
                // animals are ticked.
                answers.Handle = form =>
                {
                    var progress = form as FormProgressBar;
                    if (progress != null)
                    {
                        progress.Controls.OfType<Button>().First().PerformClick();
                        WaitForCancel.Pressed.Set();
                    }
                    return progress != null || Choose(form, "B7", "C3");
                };
                TestHome.Call(dataset, "DeleteAnimalsButton_Click", null, null);
                Assert.Contains("Animal data deletion cancelled", answers.Texts.Last());
                // Nothing is removed: both animals, all eight raw rows and the images folder
                // remain.
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM animals"));
                Assert.Equal(8, home.Count("SELECT COUNT(*) FROM raw_data"));
                Assert.True(Directory.Exists(Path.Combine(home.Dir, "images", "Keep", "B7")));
            }
        }
    }
}
