using System;
using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// A small "please wait" window. The window shows it modally on a thread of its own and ends it
    /// with Dispose from the UI thread, so Dispose closes it on its own thread, or, when it is not
    /// shown yet, makes it close as soon as it is.
    /// </summary>
    public class WaitForm : Form
    {
        bool closeRequested;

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

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsHandleCreated)
            {
                closeRequested = true;
                return;
            }
            if (disposing && InvokeRequired)
            {
                try
                {
                    Invoke(new Action(Close));
                }
                catch (Exception)
                {
                }
                return;
            }
            base.Dispose(disposing);
        }
    }
}
