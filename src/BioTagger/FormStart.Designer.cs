namespace BioTagger
{
    partial class FormStart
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
            // components is never assigned in InitializeComponent, so this branch only runs if
            // something else fills it in.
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
            this.DatasetButton = new System.Windows.Forms.Button();
            this.ExtractFeaturesButton = new System.Windows.Forms.Button();
            this.LabelingButton = new System.Windows.Forms.Button();
            this.ClassificationButton = new System.Windows.Forms.Button();
            this.VisualizationButton = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectDataDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DatasetButton
            // 
            this.DatasetButton.Location = new System.Drawing.Point(12, 50);
            this.DatasetButton.Name = "DatasetButton";
            this.DatasetButton.Size = new System.Drawing.Size(341, 51);
            this.DatasetButton.TabIndex = 0;
            this.DatasetButton.Text = "Dataset - Load/Import/Export";
            this.DatasetButton.UseVisualStyleBackColor = true;
            this.DatasetButton.Click += new System.EventHandler(this.DatasetButton_Click);
            // 
            // ExtractFeaturesButton
            // 
            this.ExtractFeaturesButton.Enabled = false;
            this.ExtractFeaturesButton.Location = new System.Drawing.Point(12, 164);
            this.ExtractFeaturesButton.Name = "ExtractFeaturesButton";
            this.ExtractFeaturesButton.Size = new System.Drawing.Size(341, 51);
            this.ExtractFeaturesButton.TabIndex = 2;
            this.ExtractFeaturesButton.Text = "Feature Extraction Tool";
            this.ExtractFeaturesButton.UseVisualStyleBackColor = true;
            this.ExtractFeaturesButton.Click += new System.EventHandler(this.ExtractFeaturesButton_Click);
            // 
            // LabelingButton
            // 
            this.LabelingButton.Enabled = false;
            this.LabelingButton.Location = new System.Drawing.Point(12, 107);
            this.LabelingButton.Name = "LabelingButton";
            this.LabelingButton.Size = new System.Drawing.Size(341, 51);
            this.LabelingButton.TabIndex = 1;
            this.LabelingButton.Text = "Labeling Tool";
            this.LabelingButton.UseVisualStyleBackColor = true;
            this.LabelingButton.Click += new System.EventHandler(this.LabelingButton_Click);
            // 
            // ClassificationButton
            // 
            this.ClassificationButton.Enabled = false;
            this.ClassificationButton.Location = new System.Drawing.Point(12, 221);
            this.ClassificationButton.Name = "ClassificationButton";
            this.ClassificationButton.Size = new System.Drawing.Size(341, 51);
            this.ClassificationButton.TabIndex = 3;
            this.ClassificationButton.Text = "Classification Tool";
            this.ClassificationButton.UseVisualStyleBackColor = true;
            this.ClassificationButton.Visible = false;
            this.ClassificationButton.Click += new System.EventHandler(this.ClassificationButton_Click);
            // 
            // VisualizationButton
            // 
            this.VisualizationButton.Enabled = false;
            this.VisualizationButton.Location = new System.Drawing.Point(12, 278);
            this.VisualizationButton.Name = "VisualizationButton";
            this.VisualizationButton.Size = new System.Drawing.Size(341, 51);
            this.VisualizationButton.TabIndex = 4;
            this.VisualizationButton.Text = "Visualize on Map";
            this.VisualizationButton.UseVisualStyleBackColor = true;
            this.VisualizationButton.Visible = false;
            this.VisualizationButton.Click += new System.EventHandler(this.VisualizationButton_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(366, 24);
            this.menuStrip1.TabIndex = 5;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectDataDirectoryToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.fileToolStripMenuItem.Text = "Options";
            // 
            // selectDataDirectoryToolStripMenuItem
            // 
            this.selectDataDirectoryToolStripMenuItem.Name = "selectDataDirectoryToolStripMenuItem";
            this.selectDataDirectoryToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.selectDataDirectoryToolStripMenuItem.Text = "Select data directory";
            this.selectDataDirectoryToolStripMenuItem.Click += new System.EventHandler(this.selectDataDirectoryToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // FormStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(366, 345);
            this.Controls.Add(this.VisualizationButton);
            this.Controls.Add(this.ClassificationButton);
            this.Controls.Add(this.LabelingButton);
            this.Controls.Add(this.ExtractFeaturesButton);
            this.Controls.Add(this.DatasetButton);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormStart";
            this.Text = "BioTagger - No dataset Loaded";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormStart_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button DatasetButton;
        private System.Windows.Forms.Button ExtractFeaturesButton;
        private System.Windows.Forms.Button LabelingButton;
        private System.Windows.Forms.Button ClassificationButton;
        private System.Windows.Forms.Button VisualizationButton;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectDataDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    }
}
