/*
 * Adds an IP, Modbus and BACnet configuration tab to a 4I4O module when it is reached over TCP or
 * USB, and keeps that tab in step with the module's registers. The constructors first add named
 * special registers, then build the tab; each editable control is named after its special-register
 * key, and all later lookups rely on that match. Enter and Leave handlers mark an entry Blocked
 * while it is edited and Changed after an edit, so the refresh overrides leave edits alone. The
 * refresh overrides copy values read from the device into the controls with silentUpdate raised,
 * and readControls copies the controls back into the entries. The BACnet device ID is handled
 * apart from the special registers, split across two 16-bit registers with an all-ones pair
 * meaning "show the computed default".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MixConfigurator.Widgets.Components;
using System.IO.BACnet;
using MixConfigurator.Widgets;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Only the USB and TCP constructors add the special registers and the IP tab; a BACnet-built
    /// instance has neither, and every override below checks the interface before touching them.
    /// </summary>
    public class Module4I4OHIP : Module4I4OH
    {
        #region // PROPERTIES
        /// <summary>
        /// Bound to the "CF" special register by its Name; it stays disabled until the firmware
        /// version read from MODULE_TYPE_VERSION is 4.0 or higher.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();
        /// <summary>
        /// Set once updateControls has done its first version check, so later calls skip that work.
        /// </summary>
        bool doOnce = false; 
        /// <summary>
        /// Firmware version decoded from the high byte of MODULE_TYPE_VERSION; it starts as an
        /// empty Version until the first refresh.
        /// </summary>
        Version version = new Version();
        #endregion

        #region // CONSTRUCTORS
        /// <summary>
        /// Registers must be added before the controls are built, because the controls' handlers
        /// and the refresh methods look up entries by the controls' names.
        /// </summary>
        public Module4I4OHIP(Communication.USB usb) : base(usb, true)
        {
            createSpecialRegisters();

            createSpecialControls();
        }

        /// <summary>
        /// Same order as the USB constructor: special registers first, then the IP tab.
        /// </summary>
        public Module4I4OHIP(byte addr, Communication.TCP tcp) : base(addr, tcp, true)
        {
            createSpecialRegisters();

            createSpecialControls();
        }

        /// <summary>
        /// Adds no special registers and no IP tab, so the TCP/USB branches elsewhere never run for
        /// this instance.
        /// </summary>
        public Module4I4OHIP(BacNode bn, BacnetClient comm) : base(bn, comm, true)
        {

        }
        #endregion

        #region // PUBLIC METHODS
        /// <summary>
        /// Static, so the module type can be identified without creating an instance.
        /// </summary>
        public static byte getId()
        {
            return 93;
        }

        public override string getName()
        {
            return "4I4O-H-IP";
        }
        
        /// <summary>
        /// Returns the same text as getName, but can be called without an instance.
        /// </summary>
        public static string getStaticString()
        {
            return "4I4O-H-IP";
        }
        #endregion

        #region // PROTECTED METHODS

        /// <summary>
        /// Every key added here must match the Name of a control built in createSpecialControls,
        /// because the refresh methods and readControls call Find(key, true)[0], which throws when
        /// no control has that name. A null value means nothing has been read yet, and the refresh
        /// methods skip such entries.
        /// </summary>
        protected void createSpecialRegisters()
        {
            // Over TCP and USB, whose IP tab binds to these entries.
            if (devInterface != DeviceInterface.BACNET)
            {
                // Read-only register whose value is shown in the read-only "deviceModbusAddress"
                // box by both refresh methods.
                registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(3, 1, RegisterSize.u16, RegisterType.RO));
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
        /// Requires a control named "TabControl" somewhere under getControls(); Find(...)[0] throws
        /// if there is none. The new page is added to the end of that tab control.
        /// </summary>
        protected void createSpecialControls()
        {
            Control container = getControls();
            TabControl tabControl = container.Controls.Find("TabControl", true)[0] as TabControl;

            // The USB check matters because createSpecialRegisters runs for any interface other
            // than BACNET; this branch builds controls only for TCP and USB.
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // Row counter for the layout panel, not a tab order: each label goes in column 0
                // of the current row and its input in column 1 with a post-increment, so the pair
                // shares one row.
                var tabIndex = 0;

                TabPage networkConfiguration = new FocusableTabPage();
                networkConfiguration.Name = "tpNETCONFIG";
                networkConfiguration.Text = "IP Configuration";

                tabControl.TabPages.Add(networkConfiguration);

                TableLayoutPanel tlpNETCONFIG = new FocusableTableLayoutPanel();
                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;
                // Column 0 holds labels and column 1 holds inputs; column 2 is used only by the
                // info label placed beside the reload button.
                tlpNETCONFIG.ColumnCount = 3;

                for (int i = 0; i < tlpNETCONFIG.ColumnCount; i++)
                {
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);
                tlpNETCONFIG.RowCount = 16;

                for (int i = 0; i < tlpNETCONFIG.RowCount; i++)
                {
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                Label lblNetworkCfg = new Label();
                lblNetworkCfg.AutoSize = true;
                lblNetworkCfg.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkCfg.Text = "Network Configuration";
                lblNetworkCfg.TextAlign = ContentAlignment.MiddleCenter;

                // Section headers span the label and input columns and take a row of their own, so
                // tabIndex is incremented on the header itself.
                tlpNETCONFIG.SetColumnSpan(lblNetworkCfg, 2);
                tlpNETCONFIG.Controls.Add(lblNetworkCfg, 0, tabIndex++);

                Label lblNetworkIp = new Label();
                lblNetworkIp.AutoSize = true;
                lblNetworkIp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkIp.Text = "Ip Address";
                lblNetworkIp.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkIp, 0, tabIndex);

                BackColorChangingTextBox tbNetworkIp = new BackColorChangingTextBox();
                tbNetworkIp.AutoSize = true;
                tbNetworkIp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbNetworkIp.ReadOnly = false;
                tbNetworkIp.Name = "IP";
                // The initial texts are shown until a refresh copies a non-null value from the
                // matching special register.
                tbNetworkIp.Text = "192.168.1.123";
                tbNetworkIp.MaxLength = 15;
                // These shared handlers block the "IP" entry while the box has focus and mark it
                // Changed if the text differs on leaving.
                tbNetworkIp.Enter += textBoxEnter;
                tbNetworkIp.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkIp, 1, tabIndex++);

                Label lblNetworkMask = new Label();
                lblNetworkMask.AutoSize = true;
                lblNetworkMask.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkMask.Text = "Mask";
                lblNetworkMask.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkMask, 0, tabIndex);

                BackColorChangingTextBox tbNetworkSubnetMask = new BackColorChangingTextBox();
                tbNetworkSubnetMask.AutoSize = true;
                tbNetworkSubnetMask.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbNetworkSubnetMask.Name = "SN";
                tbNetworkSubnetMask.Text = "255.255.255.0";
                tbNetworkSubnetMask.MaxLength = 15;
                tbNetworkSubnetMask.Enter += textBoxEnter;
                tbNetworkSubnetMask.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkSubnetMask, 1, tabIndex++);

                Label lblNetworkGateway = new Label();
                lblNetworkGateway.AutoSize = true;
                lblNetworkGateway.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkGateway.Text = "Gateway";
                lblNetworkGateway.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkGateway, 0, tabIndex);

                BackColorChangingTextBox tbNetworkGateway = new BackColorChangingTextBox();
                tbNetworkGateway.AutoSize = true;
                tbNetworkGateway.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbNetworkGateway.Name = "GW";
                tbNetworkGateway.Text = "192.168.1.1";
                tbNetworkGateway.MaxLength = 15;
                tbNetworkGateway.Enter += textBoxEnter;
                tbNetworkGateway.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkGateway, 1, tabIndex++);

                Label lblNetworkMacAddress = new Label();
                lblNetworkMacAddress.AutoSize = true;
                lblNetworkMacAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkMacAddress.Text = "MAC Address";
                lblNetworkMacAddress.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkMacAddress, 0, tabIndex);

                // Plain read-only box without Enter/Leave handlers, so no edit path marks "MAC" as
                // Changed; readControls still copies its text into the entry.
                TextBox tbNetworkMacAddress = new TextBox();
                tbNetworkMacAddress.AutoSize = true;
                tbNetworkMacAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbNetworkMacAddress.Name = "MAC";
                tbNetworkMacAddress.Text = "00:1E:C0:AF:8E:D1";
                tbNetworkMacAddress.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tbNetworkMacAddress, 1, tabIndex++);

                Label lblNetworkPort = new Label();
                lblNetworkPort.AutoSize = true;
                lblNetworkPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkPort.Text = "Http Port";
                lblNetworkPort.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkPort, 0, tabIndex);

                BackColorChangingTextBox tbNetworkPort = new BackColorChangingTextBox();
                tbNetworkPort.AutoSize = true;
                tbNetworkPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbNetworkPort.Name = "HP";
                tbNetworkPort.Text = "80";
                // Five characters fit any port up to 65535.
                tbNetworkPort.MaxLength = 5;
                tbNetworkPort.Enter += textBoxEnter;
                tbNetworkPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbNetworkPort, 1, tabIndex++);

                // A label with no text that only leaves a blank spacer row.
                Label lblNetworkRestServerConfiguration = new Label();
                lblNetworkRestServerConfiguration.AutoSize = true;
                lblNetworkRestServerConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblNetworkRestServerConfiguration.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblNetworkRestServerConfiguration, 0, tabIndex++);

                Label lblProtocolType = new Label();
                lblProtocolType.AutoSize = true;
                lblProtocolType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblProtocolType.Text = "Protocol Type";
                lblProtocolType.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblProtocolType, 0, tabIndex);

                // Not a special-register key; updateControls fills it by decoding
                // CFG_PROTOCOL_TYPE, and readControls never reads it back.
                TextBox tbProtocolType = new TextBox();
                tbProtocolType.AutoSize = true;
                tbProtocolType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbProtocolType.Name = "ProtocolType";
                tbProtocolType.Text = "Unknown";
                tbProtocolType.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tbProtocolType, 1, tabIndex++);

                Label lblGeneralConfiguration = new Label();
                lblGeneralConfiguration.AutoSize = true;
                lblGeneralConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblGeneralConfiguration.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblGeneralConfiguration, 0, tabIndex++);

                Label lblModbusConfiguration = new Label();
                lblModbusConfiguration.AutoSize = true;
                lblModbusConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusConfiguration.Text = "Modbus Configuration";
                lblModbusConfiguration.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.SetColumnSpan(lblModbusConfiguration, 2);
                tlpNETCONFIG.Controls.Add(lblModbusConfiguration, 0, tabIndex++);

                Label lblModbusTcpPort = new Label();
                lblModbusTcpPort.AutoSize = true;
                lblModbusTcpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusTcpPort.Text = "Modbus TCP Port";
                lblModbusTcpPort.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblModbusTcpPort, 0, tabIndex);

                BackColorChangingTextBox tbModbusTcpPort = new BackColorChangingTextBox();
                tbModbusTcpPort.AutoSize = true;
                tbModbusTcpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbModbusTcpPort.Name = "MP";
                tbModbusTcpPort.Text = "502";
                tbModbusTcpPort.MaxLength = 5;
                tbModbusTcpPort.Enter += textBoxEnter;
                tbModbusTcpPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbModbusTcpPort, 1, tabIndex++);

                Label lblModbusAddress = new Label();
                lblModbusAddress.AutoSize = true;
                lblModbusAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusAddress.Text = "Modbus Address";
                lblModbusAddress.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblModbusAddress, 0, tabIndex);

                // Also not a special-register key; both refresh methods overwrite it from
                // MODBUS_DEVICE_ADDRESS.
                TextBox tbModbusAddress = new TextBox();
                tbModbusAddress.AutoSize = true;
                tbModbusAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbModbusAddress.Name = "deviceModbusAddress";
                tbModbusAddress.Text = "1";
                tbModbusAddress.MaxLength = 3;
                tbModbusAddress.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tbModbusAddress, 1, tabIndex++);

                Label lblModbusTcpTimeout = new Label();
                lblModbusTcpTimeout.AutoSize = true;
                lblModbusTcpTimeout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusTcpTimeout.Text = "Modbus TCP Timeout [s]";
                lblModbusTcpTimeout.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblModbusTcpTimeout, 0, tabIndex);

                BackColorChangingTextBox tbModbusTcpTimeout = new BackColorChangingTextBox();
                tbModbusTcpTimeout.AutoSize = true;
                tbModbusTcpTimeout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbModbusTcpTimeout.Name = "CT";
                tbModbusTcpTimeout.Text = "1000";
                // Allows up to ten digits, the length of the largest 32-bit unsigned value.
                tbModbusTcpTimeout.MaxLength = 10;
                tbModbusTcpTimeout.Enter += textBoxEnter;
                tbModbusTcpTimeout.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbModbusTcpTimeout, 1, tabIndex++);

                Label lblRs485Timeout = new Label();
                lblRs485Timeout.AutoSize = true;
                lblRs485Timeout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblRs485Timeout.Text = "RS485 Timeout [ms]";
                lblRs485Timeout.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblRs485Timeout, 0, tabIndex);

                BackColorChangingTextBox tbRs485Timeout = new BackColorChangingTextBox();
                tbRs485Timeout.AutoSize = true;
                tbRs485Timeout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbRs485Timeout.Name = "RT";
                tbRs485Timeout.Text = "1000";
                tbRs485Timeout.MaxLength = 10;
                tbRs485Timeout.Enter += textBoxEnter;
                tbRs485Timeout.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbRs485Timeout, 1, tabIndex++);

                Label lblSendModbusTcpErrors = new Label();
                lblSendModbusTcpErrors.AutoSize = true;
                lblSendModbusTcpErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSendModbusTcpErrors.Text = "Send Modbus Errors";
                lblSendModbusTcpErrors.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblSendModbusTcpErrors, 0, tabIndex);

                // Kept disabled here; the version checks in the refresh methods enable it once the
                // firmware reports 4.0 or later.
                sendModbusErrors.AutoSize = true;
                sendModbusErrors.Enabled = false;
                sendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                sendModbusErrors.Name = "CF";
                sendModbusErrors.Text = null;
                // Converts the check state into the "1"/"0" text that the refresh methods expect
                // for "CF", and marks the entry Changed.
                sendModbusErrors.CheckedChanged += (s, e) =>
                {
                    // Refreshes set Checked while silentUpdate is true, and without this early
                    // return a value read from the device would be marked as a user change.
                    if (silentUpdate) return;
                    CheckBox ch = s as CheckBox;
                    if (ch.Checked)
                    {
                        // The entry is read, changed and stored back into the dictionary, the same
                        // pattern used for every register update in this class. Checking the box
                        // stores "1" with status Changed, and clearing it stores "0".
                        SpecialReg sr4 = specialRegisters[ch.Name];
                        sr4.value = "1";
                        sr4.status = RegisterStatus.Changed;
                        specialRegisters[ch.Name] = sr4;
                    }

                    if (!ch.Checked)
                    {
                        SpecialReg sr4 = specialRegisters[ch.Name];
                        sr4.value = "0";
                        sr4.status = RegisterStatus.Changed;
                        specialRegisters[ch.Name] = sr4;
                    }
                };
                tlpNETCONFIG.Controls.Add(sendModbusErrors, 1, tabIndex++);

                Label lblBacnetCfg1 = new Label();
                lblBacnetCfg1.AutoSize = true;
                lblBacnetCfg1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetCfg1.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblBacnetCfg1, 0, tabIndex++);

                Label lblBacnetCfg2 = new Label();
                lblBacnetCfg2.AutoSize = true;
                lblBacnetCfg2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetCfg2.Text = "BACnet Configuration";
                lblBacnetCfg2.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.SetColumnSpan(lblBacnetCfg2, 2);
                tlpNETCONFIG.Controls.Add(lblBacnetCfg2, 0, tabIndex++);

                Label lblBacnetId = new Label();
                lblBacnetId.AutoSize = true;
                lblBacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetId.Text = "BACnet Id";
                lblBacnetId.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblBacnetId, 0, tabIndex);

                // Bound to BACNET_DEVICE_ID_LO and BACNET_DEVICE_ID_HI through its own handlers
                // instead of the shared ones, because the ID spans two 16-bit registers.
                BackColorChangingTextBox tbBacnetId = new BackColorChangingTextBox();
                tbBacnetId.AutoSize = true;
                tbBacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbBacnetId.Name = "BacnetId";
                tbBacnetId.ReadOnly = false;
                tbBacnetId.Text = "0";
                // Blocking both halves stops updateControls, which refreshes the box only while
                // both are Unblocked, from overwriting the text during editing.
                tbBacnetId.Enter += (s, e) =>
                {
                    Reg rLo = registers["BACNET_DEVICE_ID_LO"];
                    rLo.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = rLo;
                    Reg rHi = registers["BACNET_DEVICE_ID_HI"];
                    rHi.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = rHi;
                };
                // Both halves become Changed, not Unblocked, so updateControls keeps skipping the
                // box after editing; unlike the shared handler, this marks them Changed even when
                // the text is unchanged.
                tbBacnetId.Leave += (s, e) =>
                {
                    Reg rLo = registers["BACNET_DEVICE_ID_LO"];
                    rLo.status = RegisterStatus.Changed;
                    Reg rHi = registers["BACNET_DEVICE_ID_HI"];
                    rHi.status = RegisterStatus.Changed;
                    // A failed parse leaves val at 0, and success stays false for the check below.
                    uint val = 0;
                    bool success = uint.TryParse((s as TextBox).Text, out val);

                    try
                    {
                        // The computed default ID or unparsable text stores 0xFFFF in both halves;
                        // any other value reaches the catch block through the thrown exception.
                        // For example, with ADDR_DIP_BACNET 5 and isBacNetSlave false, typing
                        // 826005 stores 0xFFFF/0xFFFF, which updateControls shows again as 826005.
                        if ((int)val == (isBacNetSlave ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value || !success)
                        {
                            rLo.value = (ushort)0xFFFF;
                            rHi.value = (ushort)0xFFFF;
                        }
                        else
                            throw new Exception();
                    }
                    catch (Exception)
                    {
                        // Splits the parsed ID into two 16-bit halves; for example, 123456 is
                        // 0x0001E240, giving LO 0xE240 (57920) and HI 0x0001.
                        rLo.value = (ushort)(val & 0xFFFF);
                        rHi.value = (ushort)((val >> 16) & 0xFFFF);
                    }

                    // Both halves are written back only after their values are set, whichever
                    // branch ran.
                    registers["BACNET_DEVICE_ID_LO"] = rLo;
                    registers["BACNET_DEVICE_ID_HI"] = rHi;
                };
                tlpNETCONFIG.Controls.Add(tbBacnetId, 1, tabIndex++);

                Label lblBacnetPort = new Label();
                lblBacnetPort.AutoSize = true;
                lblBacnetPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetPort.Text = "BACnet UDP Port";
                lblBacnetPort.TextAlign = ContentAlignment.MiddleCenter;

                tlpNETCONFIG.Controls.Add(lblBacnetPort, 0, tabIndex);

                BackColorChangingTextBox tbBacnetPort = new BackColorChangingTextBox();
                tbBacnetPort.AutoSize = true;
                tbBacnetPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbBacnetPort.Name = "BP";
                tbBacnetPort.ReadOnly = false;
                tbBacnetPort.Text = "47808";
                tbBacnetPort.MaxLength = 10;
                tbBacnetPort.Enter += textBoxEnter;
                tbBacnetPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(tbBacnetPort, 1, tabIndex++);

                // Reloads the module so that written network settings take effect, then clears the
                // red markers set by textBoxLeave.
                Button btnReloadSettings = new Button();
                btnReloadSettings.AutoSize = true;
                btnReloadSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                btnReloadSettings.Name = "reloadSettingsIP";
                btnReloadSettings.Text = "Reload Settings";
                btnReloadSettings.Click += (s, e) =>
                {
                    // Without online mode the pending values must first be written, so the user is
                    // asked before the write runs on readWriteWorker.
                    if (!onlineSwitch.Checked)
                    {
                        DialogResult dialogResult = MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                        if (dialogResult == DialogResult.Yes)
                        {
                            // Starting the worker while it is busy would throw, so a running
                            // operation cancels the reload with an error message instead.
                            if (!readWriteWorker.IsBusy)
                            {
                                // The write runs on the background worker. Messages are pumped
                                // until it completes, so reloadModule is called after the write.
                                readWriteWorker.RunWorkerAsync(1);
                                while (readWriteWorker.IsBusy)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(100);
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

                    // Runs after a completed write, or straight away when online mode is on.
                    reloadModule();

                    // Turns the red text of every edited box back to black; the button text and
                    // info label are reset next.
                    foreach (Control item in tlpNETCONFIG.Controls)
                    {
                        if (item is TextBox)
                        {
                            (item as TextBox).ForeColor = Color.Black;
                        }
                    }

                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;
                    (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };
                tlpNETCONFIG.Controls.Add(btnReloadSettings, 1, tabIndex);

                // Sits in column 2 on the same row as the reload button, which is why the button's
                // add does not advance tabIndex.
                Label lblReloadSettingsLabel = new Label();
                lblReloadSettingsLabel.AutoSize = true;
                lblReloadSettingsLabel.Anchor = AnchorStyles.Left;
                lblReloadSettingsLabel.Name = "reloadIPSettingsInfoLabel";
                lblReloadSettingsLabel.Text = string.Empty;
                lblReloadSettingsLabel.ForeColor = Color.Red;
                tlpNETCONFIG.Controls.Add(lblReloadSettingsLabel, 2, tabIndex++);

                // The panel is added to the page only after all its rows are filled.
                networkConfiguration.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Handles every box whose Name is a special-register key. Blocking the entry stops
        /// updateControls from overwriting the text while the user types.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;

            SpecialReg sr = specialRegisters[textBox.Name];
            sr.status = RegisterStatus.Blocked;
            specialRegisters[textBox.Name] = sr;

            // oldValue is shared by all boxes; because only one box has focus at a time,
            // textBoxLeave compares against the text of the box being left.
            oldValue = textBox.Text;
        }

        /// <summary>
        /// The register is Unblocked again when the text is unchanged. Once edited, it becomes
        /// Changed with the new text, and the reload button and info label warn that a reload is needed
        /// after writing.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            // Returns early during refreshes, while the text is being set from device values.
            if (silentUpdate) return;

            var textBox = sender as TextBox;
            // The comparison is to the text captured on Enter, so typing "80", changing it and
            // typing "80" again counts as unchanged.
            if (!textBox.Text.Equals(oldValue))
            {
                SpecialReg sr = specialRegisters[textBox.Name];
                sr.status = RegisterStatus.Changed;
                sr.value = textBox.Text;
                specialRegisters[textBox.Name] = sr;

                // Red text marks a box whose value waits for a write and a reload; the reload
                // button's handler turns it black again.
                textBox.ForeColor = Color.Red;

                Control.ControlCollection controlCollection = getControls().Controls;

                (controlCollection.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controlCollection.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";

                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            }
            else
            {
                // An unchanged box returns to Unblocked, so refreshes update it again.
                SpecialReg sr = specialRegisters[textBox.Name];
                sr.status = RegisterStatus.Unblocked;
                specialRegisters[textBox.Name] = sr;
            }
        }

        /// <summary>
        /// Under TCP, copies every non-null special register into its control whatever its status,
        /// unlike updateControls; under USB, only the version check and the Modbus address run.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // The base refresh runs first, so the register values read below are the ones it has
            // just handled.
            base.updateControlsPageByPage(page);

            // Raised so that setting Checked does not make the CheckedChanged handler mark "CF" as
            // a user change.
            silentUpdate = true;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controlCollection = getControls().Controls;

                // The high byte is split into major and minor digits; for example, 0x2A05 gives
                // 42, so version "4.2" and the checkbox is enabled, while 0x2705 gives 39 ("3.9")
                // and it stays disabled.
                int lwFirmwareVersion = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;

                version = new Version(string.Format("{0}.{1}", lwFirmwareVersion / 10, lwFirmwareVersion % 10));

                sendModbusErrors.Enabled = version >= new Version("4.0");

                if (devInterface != DeviceInterface.USB)
                {
                    // Iterating over a copy of the keys guards against CheckedChanged handlers
                    // writing to the dictionary during the loop.
                    foreach (var reg in new List<String>(specialRegisters.Keys))
                    {
                        // Entries not yet read stay null and leave their controls showing their
                        // current text.
                        if (specialRegisters[reg].value == null)
                        {
                            continue;
                        }
                        else if (controlCollection.Find(reg, true)[0] is TextBox)
                        {
                            (controlCollection.Find(reg, true)[0] as TextBox).Text = specialRegisters[reg].value.ToString();
                        }
                        else if (controlCollection.Find(reg, true)[0] is CheckBox)
                        {
                            // Only "1" and "0" change the check state; any other text leaves the
                            // checkbox as it is.
                            if (specialRegisters[reg].value.ToString() == "1")
                            {
                                (controlCollection.Find(reg, true)[0] as CheckBox).Checked = true;
                            }
                            else if (specialRegisters[reg].value.ToString() == "0")
                            {
                                (controlCollection.Find(reg, true)[0] as CheckBox).Checked = false;
                            }
                            else continue;
                        }
                    }
                }

                (controlCollection.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
            }

            // Lowered at the end so that later user edits are recorded again.
            silentUpdate = false;
        }

        /// <summary>
        /// Refreshes the IP tab only when pageId is 3, and only controls whose entries are
        /// Unblocked, so boxes being edited or holding unsaved changes keep the user's text.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            base.updateControls(pageId);

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                silentUpdate = true;

                Control.ControlCollection controlCollection = getControls().Controls;

                // The firmware version is decoded only on the first call; updateControlsPageByPage
                // recomputes it on each of its calls.
                if (!doOnce)
                {
                    int lwFirmwareVersion = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                    version = new Version(string.Format("{0}.{1}", lwFirmwareVersion / 10, lwFirmwareVersion % 10));

                    sendModbusErrors.Enabled = version >= new Version("4.0");

                    doOnce = true;
                }

                // The special registers, protocol type and BACnet ID are refreshed only for this
                // page id; for other pages only the version check above may run.
                if (pageId == 3)
                {
                    foreach (var reg in new List<String>(specialRegisters.Keys))
                    {
                        if (specialRegisters[reg].value == null)
                        {
                            continue;
                        }
                        else if (specialRegisters[reg].status == RegisterStatus.Unblocked)
                        {
                            if (controlCollection.Find(reg, true)[0] is TextBox)
                            {
                                (controlCollection.Find(reg, true)[0] as TextBox).Text = specialRegisters[reg].value.ToString();
                            }
                            else if (controlCollection.Find(reg, true)[0] is CheckBox)
                            {
                                if (specialRegisters[reg].value.ToString() == "1")
                                {
                                    (controlCollection.Find(reg, true)[0] as CheckBox).Checked = true;
                                }
                                else if (specialRegisters[reg].value.ToString() == "0")
                                {
                                    (controlCollection.Find(reg, true)[0] as CheckBox).Checked = false;
                                }
                                else continue;
                            }
                        }
                    }

                    (controlCollection.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

                    // A null value leaves both the protocol text and isBacNetSlave as they were.
                    if (registers["CFG_PROTOCOL_TYPE"].value != null)
                    {
                        var cfgRegVal = (ushort)registers["CFG_PROTOCOL_TYPE"].value;
                        // Cleared before decoding so that only case 3 sets it; the BACnet ID
                        // default below and in the ID box's Leave handler depend on it.
                        isBacNetSlave = false;
                        String protocolType = "";
                        // Bits 3 and 4 select the protocol; for example, 0x18 gives 3, so "BACnet"
                        // with isBacNetSlave set, and 0x08 gives 1, so "BACnet" without it.
                        switch ((cfgRegVal >> 3) & 0x03)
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
                            case 3:
                                protocolType = "BACnet";
                                isBacNetSlave = true;
                                break;
                            default:
                                protocolType = "Unknown";
                                break;
                        }
                        (controlCollection.Find("ProtocolType", true)[0] as TextBox).Text = protocolType;
                    }


                    // The ID box is refreshed only while neither half is blocked by focus or
                    // marked Changed by an edit.
                    if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                    {
                        // HI goes in the upper 16 bits; for example, HI 0x0001 and LO 0xE240 give
                        // 123456.
                        var val = (((uint)(ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value);
                        // Both halves set to 0xFFFF mean that the computed default is shown
                        // instead of the raw value.
                        if (val == 0xFFFFFFFF)
                        {
                            // For example, with ADDR_DIP_BACNET 5 this shows 826131 when
                            // isBacNetSlave is true and 826005 when it is false.
                            int bacvalue = (isBacNetSlave ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value; // set device id to default 
                            (controlCollection.Find("BacnetId", true)[0] as TextBox).Text = bacvalue.ToString();
                        }
                        else
                            (controlCollection.Find("BacnetId", true)[0] as TextBox).Text = val.ToString();
                    }
                }
            }

            // Lowered outside the interface check, so it ends up false for every interface.
            silentUpdate = false;

        }

        /// <summary>
        /// Copies each special register's control into its entry whatever the entry's status; the
        /// statuses set by the edit handlers are left unchanged.
        /// </summary>
        protected override void readControls()
        {
            base.readControls();

            Control.ControlCollection controlCollection = getControls().Controls;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // The loop writes back into specialRegisters, so it runs over a copy of the keys
                // to keep the enumeration valid.
                foreach (var reg in new List<String>(specialRegisters.Keys))
                {
                    SpecialReg sr = specialRegisters[reg];

                    // Each key must have a control with the same Name, otherwise Find(...)[0]
                    // throws.
                    if (controlCollection.Find(reg, true)[0] is TextBox)
                    {
                        sr.value = (controlCollection.Find(reg, true)[0] as TextBox).Text;
                    }
                    else if (controlCollection.Find(reg, true)[0] is CheckBox)
                    {
                        // A checkbox is stored as "1" or "0", the same text that the refresh
                        // methods turn back into a check state.
                        sr.value = ((controlCollection.Find(reg, true)[0] as CheckBox).Checked ? "1" : "0");
                    }

                    specialRegisters[reg] = sr;
                }
            }

        }
        #endregion
    }
}
