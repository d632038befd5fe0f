/*
 * The start window owns the state that the tool windows share: the data directory, read from
 * conf.txt or chosen by the user, and the SQLite connection to the loaded dataset with its name
 * and path. Each tool form is built with this form as its argument, so it can reach that state.
 * Each button handler first disables every button through ToggleActiveButtons(true) and then shows
 * its tool as a modal dialog. OpenDatasetConnection replaces the current connection and accepts a
 * file only when its configuration table gives a dataset name. Closing this window closes the
 * child forms kept in fields and the connection.
 */
using BioTagger.BioTagger.utils;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;

namespace BioTagger
{
    public partial class FormStart : Form
    {
        private FormMain main_form;
        private FormDataset data_form;
        private FormExtraction extraction_form;
        private FormClassification classification_form;
        /// <summary>
        /// A relative path, so conf.txt is looked up in the process's current directory. Its first
        /// line holds the data directory.
        /// </summary>
        private string userConfigPath = "conf.txt";
        /// <summary>
        /// These public fields can be read and changed by any code holding this form, including the
        /// tool forms it creates.
        /// </summary>
        public string homeDirectory;
        public string datasetName;
        public string datasetPath;
        public string labelSource = null;
        public SQLiteConnection datasetConnection;

        /// <summary>
        /// If conf.txt is missing, homeDirectory stays null and Directory.Exists(null) is false, so
        /// the user is asked for a folder. An empty conf.txt makes First() throw instead.
        /// </summary>
        public FormStart()
        {
            if (File.Exists(userConfigPath))
            {
                homeDirectory = File.ReadLines(userConfigPath).First();
            }
            if (!Directory.Exists(homeDirectory))
            {
                // This runs before InitializeComponent, so the folder dialog appears before this
                // window's controls exist.
                SetHomeDirectory();
            }
            InitializeComponent();
        }

        /// <summary>
        /// Clears the name and the path as well. After this, ToggleActiveButtons(false) no longer
        /// enables the tool buttons.
        /// </summary>
        public void CloseDatasetConnection()
        {
            if (datasetConnection != null)
            {
                datasetConnection.Close();
            }
            datasetConnection = null;
            datasetName = null;
            datasetPath = null;
        }

