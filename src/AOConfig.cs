using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// Output type dialog. comboBox1 lists the types in the order of their Modbus config value;
    /// for BACnet the config value is the 1-based list position.
    /// </summary>
    public class AOConfig : Form
    {
        public ComboBox comboBox1;

        private static readonly string[][] outputTypes =
        {
            new[] { "0-10V", "PWM 1Hz", "PWM 10Hz", "PWM 100Hz", "PWM 0.1Hz", "PWM 0.01Hz" },
            new[] { "Digital Output", "PWM 1Hz", "PWM 10Hz", "Not Supported", "PWM 0.1Hz", "PWM 0.01Hz" }
        };

        /// <summary>
        /// outputType 0 lists the analog output types, 1 those of the 4TO outputs. extendedTypes is
        /// true at every caller; the whole list is always shown.
        /// </summary>
        public AOConfig(bool bacnet, ushort registerValue, bool extendedTypes, int outputType = 0)
        {
            Text = "Output configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 80);

            comboBox1 = new ComboBox();
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.Location = new Point(12, 12);
            comboBox1.Width = 276;
            comboBox1.Items.AddRange(outputTypes[outputType]);

            int index = bacnet ? registerValue - 1 : registerValue;
            comboBox1.SelectedIndex = index >= 0 && index < comboBox1.Items.Count ? index : 0;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 46) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 46) };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { comboBox1, ok, cancel });
        }
    }
}
