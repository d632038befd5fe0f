/*
 * Imports every CSV file in the raw data directory into the SQLite dataset, doing all database
 * work inside the caller's transaction. For each file it registers the animal, creates a new
 * logging device with a numbered tag and calibration values, adds device rows based on the header
 * columns, and passes each data row to InsertRawData. While the files are read it collects, per
 * logger, the hours that contain data. Afterwards it writes those hours to capture_times and sets
 * each logger's start and stop hour, then records new numeric activity codes and, when enabled,
 * turns capture videos into dated JPEG files. If the import was not aborted, it sets the
 * configuration's capture window and recreates the indexes. The fields data_source and year can be
 * changed here and stay changed for later files; abort, running and rollbackFileList report back
 * to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace BioTagger
{
    public partial class FormDataset : Form
    {
        /// <summary>
        /// All queries use start_form.datasetConnection with tra, so a rollback by the caller
        /// undoes every insert, update and delete made here. The abort flag is both read and
        /// written: a cancel in the year dialog or on the progress form sets it, and the loops
        /// check it. The di parameter is first reassigned to the raw data directory and later to
        /// each animal's raw folder. The running flag is cleared only at the very end.
        /// </summary>
        private void ImportDataset(SQLiteTransaction tra, FormProgressBar progress_form, List<string> rollbackFileList, ref DirectoryInfo di, ref bool abort, ref bool running)
        {
            // Filled only through InsertRawData, which receives this set. At the end each entry is
            // parsed as an integer and stored in imported_activities.
            HashSet<string> importedActivities = new HashSet<string>();
            List<string> animals = new List<string>();
            Dictionary<string, int> animalLoggers = new Dictionary<string, int>();
            // loggerTimestamps collects the whole hours seen in this import for each logger.
            // loggerTimestampsData holds the hours already in capture_times for that logger before
            // any rows were read. An hour is inserted into capture_times only when it is in the
            // first set and missing from the second.
            Dictionary<int, HashSet<DateTime>> loggerTimestamps = new Dictionary<int, HashSet<DateTime>>();
            Dictionary<int, HashSet<DateTime>> loggerTimestampsData = new Dictionary<int, HashSet<DateTime>>();
            di = new DirectoryInfo(rawDataDirectory);
            double count = 0;
            // Every file counts as an equal share of the bar. With 4 CSV files, inc is 25, so each
            // file moves the progress by 25 percent.
            double total = di.GetFiles("*.csv").Length;
            double inc = 100 / total;
            double progress;
            double total_lines = 0;

            double count_lines = 0;
            string query;

            // Maps an animal tag to a capture number and then to a list whose entries 0 and 1 are
            // the start and end timestamp strings of that capture. This method adds no captures
            // itself; the video step reads only what InsertRawData put here.
            Dictionary<string, Dictionary<int, List<string>>> animalVideoCaptures = new Dictionary<string, Dictionary<int, List<string>>>();
            // For each logger, index 0 holds the earliest hour and index 1 the latest hour seen in
            // this import.
            Dictionary<int, List<DateTime>> loggerVideoTimestamps = new Dictionary<int, List<DateTime>>();

            // The three indexes are removed before any rows are written, so the inserts below do
            // not update them. They are created again near the end, but only when the import was
            // not aborted.
            using (SQLiteCommand cmd = new SQLiteCommand(@"DROP INDEX IF EXISTS raw_data_index", start_form.datasetConnection, tra))
            {
                cmd.ExecuteNonQuery();
            }
            using (SQLiteCommand cmd = new SQLiteCommand(@"DROP INDEX IF EXISTS videos_index", start_form.datasetConnection, tra))
            {
                cmd.ExecuteNonQuery();
            }
            using (SQLiteCommand cmd = new SQLiteCommand(@"DROP INDEX IF EXISTS capture_times_index", start_form.datasetConnection, tra))
            {
                cmd.ExecuteNonQuery();
            }

            foreach (FileInfo file in di.GetFiles("*.csv"))
            {
                // Counts every line, the header included, in an extra pass over the file. The
                // per-row progress uses this count as its denominator.
                total_lines = File.ReadLines(file.FullName).Count();
                count_lines = 0;
                // The animal tag is the file name up to its first dot, so "A12.part.csv" gives
                // "A12".
                string animalTag = file.Name.Split('.')[0];
                query = @"SELECT animal_tag FROM animals WHERE animal_tag = @animalTag";

                List<string> result = new List<string>();
                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                {
                    cmd.Parameters.AddWithValue("animalTag", animalTag);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("animal_tag")))
                                {
                                    result.Add(reader.GetString(reader.GetOrdinal("animal_tag")));
                                }
                            }
                        }
                    }
                }
                // If the tag already exists the user decides. Yes keeps importing under the same
                // tag. No skips the file and still raises count, so the progress bar advances past
                // it.
                if (result.Count > 0)
                {
                    DialogResult dr = progress_form.Ask(() => MessageBox.Show($"The animal id '{animalTag}' already has data stored in the database. Continue importing this CSV file? Yes: Import CSV file using the same Animal ID. No: Skip this CSV file.", "Duplicate animal ID found", MessageBoxButtons.YesNo));
                    if (dr != DialogResult.Yes)
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    // A new tag gets its row in animals before any logger or data refers to it.
                    query = @"INSERT INTO animals (animal_tag) VALUES (@animalTag)";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                    {
                        cmd.Parameters.AddWithValue("animalTag", animalTag);
                        cmd.ExecuteNonQuery();
                    }
                }

                // A plain "logbot" source is narrowed to a variant by looking for a
                // "BatteryLevel(V)" column in the header. Because the data_source field itself is
                // overwritten, later files in the same run no longer equal "logbot" and keep the
                // variant of the first file.
                if (data_source.Equals("logbot"))
                {
                    using (StreamReader sr = new StreamReader(file.FullName))
                    {
                        Dictionary<string, int> columnMap = new Dictionary<string, int>();
                        string line;
                        if ((line = sr.ReadLine()) != null)
                        {
                            columnMap = BuildColumnDict(line);
                            if (columnMap.ContainsKey("BatteryLevel(V)"))
                            {
                                // logbot 2560
                                data_source = "logbot2560";
                            }
                            else
                            {
                                // logbot 328
                                data_source = "logbot328";
                            }
                        }
                    }
                }


                int bits;

                // The logger variant sets the value stored as acc_resolution and passed to
                // SetCalibrationValues. Any source other than these three throws here, and the
                // exception leaves this method.
                if (data_source.Equals("logbot328"))
                {
                    bits = 16;
                }
                else if (data_source.Equals("logbot2560"))
                {
                    bits = 12;
                }
                else if (data_source.Equals("axytrek"))
                {
                    bits = 8;
                }
                else
                {
                    throw new Exception("Unexpected logger type");
                }


                string loggerTag = "";
                string loggerType = "";
                int tagCount = -1;

                // Reads the logger type code and its running count for the current data source.
                // The new tag number is one more than the stored count. If several rows match, the
                // last row read wins.
                using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT logger_type, count FROM logger_types WHERE description = @description", start_form.datasetConnection, tra))
                {
                    cmd.Parameters.AddWithValue("description", data_source);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("logger_type")) && !reader.IsDBNull(reader.GetOrdinal("count")))
                                {
                                    tagCount = reader.GetInt32(reader.GetOrdinal("count")) + 1;
                                    loggerType = reader.GetString(reader.GetOrdinal("logger_type"));
                                }
                            }
                        }
                    }
                }
                // With logger type "LB" and a stored count of 7, tagCount is 8 and the tag becomes
                // "LB0008", because D4 pads the number to four digits.
                loggerTag = loggerType + tagCount.ToString("D4");

                // Stores the new count so the next import of this type gets the next number.
                using (SQLiteCommand cmd = new SQLiteCommand(@"UPDATE logger_types SET count = @count WHERE logger_type = @loggerType", start_form.datasetConnection, tra))
                {
                    cmd.Parameters.AddWithValue("count", tagCount);
                    cmd.Parameters.AddWithValue("loggerType", loggerType);
                    cmd.ExecuteNonQuery();
                }

                // Insert new logger
                using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO logging_devices (logger_tag, animal_tag, logger_type, date_hour_stt, date_hour_stp, acc_resolution, acc_calib_factor_x, acc_calib_factor_y, acc_calib_factor_z, acc_calib_bias_x, acc_calib_bias_y, acc_calib_bias_z,  gyro_calib_factor_x,  gyro_calib_factor_y, gyro_calib_factor_z, gyro_calib_bias_x, gyro_calib_bias_y, gyro_calib_bias_z, magnet_calib_factor_x, magnet_calib_factor_y, magnet_calib_factor_z, magnet_calib_bias_x, magnet_calib_bias_y, magnet_calib_bias_z) VALUES (@loggerTag,@animalTag,@loggerType,@dateHourStt,@dateHourStp,@accResolution,1,1,1,0,0,0,1,1,1,0,0,0,1,1,1,0,0,0)", start_form.datasetConnection, tra))
                {
                    // Every calibration factor starts at 1 and every bias at 0 for the
                    // accelerometer, gyroscope and magnetometer. The start and stop hours stay
                    // null until they are set from this import's timestamps after all files are
                    // read.
                    cmd.Parameters.AddWithValue("loggerTag", loggerTag);
                    cmd.Parameters.AddWithValue("animalTag", animalTag);
                    cmd.Parameters.AddWithValue("loggerType", loggerType);
                    cmd.Parameters.AddWithValue("dateHourStt", null);
                    cmd.Parameters.AddWithValue("dateHourStp", null);
                    cmd.Parameters.AddWithValue("accResolution", bits);
                    cmd.ExecuteNonQuery();
                }

                // Get logger_id for newly inserted logger
                string loggerIdQuery = @"SELECT logger_id FROM logging_devices WHERE logger_tag = @loggerTag AND animal_tag = @animalTag";
                // The id is looked up by tag and animal, and the last id returned is used.
                List<int> loggerIds = new List<int>();
                using (SQLiteCommand cmd = new SQLiteCommand(loggerIdQuery, start_form.datasetConnection, tra))
                {
                    cmd.Parameters.AddWithValue("loggerTag", loggerTag);
                    cmd.Parameters.AddWithValue("animalTag", animalTag);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("logger_id")))
                                {
                                    loggerIds.Add(reader.GetInt32(reader.GetOrdinal("logger_id")));
                                }
                            }
                        }
                    }
                }
                int loggerId = loggerIds[loggerIds.Count - 1];
                // Uses addCalibData when add_data_to_existing is set and importCalibData
                // otherwise.
                SetCalibrationValues(loggerId, loggerTag, bits, add_data_to_existing ? addCalibData : importCalibData, tra);


                // Starts an empty capture map for this animal. A second file with the same tag in
                // one run replaces the map that the earlier file built.
                animalVideoCaptures[animalTag] = new Dictionary<int, List<string>>();
                animals.Add(animalTag);
                animalLoggers[animalTag] = loggerId;
                // Each file gets a new logger id, so this block normally runs once per file. It
                // loads the hours that capture_times already lists for the logger, and the row
                // loop and the capture_times step use them.
                if (!loggerTimestamps.ContainsKey(loggerId))
                {
                    loggerTimestamps[loggerId] = new HashSet<DateTime>();
                    loggerTimestampsData[loggerId] = new HashSet<DateTime>();
                    using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT logger_id, date_hour_timestamp FROM capture_times WHERE logger_id = @loggerId", start_form.datasetConnection, tra))
                    {
                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(reader.GetOrdinal("logger_id")) && !reader.IsDBNull(reader.GetOrdinal("date_hour_timestamp")))
                                    {
                                        DateTime tmp = DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("date_hour_timestamp")));
                                        // Stored values are cut down to the whole hour, so a
                                        // timestamp of 14:37:05 is kept as 14:00:00. This matches
                                        // the hours that the row loop computes.
                                        loggerTimestampsData[loggerId].Add(new DateTime(tmp.Year, tmp.Month, tmp.Day, tmp.Hour, 0, 0));
                                    }
                                }
                            }
                        }
                    }
                }

                // Read logger file
                using (StreamReader sr = new StreamReader(file.FullName))
                {
                    Dictionary<string, int> columnMap = new Dictionary<string, int>();
                    // The first line read is the header. It builds the column map and adds
                    // devices, and it is never stored as data.
                    bool readingHeader = true;
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Abort only stops reading this file. The file loop has no check of its
                        // own, so each remaining file still gets its animal, logger and
                        // calibration rows and then stops at its first line.
                        if (abort)
                        {
                            break;
                        }
                        if (readingHeader)
                        {
                            // populate column information
                            columnMap = BuildColumnDict(line);
                            readingHeader = false;

                            // if no year-time columns, ask user to select year
                            if (year == 0 && !columnMap.ContainsKey("Year") && !columnMap.ContainsKey("Date") && !columnMap.ContainsKey("Timestamp"))
                            {
                                using (FormYear fyr = new FormYear
                                {
                                    StartPosition = FormStartPosition.CenterParent
                                })
                                {
                                    progress_form.Ask(fyr.ShowDialog);
                                    if (fyr.DialogResult == DialogResult.Cancel)
                                    {
                                        abort = true;
                                    }
                                    else if (fyr.DialogResult == DialogResult.OK)
                                    {
                                        year = fyr.Year;
                                    }
                                }

                            }

                            // Loads the device types this logger already has, so each device type
                            // below is inserted only once per logger.
                            HashSet<string> deviceTypes = new HashSet<string>();
                            query = "SELECT device_type FROM devices WHERE logger_id = @loggerId";
                            using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                            {
                                cmd.Parameters.AddWithValue("loggerId", loggerId);
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    if (reader.HasRows)
                                    {
                                        while (reader.Read())
                                        {
                                            if (!reader.IsDBNull(reader.GetOrdinal("device_type")))
                                            {
                                                deviceTypes.Add(reader.GetString(reader.GetOrdinal("device_type")));
                                            }
                                        }
                                    }
                                }
                            }

                            string deviceType = "";
                            string deviceOption = "";
                            // add required devices
                            if (columnMap.Keys.Contains("AccX") || columnMap.Keys.Contains("accx") || columnMap.ContainsKey("X"))
                            {
                                if (!deviceTypes.Contains("acc"))
                                {
                                    deviceType = "acc";
                                    deviceOption = "2G";
                                    using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                    {
                                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                                        cmd.Parameters.AddWithValue("deviceType", deviceType);
                                        cmd.Parameters.AddWithValue("visible", 0);
                                        cmd.Parameters.AddWithValue("option", deviceOption);
                                        cmd.ExecuteNonQuery();
                                    }
                                    deviceType = "acc_mag";
                                    using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                    {
                                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                                        cmd.Parameters.AddWithValue("deviceType", deviceType);
                                        cmd.Parameters.AddWithValue("visible", 0);
                                        cmd.Parameters.AddWithValue("option", deviceOption);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                            // Any one of the four latitude column names adds a "gps" device with
                            // option "S".
                            if (columnMap.Keys.Contains("Lat(GPS)") || columnMap.Keys.Contains("Lat") || columnMap.Keys.Contains("lat") || columnMap.ContainsKey("location-lat"))
                            {
                                if (!deviceTypes.Contains("gps"))
                                {
                                    deviceType = "gps";
                                    deviceOption = "S";
                                    using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                    {
                                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                                        cmd.Parameters.AddWithValue("deviceType", deviceType);
                                        cmd.Parameters.AddWithValue("visible", 0);
                                        cmd.Parameters.AddWithValue("option", deviceOption);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                            // Any one of the three pressure column names adds a "depth" device
                            // with option "80m".
                            if (columnMap.Keys.Contains("WatPress") || columnMap.Keys.Contains("Pressure") || columnMap.Keys.Contains("pressure"))
                            {
                                if (!deviceTypes.Contains("depth"))
                                {
                                    deviceType = "depth";
                                    deviceOption = "80m";
                                    using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                    {
                                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                                        cmd.Parameters.AddWithValue("deviceType", deviceType);
                                        cmd.Parameters.AddWithValue("visible", 0);
                                        cmd.Parameters.AddWithValue("option", deviceOption);
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                            }
                            // A CameraCount column adds a "cam" device with an empty option.
                            if (columnMap.Keys.Contains("CameraCount") && !deviceTypes.Contains("cam"))
                            {
                                deviceType = "cam";
                                deviceOption = "";
                                using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.Parameters.AddWithValue("deviceType", deviceType);
                                    cmd.Parameters.AddWithValue("visible", 0);
                                    cmd.Parameters.AddWithValue("option", deviceOption);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            // An ActivityClass column adds a "class" device with option "4".
                            if (columnMap.Keys.Contains("ActivityClass") && !deviceTypes.Contains("class"))
                            {
                                deviceType = "class";
                                deviceOption = "4";
                                using (SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO devices (logger_id, device_type, visible, option) VALUES (@loggerId, @deviceType, @visible, @option)", start_form.datasetConnection, tra))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.Parameters.AddWithValue("deviceType", deviceType);
                                    cmd.Parameters.AddWithValue("visible", 0);
                                    cmd.Parameters.AddWithValue("option", deviceOption);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        else
                        {
                            // The progress is finished files plus the fraction of this file that
                            // has been read, capped at 1. With 4 files, count = 1, and 50 of 200
                            // lines read, the value is (1 + 0.25) × 25 = 31.25, shown as 31 %.
                            // Errors from the form while posting the update are swallowed so the
                            // import continues.
                            count_lines += 1;
                            progress = (count + Math.Min(count_lines / total_lines, 1)) * inc;
                            try
                            {
                                if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                {
                                    if (progress_form.abort_transaction)
                                    {
                                        abort = true;
                                    }
                                    else
                                    {
                                        progress_form.progressBar1.BeginInvoke((Action)(() =>
                                        {
                                            progress_form.progressBar1.Value = (int)progress;
                                            progress_form.progressLabel.Text = $"{((int)progress).ToString()} %";
                                        }));
                                    }
                                }
                            }
                            catch (Exception) { }


                            // The row always has one cell per header column. Missing or blank
                            // cells become the text "NULL", and extra values are dropped. With 5
                            // columns, the line "a,,c" becomes a, NULL, c, NULL, NULL.
                            string[] raw_values = line.Split(csv_delimiter);
                            string[] row = new string[columnMap.Keys.Count];
                            for (int cIndex = 0; cIndex < row.Length; cIndex++)
                            {
                                if (cIndex < raw_values.Length && raw_values[cIndex].Trim().Length > 0)
                                {
                                    row[cIndex] = raw_values[cIndex];
                                }
                                else
                                {
                                    row[cIndex] = "NULL";
                                }
                            }

                            string rawTimestampString;

                            // The exception is swallowed and nothing is logged for the skipped
                            // line.
                            try
                            {
                                // If no timestamp can be built, this line is skipped.
                                rawTimestampString = BuildTimestamp(row, columnMap);
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            DateTime timestamp;
                            try
                            {
                                // The full timestamp string is still used below to delete and
                                // insert rows. Only the hour is used for the capture bookkeeping.
                                timestamp = DateTimeUtils.UtcStringToUtcDatetime(rawTimestampString);
                                timestamp = new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, timestamp.Hour, 0, 0);
                            }
                            catch (Exception) // Invalid datetime
                            {
                                Console.WriteLine("Invalid datetime found in csv file. Skipping this entry.");
                                Console.WriteLine("Line in CSV file that generated this error as follows:");
                                for (int i = 0; i < row.Length; i++)
                                {
                                    Console.Write(row[i] + ",");
                                }
                                Console.WriteLine();
                                continue;
                            }
                            // Delete rows from raw_data which have the same timestamp as the data being inserted
                            if (loggerTimestampsData[loggerId].Contains(timestamp))
                            {
                                // The delete matches the exact timestamp string, not the hour, so
                                // only rows at the same instant for this logger are replaced.
                                query = @"DELETE FROM raw_data WHERE logger_id = @loggerId AND timestamp = @timestamp";
                                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.Parameters.AddWithValue("timestamp", rawTimestampString);
                                    cmd.ExecuteNonQuery();
                                }
                            }

                            // The hour is recorded before InsertRawData runs, so it appears in
                            // capture_times even if that call adds nothing.
                            loggerTimestamps[loggerId].Add(timestamp);
                            // Besides storing the row, InsertRawData receives the capture map and
                            // the activity set. Those are the only ways data reaches the video and
                            // activity steps below.
                            InsertRawData(row, rawTimestampString, animalTag, loggerId, columnMap, animalVideoCaptures, importedActivities, tra);
                        }
                    }
                }

                // At the end of a file the progress snaps to whole files, so 2 of 4 files gives 50
                // %. The pre-increment also advances count for the next file's row progress.
                progress = (++count / total) * 100;
                try
                {
                    if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                    {
                        if (progress_form.abort_transaction)
                        {
                            abort = true;
                        }
                        else
                        {
                            progress_form.progressBar1.BeginInvoke((Action)(() =>
                            {
                                progress_form.progressBar1.Value = (int)progress;
                                progress_form.progressLabel.Text = $"{((int)progress).ToString()} %";
                            }));
                        }
                    }
                }
                catch (Exception) { }
            }

            // Starting at MaxValue and MinValue means the first hour replaces both ends. A logger
            // with no valid rows keeps these extremes, and they are written as its start and stop.
            foreach (int logger in loggerTimestamps.Keys)
            {
                loggerVideoTimestamps[logger] = new List<DateTime> { DateTime.MaxValue, DateTime.MinValue };
            }
            // Each logger of this import is handled once, also when two files share an animal tag.
            foreach (int logger in loggerTimestamps.Keys)
            {
                foreach (DateTime t in loggerTimestamps[logger])
                {
                    if (t < loggerVideoTimestamps[logger][0])
                    {
                        loggerVideoTimestamps[logger][0] = t;
                    }
                    if (t > loggerVideoTimestamps[logger][1])
                    {
                        loggerVideoTimestamps[logger][1] = t;
                    }

                    // Only hours that were not already in capture_times are inserted, which keeps
                    // one row per logger and hour.
                    if (!loggerTimestampsData[logger].Contains(t))
                    {
                        query = @"INSERT INTO capture_times (logger_id, date_hour_timestamp) VALUES (@loggerId, @timestamp)";
                        using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                        {
                            cmd.Parameters.AddWithValue("loggerId", logger);
                            cmd.Parameters.AddWithValue("timestamp", DateTimeUtils.UtcDatetimeToString(t));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                // The logger's start and stop hours become the earliest and latest hours imported
                // for it, and they replace the nulls set at insert time.
                query = @"UPDATE logging_devices SET date_hour_stt = @stt, date_hour_stp = @stp WHERE logger_id = @loggerId";
                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                {
                    cmd.Parameters.AddWithValue("loggerId", logger);
                    cmd.Parameters.AddWithValue("stt", DateTimeUtils.UtcDatetimeToString(loggerVideoTimestamps[logger][0]));
                    cmd.Parameters.AddWithValue("stp", DateTimeUtils.UtcDatetimeToString(loggerVideoTimestamps[logger][1]));
                    cmd.ExecuteNonQuery();
                }
            }

            // Existing codes are read back as integers and turned into text, so they can be
            // compared with the collected strings.
            if (importedActivities.Count > 0)
            {
                HashSet<string> existingImportedActivitiesConverted = new HashSet<string>();
                query = @"SELECT imported_value FROM imported_activities";
                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("imported_value")))
                                {
                                    existingImportedActivitiesConverted.Add(reader.GetInt32(reader.GetOrdinal("imported_value")).ToString());
                                }
                            }
                        }
                    }
                }

                // Codes that do not parse as integers are skipped. New codes are stored with an
                // empty activity label.
                foreach (string activity in importedActivities)
                {
                    if (!existingImportedActivitiesConverted.Contains(activity) && int.TryParse(activity, out int val))
                    {
                        query = @"INSERT INTO imported_activities (imported_value, activity) VALUES (@imp, @act)";
                        using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                        {
                            cmd.Parameters.AddWithValue("imp", val);
                            cmd.Parameters.AddWithValue("act", "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            // The progress form is switched to count converted captures, with the label moved 10
            // pixels to the left.
            if (import_video)
            {

                try
                {
                    if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                    {
                        if (progress_form.abort_transaction)
                        {
                            abort = true;
                        }
                        else
                        {

                            progress_form.progressBar1.BeginInvoke((System.Action)(() =>
                            {
                                progress_form.Text = "Converting video files to jpegs";
                                progress_form.progressBar1.Value = 0;
                                progress_form.progressLabel.Text = "0 of 0";
                                progress_form.progressLabel.Location = new System.Drawing.Point(progress_form.progressLabel.Location.X - 10, progress_form.progressLabel.Location.Y);

                            }));
                        }
                    }
                }
                catch (Exception) { }

                // The total is the number of captures across all animals, which is the denominator
                // for the "n of total" label.
                double total_expected = 0;
                foreach (string animal in animalVideoCaptures.Keys)
                {
                    total_expected += animalVideoCaptures[animal].Keys.Count;
                }

                double counter = 0;
                foreach (string animal in animalVideoCaptures.Keys)
                {
                    // JPEGs go under the video directory in a folder per animal. The .avi files
                    // are read from the matching animal folder in the raw data directory.
                    string videoFileDir = Path.Combine(videoDirectory, animal);
                    string rawDataDir = Path.Combine(rawDataDirectory, animal);
                    di = new DirectoryInfo(rawDataDir);
                    Directory.CreateDirectory(videoFileDir);

                    foreach (int capture in animalVideoCaptures[animal].Keys)
                    {
                        if (abort)
                        {
                            break;
                        }

                        // Counts captures, not frames, so with 8 captures the third one shows 37
                        // %.
                        progress = (int)((++counter / total_expected) * 100);
                        try
                        {
                            if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                            {
                                if (progress_form.abort_transaction)
                                {
                                    abort = true;
                                }
                                else
                                {
                                    progress_form.progressBar1.BeginInvoke((Action)(() =>
                                    {
                                        progress_form.progressBar1.Value = (int)progress;
                                        progress_form.progressLabel.Text = counter.ToString() + " of " + total_expected.ToString();
                                    }));
                                }
                            }
                        }
                        catch (Exception) { }

                        // Convert Video File to JPEGs
                        string filePath = Path.Combine(rawDataDir, "PBOT" + capture.ToString("D4") + ".avi");
                        // Entries 0 and 1 of the capture's list are its expected start and end,
                        // and the start becomes the first frame's time.
                        string expectedStartDateTime = animalVideoCaptures[animal][capture][0];
                        string expectedEndDateTime = animalVideoCaptures[animal][capture][1];
                        DateTime t1 = DateTimeUtils.UtcStringToUtcDatetime(expectedStartDateTime);
                        DateTime t2 = DateTimeUtils.UtcStringToUtcDatetime(expectedEndDateTime);

                        // Frame times advance by one frame period from the start: at 25 frames per
                        // second each frame is 0.04 s later, so the third frame is stamped 0.08 s
                        // after t1. When the video file is missing, no frames are written but the
                        // videos row below is still stored.
                        double incr = 1.0 / video_frame_rate;
                        int total_found = 0;

                        if (File.Exists(filePath))
                        {
                            Mat frame = new Mat();
                            VideoCapture capture1 = new VideoCapture(filePath);
                            DateTime current = t1;
                            // Reading stops at the first failed read or empty frame. Every frame
                            // that is read advances the clock.
                            while (capture1.Read(frame) && !frame.Empty())
                            {
                                if (!frame.Empty())
                                {
                                    total_found += 1;
                                    string directory = videoFileDir;
                                    // Frames are sorted into nested folders of year, month, day,
                                    // hour and minute, each padded to at least two digits. The
                                    // file name adds seconds and milliseconds, as in
                                    // 20xx0102_030405_060.jpg.
                                    int[] directoryComponents = { current.Year, current.Month, current.Day, current.Hour, current.Minute };
                                    foreach (int time in directoryComponents)
                                    {
                                        directory = Path.Combine(directory, string.Format("{0:00}", time));
                                    }
                                    Directory.CreateDirectory(directory);
                                    string fileName = current.ToString("yyyyMMdd_HHmmss_fff") + ".jpg";
                                    string filepath = Path.Combine(directory, fileName);

                                    using (FileStream f = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                                    {
                                        using (Bitmap img = BitmapConverter.ToBitmap(frame))
                                        {
                                            img.Save(f, System.Drawing.Imaging.ImageFormat.Jpeg);
                                        }
                                    }
                                    // Every saved frame goes on the rollback list, so a cancelled
                                    // import removes it again.
                                    if (File.Exists(filepath))
                                    {
                                        rollbackFileList.Add(filepath);
                                    }
                                }
                                current = current.AddSeconds(incr);
                            }
                            frame.Dispose();
                            capture1.Dispose();
                        }
                        // Deleting any row with the same animal, start and end first means that
                        // importing a capture again replaces its videos row instead of adding a
                        // second one.
                        query = @"DELETE FROM videos WHERE animal_tag = @animalTag AND video_stt = @stt AND video_stp = @stp";
                        using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                        {
                            cmd.Parameters.AddWithValue("animalTag", animal);
                            cmd.Parameters.AddWithValue("stt", DateTimeUtils.UtcDatetimeToString(t1));
                            cmd.Parameters.AddWithValue("stp", DateTimeUtils.UtcDatetimeToString(t2));
                            cmd.ExecuteNonQuery();
                        }
                        query = @"INSERT INTO videos (animal_tag, video_stt, video_stp, framerate, frame_count) VALUES (@animalTag, @stt, @stp, @framerate, @frameCount)";
                        using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                        {
                            cmd.Parameters.AddWithValue("animalTag", animal);
                            cmd.Parameters.AddWithValue("stt", DateTimeUtils.UtcDatetimeToString(t1));
                            cmd.Parameters.AddWithValue("stp", DateTimeUtils.UtcDatetimeToString(t2));
                            cmd.Parameters.AddWithValue("framerate", video_frame_rate);
                            // frame_count is the number of frames actually read and saved, which
                            // can differ from what the start, end and frame rate would suggest.
                            cmd.Parameters.AddWithValue("frameCount", total_found);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            // Skipped on abort, so the capture window stays unchanged and the dropped indexes are
            // not rebuilt.
            if (!abort)
            {
                int loggerId = -1;
                // loggerId ends up as the last id the reader returns from all logging devices, not
                // only from this import.
                query = @"SELECT logger_id FROM logging_devices";
                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("logger_id")))
                                {
                                    loggerId = reader.GetInt32(reader.GetOrdinal("logger_id"));
                                }
                            }
                        }
                    }
                }

                if (loggerId != -1)
                {
                    query = @"SELECT date_hour_timestamp FROM capture_times WHERE logger_id = @loggerId";
                    string begin = "";
                    string end = "";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                    {
                        cmd.Parameters.AddWithValue("loggerId", loggerId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(reader.GetOrdinal("date_hour_timestamp")))
                                    {
                                        // The loop stops at the second row, so only the first
                                        // timestamp returned for that logger is used.
                                        if (!String.IsNullOrWhiteSpace(begin))
                                        {
                                            break;
                                        }
                                        begin = reader.GetString(reader.GetOrdinal("date_hour_timestamp"));
                                        // The capture window opens at that stored hour string and
                                        // closes 10 minutes later. An hour of 14:00:00 gives an
                                        // end of 14:10:00.
                                        end = DateTimeUtils.UtcDatetimeToString(DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("date_hour_timestamp"))).AddMinutes(10));
                                    }
                                }
                            }
                        }
                    }
                    // The update has no WHERE clause, so it sets every configuration row. If the
                    // logger has no capture_times rows, both values are empty strings.
                    query = @"UPDATE configuration SET capture_begin = @begin, capture_end = @end";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, tra))
                    {
                        cmd.Parameters.AddWithValue("begin", begin);
                        cmd.Parameters.AddWithValue("end", end);
                        cmd.ExecuteNonQuery();
                    }
                }
                // The indexes dropped at the start are rebuilt inside the same transaction, after
                // all inserts.
                using (SQLiteCommand cmd = new SQLiteCommand(@"CREATE INDEX IF NOT EXISTS raw_data_index ON raw_data (logger_id, timestamp)", start_form.datasetConnection, tra))
                {
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteCommand cmd = new SQLiteCommand(@"CREATE INDEX IF NOT EXISTS videos_index ON videos (animal_tag, video_stt, video_stp)", start_form.datasetConnection, tra))
                {
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteCommand cmd = new SQLiteCommand(@"CREATE INDEX IF NOT EXISTS capture_times_index ON capture_times (logger_id, date_hour_timestamp)", start_form.datasetConnection, tra))
                {
                    cmd.ExecuteNonQuery();
                }

            }
            // A cancel from the year dialog or the progress form is reported to the caller.
            abort = abort || progress_form.abort_transaction;
            // The close is posted to the form's own thread, and errors from a form that is already
            // gone are ignored.
            try
            {
                if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                {
                    progress_form.BeginInvoke((Action)(() =>
                    {
                        progress_form.Close();
                    }));
                }
            }
            catch (Exception) { }

            // Cleared last, after the form has been asked to close, so a caller polling running
            // sees the import as finished.
            running = false;
        }
    }
}