        /// <summary>
        /// Returns true only when the file exists, the configuration query runs, it returns a row,
        /// and that row's dataset_name is not null. A missing file returns false and leaves the
        /// current dataset open. Any later failure has already closed the current dataset and
        /// leaves none loaded.
        /// </summary>
        public bool OpenDatasetConnection(string datasetPath)
        {
            if (File.Exists(datasetPath))
            {
                CloseDatasetConnection();
                datasetConnection = new SQLiteConnection("Data Source=" + datasetPath + ";Version=3;");
                datasetConnection.Open();
                // A file that is not a database, or has no configuration table, is refused like a
                // dataset with no name.
                using (SQLiteCommand command = new SQLiteCommand("SELECT dataset_name FROM configuration", datasetConnection))
                {
                    SQLiteDataReader dataReader;
                    try
                    {
                        dataReader = command.ExecuteReader();
                    }
                    catch (SQLiteException)
                    {
                        CloseDatasetConnection();
                        return false;
                    }
                    using (SQLiteDataReader reader = dataReader)
                    {
                        if (!reader.HasRows)
                        {
                            CloseDatasetConnection();
                            return false;
                        }
                        // Only the first row is read, and any further rows in configuration are
                        // ignored.
                        reader.Read();
                        if (!reader.IsDBNull(reader.GetOrdinal("dataset_name")))
                        {
                            datasetName = reader.GetString(reader.GetOrdinal("dataset_name"));
                            // The parameter hides the field of the same name, so "this." is needed
                            // to store the path.
                            this.datasetPath = datasetPath;
                            Text = "BioTagger - " + datasetName;
                            return true;
                        }
                        else
                        {
                            CloseDatasetConnection();
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passing true disables all five buttons. Passing false always enables the dataset button,
        /// and enables the tool buttons only when datasetName is non-empty; otherwise the tool
        /// buttons keep their current state.
        /// </summary>
        public void ToggleActiveButtons(bool formOpen)
        {
            if (formOpen)
            {
                DatasetButton.Enabled = false;
                LabelingButton.Enabled = false;
                ExtractFeaturesButton.Enabled = false;
                VisualizationButton.Enabled = false;
                ClassificationButton.Enabled = false;
                return;
            }
            DatasetButton.Enabled = true;
            if (!String.IsNullOrEmpty(datasetName))
            {
                LabelingButton.Enabled = true;
                ExtractFeaturesButton.Enabled = true;
                VisualizationButton.Enabled = true;
                ClassificationButton.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps asking until a folder with a non-blank path is chosen. Choosing Cancel on the
        /// retry box ends the process with exit code 1. The chosen path overwrites conf.txt.
        /// </summary>
        private void SetHomeDirectory()
        {
            homeDirectory = null;
            while(homeDirectory == null)
            {
                using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                {
                    folderDialog.Description = "Select the directory where the application will store its data. (Ex: MyDocuments\\BiotaggerData)";
                    if (folderDialog.ShowDialog() == DialogResult.OK && !String.IsNullOrWhiteSpace(folderDialog.SelectedPath))
                    {
                        homeDirectory = folderDialog.SelectedPath;
                        // CreateDirectory does nothing for folders that already exist, so picking
                        // an existing data directory keeps its contents.
                        Directory.CreateDirectory(Path.Combine(homeDirectory, "database"));
                        Directory.CreateDirectory(Path.Combine(homeDirectory, "images"));
                        Directory.CreateDirectory(Path.Combine(homeDirectory, "export"));
                    }
                }
                if(homeDirectory == null)
                {
                    if(DialogResult.Cancel == MessageBox.Show("Please select a valid data directory.", "No data directory!", MessageBoxButtons.RetryCancel)){
                        Environment.Exit(1);
                    }
                }
            }
            File.WriteAllText(userConfigPath, homeDirectory);
        }

        private void DatasetButton_Click(object sender, EventArgs e)
        {
            ToggleActiveButtons(true);
            // Reuses an open FormDataset if there is one, otherwise builds a new one tied to this
            // form. ShowDialog blocks here until it closes.
            data_form = Application.OpenForms.OfType<FormDataset>().FirstOrDefault();
            if (data_form == null)
            {
                // Form instance is not exist, create a new one.
                data_form = new FormDataset(this);
            }
            data_form.ShowDialog();
            DatasetButton.Focus();
        }

        private void LabelingButton_Click(object sender, EventArgs e)
        {
            ToggleActiveButtons(true);
            // A null check only: an empty name passes here, even though ToggleActiveButtons treats
            // it as no dataset.
            if (datasetName == null)
            {
                MessageBox.Show("Please load a dataset first", "No Dataset Loaded", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                main_form = Application.OpenForms.OfType<FormMain>().FirstOrDefault();
                if (main_form == null)
                {
                    // Form instance is not exist, create a new one.
                    main_form = new FormMain(this);
                }
                main_form.ShowDialog();
            }
            DatasetButton.Focus();

        }

        private void ExtractFeaturesButton_Click(object sender, EventArgs e)
        {
            ToggleActiveButtons(true);
            if (datasetName == null)
            {
                MessageBox.Show("Please load a dataset first", "No Dataset Loaded", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                extraction_form = Application.OpenForms.OfType<FormExtraction>().FirstOrDefault();
                if (extraction_form == null)
                {
                    // Form instance is not exist, create a new one.
                    extraction_form = new FormExtraction(this);
                }
                extraction_form.ShowDialog();
            }
            DatasetButton.Focus();
        }

        private void ClassificationButton_Click(object sender, EventArgs e)
        {
            ToggleActiveButtons(true);
            if (datasetName == null)
            {
                MessageBox.Show("Please load a dataset first", "No Dataset Loaded", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                classification_form = Application.OpenForms.OfType<FormClassification>().FirstOrDefault();
                if (classification_form == null)
                {
                    // Form instance is not exist, create a new one.
                    classification_form = new FormClassification(this);
                }
                classification_form.ShowDialog();
            }
            DatasetButton.Focus();
        }

        private void VisualizationButton_Click(object sender, EventArgs e)
        {
            ToggleActiveButtons(true);
            DatasetButton.Focus();
        }

        private void selectDataDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Lets the user pick a new folder. Cancelling the retry prompt here also exits the
            // whole application.
            SetHomeDirectory();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing on this form, so the cleanup below still runs.
            Application.Exit();
        }

        // These are done regardless of close reason.  They catch things such as user clicking the close window button.
        private void FormStart_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (data_form != null)
            {
                data_form.Close();
            }
            if (main_form != null)
            {
                main_form.Close();
            }
            if (datasetConnection != null)
            {
                datasetConnection.Close();
            }

        }
    }
}
