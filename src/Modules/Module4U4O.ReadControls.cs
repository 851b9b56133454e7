/*
 * Copies the settings shown in the form's controls into the module's register tables, unless the
 * module is a BACnet one. Controls are found by name with a recursive search, and every named
 * control must exist, since each lookup takes the first match. Channel checkboxes and radio
 * buttons are packed into bitmasks with one bit per channel. Text fields are parsed as numbers,
 * and combo box indexes are mapped to register values. Each result replaces the value of its entry
 * in registers or specialRegisters.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace MixConfigurator.Modules
{
    public partial class Module4U4O : Module
    {
        protected override void readControls()
        {
            // When the module is a BACnet one, the method leaves every register untouched.
            if (!isBacnetModule)
            {
                Control.ControlCollection controls = getControls().Controls;

                // Digital stuff
                Reg register;
                ushort digitalOutput = 0;
                ushort digitalOutputOnPowerup = 0;
                // Channel i sets bit i, so checking DO0 and DO2 gives a mask of 5.
                for (byte i = 0; i < noOfDO; i++)
                {
                    if ((controls.Find(String.Format("DO{0}State", i), true)[0] as CheckBox).Checked)
                    {
                        digitalOutput |= (ushort)(1 << i);
                    }

                    if ((controls.Find(String.Format("DO{0}DefState", i), true)[0] as CheckBox).Checked)
                    {
                        digitalOutputOnPowerup |= (ushort)(1 << i);
                    }
                }
                register = registers["DIGITAL_OUTPUT"];
                register.value = digitalOutput;
                registers["DIGITAL_OUTPUT"] = register;

                register = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                register.value = digitalOutputOnPowerup;
                registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = register;

                // Universal inputs
                ushort resolution = 0;
                ushort block = 0;
                ushort digital = 0;
                // The keys are copied into a list first, so entries can be written back while
                // looping without enumerating the dictionary at the same time.
                List<string> keys = new List<string>(this.specialRegisters.Keys);
                foreach (string key in keys)
                {
                    Module.SpecialReg reg = this.specialRegisters[key];
                    // A special register whose control is not a TextBox is stored back with its
                    // value unchanged.
                    if (controls.Find(key, true)[0] is TextBox)
                    {
                        reg.value = (controls.Find(key, true)[0] as TextBox).Text;
                    }
                    specialRegisters[key] = reg;
                }
                for (byte i = 0; i < noOfUI; i++)
                {
                    // Register names count from 1 while control names count from 0, so control
                    // UI0Filter feeds register UI1_FILTER_CFG.
                    register = registers[String.Format("UI{0}_FILTER_CFG", i + 1)];
                    ushort result = 0;
                    // If the text does not parse, TryParse leaves 0, so an empty or invalid field
                    // writes 0.
                    ushort.TryParse((controls.Find(String.Format("UI{0}Filter", i), true)[0] as TextBox).Text, out result);
                    register.value = result;
                    registers[String.Format("UI{0}_FILTER_CFG", i + 1)] = register;

                    // A set resolution bit means the 16 option is selected for that input, and a
                    // clear bit means it is not.
                    if ((controls.Find(String.Format("UI{0}Resolution16", i), true)[0] as RadioButton).Checked)
                    {
                        resolution |= (ushort)(1 << (i));
                    }

                    if ((controls.Find(String.Format("UI{0}Block", i), true)[0] as CheckBox).Checked)
                    {
                        block |= (ushort)(1 << (i));
                    }

                    if ((controls.Find(String.Format("UI{0}Flag", i), true)[0] as CheckBox).Checked)
                    {
                        digital |= (ushort)(1 << (i));
                    }

                    register = registers[String.Format("UI{0}_TIME", i + 1)];
                    uint time = 0;
                    uint.TryParse((controls.Find(String.Format("UI{0}_TIME", i), true)[0] as TextBox).Text, out time);
                    register.value = time;
                    registers[String.Format("UI{0}_TIME", i + 1)] = register;
                }

                register = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                register.value = resolution;
                registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = register;

                register = registers["INPUT_BLOCKING"];
                register.value = block;
                registers["INPUT_BLOCKING"] = register;

                register = registers["DIGITAL_COMMAND"];
                register.value = digital;
                registers["DIGITAL_COMMAND"] = register;

                // RS485
                register = registers["USER_BAUDRATE"];
                ushort trgister = 0;
                ushort.TryParse((controls.Find("baudrate", true)[0] as TextBox).Text, out trgister);
                register.value = trgister;
                registers["USER_BAUDRATE"] = register;

                register = registers["STOP_BITS"];
                // The list position plus one becomes the low part, and bit 0x100 of the old
                // register value is kept. For example, index 1 with an old value of 0x101 gives
                // 0x102.
                register.value = (ushort)(((controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(register.value) & 0x100));
                registers["STOP_BITS"] = register;

                register = registers["DATA_BITS"];
                // The first list entry maps to 7 data bits and the second to 8.
                register.value = (ushort)((controls.Find("databits", true)[0] as ComboBox).SelectedIndex + 7);
                registers["DATA_BITS"] = register;

                register = registers["PARITY_BITS"];
                // The selected position is stored directly as the parity code.
                register.value = (ushort)(controls.Find("parity", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS"] = register;

                register = registers["RESPONSE_DELAY"];
                trgister = 0;
                ushort.TryParse((controls.Find("response", true)[0] as TextBox).Text, out trgister);
                register.value = trgister;
                registers["RESPONSE_DELAY"] = register;

                register = registers["WATCHDOG_TIME_CFG"];
                trgister = 0;
                ushort.TryParse((controls.Find("watchdog", true)[0] as TextBox).Text, out trgister);
                register.value = trgister;
                registers["WATCHDOG_TIME_CFG"] = register;
            }
        }
    }
}
