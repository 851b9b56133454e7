using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module2D : Module
    {
        /// <summary>
        /// Lighting mode selected by the DIP switches of a DALI channel, PIR or lux input.
        /// </summary>
        private enum LightingMode
        {
            DALI,
            Digital,
            LLC
        }

        /// <summary>
        /// First control with this name anywhere on the panel, as T (null if it is another type).
        /// </summary>
        private T FindControl<T>(string name) where T : Control
        {
            return getControls().Controls.Find(name, true)[0] as T;
        }

        private void SetTextBoxValue(string controlName, string text)
        {
            FindControl<Control>(controlName).Text = text;
        }

        private void SetCheckBoxChecked(string controlName, bool value)
        {
            FindControl<CheckBox>(controlName).Checked = value;
        }

        private void SetLedActive(string controlName, bool value)
        {
            FindControl<SFAR.LED.LED>(controlName).Active = value;
        }

        private void SetComboBoxIndex(string controlName, int index)
        {
            FindControl<ComboBox>(controlName).SelectedIndex = index;
        }

        /// <summary>
        /// Bit of a register value; a register not read yet counts as 0.
        /// </summary>
        private bool ReadRegisterBit(string registerKey, int bit)
        {
            return (Convert.ToUInt32(registers[registerKey].value) & (1u << bit)) != 0;
        }

        /// <summary>
        /// Sets or clears one bit of the register value and marks the register Changed, so the
        /// next write sends it.
        /// </summary>
        private void SetRegisterBit(string registerKey, byte bit, bool value)
        {
            Reg r = registers[registerKey];
            int x = Convert.ToInt32(r.value);
            if (value)
                x |= 1 << bit;
            else
                x &= ~(1 << bit);
            r.value = x;
            r.status = RegisterStatus.Changed;
            registers[registerKey] = r;
        }

        /// <summary>
        /// The Update helpers refresh a control from a register only when ignoreLocked is set or
        /// the register is Unblocked, so a field being edited is left alone.
        /// </summary>
        private bool CanUpdate(string registerKey, bool ignoreLocked)
        {
            return ignoreLocked || registers[registerKey].status == RegisterStatus.Unblocked;
        }

        /// <summary>
        /// The control and the register share one name.
        /// </summary>
        private void UpdateTextBox(string sharedName, bool ignoreLocked)
        {
            if (CanUpdate(sharedName, ignoreLocked))
                SetTextBoxValue(sharedName, Convert.ToString(registers[sharedName].value));
        }

        /// <summary>
        /// The control and the register share one name; offset is added to the register value to
        /// give the combo box index.
        /// </summary>
        private void UpdateComboBox(string sharedName, bool ignoreLocked, int offset)
        {
            if (CanUpdate(sharedName, ignoreLocked))
                SetComboBoxIndex(sharedName, Convert.ToInt32(registers[sharedName].value) + offset);
        }

        private void UpdateCheckBox(string checkBoxName, string registerKey, int bit, bool ignoreLocked)
        {
            if (CanUpdate(registerKey, ignoreLocked))
                SetCheckBoxChecked(checkBoxName, ReadRegisterBit(registerKey, bit));
        }

        private void UpdateLED(string ledName, string registerKey, int bit, bool ignoreLocked)
        {
            if (CanUpdate(registerKey, ignoreLocked))
                SetLedActive(ledName, ReadRegisterBit(registerKey, bit));
        }

        /// <summary>
        /// Index 1 when the bit is set, 0 when it is clear.
        /// </summary>
        private void UpdateBinaryComboBox(string comboBoxName, string registerKey, int bit, bool ignoreLocked)
        {
            if (CanUpdate(registerKey, ignoreLocked))
                SetComboBoxIndex(comboBoxName, ReadRegisterBit(registerKey, bit) ? 1 : 0);
        }
    }
}
