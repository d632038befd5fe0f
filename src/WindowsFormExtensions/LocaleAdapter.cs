/*
 * Sets control captions from a Shift_JIS text file whose lines read FormName.ControlName=Text. The
 * static Adapt reads the file and applies each line to one form as it goes. The constructor
 * instead loads every line into a rule list. The instance Adapt applies that list to a form, and
 * Convert and Revert search it to map a form and control name to its text and back. A missing file
 * gives no rules and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormExtensions
{
    public class LocaleAdapter
    {
        private class Rule
        {
            public string FormName { get; internal set; }
            public string ControlName { get; internal set; }
            public string Text { get; internal set; }

            /// <summary>
            /// Splits at the first '=' and then at the first '.', so the text may itself contain
            /// '='; "Main.btnOk=OK" gives form Main, control btnOk and text OK. Without a dot the
            /// form name stays empty, and a line with no '=' becomes text only.
            /// </summary>
            public Rule(string line)
            {
                ControlName = FormName = Text = string.Empty;

                string[] parts = line.Split(new char[] { '=' }, 2);
                if(parts.Length == 2)
                {
                    Text = parts[1];

                    string[] names = parts[0].Split(new char[] { '.' }, 2);
                    if (names.Length == 2)
                    {
                        FormName = names[0];
                        ControlName = names[1];
                    }
                    else
                    {
                        ControlName = names[0];
                    }
                }
                else
                {
                    Text = parts[0];
                }
            }
        }

        /// <summary>
        /// サンプルコード
        /// </summary>
        public static void Adapt(Form form, string filepath)
        {
            if (!File.Exists(filepath))
            {
                return;
            }

            using (StreamReader sr = new StreamReader(filepath, Encoding.GetEncoding("Shift_JIS")))
            {
                for (string line; (line = sr.ReadLine()) != null; )
                {
                    Rule rule = new Rule(line);

                    // フォーム名が一致するか
                    if(form.Name != rule.FormName)
                    {
                        continue;
                    }

                    // オブジェクト名に対応するもののテキストを変更
                    foreach(Control control in form.Controls.Find(rule.ControlName, true))
                    {
                        control.Text = rule.Text;
                    }
                }
            }
        }

        List<Rule> mRuleList;

        public LocaleAdapter(string filepath)
        {
            // The list is created before the existence check, so a missing file still leaves an
            // empty, usable list.
            mRuleList = new List<Rule>();

            if (!File.Exists(filepath))
            {
                return;
            }

            using (StreamReader sr = new StreamReader(filepath, Encoding.GetEncoding("Shift_JIS")))
            {
                for (string line; (line = sr.ReadLine()) != null; )
                {
                    mRuleList.Add(new Rule(line));
                }
            }
        }

        public void Adapt(Form form)
        {
            foreach (Rule rule in mRuleList)
            {
                // フォーム名が一致するか
                if (form.Name != rule.FormName)
                {
                    continue;
                }

                // オブジェクト名に対応するもののテキストを変更
                foreach (Control control in form.Controls.Find(rule.ControlName, true))
                {
                    control.Text = rule.Text;
                }
            }
        }

        /// <summary>
        /// Returns the text of the first rule for this form and control, or the name unchanged when
        /// no rule matches.
        /// </summary>
        public string Convert(string type, string name)
        {
            foreach(Rule rule in mRuleList)
            {
                if(rule.FormName == type && rule.ControlName == name)
                {
                    return rule.Text;
                }
            }

            return name;
        }

        /// <summary>
        /// The reverse lookup: the first rule for the form whose text equals name yields its
        /// control name, otherwise name comes back unchanged.
        /// </summary>
        public string Revert(string type, string name)
        {
            foreach (Rule rule in mRuleList)
            {
                if (rule.FormName == type && rule.Text == name)
                {
                    return rule.ControlName;
                }
            }

            return name;
        }
    }
}
