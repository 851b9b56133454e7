/*
 * Adds the IP variant of the 4U4A module: extra network registers, an "IP Configuration" tab for
 * TCP and USB connections, and the logic that keeps that tab and the registers in step.
 * createSpecialRegisters adds the special-register entries, and createSpecialControls creates
 * controls whose Name equals each entry's key. Enter and Leave handlers move an entry's status
 * between Blocked, Changed and Unblocked. The update methods copy register values into the
 * controls while silentUpdate is set, and readControls copies control contents back. The firmware
 * version, taken from the high byte of MODULE_TYPE_VERSION, decides whether the Modbus-errors
 * checkbox and the UCI/ACI fields can be edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Xml.XPath;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Each override below calls the matching Module4U4A method first and then handles only the
    /// network tab and the version-gated fields.
    /// </summary>
    public class Module4U4AHIP : Module4U4A
    {
        /// <summary>
        /// Tied to the special register "CF" through its Name. It stays disabled until an update
        /// call decodes a firmware version of 4.0 or higher.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();
        /// <summary>
        /// Holds the firmware version decoded by the most recent update call. A parameterless
        /// Version is 0.0, which is below the 4.0 threshold, so the gated fields start out locked.
        /// </summary>
        Version version = new Version();

        /// <summary>
        /// The registers are added before the controls, which take their Names from the same keys.
        /// </summary>
        public Module4U4AHIP(Communication.USB usb) : base(usb, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        public Module4U4AHIP(byte addr, Communication.TCP tcp)
            : base(addr, tcp, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// Skips createSpecialRegisters. createSpecialControls builds the tab only for TCP and USB,
        /// so a module opened over BACnet gets neither the network entries nor the IP tab.
        /// </summary>
        public Module4U4AHIP(BacNode type, System.IO.BACnet.BacnetClient comm) : base(type, comm, true)
        {
            createSpecialControls();
        }

        /// <summary>
        /// Uses `new` to hide the base static method, so this variant reports 96 when called
        /// through its own type.
        /// </summary>
        public static new byte getId()
        {
            return 96;
        }

        public override string getName()
        {
            return "4U4A-H-IP";
        }

        /// <summary>
        /// Returns the same text as getName, and can be called without an instance.
        /// </summary>
        public static new string getStaticString()
        {
            return "4U4A-H-IP";
        }

        // REGISTERS
        protected void createSpecialRegisters()
        {
            // The Modbus address register and all ten network entries exist only for non-BACnet
            // interfaces.
            if(devInterface != DeviceInterface.BACNET)
            {
                // 4u4a-ip add modbus address register
                registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(3, (ushort)1, RegisterSize.u16, RegisterType.RO, null, false));

                // Each key from IP through CF matches the Name of a control built in
                // createSpecialControls. The null value makes the update loops skip the entry, so
                // the control keeps its default text until a value is read. The first argument, 3,
                // is the same number as the page case in updateControls that refreshes these
                // entries.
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

        // CONTROLS
        protected void createSpecialControls()
        {
            // Find searches all nested controls and takes the first match, so the base form must
            // already contain a control named "TabControl". An empty result would throw here.
            Control form = getControls();
            TabControl tbC = form.Controls.Find("TabControl", true)[0] as TabControl;

            // USB and TCP connections get the tab. The BACnet constructor reaches this method too,
            // but it adds nothing.
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // The row cursor: a label is placed at row i and its field at i++, so each label
                // and its field share a row.
                int i = 0;
                // create tab
                TabPage tpNETCONFIG = new Widgets.Components.FocusableTabPage();
                tpNETCONFIG.Name = "tpNETCONFIG";
                tpNETCONFIG.Text = "IP Configuration";
                tbC.TabPages.Add(tpNETCONFIG);
                // create table layout
                TableLayoutPanel tlpNETCONFIG = new Widgets.Components.FocusableTableLayoutPanel();
                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;
                // Three auto-sized columns. Headers span columns 0 and 1, and column 2 holds only
                // the reload info label on the last row.
                tlpNETCONFIG.ColumnCount = 3;
                for (int x = 0; x < tlpNETCONFIG.ColumnCount; x++)
                {
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }
                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);
                tlpNETCONFIG.RowCount = 16;
                for (int x = 0; x < tlpNETCONFIG.RowCount; x++)
                {
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                Label label;
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Network Configuration";
                label.TextAlign = ContentAlignment.MiddleCenter;
                // The section header spans both the label column and the field column.
                tlpNETCONFIG.SetColumnSpan(label, 2);
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Ip Address";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                // Editable network fields use BackColorChangingTextBox and are wired to
                // textBoxEnter and textBoxLeave. Those handlers look up specialRegisters by the
                // control's Name, so the Name must stay equal to its key.
                TextBox tbNetworkIp = new Widgets.Components.BackColorChangingTextBox();
                tbNetworkIp.AutoSize = true;
                tbNetworkIp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbNetworkIp.ReadOnly = false;
                tbNetworkIp.Name = "IP";
                tbNetworkIp.Text = "192.168.1.123";
                tbNetworkIp.MaxLength = 15;
                tbNetworkIp.Enter += textBoxEnter;
                tbNetworkIp.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkIp, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Mask";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbNetworkSubnetMask = new Widgets.Components.BackColorChangingTextBox();
                tbNetworkSubnetMask.AutoSize = true;
                tbNetworkSubnetMask.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbNetworkSubnetMask.Name = "SN";
                tbNetworkSubnetMask.Text = "255.255.255.0";
                tbNetworkSubnetMask.MaxLength = 15;
                tbNetworkSubnetMask.Enter += textBoxEnter;
                tbNetworkSubnetMask.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkSubnetMask, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Gateway";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbNetworkGateway = new Widgets.Components.BackColorChangingTextBox();
                tbNetworkGateway.AutoSize = true;
                tbNetworkGateway.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbNetworkGateway.Name = "GW";
                tbNetworkGateway.Text = "192.168.1.1";
                tbNetworkGateway.MaxLength = 15;
                tbNetworkGateway.Enter += textBoxEnter;
                tbNetworkGateway.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkGateway, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "MAC Address";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                // A plain read-only box with no Enter or Leave handlers. Because it is still named
                // "MAC", the update methods fill it and readControls copies its text back into the
                // MAC entry.
                TextBox tbNetworkMacAddress = new TextBox();
                tbNetworkMacAddress.AutoSize = true;
                tbNetworkMacAddress.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbNetworkMacAddress.Name = "MAC";
                tbNetworkMacAddress.Text = "00:1E:C0:AF:8E:D1";
                tbNetworkMacAddress.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tbNetworkMacAddress, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Http Port";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbNetworkPort = new Widgets.Components.BackColorChangingTextBox();
                tbNetworkPort.AutoSize = true;
                tbNetworkPort.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbNetworkPort.Name = "HP";
                tbNetworkPort.Text = "80";
                // Five characters covers every TCP port number up to 65535.
                tbNetworkPort.MaxLength = 5;
                tbNetworkPort.Enter += textBoxEnter;
                tbNetworkPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkPort, 1, i++);

                // An empty label acts as a spacer row between sections.
                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Protocol Type";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                // "ProtocolType" is not a special-register key. This box is filled only by page 3
                // of updateControls, from bits of CFG_PROTOCOL_TYPE.
                TextBox textboxPT = new TextBox();
                textboxPT.AutoSize = true;
                textboxPT.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                textboxPT.Name = "ProtocolType";
                textboxPT.Text = "Unknown";
                textboxPT.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(textboxPT, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Modbus Configuration";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(label, 2);
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Modbus TCP Port";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbModbusTcpPort = new Widgets.Components.BackColorChangingTextBox();
                tbModbusTcpPort.AutoSize = true;
                tbModbusTcpPort.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbModbusTcpPort.Name = "MP";
                tbModbusTcpPort.Text = "502";
                tbModbusTcpPort.MaxLength = 5;
                tbModbusTcpPort.Enter += textBoxEnter;
                tbModbusTcpPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbModbusTcpPort, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Modbus Address";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                // Not a special-register key. It shows MODBUS_DEVICE_ADDRESS, and readControls
                // does not copy it back.
                TextBox tbModbusAddress = new TextBox();
                tbModbusAddress.AutoSize = true;
                tbModbusAddress.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbModbusAddress.Name = "deviceModbusAddress";
                tbModbusAddress.Text = "1";
                tbModbusAddress.MaxLength = 3;
                tbModbusAddress.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tbModbusAddress, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Modbus TCP Timeout [s]";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbModbusTcpTimeout = new Widgets.Components.BackColorChangingTextBox();
                tbModbusTcpTimeout.AutoSize = true;
                tbModbusTcpTimeout.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbModbusTcpTimeout.Name = "CT";
                tbModbusTcpTimeout.Text = "1000";
                tbModbusTcpTimeout.MaxLength = 10;
                tbModbusTcpTimeout.Enter += textBoxEnter;
                tbModbusTcpTimeout.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbModbusTcpTimeout, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "RS485 Timeout [ms]";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbRs485Timeout = new Widgets.Components.BackColorChangingTextBox();
                tbRs485Timeout.AutoSize = true;
                tbRs485Timeout.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbRs485Timeout.Name = "RT";
                tbRs485Timeout.Text = "1000";
                tbRs485Timeout.MaxLength = 10;
                tbRs485Timeout.Enter += textBoxEnter;
                tbRs485Timeout.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbRs485Timeout, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "Send Modbus Errors";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                sendModbusErrors.AutoSize = true;
                // Starts disabled. Both update methods enable it once the firmware version is 4.0
                // or higher.
                sendModbusErrors.Enabled = false;
                sendModbusErrors.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                sendModbusErrors.Name = "CF";
                sendModbusErrors.Text = null;
                // Stores the checkbox state as the string "1" or "0", the same form that
                // readControls writes and that the update loops compare against.
                sendModbusErrors.CheckedChanged += (s, e) =>
                {
                    // The update methods set Checked from the register while silentUpdate is true.
                    // Returning here keeps those refreshes from marking CF as Changed.
                    if (silentUpdate)
                        return;
                    CheckBox checkbox = s as CheckBox;
                    // The two tests are exclusive, so exactly one branch runs. Either way the
                    // entry is marked Changed.
                    if (checkbox.Checked)
                    {
                        SpecialReg reg = specialRegisters[checkbox.Name];
                        reg.value = "1";
                        reg.status = RegisterStatus.Changed;
                        specialRegisters[checkbox.Name] = reg;
                    }
                    if (!checkbox.Checked)
                    {
                        SpecialReg reg = specialRegisters[checkbox.Name];
                        reg.value = "0";
                        reg.status = RegisterStatus.Changed;
                        specialRegisters[checkbox.Name] = reg;
                    }
                };
                tlpNETCONFIG.Controls.Add(sendModbusErrors, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "BACnet Configuration";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(label, 2);
                tlpNETCONFIG.Controls.Add(label, 0, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "BACnet Id";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                // The BACnet ID is not a special register. It is split across the 16-bit registers
                // BACNET_DEVICE_ID_LO and BACNET_DEVICE_ID_HI, so it uses its own handlers instead
                // of textBoxEnter and textBoxLeave.
                TextBox tbBacnetId = new Widgets.Components.BackColorChangingTextBox();
                tbBacnetId.AutoSize = true;
                tbBacnetId.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbBacnetId.Name = "BacnetId";
                tbBacnetId.ReadOnly = false;
                tbBacnetId.Text = "0";
                // Blocks both halves while the box has focus. Page 3 of updateControls rewrites
                // the box only when both halves are Unblocked, so the typed text is not replaced
                // mid-edit.
                tbBacnetId.Enter += (s, e) =>
                {
                    Reg loReg = registers["BACNET_DEVICE_ID_LO"];
                    loReg.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = loReg;
                    Reg hiReg = registers["BACNET_DEVICE_ID_HI"];
                    hiReg.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = hiReg;
                };
                // Marks both halves Changed whether or not the text differs from before, and does
                // not check silentUpdate.
                tbBacnetId.Leave += (s, e) =>
                {
                    Reg loReg = registers["BACNET_DEVICE_ID_LO"];
                    loReg.status = RegisterStatus.Changed;
                    Reg hiReg = registers["BACNET_DEVICE_ID_HI"];
                    hiReg.status = RegisterStatus.Changed;

                    uint id = 0;
                    // When parsing fails, TryParse leaves id at 0. It rejects negative text and
                    // anything above 4294967295.
                    bool parseSuccess = UInt32.TryParse((s as TextBox).Text, out id);
                    // The else branch throws on purpose, so every other ID is stored by the catch
                    // block. Any exception from the ADDR_DIP_BACNET lookup or cast also ends up
                    // there.
                    try
                    {
                        // If parsing fails, or the ID equals the computed value (826126 for a
                        // slave, otherwise 826000, plus ADDR_DIP_BACNET), both halves become
                        // 0xFFFF. Page 3 reads 0xFFFFFFFF back and shows that same computed
                        // value.
                        if ((int)id == ((isBacNetSlave ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value) || !parseSuccess)
                        {
                            loReg.value = (ushort)0xFFFF;
                            hiReg.value = (ushort)0xFFFF;
                        }
                        else
                            throw new Exception();
                    }
                    catch (Exception)
                    {
                        // Splits the ID into two halves. For example, 100000 is 0x000186A0, so LO
                        // becomes 0x86A0 (34464) and HI becomes 0x0001.
                        loReg.value = (ushort)(id & 0xFFFF);
                        hiReg.value = (ushort)((id >> 16) & 0xFFFF);
                    }
                    // Both halves are written back to the dictionary with their new status and
                    // value.
                    registers["BACNET_DEVICE_ID_LO"] = loReg;
                    registers["BACNET_DEVICE_ID_HI"] = hiReg;
                };
                tlpNETCONFIG.Controls.Add(tbBacnetId, 1, i++);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                label.Text = "BACnet UDP Port";
                label.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(label, 0, i);
                TextBox tbBacnetPort = new Widgets.Components.BackColorChangingTextBox();
                tbBacnetPort.AutoSize = true;
                tbBacnetPort.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbBacnetPort.Name = "BP";
                tbBacnetPort.ReadOnly = false;
                tbBacnetPort.Text = "47808";
                tbBacnetPort.MaxLength = 10;
                tbBacnetPort.Enter += textBoxEnter;
                tbBacnetPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbBacnetPort, 1, i++);

                // The button goes in column 1 of the last row. The info label beside it, in column
                // 2, shares the same row index.
                Button button = new Button();
                button.AutoSize = true;
                button.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                button.Name = "reloadSettingsIP";
                button.Text = "Reload Settings";
                button.Click += (s, e) =>
                {
                    // With online mode off, the user must agree to a write before the reload. With
                    // it on, the reload runs straight away.
                    if (!onlineSwitch.Checked)
                    {
                        if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device "
                            + "before performing reload action. Do you want to write data to the device and then reload settings?",
                            "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Starts the write only if no other read or write is running.
                            // Otherwise it reports an error and returns without reloading.
                            if (!readWriteWorker.IsBusy)
                            {
                                // After starting the write, the UI thread keeps pumping messages
                                // until the worker finishes, and only then does reloadModule run.
                                readWriteWorker.RunWorkerAsync(1);
                                while (readWriteWorker.IsBusy)
                                {
                                    // DoEvents lets the worker's completion and other queued UI
                                    // messages run, including new user input, while the click
                                    // handler waits. Sleep(10) keeps the loop from spinning at
                                    // full speed.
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
                            // Answering No writes nothing and reloads nothing.
                            MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }

                    // After the reload, the markers that textBoxLeave set are cleared: field text
                    // turns black again, the button loses its warning text and color, and the info
                    // label is emptied.
                    reloadModule();
                    foreach (var col in tlpNETCONFIG.Controls)
                    {
                        TextBox tb = col as TextBox;
                        // BackColorChangingTextBox derives from TextBox, so every text box in the
                        // table turns black, read-only ones included.
                        if (col is TextBox)
                        {
                            tb.ForeColor = Color.Black;
                        }
                    }
                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;
                    (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };
                tlpNETCONFIG.Controls.Add(button, 1, i);

                label = new Label();
                label.AutoSize = true;
                label.Anchor = (AnchorStyles.Left);
                label.Name = "reloadIPSettingsInfoLabel";
                label.Text = string.Empty;
                label.ForeColor = Color.Red;
                tlpNETCONFIG.Controls.Add(label, 2, i++);

                tpNETCONFIG.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Blocks the entry while it is being edited, so page 3 refreshes skip it. The text is
        /// saved in the shared oldValue, which holds only the most recently entered box.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            SpecialReg reg = specialRegisters[tb.Name];
            reg.status = RegisterStatus.Blocked;
            specialRegisters[tb.Name] = reg;
            oldValue = tb.Text;
        }

        /// <summary>
        /// When silentUpdate is set, the method returns before any status change, so the entry
        /// keeps the Blocked status that textBoxEnter gave it.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate)
                return;

            TextBox tb = sender as TextBox;
            // If the text is unchanged, the status goes back to Unblocked, since updateControls
            // page 3 refreshes only Unblocked registers.
            if (!tb.Text.Equals(oldValue))
            {
                SpecialReg reg = specialRegisters[tb.Name];
                reg.status = RegisterStatus.Changed;
                reg.value = tb.Text;
                specialRegisters[tb.Name] = reg;
                tb.ForeColor = Color.Red;
                var controls = getControls().Controls;
                (controls.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controls.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";
                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            }
            else
            {
                SpecialReg reg = specialRegisters[tb.Name];
                reg.status = RegisterStatus.Unblocked;
                specialRegisters[tb.Name] = reg;
            }
        }

        // UPDATE CONTROLS PAGE BY PAGE
        protected override void updateControlsPageByPage(int page)
        {
            // The base update runs first. silentUpdate is then raised so the CF checkbox handler
            // ignores the Checked assignments below.
            base.updateControlsPageByPage(page);
            silentUpdate = true;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var controls = getControls().Controls;
                // The high byte encodes the version as tens and units. For example, 0x2800 gives
                // 40, which becomes "4.0", while 0x2300 gives 35, which becomes "3.5".
                int ver = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                version = new Version(string.Format("{0}.{1}", ver / 10, ver % 10));
                // The same 4.0 test makes the UCI and ACI boxes read-only on older firmware. The
                // loops need a control named UCI1 to UCI<noOfUI> and ACI1 to ACI<noOfAO>.
                sendModbusErrors.Enabled = version >= new Version("4.0");
                for (byte i = 1; i <= noOfUI; i++)
                {
                    (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = !(version >= new Version("4.0"));
                }
                for (byte i = 1; i <= noOfAO; i++)
                {
                    (controls.Find(String.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = !(version >= new Version("4.0"));
                }
                if (devInterface != DeviceInterface.BACNET)
                {
                    // Unlike page 3 of updateControls, this loop ignores status and overwrites
                    // even Blocked or Changed fields. The key list is copied first. Every key,
                    // including those the base class adds, needs a control with the same Name,
                    // because [0] on an empty Find result throws.
                    foreach (var regName in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                    {
                        if (specialRegisters[regName].value == null)
                            continue;
                        else if (controls.Find(regName, true)[0] is TextBox)
                        {
                            (controls.Find(regName, true)[0] as TextBox).Text = specialRegisters[regName].value.ToString();
                        }
                        else if (controls.Find(regName, true)[0] is CheckBox)
                        {
                            // A checkbox value other than "1" or "0" leaves Checked unchanged.
                            if (specialRegisters[regName].value.ToString() == "1")
                            {
                                (controls.Find(regName, true)[0] as CheckBox).Checked = true;
                            }
                            else if (specialRegisters[regName].value.ToString() == "0")
                            {
                                (controls.Find(regName, true)[0] as CheckBox).Checked = false;
                            }
                        }
                    }
                }
                (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
            }

            // Lowered again so later user clicks on the checkbox are recorded.
            silentUpdate = false;
        }

        // UPDATE CONTROLS
        protected override void updateControls(int pageId)
        {
            // Every refresh decodes the version again and reapplies the same 4.0 gating as
            // updateControlsPageByPage.
            base.updateControls(pageId);
            silentUpdate = true;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var controls = getControls().Controls;
                int ver = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                version = new Version(string.Format("{0}.{1}", ver / 10, ver % 10));
                sendModbusErrors.Enabled = version >= new Version("4.0");
                for (byte i = 1; i <= noOfUI; i++)
                {
                    (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = !(version >= new Version("4.0"));

                }
                for (byte i = 1; i <= noOfAO; i++)
                {
                    (controls.Find(String.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = !(version >= new Version("4.0"));
                }
                // Pages 0, 1 and 3 receive extra handling here. Any other page gets only what the
                // base method does.
                switch (pageId)
                {
                    case 0: // page 0
                        // The UCI values are shown only for firmware 4.0 or higher, and only for
                        // entries that are Unblocked, so a field being edited keeps its text.
                        if (version >= new Version("4.0"))
                        {
                            for (byte i = 1; i <= noOfUI; i++)
                            {
                                if (specialRegisters[String.Format("UCI{0}", i)].status == RegisterStatus.Unblocked)
                                {
                                    (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).Text = specialRegisters[String.Format("UCI{0}", i)].value.ToString();
                                }
                            }
                        }
                        break;
                    case 1: // page 1
                        if (version >= new Version("4.0"))
                        {
                            for (byte i = 1; i <= noOfAO; i++)
                            {
                                if (specialRegisters[String.Format("ACI{0}", i)].status == RegisterStatus.Unblocked)
                                {
                                    (controls.Find(String.Format("ACI{0}", i), true)[0] as TextBox).Text = specialRegisters[String.Format("ACI{0}", i)].value.ToString();
                                }
                            }
                        }
                        break;
                    case 3: // page 3
                        // Only Unblocked entries are copied into their controls. A focused field
                        // (Blocked) or an edited one (Changed) keeps what the user typed.
                        foreach (var regName in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                        {
                            if (specialRegisters[regName].value == null)
                                continue;
                            else if (specialRegisters[regName].status == RegisterStatus.Unblocked)
                            {
                                if (controls.Find(regName, true)[0] is TextBox)
                                {
                                    (controls.Find(regName, true)[0] as TextBox).Text = specialRegisters[regName].value.ToString();
                                }
                                else if (controls.Find(regName, true)[0] is CheckBox)
                                {
                                    if (specialRegisters[regName].value.ToString() == "1")
                                    {
                                        (controls.Find(regName, true)[0] as CheckBox).Checked = true;
                                    }
                                    else if (specialRegisters[regName].value.ToString() == "0")
                                    {
                                        (controls.Find(regName, true)[0] as CheckBox).Checked = false;
                                    }
                                }
                            }
                        }
                        (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

                        // Bits 3 and 4 choose the protocol. For example, 0x18 gives 3, which means
                        // BACnet with isBacNetSlave set, and 0x08 gives 1, which means BACnet.
                        // isBacNetSlave is cleared first so only case 3 sets it. Decoding this
                        // before the BACnet ID below means the default ID uses the current value.
                        if (registers["CFG_PROTOCOL_TYPE"].value != null)
                        {
                            ushort pt = (ushort)registers["CFG_PROTOCOL_TYPE"].value;
                            isBacNetSlave = false;
                            string PTtype = "";
                            switch ((pt & (0b11 << 3)) >> 3)
                            {
                                case 0: PTtype = "Modbus RTU"; break;
                                case 1: PTtype = "BACnet"; break;
                                case 2: PTtype = "Modbus ASCII"; break;
                                case 3: PTtype = "BACnet"; isBacNetSlave = true; break;
                                default: PTtype = "Unknown"; break;
                            }
                            (controls.Find("ProtocolType", true)[0] as TextBox).Text = PTtype;
                        }

                        // The ID box is rewritten only when neither half is blocked by focus or
                        // marked Changed by its Leave handler.
                        if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                        {
                            // update bacnet id and check status
                            uint id = (((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value) << 16) + ((ushort)registers["BACNET_DEVICE_ID_LO"].value);
                            // All ones is displayed as the same default the Leave handler uses:
                            // 826126 for a slave, otherwise 826000, plus the DIP value.
                            if (id == 0xFFFFFFFF)
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = ((isBacNetSlave ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value).ToString();
                            else (controls.Find("BacnetId", true)[0] as TextBox).Text = id.ToString();
                        }
                        break;
                    default: break;
                }
            }

            silentUpdate = false;
        }

        // READ CONTROLS
        protected override void readControls()
        {
            // Copies each special-register control back into its entry's value: text boxes give
            // their raw Text, and checkboxes give "1" or "0". Status is left untouched. As in the
            // update loops, each key needs a control with the matching Name.
            base.readControls();

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var controls = getControls().Controls;

                if (devInterface != DeviceInterface.BACNET)
                {
                    // update spreg-s
                    foreach (string regName in new System.Collections.Generic.List<string>(specialRegisters.Keys))
                    {
                        // The entry is read, changed and written back to the dictionary. The key
                        // list is copied so these writes do not alter the collection being
                        // enumerated.
                        SpecialReg reg = specialRegisters[regName];
                        if (controls.Find(regName, true)[0] is TextBox)
                        {
                            reg.value = (controls.Find(regName, true)[0] as TextBox).Text;
                        }
                        else if (controls.Find(regName, true)[0] is CheckBox)
                        {
                            reg.value = (controls.Find(regName, true)[0] as CheckBox).Checked ? "1" : "0";
                        }
                        specialRegisters[regName] = reg;
                    }
                }
            }
        }
    }
}
