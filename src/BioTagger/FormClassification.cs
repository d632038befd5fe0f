using System.Windows.Forms;

namespace BioTagger
{
    /// <summary>
    /// Placeholder window of the hidden Classification button; no classification code exists.
    /// </summary>
    public class FormClassification : Form
    {
        private readonly FormStart start_form;

        public FormClassification(FormStart start_form)
        {
            this.start_form = start_form;
            this.Name = "FormClassification";
            this.Text = "Classification Tool";
            this.FormClosing += (sender, e) => this.start_form.ToggleActiveButtons(false);
        }
    }
}
