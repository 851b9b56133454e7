/*
 * Builds a five-tab Windows Forms editor for one I/O module, with pages for digital inputs,
 * digital outputs, universal inputs, analog outputs and communication or device information, each
 * laid out as an auto-sized TableLayoutPanel with one row per channel. Each editable control gets
 * an anonymous handler that maps user edits onto entries of the inherited registers or
 * specialRegisters dictionaries, typically marking the entry Blocked on Enter and Changed, with a
 * parsed value, on Leave. Handlers find sibling controls by name through
 * getControls().Controls.Find at event time, so control names carry the channel index and must
 * stay in step with the register keys built from them. The isBacnetModule flag switches most
 * handlers between packing every channel of one kind into a single bitmask register and writing
 * one register per channel, and while silentUpdate is set the handlers skip their register writes.
 * The finished TabControl is passed to addControl only after every page has been built.
 */
using System;
using System.Windows.Forms;
using SFAR.LED;
using MixConfigurator.Widgets.Components;

namespace MixConfigurator.Modules
{
    public partial class ModuleMIX18 : Module
    {
        // builds control
        protected void CreateControls()
        {
            // create form panel
            createPanel();

            // The TabControl fills its parent, and its pages are added in a fixed order: digital
            // inputs, digital outputs, universal inputs, analog outputs, then the communication
            // page. That order defines the tab indexes recorded in currentPage.
            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // Keeps currentPage equal to the selected tab index, so 0 means the digital-input page
            // and 4 the communication page, following the order of the TabPages.Add calls below.
            tc.SelectedIndexChanged += delegate (object sender, EventArgs e)
            {
                currentPage = (sender as TabControl).SelectedIndex;
            };

            // TabPage for DI
            TabPage tpDI = new FocusableTabPage();
            tpDI.Name = "tpDI";
            tpDI.Text = "Digital Inputs";
            tc.TabPages.Add(tpDI);

            // The digital-input table has four auto-sized columns in this order: input name, LED
            // state, counter textbox and counter-reset toggle. The column indexes passed to
            // Controls.Add below must match this order.
            TableLayoutPanel tlpDI = new FocusableTableLayoutPanel();
            tlpDI.Name = "tlpDI";
            tlpDI.AutoSize = true;

            // create column for label and switch/button => set which column will align -> right
            tlpDI.ColumnCount = 4;
            // Adds one AutoSize ColumnStyle per column; the loop bound reads ColumnCount, so
            // changing the count above keeps the styles in step.
            for (int i = 0; i < tlpDI.ColumnCount; i++)
            {
                tlpDI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // set some defaults and sizing
            tlpDI.Padding = new Padding(10);
            tlpDI.Location = new System.Drawing.Point(0, 0);

            // create rows for every input/output
            tlpDI.RowCount = 1 + noOfDI;
            // One auto-sized row per table row: row 0 holds the headers and rows 1 to noOfDI hold
            // the inputs, so with noOfDI = 8 the loop adds 9 row styles.
            for (int i = 0; i < tlpDI.RowCount; i++)
            {
                tlpDI.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // add header
            Label label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Input Name";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(label, 0, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Input State";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(label, 1, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Counter";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(label, 2, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Counter Reset";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(label, 3, 0);

            // Each input i (0-based) fills table row i + 1. Control names below use the 0-based i,
            // for example DI0State, DI0Counter and DI0Reset for the first input, and every handler
            // recovers i by parsing these names.
            for (int i = 0; i < noOfDI; i++)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Only the name label uses the 1-based number (DIName1 for i = 0), unlike the
                // other controls in the row, so code searching for it by name must add one to the
                // channel index.
                label.Name = string.Format("DIName{0}", i + 1); ;
                label.Text = string.Format("Input {0}", i + 1);
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDI.Controls.Add(label, 0, i + 1);

                // The LED shows the input state and has no handler here; it is named DI{i}State so
                // it can be found by name.
                LED ledComponent = new LED();
                ledComponent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ledComponent.Name = string.Format("DI{0}State", i);
                ledComponent.ColorOn = System.Drawing.Color.LimeGreen;
                // This assignment replaces the stretching anchor set two lines above, and
                // AnchorStyles.None keeps the LED at its own size, centred in its table cell.
                ledComponent.Anchor = AnchorStyles.None;
                tlpDI.Controls.Add(ledComponent, 1, i + 1);

                // Counter textbox for input i, named DI{i}Counter and starting at "0".
                TextBox textbox = new BackColorChangingTextBox();
                textbox.AutoSize = true;
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("DI{0}Counter", i);
                textbox.Text = "0";
                // On Enter the counter's register is marked Blocked for as long as the box has
                // focus, and the box turns orange to show it is being edited.
                textbox.Enter += delegate (object s, EventArgs e)
                {
                    // Recovers the 0-based index from the name and allows two digits. For
                    // "DI3Counter" Substring(2, 2) gives "3C"; its second character is "C", so the
                    // one-digit Substring(2, 1) gives "3". For "DI12Counter" it gives "12" and
                    // keeps it.
                    string ind = (s as TextBox).Name.Substring(2, 2);
                    if (ind.Substring(1, 1) == "C") ind = (s as TextBox).Name.Substring(2, 1);
                    // Register keys are 1-based, so index 3 maps to "DI4_COUNTER". The entry is
                    // read, edited and stored back under the same key.
                    Module.Reg reg = registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)] = reg;

                    (s as TextBox).BackColor = System.Drawing.Color.Orange;
                };
                // On Leave the colour is reset before the silentUpdate check, so the box returns
                // to white even when no register write follows.
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    (s as TextBox).BackColor = System.Drawing.Color.White;
                    if (silentUpdate) return;

                    // Uses the same two-digit name parsing as the Enter handler, and the result is
                    // reused below both for the register key and for the reset checkbox name.
                    string ind = (s as TextBox).Name.Substring(2, 2);
                    if (ind.Substring(1, 1) == "C") ind = (s as TextBox).Name.Substring(2, 1);
                    Module.Reg reg = registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)];
                    reg.status = RegisterStatus.Changed;
                    uint val = 0;

