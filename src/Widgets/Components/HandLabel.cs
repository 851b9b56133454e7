/*
 * Label that shows a numeric mode code as AUTO, OFF, ON or PWM text with a matching colour, using
 * one mapping by default and another for the is4TO case.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MixConfigurator.Widgets.Components
{
    public class HandLabel : Label
    {
        private Color standardColor;

        /// <summary>
        /// As in the analog label, setState runs before standardColor is captured, so its AUTO
        /// branch assigns the field's default colour.
        /// </summary>
        public HandLabel(ushort state = 0)
        {
            setState(state);
            standardColor = this.ForeColor;
        }

        /// <summary>
        /// Mapping: 2 shows OFF in tomato, 3 shows ON in green, and any other value, including 0,
        /// shows AUTO in the standard colour.
        /// </summary>
        public void setState(ushort state)
        {
            switch (state)
            {
                case 2:
                    Text = "OFF";
                    ForeColor = Color.Tomato;
                    break;

                case 3:
                    Text = "ON";
                    ForeColor = Color.ForestGreen;
                    break;
                
                default:
                    Text = "AUTO";
                    ForeColor = standardColor;
                    break;
            }
        }

        /// <summary>
        /// When is4TO is false nothing changes, not even a fallback to the other overload; when
        /// true the codes shift, so 3 means OFF here but ON above, 2 means PWM and 4 means ON.
        /// </summary>
        public void setState(ushort state,bool is4TO)
        {
            if (!is4TO) return;
            switch (state)
            {
                case 2:
                    Text = "PWM";
                    ForeColor = Color.Orange;
                    break;

                case 3:
                    Text = "OFF";
                    ForeColor = Color.Tomato;
                    break;

                case 4:
                    Text = "ON";
                    ForeColor = Color.ForestGreen;
                    break;

                default:
                    Text = "AUTO";
                    ForeColor = standardColor;
                    break;
            } }
    }
}
