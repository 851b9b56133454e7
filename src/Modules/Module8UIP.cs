/*
 * Extends the 8U module with a network settings page: over TCP or USB it adds an "IP
 * Configuration" tab whose editable controls are named after keys in specialRegisters, so the
 * refresh and read loops can pair each key with its control by name. Edits flow from the controls
 * into specialRegisters through the Enter/Leave and CheckedChanged handlers, which mark a register
 * Blocked while it is being edited and Changed once its value differs. updateControls writes
 * device values only into controls whose register is Unblocked, while updateControlsPageByPage
 * writes every non-null value. Every refresh takes the firmware version from the high byte of
 * MODULE_TYPE_VERSION, and that version enables the error check box and the UCI fields.
 * silentUpdate is raised around each refresh so that values set from code are not taken as user
 * edits, and a changed field turns the reload button red until a reload clears the marks.
 */
using MixConfigurator.Communication;
using MixConfigurator.Widgets.Components;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.BACnet;
using System.Threading;
using System.Windows.Forms;

namespace MixConfigurator.Modules {
    public class Module8UIP : Module8U {
        /// <summary>
        /// Created with the object, so it exists before createSpecialControls configures it and
        /// before any refresh sets its Enabled state. Its Name "CF" ties it to the CF special
        /// register.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();

        /// <summary>
        /// Starts as 0.0, so every version check below fails until a refresh has parsed
        /// MODULE_TYPE_VERSION.
        /// </summary>
        private Version version = new Version();

        /// <summary>
        /// Registers come before controls in each constructor. The page built by
        /// createSpecialControls is then matched to these register keys by name.
        /// </summary>
        public Module8UIP(USB usb)
            : base(usb, true) {
            createSpecialRegisters();
            createSpecialControls();
        }

        public Module8UIP(byte addr, TCP tcp)
            : base(addr, tcp, true) {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// Unlike the other two constructors, this one adds no special registers. Only the controls
        /// step runs, and it builds the page only for TCP or USB.
        /// </summary>
        public Module8UIP(BacNode type, BacnetClient comm)
            : base(type, comm, true) {
            createSpecialControls();
        }

        /// <summary>
        /// Static so the id and name can be read without a module instance. The instance getName
        /// returns the same text as getStaticString.
        /// </summary>
        public static byte getId() {
            return 94;
        }

        public override string getName() {
            return "8U-IP";
        }

        public static string getStaticString() {
            return "8U-IP";
        }

        /// <summary>
        /// Adds the Modbus address register and ten network special registers for every interface
        /// except RTU. Each is created with the same arguments and a null value, and the refresh
        /// loops skip a null value until the device has filled it in.
        /// </summary>
        protected void createSpecialRegisters() {
            if (this.devInterface != DeviceInterface.RTU) {
                // Read-only register whose value is shown in the deviceModbusAddress box on each
                // refresh. Both refresh methods call ToString on it directly.
                this.registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(2, 1, RegisterSize.u16, RegisterType.RO, null, false));
                // Every key from here to CF must match the Name of a control on the page, because
                // the refresh and read loops look controls up by key and take element [0].
                this.specialRegisters.Add("IP", new SpecialReg(2, null));
                this.specialRegisters.Add("SN", new SpecialReg(2, null));
                this.specialRegisters.Add("GW", new SpecialReg(2, null));
                this.specialRegisters.Add("MAC", new SpecialReg(2, null));
                this.specialRegisters.Add("MP", new SpecialReg(2, null));
                this.specialRegisters.Add("HP", new SpecialReg(2, null));
                this.specialRegisters.Add("CT", new SpecialReg(2, null));
                this.specialRegisters.Add("RT", new SpecialReg(2, null));
                this.specialRegisters.Add("BP", new SpecialReg(2, null));
                this.specialRegisters.Add("CF", new SpecialReg(2, null));
            }
        }

