/*
 * Each test builds a TestHome, which makes a temporary data folder, points conf.txt at it from the
 * working directory and then creates the start form. Its SQL helpers run against that form's
 * dataset connection, and its reflection helpers call private methods and read or write private
 * fields. DialogAnswers answers modal windows from a UI timer while a test blocks inside one. The
 * working directory and the static outermost instance are process-wide, so parallel tests are
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BioTagger;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BioTagger.Tests
{
    /// <summary>
    /// A fresh data folder with conf.txt in the working directory, a FormStart over it, and
    /// reflection access to the forms' private members.
    /// </summary>
    public class TestHome : IDisposable
    {
        public readonly string Dir;
        public readonly FormStart Start;

        static TestHome()
        {
            // Showing a window first lets Mono's X11 driver load GTK 2 before OpenCV's native
            // library brings in GTK 3, as happens in the program, where the start window comes
            // first.
            using (var form = new Form())
            {
                form.Show();
                form.Close();
            }
        }

        public TestHome()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each instance gets a distinct
            // folder name.
            Dir = Path.Combine(Path.GetTempPath(), "biotagger-test-" + Guid.NewGuid().ToString("N"));
            foreach (string sub in new[] { "database", "images", "export", "input" })
            {
                Directory.CreateDirectory(Path.Combine(Dir, sub));
            }
            // The working directory changes before the relative conf.txt write, so the file lands
            // inside Dir and holds Dir's own path. The form is built last, once both exist.
            Directory.SetCurrentDirectory(Dir);
            File.WriteAllText("conf.txt", Dir);
            Start = new FormStart();
        }

        public string DatasetFile(string name)
        {
            return Path.Combine(Dir, "database", name + ".sqlite");
        }

        /// <summary>
        /// Returns the first column of the first row. A query like SELECT COUNT(*) returns a long;
        /// a NULL result makes Convert throw.
        /// </summary>
        public long Count(string sql)
        {
            // Needs a dataset connection already opened on Start.
            using (var command = new SQLiteCommand(sql, Start.datasetConnection))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        public double Double(string sql)
        {
            using (var command = new SQLiteCommand(sql, Start.datasetConnection))
            {
                return Convert.ToDouble(command.ExecuteScalar());
            }
        }

        public void Exec(string sql)
        {
            using (var command = new SQLiteCommand(sql, Start.datasetConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The connection is closed and pools are cleared before the form is disposed, so pooled
        /// handles on the dataset file are released.
        /// </summary>
        public void Dispose()
        {
            Start.CloseDatasetConnection();
            SQLiteConnection.ClearAllPools();
            Start.Dispose();
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Matches on name and argument count only; with overloads of equal count, the first
            // one reflection lists is used.
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so tests see the exception the method itself
                // threw.
                throw ex.InnerException;
            }
        }

        public static object Get(object target, string field)
        {
            // An unknown field name makes GetField return null, and the call then fails with a
            // NullReferenceException.
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }

    /// <summary>
    /// Answers the modal boxes a job opens (message boxes, the year dialog): a UI timer closes
    /// each with the next queued answer (OK when none) and records its text.
    /// </summary>
    public class DialogAnswers : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public Func<Form, bool> Handle;
        /// <summary>Typed into the next file dialog's name box before Open/Save is clicked.</summary>
        public string FilePath;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it still fires while a modal dialog
        /// runs its own message loop.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        // Only the outermost of nested instances answers, so its Texts see every box.
        private static DialogAnswers outermost;

        public DialogAnswers(params DialogResult[] answers)
        {
            foreach (DialogResult answer in answers)
            {
                Answers.Enqueue(answer);
            }
            // The first instance made stays outermost until it is disposed.
            outermost = outermost ?? this;
            timer.Tick += (sender, e) => Tick();
            timer.Start();
        }

        private void Tick()
        {
            // Inner instances tick but do nothing, so their queued answers are never used.
            if (outermost != this)
            {
                return;
            }
            // Takes a snapshot because closing forms changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // A true result from Handle means the test dealt with the form, so the built-in
                // handling is skipped.
                if (form.Visible && Handle != null && Handle(form))
                {
                    continue;
                }
                if (form.Visible && form.GetType().Name == "DialogForm")
                {
                    List<Control> controls = All(form).ToList();
                    // Throws if the file dialog has no button with one of these captions.
                    Button accept = controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save" || b.Text == "OK");
                    // The editable combo box is the file-name box. A null FilePath leaves it
                    // empty.
                    ComboBox name = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (name != null)
                    {
                        name.Text = FilePath;
                    }
                    accept.PerformClick();
                }
                if (form.Visible && form.GetType().Name == "MessageBoxForm")
                {
                    // Joins the visible control texts with spaces, then adds the message text held
                    // in a private field.
                    Texts.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)) + " " + Text(form));
                    // Setting DialogResult closes the modal box. With an empty queue the answer is
                    // OK.
                    form.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Walks depth first, yielding each parent before its descendants.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static string Text(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            // Returns an empty string when the form type has no such field.
            return field == null ? "" : (string)field.GetValue(form);
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            // Disposing an inner instance leaves the outer one answering. Clearing the static
            // field lets the next instance become outermost.
            if (outermost == this)
            {
                outermost = null;
            }
        }
    }
}
