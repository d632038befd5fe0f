/*
 * Exports the dataset's labels to a timestamped XML file and compacts the database, each on a
 * background thread behind a modal progress dialog, and keeps the imported-value-to-class mapping
 * in sync with the imported_activities table. Both long tasks follow one sequence: disable this
 * form, build a FormProgressBar, start a worker whose running flag is already true, block in
 * ShowDialog, then poll running until the thread ends before reading results or re-enabling the
 * form. The remaining handlers open owned, read-only windows that show the accepted CSV and XML
 * layouts, and toggle advanced-option panels and frame-rate inputs.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.IO;
using System.Xml;
using System.IO.Compression;
using System.Threading;

namespace BioTagger {
	public partial class FormDataset : Form {

		/// <summary>
		/// Counts the labels before starting any thread, so an empty table ends with messages only
		/// and no worker or progress dialog. The output path is
		/// {homeDirectory}/export/{datasetName}_labels_{yyyyMMdd_HHmmss}.xml, built from local time
		/// at second resolution.
		/// </summary>
		private void ExportLabelsButton_Click(object sender, EventArgs e) {
			// The export needs an open dataset connection; without one nothing is created on disk.
			if(start_form.datasetConnection == null) {
				MessageBox.Show("Load Dataset or Import New Dataset before attempting to export data.");
				return;
			}

			bool abort = false;

			String filepath = Path.Combine(start_form.homeDirectory, "export");
	
			// CreateDirectory does nothing when the folder already exists, so repeated exports
			// reuse it.
			Directory.CreateDirectory(filepath);
			filepath = Path.Combine(filepath,start_form.datasetName+"_labels_"+DateTime.Now.ToString("yyyyMMdd_HHmmss")+".xml");

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";

			Double total = 0;
			int count = 0;
			int progress = 0;

			// COUNT(1) always yields exactly one row, so the loop below assigns total at most
			// once.
			string sql = "SELECT COUNT(1) as count FROM labels";
			using (SQLiteCommand command = new SQLiteCommand(sql, start_form.datasetConnection))
			using (SQLiteDataReader reader = command.ExecuteReader()) {
				if (reader.HasRows) {
					while (reader.Read()) {
						if (!reader.IsDBNull(reader.GetOrdinal("count"))) {
							total = reader.GetInt32(reader.GetOrdinal("count"));
						}
					}
				}
			}

			// With no labels, abort is set, so the user sees "No labels found" followed by "Export
			// cancelled."; no file was written, so the File.Exists check below finds nothing to
			// delete.
			if (total == 0) {
				MessageBox.Show("No labels found in this dataset.");
				abort = true;
			}
			else {
				using (FormProgressBar progress_form = new FormProgressBar("Exporting labels", false)) {
					// The owner form stays disabled until the final line of the handler, which
					// runs on every path through this branch.
					this.Enabled = false;
					progress_form.progressBar1.Value = 0;
					progress_form.progressLabel.Text = "0 %";

					// running starts as true before the thread exists; if it started false, the
					// wait loop below could fall through before the worker had begun. The state
					// object carries the path, writer settings, label count and owner form to the
					// worker, and returns the abort flag.
					var worker = new LabelExportWorker
					{
						running = true,
						progressScope = new LabelExportProgressScope
						{
							progress_form = progress_form,
							state = new LabelExportState { filepath = filepath, settings = settings, total = total, owner = this }
						}
					};
					// The thread is created without setting IsBackground, so it is a foreground
					// thread and keeps the process alive until the export finishes.
					new Thread(worker.Run).Start();

					// Show progress form
					progress_form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
					// ShowDialog blocks here until the progress form closes; the export itself
					// runs on the worker thread meanwhile, and is waited for if the form closes
					// first.
					progress_form.ShowDialog();
					// Polls every 50 ms on the UI thread; once running is false, the worker has
					// finished and its abort value can be read.
					while(worker.running) {
						Thread.Sleep(50);
					}
					// The result is copied out while the progress form is still inside its using
					// block; only the flag is used after disposal.
					abort = worker.progressScope.state.abort;
				}
			}

			// abort is shared with the writer thread, and is read once that thread has ended.
			if(abort) {
				// On cancellation, any partly written XML file is removed, so a cancelled export
				// leaves no output behind.
				if(File.Exists(filepath)) {
					File.Delete(filepath);
				}
				MessageBox.Show("Export cancelled.", "Cancelled", MessageBoxButtons.OK);
			}
			else {
				MessageBox.Show("Finished writing labels to XML files.", "Success", MessageBoxButtons.OK);
			}

			this.Enabled = true;
		}

		/// <summary>
		/// Same thread-and-dialog sequence as the label export, but the worker exposes no abort
		/// result, so success is reported unconditionally.
		/// </summary>
		private void CompactDatabaseButton_Click(object sender, EventArgs e) {
			if(start_form.datasetConnection == null) {
				MessageBox.Show("Load Dataset or Import New Dataset before attempting to compact database.");
				return;
			}

			using (FormProgressBar progress_form = new FormProgressBar("Compacting database. Please wait.", false)) {
				this.Enabled = false;
				progress_form.progressBar1.Value = 0;
				progress_form.progressLabel.Text = "0 %";

				// The scope hands the worker the progress form and this form; running is true
				// before Start for the same reason as in the export.
				var worker = new VacuumWorker { running = true, progressScope = new VacuumProgressScope { progress_form = progress_form, owner = this } };
				new Thread(worker.Run).Start();

				// Show progress form
				progress_form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				progress_form.ShowDialog();
				
				while(worker.running) {
					Thread.Sleep(50);
				}
			}

			// Shown only after the polling loop has seen running turn false.
			MessageBox.Show("Database compaction complete.");
			this.Enabled = true;
		}

		/// <summary>
		/// Selecting an imported value shows its currently mapped class; importedValueToActivity is
		/// indexed directly, so every value listed in this combo box must already be a key.
		/// </summary>
		private void ImportedValueComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if(ImportedValueComboBox.SelectedIndex != -1) {
				// Setting SelectedItem raises AssignClassComboBox_SelectedIndexChanged when the
				// index changes, which writes the same mapping back to the table; the write is
				// redundant but leaves the data unchanged.
				AssignClassComboBox.SelectedItem = importedValueToActivity[ImportedValueComboBox.SelectedItem.ToString()];
			}
		}

		private void AssignClassComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Both boxes must have a selection, because the update needs a value and a class to
			// pair.
			if(AssignClassComboBox.SelectedIndex != -1 && ImportedValueComboBox.SelectedIndex != -1) {
				string value = ImportedValueComboBox.SelectedItem.ToString();
				string activity = AssignClassComboBox.SelectedItem.ToString();

				// The in-memory map is updated before the database, so the next selection of this
				// value shows the new class.
				importedValueToActivity[value] = activity;

				// Parameterised update; every row with this imported_value is reassigned, and a
				// value with no row updates nothing without error.
				string sql = "UPDATE imported_activities SET activity = @activity WHERE imported_value = @value";
				using (SQLiteCommand command = new SQLiteCommand(sql, start_form.datasetConnection)) {
					command.Parameters.AddWithValue("activity", activity);
					command.Parameters.AddWithValue("value", value);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Each format help window has two buttons, one per import panel, and both call the same
		/// helper.
		/// </summary>
		private void AxyFormatButton1_Click(object sender, EventArgs e) {
			ShowAxytrekExample();
		}

		private void LogbotFormatButton1_Click(object sender, EventArgs e) {
			ShowLogbotExample();
		}

		private void AxyFormatButton2_Click(object sender, EventArgs e) {
			ShowAxytrekExample();
		}

		private void LogbotFormatButton2_Click(object sender, EventArgs e) {
			ShowLogbotExample();
		}

		/// <summary>
		/// Builds a new window on every click. Show(this) is modeless and owned, so several can be
		/// open at once, they stay above this form, and they close with it.
		/// </summary>
		private void ShowAxytrekExample() {
			Form myForm = new Form();
			myForm.Text = "Axytrek CSV File Format";

			System.Windows.Forms.TextBox myContainerControl = new System.Windows.Forms.TextBox();
			// Width 1000 fits the longest header and note lines; the window takes its size from
			// this box below.
			myContainerControl.SetBounds(0, 0, 1000, 200);
			myContainerControl.Multiline = true;
			myContainerControl.ReadOnly = true;

			myContainerControl.AppendText("Filename format:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("{animal_id}.csv");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: Each csv file imported will be considered as having come from a single logging device. Later csv files added with the same {animal_id}.csv name will be imported as having come from a different logging device.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("File header format (first line in the file):");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("Date;Time;X;Y;Z;Pressure;location-lat;location-lon");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: Columns not using this header format or containing data types not included in this example will be ignored.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: All timestamps are assumed to be UTC.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("Example data row:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("2018/07/03;17:07:03.800;-0.31;0.50;-0.56;1002;34.81942;135.52971");

			// The client area is matched to the text box so the box fills the window exactly, with
			// no docking.
			myForm.ClientSize = myContainerControl.Size;
			myForm.Controls.Add(myContainerControl);

			myForm.Show(this);
		}

		/// <summary>
		/// The three advanced group boxes simply mirror the menu item's checked state.
		/// </summary>
		private void showAdvancedOptionsToolStripMenuItem_Click(object sender, EventArgs e) {
			if(showAdvancedOptionsToolStripMenuItem.Checked) {
				groupBox12.Visible = true;
				groupBox7.Visible = true;
				groupBox11.Visible = true;
			}
			else {
				groupBox12.Visible = false;
				groupBox7.Visible = false;
				groupBox11.Visible = false;
			}
		}



		/// <summary>
		/// Same owned, modeless, read-only window as the Axytrek help, but with the comma-separated
		/// Logbot header and two sample rows.
		/// </summary>
		private void ShowLogbotExample() {
			Form myForm = new Form();
			myForm.Text = "Logbot CSV File Format";

			System.Windows.Forms.TextBox myContainerControl = new System.Windows.Forms.TextBox();
			myContainerControl.SetBounds(0, 0, 1000, 200);
			myContainerControl.Multiline = true;
			myContainerControl.ReadOnly = true;

			myContainerControl.AppendText("Filename format:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("{animal_id}.csv");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: Each csv file imported will be considered as having come from a single logging device. Later csv files added with the same {animal_id}.csv name will be imported as having come from a different logging device.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("File header (first line in the file):");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("Year,Month,Day,Hour,Min,Sec,Msec,Lat(GPS),Lon(GPS),Status(GPS),AccX,AccY,AccZ,GyroX,GyroY,GyroZ,MagX,MagY,MagZ,Illum,WatPress,WatTemp,CameraCount,ActivityClass");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: Columns not using this header format or containing data types not included in this example will be ignored.");

			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: All timestamps are assumed to be UTC.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("NOTE: Status(GPS) G3 indicates the GPS data should be imported, while NF indicates the GPS data should be ignored.");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("Example data rows:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("2019,8,2,19,40,0,0,34.806778,135.523865,G3,0.734375,0.46875,0.464844,1.9,2.8,13.4,-38.125,35,12.5,3995,1026.5,38.77,3,1");
			myContainerControl.AppendText(Environment.NewLine);
			// The second sample row leaves GPS and the trailing columns empty, showing that rows
			// without those readings are accepted.
			myContainerControl.AppendText("2019,8,2,19,40,0,40,,,,-0.070313,-0.15625,0.992188,2.3,3.4,15.6,,,,,,,,");

			myForm.ClientSize = myContainerControl.Size;
			myForm.Controls.Add(myContainerControl);

			myForm.Show(this);
		}


		/// <summary>
		/// Same window pattern as the CSV help, but 500 pixels tall so the full label list example
		/// fits.
		/// </summary>
		private void XmlFormatButton_Click(object sender, EventArgs e) {
			Form myForm = new Form();
			myForm.Text = "XML Label File Format";

			System.Windows.Forms.TextBox myContainerControl = new System.Windows.Forms.TextBox();
			myContainerControl.SetBounds(0, 0, 1000, 500);
			myContainerControl.Multiline = true;
			myContainerControl.ReadOnly = true;

			myContainerControl.AppendText("Filename format:");
			myContainerControl.AppendText(Environment.NewLine);
			// One XML file per label source; each labellist element is one labelled interval for
			// one target.
			myContainerControl.AppendText("{label_source}.xml");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("File contents format:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("<?xml version=\"1.0\" encoding=\"utf - 8\"?>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("<DataContainer>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    <labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <eventtype>{label/activity type}</eventtype>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <start>{yyyy-MM-ddTHH:mm:ss.fffZ}</start>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <end>{yyyy-MM-ddTHH:mm:ss.fffZ}</end>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <target>{unique animal id}</target>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    </labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("</DataContainer>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("Example:");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("shearwater_2016_initial.xml");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("<?xml version=\"1.0\" encoding=\"utf - 8\"?>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("<DataContainer>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    <labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <eventtype>flying</eventtype>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <start>2016-09-08T01:40:52.677Z</start>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <end>2016-09-08T01:42:09.600Z</end>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <target>bird179</target>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    </labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    <labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <eventtype>foraging</eventtype>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <start>2016-09-08T01:43:01.637Z</start>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <end>2016-09-08T01:45:28.876Z</end>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("        <target>bird179</target>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("    </labellist>");
			myContainerControl.AppendText(Environment.NewLine);
			myContainerControl.AppendText("</DataContainer>");

			myForm.ClientSize = myContainerControl.Size;
			myForm.Controls.Add(myContainerControl);

			myForm.Show(this);
		}

		/// <summary>
		/// The frame-rate label and input are usable only while video import is checked for this
		/// panel.
		/// </summary>
		private void ImportVideosCheckBox_CheckedChanged(object sender, EventArgs e) {
			fpsLabel1.Enabled = ImportVideosCheckBox.Checked;
			fpsTextBox1.Enabled = ImportVideosCheckBox.Checked;
		}

		/// <summary>
		/// Second import panel's copy of the same rule, with its own controls.
		/// </summary>
		private void ImportVideosCheckBox2_CheckedChanged(object sender, EventArgs e) {
			fpsLabel2.Enabled = ImportVideosCheckBox2.Checked;
			fpsTextBox2.Enabled = ImportVideosCheckBox2.Checked;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is null when the designer created no container-held components, so this
			// check avoids a null dereference during disposal.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