                    // Looks up the matching DI{ind}Reset toggle anywhere in the form. If reset is
                    // ON the value sent stays 0 whatever the textbox says; otherwise the text is
                    // parsed.
                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!((cc.Find(string.Format("DI{0}Reset", ind), true)[0]) as CheckBox).Checked)
                    {
                        // On a parse failure TryParse sets val to 0, so "abc", "-1" and
                        // "4294967296" (one above UInt32.MaxValue) all store 0 with status
                        // Changed.
                        UInt32.TryParse((s as TextBox).Text, out val);
                    }
                    reg.value = val;
                    registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)] = reg;
                };
                tlpDI.Controls.Add(textbox, 2, i + 1);

                // Reset toggle for input i, named DI{i}Reset and drawn as a push button that reads
                // OFF or ON.
                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.Name = string.Format("DI{0}Reset", i);
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Fires on every check change, including ones made by code.
                checkBox.CheckedChanged += delegate (object s, EventArgs e)
                {
                    // The ON/OFF caption is updated before the silentUpdate check, so it follows
                    // the Checked state even during silent updates.
                    if ((s as CheckBox).Checked)
                    {
                        (s as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (s as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    // Non-BACnet modules keep the reset requests of all inputs in one bitmask
                    // register, while BACnet modules zero the counter register of the one input
                    // that was toggled.
                    if (!isBacnetModule)
                    {
                        ushort value = 0;
                        // Rebuilds the whole mask from every reset toggle rather than flipping one
                        // bit, so the register matches the screen after each change. With toggles
                        // 0 and 3 ON, value = 1 | 8 = 9. The result is a ushort, so inputs from 16
                        // upward would have no bit in it.
                        for (byte j = 0; j < noOfDI; j++)
                        {
                            if (((cc.Find(string.Format("DI{0}Reset", j), true)[0]) as CheckBox).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        // Every reset toggle writes this single COUNTER_RESET_FLAG entry.
                        Module.Reg reg = registers["COUNTER_RESET_FLAG"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["COUNTER_RESET_FLAG"] = reg;
                    }
                    else
                    {
                        // Same parsing as the counter box, with "R" from "Reset" as the marker:
                        // "DI5Reset" gives "5R", which is cut to "5".
                        string ind = (s as CheckBox).Name.Substring(2, 2);
                        if (ind.Substring(1, 1) == "R") ind = (s as CheckBox).Name.Substring(2, 1);
                        Module.Reg reg = registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)];
                        // When the toggle is ON the counter register becomes 0. When it is OFF the
                        // current register value is kept, but the status is still set to Changed,
                        // so switching reset off also queues the counter's current value.
                        reg.value = ((cc.Find(string.Format("DI{0}Reset", ind), true)[0]) as CheckBox).Checked ? 0 : reg.value;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("DI{0}_COUNTER", Convert.ToInt32(ind) + 1)] = reg;
                    }
                };
                tlpDI.Controls.Add(checkBox, 3, i + 1);
            }

            tpDI.Controls.Add(tlpDI);
            // ! TabPage for DI

            // TabPage for DO
            TabPage tpDO = new FocusableTabPage();
            tpDO.Name = "tpDO";
            tpDO.Text = "Digital Outputs";
            tc.TabPages.Add(tpDO);

            // TableLayoutPanel
            TableLayoutPanel tlpDO = new FocusableTableLayoutPanel();
            tlpDO.Name = "tlpDO";
            tlpDO.AutoSize = true;

            // create column for label and switch/button => set which column will align -> right
            tlpDO.ColumnCount = 3;

            for (int i = 0; i < tlpDO.ColumnCount; i++)
            {
                tlpDO.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // set some defaults and sizing
            tlpDO.Padding = new Padding(10);
            tlpDO.Location = new System.Drawing.Point(0, 0);

            // create rows for every input/output
            tlpDO.RowCount = 1 + 1 + noOfDO;
            // Row styles cover the header row, noOfDO output rows and the watchdog row, so with
            // noOfDO = 4 there are 6 rows and the watchdog sits in row 5.
            for (int i = 0; i < tlpDO.RowCount; i++)
            {
                tlpDO.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // add header
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Output Name";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(label, 0, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Output State";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(label, 1, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Default state of\ndigital outputs";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(label, 2, 0);

            // Each output i (0-based) fills row i + 1. The state toggle is named DO{i}State and
            // the default toggle DO{i}DefState.
            for (int i = 0; i < noOfDO; i++)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("DOName{0}", i + 1); ;
                label.Text = string.Format("Output {0}", i + 1);
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpDO.Controls.Add(label, 0, i + 1);

                // Current-state toggle for output i. Its OFF caption is set before the handler is
                // attached, so building the control writes nothing.
                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.Name = string.Format("DO{0}State", i);
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Fires on every check change, including changes made by code; the ON/OFF caption
                // is updated before the silentUpdate check.
                checkBox.CheckedChanged += delegate (object s, EventArgs e)
                {
                    if ((s as CheckBox).Checked)
                    {
                        (s as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (s as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        ushort value = 0;

                        // Packs every DO{j}State toggle into one mask. With outputs 0 and 2 ON,
                        // value = 1 | 4 = 5, stored in DIGITAL_OUTPUT.
                        for (byte j = 0; j < noOfDO; j++)
                        {
                            if (((cc.Find(string.Format("DO{0}State", j), true)[0]) as CheckBox).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        Module.Reg reg = registers["DIGITAL_OUTPUT"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT"] = reg;
                    }
                    else
                    {
                        // Recovers the index using "S" from "State" as the marker: "DO7State"
                        // gives "7S", which is cut to "7", while "DO10State" keeps "10".
                        string ind = (s as CheckBox).Name.Substring(2, 2);
                        if (ind.Substring(1, 1) == "S") ind = (s as CheckBox).Name.Substring(2, 1);
                        // BACnet outputs each have their own 1-based register, so index 7 maps to
                        // "DO8", which is set to 1 for ON and 0 for OFF.
                        Module.Reg reg = registers[string.Format("DO{0}", (Convert.ToByte(ind) + 1))];
                        reg.value = ((cc.Find(string.Format("DO{0}State", ind), true)[0]) as CheckBox).Checked ? 1 : 0;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("DO{0}", (Convert.ToByte(ind) + 1))] = reg;
                    }
                };
                tlpDO.Controls.Add(checkBox, 1, i + 1);

                // Power-up default toggle for output i, named DO{i}DefState. It reuses the
                // checkBox variable after the state toggle has been added to the table.
                checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.Name = string.Format("DO{0}DefState", i);
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Mirrors the state toggle's logic but writes the power-up default registers.
                checkBox.CheckedChanged += delegate (object s, EventArgs e)
                {
                    if ((s as CheckBox).Checked)
                    {
                        (s as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (s as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        ushort value = 0;

                        // Builds the power-up mask the same way: DefState toggles 1 and 3 ON give
                        // 2 | 8 = 10 in DIGITAL_OUTPUT_STATEONPOWERUP.
                        for (byte j = 0; j < noOfDO; j++)
                        {
                            if (((cc.Find(string.Format("DO{0}DefState", j), true)[0]) as CheckBox).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        Module.Reg reg = registers["DIGITAL_OUTPUT_STATEONPOWERUP"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["DIGITAL_OUTPUT_STATEONPOWERUP"] = reg;
                    }
                    else
                    {
                        string ind = (s as CheckBox).Name.Substring(2, 2);
                        // "D" from "DefState" is the marker: "DO2DefState" gives "2D", which is
                        // cut to "2", and the register written is DO3_DEFAULT.
                        if (ind.Substring(1, 1) == "D") ind = (s as CheckBox).Name.Substring(2, 1);
                        Module.Reg reg = registers[string.Format("DO{0}_DEFAULT", (Convert.ToByte(ind) + 1))];
                        reg.value = ((cc.Find(string.Format("DO{0}DefState", ind), true)[0]) as CheckBox).Checked ? 1 : 0;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("DO{0}_DEFAULT", (Convert.ToByte(ind) + 1))] = reg;
                    }
                };
                tlpDO.Controls.Add(checkBox, 2, i + 1);
            }
            // The watchdog label and box take row noOfDO + 1, just below the last output, in
            // columns 0 and 1.
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Watchdog time [s]";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpDO.Controls.Add(label, 0, noOfDO + 1);

            // Digital-output watchdog box named watchdog_do, with starting text "10000". Its Leave
            // handler also writes into the analog-output page, so both watchdog boxes must exist.
            TextBox wd = new BackColorChangingTextBox();
            wd.AutoSize = true;
            wd.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            wd.Name = "watchdog_do";
            wd.Text = "10000";
            // Entering the box blocks WATCHDOG-DO for as long as it has focus.
            wd.Enter += delegate (object s, EventArgs e)
            {
                Module.Reg reg = registers["WATCHDOG-DO"];
                reg.status = RegisterStatus.Blocked;
                registers["WATCHDOG-DO"] = reg;
            };
            // Leaving copies this box's text into the watchdog_ao box on the analog-output page
            // before storing the value. Unlike most Leave handlers in this file, it has no
            // silentUpdate check.
            wd.Leave += delegate (object s, EventArgs e)
            {
                Control.ControlCollection cc = this.getControls().Controls;
                ((cc.Find("watchdog_ao", true)[0]) as TextBox).Text = (s as TextBox).Text;
                Module.Reg reg = registers["WATCHDOG-DO"];
                reg.status = RegisterStatus.Changed;
                ushort val = 0;
                // The value is parsed as UInt16, so text above 65535 or non-numeric text stores 0
                // with status Changed.
                UInt16.TryParse((s as TextBox).Text, out val);
                reg.value = val;
                registers["WATCHDOG-DO"] = reg;
            };
            tlpDO.Controls.Add(wd, 1, noOfDO + 1);

            tpDO.Controls.Add(tlpDO);
            // ! TabPage for DO

            // TabPage for UI
            TabPage tpUI = new FocusableTabPage();
            // The universal-input page has the widest rows: a readout for state, voltage,
            // temperature and resistance, plus configuration, filter, resolution and COV
            // increment.
            tpUI.Name = "tpUI";
            tpUI.Text = "Universal Inputs";
            tc.TabPages.Add(tpUI);

            TableLayoutPanel tlpUI = new FocusableTableLayoutPanel();
            tlpUI.Name = "tlpUI";
            tlpUI.AutoSize = true;

            // create column for label and switch/button => set which column will align -> right
            tlpUI.ColumnCount = 10;
            for (int i = 0; i < tlpUI.ColumnCount; i++)
            {
                tlpUI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // set some defaults and sizing
            tlpUI.Padding = new Padding(10);
            tlpUI.Location = new System.Drawing.Point(0, 0);

            // create rows for every input/output
            tlpUI.RowCount = 1 + noOfUI;
            // Header row plus one row per universal input.
            for (int i = 0; i < tlpUI.RowCount; i++)
            {
                tlpUI.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // add header
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Input Name";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 0, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Input\nState";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 1, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Voltage";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 2, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Temperature";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 3, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Resistance";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 4, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Actual Type";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 5, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Configuration";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 6, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Filter [s]";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 7, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Resolution";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 8, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "BACnet COV \nIncrement";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpUI.Controls.Add(label, 9, 0);

            // Each universal input i (0-based) fills row i + 1. The handlers in this loop recover
            // the index from a single character of the control name.
            for (int i = 0; i < noOfUI; i++)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("UIName{0}", i + 1); ;
                label.Text = string.Format("UI {0}", i + 1);
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpUI.Controls.Add(label, 0, i + 1);

                // State LED named UI{i}State. With anchor None it keeps its own size, centred in
                // the cell.
                LED ledComponent = new LED();
                ledComponent.Name = string.Format("UI{0}State", i);
                ledComponent.ColorOn = System.Drawing.Color.LimeGreen;
                ledComponent.Anchor = AnchorStyles.None;
                tlpUI.Controls.Add(ledComponent, 1, i + 1);

                // Voltage, temperature and resistance are read-only labels named UI{i}Voltage,
                // UI{i}Temperature and UI{i}Resistance, each starting at zero with its unit. The
                // configure handler below rewrites the temperature label directly.
                label = new Label();
                label.AutoSize = true;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("UI{0}Voltage", i);
                label.Text = "0 mV";
                tlpUI.Controls.Add(label, 2, i + 1);

                label = new Label();
                label.AutoSize = true;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("UI{0}Temperature", i);
                label.Text = "0 °C";
                tlpUI.Controls.Add(label, 3, i + 1);

                label = new Label();
                label.AutoSize = true;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("UI{0}Resistance", i);
                label.Text = "0 Ω";
                label.Width = 20;
                tlpUI.Controls.Add(label, 4, i + 1);

                label = new Label();
                label.AutoSize = true;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("UI{0}CfgLbl", i);
                // The actual-type label starts with the default sensor name from
                // UIConfig.SensorTypes and is replaced with the chosen combo text after each
                // accepted configuration.
                label.Text = UIConfig.SensorTypes.DefaultSensorName;
                tlpUI.Controls.Add(label, 5, i + 1);

                // The Configure button, named UI{i}Cfg, opens a UIConfig dialog and writes the
                // result to UI{n}_TEMP_CFG.
                Button button = new Button();
                button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button.Name = string.Format("UI{0}Cfg", i);
                button.Text = "Configure";
                button.Click += delegate (object s, EventArgs e)
                {
                    // Reads the one character after "UI" as the 0-based index: "UI4Cfg" gives 4,
                    // so the register is "UI5_TEMP_CFG".
                    short ind = Convert.ToInt16((s as Button).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("UI{0}_TEMP_CFG", Convert.ToByte(ind) + 1)];

                    if (!isBacnetModule)
                    {
                        // For non-BACnet modules the dialog is seeded with the current register
                        // value and the firmware version. Convert.ToUInt16 turns a null register
                        // value into 0.
                        UIConfig conf = new UIConfig(false, Convert.ToUInt16(reg.value), firmwareVersion);
                        if (conf.ShowDialog() == DialogResult.OK)
                        {
                            // Maps the chosen combo index to the register code through SensorTypes
                            // rather than storing the raw index.
                            reg.value = UIConfig.SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(conf.comboBox1.SelectedIndex);
                            // Adds 128 when the code is below 128 and checkBox1 is ticked. For
                            // example, code 5 with the box ticked becomes 133, while a code of 130
                            // stays 130 whether or not the box is ticked.
                            if (Convert.ToUInt16(reg.value) < 128 && conf.checkBox1.Checked)
                            {
                                reg.value = Convert.ToUInt16(reg.value) + (128);
                            }
                            reg.status = RegisterStatus.Changed;
                            // ind + 1 here and Convert.ToByte(ind) + 1 above format to the same
                            // key, so the value is written back to the entry it was read from.
                            registers[string.Format("UI{0}_TEMP_CFG", ind + 1)] = reg;
                            ((this.getControls().Controls.Find(string.Format("UI{0}CfgLbl", ind), true)[0]) as Label).Text = conf.comboBox1.SelectedItem.ToString();

                            // Refreshes this input's entry in universalInputTemperatureUnits
                            // (0-based index) from the new register code, passing the previous
                            // unit as the second argument.
                            universalInputTemperatureUnits[ind] = UIConfig.SensorTypes.GetTemperatureUnitForModbus(Convert.ToUInt16(reg.value), universalInputTemperatureUnits[ind]);
                            ((this.getControls().Controls.Find(string.Format("UI{0}Temperature", ind), true)[0]) as Label).Text = string.Format("{0} {1}", (Convert.ToInt64(registers[string.Format("UI{0}_TEMP", ind)].value ?? 0) / 10.0), universalInputTemperatureUnits[ind]);
                        }
                    }
                    else
                    {
                        // For BACnet modules a null register value seeds the dialog with 127
                        // instead of converting null.
                        UIConfig conf = reg.value != null ? new UIConfig(true, Convert.ToUInt16(reg.value), firmwareVersion) : new UIConfig(true, 127, firmwareVersion);
                        if (conf.ShowDialog() == DialogResult.OK)
                        {
                            // BACnet codes are the combo index plus one, so the first entry is
                            // stored as 1. The SensorTypes mapping used for Modbus is not applied.
                            reg.value = conf.comboBox1.SelectedIndex + 1;
                            reg.status = RegisterStatus.Changed;
                            registers[string.Format("UI{0}_TEMP_CFG", Convert.ToByte(ind) + 1)] = reg;
                            ((this.getControls().Controls.Find(string.Format("UI{0}CfgLbl", ind), true)[0]) as Label).Text = conf.comboBox1.SelectedItem.ToString();

                            // Uses the BACnet-specific unit lookup. The temperature label is then
                            // rebuilt from register "UI{n}" as it stands, showing "0" when it is
                            // null.
                            universalInputTemperatureUnits[ind] = UIConfig.SensorTypes.GetTemperatureUnitForBacnetFromRegisterValue(Convert.ToUInt16(reg.value), universalInputTemperatureUnits[ind]);
                            ((this.getControls().Controls.Find(string.Format("UI{0}Temperature", ind), true)[0]) as Label).Text = string.Format("{0} {1}", registers[string.Format("UI{0}", ind + 1)].value ?? "0", universalInputTemperatureUnits[ind]);
                        }
                    }
                };
                tlpUI.Controls.Add(button, 6, i + 1);

                // Filter textbox named UI{i}Filter. It is added to the table before its handlers
                // are attached, which makes no difference because they only react to focus events.
                TextBox textbox = new BackColorChangingTextBox();
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("UI{0}Filter", i);
                textbox.Text = "0";
                textbox.Width = 20;
                tlpUI.Controls.Add(textbox, 7, i + 1);

                textbox.Enter += delegate (object s, EventArgs e)
                {
                    // One-character index after "UI". "UI2Filter" gives 2, and the entry blocked
                    // is UI3_FILTER_CFG.
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("UI{0}_FILTER_CFG", Convert.ToByte(ind) + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("UI{0}_FILTER_CFG", Convert.ToByte(ind) + 1)] = reg;
                };
                // Leaving parses the text as UInt16 and marks UI{n}_FILTER_CFG Changed. Failed
                // parses store 0, and this handler has no silentUpdate check.
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("UI{0}_FILTER_CFG", Convert.ToByte(ind) + 1)];
                    reg.status = RegisterStatus.Changed;
                    ushort val = 0;
                    UInt16.TryParse((s as TextBox).Text, out val);
                    reg.value = val;
                    registers[string.Format("UI{0}_FILTER_CFG", Convert.ToByte(ind) + 1)] = reg;
                };

                // A small two-column inner panel holds the two resolution radio buttons. Because
                // they share this parent, WinForms treats them as one exclusive group, separate
                // from the radio buttons of other rows.
                TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
                tableLayoutPanel.AutoSize = true;
                tableLayoutPanel.ColumnCount = 2;
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tableLayoutPanel.Padding = new Padding(1);
                tableLayoutPanel.Location = new System.Drawing.Point(0, 0);

                tableLayoutPanel.RowCount = 1;
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                // Resolution - 12 bits - Radio button
                RadioButton button12 = new RadioButton();
                button12.AutoSize = true;
                button12.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button12.Name = string.Format("UI{0}Resolution12", i);
                button12.Checked = true;
                button12.Text = "12 bit";
                // Only the 12-bit button has a handler. Selecting either button of the pair
                // changes this button's Checked state, so this handler sees every switch in both
                // directions.
                button12.CheckedChanged += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        ushort value = 0;

                        // Sets bit j for each input whose 16-bit button is checked. With inputs 1
                        // and 2 at 16-bit, value = 2 | 4 = 6 in UNIVERSAL_INPUT_RESOLUTION_FLAG.
                        for (byte j = 0; j < noOfUI; j++)
                        {
                            if (((cc.Find(string.Format("UI{0}Resolution16", j), true)[0]) as RadioButton).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        Module.Reg reg = registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["UNIVERSAL_INPUT_RESOLUTION_FLAG"] = reg;
                    }
                    else
                    {
                        // BACnet modules write 1 for 12-bit and 2 for 16-bit into the input's own
                        // UI{n}_RESOLUTION register.
                        string ind = (s as RadioButton).Name.Substring(2, 1);
                        Module.Reg reg = registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(ind) + 1)];
                        reg.value = ((cc.Find(string.Format("UI{0}Resolution12", ind), true)[0]) as RadioButton).Checked ? 1 : 2;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("UI{0}_RESOLUTION", Convert.ToByte(ind) + 1)] = reg;
                    }
                };
                tableLayoutPanel.Controls.Add(button12, 0, 0);

                // Resolution - 16 bits - Radio button
                RadioButton button16 = new RadioButton();
                button16.AutoSize = true;
                button16.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button16.Name = string.Format("UI{0}Resolution16", i);
                button16.Text = "16 bit";
                tableLayoutPanel.Controls.Add(button16, 1, 0);
                tlpUI.Controls.Add(tableLayoutPanel, 8, i + 1);

                // The COV increment box is named UCI{i+1}, so unlike the other controls in the row
                // its name is already 1-based. It is created read-only.
                textbox = new BackColorChangingTextBox();
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("UCI{0}", i + 1);
                textbox.ReadOnly = true;
                textbox.Text = "0";
                textbox.Width = 20;
                tlpUI.Controls.Add(textbox, 9, i + 1);

                textbox.Enter += delegate (object s, EventArgs e)
                {
                    // Reads the one character after "UCI". "UCI3" gives 3, and the key stays
                    // "UCI3" with no +1 because the name is already 1-based.
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if (!isBacnetModule)
                    {
                        // Non-BACnet modules keep this value in specialRegisters and BACnet
                        // modules keep it in registers, under the same key.
                        Module.SpecialReg reg = specialRegisters[string.Format("UCI{0}", ind)];
                        reg.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("UCI{0}", ind)] = reg;
                    }
                    else
                    {
                        Module.Reg reg = registers[string.Format("UCI{0}", ind)];
                        reg.status = RegisterStatus.Blocked;
                        registers[string.Format("UCI{0}", ind)] = reg;
                    }
                };
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if (!isBacnetModule)
                    {
                        Module.SpecialReg reg = specialRegisters[string.Format("UCI{0}", ind)];
                        reg.status = RegisterStatus.Changed;
                        // Stores the raw text with no numeric parsing, so whatever the box shows
                        // is queued as the value.
                        reg.value = (s as TextBox).Text;
                        specialRegisters[string.Format("UCI{0}", ind)] = reg;
                    }
                    else
                    {
                        Module.Reg reg = registers[string.Format("UCI{0}", ind)];
                        reg.status = RegisterStatus.Changed;
                        reg.value = (s as TextBox).Text;
                        registers[string.Format("UCI{0}", ind)] = reg;
                    }
                };
            }

            tpUI.Controls.Add(tlpUI);
            // ! TabPage for UI

            // TabPage for AO
            TabPage tpAO = new FocusableTabPage();
            // The analog-output page holds one row per output plus a watchdog row, as on the
            // digital-output page.
            tpAO.Name = "tpAO";
            tpAO.Text = "Analog Outputs";
            tc.TabPages.Add(tpAO);

            TableLayoutPanel tlpAO = new FocusableTableLayoutPanel();
            tlpAO.Name = "tlpAO";
            tlpAO.AutoSize = true;

            // create column for label and switch/button => set which column will align -> right
            tlpAO.ColumnCount = 10;
            for (int i = 0; i < tlpAO.ColumnCount; i++)
            {
                tlpAO.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // set some defaults and sizing
            tlpAO.Padding = new Padding(10);
            tlpAO.Location = new System.Drawing.Point(0, 0);

            // create rows for every input/output
            tlpAO.RowCount = 1 + 1 + noOfAO;
            for (int i = 0; i < tlpAO.RowCount; i++)
            {
                tlpAO.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // x is a moving column cursor. Each Controls.Add(…, x++, row) fills the next column,
            // so the column order follows the order of these statements.
            int x = 0;

            // add header
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Output Name";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Output State";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Output Value";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Unit";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Default state of the\nanalog outputs (digital)";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Default state\nof the analog output";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Unit";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Actual Type";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Configuration";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "BACnet COV \nIncrement";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, x++, 0);

            for (int i = 0; i < noOfAO; i++)
            {
                // The column cursor restarts at 0 for every output row.
                x = 0;
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("AOName{0}", i + 1); ;
                label.Text = string.Format("Output {0}", i + 1);
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(label, x++, i + 1);

                // On/off toggle for output i, named AO{i}State.
                CheckBox checkBox = new CheckBox();
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.Name = string.Format("AO{0}State", i);
                checkBox.AutoSize = true;
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                checkBox.CheckedChanged += delegate (object s, EventArgs e)
                {
                    if ((s as CheckBox).Checked)
                    {
                        (s as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (s as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        ushort value = 0;

                        // Non-BACnet modules pack every AO{j}State toggle into ANALOG_OUTPUT_FLAG.
                        // With outputs 0 and 1 ON, value = 3.
                        for (byte j = 0; j < noOfAO; j++)
                        {
                            if (((cc.Find(string.Format("AO{0}State", j), true)[0]) as CheckBox).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        Module.Reg reg = registers["ANALOG_OUTPUT_FLAG"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["ANALOG_OUTPUT_FLAG"] = reg;
                    }
                    else
                    {
                        // The index is the single character after "AO". "AO2State" gives "2", so
                        // the register is AO3_VALUE.
                        string ind = (s as CheckBox).Name.Substring(2, 1);
                        Module.Reg reg = registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)];
                        // For BACnet modules ON writes 10000 and OFF writes 0 into AO{n}_VALUE,
                        // the same register the value textbox in this row writes. Whichever
                        // control changes last sets the queued value.
                        reg.value = ((cc.Find(string.Format("AO{0}State", ind), true)[0]) as CheckBox).Checked ? 10000 : 0;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)] = reg;
                    }
                };
                tlpAO.Controls.Add(checkBox, x++, i + 1);

                // Value textbox named AO{i}Value. Its unit label to the right shows mV or %,
                // depending on the configured type.
                TextBox textbox = new BackColorChangingTextBox();
                textbox.AutoSize = true;
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("AO{0}Value", i);
                textbox.Text = "0";
                textbox.Width = 20;
                textbox.Enter += delegate (object s, EventArgs e)
                {
                    // Focus blocks AO{n}_VALUE until Leave, where the text is parsed as UInt32. A
                    // failed parse stores 0, and neither handler checks silentUpdate.
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)] = reg;
                };
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)];
                    reg.status = RegisterStatus.Changed;
                    uint val = 0;
                    UInt32.TryParse((s as TextBox).Text, out val);
                    reg.value = val;
                    registers[string.Format("AO{0}_VALUE", Convert.ToByte(ind) + 1)] = reg;
                };
                tlpAO.Controls.Add(textbox, x++, i + 1);

                // Unit label AO{i}Value_Unit. Its text is set by the type label's TextChanged
                // handler further down the row.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("AO{0}Value_Unit", i);
                label.Text = "mV";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(label, x++, i + 1);

                // Power-up default toggle named AO{i}DefState.
                checkBox = new CheckBox();
                checkBox.Name = string.Format("AO{0}DefState", i);
                checkBox.AutoSize = true;
                checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                checkBox.CheckedChanged += delegate (object s, EventArgs e)
                {
                    if ((s as CheckBox).Checked)
                    {
                        (s as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (s as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return;

                    Control.ControlCollection cc = this.getControls().Controls;
                    if (!isBacnetModule)
                    {
                        ushort value = 0;

                        // Non-BACnet modules pack the defaults into
                        // ANALOG_OUTPUT_FLAG_STATEONPOWERUP the same way as the state mask.
                        for (byte j = 0; j < noOfAO; j++)
                        {
                            if (((cc.Find(string.Format("AO{0}DefState", j), true)[0]) as CheckBox).Checked)
                            {
                                value |= (ushort)(1 << j);
                            }
                        }

                        Module.Reg reg = registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"];
                        reg.value = value;
                        reg.status = RegisterStatus.Changed;
                        registers["ANALOG_OUTPUT_FLAG_STATEONPOWERUP"] = reg;
                    }
                    else
                    {
                        string ind = (s as CheckBox).Name.Substring(2, 1);
                        Module.Reg reg = registers[string.Format("AO{0}_VALUE_ONPOWERUP", Convert.ToByte(ind) + 1)];
                        // For BACnet modules ON writes 10000 and OFF writes 0 into
                        // AO{n}_VALUE_ONPOWERUP, which is also the register the default-value
                        // textbox writes.
                        reg.value = ((cc.Find(string.Format("AO{0}DefState", ind), true)[0]) as CheckBox).Checked ? 10000 : 0;
                        reg.status = RegisterStatus.Changed;
                        registers[string.Format("AO{0}_VALUE_ONPOWERUP", Convert.ToByte(ind) + 1)] = reg;
                    }
                };
                tlpAO.Controls.Add(checkBox, x++, i + 1);

                // Default-value textbox named AO{i}DefValue. Its handlers key on
                // AO{n}_VALUE_ONPOWERUP, whatever the module type.
                textbox = new BackColorChangingTextBox();
                textbox.AutoSize = true;
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("AO{0}DefValue", i);
                textbox.Text = "0";
                textbox.Width = 20;
                textbox.Enter += delegate (object s, EventArgs e)
                {
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("AO{0}_VALUE_ONPOWERUP", ind + 1)];
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", ind + 1)] = reg;
                };
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    // Leaving parses the text as UInt32 (0 on failure) and marks the power-up
                    // value Changed. There is no silentUpdate check.
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("AO{0}_VALUE_ONPOWERUP", ind + 1)];
                    reg.status = RegisterStatus.Changed;
                    uint val = 0;
                    UInt32.TryParse((s as TextBox).Text, out val);
                    reg.value = val;
                    registers[string.Format("AO{0}_VALUE_ONPOWERUP", ind + 1)] = reg;
                };
                tlpAO.Controls.Add(textbox, x++, i + 1);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("AO{0}DefValue_Unit", i);
                label.Text = "mV";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpAO.Controls.Add(label, x++, i + 1);

                // Actual-type label AO{i}CfgLbl, starting at "0-10V". Its TextChanged handler is
                // attached after the text is set, so the unit labels keep their initial "mV".
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Name = string.Format("AO{0}CfgLbl", i);
                label.Text = "0-10V";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.TextChanged += delegate (object s, EventArgs e)
                {
                    Control.ControlCollection cc = this.getControls().Controls;
                    // Takes the character at position 2 of the name as the index. "AO3CfgLbl"
                    // gives '3', and both AO3Value_Unit and AO3DefValue_Unit are updated.
                    Char ch = (s as Label).Name[2];
                    // Any type text containing "PWM" switches both unit labels to "%"; any other
                    // text sets "mV".
                    string ss = (s as Label).Text.Contains("PWM") ? "%" : "mV";
                    ((cc.Find(string.Format("AO{0}DefValue_Unit", ch), true)[0]) as Label).Text = ss;
                    ((cc.Find(string.Format("AO{0}Value_Unit", ch), true)[0]) as Label).Text = ss;
                };
                tlpAO.Controls.Add(label, x++, i + 1);

                Button button = new Button();
                button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button.Name = string.Format("AO{0}Cfg", i);
                button.Text = "Configure";
                // The Configure button blocks AO{n}_CFG before opening the AOConfig dialog, then
                // marks it Changed on OK or Unblocked on cancel, so the register is not left
                // Blocked after the dialog closes.
                button.Click += delegate (object s, EventArgs e)
                {
                    short ind = Convert.ToInt16((s as Button).Name.Substring(2, 1));
                    Module.Reg reg = registers[string.Format("AO{0}_CFG", ind + 1)];
                    // The dialog gets the module type, the current code (a null register value
                    // converts to 0) and the _extendedAO flag.
                    AOConfig conf = new AOConfig(isBacnetModule, Convert.ToUInt16(reg.value), _extendedAO);
                    reg.status = RegisterStatus.Blocked;
                    registers[string.Format("AO{0}_CFG", ind + 1)] = reg;
                    if (conf.ShowDialog() == DialogResult.OK)
                    {
                        // BACnet codes are the combo index plus one and Modbus codes are the raw
                        // index, so the second list entry is stored as 2 or 1 respectively.
                        reg.value = (isBacnetModule ? conf.comboBox1.SelectedIndex + 1 : conf.comboBox1.SelectedIndex);
                        reg.status = RegisterStatus.Changed;
                        // Setting the type label's text on the next line raises its TextChanged
                        // handler, which updates both unit labels of this output.
                        registers[string.Format("AO{0}_CFG", ind + 1)] = reg;
                        ((this.getControls().Controls.Find(string.Format("AO{0}CfgLbl", ind), true)[0]) as Label).Text = conf.comboBox1.SelectedItem.ToString();
                    }
                    else
                    {
                        // On cancel the register keeps its old value and only its status changes.
                        reg.status = RegisterStatus.Unblocked;
                        registers[string.Format("AO{0}_CFG", ind + 1)] = reg;
                    }
                };
                tlpAO.Controls.Add(button, x++, i + 1);

                // COV increment box named ACI{i+1}, 1-based and read-only like UCI on the
                // universal-input page, with the same split between specialRegisters and
                // registers.
                textbox = new BackColorChangingTextBox();
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = string.Format("ACI{0}", i + 1);
                textbox.ReadOnly = true;
                textbox.Text = "0";
                textbox.Width = 20;
                tlpAO.Controls.Add(textbox, x++, i + 1);

                textbox.Enter += delegate (object s, EventArgs e)
                {
                    // "ACI2" gives 2, used directly as the key "ACI2" with no +1.
                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if (!isBacnetModule)
                    {
                        Module.SpecialReg reg = specialRegisters[string.Format("ACI{0}", ind)];
                        reg.status = RegisterStatus.Blocked;
                        specialRegisters[string.Format("ACI{0}", ind)] = reg;
                    }
                    else
                    {
                        Module.Reg reg = registers[string.Format("ACI{0}", ind)];
                        reg.status = RegisterStatus.Blocked;
                        registers[string.Format("ACI{0}", ind)] = reg;
                    }
                };
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    short ind = Convert.ToInt16((s as TextBox).Name.Substring(3, 1));
                    if (!isBacnetModule)
                    {
                        Module.SpecialReg reg = specialRegisters[string.Format("ACI{0}", ind)];
                        reg.status = RegisterStatus.Changed;
                        // The raw text is queued without parsing.
                        reg.value = (s as TextBox).Text;
                        specialRegisters[string.Format("ACI{0}", ind)] = reg;
                    }
                    else
                    {
                        Module.Reg reg = registers[string.Format("ACI{0}", ind)];
                        reg.status = RegisterStatus.Changed;
                        reg.value = (s as TextBox).Text;
                        registers[string.Format("ACI{0}", ind)] = reg;
                    }
                };
            }

            // The watchdog row sits at noOfAO + 1, just below the last output.
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Watchdog time [s]";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpAO.Controls.Add(label, 0, noOfAO + 1);

            // Analog-output watchdog box watchdog_ao, starting at "10000". The digital-output
            // watchdog copies its text into this box on Leave.
            wd = new BackColorChangingTextBox();
            wd.AutoSize = true;
            wd.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            wd.Name = "watchdog_ao";
            wd.Text = "10000";
            wd.Enter += delegate (object s, EventArgs e)
            {
                Module.Reg reg = registers["WATCHDOG-AO"];
                reg.status = RegisterStatus.Blocked;
                registers["WATCHDOG-AO"] = reg;
            };
            // Leaving looks this box up by its own name and assigns its own text to it, then
            // stores the parsed value.
            wd.Leave += delegate (object s, EventArgs e)
            {
                Control.ControlCollection cc = this.getControls().Controls;
                ((cc.Find("watchdog_ao", true)[0]) as TextBox).Text = (s as TextBox).Text;
                Module.Reg reg = registers["WATCHDOG-AO"];
                reg.status = RegisterStatus.Changed;
                ushort val = 0;
                // UInt16 parse: text above 65535 or non-numeric text stores 0 in WATCHDOG-AO with
                // status Changed.
                UInt16.TryParse((s as TextBox).Text, out val);
                reg.value = val;
                registers["WATCHDOG-AO"] = reg;
            };
            tlpAO.Controls.Add(wd, 1, noOfAO + 1);

            tpAO.Controls.Add(tlpAO);
            // ! TabPage for AO

            // TabPage for RS485
            TabPage tpCOMM = new FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            // The last page shows device information for BACnet modules and RS485 settings for the
            // others. Both variants share the layout below.
            tpCOMM.Text = isBacnetModule ? "Device Information" : "RS485 Configuration";
            tc.TabPages.Add(tpCOMM);

            TableLayoutPanel tlpCOMM = new FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;

            // create column for label and switch/button => set which column will align -> right
            tlpCOMM.ColumnCount = 3;
            for (int i = 0; i < tlpCOMM.ColumnCount; i++)
            {
                tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }

            // set some defaults and sizing
            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new System.Drawing.Point(0, 0);

            // create rows for every communication property
            tlpCOMM.RowCount = 20;   // just to be sure there will be no error
            // Styles are added for the 20 declared rows. Which rows actually get filled depends on
            // the isBacnetModule and isIpModule branches below.
            for (int i = 0; i < tlpCOMM.RowCount; i++)
            {
                tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            // From here x counts table rows, not columns. Each section adds one row per x++, and
            // each caption-plus-value pair shares the row taken by the second Add.
            x = 0;
            // The serial communication settings are built only for non-BACnet modules.
            if (!isBacnetModule)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Communication Configuration";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // The section header spans the caption and value columns.
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Actual baud rate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // Read-only actual baud box named actualBaudrate, starting at "0 baud".
                TextBox tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "actualBaudrate";
                tb.Text = "0 baud";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "User baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // Editable user baud box named baudrate. Its handlers compare against oldValue, so
                // a change is queued only if the text differs from what it was on Enter.
                tb = new BackColorChangingTextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "baudrate";
                tb.Text = "0";
                // Mirrors the entry, multiplied by ten, into baudrateLbl: "960" shows "9600 baud".
                // Non-numeric text, or a product beyond UInt32, throws inside the try and is
                // ignored, leaving the label as it was.
                tb.TextChanged += delegate (object s, EventArgs e)
                {
                    try
                    {
                        ((this.getControls().Controls.Find("baudrateLbl", true)[0]) as Label).Text = string.Format("{0} baud", Convert.ToUInt32((s as TextBox).Text) * 10);
                    }
                    catch { };
                };
                tb.Enter += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["USER_BAUDRATE"];
                    reg.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = reg;

                    // oldValue is one field shared by the baud box and the stop, data and parity
                    // combos. Each Enter overwrites it, so a comparison is against the control
                    // entered most recently.
                    oldValue = ((s as TextBox).Text);
                };
                tb.Leave += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    TextBox kb = s as TextBox;
                    Module.Reg reg = registers["USER_BAUDRATE"];
                    // When the text equals the value captured on Enter the register is only
                    // Unblocked, so entering and leaving without a change queues nothing.
                    if (!kb.Text.Equals(oldValue))
                    {
                        reg.status = RegisterStatus.Changed;
                        Int64 val = 0;

                        // Non-numeric text is replaced by "0" before storing. The register then
                        // receives the box text as a string, not the parsed number.
                        if (!Int64.TryParse(kb.Text, out val))
                        {
                            kb.Text = "0";
                        }

                        reg.value = (kb.Text);
                        registers["USER_BAUDRATE"] = reg;

                        // A queued baud change turns the box red, relabels the reload button in
                        // red and shows the reload hint. Clicking Reload Settings clears all
                        // three.
                        kb.ForeColor = System.Drawing.Color.Red;
                        Control.ControlCollection cc = this.getControls().Controls;
                        ((cc.Find("reloadSettings", true)[0]) as Button).ForeColor = System.Drawing.Color.Red;
                        ((cc.Find("reloadSettings", true)[0]) as Button).Text = "! Reload Settings !";
                        ((this.getControls().Controls.Find("reloadSettingsInfoLabel", true)[0]) as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }
                    else reg.status = RegisterStatus.Unblocked;
                    // Written back on both paths, so the Unblocked status from the else branch is
                    // also stored.
                    registers["USER_BAUDRATE"] = reg;
                };
                tlpCOMM.Controls.Add(tb, 1, x);
                label = new Label();
                label.AutoSize = true;
                // The baud readout label sits in the third column, left-anchored, next to the baud
                // box.
                label.Anchor = AnchorStyles.Left;
                label.Name = "baudrateLbl";
                label.Text = "0 baud";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 2, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Stop bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // Stop-bits combo. Index 0 ("1") is selected before the handlers are attached, so
                // building the combo queues nothing.
                ComboBox cb = new ComboBox();
                cb.Items.Add("1");
                cb.Items.Add("2");
                cb.AutoSize = true;
                cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cb.SelectedIndex = 0;
                cb.Name = "stopbits";
                cb.Enter += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["STOP_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = reg;

                    oldValue = ((s as ComboBox).Text);
                };
                // Runs on every selection change. It acts only when the new text differs from
                // oldValue and silentUpdate is off.
                cb.SelectedIndexChanged += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    ComboBox kb = s as ComboBox;
                    if (!kb.Text.Equals(oldValue))
                    {
                        Module.Reg reg = registers["STOP_BITS"];
                        reg.status = RegisterStatus.Changed;
                        byte val = 0;

                        if (!byte.TryParse(kb.Text, out val))
                        {
                            kb.Text = "0";
                        }

                        // Stop bits are stored as the index plus one, so "1" writes 1 and "2"
                        // writes 2.
                        ushort v = (ushort)((s as ComboBox).SelectedIndex + 1);
                        reg.value = (v);
                        registers["STOP_BITS"] = reg;

                        Control.ControlCollection cc = this.getControls().Controls;
                        ((cc.Find("reloadSettings", true)[0]) as Button).ForeColor = System.Drawing.Color.Red;
                        ((cc.Find("reloadSettings", true)[0]) as Button).Text = "! Reload Settings !";
                        ((this.getControls().Controls.Find("reloadSettingsInfoLabel", true)[0]) as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        kb.ForeColor = System.Drawing.Color.Red;
                    }
                };
                tlpCOMM.Controls.Add(cb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Data bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                cb = new ComboBox();
                cb.Items.Add("7");
                cb.Items.Add("8");
                cb.AutoSize = true;
                cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // The data-bits combo starts at index 1, which is "8".
                cb.SelectedIndex = 1;
                cb.Name = "databits";
                cb.Enter += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["DATA_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = reg;

                    oldValue = ((s as ComboBox).Text);
                };
                cb.SelectedIndexChanged += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    ComboBox kb = s as ComboBox;
                    if (!kb.Text.Equals(oldValue))
                    {
                        Module.Reg reg = registers["DATA_BITS"];
                        reg.status = RegisterStatus.Changed;
                        byte val = 0;

                        if (!byte.TryParse(kb.Text, out val))
                        {
                            kb.Text = "0";
                        }

                        // Data bits are stored as the index plus seven, so "7" writes 7 and "8"
                        // writes 8.
                        ushort v = (ushort)((s as ComboBox).SelectedIndex + 7);
                        reg.value = (v);
                        registers["DATA_BITS"] = reg;

                        Control.ControlCollection cc = this.getControls().Controls;
                        ((cc.Find("reloadSettings", true)[0]) as Button).ForeColor = System.Drawing.Color.Red;
                        ((cc.Find("reloadSettings", true)[0]) as Button).Text = "! Reload Settings !";
                        ((this.getControls().Controls.Find("reloadSettingsInfoLabel", true)[0]) as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        kb.ForeColor = System.Drawing.Color.Red;
                    }
                };
                tlpCOMM.Controls.Add(cb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Parity bits";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                cb = new ComboBox();
                cb.Items.Add("None");
                cb.Items.Add("Odd");
                cb.Items.Add("Even");
                cb.Items.Add("Force 1");
                cb.Items.Add("Force 0");

                cb.AutoSize = true;
                cb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                cb.SelectedIndex = 0;
                cb.Name = "parity";
                cb.Enter += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["PARITY_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = reg;

                    oldValue = (s as ComboBox).Text;
                };
                cb.SelectedIndexChanged += delegate (object s, EventArgs e)
                {
                    if (silentUpdate) return;

                    ComboBox kb = s as ComboBox;
                    if (!kb.Text.Equals(oldValue))
                    {
                        Module.Reg reg = registers["PARITY_BITS"];
                        reg.status = RegisterStatus.Changed;
                        // Parity is stored as the raw index in list order: None 0, Odd 1, Even 2,
                        // Force 1 3, Force 0 4.
                        ushort val = (ushort)((s as ComboBox).SelectedIndex);
                        reg.value = (val);
                        registers["PARITY_BITS"] = reg;

                        Control.ControlCollection cc = this.getControls().Controls;
                        ((cc.Find("reloadSettings", true)[0]) as Button).ForeColor = System.Drawing.Color.Red;
                        ((cc.Find("reloadSettings", true)[0]) as Button).Text = "! Reload Settings !";
                        ((this.getControls().Controls.Find("reloadSettingsInfoLabel", true)[0]) as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        kb.ForeColor = System.Drawing.Color.Red;
                    }
                };
                tlpCOMM.Controls.Add(cb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Response delay [ms]";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);

                // Response delay box. Leave parses it as UInt16 (0 on failure) and always marks
                // RESPONSE_DELAY Changed, with no comparison against the old value.
                TextBox textbox = new BackColorChangingTextBox();
                textbox.AutoSize = true;
                textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                textbox.Name = "response";
                textbox.Text = "0";
                textbox.Enter += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = reg;
                };
                textbox.Leave += delegate (object s, EventArgs e)
                {
                    Module.Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Changed;
                    ushort val = 0;
                    UInt16.TryParse((s as TextBox).Text, out val);
                    reg.value = val;
                    registers["RESPONSE_DELAY"] = reg;
                };
                tlpCOMM.Controls.Add(textbox, 1, x++);

                // The device-configuration block appears only when the module is not an IP module.
                // It starts with an empty spacer row.
                if (!isIpModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Device Configuration";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "MAC Address";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    // The read-only box under the "MAC Address" caption is named ModbusAddress,
                    // and lookups must use that name.
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "ModbusAddress";
                    tb.Text = "0";
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "BACnet Id";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "BacnetId";
                    tb.Text = "0";
                    // The 32-bit BACnet id spans two 16-bit registers, so both halves are blocked
                    // together.
                    tb.Enter += delegate (object s, EventArgs e)
                    {
                        Module.Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = reg;

                        reg = registers["BACNET_DEVICE_ID_HI"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = reg;
                    };
                    tb.Leave += delegate (object s, EventArgs e)
                    {
                        Module.Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Changed;
                        Module.Reg reg1 = registers["BACNET_DEVICE_ID_HI"];
                        reg1.status = RegisterStatus.Changed;
                        UInt32 val = 0;
                        // valid records whether the text parsed. If it did not, val is 0 and the
                        // sentinel branch below is taken.
                        bool valid = UInt32.TryParse((s as TextBox).Text, out val);
                        try
                        {
                            // Inside this block isIpModule is false, so the base constant depends
                            // only on isBacNetSlave. If the entered id equals that base plus the
                            // DIP address register, or the text did not parse, both halves get
                            // 65535. Unboxing a register value that is null or not a UInt16
                            // throws, and the catch below handles that.
                            if ((int)val == (isBacNetSlave && !isIpModule ? 826128 : 826000) + (UInt16)registers["ADDR_DIP_BACNET"].value || !valid)
                            {
                                reg.value = (UInt16)65535;
                                reg1.value = (UInt16)65535;
                            }
                            else
                            {
                                // Splits the id into halves: 100000 is 0x186A0, giving LO = 0x86A0
                                // (34464) and HI = 0x0001 (1).
                                reg.value = (UInt16)(val & 0xFFFF);
                                reg1.value = (UInt16)((val >> 16) & 0xFFFF);
                            }
                        }
                        catch
                        {
                            // Any exception in the check stores the same 65535 pair as an invalid
                            // entry.
                            reg.value = (UInt16)65535;
                            reg1.value = (UInt16)65535;
                        }
                        registers["BACNET_DEVICE_ID_LO"] = reg;
                        registers["BACNET_DEVICE_ID_HI"] = reg1;
                    };
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Protocol Type";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    // Read-only protocol box, starting at "Unknown".
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "ProtocolType";
                    tb.Text = "Unknown";
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tlpCOMM.Controls.Add(label, 0, x++);
                    tlpCOMM.SetColumnSpan(label, 2);
                }

            }

            // BACnet modules get an optional network block when they are IP modules, followed by
            // the BACnet information block.
            if (isBacnetModule)
            {
                if (isIpModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Network Information";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.SetColumnSpan(label, 2);
                    tlpCOMM.Controls.Add(label, 0, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Ip Address";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    TextBox tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "IP";
                    tb.Text = "192.168.1.123";
                    tb.MaxLength = 15;
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "BACnet UDP Port";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "UDP_PORT";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Mask";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "MASK";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Gateway";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "GATEWAY";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "HTTP Port";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "HTTP_PORT";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Protocol Type";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "ProtocolType";
                    // Shows "BACnet " followed by the transport type of bacnetClient, read once
                    // while the page is built.
                    tb.Text = string.Format("BACnet {0}", bacnetClient.Transport.Type.ToString());
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, x++);

                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x++);
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "BACnet Information";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(label, 2);
                tlpCOMM.Controls.Add(label, 0, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "BACnet Id";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // Read-only id box showing bacDevice.device_id as it was at build time. The button
                // below is the way to change it.
                TextBox bacnetIdTb = new TextBox();
                bacnetIdTb.AutoSize = true;
                bacnetIdTb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                bacnetIdTb.Name = "BacnetId";
                bacnetIdTb.ReadOnly = true;
                bacnetIdTb.Text = bacDevice.device_id.ToString();
                tlpCOMM.Controls.Add(bacnetIdTb, 1, x++);


                Button changeBacnetIdBtn = new Button();
                changeBacnetIdBtn.AutoSize = true;
                changeBacnetIdBtn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                changeBacnetIdBtn.Name = "changeBacnetId";
                changeBacnetIdBtn.Text = "Change BACnet ID";
                // Forwards the click, with its sender and arguments, to changeBacnetID.
                changeBacnetIdBtn.Click += delegate (object s, EventArgs e) { changeBacnetID(s, e); };
                tlpCOMM.Controls.Add(changeBacnetIdBtn, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                TextBox tb1 = new TextBox();
                tb1.AutoSize = true;
                tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb1.Name = "baudrateBacnet";
                tb1.ReadOnly = true;
                tb1.Text = "Unknown";
                tlpCOMM.Controls.Add(tb1, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "User Baudrate";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // BACnet user baud box named USER_BAUDRATE. It uses the shared focus handlers
                // instead of the serial page's inline ones.
                tb1 = new BackColorChangingTextBox();
                tb1.AutoSize = true;
                tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb1.Name = "USER_BAUDRATE";
                tb1.Text = "Unknown";
                tb1.Enter += textBoxEnter;
                tb1.Leave += textBoxLeave;
                tlpCOMM.Controls.Add(tb1, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Vendor ID";
                label.Name = "vendorId";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // Vendor id and vendor name are fixed read-only texts set here, not values read
                // from a register in this method.
                tb1 = new TextBox();
                tb1.AutoSize = true;
                tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb1.Name = "deviceVendorId";
                tb1.Text = "826";
                tb1.ReadOnly = true;
                tlpCOMM.Controls.Add(tb1, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Vendor Name";
                label.Name = "vendorName";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                tb1 = new TextBox();
                tb1.AutoSize = true;
                tb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb1.Name = "deviceVendorName";
                tb1.Text = "Example Automation Ltd";
                tb1.ReadOnly = true;
                tlpCOMM.Controls.Add(tb1, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);
            }

            // Statistics are shown unless the module is both IP and BACnet. A serial BACnet module
            // gets them with an extra not-for-us counter row.
            if (!isIpModule || !isBacnetModule)
            {
                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Statistics";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Received Frames";
                label.Name = "ReceivedFrames";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                // The counter boxes are read-only and named RECEIVED_FRAMES_COUNTER,
                // ERROR_FRAMES_COUNTER and so on, starting at "0".
                TextBox tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "RECEIVED_FRAMES_COUNTER";
                tb.Text = "0";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, x++);

                if (isBacnetModule)
                {
                    label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    label.Text = "Received Frames Not For Us";
                    label.Name = "receivedFramesNotForUs";
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(label, 0, x);
                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    tb.Name = "VALID_FRAMES_NOT_FOR_US";
                    tb.Text = "0";
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, x++);
                }

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Error Frames";
                label.Name = "ErrorFrames";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "ERROR_FRAMES_COUNTER";
                tb.Text = "0";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                label.Text = "Transmitted Frames";
                label.Name = "TransmittedFrames";
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(label, 0, x);
                tb = new TextBox();
                tb.AutoSize = true;
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tb.Name = "TRANSMITTED_FRAME_COUNTER";
                tb.Text = "0";
                tb.ReadOnly = true;
                tlpCOMM.Controls.Add(tb, 1, x++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tlpCOMM.Controls.Add(label, 0, x++);
                tlpCOMM.SetColumnSpan(label, 2);
            }

            // The information section (uptime, firmware, hardware and reload) is added for every
            // module type.
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Information";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x++);
            tlpCOMM.SetColumnSpan(label, 2);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Uptime";
            label.Name = "LiveTime";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);
            // Read-only uptime box named LIVE_TIME, starting at "0".
            TextBox tb2 = new TextBox();
            tb2.AutoSize = true;
            tb2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tb2.Name = "LIVE_TIME";
            tb2.Text = "0";
            tb2.ReadOnly = true;
            tlpCOMM.Controls.Add(tb2, 1, x++);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Firmware Version";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);
            // Firmware and hardware versions start as "?.?". Their value labels are named
            // FirmwareVersion and HARDWARE_VERSION.
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "?.?";
            label.Name = "FirmwareVersion";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 1, x++);

            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "Hardware Version";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 0, x);
            label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label.Text = "?.?";
            label.Name = "HARDWARE_VERSION";
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(label, 1, x++);

            // The reload button, named reloadSettings. The serial-setting handlers recolour and
            // relabel it, and its click restores it.
            Button rs = new Button();
            rs.AutoSize = true;
            rs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            rs.Name = "reloadSettings";
            rs.Text = "Reload Settings";
            rs.Click += delegate (object s, EventArgs e)
            {
                // In offline mode the pending changes must be written first: the user confirms,
                // then a write runs on readWriteWorker before the reload. Declining aborts the
                // reload.
                if (!onlineSwitch.Checked)
                {
                    if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?",
                    "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        if (!readWriteWorker.IsBusy)
                        {
                            // Starts the worker with argument 1, and only when it is idle.
                            readWriteWorker.RunWorkerAsync(1);
                            // The reload waits until the write worker has finished.
                            while (readWriteWorker.IsBusy)
                            {
                                // DoEvents keeps the window processing messages during the wait,
                                // and the 10 ms sleep limits how often the loop polls IsBusy.
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            // If another operation already holds the worker, the reload is
                            // cancelled rather than queued.
                            MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                // Reached in online mode straight away, or in offline mode after the confirmed
                // write has finished.
                reloadModule();

                // Resets the red foreground on the direct TextBox and ComboBox children of the
                // communication table, which are the controls the change handlers turn red.
                foreach (Control ctrl in tlpCOMM.Controls)
                {
                    if (ctrl is TextBox) (ctrl as TextBox).ForeColor = System.Drawing.Color.Black;
                    if (ctrl is ComboBox) (ctrl as ComboBox).ForeColor = System.Drawing.Color.Black;
                }
                (s as Button).Text = "Reload Settings";
                (s as Button).ForeColor = System.Drawing.Color.Black;
                ((this.getControls().Controls.Find("reloadSettingsInfoLabel", true)[0]) as Label).Text = string.Empty;
            };
            // The reload button and the red hint label share the final row, in columns 1 and 2.
            tlpCOMM.Controls.Add(rs, 1, x);
            Label labelReset = new Label();
            labelReset.AutoSize = true;
            labelReset.Anchor = AnchorStyles.Left;
            labelReset.Name = "reloadSettingsInfoLabel";
            labelReset.Text = string.Empty;
            labelReset.ForeColor = System.Drawing.Color.Red;
            tlpCOMM.Controls.Add(labelReset, 2, x++);

            tpCOMM.Controls.Add(tlpCOMM);
            // ! TabPage for RS485

            addControl(tc);
        }
    }
}
