/*
 * Builds the module's whole configuration screen in one pass: a tab control with a universal-input
 * page, a relay-output page and a communication or device-information page, handed to addControl
 * at the end. Editable controls are tied to entries in the registers dictionary, or
 * specialRegisters for Modbus COV increments, through event handlers that build a key from the
 * control's name, change the entry's value and status, and store it back. The handlers branch on
 * isBacnetModule. Modbus packs per-input flags into one bit-mask register, while BACnet keeps one
 * register per input and counts enumerations from 1. Handlers find sibling controls again by name
 * with Controls.Find, so the name formats used here are lookup keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using MixConfigurator.Widgets.Components;
using MixConfigurator.Modules;

namespace MixConfigurator.Modules
{
    public partial class Module4U4O : Module
    {
        /// <summary>
        /// Reads noOfUI and noOfDO to size the loops, rows and bit masks, and reads isBacnetModule,
        /// isIpModule and isBacNetSlave to choose which rows exist, so those fields must be set
        /// before this runs. On BACnet modules bacDevice is dereferenced while the page is built,
        /// and so is bacnetClient on BACnet IP modules. Handlers resolve other controls with
        /// getControls().Controls.Find(name, true)[0], so each looked-up name must belong to
        /// exactly the intended control, or the first match wins.
        /// </summary>
        protected void CreateControls()
        {
            createPanel();

            /////////////
            // TabControl
            /////////////
            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;

            // Keeps currentPage equal to the selected tab's index. Pages are added in this order:
            // 0 for Universal Inputs, 1 for Relay Outputs and 2 for the communication page, so
            // inserting a page earlier shifts these numbers.
            tc.SelectedIndexChanged += (a, b) =>
            {
                currentPage = tc.SelectedIndex;
            };

            #region Universal Inputs Config Tab
            /////////////////////////////
            // Universal Inputs Config Tab
            /////////////////////////////
            TabPage tpUI = new FocusableTabPage();
            tpUI.Name = "tpUI";
            tpUI.Text = "Universal Inputs";
            // AutoScroll lets the page scroll when the two input tables are wider or taller than
            // the tab, which happens as noOfUI grows.
            tpUI.AutoScroll = true;
            tc.TabPages.Add(tpUI);
            
            // Outer one-column table that stacks the settings table in row 0 and the special-modes
            // table in row 1, as added near the end of this region.
            TableLayoutPanel tlpUI = new FocusableTableLayoutPanel();
            tlpUI.Name = "tlpUI";
            tlpUI.AutoSize = true;
            tlpUI.ColumnCount = 1;
            tlpUI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tlpUI.Padding = new Padding(1);
            tlpUI.Location = new Point(0, 0);
            tlpUI.RowCount = 2;
            tlpUI.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // Ten columns, one for each field the loop places per input: name, state LED, voltage,
            // temperature, resistance, sensor type, Configure button, filter, the resolution pair
            // and the COV increment.
            TableLayoutPanel tlpUIsettings = new TableLayoutPanel();
            tlpUIsettings.Name = "tlpUiSettings";
            tlpUIsettings.AutoSize = true;
            tlpUIsettings.ColumnCount = 10;
            tlpUI.RowCount = 1 + noOfUI;
            for (int i = 0; i < tlpUIsettings.ColumnCount; i++) tlpUIsettings.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            for (int i = 0; i < tlpUIsettings.RowCount; i++) tlpUIsettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // Nine columns per input: name, block toggle, mode list, command toggle, time,
            // setpoint box and its unit label, then difference box and its unit label.
            TableLayoutPanel tlpUIspecialmodes = new TableLayoutPanel();
            tlpUIspecialmodes.Name = "tlpUiSpecialModes";
            tlpUIspecialmodes.AutoSize = true;
            tlpUIspecialmodes.ColumnCount = 9;
            tlpUIspecialmodes.RowCount = 1 + noOfUI;
            for (int i = 0; i < tlpUIspecialmodes.ColumnCount; i++) tlpUIspecialmodes.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            for (int i = 0; i < tlpUIspecialmodes.RowCount; i++) tlpUIspecialmodes.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // TLP UI settings headers
            int x = 0;

            // x is the running column index for the header row. Each header is added at x++, so
            // the next one lands one column to the right.
            Label labelHdr;
            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            // This first label has no text and sits at row 0. Because x is not advanced here, the
            // Input Name header below also goes into column 0, one row lower at row 1, where every
            // other header sits.
            tlpUIsettings.Controls.Add(labelHdr, x, 0);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Input Name";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            // The embedded \n breaks the caption into two lines, which keeps the column narrow for
            // the LED beneath it.
            labelHdr.Text = "Input\nState";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Voltage";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Temperature";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Resistance";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Actual Type";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Configuration";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            // The unit in brackets tells the user the filter box below expects seconds. The value
            // is stored as typed, with no conversion.
            labelHdr.Text = "Filter [s]";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Resolution";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            // Heads the column of UCI boxes. On Modbus modules their values go into
            // specialRegisters, and on BACnet modules into registers.
            labelHdr.Text = "BACnet COV \nIncrement";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIsettings.Controls.Add(labelHdr, x++, 1);

            // TLP UI special modes headers
            x = 0;
            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            // Same layout in the second table: a blank label at row 8 and headers at row 9, above
            // the rows the loop gives each input after y += 8.
            tlpUIspecialmodes.Controls.Add(labelHdr, x, 8);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Input Name";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Block Input";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            // Heads the list whose selected index becomes the input-mode register value. BACnet
            // adds 1 to that index.
            labelHdr.Text = "Input Mode";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Command";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Mode Time";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Setpoint";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpUIspecialmodes.Controls.Add(labelHdr, x++, 9);

            labelHdr = new Label();
            labelHdr.AutoSize = true;
            labelHdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            labelHdr.Text = "Difference";
            labelHdr.TextAlign = ContentAlignment.MiddleCenter;
            // ++x instead of x++ skips column 6, which holds the setpoint unit label in each input
            // row. Difference therefore lands in column 7, above the hysteresis box, and the unit
            // label after it takes column 8.
            tlpUIspecialmodes.Controls.Add(labelHdr, ++x, 9);




            // One row per universal input in each table. Control names carry the 0-based index i
            // (UI0..., UI1...), while display text and register keys use i + 1. Handlers recover i
            // by reading a single character at a fixed offset in their own name, so the scheme
            // holds for indices 0 to 9 only.
            for (int i = 0; i < noOfUI; i++)
            {
                #region UI settings
                x = 0;
                // Row for input i in the settings table is i + 3, so UI 1 sits in row 3 and UI 4
                // in row 6, below the headers in row 1.
                int y = i + 3;

                //////////////////
                // UI labels
                //////////////////
                Label lUIname = new Label();
                lUIname.AutoSize = true;
                lUIname.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // Name and caption are 1-based (UIName1, "UI 1"). The matching label in the
                // special-modes table gets the same name, so a Find on this name would return two
                // controls.
                lUIname.Name = string.Format("UIName{0}", i + 1);
                lUIname.Text = string.Format("UI {0}", i + 1);
                lUIname.TextAlign = ContentAlignment.MiddleCenter;
                tlpUIsettings.Controls.Add(lUIname, x++, y);

                //////////////////////////
                // UI state indicator LED
                //////////////////////////
                SFAR.LED.LED lUIstate = new SFAR.LED.LED();
                // Only the LED's name and on-colour are set here. The name UI{i}State, for example
                // UI0State for the first input, is how the LED is found again.
                lUIstate.Name = string.Format("UI{0}State", i);
                lUIstate.ColorOn = Color.LimeGreen;
                lUIstate.Anchor = AnchorStyles.None;
                tlpUIsettings.Controls.Add(lUIstate, x++, y);

                //////////////////
                // UI Voltage
                //////////////////
                Label lUIvoltage = new Label();
                lUIvoltage.AutoSize = true;
                lUIvoltage.TextAlign = ContentAlignment.MiddleCenter;
                lUIvoltage.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // The names UI{i}Voltage, UI{i}Temperature and UI{i}Resistance identify these
                // labels. The Configure handler below finds the temperature label through its name
                // to rewrite it.
                lUIvoltage.Name = string.Format("UI{0}Voltage", i);
                // Placeholder caption shown until something writes a reading into the label.
                lUIvoltage.Text = "0 mV";
                tlpUIsettings.Controls.Add(lUIvoltage, x++, y);

                //////////////////
                // UI Temperature
                //////////////////
                Label lUItemperature = new Label();
                lUItemperature.AutoSize = true;
                lUItemperature.TextAlign = ContentAlignment.MiddleCenter;
                lUItemperature.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                lUItemperature.Name = string.Format("UI{0}Temperature", i);
                lUItemperature.Text = "0 °C";
                tlpUIsettings.Controls.Add(lUItemperature, x++, y);

                ////////////////////
                // UI Resistance
                ////////////////////
                Label lUIresistance = new Label();
                lUIresistance.AutoSize = true;
                lUIresistance.TextAlign = ContentAlignment.MiddleCenter;
                lUIresistance.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                lUIresistance.Name = string.Format("UI{0}Resistance", i);
                lUIresistance.Text = "0 Ω";
                lUIresistance.Width = 20;
                tlpUIsettings.Controls.Add(lUIresistance, x++, y);

                ////////////////////
                // UI Type label
                ////////////////////
                Label lUItype = new Label();
                lUItype.AutoSize = true;
                lUItype.TextAlign = ContentAlignment.MiddleCenter;
                lUItype.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // UI{i}CfgLbl is the name the Configure handler uses to write the chosen sensor's
                // list text back into this label.
                lUItype.Name = string.Format("UI{0}CfgLbl", i);
                // Starts with the default sensor name from UIConfig.SensorTypes, so the column is
                // never blank before a configuration is chosen.
                lUItype.Text = UIConfig.SensorTypes.DefaultSensorName;
                tlpUIsettings.Controls.Add(lUItype, x++, y);

                /////////////
                // UI Config
                /////////////
                Button bUIconfig = new Button();
                bUIconfig.Anchor = (
                    AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // The click handler reads the digit at offset 2 of UI{i}Cfg to know which input
                // was clicked.
                bUIconfig.Name = string.Format("UI{0}Cfg", i);
                bUIconfig.Text = "Configure";
                // Opens the UIConfig dialog for one input. On OK it stores the choice in
                // UI{n}_TEMP_CFG (n = index + 1), puts the selected text into the type label,
                // recomputes the input's temperature unit, and refreshes the temperature label and
                // the setpoint and difference unit labels. Any other dialog result leaves both the
                // register and the labels as they were.
                bUIconfig.Click += (s, e) =>
                {
                    // Example: for the button named UI2Cfg, Substring(2, 1) gives "2", so UIno is
                    // 2. The register key becomes UI3_TEMP_CFG, while label lookups use 2, as in
                    // UI2CfgLbl.
                    short UIno = Convert.ToInt16((s as Button).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_TEMP_CFG", UIno + 1)];
                    UIConfig cfgDlg;
                    if (!isBacnetModule)
                    {
                        // Modbus path: the dialog starts from the register's current value.
                        // Convert.ToUInt16 on a null value returns 0, so an unread register opens
                        // with 0.
                        cfgDlg = new UIConfig(false, Convert.ToUInt16(r.value), firmwareVersion);
                        if (cfgDlg.ShowDialog() == DialogResult.OK)
                        {
                            // The list position is not stored directly. SensorTypes maps the combo
                            // box index to the Modbus register value.
                            r.value = UIConfig.SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(cfgDlg.comboBox1.SelectedIndex);
                            // When the mapped value is below 128 and the dialog's check box is
                            // ticked, 128 is added, which sets bit 7: a mapped 5 becomes 133. A
                            // value of 128 or more is left alone, so the bit is never added twice.
                            if (Convert.ToUInt16(r.value) < 128 && cfgDlg.checkBox1.Checked)
                                r.value = Convert.ToUInt16(r.value) + 128;

                            // The edited entry is written back under the same key with status
                            // Changed.
                            r.status = RegisterStatus.Changed;
                            registers[string.Format("UI{0}_TEMP_CFG", UIno + 1)] = r;

                            (getControls().Controls.Find(string.Format("UI{0}CfgLbl", UIno), true)[0] as Label).Text = cfgDlg.comboBox1.SelectedItem.ToString();

                            // The unit is derived from the new register value, with the current
                            // unit passed in as well. The temperature label then shows the raw
                            // temperature register divided by 10.0 plus the unit: a raw 215 with
                            // °C shows "21.5 °C", and a missing value shows "0". The same unit
                            // string then replaces the setpoint and difference unit labels.
                            universalInputTemperatureUnits[UIno] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(Convert.ToUInt16(r.value), universalInputTemperatureUnits[UIno]);
                            (getControls().Controls.Find(string.Format("UI{0}Temperature", UIno), true)[0] as Label).Text = string.Format("{0} {1}", (Convert.ToInt64(registers[string.Format("UI{0}_TEMP", UIno)].value ?? 0) / 10.0), universalInputTemperatureUnits[UIno]);

                            (getControls().Controls.Find(string.Format("UniversalInput{0}Setpoint", UIno), true)[0] as Label).Text = universalInputTemperatureUnits[UIno];
                            (getControls().Controls.Find(string.Format("UniversalInput{0}Difference", UIno), true)[0] as Label).Text = universalInputTemperatureUnits[UIno];
                        }
                    }
                    else
                    {
                        // BACnet path: if the register has no value yet, the dialog is built with
                        // 127 instead of the register contents.
                        if (r.value != null)
                            cfgDlg = new UIConfig(true, Convert.ToUInt16(r.value), firmwareVersion);
                        else
                            cfgDlg = new UIConfig(true, 127, firmwareVersion);

                        if (cfgDlg.ShowDialog() == DialogResult.OK)
                        {
                            // BACnet stores the list position plus one, so the first entry is
                            // written as 1 and the fifth as 5. No bit-7 step is applied on this
                            // path.
                            r.value = cfgDlg.comboBox1.SelectedIndex + 1;

                            r.status = RegisterStatus.Changed;
                            registers[string.Format("UI{0}_TEMP_CFG", UIno + 1)] = r;

                            (getControls().Controls.Find(string.Format("UI{0}CfgLbl", UIno), true)[0] as Label).Text = cfgDlg.comboBox1.SelectedItem.ToString();

                            // The unit comes from the BACnet-specific helper. The temperature
                            // label then shows the UI{n} register's value as it stands, not
                            // divided by 10, or "0" when that register has no value.
                            universalInputTemperatureUnits[UIno] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(Convert.ToUInt16(r.value), universalInputTemperatureUnits[UIno]);

                            (getControls().Controls.Find(string.Format("UI{0}Temperature", UIno), true)[0] as Label).Text = string.Format("{0} {1}", registers[string.Format("UI{0}", UIno + 1)].value ?? "0", universalInputTemperatureUnits[UIno]);

                            (getControls().Controls.Find(string.Format("UniversalInput{0}Setpoint", UIno), true)[0] as Label).Text = universalInputTemperatureUnits[UIno];
                            (getControls().Controls.Find(string.Format("UniversalInput{0}Difference", UIno), true)[0] as Label).Text = universalInputTemperatureUnits[UIno];
                        }
                    }
                };
                tlpUIsettings.Controls.Add(bUIconfig, x++, y);

                ///////////////////
                // UI Filter Time
                ///////////////////
                TextBox tbUIfilter = new BackColorChangingTextBox();
                tbUIfilter.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // UI{i}Filter; the Enter and Leave handlers read the index back from offset 2 and
                // address UI{n}_FILTER_CFG with n = index + 1.
                tbUIfilter.Name = string.Format("UI{0}Filter", i);
                tbUIfilter.Text = "0";
                tbUIfilter.Width = 20;
                tlpUIsettings.Controls.Add(tbUIfilter, x++, y);

                ////////////////////////
                // UI Filter Time onEnter
                ////////////////////////
                tbUIfilter.Enter += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    // Gaining focus marks the filter register Blocked for as long as the box is
                    // being edited. Leave replaces that status with Changed.
                    Reg r = registers[string.Format("UI{0}_FILTER_CFG", UIno + 1)];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_FILTER_CFG", UIno + 1)] = r;
                };

                ////////////////////////
                // UI Filter Time onLeave
                ////////////////////////
                tbUIfilter.Leave += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_FILTER_CFG", UIno + 1)];
                    r.status = RegisterStatus.Changed;
                    ushort adr = 0;
                    // Text that isn't a whole number from 0 to 65535 leaves adr at 0, so "abc",
                    // "-1", "2.5" and "70000" all store 0. The status becomes Changed whether or
                    // not the parse succeeded.
                    UInt16.TryParse((s as TextBox).Text, out adr);
                    r.value = adr;
                    registers[string.Format("UI{0}_FILTER_CFG", UIno + 1)] = r;
                };

                /////////////////////
                // UI Resolution
                /////////////////////
                TableLayoutPanel tlpUIresolution = new TableLayoutPanel();
                // A two-column inner table holds the 12-bit and 16-bit radio buttons side by side.
                // Because both share this container, WinForms treats them as one exclusive group.
                tlpUIresolution.AutoSize = true;
                tlpUIresolution.ColumnCount = 2;
                tlpUIresolution.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tlpUIresolution.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tlpUIresolution.Padding = new Padding(1);
                tlpUIresolution.Location = new Point(0, 0);
                tlpUIresolution.RowCount = 1;
                tlpUIresolution.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                RadioButton rbUIresolution12 = new RadioButton();
                rbUIresolution12.AutoSize = true;
                rbUIresolution12.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                rbUIresolution12.Name = string.Format("UI{0}Resolution12", i);
                // 12 bit starts checked. This happens before CheckedChanged is attached, so it
                // changes no register.
                rbUIresolution12.Checked = true;
                rbUIresolution12.Text = "12 bit";
                // Only the 12-bit button has a handler. Because the pair is exclusive, any switch
                // between 12 and 16 bit checks or unchecks this button and fires CheckedChanged
                // here, so one handler covers both directions.
                rbUIresolution12.CheckedChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    Control.ControlCollection controls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus: UNIVERSAL_INPUT_RESOLUTION_FLAG is rebuilt from every input's
                        // 16-bit button, one bit per input. Inputs 0 and 2 at 16 bit give 0b101 =
                        // 5. The mask is a ushort, so only inputs 0 to 15 can set a bit.
                        ushort value = 0x0000;
                        for (byte iterator = 0; iterator < noOfUI; iterator++)
                            if ((controls.Find(string.Format("UI{0}Resolution16", iterator), true)[0] as RadioButton).Checked) value |= (ushort)(1 << iterator);

                        Reg r = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = r;
                    }
                    else
                    {
                        // BACnet: each input has its own UI{n}_RESOLUTION register, n = index + 1,
                        // written as 1 for 12 bit and 2 for 16 bit. The button UI1Resolution12
                        // therefore updates UI2_RESOLUTION.
                        string number = (s as RadioButton).Name.Substring(2, 1);
                        Reg r = registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(number) + 1)];
                        r.value = (controls.Find(string.Format("UI{0}Resolution12", number), true)[0] as RadioButton).Checked ? 1 : 2;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(number) + 1)] = r;
                    }
                };
                tlpUIresolution.Controls.Add(rbUIresolution12, 0, 0);

                RadioButton rbUIresolution16 = new RadioButton();
                rbUIresolution16.AutoSize = true;
                rbUIresolution16.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                rbUIresolution16.Name = string.Format("UI{0}Resolution16", i);
                rbUIresolution16.Text = "16 bit";
                tlpUIresolution.Controls.Add(rbUIresolution16, 1, 0);

                tlpUIsettings.Controls.Add(tlpUIresolution, x++, y);

                /////////////////////
                // BACnet COV Inc
                /////////////////////
                TextBox tbUIBACnetIOCovInc = new BackColorChangingTextBox();
                tbUIBACnetIOCovInc.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // Unlike the other per-input names, this one is 1-based (UCI1 for the first
                // input). The handlers read it at offset 3 and use UCI{n} as the key directly,
                // without adding 1.
                tbUIBACnetIOCovInc.Name = string.Format("UCI{0}", i + 1);
                tbUIBACnetIOCovInc.ReadOnly = true;
                tbUIBACnetIOCovInc.Text = "0";
                tbUIBACnetIOCovInc.Width = 20;
                tbUIBACnetIOCovInc.Enter += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    // Modbus keeps COV increments in specialRegisters and BACnet in registers,
                    // both under UCI{n}. Focus marks the entry Blocked in whichever collection
                    // applies.
                    if (!isBacnetModule)
                    {
                        SpecialReg r = specialRegisters[string.Format("UCI{0}", UIno)];
                        r.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("UCI{0}", UIno)] = r;
                    }
                    else
                    {
                        Reg r = registers[string.Format("UCI{0}", UIno)];
                        r.status = RegisterStatus.Blocked;
                        registers[string.Format("UCI{0}", UIno)] = r;
                    }
                };
                tbUIBACnetIOCovInc.Leave += (s, e) =>
                {
                    // Leave returns early while silentUpdate is set, so programmatic focus changes
                    // during an update write nothing.
                    if (silentUpdate) return;

                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if (!isBacnetModule)
                    {
                        SpecialReg r = specialRegisters[string.Format("UCI{0}", UIno)];
                        r.status = RegisterStatus.Changed;
                        // The box text is stored as typed, as a string, with no numeric parsing or
                        // range check.
                        r.value = (s as TextBox).Text;
                        specialRegisters[string.Format("UCI{0}", UIno)] = r;
                    }
                    else
                    {
                        Reg r = registers[string.Format("UCI{0}", UIno)];
                        r.status = RegisterStatus.Changed;
                        r.value = (s as TextBox).Text;
                        registers[string.Format("UCI{0}", UIno)] = r;
                    }
                };
                tlpUIsettings.Controls.Add(tbUIBACnetIOCovInc, x++, y);
                #endregion

                // Moves to the row for this input in the special-modes table. y becomes i + 11, so
                // UI 1 is on row 11, below the headers in row 9.
                y += 8;


                ////////////////
                // UI labels
                ////////////////
                x = 0;
                Label lUIname2;
                lUIname2 = new Label();
                lUIname2.AutoSize = true;
                lUIname2.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                lUIname2.Name = string.Format("UIName{0}", i + 1);
                lUIname2.Text = string.Format("UI {0}", i + 1);
                lUIname2.TextAlign = ContentAlignment.MiddleCenter;
                tlpUIspecialmodes.Controls.Add(lUIname2, x++, y);

                /////////////////////
                // UI blocking flag
                /////////////////////
                CheckBox cbUIblocking = new CheckBox();
                cbUIblocking.AutoSize = true;
                cbUIblocking.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // UI{i}Block. Appearance.Button draws the check box as a toggle button whose
                // caption the handler switches between ON and OFF.
                cbUIblocking.Name = string.Format("UI{0}Block", i);
                cbUIblocking.Appearance = Appearance.Button;
                cbUIblocking.Text = "OFF";
                cbUIblocking.TextAlign = ContentAlignment.MiddleCenter;
                cbUIblocking.CheckedChanged += (a, b) =>
                {
                    // The caption is updated before the silentUpdate check, so a programmatic
                    // change still shows ON or OFF correctly, while only other changes reach the
                    // registers.
                    if ((a as CheckBox).Checked)
                        (a as CheckBox).Text = "ON";
                    else
                        (a as CheckBox).Text = "OFF";

                    if (silentUpdate) return;

                    Control.ControlCollection controls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus: INPUT_BLOCKING is rebuilt from every block toggle, with bit i
                        // set when input i is blocked. Blocking UI 1 and UI 2 (indices 0 and 1)
                        // gives 0b11 = 3.
                        ushort value = 0x0000;
                        for (byte iterator = 0; iterator < noOfUI; iterator++)
                            if ((controls.Find(string.Format("UI{0}Block", iterator), true)[0] as CheckBox).Checked) value |= (ushort)(1 << iterator);

                        Reg r = registers["INPUT_BLOCKING"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["INPUT_BLOCKING"] = r;
                    }
                    else
                    {
                        // BACnet: UI{n}_BLOCK_INPUT gets 1 when blocked and 0 otherwise. For
                        // example, UI0Block writes UI1_BLOCK_INPUT.
                        string number = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("UI{0}_BLOCK_INPUT", Convert.ToByte(number) + 1)];
                        r.value = (controls.Find(string.Format("UI{0}Block", number), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("UI{0}_BLOCK_INPUT", Convert.ToByte(number) + 1)] = r;
                    }
                };
                tlpUIspecialmodes.Controls.Add(cbUIblocking, x++, y);

                /////////////////////
                // UI mode
                /////////////////////
                ComboBox cbUImode = new ComboBox();
                // Named UI{i}_CFG. The handlers read the index at offset 2 and use the register
                // UI{n}_INPUT_MODE with n = index + 1.
                cbUImode.Name = string.Format("UI{0}_CFG", i);

                int selectedIndex = 0;
                ComboBox.ObjectCollection items = cbUImode.Items;
                // List order defines the stored value, because the selected index is what gets
                // written. Inserting or reordering entries changes the numbers sent for existing
                // modes.
                items.AddRange(new object[]{
                        "Ordinary IO",
                        "Monostable relay",
                        "Bistable relay",
                        "Time Relay NO [ms]",
                        "Time Relay NC [ms]",
                        "Time Relay NO [s]",
                        "Time Relay NC [s]",
                        "Input Forwarding",
                        "Heating",
                        "Cooling"
                    });
                // Set before SelectedIndexChanged is attached, so choosing the initial Ordinary IO
                // entry changes no register.
                cbUImode.SelectedIndex = selectedIndex;
                // The width is what DropDownWidth returns for these items plus the vertical scroll
                // bar width, so the longest entry stays readable.
                cbUImode.Width = SystemInformation.VerticalScrollBarWidth + DropDownWidth(cbUImode);
                // Focus marks the mode register Blocked until a selection change marks it Changed.
                cbUImode.Enter += (s, e) =>
                {
                    String number = (s as ComboBox).Name.Substring(2, 1);
                    Reg r = registers[string.Format("UI{0}_INPUT_MODE", (Convert.ToByte(number) + 1).ToString())];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_INPUT_MODE", (Convert.ToByte(number) + 1).ToString())] = r;
                };
                cbUImode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    String number = (s as ComboBox).Name.Substring(2, 1);
                    Reg r = registers[string.Format("UI{0}_INPUT_MODE", (Convert.ToByte(number) + 1).ToString())];
                    r.status = RegisterStatus.Changed;
                    // Modbus writes the index as is, 0 for Ordinary IO and 8 for Heating. BACnet
                    // adds 1, so Heating becomes 9 and Ordinary IO 1.
                    int rv = (s as ComboBox).SelectedIndex;
                    if (isBacnetModule) rv++;
                    r.value = rv;
                    registers[string.Format("UI{0}_INPUT_MODE", (Convert.ToByte(number) + 1).ToString())] = r;
                };
                tlpUIspecialmodes.Controls.Add(cbUImode, x++, y);

                /////////////////////
                // UI Command flag
                /////////////////////
                CheckBox cbUIcommand = new CheckBox();
                cbUIcommand.AutoSize = true;
                cbUIcommand.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // UI{i}Flag, the per-input command toggle. Its handler follows the same
                // caption-then-silentUpdate order as the block toggle.
                cbUIcommand.Name = string.Format("UI{0}Flag", i);
                cbUIcommand.Appearance = Appearance.Button;
                cbUIcommand.Text = "OFF";
                cbUIcommand.TextAlign = ContentAlignment.MiddleCenter;
                cbUIcommand.CheckedChanged += (a, b) =>
                {
                    if ((a as CheckBox).Checked)
                        (a as CheckBox).Text = "ON";
                    else
                        (a as CheckBox).Text = "OFF";

                    if (silentUpdate) return;

                    Control.ControlCollection controls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus: DIGITAL_COMMAND is rebuilt with bit i set when input i's command
                        // toggle is on. Toggles 0 and 3 on give 0b1001 = 9.
                        ushort value = 0x0000;
                        for (byte iterator = 0; iterator < noOfUI; iterator++)
                            if ((controls.Find(string.Format("UI{0}Flag", iterator), true)[0] as CheckBox).Checked) value |= (ushort)(1 << iterator);

                        Reg r = registers["DIGITAL_COMMAND"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["DIGITAL_COMMAND"] = r;
                    }
                    else
                    {
                        // BACnet: UI{n}_COMMAND gets 1 or 0. For example, UI2Flag writes
                        // UI3_COMMAND.
                        String number = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("UI{0}_COMMAND", Convert.ToByte(number) + 1)];
                        r.value = (controls.Find(string.Format("UI{0}Flag", number), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("UI{0}_COMMAND", Convert.ToByte(number) + 1)] = r;
                    }
                };
                tlpUIspecialmodes.Controls.Add(cbUIcommand, x++, y);

                /////////////////////
                // UI Time
                /////////////////////
                TextBox tbUItime = new BackColorChangingTextBox();
                tbUItime.AutoSize = true;
                tbUItime.Anchor = (
                    AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
                );
                // Named UI{i}_TIME. The register key built from it is also UI{n}_TIME, but with n
                // = index + 1, so the box UI0_TIME writes the register UI1_TIME.
                tbUItime.Name = string.Format("UI{0}_TIME", i);
                tbUItime.Text = "0";
                tbUItime.Enter += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_TIME", UIno + 1)];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_TIME", UIno + 1)] = r;
                };

                tbUItime.Leave += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_TIME", UIno + 1)];
                    r.status = RegisterStatus.Changed;
                    ushort adr = 0;
                    // A whole number from 0 to 65535 is stored as typed. Anything else, including
                    // empty text, stores 0xffff instead of the 0 that the filter and watchdog
                    // boxes fall back to. Either way the status is Changed.
                    if (UInt16.TryParse((s as TextBox).Text, out adr))
                    {
                        r.value = adr;
                        registers[string.Format("UI{0}_TIME", UIno + 1)] = r;
                    }
                    else
                    {
                        r.value = (ushort)0xffff;
                        registers[string.Format("UI{0}_TIME", UIno + 1)] = r;
                    }
                };

                tlpUIspecialmodes.Controls.Add(tbUItime, x++, y);

                ////////////////////
                // UI Setpoint
                ////////////////////
                TextBox tbUIsetpoint = new BackColorChangingTextBox();
                tbUIsetpoint.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // UI{i}Setpoint; written to UI{n}_SETPOINT, n = index + 1, with the usual
                // Blocked-on-Enter and Changed-on-Leave steps.
                tbUIsetpoint.Name = string.Format("UI{0}Setpoint", i);
                tbUIsetpoint.Text = "0";
                tbUIsetpoint.Width = 20;

                tbUIsetpoint.Enter += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_SETPOINT", UIno + 1)];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_SETPOINT", UIno + 1)] = r;
                };
                tbUIsetpoint.Leave += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_SETPOINT", UIno + 1)];
                    r.status = RegisterStatus.Changed;
                    float value = 0.0f;
                    float.TryParse((s as TextBox).Text, out value);
                    // float.TryParse uses the current culture and leaves 0 on failure. Modbus
                    // stores ten times the value ("21.5" becomes 215.0), the same factor the
                    // Modbus temperature label divides by. BACnet stores the value itself.
                    r.value = isBacnetModule ? value : value * 10.0f;
                    registers[string.Format("UI{0}_SETPOINT", UIno + 1)] = r;
                };

                tlpUIspecialmodes.Controls.Add(tbUIsetpoint, x++, y);

                Label lbUIsetpoint = new Label();
                lbUIsetpoint.AutoSize = true;
                lbUIsetpoint.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                );
                // UniversalInput{i}Setpoint is the name the Configure handler uses to replace "°C"
                // with the input's current temperature unit.
                lbUIsetpoint.Name = string.Format("UniversalInput{0}Setpoint", i);
                lbUIsetpoint.Text = "°C";
                lbUIsetpoint.TextAlign = ContentAlignment.MiddleCenter;
                tlpUIspecialmodes.Controls.Add(lbUIsetpoint, x++, y);

                /////////////////////
                // UI 'Difference'
                /////////////////////
                TextBox tbUIhysteresis = new BackColorChangingTextBox();
                tbUIhysteresis.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                // Holds the value under the Difference header. It is stored in UI{n}_HYSTERESIS
                // with the same parse, the same 0 on failure and the same ×10 scaling for Modbus
                // as the setpoint.
                tbUIhysteresis.Name = string.Format("UI{0}Hysteresis", i);
                tbUIhysteresis.Text = "0";
                tbUIhysteresis.Width = 20;
                tbUIhysteresis.Enter += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_HYSTERESIS", UIno + 1)];
                    r.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_HYSTERESIS", UIno + 1)] = r;
                };
                tbUIhysteresis.Leave += (s, e) =>
                {
                    short UIno = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));

                    Reg r = registers[string.Format("UI{0}_HYSTERESIS", UIno + 1)];
                    r.status = RegisterStatus.Changed;
                    float value = 0.0f;
                    float.TryParse((s as TextBox).Text, out value);
                    r.value = isBacnetModule ? value : value * 10.0f;
                    registers[string.Format("UI{0}_HYSTERESIS", UIno + 1)] = r;
                };
                tlpUIspecialmodes.Controls.Add(tbUIhysteresis, x++, y);


                Label lbUIDifference = new Label();
                lbUIDifference.AutoSize = true;
                lbUIDifference.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                );
                // UniversalInput{i}Difference is rewritten together with the setpoint unit label
                // whenever a sensor type is confirmed.
                lbUIDifference.Name = string.Format("UniversalInput{0}Difference", i);
                lbUIDifference.Text = "°C";
                lbUIDifference.TextAlign = ContentAlignment.MiddleCenter;
                tlpUIspecialmodes.Controls.Add(lbUIDifference, x++, y);
            }



            // Settings table on top, special-modes table below, and the stack goes onto the
            // Universal Inputs page.
            tlpUI.Controls.Add(tlpUIsettings, 0, 0);
            tlpUI.Controls.Add(tlpUIspecialmodes, 0, 1);
            tpUI.Controls.Add(tlpUI);
            #endregion

            #region Digital Outputs Config Page
            //////////////////////////////
            // Digital Outputs Config Tab
            //////////////////////////////
            TabPage tpDO = new FocusableTabPage();
            tpDO.Name = "tpDO";
            tpDO.Text = "Relay Outputs";
            tc.TabPages.Add(tpDO);

            TableLayoutPanel tlpDO = new FocusableTableLayoutPanel();
            tlpDO.Name = "tlpDO";
            tlpDO.AutoSize = true;
            tlpDO.ColumnCount = 5;
            for (int i = 0; i < tlpDO.ColumnCount; i++) tlpDO.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tlpDO.Padding = new Padding(10);
            tlpDO.Location = new Point(0, 0);
            // Rows are: headers at 0, outputs at 1..noOfDO, watchdog at 1 + noOfDO. With four
            // outputs that is rows 0 to 5, which RowCount 2 + noOfDO = 6 covers.
            tlpDO.RowCount = 2 + noOfDO;
            for (int i = 0; i < tlpDO.RowCount; i++) tlpDO.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // DO headers
            Label lDOhdr;
            lDOhdr = new Label();
            lDOhdr.AutoSize = true;
            lDOhdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            lDOhdr.Text = "Output Name";
            lDOhdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(lDOhdr, 0, 0);

            lDOhdr = new Label();
            lDOhdr.AutoSize = true;
            lDOhdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            lDOhdr.Text = "Output State";
            lDOhdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(lDOhdr, 1, 0);

            lDOhdr = new Label();
            lDOhdr.AutoSize = true;
            lDOhdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            lDOhdr.Text = "Default state of\ndigital outputs";
            lDOhdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(lDOhdr, 2, 0);

            lDOhdr = new Label();
            lDOhdr.AutoSize = true;
            lDOhdr.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            lDOhdr.Text = "Manual mode\nswitch state";
            lDOhdr.TextAlign = ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(lDOhdr, 3, 0);

            for (int i = 0; i < noOfDO; i++)
            {
                /////////////////////
                // DO labels
                /////////////////////
                Label lDOname = new Label();
                lDOname.AutoSize = true;
                lDOname.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // The caption is 1-based ("Output 1"), while the controls below use the 0-based
                // index in their names (DO0State, DO0DefState).
                lDOname.Name = string.Format("DOName{0}", i + 1);
                lDOname.Text = string.Format("Output {0}", i + 1);
                lDOname.TextAlign = ContentAlignment.MiddleCenter;
                tlpDO.Controls.Add(lDOname, 0, i + 1);

                /////////////////////
                // DO State
                /////////////////////
                CheckBox cbDOstate = new CheckBox();
                cbDOstate.AutoSize = true;
                cbDOstate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                cbDOstate.Name = string.Format("DO{0}State", i);
                cbDOstate.Appearance = Appearance.Button;
                cbDOstate.Text = "OFF";
                cbDOstate.TextAlign = ContentAlignment.MiddleCenter;
                // The caption is switched first, then silentUpdate decides whether the output
                // registers are touched.
                cbDOstate.CheckedChanged += (a, b) =>
                {
                    if ((a as CheckBox).Checked)
                        (a as CheckBox).Text = "ON";
                    else
                        (a as CheckBox).Text = "OFF";

                    if (silentUpdate) return;

                    Control.ControlCollection controls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus: DIGITAL_OUTPUT is rebuilt from every state toggle, with bit i
                        // set when output i is on. Outputs 0 and 3 on give 0b1001 = 9. As a
                        // ushort, the mask covers outputs 0 to 15.
                        ushort value = 0;
                        for (byte iterator = 0; iterator < noOfDO; iterator++)
                            if ((controls.Find(string.Format("DO{0}State", iterator), true)[0] as CheckBox).Checked) value |= (ushort)(1 << iterator);

                        Reg r = registers["DIGITAL_OUTPUT"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT"] = r;
                    }
                    else
                    {
                        // BACnet: register DO{n}, n = index + 1, gets 1 or 0. The toggle DO0State
                        // writes DO1.
                        String number = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("DO{0}", Convert.ToByte(number) + 1)];
                        r.value = (controls.Find(string.Format("DO{0}State", number), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("DO{0}", Convert.ToByte(number) + 1)] = r;
                    }
                };
                tlpDO.Controls.Add(cbDOstate, 1, i + 1);

                /////////////////////
                // DO Default State
                /////////////////////
                CheckBox cbDOdefstate = new CheckBox();
                cbDOdefstate.AutoSize = true;
                cbDOdefstate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                    );
                cbDOdefstate.Name = string.Format("DO{0}DefState", i);
                cbDOdefstate.Appearance = Appearance.Button;
                cbDOdefstate.Text = "OFF";
                cbDOdefstate.TextAlign = ContentAlignment.MiddleCenter;
                // Default-state toggle: the same caption and silentUpdate handling as the live
                // state, but written to the power-up registers.
                cbDOdefstate.CheckedChanged += (a, b) =>
                {
                    if ((a as CheckBox).Checked)
                        (a as CheckBox).Text = "ON";
                    else
                        (a as CheckBox).Text = "OFF";

                    if (silentUpdate) return;
                    Control.ControlCollection controls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus: DIGITAL_OUTPUT_STATEONPOWERUP gets bit i set for each output
                        // whose default toggle is on. Outputs 1 and 2 give 0b110 = 6.
                        ushort value = 0x0000;
                        for (byte iterator = 0; iterator < noOfDO; iterator++)
                            if ((controls.Find(string.Format("DO{0}DefState", iterator), true)[0] as CheckBox).Checked) value |= (ushort)(1 << iterator);

                        Reg r = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                        r.value = value;
                        r.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = r;
                    }
                    else
                    {
                        // BACnet: DO{n}_DEFAULT gets 1 or 0, n = index + 1.
                        String number = (a as CheckBox).Name.Substring(2, 1);
                        Reg r = registers[string.Format("DO{0}_DEFAULT", Convert.ToByte(number) + 1)];
                        r.value = (controls.Find(string.Format("DO{0}DefState", number), true)[0] as CheckBox).Checked ? 1 : 0;
                        r.status = RegisterStatus.Changed;
                        registers[string.Format("DO{0}_DEFAULT", Convert.ToByte(number) + 1)] = r;
                    }
                };
                tlpDO.Controls.Add(cbDOdefstate, 2, i + 1);

                /////////////////////
                // DO Hand State
                /////////////////////
                HandLabel lDOhand = new HandLabel(0);
                lDOhand.AutoSize = true;
                lDOhand.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // Display only. No handler is attached, and the name DO{i}HandState is the way to
                // reach this label.
                lDOhand.Name = string.Format("DO{0}HandState", i);
                lDOhand.TextAlign = ContentAlignment.MiddleCenter;
                tlpDO.Controls.Add(lDOhand, 3, i + 1);
            }

            // The table goes onto the page before its watchdog row is filled. The controls added
            // afterwards join the same table object and still show.
            tpDO.Controls.Add(tlpDO);

            Label lDOtimewatchdog = new Label();
            lDOtimewatchdog.AutoSize = true;
            lDOtimewatchdog.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            lDOtimewatchdog.Text = "Watchdog time [s]";
            lDOtimewatchdog.TextAlign = ContentAlignment.MiddleCenter;
            // The watchdog row sits directly under the last output, at row 1 + noOfDO.
            tlpDO.Controls.Add(lDOtimewatchdog, 0, 1 + noOfDO);

            TextBox tbDOtimewatchdog = new BackColorChangingTextBox();
            tbDOtimewatchdog.AutoSize = true;
            tbDOtimewatchdog.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            tbDOtimewatchdog.Name = "watchdog";
            tbDOtimewatchdog.Text = "10000";
            tbDOtimewatchdog.Enter += (s, e) =>
            {
                Reg r = registers["WATCHDOG_TIME_CFG"];
                r.status = RegisterStatus.Blocked;
                registers["WATCHDOG_TIME_CFG"] = r;
            };
            tbDOtimewatchdog.Leave += (s, e) =>
            {
                Reg r = registers["WATCHDOG_TIME_CFG"];
                r.status = RegisterStatus.Changed;
                ushort adr = 0;
                // Like the filter box, text outside 0 to 65535 or not a whole number stores 0, so
                // "10000" stores 10000 but "70000" stores 0.
                UInt16.TryParse((s as TextBox).Text, out adr);
                r.value = adr;
                registers["WATCHDOG_TIME_CFG"] = r;
            };
            tlpDO.Controls.Add(tbDOtimewatchdog, 1, 1 + noOfDO);
            #endregion

            #region COMM Config Page
            /////////////////////
            // RS485 Config Tab
            /////////////////////
            TabPage tpCOMM = new FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            // One page serves both module kinds, and only its caption tells them apart.
            tpCOMM.Text = isBacnetModule ? "Device Information" : "RS485 Configuration";
            tc.TabPages.Add(tpCOMM);

            TableLayoutPanel tlpCOMM = new FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;
            tlpCOMM.ColumnCount = 3;
            for (int i = 0; i < tlpCOMM.ColumnCount; i++) tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new Point(0, 0);
            tlpCOMM.RowCount = 20;
            for (int i = 0; i < tlpCOMM.RowCount; i++) tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // Commmunication Configuration
            x = 0;
            // From here x counts rows, not columns. A label goes in column 0 at row x, its field
            // in column 1, and the x++ on the field's Add moves to the next row.
            Label label;

            // Modbus modules only: serial settings, optional biasing and, on non-IP modules, the
            // device configuration rows.
            if (!isBacnetModule)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Communication Configuration";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x++);
                // Section headings span columns 0 and 1 so they sit above both the label and the
                // field.
                tlpCOMM.SetColumnSpan(label, 2);

                // real baudrate
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Actual baud rate";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbRealBaudrate = new TextBox();
                tbRealBaudrate.AutoSize = true;
                tbRealBaudrate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbRealBaudrate.Name = "actualBaudrate";
                tbRealBaudrate.Text = "0 baud";
                // Read-only: shows the rate in use, separately from the editable user baudrate
                // below.
                tbRealBaudrate.ReadOnly = true;
                tlpCOMM.Controls.Add(tbRealBaudrate, 1, x++);

                // user baudrate
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "User baudrate";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbUserBaudrate = new BackColorChangingTextBox();
                tbUserBaudrate.AutoSize = true;
                tbUserBaudrate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbUserBaudrate.Name = "baudrate";
                tbUserBaudrate.Text = "0";
                // Mirrors the typed value times ten into baudrateLbl, so "960" shows "9600 baud".
                // Text that doesn't convert to a UInt32 (empty, negative, letters, above
                // 4294967295) throws inside the try, and the label keeps its previous text.
                tbUserBaudrate.TextChanged += (s, e) =>
                {
                    try
                    {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = (Convert.ToUInt32((s as TextBox).Text) * 10).ToString() + " baud";
                    }
                    catch { }
                };
                tbUserBaudrate.Enter += (s, e) =>
                {
                    Reg r = registers["USER_BAUDRATE"];
                    r.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = r;
                    // oldValue records the text when focus arrives. Leave compares against it, so
                    // tabbing through without editing writes nothing. The field is shared with the
                    // stop, data and parity controls, and each Enter overwrites it.
                    oldValue = (s as TextBox).Text;
                };
                tbUserBaudrate.Leave += (s, e) =>
                {
                    if (silentUpdate) return;

                    TextBox box = s as TextBox;
                    if (!box.Text.Equals(oldValue))
                    {
                        Reg r = registers["USER_BAUDRATE"];
                        r.status = RegisterStatus.Changed;
                        long value = 0;
                        // Text that isn't a 64-bit integer is replaced by "0" first. The register
                        // then receives the box's text as a string, not the parsed number.
                        if (!Int64.TryParse(box.Text, out value))
                        {
                            box.Text = "0";
                        }
                        r.value = box.Text;
                        registers["USER_BAUDRATE"] = r;

                        // Red field text, a red "! Reload Settings !" caption and the info message
                        // signal that a reload is pending. The Reload Settings handler at the
                        // bottom resets all three.
                        box.ForeColor = System.Drawing.Color.Red;

                        Control.ControlCollection controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };
                tlpCOMM.Controls.Add(tbUserBaudrate, 1, x);

                Label lbUserBaudrateInBaud = new Label();
                lbUserBaudrateInBaud.AutoSize = true;
                lbUserBaudrateInBaud.Anchor = AnchorStyles.Left;
                lbUserBaudrateInBaud.Name = "baudrateLbl";
                lbUserBaudrateInBaud.Text = "0 baud";
                lbUserBaudrateInBaud.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbUserBaudrateInBaud, 2, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Stop bits";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                ComboBox cbStopbits = new ComboBox();
                cbStopbits.Items.Add("1");
                cbStopbits.Items.Add("2");
                cbStopbits.AutoSize = true;
                cbStopbits.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // Index 0 ("1") is chosen before the handlers are attached, so it changes no
                // register.
                cbStopbits.SelectedIndex = 0;
                cbStopbits.Name = "stopbits";
                cbStopbits.Enter += (s, e) =>
                {
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = r;
                    // Same Enter pattern as the baud box: block the register and remember the
                    // current text in the shared oldValue.
                    oldValue = (s as ComboBox).Text;
                };
                cbStopbits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    ComboBox box = s as ComboBox;
                    if (!box.Text.Equals(oldValue))
                    {
                        Reg r = registers["STOP_BITS"];
                        r.status = RegisterStatus.Changed;
                        uint value = 0;
                        // The items are "1" and "2", so the parse normally gives 1 or 2. If it
                        // fails, the text is set to "0", and nothing is stored or marked red.
                        if (!UInt32.TryParse(box.Text, out value))
                        {
                            box.Text = "0";
                        }
                        else
                        {
                            switch (value)
                            {
                                case 1:
                                case 2:
                                    // The stop-bit count goes in the low bits, and bit 8 (0x100)
                                    // is kept from the old value because the RS485 biasing check
                                    // box uses it. An old 0x101 with "2" selected gives 0x102.
                                    // Convert.ToUInt16 of a null value is 0, so an unread register
                                    // keeps bit 8 clear.
                                    r.value = (ushort)(((s as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(r.value) & 0x100));
                                    break;
                                case 257:
                                case 258:
                                    // For a parsed 257 or 258, bit 8 is set outright on top of the
                                    // count: index 1 gives 1 + 1 + 256 = 258.
                                    r.value = (ushort)((s as ComboBox).SelectedIndex + 1 + 256);
                                    break;
                            }

                            // Only this branch, where the text parsed, stores the register and
                            // raises the reload warning.
                            registers["STOP_BITS"] = r;

                            box.ForeColor = System.Drawing.Color.Red;

                            Control.ControlCollection controls = getControls().Controls;
                            (controls.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                            (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                            (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        }
                    }
                };
                tlpCOMM.Controls.Add(cbStopbits, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Data bits";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                ComboBox cbDatabits = new ComboBox();
                cbDatabits.Items.Add("7");
                cbDatabits.Items.Add("8");
                cbDatabits.AutoSize = true;
                cbDatabits.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // Index 1 ("8") is the initial choice.
                cbDatabits.SelectedIndex = 1;
                cbDatabits.Name = "databits";
                cbDatabits.Enter += (s, e) =>
                {
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = r;
                    oldValue = (s as ComboBox).Text;
                };
                cbDatabits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    ComboBox box = s as ComboBox;
                    if (!box.Text.Equals(oldValue))
                    {
                        Reg r = registers["DATA_BITS"];
                        r.status = RegisterStatus.Changed;
                        byte value = 0;
                        if (!Byte.TryParse(box.Text, out value))
                        {
                            box.Text = "0";
                        }
                        // The stored value is index + 7, so 7 or 8, matching the item shown. The
                        // parse above only resets the text to "0" on failure and doesn't affect
                        // the value.
                        ushort v = (ushort)((s as ComboBox).SelectedIndex + 7);
                        r.value = v;
                        registers["DATA_BITS"] = r;

                        box.ForeColor = System.Drawing.Color.Red;

                        Control.ControlCollection controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };
                tlpCOMM.Controls.Add(cbDatabits, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Parity bits";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                ComboBox cbParitybits = new ComboBox();
                cbParitybits.Items.Add("None");
                cbParitybits.Items.Add("Odd");
                cbParitybits.Items.Add("Even");
                cbParitybits.Items.Add("Force 1");
                cbParitybits.Items.Add("Force 0");
                cbParitybits.AutoSize = true;
                cbParitybits.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                cbParitybits.SelectedIndex = 0;
                cbParitybits.Name = "parity";
                cbParitybits.Enter += (s, e) =>
                {
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = r;
                    oldValue = (s as ComboBox).Text;
                };
                cbParitybits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    ComboBox box = s as ComboBox;
                    if (!box.Text.Equals(oldValue))
                    {
                        Reg r = registers["PARITY_BITS"];
                        r.status = RegisterStatus.Changed;
                        // Parity is stored as the list index: 0 None, 1 Odd, 2 Even, 3 Force 1, 4
                        // Force 0.
                        ushort v = (ushort)(s as ComboBox).SelectedIndex;
                        r.value = v;
                        registers["PARITY_BITS"] = r;

                        box.ForeColor = System.Drawing.Color.Red;

                        Control.ControlCollection controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };
                tlpCOMM.Controls.Add(cbParitybits, 1, x++);

                // The biasing row exists only for Modbus IP modules. It writes into STOP_BITS,
                // next to the stop-bit count.
                if (isIpModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "RS485 Biasing Resistors";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    CheckBox cbRS485BiasingResistors = new CheckBox();
                    cbRS485BiasingResistors.AutoSize = true;
                    // Created disabled, and nothing in this method enables it.
                    cbRS485BiasingResistors.Enabled = false;
                    cbRS485BiasingResistors.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    cbRS485BiasingResistors.Name = "RS485_BIASING";
                    cbRS485BiasingResistors.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate) return;

                        CheckBox c = s as CheckBox;
                        // Biasing is bit 8 of STOP_BITS. Checking turns 0x002 into 0x102, and
                        // unchecking masks with 0xfeff, turning 0x102 back into 0x002. The
                        // (ushort) cast unboxes the current value, which therefore has to be a
                        // boxed ushort; a null or another boxed type throws.
                        Reg r = registers["STOP_BITS"];
                        if (c.Checked)
                            r.value = (ushort)((ushort)r.value | 0x100);
                        else
                            r.value = (ushort)((ushort)r.value & 0xfeff);

                        r.status = RegisterStatus.Changed;
                        registers["STOP_BITS"] = r;
                    };
                    tlpCOMM.Controls.Add(cbRS485BiasingResistors, 1, x++);
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Response delay [ms]";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbRespDelay = new BackColorChangingTextBox();
                tbRespDelay.AutoSize = true;
                tbRespDelay.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbRespDelay.Name = "response";
                tbRespDelay.Text = "0";
                tbRespDelay.Enter += (s, e) =>
                {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = r;
                };
                tbRespDelay.Leave += (s, e) =>
                {
                    Reg r = registers["RESPONSE_DELAY"];
                    r.status = RegisterStatus.Changed;
                    ushort adr = 0;
                    // Same rule as the other ushort boxes: anything outside 0 to 65535, or not a
                    // whole number, stores 0.
                    UInt16.TryParse((s as TextBox).Text, out adr);
                    r.value = adr;
                    registers["RESPONSE_DELAY"] = r;
                };
                tlpCOMM.Controls.Add(tbRespDelay, 1, x++);

                // The device configuration rows are built only on Modbus modules without IP.
                if (!isIpModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    // A caption-less label spanning two columns serves as a spacer row.
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Device Configuration";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);

                    // MAC address
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "MAC Address";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    // Read-only box showing the MAC address. Its name stays ModbusAddress, and it
                    // starts at "0".
                    TextBox tbModbusAdress = new TextBox();
                    tbModbusAdress.AutoSize = true;
                    tbModbusAdress.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbModbusAdress.Name = "ModbusAddress";
                    tbModbusAdress.Text = "0";
                    tbModbusAdress.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbModbusAdress, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "BACnet Id";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbBacnetId = new BackColorChangingTextBox();
                    tbBacnetId.AutoSize = true;
                    tbBacnetId.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbBacnetId.Name = "BacnetId";
                    tbBacnetId.Text = "0";
                    // The ID is held in two 16-bit registers, and both halves are blocked together
                    // so neither is changed alone.
                    tbBacnetId.Enter += (s, e) =>
                    {
                        Reg r1 = registers["BACNET_DEVICE_ID_LO"];
                        r1.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = r1;
                        Reg r2 = registers["BACNET_DEVICE_ID_HI"];
                        r2.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = r2;
                    };
                    tbBacnetId.Leave += (s, e) =>
                    {
                        Reg r1 = registers["BACNET_DEVICE_ID_LO"];
                        r1.status = RegisterStatus.Changed;
                        Reg r2 = registers["BACNET_DEVICE_ID_HI"];
                        r2.status = RegisterStatus.Changed;
                        uint value = 0;
                        bool v = UInt32.TryParse((s as TextBox).Text, out value);
                        try
                        {
                            // The comparison value is 826128 + DIP address when isBacNetSlave is
                            // set on a non-IP module, otherwise 826000 + DIP address; with DIP 5
                            // that is 826133 or 826005. Typing that value, or text that isn't a
                            // UInt32, stores 0xffff in both halves. An exception while reading
                            // ADDR_DIP_BACNET, such as a null value, goes to the catch and does
                            // the same.
                            if ((int)value == (isBacNetSlave && !isIpModule ? 826128 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value || !v)
                            {
                                // invalid or default value
                                r1.value = (ushort)(0xffff);
                                r2.value = (ushort)(0xffff);
                            }
                            else
                            {
                                // Otherwise the ID is split into low and high words. 1234567
                                // (0x12D687) becomes LO = 0xD687 = 54919 and HI = 0x12 = 18.
                                r1.value = (ushort)(value & 0xffff);
                                r2.value = (ushort)((value >> 16) & 0xffff);
                            }
                        }
                        catch
                        {
                            r1.value = (ushort)(0xffff);
                            r2.value = (ushort)(0xffff);
                        }

                        registers["BACNET_DEVICE_ID_LO"] = r1;
                        registers["BACNET_DEVICE_ID_HI"] = r2;
                    };
                    tlpCOMM.Controls.Add(tbBacnetId, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Protocol Type";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbProtocol = new TextBox();
                    tbProtocol.AutoSize = true;
                    tbProtocol.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbProtocol.Name = "ProtocolType";
                    // Read-only. It starts as "Unknown" and is not filled in by this method.
                    tbProtocol.Text = "Unknown";
                    tbProtocol.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbProtocol, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);
                }
            }

            // BACnet modules get a network section if they are IP, then the BACnet information
            // rows in every case.
            if (isBacnetModule)
            {
                if (isIpModule)
                {
                    // BACnetIP Information
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Network Information";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.SetColumnSpan(label, 2);
                    tlpCOMM.Controls.Add(label, 0, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Ip Address";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbIp = new BackColorChangingTextBox();
                    tbIp.AutoSize = true;

                    tbIp.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbIp.Name = "IP";
                    tbIp.Text = "192.168.1.123";
                    tbIp.MaxLength = 15;
                    // The IP, UDP port, mask, gateway, HTTP port and user-baudrate boxes on BACnet
                    // pages share textBoxEnter and textBoxLeave instead of inline lambdas.
                    tbIp.Enter += textBoxEnter;
                    tbIp.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbIp, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "BACnet UDP Port";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbPort = new BackColorChangingTextBox();
                    tbPort.AutoSize = true;
                    tbPort.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbPort.Name = "UDP_PORT";
                    tbPort.Text = "Unknown";
                    tbPort.Enter += textBoxEnter;
                    tbPort.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbPort, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Mask";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbMask = new BackColorChangingTextBox();
                    tbMask.AutoSize = true;
                    tbMask.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbMask.Name = "MASK";
                    tbMask.Text = "Unknown";
                    tbMask.Enter += textBoxEnter;
                    tbMask.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbMask, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Gateway";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbGateway = new BackColorChangingTextBox();
                    tbGateway.AutoSize = true;
                    tbGateway.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbGateway.Name = "GATEWAY";
                    tbGateway.Text = "Unknown";
                    tbGateway.Enter += textBoxEnter;
                    tbGateway.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbGateway, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "HTTP Port";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbHttp = new BackColorChangingTextBox();
                    tbHttp.AutoSize = true;

                    tbHttp.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbHttp.Name = "HTTP_PORT";
                    tbHttp.Text = "Unknown";
                    tbHttp.Enter += textBoxEnter;
                    tbHttp.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tbHttp, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Protocol Type";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbProtocol = new TextBox();
                    tbProtocol.AutoSize = true;
                    tbProtocol.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbProtocol.Name = "ProtocolType";
                    // Built from the BACnet client's transport type at creation time and not
                    // refreshed afterwards.
                    tbProtocol.Text = "BACnet " + bacnetClient.Transport.Type.ToString();
                    tbProtocol.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbProtocol, 1, x++);

                    // RS485 Biasing Resistors
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "RS485 Biasing Resistors";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    CheckBox cbRS485BiasingResistors = new CheckBox();
                    cbRS485BiasingResistors.AutoSize = true;
                    cbRS485BiasingResistors.Enabled = false;
                    cbRS485BiasingResistors.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    cbRS485BiasingResistors.Name = "RS485_BIASING";
                    cbRS485BiasingResistors.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate) return;

                        CheckBox c = s as CheckBox;
                        if (c.Checked)
                        {
                            // Unlike the Modbus biasing box, this one stores a bool under the
                            // register named like the box, "RS485_BIASING", rather than a bit in
                            // STOP_BITS.
                            Reg r = registers[c.Name];
                            r.value = true;
                            r.status = RegisterStatus.Changed;
                            registers[c.Name] = r;
                        }
                        else
                        {
                            Reg r = registers[c.Name];
                            r.value = false;
                            r.status = RegisterStatus.Changed;
                            registers[c.Name] = r;
                        }
                    };
                    tlpCOMM.Controls.Add(cbRS485BiasingResistors, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x++);
                }

                // BACnet Information
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "BACnet Information";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(label, 2);
                tlpCOMM.Controls.Add(label, 0, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "BACnet Id";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbBacnetId = new TextBox();
                tbBacnetId.AutoSize = true;
                tbBacnetId.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbBacnetId.Name = "BacnetId";
                tbBacnetId.ReadOnly = true;
                // Shown read-only from bacDevice at build time. The button below is the way to
                // change it.
                tbBacnetId.Text = bacDevice.device_id.ToString();
                tlpCOMM.Controls.Add(tbBacnetId, 1, x++);

                Button buttonBacnetId = new Button();
                buttonBacnetId.AutoSize = true;
                buttonBacnetId.Anchor = (
                    AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                buttonBacnetId.Name = "changeBacnetId";
                buttonBacnetId.Text = "Change BACnet ID";
                // The click is forwarded to changeBacnetID with the same sender and arguments.
                buttonBacnetId.Click += (s, e) => changeBacnetID(s, e);
                tlpCOMM.Controls.Add(buttonBacnetId, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Baudrate";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbBaudrate = new TextBox();
                tbBaudrate.AutoSize = true;
                tbBaudrate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbBaudrate.Name = "baudrateBacnet";
                tbBaudrate.ReadOnly = true;
                tbBaudrate.Text = "Unknown";
                tlpCOMM.Controls.Add(tbBaudrate, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "User Baudrate";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbUserBaudrate = new BackColorChangingTextBox();
                tbUserBaudrate.AutoSize = true;
                tbUserBaudrate.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                // Its name, USER_BAUDRATE, differs from the Modbus box named "baudrate", so the
                // two pages don't share lookups.
                tbUserBaudrate.Name = "USER_BAUDRATE";
                tbUserBaudrate.Text = "Unknown";
                tbUserBaudrate.Enter += textBoxEnter;
                tbUserBaudrate.Leave += textBoxLeave;
                tlpCOMM.Controls.Add(tbUserBaudrate, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Vendor ID";
                label.Name = "vendorId";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbVendorId = new TextBox();
                tbVendorId.AutoSize = true;
                tbVendorId.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbVendorId.Name = "deviceVendorId";
                tbVendorId.Text = "826";
                tbVendorId.ReadOnly = true;
                tlpCOMM.Controls.Add(tbVendorId, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Vendor Name";
                label.Name = "vendorName";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbVendorName = new TextBox();
                tbVendorName.AutoSize = true;
                tbVendorName.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbVendorName.Name = "deviceVendorName";
                tbVendorName.Text = "Example Controls";
                tbVendorName.ReadOnly = true;
                tlpCOMM.Controls.Add(tbVendorName, 1, x++);

                // horizontal gap
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);
            }

            // Statistics are built unless the module is both IP and BACnet. Modbus RTU, Modbus IP
            // and BACnet non-IP modules get them, and BACnet IP does not.
            if (!isIpModule || !isBacnetModule)
            {
                // Communication Statistics
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Statistics";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(label, 2);
                tlpCOMM.Controls.Add(label, 0, x++);

                // received frames
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Received Frames";
                label.Name = "ReceivedFrames";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbReceivedFrames = new TextBox();
                tbReceivedFrames.AutoSize = true;
                tbReceivedFrames.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbReceivedFrames.Name = "RECEIVED_FRAMES_COUNTER";
                tbReceivedFrames.Text = "0";
                tbReceivedFrames.ReadOnly = true;
                tlpCOMM.Controls.Add(tbReceivedFrames, 1, x++);

                // Inside this block a BACnet module must be non-IP, so this extra counter appears
                // only on BACnet non-IP modules.
                if (isBacnetModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    label.Text = "Received Frames Not For Us";
                    label.Name = "receivedFramesNotForUs";
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);

                    TextBox tbReceivedFramesNotForUs = new TextBox();
                    tbReceivedFramesNotForUs.AutoSize = true;
                    tbReceivedFramesNotForUs.Anchor = (
                          AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right
                    );
                    tbReceivedFramesNotForUs.Name = "VALID_FRAMES_NOT_FOR_US";
                    tbReceivedFramesNotForUs.Text = "0";
                    tbReceivedFramesNotForUs.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbReceivedFramesNotForUs, 1, x++);
                }

                // error frames
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Error Frames";
                label.Name = "ErrorFrames";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbErrorFrames = new TextBox();
                tbErrorFrames.AutoSize = true;
                tbErrorFrames.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbErrorFrames.Name = "ERROR_FRAMES_COUNTER";
                tbErrorFrames.Text = "0";
                tbErrorFrames.ReadOnly = true;
                tlpCOMM.Controls.Add(tbErrorFrames, 1, x++);

                // transmitted frames
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                label.Text = "Transmitted Frames";
                label.Name = "TransmittedFrames";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                TextBox tbTransmittedFrames = new TextBox();
                tbTransmittedFrames.AutoSize = true;
                tbTransmittedFrames.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tbTransmittedFrames.Name = "TRANSMITTED_FRAME_COUNTER";
                tbTransmittedFrames.Text = "0";
                tbTransmittedFrames.ReadOnly = true;
                tlpCOMM.Controls.Add(tbTransmittedFrames, 1, x++);

                // horizontal gap
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (
                      AnchorStyles.Top
                    | AnchorStyles.Bottom
                    | AnchorStyles.Left
                    | AnchorStyles.Right
                );
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);
            }

            // Information
            label = new Label();
            // The Information heading and the rows after it are built on every module kind.
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            label.Text = "Information";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x++);
            tlpCOMM.SetColumnSpan(label, 2);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            label.Text = "Uptime";
            label.Name = "LiveTime";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);

            TextBox tbLiveTime = new TextBox();
            tbLiveTime.AutoSize = true;
            tbLiveTime.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            tbLiveTime.Name = "LIVE_TIME";
            tbLiveTime.Text = "0";
            tbLiveTime.ReadOnly = true;
            tlpCOMM.Controls.Add(tbLiveTime, 1, x++);

            // firmware version
            label = new Label();
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            label.Text = "Firmware Version";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            // "?.?" is the caption until something writes the firmware version into the label
            // named FirmwareVersion.
            label.Text = "?.?";
            label.Name = "FirmwareVersion";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 1, x++);

            // hardware version
            label = new Label();
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            label.Text = "Hardware Version";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            label.Text = "?.?";
            label.Name = "HARDWARE_VERSION";
            label.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 1, x++);

            // Reload Settings
            Button buttonReloadSettings = new Button();
            buttonReloadSettings.AutoSize = true;
            buttonReloadSettings.Anchor = (
                  AnchorStyles.Top
                | AnchorStyles.Bottom
                | AnchorStyles.Left
                | AnchorStyles.Right
            );
            buttonReloadSettings.Name = "reloadSettings";
            buttonReloadSettings.Text = "Reload Settings";
            // Reload Settings: in online mode it calls reloadModule directly. Otherwise it first
            // offers a forced write, waits for it, then reloads. Afterwards it clears the red
            // marks set by the serial-settings handlers.
            buttonReloadSettings.Click += (s, e) =>
            {
                // If online mode is off, the user must agree to a forced write. Answering No, or
                // finding the worker busy, shows a message and returns without reloading.
                if (!onlineSwitch.Checked)
                {
                    if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        // The write starts only when readWriteWorker is idle, because
                        // RunWorkerAsync on a busy BackgroundWorker throws
                        // InvalidOperationException.
                        if (!readWriteWorker.IsBusy)
                        {
                            readWriteWorker.RunWorkerAsync(1);
                            // RunWorkerAsync returns at once. Messages keep being processed until
                            // the write has finished, and only then does the reload command go out.
                            while (readWriteWorker.IsBusy)
                            {
                                Application.DoEvents();
                                // Sleeping 10 ms between DoEvents calls keeps the wait loop from
                                // spinning at full CPU while the window still repaints.
                                Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                // Reached in online mode, or after the forced write has finished. The resets below
                // follow the reload.
                reloadModule();

                // Only direct children of tlpCOMM are visited, since the loop is not recursive.
                // The baud, stop, data and parity fields all sit directly in tlpCOMM, so their red
                // text is reset here.
                foreach (Object o in (tlpCOMM).Controls)
                {
                    if (o is TextBox)
                    {
                        (o as TextBox).ForeColor = System.Drawing.Color.Black;
                    }
                    if (o is ComboBox)
                    {
                        (o as ComboBox).ForeColor = System.Drawing.Color.Black;
                    }
                }

                (s as Button).Text = "Reload Settings";
                (s as Button).ForeColor = System.Drawing.Color.Black;
                (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
            };
            // Button in column 1 and the warning label in column 2 of the same last row, so the
            // message appears beside the button it refers to.
            tlpCOMM.Controls.Add(buttonReloadSettings, 1, x);

            Label labelReloadSettingsInfo = new Label();
            labelReloadSettingsInfo.AutoSize = true;
            labelReloadSettingsInfo.Anchor = (
                  AnchorStyles.Left
            );
            labelReloadSettingsInfo.Name = "reloadSettingsInfoLabel";
            labelReloadSettingsInfo.Text = string.Empty;
            // Red text that stays empty until a serial setting changes and is cleared again after
            // a reload.
            labelReloadSettingsInfo.ForeColor = Color.Red;
            tlpCOMM.Controls.Add(labelReloadSettingsInfo, 2, x++);

            tpCOMM.Controls.Add(tlpCOMM);
            #endregion

            // The finished tab control, with all three pages, is passed to addControl as the final
            // step.
            addControl(tc);
        }
    }
}
