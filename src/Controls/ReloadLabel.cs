/*
 * A red warning label that becomes visible on a ReloadHighlight broadcast and hidden on
 * ReloadNormalize, ignoring other broadcast types.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator.Controls
{
    class ReloadLabel : Label, IControlBroadcastReceiver
    {
        public ReloadLabel() 
        {
            this.Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            this.ForeColor = Color.Red;
            // Text and colour are fixed here and only visibility changes later; Normalize keeps
            // the label hidden until a highlight broadcast arrives.
            this.Normalize();
        }

        public void BroadcastReceive(BroadcastType type)
        {
            switch(type)
            {
                case BroadcastType.ReloadHighlight:
                    this.Highlight();
                    break;
                case BroadcastType.ReloadNormalize:
                    this.Normalize();
                    break;
            }
        }

        void Highlight()
        {
            this.Visible = true;
        }

        void Normalize()
        {
            this.Visible = false;
        }
    }
}
