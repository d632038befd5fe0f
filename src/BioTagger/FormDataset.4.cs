using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;

namespace BioTagger
{
    public partial class FormDataset : Form
    {
        private void DeleteLoggersButton_Click(object sender, EventArgs e)
        {
            bool abort = false;

            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to delete data.");
                return;
            }

            Dictionary<string, List<string>> animalToLogger = new Dictionary<string, List<string>>();
            List<string> fullLoggerTags = new List<string>();
            List<int> fullLoggerIds = new List<int>();
            List<string> fullAnimalTags = new List<string>();
            List<string> deleteImageDirPaths = new List<string>();

            // This transaction is opened on the UI thread but is used inside the worker thread
            // below. It is committed or rolled back only after the progress dialog returns, so
            // every statement in the worker must run before ShowDialog ends.
            using (var transaction = start_form.datasetConnection.BeginTransaction())
            {
                try
                {
                    using (var command = new SQLiteCommand("SELECT logger_id, logger_tag, animal_tag FROM logging_devices", start_form.datasetConnection, transaction))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // Rows with a null id, logger tag or animal tag are skipped.
                                    // This keeps the three lists index-aligned, so a dialog index
                                    // maps to the same position in each list.
                                    if (!reader.IsDBNull(reader.GetOrdinal("logger_id"))
                                        && !reader.IsDBNull(reader.GetOrdinal("logger_tag"))
                                        && !reader.IsDBNull(reader.GetOrdinal("animal_tag")))
                                    {
                                        int loggerId = reader.GetInt32(reader.GetOrdinal("logger_id"));
                                        String loggerTag = reader.GetString(reader.GetOrdinal("logger_tag"));
                                        String animalTag = reader.GetString(reader.GetOrdinal("animal_tag"));
                                        fullLoggerIds.Add(loggerId);
                                        fullLoggerTags.Add(loggerTag);
                                        fullAnimalTags.Add(animalTag);
                                        // Several loggers can share one animal tag, so each animal
                                        // maps to a list of logger tags.
                                        if (!animalToLogger.ContainsKey(animalTag))
                                        {
                                            animalToLogger[animalTag] = new List<string>();
                                        }
                                        animalToLogger[animalTag].Add(loggerTag);
                                    }
                                }
                            }
                        }
                    }

                    if (fullLoggerIds.Count == 0)
                    {
                        MessageBox.Show("Current dataset has no loggers stored.");
                        abort = true;
                    }
                    else
                    {
                        // The dialog receives tags only. The selected indices point back into
                        // fullLoggerIds, fullLoggerTags and fullAnimalTags at the same positions.
                        using (var delete_form = new FormDeleteLoggerData(fullLoggerTags, fullAnimalTags))
                        {
                            delete_form.StartPosition = FormStartPosition.CenterParent;
                            delete_form.ShowDialog();

                            if (delete_form.DialogResult == DialogResult.OK)
                            {
                                // An empty selection, or a single index of -1, means the user
                                // picked no logger and is handled the same as a cancel.
                                if (delete_form.SelectedLoggerIndices.Count == 0 || (delete_form.SelectedLoggerIndices.Count == 1 && delete_form.SelectedLoggerIndices[0] == -1))
                                {
                                    abort = true;
                                }
                                else
                                {
                                    // The confirmation lists logger tags in the order the indices
                                    // were selected, separated by ", ".
                                    String confirm_message = "Delete all data for the following: ";
                                    for (int i = 0; i < delete_form.SelectedLoggerIndices.Count; i++)
                                    {
                                        confirm_message += fullLoggerTags[delete_form.SelectedLoggerIndices[i]];
                                        if (i < (delete_form.SelectedLoggerIndices.Count - 1))
                                        {
                                            confirm_message += ", ";
                                        }
                                    }
                                    if (MessageBox.Show(confirm_message, "Please confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                    {
                                        using (var progress_form = new FormProgressBar("Deleting logger data", true))
                                        {
                                            // The form stays disabled while the worker runs and is
                                            // re-enabled only at the end of the method. Early
                                            // returns above this point never disable it.
                                            this.Enabled = false;
                                            progress_form.progressBar1.Value = 0;
                                            progress_form.progressLabel.Text = "0 %";

                                            bool running = true;

                                            Thread thread1 = new Thread(() =>
                                            {
                                                // Every statement below finds its rows through
                                                // signal_samples_groups, and most also go through
                                                // activity_segments. A statement only matches rows
                                                // while those parent rows still exist in this
                                                // transaction, so the order of execution decides
                                                // what each one reaches.
                                                using (var deleteSignalSamplesGroupCommand = new SQLiteCommand("DELETE FROM signal_samples_groups WHERE accelerometer_id IN (@deleteIds) OR depth_id IN (@deleteIds) OR light_id IN (@deleteIds) OR gps_id IN (@deleteIds) OR logger_id IN (@deleteIds)", start_form.datasetConnection, transaction))
                                                using (var deleteSignalSamplesCommand = new SQLiteCommand("DELETE FROM signal_samples WHERE logger_id IN (@deleteIds)", start_form.datasetConnection, transaction))
                                                using (var deleteActivitySegFeatMapCommand = new SQLiteCommand("DELETE FROM activity_segment_feature_map WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteActivitySegsCommand = new SQLiteCommand("DELETE FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteAccFcmCommand = new SQLiteCommand("DELETE FROM acc_fcm_maps WHERE segment_id IN (SELECT id FROM acc_feature_meta WHERE accid IN (SELECT accelerometer_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteAccFeatSegMetaCommand = new SQLiteCommand("DELETE FROM acc_feature_meta WHERE accid IN (SELECT accelerometer_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteAccFeatTimesCommand = new SQLiteCommand("DELETE FROM acc_feature_timestamps WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteAccFeatDataCommand = new SQLiteCommand("DELETE FROM acc_features WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteDepthFeatTimesCommand = new SQLiteCommand("DELETE FROM depth_feature_timestamps WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteDepthFeatsCommand = new SQLiteCommand("DELETE FROM depth_features WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteIllumFeatTimesCommand = new SQLiteCommand("DELETE FROM illumination_feature_timestamps WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteIllumFeatsCommand = new SQLiteCommand("DELETE FROM illumination_features WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteGpsFeatTimesCommand = new SQLiteCommand("DELETE FROM gps_feature_timestamps WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteGpsFeatsCommand = new SQLiteCommand("DELETE FROM gps_features WHERE segment_id IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteClusterGroupsCommand = new SQLiteCommand("DELETE FROM cluster_groups WHERE cluster_id IN (SELECT cluster_id FROM clusters WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteClustersCommand = new SQLiteCommand("DELETE FROM clusters WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))

                                                using (var selectAccImageDirsCommand = new SQLiteCommand("SELECT acc_image_dir FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var updateActivitySegsCommand = new SQLiteCommand("UPDATE activity_segments SET acc_image_dir = NULL WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteOverlapCommand = new SQLiteCommand("DELETE FROM segment_overlaps WHERE segment_id_1 IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))) OR segment_id_2 IN (SELECT segment_id FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds)))", start_form.datasetConnection, transaction))
                                                using (var deleteActivitySegmentsCommand = new SQLiteCommand("DELETE FROM activity_segments WHERE group_id IN (SELECT group_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteAccelerometersCommand = new SQLiteCommand("DELETE FROM accelerometers WHERE accelerometer_id IN (SELECT accelerometer_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteDepthsCommand = new SQLiteCommand("DELETE FROM depths WHERE depth_id IN (SELECT depth_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteLightsCommand = new SQLiteCommand("DELETE FROM lights WHERE light_id IN (SELECT light_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteGpsesCommand = new SQLiteCommand("DELETE FROM gps WHERE gps_id IN (SELECT gps_id FROM signal_samples_groups WHERE logger_id IN (@deleteIds))", start_form.datasetConnection, transaction))
                                                using (var deleteSignalGroupsCommand = new SQLiteCommand("DELETE FROM signal_samples_groups WHERE logger_id IN (@deleteIds)", start_form.datasetConnection, transaction))
                                                using (var deleteloggerDeploymentCommand = new SQLiteCommand("DELETE FROM logger_deployments WHERE logger_id IN (@deleteIds)", start_form.datasetConnection, transaction))
                                                {
                                                    // The selected logger ids are joined with commas and
                                                    // no spaces, for example indices {0, 2} over ids [5,
                                                    // 9, 14] give "5,14".
                                                    String deleteIdsString = "";
                                                    int numSelect = delete_form.SelectedLoggerIndices.Count;
                                                    for (int i = 0; i < numSelect; i++)
                                                    {
                                                        deleteIdsString += "" + fullLoggerIds[delete_form.SelectedLoggerIndices[i]];
                                                        if (i < (numSelect - 1))
                                                        {
                                                            deleteIdsString += ",";
                                                        }
                                                    }
                                                    // One animal tag is kept per selected index. If two
                                                    // selected loggers belong to the same animal, that
                                                    // tag appears twice and gets two parameter pairs.
                                                    List<string> selectedAnimalTags = delete_form.SelectedLoggerIndices.Select(index => fullAnimalTags[index]).ToList();
                                                    // Parameter names are numbered by position,
                                                    // @animalTag0..n and @source0..n. They must match
                                                    // the names added in the loop further down, which
                                                    // use the same index j.
                                                    string deleteVideoLabelsSql = "UPDATE labels SET source = NULL WHERE animal_tag IN (" + String.Join(",", selectedAnimalTags.Select((tag, index) => "@animalTag" + index)) + ") AND source IN (" + String.Join(",", selectedAnimalTags.Select((tag, index) => "@source" + index)) + ")";

                                                    // Progress updates are marshalled to the dialog's
                                                    // thread with Invoke, which blocks the worker until
                                                    // the UI thread runs the delegate.
                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 0;
                                                    }));

                                                    // Each command gets the same comma-joined id string
                                                    // under the name deleteIds.
                                                    deleteSignalSamplesGroupCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    int count = deleteSignalSamplesGroupCommand.ExecuteNonQuery();
                                                    int count0 = count;

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 100;
                                                    }));

                                                    deleteSignalSamplesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteSignalSamplesCommand.ExecuteNonQuery();
                                                    int count1 = count;

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 200;
                                                    }));

                                                    deleteActivitySegFeatMapCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteActivitySegFeatMapCommand.ExecuteNonQuery();
                                                    int count2 = count;

                                                    deleteActivitySegsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteActivitySegsCommand.ExecuteNonQuery();
                                                    int count3 = count;

                                                    deleteAccFcmCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteAccFcmCommand.ExecuteNonQuery();
                                                    int count8 = count;

                                                    deleteAccFeatSegMetaCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteAccFeatSegMetaCommand.ExecuteNonQuery();
                                                    int count4 = count;

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 300;
                                                    }));

                                                    deleteAccFeatTimesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteAccFeatTimesCommand.ExecuteNonQuery();
                                                    int count5 = count;

                                                    deleteAccFeatDataCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteAccFeatDataCommand.ExecuteNonQuery();
                                                    int count6 = count;

                                                    deleteDepthFeatTimesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteDepthFeatTimesCommand.ExecuteNonQuery();
                                                    int count9 = count;

                                                    deleteDepthFeatsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteDepthFeatsCommand.ExecuteNonQuery();
                                                    int count10 = count;

                                                    deleteIllumFeatTimesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteIllumFeatTimesCommand.ExecuteNonQuery();
                                                    int count11 = count;

                                                    deleteIllumFeatsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteIllumFeatsCommand.ExecuteNonQuery();
                                                    int count12 = count;

                                                    deleteGpsFeatTimesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteGpsFeatTimesCommand.ExecuteNonQuery();
                                                    int count13 = count;

                                                    deleteGpsFeatsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteGpsFeatsCommand.ExecuteNonQuery();
                                                    int count14 = count;

                                                    deleteClusterGroupsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteClusterGroupsCommand.ExecuteNonQuery();
                                                    int count16 = count;

                                                    deleteClustersCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteClustersCommand.ExecuteNonQuery();
                                                    int count17 = count;

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 500;
                                                    }));

                                                    // Read the image folder paths before the UPDATE
                                                    // below sets acc_image_dir to NULL and before the
                                                    // segment rows are deleted. After either step, the
                                                    // paths cannot be recovered.
                                                    selectAccImageDirsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    using (var reader = selectAccImageDirsCommand.ExecuteReader())
                                                    {
                                                        if (reader.HasRows)
                                                        {
                                                            while (reader.Read())
                                                            {
                                                                if (!reader.IsDBNull(reader.GetOrdinal("acc_image_dir")))
                                                                {
                                                                    var image_dir = reader.GetString(reader.GetOrdinal("acc_image_dir"));
                                                                    int indexOf = image_dir.IndexOf("accelerometer");
                                                                    if (indexOf > -1)
                                                                    {
                                                                        // "accelerometer" is 13 characters, so the kept
                                                                        // prefix ends at the end of that word and drops
                                                                        // anything after it. For example,
                                                                        // "D:\data\A7\accelerometer\seg12\img" becomes
                                                                        // "D:\data\A7\accelerometer", and that whole folder
                                                                        // is later deleted recursively.
                                                                        string toDelete = image_dir.Substring(0, indexOf + 13);
                                                                        deleteImageDirPaths.Add(toDelete);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    updateActivitySegsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = updateActivitySegsCommand.ExecuteNonQuery();
                                                    int count15 = count;

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 700;
                                                    }));

                                                    deleteOverlapCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteOverlapCommand.ExecuteNonQuery();
                                                    int count18 = count;

                                                    deleteActivitySegmentsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteActivitySegmentsCommand.ExecuteNonQuery();
                                                    int count19 = count;

                                                    deleteAccelerometersCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteAccelerometersCommand.ExecuteNonQuery();
                                                    int count20 = count;

                                                    deleteDepthsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteDepthsCommand.ExecuteNonQuery();
                                                    int count21 = count;

                                                    deleteLightsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteLightsCommand.ExecuteNonQuery();
                                                    int count22 = count;

                                                    deleteGpsesCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteGpsesCommand.ExecuteNonQuery();
                                                    int count23 = count;

                                                    deleteSignalGroupsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteSignalGroupsCommand.ExecuteNonQuery();
                                                    int count24 = count;

                                                    deleteloggerDeploymentCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                    count = deleteloggerDeploymentCommand.ExecuteNonQuery();
                                                    int count25 = count;

                                                    using (var deleteVideoLabelsCommand = new SQLiteCommand(deleteVideoLabelsSql, start_form.datasetConnection, transaction))
                                                    {
                                                        // The labels statement has no @deleteIds
                                                        // placeholder. Only the numbered animalTag and
                                                        // source parameters are used by its SQL.
                                                        deleteVideoLabelsCommand.Parameters.AddWithValue("deleteIds", deleteIdsString);
                                                        for (int j = 0; j < selectedAnimalTags.Count; j++)
                                                        {
                                                            deleteVideoLabelsCommand.Parameters.AddWithValue("animalTag" + j, selectedAnimalTags[j]);
                                                            // The source value for imported video labels is
                                                            // "LABELSTUDIO:" followed by the animal tag. Only
                                                            // labels whose source matches one of these values
                                                            // get their source cleared; the rows themselves are
                                                            // kept.
                                                            deleteVideoLabelsCommand.Parameters.AddWithValue("source" + j, "LABELSTUDIO:" + selectedAnimalTags[j]);
                                                        }
                                                        // The result of this update is not added to the
                                                        // total below, so label changes alone never decide
                                                        // whether the run counts as done.
                                                        count = deleteVideoLabelsCommand.ExecuteNonQuery();
                                                    }

                                                    progress_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        progress_form.progressBar1.Value = 900;
                                                    }));

                                                    // If every statement touched zero rows, nothing was
                                                    // deleted. The run is then treated as cancelled, the
                                                    // transaction is rolled back and the "cancelled"
                                                    // message is shown.
                                                    if (count0 + count1 + count2 + count3 + count4 + count5 + count6 + count8 + count9 + count10 + count11 + count12 + count13 + count14 + count15 + count16 + count17 + count18 + count19 + count20 + count21 + count22 + count23 + count24 + count25 == 0)
                                                    {
                                                        abort = true;
                                                    }
                                                    else
                                                    {
                                                        // The per-table row counts are written to the
                                                        // console only. The format has one more placeholder
                                                        // than arguments because count7 does not exist.
                                                        Console.WriteLine("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21}, {22}, {23}, {24}, {25}", count0, count1, count2, count3, count4, count5, count6, count8, count9, count10, count11, count12, count13, count14, count15, count16, count17, count18, count19, count20, count21, count22, count23, count24, count25);
                                                    }

                                                    delete_form.Invoke(new MethodInvoker(delegate ()
                                                    {
                                                        delete_form.Close();
                                                    }));
                                                    running = false;
                                                }
                                            });

                                            // The worker starts before the modal dialog opens.
                                            // ShowDialog returns only once the dialog is closed.
                                            thread1.Start();
                                            progress_form.StartPosition = FormStartPosition.CenterParent;
                                            progress_form.ShowDialog();
                                        }
                                    }
                                    else
                                    {
                                        abort = true;
                                    }
                                }
                            }
                            else
                            {
                                abort = true;
                            }
                        }
                    }

                    // After successful deletion of logger data from database, we need to also delete old video frames for those animals
                    if (abort)
                    {
                        // Reached on every cancel path: no loggers, dialog not OK, no selection,
                        // "No" on the confirmation, or zero rows deleted.
                        transaction.Rollback();
                    }
                    else
                    {
                        // Folders are deleted only after the commit. If the database work is
                        // rolled back, the image files stay on disk.
                        using (var progress_form = new FormProgressBar("Deleting animal video data", false))
                        {
                            // Commit before the folder deletion starts. A failure while deleting a
                            // folder is caught per folder and cannot undo the database changes.
                            transaction.Commit();
                            progress_form.progressBar1.Value = 0;
                            progress_form.progressLabel.Text = "0 %";
                            bool running = true;
                            Thread thread = new Thread(() =>
                            {
                                int i = 0;
                                // Each folder is attempted independently. A missing or locked
                                // folder is logged to the console and the loop moves on, so the
                                // remaining folders are still deleted.
                                foreach (string dir in deleteImageDirPaths)
                                {
                                    try
                                    {
                                        if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                        {
                                            // The percentage is taken before the current folder is
                                            // deleted. For example, with 8 folders the bar reads
                                            // 0, 12, 25, 37 and so on, and never reaches 100
                                            // inside the loop.
                                            double percentComplete = ((double)i / deleteImageDirPaths.Count) * 100;
                                            int percentCompleteInt = (int)percentComplete;
                                            progress_form.Invoke(new MethodInvoker(delegate ()
                                            {
                                                progress_form.progressBar1.Value = percentCompleteInt;
                                                progress_form.progressLabel.Text = percentCompleteInt.ToString() + " %";
                                            }));
                                        }
                                        // The recursive delete removes the folder and everything
                                        // beneath it. Duplicate paths in the list fail on their
                                        // second attempt and fall into the catch.
                                        Directory.Delete(dir, true);
                                    }
                                    catch (Exception innerE)
                                    {
                                        Console.WriteLine(innerE.ToString());
                                    }
                                    i++;
                                }

                                // The dialog may already be closed or disposed by the time the
                                // loop ends. The check and the empty catch let the thread finish
                                // either way.
                                try
                                {
                                    if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                    {
                                        progress_form.Invoke(new MethodInvoker(delegate ()
                                        {
                                            progress_form.Close();
                                        }));
                                    }
                                }
                                catch (Exception)
                                {
                                    // In case it's closed already
                                }
                                running = false;
                            });

                            thread.Start();
                            progress_form.StartPosition = FormStartPosition.CenterParent;
                            progress_form.ShowDialog();
                        }
                    }
                } catch (Exception ex)
                {
                    transaction.Rollback();
                    MessageBox.Show("Data deletion failed due to exception: " + ex.ToString());
                    throw;
                }
            }

            // abort set to true becomes "cancelled" here, including the case where the deletion
            // ran but touched no rows.
            if (abort)
            {
                MessageBox.Show("Logger data deletion cancelled", "Cancelled", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show("Logger data deletion completed.", "Success", MessageBoxButtons.OK);
            }
            this.Enabled = true;
        }

        /// <summary>
        /// Adds Axytrek CSV recordings to the loaded dataset. Video import is always off for this
        /// source.
        /// </summary>
        private void AddAxytrekButton_Click(object sender, EventArgs e)
        {
            string rawDataDir = null;
            // Keep asking until a non-blank folder is chosen. Cancel in the retry prompt leaves
            // the method without importing anything.
            while (rawDataDir == null)
            {
                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    folderDialog.Description = "Select the directory that contains the Axytrek csv files. Note: Each csv file should be named with the animal's tag (id number) and should begin with a header line. The following columns are recognized by this application: TIMESTAMP, ACC_X, ACC_Y, ACC_Z, LAT, LON, DEPTH. The TIMESTAMP column is always required. ACC_X, ACC_Y, and ACC_Z must all be present if any one is present and LAT and LON must both be present if either is present.";
                    folderDialog.SelectedPath = start_form.homeDirectory;
                    if (folderDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (!String.IsNullOrWhiteSpace(folderDialog.SelectedPath))
                        {
                            rawDataDir = folderDialog.SelectedPath;
                        }
                    }
                }
                if (rawDataDir == null)
                {
                    if (DialogResult.Cancel == MessageBox.Show("Please select a valid data directory.", "No data directory!", MessageBoxButtons.RetryCancel))
                    {
                        return;
                    }
                }
            }

            // ImportDataset reads these fields, so they must be set before the call.
            this.rawDataDirectory = rawDataDir;
            this.import_video = false;
            this.add_data_to_existing = true;
            this.data_source = "axytrek";
            ImportDataset();
        }

        /// <summary>
        /// Adds Logbot CSV recordings to the loaded dataset, optionally with video.
        /// </summary>
        private void AddLogbotButton_Click(object sender, EventArgs e)
        {
            if (ImportVideosCheckBox2.Checked == true)
            {
                this.import_video = true;
                // The frame rate must parse as an integer of at least 1. On failure the box is
                // reset to 15 and the import stops before any folder is chosen.
                if (!Int32.TryParse(fpsTextBox2.Text, out video_frame_rate) || video_frame_rate < 1)
                {
                    fpsTextBox2.Text = "15";
                    MessageBox.Show("Invalid value passed for video frame rate");
                    return;
                }
            }
            else
            {
                this.import_video = false;
            }
            
            string rawDataDir = null;
            // The folder loop works the same way as the Axytrek import: retry until a non-blank
            // path is chosen, or leave on cancel.
            while (rawDataDir == null)
            {
                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    folderDialog.Description = "Select the directory that contains the Logbot csv files. Note: Each csv file should be named with the animal's tag (id number).";
                    folderDialog.SelectedPath = start_form.homeDirectory;
                    if (folderDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (!String.IsNullOrWhiteSpace(folderDialog.SelectedPath))
                        {
                            rawDataDir = folderDialog.SelectedPath;
                        }
                    }
                }
                if (rawDataDir == null)
                {
                    if (DialogResult.Cancel == MessageBox.Show("Please select a valid data directory.", "Invalid data directory!", MessageBoxButtons.RetryCancel))
                    {
                        return;
                    }
                }
            }

            this.rawDataDirectory = rawDataDir;
            this.add_data_to_existing = true;
            this.data_source = "logbot";
            ImportDataset();
        }

        /// <summary>
        /// Imports activity labels from an XML file. Each labellist element gives the event type,
        /// target animal, start and end. Labels for animals or activities the user declines are
        /// skipped, and so are exact duplicates and labels that overlap an existing one for the
        /// same animal.
        /// </summary>
        private void ImportLabelsButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to import labels.");
                return;
            }

            bool abort = false;
            int totalLabels = 0;
            string source = "";
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = "Select XML file";
                openFileDialog.InitialDirectory = start_form.homeDirectory;
                openFileDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    XDocument xelem;

                    try
                    {
                        // DTDs are ignored and no resolver is set, so the parser never fetches
                        // external entities or DTD files.
                        XmlReaderSettings xmlSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                        using (XmlReader xmlReader = XmlReader.Create(openFileDialog.FileName, xmlSettings))
                        {
                            xelem = XDocument.Load(xmlReader);
                        }
                    }catch (XmlException)
                    {
                        MessageBox.Show("Invalid XML file.");
                        return;
                    }
                    // SafeFileName is the file name without its folder. It is stored as the source
                    // of every label inserted in this run.
                    source = openFileDialog.SafeFileName;
                    
                    // This query is lazy. Count() and the foreach each re-run it over the loaded
                    // document.
                    var labels =
                        from label in xelem.Descendants("labellist")
                        select new
                        {
                            Event = label.Element("eventtype").Value,
                            AnimalTag = label.Element("target").Value,
                            Start = label.Element("start").Value,
                            End = label.Element("end").Value
                        };

                    HashSet<string> activitySet = new HashSet<string>();

                    List<string> animalTags = new List<string>();

                    using (var progress_form = new FormProgressBar("Importing Labels", true))
                    {
                        this.Enabled = false;
                        progress_form.progressBar1.Value = 0;
                        progress_form.progressLabel.Text = "0 %";
                        Thread thread1 = new Thread(() =>
                        {
                            // The transaction is opened inside the worker thread. All reads,
                            // prompts and inserts for this import run in it and are committed or
                            // rolled back together.
                            using (var transaction = start_form.datasetConnection.BeginTransaction())
                            {
                                try
                                {
                                    using (var selectAnimalTagsCommand = new SQLiteCommand("SELECT animal_tag FROM animals", start_form.datasetConnection, transaction))
                                    {
                                        using (var reader = selectAnimalTagsCommand.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                while (reader.Read())
                                                {
                                                    if (!reader.IsDBNull(reader.GetOrdinal("animal_tag")))
                                                    {
                                                        animalTags.Add(reader.GetString(reader.GetOrdinal("animal_tag")));
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    using (var selectActivitiesCommand = new SQLiteCommand("SELECT activity FROM activities", start_form.datasetConnection, transaction))
                                    {
                                        using (var reader = selectActivitiesCommand.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                while (reader.Read())
                                                {
                                                    if (!reader.IsDBNull(reader.GetOrdinal("activity")))
                                                    {
                                                        activitySet.Add(reader.GetString(reader.GetOrdinal("activity")));
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Deleting existing labels needs two "Yes" answers. That
                                    // delete is part of this transaction, so it is undone again if
                                    // the import is cancelled or fails.
                                    using (var countLabelsCommand = new SQLiteCommand("SELECT COUNT(1) as count FROM labels", start_form.datasetConnection, transaction))
                                    {
                                        int count = 0;
                                        using (var reader = countLabelsCommand.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                while (reader.Read())
                                                {
                                                    if (!reader.IsDBNull(reader.GetOrdinal("count")))
                                                    {
                                                        count = reader.GetInt32(reader.GetOrdinal("count"));
                                                    }
                                                }
                                            }
                                        }
                                        if (count > 0)
                                        {
                                            if (MessageBox.Show("This dataset already has existing labels. Do you want to delete all the existing labels before importing new labels?", "DELETE Existing Labels?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                            {
                                                if (MessageBox.Show("Are you sure you want to DELETE all the existing labels?", "DELETE Existing Labels", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                                {
                                                    using (var deleteLabelsCommand = new SQLiteCommand("DELETE FROM labels", start_form.datasetConnection, transaction))
                                                    {
                                                        deleteLabelsCommand.ExecuteNonQuery();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The total of labellist elements drives the progress ratio.
                                    // When it is zero the loop below never runs, so the division
                                    // is never evaluated.
                                    double total = labels.Count();

                                    // The success message reports this count, which covers every
                                    // labellist element read, including those skipped.
                                    totalLabels = labels.Count();

                                    ulong count2 = 0;
                                    int progress = 0;
                                    // Tags and activities the user declined are remembered, so
                                    // each one is asked about only once per import.
                                    HashSet<string> unknownAnimalTagsFoundAndDecidedNotToAdd = new HashSet<string>();
                                    HashSet<string> unknownActivitiesFoundAndDecidedNotToAdd = new HashSet<string>();
                                    bool foundOverlap = false;
                                    foreach (var label in labels)
                                    {
                                        try
                                        {
                                            if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                            {
                                                // A cancel in the progress dialog stops the loop at
                                                // the next label. abort is then read again after the
                                                // loop.
                                                if (progress_form.abort_transaction == true)
                                                {
                                                    abort = true;
                                                    break;
                                                }

                                                // For example, after 30 of 120 labels the progress
                                                // is 25.
                                                progress = (int)((count2 / total) * 100);
                                                progress_form.progressBar1.BeginInvoke(new Action(() =>
                                                {
                                                    progress_form.progressBar1.Value = progress;
                                                    progress_form.progressLabel.Text = progress.ToString() + " %";
                                                }));
                                            }
                                        }
                                        catch (Exception) { }
                                        count2++;

                                        // Once aborted, no further label is added, even if the
                                        // loop has not yet broken out.
                                        bool add = !abort;
                                        if (unknownAnimalTagsFoundAndDecidedNotToAdd.Contains(label.AnimalTag) == true)
                                        {
                                            add = false;
                                        }
                                        else if (animalTags.Contains(label.AnimalTag) == false)
                                        {
                                            if (MessageBox.Show("Animal ID: " + label.AnimalTag + " is not listed as an animal ID in this database. Do you want to add this as a new animal ID? (Note: If not, labels with this ID will not be imported.)", "Unknown animal ID found", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                            {
                                                using (var addAnimalsCommand = new SQLiteCommand("INSERT INTO animals (animal_tag) VALUES (@animalTag)", start_form.datasetConnection, transaction))
                                                {
                                                    addAnimalsCommand.Parameters.AddWithValue("animalTag", label.AnimalTag);
                                                    addAnimalsCommand.ExecuteNonQuery();
                                                }
                                                // The new tag is added to the local list so that
                                                // later labels for the same animal do not prompt
                                                // again.
                                                animalTags.Add(label.AnimalTag);
                                            }
                                            else
                                            {
                                                add = false;
                                                unknownAnimalTagsFoundAndDecidedNotToAdd.Add(label.AnimalTag);
                                            }
                                        }

                                        if (unknownActivitiesFoundAndDecidedNotToAdd.Contains(label.Event))
                                        {
                                            add = false;
                                        }
                                        else if (activitySet.Contains(label.Event) == false)
                                        {
                                            if (MessageBox.Show("Event type: " + label.Event + " is not listed as an activity class in this database. Do you want to add this as a new activity class? (Note: If not, labels of this class will not be imported.)", "Unknown activity class found", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                            {
                                                // AddClass registers the new activity. The local set
                                                // is updated so the question is not repeated.
                                                AddClass(label.Event);
                                                activitySet.Add(label.Event);
                                            }
                                            else
                                            {
                                                add = false;
                                                unknownActivitiesFoundAndDecidedNotToAdd.Add(label.Event);
                                            }
                                        }

                                        if (add == true)
                                        {
                                            // The timestamp is padded to a fixed 24-character
                                            // form. A 19-character "yyyy-MM-ddTHH:mm:ss" gains
                                            // ".", then "000", then "Z". A value that already has
                                            // milliseconds only gains "Z". The same width keeps
                                            // string comparisons in the queries below in time
                                            // order.
                                            string sttTmString = label.Start.PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');
                                            string stpTmString = label.End.PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');
                                            // The exact-match check runs first. An identical label
                                            // already stored is skipped silently, without the
                                            // overlap warning.
                                            bool alreadyExists = false;
                                            using (var selectLabelsCommand = new SQLiteCommand("SELECT label_id FROM labels WHERE animal_tag = @animalTag AND stt_timestamp = @stt AND stp_timestamp = @stp AND activity = @activity", start_form.datasetConnection, transaction))
                                            {
                                                selectLabelsCommand.Parameters.AddWithValue("animalTag", label.AnimalTag);
                                                selectLabelsCommand.Parameters.AddWithValue("stt", sttTmString);
                                                selectLabelsCommand.Parameters.AddWithValue("stp", stpTmString);
                                                selectLabelsCommand.Parameters.AddWithValue("activity", label.Event);

                                                using (var reader = selectLabelsCommand.ExecuteReader())
                                                {
                                                    if (reader.HasRows)
                                                    {
                                                        while (reader.Read())
                                                        {
                                                            if (!reader.IsDBNull(reader.GetOrdinal("label_id")))
                                                            {
                                                                alreadyExists = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            bool overlaps = false;
                                            if (!alreadyExists)
                                            {
                                                // The overlap test uses strict inequalities. A label
                                                // that starts exactly when another ends, for the
                                                // same animal, does not count as overlapping.
                                                using (var selectLabelsCommand = new SQLiteCommand("SELECT label_id FROM labels WHERE animal_tag = @animalTag AND stt_timestamp < @stp AND stp_timestamp > @stt", start_form.datasetConnection, transaction))
                                                {
                                                    selectLabelsCommand.Parameters.AddWithValue("animalTag", label.AnimalTag);
                                                    selectLabelsCommand.Parameters.AddWithValue("stt", sttTmString);
                                                    selectLabelsCommand.Parameters.AddWithValue("stp", stpTmString);

                                                    using (var reader = selectLabelsCommand.ExecuteReader())
                                                    {
                                                        if (reader.HasRows)
                                                        {
                                                            while (reader.Read())
                                                            {
                                                                if (!reader.IsDBNull(reader.GetOrdinal("label_id")))
                                                                {
                                                                    // The overlap warning is shown once per import.
                                                                    // Every later overlapping label is still skipped.
                                                                    if (!foundOverlap)
                                                                    {
                                                                        MessageBox.Show("WARNING: Overlapping label found. Any overlapping labels will be ignored during import.", "Overlapping label found.", MessageBoxButtons.OK);
                                                                        foundOverlap = true;
                                                                    }
                                                                    overlaps = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            
                                            if (!overlaps && !alreadyExists)
                                            {
                                                using (var insertLabelCommand = new SQLiteCommand("INSERT INTO labels (animal_tag, stt_timestamp, stp_timestamp, activity, source) VALUES (@animalTag, @stt, @stp, @activity, @source)", start_form.datasetConnection, transaction))
                                                {
                                                    insertLabelCommand.Parameters.AddWithValue("animalTag", label.AnimalTag);
                                                    insertLabelCommand.Parameters.AddWithValue("stt", sttTmString);
                                                    insertLabelCommand.Parameters.AddWithValue("stp", stpTmString);
                                                    insertLabelCommand.Parameters.AddWithValue("activity", label.Event);
                                                    insertLabelCommand.Parameters.AddWithValue("source", source);

                                                    insertLabelCommand.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                    }

                                    // The cancel flag is read once more, in case the user
                                    // cancelled after the last label was processed.
                                    abort = progress_form.abort_transaction;
                                    try
                                    {
                                        if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                        {
                                            progress_form.BeginInvoke(new Action(() =>
                                            {
                                                progress_form.Close();
                                            }));
                                        }
                                    }
                                    catch (Exception) { }

                                    // Rollback on cancel also undoes any animals added and any
                                    // existing labels deleted during this run.
                                    if (abort)
                                    {
                                        transaction.Rollback();
                                    }
                                    else
                                    {
                                        transaction.Commit();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    transaction.Rollback();
                                    MessageBox.Show("Label import failed due to exception: " + ex.ToString());
                                    throw;
                                }
                            }
                        });

                        thread1.Start();
                        progress_form.StartPosition = FormStartPosition.CenterParent;
                        progress_form.ShowDialog();
                    }

                    if (abort)
                    {
                        MessageBox.Show("XML import cancelled", "Cancelled", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show("XML file imported. " + totalLabels + " labels imported.", "Success", MessageBoxButtons.OK);
                        // The label source is reloaded so the window titles can include it when
                        // one is set.
                        LoadLabelSource();
                        if (start_form.labelSource != null)
                        {
                            this.Text = "Dataset Form - " + start_form.datasetName + " - " + start_form.labelSource;
                            start_form.Text = "BioTagger - " + start_form.datasetName + " - " + start_form.labelSource;
                        }
                        else
                        {
                            this.Text = "Dataset Form - " + start_form.datasetName;
                            start_form.Text = "BioTagger - " + start_form.datasetName;
                        }
                    }
                }
            }
            this.Enabled = true;
        }

        /// <summary>
        /// Writes one CSV per feature table (acc_, depth_, illumination_, gps_) into "export" under
        /// the home directory. Each line is the segment's CSV fields followed by its numerical
        /// features.
        /// </summary>
        private void ExportFeaturesToCSVButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to export data.");
                return;
            }

            bool abort = false;
            string save_dir = Path.Combine(start_form.homeDirectory, "export");
            // CreateDirectory succeeds when the folder already exists, and existing CSV files are
            // overwritten.
            Directory.CreateDirectory(save_dir);

            var substrings = new string[] { "acc_", "depth_", "illumination_", "gps_" };
            var counts = new double[substrings.Length];

            double total = 0;
            // The iterator adds counts[i] to total before i is incremented, so total ends up as
            // the sum of rows across all four feature tables.
            for(int i = 0; i < substrings.Length; total+=counts[i], i++)
            {
                string sql = "SELECT COUNT(1) as count FROM " + substrings[i] + "features";
                using (var selectCountCommand = new SQLiteCommand(sql, start_form.datasetConnection))
                {
                    using (var reader = selectCountCommand.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("count")))
                                {
                                    counts[i] = reader.GetInt32(reader.GetOrdinal("count"));
                                }
                            }
                        }
                    }
                }
            }

            // With no feature rows at all, nothing is exported and the run is reported as
            // cancelled.
            if (total == 0)
            {
                MessageBox.Show("No extracted features found in this dataset.");
                abort = true;
            }
            else
            {
                using (var progress_form = new FormProgressBar("Exporting features", true))
                {
                    this.Enabled = false;
                    progress_form.progressBar1.Value = 0;
                    progress_form.progressLabel.Text = "0 %";

                    bool running = true;
                    ulong count = 0;
                    int progress = 0;
                    Thread thread = new Thread(() =>
                    {
                        for(int i = 0; i < substrings.Length; i++)
                        {
                            // Segment ids are read in windows of 100000, each bounded inclusively
                            // by seg_from and seg_to, one distinct id per row in ascending order.
                            string cmdString = "SELECT segment_id FROM "+ substrings[i]+"features WHERE segment_id >= @seg_from AND segment_id <= @seg_to GROUP BY segment_id ORDER BY segment_id ASC";
                            using (var queryFeaturesCommand = new SQLiteCommand(cmdString, start_form.datasetConnection))
                            {
                                string filename = "" + substrings[i] + "features.csv";
                                var features_save_path = Path.Combine(save_dir, filename);

                                // The file is created before any rows are read, so a table with no
                                // features still produces an empty CSV.
                                using (StreamWriter file = new StreamWriter(features_save_path, false))
                                {
                                    double segments_written = 0.0;

                                    ulong seg_start = 0;
                                    ulong seg_stp = 100000;
                                    bool seg_complete = false;

                                    // The window keeps advancing until the condition at the end of
                                    // the reader block marks the table as complete.
                                    while (!seg_complete)
                                    {
                                        if (abort)
                                        {
                                            break;
                                        }
                                        queryFeaturesCommand.Parameters.AddWithValue("seg_from", seg_start);
                                        queryFeaturesCommand.Parameters.AddWithValue("seg_to", seg_stp);
                                        long numrows = 0;

                                        using (var reader = queryFeaturesCommand.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                numrows = reader.RecordsAffected;
                                                while (reader.Read())
                                                {
                                                    try
                                                    {
                                                        if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                                        {
                                                            if (progress_form.abort_transaction == true)
                                                            {
                                                                abort = true;
                                                                break;
                                                            }

                                                            // count counts rows across all four tables against
                                                            // the grand total, so the bar covers the whole
                                                            // export rather than each table separately.
                                                            progress = (int)((count / total) * 100);
                                                            progress_form.progressBar1.BeginInvoke(new Action(() =>
                                                            {
                                                                progress_form.progressBar1.Value = progress;
                                                                progress_form.progressLabel.Text = progress.ToString() + " %";
                                                            }));
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                    count++;

                                                    if (!reader.IsDBNull(reader.GetOrdinal("segment_id")))
                                                    {
                                                        segments_written++;
                                                        // A featurizer is built for each segment from the
                                                        // current checkbox states of the start form, so the
                                                        // features written follow the checkboxes at export
                                                        // time.
                                                        ADLFeaturizer.ADLFeaturizer featurizer = null;
                                                        ADLSegment segment = start_form.getSegment(start_form.datasetConnection, reader.GetInt64(reader.GetOrdinal("segment_id")));
                                                        switch (substrings[i])
                                                        {
                                                            case "acc_":
                                                                featurizer = start_form.GetACCFeaturizerFromCheckBoxStates();
                                                                break;
                                                            case "depth_":
                                                                featurizer = start_form.GetDepthFeaturizerFromCheckBoxStates();
                                                                break;
                                                            case "illumination_":
                                                                featurizer = start_form.GetIllumFeaturizerFromCheckBoxStates();
                                                                break;
                                                            case "gps_":
                                                                featurizer = start_form.GetGPSFeaturizerFromCheckBoxStates();
                                                                break;
                                                        }   
                                                        file.WriteLine(segment.GetCsvString() + "," + featurizer.GetNumericalFeaturesString(segment));
                                                        // The file is flushed after every line, so rows
                                                        // already written stay on disk if the export stops
                                                        // partway.
                                                        file.Flush();
                                                    }
                                                }
                                            }
                                            // A window with no rows, or a first window with
                                            // exactly one row, ends this table. The
                                            // segments_written increment here does not affect any
                                            // output.
                                            if(numrows == 0 || (numrows == 1 && seg_start == 0))
                                            {
                                                segments_written++;
                                                seg_complete = true;
                                            }
                                        }
                                        seg_start += 100000;
                                        seg_stp += 100000;
                                    }
                                }
                            }
                        }
                        running = false;
                    });

                    thread.Start();
                    progress_form.StartPosition = FormStartPosition.CenterParent;
                    progress_form.ShowDialog();
                }
            }

            if (abort)
            {
                MessageBox.Show("Export cancelled", "Cancelled", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show("Finished writing features to CSV files.", "Success", MessageBoxButtons.OK);
            }
            this.Enabled = true;
        }

        /// <summary>
        /// Returns all labels for one animal, ordered by start timestamp. label_id, both timestamps
        /// and activity must be non-null, otherwise the typed getters throw.
        /// </summary>
        List<ADLLabel> CreateLabelList(string animalTag)
        {
            List<ADLLabel> labels = new List<ADLLabel>();

            using (var queryLabelsCommand = new SQLiteCommand("SELECT * FROM labels WHERE animal_tag = @animalTag ORDER BY stt_timestamp ASC", start_form.datasetConnection))
            {
                queryLabelsCommand.Parameters.AddWithValue("animalTag", animalTag);

                using (var reader = queryLabelsCommand.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            int labelId = reader.GetInt32(reader.GetOrdinal("label_id"));
                            // Timestamps are stored as UTC strings and converted back with
                            // UtcStringToUtcDatetime.
                            DateTime sttTimestamp = reader.GetString(reader.GetOrdinal("stt_timestamp")).UtcStringToUtcDatetime();
                            DateTime stpTimestamp = reader.GetString(reader.GetOrdinal("stp_timestamp")).UtcStringToUtcDatetime();
                            string activity = reader.GetString(reader.GetOrdinal("activity"));
                            labels.Add(new ADLLabel(labelId, animalTag, activity, sttTimestamp, stpTimestamp));
                        }
                    }
                }
            }
            return labels;
        }

        /// <summary>
        /// Exports raw signal samples into "export": one file per animal, sensor type and logger
        /// name, split into numbered files after 2,000,000 rows.
        /// </summary>
        private void ExportRawDataToCSVButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to export data.");
                return;
            }

            bool abort = false;
            string save_dir = Path.Combine(start_form.homeDirectory, "export");
            Directory.CreateDirectory(save_dir);

            using (var progress_form = new FormProgressBar("Exporting raw data", true))
            {
                this.Enabled = false;
                progress_form.progressBar1.Value = 0;
                progress_form.progressLabel.Text = "0 %";

                bool running = true;

                Thread thread = new Thread(() =>
                {
                    ulong count = 0;
                    int progress = 0;
                    // For each animal acc file then depth then illum then gps
                    foreach(string animal in start_form.animalTags)
                    {
                        string[] data_types = new string[] {"acc_", "depth_", "illumination_", "gps_"};

                        foreach(string data_type in data_types)
                        {
                            // Only groups with type_source 2 are used, and only for animals that
                            // appear in the matching features table. Animals without extracted
                            // features for a sensor get no raw file for it.
                            string group_sql = "SELECT * FROM signal_samples_groups sg "+
                                               "JOIN logger_deployments ld ON ld.logger_id = sg.logger_id "+
                                               "JOIN loggers lg ON lg.logger_id = sg.logger_id " +
                                               "WHERE ld.animal_tag = @animal AND type_source = 2 AND @animal IN (SELECT DISTINCT animal_tag FROM " + data_type + "features)";
                            int group_count = 0;
                            using (var group_command = new SQLiteCommand(group_sql, start_form.datasetConnection))
                            {
                                group_command.Parameters.AddWithValue("animal", animal);
                                using (var group_reader = group_command.ExecuteReader())
                                {
                                    if (group_reader.HasRows)
                                    {
                                        while(group_reader.Read())
                                        {
                                            if (abort)
                                            {
                                                break;
                                            }

                                            bool align = false;
                                            // The row limit is 720000 for acc and 500000 for the
                                            // other sensors. count is declared outside all loops,
                                            // so the limit is compared against the running total
                                            // for the whole export.
                                            ulong max_events = 500000;
                                            string data_type_short;
                                            Int16 type;
                                            switch (data_type)
                                            {
                                                case "acc_":
                                                    max_events = 720000;
                                                    align = true;
                                                    // Sample type codes: 100 is acc, 200 depth, 300
                                                    // light, 400 gps. They must match the type column in
                                                    // signal_samples.
                                                    type = 100;
                                                    data_type_short = "acc";

                                                    if (group_reader.IsDBNull(group_reader.GetOrdinal("accelerometer_id")))
                                                    {
                                                        // Inside a switch within a loop, continue skips to
                                                        // the next group row when this sensor has no id in
                                                        // the group.
                                                        continue;
                                                    }
                                                    break;
                                                case "depth_":
                                                    data_type_short = "depth";
                                                    type = 200;
                                                    if (group_reader.IsDBNull(group_reader.GetOrdinal("depth_id")))
                                                    {
                                                        continue;
                                                    }
                                                    break;
                                                case "illumination_":
                                                    data_type_short = "light";
                                                    type = 300;
                                                    if (group_reader.IsDBNull(group_reader.GetOrdinal("light_id")))
                                                    {
                                                        continue;
                                                    }
                                                    break;
                                                case "gps_":
                                                    data_type_short = "gps";
                                                    type = 400;
                                                    if (group_reader.IsDBNull(group_reader.GetOrdinal("gps_id")))
                                                    {
                                                        continue;
                                                    }
                                                    break;
                                                default:
                                                    throw new Exception("Data type " + data_type + " encountered that could not be matched.");
                                            }

                                            string signal_sql;
                                            if (type == 400)
                                            {
                                                // GPS rows whose latitude or longitude equals the
                                                // Int32 minimum value are left out of the export.
                                                signal_sql = "SELECT timestamp_utc as timestamp, latitude, longitude " +
                                                            "FROM signal_samples WHERE logger_id = @logger AND type = @type AND timestamp_utc >= @stt AND timestamp_utc <= @stp AND longitude != '-2147483648' AND latitude != '-2147483648' " +
                                                            "ORDER BY timestamp_utc";
                                            }
                                            else
                                            {
                                                signal_sql = "SELECT timestamp_utc as timestamp, x, y, z " +
                                                             "FROM signal_samples WHERE logger_id = @logger AND type = @type AND timestamp_utc >= @stt AND timestamp_utc <= @stp " +
                                                             "ORDER BY timestamp_utc";
                                            }

                                            // The group's start and stop times get the same
                                            // 24-character padding as label timestamps, so the
                                            // string range comparison on timestamp_utc lines up.
                                            string stt_string = group_reader.GetString(group_reader.GetOrdinal("utc_start")).PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');
                                            string endt_string = group_reader.GetString(group_reader.GetOrdinal("utc_stop")).PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');

                                            using (var signal_command = new SQLiteCommand(signal_sql, start_form.datasetConnection))
                                            {
                                                signal_command.Parameters.AddWithValue("logger", group_reader.GetInt64(group_reader.GetOrdinal("logger_id")));
                                                signal_command.Parameters.AddWithValue("type", type);
                                                signal_command.Parameters.AddWithValue("stt", stt_string);
                                                signal_command.Parameters.AddWithValue("stp", endt_string);

                                                using (var signal_reader = signal_command.ExecuteReader())
                                                {
                                                    if (signal_reader.HasRows == true)
                                                    {
                                                        ulong temp_count = 0;
                                                        int file_ext = 1;
                                                        // The first file for a group has no number. Later
                                                        // parts are named ".1.csv", ".2.csv" and so on.
                                                        string feature_save_path = Path.Combine(save_dir, animal + "." + data_type_short + "." + group_reader.GetString(group_reader.GetOrdinal("name")) + ".csv");

                                                        // The writer is disposed in the finally block,
                                                        // including the replacement writers created when the
                                                        // file is split.
                                                        StreamWriter file = new StreamWriter(feature_save_path, false);
                                                        try
                                                        {
                                                            while (signal_reader.Read())
                                                            {
                                                                if (abort)
                                                                {
                                                                    break;
                                                                }

                                                                if (!signal_reader.IsDBNull(signal_reader.GetOrdinal("timestamp")))
                                                                {
                                                                    // Invoke is called on this form and blocks for the
                                                                    // UI update once per sample row.
                                                                    this.Invoke(new MethodInvoker(delegate ()
                                                                    {
                                                                        progress_form.progressBar1.Value = progress;
                                                                        progress_form.progressLabel.Text = progress.ToString() + " %";
                                                                    }));

                                                                    // When the limit is passed a warning is shown and
                                                                    // the rest of this group is skipped, but the next
                                                                    // group is still read.
                                                                    if (count > max_events)
                                                                    {
                                                                        MessageBox.Show("WARNING: Data for a device has a large number for events ("+count+") -- exporting only the first "+max_events+" rows from this device and some later labels may be cut off. Please check the timestamps and if more than "+max_events+" rows are needed please adjust the code to allow more rows and/or split the output files every 500k rows.", "Warning", MessageBoxButtons.OK);
                                                                        break;
                                                                    }
                                                                    else if(temp_count > 2000000)
                                                                    {
                                                                        file.Close();
                                                                        feature_save_path = Path.Combine(save_dir, animal + "." + data_type_short + "." + group_reader.GetString(group_reader.GetOrdinal("name")) + "." + file_ext + ".csv");
                                                                        file = new StreamWriter(feature_save_path, false);
                                                                        file_ext++;
                                                                        temp_count = 0;
                                                                        MessageBox.Show("WARNING: Exporting large file greater than 2 million rows. Splitting into multiple files as files of large size are not processed dependably.", "Warning", MessageBoxButtons.OK);
                                                                    }
                                                                    DateTime timestamp_utc = signal_reader.GetString(signal_reader.GetOrdinal("timestamp")).UtcStringToUtcDatetime();

                                                                    if (type == 400)
                                                                    {
                                                                        var latitude = signal_reader.GetInt32(signal_reader.GetOrdinal("latitude"));
                                                                        var longitude = signal_reader.GetInt32(signal_reader.GetOrdinal("longitude"));

                                                                        // Every row has six columns: the timestamp, then
                                                                        // three integer fields, then two more fields. GPS
                                                                        // puts "0,0" first and latitude and longitude last.
                                                                        file.WriteLine(timestamp_utc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ffffffK") + ",0,0," + latitude + "," + longitude);
                                                                    }
                                                                    else if (type == 200 || type == 300)
                                                                    {
                                                                        var value = signal_reader.GetInt32(signal_reader.GetOrdinal("x"));
                                                                        // Depth and light carry a single value in x. The
                                                                        // remaining columns are filled with zeros.
                                                                        file.WriteLine(timestamp_utc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ffffffK") + "," + value + ",0,0,0.0,0.0");
                                                                    }
                                                                    else
                                                                    {
                                                                        var x = signal_reader.GetInt32(signal_reader.GetOrdinal("x"));
                                                                        var y = signal_reader.GetInt32(signal_reader.GetOrdinal("y"));
                                                                        var z = signal_reader.GetInt32(signal_reader.GetOrdinal("z"));
                                                                        file.WriteLine(timestamp_utc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ffffffK") + "," + "" + x + "," + y + "," + z + ",0.0,0.0");
                                                                    }
                                                                    file.Flush();
                                                                }
                                                                // Rows with a null timestamp are not written but
                                                                // still count toward the limit and the split size.
                                                                count++;
                                                                temp_count++;
                                                                progress = (int)((signal_reader.RecordsAffected/ (double)max_events) *100.0);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            file.Dispose();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    running = false;
                });

                thread.Start();
                progress_form.StartPosition = FormStartPosition.CenterParent;
                progress_form.ShowDialog();
            }


            if (abort)
            {
                MessageBox.Show("Export cancelled", "Cancelled", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show("Finished writing raw data to CSV files.", "Success", MessageBoxButtons.OK);
            }
            this.Enabled = true;
        }
    }
}
