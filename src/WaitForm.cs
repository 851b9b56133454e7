using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// A small "please wait" window. The window shows it modally on a thread of its own and ends it
    /// with Dispose from the UI thread, so Dispose closes it on its own thread, or, when it is not
    /// shown yet, makes it close as soon as it is. The window aborts that thread right after
    /// Dispose, so Dispose also enables again the forms the modal loop disabled.
    /// </summary>
    public class WaitForm : Form
    {
        bool closeRequested;
        List<Form> enabledForms = Application.OpenForms.Cast<Form>().Where(f => f.Enabled).ToList();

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
                foreach (Form form in enabledForms.Where(f => !f.IsDisposed))
                    form.Enabled = true;
                return;
            }
            base.Dispose(disposing);
        }
    }
}
