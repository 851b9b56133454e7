/*
 * Builds the plain dialogs as a two-column table: a label and a 220-pixel-wide control per row,
 * then an OK and Cancel row spanning both columns. A dialog calls Build once from
 * InitializeComponent and KeepOpenUnless from its OnFormClosing override before the base call,
 * which together keep it open after an OK with unparsable input.
 */
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Lays out the plain dialogs: one labelled control per row, then OK and Cancel.
    /// </summary>
    static class FormLayout
    {
        internal static void Build(Form form, string title, params (string label, Control control)[] rows)
        {
            TableLayoutPanel table = new TableLayoutPanel()
            {
                ColumnCount = 2,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = DockStyle.Fill,
                Padding = new Padding(8)
            };
            // With two columns, each label and its control fill one row, left then right.
            foreach ((string label, Control control) in rows)
            {
                control.Width = 220;
                table.Controls.Add(new Label() { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(control);
            }

            Button ok = new Button() { Text = "OK", Name = "okButton", DialogResult = DialogResult.OK };
            Button cancel = new Button() { Text = "Cancel", Name = "cancelButton", DialogResult = DialogResult.Cancel };
            // Right-to-left flow puts Cancel, the first added, at the right edge with OK to its
            // left.
            FlowLayoutPanel buttons = new FlowLayoutPanel() { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            table.Controls.Add(buttons);
            table.SetColumnSpan(buttons, 2);

            form.Controls.Add(table);
            // Enter and Escape close the dialog with these buttons' DialogResult, which
            // KeepOpenUnless then checks.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Text = title;
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// For a dialog's FormClosing: an OK whose fields do not parse shows the message and keeps
        /// the dialog open.
        /// </summary>
        internal static void KeepOpenUnless(Form form, FormClosingEventArgs e, bool valid, string message)
        {
            // Only an OK is checked; Cancel closes whatever the fields hold.
            if (form.DialogResult == DialogResult.OK && !valid)
            {
                MessageBox.Show(message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Cancelling the close keeps the dialog and its typed text for correction.
                e.Cancel = true;
            }
        }
    }
}
