/*
 * Describes the schema of a SQLite dataset and keeps the form's controls in step with whichever
 * dataset the start form has open. Table names, column names and column types live in three arrays
 * matched by position, filled in the constructor. Opening runs through OpenDataset: it resets the
 * class and imported-value controls, asks the start form to open the connection, then loads
 * activity classes, imported-value mappings and the most common label source, and finally updates
 * the titles and enables the group boxes. The connection, dataset name, label source and home
 * directory all belong to the start form and are read or written through it, and CloseDataset
 * undoes the open.
 */
namespace BioTagger
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SQLite;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Linq;

    /// <summary>
    /// Form for data manipulation with the current dataset. It alows the following operations:
    /// (1) Open a dataset by selecting the SQLite file dataset
    /// (2) Import data from CSV files (raw data from Logbot and Axy-Trek, and annotations XMLs from ELAN)
    /// (3) Export and compute features and export data to CSV files
    /// </summary>
    public partial class FormDataset : Form
    {
        // --- main form
        private FormStart start_form;

        // --- connection for creating datasets
        private SQLiteConnection creationConnection;
        
        /// <summary>
        /// Position i here pairs with database_columns[i] and database_datatypes[i], so the 15
        /// names match the 15 slots of those arrays; for example, index 4 "raw_data" pairs with 19
        /// column names and 19 types.
        /// </summary>
        private string[] database_tables =
        {
            "configuration", "devices", "activities", "animals", "raw_data", "videos", "acc_features", 
            "depth_features", "gps_features", "illumination_features", "labels", "capture_times", 
            "logging_devices", "logger_types", "imported_activities"
        };
        /// <summary>
        /// Both jagged arrays are sized to the table count and filled in the constructor; within
        /// one index, the column array and the type array must have the same length and order,
        /// because the type at position k describes the column at position k.
        /// </summary>
        private string[][] database_columns = new string[15][];
        private string[][] database_datatypes = new string[15][];

        // --- name of the current working dataset and database path
        private string datasetPath;

        // --- current directory of the videos
        private string videoDirectory;

        // --- current directory of the raw data
        private string rawDataDirectory;

        // --- current year
        private int year;

        // --- current target class text box
        private string currentTargetClass;

        // --- variables related to CSV import and export
        private string[] logger_types = { "lb", "lbs", "axy" };
        /// <summary>
        /// Matches logger_types by index, so "lb" goes with "logbot328", "lbs" with "logbot2560"
        /// and "axy" with "axytrek"; reordering one array without the other breaks the pairing.
        /// </summary>
        private string[] logger_type_descriptions = { "logbot328", "logbot2560", "axytrek" };

        // --- CSV delimiter (currently comma by default)
        private char csv_delimiter;

        // --- max value of the labels
        private int maxClassValue;

        // --- states for import
        private bool import_video;

        private bool add_data_to_existing;

        private string data_source;

        // --- calibration data used for calibration
        private CalibrationData addCalibData;

        /// <summary>
        /// The constructor creates three separate calibration objects, so values set through one of
        /// these fields are not seen through the other two.
        /// </summary>
        private CalibrationData importCalibData;

        private CalibrationData editCalibData;

        // --- methods for propagation of labels
        private Stack<string> classStack;

        /// <summary>
        /// Set to 15 by the constructor.
        /// </summary>
        private int video_frame_rate;

        // --- activity
        private Dictionary<string, string> importedValueToActivity;

        // ###### Initialization ######

        /// <summary>
        /// Constructor of the dataset form
        /// </summary>
        public FormDataset(FormStart start_form)
        {
            // Must be stored before OpenDataset runs, because every dataset method reads the
            // connection, name and label source from the start form.
            this.start_form = start_form;

            // Must run before OpenDataset, which writes to list boxes, combo boxes, labels and
            // group boxes; called earlier, those control fields would still be null.
            this.InitializeComponent();
            // Created before the dataset is opened because LoadActivityClasses clears and refills
            // this dictionary.
            this.importedValueToActivity = new Dictionary<string, string>();

            // -- opens the last dataset opened if any
            if (this.start_form.datasetName != null)
            {
                // The bool result is ignored; OpenDataset sets the form's title, label and group
                // boxes itself for both success and failure.
                this.OpenDataset(this.start_form.datasetPath);
            }

            // --- calibration
            this.addCalibData = new CalibrationData();
            this.importCalibData = new CalibrationData();
            this.editCalibData = new CalibrationData();

            // Default frame rate until something else assigns the field.
            this.video_frame_rate = 15;

            this.import_video = false;

            // Starts empty; nothing is pushed here.
            this.classStack = new Stack<string>();

            // --- CSV delimiter (currently comma by default)
            this.csv_delimiter = ',';

            // initializes database tables info
            // in a fixed order

            /* configuration */
            this.database_columns[0] = new string[]
            {
                "dataset_name", "capture_begin", "capture_end", "easy_mode", "camera_delay", "overlapped_labels",
                "map_center_lat", "map_center_lon", "map_zoom_level"
            };

            // Types pair with the configuration columns by position; for example "easy_mode",
            // "camera_delay" and "overlapped_labels" are INT, and the three map fields are REAL.
            this.database_datatypes[0] = new string[]
            {
                "TEXT", "TEXT", "TEXT", "INT", "INT", "INT", "REAL", "REAL", "REAL"
            };

            /* devices */
            this.database_columns[1] = new string[]
            {
                "logger_id", "device_type", "visible", "option"
            };

            this.database_datatypes[1] = new string[]
            {
                "INT", "TEXT", "INT", "TEXT"
            };

            /* activities */
            this.database_columns[2] = new string[]
            {
                "activity", "target_class"
            };

            // target_class is INT because LoadActivityClasses reads it with GetInt32 and treats
            // the value 1 as the selected target class.
            this.database_datatypes[2] = new string[]
            {
                "TEXT", "INT"
            };

            /* animals */
            this.database_columns[3] = new string[]
            {
                "animal_tag"
            };

            this.database_datatypes[3] = new string[]
            {
                "TEXT"
            };

            /* raw_data */
            this.database_columns[4] = new string[]
            {
                "logger_id", "animal_tag", "timestamp", "acc_x", "acc_y", "acc_z", "latitude", "longitude", "gps_status", "gyro_x", "gyro_y", "gyro_z", "mag_x", "mag_y", "mag_z", "illumination", "pressure", "temperature", "activity_class"
            };

            // Nineteen types for nineteen raw_data columns; "gps_status" is TEXT, while
            // "illumination" and "activity_class" are INT.
            this.database_datatypes[4] = new string[]
            {
                "INT", "TEXT", "TEXT", "REAL", "REAL", "REAL", "REAL", "REAL", "TEXT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "INT", "REAL", "REAL", "INT"
            };

            /* videos */
            this.database_columns[5] = new string[]
            {
                "animal_tag", "video_stt", "video_stp", "framerate", "frame_count"
            };

            this.database_datatypes[5] = new string[]
            {
                "TEXT", "TEXT", "TEXT", "INT", "INT"
            };

            /* acc_features */
            this.database_columns[6] = new string[]
            {
                "logger_id", "animal_tag", "timestamp", "window_size_sec", "depth_min_threshold_meters", "depth_max_threshold_meters",
                "acc_random_rot_added", "acc_random_var_added", "acc_sim_8_bit", "acc_mag_mean", "acc_mag_1c", "acc_mag_mc", "acc_mag_var", 
                "acc_mag_energy", "acc_mag_kurtosis", "acc_mag_crest", "acc_mag_RMS", "acc_X_mean", "acc_X_1c", "acc_X_mc", "acc_X_var", 
                "acc_X_energy", "acc_X_kurtosis", "acc_X_crest", "acc_X_RMS", "acc_Y_mean", "acc_Y_1c", "acc_Y_mc", "acc_Y_var", "acc_Y_energy", 
                "acc_Y_kurtosis", "acc_Y_crest", "acc_Y_RMS", "acc_Z_mean", "acc_Z_1c", "acc_Z_mc", "acc_Z_var", "acc_Z_energy", 
                "acc_Z_kurtosis", "acc_Z_crest", "acc_Z_RMS", "label"
            };

            // Forty-two types for the forty-two acc_features columns; the trailing "label" is
            // TEXT.
            this.database_datatypes[6] = new string[]
            {
                "INT", "TEXT", "TEXT", "INT", "REAL", "REAL", "INT", "INT", "INT", "REAL", "INT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", 
                "REAL", "INT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "INT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "INT", "INT", 
                "REAL", "REAL", "REAL", "REAL", "REAL", "TEXT"
            };

            /* depth_features */
            this.database_columns[7] = new string[]
            {
                "logger_id", "animal_tag", "timestamp", "window_size_sec", "depth_min_threshold_meters", "depth_max_threshold_meters",
                "depth_mean", "depth_mean_diff", "depth_min", "depth_max", "depth_mc", "depth_var", "depth_range", "depth_energy", 
                "depth_kurtosis", "depth_crest", "depth_RMS", "label"
            };

            this.database_datatypes[7] = new string[]
            {
                "INT", "TEXT", "TEXT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "INT", "REAL", 
                "REAL", "REAL", "REAL", "REAL", "REAL", "TEXT"
            };

            /* gps_features */
            this.database_columns[8] = new string[]
            {
                "logger_id", "animal_tag", "timestamp", "window_size_min", "gps_lat_var", "gps_lon_var", "gps_lat_zc", "gps_lon_zc",
                "gps_avg_angle", "gps_var_angle", "gps_avg_displacement_angle", "gps_manh_fpt", "gps_avg_manh_speed", "gps_var_manh_speed",
                "gps_avg_manh_displacement", "gps_var_manh_displacement", "gps_max_manh_displacement", "gps_manh_displacement", "gps_manh_distance",
                "gps_eucl_fpt", "gps_avg_eucl_speed", "gps_var_eucl_speed", "gps_avg_eucl_displacement", "gps_var_eucl_displacement", 
                "gps_max_eucl_displacement", "gps_eucl_displacement", "gps_eucl_distance", "label"
            };

            this.database_datatypes[8] = new string[]
            {
                "INT", "TEXT", "TEXT", "INT", "REAL", "REAL", "INT", "INT", "REAL", "REAL", "REAL", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", 
                "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "TEXT"
            };

            /* ill_features */
            this.database_columns[9] = new string[]
            {
                "logger_id", "animal_tag", "timestamp", "window_size_sec", "depth_min_threshold_meters", "depth_max_threshold_meters",
                "illum_mean", "illum_mean_diff", "illum_min", "illum_max", "illum_mc", "illum_var", "illum_range", "illum_energy", 
                "illum_kurtosis", "illum_crest", "illum_RMS", "label"
            };

            this.database_datatypes[9] = new string[]
            {
                "INT", "TEXT", "TEXT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "INT", "REAL", 
                "REAL", "REAL", "REAL", "REAL", "REAL", "TEXT"
            };

            /* labels */
            this.database_columns[10] = new string[]
            {
                "label_id", "animal_tag", "stt_timestamp", "stp_timestamp", "activity", "source"
            };

            // In SQLite, a column declared INTEGER PRIMARY KEY becomes the rowid, so an insert
            // that leaves label_id out gets a new unique id automatically.
            this.database_datatypes[10] = new string[]
            {
                "INTEGER PRIMARY KEY", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT"
            };

            /* capture_times */
            this.database_columns[11] = new string[]
            {
                "logger_id", "date_hour_timestamp"
            };

            this.database_datatypes[11] = new string[]
            {
                "INT", "TEXT"
            };

            /* logging_devices */
            this.database_columns[12] = new string[]
            {
                "logger_id", "animal_tag", "logger_tag", "logger_type", "date_hour_stt", "date_hour_stp", "acc_resolution", "acc_calib_factor_x", 
                "acc_calib_factor_y", "acc_calib_factor_z", "acc_calib_bias_x", "acc_calib_bias_y", "acc_calib_bias_z", 
                "gyro_calib_factor_x", "gyro_calib_factor_y", "gyro_calib_factor_z", "gyro_calib_bias_x", "gyro_calib_bias_y", 
                "gyro_calib_bias_z", "magnet_calib_factor_x", "magnet_calib_factor_y", "magnet_calib_factor_z", "magnet_calib_bias_x", 
                "magnet_calib_bias_y", "magnet_calib_bias_z"
            };

            // logger_id is declared INTEGER PRIMARY KEY, so it is the rowid of logging_devices and
            // gets an id on insert when left out, as label_id does in labels.
            this.database_datatypes[12] = new string[]
            {
                "INTEGER PRIMARY KEY", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "INT", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", 
                "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL", "REAL"
            };

            /* logger_types */
            this.database_columns[13] = new string[]
            {
                "logger_type", "description", "count"
            };

            this.database_datatypes[13] = new string[]
            {
                "TEXT", "TEXT", "INT"
            };

            /* imported_activities */
            this.database_columns[14] = new string[]
            {
                "imported_value", "activity"
            };

            // imported_value is INT, which matches the GetInt32 read in LoadActivityClasses; the
            // integer is turned into a string there so it can serve as a dictionary key.
            this.database_datatypes[14] = new string[]
            {
                "INT", "TEXT"
            };
        }

        // ###### Dataset ######

        /// <summary>
        /// Loads the label source from the dataset
        /// </summary>
        private void LoadLabelSource()
        {

            // Without an open connection nothing happens and labelSource keeps whatever value it
            // already had.
            if (this.start_form.datasetConnection != null)
            {
                // select the source that holds the biggest count of labels
                string selectCommand = "SELECT source, COUNT(1) AS 'num' FROM labels GROUP BY source " +
                                        "ORDER BY num DESC LIMIT 1";
                // Groups labels by source and keeps only the largest group; for example, 5 rows
                // from source A and 3 from B give "A". If two sources tie, LIMIT 1 returns one of
                // them with no defined preference.
                using (SQLiteCommand command = new SQLiteCommand(selectCommand, this.start_form.datasetConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // there are rows, so labels have been generated
                        if (reader.HasRows)
                        {
                            // LIMIT 1 means this loop runs at most once.
                            while (reader.Read())
                            {
                                // GROUP BY puts NULL sources into a group of their own; if that
                                // group is the largest, this check skips it and labelSource keeps
                                // its previous value instead of becoming null.
                                if (!reader.IsDBNull(reader.GetOrdinal(("source"))))
                                {
                                    this.start_form.labelSource = reader.GetString(reader.GetOrdinal("source"));
                                }
                            }
                        }
                        // there are no labels, so set as null
                        else
                        {
                            // An empty labels table clears the source, which OpenDataset then uses
                            // to leave the source out of the window titles.
                            this.start_form.labelSource = null;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads the activities from the dataset
        /// </summary>
        private void LoadActivityClasses()
        {
           
            // Without an open connection neither the activities nor the imported values are
            // reloaded, and the controls keep their current contents.
            if (this.start_form.datasetConnection != null)
            {
                string selectCommand = "SELECT activity, target_class FROM activities";
                using (SQLiteCommand command = new SQLiteCommand(selectCommand, this.start_form.datasetConnection))
                {                   
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // clears the previous state
                        this.ClassListBox.Items.Clear();
                        this.TargetClassComboBox.Items.Clear();
                        this.AssignClassComboBox.Items.Clear(); // goes with the imported value combo box

                        // if there are no rows, adds no classes found
                        if (!reader.HasRows)
                        {
                            // The placeholder goes only into the list box; both combo boxes stay
                            // empty.
                            this.ClassListBox.Items.Add("(No classes found)");

                            // indicates nothing is selected
                            this.TargetClassComboBox.SelectedIndex = -1;
                        }
                            // otherwise, add all classes
                        else
                        {
                            // adds an emptyp spot for the target class
                            this.TargetClassComboBox.Items.Add("");
                            // A blank first entry in both combo boxes gives a "no class" choice at
                            // index 0, so activities start at index 1.
                            this.AssignClassComboBox.Items.Add("");

                            while (reader.Read())
                            {
                                // Rows whose activity is NULL are skipped, so they appear in none
                                // of the three controls.
                                if (!reader.IsDBNull(reader.GetOrdinal("activity")))
                                {
                                    string activity = reader.GetString(reader.GetOrdinal("activity"));

                                    this.ClassListBox.Items.Add(activity);
                                    this.TargetClassComboBox.Items.Add(activity);
                                    this.AssignClassComboBox.Items.Add(activity);

                                    // Rows with target_class 1 become the selected item; if
                                    // several rows have 1, the last one read wins, and if none
                                    // does, nothing is selected after the earlier clear.
                                    if (reader.GetInt32(reader.GetOrdinal("target_class")) == 1)
                                    {
                                        this.TargetClassComboBox.SelectedItem = activity;
                                    }
                                }
                            }
                        }
                    }
                }

                // will reload the imported activities here
                this.importedValueToActivity.Clear();
                this.ImportedValueComboBox.Items.Clear();
                
                // Ordering by the INT column sorts numerically, so 2 comes before 10, and the
                // combo box lists values in that order.
                string selectActivitiesCommand = "SELECT imported_value, activity FROM imported_activities ORDER BY imported_value ASC";
                using (SQLiteCommand command = new SQLiteCommand(selectActivitiesCommand, this.start_form.datasetConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // if there are no rows, adds no imported values found
                        if (!reader.HasRows)
                        {
                            this.ImportedValueComboBox.Items.Add("(No values found)");

                            // indicates nothing is selected
                            this.ImportedValueComboBox.SelectedIndex = -1;
                            // With no imported values, the assign combo box is emptied even though
                            // the activity query above just filled it, and both combo boxes are
                            // disabled.
                            this.AssignClassComboBox.Items.Clear();
                            this.ImportedValueComboBox.Enabled = false;
                            this.AssignClassComboBox.Enabled = false;
                        }
                        // otherwise, add all classes
                        else
                        {
                            this.ImportedValueComboBox.Enabled = true;
                            this.AssignClassComboBox.Enabled = true;

                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("imported_value")))
                                {
                                    // The integer becomes its decimal string, for example 3
                                    // becomes "3", and that same string is both the dictionary key
                                    // and the combo box item, so a selected item can be looked up
                                    // in the dictionary directly.
                                    string imported_value = reader.GetInt32(reader.GetOrdinal("imported_value")).ToString();
                                    string activity = reader.GetString(reader.GetOrdinal("activity"));
                                    
                                    // The indexer overwrites, so a repeated imported_value keeps
                                    // the activity from its last row.
                                    this.importedValueToActivity[imported_value] = activity;
                                    this.ImportedValueComboBox.Items.Add(imported_value.ToString());
                                }
                            }

                            // always set the index to 0 initially
                            this.ImportedValueComboBox.SelectedIndex = 0;
                            // Shows the activity mapped to the first imported value; this selects
                            // from the activity list loaded by the first query in this method.
                            this.AssignClassComboBox.SelectedItem = this.importedValueToActivity[this.ImportedValueComboBox.Items[0].ToString()];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To be called whenever we open a dataset
        /// </summary>
        private bool OpenDataset(string datasetPath)
        {
            // remove the previous labels
            this.ClearClassListBox();

            // if dataset connection is successful
            if (this.start_form.OpenDatasetConnection(datasetPath))
            {                
                // Activities and imported values are loaded before the label source; the title
                // code below depends only on the label source.
                this.LoadActivityClasses();

                // load the label source too
                this.LoadLabelSource();

                // modify window title
                if (this.start_form.labelSource != null)
                {
                    // With a label source, both titles end in it; for example, dataset "seals" and
                    // source "manual" give "Dataset Form - seals - manual".
                    this.Text = "Dataset Form - " + this.start_form.datasetName + " - " + this.start_form.labelSource;
                    this.start_form.Text = "BioTagger - " + this.start_form.datasetName + " - " + this.start_form.labelSource;
                }
                else
                {
                    this.Text = "Dataset Form - " + this.start_form.datasetName;
                    this.start_form.Text = "BioTagger - " + this.start_form.datasetName;
                }
                
                this.CurrentLoadedLabel.Text = "Current dataset: " + this.start_form.datasetName;

                // Combines the home directory, "images" and the dataset name using the platform
                // separator; for example, home "C:\bt" and dataset "seals" give
                // "C:\bt\images\seals".
                this.videoDirectory = Path.Combine(this.start_form.homeDirectory, "images", this.start_form.datasetName);
                
                // These group boxes are enabled together when a dataset opens and disabled
                // together when it closes, so a new group that needs a dataset has to be added to
                // this list, the failure branch and CloseDataset.
                this.groupBox3.Enabled = true;
                this.groupBox4.Enabled = true;
                this.groupBox6.Enabled = true;
                this.groupBox7.Enabled = true;
                this.groupBox8.Enabled = true;
                this.groupBox9.Enabled = true;
                this.groupBox10.Enabled = true;
                this.groupBox11.Enabled = true;
                this.groupBox12.Enabled = true;

                return true;
            }

            // enable only part of the form
            else
            {
                // The start form's title is left unchanged on failure; only CloseDataset resets
                // it.
                this.Text = "Dataset Form";
                
                this.CurrentLoadedLabel.Text = "Current dataset: None";

                this.videoDirectory = null;
                
                this.groupBox3.Enabled = false;
                this.groupBox4.Enabled = false;
                this.groupBox6.Enabled = false;
                this.groupBox7.Enabled = false;
                this.groupBox8.Enabled = false;
                this.groupBox9.Enabled = false;
                this.groupBox10.Enabled = false;
                this.groupBox11.Enabled = false;
                // Unlike the other group boxes, groupBox12 stays enabled after a failed open, so
                // its controls remain usable without a dataset; CloseDataset does disable it.
                this.groupBox12.Enabled = true;
                
                return false;
            }
        }


        /// <summary>
        /// Clears the class list box
        /// </summary>
        private void ClearClassListBox()
        {
            this.ClassListBox.Items.Clear();

            this.TargetClassComboBox.Items.Clear();
            // Clearing the items does not reset what the combo box shows, so the index and text
            // are reset explicitly to remove any leftover selection.
            this.TargetClassComboBox.SelectedIndex = -1;
            this.TargetClassComboBox.Text = "";

            // Also empties the separate target class text box, so it does not keep showing the
            // class from the dataset that was closed.
            this.targetClassTextBox.Text = "";

            // The placeholder makes the list box show that no dataset is loaded, instead of
            // appearing empty.
            this.ClassListBox.Items.Add("(No database selected)");

            this.ImportedValueComboBox.Items.Clear();
            this.AssignClassComboBox.Items.Clear();
            this.ImportedValueComboBox.Items.Add("(No database selected)");
            // Both imported-value combo boxes are disabled until LoadActivityClasses finds rows in
            // imported_activities and enables them again.
            this.ImportedValueComboBox.Enabled = false;
            this.AssignClassComboBox.Enabled = false;
        }

        /// <summary>
        /// Closes the current dataset
        /// </summary>
        private void CloseDataset()
        {
            // The connection is closed before the controls are reset; the start form's dataset
            // fields are handled by CloseDatasetConnection.
            this.start_form.CloseDatasetConnection();
            this.ClearClassListBox();

            this.Text = "Dataset Form";

            this.CurrentLoadedLabel.Text = "Current dataset: None";
            this.start_form.Text = "BioTagger - No dataset Loaded";

            this.groupBox3.Enabled = false;
            this.groupBox4.Enabled = false;
            this.groupBox6.Enabled = false;
            this.groupBox7.Enabled = false;
            this.groupBox8.Enabled = false;
            this.groupBox9.Enabled = false;
            this.groupBox10.Enabled = false;
            this.groupBox11.Enabled = false;
            // groupBox12 is disabled here too, so after a close every listed group box is off
            // until the next successful OpenDataset.
            this.groupBox12.Enabled = false;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private GroupBox groupBox1;
        private Button LoadSqliteButton;
        private GroupBox groupBox2;
        /// <summary>
        /// groupBox3, groupBox4 and groupBox6 to groupBox12 are the group boxes OpenDataset, its
        /// failure branch and CloseDataset switch on and off; groupBox1, groupBox2, groupBox5 and
        /// groupBox13 to groupBox16 are never toggled in these methods.
        /// </summary>
        private GroupBox groupBox3;
        private Label CurrentLoadedLabel;
        private Button ImportLogbotButton;
        private Button ImportAxytrekButton;
        private Button ExportRawDataToCSVButton;
        private Button ExportFeaturesToCSVButton;
        private TextBox DatasetNameTextBox;
        private Label label1;
        private GroupBox groupBox4;
        private Button RemoveClassButton;
        private Button AddClassButton;
        private TextBox AddClassTextBox;
        private ListBox ClassListBox;
        private ComboBox TargetClassComboBox;
        private GroupBox groupBox5;
        private Label targetClassLabel;
        private Label label3;
        private CheckBox ImportVideosCheckBox;
        private Button CalibrateIMUButton;
        private GroupBox groupBox8;
        private CheckBox ImportVideosCheckBox2;
        private Button CalibrateIMUButton2;
        private Button AddLogbotButton;
        private Button AddAxytrekButton;
        private GroupBox groupBox7;
        private Button DeleteAnimalsButton;
        private GroupBox groupBox9;
        private Button ChangeIMUButton;
        private GroupBox groupBox10;
        private Button ImportLabelsButton;
        /// <summary>
        /// Cleared by ClearClassListBox together with TargetClassComboBox.
        /// </summary>
        private TextBox targetClassTextBox;
        private GroupBox groupBox11;
        private Button DeleteLoggersButton;
        private Button ExportLabelsToXMLButton;
        private GroupBox groupBox12;
        private TextBox textBox1;
        private Button CompactDatabaseButton;
        private GroupBox groupBox6;
        private Label label4;
        /// <summary>
        /// Filled with the same activity list as TargetClassComboBox, and its selection shows the
        /// activity mapped to the value chosen in ImportedValueComboBox.
        /// </summary>
        private ComboBox AssignClassComboBox;
        /// <summary>
        /// Holds the imported values as strings that are also keys of importedValueToActivity, or a
        /// placeholder when there are none, in which case it is disabled.
        /// </summary>
        private ComboBox ImportedValueComboBox;
        private Label label2;
        private GroupBox groupBox14;
        private Button LogbotFormatButton1;
        private GroupBox groupBox13;
        private Button AxyFormatButton1;
        private GroupBox groupBox16;
        private Button LogbotFormatButton2;
        private GroupBox groupBox15;
        private Button AxyFormatButton2;
        private Button XmlFormatButton;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem showAdvancedOptionsToolStripMenuItem;
        private Label fpsLabel1;
        private TextBox fpsTextBox1;
        private Label fpsLabel2;
        private TextBox fpsTextBox2;

        #endregion
    }
}
