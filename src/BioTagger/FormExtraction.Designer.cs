namespace BioTagger
{
    partial class FormExtraction
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AccGroupBox = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.accRateTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.AddRotCheckBox = new System.Windows.Forms.CheckBox();
            this.accIntervalLabel = new System.Windows.Forms.Label();
            this.CalibrateCheckBox = new System.Windows.Forms.CheckBox();
            this.AddVarCheckBox = new System.Windows.Forms.CheckBox();
            this.Sim8BitCheckBox = new System.Windows.Forms.CheckBox();
            this.AccWindowSizeTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.FptLabel2 = new System.Windows.Forms.Label();
            this.FptTextBox = new System.Windows.Forms.TextBox();
            this.FptLabel = new System.Windows.Forms.Label();
            this.EuclCheckBox = new System.Windows.Forms.CheckBox();
            this.ManhCheckBox = new System.Windows.Forms.CheckBox();
            this.DepthLimitGroupBox = new System.Windows.Forms.GroupBox();
            this.MaxDepthLabel = new System.Windows.Forms.Label();
            this.MinDepthLabel = new System.Windows.Forms.Label();
            this.MaxDepthTextBox = new System.Windows.Forms.TextBox();
            this.MinDepthTextBox = new System.Windows.Forms.TextBox();
            this.MaxDepthCheckBox = new System.Windows.Forms.CheckBox();
            this.MinDepthCheckBox = new System.Windows.Forms.CheckBox();
            this.OnlyLabeledCheckBox = new System.Windows.Forms.CheckBox();
            this.RunExtractionButton = new System.Windows.Forms.Button();
            this.GpsGroupBox = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.gpsIntervalLabel = new System.Windows.Forms.Label();
            this.GPSWindowSizeTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.DepthGroupBox = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.depthRateTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.depthIntervalLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.DepthWindowSizeTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.LabelOverlapTextBox = new System.Windows.Forms.TextBox();
            this.LabelOverlapsEndRadioButton = new System.Windows.Forms.RadioButton();
            this.LabelOverlapsPartialRadioButton = new System.Windows.Forms.RadioButton();
            this.LabelFullyCoversRadioButton = new System.Windows.Forms.RadioButton();
            this.ExtractACCRadioButton = new System.Windows.Forms.RadioButton();
            this.ExtractDepthRadioButton = new System.Windows.Forms.RadioButton();
            this.ExtractGPSRadioButton = new System.Windows.Forms.RadioButton();
            this.IllumGroupBox = new System.Windows.Forms.GroupBox();
            this.illumRateTextBox = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.illumIntervalLabel = new System.Windows.Forms.Label();
            this.IllumWindowSizeTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ExtractIllumRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.TestButton = new System.Windows.Forms.Button();
            this.label14 = new System.Windows.Forms.Label();
            this.illumRateComboBox = new System.Windows.Forms.ComboBox();
            this.gpsRateTextBox = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.depthRateComboBox = new System.Windows.Forms.ComboBox();
            this.AccGroupBox.SuspendLayout();
            this.DepthLimitGroupBox.SuspendLayout();
            this.GpsGroupBox.SuspendLayout();
            this.DepthGroupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.IllumGroupBox.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // AccGroupBox
            // 
            this.AccGroupBox.Controls.Add(this.label15);
            this.AccGroupBox.Controls.Add(this.accRateTextBox);
            this.AccGroupBox.Controls.Add(this.label12);
            this.AccGroupBox.Controls.Add(this.AddRotCheckBox);
            this.AccGroupBox.Controls.Add(this.accIntervalLabel);
            this.AccGroupBox.Controls.Add(this.CalibrateCheckBox);
            this.AccGroupBox.Controls.Add(this.AddVarCheckBox);
            this.AccGroupBox.Controls.Add(this.Sim8BitCheckBox);
            this.AccGroupBox.Controls.Add(this.AccWindowSizeTextBox);
            this.AccGroupBox.Controls.Add(this.label1);
            this.AccGroupBox.Location = new System.Drawing.Point(12, 227);
            this.AccGroupBox.Name = "AccGroupBox";
            this.AccGroupBox.Size = new System.Drawing.Size(250, 178);
            this.AccGroupBox.TabIndex = 0;
            this.AccGroupBox.TabStop = false;
            this.AccGroupBox.Text = "Accelerometer Feature Options";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(161, 27);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(18, 12);
            this.label15.TabIndex = 21;
            this.label15.Text = "Hz";
            // 
            // accRateTextBox
            // 
            this.accRateTextBox.Location = new System.Drawing.Point(112, 24);
            this.accRateTextBox.Name = "accRateTextBox";
            this.accRateTextBox.Size = new System.Drawing.Size(43, 19);
            this.accRateTextBox.TabIndex = 20;
            this.accRateTextBox.TabStop = false;
            this.accRateTextBox.Text = "25";
            this.accRateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(29, 27);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(77, 12);
            this.label12.TabIndex = 19;
            this.label12.Text = "Sampling rate:";
            // 
            // AddRotCheckBox
            // 
            this.AddRotCheckBox.AutoSize = true;
            this.AddRotCheckBox.Location = new System.Drawing.Point(26, 129);
            this.AddRotCheckBox.Name = "AddRotCheckBox";
            this.AddRotCheckBox.Size = new System.Drawing.Size(212, 16);
            this.AddRotCheckBox.TabIndex = 18;
            this.AddRotCheckBox.TabStop = false;
            this.AddRotCheckBox.Text = "Add Random Rotations to ACC Data";
            this.AddRotCheckBox.UseVisualStyleBackColor = true;
            // 
            // accIntervalLabel
            // 
            this.accIntervalLabel.AutoSize = true;
            this.accIntervalLabel.Location = new System.Drawing.Point(161, 55);
            this.accIntervalLabel.Name = "accIntervalLabel";
            this.accIntervalLabel.Size = new System.Drawing.Size(23, 12);
            this.accIntervalLabel.TabIndex = 17;
            this.accIntervalLabel.Text = "sec";
            // 
            // CalibrateCheckBox
            // 
            this.CalibrateCheckBox.AutoSize = true;
            this.CalibrateCheckBox.Location = new System.Drawing.Point(26, 151);
            this.CalibrateCheckBox.Name = "CalibrateCheckBox";
            this.CalibrateCheckBox.Size = new System.Drawing.Size(140, 16);
            this.CalibrateCheckBox.TabIndex = 16;
            this.CalibrateCheckBox.TabStop = false;
            this.CalibrateCheckBox.Text = "Apply Calibration Data";
            this.CalibrateCheckBox.UseVisualStyleBackColor = true;
            this.CalibrateCheckBox.Visible = false;
            // 
            // AddVarCheckBox
            // 
            this.AddVarCheckBox.AutoSize = true;
            this.AddVarCheckBox.Location = new System.Drawing.Point(26, 107);
            this.AddVarCheckBox.Name = "AddVarCheckBox";
            this.AddVarCheckBox.Size = new System.Drawing.Size(195, 16);
            this.AddVarCheckBox.TabIndex = 7;
            this.AddVarCheckBox.TabStop = false;
            this.AddVarCheckBox.Text = "Add Artificial Noise to ACC Data";
            this.AddVarCheckBox.UseVisualStyleBackColor = true;
            // 
            // Sim8BitCheckBox
            // 
            this.Sim8BitCheckBox.AutoSize = true;
            this.Sim8BitCheckBox.Location = new System.Drawing.Point(26, 85);
            this.Sim8BitCheckBox.Name = "Sim8BitCheckBox";
            this.Sim8BitCheckBox.Size = new System.Drawing.Size(153, 16);
            this.Sim8BitCheckBox.TabIndex = 6;
            this.Sim8BitCheckBox.TabStop = false;
            this.Sim8BitCheckBox.Text = "Simulate 8-bit ACC Data";
            this.Sim8BitCheckBox.UseVisualStyleBackColor = true;
            this.Sim8BitCheckBox.CheckedChanged += new System.EventHandler(this.Sim8BitCheckBox_CheckedChanged);
            // 
            // AccWindowSizeTextBox
            // 
            this.AccWindowSizeTextBox.Location = new System.Drawing.Point(112, 52);
            this.AccWindowSizeTextBox.Name = "AccWindowSizeTextBox";
            this.AccWindowSizeTextBox.Size = new System.Drawing.Size(43, 19);
            this.AccWindowSizeTextBox.TabIndex = 4;
            this.AccWindowSizeTextBox.TabStop = false;
            this.AccWindowSizeTextBox.Text = "1";
            this.AccWindowSizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(37, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "Window size:";
            // 
            // FptLabel2
            // 
            this.FptLabel2.AutoSize = true;
            this.FptLabel2.Location = new System.Drawing.Point(180, 152);
            this.FptLabel2.Name = "FptLabel2";
            this.FptLabel2.Size = new System.Drawing.Size(20, 12);
            this.FptLabel2.TabIndex = 15;
            this.FptLabel2.Text = "km";
            // 
            // FptTextBox
            // 
            this.FptTextBox.Location = new System.Drawing.Point(132, 149);
            this.FptTextBox.Name = "FptTextBox";
            this.FptTextBox.Size = new System.Drawing.Size(42, 19);
            this.FptTextBox.TabIndex = 14;
            this.FptTextBox.TabStop = false;
            this.FptTextBox.Text = "2";
            this.FptTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // FptLabel
            // 
            this.FptLabel.AutoSize = true;
            this.FptLabel.Location = new System.Drawing.Point(49, 152);
            this.FptLabel.Name = "FptLabel";
            this.FptLabel.Size = new System.Drawing.Size(77, 12);
            this.FptLabel.TabIndex = 13;
            this.FptLabel.Text = "FPT Distance:";
            // 
            // EuclCheckBox
            // 
            this.EuclCheckBox.AutoSize = true;
            this.EuclCheckBox.Checked = true;
            this.EuclCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.EuclCheckBox.Location = new System.Drawing.Point(53, 107);
            this.EuclCheckBox.Name = "EuclCheckBox";
            this.EuclCheckBox.Size = new System.Drawing.Size(152, 16);
            this.EuclCheckBox.TabIndex = 12;
            this.EuclCheckBox.TabStop = false;
            this.EuclCheckBox.Text = "Use Euclidean Distances";
            this.EuclCheckBox.UseVisualStyleBackColor = true;
            // 
            // ManhCheckBox
            // 
            this.ManhCheckBox.AutoSize = true;
            this.ManhCheckBox.Checked = true;
            this.ManhCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ManhCheckBox.Location = new System.Drawing.Point(53, 85);
            this.ManhCheckBox.Name = "ManhCheckBox";
            this.ManhCheckBox.Size = new System.Drawing.Size(156, 16);
            this.ManhCheckBox.TabIndex = 11;
            this.ManhCheckBox.TabStop = false;
            this.ManhCheckBox.Text = "Use Manhattan Distances";
            this.ManhCheckBox.UseVisualStyleBackColor = true;
            // 
            // DepthLimitGroupBox
            // 
            this.DepthLimitGroupBox.Controls.Add(this.MaxDepthLabel);
            this.DepthLimitGroupBox.Controls.Add(this.MinDepthLabel);
            this.DepthLimitGroupBox.Controls.Add(this.MaxDepthTextBox);
            this.DepthLimitGroupBox.Controls.Add(this.MinDepthTextBox);
            this.DepthLimitGroupBox.Controls.Add(this.MaxDepthCheckBox);
            this.DepthLimitGroupBox.Controls.Add(this.MinDepthCheckBox);
            this.DepthLimitGroupBox.Location = new System.Drawing.Point(12, 143);
            this.DepthLimitGroupBox.Name = "DepthLimitGroupBox";
            this.DepthLimitGroupBox.Size = new System.Drawing.Size(250, 77);
            this.DepthLimitGroupBox.TabIndex = 10;
            this.DepthLimitGroupBox.TabStop = false;
            this.DepthLimitGroupBox.Text = "Limit extraction based on depth";
            // 
            // MaxDepthLabel
            // 
            this.MaxDepthLabel.AutoSize = true;
            this.MaxDepthLabel.Enabled = false;
            this.MaxDepthLabel.Location = new System.Drawing.Point(168, 48);
            this.MaxDepthLabel.Name = "MaxDepthLabel";
            this.MaxDepthLabel.Size = new System.Drawing.Size(40, 12);
            this.MaxDepthLabel.TabIndex = 15;
            this.MaxDepthLabel.Text = "meters";
            // 
            // MinDepthLabel
            // 
            this.MinDepthLabel.AutoSize = true;
            this.MinDepthLabel.Enabled = false;
            this.MinDepthLabel.Location = new System.Drawing.Point(168, 24);
            this.MinDepthLabel.Name = "MinDepthLabel";
            this.MinDepthLabel.Size = new System.Drawing.Size(40, 12);
            this.MinDepthLabel.TabIndex = 14;
            this.MinDepthLabel.Text = "meters";
            // 
            // MaxDepthTextBox
            // 
            this.MaxDepthTextBox.Enabled = false;
            this.MaxDepthTextBox.Location = new System.Drawing.Point(117, 45);
            this.MaxDepthTextBox.Name = "MaxDepthTextBox";
            this.MaxDepthTextBox.Size = new System.Drawing.Size(45, 19);
            this.MaxDepthTextBox.TabIndex = 13;
            this.MaxDepthTextBox.TabStop = false;
            this.MaxDepthTextBox.Text = "100";
            this.MaxDepthTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // MinDepthTextBox
            // 
            this.MinDepthTextBox.Enabled = false;
            this.MinDepthTextBox.Location = new System.Drawing.Point(117, 21);
            this.MinDepthTextBox.Name = "MinDepthTextBox";
            this.MinDepthTextBox.Size = new System.Drawing.Size(45, 19);
            this.MinDepthTextBox.TabIndex = 12;
            this.MinDepthTextBox.TabStop = false;
            this.MinDepthTextBox.Text = "0";
            this.MinDepthTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // MaxDepthCheckBox
            // 
            this.MaxDepthCheckBox.AutoSize = true;
            this.MaxDepthCheckBox.Location = new System.Drawing.Point(35, 47);
            this.MaxDepthCheckBox.Name = "MaxDepthCheckBox";
            this.MaxDepthCheckBox.Size = new System.Drawing.Size(79, 16);
            this.MaxDepthCheckBox.TabIndex = 11;
            this.MaxDepthCheckBox.TabStop = false;
            this.MaxDepthCheckBox.Text = "Max depth:";
            this.MaxDepthCheckBox.UseVisualStyleBackColor = true;
            this.MaxDepthCheckBox.CheckedChanged += new System.EventHandler(this.MaxDepthCheckBox_CheckedChanged);
            // 
            // MinDepthCheckBox
            // 
            this.MinDepthCheckBox.AutoSize = true;
            this.MinDepthCheckBox.Location = new System.Drawing.Point(35, 23);
            this.MinDepthCheckBox.Name = "MinDepthCheckBox";
            this.MinDepthCheckBox.Size = new System.Drawing.Size(76, 16);
            this.MinDepthCheckBox.TabIndex = 10;
            this.MinDepthCheckBox.TabStop = false;
            this.MinDepthCheckBox.Text = "Min depth:";
            this.MinDepthCheckBox.UseVisualStyleBackColor = true;
            this.MinDepthCheckBox.CheckedChanged += new System.EventHandler(this.MinDepthCheckBox_CheckedChanged);
            // 
            // OnlyLabeledCheckBox
            // 
            this.OnlyLabeledCheckBox.AutoSize = true;
            this.OnlyLabeledCheckBox.Checked = true;
            this.OnlyLabeledCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.OnlyLabeledCheckBox.Location = new System.Drawing.Point(178, 46);
            this.OnlyLabeledCheckBox.Name = "OnlyLabeledCheckBox";
            this.OnlyLabeledCheckBox.Size = new System.Drawing.Size(185, 16);
            this.OnlyLabeledCheckBox.TabIndex = 2;
            this.OnlyLabeledCheckBox.TabStop = false;
            this.OnlyLabeledCheckBox.Text = "Extract Only Labeled Segments";
            this.OnlyLabeledCheckBox.UseVisualStyleBackColor = true;
            this.OnlyLabeledCheckBox.CheckedChanged += new System.EventHandler(this.OnlyLabeledCheckBox_CheckedChanged);
            // 
            // RunExtractionButton
            // 
            this.RunExtractionButton.Location = new System.Drawing.Point(182, 12);
            this.RunExtractionButton.Name = "RunExtractionButton";
            this.RunExtractionButton.Size = new System.Drawing.Size(176, 23);
            this.RunExtractionButton.TabIndex = 1;
            this.RunExtractionButton.TabStop = false;
            this.RunExtractionButton.Text = "Run Feature Extraction";
            this.RunExtractionButton.UseVisualStyleBackColor = true;
            this.RunExtractionButton.Click += new System.EventHandler(this.RunExtractionButton_Click);
            // 
            // GpsGroupBox
            // 
            this.GpsGroupBox.Controls.Add(this.label16);
            this.GpsGroupBox.Controls.Add(this.gpsRateTextBox);
            this.GpsGroupBox.Controls.Add(this.label13);
            this.GpsGroupBox.Controls.Add(this.gpsIntervalLabel);
            this.GpsGroupBox.Controls.Add(this.GPSWindowSizeTextBox);
            this.GpsGroupBox.Controls.Add(this.FptLabel2);
            this.GpsGroupBox.Controls.Add(this.label2);
            this.GpsGroupBox.Controls.Add(this.ManhCheckBox);
            this.GpsGroupBox.Controls.Add(this.FptTextBox);
            this.GpsGroupBox.Controls.Add(this.EuclCheckBox);
            this.GpsGroupBox.Controls.Add(this.FptLabel);
            this.GpsGroupBox.Enabled = false;
            this.GpsGroupBox.Location = new System.Drawing.Point(268, 227);
            this.GpsGroupBox.Name = "GpsGroupBox";
            this.GpsGroupBox.Size = new System.Drawing.Size(266, 178);
            this.GpsGroupBox.TabIndex = 2;
            this.GpsGroupBox.TabStop = false;
            this.GpsGroupBox.Text = "GPS Feature Options";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(49, 27);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(77, 12);
            this.label13.TabIndex = 20;
            this.label13.Text = "Sampling rate:";
            // 
            // gpsIntervalLabel
            // 
            this.gpsIntervalLabel.AutoSize = true;
            this.gpsIntervalLabel.Location = new System.Drawing.Point(180, 55);
            this.gpsIntervalLabel.Name = "gpsIntervalLabel";
            this.gpsIntervalLabel.Size = new System.Drawing.Size(23, 12);
            this.gpsIntervalLabel.TabIndex = 19;
            this.gpsIntervalLabel.Text = "min";
            // 
            // GPSWindowSizeTextBox
            // 
            this.GPSWindowSizeTextBox.Location = new System.Drawing.Point(131, 52);
            this.GPSWindowSizeTextBox.Name = "GPSWindowSizeTextBox";
            this.GPSWindowSizeTextBox.Size = new System.Drawing.Size(43, 19);
            this.GPSWindowSizeTextBox.TabIndex = 18;
            this.GPSWindowSizeTextBox.TabStop = false;
            this.GPSWindowSizeTextBox.Text = "10";
            this.GPSWindowSizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(57, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 12);
            this.label2.TabIndex = 17;
            this.label2.Text = "Window size:";
            // 
            // DepthGroupBox
            // 
            this.DepthGroupBox.Controls.Add(this.depthRateComboBox);
            this.DepthGroupBox.Controls.Add(this.label18);
            this.DepthGroupBox.Controls.Add(this.depthRateTextBox);
            this.DepthGroupBox.Controls.Add(this.label10);
            this.DepthGroupBox.Controls.Add(this.depthIntervalLabel);
            this.DepthGroupBox.Controls.Add(this.label6);
            this.DepthGroupBox.Controls.Add(this.DepthWindowSizeTextBox);
            this.DepthGroupBox.Enabled = false;
            this.DepthGroupBox.Location = new System.Drawing.Point(268, 411);
            this.DepthGroupBox.Name = "DepthGroupBox";
            this.DepthGroupBox.Size = new System.Drawing.Size(264, 72);
            this.DepthGroupBox.TabIndex = 3;
            this.DepthGroupBox.TabStop = false;
            this.DepthGroupBox.Text = "Depth Feature Options";
            this.DepthGroupBox.Visible = false;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(177, 23);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(21, 12);
            this.label18.TabIndex = 23;
            this.label18.Text = "per";
            // 
            // depthRateTextBox
            // 
            this.depthRateTextBox.Location = new System.Drawing.Point(129, 19);
            this.depthRateTextBox.Name = "depthRateTextBox";
            this.depthRateTextBox.Size = new System.Drawing.Size(42, 19);
            this.depthRateTextBox.TabIndex = 22;
            this.depthRateTextBox.TabStop = false;
            this.depthRateTextBox.Text = "1";
            this.depthRateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(44, 23);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(77, 12);
            this.label10.TabIndex = 21;
            this.label10.Text = "Sampling rate:";
            // 
            // depthIntervalLabel
            // 
            this.depthIntervalLabel.AutoSize = true;
            this.depthIntervalLabel.Location = new System.Drawing.Point(177, 45);
            this.depthIntervalLabel.Name = "depthIntervalLabel";
            this.depthIntervalLabel.Size = new System.Drawing.Size(23, 12);
            this.depthIntervalLabel.TabIndex = 20;
            this.depthIntervalLabel.Text = "sec";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(52, 45);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 12);
            this.label6.TabIndex = 18;
            this.label6.Text = "Window size:";
            // 
            // DepthWindowSizeTextBox
            // 
            this.DepthWindowSizeTextBox.Location = new System.Drawing.Point(129, 42);
            this.DepthWindowSizeTextBox.Name = "DepthWindowSizeTextBox";
            this.DepthWindowSizeTextBox.Size = new System.Drawing.Size(43, 19);
            this.DepthWindowSizeTextBox.TabIndex = 19;
            this.DepthWindowSizeTextBox.TabStop = false;
            this.DepthWindowSizeTextBox.Text = "3";
            this.DepthWindowSizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.LabelOverlapTextBox);
            this.groupBox1.Controls.Add(this.LabelOverlapsEndRadioButton);
            this.groupBox1.Controls.Add(this.LabelOverlapsPartialRadioButton);
            this.groupBox1.Controls.Add(this.LabelFullyCoversRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(268, 143);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 77);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Assign label to data window when...";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(185, 58);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 12);
            this.label7.TabIndex = 7;
            this.label7.Text = "% overlap";
            // 
            // LabelOverlapTextBox
            // 
            this.LabelOverlapTextBox.Location = new System.Drawing.Point(157, 55);
            this.LabelOverlapTextBox.Name = "LabelOverlapTextBox";
            this.LabelOverlapTextBox.Size = new System.Drawing.Size(26, 19);
            this.LabelOverlapTextBox.TabIndex = 6;
            this.LabelOverlapTextBox.TabStop = false;
            this.LabelOverlapTextBox.Text = "50";
            // 
            // LabelOverlapsEndRadioButton
            // 
            this.LabelOverlapsEndRadioButton.AutoSize = true;
            this.LabelOverlapsEndRadioButton.Location = new System.Drawing.Point(46, 37);
            this.LabelOverlapsEndRadioButton.Name = "LabelOverlapsEndRadioButton";
            this.LabelOverlapsEndRadioButton.Size = new System.Drawing.Size(171, 16);
            this.LabelOverlapsEndRadioButton.TabIndex = 5;
            this.LabelOverlapsEndRadioButton.Text = "label overlaps end of window";
            this.LabelOverlapsEndRadioButton.UseVisualStyleBackColor = true;
            // 
            // LabelOverlapsPartialRadioButton
            // 
            this.LabelOverlapsPartialRadioButton.AutoSize = true;
            this.LabelOverlapsPartialRadioButton.Location = new System.Drawing.Point(46, 56);
            this.LabelOverlapsPartialRadioButton.Name = "LabelOverlapsPartialRadioButton";
            this.LabelOverlapsPartialRadioButton.Size = new System.Drawing.Size(112, 16);
            this.LabelOverlapsPartialRadioButton.TabIndex = 4;
            this.LabelOverlapsPartialRadioButton.Text = "label has at least";
            this.LabelOverlapsPartialRadioButton.UseVisualStyleBackColor = true;
            // 
            // LabelFullyCoversRadioButton
            // 
            this.LabelFullyCoversRadioButton.AutoSize = true;
            this.LabelFullyCoversRadioButton.Checked = true;
            this.LabelFullyCoversRadioButton.Location = new System.Drawing.Point(46, 18);
            this.LabelFullyCoversRadioButton.Name = "LabelFullyCoversRadioButton";
            this.LabelFullyCoversRadioButton.Size = new System.Drawing.Size(152, 16);
            this.LabelFullyCoversRadioButton.TabIndex = 3;
            this.LabelFullyCoversRadioButton.TabStop = true;
            this.LabelFullyCoversRadioButton.Text = "label fully covers window";
            this.LabelFullyCoversRadioButton.UseVisualStyleBackColor = true;
            // 
            // ExtractACCRadioButton
            // 
            this.ExtractACCRadioButton.AutoSize = true;
            this.ExtractACCRadioButton.Checked = true;
            this.ExtractACCRadioButton.Location = new System.Drawing.Point(71, 21);
            this.ExtractACCRadioButton.Name = "ExtractACCRadioButton";
            this.ExtractACCRadioButton.Size = new System.Drawing.Size(137, 16);
            this.ExtractACCRadioButton.TabIndex = 0;
            this.ExtractACCRadioButton.TabStop = true;
            this.ExtractACCRadioButton.Text = "Extract ACC Features";
            this.ExtractACCRadioButton.UseVisualStyleBackColor = true;
            this.ExtractACCRadioButton.CheckedChanged += new System.EventHandler(this.ExtractACCRadioButton_CheckedChanged);
            // 
            // ExtractDepthRadioButton
            // 
            this.ExtractDepthRadioButton.AutoSize = true;
            this.ExtractDepthRadioButton.Enabled = false;
            this.ExtractDepthRadioButton.Location = new System.Drawing.Point(302, 43);
            this.ExtractDepthRadioButton.Name = "ExtractDepthRadioButton";
            this.ExtractDepthRadioButton.Size = new System.Drawing.Size(139, 16);
            this.ExtractDepthRadioButton.TabIndex = 3;
            this.ExtractDepthRadioButton.Text = "Extact Depth Features";
            this.ExtractDepthRadioButton.UseVisualStyleBackColor = true;
            this.ExtractDepthRadioButton.Visible = false;
            this.ExtractDepthRadioButton.CheckedChanged += new System.EventHandler(this.ExtractDepthRadioButton_CheckedChanged);
            // 
            // ExtractGPSRadioButton
            // 
            this.ExtractGPSRadioButton.AutoSize = true;
            this.ExtractGPSRadioButton.Location = new System.Drawing.Point(302, 21);
            this.ExtractGPSRadioButton.Name = "ExtractGPSRadioButton";
            this.ExtractGPSRadioButton.Size = new System.Drawing.Size(135, 16);
            this.ExtractGPSRadioButton.TabIndex = 1;
            this.ExtractGPSRadioButton.Text = "Extract GPS Features";
            this.ExtractGPSRadioButton.UseVisualStyleBackColor = true;
            this.ExtractGPSRadioButton.CheckedChanged += new System.EventHandler(this.ExtractGPSRadioButton_CheckedChanged);
            // 
            // IllumGroupBox
            // 
            this.IllumGroupBox.Controls.Add(this.illumRateComboBox);
            this.IllumGroupBox.Controls.Add(this.label14);
            this.IllumGroupBox.Controls.Add(this.illumRateTextBox);
            this.IllumGroupBox.Controls.Add(this.label11);
            this.IllumGroupBox.Controls.Add(this.illumIntervalLabel);
            this.IllumGroupBox.Controls.Add(this.IllumWindowSizeTextBox);
            this.IllumGroupBox.Controls.Add(this.label8);
            this.IllumGroupBox.Enabled = false;
            this.IllumGroupBox.Location = new System.Drawing.Point(12, 411);
            this.IllumGroupBox.Name = "IllumGroupBox";
            this.IllumGroupBox.Size = new System.Drawing.Size(250, 72);
            this.IllumGroupBox.TabIndex = 16;
            this.IllumGroupBox.TabStop = false;
            this.IllumGroupBox.Text = "Illumination Feature Options";
            this.IllumGroupBox.Visible = false;
            // 
            // illumRateTextBox
            // 
            this.illumRateTextBox.Location = new System.Drawing.Point(114, 18);
            this.illumRateTextBox.Name = "illumRateTextBox";
            this.illumRateTextBox.Size = new System.Drawing.Size(43, 19);
            this.illumRateTextBox.TabIndex = 4;
            this.illumRateTextBox.TabStop = false;
            this.illumRateTextBox.Text = "1";
            this.illumRateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(31, 23);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(77, 12);
            this.label11.TabIndex = 3;
            this.label11.Text = "Sampling rate:";
            // 
            // illumIntervalLabel
            // 
            this.illumIntervalLabel.AutoSize = true;
            this.illumIntervalLabel.Location = new System.Drawing.Point(163, 45);
            this.illumIntervalLabel.Name = "illumIntervalLabel";
            this.illumIntervalLabel.Size = new System.Drawing.Size(23, 12);
            this.illumIntervalLabel.TabIndex = 2;
            this.illumIntervalLabel.Text = "sec";
            // 
            // IllumWindowSizeTextBox
            // 
            this.IllumWindowSizeTextBox.Location = new System.Drawing.Point(114, 42);
            this.IllumWindowSizeTextBox.Name = "IllumWindowSizeTextBox";
            this.IllumWindowSizeTextBox.Size = new System.Drawing.Size(43, 19);
            this.IllumWindowSizeTextBox.TabIndex = 1;
            this.IllumWindowSizeTextBox.TabStop = false;
            this.IllumWindowSizeTextBox.Text = "10";
            this.IllumWindowSizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(39, 45);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(69, 12);
            this.label8.TabIndex = 0;
            this.label8.Text = "Window size:";
            // 
            // ExtractIllumRadioButton
            // 
            this.ExtractIllumRadioButton.AutoSize = true;
            this.ExtractIllumRadioButton.Enabled = false;
            this.ExtractIllumRadioButton.Location = new System.Drawing.Point(71, 43);
            this.ExtractIllumRadioButton.Name = "ExtractIllumRadioButton";
            this.ExtractIllumRadioButton.Size = new System.Drawing.Size(171, 16);
            this.ExtractIllumRadioButton.TabIndex = 2;
            this.ExtractIllumRadioButton.Text = "Extract Illumination Features";
            this.ExtractIllumRadioButton.UseVisualStyleBackColor = true;
            this.ExtractIllumRadioButton.Visible = false;
            this.ExtractIllumRadioButton.CheckedChanged += new System.EventHandler(this.ExtractIllumRadioButton_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ExtractACCRadioButton);
            this.groupBox2.Controls.Add(this.ExtractIllumRadioButton);
            this.groupBox2.Controls.Add(this.ExtractGPSRadioButton);
            this.groupBox2.Controls.Add(this.ExtractDepthRadioButton);
            this.groupBox2.Location = new System.Drawing.Point(12, 63);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(520, 65);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Select Feature Type:";
            // 
            // TestButton
            // 
            this.TestButton.Location = new System.Drawing.Point(459, 12);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new System.Drawing.Size(75, 23);
            this.TestButton.TabIndex = 19;
            this.TestButton.Text = "Test";
            this.TestButton.UseVisualStyleBackColor = true;
            this.TestButton.Visible = false;
            this.TestButton.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(162, 21);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(21, 12);
            this.label14.TabIndex = 5;
            this.label14.Text = "per";
            // 
            // illumRateComboBox
            // 
            this.illumRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.illumRateComboBox.FormattingEnabled = true;
            this.illumRateComboBox.Items.AddRange(new object[] {
            "sec",
            "min"});
            this.illumRateComboBox.Location = new System.Drawing.Point(188, 18);
            this.illumRateComboBox.Name = "illumRateComboBox";
            this.illumRateComboBox.Size = new System.Drawing.Size(50, 20);
            this.illumRateComboBox.TabIndex = 6;
            this.illumRateComboBox.SelectedIndexChanged += new System.EventHandler(this.illumRateComboBox_SelectedIndexChanged);
            // 
            // gpsRateTextBox
            // 
            this.gpsRateTextBox.Enabled = false;
            this.gpsRateTextBox.Location = new System.Drawing.Point(131, 24);
            this.gpsRateTextBox.Name = "gpsRateTextBox";
            this.gpsRateTextBox.Size = new System.Drawing.Size(43, 19);
            this.gpsRateTextBox.TabIndex = 22;
            this.gpsRateTextBox.Text = "1";
            this.gpsRateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(179, 27);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(43, 12);
            this.label16.TabIndex = 23;
            this.label16.Text = "per min";
            // 
            // depthRateComboBox
            // 
            this.depthRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.depthRateComboBox.FormattingEnabled = true;
            this.depthRateComboBox.Items.AddRange(new object[] {
            "sec",
            "min"});
            this.depthRateComboBox.Location = new System.Drawing.Point(206, 18);
            this.depthRateComboBox.Name = "depthRateComboBox";
            this.depthRateComboBox.Size = new System.Drawing.Size(54, 20);
            this.depthRateComboBox.TabIndex = 24;
            this.depthRateComboBox.SelectedIndexChanged += new System.EventHandler(this.depthRateComboBox_SelectedIndexChanged);
            // 
            // FormExtraction
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(546, 509);
            this.Controls.Add(this.TestButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.IllumGroupBox);
            this.Controls.Add(this.GpsGroupBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.DepthGroupBox);
            this.Controls.Add(this.OnlyLabeledCheckBox);
            this.Controls.Add(this.DepthLimitGroupBox);
            this.Controls.Add(this.RunExtractionButton);
            this.Controls.Add(this.AccGroupBox);
            this.Name = "FormExtraction";
            this.Text = "FormExtraction";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormExtraction_FormClosing);
            this.AccGroupBox.ResumeLayout(false);
            this.AccGroupBox.PerformLayout();
            this.DepthLimitGroupBox.ResumeLayout(false);
            this.DepthLimitGroupBox.PerformLayout();
            this.GpsGroupBox.ResumeLayout(false);
            this.GpsGroupBox.PerformLayout();
            this.DepthGroupBox.ResumeLayout(false);
            this.DepthGroupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.IllumGroupBox.ResumeLayout(false);
            this.IllumGroupBox.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox AccGroupBox;
        private System.Windows.Forms.Button RunExtractionButton;
        private System.Windows.Forms.CheckBox OnlyLabeledCheckBox;
        private System.Windows.Forms.TextBox AccWindowSizeTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox Sim8BitCheckBox;
        private System.Windows.Forms.CheckBox AddVarCheckBox;
        private System.Windows.Forms.GroupBox DepthLimitGroupBox;
        private System.Windows.Forms.CheckBox MinDepthCheckBox;
        private System.Windows.Forms.Label MaxDepthLabel;
        private System.Windows.Forms.Label MinDepthLabel;
        private System.Windows.Forms.TextBox MaxDepthTextBox;
        private System.Windows.Forms.TextBox MinDepthTextBox;
        private System.Windows.Forms.CheckBox MaxDepthCheckBox;
        private System.Windows.Forms.Label FptLabel2;
        private System.Windows.Forms.TextBox FptTextBox;
        private System.Windows.Forms.Label FptLabel;
        private System.Windows.Forms.CheckBox EuclCheckBox;
        private System.Windows.Forms.CheckBox ManhCheckBox;
        private System.Windows.Forms.CheckBox CalibrateCheckBox;
        private System.Windows.Forms.Label accIntervalLabel;
        private System.Windows.Forms.GroupBox GpsGroupBox;
        private System.Windows.Forms.Label gpsIntervalLabel;
        private System.Windows.Forms.TextBox GPSWindowSizeTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox DepthGroupBox;
        private System.Windows.Forms.Label depthIntervalLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox DepthWindowSizeTextBox;
        private System.Windows.Forms.CheckBox AddRotCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton LabelOverlapsEndRadioButton;
        private System.Windows.Forms.RadioButton LabelOverlapsPartialRadioButton;
        private System.Windows.Forms.RadioButton LabelFullyCoversRadioButton;
        private System.Windows.Forms.RadioButton ExtractACCRadioButton;
        private System.Windows.Forms.RadioButton ExtractDepthRadioButton;
        private System.Windows.Forms.RadioButton ExtractGPSRadioButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox LabelOverlapTextBox;
        private System.Windows.Forms.GroupBox IllumGroupBox;
        private System.Windows.Forms.Label illumIntervalLabel;
        private System.Windows.Forms.TextBox IllumWindowSizeTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton ExtractIllumRadioButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button TestButton;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox accRateTextBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox depthRateTextBox;
        private System.Windows.Forms.TextBox illumRateTextBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox gpsRateTextBox;
        private System.Windows.Forms.ComboBox illumRateComboBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox depthRateComboBox;
    }
}
