namespace BioTagger
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolPanel = new System.Windows.Forms.Panel();
            this.ActivityLabel = new System.Windows.Forms.Label();
            this.ActivityComboBox = new System.Windows.Forms.ComboBox();
            this.AnimalLabel = new System.Windows.Forms.Label();
            this.AnimalComboBox = new System.Windows.Forms.ComboBox();
            this.CalendarButton = new System.Windows.Forms.Button();
            this.StatisticsButton = new System.Windows.Forms.Button();
            this.CaptureLabel = new System.Windows.Forms.Label();
            this.StripPanel = new System.Windows.Forms.Panel();
            this.StripTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.CameraPictureBox = new System.Windows.Forms.PictureBox();
            this.StripToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ToolPanel.SuspendLayout();
            this.StripPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CameraPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ToolPanel
            // 
            this.ToolPanel.Controls.Add(this.ActivityLabel);
            this.ToolPanel.Controls.Add(this.ActivityComboBox);
            this.ToolPanel.Controls.Add(this.AnimalLabel);
            this.ToolPanel.Controls.Add(this.AnimalComboBox);
            this.ToolPanel.Controls.Add(this.CalendarButton);
            this.ToolPanel.Controls.Add(this.StatisticsButton);
            this.ToolPanel.Controls.Add(this.CaptureLabel);
            this.ToolPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ToolPanel.Name = "ToolPanel";
            this.ToolPanel.Size = new System.Drawing.Size(1104, 34);
            // 
            // ActivityLabel
            // 
            this.ActivityLabel.Location = new System.Drawing.Point(8, 9);
            this.ActivityLabel.Name = "ActivityLabel";
            this.ActivityLabel.Size = new System.Drawing.Size(52, 18);
            this.ActivityLabel.Text = "Activity:";
            // 
            // ActivityComboBox
            // 
            this.ActivityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ActivityComboBox.Location = new System.Drawing.Point(62, 6);
            this.ActivityComboBox.Name = "ActivityComboBox";
            this.ActivityComboBox.Size = new System.Drawing.Size(150, 20);
            // 
            // AnimalLabel
            // 
            this.AnimalLabel.Location = new System.Drawing.Point(222, 9);
            this.AnimalLabel.Name = "AnimalLabel";
            this.AnimalLabel.Size = new System.Drawing.Size(48, 18);
            this.AnimalLabel.Text = "Animal:";
            // 
            // AnimalComboBox
            // 
            this.AnimalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AnimalComboBox.Location = new System.Drawing.Point(272, 6);
            this.AnimalComboBox.Name = "AnimalComboBox";
            this.AnimalComboBox.Size = new System.Drawing.Size(120, 20);
            this.AnimalComboBox.SelectedIndexChanged += new System.EventHandler(this.AnimalComboBox_SelectedIndexChanged);
            // 
            // CalendarButton
            // 
            this.CalendarButton.Location = new System.Drawing.Point(402, 4);
            this.CalendarButton.Name = "CalendarButton";
            this.CalendarButton.Size = new System.Drawing.Size(100, 24);
            this.CalendarButton.Text = "Capture Time";
            this.CalendarButton.Click += new System.EventHandler(this.CalendarButton_Click);
            // 
            // StatisticsButton
            // 
            this.StatisticsButton.Location = new System.Drawing.Point(508, 4);
            this.StatisticsButton.Name = "StatisticsButton";
            this.StatisticsButton.Size = new System.Drawing.Size(100, 24);
            this.StatisticsButton.Text = "Label Statistics";
            this.StatisticsButton.Click += new System.EventHandler(this.StatisticsButton_Click);
            // 
            // CaptureLabel
            // 
            this.CaptureLabel.Location = new System.Drawing.Point(618, 9);
            this.CaptureLabel.Name = "CaptureLabel";
            this.CaptureLabel.Size = new System.Drawing.Size(300, 18);
            // 
            // StripPanel
            // 
            this.StripPanel.AutoScroll = true;
            this.StripPanel.Controls.Add(this.StripTableLayoutPanel);
            this.StripPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StripPanel.Name = "StripPanel";
            // 
            // StripTableLayoutPanel
            // 
            this.StripTableLayoutPanel.ColumnCount = 1;
            this.StripTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.StripTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.StripTableLayoutPanel.Name = "StripTableLayoutPanel";
            this.StripTableLayoutPanel.Size = new System.Drawing.Size(770, 0);
            // 
            // CameraPictureBox
            // 
            this.CameraPictureBox.BackColor = System.Drawing.Color.Black;
            this.CameraPictureBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.CameraPictureBox.Name = "CameraPictureBox";
            this.CameraPictureBox.Size = new System.Drawing.Size(320, 566);
            this.CameraPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.CameraPictureBox.WaitOnLoad = true;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1104, 600);
            this.Controls.Add(this.StripPanel);
            this.Controls.Add(this.CameraPictureBox);
            this.Controls.Add(this.ToolPanel);
            this.Name = "FormMain";
            this.Text = "Labeling Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ToolPanel.ResumeLayout(false);
            this.StripPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CameraPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel ToolPanel;
        private System.Windows.Forms.Label ActivityLabel;
        private System.Windows.Forms.ComboBox ActivityComboBox;
        private System.Windows.Forms.Label AnimalLabel;
        private System.Windows.Forms.ComboBox AnimalComboBox;
        private System.Windows.Forms.Button CalendarButton;
        private System.Windows.Forms.Button StatisticsButton;
        private System.Windows.Forms.Label CaptureLabel;
        private System.Windows.Forms.Panel StripPanel;
        private System.Windows.Forms.TableLayoutPanel StripTableLayoutPanel;
        private System.Windows.Forms.PictureBox CameraPictureBox;
        private System.Windows.Forms.ToolTip StripToolTip;
    }
}
