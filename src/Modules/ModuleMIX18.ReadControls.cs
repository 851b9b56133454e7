/*
 * Copies the values typed or chosen in this module's form into its named registers. Text boxes
 * become numbers, groups of checkboxes become bit masks, and combo box positions become serial
 * settings. readControls works through digital inputs, digital outputs, universal inputs and
 * analog outputs, then the serial and watchdog fields, updating entries in the shared registers
 * collection.
 */
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class ModuleMIX18 : Module
    {
        protected override void readControls()
        {
            // BACnet modules skip the whole copy, so their registers keep whatever values they
            // already hold.
            if (!isBacnetModule)
            {
                // Find with true searches nested containers. Indexing [0] throws if no control has
                // that name, and the casts throw if the control is of another type, so names and
                // channel counts must match the built form.
                Control.ControlCollection c = getControls().Controls;

                ushort counterReset = 0;

                for (byte i = 0; i < noOfDI; i++)
                {
                    // Control names count from zero while register keys count from one: channel i
                    // = 0 reads DI0Counter and writes DI1_COUNTER.
                    Reg reg = registers[string.Format("DI{0}_COUNTER", i + 1)];
                    uint val = 0;
                    // TryParse leaves val at 0 when the text is empty, not numeric, negative or
                    // above uint range, so bad input silently clears the counter.
                    uint.TryParse(((TextBox)c.Find(string.Format("DI{0}Counter", i), true)[0]).Text, out val);
                    reg.value = val;
                    // The entry is copied out, changed and assigned back under the same key; if
                    // Reg is a value type, leaving out this assignment would lose the change.
                    registers[string.Format("DI{0}_COUNTER", i + 1)] = reg;

                    if (((CheckBox)c.Find(string.Format("DI{0}Reset", i), true)[0]).Checked)
                    {
                        // Channel i sets bit i, so ticking reset on DI0 and DI2 gives 0b101 = 5. A
                        // ushort mask only holds channels 0 to 15.
                        counterReset |= (ushort)(1 << i);
                    }
                }

                Reg r = registers["COUNTER_RESET_FLAG"];
                r.value = (ushort)counterReset;
                registers["COUNTER_RESET_FLAG"] = r;

                // Both masks are built in one pass: one holds the live output states, the other
                // the states applied at power-up.
                ushort digitalOutput = 0;
                ushort digitalOutputOnPowerUp = 0;

                for (byte i = 0; i < noOfDO; i++)
                {
                    if (((CheckBox)c.Find(string.Format("DO{0}State", i), true)[0]).Checked)
                    {
                        digitalOutput |= (ushort)(1 << i);
                    }

                    if (((CheckBox)c.Find(string.Format("DO{0}DefState", i), true)[0]).Checked)
                    {
                        digitalOutputOnPowerUp |= (ushort)(1 << i);
                    }
                }

                r = registers["DIGITAL_OUTPUT"];
                r.value = (ushort)digitalOutput;
                registers["DIGITAL_OUTPUT"] = r;

                r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                r.value = (ushort)digitalOutputOnPowerUp;
                registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;

                ushort resolution = 0;

                for (byte i = 0; i < noOfUI; i++)
                {
                    r = registers[string.Format("UI{0}_FILTER_CFG", i + 1)];
                    ushort val = 0;
                    // Filter settings are parsed as ushort, so anything outside 0 to 65535 or
                    // unparsable becomes 0.
                    ushort.TryParse(((TextBox)c.Find(string.Format("UI{0}Filter", i), true)[0]).Text, out val);
                    r.value = (ushort)val;
                    registers[string.Format("UI{0}_FILTER_CFG", i + 1)] = r;

                    // A checked 16-bit radio button sets the channel's bit; otherwise the bit
                    // stays clear.
                    if (((RadioButton)c.Find(string.Format("UI{0}Resolution16", i), true)[0]).Checked)
                    {
                        resolution |= (ushort)(1 << i);
                    }
                }

                r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                r.value = (ushort)resolution;
                registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;

                ushort analogOutput = 0;
                ushort analogOutputOnPowerUp = 0;

                for (byte i = 0; i < noOfAO; i++)
                {
                    if (((CheckBox)c.Find(string.Format("AO{0}State", i), true)[0]).Checked)
                    {
                        analogOutput |= (ushort)(1 << i);
                    }

                    // Each analog output takes both a current value and a power-up value from its
                    // own text boxes, plus matching bits in the two flag masks.
                    r = registers[string.Format("AO{0}_VALUE", i + 1)];
                    ushort aoVal = 0;
                    ushort.TryParse(((TextBox)c.Find(string.Format("AO{0}Value", i), true)[0]).Text, out aoVal);
                    r.value = (ushort)aoVal;
                    registers[string.Format("AO{0}_VALUE", i + 1)] = r;

                    if (((CheckBox)c.Find(string.Format("AO{0}DefState", i), true)[0]).Checked)
                    {
                        analogOutputOnPowerUp |= (ushort)(1 << i);
                    }

                    r = registers[string.Format("AO{0}_VALUE_ONPOWERUP", i + 1)];
                    aoVal = 0;
                    ushort.TryParse(((TextBox)c.Find(string.Format("AO{0}DefValue", i), true)[0]).Text, out aoVal);
                    r.value = (ushort)aoVal;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", i + 1)] = r;
                }

                r = registers["ANALOG_OUTPUT_FLAG"];
                r.value = (ushort)analogOutput;
                registers["ANALOG_OUTPUT_FLAG"] = r;

                r = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                r.value = (ushort)analogOutputOnPowerUp;
                registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = r;

                r = registers["USER_BAUDRATE"];
                ushort ushortVal = 0;
                ushort.TryParse(((TextBox)c.Find("baudrate", true)[0]).Text, out ushortVal);
                r.value = (ushort)ushortVal;
                registers["USER_BAUDRATE"] = r;

                r = registers["STOP_BITS"];
                // Combo index 0 maps to 1 stop bit and index 1 to 2.
                r.value = (ushort)(((ComboBox)c.Find("stopbits", true)[0]).SelectedIndex + 1);
                registers["STOP_BITS"] = r;

                r = registers["DATA_BITS"];
                // Index 0 maps to 7 data bits and index 1 to 8.
                r.value = (ushort)(((ComboBox)c.Find("databits", true)[0]).SelectedIndex + 7);
                registers["DATA_BITS"] = r;

                r = registers["PARITY_BITS"];
                // The parity code is the raw index. With no selection the index is −1, which
                // becomes 65535 under default unchecked arithmetic.
                r.value = (ushort)((ComboBox)c.Find("parity", true)[0]).SelectedIndex;
                registers["PARITY_BITS"] = r;

                r = registers["RESPONSE_DELAY"];
                ushortVal = 0;
                ushort.TryParse(((TextBox)c.Find("response", true)[0]).Text, out ushortVal);
                r.value = (ushort)ushortVal;
                registers["RESPONSE_DELAY"] = r;

                // The digital and analog output watchdogs are read from separate boxes, parsed
                // like the other ushort fields.
                r = registers["WATCHDOG-DO"];
                ushortVal = 0;
                ushort.TryParse(((TextBox)c.Find("watchdog_do", true)[0]).Text, out ushortVal);
                r.value = (ushort)ushortVal;
                registers["WATCHDOG-DO"] = r;

                r = registers["WATCHDOG-AO"];
                ushortVal = 0;
                ushort.TryParse(((TextBox)c.Find("watchdog_ao", true)[0]).Text, out ushortVal);
                r.value = (ushort)ushortVal;
                registers["WATCHDOG-AO"] = r;
            }
        }
    }
}
