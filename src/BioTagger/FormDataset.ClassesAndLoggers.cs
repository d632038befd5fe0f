/*
 * Manages a dataset's activity classes, target class, calibration values, logger details and
 * animal data by keeping the SQLite tables (through start_form.datasetConnection) in step with the
 * form's list and combo boxes. Adding or removing a class writes the database first and then
 * updates the controls on the UI thread, and removed classes go onto classStack so the add box can
 * offer them back. Logger editing and animal deletion each run inside one transaction that is
 * committed only when the dialog flow finishes without abort; animal rows are deleted on a worker
 * thread while a modal progress form is shown, and image folders are removed only after the
 * commit. Two static helpers save bitmaps into a folder tree built from the frame's year, month,
 * day, hour and minute.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// This form displays information about an existing BioTagger dataset, allowing the user to
    /// remove or re-add activity classes, remove animal data, or set IMU data calibration values.
    /// </summary>
    public partial class FormDataset : Form
    {
        /// <summary>
        /// Helper threading function to save an image to disk in a separate thread.
        /// </summary>
        private static void image_processing_thread(object in_q)
        {
            // The queue is shared with the producer; each item is (keep running, root folder,
            // frame time, bitmap), and an item whose first value is false ends the thread.
            ConcurrentQueue<Tuple<bool, string, DateTime, Bitmap>> image_queue = (ConcurrentQueue<Tuple<bool, string, DateTime, Bitmap>>)in_q;

            // Stays true until a stop item is dequeued; items queued after a stop item are never
            // read by this thread.
            bool running = true;
            while (running)
            {
                Tuple<bool, string, DateTime, Bitmap> image_info;
                // When the queue is empty TryDequeue returns false and the loop tries again
                // straight away.
                if (image_queue.TryDequeue(out image_info))
                {
                    // A stop item is not saved; its folder, time and bitmap are ignored.
                    running = image_info.Item1;
                    if (running)
                    {
                        // The root folder is extended below, one level per time part, so frames
                        // from the same minute share a directory.
                        string image_folder = image_info.Item2;
                        DateTime frame_datetime = image_info.Item3;
                        Bitmap closeupImage = image_info.Item4;

                        // construct image folder path
                        foreach (int datetimePart in new int[] { frame_datetime.Year, frame_datetime.Month, frame_datetime.Day, frame_datetime.Hour, frame_datetime.Minute })
                        {
                            // "{0:00}" pads to at least two digits, so month 3 becomes "03" while
                            // the year keeps all four digits.
                            image_folder = Path.Combine(image_folder, String.Format("{0:00}", datetimePart));
                        }
                        // make sure directory exists
                        Directory.CreateDirectory(image_folder);

                        // The name carries milliseconds, so a frame at 13:05:09.042 ends in
                        // "_130509_042.jpg"; two frames in the same millisecond map to the same
                        // path.
                        string closeup_filename = (frame_datetime.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
                        string closeup_filepath = Path.Combine(image_folder, closeup_filename);

                        // Save infers the format from the file name here, so the file is written
                        // in JPEG format.
                        closeupImage.Save(closeup_filepath);
                        // The thread owns the bitmap once it is queued and disposes it after
                        // saving, so the producer must not use it again.
                        closeupImage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Helper threading method to save an image to disk in a separate thread.
        /// </summary>
        private static void image_processing_thread_backup(object param)
        {
            // get arguments passed from main thread
            Tuple<string, DateTime, Bitmap> data = (Tuple<string, DateTime, Bitmap>)param;
            // The single argument is a (root folder, frame time, bitmap) tuple; any other type
            // makes the cast throw on this thread.
            string image_folder = data.Item1;
            DateTime frame_datetime = data.Item2;
            Bitmap closeupImage = data.Item3;

            // construct image folder path
            foreach (int datetimePart in new int[] { frame_datetime.Year, frame_datetime.Month, frame_datetime.Day, frame_datetime.Hour, frame_datetime.Minute })
            {
                // Builds the same year/month/day/hour/minute tree as image_processing_thread,
                // zero-padding each part to two digits.
                image_folder = Path.Combine(image_folder, String.Format("{0:00}", datetimePart));
            }
            // make sure directory exists
            Directory.CreateDirectory(image_folder);

            // File names follow the queued helper's format, so both helpers write to the same path
            // for the same frame time.
            string closeup_filename = (frame_datetime.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            string closeup_filepath = Path.Combine(image_folder, closeup_filename);

            // The bitmap is disposed right after saving, so the caller gives up ownership when it
            // starts this thread.
            closeupImage.Save(closeup_filepath);
            closeupImage.Dispose();
        }

        /// <summary>
        /// Adds a string to the list of activity classes if not already present.
        /// </summary>
        /// <param name="classString">new activity class name</param>
        private void AddClass(string classString)
        {
            // Whitespace-only names are rejected, but the name is stored untrimmed, and the
            // duplicate check is an exact, case-sensitive match against the list box.
            if (!string.IsNullOrEmpty(classString.Trim()) && !ClassListBox.Items.Contains(classString))
            {
                // The row is written before the controls change, with target_class 0, so a newly
                // added class is never the target.
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO activities (activity, target_class) VALUES (@activity, 0)", start_form.datasetConnection))
                {
                    cmd.Parameters.AddWithValue("activity", classString);
                    cmd.ExecuteNonQuery();
                }

                // The database write stays in place even if the control update below never runs.
                try
                {
                    // BeginInvoke only queues the update, so the three controls change after
                    // AddClass returns; code that checks ClassListBox right after this call still
                    // sees the old items.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke((MethodInvoker)delegate ()
                        {
                            // Drops the placeholder shown for an empty list before the first real
                            // class is added.
                            ClassListBox.Items.Remove("(No classes found)");
                            ClassListBox.Items.Add(classString);
                            TargetClassComboBox.Items.Add(classString);
                            AssignClassComboBox.Items.Add(classString);
                        });
                    }
                }
                catch (Exception)
                {
                    // prevent null reference exception if form is closed before BeginInvoke calls back
                }
            }
        }

        /// <summary>
        /// Handles input on AddClassTextBox - adds new activity class if on editing the class list.
        /// </summary>
        private void AddClassButton_Click(object sender, EventArgs e)
        {
            // The text is passed through as typed; AddClass decides whether anything is added.
            string newClass = AddClassTextBox.Text;
            this.AddClass(newClass);

            // pop deleted class from stack, if exists - force user to use add button
            if (classStack.Count > 0)
            {
                // classStack holds classes removed with RemoveClassButton_Click, most recent on
                // top, so the add box can step back through them.
                string prev_text = classStack.Pop();
                // If the box still shows the class just re-added, that entry is consumed and the
                // next one down is offered instead. Example: removing A then B leaves the stack
                // [A, B] and the box showing B; clicking Add adds B, pops B, matches, then pops A
                // and shows A; a second click adds A and, with the stack empty, clears the box.
                if (prev_text.Equals(AddClassTextBox.Text))
                {
                    prev_text = classStack.Count > 0 ? classStack.Pop() : "";
                }
                // When the box held other text, the popped class is shown but no longer on the
                // stack.
                AddClassTextBox.Text = prev_text;
            }
            else
            {
                AddClassTextBox.Text = "";
            }
        }

        /// <summary>
        /// Removes an activity class from the dataset and from the class lists.
        /// </summary>
        /// <param name="classString">class string</param>
        private void RemoveClass(string classString)
        {
            // Only classes currently listed are removed, using the same exact-match rule as
            // AddClass.
            if (!string.IsNullOrEmpty(classString.Trim()) && ClassListBox.Items.Contains(classString))
            {
                // remove class from database
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM activities WHERE activity = @activity", start_form.datasetConnection))
                {
                    // Deletes the class row; imported data that used the class is relabelled below
                    // rather than deleted.
                    cmd.Parameters.AddWithValue("activity", classString);
                    cmd.ExecuteNonQuery();
                }

                // change imported class to null
                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE imported_activities SET activity = @newActivity WHERE activity = @activity", start_form.datasetConnection))
                {
                    // Imported labels for the class become an empty string, so those rows stay in
                    // imported_activities with no class.
                    cmd.Parameters.AddWithValue("newActivity", "");
                    cmd.Parameters.AddWithValue("activity", classString);
                    cmd.ExecuteNonQuery();
                }

                // update importedValueToActivity
                foreach (string importedValue in importedValueToActivity.Keys.ToList())
                {
                    // The loop runs over a copy of the keys so the dictionary can be written while
                    // it is iterated; every imported value mapped to the class is cleared.
                    if (importedValueToActivity[importedValue].Equals(classString))
                    {
                        importedValueToActivity[importedValue] = "";
                    }
                }

                // reset mapping ComboBox
                if (AssignClassComboBox.SelectedIndex != -1 && (AssignClassComboBox.SelectedItem.ToString().Equals(classString)))
                {
                    // Resets the imported-value selector when the mapping box shows the removed
                    // class.
                    ImportedValueComboBox.SelectedIndex = 0;
                }

                // remove from combo boxes
                try
                {
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        // Invoke is synchronous, so the controls have changed before RemoveClass
                        // returns; RemoveClassButton_Click relies on this when it checks the list
                        // afterwards.
                        this.Invoke((MethodInvoker)delegate ()
                        {
                            ClassListBox.Items.Remove(classString);
                            TargetClassComboBox.Items.Remove(classString);
                            AssignClassComboBox.Items.Remove(classString);
                        });
                    }
                }
                catch (Exception)
                {
                    // prevent null reference exception if form is closed before Invoke calls back
                }


                // reset to no target selected if target activity changed
                if (classString.Equals(currentTargetClass))
                {
                    // The database rows for the class are already gone, so only the target flag
                    // and its display need resetting.
                    this.ClearTargetClass();
                }
            }
        }

        /// <summary>
        /// Removes selected class from ClassListBox.
        /// </summary>
        private void RemoveClassButton_Click(object sender, EventArgs e)
        {
            if (ClassListBox.SelectedIndices.Count > 0)
            {
                // Selected names are copied first because RemoveClass changes ClassListBox.Items,
                // which would shift the selected indices during the loop.
                List<string> classStringList = new List<string>();

                foreach (int selectedIndex in ClassListBox.SelectedIndices)
                {
                    // Item text is what RemoveClass and the database match on.
                    classStringList.Add(ClassListBox.Items[selectedIndex].ToString());
                }

                foreach (string classString in classStringList)
                {
                    // Each class is removed in its own database calls; a failure part way leaves
                    // earlier classes already removed.
                    this.RemoveClass(classString);

                    // A class goes on the stack only if RemoveClass took it out of the list. It
                    // is then offered in the add box.
                    if (!string.IsNullOrEmpty(classString.Trim()) && !ClassListBox.Items.Contains(classString))
                    {
                        // add to stack of deleted classes if not added back
                        classStack.Push(classString);
                        // The add box shows the last class removed, matching the top of
                        // classStack.
                        AddClassTextBox.Text = classString;
                    }
                }

                // update class list empty display
                if (ClassListBox.Items.Count == 0)
                {
                    // The placeholder is added as an ordinary item, so AddClass must remove it
                    // before adding a real class.
                    ClassListBox.Items.Add("(No classes found)");
                }
            }
        }

        /// <summary>
        /// Clears target class indicator in database and TargetClassComboBox.
        /// </summary>
        private void ClearTargetClass()
        {
            // Clears the flag on every row, which keeps at most one target after
            // TargetClassComboBox_SelectedIndexChanged sets a new one.
            using (SQLiteCommand cmd = new SQLiteCommand("UPDATE activities SET target_class = 0", start_form.datasetConnection))
            {
                cmd.ExecuteNonQuery();
            }
            // "None" is only shown on the form; currentTargetClass keeps its old value.
            targetClassTextBox.Text = "None";
        }

        /// <summary>
        /// Handles selected activity change for TargetClassComboBox; in database,
        /// clear all class target selections and select new target class.
        /// </summary>
        private void TargetClassComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected; both the database and the display are left
            // as they are.
            if (TargetClassComboBox.SelectedIndex != -1)
            {
                // currentTargetClass is recorded before the clear so RemoveClass can later tell
                // whether the class it removes is the target.
                currentTargetClass = TargetClassComboBox.Items[TargetClassComboBox.SelectedIndex].ToString();
                // Clearing first means an empty selection leaves no target at all.
                this.ClearTargetClass();

                // An empty item only clears the target; the display then stays "None".
                if (!string.IsNullOrEmpty(currentTargetClass))
                {
                    // Sets the flag on every row with this exact name, so the target follows the
                    // same case-sensitive matching as the class list.
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE activities SET target_class = 1 WHERE activity = @activity", start_form.datasetConnection))
                    {
                        cmd.Parameters.AddWithValue("activity", currentTargetClass);
                        cmd.ExecuteNonQuery();
                    }
                    targetClassTextBox.Text = currentTargetClass;
                }
            }
        }

        /// <summary>
        /// Handles CalibrateIMUButton press - shows calibration form and updates importCalibData on submit.
        /// </summary>
        private void CalibrateIMUButton_Click(object sender, EventArgs e)
        {
            // importCalibData is edited here and addCalibData by CalibrateIMUButton2_Click; each
            // button has its own copy.
            CalibrationData cal = this.ShowCalibrationForm(importCalibData);

            // Null means the dialog was cancelled, so the previous values are kept.
            if (cal != null)
            {
                importCalibData = cal;
            }
        }

        /// <summary>
        /// Handles Add IMU Data Calibration Button press - shows calibration form
        /// and updates addCalibData on submit.
        /// </summary>
        private void CalibrateIMUButton2_Click(object sender, EventArgs e)
        {
            // Same flow as CalibrateIMUButton_Click, but for the second set of calibration values.
            CalibrationData cal = this.ShowCalibrationForm(addCalibData);

            if (cal != null)
            {
                // Only an accepted dialog replaces the stored values.
                addCalibData = cal;
            }
        }

        /// <summary>
        /// Displays calibration form that allows user to set calibration values.
        /// </summary>
        /// <returns>
        /// set calibration values if form accepted, or null if cancelled.
        /// </returns>
        private CalibrationData ShowCalibrationForm(CalibrationData cal)
        {
            // The notice appears only when a dataset is open, because only then can the values be
            // applied to per-device data.
            if (start_form.datasetConnection != null)
            {
                MessageBox.Show("Calibration values are generic values to be used for all imported data. " +
                    "These values will not modify the raw data stored during import, " +
                    "but instead can be toggled on/off after import. To set calibration values specific to " +
                    "a device, use the Update Logger Info/Calibratoin Data button after importing the raw data.", "Warning", MessageBoxButtons.OK);
            }
            // The current values are passed in so the dialog starts from them; the using block
            // disposes the dialog once it closes.
            using (FormCalibration calibration_form = new FormCalibration(cal))
            {
                calibration_form.StartPosition = FormStartPosition.CenterParent;
                calibration_form.ShowDialog();
                // Any result other than OK, including closing the window, falls through to null.
                if (calibration_form.DialogResult == DialogResult.OK)
                {
                    // Read before the using block disposes the dialog.
                    return calibration_form.updatedCal;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles UpdateLoggerInfoButton press - open FormLoggerInfo to set
        /// logging device tags and calibration data for the device specifying
        /// each recording.
        /// </summary>
        private void UpdateLoggerInfoButton_Click(object sender, EventArgs e)
        {
            // Every query below needs an open connection, so the handler stops here when none is
            // loaded.
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to edit calibration data.");
                return;
            }

            // set up dicionaries to be filled from database with logger tags and calibration values
            Dictionary<int, string> loggerTags = new Dictionary<int, string>();
            // Each dictionary is keyed by logger_id; a later row with the same id overwrites the
            // values from an earlier one.
            Dictionary<int, string> animalTags = new Dictionary<int, string>();
            Dictionary<int, int> loggerResolutions = new Dictionary<int, int>();
            // Each entry is a two-element list holding date_hour_stt and date_hour_stp, with ""
            // for a null column.
            Dictionary<int, List<string>> loggerTimes = new Dictionary<int, List<string>>();
            Dictionary<int, CalibrationData> loggerCalibrations = new Dictionary<int, CalibrationData>();

            // One transaction covers the read and the write-back, so the row edited is the row
            // that was read.
            using (SQLiteTransaction loggerInfoTransaction = start_form.datasetConnection.BeginTransaction())
            {
                try
                {
                    // get logger tags and calibration values from database
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT animal_tag, logger_id, date_hour_stt, date_hour_stp, " +
                        "logger_tag, logger_type, acc_resolution, " +
                        "acc_calib_factor_x, acc_calib_factor_y, acc_calib_factor_z, " +
                        "acc_calib_bias_x, acc_calib_bias_y, acc_calib_bias_z, " +
                        "gyro_calib_factor_x, gyro_calib_factor_y, gyro_calib_factor_z, " +
                        "gyro_calib_bias_x, gyro_calib_bias_y, gyro_calib_bias_z, " +
                        "magnet_calib_factor_x, magnet_calib_factor_y, magnet_calib_factor_z, " +
                        "magnet_calib_bias_x, magnet_calib_bias_y, magnet_calib_bias_z " +
                        "FROM logging_devices", start_form.datasetConnection, loggerInfoTransaction))
                    {
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    // Rows with a null logger_id are skipped entirely and appear
                                    // in none of the dictionaries.
                                    if (!rdr.IsDBNull(rdr.GetOrdinal("logger_id")))
                                    {
                                        // initialize dictionaries if values are null
                                        if (rdr.IsDBNull(rdr.GetOrdinal("logger_tag")) || String.IsNullOrEmpty(rdr.GetString(rdr.GetOrdinal("logger_tag"))))
                                        {
                                            // A null or empty logger tag is stored as "" so the
                                            // info form always gets a string.
                                            loggerTags[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = "";
                                        }
                                        else
                                        {
                                            loggerTags[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = rdr.GetString(rdr.GetOrdinal("logger_tag"));
                                        }
                                        if (rdr.IsDBNull(rdr.GetOrdinal("animal_tag")))
                                        {
                                            animalTags[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = "";
                                        }
                                        else
                                        {
                                            animalTags[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = rdr.GetString(rdr.GetOrdinal("animal_tag"));
                                        }

                                        // Created with two empty strings so the indexed writes
                                        // below never go out of range.
                                        loggerTimes[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = new List<string>() { "", "" };
                                        if (!rdr.IsDBNull(rdr.GetOrdinal("date_hour_stt")))
                                        {
                                            loggerTimes[rdr.GetInt32(rdr.GetOrdinal("logger_id"))][0] = rdr.GetString(rdr.GetOrdinal("date_hour_stt"));
                                        }
                                        if (!rdr.IsDBNull(rdr.GetOrdinal("date_hour_stp")))
                                        {
                                            loggerTimes[rdr.GetInt32(rdr.GetOrdinal("logger_id"))][1] = rdr.GetString(rdr.GetOrdinal("date_hour_stp"));
                                        }

                                        // The resolution and calibration columns are read directly
                                        // as int and float.
                                        loggerResolutions[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = rdr.GetInt32(rdr.GetOrdinal("acc_resolution"));

                                        // Each logger gets a new CalibrationData filled column by
                                        // column: factor and bias for x, y and z of the
                                        // accelerometer, gyroscope and magnetometer.
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))] = new CalibrationData();
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_factor_x = rdr.GetFloat(rdr.GetOrdinal("acc_calib_factor_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_factor_y = rdr.GetFloat(rdr.GetOrdinal("acc_calib_factor_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_factor_z = rdr.GetFloat(rdr.GetOrdinal("acc_calib_factor_z"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_bias_x = rdr.GetFloat(rdr.GetOrdinal("acc_calib_bias_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_bias_y = rdr.GetFloat(rdr.GetOrdinal("acc_calib_bias_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].acc_calib_bias_z = rdr.GetFloat(rdr.GetOrdinal("acc_calib_bias_z"));

                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_factor_x = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_factor_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_factor_y = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_factor_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_factor_z = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_factor_z"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_bias_x = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_bias_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_bias_y = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_bias_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].gyro_calib_bias_z = rdr.GetFloat(rdr.GetOrdinal("gyro_calib_bias_z"));

                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_factor_x = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_factor_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_factor_y = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_factor_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_factor_z = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_factor_z"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_bias_x = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_bias_x"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_bias_y = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_bias_y"));
                                        loggerCalibrations[rdr.GetInt32(rdr.GetOrdinal("logger_id"))].magnet_calib_bias_z = rdr.GetFloat(rdr.GetOrdinal("magnet_calib_bias_z"));
                                    }
                                }
                            }
                        }
                    }

                    // animalTags gets one entry per distinct logger_id read, so zero means no
                    // usable logger rows.
                    if (animalTags.Keys.Count == 0)
                    {
                        MessageBox.Show("Current dataset has no logger information stored.");
                    }
                    else
                    {
                        // start FormLoggerInfo that updates dictionaries with logger tags and calibration values,
                        // prompting user to edit values
                        using (FormLoggerInfo setLoggerInfo = new FormLoggerInfo(loggerCalibrations, animalTags, loggerTags, loggerResolutions, loggerTimes))
                        {
                            // The form edits one logger at a time and reports which one through
                            // selectedLoggerId.
                            setLoggerInfo.StartPosition = FormStartPosition.CenterParent;
                            setLoggerInfo.ShowDialog();

                            // selectedLoggerId -1 means no logger was chosen, so nothing is
                            // written even if OK was pressed.
                            if (setLoggerInfo.DialogResult == DialogResult.OK && setLoggerInfo.selectedLoggerId != -1)
                            {
                                // update calibration and logger info in database for the logger ID key edited
                                this.SetCalibrationValues(setLoggerInfo.selectedLoggerId, setLoggerInfo.newLoggerTag, setLoggerInfo.newAccResolution, setLoggerInfo.updatedCal, loggerInfoTransaction);
                            }
                        }
                    }
                    // Committed even when nothing was edited, which only ends the read.
                    loggerInfoTransaction.Commit();
                }
                catch (Exception err)
                {
                    // Any error undoes the write-back, shows the exception text and is rethrown to
                    // the caller.
                    loggerInfoTransaction.Rollback();
                    MessageBox.Show("Calibration adjustment failed due to exception: " + err.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Handles DeleteAnimalsButton press - removes animal tag specified, and all data, from
        /// open dataset. Note media is deleted only if in a subdirectory of the dataset media
        /// directory.
        /// </summary>
        private void DeleteAnimalsButton_Click(object sender, EventArgs e)
        {
            // exit if no dataset loaded
            if (start_form.datasetConnection == null)
            {
                // The transaction below needs an open connection.
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to delete data.");
                return;
            }

            // Indices returned by the delete dialog refer to positions in this list, so its order
            // must not change before they are used.
            List<string> fullAnimalTags = new List<string>();
            bool abort = false;
            // Filled with image folders during the database delete and then passed to the image
            // worker after the commit.
            List<string> deleteImageDirPaths = new List<string>();

            // open transaction to delete data from database
            SQLiteTransaction tra = start_form.datasetConnection.BeginTransaction();
            // The transaction is disposed in finally, whichever path is taken.
            try
            {
                // get animal tag list
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT animal_tag FROM animals", start_form.datasetConnection, tra))
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            while (rdr.Read())
                            {
                                // Animals with a null tag are left out, so they cannot be chosen
                                // for deletion.
                                if (!rdr.IsDBNull(rdr.GetOrdinal("animal_tag")))
                                {
                                    fullAnimalTags.Add(rdr.GetString(rdr.GetOrdinal("animal_tag")));
                                }
                            }
                        }
                    }
                }

                if (fullAnimalTags.Count == 0)
                {
                    // An empty animal list is treated as an abort, so the transaction is rolled
                    // back and the cancel message appears.
                    MessageBox.Show("Current dataset has no animal IDs stored.");
                    abort = true;
                }
                else
                {
                    using (FormDeleteAnimalData delete_form = new FormDeleteAnimalData(fullAnimalTags))
                    {
                        delete_form.StartPosition = FormStartPosition.CenterParent;
                        delete_form.ShowDialog();
                        if (delete_form.DialogResult == DialogResult.OK)
                        {
                            // No selection, or a single index of -1, means nothing was chosen and
                            // counts as a cancel.
                            if ((delete_form.SelectedAnimalIndices.Count == 0) || ((delete_form.SelectedAnimalIndices.Count == 1) && (delete_form.SelectedAnimalIndices[0] == -1)))
                            {
                                abort = true;
                            }
                            else
                            {
                                // create confirmation message
                                string deleteMessage = "Delete all data for the following: ";
                                // Builds a comma-separated list in selection order; choosing tags
                                // a and b gives "Delete all data for the following: a, b".
                                for (int i = 0; i < delete_form.SelectedAnimalIndices.Count; i++)
                                {
                                    deleteMessage += fullAnimalTags[delete_form.SelectedAnimalIndices[i]];
                                    if (i < delete_form.SelectedAnimalIndices.Count - 1)
                                    {
                                        deleteMessage += ", ";
                                    }
                                }

                                if (MessageBox.Show(deleteMessage, "Please confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    // Only a Yes answer starts deleting; any other answer aborts.
                                    using (FormProgressBar progress_form = new FormProgressBar("Deleting animal data. Please wait...", true))
                                    {
                                        // show progress form while deleting tags individually
                                        this.Enabled = false;

                                        // The worker gets the progress form, the delete dialog,
                                        // the transaction and shared state through nested scope
                                        // objects; the state holds the tag list, the image folder
                                        // list and this form.
                                        progress_form.progressBar1.Value = 0;
                                        progress_form.progressLabel.Text = "0 %";
                                        var worker = new AnimalDeleteWorker
                                        {
                                            running = true,
                                            progressScope = new AnimalDeleteProgressScope
                                            {
                                                progress_form = progress_form,
                                                formScope = new AnimalDeleteFormScope
                                                {
                                                    delete_form = delete_form,
                                                    transactionScope = new AnimalDeleteTransactionScope
                                                    {
                                                        tra = tra,
                                                        state = new AnimalDeleteState { fullAnimalTags = fullAnimalTags, deleteImageDirPaths = deleteImageDirPaths, owner = this }
                                                    }
                                                }
                                            }
                                        };
                                        // The deletes run on their own thread while the modal
                                        // progress form keeps the UI thread busy.
                                        new Thread(worker.Run).Start();

                                        // start form for progress bar
                                        progress_form.StartPosition = FormStartPosition.CenterParent;
                                        // ShowDialog returns once the progress form closes.
                                        progress_form.ShowDialog();
                                        // The worker is waited for, so the commit or rollback
                                        // below never overlaps its deletes.
                                        while (worker.running)
                                        {
                                            // Polls every 50 ms until the worker's running flag
                                            // reads false, so the worker's database work is over
                                            // before the transaction is used again.
                                            Thread.Sleep(50);
                                        }
                                        // The worker reports through its shared state whether the
                                        // deletion was aborted.
                                        abort = worker.progressScope.formScope.transactionScope.state.abort;
                                    }
                                }
                                else
                                {
                                    // A No answer to the confirmation counts as a cancel.
                                    abort = true;
                                }
                            }
                        }
                        else
                        {
                            // Closing the delete dialog without OK counts as a cancel.
                            abort = true;
                        }
                    }
                }

                // abort by deleting inserted data if user cancels progress bar form
                if (abort)
                {
                    // Rolling back undoes every animal delete made on this transaction.
                    tra.Rollback();
                }
                else
                {
                    using (FormProgressBar progress_form = new FormProgressBar("Deleting animal video data", false))
                    {
                        // The database delete is committed before any image folder is touched, so
                        // files are removed only once the rows are gone for good.
                        tra.Commit();
                        progress_form.progressBar1.Value = 0;
                        progress_form.progressLabel.Text = "0 %";
                        // The image worker gets only the folder list; it has no transaction.
                        var imageWorker = new AnimalImageDeleteWorker
                        {
                            running = true,
                            progressScope = new AnimalImageDeleteProgressScope
                            {
                                progress_form = progress_form,
                                transactionScope = new AnimalDeleteTransactionScope { state = new AnimalDeleteState { deleteImageDirPaths = deleteImageDirPaths } }
                            }
                        };
                        // Image folders are removed on a separate thread while the modal progress
                        // form is shown.
                        new Thread(imageWorker.Run).Start();
                        progress_form.StartPosition = FormStartPosition.CenterParent;
                        progress_form.ShowDialog();
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception rolls back the whole delete, shows the exception text and is
                // rethrown, so the messages below are skipped.
                tra.Rollback();
                MessageBox.Show("Data deletion failed due to exception: " + err.ToString());
                throw;
            }
            finally
            {
                // Disposes the transaction here because it was not created in a using block.
                if (tra != null)
                {
                    tra.Dispose();
                }
            }

            // abort holds the final outcome of the whole flow, including cancels and empty lists.
            if (abort)
            {
                MessageBox.Show("Animal data deletion cancelled", "Cancelled", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show("Animal data deletion completed.", "Success", MessageBoxButtons.OK);
            }

            // Enables the form again after it was disabled for the worker; the abort paths reach
            // this line too.
            this.Enabled = true;
        }   
    }
}
