/*
 * Push-style check box that stays checked and reads "ON" only while a mouse button is held, with a
 * repeating 10 ms timer running for that span.
 */
using System.Windows.Forms;
using System.Timers;

namespace MixConfigurator.Widgets.Components
{
    public class LongClickButton : CheckBox
    {
        /// <summary>
        /// Public so callers can attach Elapsed handlers; System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, so handlers that touch controls must marshal to the UI thread.
        /// </summary>
        public System.Timers.Timer loopTimer;

        public LongClickButton ()
        {
            loopTimer = new System.Timers.Timer();
            loopTimer.Interval = 10;
            loopTimer.Enabled = false;
            loopTimer.AutoReset = true;

            Appearance = Appearance.Button;

            MouseDown += mouseDownEvent;
            MouseUp += mouseUpEvent;
        }

        private void mouseDownEvent(object sender, MouseEventArgs e)
        {
            loopTimer.Enabled = true;
            (sender as CheckBox).Checked = true;
            (sender as CheckBox).Text = "ON";
        }

        private void mouseUpEvent(object sender, MouseEventArgs e)
        {
            loopTimer.Enabled = false;
            (sender as CheckBox).Checked = false;
            (sender as CheckBox).Text = "OFF";
        }
    }
}
