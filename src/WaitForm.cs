using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// A small "please wait" window. The window shows it modally on a thread of its own, ends it
    /// with Dispose from the UI thread and then aborts that thread. So Dispose closes it on its own
    /// thread, or, when it is not shown yet, makes it close as soon as it is, and waits until that
    /// thread has ended: its modal loop has then enabled again the forms it disabled, and the abort
    /// breaks into no window code (an abort inside an X call crashes Mono).
    /// </summary>
    public class WaitForm : Form
    {
        volatile bool closeRequested;
        readonly ManualResetEvent closed = new ManualResetEvent(false);
        readonly Thread uiThread = Thread.CurrentThread;
        Thread showingThread;

        public WaitForm(string message)
        {
            Label label = new Label()
            {
                Text = message,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            };
            Controls.Add(label);
            ClientSize = new Size(360, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Please wait";
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (closeRequested)
                Close();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            showingThread = Thread.CurrentThread;
            base.OnHandleCreated(e);
        }

        /// <summary>ShowDialog destroys the handle last, when the modal loop is over.</summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (!RecreatingHandle)
                closed.Set();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Thread.CurrentThread == uiThread && !closed.WaitOne(0))
            {
                closeRequested = true;
                try
                {
                    if (IsHandleCreated)
                        BeginInvoke(new Action(Close));
                }
                catch (Exception)
                {
                }
                if (closed.WaitOne(10000))
                    showingThread.Join(10000);
                return;
            }
            base.Dispose(disposing);
        }
    }
}
