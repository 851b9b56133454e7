/*
 * Copies register values loaded from a file or a Modbus device into the WinForms controls of one
 * settings page of this module. updateControlsWithDataFromFile picks a page by number, finds each
 * control by name anywhere in the control tree, and writes either the register value as text or
 * selected bits as checkbox states. silentUpdate is raised before any control is written and
 * lowered only after the switch, so every assignment happens while it is set. readControls does
 * nothing for this module.
 */
using System;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Reflection;

namespace MixConfigurator.Modules
{
    public partial class Module2D1B : Module
    {
        protected override void readControls()
        {
        }

        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            silentUpdate = true;

            // Find searches nested controls; indexing [0] throws if a named control is absent, so
            // every name below must exist on the page being shown.
            Control.ControlCollection controls = this.getControls().Controls;

            // Pages 0 to 6 are handled; any other page number writes nothing.
            switch (page)
            {
                case 0:
                    (controls.Find("DALI_1_BROADCAST_SETPOINT", true)[0] as TextBox).Text = registers["DALI_1_BROADCAST_SETPOINT"].value.ToString();
                    (controls.Find("DALI_1_FADE_RATE", true)[0] as TextBox).Text = registers["DALI_1_FADE_RATE"].value.ToString();
                    (controls.Find("DALI_1_FADE_TIME", true)[0] as TextBox).Text = registers["DALI_1_FADE_TIME"].value.ToString();
                    (controls.Find("DALI_1_POWER_ON_LEVEL", true)[0] as TextBox).Text = registers["DALI_1_POWER_ON_LEVEL"].value.ToString();
                    (controls.Find("DALI_1_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text = registers["DALI_1_SYSTEM_FAILURE_LEVEL"].value.ToString();
                    break;
                case 1:
                    (controls.Find("DALI_2_BROADCAST_SETPOINT", true)[0] as TextBox).Text = registers["DALI_2_BROADCAST_SETPOINT"].value.ToString();
                    (controls.Find("DALI_2_FADE_RATE", true)[0] as TextBox).Text = registers["DALI_2_FADE_RATE"].value.ToString();
                    (controls.Find("DALI_2_FADE_TIME", true)[0] as TextBox).Text = registers["DALI_2_FADE_TIME"].value.ToString();
                    (controls.Find("DALI_2_POWER_ON_LEVEL", true)[0] as TextBox).Text = registers["DALI_2_POWER_ON_LEVEL"].value.ToString();
                    (controls.Find("DALI_2_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text = registers["DALI_2_SYSTEM_FAILURE_LEVEL"].value.ToString();
                    break;
                case 2:
                    // On a device without the blind feature, page 2 is left untouched.
                    if(is2D1B)
                    {
                        (controls.Find("BLIND_STATE", true)[0] as TextBox).Text = registers["BLIND_STATE"].value.ToString();
                        (controls.Find("SLATS_STATE", true)[0] as TextBox).Text = registers["SLATS_STATE"].value.ToString();
                        (controls.Find("BLIND_OFF_DELAY", true)[0] as TextBox).Text = registers["BLIND_OFF_DELAY"].value.ToString();
                        (controls.Find("BLIND_UP_TIME", true)[0] as TextBox).Text = registers["BLIND_UP_TIME"].value.ToString();
                        (controls.Find("BLIND_DOWN_TIME", true)[0] as TextBox).Text = registers["BLIND_DOWN_TIME"].value.ToString();
                        (controls.Find("SLATS_OPENING_TIME", true)[0] as TextBox).Text = registers["SLATS_OPENING_TIME"].value.ToString();
                        (controls.Find("SLATS_NUMBER_OF_STEPS", true)[0] as TextBox).Text = registers["SLATS_NUMBER_OF_STEPS"].value.ToString();
                        (controls.Find("SLATS_BLOCKING_LOCAL", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["SLATS_BLOCKING_LOCAL"].value.ToString()));
                    } 
                    break;
                case 3:
                    // Sensor inputs are numbered from 0 here, while digital inputs below are
                    // numbered from 1.
                    for (int i = 0; i < noOfSI; i++)
                    {
                        // Register value 5 selects combo entry 0 and 6 selects entry 1; any other
                        // value leaves the current selection as it is.
                        switch (Convert.ToUInt16(registers[string.Format("SI{0}_PIR_TYPE", i)].value))
                        {
                            case 5: 
                                (controls.Find(string.Format("SI{0}_PIR_TYPE", i), true)[0] as ComboBox).SelectedIndex = 0; 
                                break;
                            case 6: 
                                (controls.Find(string.Format("SI{0}_PIR_TYPE", i), true)[0] as ComboBox).SelectedIndex = 1; 
                                break;
                        }
                        (controls.Find(string.Format("SI{0}_INPUT_BLOCKING", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers[string.Format("SI{0}_INPUT_BLOCKING", i)].value ?? (ushort)0) & (1 << 3));
                        (controls.Find(string.Format("PIR{0}_OFF_DELAY", i), true)[0] as TextBox).Text = registers[string.Format("PIR{0}_OFF_DELAY", i)].value.ToString();
                    }
                    break;
                case 4:
                    // All inputs share one register, one bit each: DI3 reads bit 2 (mask 4), so a
                    // value of 5 checks DI1 and DI3.
                    for (int i = 1; i <= noOfDI; i++)
                    {
                        (controls.Find(string.Format("DI{0}_INPUT_BLOCKING", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (ushort)0) & (1 << (i-1)));
                    }

                    (controls.Find("DI1_DIMMING", true)[0] as CheckBox).Checked = !Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (ushort)0) & (1 << 4));
                    (controls.Find("DI2_DIMMING", true)[0] as CheckBox).Checked = !Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (ushort)0) & (1 << 4));
                    break;
                case 5:
                    (controls.Find("WATCHDOG", true)[0] as TextBox).Text = registers["WATCHDOG"].value.ToString();
                    break;
                case 6:
                    (controls.Find("baudrate", true)[0] as TextBox).Text = registers["BOUD_RATE"].value.ToString();
                    (controls.Find("response", true)[0] as TextBox).Text = registers["REPLY_DELAY"].value.ToString();
                    break;
            }

            silentUpdate = false;
        }
    }
}
