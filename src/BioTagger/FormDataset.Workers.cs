/*
 * Background workers for FormDataset. They delete animals or loggers through a shared SQLite
 * transaction, remove the image directories of deleted animals, export feature tables and raw data
 * to CSV, export labels to XML, and vacuum the database, each while a FormProgressBar is open.
 * Each job is spread over small holder classes: a State with the data and an abort flag, a
 * ProgressScope tying the state to the progress dialog, and a Worker whose Run does the work. Run
 * posts progress and the final Close to the dialog with BeginInvoke and clears running as its last
 * step. The delete workers only collect image directory paths; the matching image workers read
 * that list through the shared transaction scope and remove the directories.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace BioTagger
{
    public partial class FormDataset : Form
    {
        /// <summary>
        /// Links the delete-animal dialog, which supplies the selection, to the transaction scope
        /// whose state the worker reads and fills.
        /// </summary>
        private sealed class AnimalDeleteFormScope
        {
            /// <summary>
            /// Its SelectedAnimalIndices are indices into state.fullAnimalTags; an entry of -1 is
            /// skipped by the worker.
            /// </summary>
            public FormDeleteAnimalData delete_form;

            public AnimalDeleteTransactionScope transactionScope;
        }

        /// <summary>
        /// Holds what AnimalDeleteWorker.Run reaches: the progress dialog it updates and polls for
        /// cancel, and, through formScope, the dialog selection, the transaction and the state.
        /// </summary>
        private sealed class AnimalDeleteProgressScope
        {
            public FormProgressBar progress_form;

            public AnimalDeleteFormScope formScope;

            /// <summary>
            /// Created on first use in Run and reused for the Close posted to the UI thread.
            /// </summary>
            public Action closeAction;

            /// <summary>
            /// Closes the dialog directly, so it has to be called on the thread that owns the form.
            /// </summary>
            internal void CloseProgressForm()
            {
                this.progress_form.Close();
            }
        }

        /// <summary>
        /// Shared by the animal delete worker and the image delete worker through
        /// AnimalDeleteTransactionScope, so both steps of one delete see the same lists.
        /// </summary>
        private sealed class AnimalDeleteState
        {
            /// <summary>
            /// Set to true when a cancel is seen in the loop; at the end of Run it is overwritten
            /// with the dialog's abort_transaction value.
            /// </summary>
            public bool abort;
            /// <summary>
            /// Indexed by the dialog's selected indices; each entry is both the tag passed to
            /// DeleteAnimal and the name of that animal's directory under owner.videoDirectory.
            /// </summary>
            public List<string> fullAnimalTags;

            /// <summary>
            /// Filled by AnimalDeleteWorker only with directories that exist at that moment, and
            /// read by AnimalImageDeleteWorker.
            /// </summary>
            public List<string> deleteImageDirPaths;

            /// <summary>
            /// Supplies DeleteAnimal and videoDirectory to the worker.
            /// </summary>
            public FormDataset owner;
        }

        /// <summary>
        /// Pairs a percentage with a worker so UpdateProgress can write it to that worker's bar and
        /// label.
        /// </summary>
        private sealed class AnimalDeleteProgressUpdate
        {
            public int progress;
            public AnimalDeleteWorker worker;
            public Action updateAction;

            /// <summary>
            /// Sets control properties directly, so it has to run on the UI thread, for example
            /// through BeginInvoke.
            /// </summary>
            internal void UpdateProgress()
            {
                this.worker.progressScope.progress_form.progressBar1.Value = this.progress;
                this.worker.progressScope.progress_form.progressLabel.Text = this.progress.ToString() + " %";
            }
        }

        /// <summary>
        /// Carries the open SQLite transaction that each DeleteAnimal call receives, together with
        /// the state, so the database deletes of one operation go through the same transaction.
        /// </summary>
        private sealed class AnimalDeleteTransactionScope
        {
            public SQLiteTransaction tra;
            public AnimalDeleteState state;

        }

        /// <summary>
        /// Deletes the animals picked in the delete dialog, reporting progress and honouring
        /// cancel; running stays true until Run has finished and queued the close.
        /// </summary>
        private sealed class AnimalDeleteWorker
        {
            public bool running;
            public AnimalDeleteProgressScope progressScope;
            /// <summary>
            /// Walks the selected indices in order; for each one it updates progress, checks for
            /// cancel, deletes the animal with the shared transaction and records the animal's
            /// image directory if it exists.
            /// </summary>
            internal void Run()
            {
                // Stored as a double so i / total is a floating division; with 4 selections the
                // bar shows 0, 25, 50 and 75 before each delete and never reaches 100 in this
                // loop.
                double total = this.progressScope.formScope.delete_form.SelectedAnimalIndices.Count;
                int progress = 0;
                for (int i = 0; i < this.progressScope.formScope.delete_form.SelectedAnimalIndices.Count; i++)
                {
                    try
                    {
                        // Progress and cancel are handled only while the dialog has a live handle;
                        // when it has none the loop keeps deleting without any cancel check.
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                            if (this.progressScope.progress_form.abort_transaction)
                            {
                                // Breaks before entry i is deleted, so animals already deleted in
                                // this run stay deleted in the transaction and the rest are left
                                // untouched.
                                this.progressScope.formScope.transactionScope.state.abort = true;
                                break;
                            }
                            progress = (int)(i / total * 100.0);
                            try
                            {
                                if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                                    // The lambda captures the single progress variable declared
                                    // before the loop, so it shows whatever value progress holds
                                    // when the UI thread runs it. Exceptions from these UI calls
                                    // are swallowed so deletion goes on.
                                    this.progressScope.progress_form.progressBar1.BeginInvoke(new Action(() =>
                                    {
                                        this.progressScope.progress_form.progressBar1.Value = progress;
                                        this.progressScope.progress_form.progressLabel.Text = progress.ToString() + " %";
                                    }));
                                }

                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // An index of -1 is skipped; any other value has to be a valid index into
                    // fullAnimalTags.
                    if (!this.progressScope.formScope.transactionScope.state.abort && this.progressScope.formScope.delete_form.SelectedAnimalIndices[i] != -1)
                    {
                        // The delete is given the shared transaction tra, so it belongs to the
                        // same batch as every other delete of this run.
                        this.progressScope.formScope.transactionScope.state.owner.DeleteAnimal(this.progressScope.formScope.transactionScope.state.fullAnimalTags[this.progressScope.formScope.delete_form.SelectedAnimalIndices[i]], this.progressScope.formScope.transactionScope.tra);
                        // The directory is only recorded here, not removed;
                        // AnimalImageDeleteWorker deletes it later from deleteImageDirPaths.
                        string imageDirPath = Path.Combine(this.progressScope.formScope.transactionScope.state.owner.videoDirectory, this.progressScope.formScope.transactionScope.state.fullAnimalTags[this.progressScope.formScope.delete_form.SelectedAnimalIndices[i]]);
                        if (Directory.Exists(imageDirPath))
                        {
                            this.progressScope.formScope.transactionScope.state.deleteImageDirPaths.Add(imageDirPath);
                        }
                    }
                }
                // Read again after the loop, so a cancel pressed after the last check in the loop
                // is still recorded in state.abort.
                this.progressScope.formScope.transactionScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {

                    if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        // The Close delegate is cached in closeAction and posted with BeginInvoke,
                        // so the worker does not wait for the UI thread; if the dialog has no live
                        // handle nothing is posted, and exceptions are swallowed.
                        Action action = this.progressScope.closeAction;
                        if (action == null) {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }
                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                // Cleared last, after all deletes and after the close request has been posted.
                this.running = false;
            }
        }

        /// <summary>
        /// Gives AnimalImageDeleteWorker its own dialog and the same transaction scope the animal
        /// delete used, from which it reads deleteImageDirPaths.
        /// </summary>
        private sealed class AnimalImageDeleteProgressScope
        {
            public FormProgressBar progress_form;

            public AnimalDeleteTransactionScope transactionScope;

            public Action closeAction;
        }

        /// <summary>
        /// Removes the image directories collected by AnimalDeleteWorker, reporting progress on its
        /// own dialog.
        /// </summary>
        private sealed class AnimalImageDeleteWorker
        {
            public bool running;
            public AnimalImageDeleteProgressScope progressScope;

            /// <summary>
            /// Deletes each collected directory with its contents; there is no cancel check inside
            /// the loop, so every listed path is processed once Run starts.
            /// </summary>
            internal void Run()
            {
                int index = 0;
                // With an empty list the loop body never runs, so the division by a zero total is
                // never evaluated.
                double total = this.progressScope.transactionScope.state.deleteImageDirPaths.Count;
                foreach (string deleteImageDirPath in this.progressScope.transactionScope.state.deleteImageDirPaths)
                {
                    // progress is computed before index++ and declared inside the loop, so each
                    // posted lambda keeps its own value: with 3 paths the bar shows 0, 33 and 66.
                    int progress = (int)(index / total * 100.0);
                    index++;
                    try
                    {
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                            this.progressScope.progress_form.BeginInvoke(new Action(() =>
                                                                       {
                                                                           this.progressScope.progress_form.progressBar1.Value = progress;
                                                                           this.progressScope.progress_form.progressLabel.Text = progress.ToString() + " %";
                                                                       }));
                        }

                    }
                    catch (Exception)
                    {
                    }
                    // Checked again because the directory can be gone by now; Delete with true
                    // removes all files and subdirectories, and an exception from it is not caught
                    // here.
                    if (Directory.Exists(deleteImageDirPath))
                    {
                        Directory.Delete(deleteImageDirPath, true);
                    }
                }
                // abort is only copied from the dialog here and has no effect on what was removed.
                this.progressScope.transactionScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {
                    if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        Action action = this.progressScope.closeAction;
                        if (action == null)
                        {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }

                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                this.running = false;
            }
        }

        /// <summary>
        /// Links the delete-logger dialog, which supplies the selection, to the transaction scope
        /// whose state the worker reads and updates.
        /// </summary>
        private sealed class LoggerDeleteFormScope
        {
            /// <summary>
            /// Its SelectedLoggerIndices are indices into the index-aligned lists of
            /// LoggerDeleteState; an entry of -1 is skipped.
            /// </summary>
            public FormDeleteLoggerData delete_form;

            public LoggerDeleteTransactionScope transactionScope;
        }

        /// <summary>
        /// Holds what LoggerDeleteWorker.Run reaches: the progress dialog it updates and polls,
        /// and, through formScope, the selection, transaction and state.
        /// </summary>
        private sealed class LoggerDeleteProgressScope
        {
            public FormProgressBar progress_form;

            public LoggerDeleteFormScope formScope;

            public Action closeAction;

            /// <summary>
            /// Closes the dialog directly, so it has to be called on the thread that owns the form.
            /// </summary>
            internal void CloseProgressForm()
            {
                this.progress_form.Close();
            }
        }

        /// <summary>
        /// Parallel lists: for one index k, fullLoggerIds[k], fullAnimalTags[k] and
        /// fullLoggerTags[k] describe the same logger and the animal carrying it.
        /// </summary>
        private sealed class LoggerDeleteState
        {
            public bool abort;
            public List<int> fullLoggerIds;
            public List<string> fullAnimalTags;
            /// <summary>
            /// Maps each animal tag to its remaining logger tags; the worker removes entries from
            /// it and deletes the animal once its list is empty, so every tag in fullAnimalTags has
            /// to be a key.
            /// </summary>
            public Dictionary<string, List<string>> animalToLogger;
            public List<string> fullLoggerTags;
            /// <summary>
            /// Image directories of animals deleted because their last logger was removed; read
            /// later by LoggerImageDeleteWorker.
            /// </summary>
            public List<string> deleteImageDirPaths;
            public FormDataset owner;
        }

        /// <summary>
        /// Pairs a percentage with a logger delete worker so UpdateProgress can write it to that
        /// worker's bar and label.
        /// </summary>
        private sealed class LoggerDeleteProgressUpdate
        {
            public int progress;
            public LoggerDeleteWorker worker;
            public Action updateAction;
            /// <summary>
            /// Sets control properties directly, so it has to run on the UI thread.
            /// </summary>
            internal void UpdateProgress()
            {
                this.worker.progressScope.progress_form.progressBar1.Value = this.progress;
                this.worker.progressScope.progress_form.progressLabel.Text = this.progress.ToString() + " %";
            }
        }

        /// <summary>
        /// Carries the open SQLite transaction passed to every DeleteLogger and DeleteAnimal call
        /// of one operation, together with the shared state.
        /// </summary>
        private sealed class LoggerDeleteTransactionScope
        {
            public SQLiteTransaction tra;
            public LoggerDeleteState state;

        }

        /// <summary>
        /// Deletes the loggers picked in the delete dialog and any animal left without loggers,
        /// reporting progress and honouring cancel.
        /// </summary>
        private sealed class LoggerDeleteWorker
        {
            public bool running;
            public LoggerDeleteProgressScope progressScope;

            /// <summary>
            /// For each selected logger it deletes the logger and removes its tag from its animal's
            /// list; when that list becomes empty the animal is deleted too and its image directory
            /// is queued. Example: animal A1 with loggers L1 and L2; deleting L1 leaves [L2],
            /// deleting L2 as well leaves an empty list, so A1 is deleted and videoDirectory/A1 is
            /// queued if it exists.
            /// </summary>
            internal void Run()
            {
                // total is a double so i / total is a floating division; the value shown is the
                // share handled before entry i.
                double total = this.progressScope.formScope.delete_form.SelectedLoggerIndices.Count;
                int progress = 0;
                for (int i = 0; i < this.progressScope.formScope.delete_form.SelectedLoggerIndices.Count; i++)
                {
                    try
                    {
                            // One try wraps both the cancel check and the BeginInvoke; without a
                            // live handle neither runs and deletion continues without cancel
                            // checks.
                            if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                            if (this.progressScope.progress_form.abort_transaction)
                            {
                                // Stops before logger i, so loggers already deleted stay deleted
                                // in the transaction.
                                this.progressScope.formScope.transactionScope.state.abort = true;
                                break;
                            }
                            progress = (int)(i / total * 100.0);
                                // The lambda captures the progress variable declared before the
                                // loop, so it shows whatever value progress holds when the UI
                                // thread runs it.
                                this.progressScope.progress_form.progressBar1.BeginInvoke(new Action(() => {
                                    this.progressScope.progress_form.progressBar1.Value = progress;
                                    this.progressScope.progress_form.progressLabel.Text = progress.ToString() + " %";
                                    
                                }));
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // An index of -1 is skipped; other values have to be valid for all three
                    // parallel lists.
                    if (!this.progressScope.formScope.transactionScope.state.abort && this.progressScope.formScope.delete_form.SelectedLoggerIndices[i] != -1)
                    {
                        this.progressScope.formScope.transactionScope.state.owner.DeleteLogger(this.progressScope.formScope.transactionScope.state.fullLoggerIds[this.progressScope.formScope.delete_form.SelectedLoggerIndices[i]], this.progressScope.formScope.transactionScope.tra);
                        // The animal comes from the same index as the logger, so the lists have to
                        // stay aligned.
                        string animalTag = this.progressScope.formScope.transactionScope.state.fullAnimalTags[this.progressScope.formScope.delete_form.SelectedLoggerIndices[i]];
                        // Remove drops only the first matching tag, so with duplicate tags in a
                        // list the animal is kept until every copy has been removed.
                        this.progressScope.formScope.transactionScope.state.animalToLogger[animalTag].Remove(this.progressScope.formScope.transactionScope.state.fullLoggerTags[this.progressScope.formScope.delete_form.SelectedLoggerIndices[i]]);
                        if (this.progressScope.formScope.transactionScope.state.animalToLogger[animalTag].Count < 1)
                        {
                            // Uses the same transaction and comes after the logger delete of this
                            // step.
                            this.progressScope.formScope.transactionScope.state.owner.DeleteAnimal(animalTag, this.progressScope.formScope.transactionScope.tra);
                            // Only recorded here; LoggerImageDeleteWorker removes the directory
                            // later.
                            string imageDirPath = Path.Combine(this.progressScope.formScope.transactionScope.state.owner.videoDirectory, animalTag);
                            if (Directory.Exists(imageDirPath))
                            {
                                this.progressScope.formScope.transactionScope.state.deleteImageDirPaths.Add(imageDirPath);
                            }
                        }
                    }
                }
                // Read after the loop so a late cancel is still recorded in state.abort.
                this.progressScope.formScope.transactionScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        // The Close delegate is cached and posted with BeginInvoke so the worker
                        // does not wait for the UI thread; exceptions are swallowed.
                        Action action = this.progressScope.closeAction;
                        if (action == null) {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }
                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                // Cleared last, after all deletes and the close request.
                this.running = false;
            }
        }

        /// <summary>
        /// Gives LoggerImageDeleteWorker its own dialog and the transaction scope whose state holds
        /// the collected directories.
        /// </summary>
        private sealed class LoggerImageDeleteProgressScope
        {
            public FormProgressBar progress_form;

            public LoggerDeleteTransactionScope transactionScope;

            public Action closeAction;
        }

        /// <summary>
        /// Removes the image directories of animals deleted by LoggerDeleteWorker.
        /// </summary>
        private sealed class LoggerImageDeleteWorker
        {
            public bool running;
            public LoggerImageDeleteProgressScope progressScope;

            /// <summary>
            /// Deletes each collected directory with its contents; there is no cancel check inside
            /// the loop, so every listed path is processed once Run starts.
            /// </summary>
            internal void Run()
            {
                int index = 0;
                double total = this.progressScope.transactionScope.state.deleteImageDirPaths.Count;
                foreach (string deleteImageDirPath in this.progressScope.transactionScope.state.deleteImageDirPaths)
                {
                    // Computed before index++ in a loop-local variable, so with 4 paths the posted
                    // values are 0, 25, 50 and 75.
                    int progress = (int)(index / total * 100.0);
                    index++;
                    try
                    {
                            if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                            this.progressScope.progress_form.BeginInvoke(new Action(() =>
                                                                           {
                                                                               this.progressScope.progress_form.progressBar1.Value = progress;
                                                                               this.progressScope.progress_form.progressLabel.Text = progress.ToString() + " %";
                                                                           }));
                            }

                    }
                    catch (Exception)
                    {
                    }
                    // Checked again because the directory can be gone by now; an exception from
                    // the recursive Delete is not caught here.
                    if (Directory.Exists(deleteImageDirPath))
                    {
                        Directory.Delete(deleteImageDirPath, true);
                    }
                }
                // abort is only copied from the dialog here and has no effect on what was removed.
                this.progressScope.transactionScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        Action action = this.progressScope.closeAction;
                        if (action == null)
                        {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }

                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                this.running = false;
            }
        }

        /// <summary>
        /// Inputs and running totals for FeatureExportWorker; the caller fills counts, save_dir,
        /// substrings and total before Run.
        /// </summary>
        private sealed class FeatureExportState
        {
            /// <summary>
            /// Per-table row counts, indexed like substrings; a table whose entry is zero or less
            /// gets no file.
            /// </summary>
            public double[] counts;

            /// <summary>
            /// Directory that receives one CSV file per exported table.
            /// </summary>
            public string save_dir;

            /// <summary>
            /// Table prefixes: entry s selects table s + "features" and also appears in that
            /// table's file name.
            /// </summary>
            public string[] substrings;

            /// <summary>
            /// Holds the last query built by Run.
            /// </summary>
            public string sql;

            /// <summary>
            /// Rows read across all tables so far; it drives both the percentage and the
            /// every-100-rows check.
            /// </summary>
            public ulong count;

            public bool abort;
            /// <summary>
            /// Written by the worker and read by the cached update delegate on the UI thread.
            /// </summary>
            public int progress;
            /// <summary>
            /// Denominator for the percentage; count / total * 100 gives the value shown.
            /// </summary>
            public double total;
            public FormDataset owner;
        }

        /// <summary>
        /// Holds the dialog, the state and the two delegates that FeatureExportWorker builds once
        /// and reuses.
        /// </summary>
        private sealed class FeatureExportProgressScope
        {
            public FormProgressBar progress_form;

            public FeatureExportState state;

            /// <summary>
            /// Built once and reused; it reads state.progress when the UI thread runs it, so it
            /// shows the latest value rather than the value at the time it was posted.
            /// </summary>
            public Action updateAction;

            public Action closeAction;
        }

        /// <summary>
        /// Writes the selected feature tables to CSV files, reporting progress and honouring
        /// cancel.
        /// </summary>
        private sealed class FeatureExportWorker
        {
            public bool running;
            public FeatureExportProgressScope progressScope;

            /// <summary>
            /// Each selected table goes to its own CSV file, ordered by logger_id then timestamp,
            /// with the logger_id column left out of header and rows. Progress and cancel are
            /// checked every 100 rows counted across all tables; a cancel ends the current table
            /// and skips the rest.
            /// </summary>
            internal void Run() {
                for (int i = 0; i < this.progressScope.state.substrings.Length; i++) {
                    // Tables whose count entry is zero, and all tables after a cancel, are skipped,
                    // so no empty file is created for them. counts must have at least as many
                    // entries as substrings.
                    if (!this.progressScope.state.abort && this.progressScope.state.counts[i] > 0) {
                        // Defaults to 1 and is replaced by the position of the logger_id column
                        // when the column names are read.
                        int loggerIdColumn = 1;
                        string saveDir = this.progressScope.state.save_dir;

                        // Builds <datasetName>_<substring>features_yyyyMMdd_HHmmss.csv; the stamp
                        // is local time taken when the table starts, so each table's file carries
                        // its own stamp.
                        string[] fileNameParts = new string[6];
                        fileNameParts[0] = this.progressScope.state.owner.start_form.datasetName;
                        fileNameParts[1] = "_";
                        fileNameParts[2] = this.progressScope.state.substrings[i];
                        fileNameParts[3] = "features_";
                        int timestampIndex = 4;
                        DateTime now = DateTime.Now;
                        fileNameParts[timestampIndex] = now.ToString("yyyyMMdd_HHmmss");
                        fileNameParts[5] = ".csv";
                        // The file is created before the query runs, so a query with no rows
                        // leaves an empty file without a header.
                        using (StreamWriter streamWriter = new StreamWriter(Path.Combine(saveDir, string.Concat(fileNameParts)))) {
                            // The prefix is placed into the SQL text, so it has to name an
                            // existing table prefix.
                            this.progressScope.state.sql = string.Concat("SELECT * FROM ", this.progressScope.state.substrings[i], "features ORDER BY logger_id, timestamp ASC");
                            using (SQLiteCommand command = new SQLiteCommand(this.progressScope.state.sql, this.progressScope.state.owner.start_form.datasetConnection)) {
                                using (SQLiteDataReader reader = command.ExecuteReader()) {
                                    if (reader.HasRows)
                                    {
                                        List<string> columnNames = new List<string>();
                                        int columnIndex = 0;
                                        // Column names are read once; the logger_id position is
                                        // remembered and that name is left out of the header.
                                        foreach (string columnName in (
                                            from r in Enumerable.Range(0, reader.FieldCount)
                                            select reader.GetName(r))
                                            .ToList())
                                        {
                                            if (columnName.Equals("logger_id"))
                                            {
                                                loggerIdColumn = columnIndex;
                                            }
                                            else
                                            {
                                                columnNames.Add(columnName);
                                            }

                                            columnIndex++;
                                        }

                                        streamWriter.WriteLine(string.Join(",", columnNames));
                                        // The abort test in the condition ends this table as soon
                                        // as a cancel has been seen.
                                        while (!this.progressScope.state.abort && reader.Read())
                                        {
                                            // count is shared by all tables, so the check falls on
                                            // rows 0, 100, 200 and so on of the whole export, not
                                            // of each table.
                                            if ((this.progressScope.state.count % 100UL) == 0)
                                            {
                                                try
                                                {
                                                    if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                                                        if (this.progressScope.progress_form.abort_transaction) {
                                                            this.progressScope.state.abort = true;
                                                            // Leaves the row loop before this row is written;
                                                            // the outer loop then skips the remaining tables
                                                            // because abort is set.
                                                            break;
                                                        }
                                                        // Example: with total 1200, the check at count 300
                                                        // shows 25, and counts between checks change nothing
                                                        // on screen.
                                                        this.progressScope.state.progress = (int)(this.progressScope.state.count / this.progressScope.state.total * 100.0);
                                                        Action action = this.progressScope.updateAction;
                                                        if (action == null) {
                                                            action = () => {
                                                                this.progressScope.progress_form.progressBar1.Value = this.progressScope.state.progress;
                                                                this.progressScope.progress_form.progressLabel.Text = this.progressScope.state.progress.ToString() + " %";

                                                            };
                                                            this.progressScope.updateAction = action;
                                                        }
                                                        this.progressScope.progress_form.progressBar1.BeginInvoke(action);
                                                    }

                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            this.progressScope.state.count++;
                                            List<string> values = new List<string>();
                                            // Every field except the logger_id position is written
                                            // in reader order, so rows line up with the header;
                                            // NULL becomes an empty field and other values use
                                            // ToString.
                                            for (int j = 0; j < reader.FieldCount; j++)
                                            {
                                                if (j != loggerIdColumn)
                                                {
                                                    if (reader.IsDBNull(j))
                                                    {
                                                        values.Add(string.Empty);
                                                    }
                                                    else
                                                    {
                                                        values.Add(reader.GetValue(j).ToString());
                                                    }

                                                }
                                            }

                                            streamWriter.WriteLine(string.Join(",", values));
                                        }
                                    }

                                }
                            }
                        }

                    }
                }
                // Copied from the dialog after all tables so state.abort records a cancel pressed
                // after the last check.
                this.progressScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {
                    if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        // The Close delegate is cached and posted with BeginInvoke; exceptions are
                        // swallowed.
                        Action action = this.progressScope.closeAction;
                        if (action == null) {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }
                        this.progressScope.progress_form.BeginInvoke(action);
                    }
                }
                catch (Exception)
                {
                }
                // Cleared last, after all files are closed and the close request has been posted.
                this.running = false;
            }
        }

        /// <summary>
        /// Inputs for RawDataExportWorker: the target directory, the owner whose connection and
        /// dataset name are used, and the abort flag.
        /// </summary>
        private sealed class RawDataExportState
        {
            public bool abort;
            public string save_dir;
            public FormDataset owner;
        }

        /// <summary>
        /// Holds the dialog and state for RawDataExportWorker and the cached Close delegate.
        /// </summary>
        private sealed class RawDataExportProgressScope
        {
            public FormProgressBar progress_form;
            public RawDataExportState state;
            public Action closeAction;
            /// <summary>
            /// Closes the dialog directly, so it has to be called on the thread that owns the form.
            /// </summary>
            internal void CloseProgressForm()
            {
                this.progress_form.Close();
            }
        }

        /// <summary>
        /// Pairs a percentage with a raw data export worker so UpdateProgress can write it to that
        /// worker's bar and label on the UI thread.
        /// </summary>
        private sealed class RawDataExportProgressUpdate
        {
            public int progress;
            public RawDataExportWorker worker;
            public Action updateAction;
            internal void UpdateProgress()
            {
                this.worker.progressScope.progress_form.progressBar1.Value = this.progress;
                this.worker.progressScope.progress_form.progressLabel.Text = this.progress.ToString() + " %";
            }
        }

        /// <summary>
        /// Exports raw sensor rows to CSV, one file per logger, reporting progress and honouring
        /// cancel.
        /// </summary>
        private sealed class RawDataExportWorker
        {
            public bool running;
            public RawDataExportProgressScope progressScope;

            /// <summary>
            /// Counts raw_data rows for the progress total, then writes one CSV per logger, named
            /// &lt;datasetName&gt;_raw_data_&lt;animalTag&gt;_&lt;loggerTag&gt;.csv, with that
            /// logger's rows in time order and a label column filled from the animal's label list.
            /// An empty raw_data table shows a message and sets abort, so no file is written.
            /// </summary>
            internal void Run()
            {
                // total stays 0 when the count comes back NULL, which is handled like an empty
                // table.
                double total = 0;
                ulong rowCount = 0;
                int progress = 0;
                using (SQLiteCommand countCommand = new SQLiteCommand("SELECT COUNT(1) as count FROM raw_data", this.progressScope.state.owner.start_form.datasetConnection))
                {
                    using (SQLiteDataReader countReader = countCommand.ExecuteReader())
                    {
                        if (countReader.HasRows)
                        {
                            while (countReader.Read())
                            {
                                if (countReader.IsDBNull(countReader.GetOrdinal("count")))
                                {
                                    continue;
                                }
                                total = countReader.GetInt32(countReader.GetOrdinal("count"));
                            }
                        }
                    }
                }
                // Setting abort here stops the logger loop before its first Read, so rowCount /
                // total is never evaluated with a zero total.
                if (total == 0)
                {
                    // The message box is shown through the progress dialog's Ask.
                    this.progressScope.progress_form.Ask(() => MessageBox.Show("No raw data found in this dataset."));
                    this.progressScope.state.abort = true;
                }
                // Sorted by animal tag then logger tag, so files are written in that order;
                // loggers with any NULL key column are skipped.
                using (SQLiteCommand loggerCommand = new SQLiteCommand("SELECT animal_tag, logger_tag, logger_id FROM logging_devices ORDER BY animal_tag, logger_tag", this.progressScope.state.owner.start_form.datasetConnection))
                {
                    using (SQLiteDataReader loggerReader = loggerCommand.ExecuteReader())
                    {
                        if (loggerReader.HasRows)
                        {
                            while (!this.progressScope.state.abort && loggerReader.Read())
                            {
                                if (loggerReader.IsDBNull(loggerReader.GetOrdinal("animal_tag")) || loggerReader.IsDBNull(loggerReader.GetOrdinal("logger_tag")) || loggerReader.IsDBNull(loggerReader.GetOrdinal("logger_id")))
                                {
                                    continue;
                                }
                                string animalTag = loggerReader.GetString(loggerReader.GetOrdinal("animal_tag"));
                                string loggerTag = loggerReader.GetString(loggerReader.GetOrdinal("logger_tag"));
                                int loggerId = loggerReader.GetInt32(loggerReader.GetOrdinal("logger_id"));
                                // Labels are fetched once per logger with that logger's animal
                                // tag, and labelIndex starts at 0 again for each logger.
                                List<ADLLabel> labels = this.progressScope.state.owner.CreateLabelList(animalTag);
                                int labelIndex = 0;
                                // The file is created before the data query, so a logger with no
                                // raw rows gets an empty file.
                                using (StreamWriter streamWriter = new StreamWriter(Path.Combine(this.progressScope.state.save_dir, this.progressScope.state.owner.start_form.datasetName + "_raw_data_" + animalTag + "_" + loggerTag + ".csv")))
                                {
                                    using (SQLiteCommand dataCommand = new SQLiteCommand("SELECT * FROM raw_data WHERE logger_id = @loggerId ORDER BY timestamp ASC", this.progressScope.state.owner.start_form.datasetConnection))
                                    {
                                        // The id is bound as a parameter, not placed into the SQL
                                        // text.
                                        dataCommand.Parameters.AddWithValue("loggerId", loggerId);
                                        using (SQLiteDataReader dataReader = dataCommand.ExecuteReader())
                                        {
                                            if (dataReader.HasRows)
                                            {
                                                List<string> columnNames = new List<string>();
                                                foreach (string columnName in (
                                                    from r in Enumerable.Range(0, dataReader.FieldCount)
                                                    select dataReader.GetName(r))
                                                    .ToList())
                                                {
                                                    columnNames.Add(columnName);
                                                }
                                                // The header is every raw_data column name in order,
                                                // plus label.
                                                columnNames.Add("label");
                                                streamWriter.WriteLine(string.Join(",", columnNames));
                                                while (!this.progressScope.state.abort && dataReader.Read())
                                                {
                                                    // rowCount runs across all loggers, so the check
                                                    // falls on rows 0, 100, 200 and so on of the whole
                                                    // export; with total 1000 and rowCount 300 the bar
                                                    // shows 30.
                                                    if (rowCount % 100UL == 0)
                                                    {
                                                        try
                                                        {
                                                            if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed)
                                                            {
                                                                if (this.progressScope.progress_form.abort_transaction)
                                                                {
                                                                    this.progressScope.state.abort = true;
                                                                    // Leaves this logger's row loop; the abort test in
                                                                    // the logger loop then stops any further files.
                                                                    break;
                                                                }

                                                                progress = (int)(rowCount / total * 100.0);
                                                                this.progressScope.progress_form.progressBar1.BeginInvoke(new Action(() =>
                                                                {
                                                                    this.progressScope.progress_form.progressBar1.Value = progress;
                                                                    this.progressScope.progress_form.progressLabel.Text = progress.ToString() + " %";
                                                                }));
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                    rowCount += 1UL;
                                                    List<string> values = new List<string>();
                                                    // Column 0's value is replaced by the logger tag
                                                    // while the header keeps that column's own name; the
                                                    // other columns follow from index 1.
                                                    values.Add(loggerTag);
                                                    for (int i = 1; i < dataReader.FieldCount; i++)
                                                    {
                                                        if (dataReader.IsDBNull(i))
                                                        {
                                                            values.Add(string.Empty);
                                                        }
                                                        else
                                                        {
                                                            values.Add(dataReader.GetValue(i).ToString());
                                                        }
                                                    }

                                                    // The timestamp column has to be a non-NULL string;
                                                    // it is parsed by
                                                    // DateTimeUtils.UtcStringToUtcDatetime for
                                                    // comparison with the label bounds.
                                                    DateTime dateTime = DateTimeUtils.UtcStringToUtcDatetime(dataReader.GetString(dataReader.GetOrdinal("timestamp")));
                                                    // labelIndex only moves forward, skipping labels
                                                    // that ended before this row; this relies on rows in
                                                    // ascending time, which the query gives, and on
                                                    // labels ordered by time. It stops at the last
                                                    // label, and with an empty list the loop never runs.
                                                    while (labelIndex < labels.Count - 1 && dateTime > labels[labelIndex].End)
                                                    {
                                                        labelIndex++;
                                                    }
                                                    string activity = "";
                                                    // Scans from labelIndex until a label starts after
                                                    // the row. Example: labels A [10,20] and B [30,40];
                                                    // a row at 20 gets A since bounds are inclusive, a
                                                    // row at 25 moves labelIndex to B and finds no
                                                    // match, and a row at 35 gets B.
                                                    for (int j = labelIndex; j < labels.Count; j++)
                                                    {
                                                        if (dateTime < labels[j].Begin)
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            if (dateTime >= labels[j].Begin && dateTime <= labels[j].End)
                                                            {
                                                                activity = labels[j].Activity;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // A row covered by no label gets an empty label
                                                    // field.
                                                    values.Add(activity);
                                                    streamWriter.WriteLine(string.Join(",", values));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The abort state is read from the form once every file has been written or the
                // export has stopped; an earlier abort (no raw data) is kept.
                this.progressScope.state.abort |= this.progressScope.progress_form.abort_transaction;
                {
                    try
                    {
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                            // The Close delegate is cached and posted with BeginInvoke; exceptions
                            // are swallowed.
                            Action action = this.progressScope.closeAction;
                            if (action == null)
                            {
                                action = () => this.progressScope.progress_form.Close();
                                this.progressScope.closeAction = action;
                            }
                            this.progressScope.progress_form.BeginInvoke(action);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Cleared last, after all files are closed and the close request has been
                    // posted.
                    this.running = false;
                }
            }
        }

        /// <summary>
        /// Inputs and counters for LabelExportWorker; the caller sets filepath, settings and total
        /// before Run.
        /// </summary>
        private sealed class LabelExportState
        {
            /// <summary>
            /// Target of XmlWriter.Create, which creates the file with the given settings.
            /// </summary>
            public string filepath;
            public XmlWriterSettings settings;
            public string sql;
            public bool abort;
            public int progress;
            /// <summary>
            /// Counts every label row read, including rows skipped for NULL fields.
            /// </summary>
            public int count;
            /// <summary>
            /// Denominator for the percentage; count / total * 100 gives the value shown.
            /// </summary>
            public double total;
            public FormDataset owner;
        }

        /// <summary>
        /// Holds the dialog, the state and the two delegates that LabelExportWorker builds once and
        /// reuses.
        /// </summary>
        private sealed class LabelExportProgressScope
        {
            public FormProgressBar progress_form;
            public LabelExportState state;
            public Action updateAction;
            public Action closeAction;
        }

        /// <summary>
        /// Exports the labels table to an XML file, reporting progress and honouring cancel.
        /// </summary>
        private sealed class LabelExportWorker
        {
            public bool running;
            public LabelExportProgressScope progressScope;
            /// <summary>
            /// Writes every labels row with all five fields present as a labellist element under a
            /// DataContainer root. Progress and cancel are checked on every row, not every 100.
            /// </summary>
            internal void Run()
            {
                // The closing elements are written after the loop inside the using block, so a
                // cancel still leaves a complete XML document with the labels written so far.
                using (XmlWriter xmlWriter = XmlWriter.Create(this.progressScope.state.filepath, this.progressScope.state.settings))
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("DataContainer");
                    this.progressScope.state.sql = "SELECT animal_tag, stt_timestamp, stp_timestamp, activity, source FROM labels";
                    using (SQLiteCommand command = new SQLiteCommand(this.progressScope.state.sql, this.progressScope.state.owner.start_form.datasetConnection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    try
                                    {
                                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed)
                                        {
                                            if (this.progressScope.progress_form.abort_transaction)
                                            {
                                                this.progressScope.state.abort = true;
                                                break;
                                            }
                                            else
                                            {
                                                // Example: count 40 with total 160 shows 25; count
                                                // is raised only after this, so the first row shows
                                                // 0.
                                                this.progressScope.state.progress = (int)(this.progressScope.state.count / this.progressScope.state.total * 100.0);
                                                Action action = this.progressScope.updateAction;
                                                if (action == null)
                                                {
                                                    action = () =>
                                                    {
                                                        this.progressScope.progress_form.progressBar1.Value = this.progressScope.state.progress;
                                                        this.progressScope.progress_form.progressLabel.Text = this.progressScope.state.progress.ToString() + " %";
                                                    };
                                                    this.progressScope.updateAction = action;
                                                }
                                                // The cached delegate reads state.progress when it
                                                // runs, so it shows the latest value.
                                                this.progressScope.progress_form.progressBar1.BeginInvoke(action);
                                            }
                                        }

                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Counted before the NULL check, so skipped rows still advance
                                    // progress.
                                    this.progressScope.state.count++;
                                    // A row with any of the five columns NULL is skipped and
                                    // writes nothing.
                                    if (reader.IsDBNull(reader.GetOrdinal("activity")) || reader.IsDBNull(reader.GetOrdinal("stt_timestamp")) || reader.IsDBNull(reader.GetOrdinal("stp_timestamp")) || reader.IsDBNull(reader.GetOrdinal("animal_tag")) || reader.IsDBNull(reader.GetOrdinal("source")))
                                    {
                                        continue;
                                    }
                                    // Each label becomes labellist with eventtype, start, end,
                                    // target and source children; the timestamps are written as
                                    // the stored text.
                                    xmlWriter.WriteStartElement("labellist");
                                    xmlWriter.WriteElementString("eventtype", reader.GetString(reader.GetOrdinal("activity")));
                                    xmlWriter.WriteElementString("start", reader.GetString(reader.GetOrdinal("stt_timestamp")));
                                    xmlWriter.WriteElementString("end", reader.GetString(reader.GetOrdinal("stp_timestamp")));
                                    xmlWriter.WriteElementString("target", reader.GetString(reader.GetOrdinal("animal_tag")));
                                    xmlWriter.WriteElementString("source", reader.GetString(reader.GetOrdinal("source")));
                                    xmlWriter.WriteEndElement();
                                }
                            }

                        }
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }
                // Copied from the dialog after the document is closed so a late cancel is still
                // recorded.
                this.progressScope.state.abort = this.progressScope.progress_form.abort_transaction;
                try
                {
                        if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        // The Close delegate is cached and posted with BeginInvoke; exceptions are
                        // swallowed.
                        Action action = this.progressScope.closeAction;
                        if (action == null) {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }
                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                this.running = false;
            }
        }

        /// <summary>
        /// Holds the dialog to close and the owner whose start_form.datasetConnection is vacuumed.
        /// </summary>
        private sealed class VacuumProgressScope
        {
            public FormProgressBar progress_form;
            public FormDataset owner;
            public Action closeAction;
        }

        /// <summary>
        /// Compacts the dataset database while the progress dialog is shown.
        /// </summary>
        private sealed class VacuumWorker
        {
            public bool running;
            public VacuumProgressScope progressScope;
            /// <summary>
            /// Runs SQLite VACUUM, which rebuilds the database file; ExecuteNonQuery blocks until
            /// it ends, so no progress or cancel is reported, and the dialog is closed afterwards.
            /// </summary>
            internal void Run()
            {
                using (SQLiteCommand command = this.progressScope.owner.start_form.datasetConnection.CreateCommand())
                {
                    command.CommandText = "vacuum;";
                    command.ExecuteNonQuery();
                }
                try
                {
                    // The Close delegate is cached and posted with BeginInvoke; exceptions are
                    // swallowed.
                    if (this.progressScope.progress_form.IsHandleCreated && !this.progressScope.progress_form.IsDisposed) {
                        Action action = this.progressScope.closeAction;
                        if (action == null) {
                            action = () => this.progressScope.progress_form.Close();
                            this.progressScope.closeAction = action;
                        }

                        this.progressScope.progress_form.BeginInvoke(action);
                    }

                }
                catch (Exception)
                {
                }
                // Cleared last, after the vacuum and the close request.
                this.running = false;
            }
        }
    }
}
