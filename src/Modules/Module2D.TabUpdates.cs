/*
 * Refreshes the Module2D form's tabs from the shared registers dictionary by reading register
 * values and pushing them into controls found by name, which usually share the register's name.
 * The ignoreLocked flag is passed down to each helper so that a forced refresh can write values
 * the helpers would otherwise skip. The PIR and lux tabs first read a dip-switch register and map
 * it through GetLightingMode. That mode then relabels the inputs and chooses which registers feed
 * the checkboxes and LEDs. SetControlsEnable is a separate recursive helper for enabling or
 * disabling whole control trees.
 */
using System;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module2D : Module
    {
        private void UpdateLLCTab(bool ignoreLocked)
        {
            UpdateComboBox("LLC_ZONE_COUNT", ignoreLocked, -1);
            // Covers two zones, and register names are 1-based, so i = 0 builds names ending in
            // _ZONE_1.
            for(int i = 0; i < 2; i++)
            {
                UpdateTextBox(String.Format("LLC_SETPOINT_ZONE_{0}", (i + 1)), ignoreLocked);
                UpdateFloatTextBox(String.Format("LLC_KP_ZONE_{0}", (i + 1)), ignoreLocked);
                UpdateFloatTextBox(String.Format("LLC_KI_ZONE_{0}", (i + 1)), ignoreLocked);
                UpdateFloatTextBox(String.Format("LLC_KD_ZONE_{0}", (i + 1)), ignoreLocked);
                if (i > 0) UpdateTextBox(String.Format("LLC_OFFSET_ZONE_{0}", (i + 1)), ignoreLocked);  // only update offset register for zones > 1
            }
        }

        private void UpdateFloatTextBox(string sharedName, bool ignoreLocked)
        {
            UpdateFloatTextBox(sharedName, sharedName, ignoreLocked);
        }

        /// <summary>
        /// Reinterprets the register's 32-bit integer bit pattern as an IEEE single-precision float
        /// rather than converting it numerically; for example a raw value of 0x3F800000 displays as
        /// 1.
        /// </summary>
        private void UpdateFloatTextBox(string controlName, string regName, bool ignoreLocked)
        {
            Reg rb = registers[regName];
            // A blocked register leaves the text box untouched unless the caller forces the
            // refresh.
            if (!ignoreLocked && rb.status == RegisterStatus.Blocked) return;

            byte[] bytes;

            switch (rb.size)
            {
                case RegisterSize.u32:
                    bytes = BitConverter.GetBytes((UInt32)rb.value);
                    break;
                case RegisterSize.s32:
                    bytes = BitConverter.GetBytes((Int32)rb.value);
                    break;
                // Registers of any other size leave the text box unchanged.
                default:
                    return;
            }

            // GetBytes and ToSingle use the same machine byte order, so the four bytes are read
            // back exactly as they were written.
            float convertedFloat = BitConverter.ToSingle(bytes, 0);
            FindControl<TextBox>(controlName).Text = convertedFloat.ToString();
        }
        
        private void UpdatePirSensorsTab(bool ignoreLocked)
        {
            UInt32 lightingMode = Convert.ToUInt32(registers["PIR_DIPSWITCH"].value);
            LightingMode lightMode = GetLightingMode(lightingMode);

            UpdatePirSensorLabels(lightMode);

            for (byte i = 0; i < noOfSI; i++)
            {
                UpdateTextBox(String.Format("PIR{0}_OFF_DELAY", i), ignoreLocked);
                UpdateTextBox(String.Format("PIR{0}_DIMM_TIME", i), ignoreLocked);
                UpdateTextBox(String.Format("PIR{0}_DIMM_LEVEL", i), ignoreLocked);
                UpdateLED(String.Format("PIR{0}_STATUS", i), "PIR_STATUS", i, ignoreLocked);
                UpdatePirTypeComboBox(String.Format("SI{0}_PIR_TYPE", i), ignoreLocked);
                // In LLC mode the blocking checkbox and flag LED come from bits 2 + i of shared DI
                // registers, which are bits 2 and 3 for the two inputs. Otherwise they come from
                // bit 3 of each input's own register and bit i of SI_FLAG.
                if (lightMode == LightingMode.LLC)
                {
                    UpdateCheckBox("SI_" + i + "_INPUT_BLOCKING", "DI_INPUT_BLOCKING", (byte)(2 + i), ignoreLocked);
                    UpdateLED(String.Format("SI{0}_FLAG", i), "PIR_DI_STATUS", (byte)(2 + i), ignoreLocked);
                }
                else
                {
                    UpdateCheckBox("SI_" + i + "_INPUT_BLOCKING", "SI_" + i + "_INPUT_BLOCKING", 3, ignoreLocked);
                    UpdateLED(String.Format("SI{0}_FLAG", i), "SI_FLAG", i, ignoreLocked);
                }
            }

            // Bit 2 set means input 1 drives both DALI channels, and bit 4 does the same for input
            // 2.
            string di1Mode = ReadRegisterBit("SI_CONTROL_MODE", 2) ? "DALI 1 + DALI 2" : "DALI 1 Only";
            SetTextBoxValue("SI0_CONTROL_MODE", di1Mode);

            string di2Mode = ReadRegisterBit("SI_CONTROL_MODE", 4) ? "DALI 1 + DALI 2" : "DALI 2 Only";
            SetTextBoxValue("SI1_CONTROL_MODE", di2Mode);
        }

        private void UpdateLuxSensorsTab(bool ignoreLocked)
        {
            UpdateLuxSensorLabels();

            for (byte i = 0; i < noOfLux; i++)
            {
                UpdateComboBox(String.Format("LUX_SENSOR_TYPE_{0}", i), ignoreLocked, 0);
                UpdateCheckBox(String.Format("LUX_SENSOR_ENABLE_{0}", i), "LUX_SENSOR_ENABLE", i, ignoreLocked);
                UpdateTextBox(String.Format("LUX_SENSOR_MIN_{0}", i), ignoreLocked);
                UpdateTextBox(String.Format("LUX_SENSOR_MAX_{0}", i), ignoreLocked);
                // Passing true refreshes the live reading even when its register is blocked.
                UpdateTextBox(String.Format("LUX_SENSOR_READ_{0}", i), true);
                SetTextBoxValue(String.Format("LUX_INPUT_VALUE_{0}", i), GetSIInputString(i));
            }
        }

        private string GetSIInputString(int inputIndex)
        {
            // The sensor type value is used directly as an index into LUX_SENSOR_UNITS, so a value
            // outside that array throws.
            int units = Convert.ToInt32(registers[String.Format("LUX_SENSOR_TYPE_{0}", inputIndex)].value);

            string si_unit = LUX_SENSOR_UNITS[units];
            string si_value;

            // Only the unit "mA" reads the current register, and every other unit reads the
            // voltage register. A current value of 12 would produce "12  mA", with two spaces
            // before the unit.
            if (si_unit == "mA")
                si_value = registers[String.Format("LUX_SENSOR_CURRENT_{0}", inputIndex)].value.ToString();
            else 
                si_value = registers[String.Format("LUX_SENSOR_VOLTAGE_{0}", inputIndex)].value.ToString();

            return si_value + "  " + si_unit;
        }

        private void UpdatePirSensorLabels(LightingMode lightingMode)
        {
            switch (lightingMode)
            {
                case LightingMode.LLC:
                    FindControl<Label>("PIR_LABEL_1").Text = "DI3";
                    FindControl<Label>("PIR_LABEL_2").Text = "DI4";
                    break;
                default:
                    FindControl<Label>("PIR_LABEL_1").Text = "SI1";
                    FindControl<Label>("PIR_LABEL_2").Text = "SI2";
                    break;
            }
        }

        private void UpdateLuxSensorLabels()
        {
            UInt32 lightingMode = Convert.ToUInt32(registers["LUX_DIPSWITCH"].value);
            LightingMode lightMode = GetLightingMode(lightingMode);

            switch (lightMode)
            {
                case LightingMode.LLC:
                    FindControl<Label>("LUX_INPUT_NAME_0").Text = "S1";
                    FindControl<Label>("LUX_INPUT_NAME_1").Text = "S2";
                    break;
                default:
                    FindControl<Label>("LUX_INPUT_NAME_0").Text = "-";
                    FindControl<Label>("LUX_INPUT_NAME_1").Text = "-";
                    break;
            }
        }

        private void UpdatePirTypeComboBox(string sharedName, bool ignoreLocked)
        {
            UpdatePirTypeComboBox(sharedName, sharedName, ignoreLocked);
        }

        private void UpdatePirTypeComboBox(string comboBoxName, string registerName, bool ignoreLocked)
        {
            Reg rb = registers[registerName];
            // Unlike the float helper, this passes only when the status is Unblocked, so any other
            // status is skipped unless the refresh is forced.
            if (ignoreLocked || rb.status == RegisterStatus.Unblocked)
            {
                // Maps the raw register byte to a combo box index by its position in
                // PIR_TYPE_REGISTER_VALUES. A byte missing from that array gives an IndexOf result
                // of -1, and a value too large for a byte makes Convert.ToByte throw.
                SetComboBoxIndex(comboBoxName, Array.IndexOf(PIR_TYPE_REGISTER_VALUES, Convert.ToByte(rb.value)));
            }
        }
        
        /// <summary>
        /// Recurses depth-first and sets Enabled only on leaf controls, so containers keep their
        /// own Enabled state.
        /// </summary>
        private void SetControlsEnable(Control control, bool enabledValue)
        {
            if (control.Controls.Count == 0)
            {
                control.Enabled = enabledValue;
                return;
            }

            foreach(Control childControl in control.Controls)
            {
                SetControlsEnable(childControl, enabledValue);
            }
        }
    }
}
