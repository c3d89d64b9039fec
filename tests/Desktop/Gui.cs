using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GCFirmwareUpdate;

namespace Tests.Desktop
{
    /// <summary>
    /// The desktop program's main window, shown on the test thread (under Xvfb) as Program.Main shows it,
    /// with the user's clicks. Instruments.xml is read from Application.StartupPath, so the runner must be
    /// started from the test output folder.
    /// </summary>
    internal sealed class MainWindow : IDisposable
    {
        public MainWindow()
        {
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
        }

        public MainForm Form { get; }

        public Stack<UserControl> Panels => Field<Stack<UserControl>>("m_panels");

        public T Field<T>(string name) =>
            (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        /// <summary>Clicks a home tile (gcPB, hsPB, wbOther), the help picture or a button.</summary>
        public void Click(string field) => Gui.Click(Field<Control>(field));

        /// <summary>Clicks the tile of the panel on top whose text is given.</summary>
        public void ClickTile(string text) => Gui.Click(Panels.Peek().Controls.Find(text, true).Single());

        public void Dispose() => Form.Dispose();
    }

    internal static class Gui
    {
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        public static int Tiles(Control panel) => All<NavigationPictureBox>(panel).Count();

        public static IEnumerable<T> All<T>(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T match) yield return match;
                foreach (T inner in All<T>(child)) yield return inner;
            }
        }

        /// <summary>Runs the test thread's messages until done() holds.</summary>
        public static void WaitFor(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException("waited " + seconds + " s");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// Answers each dialog the program opens (message boxes, the About box) as a user would, from
    /// another thread: the program's code is unchanged and waits for the answer as it does for the user.
    /// Keeps what each dialog said: its title, its message and its labels.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        public Dialogs(DialogResult answer)
        {
            Answer = answer;
            m_thread = new Thread(Watch) { IsBackground = true };
            m_thread.Start();
        }

        public DialogResult Answer { get; set; }

        /// <summary>Called with what a dialog said, after it is answered.</summary>
        public Action<string> Answered { get; set; }

        public List<string> Seen { get; } = new List<string>();

        public string All { get { lock (Seen) return string.Join("\n", Seen); } }

        public void Dispose()
        {
            m_stop = true;
            m_thread.Join();
        }

        private void Watch()
        {
            var handled = new HashSet<Form>();
            while (!m_stop)
            {
                Thread.Sleep(100);
                Form[] forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }

                foreach (Form dialog in forms.Where(f => f.Modal && handled.Add(f)))
                {
                    var message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog);
                    string said = dialog.Text + ": " + message + string.Join(" ", Gui.All<Label>(dialog).Select(l => l.Text));
                    lock (Seen) Seen.Add(said);
                    dialog.BeginInvoke((MethodInvoker)delegate
                    {
                        dialog.DialogResult = Answer;
                        dialog.Close();
                    });
                    Answered?.Invoke(said);
                }
            }
        }

        private readonly Thread m_thread;
        private volatile bool m_stop;
    }
}
