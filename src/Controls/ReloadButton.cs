/*
 * A button that shows a red "! Reload Settings !" caption on a ReloadHighlight broadcast and
 * returns to the black "Reload Settings" caption on ReloadNormalize; other broadcast types leave
 * it unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator.Controls
{
    class ReloadButton : Button, IControlBroadcastReceiver
    {
        public ReloadButton()
        {
            // Starting in the normal state sets the caption before any broadcast arrives.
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
            this.Text = "! Reload Settings !";
            this.ForeColor = Color.Red;
        }

        void Normalize()
        {
            this.Text = "Reload Settings";
            this.ForeColor = Color.Black;
        }
    }
}
