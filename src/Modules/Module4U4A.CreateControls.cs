/*
 * Builds the module's whole configuration screen as one tab control with three pages. The first
 * page is a grid of universal inputs and the second a grid of analog outputs plus a watchdog
 * field. The third holds communication, statistics and version rows, and which rows appear depends
 * on isBacnetModule and isIpModule. Editable controls get handlers that find their entry in
 * registers or specialRegisters by a key built from the control's name, mark it Blocked while the
 * user edits and Changed once a value is committed. Control names double as lookup keys for
 * Controls.Find, and many handlers do nothing while silentUpdate is set.
 */
using System;
using System.Drawing;
using System.Threading;
using SFAR.LED;
using MixConfigurator.Modules;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;

namespace MixConfigurator.Modules
{
    public partial class Module4U4A : Module
    {
        /// <summary>
        /// Creates all controls
        /// </summary>
        protected void CreateControls()
        {
            createPanel(); // Create panel on the screen, add panel to the list of all available panels for this application

            // Create TabControl
            TabControl tc = new TabControl();
            // The tab control is built in full here and handed over only by the addControl call at
            // the end of the method, so every page below is in place before it becomes part of the
            // module panel.
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;

            // Handel click
            tc.SelectedIndexChanged += delegate (object sender, EventArgs e)
            {
                // Pages are added in a fixed order, so currentPage is 0 for the universal inputs,
                // 1 for the analog outputs and 2 for the communication page. Adding, removing or
                // reordering pages below changes what each index means.
                currentPage = tc.SelectedIndex;
            };

            // Create TabPage for Universal Inputs
            TabPage tp1 = new Widgets.Components.FocusableTabPage();
            tp1.Name = "tpUI";
            tp1.Text = "Universal Inputs";

            // Add TabPage to TabControl
            tc.TabPages.Add(tp1);

            // Create TableLayoutPanel for Universal Inputs 
            TableLayoutPanel tlpUI = new Widgets.Components.FocusableTableLayoutPanel();
            tlpUI.Name = "tlpUI";
            // AutoSize lets the grid grow to fit its auto-sized rows and columns rather than keep
            // a fixed size inside the tab page.
            tlpUI.AutoSize = true;

            // Calculate number of columns
            tlpUI.ColumnCount = 10;

            // Create 10 styles
            for (int i = 0; i < tlpUI.ColumnCount; i++)
            {
                // Every column is AutoSize, so each column is as wide as its widest cell, for
                // example a header split over two lines or the Configure button.
                tlpUI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // Add padding around
            tlpUI.Padding = new Padding(11);
            tlpUI.Location = new System.Drawing.Point(0, 0);

            // Calculate number of rows
            tlpUI.RowCount = 1 + noOfUI;

            // Create n + 1 styles
            for (int i = 0; i < tlpUI.RowCount; i++)
            {
                // Row 0 holds the headers and input i sits in row i + 1, so with noOfUI = 8 there
                // are 9 rows, the last one being row 8 for the eighth input.
                tlpUI.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // Generate Labels for columns
            Label helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // The header texts for columns 0 to 9 must stay in the same order as the controls that
            // each input row adds below, because both use fixed column numbers.
            helpLabel.Text = "Input Name";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (0, 0)
            tlpUI.Controls.Add(helpLabel, 0, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Input\nState";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (1, 0)
            tlpUI.Controls.Add(helpLabel, 1, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Voltage";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (2, 0)
            tlpUI.Controls.Add(helpLabel, 2, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Temperature";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (3, 0)
            tlpUI.Controls.Add(helpLabel, 3, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Resistance";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (4, 0)
            tlpUI.Controls.Add(helpLabel, 4, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Actual Type";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (5, 0)
            tlpUI.Controls.Add(helpLabel, 5, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Configuration";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (6, 0)
            tlpUI.Controls.Add(helpLabel, 6, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Filter [s]";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (7, 0)
            tlpUI.Controls.Add(helpLabel, 7, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Resolution";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (8, 0)
            tlpUI.Controls.Add(helpLabel, 8, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "BACnet COV \nIncrement";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // (9, 0)
            tlpUI.Controls.Add(helpLabel, 9, 0);

            // A single TextBox variable is reused for the filter and COV boxes of every row; each
            // handler reaches its own box through sender, not through this variable.
            TextBox helpTextbox;

            // Create all rows
            for (int i = 0; i < noOfUI; i++)
            {
                // Name label - (0, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // Only the name label and the COV box use the one-based number in their names;
                // every other control in the row uses the zero-based i. For the third input this
                // gives "UIName3" here but "UI2State", "UI2Cfg" and so on below.
                helpLabel.Name = string.Format("UIName{0}", (i + 1));
                helpLabel.Text = string.Format("UI {0}", (i + 1));
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpUI.Controls.Add(helpLabel, 0, i + 1);

                // State led - (1, i + 1)
                LED uiLed = new LED();
                // The LED name carries the zero-based input index, like the other per-row
                // controls, so code elsewhere can find it by name.
                uiLed.Name = string.Format("UI{0}State", i);
                uiLed.ColorOn = Color.LimeGreen;

                uiLed.Anchor = AnchorStyles.None;

                tlpUI.Controls.Add(uiLed, 1, i + 1);

                // Voltage label - (2, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Name = string.Format("UI{0}Voltage", i);
                // The voltage, temperature and resistance labels start with zero placeholders and
                // are named so that their text can be replaced later through a name lookup.
                helpLabel.Text = "0 mV";

                tlpUI.Controls.Add(helpLabel, 2, i + 1);

                // Temperature label  - (3, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Name = string.Format("UI{0}Temperature", i);
                helpLabel.Text = "0 °C";

                tlpUI.Controls.Add(helpLabel, 3, i + 1);

                // Resistance label - (4, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Name = string.Format("UI{0}Resistance", i);
                helpLabel.Text = "0 Ω";
                helpLabel.Width = 20;

                tlpUI.Controls.Add(helpLabel, 4, i + 1);

                // Label - (5, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Name = string.Format("UI{0}CfgLbl", i);
                // Each configuration label starts with the default sensor name from
                // UIConfig.SensorTypes; the Configure handler replaces it with the text of the
                // item chosen in the dialog.
                helpLabel.Text = UIConfig.SensorTypes.DefaultSensorName;

                tlpUI.Controls.Add(helpLabel, 5, i + 1);

                // Button - (6, i + 1)
                Button helpButton = new Button();
                helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The zero-based index is built into the name so the click handler can read it
                // back; for i = 2 the name is "UI2Cfg".
                helpButton.Name = string.Format("UI{0}Cfg", i);
                helpButton.Text = "Configure";

                // Handle event
                helpButton.Click += delegate (object sender, EventArgs e)
                {
                    // The index is read from the sender's name instead of being captured from i. A
                    // for-loop variable is shared by all iterations, so a captured i would already
                    // equal noOfUI when any handler runs. The single character after "UI" is
                    // taken, so "UI2Cfg" gives 2.
                    short tInput = Convert.ToInt16((sender as Button).Name.Substring(2, 1));
                    // Register keys are one-based while control names are zero-based, so the
                    // button named "UI2Cfg" edits the register "UI3_TEMP_CFG".
                    Reg reg_ccfg = registers[string.Format("UI{0}_TEMP_CFG", tInput + 1)];

                    // Modbus and BACnet modules encode the sensor configuration differently, so
                    // the dialog result is turned into a register value by two separate paths.
                    if (!isBacnetModule)
                    {
                        // The dialog opens with the current register value converted to UInt16;
                        // Convert.ToUInt16 turns a null object into 0, so an unread register opens
                        // with 0.
                        UIConfig tConfigScreen = new UIConfig(false, Convert.ToUInt16(reg_ccfg.value), firmwareVersion);
                        if (tConfigScreen.ShowDialog() == DialogResult.OK)
                        {
                            // The selected combo index is mapped to the Modbus register value by
                            // UIConfig.SensorTypes, so the stored value need not equal the index.
                            reg_ccfg.value = UIConfig.SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(tConfigScreen.comboBox1.SelectedIndex);

                            // When the mapped value is below 128 and the dialog's check box is
                            // ticked, bit 128 is added; a mapped value of 5 becomes 133. A value
                            // already at 128 or above is left as it is.
                            if (Convert.ToUInt16(reg_ccfg.value) < 128 && tConfigScreen.checkBox1.Checked)
                            {
                                reg_ccfg.value = Convert.ToUInt16(reg_ccfg.value) + 128;
                            }

                            // The register is marked Changed and the updated record is stored
                            // under the same key, the read-modify-write pattern used for every
                            // register in this method.
                            reg_ccfg.status = RegisterStatus.Changed;
                            registers[string.Format("UI{0}_TEMP_CFG", tInput + 1)] = reg_ccfg;

                            (this.getControls().Controls.Find(string.Format("UI{0}CfgLbl", tInput), true)[0] as Label).Text = tConfigScreen.comboBox1.SelectedItem.ToString();

                            // After a configuration change the stored unit for this input is
                            // recomputed from the new register value, with the current unit passed
                            // as the second argument. The temperature label is then rewritten as
                            // the raw register value divided by 10 plus that unit, so a raw 235
                            // shows as 23.5; a null value counts as 0.
                            universalInputTemperatureUnits[tInput] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(Convert.ToUInt16(reg_ccfg.value), universalInputTemperatureUnits[tInput]);
                            (this.getControls().Controls.Find(string.Format("UI{0}Temperature", tInput), true)[0] as Label).Text = string.Format("{0} {1}", (Convert.ToInt64(registers[string.Format("UI{0}_TEMP", tInput)].value ?? 0) / 10.0), universalInputTemperatureUnits[tInput]);
                        }
                    }
                    else
                    {
                        // When the register has never been read its value is null, and the dialog
                        // is opened with 127 instead of a converted value.
                        UIConfig tConfigScreen = reg_ccfg.value != null ? new UIConfig(true, Convert.ToUInt16(reg_ccfg.value), firmwareVersion) : new UIConfig(true, 127, firmwareVersion); ;
                        if (tConfigScreen.ShowDialog() == DialogResult.OK)
                        {
                            // On BACnet modules the stored value is the one-based position of the
                            // chosen item, so the first item stores 1 and the third stores 3.
                            reg_ccfg.value = tConfigScreen.comboBox1.SelectedIndex + 1;

                            reg_ccfg.status = RegisterStatus.Changed;
                            registers[string.Format("UI{0}_TEMP_CFG", tInput + 1)] = reg_ccfg;

                            (this.getControls().Controls.Find(string.Format("UI{0}CfgLbl", tInput), true)[0] as Label).Text = tConfigScreen.comboBox1.SelectedItem.ToString();
                            
                            // The unit comes from the BACnet mapping of the new register value.
                            // The label shows the register "UI" plus the one-based number as it
                            // is, without dividing by 10, or "0" when that value is null.
                            universalInputTemperatureUnits[tInput] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(Convert.ToUInt16(reg_ccfg.value), universalInputTemperatureUnits[tInput]);
                            (this.getControls().Controls.Find(string.Format("UI{0}Temperature", tInput), true)[0] as Label).Text = string.Format("{0} {1}", registers[string.Format("UI{0}", tInput + 1)].value ?? "0", universalInputTemperatureUnits[tInput]);
                        }
                    }
                };

                // The Configure button goes in column 6, between the type label and the filter
                // box.
                tlpUI.Controls.Add(helpButton, 6, i + 1);

                // TextBox for UI filter - (7, i + 1)
                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The zero-based name, such as "UI0Filter", is what the Enter and Leave handlers
                // parse to find the filter register.
                helpTextbox.Name = string.Format("UI{0}Filter", i);
                helpTextbox.Text = "0";
                helpTextbox.Width = 20;

                tlpUI.Controls.Add(helpTextbox, 7, i + 1);

                // Handle event
                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    // On Enter the matching "UI{n}_FILTER_CFG" register is marked Blocked for as
                    // long as the box has focus; here "UI0Filter" maps to "UI1_FILTER_CFG".
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("UI{0}_FILTER_CFG", tInput + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_FILTER_CFG", tInput + 1)] = reg;
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // This handler has no silentUpdate check, so every time focus leaves the box
                    // the register is marked Changed and rewritten, even if the text did not
                    // change.
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("UI{0}_FILTER_CFG", tInput + 1)];
                    reg.status = RegisterStatus.Changed;

                    ushort tvalue = 0;

                    // The TryParse result is not checked, so text that is not a number or lies
                    // outside the ushort range, such as "abc" or "70000", stores 0 while the box
                    // keeps showing what was typed; "15" stores 15.
                    ushort.TryParse((sender as TextBox).Text, out tvalue);

                    reg.value = tvalue;

                    registers[string.Format("UI{0}_FILTER_CFG", tInput + 1)] = reg;
                };

                // Create TableLayoutPanel for radio
                TableLayoutPanel tlpRadio = new TableLayoutPanel();
                // Each row gets its own small two-column panel because WinForms groups radio
                // buttons by their parent container. This keeps the 12 bit and 16 bit buttons of
                // one input exclusive without affecting any other input's pair.
                tlpRadio.AutoSize = true;
                tlpRadio.ColumnCount = 2;
                tlpRadio.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tlpRadio.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tlpRadio.Padding = new Padding(1);
                tlpRadio.Location = new System.Drawing.Point(0, 0);
                tlpRadio.RowCount = 1;
                tlpRadio.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                // resolution 12bit and resoution 16bit (8, i + 1)
                RadioButton helpRadioButton = new RadioButton();
                helpRadioButton.AutoSize = true;
                helpRadioButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpRadioButton.Name = string.Format("UI{0}Resolution12", i);
                // The 12 bit option starts checked, and Checked is set before the handler is
                // attached, so building the control triggers no register update.
                helpRadioButton.Checked = true;
                helpRadioButton.Text = "12 bit";

                // Event for changing resolution
                helpRadioButton.CheckedChanged += delegate (object sender, EventArgs e)
                {
                    // The handler is attached only to the 12 bit button. Selecting either option
                    // unchecks the other, so the 12 bit button's CheckedChanged fires on every
                    // switch in both directions, and this one handler covers both.
                    if (silentUpdate) return;

                    Control.ControlCollection allControls = getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // On Modbus modules a single flag register holds the resolution of all
                        // inputs, so the handler rebuilds the whole mask from every row rather
                        // than changing one bit.
                        ushort resulution = 0;
                        for (byte j = 0; j < noOfUI; j++)
                        {
                            if ((allControls.Find(string.Format("UI{0}Resolution16", j), true)[0] as RadioButton).Checked)
                            {
                                // Bit j is set when input j has 16 bit selected; with 16 bit on
                                // inputs 0 and 2 the mask is 1 + 4 = 5. The mask is a ushort, so
                                // only inputs 0 to 15 can have a bit.
                                resulution += (ushort)(1 << j);
                            }
                        }
                        Reg reg = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                        reg.value = resulution;
                        reg.status = RegisterStatus.Changed;
                        registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = reg;
                    }
                    else
                    {
                        // On BACnet modules each input has its own resolution register, keyed with
                        // the one-based number read from the sender's name, so "UI1Resolution12"
                        // updates "UI2_RESOLUTION".
                        string tIndex = (sender as RadioButton).Name.Substring(2, 1);
                        Reg regFive_or_UI1_RESOLUTION = registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(tIndex) + 1)];
                        // The BACnet register stores 1 for 12 bit and 2 for 16 bit, read from the
                        // state of the 12 bit button.
                        regFive_or_UI1_RESOLUTION.value = (allControls.Find(string.Format("UI{0}Resolution12", tIndex), true)[0] as RadioButton).Checked ? 1 : 2;
                        regFive_or_UI1_RESOLUTION.status = RegisterStatus.Changed;
                        registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(tIndex) + 1)] = regFive_or_UI1_RESOLUTION;
                    }
                };

                // The 12 bit button goes in column 0 and the 16 bit button in column 1 of the
                // row's own radio panel.
                tlpRadio.Controls.Add(helpRadioButton, 0, 0);

                helpRadioButton = new RadioButton();
                helpRadioButton.AutoSize = true;
                helpRadioButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The 16 bit button has no handler of its own, but its name is what the Modbus
                // branch above looks up for each row when building the mask.
                helpRadioButton.Name = string.Format("UI{0}Resolution16", i);
                helpRadioButton.Text = "16 bit";

                tlpRadio.Controls.Add(helpRadioButton, 1, 0);

                // The whole radio panel takes column 8 of the input grid as a single cell.
                tlpUI.Controls.Add(tlpRadio, 8, i + 1);

                // COV

                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The COV box name is one-based, so input i = 0 gives "UCI1", and the same string
                // serves as the register key with no extra offset.
                helpTextbox.Name = string.Format("UCI{0}", i + 1);
                helpTextbox.ReadOnly = true;
                helpTextbox.Text = "0";
                helpTextbox.Width = 20;

                tlpUI.Controls.Add(helpTextbox, 9, i + 1);

                // Handle event
                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    // Here the index character is read at position 3, after the three letters
                    // "UCI", and the key is rebuilt from that same number; "UCI1" looks up "UCI1".
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(3, 1));

                    // Modbus modules keep COV increments in specialRegisters and BACnet modules in
                    // the ordinary registers dictionary, so both handlers branch on
                    // isBacnetModule.
                    if (!isBacnetModule)
                    {
                        SpecialReg specialReg = specialRegisters[string.Format("UCI{0}", tInput)];
                        specialReg.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("UCI{0}", tInput)] = specialReg;
                    }
                    else
                    {
                        Reg reg = registers[string.Format("UCI{0}", tInput)];
                        reg.status = RegisterStatus.Blocked;
                        registers[string.Format("UCI{0}", tInput)] = reg;
                    }
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // The box is ReadOnly, yet Enter and Leave still fire when it takes and loses
                    // focus. On Leave the raw text is stored as a string, not parsed, unless
                    // silentUpdate is set.
                    if (silentUpdate) return;
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(3, 1));

                    if (!isBacnetModule)
                    {
                        SpecialReg specialReg = specialRegisters[string.Format("UCI{0}", tInput)];
                        specialReg.status = RegisterStatus.Changed;
                        // The stored value is the box text as typed, so any conversion to a number
                        // must happen wherever specialRegisters is consumed.
                        specialReg.value = (sender as TextBox).Text;
                        specialRegisters[string.Format("UCI{0}", tInput)] = specialReg;
                    }
                    else
                    {
                        Reg reg = registers[string.Format("UCI{0}", tInput)];
                        reg.status = RegisterStatus.Changed;
                        reg.value = (sender as TextBox).Text;
                        registers[string.Format("UCI{0}", tInput)] = reg;
                    }
                };
            }

            // Add Universal inputs tab to the main tab control
            tp1.Controls.Add(tlpUI);

            // Create TabPage for Analog Outputs
            TabPage tp2 = new Widgets.Components.FocusableTabPage();
            // The analog outputs page is the second page added, which is index 1 in currentPage.
            tp2.Name = "tpAO";
            tp2.Text = "Analog Outputs";

            // Add TabPage to TabControl
            tc.TabPages.Add(tp2);

            // Create TableLayoutPanel for Analog outputs 
            TableLayoutPanel tlpAO = new Widgets.Components.FocusableTableLayoutPanel();
            tlpAO.Name = "tlpAO";
            tlpAO.AutoSize = true;

            // Calculate number of columns
            tlpAO.ColumnCount = 11;

            // Create 11 styles
            for (int i = 0; i < tlpAO.ColumnCount; i++)
            {
                // Eleven auto-sized columns match the eleven header labels added below through the
                // tkolona counter.
                tlpAO.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // Add padding around
            tlpAO.Padding = new Padding(10);
            tlpAO.Location = new System.Drawing.Point(0, 0);

            // Calculate number of rows
            tlpAO.RowCount = 2 + noOfAO;

            // Create n + 2 styles
            for (int i = 0; i < tlpAO.RowCount; i++)
            {
                // Row 0 is the header, rows 1 to noOfAO hold the outputs and the last row, 1 +
                // noOfAO, holds the watchdog; noOfAO = 4 gives 6 rows.
                tlpAO.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // tkolona is a running column index: each Add uses tkolona++, so a control's column is
            // fixed by the order of the Add calls. Inserting or moving an Add call shifts every
            // later column in that row, and the header order below must move with it.
            int tkolona = 0;
            // Generate Labels for columns
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Output Name";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // The first header lands in column 0 and the counter moves to 1; after the eleventh
            // header it stands at 11.
            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Output State";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Output Value";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Unit";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Hand State \n Output Value";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Default state of the\nanalog outputs (digital)";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Default state of the\nanalog output";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Unit";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Actual Type";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Configuration";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "BACnet COV \nIncrement";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(helpLabel, tkolona++, 0);

            for (int i = 0; i < noOfAO; i++)
            {
                // The counter is reset at the start of every output row so that its cells line up
                // with the header columns from 0.
                tkolona = 0;

                // Name label - (0, i + 1)
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // As with the inputs, only the name label uses the one-based number; the other
                // controls in the row carry the zero-based i.
                helpLabel.Name = string.Format("AOName{0}", (i + 1));
                helpLabel.Text = string.Format("Output {0}", (i + 1));
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpAO.Controls.Add(helpLabel, tkolona++, i + 1);

                CheckBox cbOutput = new CheckBox();
                cbOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                cbOutput.Name = string.Format("AO{0}State", i);
                cbOutput.AutoSize = true;
                // Appearance.Button draws the check box as a toggle button, and the handler below
                // keeps its caption in step with Checked.
                cbOutput.Appearance = Appearance.Button;
                cbOutput.Text = "OFF";
                cbOutput.TextAlign = ContentAlignment.MiddleCenter;

                // Event for handeling change
                cbOutput.CheckedChanged += delegate (object sender, EventArgs e)
                {
                    // The ON/OFF caption is updated before the silentUpdate check, so the caption
                    // follows the state even when Checked is changed while silentUpdate is set,
                    // while the register is left alone in that case.
                    if ((sender as CheckBox).Checked)
                    {
                        (sender as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (sender as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;
                    Control.ControlCollection allControls = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // Modbus modules keep the state of every output in one flag register; bit
                        // j is set when output j is on, so outputs 1 and 3 on gives 2 + 8 = 10.
                        ushort flags = 0;
                        for (byte j = 0; j < noOfAO; j++)
                        {
                            if ((allControls.Find(string.Format("AO{0}State", j), true)[0] as CheckBox).Checked)
                            {
                                flags += (ushort)(1 << j);
                            }
                        }
                        Reg reg = registers["ANALOG_OUTPUT_FLAG"];
                        reg.value = flags;
                        reg.status = RegisterStatus.Changed;
                        registers["ANALOG_OUTPUT_FLAG"] = reg;
                    }
                    else
                    {
                        // On BACnet modules each output is written through its own value register:
                        // checked stores 10000 and unchecked stores 0 in "AO{n}_VALUE", keyed with
                        // the one-based number. That is the same register the value text box
                        // beside it writes.
                        string tIndex = (sender as CheckBox).Name.Substring(2, 1);
                        Reg reg2 = registers[string.Format("AO{0}_VALUE", (Convert.ToByte(tIndex) + 1).ToString())];
                        // The checked state is looked up again by name rather than read from
                        // sender; both refer to the same "AO{i}State" check box.
                        reg2.value = (allControls.Find(string.Format("AO{0}State", tIndex), true)[0] as CheckBox).Checked ? 10000 : 0;
                        reg2.status = RegisterStatus.Changed;
                        registers[string.Format("AO{0}_VALUE", (Convert.ToByte(tIndex) + 1).ToString())] = reg2;
                    }


                };

                tlpAO.Controls.Add(cbOutput, tkolona++, i + 1);

                // Textbox for output value - (2, i + 1)
                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = string.Format("AO{0}Value", i);
                helpTextbox.Text = "0";
                helpTextbox.Width = 20;

                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    // On Enter the output's "AO{n}_VALUE" register is marked Blocked, with n the
                    // one-based number; "AO0Value" maps to "AO1_VALUE".
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("AO{0}_VALUE", tInput + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_VALUE", tInput + 1)] = reg;
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // There is no silentUpdate check on Leave, so every time focus leaves the box
                    // the register is marked Changed.
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("AO{0}_VALUE", tInput + 1)];
                    reg.status = RegisterStatus.Changed;

                    uint tvalue = 0;

                    // The text is parsed as uint and the result is not checked, so "-5", "abc" or
                    // an empty box store 0.
                    uint.TryParse((sender as TextBox).Text, out tvalue);

                    reg.value = tvalue;

                    registers[string.Format("AO{0}_VALUE", tInput + 1)] = reg;
                };

                tlpAO.Controls.Add(helpTextbox, tkolona++, i + 1);

                // AO milivolti
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The unit label's name is built so that the configuration label's TextChanged
                // handler can find it and switch it between "mV" and "%".
                helpLabel.Name = string.Format("AO{0}Value_Unit", i);
                helpLabel.Text = "mV";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpAO.Controls.Add(helpLabel, tkolona++, i + 1);

                // AO Hand
                Widgets.Components.AnalogHandLabel helpLabel2 = new Widgets.Components.AnalogHandLabel(0);
                helpLabel2.Name = string.Format("AO{0}HandState", i);
                helpLabel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpAO.Controls.Add(helpLabel2, tkolona++, i + 1);

                // Checkbox with default state
                cbOutput = new CheckBox();
                // This second toggle holds the output's power-up state and is named
                // "AO{i}DefState" so that the handler can collect every row.
                cbOutput.Name = string.Format("AO{0}DefState", i);
                cbOutput.AutoSize = true;
                cbOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                cbOutput.Appearance = Appearance.Button;
                cbOutput.Text = "OFF";
                cbOutput.TextAlign = ContentAlignment.MiddleCenter;

                // Event for handeling change
                cbOutput.CheckedChanged += delegate (object sender, EventArgs e)
                {
                    if ((sender as CheckBox).Checked)
                    {
                        (sender as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (sender as CheckBox).Text = "OFF";
                    }

                    // As with the live state toggle, the caption changes before this check, so
                    // only the register update is skipped while silentUpdate is set.
                    if (silentUpdate) return;
                    Control.ControlCollection allControls = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        // The power-up mask is built the same way as the live mask; outputs 0 and
                        // 2 set to ON at power-up give 1 + 4 = 5 in
                        // "ANALOG_OUTPUT_FLAG_STATEONPOWERUP".
                        ushort flags = 0;
                        for (byte j = 0; j < noOfAO; j++)
                        {
                            if ((allControls.Find(string.Format("AO{0}DefState", j), true)[0] as CheckBox).Checked)
                            {
                                flags += (ushort)(1 << j);
                            }
                        }
                        Reg reg = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                        reg.value = flags;
                        reg.status = RegisterStatus.Changed;
                        registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = reg;
                    }
                    else
                    {
                        // On BACnet the per-output power-up register is set to 10000 or 0, the
                        // same register that the default value box next to it writes.
                        string tIndex = (sender as CheckBox).Name.Substring(2, 1);
                        Reg reg2 = registers[string.Format("AO{0}_VALUE_ONPOWERUP", (Convert.ToByte(tIndex) + 1).ToString())];
                        reg2.value = (allControls.Find(string.Format("AO{0}DefState", tIndex), true)[0] as CheckBox).Checked ? 10000 : 0;
                        reg2.status = RegisterStatus.Changed;
                        registers[string.Format("AO{0}_VALUE_ONPOWERUP", (Convert.ToByte(tIndex) + 1).ToString())] = reg2;
                    }
                };

                tlpAO.Controls.Add(cbOutput, tkolona++, i + 1);

                // Textbox for default value
                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = string.Format("AO{0}DefValue", i);
                helpTextbox.Text = "0";
                helpTextbox.Width = 20;

                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    // The default value box follows the same pattern as the live value box, but
                    // targets the one-based "AO{n}_VALUE_ONPOWERUP" register.
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("AO{0}_VALUE_ONPOWERUP", tInput + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", tInput + 1)] = reg;
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // On Leave the text is parsed as uint, with 0 for anything that does not
                    // parse, and the register is marked Changed with no comparison to its earlier
                    // value.
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(2, 1));

                    Reg reg = registers[string.Format("AO{0}_VALUE_ONPOWERUP", tInput + 1)];
                    reg.status = RegisterStatus.Changed;

                    uint tvalue = 0;

                    uint.TryParse((sender as TextBox).Text, out tvalue);

                    reg.value = tvalue;

                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", tInput + 1)] = reg;
                };

                tlpAO.Controls.Add(helpTextbox, tkolona++, i + 1);

                // Unit label for default value
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The power-up value's unit label is the second label that the configuration
                // label's handler switches.
                helpLabel.Name = string.Format("AO{0}DefValue_Unit", i);
                helpLabel.Text = "mV";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpAO.Controls.Add(helpLabel, tkolona++, i + 1);

                // Label with output type
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The output type label starts as "0-10V". Its TextChanged handler is attached
                // after this assignment, so the starting text fires no event and both unit labels
                // keep their initial "mV".
                helpLabel.Name = string.Format("AO{0}CfgLbl", i);
                helpLabel.Text = "0-10V";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                // Setting this label's text, as the Configure handler does, updates both unit
                // labels of the same row: "%" when the new text contains "PWM", otherwise "mV".
                helpLabel.TextChanged += delegate (object sender, EventArgs e)
                {
                    Control.ControlCollection allControls = this.getControls().Controls;
                    // The row index is the single character at position 2 of the label name, so
                    // "AO1CfgLbl" gives '1' and leads to "AO1Value_Unit" and "AO1DefValue_Unit".
                    char tChar = (sender as Label).Name[2];
                    // Contains is case-sensitive, so only type names with "PWM" in capitals switch
                    // the unit to percent.
                    if ((sender as Label).Text.Contains("PWM"))
                    {
                        (allControls.Find(string.Format("AO{0}DefValue_Unit", tChar), true)[0] as Label).Text = "%";
                        (allControls.Find(string.Format("AO{0}Value_Unit", tChar), true)[0] as Label).Text = "%";
                    }
                    else
                    {
                        (allControls.Find(string.Format("AO{0}DefValue_Unit", tChar), true)[0] as Label).Text = "mV";
                        (allControls.Find(string.Format("AO{0}Value_Unit", tChar), true)[0] as Label).Text = "mV";
                    }
                };

                tlpAO.Controls.Add(helpLabel, tkolona++, i + 1);

                // Configure button
                Button helpButton = new Button();
                helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpButton.Name = string.Format("AO{0}Cfg", i);
                helpButton.Text = "Configure";

                // Handle event
                helpButton.Click += delegate (object sender, EventArgs e)
                {
                    // As in the input grid, the index comes from the sender's name, because a loop
                    // variable captured by the delegate would hold noOfAO by the time of the
                    // click.
                    short tInput = Convert.ToInt16((sender as Button).Name.Substring(2, 1));
                    Reg reg_ccfg = registers[string.Format("AO{0}_CFG", tInput + 1)];

                    // The dialog opens with the current "AO{n}_CFG" value converted to UInt16,
                    // which gives 0 when that value is null.
                    AOConfig tConfigScreen = new AOConfig(isBacnetModule ? true : false, Convert.ToUInt16(reg_ccfg.value), true);
                    // The register is marked Blocked before the modal dialog is shown, so it stays
                    // Blocked for as long as the dialog is open.
                    reg_ccfg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_CFG", tInput + 1)] = reg_ccfg;

                    if (tConfigScreen.ShowDialog() == DialogResult.OK)
                    {
                        // BACnet stores the one-based item position and Modbus the zero-based
                        // index, so the second item is stored as 2 on BACnet and as 1 on Modbus.
                        reg_ccfg.value = isBacnetModule ? tConfigScreen.comboBox1.SelectedIndex + 1 : tConfigScreen.comboBox1.SelectedIndex;

                        // After the register is written, the type label gets the chosen item's
                        // text, which fires the label's TextChanged handler and so updates the
                        // row's unit labels.
                        reg_ccfg.status = RegisterStatus.Changed;
                        registers[string.Format("AO{0}_CFG", tInput + 1)] = reg_ccfg;

                        (this.getControls().Controls.Find(string.Format("AO{0}CfgLbl", tInput), true)[0] as Label).Text = tConfigScreen.comboBox1.SelectedItem.ToString();
                    }
                    else
                    {
                        // Any result other than OK leaves the value untouched and moves the
                        // register from Blocked to Unblocked rather than to Changed.
                        reg_ccfg.status = RegisterStatus.Unblocked;
                        registers[string.Format("AO{0}_CFG", tInput + 1)] = reg_ccfg;
                    }
                };

                tlpAO.Controls.Add(helpButton, tkolona++, i + 1);

                // TextBox for AO feedback
                helpTextbox = new TextBox();
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The AO COV box is a plain TextBox, not the back-color-changing kind, with a
                // one-based name such as "ACI1" that doubles as the register key.
                helpTextbox.Name = string.Format("ACI{0}", i + 1);
                helpTextbox.ReadOnly = true;
                helpTextbox.Text = "0";
                helpTextbox.Width = 20;

                tlpAO.Controls.Add(helpTextbox, tkolona++, i + 1);

                // Handle event
                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    // The three letters "ACI" put the index character at position 3, and the key
                    // is rebuilt from that same one-based number.
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(3, 1));

                    if (!isBacnetModule)
                    {
                        SpecialReg specialReg = specialRegisters[string.Format("ACI{0}", tInput)];
                        specialReg.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("ACI{0}", tInput)] = specialReg;
                    }
                    else
                    {
                        Reg reg = registers[string.Format("ACI{0}", tInput)];
                        reg.status = RegisterStatus.Blocked;
                        registers[string.Format("ACI{0}", tInput)] = reg;
                    }
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // As with the input COV box, the raw text is stored as a string, in
                    // specialRegisters for Modbus and in registers for BACnet, unless silentUpdate
                    // is set.
                    if (silentUpdate) return;
                    short tInput = Convert.ToInt16((sender as TextBox).Name.Substring(3, 1));

                    if (!isBacnetModule)
                    {
                        SpecialReg specialReg = specialRegisters[string.Format("ACI{0}", tInput)];
                        specialReg.status = RegisterStatus.Changed;
                        specialReg.value = (sender as TextBox).Text;
                        specialRegisters[string.Format("ACI{0}", tInput)] = specialReg;
                    }
                    else
                    {
                        Reg reg = registers[string.Format("ACI{0}", tInput)];
                        reg.status = RegisterStatus.Changed;
                        reg.value = (sender as TextBox).Text;
                        registers[string.Format("ACI{0}", tInput)] = reg;
                    }
                };
            }

            // AO WatchDog
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Watchdog time [s]";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // The watchdog takes the extra last row, 1 + noOfAO, in columns 0 and 1, below every
            // output row.
            tlpAO.Controls.Add(helpLabel, 0, 1 + noOfAO);

            helpTextbox = new Widgets.Components.BackColorChangingTextBox();
            helpTextbox.AutoSize = true;
            helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpTextbox.Name = "watchdog";
            // The box starts with "10000" until values read from the module replace it.
            helpTextbox.Text = "10000";

            helpTextbox.Enter += delegate (object sender, EventArgs e)
            {
                // The watchdog uses the fixed key "WATCHDOG-AO" and needs no index parsing.
                Reg reg = registers["WATCHDOG-AO"];
                reg.status = RegisterStatus.Blocked;
                registers["WATCHDOG-AO"] = reg;
            };

            helpTextbox.Leave += delegate (object sender, EventArgs e)
            {
                // On Leave the register is always marked Changed; no silentUpdate or old-value
                // check is made here.
                Reg reg = registers["WATCHDOG-AO"];
                reg.status = RegisterStatus.Changed;

                ushort tvalue = 0;

                // The value must fit a ushort; "70000" or "abc" fails to parse and stores 0, while
                // the box still shows the typed text.
                ushort.TryParse((sender as TextBox).Text, out tvalue);

                reg.value = tvalue;

                registers["WATCHDOG-AO"] = reg;
            };

            tlpAO.Controls.Add(helpTextbox, 1, 1 + noOfAO);

            // Add Analog output tab to the main tab control
            tp2.Controls.Add(tlpAO);

            // Create TabPage for Communication information
            TabPage tp3 = new Widgets.Components.FocusableTabPage();
            tp3.Name = "tpCOMM";
            // The same page holds device information on BACnet modules and RS485 settings on
            // Modbus modules, so its title follows isBacnetModule.
            tp3.Text = isBacnetModule ? "Device Information" : "RS485 Configuration";

            // Add TabPage to TabControl
            tc.TabPages.Add(tp3);

            // Create TableLayoutPanel for communication information
            TableLayoutPanel tlpCOMM = new Widgets.Components.FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;

            // Calculate number of columns
            tlpCOMM.ColumnCount = 3;

            // Create 3 styles
            for (int i = 0; i < tlpCOMM.ColumnCount; i++)
            {
                tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // Add padding around
            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new System.Drawing.Point(0, 0);

            // Calculate number of rows
            tlpCOMM.RowCount = 20; // n

            // Create n styles
            for (int i = 0; i < tlpCOMM.RowCount; i++)
            {
                // Twenty auto-sized row styles are created up front; the number of rows actually
                // used depends on the two module flags and is tracked by tRow.
                tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // COM section
            int tRow = 0;
            // tRow is the next free row. A label goes in column 0 at tRow and its field in column
            // 1 with tRow++, so each setting uses one row, and the rows shift as the flag branches
            // add or skip sections.
            if (!isBacnetModule)
            {
                // Slave info

                // COM section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Communication Configuration";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                // Section headings span columns 0 and 1 and take a row of their own.
                tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                tlpCOMM.SetColumnSpan(helpLabel, 2);

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Actual baud rate";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                // COM section
                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "actualBaudrate";
                // The actual baud rate is display only; it is named "actualBaudrate" so that
                // refresh code can set it by name.
                helpTextbox.Text = "0 baud";
                helpTextbox.ReadOnly = true;

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                // COM section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "User baudrate";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The box name "baudrate" is what code elsewhere can use to find it; the label
                // beside it shows the value scaled to baud.
                helpTextbox.Name = "baudrate";
                helpTextbox.Text = "0";

                // Handle update
                helpTextbox.TextChanged += delegate (object sender, EventArgs e)
                {
                    // The label shows the box value times 10, so "960" shows "9600 baud". The
                    // handler runs on every text change, including ones made by code, and any
                    // conversion or lookup exception is swallowed, leaving the label as it was.
                    try
                    {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", Convert.ToUInt32((sender as TextBox).Text) * 10);
                    }
                    catch { }
                };

                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    Reg reg = registers["USER_BAUDRATE"];
                    reg.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = reg;

                    // oldValue is one field shared by the baud rate box and the three COM combo
                    // boxes; whichever control was entered last owns its contents, and the commit
                    // handlers compare against it to detect a real change.
                    oldValue = (sender as TextBox).Text;
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // Nothing is written while silentUpdate is set, even if the text differs from
                    // the value saved on Enter.
                    if (silentUpdate) return;
                    TextBox temp = (sender as TextBox);
                    // Only text that differs from the value saved on Enter marks the register
                    // Changed; leaving the box unedited keeps it Blocked.
                    if (!temp.Text.Equals(oldValue))
                    {
                        Reg reg = registers["USER_BAUDRATE"];
                        reg.status = RegisterStatus.Changed;

                        long parsedValue = 0;
                        // Text that is not a whole number is replaced with "0" before it is
                        // stored, which also makes the label beside the box show "0 baud".
                        if (!long.TryParse(temp.Text, out parsedValue))
                        {
                            temp.Text = "0";
                        }
                        // The register receives the box text as a string, not the parsed number;
                        // parsedValue is used only to test the text.
                        reg.value = temp.Text;

                        registers["USER_BAUDRATE"] = reg;

                        // Red text marks the setting as written but not yet applied; the Reload
                        // Settings handler sets it back to black.
                        temp.ForeColor = Color.Red;

                        // The reload button and info label are created at the end of this method.
                        // The lookups succeed because this handler can only run after the whole
                        // method has finished and the panel has been added.
                        Control.ControlCollection allControls = this.getControls().Controls;
                        (allControls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (allControls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow);

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Left;
                // The label is named "baudrateLbl" so that the TextChanged handler above can find
                // it; it sits in column 2, the only column-2 cell on this page besides the reload
                // info label.
                helpLabel.Name = "baudrateLbl";
                helpLabel.Text = "0 baud";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 2, tRow++);

                // COM section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Stop bits";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                ComboBox resol = new ComboBox();
                resol.Items.Add("1");
                resol.Items.Add("2");
                resol.AutoSize = true;
                resol.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // SelectedIndex is set before the SelectedIndexChanged handler is attached, so the
                // initial choice writes no register.
                resol.SelectedIndex = 0;
                resol.Name = "stopbits";

                resol.Enter += delegate (object sender, EventArgs e)
                {
                    Reg reg = registers["STOP_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = reg;

                    // The combo text at focus time becomes oldValue, so choosing the same item
                    // again counts as no change.
                    oldValue = (sender as ComboBox).Text;
                };

                resol.SelectedIndexChanged += delegate (object sender, EventArgs e)
                {
                    // SelectedIndexChanged fires on changes made by code as well as by the user,
                    // so the silentUpdate check is what keeps refresh code from marking STOP_BITS
                    // Changed.
                    if (silentUpdate) return;
                    ComboBox temp = (sender as ComboBox);
                    if (!temp.Text.Equals(oldValue))
                    {
                        Reg reg = registers["STOP_BITS"];
                        reg.status = RegisterStatus.Changed;

                        uint parsedValue = 0;
                        // The combo holds only "1" and "2", so the text normally parses; if it
                        // does not, the text is reset to "0" and the record with its Changed
                        // status is not written back.
                        if (!uint.TryParse(temp.Text, out parsedValue))
                        {
                            temp.Text = "0";
                        }
                        else
                        {
                            // For 1 or 2 the register is set to index + 1, keeping any biasing
                            // bit 0x100 already in the register. The 257/258 branch adds
                            // 256 to the same value, e.g. index 1 gives 258. For any other parsed
                            // value the register keeps its earlier value but is still marked
                            // Changed.
                            switch (parsedValue)
                            {
                                case 1:
                                case 2:
                                {
                                    reg.value = (ushort)(((sender as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(reg.value) & 0x100));
                                    break;
                                }
                                case 257:
                                case 258:
                                {
                                    reg.value = (ushort)((sender as ComboBox).SelectedIndex + 1 + 256);
                                    break;
                                }
                            }
                            // The record is written back only in the parse-success branch, after
                            // the switch has set the new value.
                            registers["STOP_BITS"] = reg;

                            // Red text and the reload prompt follow here as well, in the same way
                            // as the baud rate box.
                            temp.ForeColor = Color.Red;

                            Control.ControlCollection allControls = this.getControls().Controls;
                            (allControls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                            (allControls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                            (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        }
                    }
                };

                tlpCOMM.Controls.Add(resol, 1, tRow++);

                // COM in section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Data bits";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                ComboBox resol2 = new ComboBox();
                resol2.Items.Add("7");
                resol2.Items.Add("8");
                resol2.AutoSize = true;
                resol2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // Index 1 selects "8", so eight data bits is the default choice.
                resol2.SelectedIndex = 1;
                resol2.Name = "databits";

                resol2.Enter += delegate (object sender, EventArgs e)
                {
                    Reg reg = registers["DATA_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = reg;

                    oldValue = (sender as ComboBox).Text;
                };

                resol2.SelectedIndexChanged += delegate (object sender, EventArgs e)
                {
                    if (silentUpdate) return;
                    ComboBox temp = (sender as ComboBox);
                    if (!temp.Text.Equals(oldValue))
                    {
                        Reg reg = registers["DATA_BITS"];
                        reg.status = RegisterStatus.Changed;

                        byte parsedValue = 0;
                        if (!byte.TryParse(temp.Text, out parsedValue))
                        {
                            temp.Text = "0";
                        }
                        // The stored value is index + 7, giving 7 for "7" and 8 for "8"; it is
                        // stored even when the text parse above failed and reset the text.
                        ushort tVal2_ = (ushort)((sender as ComboBox).SelectedIndex + 7);
                        reg.value = tVal2_;

                        registers["DATA_BITS"] = reg;

                        temp.ForeColor = Color.Red;

                        Control.ControlCollection allControls = this.getControls().Controls;
                        (allControls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (allControls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };

                tlpCOMM.Controls.Add(resol2, 1, tRow++);

                // COM section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Parity bits";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                ComboBox resol3 = new ComboBox();
                resol3.Items.Add("None");
                resol3.Items.Add("Odd");
                resol3.Items.Add("Even");
                resol3.Items.Add("Force 1");
                resol3.Items.Add("Force 0");
                resol3.AutoSize = true;
                resol3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // Parity starts at "None", index 0, set before the handler is attached, so nothing
                // is written during construction.
                resol3.SelectedIndex = 0;
                resol3.Name = "parity";

                resol3.Enter += delegate (object sender, EventArgs e)
                {
                    Reg reg = registers["PARITY_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = reg;

                    oldValue = (sender as ComboBox).Text;
                };

                resol3.SelectedIndexChanged += delegate (object sender, EventArgs e)
                {
                    if (silentUpdate) return;
                    ComboBox temp = (sender as ComboBox);
                    if (!temp.Text.Equals(oldValue))
                    {
                        Reg reg = registers["PARITY_BITS"];
                        reg.status = RegisterStatus.Changed;

                        // The parity register holds the combo index directly: None 0, Odd 1, Even
                        // 2, Force 1 3 and Force 0 4, so the order of the Items.Add calls above is
                        // part of the register encoding.
                        ushort parity = (ushort)(((sender as ComboBox).SelectedIndex));
                        reg.value = parity;

                        registers["PARITY_BITS"] = reg;

                        temp.ForeColor = Color.Red;

                        Control.ControlCollection allControls = this.getControls().Controls;
                        (allControls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (allControls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                };

                tlpCOMM.Controls.Add(resol3, 1, tRow++);

                // IP section
                if (isIpModule)
                {
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "RS485 Biasing Resistors";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    CheckBox cbRS485Biasing = new CheckBox();
                    cbRS485Biasing.AutoSize = true;
                    // The biasing check box starts disabled, so the user can't toggle it until
                    // some other code enables it.
                    cbRS485Biasing.Enabled = false;
                    cbRS485Biasing.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    cbRS485Biasing.Name = "RS485_BIASING";

                    cbRS485Biasing.CheckedChanged += delegate (object sender, EventArgs e)
                    {
                        if (silentUpdate) return;
                        CheckBox temp = (sender as CheckBox);
                        // On Modbus IP modules the biasing flag is bit 0x100 inside the STOP_BITS
                        // register, which the stop bits handler keeps when it rewrites the low
                        // bits. Ticking it with STOP_BITS = 1 gives 0x101 = 257, and clearing it
                        // returns to 1.
                        Reg reg = registers["STOP_BITS"];

                        if (temp.Checked)
                        {
                            // The value is converted to ushort and stored back as a ushort.
                            reg.value = (ushort)(Convert.ToUInt16(reg.value) | 0x100);
                        }
                        else
                        {
                            // Clearing uses the complement mask so that only bit 0x100 is removed
                            // and the stop-bit value in the lower bits is kept.
                            reg.value = (ushort)(Convert.ToUInt16(reg.value) & ~0x100);
                        }

                        // The register is marked Changed only after the bit operation; unlike the
                        // stop bits combo, this handler does not turn the reload button red.
                        reg.status = RegisterStatus.Changed;

                        registers["STOP_BITS"] = reg;
                    };

                    tlpCOMM.Controls.Add(cbRS485Biasing, 1, tRow++);
                }


                // COM section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Response delay [ms]";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                // COM section
                helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "response";
                helpTextbox.Text = "0";

                helpTextbox.Enter += delegate (object sender, EventArgs e)
                {
                    Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = reg;
                };

                helpTextbox.Leave += delegate (object sender, EventArgs e)
                {
                    // On Leave the response delay is always marked Changed, with no old-value
                    // comparison and no reload prompt.
                    Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Changed;

                    ushort parsedValue = 0;
                    // A result that does not parse as a ushort, such as "-1" or "70000", stores 0.
                    ushort.TryParse((sender as TextBox).Text, out parsedValue);
                    reg.value = parsedValue;

                    registers["RESPONSE_DELAY"] = reg;
                };

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                // COM section
                if (!isIpModule)
                {
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

                    // An empty spanning label in its own row acts as vertical spacing before the
                    // device configuration heading.
                    tlpCOMM.Controls.Add(helpLabel, 0, tRow++);

                    // Device configuration - modbus
                    tlpCOMM.SetColumnSpan(helpLabel, 2);
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Device Configuration";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                    tlpCOMM.SetColumnSpan(helpLabel, 2);

                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "MAC Address";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    // COM section
                    helpTextbox = new TextBox();
                    helpTextbox.AutoSize = true;
                    helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    // The read-only box named "ModbusAddress" is the one shown under the "MAC
                    // Address" caption.
                    helpTextbox.Name = "ModbusAddress";
                    helpTextbox.Text = "0";
                    helpTextbox.ReadOnly = true;

                    tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);


                    // BACnet ID
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "BACnet Id";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    // COM section
                    helpTextbox = new Widgets.Components.BackColorChangingTextBox();
                    helpTextbox.AutoSize = true;
                    helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    // The editable BACnet id exists only on Modbus modules that are not IP; the
                    // BACnet section creates a read-only box with the same name, but the two
                    // branches never run together.
                    helpTextbox.Name = "BacnetId";
                    helpTextbox.Text = "0";

                    // Handle update
                    helpTextbox.Enter += delegate (object sender, EventArgs e)
                    {
                        // The 32-bit id is split across two 16-bit registers, and both are Blocked
                        // together on Enter so neither half is handled apart from the other.
                        Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = reg;

                        reg = registers["BACNET_DEVICE_ID_HI"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = reg;
                    };

                    // Handle update
                    helpTextbox.Leave += delegate (object sender, EventArgs e)
                    {
                        Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Changed;

                        Reg reg2 = registers["BACNET_DEVICE_ID_HI"];
                        reg2.status = RegisterStatus.Changed;

                        uint parsedValue = 0;
                        // The parse result is kept in convert so that text that fails to parse can
                        // be mapped to the same marker value as the default id.
                        bool convert = uint.TryParse((sender as TextBox).Text, out parsedValue);
                        try
                        {
                            // This code runs only when isIpModule is false, so the base is 826128
                            // when isBacNetSlave is set and 826000 otherwise; the DIP register
                            // value is added to it. When the typed id equals that sum, or the text
                            // fails to parse, both halves are set to 0xFFFF.
                            if (parsedValue == (isBacNetSlave && !isIpModule ? 826128 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value
                                || !convert)
                            {
                                // The 0xFFFF marker is written to both halves; a slave with DIP
                                // value 5 that types 826133 gets this instead of the number.
                                reg.value = (ushort)(0xFFFF);
                                reg2.value = (ushort)(0xFFFF);
                            }
                            else
                            {
                                // Any other id is split into halves; 70000 gives 4464 in the low
                                // register (70000 & 0xFFFF) and 1 in the high register (70000 >>
                                // 16).
                                reg.value = (ushort)(parsedValue & 0xFFFF);
                                reg2.value = (ushort)((parsedValue >> 16) & 0xFFFF);
                            }
                        }
                        catch
                        {
                            // The catch covers a missing "ADDR_DIP_BACNET" key, a null value and
                            // an unboxing cast that fails because the stored value is not a boxed
                            // ushort; in each case both halves fall back to 0xFFFF.
                            reg.value = (ushort)(0xFFFF);
                            reg2.value = (ushort)(0xFFFF);
                        }

                        registers["BACNET_DEVICE_ID_LO"] = reg;
                        registers["BACNET_DEVICE_ID_HI"] = reg2;
                    };

                    tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                    // Protocol type
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Protocol Type";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    // COM section
                    helpTextbox = new TextBox();
                    helpTextbox.AutoSize = true;
                    helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpTextbox.Name = "ProtocolType";
                    // Protocol type starts as "Unknown" and is read only; it is named
                    // "ProtocolType" for later updates by name.
                    helpTextbox.Text = "Unknown";
                    helpTextbox.ReadOnly = true;

                    tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    // The trailing empty label spans two columns and leaves a blank row after the
                    // device configuration section.
                    tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                    tlpCOMM.SetColumnSpan(helpLabel, 2);
                }
            }

            // BACnet section
            if (isBacnetModule)
            {
                // ETH
                if (isIpModule)
                {
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Network Information";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    // The network section applies to BACnet modules that are also IP modules;
                    // RS485 BACnet modules skip straight to the BACnet information heading.
                    tlpCOMM.SetColumnSpan(helpLabel, 2);

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow++);

                    // IP
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Ip Address";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox tNetworkInfoIP = new Widgets.Components.BackColorChangingTextBox();
                    tNetworkInfoIP.AutoSize = true;
                    tNetworkInfoIP.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    tNetworkInfoIP.Name = "IP";
                    tNetworkInfoIP.Text = "192.168.1.123";
                    tNetworkInfoIP.MaxLength = 15;
                    // The network boxes use the shared textBoxEnter and textBoxLeave methods
                    // instead of inline delegates, so their register handling is defined there
                    // rather than here.
                    tNetworkInfoIP.Enter += textBoxEnter;
                    tNetworkInfoIP.Leave += textBoxLeave;

                    tlpCOMM.Controls.Add(tNetworkInfoIP, 1, tRow++);


                    // UDP Port
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "BACnet UDP Port";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox tNetworkInfoPort = new Widgets.Components.BackColorChangingTextBox();
                    tNetworkInfoPort.AutoSize = true;
                    tNetworkInfoPort.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    tNetworkInfoPort.Name = "UDP_PORT";
                    // Port, mask, gateway and HTTP port start as "Unknown" and rely on values read
                    // later.
                    tNetworkInfoPort.Text = "Unknown";
                    tNetworkInfoPort.Enter += textBoxEnter;
                    tNetworkInfoPort.Leave += textBoxLeave;

                    tlpCOMM.Controls.Add(tNetworkInfoPort, 1, tRow++);

                    // Mask
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Mask";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox tNetworkInfoMask = new Widgets.Components.BackColorChangingTextBox();
                    tNetworkInfoMask.AutoSize = true;
                    tNetworkInfoMask.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    tNetworkInfoMask.Name = "MASK";
                    tNetworkInfoMask.Text = "Unknown";
                    tNetworkInfoMask.Enter += textBoxEnter;
                    tNetworkInfoMask.Leave += textBoxLeave;

                    tlpCOMM.Controls.Add(tNetworkInfoMask, 1, tRow++);

                    // Gateway
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Gateway";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox tNetworkInfoGateway = new Widgets.Components.BackColorChangingTextBox();
                    tNetworkInfoGateway.AutoSize = true;
                    tNetworkInfoGateway.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    tNetworkInfoGateway.Name = "GATEWAY";
                    tNetworkInfoGateway.Text = "Unknown";
                    tNetworkInfoGateway.Enter += textBoxEnter;
                    tNetworkInfoGateway.Leave += textBoxLeave;

                    tlpCOMM.Controls.Add(tNetworkInfoGateway, 1, tRow++);

                    // HTTP Port
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "HTTP Port";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox tNetworkInfoHTTP = new Widgets.Components.BackColorChangingTextBox();
                    tNetworkInfoHTTP.AutoSize = true;
                    tNetworkInfoHTTP.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    tNetworkInfoHTTP.Name = "HTTP_PORT";
                    tNetworkInfoHTTP.Text = "Unknown";
                    tNetworkInfoHTTP.Enter += textBoxEnter;
                    tNetworkInfoHTTP.Leave += textBoxLeave;

                    tlpCOMM.Controls.Add(tNetworkInfoHTTP, 1, tRow++);
                    // COM section
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Protocol Type";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    // COM section
                    helpTextbox = new TextBox();
                    helpTextbox.AutoSize = true;
                    helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpTextbox.Name = "ProtocolType";
                    // The transport type is read from bacnetClient while the controls are built,
                    // so bacnetClient and its Transport must be set before CreateControls runs on
                    // a BACnet IP module.
                    helpTextbox.Text = string.Format("BACnet {0}", bacnetClient.Transport.Type.ToString());
                    helpTextbox.ReadOnly = true;

                    tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                    // RS485 BIASING
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "RS485 Biasing Resistors";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    CheckBox cbRS485Biasing = new CheckBox();
                    cbRS485Biasing.AutoSize = true;
                    // As in the Modbus path, the biasing box starts disabled.
                    cbRS485Biasing.Enabled = false;
                    cbRS485Biasing.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    cbRS485Biasing.Name = "RS485_BIASING";

                    cbRS485Biasing.CheckedChanged += delegate (object sender, EventArgs e)
                    {
                        if (silentUpdate) return;
                        CheckBox temp = (sender as CheckBox);

                        if (temp.Checked)
                        {
                            // On BACnet IP modules the register key is the check box name,
                            // "RS485_BIASING", and the value is stored as a bool, unlike the
                            // Modbus path, which sets bit 0x100 of STOP_BITS.
                            Reg reg = registers[temp.Name];
                            reg.value = true;
                            reg.status = RegisterStatus.Changed;

                            registers[temp.Name] = reg;
                        }
                        else
                        {
                            Reg reg = registers[temp.Name];
                            reg.value = false;
                            reg.status = RegisterStatus.Changed;

                            registers[temp.Name] = reg;
                        }
                    };

                    tlpCOMM.Controls.Add(cbRS485Biasing, 1, tRow++);

                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                    // This spacer row has no column span, unlike the other spacer labels.
                    tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                }

                // BACnet section
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "BACnet Information";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(helpLabel, 2);

                tlpCOMM.Controls.Add(helpLabel, 0, tRow++);

                // Device information
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "BACnet Id";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                TextBox tBACnetInfo = new TextBox();
                tBACnetInfo.AutoSize = true;
                tBACnetInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                tBACnetInfo.Name = "BacnetId";
                tBACnetInfo.ReadOnly = true;
                // The id is taken from bacDevice while the controls are built, so bacDevice must
                // be set before this method runs on a BACnet module. The box is read only, and
                // changes go through the button below.
                tBACnetInfo.Text = bacDevice.device_id.ToString();

                tlpCOMM.Controls.Add(tBACnetInfo, 1, tRow++);

                Button tBACnetInfoButton = new Button();
                tBACnetInfoButton.AutoSize = true;
                tBACnetInfoButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                tBACnetInfoButton.Name = "changeBacnetId";
                tBACnetInfoButton.Text = "Change BACnet ID";

                tBACnetInfoButton.Click += delegate (object sender, EventArgs e)
                {
                    // The button forwards the click to changeBacnetID with its own sender and
                    // arguments.
                    changeBacnetID(sender, e);
                };
                // The button takes its own row in column 1 under the id box, so column 0 of that
                // row stays empty.
                tlpCOMM.Controls.Add(tBACnetInfoButton, 1, tRow++);

                // Device information
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Baudrate";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                TextBox tBACnetInfoBaud = new TextBox();
                tBACnetInfoBaud.AutoSize = true;
                tBACnetInfoBaud.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                tBACnetInfoBaud.Name = "baudrateBacnet";
                tBACnetInfoBaud.ReadOnly = true;
                // The current baud rate is display only; the editable user baud rate follows in
                // the next row.
                tBACnetInfoBaud.Text = "Unknown";

                tlpCOMM.Controls.Add(tBACnetInfoBaud, 1, tRow++);


                // Device information
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "User Baudrate";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                tBACnetInfoBaud = new Widgets.Components.BackColorChangingTextBox();
                tBACnetInfoBaud.AutoSize = true;
                tBACnetInfoBaud.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                // The name "USER_BAUDRATE" and the shared Enter and Leave methods tie this box to
                // the user baud rate setting on BACnet modules, where the Modbus-only baudrate box
                // is not created.
                tBACnetInfoBaud.Name = "USER_BAUDRATE";
                tBACnetInfoBaud.Text = "Unknown";
                tBACnetInfoBaud.Enter += textBoxEnter;
                tBACnetInfoBaud.Leave += textBoxLeave;

                tlpCOMM.Controls.Add(tBACnetInfoBaud, 1, tRow++);

                // Device information
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Vendor ID";
                helpLabel.Name = "vendorId";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                // COM section
                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "deviceVendorId";
                // Vendor id and vendor name are fixed read-only texts, set here and not read from
                // the device.
                helpTextbox.Text = "826";
                helpTextbox.ReadOnly = true;

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                // Device information
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Vendor Name";
                helpLabel.Name = "vendorName";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                // COM section
                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "deviceVendorName";
                helpTextbox.Text = "Example Automation";
                helpTextbox.ReadOnly = true;

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                tlpCOMM.SetColumnSpan(helpLabel, 2);
            }
            // End of BACnet section

            if (!isIpModule || !isBacnetModule)
            {
                // Statistics
                helpLabel = new Label();
                // Statistics appear unless the module is both IP and BACnet, so Modbus modules of
                // both kinds and BACnet RS485 modules get these counter rows.
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Statistics";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                tlpCOMM.SetColumnSpan(helpLabel, 2);

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Received Frames";
                helpLabel.Name = "ReceivedFrames";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "RECEIVED_FRAMES_COUNTER";
                helpTextbox.Text = "0";
                helpTextbox.ReadOnly = true;
                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                if (isBacnetModule)
                {
                    // Given the outer condition, this row is reached only by BACnet modules that
                    // are not IP modules.
                    helpLabel = new Label();
                    helpLabel.AutoSize = true;
                    helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    helpLabel.Text = "Received Frames Not For Us";
                    helpLabel.Name = "receivedFramesNotForUs";
                    helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                    TextBox SFNFULabel = new TextBox();
                    SFNFULabel.AutoSize = true;
                    SFNFULabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    SFNFULabel.Name = "VALID_FRAMES_NOT_FOR_US";
                    SFNFULabel.Text = "0";
                    SFNFULabel.ReadOnly = true;
                    tlpCOMM.Controls.Add(SFNFULabel, 1, tRow++);
                }

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Error Frames";
                helpLabel.Name = "ErrorFrames";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "ERROR_FRAMES_COUNTER";
                helpTextbox.Text = "0";
                helpTextbox.ReadOnly = true;
                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpLabel.Text = "Transmitted Frames";
                helpLabel.Name = "TransmittedFrames";
                helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow);

                // COM section
                helpTextbox = new TextBox();
                helpTextbox.AutoSize = true;
                helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                helpTextbox.Name = "TRANSMITTED_FRAME_COUNTER";
                helpTextbox.Text = "0";
                helpTextbox.ReadOnly = true;

                tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

                // A blank spanning row separates the statistics from the information section.
                helpLabel = new Label();
                helpLabel.AutoSize = true;
                helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

                tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
                tlpCOMM.SetColumnSpan(helpLabel, 2);
            }

            // FW
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Information";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The information section is added for every module type, so uptime, firmware and
            // hardware versions always follow whatever sections came before.
            tlpCOMM.Controls.Add(helpLabel, 0, tRow++);
            tlpCOMM.SetColumnSpan(helpLabel, 2);

            // Uptime
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Uptime";
            // The caption label and the value box have different names, "LiveTime" and
            // "LIVE_TIME"; updates by name must target the box.
            helpLabel.Name = "LiveTime";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(helpLabel, 0, tRow);

            helpTextbox = new TextBox();
            helpTextbox.AutoSize = true;
            helpTextbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpTextbox.Name = "LIVE_TIME";
            helpTextbox.Text = "0";
            helpTextbox.ReadOnly = true;
            tlpCOMM.Controls.Add(helpTextbox, 1, tRow++);

            // FW
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Firmware Version";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpCOMM.Controls.Add(helpLabel, 0, tRow);

            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // "?.?" is shown until a version is read; unlike the counters, the versions are shown
            // in labels, not text boxes.
            helpLabel.Text = "?.?";
            helpLabel.Name = "FirmwareVersion";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpCOMM.Controls.Add(helpLabel, 1, tRow++);

            // HW
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "Hardware Version";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpCOMM.Controls.Add(helpLabel, 0, tRow);

            // HW
            helpLabel = new Label();
            helpLabel.AutoSize = true;
            helpLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            helpLabel.Text = "?.?";
            helpLabel.Name = "HARDWARE_VERSION";
            helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            tlpCOMM.Controls.Add(helpLabel, 1, tRow++);


            // Reload settings
            Button roleadSett = new Button();
            roleadSett.AutoSize = true;
            roleadSett.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // Several COM handlers find this button by the name "reloadSettings" to turn it red
            // and change its text, so renaming it breaks those lookups.
            roleadSett.Name = "reloadSettings";
            roleadSett.Text = "Reload Settings";

            roleadSett.Click += delegate (object sender, EventArgs e)
            {
                // Offline, the reload first starts an async write and then waits for that write
                // to finish before reloading. If the worker is busy, or the user declines, the reload
                // is cancelled.
                if (!onlineSwitch.Checked)
                {
                    if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        if (!readWriteWorker.IsBusy)
                        {
                            // The write direction is passed as the worker argument, so the worker
                            // writes pending data to the device rather than reading from it.
                            readWriteWorker.RunWorkerAsync((object)ProtocolDirection.ProtocolDirectionWrite);
                            // BackgroundWorker clears IsBusy in its completion callback, which is
                            // posted to this UI thread; Application.DoEvents lets that callback
                            // run, so without it the loop would never end. Sleep(10) keeps the
                            // wait from spinning, and other UI events can also run while it waits.
                            while (readWriteWorker.IsBusy)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                // reloadModule runs at once when online, or after the forced write has finished;
                // the abort and busy paths return before reaching it.
                reloadModule();

                // Only the direct children of tlpCOMM are visited, resetting the red text on its
                // text boxes and combo boxes; the button is reset through sender and the info
                // label is cleared below.
                foreach (var aControl in tlpCOMM.Controls)
                {
                    if (aControl is TextBox)
                    {
                        (aControl as TextBox).ForeColor = Color.Black;
                    }
                    if (aControl is ComboBox)
                    {
                        (aControl as ComboBox).ForeColor = Color.Black;
                    }
                }

                (sender as Button).Text = "Reload Settings";
                (sender as Button).ForeColor = Color.Black;

                (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
            };
            // The reload button and its info label share the last row, the button in column 1 and
            // the message in column 2.
            tlpCOMM.Controls.Add(roleadSett, 1, tRow);

            Label reloadSettingsInfoLabel = new Label();
            reloadSettingsInfoLabel.AutoSize = true;
            reloadSettingsInfoLabel.Anchor = AnchorStyles.Left;
            reloadSettingsInfoLabel.Name = "reloadSettingsInfoLabel";
            reloadSettingsInfoLabel.Text = string.Empty;
            // The info label starts empty in red, so it shows nothing until a COM change sets the
            // reload message.
            reloadSettingsInfoLabel.ForeColor = Color.Red;
            tlpCOMM.Controls.Add(reloadSettingsInfoLabel, 2, tRow++);

            // The finished communication table goes on the third page; the tab control itself is
            // passed to addControl as the last step.
            tp3.Controls.Add(tlpCOMM);

            // Add control
            addControl(tc);
        }

    }

}
