/*
 * Label that shows a value as a percentage, for example 45 as "45 %", and turns forest green while
 * enabled.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MixConfigurator.Widgets.Components
{
    public class AnalogHandLabel : Label
    {
        private Color standardColor;

        public AnalogHandLabel(ushort state = 0)
        {
            // This call runs before standardColor is captured, so it assigns the field's default
            // colour; standardColor is then read back from ForeColor.
            setState(state, false);
            standardColor = this.ForeColor;
        }

        public void setState(ushort state, bool enabled = false)
        {
            if (enabled) ForeColor = Color.ForestGreen;
            else ForeColor = standardColor;
            Text = $"{state} %";
        }
    }
}