        /// <summary>
        /// Builds the "IP Configuration" tab only for TCP or USB. Each row places a label in column
        /// 0 and its control in column 1, and rowCount advances only after the control is added, so
        /// the two share one row.
        /// </summary>
        protected void createSpecialControls() {
            Control controls = getControls();
            // Requires the base controls to contain a control named "TabControl"; if none is
            // found, indexing [0] throws.
            TabControl control = controls.Controls.Find("TabControl", true)[0] as TabControl;
            if (this.devInterface == DeviceInterface.TCP || this.devInterface == DeviceInterface.USB) {
                // Row cursor that each block advances. Header and spacer labels take a whole row,
                // and the reload row also uses column 2.
                byte rowCount = 0;
                TabPage configSlavePage = new MixConfigurator.Widgets.Components.FocusableTabPage();
                configSlavePage.Name = "tpNETCONFIG";
                configSlavePage.Text = "IP Configuration";
                control.TabPages.Add(configSlavePage);
                TableLayoutPanel tlpNETCONFIG = new MixConfigurator.Widgets.Components.FocusableTableLayoutPanel();
                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;
                // The third column holds only the reload info label. All columns size themselves
                // to their contents.
                tlpNETCONFIG.ColumnCount = 3;
                for (int i = 0; i < tlpNETCONFIG.ColumnCount; i++) {
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }
                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);

                tlpNETCONFIG.RowCount = 16;
                for (int i = 0; i < tlpNETCONFIG.RowCount; i++) {
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }
                // Network Configuration
                Label lblNetworkConfiguration = new Label();
                lblNetworkConfiguration.AutoSize = true;
                lblNetworkConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkConfiguration.Text = "Network Configuration";
                lblNetworkConfiguration.TextAlign = ContentAlignment.MiddleCenter;
                // Header rows span the label and value columns.
                tlpNETCONFIG.SetColumnSpan(lblNetworkConfiguration, 2);
                tlpNETCONFIG.Controls.Add(lblNetworkConfiguration, 0, rowCount++);
                // IP ADDRESS
                Label lblIpAddress = new Label();
                lblIpAddress.AutoSize = true;
                lblIpAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblIpAddress.Text = "Ip Address";
                lblIpAddress.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblIpAddress, 0, rowCount);

                BackColorChangingTextBox ip = new BackColorChangingTextBox();
                ip.AutoSize = true;
                ip.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ip.ReadOnly = false;
                // The Name is the special register key used by textBoxEnter, textBoxLeave and the
                // refresh loops. The text shown here is only a placeholder until a refresh
                // overwrites it.
                ip.Name = "IP";
                ip.Text = "192.168.1.123";
                ip.MaxLength = 15;
                ip.Enter += this.textBoxEnter;
                ip.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(ip, 1, rowCount++);
                //Mask
                Label lblSUBNETMASK = new Label();
                lblSUBNETMASK.AutoSize = true;
                lblSUBNETMASK.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSUBNETMASK.Text = "Mask";
                lblSUBNETMASK.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSUBNETMASK, 0, rowCount);

