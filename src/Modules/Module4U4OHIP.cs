/*
 * Adds the IP configuration page for the 4U4O-H-IP module on top of the inherited 4U4O behaviour,
 * and keeps its network, Modbus and BACnet settings in step with the device. For TCP and USB
 * connections it registers named special registers (IP, mask, gateway, MAC and ports, timeouts,
 * error flag) and builds a tab whose text boxes and check box carry those same names. Each editor
 * is matched to its dictionary entry through its Name. Entering an editor marks its entry Blocked.
 * Leaving it marks the entry Changed or Unblocked. The update overrides copy register values into
 * the controls, skipping Blocked entries on page 3, and readControls copies control values back.
 * The shared silentUpdate flag is raised during those updates so the change handlers ignore text
 * and check changes made by the code itself.
 */
using MixConfigurator.Communication;
using MixConfigurator.Widgets.Components;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.BACnet;
using System.Threading;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Module variant with network settings; it is built from a USB link, a TCP address, or a
    /// BACnet node, and passes true to the base constructor in all three cases.
    /// </summary>
    public class Module4U4OHIP : Module4U4O
    {
        /// <summary>
        /// Created with the instance, then configured and placed in the table only for TCP/USB, so
        /// the update methods can enable it by version without searching for it.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();
        /// <summary>
        /// Firmware version rebuilt from MODULE_TYPE_VERSION on every update; features are gated on
        /// it being at least 4.0.
        /// </summary>
        Version version = new Version();
        /// <summary>
        /// Registers must be added before the controls are built, because the controls' handlers
        /// and the update loops look up entries by the same names.
        /// </summary>
        public Module4U4OHIP(USB usb) : base(usb, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// Same setup as the USB constructor, for a module reached at a bus address over TCP.
        /// </summary>
        public Module4U4OHIP(byte addr, TCP tcp) : base(addr, tcp, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// No special registers are created here, and createSpecialControls adds no tab for a
        /// BACnet interface, so this variant has no IP configuration page.
        /// </summary>
        public Module4U4OHIP(BacNode type, BacnetClient comm) : base(type, comm, true)
        {
            createSpecialControls();
        }

        /// <summary>
        /// Static identifiers let the type be matched without creating an instance.
        /// </summary>
        public static byte getId()
        {
            return 95;
        }

        public override string getName()
        {
            return "4U4O-H-IP";
        }

        /// <summary>
        /// Returns the same text as getName, without needing an instance.
        /// </summary>
        public static string getStaticString()
        {
            return "4U4O-H-IP";
        }
        /// <summary>
        /// Only non-BACnet interfaces get these entries; each one starts with a null value, which
        /// the update loops skip until the device supplies a value.
        /// </summary>
        protected void createSpecialRegisters()
        {
            if (devInterface != DeviceInterface.BACNET)
            {
                // Read-only holder for the Modbus address, shown in the read-only
                // deviceModbusAddress box.
                registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(3, (ushort)1, RegisterSize.u16, RegisterType.RO, null, false));
                // Each key here must equal the Name of a control on the IP tab, because the update
                // and read loops use controls.Find(key, true)[0], which throws when no control has
                // that name.
                specialRegisters.Add("IP", new SpecialReg(3, null));
                specialRegisters.Add("SN", new SpecialReg(3, null));
                specialRegisters.Add("GW", new SpecialReg(3, null));
                specialRegisters.Add("MAC", new SpecialReg(3, null));
                specialRegisters.Add("MP", new SpecialReg(3, null));
                specialRegisters.Add("HP", new SpecialReg(3, null));
                specialRegisters.Add("CT", new SpecialReg(3, null));
                specialRegisters.Add("RT", new SpecialReg(3, null));
                specialRegisters.Add("BP", new SpecialReg(3, null));
                specialRegisters.Add("CF", new SpecialReg(3, null));
            }
        }

        /// <summary>
        /// Builds the IP Configuration tab: column 0 holds labels, column 1 holds editors, and
        /// column 2 holds only the reload warning label.
        /// </summary>
        protected void createSpecialControls()
        {
            Control controls = getControls();
            // Assumes the base layout contains a control named TabControl; the [0] index throws if
            // it is absent.
            TabControl tabControl = controls.Controls.Find("TabControl", true)[0] as TabControl;

            // BACnet and any other interface get no page, so every later lookup of these control
            // names is guarded by the same interface test.
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                int i = 0;
                // The counter i is the current table row; a row advances after its editor is
                // placed, or after the label alone for header and spacer rows.
                TabPage tabPageNetConfig = new Widgets.Components.FocusableTabPage()
                {
                    Name = "tpNETCONFIG",
                    Text = "IP Configuration"
                };

                tabControl.TabPages.Add(tabPageNetConfig);
                TableLayoutPanel tableLayoutPanelNetConfig = new Widgets.Components.FocusableTableLayoutPanel()
                {
                    Name = "tlpNETCONFIG",
                    AutoSize = true,
                    ColumnCount = 3
                };

                // Three auto-size columns, so the panel fits the widest label, the widest editor
                // and the warning text.
                for (int j = 0; j < tableLayoutPanelNetConfig.ColumnCount; j++)
                {
                    tableLayoutPanelNetConfig.ColumnStyles.Add(
                        new ColumnStyle(SizeType.AutoSize));
                }

                tableLayoutPanelNetConfig.Padding = new Padding(10);
                tableLayoutPanelNetConfig.Location = new Point(0, 0);
                // Sixteen auto-size row styles are declared up front; further rows are added past
                // that count as controls are placed at higher row indexes.
                tableLayoutPanelNetConfig.RowCount = 16;

                for (int j = 0; j < tableLayoutPanelNetConfig.RowCount; j++)
                {
                    tableLayoutPanelNetConfig.RowStyles.Add(
                        new RowStyle(SizeType.AutoSize));
                }

                Label label;
                label = new Label()
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Network Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                // Section headings span the label and editor columns.
                tableLayoutPanelNetConfig.SetColumnSpan(label, 2);
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);

                label = new Label()  // no of row 1
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Ip Address",
                    TextAlign = ContentAlignment.MiddleCenter

                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // The editor's Name, "IP", is its key into specialRegisters. The text is only a
                // placeholder until an update fills in the device value. MaxLength 15 fits a
                // dotted IPv4 address such as 255.255.255.255.
                TextBox textBox = new BackColorChangingTextBox()  // no of row 1
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    ReadOnly = false,
                    Name = "IP",
                    Text = "192.168.1.123",
                    MaxLength = 15
                };
                // The shared Enter/Leave pair blocks the entry while it is being edited and
                // records an edit when focus leaves.
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 2
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Mask",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 2
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "SN",
                    Text = "255.255.255.0",
                    MaxLength = 15
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 3
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Gateway",
                    TextAlign = ContentAlignment.MiddleCenter

                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 3
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "GW",
                    Text = "192.168.1.1",
                    MaxLength = 15
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 4
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "MAC Address",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // A plain, read-only TextBox with no handlers, so the MAC is only ever displayed
                // from its special register and never marked Changed by the user.
                textBox = new TextBox()  // no of row 4
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "MAC",
                    Text = "00:1E:C0:AF:8E:D1",
                    ReadOnly = true
                };
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 5
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Http Port",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 5
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "HP",
                    Text = "80",
                    MaxLength = 5
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 6
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);

                label = new Label()  // no of row 7
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Protocol Type",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // Not tied to any register key; updateControls writes a name decoded from
                // CFG_PROTOCOL_TYPE into it on page 3.
                textBox = new TextBox()  // no of row 7
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "ProtocolType",
                    Text = "Unknown",
                    ReadOnly = true
                };
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 8
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);

                label = new Label()  // no of row 9
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Modbus Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.SetColumnSpan(label, 2);
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);

                label = new Label()  // no of row 10
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Modbus TCP Port",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 10
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "MP",
                    Text = "502",
                    MaxLength = 5
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 11
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Modbus Address",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // Read-only; it is refreshed from the MODBUS_DEVICE_ADDRESS register, not from a
                // special register.
                textBox = new TextBox()  // no of row 11
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "deviceModbusAddress",
                    Text = "1",
                    MaxLength = 3,
                    ReadOnly = true
                };
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 12
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Modbus TCP Timeout [s]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // Timeout boxes allow ten characters, enough for any 32-bit unsigned value.
                textBox = new BackColorChangingTextBox()  // no of row 12
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "CT",
                    Text = "1000",
                    MaxLength = 10
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 13
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "RS485 Timeout [ms]",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 13
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "RT",
                    Text = "1000",
                    MaxLength = 10
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 14
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "Send Modbus Errors",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                // Disabled until an update finds firmware 4.0 or later.
                sendModbusErrors.AutoSize = true;
                sendModbusErrors.Enabled = false;
                sendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                sendModbusErrors.Name = "CF";
                // No caption, because the label in column 0 describes the box; the Name "CF" links
                // it to the CF special register.
                sendModbusErrors.Text = null;
                // Stores the check state as the string "1" or "0" in CF and marks it Changed,
                // which is the same encoding the update methods read back.
                sendModbusErrors.CheckedChanged += (s, e) =>
                {
                    // Updates set silentUpdate while they set Checked from device data, so those
                    // changes are not reported back as user edits.
                    if (silentUpdate)
                    {
                        return;
                    }

                    CheckBox chB = s as CheckBox;

                    // The entry is read, changed and stored back under the same key. Exactly one
                    // of the two branches runs, because they test opposite states.
                    if (chB.Checked)
                    {
                        SpecialReg sreg = specialRegisters[chB.Name];
                        sreg.value = "1";
                        sreg.status = RegisterStatus.Changed;
                        specialRegisters[chB.Name] = sreg;
                    }

                    if (!chB.Checked)
                    {
                        SpecialReg sreg = specialRegisters[chB.Name];
                        sreg.value = "0";
                        sreg.status = RegisterStatus.Changed;
                        specialRegisters[chB.Name] = sreg;
                    }
                };
                tableLayoutPanelNetConfig.Controls.Add(sendModbusErrors, 1, row: i++);

                label = new Label()  // no of row 15
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    TextAlign = ContentAlignment.MiddleCenter
                };

                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);
                label = new Label()  // no of row 16
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet Configuration",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.SetColumnSpan(label, 2);
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i++);


                label = new Label()  // no of row 17
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet Id",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 17
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "BacnetId",
                    ReadOnly = false,
                    Text = "0"
                };
                // While the ID is being edited, both halves of the 32-bit BACnet device ID are
                // marked Blocked, so page-3 updates do not overwrite the box.
                textBox.Enter += (s, e) =>
                {
                    Reg reglo = registers["BACNET_DEVICE_ID_LO"];
                    reglo.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = reglo;

                    Reg reghi = registers["BACNET_DEVICE_ID_HI"];
                    reghi.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = reghi;
                };
                // Splits the typed ID into the LO/HI registers and marks both Changed. An ID equal
                // to the automatic default, or text that does not parse, is stored as 0xFFFF in
                // both halves.
                textBox.Leave += (s, e) =>
                {
                    Reg reglo = registers["BACNET_DEVICE_ID_LO"];
                    reglo.status = RegisterStatus.Changed;
                    Reg reghi = registers["BACNET_DEVICE_ID_HI"];
                    reghi.status = RegisterStatus.Changed;

                    // TryParse leaves number at 0 on failure, and the parsed flag carries that
                    // case into the test below.
                    uint number = 0;
                    bool parsed = uint.TryParse((s as TextBox).Text, out number);
                    try
                    {
                        // Default ID = 826000 + DIP value, or 826126 + DIP when the module is a
                        // BACnet slave. For example, DIP 5 as non-slave gives 826005; typing
                        // 826005 stores 0xFFFF/0xFFFF, which updateControls later shows as 826005
                        // again.
                        if ((int)number == (isBacNetSlave ? 826126 : 826000) + (ushort)registers[string.Format(RegisterAddress.ADDR_DIP_BACNET.ToString())].value || parsed == false)
                        {
                            reglo.value = (ushort)0xffff;
                            reghi.value = (ushort)0xffff;
                        }
                        else
                        {
                            // Any other ID reaches the catch block, which stores the number as
                            // given; an exception from the register lookup ends there too.
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        // Low 16 bits go to LO and high 16 bits go to HI. For example, 1234567 =
                        // 0x12D687 gives LO 0xD687 (54919) and HI 0x12 (18).
                        reglo.value = (ushort)((number >> 0) & 0xffff);
                        reghi.value = (ushort)((number >> 16) & 0xffff);
                    }

                    // Both entries are stored back only after their values are set, whichever
                    // branch ran.
                    registers["BACNET_DEVICE_ID_LO"] = reglo;
                    registers["BACNET_DEVICE_ID_HI"] = reghi;
                };
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                label = new Label()  // no of row 18
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Text = "BACnet UDP Port",
                    TextAlign = ContentAlignment.MiddleCenter
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 0, row: i);
                textBox = new BackColorChangingTextBox()  // no of row 18
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "BP",
                    ReadOnly = false,
                    Text = "47808",
                    MaxLength = 10
                };
                textBox.Enter += textBoxEnter;
                textBox.Leave += textBoxLeave;
                tableLayoutPanelNetConfig.Controls.Add(textBox, 1, row: i++);

                // Reload shares row i with the warning label; i advances only after the label is
                // placed in column 2.
                var reload = new Button()  // no of row 19
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    Name = "reloadSettingsIP",
                    Text = "Reload Settings"
                };
                reload.Click += (s, e) =>
                {
                    // A reload needs the pending values on the device. With online mode off, the
                    // user is asked whether to run the read/write worker first, and declining ends
                    // the handler without reloading.
                    if (!onlineSwitch.Checked)
                    {
                        if(MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            // A worker already running cannot be started again, so the user is
                            // told to retry and no reload happens.
                            if (readWriteWorker.IsBusy == false)
                            {
                                readWriteWorker.RunWorkerAsync(argument: 1);
                                // The window keeps processing messages until the asynchronous write
                                // has finished, and only then does reloadModule run.
                                while (readWriteWorker.IsBusy)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(10);
                                }
                            }
                            else
                            {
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
                    // After the reload, all red "changed" markers on the page are cleared, and the
                    // button and warning label go back to their normal state.
                    reloadModule();
                    // Only TextBox editors are recoloured; labels and the check box keep their
                    // colours.
                    foreach (Control control in tableLayoutPanelNetConfig.Controls)
                    {
                        if(control is TextBox)
                        {
                            (control as TextBox).ForeColor = Color.Black;
                        }
                    }
                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;
                    (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };
                tableLayoutPanelNetConfig.Controls.Add(reload, 1, row: i);
                // Found later by name from textBoxLeave and the reload handler; it starts empty
                // and turns visible when a setting is edited.
                label = new Label()  // no of row 19
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Left,
                    Name = "reloadIPSettingsInfoLabel",
                    Text = string.Empty,
                    ForeColor = Color.Red
                };
                tableLayoutPanelNetConfig.Controls.Add(label, 2, row: i++);

                tabPageNetConfig.Controls.Add(tableLayoutPanelNetConfig);
            }
        }

        /// <summary>
        /// Marks the editor's special register Blocked, so page-3 refreshes skip it, and remembers
        /// the text so Leave can tell whether it changed.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            SpecialReg sreg = specialRegisters[txtBox.Name];
            sreg.status = RegisterStatus.Blocked;
            specialRegisters[txtBox.Name] = sreg;
            // oldValue is one shared field, which works because only the focused box uses it
            // between its Enter and Leave.
            oldValue = txtBox.Text;
        }

        /// <summary>
        /// Compares the text with the value saved on Enter: a change becomes a Changed register
        /// value and a reload warning, and no change simply unblocks the entry.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            // Leave events raised while the code is updating controls are ignored; the entry then
            // stays in whatever state Enter left it.
            if (silentUpdate)
                return;

            TextBox txtBox = sender as TextBox;

            // The comparison is exact, so re-entering the same text counts as unchanged, while any
            // edit to spacing or formatting counts as a change.
            if (txtBox.Text.Equals(oldValue) == false)
            {
                SpecialReg sreg = specialRegisters[txtBox.Name];
                sreg.status = RegisterStatus.Changed;
                sreg.value = txtBox.Text;
                specialRegisters[txtBox.Name] = sreg;

                // Red text marks values that are written but not yet applied; the reload handler
                // resets these boxes to black.
                txtBox.ForeColor = Color.Red;

                // The button and label are looked up by name because they are locals of
                // createSpecialControls and are not stored in fields.
                Control.ControlCollection controls = getControls().Controls;

                (controls.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controls.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";
                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";

            }
            else
            {
                // An unchanged box returns to Unblocked, so later updates may overwrite it again.
                SpecialReg sreg = specialRegisters[txtBox.Name];
                sreg.status = RegisterStatus.Unblocked;
                specialRegisters[txtBox.Name] = sreg;
            }
        }

        /// <summary>
        /// Refreshes everything after a page-by-page read, including Blocked special registers,
        /// unlike the page-3 path of updateControls.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            base.updateControlsPageByPage(page);

            // Set after the base call and cleared at the end, so only the changes made in this
            // method are silenced.
            silentUpdate = true;
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controls = getControls().Controls;

                // The version is the high byte read as two decimal digits. For example, value
                // 0x2900 has high byte 41, which gives "4.1", and 4.1 is at least 4.0.
                int ver = ((ushort)registers[string.Format(RegisterAddress.MODULE_TYPE_VERSION.ToString())].value & 0xFF00) >> 8;
                version = new Version(string.Format("{0}.{1}", ver / 10, ver % 10));

                // Both the error flag and the UCI boxes become editable only from firmware 4.0.
                sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;

                // Each UCI1..noOfUI box must exist on the base page, or the [0] index throws.
                for (byte index = 1; index <= noOfUI; index++)
                {
                    (controls.Find(string.Format("UCI{0}", index), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;
                }


                if (devInterface != DeviceInterface.BACNET)
                {
                    // Entries with a null value are skipped, so placeholder texts remain until the
                    // device reports a value.
                    foreach (string key in new List<string>(specialRegisters.Keys))
                    {
                        if (specialRegisters[key].value == null)
                        {
                            continue;
                        }
                        // A text box shows the value as a string. The check box is set only for
                        // "1" or "0", and any other value leaves it unchanged.
                        if (controls.Find(key, true)[0] is TextBox)
                        {
                            (controls.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                        }
                        else if (controls.Find(key, true)[0] is CheckBox)
                        {
                            // This matches the encoding that the CF check-box handler writes.
                            if (specialRegisters[key].value.ToString() == "1")
                            {
                                (controls.Find(key, true)[0] as CheckBox).Checked = true;
                            }
                            else if (specialRegisters[key].value.ToString() == "0")
                            {
                                (controls.Find(key, true)[0] as CheckBox).Checked = false;
                            }
                        }
                    }
                }
                (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers[RegisterAddress.MODBUS_DEVICE_ADDRESS.ToString()].value.ToString();
            }

            // Cleared only on the normal path; if a lookup above throws, the flag stays set.
            silentUpdate = false;
        }

        /// <summary>
        /// Refreshes controls for a single page: page 0 updates the UCI boxes and page 3 updates
        /// the IP tab. Both skip entries that the user is editing.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            base.updateControls(pageId);

            silentUpdate = true;
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controls = getControls().Controls;

                int ver = ((ushort)registers[string.Format(RegisterAddress.MODULE_TYPE_VERSION.ToString())].value & 0xFF00) >> 8;
                version = new Version(string.Format("{0}.{1}", ver / 10, ver % 10));

                sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;

                for (byte index = 1; index <= noOfUI; index++)
                {
                    (controls.Find(string.Format("UCI{0}", index), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;
                }

                // Only pages 0 and 3 have extra work here; every other page id just gets the
                // version checks above.
                switch (pageId)
                {
                    // From firmware 4.0, each UCI box is refilled from its special register unless
                    // that box is being edited.
                    case 0:
                        if (version >= new Version("4.0"))
                        {
                            for (byte index = 1; index <= noOfUI; index++)
                            {
                                // Assumes every UCI entry has a non-null value at this point,
                                // since its value is converted to text without a null check.
                                if (specialRegisters[string.Format("UCI{0}", index)].status == RegisterStatus.Unblocked)
                                {
                                    (controls.Find(string.Format("UCI{0}", index), true)[0] as TextBox).Text = specialRegisters[string.Format("UCI{0}", index)].value.ToString();
                                }
                            }
                        }
                        break;

                    // Same copy rules as updateControlsPageByPage, except that Blocked or Changed
                    // entries are left alone so they do not overwrite the user's input.
                    case 3:
                        foreach (string key in new List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[key].value == null)
                            {
                                continue;
                            }
                            // An entry is Unblocked only when it is neither being edited nor
                            // holding an unapplied edit.
                            if (specialRegisters[key].status == RegisterStatus.Unblocked)
                            {
                                if (controls.Find(key, true)[0] is TextBox)
                                {
                                    (controls.Find(key, true)[0] as TextBox).Text = specialRegisters[key].value.ToString();
                                }
                                else if (controls.Find(key, true)[0] is CheckBox)
                                {
                                    if (specialRegisters[key].value.ToString() == "1")
                                    {
                                        (controls.Find(key, true)[0] as CheckBox).Checked = true;
                                    }
                                    else if (specialRegisters[key].value.ToString() == "0")
                                    {
                                        (controls.Find(key, true)[0] as CheckBox).Checked = false;
                                    }
                                }
                            }
                        }

                        (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers[RegisterAddress.MODBUS_DEVICE_ADDRESS.ToString()].value.ToString();
                        // isBacNetSlave is recomputed only when the protocol register has a value;
                        // otherwise the last decoded state stays.
                        if (registers[string.Format(RegisterAddress.CFG_PROTOCOL_TYPE.ToString())].value != null)
                        {
                            var protocol = (ushort)registers[string.Format(RegisterAddress.CFG_PROTOCOL_TYPE.ToString())].value;

                            isBacNetSlave = false;
                            string protocolType = "";
                            // Bits 3–4 choose the protocol. For example, 0x18 gives 3, which is
                            // BACnet as a slave, and 0x08 gives 1, which is BACnet. The two bits
                            // allow only 0 to 3.
                            switch ((protocol & 0x18) >> 3)
                            {
                                case 0:
                                    protocolType = "Modbus RTU";
                                    break;

                                case 1:
                                    protocolType = "BACnet";
                                    break;

                                case 2:
                                    protocolType = "Modbus ASCII";
                                    break;

                                // The slave flag sets which base, 826126 or 826000, is used for
                                // the default BACnet ID here and in the ID editor's Leave handler.
                                case 3:
                                    protocolType = "BACnet";
                                    isBacNetSlave = true;
                                    break;
                                default:
                                    protocolType = "Unknown";
                                    break;
                            }
                            (controls.Find("ProtocolType", true)[0] as TextBox).Text = protocolType;
                        }

                        //read special BACNET registers
                        if (registers[string.Format(RegisterAddress.BACNET_DEVICE_ID_LO.ToString())].status == RegisterStatus.Unblocked &&
                            registers[string.Format(RegisterAddress.BACNET_DEVICE_ID_HI.ToString())].status == RegisterStatus.Unblocked)
                        {
                            // HI forms the upper 16 bits and LO the lower. For example, HI 18 and
                            // LO 54919 give 1234567.
                            uint number = (((uint)(ushort)registers[string.Format(RegisterAddress.BACNET_DEVICE_ID_HI.ToString())].value << 16) + (ushort)registers[string.Format(RegisterAddress.BACNET_DEVICE_ID_LO.ToString())].value);

                            // All-ones means the device uses its default ID, which is shown as
                            // base plus DIP value (for example 826000 + 5 = 826005) rather than
                            // 4294967295.
                            if (number == 0xffffffff)
                            {

                                (controls.Find("BacnetId", true)[0] as TextBox).Text = ((isBacNetSlave ? 826126 : 826000) + (ushort)registers[string.Format(RegisterAddress.ADDR_DIP_BACNET.ToString())].value).ToString();
                            }
                            else
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = number.ToString();
                        }

                        break;
                }
            }

            // Lets user-driven change handlers run again.
            silentUpdate = false;
        }

        /// <summary>
        /// Copies the current editor contents into the special registers after the base reads its
        /// own controls, without changing any status.
        /// </summary>
        protected override void readControls()
        {
            // The base runs first, so its registers are read before the IP page values are added.
            base.readControls();

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controls = getControls().Controls;

                // Every key needs a control of the same name, since Find(...)[0] throws when none
                // exists.
                if (devInterface != DeviceInterface.BACNET)
                {
                    // The keys are copied into a list so the loop can store entries back into the
                    // dictionary without enumerating it directly.
                    foreach (string key in new List<string>(specialRegisters.Keys))
                    {
                        SpecialReg sreg = specialRegisters[key];

                        // Text boxes contribute their raw text, including the read-only MAC box,
                        // and no format check is made here.
                        if (controls.Find(key, true)[0] is TextBox)
                        {
                            sreg.value = (controls.Find(key, true)[0] as TextBox).Text;
                        }
                        else if (controls.Find(key, true)[0] is CheckBox)
                        {
                            // The check box is written as "1" or "0", matching what the update
                            // methods expect.
                            sreg.value = ((controls.Find(key, true)[0] as CheckBox).Checked ? "1" : "0");
                        }

                        specialRegisters[key] = sreg;
                    }
                }
            }
        }
    }
}
