/*
 * Two checklist dialogs for picking entries to delete. The base form fills a CheckedListBox from
 * the given strings. The logger form builds its display strings from two parallel tag lists and
 * reuses the base form's checked-index property. Callers map the returned indices back to their
 * own lists by position, so the order of the strings must match the order of their lists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Lists the animal tags; SelectedAnimalIndices holds the positions checked when OK is pressed.
    /// </summary>
    public class FormDeleteAnimalData : Form
    {
        /// <summary>
        /// This is protected so that the logger form can fill and read the same list.
        /// </summary>
        protected CheckedListBox ItemsListBox;
        private Button OkButton;
        private Button CancelDeleteButton;

        /// <summary>
        /// This is rebuilt from CheckedIndices on every read and is an empty list when nothing is
        /// checked.
        /// </summary>
        public List<int> SelectedAnimalIndices { get { return this.ItemsListBox.CheckedIndices.Cast<int>().ToList(); } }

        public FormDeleteAnimalData(List<string> animalTags)
        {
            // CheckOnClick lets a single click toggle a box, without first selecting the row.
            this.ItemsListBox = new CheckedListBox { Location = new Point(12, 12), Size = new Size(260, 200), CheckOnClick = true };
            this.ItemsListBox.Items.AddRange(animalTags.ToArray());
            this.OkButton = new Button { Location = new Point(116, 220), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.CancelDeleteButton = new Button { Location = new Point(197, 220), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { this.ItemsListBox, this.OkButton, this.CancelDeleteButton });
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelDeleteButton;
            this.ClientSize = new Size(284, 255);
            this.Name = "FormDeleteAnimalData";
            this.Text = "Delete animal data";
        }
    }

    /// <summary>
    /// Lists the loggers as "logger tag (animal tag)"; SelectedLoggerIndices holds the positions
    /// checked when OK is pressed.
    /// </summary>
    public class FormDeleteLoggerData : FormDeleteAnimalData
    {
        public List<int> SelectedLoggerIndices { get { return this.SelectedAnimalIndices; } }

        /// <summary>
        /// Tags are paired by position: loggerTags[i] goes with animalTags[i], so "L01" and "A3"
        /// give "L01 (A3)". animalTags needs at least as many entries as loggerTags, or the indexer
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public FormDeleteLoggerData(List<string> loggerTags, List<string> animalTags)
            : base(loggerTags.Select((tag, i) => tag + " (" + animalTags[i] + ")").ToList())
        {
            this.Name = "FormDeleteLoggerData";
            this.Text = "Delete logger data";
        }
    }
}
