using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// The one UI thread of the test run: every form and panel the tests show is made and driven
    /// on it. Mono's WinForms posts every worker completion through one static control, made on
    /// the first thread that needed it; here it is this thread's.
    /// </summary>
    public static class Ui
    {
        static Control ui;

        static Control Thread()
        {
            if (ui == null)
            {
                var ready = new ManualResetEvent(false);
                var thread = new System.Threading.Thread(() =>
                {
                    ui = new Control();
                    ui.CreateControl();
                    typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, ui);
                    ready.Set();
                    Application.Run(new ApplicationContext());
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne();
            }
            return ui;
        }

        /// <summary>Runs on the UI thread and waits for it.</summary>
        public static void Do(Action action) => Thread().Invoke(action);
        public static T Do<T>(Func<T> func) => (T)Thread().Invoke(func);

        /// <summary>Starts an action that may open a modal dialog, without waiting for it.</summary>
        public static void Start(Action action) => Thread().BeginInvoke(action);

        /// <summary>Waits until the condition, read on the UI thread, holds; false if it never does.</summary>
        public static bool Wait(Func<bool> condition, int ms = 10000)
        {
            for (int i = 0; i < ms / 25 && !Do(condition); i++)
                System.Threading.Thread.Sleep(25);
            return Do(condition);
        }

        /// <summary>
        /// Closes every open form, dialogs first, until none is left (a dialog closed by force may
        /// make the code behind it open another).
        /// </summary>
        public static void CloseAll()
        {
            Wait(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                    form.Close();
                return Application.OpenForms.Count == 0;
            });
        }
    }

    /// <summary>
    /// A MainWindow on the run's UI thread (<see cref="Ui"/>), driven as a user would: its buttons
    /// and menu items are clicked on that thread, and the modal dialogs they open are found among
    /// the open forms, filled in and confirmed.
    /// </summary>
    public sealed class WindowUnderTest : IDisposable
    {
        public MainWindow Window;
        readonly List<string> messages = new List<string>();

        public WindowUnderTest()
        {
            Ui.Do(() =>
            {
                Window = new MainWindow();
                Window.Show();
            });
        }

        public TreeView Tree => Get<TreeView>("deviceTreeView");
        /// <summary>Texts of the devices under a root, in tree order.</summary>
        public string[] Devices(int root) => Do(() => Tree.Nodes[root].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
        public TreeNode Node(int root, int index = -1) => Do(() => index < 0 ? Tree.Nodes[root] : Tree.Nodes[root].Nodes[index]);

        /// <summary>Runs on the UI thread and waits for it.</summary>
        public void Do(Action action) => Ui.Do(action);
        public T Do<T>(Func<T> func) => Ui.Do(func);

        /// <summary>Starts an action that opens a modal dialog, without waiting for it.</summary>
        public void Start(Action action) => Ui.Start(action);

        public T Get<T>(string field) => (T)typeof(MainWindow).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Window);
        public void Set(string field, object value) => typeof(MainWindow).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Window, value);

        /// <summary>Clicks a toolbar button of the window (field name).</summary>
        public void Click(string button)
        {
            Assert.True(Do(() => Window.Enabled), "window disabled; " + State());
            Start(() => Get<ToolStripButton>(button).PerformClick());
        }

        /// <summary>
        /// Right-clicks the node as the user would and clicks the context-menu item with this text.
        /// </summary>
        public void Menu(TreeNode node, string item)
        {
            Assert.True(Do(() => Window.Enabled), "window disabled; " + State());
            Set("moduleMenu", null);
            Start(() =>
            {
                Tree.SelectedNode = node;
                node.EnsureVisible();
                var bounds = node.Bounds;
                typeof(MainWindow).GetMethod("treeView1_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Window, new object[] { Tree, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + bounds.Height / 2, 0) });
            });
            WaitUntil(() => Get<ContextMenu>("moduleMenu") != null);
            // The menu closes before the clicked item's handler runs, as when a user clicks it.
            Do(() => typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<ContextMenu>("moduleMenu"), null));
            if (item != null)
                Start(() => Get<ContextMenu>("moduleMenu").MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick());
        }

        /// <summary>Texts of the items of the context menu of the node.</summary>
        public string[] MenuItems(TreeNode node)
        {
            Menu(node, null);
            return Do(() => Get<ContextMenu>("moduleMenu").MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
        }

        /// <summary>Waits for an open dialog of the type.</summary>
        public T Dialog<T>(Func<T, bool> match = null) where T : Form
        {
            for (int i = 0; i < 400; i++)
            {
                T form = Do(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))));
                if (form != null)
                    return form;
                Thread.Sleep(25);
            }
            throw new TimeoutException("no " + typeof(T).Name + "; " + State());
        }

        /// <summary>Sets the named text or combo field of the dialog.</summary>
        public void Fill(Form dialog, string control, string text) => Do(() => dialog.Controls.Find(control, true).Single().Text = text);

        /// <summary>Chooses the item of the named drop-down list of the dialog.</summary>
        public void Choose(Form dialog, string control, string item) => Do(() => ((ComboBox)dialog.Controls.Find(control, true).Single()).SelectedItem = item);

        /// <summary>Presses the dialog's OK button.</summary>
        public void Ok(Form dialog) => Start(() => ((Button)dialog.Controls.Find("okButton", true).Single()).PerformClick());

        /// <summary>
        /// Waits for a message box, answers it and returns its text.
        /// </summary>
        public string Message(DialogResult answer = DialogResult.OK)
        {
            Form box = Dialog<Form>(f => f.GetType().Name == "MessageBoxForm");
            string text = Do(() => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            messages.Add(text);
            Start(() => box.DialogResult = answer);
            WaitUntil(() => !box.Visible);
            return text;
        }

        /// <summary>Answers the open file dialog with the path.</summary>
        public void FileDialog(string path)
        {
            Form form = Dialog<Form>(f => f.GetType().FullName.Contains("CommonDialog+DialogForm"));
            Do(() =>
            {
                var all = new List<Control>();
                Action<Control> walk = null;
                walk = c => { all.Add(c); foreach (Control child in c.Controls) walk(child); };
                walk(form);
                all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Start(() => all.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick());
            });
        }

        string State() => "open: " + Do(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Text + (f.Visible ? "" : "(hidden)"))))
            + "; messages: " + string.Join(" | ", messages);

        public void WaitUntil(Func<bool> condition, int ms = 10000)
        {
            Assert.True(Ui.Wait(condition, ms), "condition not reached; " + State());
        }

        /// <summary>Closes the window and any dialog a failed test left open.</summary>
        public void Dispose()
        {
            Ui.CloseAll();
            Ui.Do(Window.Dispose);
        }
    }
}
