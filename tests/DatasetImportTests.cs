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
            var lines = Enumerable.Range(0, 4).Select(i =>
                (withYear ? "2019," : "") + "8,2,19,40," + (i / 2) + "," + (i % 2 * 500) + ",34.8,135.5,G3," + (0.1 * i) + ",0.2,1.0,1010,1,2");
            return WriteInput(home, folder, animal + ".csv", new[] { withYear ? LogbotHeader : LogbotHeader.Substring(5) }.Concat(lines).ToArray());
        }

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
                string folder = WriteInput(home, "axy", "A1.csv", "Date;Time;X;Y;Z;Pressure;location-lat;location-lon",
                    "2018/07/03;17:07:03.800;-0.31;0.50;-0.56;1002;34.81942;135.52971",
                    "2018/07/03;17:07:04.800;-0.30;0.40;-0.50;1003;34.81943;135.52972");
                Import(home, dataset, "Axy", "axytrek", folder);

                Assert.True(File.Exists(home.DatasetFile("Axy")));
                Assert.Equal("Axy", home.Start.datasetName);
                Assert.Equal(2, home.Count("SELECT COUNT(*) FROM raw_data WHERE animal_tag = 'A1' AND acc_x IS NOT NULL"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM logging_devices WHERE logger_tag = 'axy0001'"));
                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM devices"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM capture_times WHERE date_hour_timestamp = '2018-07-03T17:00:00.000Z'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM configuration WHERE capture_begin = '2018-07-03T17:00:00.000Z'"));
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
                File.WriteAllText(home.DatasetFile("Taken"), "");
                var name = (TextBox)TestHome.Get(dataset, "DatasetNameTextBox");
                using (var answers = new DialogAnswers())
                {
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
                Directory.CreateDirectory(Path.Combine(folder, "B7"));
                using (var writer = new VideoWriter(Path.Combine(folder, "B7", "PBOT0001.avi"), FourCC.MJPG, 5, new OpenCvSharp.Size(32, 24)))
                using (var frame = new Mat(24, 32, MatType.CV_8UC3, Scalar.All(128)))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        writer.Write(frame);
                    }
                }
                TestHome.Set(dataset, "video_frame_rate", 5);
                Import(home, dataset, "Lb", "logbot", folder, video: true);

                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM raw_data WHERE latitude IS NOT NULL"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM devices WHERE device_type = 'cam'"));
                Assert.Equal(1, home.Count("SELECT COUNT(*) FROM videos WHERE animal_tag = 'B7' AND framerate = 5 AND frame_count = 3"));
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
                answers.Handle = form =>
                {
                    var year = form as FormYear;
                    if (year == null) return false;
                    ((NumericUpDown)year.Controls[0]).Value = 2017;
                    year.DialogResult = DialogResult.OK;
                    return true;
                };
                Import(home, dataset, "NoYear", "logbot", WriteLogbot(home, "ny", "C3", withYear: false));
                Assert.Equal(4, home.Count("SELECT COUNT(*) FROM raw_data WHERE timestamp LIKE '2017-08-02T19:40:0%'"));
            }
        }
    }
}
