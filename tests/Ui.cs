using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CS.Base.Doc;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CS.Rescue.Map.Tests
{
    /// <summary>
    /// Drives the dialogs: answers, in turn, each modal window that comes up, from a WinForms Timer.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        /// <summary>
        /// There is one answer per modal window, taken in the order the windows are found.
        /// </summary>
        private readonly Queue<Action<Form>> _answers;
        private readonly HashSet<Form> _answered = new HashSet<Form>();
        /// <summary>
        /// A window is answered only once it is found quiet on two ticks in a row.
        /// </summary>
        private Form _quiet;
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A WinForms Timer ticks on this thread, so it runs inside each modal dialog's message
        /// loop.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// This list is shared by all tests and cleared by each new Ui, and the assembly runs tests
        /// one at a time.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        public Ui(params Action<Form>[] answers)
        {
            _answers = new Queue<Action<Form>>(answers);
            Messages.Clear();
            _timer.Tick += delegate
            {
                // The last open modal window not yet answered is the innermost one, such as a
                // message box over ObjectDefine.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !_answered.Contains(f));
                bool quiet = top != null && !Drawing(top);
                if (!quiet || top != _quiet)
                {
                    _quiet = quiet ? top : null;
                    return;
                }
                _answered.Add(top);
                Action<Form> answer = _answers.Count > 0 ? _answers.Dequeue() : Unexpected;
                // BeginInvoke lets the tick return first, so a modal window the answer opens is
                // met by later ticks.
                top.BeginInvoke(answer, top);
            };
            _timer.Start();
        }

        /// <summary>
        /// Mono's file dialog draws the thumbnails of its pictures on a thread that waits for this one while it holds
        /// the lock that closing the dialog takes: the drawing is stopped, and the dialog answered a tick after its lock is free.
        /// </summary>
        private static bool Drawing(Form form)
        {
            foreach (Control view in All(form))
            {
                FieldInfo field = view.GetType().GetField("thumbCreator", Hidden);
                object creator = field == null ? null : field.GetValue(view);
                if (creator == null)
                    continue;
                // Stopping the drawing first lets the lock come free. A held lock means trying
                // again on the next tick.
                creator.GetType().GetField("stopped", Hidden).SetValue(creator, true);
                object lockobject = creator.GetType().GetField("lockobject", Hidden).GetValue(creator);
                if (!Monitor.TryEnter(lockobject))
                    return true;
                Monitor.Exit(lockobject);
            }
            return false;
        }

        /// <summary>
        /// A window that no answer waits for is noted and closed, so that its test fails and does not hang.
        /// </summary>
        private static void Unexpected(Form form)
        {
            Messages.Add("unexpected " + form.GetType().Name);
            form.Close();
        }

        /// <summary>
        /// Answers a message box with the button named, keeping its text.
        /// </summary>
        public static Action<Form> Box(string button)
        {
            return box =>
            {
                Messages.Add((string)box.GetType().GetField("msgbox_text", Hidden).GetValue(box));
                // Button texts carry & for the access key, so "&Yes" matches "Yes".
                box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            };
        }

        /// <summary>
        /// Answers Mono's open-file dialog with a file.
        /// </summary>
        public static Action<Form> Pick(string file)
        {
            return dialog =>
            {
                Control label = All(dialog).First(c => c is Label && c.Text.StartsWith("File name"));
                // The combo box on the label's row, within 10 pixels, is the file name field.
                All(dialog).OfType<ComboBox>().First(c => c.Parent == label.Parent && Math.Abs(c.Top - label.Top) < 10).Text = file;
                All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            };
        }

        /// <summary>
        /// Runs the code as on a German system, which writes a comma for the decimal point.
        /// </summary>
        public static void InGerman(Action run)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                run();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        public static void Click(Control form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        /// <summary>
        /// The designer's working folder, emptied, with its Design\Entity\ folder.
        /// </summary>
        public static string NewExpPlugin()
        {
            string ep = CSF.Get(CSFolder.ExpPlugin);
            // The whole folder is deleted, so earlier tests leave nothing behind.
            if (Directory.Exists(ep))
                Directory.Delete(ep, true);
            Directory.CreateDirectory(ep + @"Design\Entity\");
            return ep;
        }

        public void Dispose()
        {
            // Answers still queued are dropped unchecked.
            _timer.Dispose();
        }
    }
}
