/*
 * Text box that turns orange while it holds focus and white once focus leaves; read-only boxes
 * keep their colour.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MixConfigurator.Widgets.Components
{
    class BackColorChangingTextBox : TextBox
    {
        protected override void OnEnter(EventArgs e)
        {
            // Returning early skips base.OnEnter, so a read-only box also raises no Enter event.
            if (ReadOnly) return;
            base.OnEnter(e);
            this.BackColor = Color.Orange;
        }

        protected override void OnLeave(EventArgs e)
        {
            if (ReadOnly) return;
            base.OnLeave(e);
            this.BackColor = Color.White;
        }
    }
}
