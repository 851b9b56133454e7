/*
 * Handlers for a register-editing form module. A bit command is sent as two register writes, first
 * with the chosen bit cleared and then with it set, and the background polling worker is paused
 * around them and restarted afterwards. Text boxes named after register keys mark their register
 * Blocked while focused. On leaving, the text is checked against the register's size: accepted
 * text marks the register Changed, and rejected text is rolled back using the value and status
 * saved on entry.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using MixConfigurator;
using MixConfigurator.Properties;

namespace MixConfigurator.Modules
{
    public partial class Module2D1B : Module
    {
        /// <summary>
        /// Status saved by textBoxEnter so that textBoxLeave can restore it when the typed text is
        /// rejected.
        /// </summary>
        private RegisterStatus statusBeforeEdit;
        /// <summary>
        /// Writes register regKey twice, first with bit SHL cleared and then with it set, with a
        /// pause between the writes. For example, with value 15 and SHL 3, it writes 15 &amp; ~8 =
        /// 7, then 7 | 8 = 15.
        /// </summary>
        private void sendHighToDevice(bool showWarning, string regKey, int SHL)
        {
            if (showWarning)
                if (MessageBox.Show("Are you sure to invoke selected command?", "Continue",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

            bool closeOnlineWorker = false;

            // CancelAsync only requests cancellation, so the worker may still be busy at the end
            // and would then not be restarted.
            if (onlineWorker.IsBusy)
            {
                closeOnlineWorker = true;
                onlineWorker.CancelAsync();
            }

            Reg bitCommandReg = registers[regKey];
            // A missing value is treated as 0.
            bitCommandReg.value = bitCommandReg.value ?? 0;

            // Going through ToString lets this parse both numbers and the text that textBoxLeave
            // stores. Non-numeric text makes Convert.ToInt32 throw.
            int newValue = Convert.ToInt32(bitCommandReg.value.ToString());
            newValue &= ~(1 << SHL);
            bitCommandReg.value = newValue;
            registers[regKey] = bitCommandReg;
            bool success = writeCommandTo2D1B(regKey);

            if (success)
            {
                // The pause is longer over TCP than over the other interfaces.
                Thread.Sleep(devInterface == DeviceInterface.TCP ? 750 : 250);

                newValue |= 1 << SHL;
                bitCommandReg.value = newValue;
                registers[regKey] = bitCommandReg;

                success = writeCommandTo2D1B(regKey);

                if (success)
                {
                    MessageBox.Show("Action sent successfully.", "Done", 
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Failed to send chosen action.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("Failed to send chosen action.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (closeOnlineWorker)
            {
                if (!onlineWorker.IsBusy)
                {
                    switchToOnlineButton.Checked = true;

                    if (switchToOnlineButton.Checked)
                    {
                        switchToOnlineButton.Text = "Switch To Offline";
                        switchToOnlineButton.Image = Resources.pause;
                            
                        onlineWorker.RunWorkerAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the pixel width of the widest item text in the combo's font, or 0 when it has no
        /// items.
        /// </summary>
        private int DropDownWidth(ComboBox myCombo)
        {
            int maxWidth = 0;
            int temp = 0;
            foreach (var obj in myCombo.Items)
            {
                temp = TextRenderer.MeasureText(obj.ToString(), myCombo.Font).Width;
                if (temp > maxWidth)
                {
                    maxWidth = temp;
                }
            }
            return maxWidth;
        }
        
        private void textBoxEnter(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            // Keeps the text from before the edit so an invalid entry can be put back on leave.
            oldValue = textBox.Text;

            var reg = registers[textBox.Name];
            statusBeforeEdit = reg.status;
            // Blocked marks the register as being edited while the box has focus.
            reg.status = RegisterStatus.Blocked;
            registers[textBox.Name] = reg;
        }

        private void textBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate) return;
            
            var textBox = sender as TextBox;
            var reg = registers[textBox.Name];

            // Sizes without a case here skip validation and are accepted as typed.
            switch (registers[textBox.Name].size)
            {
                case RegisterSize.u16:
                    ushort ucc;

                    if (!ushort.TryParse(textBox.Text, out ucc))
                    {
                        textBox.Text = oldValue;
                        reg.status = statusBeforeEdit;
                        registers[textBox.Name] = reg;
                        return;
                    }
                    break;

                case RegisterSize.s16:
                    short cc;

                    if (!short.TryParse(textBox.Text, out cc))
                    {
                        textBox.Text = oldValue;
                        reg.status = statusBeforeEdit;
                        registers[textBox.Name] = reg;
                        return;
                    }
                    break;

                case RegisterSize.u32:
                    uint ul;

                    if (!uint.TryParse(textBox.Text, out ul))
                    {
                        textBox.Text = oldValue;
                        reg.status = statusBeforeEdit;
                        registers[textBox.Name] = reg;
                        return;
                    }
                    break;

                case RegisterSize.s32:
                    int l;

                    if (!int.TryParse(textBox.Text, out l))
                    {
                        textBox.Text = oldValue;
                        reg.status = statusBeforeEdit;
                        registers[textBox.Name] = reg;
                        return;
                    }
                    break;
            }

            reg.status = RegisterStatus.Changed;
            // The value is stored as text, not as the parsed number.
            reg.value = textBox.Text; 
            registers[textBox.Name] = reg;
        }
    }
}
