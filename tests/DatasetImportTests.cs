/*
 * Exercises the Dataset window's import, load, class and label handlers against a temporary home
 * directory. Each test writes input files, then sets the window's private fields and control texts
 * through TestHome and calls a private method or click handler by name. It then counts rows in the
 * dataset database with SQL. A DialogAnswers scope plays the user: its queued results and Handle
 * callback answer the windows and message boxes that open, and its Texts list records the messages
 * in the order they were shown. The helpers write Logbot CSV files, MJPEG videos and XML labels,
 * and Import sets the same fields the import buttons set before ImportDataset runs.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OpenCvSharp;
using Xunit;

namespace BioTagger.Tests
{
    /// <summary>
    /// Import jobs of the Dataset window, run below the folder dialog exactly as the buttons run
    /// them: the handler's fields are set and FormDataset.ImportDataset() is called.
    /// </summary>
    public class DatasetImportTests
    {
        /// <summary>
        /// Column header of a Logbot CSV file. Substring(5) drops the five characters "Year," for
        /// files whose rows carry no year.
        /// </summary>
        public const string LogbotHeader = "Year,Month,Day,Hour,Min,Sec,Msec,Lat(GPS),Lon(GPS),Status(GPS),AccX,AccY,AccZ,WatPress,CameraCount,ActivityClass";

        public static string WriteInput(TestHome home, string folder, string file, params string[] lines)
        {
            string dir = Path.Combine(home.Dir, "input", folder);
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, file), lines);
            return dir;
        }

        /// <summary>Two seconds of Logbot rows at 2 Hz for one animal, with GPS and camera 1.</summary>
        public static string WriteLogbot(TestHome home, string folder, string animal, bool withYear = true)
        {
            // Row i has second i/2 and millisecond i%2*500, so i = 0..3 gives 19:40:00.000,
            // 00.500, 01.000 and 01.500 on August 2. AccX is 0.1*i, and every row has the GPS fix
            // and camera count 1.
            var lines = Enumerable.Range(0, 4).Select(i =>
                (withYear ? "2019," : "") + "8,2,19,40," + (i / 2) + "," + (i % 2 * 500) + ",34.8,135.5,G3," + (0.1 * i) + ",0.2,1.0,1010,1,2");
            // The file is named after the animal. The tests expect animal tag B7 from B7.csv, and
            // D4 from both D4.a.csv and D4.b.csv.
            return WriteInput(home, folder, animal + ".csv", new[] { withYear ? LogbotHeader : LogbotHeader.Substring(5) }.Concat(lines).ToArray());
        }

        /// <summary>
        /// An MJPEG AVI of grey frames. Kept out of the test bodies: Mono loads OpenCV's native
        /// library when it compiles a method that uses it, and it must come after the first window.
        /// </summary>
        public static void WriteVideo(string path, int frames, int width, int height)
        {
            // Every frame is the same mid-grey three-channel image written at 5 frames per second.
            // OpenCvSharp.Size takes width first, while the Mat constructor takes rows (height)
            // first.
            using (var writer = new VideoWriter(path, FourCC.MJPG, 5, new OpenCvSharp.Size(width, height)))
            using (var frame = new Mat(height, width, MatType.CV_8UC3, Scalar.All(128)))
            {
                for (int i = 0; i < frames; i++)
                {
                    writer.Write(frame);
                }
            }
        }

        /// <summary>
        /// Sets each field the import buttons fill before ImportDataset: the name text, the source
        /// folder, whether to add to the loaded dataset, the source kind ("axytrek" or "logbot")
        /// and whether to import video. The answers given are handed to the DialogAnswers scope,
        /// which ends when ImportDataset returns.
        /// </summary>
        public static FormDataset Import(TestHome home, FormDataset dataset, string name, string source, string folder, bool add = false, bool video = false, params DialogResult[] answers)
        {
            ((TextBox)TestHome.Get(dataset, "DatasetNameTextBox")).Text = name;
            TestHome.Set(dataset, "rawDataDirectory", folder);
            TestHome.Set(dataset, "add_data_to_existing", add);
            TestHome.Set(dataset, "data_source", source);
            TestHome.Set(dataset, "import_video", video);
            using (new DialogAnswers(answers))
            {
                TestHome.Call(dataset, "ImportDataset");
            }
            return dataset;
        }

        [Fact]
        public void AxytrekImportCreatesDatasetAndEnablesTools()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Axytrek rows are semicolon-separated, with date and time in separate columns,
                // and the time may omit milliseconds.
                string folder = WriteInput(home, "axy", "A1.csv", "Date;Time;X;Y;Z;Pressure;location-lat;location-lon",
                    "2018/07/03;17:07:03.800;-0.31;0.50;-0.56;1002;34.81942;135.52971",
                    "2018/07/03;17:07:04;-0.30;0.40;-0.50;1003;34.81943;135.52972",
                    "2018/07/03;17:07:04.800;-0.30;0.40;-0.50;1003;34.81943;135.52972");
                Import(home, dataset, "Axy", "axytrek", folder);

                Assert.True(File.Exists(home.DatasetFile("Axy")));
                Assert.Equal("Axy", home.Start.datasetName);
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM raw_data WHERE animal_tag = 'A1' AND acc_x IS NOT NULL"));
                // One file gives exactly one logger, axy0001, and four rows in devices.
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM logging_devices WHERE logger_tag = 'axy0001'"));
                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM devices"));
                // The expected capture hour is the first row's time cut to the hour: 17:07:03.800
                // becomes 2018-07-03T17:00:00.000Z, in ISO form with milliseconds and Z.
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM capture_times WHERE date_hour_timestamp = '2018-07-03T17:00:00.000Z'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM configuration WHERE capture_begin = '2018-07-03T17:00:00.000Z'"));
                // The asserts below expect closing the Dataset window to put the dataset name into
                // the start window's title and to enable its Labeling button.
                dataset.Show();
                dataset.Close();
                Assert.Contains("Axy", home.Start.Text);
                Assert.True(((Button)TestHome.Get(home.Start, "LabelingButton")).Enabled);
            }
        }

        [Fact]
        public void ImportRefusesInvalidAndExistingNames()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // An empty file under the dataset's name is enough for the name to count as taken.
                File.WriteAllText(home.DatasetFile("Taken"), "");
                var name = (TextBox)TestHome.Get(dataset, "DatasetNameTextBox");
                // No results are queued, so the recorded texts are read in order: the first from
                // the Axytrek button, the second from the Logbot button.
                using (var answers = new DialogAnswers())
                {
                    // The space makes the name invalid, and each button handler checks the name
                    // itself.
                    name.Text = "bad name";
                    TestHome.Call(dataset, "ImportAxytrekButton_Click", null, null);
                    name.Text = "Taken";
                    TestHome.Call(dataset, "ImportLogbotButton_Click", null, null);
                    Assert.Contains("Invalid dataset name", answers.Texts[0]);
                    Assert.Contains("already exists", answers.Texts[1]);
                }
            }
        }

        [Fact]
        public void LogbotImportWithVideoWritesFramesAndVideoRow()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                string folder = WriteLogbot(home, "lb", "B7");
                // The video sits in a subfolder named after the animal, next to B7.csv.
                Directory.CreateDirectory(Path.Combine(folder, "B7"));
                WriteVideo(Path.Combine(folder, "B7", "PBOT0001.avi"), 3, 32, 24);
                // At 5 frames per second the three frames fall 200 ms apart, which gives the 000,
                // 200 and 400 in the expected file names.
                TestHome.Set(dataset, "video_frame_rate", 5);
                Import(home, dataset, "Lb", "logbot", folder, video: true);

                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM raw_data WHERE latitude IS NOT NULL"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM devices WHERE device_type = 'cam'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM videos WHERE animal_tag = 'B7' AND framerate = 5 AND frame_count = 3"));
                // Frames go under images/<dataset>/<animal>/<year>/<month>/<day>/<hour>/<minute>.
                // Here that is 2019-08-02 19:40, the time of the first Logbot row, and each file
                // is named date_time_milliseconds.jpg.
                string minute = Path.Combine(home.Dir, "images", "Lb", "B7", "2019", "08", "02", "19", "40");
                Assert.Equal(new[] { "20190802_194000_000.jpg", "20190802_194000_200.jpg", "20190802_194000_400.jpg" },
                    Directory.GetFiles(minute).Select(Path.GetFileName).OrderBy(f => f).ToArray());
            }
        }

        [Fact]
        public void LogbotImportWithoutYearAsksForIt()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            using (var answers = new DialogAnswers())
            {
                // Handle sees each form that opens and returns true for the one it answers.
                // FormYear's Controls[0] is its year spinner because FormYear adds it first, and
                // OK lets the import go on.
                answers.Handle = form =>
                {
                    var year = form as FormYear;
                    if (year == null) return false;
                    ((NumericUpDown)year.Controls[0]).Value = 2017;
                    year.DialogResult = DialogResult.OK;
                    return true;
                };
                Import(home, dataset, "NoYear", "logbot", WriteLogbot(home, "ny", "C3", withYear: false));
                // All four rows take year 2017 with the file's 08-02 19:40 times.
                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM raw_data WHERE timestamp LIKE '2017-08-02T19:40:0%'"));
            }
        }

        [Fact]
        public void CancelledImportsKeepNothing()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Cancel in the year dialog.
                using (var answers = new DialogAnswers())
                {
                    // Only FormYear is claimed. The assignment inside the comparison sets Cancel,
                    // and the comparison is always true, so the dialog is answered.
                    answers.Handle = form => form is FormYear && (form.DialogResult = DialogResult.Cancel) == DialogResult.Cancel;
                    Import(home, dataset, "NoYear", "logbot", WriteLogbot(home, "ny", "C3", withYear: false));
                    Assert.Contains(answers.Texts, t => t.Contains("Data import aborted"));
                }
                // The cancelled import leaves no dataset file behind.
                Assert.False(File.Exists(home.DatasetFile("NoYear")));

                // Cancel in the progress window while video frames are written.
                string folder = WriteLogbot(home, "lb", "B7");
                Directory.CreateDirectory(Path.Combine(folder, "B7"));
                // At 100 frames per second the 300 frames of 320 by 240 span three seconds, 10 ms
                // apart.
                WriteVideo(Path.Combine(folder, "B7", "PBOT0001.avi"), 300, 320, 240);
                TestHome.Set(dataset, "video_frame_rate", 100);
                using (var answers = new DialogAnswers())
                {
                    answers.Handle = form =>
                    {
                        var progress = form as FormProgressBar;
                        // FormProgressBar holds one Button, its Cancel button. Clicking it sets
                        // abort_transaction, which the worker reads; only the window whose caption
                        // begins with Converting is cancelled, but every progress window is
                        // claimed.
                        if (progress != null && progress.Text.StartsWith("Converting"))
                        {
                            progress.Controls.OfType<Button>().First().PerformClick();
                        }
                        return progress != null;
                    };
                    TestHome.Set(dataset, "import_video", true);
                    ((TextBox)TestHome.Get(dataset, "DatasetNameTextBox")).Text = "Video";
                    TestHome.Set(dataset, "rawDataDirectory", folder);
                    TestHome.Set(dataset, "data_source", "logbot");
                    TestHome.Call(dataset, "ImportDataset");
                    Assert.Contains(answers.Texts, t => t.Contains("Data import aborted"));
                }
                Assert.False(File.Exists(home.DatasetFile("Video")));
                // The images/Video folder must still exist, because GetFiles throws on a missing
                // folder, yet it must hold no .jpg file.
                Assert.Empty(Directory.GetFiles(Path.Combine(home.Dir, "images", "Video"), "*.jpg", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void AddDataGoesToTheLoadedDatasetOnly()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                string folder = WriteLogbot(home, "lb", "B7");
                using (var answers = new DialogAnswers())
                {
                    // With add set and no dataset loaded, the import stops with a message asking
                    // for a dataset first.
                    Import(home, dataset, "", "logbot", folder, add: true);
                    Assert.Contains("before attempting to add new data", answers.Texts[0]);
                }
                // Importing Base loads it, so the later add calls with an empty name write into
                // Base.
                Import(home, dataset, "Base", "axytrek", WriteInput(home, "axy", "A1.csv", "Date;Time;X;Y;Z;Pressure;location-lat;location-lon",
                    "2018/07/03;17:07:03.800;-0.31;0.50;-0.56;1002;34.81942;135.52971"));
                Import(home, dataset, "", "logbot", folder, add: true);
                // Two animals, A1 and B7, and raw_data holds one Axytrek row plus the four Logbot
                // rows.
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM animals"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM logging_devices WHERE animal_tag = 'B7' AND logger_tag = 'lb0001'"));
                Assert.Equal(5, home.Count("SELECT COUNT(*) FROM raw_data"));

                // Two files of one animal become two loggers, each with its own hours.
                string two = WriteInput(home, "two", "D4.a.csv", LogbotHeader, "2019,8,2,19,40,0,0,34.8,135.5,G3,0.1,0.2,1.0,1010,1,2");
                WriteInput(home, "two", "D4.b.csv", LogbotHeader, "2019,8,2,20,40,0,0,34.8,135.5,G3,0.1,0.2,1.0,1010,1,2");
                // Two files for D4 sit in one folder. The queued Yes answers the message this
                // raises, and each file becomes its own logger, starting at 19:00 and at 20:00.
                Import(home, dataset, "", "logbot", two, true, false, DialogResult.Yes);
                // Each D4 logger's capture hour equals its date_hour_stt, and the next assert
                // allows only those two capture rows.
                Assert.Equal(2, home.Count("SELECT COUNT(DISTINCT c.logger_id) FROM capture_times c JOIN logging_devices l USING (logger_id) WHERE l.animal_tag = 'D4' AND c.date_hour_timestamp = l.date_hour_stt"));
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM capture_times c JOIN logging_devices l USING (logger_id) WHERE l.animal_tag = 'D4'"));
            }
        }

        [Fact]
        public void LoadRefusesFilesThatAreNotDatasets()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                // Builds a valid, empty dataset file named Saved for the retried load.
                TestHome.Call(dataset, "CreateDataset", "Saved");
                string notDataset = Path.Combine(home.Dir, "notes.sqlite");
                File.WriteAllText(notDataset, "just some text, not a database at all.......................................");
                // Retry answers the refusal and OK answers the success message. FilePath is the
                // path the open dialog returns.
                using (var answers = new DialogAnswers(DialogResult.Retry, DialogResult.OK) { FilePath = notDataset })
                {
                    // Once the first message is recorded, the open dialog is switched to the real
                    // dataset, so the retried load succeeds. Returning false leaves every form to
                    // the queued answers.
                    answers.Handle = form =>
                    {
                        if (answers.Texts.Count == 1) answers.FilePath = home.DatasetFile("Saved");
                        return false;
                    };
                    TestHome.Call(dataset, "LoadSqliteButton_Click", null, null);
                    Assert.Contains("not a BioTagger database file", answers.Texts[0]);
                    Assert.Contains("Dataset loaded", answers.Texts[1]);
                }
                Assert.Equal("Saved", home.Start.datasetName);
                Assert.Equal("Current dataset: Saved", ((Label)TestHome.Get(dataset, "CurrentLoadedLabel")).Text);

                // Cancel after a refused file: no dataset is left, and the still enabled Compact
                // button refuses to run.
                using (var answers = new DialogAnswers(DialogResult.Cancel) { FilePath = notDataset })
                {
                    // Cancel on the refusal ends loading with no dataset, so Compact stops with
                    // its own message, which is the last one recorded.
                    TestHome.Call(dataset, "LoadSqliteButton_Click", null, null);
                    TestHome.Call(dataset, "CompactDatabaseButton_Click", null, null);
                    Assert.Contains("before attempting to compact database", answers.Texts.Last());
                }
                Assert.Equal("BioTagger - No dataset Loaded", home.Start.Text);
            }
        }

        [Fact]
        public void ClassesAreStoredRemovedAndReloaded()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                TestHome.Call(dataset, "CreateDataset", "Classes");
                // Opening the new file loads its empty class list before classes are added.
                TestHome.Call(dataset, "OpenDataset", home.DatasetFile("Classes"));
                dataset.Show();
                // Maps the imported value 2 to diving, the class that is removed below.
                home.Exec("INSERT INTO imported_activities (imported_value, activity) VALUES (2, 'diving')");
                var text = (TextBox)TestHome.Get(dataset, "AddClassTextBox");
                var list = (ListBox)TestHome.Get(dataset, "ClassListBox");
                // The blank name stores nothing, so only flying and diving reach activities.
                foreach (string name in new[] { "flying", "diving", " " })
                {
                    text.Text = name;
                    TestHome.Call(dataset, "AddClassButton_Click", null, null);
                }
                // Lets the list box take in the added items before one is selected.
                Application.DoEvents();
                list.SelectedItem = "diving";
                // Removing diving puts its name back into the text box, deletes its row from
                // activities, and sets the imported mapping that pointed to it to an empty string.
                TestHome.Call(dataset, "RemoveClassButton_Click", null, null);
                Assert.Equal("diving", text.Text);
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM activities WHERE activity = 'flying'"));
                Assert.Equal(0, home.Count("SELECT COUNT(*) FROM activities WHERE activity <> 'flying'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM imported_activities WHERE activity = ''"));

                // Reopening the file rebuilds the list from activities alone.
                TestHome.Call(dataset, "OpenDataset", home.DatasetFile("Classes"));
                Assert.Equal(new object[] { "flying" }, list.Items.Cast<object>().ToArray());
                dataset.Close();
            }
        }

        [Fact]
        public void LabelsImportFromXmlWithNewClassAndOverlapRule()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                Import(home, dataset, "Labels", "logbot", WriteLogbot(home, "lb", "B7"));
                string xml = Path.Combine(home.Dir, "input", "observer1.xml");
                // Two flying labels overlap, 00.000 to 01.000 and 00.500 to 02.000, and a resting
                // label starts at 01.000.
                File.WriteAllText(xml, "<DataContainer>" +
                    Label("flying", "B7", "2019-08-02T19:40:00.000Z", "2019-08-02T19:40:01.000Z") +
                    Label("flying", "B7", "2019-08-02T19:40:00.500Z", "2019-08-02T19:40:02.000Z") +
                    Label("resting", "B7", "2019-08-02T19:40:01.000Z", "2019-08-02T19:40:03.000Z") +
                    "</DataContainer>");
                // The queued answers follow the order of the messages: a question naming flying,
                // the overlap notice, then a further Yes. The last text reports two labels
                // imported.
                using (var answers = new DialogAnswers(DialogResult.Yes, DialogResult.OK, DialogResult.Yes) { FilePath = xml })
                {
                    TestHome.Call(dataset, "ImportLabelsButton_Click", null, null);
                    Assert.Contains("flying", answers.Texts[0]);
                    Assert.Contains("Overlapping label", answers.Texts[1]);
                    Assert.Contains("2 labels imported", answers.Texts.Last());
                }
                // source holds the XML file's name without its folder.
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM labels WHERE source = 'observer1.xml' AND animal_tag = 'B7'"));
                // Two labels are kept and resting is one of them, with the start time as written
                // in the file.
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM labels WHERE activity = 'resting' AND stt_timestamp = '2019-08-02T19:40:01.000Z'"));
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM activities"));

                // A label element without its target ends the import as failed; nothing is stored.
                string broken = Path.Combine(home.Dir, "input", "broken.xml");
                // The labellist has an eventtype but no target, start or end.
                File.WriteAllText(broken, "<DataContainer><labellist><eventtype>flying</eventtype></labellist></DataContainer>");
                // No answers the first message. The recorded texts then show the failure and the
                // cancellation, and the label count stays at two.
                using (var answers = new DialogAnswers(DialogResult.No) { FilePath = broken })
                {
                    TestHome.Call(dataset, "ImportLabelsButton_Click", null, null);
                    Assert.Contains("Label import failed", answers.Texts[1]);
                    Assert.Contains("XML import cancelled", answers.Texts.Last());
                }
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM labels"));
            }
        }

        public static string Label(string eventType, string target, string start, string end)
        {
            // Elements come in the order eventtype, start, end, target, and the values are
            // inserted as given.
            return "<labellist><eventtype>" + eventType + "</eventtype><start>" + start + "</start><end>" + end + "</end><target>" + target + "</target></labellist>";
        }

        [Fact]
        public void FormatButtonsShowTheirExamples()
        {
            using (var home = new TestHome())
            using (var dataset = new FormDataset(home.Start))
            {
                dataset.Show();
                // Each handler opens a window with an example of its format.
                foreach (string handler in new[] { "AxyFormatButton2_Click", "LogbotFormatButton2_Click", "XmlFormatButton_Click" })
                {
                    TestHome.Call(dataset, handler, null, null);
                }
                // Joins every open form's title and control texts so that the asserts can search
                // all the examples at once.
                string shown = string.Join("\n", Application.OpenForms.Cast<Form>().Select(f => f.Text + ":" + string.Join("", f.Controls.Cast<Control>().Select(c => c.Text))));
                Assert.Contains("Date;Time;X;Y;Z;Pressure;location-lat;location-lon", shown);
                Assert.Contains("Year,Month,Day,Hour,Min,Sec,Msec,Lat(GPS),Lon(GPS),Status(GPS),AccX", shown);
                Assert.Contains("<eventtype>flying</eventtype>", shown);
                dataset.Close();
            }
        }
    }
}
