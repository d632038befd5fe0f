/*
 * Shows a dialog whose property grid edits a duplicate of a CalibrationData object, built by
 * reflection over its public properties. OK and Cancel close the dialog with their dialog results,
 * and the duplicate stays in updatedCal for the caller to read.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Edits a copy of the 18 calibration values; the caller reads updatedCal after OK.
    /// </summary>
    public class FormCalibration : Form
    {
        /// <summary>
        /// The grid writes each edit straight into this object while the user types, so it changes
        /// before OK is pressed, and the caller must check the dialog result before using it.
        /// </summary>
        public CalibrationData updatedCal;
        private PropertyGrid CalibrationGrid;
        private Button OkButton;
        private Button CancelCalibrationButton;

        public FormCalibration(CalibrationData cal)
        {
            // The grid is bound to the duplicate and never to cal, because it writes into whatever
            // object it is given.
            this.updatedCal = CopyCalibration(cal);
            this.CalibrationGrid = new PropertyGrid { Location = new Point(12, 12), Size = new Size(360, 420), SelectedObject = this.updatedCal, ToolbarVisible = false };
            this.OkButton = new Button { Location = new Point(216, 440), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.CancelCalibrationButton = new Button { Location = new Point(297, 440), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { this.CalibrationGrid, this.OkButton, this.CancelCalibrationButton });
            // With these set, Enter and Esc close the dialog through the buttons' own DialogResult
            // values.
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelCalibrationButton;
            this.ClientSize = new Size(384, 475);
            this.Name = "FormCalibration";
            this.Text = "Calibration values";
        }

        /// <summary>
        /// Copies every value, so a cancelled edit leaves the caller's object as it was.
        /// </summary>
        public static CalibrationData CopyCalibration(CalibrationData cal)
        {
            CalibrationData copy = new CalibrationData();
            // Each public property is read from cal and written to the new object, so a property
            // added to CalibrationData is copied without any change here.
            foreach (var property in typeof(CalibrationData).GetProperties())
            {
                property.SetValue(copy, property.GetValue(cal));
            }
            return copy;
        }
    }
}
