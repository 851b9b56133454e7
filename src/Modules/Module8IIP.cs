/*
 * Extends the 8I module with a network configuration tab for USB and TCP connections, and keeps
 * ten string-valued special registers in step with the controls on that tab.
 * createSpecialRegisters fills specialRegisters, and createSpecialControls builds one control per
 * key, named after that key. Later code finds each control with Controls.Find(key) and takes index
 * [0]. Focus handlers mark a register Blocked while it is edited and Changed after an edit, and
 * updateControls then refreshes only Unblocked registers, so polling does not overwrite typing.
 * The update methods set silentUpdate while they write to controls, so the change handlers ignore
 * those writes. readControls copies every control back into its register, while the BACnet id,
 * protocol type and Modbus address go through ordinary registers instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.BACnet;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// All three constructors pass true as the last base argument. The BACnet constructor skips
    /// createSpecialRegisters, and createSpecialControls builds the IP tab only when devInterface
    /// is TCP or USB.
    /// </summary>
    public class Module8IIP : Module8I
    {
        /// <summary>
        /// Kept as a field rather than a local so that updateControls and updateControlsPageByPage
        /// can set Enabled from the firmware version after the tab is built. Its Name "CF" ties it
        /// to the CF special register.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();

        /// <summary>
        /// Set by the first updateControls call for page 2 on USB or TCP, so that path derives the
        /// version and the CF Enabled state only once per instance. updateControlsPageByPage
        /// repeats the check on every call.
        /// </summary>
        private bool doOnce = false;

        // Version
        private Version version = new Version();
        /// @brief Constructor. Sets module type and color and creates specific registers.
        /// This constructor creates object that communicates with module via USB or RS485 interface.
        /// @param usb USB interface
        public Module8IIP(Communication.USB usb)
            : base(usb, true)
        {
            // Must run before any handler or update method uses specialRegisters, because those
            // index it by control name and throw KeyNotFoundException for a key that was never
            // added.
            createSpecialRegisters();
            createSpecialControls();
        }

        /// @brief Constructor. Sets module type and color and creates specific registers.
        /// This constructor creates object that communicates with module via TCP interface.
        /// @param addr Modbus address
        /// @param tcp TCP interface
        public Module8IIP(byte addr, Communication.TCP tcp)
            : base(addr, tcp, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// @brief Constructor. Sets module type and color and creates specific registers.
        /// This constructor creates object that communicates with module via BACnet interface.
        /// @param type Module's BACnet node type
        /// @param comm eldaLio's task
        public Module8IIP(BacNode type, BacnetClient comm)
            : base(type, comm, true)
        {
            // This path adds none of the ten special registers. The tab, and every handler that
            // reads those keys, exists only for TCP or USB, so nothing here looks them up.
            createSpecialControls();
        }

        /// @brief Returns identification number.
        /// Is accessible from parent class to check if given identification number is the same
        /// as module's identification.
        /// @return Identification number
        public static byte getId()
        {
            return 91;
        }

        /// @brief Returns string with module's name
        /// @return String with module's name
        public override string getName()
        {
            return "8I-IP";
        }

        /// @brief Returns module's name.
        /// Method is accessible without singleton instance of module.
        /// @return Module name as string
        public static string getStaticString()
        {
            return "8I-IP";
        }

        /// @brief Creates list of special registers used for communication.
        protected void createSpecialRegisters()
        {
            // On BACnet nothing is added, which matches createSpecialControls building no tab for
            // that interface.
            if (devInterface != DeviceInterface.BACNET)
            {
                // A plain register shown in the read-only deviceModbusAddress box. It is not a
                // special register, so readControls never copies text back into it.
                registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(2, 1, RegisterSize.u16, RegisterType.RO));
                // Each key below must match the Name of a control on the tab, because the update
                // methods and readControls take Find(key)[0], and a key with no control makes that
                // index throw. Dictionary.Add throws on a duplicate key, so this method can run
                // only once per instance.
                specialRegisters.Add("IP", new SpecialReg(2));
                specialRegisters.Add("SN", new SpecialReg(2));
                specialRegisters.Add("GW", new SpecialReg(2));
                specialRegisters.Add("MAC", new SpecialReg(2));
                specialRegisters.Add("MP", new SpecialReg(2));
                specialRegisters.Add("HP", new SpecialReg(2));
                specialRegisters.Add("CT", new SpecialReg(2));
                specialRegisters.Add("RT", new SpecialReg(2));
                specialRegisters.Add("BP", new SpecialReg(2));
                // CF is the only key bound to a CheckBox. Its value is the string "1" or "0"
                // rather than free text.
                specialRegisters.Add("CF", new SpecialReg(2));
            }
        }

        /// <summary>
        /// Builds the IP Configuration tab into the inherited TabControl for USB and TCP only.
        /// Labels go in column 0, inputs in column 1 and the reload hint in column 2. rowCounter
        /// advances after each input, header or spacer, so a label and its input share a row.
        /// </summary>
        protected void createSpecialControls()
        {
            // Controls
            Control tabPages = getControls();
            // Find searches the whole control tree, and [0] throws if no control named TabControl
            // exists, so the base layout must provide one.
            TabControl tc = tabPages.Controls.Find("TabControl", true)[0] as TabControl;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // Incremented only when a value, header or spacer is added. Labels are placed at
                // the current row without advancing it.
                int rowCounter = 0;
                TabPage networkConfiguration = new Widgets.Components.FocusableTabPage();
                networkConfiguration.Name = "tpNETCONFIG";
                networkConfiguration.Text = "IP Configuration";
                tc.TabPages.Add(networkConfiguration);

                TableLayoutPanel tlpNETCONFIG = new Widgets.Components.FocusableTableLayoutPanel();
                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;

                // Three auto-sized columns: label, value, and the red reload hint beside the
                // button.
                tlpNETCONFIG.ColumnCount = 3;
                for (int i = 0; i < tlpNETCONFIG.ColumnCount; ++i)
                {
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }
                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);

                // A RowStyle is added per declared row so each row sizes to its tallest control.
                tlpNETCONFIG.RowCount = 16;
                for (int i = 0; i < tlpNETCONFIG.RowCount; ++i)
                {
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }
                Label lblHeaderT1 = new Label();
                lblHeaderT1.AutoSize = true;
                lblHeaderT1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT1.Text = "Network Configuration";
                lblHeaderT1.TextAlign = ContentAlignment.MiddleCenter;
                // Spans the label and value columns so the header is centred over both.
                tlpNETCONFIG.SetColumnSpan(lblHeaderT1, 2);
                tlpNETCONFIG.Controls.Add(lblHeaderT1, 0, rowCounter++);

                Label lblIp = new Label();
                lblIp.AutoSize = true;
                lblIp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblIp.Text = "Ip Address";
                lblIp.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblIp, 0, rowCounter);

                // Editable fields use BackColorChangingTextBox with Enter/Leave handlers.
                // Read-only fields such as MAC and protocol type are plain TextBoxes without them,
                // so they never block or mark a register.
                TextBox txtIp = new Widgets.Components.BackColorChangingTextBox();
                txtIp.AutoSize = true;
                txtIp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtIp.ReadOnly = false;
                // The Name equals the special register key; this is the only link between the box
                // and its register.
                txtIp.Name = "IP";
                // Shown until an update method writes the register value into the box.
                txtIp.Text = "192.168.1.123";
                // Fifteen characters fit the longest dotted IPv4 form: four three-digit parts and
                // three dots.
                txtIp.MaxLength = 15;
                // Enter blocks the register and saves the current text. Leave compares against
                // that text to decide between Changed and Unblocked.
                txtIp.Enter += textBoxEnter;
                txtIp.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtIp, 1, rowCounter++);

                Label lblSubnetMask = new Label();
                lblSubnetMask.AutoSize = true;
                lblSubnetMask.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSubnetMask.Text = "Mask";
                lblSubnetMask.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSubnetMask, 0, rowCounter);

                TextBox txtSubnetMask = new Widgets.Components.BackColorChangingTextBox();
                txtSubnetMask.AutoSize = true;
                txtSubnetMask.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtSubnetMask.Name = "SN";
                txtSubnetMask.Text = "255.255.255.0";
                txtSubnetMask.MaxLength = 15;
                txtSubnetMask.Enter += textBoxEnter;
                txtSubnetMask.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtSubnetMask, 1, rowCounter++);

                Label lblGateway = new Label();
                lblGateway.AutoSize = true;
                lblGateway.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblGateway.Text = "Gateway";
                lblGateway.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblGateway, 0, rowCounter);

                TextBox txtGateway = new Widgets.Components.BackColorChangingTextBox();
                txtGateway.AutoSize = true;
                txtGateway.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtGateway.Name = "GW";
                txtGateway.Text = "192.168.1.1";
                txtGateway.MaxLength = 15;
                txtGateway.Enter += textBoxEnter;
                txtGateway.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtGateway, 1, rowCounter++);

                Label lblMac = new Label();
                lblMac.AutoSize = true;
                lblMac.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblMac.Text = "MAC Address";
                lblMac.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblMac, 0, rowCounter);

                TextBox txtMac = new TextBox();
                txtMac.AutoSize = true;
                txtMac.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtMac.Name = "MAC";
                txtMac.Text = "00:1E:C0:AF:8E:D1";
                // Read-only and without handlers, but still named after the MAC key. Both update
                // methods fill it, and readControls copies its text back into the register.
                txtMac.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(txtMac, 1, rowCounter++);

                Label lblHttpPort = new Label();
                lblHttpPort.AutoSize = true;
                lblHttpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHttpPort.Text = "Http Port";
                lblHttpPort.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblHttpPort, 0, rowCounter);

                TextBox txtHttpPort = new Widgets.Components.BackColorChangingTextBox();
                txtHttpPort.AutoSize = true;
                txtHttpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtHttpPort.Name = "HP";
                txtHttpPort.Text = "80";
                // Five characters cover port numbers up to 65535.
                txtHttpPort.MaxLength = 5;
                txtHttpPort.Enter += textBoxEnter;
                txtHttpPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtHttpPort, 1, rowCounter++);

                Label lblHeaderT2 = new Label();
                lblHeaderT2.AutoSize = true;
                lblHeaderT2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT2.TextAlign = ContentAlignment.MiddleCenter;
                // A label with no text fills one row as spacing before the protocol section.
                tlpNETCONFIG.Controls.Add(lblHeaderT2, 0, rowCounter++);

                Label lblProtocol = new Label();
                lblProtocol.AutoSize = true;
                lblProtocol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblProtocol.Text = "Protocol Type";
                lblProtocol.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblProtocol, 0, rowCounter);

                TextBox txtProtocol = new TextBox();
                txtProtocol.AutoSize = true;
                txtProtocol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Not a special register key. Only updateControls writes here, decoding the value
                // from CFG_PROTOCOL_TYPE.
                txtProtocol.Name = "ProtocolType";
                txtProtocol.Text = "Unknown";
                txtProtocol.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(txtProtocol, 1, rowCounter++);

                Label lblHeaderT3 = new Label();
                lblHeaderT3.AutoSize = true;
                lblHeaderT3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT3.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblHeaderT3, 0, rowCounter++);

                Label lblHeaderT4 = new Label();
                lblHeaderT4.AutoSize = true;
                lblHeaderT4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT4.Text = "Modbus Configuration";
                lblHeaderT4.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lblHeaderT4, 2);
                tlpNETCONFIG.Controls.Add(lblHeaderT4, 0, rowCounter++);

                Label lblModbusPort = new Label();
                lblModbusPort.AutoSize = true;
                lblModbusPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusPort.Text = "Modbus TCP Port";
                lblModbusPort.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblModbusPort, 0, rowCounter);

                TextBox txtModbusPort = new Widgets.Components.BackColorChangingTextBox();
                txtModbusPort.AutoSize = true;
                txtModbusPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtModbusPort.Name = "MP";
                txtModbusPort.Text = "502";
                txtModbusPort.MaxLength = 5;
                txtModbusPort.Enter += textBoxEnter;
                txtModbusPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtModbusPort, 1, rowCounter++);

                Label lblModbusDevAddr = new Label();
                lblModbusDevAddr.AutoSize = true;
                lblModbusDevAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblModbusDevAddr.Text = "Modbus Address";
                lblModbusDevAddr.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblModbusDevAddr, 0, rowCounter);

                TextBox txtModbusDevAddr = new TextBox();
                txtModbusDevAddr.AutoSize = true;
                txtModbusDevAddr.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Not a special register key, so readControls skips it. Both update methods fill
                // it from MODBUS_DEVICE_ADDRESS.
                txtModbusDevAddr.Name = "deviceModbusAddress";
                txtModbusDevAddr.Text = "1";
                txtModbusDevAddr.MaxLength = 3;
                txtModbusDevAddr.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(txtModbusDevAddr, 1, rowCounter++);


                Label lblTimeoutTCP = new Label();
                lblTimeoutTCP.AutoSize = true;
                lblTimeoutTCP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblTimeoutTCP.Text = "Modbus TCP Timeout [s]";
                lblTimeoutTCP.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblTimeoutTCP, 0, rowCounter);

                TextBox txtTimeoutTCP = new Widgets.Components.BackColorChangingTextBox();
                txtTimeoutTCP.AutoSize = true;
                txtTimeoutTCP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtTimeoutTCP.Name = "CT";
                txtTimeoutTCP.Text = "1000";
                txtTimeoutTCP.MaxLength = 10;
                txtTimeoutTCP.Enter += textBoxEnter;
                txtTimeoutTCP.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtTimeoutTCP, 1, rowCounter++);

                Label lblTimeoutRS485 = new Label();
                lblTimeoutRS485.AutoSize = true;
                lblTimeoutRS485.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblTimeoutRS485.Text = "RS485 Timeout [ms]";
                lblTimeoutRS485.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblTimeoutRS485, 0, rowCounter);

                TextBox txtTimeoutRS485 = new Widgets.Components.BackColorChangingTextBox();
                txtTimeoutRS485.AutoSize = true;
                txtTimeoutRS485.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtTimeoutRS485.Name = "RT";
                txtTimeoutRS485.Text = "1000";
                txtTimeoutRS485.MaxLength = 10;
                txtTimeoutRS485.Enter += textBoxEnter;
                txtTimeoutRS485.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtTimeoutRS485, 1, rowCounter++);

                Label lblSendModbusErrors = new Label();
                lblSendModbusErrors.AutoSize = true;
                lblSendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblSendModbusErrors.Text = "Send Modbus Errors";
                lblSendModbusErrors.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblSendModbusErrors, 0, rowCounter);

                // Send Modbus Errors
                sendModbusErrors.AutoSize = true;
                sendModbusErrors.Enabled = false;   // disabled by default, check if version is >= 4.0
                sendModbusErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                sendModbusErrors.Name = "CF";
                sendModbusErrors.Text = null;
                // Reacts to user clicks only. The update methods set silentUpdate while they
                // change Checked, so refreshed state is not stored back as a Changed value.
                sendModbusErrors.CheckedChanged += (s, e) =>
                {
                    if (silentUpdate) return;

                    CheckBox control = s as CheckBox;

                    // Each branch stores "1" or "0" as a string, the same form readControls and
                    // the update methods use for CF, and marks the register Changed so polling
                    // stops overwriting it.
                    if (control.Checked)
                    {
                        SpecialReg tempSPInit = specialRegisters[control.Name];
                        tempSPInit.value = "1";
                        tempSPInit.status = RegisterStatus.Changed;
                        specialRegisters[control.Name] = tempSPInit;
                    }

                    if (!control.Checked)
                    {
                        SpecialReg tempSPInit = specialRegisters[control.Name];
                        tempSPInit.value = "0";
                        tempSPInit.status = RegisterStatus.Changed;
                        specialRegisters[control.Name] = tempSPInit;
                    }
                };
                tlpNETCONFIG.Controls.Add(sendModbusErrors, 1, rowCounter++);

                Label lblHeaderT5 = new Label();
                lblHeaderT5.AutoSize = true;
                lblHeaderT5.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT5.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblHeaderT5, 0, rowCounter++);

                Label lblHeaderT6 = new Label();
                lblHeaderT6.AutoSize = true;
                lblHeaderT6.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblHeaderT6.Text = "BACnet Configuration";
                lblHeaderT6.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lblHeaderT6, 2);
                tlpNETCONFIG.Controls.Add(lblHeaderT6, 0, rowCounter++);

                Label lblBacnetId = new Label();
                lblBacnetId.AutoSize = true;
                lblBacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblBacnetId.Text = "BACnet Id";
                lblBacnetId.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblBacnetId, 0, rowCounter);

                TextBox txtBacnetId = new Widgets.Components.BackColorChangingTextBox();
                txtBacnetId.AutoSize = true;
                txtBacnetId.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Not a special register key. The 32-bit id is split across BACNET_DEVICE_ID_LO
                // and BACNET_DEVICE_ID_HI by this box's own Enter and Leave handlers.
                txtBacnetId.Name = "BacnetId";
                txtBacnetId.ReadOnly = false;
                txtBacnetId.Text = "0";
                // Blocks both halves. updateControls rewrites this box only while both are
                // Unblocked, so the text being typed stays in place.
                txtBacnetId.Enter += (s, e) =>
                {
                    Reg tempRg1Init = registers["BACNET_DEVICE_ID_LO"];
                    tempRg1Init.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = tempRg1Init;

                    tempRg1Init = registers["BACNET_DEVICE_ID_HI"];
                    tempRg1Init.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = tempRg1Init;
                };
                // Both halves are marked Changed on every leave, even when the text matches what
                // was shown before.
                txtBacnetId.Leave += (s, e) =>
                {
                    Reg tempRg1Init = registers["BACNET_DEVICE_ID_LO"];
                    tempRg1Init.status = RegisterStatus.Changed;
                    Reg tempRg2Init = registers["BACNET_DEVICE_ID_HI"];
                    tempRg2Init.status = RegisterStatus.Changed;
                    uint value = 0;
                    // TryParse leaves value at 0 when parsing fails, for example on empty or
                    // negative text.
                    bool isUint = uint.TryParse((s as TextBox).Text, out value);
                    try
                    {
                        // Sends 0xFFFF in both words when the text fails to parse or equals the
                        // default id: base 826126 for a BACnet slave, otherwise 826000, plus the
                        // DIP register. For example, with base 826000 and DIP 5, text 826005
                        // stores 0xFFFF twice, which updateControls later shows again as 826005.
                        // Any other value, and any exception raised by the comparison, goes to the
                        // catch.
                        if ((int)value == ((isBacNetSlave == true) ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value || isUint == false)
                        {
                            tempRg1Init.value = (ushort)0xFFFF;
                            tempRg2Init.value = (ushort)0xFFFF;
                        }
                        else
                        {
                            // Throwing routes every non-default value into the catch below, which
                            // holds the only code that splits the id into words.
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        // The low 16 bits go to LO and the next 16 to HI. For example, 1000000
                        // gives LO 16960 and HI 15, since 15 × 65536 + 16960 = 1000000.
                        tempRg1Init.value = (ushort)((uint)value & 0xFFFF);
                        tempRg2Init.value = (ushort)((uint)(value >> 16) & 0xFFFF);
                    }

                    // Both copies are written back only after each branch has filled them, so the
                    // two halves are always updated together.
                    registers["BACNET_DEVICE_ID_LO"] = tempRg1Init;
                    registers["BACNET_DEVICE_ID_HI"] = tempRg2Init;
                };
                tlpNETCONFIG.Controls.Add(txtBacnetId, 1, rowCounter++);

                Label lblUdpPort = new Label();
                lblUdpPort.AutoSize = true;
                lblUdpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lblUdpPort.Text = "BACnet UDP Port";
                lblUdpPort.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lblUdpPort, 0, rowCounter);

                TextBox txtUdpPort = new Widgets.Components.BackColorChangingTextBox();
                txtUdpPort.AutoSize = true;
                txtUdpPort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                txtUdpPort.Name = "BP";
                txtUdpPort.ReadOnly = false;
                txtUdpPort.Text = "47808";
                txtUdpPort.MaxLength = 10;
                txtUdpPort.Enter += textBoxEnter;
                txtUdpPort.Leave += textBoxLeave;
                tlpNETCONFIG.Controls.Add(txtUdpPort, 1, rowCounter++);

                Button btnConfigReload = new Button();
                btnConfigReload.AutoSize = true;
                btnConfigReload.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // textBoxLeave finds the button by this name to turn it red with the "! Reload
                // Settings !" text while edits are pending.
                btnConfigReload.Name = "reloadSettingsIP";
                btnConfigReload.Text = "Reload Settings";
                btnConfigReload.Click += (s, e) =>
                {
                    // When offline, pending values must be written before the reload, so the user
                    // is asked first. Declining, or finding the worker busy, returns without
                    // reloading.
                    if (!onlineSwitch.Checked)
                    {
                        if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            // It is needed to perform write action before all operations
                            if (!readWriteWorker.IsBusy)
                            {
                                // Argument 1 starts a write on the worker. The loop keeps the UI
                                // responsive and waits for the write to finish before reloadModule runs.
                                readWriteWorker.RunWorkerAsync(1);
                                while (readWriteWorker.IsBusy)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(10);
                                }
                            }
                            else
                            {
                                MessageBox.Show("Another read/write operation in progress. Please try again.", "Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Reload module action aborted.", "Abort",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                            return;
                        }
                    }

                    // Runs straight away in online mode, or offline once the write loop above has
                    // finished.
                    reloadModule();

                    // Only direct children of the panel are visited, and every TextBox on this tab
                    // was added directly to it, so all red fields go back to black.
                    foreach (object elem in tlpNETCONFIG.Controls)
                    {
                        if (elem is TextBox)
                        {
                            (elem as TextBox).ForeColor = System.Drawing.Color.Black;
                        }
                    }

                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = System.Drawing.Color.Black;
                    (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                };
                // No row increment here, because the info label shares this row in column 2.
                tlpNETCONFIG.Controls.Add(btnConfigReload, 1, rowCounter);

                Label lblxSettingsIp = new Label();
                lblxSettingsIp.AutoSize = true;
                lblxSettingsIp.Anchor = AnchorStyles.Left;
                lblxSettingsIp.Name = "reloadIPSettingsInfoLabel";
                lblxSettingsIp.Text = string.Empty;
                // Starts empty. textBoxLeave fills it with the reload reminder, and the button
                // click clears it again.
                lblxSettingsIp.ForeColor = Color.Red;
                tlpNETCONFIG.Controls.Add(lblxSettingsIp, 2, rowCounter++);

                // Add layout to tab page
                networkConfiguration.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Marks the register Blocked so updateControls stops overwriting the box, and saves the
        /// current text in the inherited oldValue for textBoxLeave. oldValue is one shared field,
        /// which works because WinForms raises Leave for one box before Enter for the next.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox control = sender as TextBox;
            SpecialReg tempSP = specialRegisters[control.Name];
            tempSP.status = RegisterStatus.Blocked;
            specialRegisters[control.Name] = tempSP;

            oldValue = control.Text;
        }

        /// <summary>
        /// If the text differs from what it was on Enter, stores it as a Changed register value,
        /// marks the field red and flags the reload button. An unchanged field is Unblocked again
        /// after leaving.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            // Returns while an update method is writing controls, so a focus change in that window
            // does not turn refreshed text into a Changed value.
            if (silentUpdate) return;

            TextBox control = sender as TextBox;

            if (!control.Text.Equals(oldValue))
            {
                SpecialReg tempSP = specialRegisters[control.Name];
                tempSP.status = RegisterStatus.Changed;
                tempSP.value = control.Text;
                specialRegisters[control.Name] = tempSP;

                control.ForeColor = Color.Red;

                // The button and hint label are found by name in the module's whole control tree,
                // because the tab panel is only a local of createSpecialControls.
                Control.ControlCollection controls = getControls().Controls;

                (controls.Find("reloadSettingsIP", true)[0] as Button).ForeColor = System.Drawing.Color.Red;
                (controls.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";
                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information " +
                        "to the module in order to save changed settings.";
            }
            else
            {
                SpecialReg tempSP = specialRegisters[control.Name];
                tempSP.status = RegisterStatus.Unblocked;
                specialRegisters[control.Name] = tempSP;
            }
        }

        /// @brief Update controls page by page
        /// @param page
        protected override void updateControlsPageByPage(int page)
        {
            // The base refresh runs first. This override then sets the version-based Enabled state
            // and every non-null special register, regardless of Blocked or Changed status, unlike
            // updateControls.
            base.updateControlsPageByPage(page);

            silentUpdate = true;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // Controls
                Control.ControlCollection controls = getControls().Controls;

                // The version is the high byte of MODULE_TYPE_VERSION, with tens as major and
                // units as minor. For example, 0x2A00 gives 42, so version 4.2 and the CF box is
                // enabled; 0x2300 gives 35, so version 3.5 and it stays disabled.
                int modTypeVersion = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                version = new Version(String.Format("{0}.{1}", modTypeVersion / 10, modTypeVersion % 10));
                sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;

                foreach (string elem in new List<string>(specialRegisters.Keys))
                {
                    // A register with no value yet leaves its control showing the default or last
                    // text.
                    if (specialRegisters[elem].value == null) continue;

                    if (controls.Find(elem, true)[0] is TextBox)
                    {
                        (controls.Find(elem, true)[0] as TextBox).Text = specialRegisters[elem].value.ToString();
                    }
                    else if (controls.Find(elem, true)[0] is CheckBox)
                    {
                        // Values other than "1" or "0" leave the box unchanged.
                        if (specialRegisters[elem].value.ToString() == "1")
                        {
                            (controls.Find(elem, true)[0] as CheckBox).Checked = true;
                        }
                        else if (specialRegisters[elem].value.ToString() == "0")
                        {
                            (controls.Find(elem, true)[0] as CheckBox).Checked = false;
                        }
                    }
                }

                (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

            }

            // Cleared so that the text and CheckBox handlers react to user edits again.
            silentUpdate = false;
        }

        /// @brief Update controls whose registers are not blocked by the user
        /// @param pageId
        protected override void updateControls(int pageId)
        {
            // Polling refresh. Unlike updateControlsPageByPage, it acts only for page 2, derives
            // the version once, and rewrites only registers whose status is Unblocked.
            base.updateControls(pageId);

            silentUpdate = true;

            if (pageId == 2 && (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB))
            {
                // Controls
                Control.ControlCollection controls = getControls().Controls;

                if (doOnce == false )
                {
                    int modTypeVersion = ((ushort)registers["MODULE_TYPE_VERSION"].value & 0xFF00) >> 8;
                    version = new Version(String.Format("{0}.{1}", modTypeVersion / 10, modTypeVersion % 10));
                    sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;

                    doOnce = true;
                }

                foreach (string elem in new List<string>(specialRegisters.Keys))
                {
                    if (specialRegisters[elem].value == null) continue;

                    // Blocked means the user is editing, and Changed means an edit is waiting to
                    // be sent. Both are skipped so that unsent input stays on screen.
                    if (specialRegisters[elem].status == RegisterStatus.Unblocked)
                    {
                        if (controls.Find(elem, true)[0] is TextBox)
                        {
                            (controls.Find(elem, true)[0] as TextBox).Text = specialRegisters[elem].value.ToString();
                        }
                        else if (controls.Find(elem, true)[0] is CheckBox)
                        {
                            if (specialRegisters[elem].value.ToString() == "1")
                            {
                                (controls.Find(elem, true)[0] as CheckBox).Checked = true;
                            }
                            else if (specialRegisters[elem].value.ToString() == "0")
                            {
                                (controls.Find(elem, true)[0] as CheckBox).Checked = false;
                            }
                        }
                    }
                }

                (controls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

                // Protocol type
                if (registers["CFG_PROTOCOL_TYPE"].value != null)
                {
                    ushort regValue = (ushort)registers["CFG_PROTOCOL_TYPE"].value;

                    // Reset to false before decoding, so only case 3 leaves it true. The BacnetId
                    // Leave handler and the id display below both read it.
                    isBacNetSlave = false;
                    string result = "";
                    // Bits 3 and 4 choose the protocol. For example, 0x18 gives 3, shown as BACnet
                    // with isBacNetSlave set; 0x08 gives 1, BACnet without it; 0x10 gives 2,
                    // Modbus ASCII.
                    switch ((regValue >> 3) & 0x03)
                    {
                        case 0:
                            result = "Modbus RTU";
                            break;
                        case 1:
                            result = "BACnet";
                            break;
                        case 2:
                            result = "Modbus ASCII";
                            break;
                        case 3:
                            result = "BACnet";
                            isBacNetSlave = true;
                            break;
                        default:
                            result = "Unknown";
                            break;
                    }

                    (controls.Find("ProtocolType", true)[0] as TextBox).Text = result;
                }

                // BACnet Device Id
                if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked &&
                                registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                {
                    // Rebuilds the 32-bit id as HI << 16 plus LO. Both words at 0xFFFF give
                    // 0xFFFFFFFF, which is shown as the default base plus the DIP value. The base
                    // is 826126 for a BACnet slave, otherwise 826000, as in the Leave handler.
                    uint value = ((uint)((ushort)registers["BACNET_DEVICE_ID_HI"].value << 16) + (ushort)registers["BACNET_DEVICE_ID_LO"].value);
                    if (value == 0xFFFFFFFF)
                    {
                        (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave == true) ? 826126 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value).ToString();
                    }
                    else
                        (controls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                }

            }

            // Cleared so that user edits are tracked again after the refresh.
            silentUpdate = false;
        }

        /// @brief Read values from controls => write to module
        protected override void readControls()
        {
            // Copies every special register from its control, whatever its status. Values stay
            // strings, with "1" or "0" for the CF box.
            base.readControls();

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // Controls
                Control.ControlCollection controls = getControls().Controls;

                // Only the value changes here; the status is left as the focus and click handlers
                // set it.
                foreach (string elem in new List<string>(specialRegisters.Keys))
                {
                    SpecialReg tempSP = specialRegisters[elem];
                    // A key whose control is neither a TextBox nor a CheckBox keeps its previous
                    // value, since neither branch assigns it.
                    if (controls.Find(elem, true)[0] is TextBox)
                    {
                        tempSP.value = (controls.Find(elem, true)[0] as TextBox).Text;
                    }
                    else if (controls.Find(elem, true)[0] is CheckBox)
                    {
                        tempSP.value = ((controls.Find(elem, true)[0] as CheckBox).Checked == true) ? "1" : "0";
                    }
                    specialRegisters[elem] = tempSP;
                }
            }
        }
    }
}
