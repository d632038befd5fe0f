/*
 * Handles the dataset window's buttons for deleting logger data, adding Axytrek or Logbot
 * recordings to an open dataset, importing labels from XML, and exporting features or raw data to
 * CSV. Each long job follows one pattern. The UI thread disables the form and builds a
 * FormProgressBar, then starts a background thread and blocks in that window's ShowDialog. The
 * job's results, above all its abort flag, are read only after ShowDialog returns. Logger deletion
 * and label import each run inside one SQLite transaction on start_form.datasetConnection,
 * committed when nothing aborted and rolled back otherwise. The two add buttons only gather a
 * directory and settings into form fields before calling ImportDataset.
 */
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
        /// <summary>
        /// Reads every logger row and lets the user pick loggers in FormDeleteLoggerData. After a
        /// confirmation, their data is removed in two phases: a worker thread works inside the open
        /// transaction, and after commit a second worker is handed the image directory list. abort
        /// collects every way the flow can stop early, and it decides both rollback versus commit
        /// and the final message.
        /// </summary>
        private void DeleteLoggersButton_Click(object sender, EventArgs e)
        {
            // Set true when there are no loggers, the dialog is not OK, nothing is selected, the
            // confirmation gets No, or the worker reports an abort.
            bool abort = false;

            // Without an open connection there is no transaction to begin, so the handler stops
            // before any dialog and leaves the form enabled.
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to delete data.");
                return;
            }

            // Groups logger tags by animal: the first logger seen for an animal creates its list,
            // and later loggers for the same animal append to it.
            Dictionary<string, List<string>> animalToLogger = new Dictionary<string, List<string>>();
            // fullLoggerTags, fullLoggerIds and fullAnimalTags are parallel lists: index i in each
            // comes from the same logging_devices row. The delete dialog's SelectedLoggerIndices
            // are positions in these lists.
            List<string> fullLoggerTags = new List<string>();
            List<int> fullLoggerIds = new List<int>();
            List<string> fullAnimalTags = new List<string>();
            // Starts empty. The same list object goes to the delete worker's state and then to the
            // image worker's state, so the image phase sees whatever the first phase put into it.
            List<string> deleteImageDirPaths = new List<string>();

            // The read, the user's choice and the worker's work all share this transaction, so
            // nothing done through it is kept until the Commit below.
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
                                    // A row is kept only when all three columns are non-null.
                                    // Skipping it for all three lists together keeps the parallel
                                    // lists aligned.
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

                    // Zero ids means no row passed the null filter. abort then leads to a rollback
                    // of the read-only transaction and the cancelled message after this one.
                    if (fullLoggerIds.Count == 0)
                    {
                        MessageBox.Show("Current dataset has no loggers stored.");
                        abort = true;
                    }
                    else
                    {
                        // The dialog receives the tag lists in their stored order, which is why
                        // the indices it returns can be used directly on fullLoggerTags.
                        using (var delete_form = new FormDeleteLoggerData(fullLoggerTags, fullAnimalTags))
                        {
                            delete_form.StartPosition = FormStartPosition.CenterParent;
                            delete_form.ShowDialog();

                            if (delete_form.DialogResult == DialogResult.OK)
                            {
                                // An empty list and a list holding only -1 both count as no
                                // selection, so pressing OK with nothing chosen ends as a cancel.
                                if (delete_form.SelectedLoggerIndices.Count == 0 || (delete_form.SelectedLoggerIndices.Count == 1 && delete_form.SelectedLoggerIndices[0] == -1))
                                {
                                    abort = true;
                                }
                                else
                                {
                                    // Worked example: tags A, B, C with selection [0, 2] give
                                    // "Delete all data for the following: A, C". The comma follows
                                    // every entry except the last.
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
                                        // The progress window exists before the thread starts, so
                                        // the same instance can be handed to the worker and then
                                        // shown here.
                                        using (var progress_form = new FormProgressBar("Deleting logger data", true))
                                        {
                                            // The dataset form stays disabled while the deletion
                                            // runs and is re-enabled at the end of the handler.
                                            this.Enabled = false;
                                            progress_form.progressBar1.Value = 0;
                                            progress_form.progressLabel.Text = "0 %";

                                            // Everything the worker needs is passed in nested
                                            // scopes: progress window, then delete dialog, then
                                            // transaction as tra, then the lists and owner, this
                                            // form. running is set true here, before the thread
                                            // exists, so the wait loop below cannot see false
                                            // before the worker has begun.
                                            var worker = new LoggerDeleteWorker
                                            {
                                                running = true,
                                                progressScope = new LoggerDeleteProgressScope
                                                {
                                                    progress_form = progress_form,
                                                    formScope = new LoggerDeleteFormScope
                                                    {
                                                        delete_form = delete_form,
                                                        transactionScope = new LoggerDeleteTransactionScope
                                                        {
                                                            tra = transaction,
                                                            state = new LoggerDeleteState { fullLoggerIds = fullLoggerIds, fullAnimalTags = fullAnimalTags, animalToLogger = animalToLogger, fullLoggerTags = fullLoggerTags, deleteImageDirPaths = deleteImageDirPaths, owner = this }
                                                        }
                                                    }
                                                }
                                            };
                                            // The worker runs on its own thread while the UI
                                            // thread sits in ShowDialog, which keeps the progress
                                            // window responsive.
                                            new Thread(worker.Run).Start();
                                            progress_form.StartPosition = FormStartPosition.CenterParent;
                                            progress_form.ShowDialog();
                                            // The worker is waited for, so the commit or
                                            // rollback below never overlaps its deletes.
                                            while (worker.running)
                                            {
                                                Thread.Sleep(50);
                                            }
                                            // The flag is read only after running turns false, so
                                            // it is the worker's final answer.
                                            abort = worker.progressScope.formScope.transactionScope.state.abort;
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
                        // Rollback discards whatever was done through this transaction, so on a
                        // cancel none of it is kept.
                        transaction.Rollback();
                    }
                    else
                    {
                        // The image phase gets a fresh state that holds only deleteImageDirPaths
                        // and no transaction.
                        using (var progress_form = new FormProgressBar("Deleting animal video data", false))
                        {
                            // Commit happens before the image phase starts, so the database part
                            // of the deletion stands whatever happens while the image worker runs.
                            transaction.Commit();
                            progress_form.progressBar1.Value = 0;
                            progress_form.progressLabel.Text = "0 %";
                            var imageWorker = new LoggerImageDeleteWorker
                            {
                                running = true,
                                progressScope = new LoggerImageDeleteProgressScope
                                {
                                    progress_form = progress_form,
                                    transactionScope = new LoggerDeleteTransactionScope { state = new LoggerDeleteState { deleteImageDirPaths = deleteImageDirPaths } }
                                }
                            };
                            new Thread(imageWorker.Run).Start();
                            progress_form.StartPosition = FormStartPosition.CenterParent;
                            // ShowDialog holds the UI thread until the image progress window
                            // closes.
                            progress_form.ShowDialog();
                        }
                    }
                } catch (Exception ex)
                {
                    // Any exception from the reads, the dialogs or the phases above rolls back, is
                    // shown in full, and is then rethrown out of the click handler.
                    transaction.Rollback();
                    MessageBox.Show("Data deletion failed due to exception: " + ex.ToString());
                    throw;
                }
            }

            // abort is final by this point, after commit or rollback, so the message matches what
            // happened to the transaction.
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
        /// Asks for a folder of Axytrek csv files until the user picks one or cancels. It then
        /// imports that folder into the open dataset with video import turned off.
        /// </summary>
        private void AddAxytrekButton_Click(object sender, EventArgs e)
        {
            string rawDataDir = null;
            // The folder dialog repeats while no usable path has been chosen. Retry reopens it,
            // and Cancel leaves the handler without changing any form field.
            while (rawDataDir == null)
            {
                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    folderDialog.Description = "Select the directory that contains the Axytrek csv files. Note: Each csv file should be named with the animal's tag (id number) and should begin with a header line. The following columns are recognized by this application: TIMESTAMP, ACC_X, ACC_Y, ACC_Z, LAT, LON, DEPTH. The TIMESTAMP column is always required. ACC_X, ACC_Y, and ACC_Z must all be present if any one is present and LAT and LON must both be present if either is present.";
                    folderDialog.SelectedPath = start_form.homeDirectory;
                    if (folderDialog.ShowDialog() == DialogResult.OK)
                    {
                        // An empty or whitespace-only path counts as no choice and leads to the
                        // retry prompt.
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

            // ImportDataset takes no arguments, so the directory, video flag, add mode and source
            // name are all set on the form before it is called.
            this.rawDataDirectory = rawDataDir;
            this.import_video = false;
            this.add_data_to_existing = true;
            this.data_source = "axytrek";
            ImportDataset();
        }

        /// <summary>
        /// Reads the video options first, then asks for a Logbot folder, and calls ImportDataset in
        /// add mode with source "logbot". Video import follows the checkbox.
        /// </summary>
        private void AddLogbotButton_Click(object sender, EventArgs e)
        {
            if (ImportVideosCheckBox2.Checked == true)
            {
                this.import_video = true;
                // TryParse writes video_frame_rate directly. "abc" fails to parse, and "0" parses
                // but is below 1, so both reset the box to 15 and return before any folder dialog.
                // When the checkbox is clear, the frame rate field is left as it was.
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
            // Same retry loop as the Axytrek button. Cancel returns with import_video already set
            // by the checks above.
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
        /// Reads labellist entries from a chosen XML file and inserts them into the labels table on
        /// a background thread, all inside one transaction. Unknown animals and activities are
        /// offered for addition. Exact duplicates are skipped silently, and labels that overlap a
        /// stored label for the same animal are skipped after a one-time warning.
        /// </summary>
        private void ImportLabelsButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to import labels.");
                return;
            }

            // abort and totalLabels are captured by the thread lambda and written there. The UI
            // thread reads them after ShowDialog returns.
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

                // Cancelling the file dialog skips everything and falls through to re-enabling the
                // form.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    XDocument document;

                    try
                    {
                        // DTDs are ignored rather than processed and no resolver is set, so
                        // parsing does not load external resources named in the file.
                        XmlReaderSettings xmlSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                        using (XmlReader xmlReader = XmlReader.Create(openFileDialog.FileName, xmlSettings))
                        {
                            document = XDocument.Load(xmlReader);
                        }
                    }catch (XmlException)
                    {
                        // A malformed file ends the handler before any transaction or thread
                        // exists, and the form was never disabled.
                        MessageBox.Show("Invalid XML file.");
                        return;
                    }
                    // SafeFileName is the file name without its folder. It is stored in the source
                    // column of every label inserted from this file.
                    source = openFileDialog.SafeFileName;
                    
                    // Takes every labellist element at any depth. The query is lazy and first runs
                    // when Count() and the foreach enumerate it on the worker thread. An entry
                    // missing any of the four child elements makes .Value throw there, which
                    // reaches the catch and rolls back the whole import.
                    var labels =
                        from label in document.Descendants("labellist")
                        select new
                        {
                            Event = label.Element("eventtype").Value,
                            AnimalTag = label.Element("target").Value,
                            Start = label.Element("start").Value,
                            End = label.Element("end").Value
                        };

                    // Filled from the activities table and grown as the user accepts new classes,
                    // so each unknown event is asked about once.
                    HashSet<string> activitySet = new HashSet<string>();

                    // Known animal tags are kept in a List, so each Contains is a linear scan.
                    List<string> animalTags = new List<string>();

                    using (var progress_form = new FormProgressBar("Importing Labels", true))
                    {
                        this.Enabled = false;
                        progress_form.progressBar1.Value = 0;
                        progress_form.progressLabel.Text = "0 %";
                        // All database work, including the questions to the user, runs on this
                        // thread. Questions go through progress_form.Ask, whose returned
                        // DialogResult is compared directly.
                        Thread importThread = new Thread(() =>
                        {
                            // Everything below is in this one transaction: the optional wipe of
                            // existing labels, any new animals and the new labels. A cancel or
                            // failure undoes all of it together.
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

                                    // Counting first means the wipe question appears only when
                                    // labels already exist.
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
                                            // Deleting needs two Yes answers. No at either step
                                            // keeps the old labels, and the duplicate and overlap
                                            // checks below then run against them.
                                            if (progress_form.Ask(() => MessageBox.Show("This dataset already has existing labels. Do you want to delete all the existing labels before importing new labels?", "DELETE Existing Labels?", MessageBoxButtons.YesNo)) == DialogResult.Yes)
                                            {
                                                if (progress_form.Ask(() => MessageBox.Show("Are you sure you want to DELETE all the existing labels?", "DELETE Existing Labels", MessageBoxButtons.YesNo)) == DialogResult.Yes)
                                                {
                                                    using (var deleteLabelsCommand = new SQLiteCommand("DELETE FROM labels", start_form.datasetConnection, transaction))
                                                    {
                                                        deleteLabelsCommand.ExecuteNonQuery();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // total is a double, so the progress division below is
                                    // floating-point. With no entries the loop body never runs and
                                    // nothing is divided by zero.
                                    double total = labels.Count();

                                    // The success message reports the labels stored; skipped
                                    // ones are not counted.
                                    totalLabels = 0;

                                    ulong labelsRead = 0;
                                    int progress = 0;
                                    // Refusals are remembered, so each unknown tag or event
                                    // triggers at most one question in this import.
                                    HashSet<string> unknownAnimalTagsFoundAndDecidedNotToAdd = new HashSet<string>();
                                    HashSet<string> unknownActivitiesFoundAndDecidedNotToAdd = new HashSet<string>();
                                    // Limits the overlap warning to the first overlap found in
                                    // this import.
                                    bool foundOverlap = false;
                                    foreach (var label in labels)
                                    {
                                        try
                                        {
                                            // The cancel check and the progress update run only
                                            // while the window handle exists. The empty catch
                                            // drops errors from a window that is closing, and the
                                            // import itself goes on.
                                            if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                            {
                                                // Cancel is checked once per label. Breaking here
                                                // skips the remaining labels, and with abort true
                                                // the transaction is rolled back below.
                                                if (progress_form.abort_transaction == true)
                                                {
                                                    abort = true;
                                                    break;
                                                }

                                                // progress is computed before labelsRead is
                                                // incremented. With 200 labels, the 51st shows (50 /
                                                // 200) * 100 = 25 %, and the last shows 199 / 200,
                                                // cut to 99 %, never 100.
                                                progress = (int)((labelsRead / total) * 100);
                                                // BeginInvoke queues the update on the UI thread
                                                // without waiting, since the controls belong to that
                                                // thread. progress is one captured variable shared
                                                // by every queued update, so an update may show a
                                                // later value.
                                                progress_form.progressBar1.BeginInvoke(new Action(() =>
                                                {
                                                    progress_form.progressBar1.Value = progress;
                                                    progress_form.progressLabel.Text = progress.ToString() + " %";
                                                }));
                                            }
                                        }
                                        catch (Exception) { }
                                        labelsRead++;

                                        // Each check below can only turn add false; none sets it
                                        // back.
                                        bool add = !abort;
                                        // A tag refused earlier is skipped without asking again.
                                        if (unknownAnimalTagsFoundAndDecidedNotToAdd.Contains(label.AnimalTag) == true)
                                        {
                                            add = false;
                                        }
                                        else if (animalTags.Contains(label.AnimalTag) == false)
                                        {
                                            // Yes inserts the tag into animals inside the same
                                            // transaction and adds it to animalTags, so later
                                            // labels for it pass. No records the refusal.
                                            if (progress_form.Ask(() => MessageBox.Show("Animal ID: " + label.AnimalTag + " is not listed as an animal ID in this database. Do you want to add this as a new animal ID? (Note: If not, labels with this ID will not be imported.)", "Unknown animal ID found", MessageBoxButtons.YesNo)) == DialogResult.Yes)
                                            {
                                                using (var addAnimalsCommand = new SQLiteCommand("INSERT INTO animals (animal_tag) VALUES (@animalTag)", start_form.datasetConnection, transaction))
                                                {
                                                    addAnimalsCommand.Parameters.AddWithValue("animalTag", label.AnimalTag);
                                                    addAnimalsCommand.ExecuteNonQuery();
                                                }
                                                animalTags.Add(label.AnimalTag);
                                            }
                                            else
                                            {
                                                add = false;
                                                unknownAnimalTagsFoundAndDecidedNotToAdd.Add(label.AnimalTag);
                                            }
                                        }

                                        // The activity check runs even when the animal check has
                                        // already set add to false, so one label can raise both
                                        // questions.
                                        if (unknownActivitiesFoundAndDecidedNotToAdd.Contains(label.Event))
                                        {
                                            add = false;
                                        }
                                        else if (activitySet.Contains(label.Event) == false)
                                        {
                                            if (progress_form.Ask(() => MessageBox.Show("Event type: " + label.Event + " is not listed as an activity class in this database. Do you want to add this as a new activity class? (Note: If not, labels of this class will not be imported.)", "Unknown activity class found", MessageBoxButtons.YesNo)) == DialogResult.Yes)
                                            {
                                                // AddClass receives the new event name. Adding it to
                                                // activitySet stops the same name from being asked
                                                // about again.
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
                                            // Pads a shorter timestamp into the 24-character form
                                            // used for storage and comparison. A 19-character
                                            // value with whole seconds gains ".", then "000", then
                                            // "Z". A 21-character value ending ".5" already has
                                            // its dot, so it gains "00" and "Z". A value of 24
                                            // characters or more is unchanged.
                                            string sttTmString = label.Start.PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');
                                            string stpTmString = label.End.PadRight(20, '.').PadRight(23, '0').PadRight(24, 'Z');
                                            bool alreadyExists = false;
                                            // An exact match on animal, both timestamps and
                                            // activity means the label is already stored. It is
                                            // then skipped with no warning and not counted.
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
                                            // The overlap query is skipped for an exact duplicate,
                                            // which would otherwise match itself.
                                            if (!alreadyExists)
                                            {
                                                // Two intervals overlap when each starts before the
                                                // other ends, compared as padded strings. Example:
                                                // stored 10:00 to 10:05 and new 10:04 to 10:10
                                                // overlap. New 10:05 to 10:10 does not, because the
                                                // bounds are strict, so touching labels are
                                                // accepted. Activity plays no part in this test.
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
                                                                    if (!foundOverlap)
                                                                    {
                                                                        // Shown only the first time; later overlaps are
                                                                        // skipped without a message.
                                                                        progress_form.Ask(() => MessageBox.Show("WARNING: Overlapping label found. Any overlapping labels will be ignored during import.", "Overlapping label found.", MessageBoxButtons.OK));
                                                                        foundOverlap = true;
                                                                    }
                                                                    overlaps = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            
                                            // Only labels that are neither duplicates nor
                                            // overlapping are inserted and counted in totalLabels.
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
                                                totalLabels++;
                                            }
                                        }
                                    }

                                    // Read again after the loop, so a cancel pressed after the
                                    // last label's check still leads to a rollback.
                                    abort = progress_form.abort_transaction;
                                    try
                                    {
                                        // Closing is queued to the UI thread, which lets
                                        // ShowDialog return there. It is queued before the commit
                                        // or rollback below runs.
                                        if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                        {
                                            progress_form.BeginInvoke(new Action(() =>
                                            {
                                                progress_form.Close();
                                            }));
                                        }
                                    }
                                    catch (Exception) { }

                                    // Commit keeps the wipe, the new animals and the new labels
                                    // together; rollback drops all of them.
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
                                    // Undoes everything done through the transaction, including a
                                    // label wipe and inserted animals.
                                    transaction.Rollback();
                                    progress_form.Ask(() => MessageBox.Show("Label import failed due to exception: " + ex.ToString()));
                                    // The failure ends the import as aborted and closes the progress
                                    // window, so nothing is reported as imported.
                                    abort = true;
                                    progress_form.BeginInvoke(new Action(() => progress_form.Close()));
                                }
                            }
                        });

                        importThread.Start();
                        progress_form.StartPosition = FormStartPosition.CenterParent;
                        // ShowDialog blocks this handler until the thread queues the close, at the
                        // end of both the normal path and the exception path.
                        progress_form.ShowDialog();
                    }

                    // abort is true after a cancel or an exception. Otherwise totalLabels is the
                    // number inserted, which leaves out duplicates, overlaps and refused labels.
                    if (abort)
                    {
                        MessageBox.Show("XML import cancelled", "Cancelled", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show("XML file imported. " + totalLabels + " labels imported.", "Success", MessageBoxButtons.OK);
                        LoadLabelSource();
                        // The titles show the label source only when start_form.labelSource is
                        // non-null after LoadLabelSource has run.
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
            // Reached on every path that does not return early, including a cancelled file dialog,
            // when the form was never disabled.
            this.Enabled = true;
        }

        /// <summary>
        /// Writes one CSV per non-empty feature table (acc_, depth_, illumination_, gps_) into
        /// "export" under the home directory: a header row, then one line per stored feature row.
        /// </summary>
        private void ExportFeaturesToCSVButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to export data.");
                return;
            }

            bool abort = false;
            // Both exports write into the same "export" folder under the home directory.
            // CreateDirectory does nothing when the folder already exists.
            string save_dir = Path.Combine(start_form.homeDirectory, "export");
            Directory.CreateDirectory(save_dir);

            // Each prefix plus "features" names a table, such as acc_features. counts[i] holds the
            // row count for substrings[i].
            var substrings = new string[] { "acc_", "depth_", "illumination_", "gps_" };
            var counts = new double[substrings.Length];

            double total = 0;
            // The iterator adds counts[i] to total before moving i on, so after the loop total is
            // the sum. Counts of 100, 0, 50 and 0 give 150.
            for(int i = 0; i < substrings.Length; total+=counts[i], i++)
            {
                // The table name is joined into the SQL text because a table name cannot be a
                // parameter. It comes only from the fixed prefixes above.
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

            // With no rows in any table, nothing is written, and abort makes the final message
            // read "Export cancelled" after this one.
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

                    // The worker receives the per-table counts, their total, the prefixes, the
                    // folder and owner, this form. running starts true before the thread exists,
                    // so the wait loop below cannot pass early.
                    var worker = new FeatureExportWorker
                    {
                        running = true,
                        progressScope = new FeatureExportProgressScope
                        {
                            progress_form = progress_form,
                            state = new FeatureExportState { counts = counts, save_dir = save_dir, substrings = substrings, total = total, owner = this }
                        }
                    };
                    new Thread(worker.Run).Start();
                    progress_form.StartPosition = FormStartPosition.CenterParent;
                    progress_form.ShowDialog();
                    // Waits for the worker to finish after its window closes, so the abort read
                    // below is its final value.
                    while (worker.running)
                    {
                        Thread.Sleep(50);
                    }
                    abort = worker.progressScope.state.abort;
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
        /// Returns one animal's labels as ADLLabel objects, sorted by start time; an animal with no
        /// labels gives an empty list. Sorting happens in SQL on the stored timestamp strings,
        /// which order by time in the padded form written during label import. Each row's two
        /// timestamps are turned into DateTime by UtcStringToUtcDatetime.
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
        /// Exports the raw data into "export": one file per logger, named after the dataset, the
        /// animal and the logger, each row with the label that covers it.
        /// </summary>
        private void ExportRawDataToCSVButton_Click(object sender, EventArgs e)
        {
            if (start_form.datasetConnection == null)
            {
                MessageBox.Show("Load Dataset or Import New Dataset before attempting to export data.");
                return;
            }

            bool abort = false;
            // Same export folder as the feature export.
            string save_dir = Path.Combine(start_form.homeDirectory, "export");
            Directory.CreateDirectory(save_dir);

            using (var progress_form = new FormProgressBar("Exporting raw data", true))
            {
                this.Enabled = false;
                progress_form.progressBar1.Value = 0;
                progress_form.progressLabel.Text = "0 %";

                // Unlike the feature export, no counts are gathered first. The state carries only
                // the folder and owner, this form.
                var worker = new RawDataExportWorker
                {
                    running = true,
                    progressScope = new RawDataExportProgressScope { progress_form = progress_form, state = new RawDataExportState { save_dir = save_dir, owner = this } }
                };
                new Thread(worker.Run).Start();
                progress_form.StartPosition = FormStartPosition.CenterParent;
                progress_form.ShowDialog();
                abort = worker.progressScope.state.abort;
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
