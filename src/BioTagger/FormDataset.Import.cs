/*
 * Builds BioTagger SQLite datasets from folders of logger CSV files and removes logger or animal
 * data from an open dataset. The import buttons check the dataset name and ask for a source
 * folder. They then set shared fields (rawDataDirectory, data_source, import_video,
 * add_data_to_existing) and call ImportDataset, which reads those fields instead of taking
 * parameters. For a new dataset, ImportDataset creates the file through CreateDataset and opens
 * it, then runs a CSVparser on a worker thread inside one transaction on
 * start_form.datasetConnection. The write helpers (InsertRawData, SetCalibrationValues,
 * DeleteLogger, DeleteAnimal) take a transaction argument, so the caller decides whether their
 * writes are committed or rolled back. When the progress dialog closes, the import either commits,
 * or rolls back and deletes the new database file and any files the parser listed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Data.SQLite;
using OpenCvSharp;

namespace BioTagger
{
    public partial class FormDataset : Form
    {
        /// <summary>
        /// Creates the dataset's SQLite file, tables and default rows, but only when no file exists
        /// yet at the derived path. datasetPath and videoDirectory are set in either case, so
        /// calling this for an existing name just points those fields at it and changes nothing on
        /// disk. The work uses the separate creationConnection, which is closed again at the end,
        /// so a caller must open the dataset afterwards before using it.
        /// </summary>
        void CreateDataset(string datasetName)
        {
            //Create the database file
            datasetPath = Path.Combine(start_form.homeDirectory, "database", datasetName + ".sqlite");
            videoDirectory = Path.Combine(start_form.homeDirectory, "images", datasetName);
            if (!File.Exists(datasetPath))
            {
                // Both folders are created before the database file. Directory.CreateDirectory
                // does nothing when a folder already exists, so an images folder left from earlier
                // does not stop creation.
                Directory.CreateDirectory(Path.Combine(start_form.homeDirectory, "database"));
                Directory.CreateDirectory(videoDirectory);
                SQLiteConnection.CreateFile(datasetPath);

                // A connection left over from an earlier creation is closed before the field is
                // replaced, so it is not left open.
                if (creationConnection != null)
                {
                    creationConnection.Close();
                }
                creationConnection = new SQLiteConnection("Data Source=" + datasetPath + ";Version=3;");
                creationConnection.Open();

                //Create the needed tables
                string sqlstr;

                // database_tables, database_columns and database_datatypes are parallel arrays.
                // Entry i of the first names a table, and entry i of the other two list that
                // table's column names and SQL types in the same order, so all three must line up.
                // For example, table t with columns {a, b} and types {INTEGER, TEXT} produces
                // "CREATE TABLE t (a INTEGER, b TEXT)".
                for (int i = 0; i < database_tables.Length; i++)
                {
                    sqlstr = "CREATE TABLE " + database_tables[i] + " (";
                    for (int j = 0; j < database_columns[i].Length; j++)
                    {
                        sqlstr = sqlstr + database_columns[i][j] + " " + database_datatypes[i][j];
                        // A comma goes between columns, and the closing parenthesis is added only
                        // after the last column, so the statement is closed when the inner loop
                        // reaches its final entry.
                        if (j < database_columns[i].Length - 1)
                        {
                            sqlstr += ", ";
                        }
                        else
                        {
                            sqlstr += ")";
                        }
                    }
                    using (SQLiteCommand com = new SQLiteCommand(sqlstr, creationConnection))
                    {
                        com.ExecuteNonQuery();
                    }
                }

                //Set default configuration values
                sqlstr = "INSERT INTO configuration (dataset_name, capture_begin, capture_end, easy_mode, camera_delay, overlapped_labels, map_center_lat, map_center_lon, map_zoom_level) VALUES " +
                "(@datasetName,@begin,@end,0, 3500, 0, 34.8220, 135.5245, 10)";

                // Seeds one configuration row with the dataset name and a capture window from the
                // current UTC time to ten minutes later. Both times are formatted by
                // DateTimeUtils.UtcDatetimeToString, and the other columns get the fixed default
                // values written in the statement.
                using (SQLiteCommand com = new SQLiteCommand(sqlstr, creationConnection))
                {
                    com.Parameters.AddWithValue("datasetName", datasetName);
                    com.Parameters.AddWithValue("begin", DateTimeUtils.UtcDatetimeToString(DateTime.UtcNow));
                    com.Parameters.AddWithValue("end", DateTimeUtils.UtcDatetimeToString(DateTime.UtcNow.AddMinutes(10)));
                    com.ExecuteNonQuery();
                }

                //Prepopulate logger type and description fields
                for (int i = 0; i < logger_types.Length; i++)
                {
                    // logger_types and logger_type_descriptions are read at the same index, so
                    // they must be the same length and in the same order. Each type starts with a
                    // count of 0.
                    sqlstr = "INSERT INTO logger_types (logger_type, description, count) VALUES " +
                    "(@loggerType, @description, 0)";

                    using (SQLiteCommand com = new SQLiteCommand(sqlstr, creationConnection))
                    {
                        com.Parameters.AddWithValue("loggerType", logger_types[i]);
                        com.Parameters.AddWithValue("description", logger_type_descriptions[i]);
                        com.ExecuteNonQuery();
                    }
                }

                creationConnection.Close();
            }
        }
		
		/// <summary>
		/// Shows a file picker for a .sqlite dataset and keeps offering it until a file opens as a
		/// dataset, the file dialog is cancelled, or the retry prompt is cancelled. The dialog is
		/// disposed when the loop exits, whichever way it ends.
		/// </summary>
		private void LoadSqliteButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Title = "Load Biotagger database file";
                openFileDialog1.InitialDirectory = start_form.homeDirectory;
                openFileDialog1.Filter = "sqlite files (*.sqlite)|*.sqlite|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.RestoreDirectory = true;

                bool datasetLoaded = false;
                while (!datasetLoaded)
                {
                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The current dataset is closed before every attempt. So after a rejected
                        // file, no dataset is left open, including the one that was loaded before.
                        CloseDataset();
                        // The bool from OpenDataset decides the next step: true ends the loop with
                        // a success message, and false asks the user whether to pick another file.
                        datasetLoaded = OpenDataset(openFileDialog1.FileName);
                        if (!datasetLoaded)
                        {
                            var retryResult = MessageBox.Show("The selected file was not a BioTagger database file. Try another file?", "Invalid database file!", MessageBoxButtons.RetryCancel);
                            if (DialogResult.Cancel == retryResult)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Dataset loaded.", "Success", MessageBoxButtons.OK);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each header name to its column index and, as a side effect, sets the shared
        /// csv_delimiter field. Any ';' in the header selects semicolons, otherwise commas are
        /// used. For example, "Month;Day;Hour" gives ';' and {Month:0, Day:1, Hour:2}. Names are
        /// kept exactly as written, with no trimming or case folding, so " Day" and "Day" are
        /// different keys. A repeated name keeps the index of its last occurrence.
        /// </summary>
        Dictionary<string, int> BuildColumnDict(string headerLine)
        {
            //Build a Dictionary mapping the column names to their indeces in the csv file
            var columnDict = new Dictionary<string, int>();

            if (headerLine.Contains(";"))
            {
                csv_delimiter = ';';
            }
            else
            {
                csv_delimiter = ',';
            }

            var parts = headerLine.Split(csv_delimiter);

            for (int j = 0; j < parts.Length; j++)
            {
                columnDict[parts[j]] = j;
            }
            return columnDict;
        }

        /// <summary>
        /// Turns one split CSV row into a timestamp string. An empty string means the row's date or
        /// time fields failed validation or parsing. A missing column key or a row shorter than the
        /// header throws instead, and that exception is wrapped at the end with a formatting hint.
        /// </summary>
        string BuildTimestamp(string[] csvLine, Dictionary<string, int> columnDict)
        {
            string timestamp = "";
            try
            {
                // Only a data_source of exactly "logbot328" or "logbot2560" takes this per-field
                // branch. Any other value goes to the branch below, which parses a combined date
                // string.
                if (data_source.Equals("logbot328") || data_source.Equals("logbot2560"))
                {
                    int check;
                    // Year is optional: it is checked only when the column exists, and otherwise
                    // the form's year field is used further down. Month, Day, Hour, Min and Sec
                    // are required. Each must parse as an integer and fall within the range tested
                    // right after it: Month 1 to 12, Day 1 to 31, Hour 0 to 24, Min and Sec 0 to
                    // 60. Otherwise the row yields an empty timestamp.
                    if (columnDict.ContainsKey("Year") && !int.TryParse(csvLine[columnDict["Year"]], out check))
                    {
                        return "";
                    }
                    if (!int.TryParse(csvLine[columnDict["Month"]], out check))
                    {
                        return "";
                    }
                    if (check > 12 || check < 1)
                    {
                        return "";
                    }
                    if (!int.TryParse(csvLine[columnDict["Day"]], out check))
                    {
                        return "";
                    }
                    if (check > 31 || check < 1)
                    {
                        return "";
                    }
                    if (!int.TryParse(csvLine[columnDict["Hour"]], out check))
                    {
                        return "";
                    }
                    if (check > 24 || check < 0)
                    {
                        return "";
                    }
                    if (!int.TryParse(csvLine[columnDict["Min"]], out check))
                    {
                        return "";
                    }
                    if (check > 60 || check < 0)
                    {
                        return "";
                    }
                    if (!int.TryParse(csvLine[columnDict["Sec"]], out check))
                    {
                        return "";
                    }
                    if (check > 60 || check < 0)
                    {
                        return "";
                    }
                    string year;
                    if (columnDict.ContainsKey("Year"))
                    {
                        year = csvLine[columnDict["Year"]].PadLeft(4, '0');
                    }
                    else
                    {
                        year = this.year.ToString().PadLeft(4, '0');
                    }

                    // Each field is left-padded with zeros and the parts are joined as
                    // yyyy-MM-ddTHH:mm:ss.fffZ. For example, Month "3" becomes "03" and Msec "7"
                    // becomes "007". Msec is padded but never range-checked, and a value longer
                    // than its pad width is kept whole rather than cut.
                    timestamp = year + "-" + csvLine[columnDict["Month"]].PadLeft(2, '0') + "-" + csvLine[columnDict["Day"]].PadLeft(2, '0') + "T";
                    timestamp += csvLine[columnDict["Hour"]].PadLeft(2, '0') + ":" + csvLine[columnDict["Min"]].PadLeft(2, '0') + ":" + csvLine[columnDict["Sec"]].PadLeft(2, '0');
                    timestamp += "." + csvLine[columnDict["Msec"]].PadLeft(3, '0') + "Z";
                }
                else
                {
                    // The formats accept year-first or month-first dates, with either 12-hour
                    // times plus an AM/PM designator or 24-hour times. Every format requires
                    // three-digit milliseconds, and both zero-padded and unpadded day and month
                    // variants appear. In custom formats '/' stands for the culture's date
                    // separator. Because the provider is null, the current culture supplies that
                    // separator and the AM/PM strings.
                    string[] dateFormats = { "yyyy/MM/dd hh:mm:ss.fff tt", "MM/dd/yyyy hh:mm:ss.fff tt",
                                                "yyyy/M/d h:mm:ss.fff tt", "M/d/yyyy h:mm:ss.fff tt", 
                                                "yyyy/MM/dd HH:mm:ss.fff", "MM/dd/yyyy HH:mm:ss.fff",
                                                "yyyy/M/d HH:mm:ss.fff", "M/d/yyyy HH:mm:ss.fff"};
                    DateTime dt;
                    // A Timestamp column takes priority. Without it, the Date and Time columns are
                    // joined with one space and must then match one of the formats, so both
                    // columns are required.
                    if(columnDict.ContainsKey("Timestamp"))
                    {
                        // A date that matches no format returns an empty string, as in the
                        // Logbot branch.
                        if (!DateTime.TryParseExact(csvLine[columnDict["Timestamp"]], dateFormats, null, System.Globalization.DateTimeStyles.None, out dt))
                        {
                            return "";
                        }
                    }
                    else
                    {
                        if (!DateTime.TryParseExact(csvLine[columnDict["Date"]] + " " + csvLine[columnDict["Time"]], dateFormats, null, System.Globalization.DateTimeStyles.None, out dt))
                        {
                            return "";
                        }
                    }
                    // The parsed value is formatted by DateTimeUtils.UtcDatetimeToString, the same
                    // helper CreateDataset uses for the default capture window.
                    timestamp = DateTimeUtils.UtcDatetimeToString(dt);
                }
            }
            catch (Exception ex)
            {
                // Errors from either branch are rethrown as one general message, with the original
                // exception kept as InnerException for diagnosis.
                throw new Exception("Error when processing dates/times. Check that your CSV files are properly formatted.", ex);
            }
            return timestamp;
        }

        /// <summary>
        /// Binds one named parameter from column col. A blank or whitespace-only cell, or the
        /// literal text NULL, is bound as a null value. The text "-1" is also bound as null, but
        /// only for the parameter named activityClass. Anything else is bound as the raw string.
        /// For example, "-1" under accX is stored as given, while under activityClass it becomes
        /// null.
        /// </summary>
        void NullCheckParameter(SQLiteCommand command, string[] csvLine, string name, int col)
        {
            if (String.IsNullOrWhiteSpace(csvLine[col]) || csvLine[col] == "NULL" || (name == "activityClass" && csvLine[col] == "-1"))
            {
                command.Parameters.AddWithValue(name, null);
            }
            else
            {
                command.Parameters.AddWithValue(name, csvLine[col]);
            }
        }
        /// <summary>
        /// Inserts one raw_data row for a parsed CSV line inside transaction tra, mapping the
        /// header columns found in columnDict to database columns. Every named parameter in the
        /// INSERT must be bound on every path, which is why an absent optional sensor column is
        /// bound to null explicitly instead of skipped. Along the way it adds activity class values
        /// to importedClassValues and records camera counter spans in animalVideoSttStp. It returns
        /// true or throws; it never returns false.
        /// </summary>
        bool InsertRawData(string[] csvLine, string timestamp, string animalTag, int loggerId, Dictionary<string, int> columnDict, Dictionary<string, Dictionary<int,List<string>>> animalVideoSttStp, HashSet<string> importedClassValues, SQLiteTransaction tra)
        {
            //Save the line data to the database
            try
            {
                using (SQLiteCommand newCommand = new SQLiteCommand("INSERT INTO raw_data (logger_id, animal_tag, timestamp, acc_x, acc_y, acc_z, latitude, longitude, gps_status, gyro_x, gyro_y, gyro_z, mag_x, mag_y, mag_z, illumination, pressure, temperature, activity_class) VALUES (@loggerId, @animalTag, @timestamp, @accX, @accY, @accZ, @latitude, @longitude, @gpsStatus, @gyroX, @gyroY, @gyroZ, @magX, @magY, @magZ, @illumination, @pressure, @temperature, @activityClass)", start_form.datasetConnection, tra))
                {
                    

                    newCommand.Parameters.AddWithValue("loggerId", loggerId);
                    newCommand.Parameters.AddWithValue("animalTag", animalTag);
                    newCommand.Parameters.AddWithValue("timestamp", timestamp);

                    // Logbot rows require AccX, AccY, AccZ, Lat(GPS), Lon(GPS) and Status(GPS),
                    // since those keys are read directly. Gyroscope, magnetometer, Illum,
                    // WatPress, WatTemp, ActivityClass and CameraCount are optional.
                    if (data_source.Equals("logbot328") || data_source.Equals("logbot2560"))
                    {
                        NullCheckParameter(newCommand, csvLine, "accX", columnDict["AccX"]);
                        NullCheckParameter(newCommand, csvLine, "accY", columnDict["AccY"]);
                        NullCheckParameter(newCommand, csvLine, "accZ", columnDict["AccZ"]);
                        // A GPS status of NF, or both coordinates written exactly as 0.000000,
                        // stores null latitude and longitude. Other spellings of zero, such as
                        // 0.0, are passed through as text.
                        if (csvLine[columnDict["Status(GPS)"]].Equals("NF") || (csvLine[columnDict["Lat(GPS)"]] == "0.000000" && csvLine[columnDict["Lon(GPS)"]] == "0.000000"))
                        {
                            newCommand.Parameters.AddWithValue("latitude", null);
                            newCommand.Parameters.AddWithValue("longitude", null);
                        }
                        else
                        {
                            NullCheckParameter(newCommand, csvLine, "latitude", columnDict["Lat(GPS)"]);
                            NullCheckParameter(newCommand, csvLine, "longitude", columnDict["Lon(GPS)"]);
                        }
                        if (columnDict.ContainsKey("Status(GPS)"))
                        {
                            NullCheckParameter(newCommand, csvLine, "gpsStatus", columnDict["Status(GPS)"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("gpsStatus", null);
                        }

                        //gyros
                        if (columnDict.ContainsKey("GyroX"))
                        {
                            // Only GyroX is checked. Once it is present, GyroY and GyroZ must also
                            // be in the header, or the lookup throws and the whole row fails.
                            NullCheckParameter(newCommand, csvLine, "gyroX", columnDict["GyroX"]);
                            NullCheckParameter(newCommand, csvLine, "gyroY", columnDict["GyroY"]);
                            NullCheckParameter(newCommand, csvLine, "gyroZ", columnDict["GyroZ"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("gyroX", null);
                            newCommand.Parameters.AddWithValue("gyroY", null);
                            newCommand.Parameters.AddWithValue("gyroZ", null);
                        }

                        //mags
                        if (columnDict.ContainsKey("MagX"))
                        {
                            // Only MagX is checked, so MagY and MagZ must accompany it in the
                            // header.
                            NullCheckParameter(newCommand, csvLine, "magX", columnDict["MagX"]);
                            NullCheckParameter(newCommand, csvLine, "magY", columnDict["MagY"]);
                            NullCheckParameter(newCommand, csvLine, "magZ", columnDict["MagZ"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("magX", null);
                            newCommand.Parameters.AddWithValue("magY", null);
                            newCommand.Parameters.AddWithValue("magZ", null);
                        }

                        if (columnDict.ContainsKey("Illum"))
                        {
                            NullCheckParameter(newCommand, csvLine, "illumination", columnDict["Illum"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("illumination", null);
                        }

                        //pressure
                        if (columnDict.ContainsKey("WatPress"))
                        {
                            NullCheckParameter(newCommand, csvLine, "pressure", columnDict["WatPress"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("pressure", null);
                        }

                        //temperature
                        if (columnDict.ContainsKey("WatTemp"))
                        {
                            NullCheckParameter(newCommand, csvLine, "temperature", columnDict["WatTemp"]);
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("temperature", null);
                        }
                        //Import datasets with activity class and camera counter fields if they exist
                        if (columnDict.ContainsKey("ActivityClass"))
                        {
                            NullCheckParameter(newCommand, csvLine, "activityClass", columnDict["ActivityClass"]);
                            // Only non-blank values other than -1 are added to
                            // importedClassValues. The HashSet ignores duplicates, so each class
                            // value appears once no matter how many rows carry it.
                            if (!String.IsNullOrWhiteSpace(csvLine[columnDict["ActivityClass"]]) && !csvLine[columnDict["ActivityClass"]].Equals("-1"))
                            {
                                importedClassValues.Add(csvLine[columnDict["ActivityClass"]]);
                            }
                        }
                        else
                        {
                            newCommand.Parameters.AddWithValue("activityClass", null);
                        }

                        if (columnDict.ContainsKey("CameraCount"))
                        {
                            // Each camera counter value maps to a two-element list holding the
                            // first and latest timestamps seen with it for this animal. The first
                            // row sets both entries, and later rows overwrite only the second. For
                            // example, counter 4 seen at t1, t2, t3 ends as [t1, t3]. A value that
                            // does not parse, or -1, leaves the map unchanged. animalVideoSttStp
                            // must already hold an entry for animalTag, or the lookup throws and
                            // is wrapped below.
                            int thisCount = -1;
                            if (int.TryParse(csvLine[columnDict["CameraCount"]], out thisCount))
                            {
                                if (thisCount != -1)
                                {
                                    if (animalVideoSttStp[animalTag].ContainsKey(thisCount))
                                    {
                                        animalVideoSttStp[animalTag][thisCount][1] = timestamp;
                                    }
                                    else
                                    {
                                        animalVideoSttStp[animalTag][thisCount] = new List<string> { timestamp, timestamp };
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other sources require X, Y, Z, location-lat, location-lon and Pressure
                        // in the header. The sensor and class columns these files do not provide
                        // are bound to null.
                        NullCheckParameter(newCommand, csvLine, "accX", columnDict["X"]);
                        NullCheckParameter(newCommand, csvLine, "accY", columnDict["Y"]);
                        NullCheckParameter(newCommand, csvLine, "accZ", columnDict["Z"]);
                        NullCheckParameter(newCommand, csvLine, "latitude", columnDict["location-lat"]);
                        NullCheckParameter(newCommand, csvLine, "longitude", columnDict["location-lon"]);
                        newCommand.Parameters.AddWithValue("gpsStatus", null);
                        newCommand.Parameters.AddWithValue("gyroX", null);
                        newCommand.Parameters.AddWithValue("gyroY", null);
                        newCommand.Parameters.AddWithValue("gyroZ", null);
                        newCommand.Parameters.AddWithValue("magX", null);
                        newCommand.Parameters.AddWithValue("magY", null);
                        newCommand.Parameters.AddWithValue("magZ", null);
                        newCommand.Parameters.AddWithValue("illumination", null);
                        NullCheckParameter(newCommand, csvLine, "pressure", columnDict["Pressure"]);
                        newCommand.Parameters.AddWithValue("temperature", null);
                        newCommand.Parameters.AddWithValue("activityClass", null);
                    }

                    newCommand.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure while binding or inserting, such as a header column missing from
                // columnDict, is wrapped with a hint about the header line. The original exception
                // is kept as InnerException.
                throw new Exception("Error when processing CSV files. Check that your CSV files have a properly formatted header line.", ex);
            }
        }

        /// <summary>
        /// Starts a new-dataset import from an Axytrek folder. The dataset name must be non-empty,
        /// a valid file name with no spaces, and not already used by a .sqlite file in the database
        /// folder; otherwise the click ends with a message.
        /// </summary>
        private void ImportAxytrekButton_Click(object sender, EventArgs e)
        {
            if(String.IsNullOrEmpty(DatasetNameTextBox.Text) || DatasetNameTextBox.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || DatasetNameTextBox.Text.Contains(" "))
            {
                DatasetNameTextBox.Text = "";
                MessageBox.Show("Invalid dataset name given. Please use only letters and numbers in the dataset name. (Ex: HyogoBear2018)");
                return;
            }
            if (File.Exists(Path.Combine(start_form.homeDirectory, "database", DatasetNameTextBox.Text + ".sqlite")))
            {
                MessageBox.Show("A dataset with this name already exists in your database folder. Please choose a new name.");
                return;
            }

            string datasetDirectory = null;
            // The folder dialog repeats until a non-blank path is chosen, or until the user
            // cancels the retry prompt, which ends the click without importing.
            while (datasetDirectory == null)
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Select the directory that contains the Axytrek csv files. Note: Each csv file should be named with the animal's tag (id number) and should begin with a header line. The following columns are recognized by this application: TIMESTAMP, ACC_X, ACC_Y, ACC_Z, LAT, LON, DEPTH. The TIMESTAMP column is always required. ACC_X, ACC_Y, and ACC_Z must all be present if any one is present and LAT and LON must both be present if either is present.";
                    folderBrowserDialog.SelectedPath = start_form.homeDirectory;
                    if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                        !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                    {
                        datasetDirectory = folderBrowserDialog.SelectedPath;
                    }
                }
                if (datasetDirectory == null)
                {
                    var retryResult = MessageBox.Show("Please select a valid data directory.", "No data directory!", MessageBoxButtons.RetryCancel);
                    if (DialogResult.Cancel == retryResult)
                    {
                        return;
                    }
                }
            }
            // ImportDataset reads these fields instead of taking arguments, so all four must be
            // set before the call. Video import is always off for this source.
            rawDataDirectory = datasetDirectory;
            import_video = false;
            add_data_to_existing = false;
            data_source = "axytrek";
            ImportDataset();
        }

        /// <summary>
        /// Starts a new-dataset import from a Logbot folder. When video import is checked, the
        /// frame-rate box must hold an integer of at least 1; otherwise the box is reset and the
        /// click ends before any name or folder checks.
        /// </summary>
        private void ImportLogbotButton_Click(object sender, EventArgs e)
        {
            if (ImportVideosCheckBox.Checked)
            {
                import_video = true;

                //Parse capture framerate and check for formatting exception
                if (!(Int32.TryParse(fpsTextBox1.Text, out video_frame_rate)) || video_frame_rate < 1)
                {
                    fpsTextBox1.Text = "15";
                    MessageBox.Show("Invalid value passed for video frame rate");
                    return;
                }
            }
            else
            {
                import_video = false;
            }
            
            if (String.IsNullOrEmpty(DatasetNameTextBox.Text) || DatasetNameTextBox.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || DatasetNameTextBox.Text.Contains(" "))
            {
                DatasetNameTextBox.Text = "";
                MessageBox.Show("Invalid dataset name given. Please use only letters and numbers in the dataset name. (Ex: HyogoBear2018)");
                return;
            }
            if (File.Exists(Path.Combine(start_form.homeDirectory, "database", DatasetNameTextBox.Text + ".sqlite")))
            {
                MessageBox.Show("A dataset with this name already exists in your database folder. Please choose a new name.");
                return;
            }

            string datasetDirectory = null;
            while (datasetDirectory == null)
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Select the directory that contains the Logbot csv files. Note: Each csv file should be named with the animal's tag (id number).";
                    folderBrowserDialog.SelectedPath = start_form.homeDirectory;
                    if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                        !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                    {
                        datasetDirectory = folderBrowserDialog.SelectedPath;
                    }
                }
                if (datasetDirectory == null)
                {
                    var retryResult = MessageBox.Show("Please select a valid data directory.", "Invalid data directory!", MessageBoxButtons.RetryCancel);
                    if (DialogResult.Cancel == retryResult)
                    {
                        return;
                    }
                }
            }
            // import_video and video_frame_rate keep the values set at the top of this handler, so
            // the parser sees the checkbox choice and the parsed rate.
            rawDataDirectory = datasetDirectory;
            add_data_to_existing = false;
            data_source = "logbot";
            ImportDataset();
        }

        /// <summary>
        /// Runs an import using the shared fields set by the button handlers. For a new dataset it
        /// repeats the name checks, closes any open dataset, creates and opens the new database,
        /// and then hands the folder to a CSVparser on a worker thread while a modal progress
        /// dialog waits. All parser writes go through one transaction on
        /// start_form.datasetConnection, so an abort or error can undo them together.
        /// </summary>
        void ImportDataset()
        {
            var newDataset = "";
            var newSqlitePath = "";
            // Adding data needs a dataset that is already open. Nothing is created in this mode,
            // and newSqlitePath stays empty, so the file-deletion cleanup below never applies to
            // an existing dataset.
            if (add_data_to_existing)
            {
                if (start_form.datasetConnection == null)
                {
                    MessageBox.Show("Load Dataset or Import New Dataset before attempting to add new data.");
                    return;
                }
            }
            else
            {
                newDataset = this.DatasetNameTextBox.Text;
                newSqlitePath = Path.Combine(start_form.homeDirectory, "database", newDataset + ".sqlite");
                if (String.IsNullOrEmpty(newDataset) || newDataset.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || newDataset.Contains(" "))
                {
                    DatasetNameTextBox.Text = "";
                    MessageBox.Show("Invalid dataset name given. Please use only letters and numbers in the dataset name. (Ex: HyogoBear2018)");
                    return;
                }
                if (File.Exists(newSqlitePath))
                {
                    MessageBox.Show("A dataset with this name already exists in your database folder. Please choose a new name.");
                    return;
                }
            }

            var folder = new DirectoryInfo(rawDataDirectory);
            // Only *.csv files directly inside the chosen folder count. A folder without any stops
            // the import before a database file is created.
            if (folder.GetFiles("*.csv").Length == 0)
            {
                MessageBox.Show("No CSV files found in your data directory. Please choose a new source directory.");
                return;
            }

            string progress_text = "";
            if (add_data_to_existing)
            {
                progress_text = "Adding data to existing database from CSV files";
            }
            else
            {
                progress_text = "Importing new database from CSV files";
                // Order matters here: the old dataset is closed, the new file and tables are
                // created, and the new file is opened, all before the transaction below is begun
                // on start_form.datasetConnection.
                CloseDataset();
                CreateDataset(newDataset);
                OpenDataset(newSqlitePath);
            }

            var abort = false;
            var rollbackFileList = new List<string>();

            // One transaction covers the whole import, so a rollback removes every row the parser
            // inserted in this run.
            var tra = start_form.datasetConnection.BeginTransaction();
            try
            {
                using (var progress_form = new FormProgressBar(progress_text, true))
                {
                    CSVparser csvParser = new CSVparser(this, start_form.datasetConnection, tra, folder, progress_form, add_data_to_existing, data_source, import_video, video_frame_rate, year);
                    //Disable the parent until this finishes
                    this.Enabled = false;
                    progress_form.progressBar1.Value = 0;
                    progress_form.progressLabel.Text = "0 %";
                    // Parsing runs off the UI thread. ShowDialog blocks this method until the
                    // progress form closes, and only then are the parser's abort flag, rollback
                    // file list and error read.
                    Thread parseThread = new Thread(() => csvParser.Parse());
                    parseThread.Start();
                    progress_form.StartPosition = FormStartPosition.CenterParent;
                    progress_form.ShowDialog();
                    abort = csvParser.abort;
                    // The file list is copied before a parser error is rethrown, so the catch
                    // block still knows which files to delete.
                    rollbackFileList = csvParser.rollbackFileList;
                    if (csvParser.error != null)
                    {
                        throw csvParser.error;
                    }
                }

                // On abort, the import is rolled back, the new database file is deleted if this
                // run created one, and every listed file that still exists is deleted. A dataset
                // that was only being added to is kept, minus the rolled-back rows.
                if (abort)
                {
                    tra.Rollback();
                    if (!add_data_to_existing && File.Exists(newSqlitePath))
                    {
                        // The dataset is closed before the delete so that the connection does not
                        // hold the file open.
                        CloseDataset();
                        File.Delete(newSqlitePath);
                    }
                    foreach (string fileName in rollbackFileList)
                    {
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                    }
                    MessageBox.Show("Data import aborted");
                }
                else
                {
                    tra.Commit();
                    MessageBox.Show("Data import complete");
                }
            }
            catch (Exception ex)
            {
                // Failure cleanup repeats the abort steps, then shows the exception text and
                // rethrows it to the caller.
                tra.Rollback();
                if (!add_data_to_existing && File.Exists(newSqlitePath))
                {
                    CloseDataset();
                    File.Delete(newSqlitePath);
                }
                foreach (string fileName in rollbackFileList)
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                MessageBox.Show("Data import failed due to exception: " + ex.ToString());
                throw;
            }
            finally
            {
                // Runs on every path, including commit, abort and a rethrown exception, so the
                // transaction object is always disposed.
                if (tra != null)
                {
                    tra.Dispose();
                }
            }
            this.Enabled = true;
        }
        /// <summary>
        /// Closes any connection CreateDataset left open and calls ToggleActiveButtons(false) on
        /// the start form as this form closes.
        /// </summary>
        private void FormDataset_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (creationConnection != null)
            {
                creationConnection.Close();
            }
            start_form.ToggleActiveButtons(false);
        }

        /// <summary>
        /// Overwrites the logger tag, the accelerometer resolution and all eighteen calibration
        /// factors and biases (six each for accelerometer, gyroscope and magnetometer) of the
        /// logging_devices row with this logger_id, inside tra. If no row has that id, the update
        /// changes nothing and raises no error.
        /// </summary>
        void SetCalibrationValues(int loggerId, string newLoggerTag, int newAccResolution, CalibrationData cal, SQLiteTransaction tra)
        {
            using (SQLiteCommand command = new SQLiteCommand("UPDATE logging_devices " +
                "SET logger_tag = @loggerTag, acc_resolution = @accResolution, acc_calib_factor_x = @accFactorX, acc_calib_factor_y = @accFactorY, acc_calib_factor_z = @accFactorZ, " +
                "acc_calib_bias_x = @accBiasX, acc_calib_bias_y = @accBiasY, acc_calib_bias_z = @accBiasZ, gyro_calib_factor_x = @gyroFactorX, gyro_calib_factor_y = @gyroFactorY, " +
                "gyro_calib_factor_z = @gyroFactorZ, gyro_calib_bias_x = @gyroBiasX, gyro_calib_bias_y = @gyroBiasY, gyro_calib_bias_z = @gyroBiasZ, magnet_calib_factor_x = @magFactorX, " +
                "magnet_calib_factor_y = @magFactorY, magnet_calib_factor_z = @magFactorZ, magnet_calib_bias_x = @magBiasX, magnet_calib_bias_y = @magBiasY, magnet_calib_bias_z = @magBiasZ " +
                "WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerTag", newLoggerTag);
                command.Parameters.AddWithValue("accResolution", newAccResolution);
                command.Parameters.AddWithValue("accFactorX", cal.acc_calib_factor_x);
                command.Parameters.AddWithValue("accFactorY", cal.acc_calib_factor_y);
                command.Parameters.AddWithValue("accFactorZ", cal.acc_calib_factor_z);
                command.Parameters.AddWithValue("accBiasX", cal.acc_calib_bias_x);
                command.Parameters.AddWithValue("accBiasY", cal.acc_calib_bias_y);
                command.Parameters.AddWithValue("accBiasZ", cal.acc_calib_bias_z);
                command.Parameters.AddWithValue("gyroFactorX", cal.gyro_calib_factor_x);
                command.Parameters.AddWithValue("gyroFactorY", cal.gyro_calib_factor_y);
                command.Parameters.AddWithValue("gyroFactorZ", cal.gyro_calib_factor_z);
                command.Parameters.AddWithValue("gyroBiasX", cal.gyro_calib_bias_x);
                command.Parameters.AddWithValue("gyroBiasY", cal.gyro_calib_bias_y);
                command.Parameters.AddWithValue("gyroBiasZ", cal.gyro_calib_bias_z);
                command.Parameters.AddWithValue("magFactorX", cal.magnet_calib_factor_x);
                command.Parameters.AddWithValue("magFactorY", cal.magnet_calib_factor_y);
                command.Parameters.AddWithValue("magFactorZ", cal.magnet_calib_factor_z);
                command.Parameters.AddWithValue("magBiasX", cal.magnet_calib_bias_x);
                command.Parameters.AddWithValue("magBiasY", cal.magnet_calib_bias_y);
                command.Parameters.AddWithValue("magBiasZ", cal.magnet_calib_bias_z);
                command.Parameters.AddWithValue("loggerId", loggerId);

                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Removes a logger's rows from eight tables keyed on logger_id, all within tra, so the
        /// caller's commit or rollback applies to every delete together. A logger with no rows in
        /// some tables just deletes nothing there. No files on disk are touched.
        /// </summary>
        void DeleteLogger(int loggerId, SQLiteTransaction tra)
        {
            //Delete all data associated with a logger from the database
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM logging_devices WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM devices WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM raw_data WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM acc_features WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM depth_features WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM illumination_features WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM gps_features WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM capture_times WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("loggerId", loggerId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes an animal and everything linked to it. Its logger ids are read from
        /// logging_devices first, because DeleteLogger removes those rows and the link from tag to
        /// logger would then be lost. After the loggers' data is removed, the animal, video and
        /// label rows are deleted by animal_tag in the same transaction.
        /// </summary>
        void DeleteAnimal(string animalTag, SQLiteTransaction tra)
        {
            //Delete all data associated with an animal from the database
            var sqlStr = "SELECT logger_id FROM logging_devices WHERE animal_tag = @animalTag";
            var loggerIds = new List<int>();
            using (SQLiteCommand command = new SQLiteCommand(sqlStr, start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("animalTag", animalTag);
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        // The ids are collected into a list, and the reader is disposed before any
                        // delete runs, so no delete executes while this SELECT is still being
                        // read. Null ids are skipped.
                        while (dataReader.Read())
                        {
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("logger_id")))
                            {
                                loggerIds.Add(dataReader.GetInt32(dataReader.GetOrdinal("logger_id")));
                            }
                        }
                    }
                }
            }
            foreach (int id in loggerIds)
            {
                DeleteLogger(id, tra);
            }

            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM animals WHERE animal_tag = @animalTag", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("animalTag", animalTag);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM videos WHERE animal_tag = @animalTag", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("animalTag", animalTag);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand(
                "DELETE FROM labels WHERE animal_tag = @animalTag", start_form.datasetConnection, tra))
            {
                command.Parameters.AddWithValue("animalTag", animalTag);
                command.ExecuteNonQuery();
            }
        }

    }
}
