/*
 * Builds statistics from the parent form's label list and shows them in two list boxes beside that
 * form. InitializeLabelList groups the labels with an activity into two nested sorted
 * dictionaries, one holding the labels and one holding a count and a summed duration for each pair
 * of keys. It then writes one row per group to the left list box, with count, total time, average
 * and share of all labelled time, plus indented sub-rows when either check box is set.
 * UpdateSublist reads the selected row back into dictionary keys and lists that group's labels on
 * the right. Double-clicking a label row asks the parent to show that label's time span.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BioTagger
{
    public partial class FormLabelStatistics : Form
    {
        /// <summary>
        /// Parent form: it supplies the window position and the data container, and its
        /// ChangeCaptureTime receives double-click requests.
        /// </summary>
        private readonly FormMain mmParentForm;

        /// <summary>
        /// Outer key to inner key to labels; UpdateSublist reads it after InitializeLabelList fills
        /// it.
        /// </summary>
        private readonly SortedDictionary<String, SortedDictionary<String, List<ADLLabel>>> mmGroupedLabelDict =
            new SortedDictionary<string, SortedDictionary<string, List<ADLLabel>>>();

        /// <summary>
        /// Reassigned from the parent on each rebuild.
        /// </summary>
        private ADLDataContainer mADLDataContainer;

        /// <summary>
        /// Same keys as the label dictionary; each value is a two-element list, index 0 the label
        /// count and index 1 the summed duration in milliseconds.
        /// </summary>
        private readonly SortedDictionary<String, SortedDictionary<String, List<Double>>> mmGroupedInfoList =
            new SortedDictionary<string, SortedDictionary<string, List<double>>>();

        /// <summary>
        /// Declared with 'new', so this setter runs only when the form is used through a
        /// FormLabelStatistics reference, not through a Form reference.
        /// </summary>
        public new bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;
                if (value)
                {
                    int iX = mmParentForm.Location.X;
                    int iY = mmParentForm.Location.Y;

                    // Puts the form 10 pixels to the right of the parent's right edge and 380
                    // pixels (535 - 155) below the parent's top.
                    iX = iX + mmParentForm.Size.Width + 10;
                    iY = iY + 535 - 155;

                    Location = new Point(iX, iY);
                    // Runs after base.Visible is set to true, so the Visible guard in
                    // InitializeLabelList lets the rebuild go ahead.
                    InitializeLabelList();
                    Show();
                }
                else
                Hide();
            }
        }

        public FormLabelStatistics(FormMain formMain)
        {
            InitializeComponent();
            mmParentForm = formMain;
        }

        /// <summary>
        /// Refresh entry point for other code; it does nothing while the form is hidden.
        /// </summary>
        public void UpdateLabels()
        {
            InitializeLabelList();
        }

        private void InitializeLabelList()
        {
            // A hidden form skips the work, and showing it again through Visible rebuilds
            // everything.
            if (!Visible) return;

            mADLDataContainer = mmParentForm.ADLDataContainer;

            // Both dictionaries are emptied first so repeated rebuilds do not accumulate counts or
            // labels.
            mmGroupedLabelDict.Clear();
            mmGroupedInfoList.Clear();
            double totalTime = 0;
            foreach (ADLLabel l in mADLDataContainer.LabelList)
            {
                // Labels with no activity are left out of the dictionaries and out of totalTime.
                if (l.Activity != null)
                {
                    // With Animal ID checked, the outer key is the animal tag and the inner key
                    // the activity; otherwise the keys are swapped, so activity becomes the outer
                    // key.
                    if (animalIdCheckBox.Checked)
                    {
                        if (!mmGroupedInfoList.ContainsKey(l.AnimalTag))
                        {
                            mmGroupedInfoList[l.AnimalTag] = new SortedDictionary<string, List<double>>();
                        }
                        if (!mmGroupedLabelDict.ContainsKey(l.AnimalTag))
                        {
                            mmGroupedLabelDict[l.AnimalTag] = new SortedDictionary<string, List<ADLLabel>>();
                        }
                        if (!mmGroupedInfoList[l.AnimalTag].ContainsKey(l.Activity))
                        {
                            // Starts at count 0 and 0 ms; the following lines add this label to
                            // both.
                            mmGroupedInfoList[l.AnimalTag][l.Activity] = new List<double> { 0, 0 };
                        }
                        if (!mmGroupedLabelDict[l.AnimalTag].ContainsKey(l.Activity))
                        {
                            mmGroupedLabelDict[l.AnimalTag][l.Activity] = new List<ADLLabel>();
                        }

                        mmGroupedLabelDict[l.AnimalTag][l.Activity].Add(new ADLLabel(l));
                        mmGroupedInfoList[l.AnimalTag][l.Activity][0]++;
                        List < Double > infoList = mmGroupedInfoList[l.AnimalTag][l.Activity];
                        infoList[1] = infoList[1] + (l.End - l.Begin).TotalMilliseconds;
                    }
                    else
                    {
                        if (!mmGroupedInfoList.ContainsKey(l.Activity))
                        {
                            mmGroupedInfoList[l.Activity] = new SortedDictionary<string, List<double>>();
                        }
                        if (!mmGroupedLabelDict.ContainsKey(l.Activity))
                        {
                            mmGroupedLabelDict[l.Activity] = new SortedDictionary<string, List<ADLLabel>>();
                        }
                        if (!mmGroupedInfoList[l.Activity].ContainsKey(l.AnimalTag))
                        {
                            mmGroupedInfoList[l.Activity][l.AnimalTag] = new List<double> { 0, 0 };
                        }
                        if (!mmGroupedLabelDict[l.Activity].ContainsKey(l.AnimalTag))
                        {
                            mmGroupedLabelDict[l.Activity][l.AnimalTag] = new List<ADLLabel>();
                        }

                        mmGroupedLabelDict[l.Activity][l.AnimalTag].Add(new ADLLabel(l));
                        mmGroupedInfoList[l.Activity][l.AnimalTag][0]++;
                        List < Double > infoList = mmGroupedInfoList[l.Activity][l.AnimalTag];
                        infoList[1] = infoList[1] + (l.End - l.Begin).TotalMilliseconds;
                    }
                    // totalTime is the denominator for every Rate value below.
                    totalTime += (l.End - l.Begin).TotalMilliseconds;
                }
            }
            var groupType = "";
            if (animalIdCheckBox.Checked)
            {
                groupType = "AnimalID";
            }
            else
            {
                groupType = "LabelType";
            }
            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    Invoke(new MethodInvoker(() => {
                    ListBoxLabelStatistics.Items.Clear();
                    // Column widths 25, 5, 14, 9 and 7 match the data rows, so the '|' separators
                    // line up.
                    ListBoxLabelStatistics.Items.Add(string.Format("{0,-25}| {1,-5}| {2,-14}| {3,-9}| {4,-7}", groupType, "Count",
                        "Total",
                        "Average", "Rate"));
                    ListBoxLabelStatistics.Items.Add("-------------------------+------+---------------+----------+--------");
                    }));
                }
            }
            catch (Exception)
            {
            }
            // Keys come out in sorted order, so groups and their sub-rows appear sorted.
            foreach (String s1 in mmGroupedInfoList.Keys)
            {
                Double totalRunningTime = 0;
                int totalCount = 0;
                foreach (String s2 in mmGroupedInfoList[s1].Keys)
                {
                    // The count is stored as a double and is cast back to an integer here.
                    totalCount +=(Int32) mmGroupedInfoList[s1][s2][0];
                    totalRunningTime += mmGroupedInfoList[s1][s2][1];
                }
                // Converts to minutes. Example: 150000 ms gives 2.5, shown as "2 m 30 s": the
                // whole minutes are truncated and only the seconds are rounded.
                Double sum = totalRunningTime / 1000 / 60;
                String timeString;
                if (sum < 60)
                {
                    Double s = (sum - (int) sum) * 60;
                    timeString = string.Format("{0:0}", Math.Floor(sum)) + " m " + string.Format("{0:0}", s) + " s";
                }
                else
                {
                    // Under an hour the value is split into minutes and seconds, at an hour or
                    // more into hours and minutes. Example: 90.5 minutes gives h = 1.508 and m =
                    // 30.5, shown as "1 h 30 m": both parts are truncated.
                    Double h = sum / 60;
                    Double m = sum % 60;
                    timeString = string.Format("{0:0}", Math.Floor(h)) + " h " + string.Format("{0:0}", Math.Floor(m)) + " m";
                }
                // Average per label, in minutes. For example, 150000 ms over 2 labels gives 1.25,
                // shown as "1 m 15 s".
                Double avg = sum / totalCount;
                String avgString;
                if (avg < 60)
                {
                    Double s = (avg - (int) avg) * 60;
                    avgString = string.Format("{0:0}", Math.Floor(avg)) + " m " + string.Format("{0:0}", s) + " s";
                }
                else
                {
                    Double h = avg / 60;
                    Double m = avg % 60;
                    avgString = string.Format("{0:0}", Math.Floor(h)) + " h " + string.Format("{0:0}", Math.Floor(m)) + " m";
                }
                // Share of all labelled time; for example, 150000 ms out of 600000 ms gives 0.25,
                // shown as "25.00%".
                Double totalRate = totalRunningTime/totalTime;
                var line = string.Format("{0,-25}| {1,5}| {2,14}| {3,9}| {4,7}", s1, totalCount,
                        timeString, avgString, totalRate.ToString("0.00%"));
                try
                {
                    if (IsHandleCreated && !IsDisposed)
                    {
                        Invoke(new MethodInvoker(() => { ListBoxLabelStatistics.Items.Add(line);}));
                    }
                }
                catch (Exception)
                {
                }

                // Sub-rows are written only when a check box is set, and their " + " prefix is how
                // UpdateSublist tells them apart from group rows.
                if (animalIdCheckBox.Checked || labelTypeCheckBox.Checked)
                {
                    foreach (String s2 in mmGroupedInfoList[s1].Keys)
                    {
                        // Reuses the group-level variables, now with a single inner key's duration
                        // and count.
                        sum = mmGroupedInfoList[s1][s2][1] / 1000 / 60;
                        if (sum < 60)
                        {
                            Double s = (sum - (int)sum) * 60;
                            timeString = string.Format("{0:0}", Math.Floor(sum)) + " m " + string.Format("{0:0}", s) + " s";
                        }
                        else
                        {
                            Double h = sum / 60;
                            Double m = sum % 60;
                            timeString = string.Format("{0:0}", Math.Floor(h)) + " h " + string.Format("{0:0}", Math.Floor(m)) + " m";
                        }
                        avg = sum / mmGroupedInfoList[s1][s2][0];
                        if (avg < 60)
                        {
                            Double s = (avg - (int)avg) * 60;
                            avgString = string.Format("{0:0}", Math.Floor(avg)) + " m " + string.Format("{0:0}", s) + " s";
                        }
                        else
                        {
                            Double h = avg / 60;
                            Double m = avg % 60;
                            avgString = string.Format("{0:0}", Math.Floor(h)) + " h " + string.Format("{0:0}", Math.Floor(m)) + " m";
                        }
                        totalRate = mmGroupedInfoList[s1][s2][1] / totalTime;
                        line = string.Format("{0,-25}| {1,5}| {2,14}| {3,9}| {4,7}", " + " + s2,
                            (int)mmGroupedInfoList[s1][s2][0],
                            timeString, avgString, totalRate.ToString("0.00%"));
                        try
                        {
                            if (IsHandleCreated && !IsDisposed)
                            {
                                Invoke(new MethodInvoker(() => { ListBoxLabelStatistics.Items.Add(line); }));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            // BeginInvoke required for performing this in the same thread the handle was created.
            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    // Rebuilds the right-hand list from the refreshed dictionaries for the current
                    // selection.
                    BeginInvoke(new MethodInvoker(() => { UpdateSublist(); }));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns the selected statistics row back into dictionary keys and lists the matching
        /// labels with begin time, end time and duration.
        /// </summary>
        private void UpdateSublist()
        {
            // Indexes 0 and 1 are the header and separator rows, so they never select a group;
            // the label list is emptied either way, so it never shows an old grouping.
            ListBoxLabelList.Items.Clear();
            if (ListBoxLabelStatistics.SelectedIndex > 1)
            {
                var subgroup = "";
                // ListBox.Text holds the selected row; its first column, up to the first '|', is
                // the group name.
                var key = ListBoxLabelStatistics.Text;
                var pos = key.IndexOf('|');
                if (pos != -1)
                {
                    key = key.Substring(0, pos);
                }
                key = key.Trim();
                // A sub-row holds only the inner key after '+'. The loop walks upward to the
                // nearest row without '+', which is its group row, to get the outer key.
                if (key.Contains("+"))
                {
                    subgroup = key.Split(new[] {'+'})[1].Trim();
                    for (var i = ListBoxLabelStatistics.SelectedIndex - 1; i >= 0; i--)
                    {
                        if (ListBoxLabelStatistics.Items[i].ToString().Contains("+") == false)
                        {
                            key = ListBoxLabelStatistics.Items[i].ToString().Split(new[] {'|'})[0].Trim();
                            break;
                        }
                    }
                }
                ListBoxLabelList.Items.Add(string.Format("{0,-34}| Duration", key));
                ListBoxLabelList.Items.Add("----------------------------------+----------");
                foreach (String s in mmGroupedLabelDict[key].Keys)
                {
                    // An empty subgroup means a group row was selected, so every inner key is
                    // listed.
                    if (string.IsNullOrEmpty(subgroup) || (s.Equals(subgroup)))
                    {
                        // A name row has no '|', so the double-click handler ignores it.
                        if (animalIdCheckBox.Checked || labelTypeCheckBox.Checked)
                        {
                            ListBoxLabelList.Items.Add(string.Format("{0,-34}", s));
                        }
                    foreach (ADLLabel label in mmGroupedLabelDict[key][s])
                    {
                        // A TimeSpan with no fractional seconds formats as "00:02:05", which is
                        // shorter than 12 characters and is kept whole.
                        var value = (label.End - label.Begin).ToString();
                        if (value != string.Empty)
                        {
                            // Keeps the hours and cuts the ticks to milliseconds, so
                            // "00:02:05.5000000" becomes "00:02:05.500".
                            value = value.Substring(0, Math.Min(12, value.Length));
                        }

                        // The begin time carries the date and the end time does not;
                        // ListBoxLabelList_MouseDoubleClick splits this layout on spaces.
                        ListBoxLabelList.Items.Add(
                            string.Format("{0,20} - {1,8}   | {2,9}", label.Begin.ToString("yyyy/MM/dd HH:mm:ss"),
                                label.End.ToString("HH:mm:ss"), value));
                        }
                    }
                }
            }
        }

        private void ListBoxLabelStatistics_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSublist();
        }

        private void ListBoxLabelList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Rows 0 and 1 are the header and separator; a sub-group name row has no '|' and no
            // label to jump to.
            if (ListBoxLabelList.SelectedIndex > 1 && ListBoxLabelList.Text.Contains("|"))
            {
                // Relies on the row layout from UpdateSublist: tokens 0 and 1 are the begin date
                // and time, and the last token is the "hh:mm:ss.fff" duration.
                var s = ListBoxLabelList.Text.Trim().Split(new[] {' '});
                var start = DateTime.Parse(s[0].Trim() + " " + s[1].Trim());
                // The duration parses as a time of day; only its hour, minute and second fields
                // are used afterwards.
                var end = DateTime.Parse(s[s.Length - 1].Trim());

                // Adding 999 ms rounds the span up to the end of its last second. For example,
                // begin 10:00:00 with duration 00:02:05.500 gives 10:02:05.999, then 09:59:59 to
                // 10:02:06.999 after the one-second padding on each side.
                var ts = new TimeSpan(0, end.Hour, end.Minute, end.Second, 999);
                var end2 = start + ts;
                start = start.AddSeconds(-1);
                end2 = end2.AddSeconds(1);

                // The parent receives the padded span of the selected label.
                mmParentForm.ChangeCaptureTime(start, end2);
            }
        }

        /// <summary>
        /// The two boxes are kept mutually exclusive. Clearing the other box fires its own
        /// CheckedChanged when it was checked, so that case rebuilds twice.
        /// </summary>
        private void animalIdCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (animalIdCheckBox.Checked)
            {
                labelTypeCheckBox.Checked = false;
            }
            InitializeLabelList();
        }

        /// <summary>
        /// Mirror of the Animal ID handler: checking this box keeps the activity-first grouping but
        /// turns on the sub-rows.
        /// </summary>
        private void labelTypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (labelTypeCheckBox.Checked)
            {
                animalIdCheckBox.Checked = false;
            }
            InitializeLabelList();
        }
    }
}
