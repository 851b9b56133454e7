/*
 * Table layout panel that asks for input focus for itself whenever it is clicked.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Widgets.Components
{
    class FocusableTableLayoutPanel : TableLayoutPanel
    {
        public FocusableTableLayoutPanel()
        {
            this.Click += new EventHandler((sender, args) => { (sender as Control).Focus(); });
        }
    }
}
