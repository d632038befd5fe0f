using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace BioTagger
{
    public partial class FormDataset : Form
    {
        /// <summary>
        /// Runs the CSV import of FormDataset.ImportDataset on a worker thread, inside the
        /// caller's transaction. abort and rollbackFileList are read by the caller once the
        /// progress form has closed.
        /// </summary>
        private sealed class CSVparser
        {
            private readonly FormDataset owner;
            private readonly SQLiteTransaction tra;
            private readonly FormProgressBar progress_form;
            private DirectoryInfo folder;
            public bool abort;
            public bool running;
            public Exception error;
            public readonly List<string> rollbackFileList = new List<string>();

            public CSVparser(FormDataset owner, SQLiteConnection connection, SQLiteTransaction tra, DirectoryInfo folder, FormProgressBar progress_form, bool add_data_to_existing, string data_source, bool import_video, int video_frame_rate, int year)
            {
                this.owner = owner;
                this.tra = tra;
                this.folder = folder;
                this.progress_form = progress_form;
                owner.rawDataDirectory = folder.FullName;
                owner.add_data_to_existing = add_data_to_existing;
                owner.data_source = data_source;
                owner.import_video = import_video;
                owner.video_frame_rate = video_frame_rate;
                owner.year = year;
            }

            public void Parse()
            {
                this.running = true;
                try
                {
                    this.owner.ImportDataset(this.tra, this.progress_form, this.rollbackFileList, ref this.folder, ref this.abort, ref this.running);
                }
                catch (Exception ex)
                {
                    // The caller rolls back and reports the failure once the progress form closes.
                    this.error = ex;
                    this.abort = true;
                    this.running = false;
                    this.progress_form.BeginInvoke(new Action(() => this.progress_form.Close()));
                }
            }
        }
    }
}