                BackColorChangingTextBox SN = new BackColorChangingTextBox();
                SN.AutoSize = true;
                SN.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                SN.Name = "SN";
                SN.Text = "255.255.255.0";
                SN.MaxLength = 15;
                SN.Enter += this.textBoxEnter;
                SN.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(SN, 1, rowCount++);
                // Gateway
                Label lblGateway = new Label();
                lblGateway.AutoSize = true;
                lblGateway.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblGateway.Text = "Gateway";
                lblGateway.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblGateway, 0, rowCount);

                BackColorChangingTextBox GW = new BackColorChangingTextBox();
                GW.AutoSize = true;
                GW.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                GW.Name = "GW";
                GW.Text = "192.168.1.1";
                GW.MaxLength = 15;
                GW.Enter += this.textBoxEnter;
                GW.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(GW, 1, rowCount++);
                // MAC
                Label lblMac = new Label();
                lblMac.AutoSize = true;
                lblMac.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblMac.Text = "MAC Address";
                lblMac.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblMac, 0, rowCount);

                // Plain read-only TextBox with no Enter/Leave handlers, so MAC is shown from its
                // register but is never marked Changed by an edit. readControls still copies its
                // text back.
                TextBox MAC = new TextBox();
                MAC.AutoSize = true;
                MAC.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                MAC.Name = "MAC";
                MAC.Text = "00:1E:C0:AF:8E:D1";
                MAC.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(MAC, 1, rowCount++);
                // HTTP Port
                Label lblHttpPort = new Label();
                lblHttpPort.AutoSize = true;
                lblHttpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHttpPort.Text = "Http Port";
                lblHttpPort.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblHttpPort, 0, rowCount);

                BackColorChangingTextBox HP = new BackColorChangingTextBox();
                HP.AutoSize = true;
                HP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                HP.Name = "HP";
                HP.Text = "80";
                HP.MaxLength = 5;
                HP.Enter += this.textBoxEnter;
                HP.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(HP, 1, rowCount++);

                // Empty label used as a vertical gap; its own row is consumed.
                Label lblSpace = new Label();
                lblSpace.AutoSize = true;
                lblSpace.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSpace.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSpace, 0, rowCount++);
                // Protocol type
                Label lblProtocolType = new Label();
                lblProtocolType.AutoSize = true;
                lblProtocolType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblProtocolType.Text = "Protocol Type";
                lblProtocolType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblProtocolType, 0, rowCount);

                // Not named after a special register. updateControls fills it on page 2 from bits
                // 3 and 4 of CFG_PROTOCOL_TYPE.
                TextBox ProtocolType = new TextBox();
                ProtocolType.AutoSize = true;
                ProtocolType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ProtocolType.Name = "ProtocolType";
                ProtocolType.Text = "Unknown";
                ProtocolType.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(ProtocolType, 1, rowCount++);

                Label lblSpace2 = new Label();
                lblSpace2.AutoSize = true;
                lblSpace2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSpace2.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSpace2, 0, rowCount++);

                // Modbus Configuration
                Label lblNetworkConfiguration2 = new Label();
                lblNetworkConfiguration2.AutoSize = true;
                lblNetworkConfiguration2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkConfiguration2.Text = "Modbus Configuration";
                lblNetworkConfiguration2.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lblNetworkConfiguration2, 2);
                tlpNETCONFIG.Controls.Add(lblNetworkConfiguration2, 0, rowCount++);

                // MODBUS TCP PORT
                Label lblMODBUSTCP = new Label();
                lblMODBUSTCP.AutoSize = true;
                lblMODBUSTCP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblMODBUSTCP.Text = "Modbus TCP Port";
                lblMODBUSTCP.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblMODBUSTCP, 0, rowCount);

                BackColorChangingTextBox MP = new BackColorChangingTextBox();
                MP.AutoSize = true;
                MP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                MP.Name = "MP";
                MP.Text = "502";
                MP.MaxLength = 5;
                MP.Enter += this.textBoxEnter;
                MP.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(MP, 1, rowCount++);
                // Modbus address
                Label lblModbusAddress = new Label();
                lblModbusAddress.AutoSize = true;
                lblModbusAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusAddress.Text = "Modbus Address";
                lblModbusAddress.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblModbusAddress, 0, rowCount);

                // Filled from the MODBUS_DEVICE_ADDRESS register on each refresh. It is read-only
                // here and is not tied to any special register.
                TextBox modbusAddress = new TextBox();
                modbusAddress.AutoSize = true;
                modbusAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                modbusAddress.Name = "deviceModbusAddress";
                modbusAddress.Text = "1";
                modbusAddress.MaxLength = 3;
                modbusAddress.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(modbusAddress, 1, rowCount++);
                // CT
                Label lblCT = new Label();
                lblCT.AutoSize = true;
                lblCT.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblCT.Text = "Modbus TCP Timeout [s]";
                lblCT.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblCT, 0, rowCount);

                // Like the other BackColorChangingTextBox fields, the text is sent as entered.
                // Nothing in this class checks its range or format, and MaxLength only limits its
                // length.
                BackColorChangingTextBox CT = new BackColorChangingTextBox();
                CT.AutoSize = true;
                CT.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                CT.Name = "CT";
                CT.Text = "1000";
                CT.MaxLength = 10;
                CT.Enter += this.textBoxEnter;
                CT.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(CT, 1, rowCount++);
                // RT
                Label lblRT = new Label();
                lblRT.AutoSize = true;
                lblRT.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblRT.Text = "RS485 Timeout [ms]";
                lblRT.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblRT, 0, rowCount);

                BackColorChangingTextBox RT = new BackColorChangingTextBox();
                RT.AutoSize = true;
                RT.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                RT.Name = "RT";
                RT.Text = "1000";
                RT.MaxLength = 10;
                RT.Enter += this.textBoxEnter;
                RT.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(RT, 1, rowCount++);
                // Send modbus errors
                Label lblSendModbusErrors = new Label();
                lblSendModbusErrors.AutoSize = true;
                lblSendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSendModbusErrors.Text = "Send Modbus Errors";
                lblSendModbusErrors.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSendModbusErrors, 0, rowCount);


                this.sendModbusErrors.AutoSize = true;
                // Stays disabled until a refresh finds firmware version 4.0 or later.
                this.sendModbusErrors.Enabled = false;
                this.sendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // "CF" is the special register key. The check box has no caption text; its label
                // sits in column 0.
                this.sendModbusErrors.Name = "CF";
                this.sendModbusErrors.Text = null;
                sendModbusErrors.CheckedChanged += (s, e) => {
                    // Refreshes set Checked from code while silentUpdate is raised. Returning here
                    // keeps that from marking CF as Changed.
                    if (this.silentUpdate)
                        return;
                    CheckBox checkBox = s as CheckBox;
                    // The check box maps to the string "1" or "0". The refresh methods read back
                    // only these two strings, and any other value leaves Checked as it was.
                    if (checkBox.Checked) {
                        SpecialReg sendModbusError = this.specialRegisters[checkBox.Name];
                        sendModbusError.value = "1";
                        sendModbusError.status = RegisterStatus.Changed;
                        this.specialRegisters[checkBox.Name] = sendModbusError;
                    }
                    if (!checkBox.Checked) {
                        SpecialReg sendModbusError = this.specialRegisters[checkBox.Name];
                        sendModbusError.value = "0";
                        sendModbusError.status = RegisterStatus.Changed;
                        this.specialRegisters[checkBox.Name] = sendModbusError;
                    }
                };
                tlpNETCONFIG.Controls.Add(sendModbusErrors, 1, rowCount++);
                // Space
                Label lblSpace3 = new Label();
                lblSpace3.AutoSize = true;
                lblSpace3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSpace3.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSpace3, 0, rowCount++);
                // BACNET Configuration
                Label lblBacnetConfiguration = new Label();
                lblBacnetConfiguration.AutoSize = true;
                lblBacnetConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetConfiguration.Text = "BACnet Configuration";
                lblBacnetConfiguration.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lblBacnetConfiguration, 2);
                tlpNETCONFIG.Controls.Add(lblBacnetConfiguration, 0, rowCount++);
                // BACNET ID
                Label lblBacnetId = new Label();
                lblBacnetId.AutoSize = true;
                lblBacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetId.Text = "BACnet Id";
                lblBacnetId.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblBacnetId, 0, rowCount);

                // Not a special register: the id is kept in the two 16-bit registers
                // BACNET_DEVICE_ID_LO and BACNET_DEVICE_ID_HI. This box therefore has its own
                // handlers rather than textBoxEnter and textBoxLeave.
                TextBox BACNETID = new BackColorChangingTextBox();
                BACNETID.AutoSize = true;
                BACNETID.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                BACNETID.Name = "BacnetId";
                BACNETID.ReadOnly = false;
                BACNETID.Text = "0";
                // Blocking both halves on focus stops updateControls from overwriting the box
                // while the user types. The Leave handler then sets both to Changed.
                BACNETID.Enter += (s, e) => {
                    Reg regLowBacnetId = this.registers["BACNET_DEVICE_ID_LO"];
                    regLowBacnetId.status = RegisterStatus.Blocked;
                    this.registers["BACNET_DEVICE_ID_LO"] = regLowBacnetId;
                    regLowBacnetId = this.registers["BACNET_DEVICE_ID_HI"];
                    regLowBacnetId.status = RegisterStatus.Blocked;
                    this.registers["BACNET_DEVICE_ID_HI"] = regLowBacnetId;
                };
                // Both halves are set to Changed on every Leave, even when the text is unchanged.
                // The split value is then written back to the registers.
                BACNETID.Leave += (s, e) => {
                    Reg regLowBacnetId = this.registers["BACNET_DEVICE_ID_LO"];
                    regLowBacnetId.status = RegisterStatus.Changed;
                    Reg regHighBacnetId = this.registers["BACNET_DEVICE_ID_HI"];
                    regHighBacnetId.status = RegisterStatus.Changed;
                    uint bacNetId = 0;
                    // On failure TryParse leaves bacNetId at 0 and isNumeric false. Text such as
                    // "abc" or an empty box therefore stores the default marker below.
                    bool isNumeric = uint.TryParse((s as TextBox).Text, out bacNetId);
                    try {
                        // An id equal to the default (826126 for a BACnet slave, else 826000, plus
                        // the DIP address) or non-numeric text stores 0xFFFF in both halves, which
                        // updateControls shows as the default. Any other id throws on purpose so
                        // that the catch splits it, and an exception while computing the default
                        // also lands there.
                        if (bacNetId == ((this.isBacNetSlave) ? 826126u : 826000u) + (ushort)this.registers["ADDR_DIP_BACNET"].value || isNumeric == false) {
                            regLowBacnetId.value = (ushort)0xFFFF;
                            regHighBacnetId.value = (ushort)0xFFFF;
                        }
                        else
                            throw new Exception();
                    }
                    catch (Exception) {
                        // Splits the id into low and high words. Example: 900000 gives LO = 900000
                        // & 0xFFFF = 48032 and HI = 900000 >> 16 = 13.
                        regLowBacnetId.value = (ushort)(bacNetId & 0xFFFF);
                        regHighBacnetId.value = (ushort)((bacNetId >> 16) & 0xFFFF);
                    }
                    this.registers["BACNET_DEVICE_ID_LO"] = regLowBacnetId;
                    this.registers["BACNET_DEVICE_ID_HI"] = regHighBacnetId;
                };
                tlpNETCONFIG.Controls.Add(BACNETID, 1, rowCount++);
                // BACNET PORT
                Label lblBacnetPort = new Label();
                lblBacnetPort.AutoSize = true;
                lblBacnetPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetPort.Text = "BACnet UDP Port";
                lblBacnetPort.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblBacnetPort, 0, rowCount);

                BackColorChangingTextBox BP = new BackColorChangingTextBox();
                BP.AutoSize = true;
                BP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                BP.Name = "BP";
                BP.ReadOnly = false;
                BP.Text = "47808";
                BP.MaxLength = 10;
                BP.Enter += this.textBoxEnter;
                BP.Leave += this.textBoxLeave;
                tlpNETCONFIG.Controls.Add(BP, 1, rowCount++);
                // Reload Settings
                Button btnReload = new Button();
                btnReload.AutoSize = true;
                btnReload.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                btnReload.Name = "reloadSettingsIP";
                btnReload.Text = "Reload Settings";

                // Reload needs the pending values on the device first. When online mode is off,
                // the handler offers a forced write and waits for it to finish before calling
                // reloadModule.
                btnReload.Click += (s, e) => {
                    if (!this.onlineSwitch.Checked) {
                        if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?",
                            "Online Mode",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning)
                            == DialogResult.Yes) {
                            // Only one read/write run may be active. If the worker is already
                            // busy, the user is told to retry and nothing is reloaded.
                            if (!this.readWriteWorker.IsBusy) {
                                this.readWriteWorker.RunWorkerAsync(1);
                                // reloadModule runs once the write has finished.
                                while (this.readWriteWorker.IsBusy) {
                                    // Pumping messages keeps the UI responsive and lets the
                                    // worker's completion events run during the wait. The 10 ms
                                    // sleep keeps the loop from spinning at full speed.
                                    Application.DoEvents();
                                    Thread.Sleep(10);
                                }
                            }
                            else {
                                MessageBox.Show("Another read/write operation in progress. Please try again.",
                                                       "Error",
                                                       MessageBoxButtons.OK,
                                                       MessageBoxIcon.Error);
                                return;
                            }
                        }
                        else {
                            MessageBox.Show("Reload module action aborted.",
                                                       "Abort",
                                                       MessageBoxButtons.OK,
                                                       MessageBoxIcon.Information);
                            return;
                        }
                    }
                    // Reached directly when online mode is on, or after the forced write has
                    // finished.
                    this.reloadModule();
                    // Reset any possible red signs after reload
                    foreach (Control controlInSettings in tlpNETCONFIG.Controls) {
                        if (controlInSettings is TextBox)
                            (controlInSettings as TextBox).ForeColor = Color.Black;
                    }
                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;
                    (this.getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };
                // The button and the info label share the last row. The label in column 2 is what
                // textBoxLeave fills in after an edit.
                tlpNETCONFIG.Controls.Add(btnReload, 1, rowCount);

                Label label = new Label();
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Left;
                label.Name = "reloadIPSettingsInfoLabel";
                label.Text = string.Empty;
                label.ForeColor = Color.Red;
                tlpNETCONFIG.Controls.Add(label, 2, rowCount++);

                configSlavePage.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Blocks the register while its box has focus so a refresh cannot overwrite the text being
        /// typed. It also stores the text in oldValue so textBoxLeave can tell whether anything
        /// changed.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e) {
            TextBox textbox = sender as TextBox;
            SpecialReg specialRegisterToBlock = this.specialRegisters[textbox.Name];
            specialRegisterToBlock.status = RegisterStatus.Blocked;
            this.specialRegisters[textbox.Name] = specialRegisterToBlock;
            this.oldValue = textbox.Text;
        }

        /// <summary>
        /// Compares the text with the value saved on Enter. A difference marks the register
        /// Changed, copies the text in and flags the reload button; the same text returns the
        /// register to Unblocked.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e) {
            // While a refresh is setting control values, the handler returns at once and the
            // register keeps the status Enter gave it.
            if (this.silentUpdate)
                return;
            TextBox textbox = sender as TextBox;
            if (!textbox.Text.Equals(oldValue)) {
                SpecialReg specRegToSet = this.specialRegisters[textbox.Name];
                specRegToSet.status = RegisterStatus.Changed;
                specRegToSet.value = textbox.Text;
                this.specialRegisters[textbox.Name] = specRegToSet;
                // Red text marks which fields still await a reload. The reload button handler
                // turns them all back to black.
                textbox.ForeColor = Color.Red;
                Control.ControlCollection controls = this.getControls().Controls;
                (controls.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controls.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";
                (this.getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            }
            else {
                // Unblocked lets the next updateControls refresh write device values into this box
                // again.
                SpecialReg specRegToUnblock = this.specialRegisters[textbox.Name];
                specRegToUnblock.status = RegisterStatus.Unblocked;
                this.specialRegisters[textbox.Name] = specRegToUnblock;
            }
        }

        /// <summary>
        /// Page-by-page refresh: after the base class, updates version-dependent state and then
        /// writes every non-null special register into its control, whatever its status.
        /// </summary>
        protected override void updateControlsPageByPage(int page) {
            base.updateControlsPageByPage(page);
            // Raised so that the CheckedChanged and Leave handlers ignore the changes made below.
            // It is lowered again at the end of the method.
            this.silentUpdate = true;
            if (this.devInterface == DeviceInterface.TCP || this.devInterface == DeviceInterface.USB) {
                Control.ControlCollection controls = this.getControls().Controls;
                
                // The high byte of MODULE_TYPE_VERSION holds the version times ten. Example:
                // 0x2A05 gives 0x2A00 >> 8 = 42 and version "4.2"; 0x2300 gives 35 and "3.5".
                int intVersion = (((int)(ushort)this.registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8);
                this.version = new Version(String.Format("{0}.{1}", intVersion / 10, intVersion % 10));

                // Example: version 4.2 enables the check box, and 3.5 leaves it disabled.
                this.sendModbusErrors.Enabled = this.version >= new Version("4.0");

                // The UCI boxes, numbered 1 to noOfUI, can be edited only from firmware 4.0 on.
                // Each must exist on the page, or indexing [0] throws.
                for (byte i = 1; i <= this.noOfUI; ++i) {
                    (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = (this.version >= new Version("4.0")) ? false : true;
                }

                if (this.devInterface != DeviceInterface.RTU) {
                    // The keys are copied into a list first because entries in specialRegisters
                    // are replaced while looping. The loop covers every key, including any added
                    // by the base class, so each key needs a control with that name.
                    foreach (string specialRegisterName in new List<string>(specialRegisters.Keys)) {
                        // A null value means the device has not supplied this register yet, so the
                        // control keeps its current text.
                        if (specialRegisters[specialRegisterName].value == null) {                   
                            continue;
                        }
                        else if (controls.Find(specialRegisterName, true)[0] is TextBox) {
                            (controls.Find(specialRegisterName, true)[0] as TextBox).Text = specialRegisters[specialRegisterName].value.ToString();
                            continue;
                        }
                        else if (controls.Find(specialRegisterName, true)[0] is CheckBox) {
                            // Values other than "1" or "0" leave the check box unchanged.
                            if ((specialRegisters[specialRegisterName].value.ToString()) == "1")
                                (controls.Find(specialRegisterName, true)[0] as CheckBox).Checked = true;
                            else if ((specialRegisters[specialRegisterName].value.ToString()) == "0")
                                (controls.Find(specialRegisterName, true)[0] as CheckBox).Checked = false;
                        }
                    }
                }
                (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = this.registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
            }
            this.silentUpdate = false;
        }

        /// <summary>
        /// Per-page refresh. Page 0 updates the UCI boxes and page 2 the network page, and in both
        /// cases only registers that are Unblocked, so fields being edited or holding changes are
        /// kept.
        /// </summary>
        protected override void updateControls(int pageId) {
            base.updateControls(pageId);

            this.silentUpdate = true;
            Control.ControlCollection controls = this.getControls().Controls;
            if (this.devInterface == DeviceInterface.TCP || this.devInterface == DeviceInterface.USB) {
                // Same derivation as in updateControlsPageByPage: the high byte divided into major
                // and minor digits, so 40 becomes 4.0.
                int intVersion = (((int)(ushort)this.registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8);
                this.version = new Version(String.Format("{0}.{1}", intVersion / 10, intVersion % 10));

                this.sendModbusErrors.Enabled = this.version >= new Version("4.0");

                for (byte i = 1; i <= this.noOfUI; ++i) {
                    (controls.Find(String.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = (this.version >= new Version("4.0")) ? false : true;
                }

                switch (pageId) {
                    case 0: {
                            // Before 4.0 the UCI boxes are read-only and are not refreshed from
                            // their special registers.
                            if (this.version >= new Version("4.0")) {
                                for (byte i = 1; i <= this.noOfUI; ++i) {
                                    // Only Unblocked entries are written. A box with focus
                                    // (Blocked) or unsent edits (Changed) keeps what the user
                                    // typed.
                                    if (specialRegisters[String.Format("UCI{0}",i)].status == RegisterStatus.Unblocked) {
                                        ((controls.Find(String.Format("UCI{0}",i), true)[0] as TextBox)).Text = specialRegisters[String.Format("UCI{0}", i)].value.ToString();
                                    }
                                }
                            }
                            break;
                        };
                    case 2: {
                            // Same name-matched write as the page-by-page refresh, but limited to
                            // Unblocked registers.
                            foreach (string specialRegisterName in new List<string>(this.specialRegisters.Keys)) {
                                if (this.specialRegisters[specialRegisterName].status == RegisterStatus.Unblocked) {
                                    if (specialRegisters[specialRegisterName].value == null)
                                        continue;
                                    if (controls.Find(specialRegisterName, true)[0] is TextBox) {
                                        ((controls.Find(specialRegisterName, true)[0]) as TextBox).Text = this.specialRegisters[specialRegisterName].value.ToString();
                                        continue;
                                    }
                                    if (controls.Find(specialRegisterName, true)[0] is CheckBox) {
                                        if ((specialRegisters[specialRegisterName].value.ToString()) == "1")
                                            (controls.Find(specialRegisterName, true)[0] as CheckBox).Checked = true;
                                        else if ((specialRegisters[specialRegisterName].value.ToString()) == "0")
                                            (controls.Find(specialRegisterName, true)[0] as CheckBox).Checked = false;
                                    }
                                }
                            }
                            (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = this.registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
                            // Skipped while the device has not reported a protocol type, so the
                            // box keeps its last text.
                            if (this.registers["CFG_PROTOCOL_TYPE"].value != null) {
                                ushort protocolType = (ushort)this.registers["CFG_PROTOCOL_TYPE"].value;
                                this.isBacNetSlave = false;
                                string protocolTypeValue = "";
                                // Bits 3 and 4 select the mode. Example: 0x18 gives (0x18 >> 3) &
                                // 3 = 3, which is shown as BACnet and sets isBacNetSlave, and that
                                // flag chooses the 826126 base in the BacnetId handlers.
                                switch ((protocolType >> 3) & 3) {
                                    case 0:
                                        protocolTypeValue = "Modbus RTU";
                                        break;
                                    case 1:
                                        protocolTypeValue = "BACnet";
                                        break;
                                    case 2:
                                        protocolTypeValue = "Modbus ASCII";
                                        break;
                                    case 3:
                                        protocolTypeValue = "BACnet";
                                        this.isBacNetSlave = true;
                                        break;
                                    default:
                                        protocolTypeValue = "Unknown";
                                        break;
                                }
                                (controls.Find("ProtocolType", true)[0] as TextBox).Text = protocolTypeValue;
                            }
                            // Skipped while either half is Blocked or Changed, so an id being
                            // typed or not yet sent is not overwritten.
                            if (this.registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked
                                && this.registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked) {
                                // HI and LO are joined back into one 32-bit id. Both at 0xFFFF
                                // gives uint.MaxValue, which the next lines show as the default
                                // id (826126 for a BACnet slave, else 826000) plus the DIP address.
                                uint bacNetId = ((uint)(ushort)this.registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)this.registers["BACNET_DEVICE_ID_LO"].value;
                                // The 0xFFFF/0xFFFF marker is shown as the default id. Example: a
                                // non-slave with DIP address 7 shows 826007.
                                if (bacNetId == uint.MaxValue) {
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = (((this.isBacNetSlave) ? 826126u : 826000u) + (ushort)this.registers["ADDR_DIP_BACNET"].value).ToString();
                                }
                                else
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = bacNetId.ToString();
                            }
                            break;
                        };
                }
            }
            this.silentUpdate = false;
        }

        /// <summary>
        /// Copies the current control contents back into specialRegisters before a write. Text
        /// boxes supply their text and the check box supplies "1" or "0"; register status is left
        /// as the handlers set it.
        /// </summary>
        protected override void readControls() {
            base.readControls();
            if (this.devInterface == DeviceInterface.TCP || this.devInterface == DeviceInterface.USB) {
                Control.ControlCollection controls = this.getControls().Controls;
                if (this.devInterface != DeviceInterface.RTU) {
                    // Copies the keys for the same reason as the refresh loops. Here a null value
                    // is not skipped, so every key gets its control's current text.
                    foreach (string specialRegisterName in new List<string>(specialRegisters.Keys)) {
                        SpecialReg specialRegister = this.specialRegisters[specialRegisterName];
                        if (controls.Find(specialRegisterName, true)[0] is TextBox)
                            specialRegister.value = (controls.Find(specialRegisterName, true)[0] as TextBox).Text;

                        else if (controls.Find(specialRegisterName, true)[0] is CheckBox)
                            specialRegister.value = (controls.Find(specialRegisterName, true)[0] as CheckBox).Checked ? "1" : "0";
                        // The entry is written back even when its control is neither a TextBox nor
                        // a CheckBox, in which case its value stays as it was.
                        specialRegisters[specialRegisterName] = specialRegister;
                    }
                }
            }
        }
    }
}
