/*
 * A dialog in which the user picks one logger from a drop-down list, then edits that logger's tag,
 * acc resolution and calibration. Picking an entry fills the controls from the dictionaries and
 * binds a fresh copy of the calibration to the grid. Pressing OK copies the chosen id, tag and
 * resolution into the public fields. The calibration edits are already held in updatedCal by then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Picks one logger and edits its tag, acc resolution and calibration values. All
    /// dictionaries are keyed by logger_id; the caller reads the public fields after OK.
    /// </summary>
    public class FormLoggerInfo : Form
    {
        /// <summary>
        /// This stays -1 when OK is pressed without an entry chosen, so a caller can test it to
        /// tell that case apart.
        /// </summary>
        public int selectedLoggerId = -1;
        public string newLoggerTag;
        public int newAccResolution;
        /// <summary>
        /// This is null until an entry is chosen. It is replaced by a new copy on every change of
        /// choice, so grid edits made to a logger the user then leaves are dropped.
        /// </summary>
        public CalibrationData updatedCal;

        private readonly Dictionary<int, CalibrationData> loggerCalibrations;
        private readonly Dictionary<int, string> loggerTags;
        private readonly Dictionary<int, int> loggerResolutions;
        /// <summary>
        /// Each logger's strings are joined with " - " into the times label.
        /// </summary>
        private readonly Dictionary<int, List<string>> loggerTimes;
        /// <summary>
        /// Combo box item i stands for loggerIds[i]. The list comes from the keys of animalTags, so
        /// only loggers that have an animal tag can be chosen.
        /// </summary>
        private readonly List<int> loggerIds;

        private ComboBox LoggerComboBox;
        private Label TimesLabel;
        private TextBox LoggerTagTextBox;
        private NumericUpDown ResolutionUpDown;
        private PropertyGrid CalibrationGrid;
        private Button OkButton;
        private Button CancelLoggerButton;

        public FormLoggerInfo(Dictionary<int, CalibrationData> loggerCalibrations, Dictionary<int, string> animalTags, Dictionary<int, string> loggerTags, Dictionary<int, int> loggerResolutions, Dictionary<int, List<string>> loggerTimes)
        {
            this.loggerCalibrations = loggerCalibrations;
            this.loggerTags = loggerTags;
            this.loggerResolutions = loggerResolutions;
            this.loggerTimes = loggerTimes;
            // The keys are taken into a list once and the items are added in that same order,
            // which keeps the index-to-id mapping stable.
            this.loggerIds = animalTags.Keys.ToList();

            this.LoggerComboBox = new ComboBox { Location = new Point(12, 12), Size = new Size(360, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (int id in this.loggerIds)
            {
                // For example, animal "A3", logger tag "L01" and id 7 give "A3 - L01 (7)". A
                // logger with no tag gives "A3 -  (7)".
                this.LoggerComboBox.Items.Add(animalTags[id] + " - " + (loggerTags.ContainsKey(id) ? loggerTags[id] : "") + " (" + id + ")");
            }
            this.TimesLabel = new Label { Location = new Point(12, 40), Size = new Size(360, 18) };
            this.LoggerTagTextBox = new TextBox { Location = new Point(12, 62), Size = new Size(200, 20) };
            // The minimum is left at its default of 0, so the accepted resolutions run from 0 to
            // 64.
            this.ResolutionUpDown = new NumericUpDown { Location = new Point(222, 62), Size = new Size(150, 20), Maximum = 64 };
            this.CalibrationGrid = new PropertyGrid { Location = new Point(12, 90), Size = new Size(360, 340), ToolbarVisible = false };
            this.OkButton = new Button { Location = new Point(216, 440), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.CancelLoggerButton = new Button { Location = new Point(297, 440), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.LoggerComboBox.SelectedIndexChanged += new EventHandler(this.LoggerComboBox_SelectedIndexChanged);
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.Controls.AddRange(new Control[] { this.LoggerComboBox, this.TimesLabel, this.LoggerTagTextBox, this.ResolutionUpDown, this.CalibrationGrid, this.OkButton, this.CancelLoggerButton });
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelLoggerButton;
            this.ClientSize = new Size(384, 475);
            this.Name = "FormLoggerInfo";
            this.Text = "Logger info and calibration";
        }

        private void LoggerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int id = this.loggerIds[this.LoggerComboBox.SelectedIndex];
            this.TimesLabel.Text = this.loggerTimes.ContainsKey(id) ? String.Join(" - ", this.loggerTimes[id]) : "";
            this.LoggerTagTextBox.Text = this.loggerTags.ContainsKey(id) ? this.loggerTags[id] : "";
            // A logger missing from a dictionary gets empty text, a resolution of 0 and a default
            // CalibrationData, so the grid always has an object to show.
            this.ResolutionUpDown.Value = this.loggerResolutions.ContainsKey(id) ? this.loggerResolutions[id] : 0;
            // A new copy is made on each choice, so grid edits never reach loggerCalibrations; the
            // caller stores updatedCal itself.
            this.updatedCal = FormCalibration.CopyCalibration(this.loggerCalibrations.ContainsKey(id) ? this.loggerCalibrations[id] : new CalibrationData());
            this.CalibrationGrid.SelectedObject = this.updatedCal;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // With no entry chosen, the fields keep -1, null and 0, and updatedCal stays null. The
            // button's DialogResult still closes the dialog as OK after this handler.
            if (this.LoggerComboBox.SelectedIndex >= 0)
            {
                this.selectedLoggerId = this.loggerIds[this.LoggerComboBox.SelectedIndex];
                this.newLoggerTag = this.LoggerTagTextBox.Text;
                this.newAccResolution = (int)this.ResolutionUpDown.Value;
            }
        }
    }
}
