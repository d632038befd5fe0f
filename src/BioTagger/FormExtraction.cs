/*
 * Collects feature-extraction settings for the dataset open in the start form, checks them, and
 * passes them to a FeatureExtraction object that does the work. The four feature-type radio
 * buttons decide which option group boxes are enabled. The run handler validates only the fields
 * that belong to the checked type and leaves every other value at a fixed default. For
 * accelerometer runs it first scans up to 2000 raw rows through the start form's SQLite connection
 * and compares the real sampling rate with the one typed in. Each run creates a progress-bar form
 * and passes it to the extractor, and closing this form calls back into the start form.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using BioTagger.BioTagger.utils;

namespace BioTagger
{
    public partial class FormExtraction : Form
    {
        /// <summary>
        /// Owner form that supplies the dataset name and the SQLite connection, and that is called
        /// back when this form closes.
        /// </summary>
        private FormStart start_form;

        public FormExtraction(FormStart start_form)
        {
            this.start_form = start_form;
            InitializeComponent();
            this.Text = "Feature Extraction: " + this.start_form.datasetName;

            // These assignments must follow InitializeComponent, because the combo boxes only
            // exist after it. Each assignment also raises SelectedIndexChanged, so both interval
            // labels are set to sec through their handlers.
            illumRateComboBox.SelectedIndex = 0;
            depthRateComboBox.SelectedIndex = 0;
        }

        private void FormExtraction_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, however it is triggered, and passes false back to the start
            // form.
            start_form.ToggleActiveButtons(false);
        }

        private void OnlyLabeledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void Sim8BitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void MinDepthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The minimum-depth text box and its unit label follow the checkbox. When another
            // handler unchecks the box, for example when GPS is selected, this handler runs as
            // well and disables them.
            if (MinDepthCheckBox.Checked)
            {
                MinDepthTextBox.Enabled = true;
                MinDepthLabel.Enabled = true;
            }
            else
            {
                MinDepthTextBox.Enabled = false;
                MinDepthLabel.Enabled = false;
            }
        }

        private void MaxDepthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Same pairing as for the minimum depth, applied to the maximum-depth text box and its
            // label.
            if (MaxDepthCheckBox.Checked)
            {
                MaxDepthTextBox.Enabled = true;
                MaxDepthLabel.Enabled = true;
            }
            else
            {
                MaxDepthTextBox.Enabled = false;
                MaxDepthLabel.Enabled = false;
            }
        }

        private void RunExtractionButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves the method at once, before a progress form is created or any stored
            // feature is touched.
            if (MessageBox.Show("Warning: running feature extraction will overwrite all features currently stored for this dataset.", "Warning", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The using block disposes the progress form on every exit path, including each
                // early return after a failed validation.
                using (var progress_bar_form = new FormProgressBar("Extracting features...", true))
                {
                    // reset progress bar
                    progress_bar_form.progressBar1.Value = 0;
                    progress_bar_form.progressLabel.Text = "0 %";

                    // data to be passed in
                    bool enableScalableTime = false;
                    // These values are fixed here and are not read from the form. Only the
                    // selected feature type's fields below replace their matching defaults, so a
                    // GPS run still passes accWindowSize 0 and sampleRate 25.
                    int sampleLen = 8;
                    int riseRun = 120;
                    float fptKm = 2;
                    int gpsWindowSize = 0;
                    int accWindowSize = 0;
                    int depthWindowSize = 0;
                    int illumWindowSize = 0;
                    int otherWindowSize = 0;
                    int winSampleRate = 1;
                    int sampleRate = 25;
                    int depthSampleRate = 1;
                    int illumSampleRate = 1;
                    int otherSampleRate = 1;

                    // get extraction type options
                    if (ExtractGPSRadioButton.Checked)
                    {
                        // The GPS rate must be an integer from 1 to 255, because 256 and above are
                        // rejected. Its text box is disabled in the layout, so normally the preset
                        // 1 is what gets parsed. A bad value is reset to 1 and the run stops, so
                        // the user has to press the button again.
                        if (
                            !int.TryParse(gpsRateTextBox.Text, out winSampleRate) ||
                            winSampleRate < 1 ||
                            winSampleRate >= 256 )
                        {
                            gpsRateTextBox.Text = "1";
                            MessageBox.Show("Invalid integer passed for gps samples per min (1-255 valid)");
                            return;
                        }

                        // The !(fptKm > 0) test also rejects a parsed NaN, because NaN fails every
                        // comparison.
                        if (
                            !float.TryParse(FptTextBox.Text, out fptKm) ||
                            !(fptKm > 0)
                        )
                        {
                            MessageBox.Show("Invalid float passed for FPT KM");
                            return;
                        }

                        // The window size must be a positive integer. Unlike the rate fields, a
                        // bad entry here is left in the box for the user to correct.
                        if (
                            !int.TryParse(GPSWindowSizeTextBox.Text, out gpsWindowSize) ||
                            gpsWindowSize <= 0
                        )
                        {
                            MessageBox.Show("Invalid integer passed for GPS window size");
                            return;
                        }
                    }

                    if (ExtractIllumRadioButton.Checked)
                    {
                        // Same 1 to 255 rule as the GPS rate. The illumination rate combo box is
                        // not read here; it only changes the unit label.
                        if (
                            !int.TryParse(illumRateTextBox.Text, out illumSampleRate) ||
                            illumSampleRate < 1 ||
                            illumSampleRate >= 256
                        )
                        {
                            illumRateTextBox.Text = "1";
                            MessageBox.Show("Invalid integer passed for illumination sample rate (1-255 valid)");
                            return;
                        }

                        // Zero, negative and non-numeric window sizes stop the run.
                        if (
                            !int.TryParse(IllumWindowSizeTextBox.Text, out illumWindowSize) ||
                            illumWindowSize <= 0
                        )
                        {
                            MessageBox.Show("Invalid integer passed for illumination window size");
                            return;
                        }
                    }

                    if (ExtractDepthRadioButton.Checked)
                    {
                        // Same 1 to 255 rule. The depth rate combo box is not read by this handler
                        // either.
                        if (
                            !int.TryParse(depthRateTextBox.Text, out depthSampleRate) ||
                            depthSampleRate < 1 ||
                            depthSampleRate >= 256
                        )
                        {
                            depthRateTextBox.Text = "1";
                            MessageBox.Show("Invalid integer passed for depth sample rate (1-255 valid)");
                            return;
                        }

                        if (
                            !int.TryParse(DepthWindowSizeTextBox.Text, out depthWindowSize) ||
                            depthWindowSize <= 0
                        )
                        {
                            MessageBox.Show("Invalid integer passed for depth window size");
                            return;
                        }
                    }

                    if (ExtractACCRadioButton.Checked)
                    {
                        // The ACC rate is held to 1 to 255 like the other rates. The parsed value
                        // replaces the default of 25 and is also the rate the dataset scan below
                        // is compared against.
                        if (
                            !int.TryParse(accRateTextBox.Text, out sampleRate) ||
                            sampleRate < 1 ||
                            sampleRate >= 256
                        )
                        {
                            accRateTextBox.Text = "1";
                            MessageBox.Show("Invalid integer passed for ACC sample rate (1-255 valid)");
                            return;
                        }

                        if (
                            !int.TryParse(AccWindowSizeTextBox.Text, out accWindowSize) ||
                            accWindowSize <= 0
                        )
                        {
                            MessageBox.Show("Invalid integer passed for ACC window size");
                            return;
                        }

                        // do a quick check to see if they set the sample rate correctly
                        var accSampleRates = new List<int>(); // number of samples in each one-second group
                        // DateTime.MaxValue marks that no one-second group has started yet.
                        var prevDateTime = DateTime.MaxValue;

                        // Only the first 2000 rows that have acc_x, sorted by logger and then by
                        // time, are read. The check is therefore a quick estimate and not a full
                        // pass over the data.
                        using (var rateCommand = new SQLiteCommand("SELECT timestamp, acc_x "
                                + "FROM raw_data "
                                + "WHERE acc_x IS NOT NULL "
                                + "ORDER BY logger_id, timestamp ASC "
                                + "LIMIT 2000", start_form.datasetConnection))
                        {
                            using (SQLiteDataReader rateReader = rateCommand.ExecuteReader())
                            {
                                if (rateReader.HasRows)
                                {
                                    while (rateReader.Read())
                                    {
                                        // Rows with a null timestamp, a null acc_x or an acc_x of
                                        // exactly 0 are left out of every count.
                                        if (rateReader.IsDBNull(rateReader.GetOrdinal("timestamp")) ||
                                            rateReader.IsDBNull(rateReader.GetOrdinal("acc_x")) ||
                                            rateReader.GetDouble(rateReader.GetOrdinal("acc_x")) == 0)
                                            continue;

                                        // parse timestamp
                                        var datasetTimestamp = DateTimeUtils.UtcStringToUtcDatetime(rateReader.GetString(rateReader.GetOrdinal("timestamp")));

                                        // once a second has passed, start a new count
                                        if (prevDateTime != DateTime.MaxValue)
                                        {
                                            // Each group is anchored at its first timestamp. A
                                            // sample less than one second after that anchor adds
                                            // one to the last count; otherwise it starts a new
                                            // group with a count of 1. At 25 Hz, samples at 0.00,
                                            // 0.04 and so on up to 0.96 s form one group of 25,
                                            // and the sample at 1.00 s opens the next group.
                                            if ((datasetTimestamp - prevDateTime).TotalSeconds < 1)
                                            {
                                                accSampleRates[accSampleRates.Count() - 1] += 1;
                                            }
                                            else
                                            {
                                                prevDateTime = datasetTimestamp;
                                                accSampleRates.Add(1);
                                            }
                                        }
                                        else
                                        {
                                            prevDateTime = datasetTimestamp;
                                            accSampleRates.Add(1);
                                        }
                                    }
                                }
                            }
                        }

                        double avgSampleRate = 0;
                        int numSawDifference = 0;
                        // Sums the group sizes for the average shown in the warning, and counts
                        // the groups whose size differs from the typed rate.
                        foreach (var sampleRateCount in accSampleRates)
                        {
                            avgSampleRate += sampleRateCount;
                            if (sampleRateCount != sampleRate)
                            {
                                numSawDifference++;
                            }
                        }
                        // The average is the mean group size, that is, the samples per second seen
                        // in the scan.
                        avgSampleRate /= accSampleRates.Count();

                        // a majority did not match selected rate
                        if (numSawDifference > (accSampleRates.Count() / 2))
                        {
                            // The majority threshold uses integer division. With groups 25, 25, 24
                            // and a rate of 25, one group differs, and 1 is not greater than 3 / 2
                            // = 1, so no warning appears. With groups 24, 24, 25, two differ and
                            // the user is asked. Answering No ends the run.
                            if (MessageBox.Show(
                                "Warning: ACC set to " + sampleRate + " Hz, but a quick scan of the dataset (first ~2000 rows) indicates a different sampling rate was used. Overall average sampling rate of " + avgSampleRate + " was detected. Do you wish to continue?",
                                "Warning",
                                MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                return;
                            }
                        }


                    }

                    // depth limiting
                    int maxDepth = 0;
                    // A depth bound is parsed only when its checkbox is on. Otherwise the bound
                    // stays 0 and is passed together with a false flag.
                    if (MaxDepthCheckBox.Checked && !int.TryParse(MaxDepthTextBox.Text, out maxDepth))
                    {
                        MessageBox.Show("Invalid integer passed for max depth");
                        return;
                    }

                    int minDepth = 0;
                    if (MinDepthCheckBox.Checked && !int.TryParse(MinDepthTextBox.Text, out minDepth))
                    {
                        MessageBox.Show("Invalid integer passed for min depth");
                        return;
                    }

                    // label behavior
                    int labelOverlapPercentage = 50;
                    // The three label radio buttons share groupBox1, so one of these branches
                    // replaces the default of 50. Full cover gives 100, the partial option gives
                    // the typed value from 1 to 100, and overlapping the end of the window gives
                    // -1.
                    if (LabelFullyCoversRadioButton.Checked)
                    {
                        labelOverlapPercentage = 100;
                    }

                    if (LabelOverlapsPartialRadioButton.Checked)
                    {
                        if (!int.TryParse(LabelOverlapTextBox.Text, out labelOverlapPercentage) ||
                           labelOverlapPercentage > 100 ||
                           labelOverlapPercentage < 1)
                        {
                            // A value that is out of range or not a number is reset to 50, and the
                            // run stops.
                            LabelOverlapTextBox.Text = "50";
                            MessageBox.Show("Invalid integer passed for the label overlap percentage. Either enter an integer between 1 and 100 for the percent overlap.");
                            return;
                        }
                    }

                    if (LabelOverlapsEndRadioButton.Checked)
                    {
                        labelOverlapPercentage = -1;
                    }

                    // The argument order must match the FeatureExtraction constructor exactly.
                    // Many neighbouring arguments are bools or ints, so a swap still compiles.
                    // The constructor refuses windows over its buffer limits with a message.
                    FeatureExtraction handler;
                    try
                    {
                        // Each of the four type flags is the state of its radio button, so only
                        // the selected feature type is passed as true.
                        handler = new FeatureExtraction(
                            start_form,
                            progress_bar_form,
                            ExtractGPSRadioButton.Checked,
                            ExtractACCRadioButton.Checked,
                            ExtractDepthRadioButton.Checked,
                            ExtractIllumRadioButton.Checked,
                            enableScalableTime,
                            OnlyLabeledCheckBox.Checked,
                            labelOverlapPercentage,
                            gpsWindowSize,
                            accWindowSize,
                            depthWindowSize,
                            illumWindowSize,
                            otherWindowSize,
                            winSampleRate,
                            sampleRate,
                            depthSampleRate,
                            illumSampleRate,
                            otherSampleRate,
                            CalibrateCheckBox.Checked,
                            sampleLen,
                            Sim8BitCheckBox.Checked,
                            AddRotCheckBox.Checked,
                            AddVarCheckBox.Checked,
                            MaxDepthCheckBox.Checked,
                            maxDepth,
                            MinDepthCheckBox.Checked,
                            minDepth,
                            fptKm,
                            riseRun,
                            EuclCheckBox.Checked,
                            ManhCheckBox.Checked
                            );
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the constructor is shown as its message, and the run
                        // ends before extraction starts.
                        MessageBox.Show(ex.Message);
                        return;
                    }

                    // A true result from ExtractFeatures means the run was aborted, so the
                    // completion message appears only when it returns false.
                    if (handler.ExtractFeatures())
                    {
                        MessageBox.Show("Feature extraction aborted");
                        return;
                    }
                    
                    MessageBox.Show("Feature extraction complete");
                }
            }
        }

        private void ExtractACCRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The four type radio buttons share groupBox2, so only one can be checked at a time.
            // Each change raises this event both on the button that gains the check and on the
            // button that loses it.
            if (ExtractACCRadioButton.Checked)
            {
                GpsGroupBox.Enabled = false;
                AccGroupBox.Enabled = true;
                DepthLimitGroupBox.Enabled = true;
                DepthGroupBox.Enabled = false;
                IllumGroupBox.Enabled = false;
            }
            else
            {
                // When this button loses the check, its group box is always disabled. Depth
                // limiting is left alone if depth or illumination took over, because those types
                // enable it too. This gives the same result whichever of the two CheckedChanged
                // events runs first.
                AccGroupBox.Enabled = false;

                // disable depth limiting
                if (!ExtractDepthRadioButton.Checked && !ExtractIllumRadioButton.Checked)
                {
                    DepthLimitGroupBox.Enabled = false;
                    // Unchecking the depth boxes runs their handlers, which also disable the depth
                    // text boxes and their unit labels.
                    MinDepthCheckBox.Checked = false;
                    MaxDepthCheckBox.Checked = false;
                }
            }
        }

        private void ExtractDepthRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (ExtractDepthRadioButton.Checked)
            {
                GpsGroupBox.Enabled = false;
                AccGroupBox.Enabled = false;
                DepthLimitGroupBox.Enabled = true;
                DepthGroupBox.Enabled = true;
                IllumGroupBox.Enabled = false;
            }
            else
            {
                // Same rule as in the ACC handler, with ACC and illumination as the types that
                // keep depth limiting.
                DepthGroupBox.Enabled = false;

                // disable depth limiting
                if (!ExtractACCRadioButton.Checked && !ExtractIllumRadioButton.Checked)
                {
                    DepthLimitGroupBox.Enabled = false;
                    MinDepthCheckBox.Checked = false;
                    MaxDepthCheckBox.Checked = false;
                }
            }
        }

        private void ExtractGPSRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // GPS is the only type that turns depth limiting off, so selecting it also clears both
            // depth bounds.
            if (ExtractGPSRadioButton.Checked)
            {
                AccGroupBox.Enabled = false;
                DepthGroupBox.Enabled = false;
                DepthLimitGroupBox.Enabled = false;
                MinDepthCheckBox.Checked = false;
                MaxDepthCheckBox.Checked = false;
                GpsGroupBox.Enabled = true;
                IllumGroupBox.Enabled = false;
            }
            else
            {
                // Only the GPS box needs turning off here, because selecting GPS never enables
                // depth limiting.
                GpsGroupBox.Enabled = false;
            }
        }

        private void ExtractIllumRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (ExtractIllumRadioButton.Checked)
            {
                AccGroupBox.Enabled = false;
                DepthGroupBox.Enabled = false;
                DepthLimitGroupBox.Enabled = true;
                GpsGroupBox.Enabled = false;
                IllumGroupBox.Enabled = true;
            }
            else
            {
                // Same rule, with ACC and depth as the types that keep depth limiting enabled.
                IllumGroupBox.Enabled = false;

                // disable depth limiting
                if (!ExtractACCRadioButton.Checked && !ExtractDepthRadioButton.Checked)
                {
                    DepthLimitGroupBox.Enabled = false;
                    MinDepthCheckBox.Checked = false;
                    MaxDepthCheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// Runs only from a button that is hidden in the layout. It builds an extractor with fixed
        /// settings and all four type flags set to false, then calls RunTestCode instead of
        /// ExtractFeatures.
        /// </summary>
        private void TestButton_Click(object sender, EventArgs e)
        {
            using (var progress_bar_form = new FormProgressBar("Testing feature extraction...", true))
            {
                // reset progress bar
                progress_bar_form.progressBar1.Value = 0;
                progress_bar_form.progressLabel.Text = "0 %";

                // data to be passed in
                int sampleLen = 8;
                int riseRun = 120;
                float fptKm = 3;
                int gpsWindowSize = 10;
                int accWindowSize = 1;
                int depthWindowSize = 5;
                int illumWindowSize = 5;
                int otherWindowSize = 5;
                int illumSampleRate = 1;
                int depthSampleRate = 1;
                int winSampleRate = 1;
                int sampleRate = 25;
                int otherSampleRate = 1;
                int labelOverlapPercentage = 100;

                var handler = new FeatureExtraction(
                    start_form,
                    progress_bar_form,
                    false,
                    false,
                    false,
                    false,
                    false,
                    false,
                    labelOverlapPercentage,
                    gpsWindowSize,
                    accWindowSize,
                    depthWindowSize,
                    illumWindowSize,
                    otherWindowSize,
                    winSampleRate,
                    sampleRate,
                    depthSampleRate,
                    illumSampleRate,
                    otherSampleRate,
                    false,
                    sampleLen,
                    true,
                    false,
                    false,
                    false,
                    0,
                    false,
                    0,
                    fptKm,
                    riseRun,
                    true,
                    true
                    );

                // Here a true result means success, which is the opposite of what a true result
                // from ExtractFeatures means in the run handler.
                if (handler.RunTestCode())
                {
                    MessageBox.Show("Test completed with no errors.");
                }
                else
                {
                    MessageBox.Show("Test aborted.");
                }
            }
        }

        private void illumRateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is sec and index 1 is min, matching the items added in the layout. The
            // choice only changes the window-size unit label and no value sent to the extractor.
            if (illumRateComboBox.SelectedIndex == 0)
            {
                illumIntervalLabel.Text = "sec";
            }
            else if (illumRateComboBox.SelectedIndex == 1)
            {
                illumIntervalLabel.Text = "min";
            }
        }

        private void depthRateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same mapping as the illumination combo box, applied to the depth window-size label.
            if (depthRateComboBox.SelectedIndex == 0)
            {
                depthIntervalLabel.Text = "sec";
            }
            else if (depthRateComboBox.SelectedIndex == 1)
            {
                depthIntervalLabel.Text = "min";
            }
        }
    }
}
