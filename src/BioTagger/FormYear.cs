/*
 * Lets the user pick a year from 1970 to 2100 for data files whose rows carry no year. The spinner
 * starts at the current year, and the caller reads Year after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Asks for the year of data files whose rows carry no year.
    /// </summary>
    public class FormYear : Form
    {
        private NumericUpDown YearUpDown;
        private Button OkButton;
        private Button CancelYearButton;

        /// <summary>
        /// The spinner's decimal value is cast straight to int. Its Minimum and Maximum keep the
        /// result between 1970 and 2100.
        /// </summary>
        public int Year { get { return (int)this.YearUpDown.Value; } }

        public FormYear()
        {
            this.YearUpDown = new NumericUpDown { Location = new Point(12, 12), Size = new Size(120, 20), Minimum = 1970, Maximum = 2100, Value = DateTime.Now.Year };
            this.OkButton = new Button { Location = new Point(12, 44), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.CancelYearButton = new Button { Location = new Point(93, 44), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { this.YearUpDown, this.OkButton, this.CancelYearButton });
            // Enter and Escape click OK or Cancel, whose DialogResult ends the dialog with that
            // result.
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelYearButton;
            this.ClientSize = new Size(184, 79);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FormYear";
            this.Text = "Year of the data";
        }
    }
}
