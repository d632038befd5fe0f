namespace BioTagger
{
    partial class FormLabelStatistics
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
            this.ListBoxLabelStatistics = new System.Windows.Forms.ListBox();
            this.ListBoxLabelList = new System.Windows.Forms.ListBox();
            this.animalIdCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListBoxLabelStatistics
            // 
            this.ListBoxLabelStatistics.Font = new System.Drawing.Font("MS Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ListBoxLabelStatistics.FormattingEnabled = true;
            this.ListBoxLabelStatistics.ItemHeight = 12;
            this.ListBoxLabelStatistics.Location = new System.Drawing.Point(12, 12);
            this.ListBoxLabelStatistics.Name = "ListBoxLabelStatistics";
            this.ListBoxLabelStatistics.Size = new System.Drawing.Size(439, 232);
            this.ListBoxLabelStatistics.TabIndex = 0;
            this.ListBoxLabelStatistics.SelectedIndexChanged += new System.EventHandler(this.ListBoxLabelStatistics_SelectedIndexChanged);
            // 
            // ListBoxLabelList
            // 
            this.ListBoxLabelList.Font = new System.Drawing.Font("MS Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ListBoxLabelList.FormattingEnabled = true;
            this.ListBoxLabelList.ItemHeight = 12;
            this.ListBoxLabelList.Location = new System.Drawing.Point(457, 12);
            this.ListBoxLabelList.Name = "ListBoxLabelList";
            this.ListBoxLabelList.Size = new System.Drawing.Size(274, 232);
            this.ListBoxLabelList.TabIndex = 1;
            this.ListBoxLabelList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListBoxLabelList_MouseDoubleClick);
            // 
            // animalIdCheckBox
            // 
            this.animalIdCheckBox.AutoSize = true;
            this.animalIdCheckBox.Location = new System.Drawing.Point(6, 18);
            this.animalIdCheckBox.Name = "animalIdCheckBox";
            this.animalIdCheckBox.Size = new System.Drawing.Size(124, 16);
            this.animalIdCheckBox.TabIndex = 2;
            this.animalIdCheckBox.Text = "Group by Animal ID";
            this.animalIdCheckBox.UseVisualStyleBackColor = true;
            this.animalIdCheckBox.CheckedChanged += new System.EventHandler(this.animalIdCheckBox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelTypeCheckBox);
            this.groupBox1.Controls.Add(this.animalIdCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(94, 250);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(274, 44);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "List Animal IDs";
            // 
            // labelTypeCheckBox
            // 
            this.labelTypeCheckBox.AutoSize = true;
            this.labelTypeCheckBox.Location = new System.Drawing.Point(136, 18);
            this.labelTypeCheckBox.Name = "labelTypeCheckBox";
            this.labelTypeCheckBox.Size = new System.Drawing.Size(130, 16);
            this.labelTypeCheckBox.TabIndex = 3;
            this.labelTypeCheckBox.Text = "Group by Label Type";
            this.labelTypeCheckBox.UseVisualStyleBackColor = true;
            this.labelTypeCheckBox.CheckedChanged += new System.EventHandler(this.labelTypeCheckBox_CheckedChanged);
            // 
            // FormLabelStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(743, 306);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ListBoxLabelList);
            this.Controls.Add(this.ListBoxLabelStatistics);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormLabelStatistics";
            this.Text = "Statistics";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox ListBoxLabelStatistics;
        private System.Windows.Forms.ListBox ListBoxLabelList;
        private System.Windows.Forms.CheckBox animalIdCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox labelTypeCheckBox;
    }
}
