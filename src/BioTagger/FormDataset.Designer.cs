namespace BioTagger
{
    using System;
    
    
    /// <summary>
    /// FormDataset
    /// </summary>
    public partial class FormDataset : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.LoadSqliteButton = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.fpsLabel1 = new System.Windows.Forms.Label();
            this.fpsTextBox1 = new System.Windows.Forms.TextBox();
            this.LogbotFormatButton1 = new System.Windows.Forms.Button();
            this.ImportVideosCheckBox = new System.Windows.Forms.CheckBox();
            this.ImportLogbotButton = new System.Windows.Forms.Button();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.AxyFormatButton1 = new System.Windows.Forms.Button();
            this.ImportAxytrekButton = new System.Windows.Forms.Button();
            this.CalibrateIMUButton = new System.Windows.Forms.Button();
            this.DatasetNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ExportLabelsToXMLButton = new System.Windows.Forms.Button();
            this.ExportRawDataToCSVButton = new System.Windows.Forms.Button();
            this.ExportFeaturesToCSVButton = new System.Windows.Forms.Button();
            this.CurrentLoadedLabel = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.AssignClassComboBox = new System.Windows.Forms.ComboBox();
            this.ImportedValueComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.targetClassTextBox = new System.Windows.Forms.TextBox();
            this.targetClassLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.TargetClassComboBox = new System.Windows.Forms.ComboBox();
            this.RemoveClassButton = new System.Windows.Forms.Button();
            this.AddClassButton = new System.Windows.Forms.Button();
            this.AddClassTextBox = new System.Windows.Forms.TextBox();
            this.ClassListBox = new System.Windows.Forms.ListBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.DeleteLoggersButton = new System.Windows.Forms.Button();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.ChangeIMUButton = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.groupBox16 = new System.Windows.Forms.GroupBox();
            this.LogbotFormatButton2 = new System.Windows.Forms.Button();
            this.AddLogbotButton = new System.Windows.Forms.Button();
            this.ImportVideosCheckBox2 = new System.Windows.Forms.CheckBox();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.AxyFormatButton2 = new System.Windows.Forms.Button();
            this.AddAxytrekButton = new System.Windows.Forms.Button();
            this.CalibrateIMUButton2 = new System.Windows.Forms.Button();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.DeleteAnimalsButton = new System.Windows.Forms.Button();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.XmlFormatButton = new System.Windows.Forms.Button();
            this.ImportLabelsButton = new System.Windows.Forms.Button();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.CompactDatabaseButton = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showAdvancedOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fpsTextBox2 = new System.Windows.Forms.TextBox();
            this.fpsLabel2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox16.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LoadSqliteButton);
            this.groupBox1.Location = new System.Drawing.Point(117, 54);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(501, 51);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "LOAD Dataset";
            // 
            // LoadSqliteButton
            // 
            this.LoadSqliteButton.Location = new System.Drawing.Point(87, 18);
            this.LoadSqliteButton.Name = "LoadSqliteButton";
            this.LoadSqliteButton.Size = new System.Drawing.Size(320, 23);
            this.LoadSqliteButton.TabIndex = 0;
            this.LoadSqliteButton.Text = "Load Existing Biotagger Database";
            this.LoadSqliteButton.UseVisualStyleBackColor = true;
            this.LoadSqliteButton.Click += new System.EventHandler(this.LoadSqliteButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox14);
            this.groupBox2.Controls.Add(this.groupBox13);
            this.groupBox2.Controls.Add(this.CalibrateIMUButton);
            this.groupBox2.Controls.Add(this.DatasetNameTextBox);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(12, 110);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(338, 208);
            this.groupBox2.TabIndex = 21;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "IMPORT NEW Dataset";
            // 
            // groupBox14
            // 
            this.groupBox14.Controls.Add(this.fpsLabel1);
            this.groupBox14.Controls.Add(this.fpsTextBox1);
            this.groupBox14.Controls.Add(this.LogbotFormatButton1);
            this.groupBox14.Controls.Add(this.ImportVideosCheckBox);
            this.groupBox14.Controls.Add(this.ImportLogbotButton);
            this.groupBox14.Location = new System.Drawing.Point(12, 138);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.Size = new System.Drawing.Size(320, 64);
            this.groupBox14.TabIndex = 11;
            this.groupBox14.TabStop = false;
            this.groupBox14.Text = "Logbot Format";
            // 
            // fpsLabel1
            // 
            this.fpsLabel1.AutoSize = true;
            this.fpsLabel1.Enabled = false;
            this.fpsLabel1.Location = new System.Drawing.Point(228, 43);
            this.fpsLabel1.Name = "fpsLabel1";
            this.fpsLabel1.Size = new System.Drawing.Size(26, 12);
            this.fpsLabel1.TabIndex = 8;
            this.fpsLabel1.Text = "FPS";
            // 
            // fpsTextBox1
            // 
            this.fpsTextBox1.Enabled = false;
            this.fpsTextBox1.Location = new System.Drawing.Point(180, 40);
            this.fpsTextBox1.Name = "fpsTextBox1";
            this.fpsTextBox1.Size = new System.Drawing.Size(46, 19);
            this.fpsTextBox1.TabIndex = 7;
            this.fpsTextBox1.Text = "15";
            this.fpsTextBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // LogbotFormatButton1
            // 
            this.LogbotFormatButton1.Location = new System.Drawing.Point(234, 15);
            this.LogbotFormatButton1.Name = "LogbotFormatButton1";
            this.LogbotFormatButton1.Size = new System.Drawing.Size(80, 23);
            this.LogbotFormatButton1.TabIndex = 6;
            this.LogbotFormatButton1.Text = "Show Format";
            this.LogbotFormatButton1.UseVisualStyleBackColor = true;
            this.LogbotFormatButton1.Click += new System.EventHandler(this.LogbotFormatButton1_Click);
            // 
            // ImportVideosCheckBox
            // 
            this.ImportVideosCheckBox.AutoSize = true;
            this.ImportVideosCheckBox.Location = new System.Drawing.Point(83, 42);
            this.ImportVideosCheckBox.Name = "ImportVideosCheckBox";
            this.ImportVideosCheckBox.Size = new System.Drawing.Size(95, 16);
            this.ImportVideosCheckBox.TabIndex = 5;
            this.ImportVideosCheckBox.Text = "Import Videos";
            this.ImportVideosCheckBox.UseVisualStyleBackColor = true;
            this.ImportVideosCheckBox.CheckedChanged += new System.EventHandler(this.ImportVideosCheckBox_CheckedChanged);
            // 
            // ImportLogbotButton
            // 
            this.ImportLogbotButton.Location = new System.Drawing.Point(113, 15);
            this.ImportLogbotButton.Name = "ImportLogbotButton";
            this.ImportLogbotButton.Size = new System.Drawing.Size(102, 23);
            this.ImportLogbotButton.TabIndex = 4;
            this.ImportLogbotButton.Text = "Import";
            this.ImportLogbotButton.UseVisualStyleBackColor = true;
            this.ImportLogbotButton.Click += new System.EventHandler(this.ImportLogbotButton_Click);
            // 
            // groupBox13
            // 
            this.groupBox13.Controls.Add(this.AxyFormatButton1);
            this.groupBox13.Controls.Add(this.ImportAxytrekButton);
            this.groupBox13.Location = new System.Drawing.Point(12, 82);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Size = new System.Drawing.Size(320, 50);
            this.groupBox13.TabIndex = 10;
            this.groupBox13.TabStop = false;
            this.groupBox13.Text = "Axytrek Format";
            // 
            // AxyFormatButton1
            // 
            this.AxyFormatButton1.Location = new System.Drawing.Point(234, 18);
            this.AxyFormatButton1.Name = "AxyFormatButton1";
            this.AxyFormatButton1.Size = new System.Drawing.Size(80, 23);
            this.AxyFormatButton1.TabIndex = 4;
            this.AxyFormatButton1.Text = "Show Format";
            this.AxyFormatButton1.UseVisualStyleBackColor = true;
            this.AxyFormatButton1.Click += new System.EventHandler(this.AxyFormatButton1_Click);
            // 
            // ImportAxytrekButton
            // 
            this.ImportAxytrekButton.Location = new System.Drawing.Point(113, 18);
            this.ImportAxytrekButton.Name = "ImportAxytrekButton";
            this.ImportAxytrekButton.Size = new System.Drawing.Size(102, 23);
            this.ImportAxytrekButton.TabIndex = 3;
            this.ImportAxytrekButton.Text = "Import";
            this.ImportAxytrekButton.UseVisualStyleBackColor = true;
            this.ImportAxytrekButton.Click += new System.EventHandler(this.ImportAxytrekButton_Click);
            // 
            // CalibrateIMUButton
            // 
            this.CalibrateIMUButton.Location = new System.Drawing.Point(227, 63);
            this.CalibrateIMUButton.Name = "CalibrateIMUButton";
            this.CalibrateIMUButton.Size = new System.Drawing.Size(105, 16);
            this.CalibrateIMUButton.TabIndex = 9;
            this.CalibrateIMUButton.Text = "Set IMU Calibration Values";
            this.CalibrateIMUButton.UseVisualStyleBackColor = true;
            this.CalibrateIMUButton.Visible = false;
            this.CalibrateIMUButton.Click += new System.EventHandler(this.CalibrateIMUButton_Click);
            // 
            // DatasetNameTextBox
            // 
            this.DatasetNameTextBox.Location = new System.Drawing.Point(12, 32);
            this.DatasetNameTextBox.Name = "DatasetNameTextBox";
            this.DatasetNameTextBox.Size = new System.Drawing.Size(320, 19);
            this.DatasetNameTextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(223, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "Enter Dataset Name (Ex. Shearwater2018):";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ExportLabelsToXMLButton);
            this.groupBox3.Controls.Add(this.ExportRawDataToCSVButton);
            this.groupBox3.Controls.Add(this.ExportFeaturesToCSVButton);
            this.groupBox3.Enabled = false;
            this.groupBox3.Location = new System.Drawing.Point(12, 399);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(338, 112);
            this.groupBox3.TabIndex = 23;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "EXPORT Data";
            // 
            // ExportLabelsToXMLButton
            // 
            this.ExportLabelsToXMLButton.Location = new System.Drawing.Point(12, 78);
            this.ExportLabelsToXMLButton.Name = "ExportLabelsToXMLButton";
            this.ExportLabelsToXMLButton.Size = new System.Drawing.Size(320, 23);
            this.ExportLabelsToXMLButton.TabIndex = 13;
            this.ExportLabelsToXMLButton.Text = "EXPORT Labels to XML";
            this.ExportLabelsToXMLButton.UseVisualStyleBackColor = true;
            this.ExportLabelsToXMLButton.Click += new System.EventHandler(this.ExportLabelsButton_Click);
            // 
            // ExportRawDataToCSVButton
            // 
            this.ExportRawDataToCSVButton.Location = new System.Drawing.Point(12, 48);
            this.ExportRawDataToCSVButton.Name = "ExportRawDataToCSVButton";
            this.ExportRawDataToCSVButton.Size = new System.Drawing.Size(320, 23);
            this.ExportRawDataToCSVButton.TabIndex = 12;
            this.ExportRawDataToCSVButton.Text = "EXPORT Raw Data to CSV";
            this.ExportRawDataToCSVButton.UseVisualStyleBackColor = true;
            this.ExportRawDataToCSVButton.Click += new System.EventHandler(this.ExportRawDataToCSVButton_Click);
            // 
            // ExportFeaturesToCSVButton
            // 
            this.ExportFeaturesToCSVButton.Location = new System.Drawing.Point(12, 18);
            this.ExportFeaturesToCSVButton.Name = "ExportFeaturesToCSVButton";
            this.ExportFeaturesToCSVButton.Size = new System.Drawing.Size(320, 23);
            this.ExportFeaturesToCSVButton.TabIndex = 11;
            this.ExportFeaturesToCSVButton.Text = "EXPORT Extracted Features to CSV";
            this.ExportFeaturesToCSVButton.UseVisualStyleBackColor = true;
            this.ExportFeaturesToCSVButton.Click += new System.EventHandler(this.ExportFeaturesToCSVButton_Click);
            // 
            // CurrentLoadedLabel
            // 
            this.CurrentLoadedLabel.AutoSize = true;
            this.CurrentLoadedLabel.Location = new System.Drawing.Point(309, 39);
            this.CurrentLoadedLabel.Name = "CurrentLoadedLabel";
            this.CurrentLoadedLabel.Size = new System.Drawing.Size(117, 12);
            this.CurrentLoadedLabel.TabIndex = 3;
            this.CurrentLoadedLabel.Text = "Current dataset: None";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.groupBox6);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.RemoveClassButton);
            this.groupBox4.Controls.Add(this.AddClassButton);
            this.groupBox4.Controls.Add(this.AddClassTextBox);
            this.groupBox4.Controls.Add(this.ClassListBox);
            this.groupBox4.Enabled = false;
            this.groupBox4.Location = new System.Drawing.Point(382, 281);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(338, 272);
            this.groupBox4.TabIndex = 22;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Edit Event CLASSES";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.AssignClassComboBox);
            this.groupBox6.Controls.Add(this.ImportedValueComboBox);
            this.groupBox6.Controls.Add(this.label2);
            this.groupBox6.Location = new System.Drawing.Point(12, 184);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(320, 77);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Assign Activities to Values Imported from CSV";
            this.groupBox6.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(66, 49);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(73, 12);
            this.label4.TabIndex = 3;
            this.label4.Text = "Assign class:";
            // 
            // AssignClassComboBox
            // 
            this.AssignClassComboBox.Enabled = false;
            this.AssignClassComboBox.FormattingEnabled = true;
            this.AssignClassComboBox.Location = new System.Drawing.Point(147, 46);
            this.AssignClassComboBox.Name = "AssignClassComboBox";
            this.AssignClassComboBox.Size = new System.Drawing.Size(167, 20);
            this.AssignClassComboBox.TabIndex = 2;
            this.AssignClassComboBox.SelectedIndexChanged += new System.EventHandler(this.AssignClassComboBox_SelectedIndexChanged);
            // 
            // ImportedValueComboBox
            // 
            this.ImportedValueComboBox.FormattingEnabled = true;
            this.ImportedValueComboBox.Location = new System.Drawing.Point(147, 20);
            this.ImportedValueComboBox.Name = "ImportedValueComboBox";
            this.ImportedValueComboBox.Size = new System.Drawing.Size(167, 20);
            this.ImportedValueComboBox.TabIndex = 1;
            this.ImportedValueComboBox.SelectedIndexChanged += new System.EventHandler(this.ImportedValueComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "Select imported value:";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.targetClassTextBox);
            this.groupBox5.Controls.Add(this.targetClassLabel);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.TargetClassComboBox);
            this.groupBox5.Location = new System.Drawing.Point(12, 107);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(320, 71);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Assign Target Class";
            this.groupBox5.Visible = false;
            // 
            // targetClassTextBox
            // 
            this.targetClassTextBox.Location = new System.Drawing.Point(147, 20);
            this.targetClassTextBox.Name = "targetClassTextBox";
            this.targetClassTextBox.ReadOnly = true;
            this.targetClassTextBox.Size = new System.Drawing.Size(167, 19);
            this.targetClassTextBox.TabIndex = 7;
            // 
            // targetClassLabel
            // 
            this.targetClassLabel.AutoSize = true;
            this.targetClassLabel.Location = new System.Drawing.Point(26, 23);
            this.targetClassLabel.Name = "targetClassLabel";
            this.targetClassLabel.Size = new System.Drawing.Size(114, 12);
            this.targetClassLabel.TabIndex = 6;
            this.targetClassLabel.Text = "Current target class: ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "Select new target class:";
            // 
            // TargetClassComboBox
            // 
            this.TargetClassComboBox.FormattingEnabled = true;
            this.TargetClassComboBox.ItemHeight = 12;
            this.TargetClassComboBox.Location = new System.Drawing.Point(147, 45);
            this.TargetClassComboBox.Name = "TargetClassComboBox";
            this.TargetClassComboBox.Size = new System.Drawing.Size(167, 20);
            this.TargetClassComboBox.TabIndex = 4;
            this.TargetClassComboBox.SelectedIndexChanged += new System.EventHandler(this.TargetClassComboBox_SelectedIndexChanged);
            // 
            // RemoveClassButton
            // 
            this.RemoveClassButton.Location = new System.Drawing.Point(7, 76);
            this.RemoveClassButton.Name = "RemoveClassButton";
            this.RemoveClassButton.Size = new System.Drawing.Size(137, 23);
            this.RemoveClassButton.TabIndex = 9;
            this.RemoveClassButton.Text = "<- Remove selected";
            this.RemoveClassButton.UseVisualStyleBackColor = true;
            this.RemoveClassButton.Click += new System.EventHandler(this.RemoveClassButton_Click);
            // 
            // AddClassButton
            // 
            this.AddClassButton.Location = new System.Drawing.Point(50, 43);
            this.AddClassButton.Name = "AddClassButton";
            this.AddClassButton.Size = new System.Drawing.Size(94, 23);
            this.AddClassButton.TabIndex = 8;
            this.AddClassButton.Text = "Add class ->";
            this.AddClassButton.UseVisualStyleBackColor = true;
            this.AddClassButton.Click += new System.EventHandler(this.AddClassButton_Click);
            // 
            // AddClassTextBox
            // 
            this.AddClassTextBox.Location = new System.Drawing.Point(6, 18);
            this.AddClassTextBox.Name = "AddClassTextBox";
            this.AddClassTextBox.Size = new System.Drawing.Size(138, 19);
            this.AddClassTextBox.TabIndex = 7;
            // 
            // ClassListBox
            // 
            this.ClassListBox.FormattingEnabled = true;
            this.ClassListBox.ItemHeight = 12;
            this.ClassListBox.Items.AddRange(new object[] {
            "(No database selected)"});
            this.ClassListBox.Location = new System.Drawing.Point(165, 13);
            this.ClassListBox.Name = "ClassListBox";
            this.ClassListBox.Size = new System.Drawing.Size(167, 88);
            this.ClassListBox.TabIndex = 0;
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.DeleteLoggersButton);
            this.groupBox11.Enabled = false;
            this.groupBox11.Location = new System.Drawing.Point(382, 628);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(338, 54);
            this.groupBox11.TabIndex = 23;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "DELETE Logger Data";
            this.groupBox11.Visible = false;
            // 
            // DeleteLoggersButton
            // 
            this.DeleteLoggersButton.Location = new System.Drawing.Point(50, 21);
            this.DeleteLoggersButton.Name = "DeleteLoggersButton";
            this.DeleteLoggersButton.Size = new System.Drawing.Size(248, 23);
            this.DeleteLoggersButton.TabIndex = 0;
            this.DeleteLoggersButton.Text = "DELETE Loggers\' Data from Dataset";
            this.DeleteLoggersButton.UseVisualStyleBackColor = true;
            this.DeleteLoggersButton.Click += new System.EventHandler(this.DeleteLoggersButton_Click);
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.ChangeIMUButton);
            this.groupBox9.Enabled = false;
            this.groupBox9.Location = new System.Drawing.Point(382, 564);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(338, 52);
            this.groupBox9.TabIndex = 9;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Update Logger INFO and CALIBRATION Values";
            this.groupBox9.Visible = false;
            // 
            // ChangeIMUButton
            // 
            this.ChangeIMUButton.Location = new System.Drawing.Point(50, 18);
            this.ChangeIMUButton.Name = "ChangeIMUButton";
            this.ChangeIMUButton.Size = new System.Drawing.Size(248, 23);
            this.ChangeIMUButton.TabIndex = 0;
            this.ChangeIMUButton.Text = "UPDATE Logger Info/Calibration Data";
            this.ChangeIMUButton.UseVisualStyleBackColor = true;
            this.ChangeIMUButton.Click += new System.EventHandler(this.UpdateLoggerInfoButton_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.groupBox16);
            this.groupBox8.Controls.Add(this.groupBox15);
            this.groupBox8.Controls.Add(this.CalibrateIMUButton2);
            this.groupBox8.Enabled = false;
            this.groupBox8.Location = new System.Drawing.Point(382, 110);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(341, 165);
            this.groupBox8.TabIndex = 8;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "ADD Animal Data to Current Dataset";
            // 
            // groupBox16
            // 
            this.groupBox16.Controls.Add(this.fpsLabel2);
            this.groupBox16.Controls.Add(this.fpsTextBox2);
            this.groupBox16.Controls.Add(this.LogbotFormatButton2);
            this.groupBox16.Controls.Add(this.AddLogbotButton);
            this.groupBox16.Controls.Add(this.ImportVideosCheckBox2);
            this.groupBox16.Location = new System.Drawing.Point(6, 86);
            this.groupBox16.Name = "groupBox16";
            this.groupBox16.Size = new System.Drawing.Size(329, 65);
            this.groupBox16.TabIndex = 5;
            this.groupBox16.TabStop = false;
            this.groupBox16.Text = "Logbot Format";
            // 
            // LogbotFormatButton2
            // 
            this.LogbotFormatButton2.Location = new System.Drawing.Point(232, 17);
            this.LogbotFormatButton2.Name = "LogbotFormatButton2";
            this.LogbotFormatButton2.Size = new System.Drawing.Size(87, 23);
            this.LogbotFormatButton2.TabIndex = 3;
            this.LogbotFormatButton2.Text = "Show Format";
            this.LogbotFormatButton2.UseVisualStyleBackColor = true;
            this.LogbotFormatButton2.Click += new System.EventHandler(this.LogbotFormatButton2_Click);
            // 
            // AddLogbotButton
            // 
            this.AddLogbotButton.Location = new System.Drawing.Point(93, 17);
            this.AddLogbotButton.Name = "AddLogbotButton";
            this.AddLogbotButton.Size = new System.Drawing.Size(109, 23);
            this.AddLogbotButton.TabIndex = 1;
            this.AddLogbotButton.Text = "Add Data";
            this.AddLogbotButton.UseVisualStyleBackColor = true;
            this.AddLogbotButton.Click += new System.EventHandler(this.AddLogbotButton_Click);
            // 
            // ImportVideosCheckBox2
            // 
            this.ImportVideosCheckBox2.AutoSize = true;
            this.ImportVideosCheckBox2.Location = new System.Drawing.Point(87, 43);
            this.ImportVideosCheckBox2.Name = "ImportVideosCheckBox2";
            this.ImportVideosCheckBox2.Size = new System.Drawing.Size(95, 16);
            this.ImportVideosCheckBox2.TabIndex = 2;
            this.ImportVideosCheckBox2.Text = "Import Videos";
            this.ImportVideosCheckBox2.UseVisualStyleBackColor = true;
            this.ImportVideosCheckBox2.CheckedChanged += new System.EventHandler(this.ImportVideosCheckBox2_CheckedChanged);
            // 
            // groupBox15
            // 
            this.groupBox15.Controls.Add(this.AxyFormatButton2);
            this.groupBox15.Controls.Add(this.AddAxytrekButton);
            this.groupBox15.Location = new System.Drawing.Point(6, 32);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.Size = new System.Drawing.Size(329, 48);
            this.groupBox15.TabIndex = 4;
            this.groupBox15.TabStop = false;
            this.groupBox15.Text = "Axytrek Format";
            // 
            // AxyFormatButton2
            // 
            this.AxyFormatButton2.Location = new System.Drawing.Point(232, 18);
            this.AxyFormatButton2.Name = "AxyFormatButton2";
            this.AxyFormatButton2.Size = new System.Drawing.Size(87, 23);
            this.AxyFormatButton2.TabIndex = 3;
            this.AxyFormatButton2.Text = "Show Format";
            this.AxyFormatButton2.UseVisualStyleBackColor = true;
            this.AxyFormatButton2.Click += new System.EventHandler(this.AxyFormatButton2_Click);
            // 
            // AddAxytrekButton
            // 
            this.AddAxytrekButton.Location = new System.Drawing.Point(93, 18);
            this.AddAxytrekButton.Name = "AddAxytrekButton";
            this.AddAxytrekButton.Size = new System.Drawing.Size(109, 23);
            this.AddAxytrekButton.TabIndex = 0;
            this.AddAxytrekButton.Text = "Add Data";
            this.AddAxytrekButton.UseVisualStyleBackColor = true;
            this.AddAxytrekButton.Click += new System.EventHandler(this.AddAxytrekButton_Click);
            // 
            // CalibrateIMUButton2
            // 
            this.CalibrateIMUButton2.Enabled = false;
            this.CalibrateIMUButton2.Location = new System.Drawing.Point(132, 17);
            this.CalibrateIMUButton2.Name = "CalibrateIMUButton2";
            this.CalibrateIMUButton2.Size = new System.Drawing.Size(203, 23);
            this.CalibrateIMUButton2.TabIndex = 3;
            this.CalibrateIMUButton2.Text = "Set IMU Calibration Values";
            this.CalibrateIMUButton2.UseVisualStyleBackColor = true;
            this.CalibrateIMUButton2.Visible = false;
            this.CalibrateIMUButton2.Click += new System.EventHandler(this.CalibrateIMUButton2_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.DeleteAnimalsButton);
            this.groupBox7.Enabled = false;
            this.groupBox7.Location = new System.Drawing.Point(12, 628);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(338, 54);
            this.groupBox7.TabIndex = 7;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "DELETE Animal Data";
            this.groupBox7.Visible = false;
            // 
            // DeleteAnimalsButton
            // 
            this.DeleteAnimalsButton.Location = new System.Drawing.Point(50, 21);
            this.DeleteAnimalsButton.Name = "DeleteAnimalsButton";
            this.DeleteAnimalsButton.Size = new System.Drawing.Size(248, 23);
            this.DeleteAnimalsButton.TabIndex = 0;
            this.DeleteAnimalsButton.Text = "DELETE Animals\' Data from Dataset";
            this.DeleteAnimalsButton.UseVisualStyleBackColor = true;
            this.DeleteAnimalsButton.Click += new System.EventHandler(this.DeleteAnimalsButton_Click);
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.XmlFormatButton);
            this.groupBox10.Controls.Add(this.ImportLabelsButton);
            this.groupBox10.Enabled = false;
            this.groupBox10.Location = new System.Drawing.Point(12, 328);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(338, 49);
            this.groupBox10.TabIndex = 25;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "IMPORT LABELS from XML";
            // 
            // XmlFormatButton
            // 
            this.XmlFormatButton.Location = new System.Drawing.Point(246, 18);
            this.XmlFormatButton.Name = "XmlFormatButton";
            this.XmlFormatButton.Size = new System.Drawing.Size(80, 23);
            this.XmlFormatButton.TabIndex = 1;
            this.XmlFormatButton.Text = "Show Format";
            this.XmlFormatButton.UseVisualStyleBackColor = true;
            this.XmlFormatButton.Click += new System.EventHandler(this.XmlFormatButton_Click);
            // 
            // ImportLabelsButton
            // 
            this.ImportLabelsButton.Location = new System.Drawing.Point(125, 18);
            this.ImportLabelsButton.Name = "ImportLabelsButton";
            this.ImportLabelsButton.Size = new System.Drawing.Size(102, 23);
            this.ImportLabelsButton.TabIndex = 0;
            this.ImportLabelsButton.Text = "Import";
            this.ImportLabelsButton.UseVisualStyleBackColor = true;
            this.ImportLabelsButton.Click += new System.EventHandler(this.ImportLabelsButton_Click);
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.textBox1);
            this.groupBox12.Controls.Add(this.CompactDatabaseButton);
            this.groupBox12.Enabled = false;
            this.groupBox12.Location = new System.Drawing.Point(12, 523);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(338, 99);
            this.groupBox12.TabIndex = 26;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "COMPACT Database";
            this.groupBox12.Visible = false;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 47);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(320, 37);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "Use this to reduce the database file size after deleting animal or logger data fr" +
                "om the database.";
            // 
            // CompactDatabaseButton
            // 
            this.CompactDatabaseButton.Location = new System.Drawing.Point(12, 18);
            this.CompactDatabaseButton.Name = "CompactDatabaseButton";
            this.CompactDatabaseButton.Size = new System.Drawing.Size(320, 23);
            this.CompactDatabaseButton.TabIndex = 0;
            this.CompactDatabaseButton.Text = "Compact Database";
            this.CompactDatabaseButton.UseVisualStyleBackColor = true;
            this.CompactDatabaseButton.Click += new System.EventHandler(this.CompactDatabaseButton_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(735, 24);
            this.menuStrip1.TabIndex = 27;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showAdvancedOptionsToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "Options";
            // 
            // showAdvancedOptionsToolStripMenuItem
            // 
            this.showAdvancedOptionsToolStripMenuItem.CheckOnClick = true;
            this.showAdvancedOptionsToolStripMenuItem.Name = "showAdvancedOptionsToolStripMenuItem";
            this.showAdvancedOptionsToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.showAdvancedOptionsToolStripMenuItem.Text = "Show advanced options";
            this.showAdvancedOptionsToolStripMenuItem.Click += new System.EventHandler(this.showAdvancedOptionsToolStripMenuItem_Click);
            // 
            // fpsTextBox2
            // 
            this.fpsTextBox2.Enabled = false;
            this.fpsTextBox2.Location = new System.Drawing.Point(184, 41);
            this.fpsTextBox2.Name = "fpsTextBox2";
            this.fpsTextBox2.Size = new System.Drawing.Size(46, 19);
            this.fpsTextBox2.TabIndex = 4;
            this.fpsTextBox2.Text = "15";
            this.fpsTextBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // fpsLabel2
            // 
            this.fpsLabel2.AutoSize = true;
            this.fpsLabel2.Enabled = false;
            this.fpsLabel2.Location = new System.Drawing.Point(232, 44);
            this.fpsLabel2.Name = "fpsLabel2";
            this.fpsLabel2.Size = new System.Drawing.Size(26, 12);
            this.fpsLabel2.TabIndex = 5;
            this.fpsLabel2.Text = "FPS";
            // 
            // FormDataset
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(735, 687);
            this.Controls.Add(this.groupBox11);
            this.Controls.Add(this.groupBox12);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox9);
            this.Controls.Add(this.groupBox10);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox8);
            this.Controls.Add(this.CurrentLoadedLabel);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormDataset";
            this.Text = "Dataset";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDataset_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox16.ResumeLayout(false);
            this.groupBox16.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
