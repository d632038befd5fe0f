using System;
using System.Windows.Forms;
using WindowsFormExtensions;

namespace BioTagger
{
    public partial class FormMain : Form
    {
        private readonly FormStart start_form;
        public LocaleAdapter LocaleAdapter { get; private set; }
        public UserConfig UserConfig { get; private set; }
        public DateTime CaptureBegin { get; private set; }
        public DateTime CaptureEnd { get; private set; }
        public ADLDataContainer ADLDataContainer { get; private set; }

        public FormMain(FormStart start_form)
        {
            this.start_form = start_form;
            this.FormClosing += (sender, e) => this.start_form.ToggleActiveButtons(false);
        }

        public void ChangeCaptureTime(DateTime begin, DateTime end)
        {
        }
    }
}
