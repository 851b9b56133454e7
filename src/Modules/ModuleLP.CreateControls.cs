/*
 * Builds the module's editing interface as one TabControl and passes it to addControl. When
 * isBacnetModule is set, it builds a single read-only BACnet information tab; otherwise it builds
 * ten configuration tabs. Each editable control is tied to an entry in the shared registers
 * dictionary. Entering the control marks the entry Blocked, and an edit writes a new value and
 * marks it Changed. That value is either a whole index or number, or one bit of a packed
 * configuration word. Selection handlers do nothing while silentUpdate is set, and serial settings
 * ask for a Reload Settings action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MixConfigurator.Widgets.Components;

namespace MixConfigurator.Modules
{
    public partial class ModuleLP : Module
    {
        // Function creates custom controls for the specific module
        protected void CreateControls()
        {
            // Create and attach panel
            createPanel();

            // Create tab control instance
            TabControl tc = new TabControl()
            {
                Name = "TabControl",
                Dock = DockStyle.Fill
            };

            // Each tab switch copies the selected index into currentPage. What an index means
            // depends on the mode. A BACnet module has one tab, at index 0. Any other module has
            // ten tabs: Device at 0, then LCD, Key Pad, Temperature, Humidity, CO2, Setpoint, Fan,
            // Occupancy, and RS485 Configuration at 9, in the order they are added below. Changing
            // that order changes what a stored currentPage value refers to.
            tc.SelectedIndexChanged += (a, b) =>
            {
                currentPage = tc.SelectedIndex;
            };
            // Row counter
            int row = 0;
            // l is reused for every caption. Each Label is added to a layout panel before l is
            // reassigned, so reassigning it never removes an earlier label. The row counter above
            // is shared by every tab and only the communications tab sets it back to 0. Each other
            // tab therefore starts at the index where the previous one stopped.
            Label l = new Label();

            // Create device tab
            if (!isBacnetModule)
            {
                #region DEVICE
                // The device tab holds rows that edit bits of DEVICE_CONFIGURATION and several
                // numeric registers, then a read-only information block. It is built only for
                // non-BACnet modules. The else branch builds the BACnet information tab instead,
                // so exactly one of the two is created per call.
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpDEVICE",
                    Text = "Device",
                };
                // Tabs appear in the order they are added, and that order fixes the indices
                // currentPage records.
                tc.TabPages.Add(tp);

                // Create table layout panel
                TableLayoutPanel tlpCONFIG = new FocusableTableLayoutPanel()
                {
                    Name = "tlpCONFIG",
                    AutoSize = true,
                    ColumnCount = 3
                };
                
                // There are three auto-sized columns. Column 0 holds captions, column 1 holds
                // editors, and column 2 holds the side labels used by name and baud-rate fields.
                // Section headers and spacer labels span columns 0 and 1.
                for (int i = 0; i < tlpCONFIG.ColumnCount; i++)
                {
                    // An AutoSize column takes the width of its widest control, so the caption
                    // column grows to the longest caption on the tab.
                    tlpCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                // A padding of 10 pixels on every side keeps the grid away from the tab page
                // edges.
                tlpCONFIG.Padding = new Padding(10);

                // The panel is not docked. It sits at the top-left of the tab page and, with
                // AutoSize set, grows to fit its contents.
                tlpCONFIG.Location = new Point(0, 0);
                // Twenty auto-size row styles are declared up front, and each row takes the height
                // of its tallest control. The same 3-column, 20-row setup is repeated for every
                // tab panel in this method.
                tlpCONFIG.RowCount = 20;

                for (int i = 0; i < tlpCONFIG.RowCount; i++)
                {
                    tlpCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW DEVICE CONFIGURATION
                // This is the section header. Its text is centred, and anchoring on all four sides
                // stretches it across its cell.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Device Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);
                // The span is set on the label after it is added, so the header covers the caption
                // and editor columns of its row.
                tlpCONFIG.SetColumnSpan(l, 2);

                row++;
                // Every editor row follows the same pattern: a caption in column 0 and its editor
                // in column 1 at the same row index, then row is incremented before the next pair.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Panel Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Panel mode is bit 11 of DEVICE_CONFIGURATION. Index 0, Panel Active, clears the
                // bit, and index 1, Panel Inactive, sets it.
                ComboBox panelOff = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "PANEL_MODE"
                };
                // Item order matters. The handler treats index 0 as "bit cleared" and any other
                // index as "bit set", so new items must not be inserted before the first one.
                panelOff.Items.AddRange(new string[] { "Panel Active", "Panel Inactive" });
                // The first item is selected before any handler is attached, so building the form
                // writes nothing to the registers.
                panelOff.SelectedIndex = 0;
                // Focusing the combo marks DEVICE_CONFIGURATION Blocked. The entry stays Blocked
                // until a selection change below sets Changed. Panel mode, beeper, time format,
                // temperature unit and both illumination and key-pad-mode combos block this same
                // word, since each edits one of its bits.
                panelOff.Enter += (s, e) =>
                {
                    // The handler reads the entry, updates its status, and stores it back under
                    // the same key. Every handler in this method uses this read, modify,
                    // store-back order.
                    Reg r = registers["DEVICE_CONFIGURATION"];

                    // Entering changes only the status and leaves the value alone. Tabbing through
                    // without changing the selection leaves the entry Blocked with its old word.
                    r.status = RegisterStatus.Blocked;

                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // This is a read-modify-write of one bit. The current word is converted with
                // Convert.ToUInt32, bit 11 is set or cleared, and the result is stored back. For
                // example, a word of 5 (bits 0 and 2) becomes 5 | 2048 = 2053 when Panel Inactive
                // is chosen, and 2053 & ~2048 = 5 when Panel Active is chosen again. All other
                // bits stay as they were.
                panelOff.SelectedIndexChanged += (s, e) =>
                {
                    // While silentUpdate is set, a selection change does not touch the register.
                    // Code that sets this combo with the flag raised therefore never marks the
                    // word Changed.
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    // A null value means no word is held for this register. In that case nothing
                    // is written and the status is not set to Changed, because there is no bit
                    // pattern to merge into.
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        // Convert.ToUInt32 accepts the value whether it is held as int, ushort or
                        // another numeric type, and throws OverflowException for a negative
                        // number. The cast back to int keeps the low bits, which include every bit
                        // this method touches.
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((panelOff.SelectedIndex) != 0)
                        {
                            // 1 << 11 is 2048.
                            value |= (1 << 11);
                        }
                        else
                        {
                            // ~(1 << 11) is a mask with every bit except bit 11 set, so the AND
                            // clears only that bit.
                            value &= ~(1 << 11);
                        }
                        // The merged word is stored as an int, whatever numeric type the value
                        // held before.
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                // The combo goes into column 1 of the panel-mode row, beside its caption.
                tlpCONFIG.Controls.Add(panelOff, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Panel Password",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // The panel password box has its own Enter and Leave handlers. They accept a whole
                // number from 0 to 9999 and otherwise put back the text the box had when it was
                // entered.
                TextBox panelPassword = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "PANEL_PASSWORD",
                    Text = "0",
                };

                // Enter saves the text in the oldValue field and marks the register named by the
                // box, PANEL_PASSWORD, Blocked. The baud-rate box's Enter also writes oldValue,
                // and each write replaces the previous box's text.
                panelPassword.Enter += (s, e) =>
                {
                    oldValue = panelPassword.Text;
                    TextBox tb = s as TextBox;
                    // The register key is the box's Name, so renaming the control changes which
                    // register it edits.
                    Reg r = registers[tb.Name];
                    r.status = RegisterStatus.Blocked;
                    registers[tb.Name] = r;
                };
                panelPassword.Leave += (s, e) =>
                {
                    // Leave skips all parsing and writing while silentUpdate is set.
                    if (silentUpdate) return;
                    TextBox tb = s as TextBox;
                    Reg r = registers[tb.Name];
                    uint value = 0;
                    // uint.TryParse fails on text such as "-1", "1.5", "abc" and "", so all of
                    // these take the restore path below.
                    if (uint.TryParse(tb.Text.ToString(), out value))
                    {
                        // The accepted range is 0 to 9999. For example, "1234" is stored as 1234
                        // with status Changed, while "12345" parses but is out of range and puts
                        // back the text saved on Enter.
                        if ((value >= 0) && (value <= 9999))
                        {
                            r.status = RegisterStatus.Changed;
                            r.value = value;
                            // A valid password is stored as a uint.
                            registers[tb.Name] = r;
                        }
                        else
                        {
                            // Out-of-range input restores the saved text. The register keeps the
                            // value it had and the status Enter gave it.
                            tb.Text = oldValue;
                        }
                    }
                    else
                    {
                        // Text that does not parse is handled the same way as an out-of-range
                        // number.
                        tb.Text = oldValue;
                    }
                };

                // Column 1 of the password row.
                tlpCONFIG.Controls.Add(panelPassword, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Beeper",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Beeper is bit 0 of DEVICE_CONFIGURATION. Off at index 0 clears it, and On at
                // index 1 sets it.
                ComboBox beeper = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "BEEPER"
                };
                beeper.Items.AddRange(new string[] { "Off", "On" });
                // The starting text "Off" is assigned before any handler is attached, so it causes
                // no register write.
                beeper.Text = "Off";
                // Entering blocks the shared DEVICE_CONFIGURATION word, the same entry the panel
                // mode combo blocks.
                beeper.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // This uses the same read-modify-write as panel mode, on bit 0 (mask 1). A word of
                // 6 becomes 7 when On is chosen and returns to 6 when Off is chosen.
                beeper.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    // A null word skips the update completely, including the status change.
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((beeper.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                // Column 1 of the beeper row.
                tlpCONFIG.Controls.Add(beeper, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Time Format",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Time format is bit 1 of DEVICE_CONFIGURATION. 24h at index 0 clears it, and 12h
                // at index 1 sets it.
                ComboBox timeFormat = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TIME_FORMAT"
                };
                timeFormat.Items.AddRange(new string[] { "24h", "12h" });
                timeFormat.Text = "24h";
                // Focusing this combo blocks the whole DEVICE_CONFIGURATION word, not just bit 1.
                timeFormat.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // Bit 1 has the value 2. A word of 2049 (bits 0 and 11) becomes 2051 for 12h and
                // returns to 2049 for 24h.
                timeFormat.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        // The conversion has the same rules as in the panel mode handler: the
                        // value may be any numeric type, but a negative one throws.
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((timeFormat.SelectedIndex) != 0)
                        {
                            value |= (1 << 1);
                        }
                        else
                        {
                            value &= ~(1 << 1);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                // Column 1 of the time format row.
                tlpCONFIG.Controls.Add(timeFormat, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Temperature Unit",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Temperature unit is bit 2 of DEVICE_CONFIGURATION. °C at index 0 clears it, and
                // °F at index 1 sets it.
                ComboBox tempUnit = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TEMPERATURE_UNIT"
                };
                tempUnit.Items.AddRange(new string[] { "°C", "°F" });
                tempUnit.Text = "°C";
                // Entering blocks DEVICE_CONFIGURATION, the word this combo shares with the other
                // device and display flags.
                tempUnit.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // Bit 2 has the value 4. Choosing °F turns a word of 3 into 7, and choosing °C
                // turns it back into 3. Each combo that shares this word owns exactly one bit and
                // leaves the others untouched.
                tempUnit.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((tempUnit.SelectedIndex) != 0)
                        {
                            value |= (1 << 2);
                        }
                        else
                        {
                            value &= ~(1 << 2);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                // Column 1 of the temperature unit row.
                tlpCONFIG.Controls.Add(tempUnit, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Enter Menu Time [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Enter Menu Time and most numeric fields below use the textBoxEnter and
                // textBoxLeave handlers. Those handlers receive only the sender, so the box's
                // Name, here ENTER_MENU_TIME, is what separates one field from another. The
                // starting text 2 is shown until the box is edited or rewritten.
                TextBox tbEnterMenuTime = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ENTER_MENU_TIME",
                    Text = "2"
                };

                // The Enter handler is attached only after the initial Text is set, so that
                // assignment raises no event into it.
                tbEnterMenuTime.Enter += textBoxEnter;

                tbEnterMenuTime.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbEnterMenuTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Exit Menu Time [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Exit Menu Time starts showing 10 and uses the same pair of handlers, told apart
                // by the Name EXIT_MENU_TIME.
                TextBox tbExitMenuTime = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "EXIT_MENU_TIME",
                    Text = "10"
                };

                tbExitMenuTime.Enter += textBoxEnter;

                tbExitMenuTime.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbExitMenuTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Exit Edit Time [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Exit Edit Time starts showing 5 and is identified by the Name EXIT_EDIT_TIME.
                TextBox tbExitEditTime = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "EXIT_EDIT_TIME",
                    Text = "5"
                };

                tbExitEditTime.Enter += textBoxEnter;

                tbExitEditTime.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbExitEditTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Refresh Time [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Refresh Time starts showing 2 and is identified by the Name REFRESH_TIME. It is
                // the last editable row of the configuration block.
                TextBox tbRefreshTime = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "REFRESH_TIME",
                    Text = "2"
                };

                tbRefreshTime.Enter += textBoxEnter;

                tbRefreshTime.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbRefreshTime, 1, row);
                #endregion ROW DEVICE CONFIGURATION

                #region ROW DEVICE INFORMATION

                row++;
                // This empty label spans two columns and acts as a spacer row between the
                // configuration block and the information block.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                tlpCONFIG.Controls.Add(l, 0, row);
                tlpCONFIG.SetColumnSpan(l, 2);

                row++;
                // This is the header of the information block. The block holds MODEL_NAME,
                // LIVE_TIME and FirmwareVersion, which have starting text only and no handlers in
                // this method.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Info",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);
                tlpCONFIG.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Model",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // MODEL_NAME is a plain TextBox with ReadOnly set, unlike the
                // BackColorChangingTextBox used for editable fields. It starts showing "?".
                TextBox modelName = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "MODEL_NAME",
                    Text = "?",
                    ReadOnly = true
                };

                tlpCONFIG.Controls.Add(modelName, 1, row);

                row++;
                // The caption has the Name LiveTime, which is separate from the LIVE_TIME value
                // box beside it, so Controls.Find can reach either one.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Uptime",
                    Name = "LiveTime",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // LIVE_TIME is read-only and starts at "0".
                TextBox liveTime = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LIVE_TIME",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCONFIG.Controls.Add(liveTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Firmware Version",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // The firmware version is shown in a Label named FirmwareVersion in column 1, not
                // in a TextBox, and starts as "?.?".
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "?.?",
                    Name = "FirmwareVersion",
                    TextAlign = ContentAlignment.MiddleCenter
                };

                tlpCONFIG.Controls.Add(l, 1, row);

                // After this increment row is 15. The LCD tab does not reset row, so it places its
                // header at index 15.
                row++;

                #endregion ROW DEVICE INFORMATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpCONFIG);
                #endregion DEVICE
            }
            else
            {
                #region BACNET DEVICE
                // A BACnet module gets only this tab. It shows the device id, frame counters and
                // identity fields as read-only values, and the only action is the Change BACnet ID
                // button.
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpCOMM",
                    Text = "Device Information"
                };
                // This is the only tab added in BACnet mode, so currentPage can only be 0 here.
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpCOMM = new FocusableTableLayoutPanel()
                {
                    Name = "tlpCOMM",
                    AutoSize = true,
                    ColumnCount = 3
                };

                // The panel uses the same 3-column, 20-row auto-size grid as the other tabs.
                for (int i = 0; i < tlpCOMM.ColumnCount; i++)
                {
                    tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpCOMM.Padding = new Padding(10);

                tlpCOMM.Location = new Point(0, 0);
                tlpCOMM.RowCount = 20;

                for (int i = 0; i < tlpCOMM.RowCount; i++)
                {
                    tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                // row is still 0 here because the device tab was not built, so the BACnet header
                // takes row 0.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet Information",
                    TextAlign = ContentAlignment.MiddleCenter
                };

                tlpCOMM.SetColumnSpan(l, 2);

                tlpCOMM.Controls.Add(l, 0, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet Id",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The id text is read once from bacDevice.device_id while the form is built.
                // Nothing in this method refreshes it.
                TextBox bacnetId = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "BacnetId",
                    ReadOnly = true,
                    Text = bacDevice.device_id.ToString()
                };

                // Column 1 of the BACnet Id row.
                tlpCOMM.Controls.Add(bacnetId, 1, row);

                row++;
                // The button sits alone in column 1 of its own row, under the id box, with no
                // caption in column 0.
                Button changeBacnetId = new Button()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "changeBacnetId",
                    Text = "Change BACnet ID"
                };
                // The click is forwarded to changeBacnetID with the same sender and event
                // arguments.
                changeBacnetId.Click += (s, e) =>
                {
                    changeBacnetID(s, e);
                };

                tlpCOMM.Controls.Add(changeBacnetId, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Baudrate",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // Baudrate starts as "Unknown" and is read-only, so this tab cannot change it.
                TextBox baudrateTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "baudrateBacnet",
                    ReadOnly = true,
                    Text = "Unknown"
                };

                tlpCOMM.Controls.Add(baudrateTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Vendor ID",
                    Name = "vendorId",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The vendor id and vendor name boxes are read-only and start with fixed text.
                TextBox vendorIDTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "deviceVendorId",
                    Text = "826",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(vendorIDTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Vendor Name",
                    Name = "vendorName",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                TextBox vendorNameTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "deviceVendorName",
                    Text = "Example Vendor",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(vendorNameTB, 1, row);

                row++;
                // This empty two-column label is the spacer before the statistics block.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);


                // Statistics

                row++;
                // The statistics header spans the caption and value columns, like every header
                // here.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Statistics",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Received Frames",
                    Name = "ReceivedFrames",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The frame counters are read-only boxes named RECEIVED_FRAMES_COUNTER,
                // ERROR_FRAMES_COUNTER and TRANSMITTED_FRAME_COUNTER. Those names are how
                // Controls.Find locates them. Each starts at "0".
                TextBox receivedCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "RECEIVED_FRAMES_COUNTER",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(receivedCounterTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Error Frames",
                    Name = "ErrorFrames",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The error frame counter sits below the received counter and uses the same
                // read-only setup.
                TextBox errorCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ERROR_FRAMES_COUNTER",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(errorCounterTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Transmitted Frames",
                    Name = "TransmittedFrames",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The transmitted frame counter uses the Name TRANSMITTED_FRAME_COUNTER, which is
                // singular, unlike the other two counter names.
                TextBox transmittedCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TRANSMITTED_FRAME_COUNTER",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(transmittedCounterTB, 1, row);

                // Device Information
                row++;
                // This spacer row separates the statistics block from the information block.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Information",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Uptime",
                    Name = "LiveTime",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The uptime and firmware rows reuse the Names LiveTime, LIVE_TIME and
                // FirmwareVersion from the device tab. Only one of the two branches runs, so each
                // Name appears once in the tab control.
                TextBox liveTime = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LIVE_TIME",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(liveTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Firmware Version",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // As on the device tab, the firmware version is a Label with starting text "?.?".
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "?.?",
                    Name = "FirmwareVersion",
                    TextAlign = ContentAlignment.MiddleCenter
                };

                tlpCOMM.Controls.Add(l, 1, row);

                // Add communication module tab to the tab
                tp.Controls.Add(tlpCOMM);
                #endregion
            }

            // LCD
            #region LCD
            if (!isBacnetModule) {
                // Create TabPage
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpLCD",
                    Text = "LCD"
                };

                // The LCD tab is built only for non-BACnet modules. Its layout panel uses the Name
                // tlpCONFIG, the same as the device tab's panel.
                tc.TabPages.Add(tp);

                // Create table layout panel
                TableLayoutPanel tlpCONFIG = new FocusableTableLayoutPanel()
                {
                    Name = "tlpCONFIG",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpCONFIG.ColumnCount; i++)
                {
                    tlpCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpCONFIG.Padding = new Padding(10);

                // Each tab's panel sits at the top-left of its own tab page, so reusing the same
                // location does not make the panels overlap.
                tlpCONFIG.Location = new Point(0, 0);
                tlpCONFIG.RowCount = 20;

                for (int i = 0; i < tlpCONFIG.RowCount; i++)
                {
                    tlpCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW LCD CONFIGURATION
                // The header goes to row 15, the value left by the device tab, and the LCD rows
                // run up to index 22. The panel's rows before 15 hold no controls.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);
                // The header spans the caption and editor columns.
                tlpCONFIG.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD Current Value [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // The current illumination box is read-only. The three mode percentages below it
                // are editable and use the shared numeric handlers.
                TextBox lddIlluminationCurrentValue = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_ILLUMINATION_CURRENT_VALUE",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCONFIG.Controls.Add(lddIlluminationCurrentValue, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD For Active Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // The active, idle and standby percentages use the Names
                // LCD_ILLUMINATION_FOR_ACTIVE_MODE, _IDLE_MODE and _STANDBY_MODE. Each starts at
                // "0".
                TextBox lcdIlluminationForActiveMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_ILLUMINATION_FOR_ACTIVE_MODE",
                    Text = "0"
                };

                // These boxes use the same Enter and Leave handlers as the device tab's timing
                // fields.
                lcdIlluminationForActiveMode.Enter += textBoxEnter;

                lcdIlluminationForActiveMode.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(lcdIlluminationForActiveMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD For Idle Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                TextBox lcdIlluminationForIdleMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_ILLUMINATION_FOR_IDLE_MODE",
                    Text = "0"
                };

                lcdIlluminationForIdleMode.Enter += textBoxEnter;

                lcdIlluminationForIdleMode.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(lcdIlluminationForIdleMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD For Standby Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                TextBox lcdIlluminationForStandbyMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_ILLUMINATION_FOR_STANDBY_MODE",
                    Text = "0"
                };

                lcdIlluminationForStandbyMode.Enter += textBoxEnter;

                lcdIlluminationForStandbyMode.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(lcdIlluminationForStandbyMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background LCD Illumination",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // Background illumination is bit 3 of DEVICE_CONFIGURATION, the same word the
                // device tab edits. Inactive clears the bit, and Active sets it.
                ComboBox lcdIllumination = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_ILLUMINATION"
                };
                lcdIllumination.Items.AddRange(new string[] { "Inactive", "Active" });
                lcdIllumination.SelectedIndex = 0;
                // Entering blocks DEVICE_CONFIGURATION, shared with the device tab, even though
                // this combo is on another tab.
                lcdIllumination.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // Bit 3 has the value 8. A word of 1 (beeper on) becomes 9 when Active is chosen
                // and returns to 1 when Inactive is chosen, so the device tab's bits are kept.
                lcdIllumination.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((lcdIllumination.SelectedIndex) != 0)
                        {
                            // Setting bit 3 is an OR with 8.
                            value |= (1 << 3);
                        }
                        else
                        {
                            value &= ~(1 << 3);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                tlpCONFIG.Controls.Add(lcdIllumination, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD Time To Idle [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // The time-to-idle and time-to-standby timeouts, in seconds, start at 10 and 5.
                // They are edited through the shared numeric handlers.
                TextBox tbLCDTimeToIdle = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_TIME_TO_IDLE",
                    Text = "10"
                };

                tbLCDTimeToIdle.Enter += textBoxEnter;

                tbLCDTimeToIdle.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbLCDTimeToIdle, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination LCD Time To Standby [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCONFIG.Controls.Add(l, 0, row);

                // LCD_TIME_TO_STANDBY is the last LCD row. After the next increment row is 23 for
                // the key pad tab.
                TextBox tbLCDTimeToStandby = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_TIME_TO_STANDBY",
                    Text = "5"
                };

                tbLCDTimeToStandby.Enter += textBoxEnter;

                tbLCDTimeToStandby.Leave += textBoxLeave;

                tlpCONFIG.Controls.Add(tbLCDTimeToStandby, 1, row);

                row++;
                #endregion ROW LCD CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpCONFIG);
            }
            #endregion LCD

            // Create Keypad tab
            #region KEYPAD
            if (!isBacnetModule) {
                // The Key Pad tab is built only for non-BACnet modules. Its illumination and mode
                // combos also edit bits of DEVICE_CONFIGURATION.
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpKeypad",
                    Text = "Key Pad",
                };
                tc.TabPages.Add(tp);

                // Create table layout panel
                TableLayoutPanel tlpKeypad = new FocusableTableLayoutPanel()
                {
                    Name = "tlpKeypad",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpKeypad.ColumnCount; i++)
                {
                    tlpKeypad.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpKeypad.Padding = new Padding(10);

                tlpKeypad.Location = new Point(0, 0);
                tlpKeypad.RowCount = 20;

                for (int i = 0; i < tlpKeypad.RowCount; i++)
                {
                    tlpKeypad.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW KEYPAD CONFIGURATION
                // The header is at row 23, because the shared counter continues from the LCD tab.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Key Pad Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);
                tlpKeypad.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad Current Value [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                // This read-only box shows the current key pad illumination percentage, under the
                // Name KEYPAD_ILLUMINATION_CURRENT_VALUE.
                TextBox lddIlluminationCurrentValue = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_ILLUMINATION_CURRENT_VALUE",
                    Text = "0",
                    ReadOnly = true
                };

                tlpKeypad.Controls.Add(lddIlluminationCurrentValue, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad For Active Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                // The key pad mode percentages mirror the LCD ones and use the KEYPAD_ prefix in
                // their Names.
                TextBox keypadIlluminationForActiveMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_ILLUMINATION_FOR_ACTIVE_MODE",
                    Text = "0"
                };

                keypadIlluminationForActiveMode.Enter += textBoxEnter;

                keypadIlluminationForActiveMode.Leave += textBoxLeave;

                tlpKeypad.Controls.Add(keypadIlluminationForActiveMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad For Idle Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                TextBox keypadIlluminationForIdleMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_ILLUMINATION_FOR_IDLE_MODE",
                    Text = "0"
                };

                keypadIlluminationForIdleMode.Enter += textBoxEnter;

                keypadIlluminationForIdleMode.Leave += textBoxLeave;

                tlpKeypad.Controls.Add(keypadIlluminationForIdleMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad For Standby Mode [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                TextBox keypadIlluminationForStandbyMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_ILLUMINATION_FOR_STANDBY_MODE",
                    Text = "0"
                };

                keypadIlluminationForStandbyMode.Enter += textBoxEnter;

                keypadIlluminationForStandbyMode.Leave += textBoxLeave;

                tlpKeypad.Controls.Add(keypadIlluminationForStandbyMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Key Pad Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                // Key pad mode is bit 12 of DEVICE_CONFIGURATION, with the value 4096. Key Pad
                // Active clears it, and Key Pad Inactive sets it.
                ComboBox keypadOff = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_MODE"
                };
                keypadOff.Items.AddRange(new string[] { "Key Pad Active", "Key Pad Inactive" });
                keypadOff.SelectedIndex = 0;
                // Entering blocks DEVICE_CONFIGURATION, the same word the panel mode combo blocks.
                keypadOff.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];

                    r.status = RegisterStatus.Blocked;

                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // For example, a word of 2048 (panel inactive) becomes 6144 when Key Pad Inactive
                // is chosen. Bits 11 and 12 are independent, so panel mode and key pad mode can be
                // set in any combination.
                keypadOff.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((keypadOff.SelectedIndex) != 0)
                        {
                            // 1 << 12 is 4096.
                            value |= (1 << 12);
                        }
                        else
                        {
                            value &= ~(1 << 12);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                tlpKeypad.Controls.Add(keypadOff, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                // Key pad illumination is bit 4 of DEVICE_CONFIGURATION, the bit directly above
                // the LCD illumination bit.
                ComboBox keypadIllumination = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_ILLUMINATION"
                };
                keypadIllumination.Items.AddRange(new string[] { "Inactive", "Active" });
                keypadIllumination.SelectedIndex = 0;
                keypadIllumination.Enter += (s, e) =>
                {
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["DEVICE_CONFIGURATION"] = r;
                };
                // Bit 4 has the value 16. Active turns a word of 8 into 24, and Inactive turns 24
                // back into 8.
                keypadIllumination.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DEVICE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((keypadIllumination.SelectedIndex) != 0)
                        {
                            value |= (1 << 4);
                        }
                        else
                        {
                            value &= ~(1 << 4);
                        }
                        r.value = value;
                        registers["DEVICE_CONFIGURATION"] = r;
                    }

                };

                tlpKeypad.Controls.Add(keypadIllumination, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad Time To Idle [s]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpKeypad.Controls.Add(l, 0, row);

                // The key pad timeouts, like the LCD ones, are plain numbers handled by the shared
                // handlers. They are named KEYPAD_TIME_TO_IDLE and KEYPAD_TIME_TO_STANDBY.
                TextBox tbKeypadTimeToIdle = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_TIME_TO_IDLE",
                    Text = "10"
                };

                tbKeypadTimeToIdle.Enter += textBoxEnter;

                tbKeypadTimeToIdle.Leave += textBoxLeave;

                tlpKeypad.Controls.Add(tbKeypadTimeToIdle, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Background Illumination Key Pad Time To Standby [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpKeypad.Controls.Add(l, 0, row);

                TextBox tbKeypadTimeToStandby = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "KEYPAD_TIME_TO_STANDBY",
                    Text = "5"
                };

                tbKeypadTimeToStandby.Enter += textBoxEnter;

                tbKeypadTimeToStandby.Leave += textBoxLeave;

                tlpKeypad.Controls.Add(tbKeypadTimeToStandby, 1, row);

                row++;
                #endregion ROW KEYPAD CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpKeypad);

            }
            #endregion KEYPAD

            #region TEMPERATURE
            // The Temperature tab holds a read-only reading, two bits of
            // TEMPERATURE_CONFIGURATION, numeric filter and offset fields, and a name field with a
            // side label.
            if (!isBacnetModule) {
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpTEMPERATURE",
                    Text = "Temperature"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpTEMPERATURE = new FocusableTableLayoutPanel()
                {
                    Name = "tlpTEMPERATURE",
                    AutoSize = true,
                    ColumnCount = 3
                };
                
                
                for (int i = 0; i < tlpTEMPERATURE.ColumnCount; i++)
                {
                    tlpTEMPERATURE.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };
                
                tlpTEMPERATURE.Padding = new Padding(10);

                tlpTEMPERATURE.Location = new Point(0, 0);
                tlpTEMPERATURE.RowCount = 20;

                for (int i = 0; i < tlpTEMPERATURE.RowCount; i++)
                {
                    tlpTEMPERATURE.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW TEMPERATURE CONFIGURATION
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Temperature Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);
                tlpTEMPERATURE.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Actual Temperature [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                // TEMPERATURE_SENSOR is read-only. This method only gives it starting text.
                TextBox temperatureSensor = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    ReadOnly = true,
                    Name = "TEMPERATURE_SENSOR",
                    Text = "0"
                };
                tlpTEMPERATURE.Controls.Add(temperatureSensor, 1, row);
               
                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                // Active is bit 0 of TEMPERATURE_CONFIGURATION. The combo starts showing Active,
                // assigned before its handlers exist.
                ComboBox active = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ACTIVE"
                };
                active.Items.AddRange(new string[] { "Not active", "Active" });
                active.Text = "Active";
                // Entering blocks the whole TEMPERATURE_CONFIGURATION word, which the third point
                // combo below also edits.
                active.Enter += (s, e) =>
                {
                    Reg r = registers["TEMPERATURE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["TEMPERATURE_CONFIGURATION"] = r;
                };
                // Only bit 0 changes. Not active turns a word of 17 into 16, and Active turns 16
                // into 17.
                active.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["TEMPERATURE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((active.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["TEMPERATURE_CONFIGURATION"] = r;
                    }

                };

                tlpTEMPERATURE.Controls.Add(active, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Third Point Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                // Third point is bit 4 of TEMPERATURE_CONFIGURATION. Bits 1 to 3 of this word are
                // not edited in this method.
                ComboBox thirdPointActive = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "THIRD_POINT_ACTIVE"
                };
                thirdPointActive.Items.AddRange(new string[] { "Off", "On" });
                thirdPointActive.Text = "Off";
                thirdPointActive.Enter += (s, e) =>
                {
                    Reg r = registers["TEMPERATURE_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["TEMPERATURE_CONFIGURATION"] = r;
                };
                // Bit 4 has the value 16. On turns a word of 1 into 17, and Off turns it back into
                // 1.
                thirdPointActive.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["TEMPERATURE_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((thirdPointActive.SelectedIndex) != 0)
                        {
                            value |= (1 << 4);
                        }
                        else
                        {
                            value &= ~(1 << 4);
                        }
                        r.value = value;
                        registers["TEMPERATURE_CONFIGURATION"] = r;
                    }

                };
                tlpTEMPERATURE.Controls.Add(thirdPointActive, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Temperature Filter [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                // The filter (in seconds) and the offset (in °C) use the shared numeric handlers.
                // Their parsing and range checks are done by those handlers, not here.
                TextBox tbFilter = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TEMPERATURE_FILTER",
                    Text = "60"
                };

                tbFilter.Enter += textBoxEnter;

                tbFilter.Leave += textBoxLeave;

                tlpTEMPERATURE.Controls.Add(tbFilter, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Temperature Offset [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                TextBox tbOffset = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TEMPERATURE_OFFSET",
                    Text = "0"
                };

                tbOffset.Enter += textBoxEnter;

                tbOffset.Leave += textBoxLeave;

                tlpTEMPERATURE.Controls.Add(tbOffset, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Temperature Name",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpTEMPERATURE.Controls.Add(l, 0, row);

                // The name field uses textBoxEnter on Enter but nameTextBoxLeave on Leave. Every
                // name field in this method pairs its handlers the same way.
                TextBox tbName = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TEMPERATURE_NAME",
                    Text = "UNKN"
                };

                tbName.Enter += textBoxEnter;

                tbName.Leave += nameTextBoxLeave;

                tlpTEMPERATURE.Controls.Add(tbName, 1, row);

                // This side label in column 2 is named after the field plus _LABEL. It starts
                // empty, and this method never writes to it.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "TEMPERATURE_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpTEMPERATURE.Controls.Add(l, 2, row);

                row++;
                #endregion ROW TEMPERATURE CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpTEMPERATURE);
            }
            #endregion TEMPERATURE

            #region HUMIDITY
            // The Humidity tab has the same layout as the temperature tab but targets
            // HUMIDITY_CONFIGURATION and the HUMIDITY_ Names.
            if (!isBacnetModule) {
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpHUMIDITY",
                    Text = "Humidity"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpHUMIDITY = new FocusableTableLayoutPanel()
                {
                    Name = "tlpHUMIDITY",
                    AutoSize = true,
                    ColumnCount = 3
                };


                for (int i = 0; i < tlpHUMIDITY.ColumnCount; i++)
                {
                    tlpHUMIDITY.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpHUMIDITY.Padding = new Padding(10);

                tlpHUMIDITY.Location = new Point(0, 0);
                tlpHUMIDITY.RowCount = 20;

                for (int i = 0; i < tlpHUMIDITY.RowCount; i++)
                {
                    tlpHUMIDITY.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW HUMIDITY CONFIGURATION
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Humidity Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);
                tlpHUMIDITY.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Actual Humidity [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                // HUMIDITY_SENSOR is read-only and starts at "0".
                TextBox humiditySensor = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    ReadOnly = true,
                    Name = "HUMIDITY_SENSOR",
                    Text = "0"
                };
                tlpHUMIDITY.Controls.Add(humiditySensor, 1, row);
                
                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                // Active is bit 0 of HUMIDITY_CONFIGURATION.
                ComboBox humidityactive = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_ACTIVE"
                };
                humidityactive.Items.AddRange(new string[] { "Not active", "Active" });
                humidityactive.Text = "Active";
                // Entering blocks HUMIDITY_CONFIGURATION, the word shared with the humidity third
                // point combo.
                humidityactive.Enter += (s, e) =>
                {
                    Reg r = registers["HUMIDITY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["HUMIDITY_CONFIGURATION"] = r;
                };
                // This is the same bit-0 update as on the temperature tab, but on the humidity
                // word. The two words are separate entries, so neither edit affects the other.
                humidityactive.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["HUMIDITY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((humidityactive.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["HUMIDITY_CONFIGURATION"] = r;
                    }

                };

                tlpHUMIDITY.Controls.Add(humidityactive, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Third Point Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                // Third point is bit 4 of HUMIDITY_CONFIGURATION.
                ComboBox humidityThirdPointActive = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_THIRD_POINT_ACTIVE"
                };
                humidityThirdPointActive.Items.AddRange(new string[] { "Off", "On" });
                humidityThirdPointActive.Text = "Off";
                humidityThirdPointActive.Enter += (s, e) =>
                {
                    Reg r = registers["HUMIDITY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["HUMIDITY_CONFIGURATION"] = r;
                };
                // For example, a word of 0 becomes 16 when On is chosen. If the register value is
                // null, the choice is not recorded at all.
                humidityThirdPointActive.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["HUMIDITY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((humidityThirdPointActive.SelectedIndex) != 0)
                        {
                            value |= (1 << 4);
                        }
                        else
                        {
                            value &= ~(1 << 4);
                        }
                        r.value = value;
                        registers["HUMIDITY_CONFIGURATION"] = r;
                    }

                };
                tlpHUMIDITY.Controls.Add(humidityThirdPointActive, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Humidity Filter [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                // The local names tbFilter, tbOffset and tbName repeat those of the temperature
                // tab. Each if block is its own scope, so they do not clash.
                TextBox tbFilter = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_FILTER",
                    Text = "60"
                };

                tbFilter.Enter += textBoxEnter;

                tbFilter.Leave += textBoxLeave;

                tlpHUMIDITY.Controls.Add(tbFilter, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Humidity Offset [%]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                TextBox tbOffset = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_OFFSET",
                    Text = "0"
                };

                tbOffset.Enter += textBoxEnter;

                tbOffset.Leave += textBoxLeave;

                tlpHUMIDITY.Controls.Add(tbOffset, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Humidity Name",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpHUMIDITY.Controls.Add(l, 0, row);

                // HUMIDITY_NAME pairs with the HUMIDITY_NAME_LABEL side label added next.
                TextBox tbName = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_NAME",
                    Text = "UNKN"
                };

                tbName.Enter += textBoxEnter;

                tbName.Leave += nameTextBoxLeave;

                tlpHUMIDITY.Controls.Add(tbName, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HUMIDITY_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpHUMIDITY.Controls.Add(l, 2, row);

                row++;
                #endregion ROW HUMIDITY CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpHUMIDITY);
            }
            #endregion HUMIDITY

            #region CO2
            // The CO2 tab holds a reading, an active bit, filter, offset and name, then an alarm
            // block. The alarm block's three flags are stored in CO2_ADDITIONAL, not in
            // CO2_CONFIGURATION.
            if (!isBacnetModule) {

                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpCO2",
                    Text = "CO2"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpCO2 = new FocusableTableLayoutPanel()
                {
                    Name = "tlpCO2",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpCO2.ColumnCount; i++)
                {
                    tlpCO2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpCO2.Padding = new Padding(10);

                tlpCO2.Location = new Point(0, 0);
                tlpCO2.RowCount = 20;

                for (int i = 0; i < tlpCO2.RowCount; i++)
                {
                    tlpCO2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW CO2 CONFIGURATION
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);
                tlpCO2.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Actual CO2 [PPM]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // CO2_SENSOR is read-only and its caption gives PPM.
                TextBox co2Sensor = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    ReadOnly = true,
                    Name = "CO2_SENSOR",
                    Text = "0"
                };
                tlpCO2.Controls.Add(co2Sensor, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // Active is bit 0 of CO2_CONFIGURATION.
                ComboBox co2Active = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_ACTIVE"
                };
                co2Active.Items.AddRange(new string[] { "Not active", "Active" });
                co2Active.Text = "Active";
                // Entering blocks CO2_CONFIGURATION. The alarm combos below block CO2_ADDITIONAL
                // instead.
                co2Active.Enter += (s, e) =>
                {
                    Reg r = registers["CO2_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["CO2_CONFIGURATION"] = r;
                };
                // Toggling bit 0 switches the word between an even and an odd value, for example 4
                // and 5.
                co2Active.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["CO2_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((co2Active.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["CO2_CONFIGURATION"] = r;
                    }

                };

                tlpCO2.Controls.Add(co2Active, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Filter [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // The filter and offset are named CO2_FILTER and CO2_OFFSET and start at 60 and 0.
                TextBox tbFilter = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_FILTER",
                    Text = "60"
                };

                tbFilter.Enter += textBoxEnter;

                tbFilter.Leave += textBoxLeave;

                tlpCO2.Controls.Add(tbFilter, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Offset [PPM]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                TextBox tbOffset = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_OFFSET",
                    Text = "0"
                };

                tbOffset.Enter += textBoxEnter;

                tbOffset.Leave += textBoxLeave;

                tlpCO2.Controls.Add(tbOffset, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 Name",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpCO2.Controls.Add(l, 0, row);

                TextBox tbName = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_NAME",
                    Text = "UNKN"
                };

                tbName.Enter += textBoxEnter;

                tbName.Leave += nameTextBoxLeave;

                tlpCO2.Controls.Add(tbName, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 2, row);

                row++;
                // This spacer row separates the sensor settings from the alarm block.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                tlpCO2.Controls.Add(l, 0, row);
                tlpCO2.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 Alarm Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);
                tlpCO2.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Alarm Status",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // The alarm status box starts green, showing "No Alarm". It is read-only, and
                // nothing in this method recolours it.
                TextBox co2Alarm = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_STATE",
                    ForeColor = Color.Green,
                    ReadOnly = true,
                    Text = "No Alarm"
                };
                tlpCO2.Controls.Add(co2Alarm, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 Setpoint For Alarm [PPM]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // The alarm setpoint and differential, in PPM, start at 1500 and 100. They are
                // edited through the shared numeric handlers under the Names CO2_SETPOINT and
                // CO2_HYSTERESIS.
                TextBox tbSetpoint = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_SETPOINT",
                    Text = "1500"
                };

                tbSetpoint.Enter += textBoxEnter;

                tbSetpoint.Leave += textBoxLeave;

                tlpCO2.Controls.Add(tbSetpoint, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 Differential For Alarm [PPM]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                TextBox tbHysteresis = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CO2_HYSTERESIS",
                    Text = "100"
                };

                tbHysteresis.Enter += textBoxEnter;

                tbHysteresis.Leave += textBoxLeave;

                tlpCO2.Controls.Add(tbHysteresis, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 In Alarm Flashing LCD",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // LCD flashing in alarm is bit 5 of CO2_ADDITIONAL, with the value 32. Its Name,
                // IN_ALARM_LCD_FLASHING, has no CO2 prefix.
                ComboBox co2InAlarmFlashingLCD = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "IN_ALARM_LCD_FLASHING"
                };
                co2InAlarmFlashingLCD.Items.AddRange(new string[] { "Off", "On" });
                co2InAlarmFlashingLCD.Text = "Off";
                // Entering blocks CO2_ADDITIONAL, the word shared by all three alarm combos.
                co2InAlarmFlashingLCD.Enter += (s, e) =>
                {
                    Reg r = registers["CO2_ADDITIONAL"];
                    r.status = RegisterStatus.Blocked;
                    registers["CO2_ADDITIONAL"] = r;
                };
                // For example, On turns a word of 0 into 32. The next two combos set 64 and 128,
                // so all three on gives 224.
                co2InAlarmFlashingLCD.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["CO2_ADDITIONAL"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((co2InAlarmFlashingLCD.SelectedIndex) != 0)
                        {
                            value |= (1 << 5);
                        }
                        else
                        {
                            value &= ~(1 << 5);
                        }
                        r.value = value;
                        registers["CO2_ADDITIONAL"] = r;
                    }
                };

                tlpCO2.Controls.Add(co2InAlarmFlashingLCD, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 In Alarm Buzzer",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // Buzzer in alarm is bit 6 of CO2_ADDITIONAL.
                ComboBox co2InAlarmBuzzer = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "IN_ALARM_BUZZER"
                };
                co2InAlarmBuzzer.Items.AddRange(new string[] { "Off", "On" });
                co2InAlarmBuzzer.Text = "Off";
                co2InAlarmBuzzer.Enter += (s, e) =>
                {
                    Reg r = registers["CO2_ADDITIONAL"];
                    r.status = RegisterStatus.Blocked;
                    registers["CO2_ADDITIONAL"] = r;
                };
                // Bit 6 has the value 64. On turns 32 into 96, and Off turns 96 back into 32.
                co2InAlarmBuzzer.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["CO2_ADDITIONAL"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((co2InAlarmBuzzer.SelectedIndex) != 0)
                        {
                            value |= (1 << 6);
                        }
                        else
                        {
                            value &= ~(1 << 6);
                        }
                        r.value = value;
                        registers["CO2_ADDITIONAL"] = r;
                    }
                };

                tlpCO2.Controls.Add(co2InAlarmBuzzer, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "CO2 In Alarm Show HIGH",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCO2.Controls.Add(l, 0, row);

                // Show HIGH in alarm is bit 7 of CO2_ADDITIONAL.
                ComboBox co2InAlarmShowHigh = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "IN_ALARM_SHOW_HIGH"
                };
                co2InAlarmShowHigh.Items.AddRange(new string[] { "Off", "On" });
                co2InAlarmShowHigh.Text = "Off";
                co2InAlarmShowHigh.Enter += (s, e) =>
                {
                    Reg r = registers["CO2_ADDITIONAL"];
                    r.status = RegisterStatus.Blocked;
                    registers["CO2_ADDITIONAL"] = r;
                };
                // Bit 7 has the value 128. As with the other flags, the update is skipped when the
                // stored value is null.
                co2InAlarmShowHigh.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["CO2_ADDITIONAL"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((co2InAlarmShowHigh.SelectedIndex) != 0)
                        {
                            value |= (1 << 7);
                        }
                        else
                        {
                            value &= ~(1 << 7);
                        }
                        r.value = value;
                        registers["CO2_ADDITIONAL"] = r;
                    }
                };

                tlpCO2.Controls.Add(co2InAlarmShowHigh, 1, row);

                row++;
                #endregion ROW CO2 CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpCO2);
            }
            #endregion CO2

            #region SETPOINT
            // The Setpoint tab has six combos, each owning one bit from 0 to 5 of
            // SETPOINT_CONFIGURATION, plus numeric fields and a name field.
            if (!isBacnetModule) {

                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpSETPOINT",
                    Text = "Setpoint"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpSETPOINT = new FocusableTableLayoutPanel()
                {
                    Name = "tlpSETPOINT",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpSETPOINT.ColumnCount; i++)
                {
                    tlpSETPOINT.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpSETPOINT.Padding = new Padding(10);

                tlpSETPOINT.Location = new Point(0, 0);
                tlpSETPOINT.RowCount = 20;

                for (int i = 0; i < tlpSETPOINT.RowCount; i++)
                {
                    tlpSETPOINT.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }


                #region ROW SETPOINT CONFIGURATION
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Setpoint Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);
                tlpSETPOINT.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Active is bit 0 of SETPOINT_CONFIGURATION.
                ComboBox setpointActive = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_ACTIVE"
                };
                setpointActive.Items.AddRange(new string[] { "Off", "On" });
                setpointActive.Text = "Off";
                // Entering any of the six setpoint combos blocks the same SETPOINT_CONFIGURATION
                // word.
                setpointActive.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                setpointActive.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((setpointActive.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }

                };

                tlpSETPOINT.Controls.Add(setpointActive, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Editable",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Editable is bit 1 of SETPOINT_CONFIGURATION.
                ComboBox setpointEditable = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_EDITABLE"
                };
                setpointEditable.Items.AddRange(new string[] { "Off", "On" });
                setpointEditable.Text = "Off";
                setpointEditable.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                // Bit 1 has the value 2. On turns a word of 1 into 3.
                setpointEditable.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((setpointEditable.SelectedIndex) != 0)
                        {
                            value |= (1 << 1);
                        }
                        else
                        {
                            value &= ~(1 << 1);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }

                };

                tlpSETPOINT.Controls.Add(setpointEditable, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Actual Setpoint [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // The actual setpoint is editable, while the effective setpoint below it is
                // read-only.
                TextBox tbActualSetpoint = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ACTUAL_SETPOINT",
                    Text = "0"
                };

                tbActualSetpoint.Enter += textBoxEnter;

                tbActualSetpoint.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbActualSetpoint, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Effective Setpoint [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // EFFECTIVE_SETPOINT is a plain read-only TextBox, with no handlers attached.
                TextBox tbEffectiveSetpoint = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "EFFECTIVE_SETPOINT",
                    Text = "0",
                    ReadOnly = true
                };
                tlpSETPOINT.Controls.Add(tbEffectiveSetpoint, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Offset Setpoint [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // The offset setpoint is editable through the shared numeric handlers.
                TextBox tbOffsetSetpoint = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OFFSET_SETPOINT",
                    Text = "0"
                };

                tbOffsetSetpoint.Enter += textBoxEnter;

                tbOffsetSetpoint.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbOffsetSetpoint, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Setpoint Name",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                TextBox tbName = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_NAME",
                    Text = "UNKN"
                };

                tbName.Enter += textBoxEnter;

                tbName.Leave += nameTextBoxLeave;

                tlpSETPOINT.Controls.Add(tbName, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Operating Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Operating mode is bit 2. Offset Value at index 0 clears it, and Setpoint Value
                // at index 1 sets it.
                ComboBox setpointOperatingMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_OPERATING_MODE"
                };
                setpointOperatingMode.Items.AddRange(new string[] { "Offset Value", "Setpoint Value" });
                setpointOperatingMode.SelectedIndex = 0;
                setpointOperatingMode.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                // Bit 2 has the value 4. Choosing Setpoint Value turns a word of 3 into 7.
                setpointOperatingMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((setpointOperatingMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 2);
                        }
                        else
                        {
                            value &= ~(1 << 2);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }
                };

                tlpSETPOINT.Controls.Add(setpointOperatingMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Setpoint Display",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Setpoint display is bit 3. Offset Value clears it, and Effective Setpoint sets
                // it.
                ComboBox setpointDisplay = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_DISPLAY"
                };
                setpointDisplay.Items.AddRange(new string[] { "Offset Value", "Effective Setpoint" });
                setpointDisplay.SelectedIndex = 0;
                setpointDisplay.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                // Bit 3 has the value 8. A word of 7 becomes 15 when Effective Setpoint is chosen.
                setpointDisplay.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((setpointDisplay.SelectedIndex) != 0)
                        {
                            value |= (1 << 3);
                        }
                        else
                        {
                            value &= ~(1 << 3);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }
                };

                tlpSETPOINT.Controls.Add(setpointDisplay, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Third Point Active",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Third point is bit 4 of SETPOINT_CONFIGURATION.
                ComboBox setpointThirdPointActive = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_THIRD_POINT_ACTIVE"
                };
                setpointThirdPointActive.Items.AddRange(new string[] { "Off", "On" });
                setpointThirdPointActive.Text = "Off";
                setpointThirdPointActive.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                setpointThirdPointActive.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((setpointThirdPointActive.SelectedIndex) != 0)
                        {
                            value |= (1 << 4);
                        }
                        else
                        {
                            value &= ~(1 << 4);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }

                };
                tlpSETPOINT.Controls.Add(setpointThirdPointActive, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fast Edit Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // Fast edit mode is bit 5 of SETPOINT_CONFIGURATION, with the value 32.
                ComboBox thirdPointActiveFastEditMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_FAST_EDIT_MODE"
                };
                thirdPointActiveFastEditMode.Items.AddRange(new string[] { "Off", "On" });
                thirdPointActiveFastEditMode.Text = "Off";
                thirdPointActiveFastEditMode.Enter += (s, e) =>
                {
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["SETPOINT_CONFIGURATION"] = r;
                };
                // With all six setpoint bits set, bits 0 to 5 add up to 63.
                thirdPointActiveFastEditMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["SETPOINT_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((thirdPointActiveFastEditMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 5);
                        }
                        else
                        {
                            value &= ~(1 << 5);
                        }
                        r.value = value;
                        registers["SETPOINT_CONFIGURATION"] = r;
                    }

                };
                tlpSETPOINT.Controls.Add(thirdPointActiveFastEditMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Default Setpoint [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                // The default, low limit, high limit, offset range and step fields are numeric
                // fields handled by the shared handlers. Nothing here checks any relation between
                // them, such as the low limit being below the high limit.
                TextBox tbDefaultSetpoint = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_DEFAULT",
                    Text = "0"
                };

                tbDefaultSetpoint.Enter += textBoxEnter;

                tbDefaultSetpoint.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbDefaultSetpoint, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Low Limit [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                TextBox tbDefaultLowLimit = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_LOW_LIMIT",
                    Text = "5"
                };

                tbDefaultLowLimit.Enter += textBoxEnter;

                tbDefaultLowLimit.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbDefaultLowLimit, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "High Limit [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                TextBox tbDefaultHighLimit = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_HIGH_LIMIT",
                    Text = "10"
                };

                tbDefaultHighLimit.Enter += textBoxEnter;

                tbDefaultHighLimit.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbDefaultHighLimit, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Offset Range [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                TextBox tbDefaultOffsetRange = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_OFFSET_RANGE",
                    Text = "2"
                };

                tbDefaultOffsetRange.Enter += textBoxEnter;

                tbDefaultOffsetRange.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbDefaultOffsetRange, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Step [°C]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpSETPOINT.Controls.Add(l, 0, row);

                TextBox tbDefaultOffsetStep = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SETPOINT_STEP",
                    Text = "2"
                };

                tbDefaultOffsetStep.Enter += textBoxEnter;

                tbDefaultOffsetStep.Leave += textBoxLeave;

                tlpSETPOINT.Controls.Add(tbDefaultOffsetStep, 1, row);

                row++;
                #endregion ROW SETPOINT CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpSETPOINT);
            }
            #endregion SETPOINT

            #region FAN
            // The Fan tab holds two combos that store their index as a whole register, five mode
            // name fields, five bits of FAN_CONFIGURATION, and a fan type index.
            if (!isBacnetModule) {
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpFAN",
                    Text = "Fan"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpFAN = new FocusableTableLayoutPanel()
                {
                    Name = "tlpFAN",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpFAN.ColumnCount; i++)
                {
                    tlpFAN.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpFAN.Padding = new Padding(10);

                tlpFAN.Location = new Point(0, 0);
                tlpFAN.RowCount = 20;

                for (int i = 0; i < tlpFAN.RowCount; i++)
                {
                    tlpFAN.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW FAN CONFIGURATION

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fan Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);
                tlpFAN.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fan Current Speed",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Fan current speed stores the index itself, 0 to 6, in FAN_CURRENT_SPEED rather
                // than setting a bit. Off is 0, the manual speeds are 1 to 3, and the automatic
                // speeds are 4 to 6.
                ComboBox fanCurrentSpeed = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_CURRENT_SPEED"
                };
                fanCurrentSpeed.Items.AddRange(new string[] { "Off", "Speed 1 (Manual)", "Speed 2 (Manual)", "Speed 3 (Manual)", "Speed 1 (Auto)", "Speed 2 (Auto)", "Speed 3 (Auto)"});
                fanCurrentSpeed.SelectedIndex = 0;
                // Entering blocks FAN_CURRENT_SPEED, the register with the same name as the combo.
                fanCurrentSpeed.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CURRENT_SPEED"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CURRENT_SPEED"] = r;
                };
                // This handler does not check for null, unlike the bit handlers. It replaces the
                // whole value with the selected index.
                fanCurrentSpeed.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CURRENT_SPEED"];
                    r.value = fanCurrentSpeed.SelectedIndex;
                    r.status = RegisterStatus.Changed;
                    registers["FAN_CURRENT_SPEED"] = r;
                };

                tlpFAN.Controls.Add(fanCurrentSpeed, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fan Current Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Fan mode stores 0 to 4 in FAN_MODE, in the order Off, I, II, III, Auto.
                ComboBox fanMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE"
                };
                fanMode.Items.AddRange(new string[] { "Off", "I", "II", "III", "Auto" });
                fanMode.SelectedIndex = 0;
                fanMode.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_MODE"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_MODE"] = r;
                };
                // Like fan speed, the selected index replaces the whole FAN_MODE value.
                fanMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_MODE"];
                    r.value = fanMode.SelectedIndex;
                    r.status = RegisterStatus.Changed;
                    registers["FAN_MODE"] = r;
                };

                tlpFAN.Controls.Add(fanMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For Off Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // The mode name fields are named FAN_MODE_0_NAME to FAN_MODE_4_NAME. By their
                // captions they run Off, Auto, I, II, III, which is not the order of the FAN_MODE
                // items. Each field has a side label.
                TextBox tbFANModeOFF = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_0_NAME",
                    Text = "UNKN"
                };

                tbFANModeOFF.Enter += textBoxEnter;

                tbFANModeOFF.Leave += nameTextBoxLeave;

                tlpFAN.Controls.Add(tbFANModeOFF, 1, row);

                // This is the side label for FAN_MODE_0_NAME, in column 2, and it starts empty.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_0_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For Auto Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                TextBox tbFANModeAUTO = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_1_NAME",
                    Text = "UNKN"
                };

                tbFANModeAUTO.Enter += textBoxEnter;

                tbFANModeAUTO.Leave += nameTextBoxLeave;

                tlpFAN.Controls.Add(tbFANModeAUTO, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_1_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For I Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                TextBox tbFANMode1 = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_2_NAME",
                    Text = "UNKN"
                };

                tbFANMode1.Enter += textBoxEnter;

                tbFANMode1.Leave += nameTextBoxLeave;

                tlpFAN.Controls.Add(tbFANMode1, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_2_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For II Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                TextBox tbFANMode2 = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_3_NAME",
                    Text = "UNKN"
                };

                tbFANMode2.Enter += textBoxEnter;

                tbFANMode2.Leave += nameTextBoxLeave;

                tlpFAN.Controls.Add(tbFANMode2, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_3_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For III Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                TextBox tbFANMode3 = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_4_NAME",
                    Text = "UNKN"
                };

                tbFANMode3.Enter += textBoxEnter;

                tbFANMode3.Leave += nameTextBoxLeave;

                tlpFAN.Controls.Add(tbFANMode3, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_MODE_4_NAME_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Visible Fan Current Speed",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Visible current speed is bit 0 of FAN_CONFIGURATION.
                ComboBox fanVisibleFanCurrentSpeed = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "VISIBLE_FAN_CURRENT_SPEED"
                };
                fanVisibleFanCurrentSpeed.Items.AddRange(new string[] { "Off", "On"});
                fanVisibleFanCurrentSpeed.Text = "Off";
                // Entering blocks the whole FAN_CONFIGURATION word, which the five combos of this
                // block share.
                fanVisibleFanCurrentSpeed.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CONFIGURATION"] = r;
                };
                fanVisibleFanCurrentSpeed.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((fanVisibleFanCurrentSpeed.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["FAN_CONFIGURATION"] = r;
                    }

                };

                tlpFAN.Controls.Add(fanVisibleFanCurrentSpeed, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Editable",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Editable is bit 1 of FAN_CONFIGURATION.
                ComboBox fanEditable = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_EDITABLE"
                };
                fanEditable.Items.AddRange(new string[] { "Off", "On" });
                fanEditable.Text = "Off";
                fanEditable.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CONFIGURATION"] = r;
                };
                fanEditable.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((fanEditable.SelectedIndex) != 0)
                        {
                            value |= (1 << 1);
                        }
                        else
                        {
                            value &= ~(1 << 1);
                        }
                        r.value = value;
                        registers["FAN_CONFIGURATION"] = r;
                    }

                };
                tlpFAN.Controls.Add(fanEditable, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Part Editable",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Part editable is bit 2. Bits 3 and 4 of this word are not edited anywhere in
                // this method.
                ComboBox fanPartEditable = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_PART_EDITABLE"
                };
                fanPartEditable.Items.AddRange(new string[] { "Off", "On" });
                fanPartEditable.Text = "Off";
                fanPartEditable.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CONFIGURATION"] = r;
                };
                fanPartEditable.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((fanPartEditable.SelectedIndex) != 0)
                        {
                            value |= (1 << 2);
                        }
                        else
                        {
                            value &= ~(1 << 2);
                        }
                        r.value = value;
                        registers["FAN_CONFIGURATION"] = r;
                    }
                };

                tlpFAN.Controls.Add(fanPartEditable, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fast Edit Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Fast edit mode is bit 5 of FAN_CONFIGURATION.
                ComboBox fanFastEditMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_FAST_EDIT_MODE"
                };
                fanFastEditMode.Items.AddRange(new string[] { "Off", "On" });
                fanFastEditMode.Text = "Off";
                fanFastEditMode.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CONFIGURATION"] = r;
                };
                fanFastEditMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((fanFastEditMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 5);
                        }
                        else
                        {
                            value &= ~(1 << 5);
                        }
                        r.value = value;
                        registers["FAN_CONFIGURATION"] = r;
                    }

                };
                tlpFAN.Controls.Add(fanFastEditMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Mode is bit 6 of FAN_CONFIGURATION. Local Mode clears it, and BMS Mode sets it.
                ComboBox fanLocalMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_LOCAL_MODE"
                };
                fanLocalMode.Items.AddRange(new string[] { "Local Mode", "BMS Mode" });
                fanLocalMode.Text = "Local Mode";
                fanLocalMode.Enter += (s, e) =>
                {
                    Reg r = registers["FAN_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_CONFIGURATION"] = r;
                };
                // For example, bits 0, 1 and 6 set give 1 + 2 + 64 = 67. Choosing Local Mode
                // clears bit 6 and leaves 3.
                fanLocalMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((fanLocalMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 6);
                        }
                        else
                        {
                            value &= ~(1 << 6);
                        }
                        r.value = value;
                        registers["FAN_CONFIGURATION"] = r;
                    }

                };
                tlpFAN.Controls.Add(fanLocalMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Icon Flashing Time [ms]",
                    TextAlign = ContentAlignment.MiddleCenter,
                };
                tlpFAN.Controls.Add(l, 0, row);

                // The icon flashing time field, named FAN_ICON_FLASHING_TIME, uses the shared
                // numeric handlers. Its caption gives milliseconds.
                TextBox tbConfirmationFlashTime = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_ICON_FLASHING_TIME",
                    Text = "2"
                };

                tbConfirmationFlashTime.Enter += textBoxEnter;

                tbConfirmationFlashTime.Leave += textBoxLeave;

                tlpFAN.Controls.Add(tbConfirmationFlashTime, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fan Type",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpFAN.Controls.Add(l, 0, row);

                // Fan type stores the index, 0 to 6, in FAN_TYPE. 0 means 0-10V, 1 to 3 mean 1- to
                // 3-speed fans, and 4 to 6 mean the same fans without auto.
                ComboBox fanType = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "FAN_TYPE"
                };
                fanType.Items.AddRange(new string[] { "0-10V", "1-Speed Fan", "2-Speed Fan", "3-Speed Fan", "1-Speed Fan No Auto", "2-Speed Fan No Auto", "3-Speed Fan No Auto"});
                fanType.Text = "0";
                fanType.Enter += (s, e) =>
                {
                    // Entering blocks FAN_TYPE only. This combo does not share a word with any
                    // other control.
                    Reg r = registers["FAN_TYPE"];
                    r.status = RegisterStatus.Blocked;
                    registers["FAN_TYPE"] = r;
                };
                // Here the status is set before the value. The order does not matter, because both
                // go into the local entry before it is stored back.
                fanType.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["FAN_TYPE"];
                    r.status = RegisterStatus.Changed;
                    r.value = fanType.SelectedIndex;
                    registers["FAN_TYPE"] = r;
                };

                tlpFAN.Controls.Add(fanType, 1, row);

                row++;
                #endregion ROW FAN CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpFAN);
            }

            #endregion FAN

            #region OCCUPANCY
            // The Occupancy tab holds two whole-value registers, four bits of
            // OCCUPANCY_CONFIGURATION, and two display name fields.
            if (!isBacnetModule) {
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpOCCUPANCY",
                    Text = "Occupancy"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpOCCUPANCY = new FocusableTableLayoutPanel()
                {
                    Name = "tlpOCCUPANCY",
                    AutoSize = true,
                    ColumnCount = 3
                };

                for (int i = 0; i < tlpOCCUPANCY.ColumnCount; i++)
                {
                    tlpOCCUPANCY.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpOCCUPANCY.Padding = new Padding(10);

                tlpOCCUPANCY.Location = new Point(0, 0);
                tlpOCCUPANCY.RowCount = 20;

                for (int i = 0; i < tlpOCCUPANCY.RowCount; i++)
                {
                    tlpOCCUPANCY.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW OCCUPANCY CONFIGURATION

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Occupancy Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);
                tlpOCCUPANCY.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Occupancy Current Status",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Current status stores 0 to 3 in OCCUPANCY_CURRENT_STATUS: Unoccupied, Occupied,
                // Standby, Forced Occupied.
                ComboBox occupancyCurrentStatus = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OCCUPANCY_CURRENT_STATUS"
                };
                occupancyCurrentStatus.Items.AddRange(new string[] { "Unoccupied", "Occupied", "Standby", "Forced Occupied" });
                occupancyCurrentStatus.SelectedIndex = 0;
                occupancyCurrentStatus.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_CURRENT_STATUS"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_CURRENT_STATUS"] = r;
                };
                // The index replaces the whole value, with no null check.
                occupancyCurrentStatus.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_CURRENT_STATUS"];
                    r.status = RegisterStatus.Changed;
                    r.value = occupancyCurrentStatus.SelectedIndex;
                    registers["OCCUPANCY_CURRENT_STATUS"] = r;
                };

                tlpOCCUPANCY.Controls.Add(occupancyCurrentStatus, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Occupancy Current Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Occupancy mode stores 0 (Unoccupied) or 1 (Occupied) in OCCUPANCY_MODE.
                ComboBox occupancyMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OCCUPANCY_MODE"
                };
                occupancyMode.Items.AddRange(new string[] { "Unoccupied", "Occupied" });
                occupancyMode.SelectedIndex = 0;
                occupancyMode.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_MODE"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_MODE"] = r;
                };
                occupancyMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_MODE"];
                    r.status = RegisterStatus.Changed;
                    r.value = occupancyMode.SelectedIndex;
                    registers["OCCUPANCY_MODE"] = r;
                };

                tlpOCCUPANCY.Controls.Add(occupancyMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Visible Occupied Status",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Visible occupied status is bit 0 of OCCUPANCY_CONFIGURATION.
                ComboBox visibleOccupiedStatus = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "VISIBLE_OCCUPIED_STATUS"
                };
                visibleOccupiedStatus.Items.AddRange(new string[] { "Off", "On" });
                visibleOccupiedStatus.Text = "Off";
                // Entering blocks OCCUPANCY_CONFIGURATION, the word shared by the four flag combos
                // of this tab.
                visibleOccupiedStatus.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_CONFIGURATION"] = r;
                };
                visibleOccupiedStatus.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((visibleOccupiedStatus.SelectedIndex) != 0)
                        {
                            value |= (1 << 0);
                        }
                        else
                        {
                            value &= ~(1 << 0);
                        }
                        r.value = value;
                        registers["OCCUPANCY_CONFIGURATION"] = r;
                    }

                };

                tlpOCCUPANCY.Controls.Add(visibleOccupiedStatus, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Editable",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Editable is bit 1 of OCCUPANCY_CONFIGURATION.
                ComboBox occupiedEditable = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OCCUPANCY_EDITABLE"
                };
                occupiedEditable.Items.AddRange(new string[] { "Off", "On" });
                occupiedEditable.Text = "Off";
                occupiedEditable.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_CONFIGURATION"] = r;
                };
                occupiedEditable.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((occupiedEditable.SelectedIndex) != 0)
                        {
                            value |= (1 << 1);
                        }
                        else
                        {
                            value &= ~(1 << 1);
                        }
                        r.value = value;
                        registers["OCCUPANCY_CONFIGURATION"] = r;
                    }

                };
                tlpOCCUPANCY.Controls.Add(occupiedEditable, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Fast Edit Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Fast edit mode is bit 5, the same position the fan tab uses in its own word.
                ComboBox occupiedFastEditMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OCCUPANCY_FAST_EDIT_MODE"
                };
                occupiedFastEditMode.Items.AddRange(new string[] { "Off", "On" });
                occupiedFastEditMode.Text = "Off";
                occupiedFastEditMode.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_CONFIGURATION"] = r;
                };
                occupiedFastEditMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((occupiedFastEditMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 5);
                        }
                        else
                        {
                            value &= ~(1 << 5);
                        }
                        r.value = value;
                        registers["OCCUPANCY_CONFIGURATION"] = r;
                    }
                };

                tlpOCCUPANCY.Controls.Add(occupiedFastEditMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // Local or BMS mode is bit 6, the same position as on the fan tab.
                ComboBox occupancyLocalMode = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "OCCUPANCY_LOCAL_MODE"
                };
                occupancyLocalMode.Items.AddRange(new string[] { "Local Mode", "BMS Mode" });
                occupancyLocalMode.Text = "Local Mode";
                occupancyLocalMode.Enter += (s, e) =>
                {
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    r.status = RegisterStatus.Blocked;
                    registers["OCCUPANCY_CONFIGURATION"] = r;
                };
                // For example, a word of 35 (bits 0, 1 and 5) becomes 99 when BMS Mode is chosen,
                // and goes back to 35 when Local Mode is chosen.
                occupancyLocalMode.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["OCCUPANCY_CONFIGURATION"];
                    if (r.value != null)
                    {
                        r.status = RegisterStatus.Changed;
                        int value = (int)Convert.ToUInt32(r.value);
                        if ((occupancyLocalMode.SelectedIndex) != 0)
                        {
                            value |= (1 << 6);
                        }
                        else
                        {
                            value &= ~(1 << 6);
                        }
                        r.value = value;
                        registers["OCCUPANCY_CONFIGURATION"] = r;
                    }

                };

                tlpOCCUPANCY.Controls.Add(occupancyLocalMode, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For UNOC Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                // These are the display names for the unoccupied and occupied modes. Each has its
                // own _LABEL side label in column 2.
                TextBox tbOccupancyModeOFF = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_DISPLAY_FOR_UNOC_MODE",
                    Text = "UNKN"
                };

                tbOccupancyModeOFF.Enter += textBoxEnter;

                tbOccupancyModeOFF.Leave += nameTextBoxLeave;

                tlpOCCUPANCY.Controls.Add(tbOccupancyModeOFF, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_DISPLAY_FOR_UNOC_MODE_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "LCD Display For OCC Mode",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 0, row);

                TextBox tbOccupancyMode = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_DISPLAY_FOR_OCC_MODE",
                    Text = "UNKN"
                };

                tbOccupancyMode.Enter += textBoxEnter;

                tbOccupancyMode.Leave += nameTextBoxLeave;

                tlpOCCUPANCY.Controls.Add(tbOccupancyMode, 1, row);

                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "LCD_DISPLAY_FOR_OCC_MODE_LABEL",
                    Text = string.Empty,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpOCCUPANCY.Controls.Add(l, 2, row);
                #endregion ROW OCCUPANCY CONFIGURATION

                // Add layout panel to the tab
                tp.Controls.Add(tlpOCCUPANCY);
            }
            #endregion OCCUPANCY

            // Create communications tab
            #region COMMUNICATIONS
            if (!isBacnetModule) {
                // The RS485 configuration tab is built only for non-BACnet modules. It shares the
                // Name tpCOMM with the BACnet tab, but the two are never built in the same call.
                TabPage tp = new FocusableTabPage()
                {
                    Name = "tpCOMM",
                    Text = "RS485 Configuration"
                };
                tc.TabPages.Add(tp);

                TableLayoutPanel tlpCOMM = new FocusableTableLayoutPanel()
                {
                    Name = "tlpCOMM",
                    AutoSize = true,
                    ColumnCount = 3
                };


                for (int i = 0; i < tlpCOMM.ColumnCount; i++)
                {
                    tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                };

                tlpCOMM.Padding = new Padding(10);

                tlpCOMM.Location = new Point(0, 0);
                tlpCOMM.RowCount = 20;

                for (int i = 0; i < tlpCOMM.RowCount; i++)
                {
                    tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                #region ROW COMM CONFIGURATION
                // row restarts at 0 here, unlike on the other tabs, so this panel's rows run from
                // index 0.
                row = 0;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Communication Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Modbus Address",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The Modbus address uses the shared numeric handlers and starts at 1.
                TextBox modbusAddress = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "MODBUS_ADDRESS",
                    Text = "1"
                };

                modbusAddress.Enter += textBoxEnter;

                modbusAddress.Leave += textBoxLeave;

                tlpCOMM.Controls.Add(modbusAddress, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Protocol Type",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // Protocol type stores its index, 0 to 2, in PROTOCOL_TYPE and flags the change as
                // needing a reload.
                ComboBox protocolType = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ProtocolType"
                };
                protocolType.Items.AddRange(new string[] { "Modbus RTU", "Modbus ASCII", "BACnet" });
                // The first item is selected before the handler exists, so building the form does
                // not trigger the reload prompt.
                protocolType.SelectedIndex = 0;
                protocolType.Enter += (s, e) =>
                {
                    Reg r = registers["PROTOCOL_TYPE"];
                    r.status = RegisterStatus.Blocked;
                    registers["PROTOCOL_TYPE"] = r;
                };
                // After storing the index, the handler turns the combo red and changes the Reload
                // Settings button and info label to ask for a reload. The button's click handler
                // resets all three.
                protocolType.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["PROTOCOL_TYPE"];
                    r.value = (s as ComboBox).SelectedIndex;
                    r.status = RegisterStatus.Changed;
                    registers["PROTOCOL_TYPE"] = r;
                    ComboBox cb = s as ComboBox;
                    cb.ForeColor = Color.Red;
                    // Controls.Find searches the whole tree under getControls() by Name and
                    // returns an array, and indexing [0] throws if nothing is found.
                    // reloadSettings and reloadSettingsInfoLabel are created later in this same
                    // tab.
                    Control.ControlCollection ctrlCol = getControls().Controls;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                    (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information" +
                                " to the module in order to save changed settings.";
                };

                tlpCOMM.Controls.Add(protocolType, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet Id",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // In the BACnet id editor, the typed number is split across two 16-bit registers,
                // BACNET_DEVICE_ID_LO and BACNET_DEVICE_ID_HI.
                TextBox tbBacnetId = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "BacnetId",
                    Text = "0"
                };

                // Entering marks both halves Blocked, because a single edit writes both of them.
                tbBacnetId.Enter += (s, e) =>
                {
                    Reg r = registers["BACNET_DEVICE_ID_LO"];
                    r.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = r;
                    r = registers["BACNET_DEVICE_ID_HI"];
                    r.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = r;
                };

                // Leaving marks both halves Changed, whatever the text is.
                tbBacnetId.Leave += (s, e) =>
                {
                    Reg rLO = registers["BACNET_DEVICE_ID_LO"];
                    rLO.status = RegisterStatus.Changed;
                    Reg rHI = registers["BACNET_DEVICE_ID_HI"];
                    rHI.status = RegisterStatus.Changed;

                    uint id = 0;
                    // succ is false for empty, negative, non-numeric or larger-than-uint text, and
                    // id is then 0.
                    bool succ = uint.TryParse((s as TextBox).Text, out id);
                    try
                    {
                        // The compared id is 826128 plus the DIP switch address when isBacNetSlave
                        // is set and isIpModule is not, and 826000 plus it otherwise. Typing that
                        // id, or text that does not parse, writes 0xFFFF to both halves. For
                        // example, a non-slave module with DIP address 5 compares against 826005.
                        if ((int)id == ((isBacNetSlave && !isIpModule ? 826128 : 826000) + (ushort)registers["ADDR_DIP_SWITCH"].value) || !succ)
                        {
                            rLO.value = (ushort)0xFFFF;
                            rHI.value = (ushort)0xFFFF;
                        }
                        else
                        {
                            // Any other id is split into halves. 1000000 is 0x000F4240, which
                            // gives LO 0x4240 (16960) and HI 0x000F (15).
                            rLO.value = (ushort)(id & 0xFFFF);
                            // The shift by 16 brings the upper half down, and the mask keeps it to
                            // 16 bits. Ids up to 65535 give HI 0.
                            rHI.value = (ushort)((id >> 16) & 0xFFFF);
                        }
                    }
                    catch
                    {
                        // Any exception in the comparison takes the same 0xFFFF path. This
                        // includes ADDR_DIP_SWITCH holding null, or a value not boxed as ushort,
                        // since unboxing requires the exact type.
                        rLO.value = (ushort)0xFFFF;
                        rHI.value = (ushort)0xFFFF;
                    }

                    // Both halves are stored together after the branch, so they always change as a
                    // pair.
                    registers["BACNET_DEVICE_ID_LO"] = rLO;
                    registers["BACNET_DEVICE_ID_HI"] = rHI;
                };

                tlpCOMM.Controls.Add(tbBacnetId, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Actual baudrate",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // actualBaudrate is a read-only display that starts at "0 baud". This method does
                // not update it.
                TextBox tbActualBaudrate = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "actualBaudrate",
                    Text = "0 baud",
                    ReadOnly = true
                };
                tlpCOMM.Controls.Add(tbActualBaudrate, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "User baud rate",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The user baud rate is held as a ushort in BOUD_RATE. The label beside it shows
                // that number times 10 as baud.
                TextBox tbUserBaudrate = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "baudrate",
                    Text = "0"
                };

                // Every text change updates baudrateLbl; for example, "960" shows "9600 baud".
                // Text that Convert.ToUInt32 cannot read, such as "" or "abc", throws, and the
                // empty catch leaves the label as it was.
                tbUserBaudrate.TextChanged += (s, e) =>
                {
                    try
                    {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", Convert.ToUInt32((s as TextBox).Text) * 10U);
                    }
                    catch
                    {
                    }
                };

                // Entering blocks BOUD_RATE and saves the current text in oldValue for the
                // comparison on Leave.
                tbUserBaudrate.Enter += (s, e) =>
                {
                    Reg r = registers["BOUD_RATE"];
                    r.status = RegisterStatus.Blocked;
                    registers["BOUD_RATE"] = r;
                    oldValue = (s as TextBox).Text;
                };

                tbUserBaudrate.Leave += (s, e) =>
                {
                    if (silentUpdate) return;
                    TextBox tb = s as TextBox;
                    Reg r = registers["BOUD_RATE"];
                    // If the text equals the one saved on Enter, there was no edit, so the
                    // register is only unblocked and nothing is flagged for reload.
                    if (!tb.Text.Equals(oldValue))
                    {
                        ushort value = 0;
                        // Text that does not parse, or that exceeds 65535, restores the previous
                        // text, and nothing is written.
                        if (!ushort.TryParse((s as TextBox).Text, out value))
                        {
                            tb.Text = oldValue;
                            r.status = RegisterStatus.Unblocked;
                            registers["BOUD_RATE"] = r;
                            return;
                        }
                        // A parsed value is stored as a ushort; for example, "960" stores 960. The
                        // box, the reload button and the info label then show the reload prompt,
                        // the same as with the serial combos.
                        r.status = RegisterStatus.Changed;
                        r.value = value;
                        registers["BOUD_RATE"] = r;
                        // The red ForeColor marks this field as changed until the reload handler
                        // resets it to black.
                        tb.ForeColor = Color.Red;
                        Control.ControlCollection ctrlCol = getControls().Controls;
                        (ctrlCol.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (ctrlCol.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information" +
                            " to the module in order to save changed settings.";
                    }
                    else
                    {
                        // Unchanged text releases the register with Unblocked instead of leaving
                        // it Blocked.
                        r.status = RegisterStatus.Unblocked;
                        registers["BOUD_RATE"] = r;
                    }
                };



                tlpCOMM.Controls.Add(tbUserBaudrate, 1, row);

                // baudrateLbl, in column 2, is the label the TextChanged handler above updates. It
                // starts at "0 baud" to match the box's starting 0.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "baudrateLbl",
                    Text = "0 baud",
                    TextAlign = ContentAlignment.MiddleCenter
                };

                tlpCOMM.Controls.Add(l, 2, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Stop bits",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // Stop bits stores the number itself, not the index: index 0 writes 1 and index 1
                // writes 2.
                ComboBox stopbits = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "stopbits"
                };
                stopbits.Items.Add("1");
                stopbits.Items.Add("2");
                // Index 0 is selected before the handler exists, so the form opens on 1 stop bit
                // without writing STOP_BITS.
                stopbits.SelectedIndex = 0;
                stopbits.Enter += (s, e) =>
                {
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = r;
                };
                stopbits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["STOP_BITS"];
                    r.status = RegisterStatus.Changed;
                    // Adding 1 to SelectedIndex maps the item position to the count shown in the
                    // item text.
                    ushort value = (ushort)((s as ComboBox).SelectedIndex + 1);
                    r.value = value;
                    registers["STOP_BITS"] = r;
                    ComboBox cb = s as ComboBox;
                    cb.ForeColor = Color.Red;
                    Control.ControlCollection ctrlCol = getControls().Controls;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                    (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information" +
                                " to the module in order to save changed settings.";
                };

                tlpCOMM.Controls.Add(stopbits, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Data bits",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // Data bits start at index 1, meaning 8 bits. The stored value is the index plus
                // 7, so either 7 or 8.
                ComboBox databits = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "databits"
                };
                databits.Items.Add("7");
                databits.Items.Add("8");
                databits.SelectedIndex = 1;
                databits.Enter += (s, e) =>
                {
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = r;
                };
                databits.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["DATA_BITS"];
                    r.status = RegisterStatus.Changed;
                    // Index 0 stores 7, and index 1 stores 8.
                    ushort value = (ushort)((s as ComboBox).SelectedIndex + 7);
                    r.value = value;
                    registers["DATA_BITS"] = r;
                    ComboBox cb = s as ComboBox;
                    cb.ForeColor = Color.Red;
                    Control.ControlCollection ctrlCol = getControls().Controls;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                    (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information" +
                            " to the module in order to save changed settings.";
                };

                tlpCOMM.Controls.Add(databits, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Parity bits",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // Parity stores the index: 0 for None, 1 for Odd, 2 for Even.
                ComboBox parity = new ComboBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "parity"
                };
                parity.Items.AddRange(new string[3] { "None", "Odd", "Even" });
                parity.SelectedIndex = 0;
                parity.Enter += (s, e) =>
                {
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = r;
                };
                parity.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    Reg r = registers["PARITY_BITS"];
                    r.status = RegisterStatus.Changed;
                    // The index is cast straight to ushort, with no offset, unlike stop bits and
                    // data bits.
                    ushort value = (ushort)(s as ComboBox).SelectedIndex;
                    r.value = value;
                    registers["PARITY_BITS"] = r;
                    ComboBox cb = s as ComboBox;
                    cb.ForeColor = Color.Red;
                    Control.ControlCollection ctrlCol = getControls().Controls;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                    (ctrlCol.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                    (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information" +
                            " to the module in order to save changed settings.";
                };
                tlpCOMM.Controls.Add(parity, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Response delay [ms]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The response delay, in milliseconds, is written to REPLY_DELAY as a ushort.
                TextBox tbResponseDelay = new BackColorChangingTextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "response",
                    Text = "0"
                };

                // Entering blocks REPLY_DELAY only.
                tbResponseDelay.Enter += (s, e) =>
                {
                    Reg r = registers["REPLY_DELAY"];
                    r.status = RegisterStatus.Blocked;
                    registers["REPLY_DELAY"] = r;
                };

                // Leaving marks the register Changed. TryParse sets value to 0 when it fails, so
                // "abc", "" and "70000" are all stored as 0, while "20" stores 20.
                tbResponseDelay.Leave += (s, e) =>
                {
                    Reg r = registers["REPLY_DELAY"];
                    r.status = RegisterStatus.Changed;
                    ushort value = 0;
                    ushort.TryParse((s as TextBox).Text, out value);
                    r.value = value;
                    registers["REPLY_DELAY"] = r;
                };

                tlpCOMM.Controls.Add(tbResponseDelay, 1, row);

                row++;
                // This spacer row separates the serial settings from the statistics block.
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                // Statistics
                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Statistics",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);
                tlpCOMM.SetColumnSpan(l, 2);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Received Messages",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                // The message counters are read-only boxes named RECEIVED_MESSAGES, ERROR_MESSAGES
                // and SENT_MESSAGES, each starting at "0".
                TextBox receivedCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "RECEIVED_MESSAGES",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(receivedCounterTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Error Messages",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                TextBox errorCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ERROR_MESSAGES",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(errorCounterTB, 1, row);

                row++;
                l = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Sent Messages",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tlpCOMM.Controls.Add(l, 0, row);

                TextBox transmittedCounterTB = new TextBox()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SENT_MESSAGES",
                    Text = "0",
                    ReadOnly = true
                };

                tlpCOMM.Controls.Add(transmittedCounterTB, 1, row);

                row++;
                // This button, together with the info label in column 2, carries the reload prompt
                // that the serial setting handlers set.
                Button reloadSettings = new Button()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "reloadSettings",
                    Text = "Reload Settings"
                };

                reloadSettings.Click += (s, e) =>
                {
                    // A reload without online mode first needs the pending changes written. The
                    // write is started asynchronously, and reloadModule waits until it has
                    // finished.
                    if (!onlineSwitch.Checked)
                    {
                        // Answering Yes writes the data before reloading. Answering No shows an
                        // abort message and returns without reloading, leaving the prompt as it
                        // is.
                        if (MessageBox.Show("Online mode is not turned on - it is needed" +
                            " to force write data to the device before performing reload action." +
                            " Do you want to write data to the device and then reload settings?",
                            "Online Mode",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            // Only one read/write runs at a time. If the worker is already busy,
                            // the click reports an error and returns with the prompt still red.
                            if (!readWriteWorker.IsBusy)
                            {
                                // RunWorkerAsync passes 1 as the worker argument. The loop below
                                // pumps messages with Application.DoEvents and sleeps 10 ms per
                                // pass, so the window keeps responding while the click waits for
                                // the worker to finish.
                                readWriteWorker.RunWorkerAsync(1);
                                while (readWriteWorker.IsBusy)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(10);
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
                            MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }
                    // reloadModule runs on both paths: straight away when online mode is on, and
                    // after the write when it is off.
                    reloadModule();
                    // After the reload, every TextBox and ComboBox that is a direct child of
                    // tlpCOMM goes back to black. This clears the red marks set by the protocol,
                    // baud rate, stop bit, data bit and parity handlers.
                    foreach (object c in tlpCOMM.Controls)
                    {
                        if (c is TextBox)
                        {
                            (c as TextBox).ForeColor = Color.Black;
                        }
                        if (c is ComboBox)
                        {
                            (c as ComboBox).ForeColor = Color.Black;
                        }
                    }
                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;
                    (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };

                tlpCOMM.Controls.Add(reloadSettings, 1, row);

                // The info label is red and anchored only to the left. It holds the reload message
                // until a reload clears it to an empty string.
                Label reloadSettingsInfoLabel = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Left,
                    Name = "reloadSettingsInfoLabel",
                    Text = string.Empty,
                    ForeColor = Color.Red
                };
                // It sits in column 2 beside the button, in the last row of this tab.
                tlpCOMM.Controls.Add(reloadSettingsInfoLabel, 2, row);
                #endregion ROW COMM CONFIGURATION

                // Add communication tab to the tab
                tp.Controls.Add(tlpCOMM);
            }
            #endregion COMMUNICATIONS

            // Add tab control
            addControl(tc);
        }
    }
}
