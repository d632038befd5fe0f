using System;
using System.Drawing;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Modal progress window shown while a worker thread runs. The worker updates progressBar1
    /// (0-100) and progressLabel, reads abort_transaction, and closes this form itself.
    /// </summary>
    public class FormProgressBar : Form
    {
        public ProgressBar progressBar1;
        public Label progressLabel;
        public bool abort_transaction;
        private Button CancelProgressButton;

        public FormProgressBar(string caption, bool cancellable)
        {
            InitializeComponent();
            this.Text = caption;
            this.CancelProgressButton.Visible = cancellable;
            // The handle is created now, so a worker that finishes before ShowDialog can still
            // post its Close.
            this.CreateHandle();
        }

        private void InitializeComponent()
        {
            this.progressBar1 = new ProgressBar();
            this.progressLabel = new Label();
            this.CancelProgressButton = new Button();
            this.SuspendLayout();
            this.progressBar1.Location = new Point(12, 12);
            this.progressBar1.Size = new Size(360, 23);
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = 100;
            this.progressLabel.Location = new Point(170, 42);
            this.progressLabel.Size = new Size(80, 18);
            this.progressLabel.Text = "0 %";
            this.CancelProgressButton.Location = new Point(297, 62);
            this.CancelProgressButton.Size = new Size(75, 23);
            this.CancelProgressButton.Text = "Cancel";
            this.CancelProgressButton.Click += new EventHandler(this.CancelProgressButton_Click);
            this.ClientSize = new Size(384, 95);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.CancelProgressButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.Name = "FormProgressBar";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Ends the window the worker's way. Under Mono, Form.Close is ignored while another modal
        /// window (the dataset window) has the focus, so a shown dialog is ended by its result.
        /// </summary>
        public new void Close()
        {
            if (this.Modal)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// Shows a worker's question or message on this form's thread and returns the answer:
        /// under Mono, windows drawn from two threads at once crash the program.
        /// </summary>
        public DialogResult Ask(Func<DialogResult> dialog)
        {
            return (DialogResult)this.Invoke(dialog);
        }

        private void CancelProgressButton_Click(object sender, EventArgs e)
        {
            this.abort_transaction = true;
            this.CancelProgressButton.Enabled = false;
        }
    }
}
