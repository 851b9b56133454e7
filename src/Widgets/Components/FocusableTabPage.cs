/*
 * Tab page that moves keyboard focus to itself whenever it is clicked.
 */
using System.Windows.Forms;

namespace MixConfigurator.Widgets.Components
{
    class FocusableTabPage : TabPage
    {
        public FocusableTabPage()
        {
            this.Click += (sender, args) => {
                (sender as Control).Focus();
            };
        }
    }
}
