/*
 * Adds the network and protocol settings tab for the 4TO-H-IP variant of the 4TO-H module, and
 * keeps that tab in sync with the module's register tables. The constructors build extra registers
 * and then the tab. Edits flow through the Enter/Leave and CheckedChanged handlers into
 * specialRegisters or the BACnet id register pair, with each register's status set to Blocked,
 * Changed or Unblocked. The update overrides copy register values back into the controls with
 * silentUpdate raised, so those handlers ignore programmatic changes. readControls copies every
 * special register back from the control whose Name equals its key, so register keys and control
 * names must match one to one.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using MixConfigurator.Communication;
using System.Windows.Forms;
using System.Collections.Generic;
using MixConfigurator.Widgets.Components;
using System.Drawing;
using System.Net.NetworkInformation;
using System.IO.BACnet;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Module4TOH subclass whose constructors pass true as the extra base argument. It adds one
    /// Modbus register, a set of special registers keyed by short names, and a settings tab whose
    /// editable controls carry those same names.
    /// </summary>
    public class Module4TOHIP : Module4TOH
    {
        /// <summary>
        /// Registers are created before the controls. The special register keys must exist before
        /// any handler or update method looks them up by control name.
        /// </summary>
        public Module4TOHIP(USB usb) : base(usb, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        public Module4TOHIP(byte addr, TCP tcp) : base(addr, tcp, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// The BACnet constructor skips createSpecialRegisters, so no special registers or
        /// MODBUS_DEVICE_ADDRESS entry are added on this path. Only createSpecialControls runs.
        /// </summary>
        public Module4TOHIP(BacNode type, BacnetClient comm) : base(type, comm, true)
        {
            createSpecialControls();
        }

        /// <summary>
        /// Declared `new static`, so it hides the base class's getId instead of overriding it.
        /// Which value a caller gets depends on the type it names in the call.
        /// </summary>
        public new static byte getId()
        {
            return 97;
        }

        public override string getName()
        {
            return "4TO-H-IP";
        }

        /// <summary>
        /// Also a hidden static rather than an override, and it returns the same text as getName.
        /// </summary>
        public new static string getStaticString()
        {
            return "4TO-H-IP";
        }

        /// <summary>
        /// Runs only for non-BACnet interfaces. Each key added here must later match a control Name
        /// in the settings tab, because readControls and the update methods look up controls by key
        /// and index the Find result directly.
        /// </summary>
        protected void createSpecialRegisters()
        {
            if (devInterface != DeviceInterface.BACNET)
            {
                /* Modbus */
                Module.Reg mbAddr = new Module.Reg((byte)2, (ushort)1, Module.RegisterSize.u16, Module.RegisterType.RO, null);
                // Added to registers, not specialRegisters. Its value is shown in the read-only
                // deviceModbusAddress box by both update methods, which call ToString on it
                // without a null check.
                registers.Add("MODBUS_DEVICE_ADDRESS", mbAddr);

                /* Network */
                Module.SpecialReg ipAddr = new Module.SpecialReg((byte)2, null);
                // Special registers start with a null value. The update methods skip null values,
                // so each box keeps its default text until a value has been read from the device.
                specialRegisters.Add("IP", ipAddr);
                Module.SpecialReg snAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("SN", snAddr);
                Module.SpecialReg gwAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("GW", gwAddr);
                Module.SpecialReg macAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("MAC", macAddr);
                Module.SpecialReg mpAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("MP", mpAddr);
                Module.SpecialReg hpAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("HP", hpAddr);
                Module.SpecialReg ctAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("CT", ctAddr);
                Module.SpecialReg rtAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("RT", rtAddr);
                Module.SpecialReg bpAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("BP", bpAddr);
                Module.SpecialReg cfAddr = new Module.SpecialReg((byte)2, null);
                specialRegisters.Add("CF", cfAddr);
            }
        }

        /// <summary>
        /// Builds the settings tab only for TCP or USB interfaces. Inside that branch,
        /// isBacnetModule switches between an editable layout and a read-only one that shows
        /// address data from bacDevice. Each field is a label in column 0 and a control in column 1
        /// on the same row.
        /// </summary>
        protected void createSpecialControls()
        {
            var ctrl = getControls();
            // Indexes the Find result at [0] directly, so the base controls must contain a control
            // named TabControl.
            TabControl tabCtrl = ctrl.Controls.Find("TabControl", true)[0] as TabControl;

            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // Row cursor for the table. A label is added at row, then its value control at
                // row++, so both share one row. Blank labels added at row++ act as spacers between
                // sections.
                int row = 0;

                /* Communication tab */
                FocusableTabPage tpNETCONFIG = new FocusableTabPage();
                tpNETCONFIG.Name = "tpNETCONFIG";
                
                // In BACnet mode the tab is informational. The address and BACnet boxes below are
                // made read-only, and the Modbus-only fields are left out.
                tpNETCONFIG.Text = isBacnetModule ? "IP Information" : "IP Configuration";

                tabCtrl.TabPages.Add(tpNETCONFIG);

                FocusableTableLayoutPanel tlpNETCONFIG = new FocusableTableLayoutPanel();

                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;
                tlpNETCONFIG.ColumnCount = 3;

                for (int i = 0; i < tlpNETCONFIG.ColumnCount; i++)
                {
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }

                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);
                // Sixteen AutoSize row styles are pre-created. Rows are filled in order through
                // the row cursor.
                tlpNETCONFIG.RowCount = 16;

                for (int i = 0; i < tlpNETCONFIG.RowCount; i++)
                {
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                Label lInterfaceType;
                TextBox ipCtrl;
                TextBox maskCtrl;
                TextBox gatewayCtrl;
                TextBox macCtrl;
                TextBox portCtrl;
                TextBox mpCtrl;
                TextBox mbAddressCtrl;
                TextBox ctimeoutCtrl;
                TextBox rTimeoutCtrl;
                TextBox bpCtrl;
                CheckBox cfCtrl;

                /* information */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = isBacnetModule ? "Network Information" : "Network Configuration";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                // The heading spans columns 0 and 1. Column 2 is used only by the reload info
                // label at the bottom.
                tlpNETCONFIG.SetColumnSpan(lInterfaceType, 2);
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);

                /* IP Address */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = "Ip Address";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                ipCtrl = new BackColorChangingTextBox();
                ipCtrl.AutoSize = true;
                ipCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // The Name of each editable box is the specialRegisters key that textBoxEnter and
                // textBoxLeave look up. Renaming a box without renaming the key makes those
                // handlers fail.
                ipCtrl.ReadOnly = isBacnetModule;
                ipCtrl.Name = "IP";
                ipCtrl.Text = "192.168.1.123";
                ipCtrl.MaxLength = 15;
                ipCtrl.Enter += new EventHandler(textBoxEnter);
                ipCtrl.Leave += new EventHandler(textBoxLeave);

                // Builds a dotted string from the first four bytes of the BACnet address. For
                // example, bytes a, b, c, d give "a.b.c.d". The default text stays when
                // bacDevice.adr is null.
                if (isBacnetModule && bacDevice.adr != null)
                {
                    string ip = String.Empty;
                    for(int i = 0; i < 4; i++)
                    {
                        ip += bacDevice.adr.adr[i];
                        if (i != 3) ip += ".";
                    }
                    ipCtrl.Text = ip;
                }
                tlpNETCONFIG.Controls.Add(ipCtrl, 1, row++);

                // The Modbus-mode address, port and MAC rows exist only outside BACnet mode. The
                // code that reads the SN, GW, MAC and HP keys finds these controls only when the
                // same non-BACnet branch created both sides.
                if(!isBacnetModule)
                {
                    /* Mask */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Mask";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    maskCtrl = new BackColorChangingTextBox();
                    maskCtrl.AutoSize = true;
                    maskCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    maskCtrl.Name = "SN";
                    maskCtrl.Text = "255.255.255.0";
                    maskCtrl.MaxLength = 15;
                    maskCtrl.Enter += new EventHandler(textBoxEnter);
                    maskCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(maskCtrl, 1, row++);

                    /* Gateway */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Gateway";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    gatewayCtrl = new BackColorChangingTextBox();
                    gatewayCtrl.AutoSize = true;
                    gatewayCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    gatewayCtrl.Name = "GW";
                    gatewayCtrl.Text = "192.168.1.1";
                    gatewayCtrl.MaxLength = 15;
                    gatewayCtrl.Enter += new EventHandler(textBoxEnter);
                    gatewayCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(gatewayCtrl, 1, row++);

                    /* MAC Address */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "MAC Address";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    // A plain TextBox with no Enter/Leave handlers. Its value changes only through
                    // the update methods, and readControls copies its text back unchanged.
                    macCtrl = new TextBox();
                    macCtrl.AutoSize = true;
                    macCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    macCtrl.Name = "MAC";
                    macCtrl.Text = "00:1E:C0:AF:8E:D1";
                    macCtrl.ReadOnly = true;
                    tlpNETCONFIG.Controls.Add(macCtrl, 1, row++);

                    /* Http Port */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Http Port";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    portCtrl = new BackColorChangingTextBox();
                    portCtrl.AutoSize = true;
                    portCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    portCtrl.Name = "HP";
                    portCtrl.Text = "80";
                    portCtrl.MaxLength = 5;
                    portCtrl.Enter += new EventHandler(textBoxEnter);
                    portCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(portCtrl, 1, row++);

                    // Spacer row with no text, separating the address block from the protocol row.
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);
                }
                

                /* Protocol Type */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = "Protocol Type";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                TextBox protocolTypeCtrl = new TextBox();
                protocolTypeCtrl.AutoSize = true;
                protocolTypeCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                protocolTypeCtrl.Name = "ProtocolType";
                // In BACnet mode, the protocol text comes from the BACnet client's transport type.
                // Otherwise it shows "Unknown" until updateControls decodes CFG_PROTOCOL_TYPE.
                protocolTypeCtrl.Text = isBacnetModule ? String.Format("BACnet {0}", bacnetClient.Transport.Type.ToString()) : "Unknown";
                protocolTypeCtrl.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(protocolTypeCtrl, 1, row++);

                if(!isBacnetModule)
                {
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);

                    /* MODBUS Configuration */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Modbus Configuration";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.SetColumnSpan(lInterfaceType, 2);
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);

                    /* TCP Port */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Modbus TCP Port";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    mpCtrl = new BackColorChangingTextBox();
                    mpCtrl.AutoSize = true;
                    mpCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    mpCtrl.Name = "MP";
                    mpCtrl.Text = "502";
                    mpCtrl.MaxLength = 5;
                    mpCtrl.Enter += new EventHandler(textBoxEnter);
                    mpCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(mpCtrl, 1, row++);

                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Modbus Address";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    // Read-only and absent from specialRegisters. Its text is set from
                    // MODBUS_DEVICE_ADDRESS by the update methods, and nothing reads it back.
                    mbAddressCtrl = new TextBox();
                    mbAddressCtrl.AutoSize = true;
                    mbAddressCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    mbAddressCtrl.Name = "deviceModbusAddress";
                    mbAddressCtrl.Text = "1";
                    mbAddressCtrl.MaxLength = 3;
                    mbAddressCtrl.ReadOnly = true;
                    tlpNETCONFIG.Controls.Add(mbAddressCtrl, 1, row++);

                    /* CTimeout */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Modbus TCP Timeout [s]";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    ctimeoutCtrl = new BackColorChangingTextBox();
                    ctimeoutCtrl.AutoSize = true;
                    ctimeoutCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    ctimeoutCtrl.Name = "CT";
                    ctimeoutCtrl.Text = "1000";
                    ctimeoutCtrl.MaxLength = 10;
                    ctimeoutCtrl.Enter += new EventHandler(textBoxEnter);
                    ctimeoutCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(ctimeoutCtrl, 1, row++);

                    /* RTimeout */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "RS485 Timeout [ms]";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    rTimeoutCtrl = new BackColorChangingTextBox();
                    rTimeoutCtrl.AutoSize = true;
                    rTimeoutCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    rTimeoutCtrl.Name = "RT";
                    rTimeoutCtrl.Text = "1000";
                    rTimeoutCtrl.MaxLength = 10;
                    rTimeoutCtrl.Enter += new EventHandler(textBoxEnter);
                    rTimeoutCtrl.Leave += new EventHandler(textBoxLeave);
                    tlpNETCONFIG.Controls.Add(rTimeoutCtrl, 1, row++);

                    /* Send ModbusErrors CheckBox */
                    lInterfaceType = new Label();
                    lInterfaceType.AutoSize = true;
                    lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    lInterfaceType.Text = "Send Modbus Errors";
                    lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                    tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                    cfCtrl = new CheckBox();
                    cfCtrl.AutoSize = true;
                    cfCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    cfCtrl.Name = "CF";
                    cfCtrl.Text = null;
                    // The handler stores "1" or "0" as the register value. These are the same
                    // strings the update methods compare against when setting Checked. Any other
                    // stored value leaves the checkbox as it is.
                    cfCtrl.CheckedChanged += new EventHandler((object s, EventArgs e) =>
                    {
                        // Setting Checked from the update methods raises this event. The
                        // silentUpdate guard stops those refreshes from marking the register
                        // Changed.
                        if (silentUpdate) return;

                        CheckBox cb = s as CheckBox;
                        if (cb.Checked)
                        {
                            Module.SpecialReg reg = specialRegisters[cb.Name];
                            reg.value = "1";
                            reg.status = Module.RegisterStatus.Changed;
                            specialRegisters[cb.Name] = reg;
                        }
                        else if (!cb.Checked)
                        {
                            Module.SpecialReg reg = specialRegisters[cb.Name];
                            reg.value = "0";
                            reg.status = Module.RegisterStatus.Changed;
                            specialRegisters[cb.Name] = reg;
                        }
                    });
                    tlpNETCONFIG.Controls.Add(cfCtrl, 1, row++);
                }
                

                /* BACnet Information */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);

                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = isBacnetModule ? "BACnet Information" : "BACnet Configuration";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lInterfaceType, 2);
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row++);

                /* BACnet Id */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = "BACnet Id";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                protocolTypeCtrl = new BackColorChangingTextBox();
                protocolTypeCtrl.AutoSize = true;
                protocolTypeCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                protocolTypeCtrl.Name = "BacnetId";
                protocolTypeCtrl.ReadOnly = isBacnetModule;
                protocolTypeCtrl.Text = isBacnetModule ? bacDevice.device_id.ToString() : "0";
                // The BacnetId box is not a special register. It maps onto the
                // BACNET_DEVICE_ID_LO/HI pair, so it gets its own handlers instead of textBoxEnter
                // and textBoxLeave.
                protocolTypeCtrl.Enter += new EventHandler((object s, EventArgs e) =>
                {
                    Module.Reg regLo = registers["BACNET_DEVICE_ID_LO"];
                    regLo.status = Module.RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = regLo;

                    Module.Reg regHi = registers["BACNET_DEVICE_ID_HI"];
                    regHi.status = Module.RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = regHi;
                });
                // Both registers are marked Changed on every Leave, even when the text was not
                // edited. Because the status is never set back to Unblocked here, updateControls
                // stops refreshing this box after the first focus.
                protocolTypeCtrl.Leave += new EventHandler((object s, EventArgs e) =>
                {
                    Module.Reg regLo = registers["BACNET_DEVICE_ID_LO"];
                    regLo.status = Module.RegisterStatus.Changed;
                    Module.Reg regHi = registers["BACNET_DEVICE_ID_HI"];
                    regHi.status = Module.RegisterStatus.Changed;

                    // When parsing fails, TryParse leaves val at 0 and res is false. The condition
                    // below then sends that case to the all-ones branch.
                    uint val = 0;
                    bool res = UInt32.TryParse((s as TextBox).Text, out val);

                    try
                    {
                        // If the typed id equals the mode's base plus the DIP value, or the text
                        // is not a valid uint, both halves become 0xFFFF. Otherwise the throw
                        // jumps to the catch, which stores the split id. An exception from reading
                        // ADDR_DIP_BACNET also lands there. For example, with isBacNetSlave false
                        // and DIP 5, typing 826005 stores 0xFFFF, 0xFFFF.
                        if ((int)val == ((isBacNetSlave == true) ? 826126 : 826000) + (UInt16)registers["ADDR_DIP_BACNET"].value || !res)
                        {
                            regLo.value = (UInt16)0xFFFF;
                            regHi.value = (UInt16)0xFFFF;
                        }
                        else
                            throw new Exception();
                    }
                    catch (Exception)
                    {
                        // Splits the 32-bit id into two 16-bit halves. For example, 100000 is
                        // 0x186A0, so LO becomes 0x86A0 (34464) and HI becomes 1. updateControls
                        // joins them back as HI << 16 plus LO.
                        regLo.value = (UInt16)(val & 0xFFFF);
                        regHi.value = (UInt16)((val >> 16) & 0xFFFF);
                    }

                    registers["BACNET_DEVICE_ID_LO"] = regLo;
                    registers["BACNET_DEVICE_ID_HI"] = regHi;
                });
                tlpNETCONFIG.Controls.Add(protocolTypeCtrl, 1, row++);

                /* BP */
                lInterfaceType = new Label();
                lInterfaceType.AutoSize = true;
                lInterfaceType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                lInterfaceType.Text = "BACnet UDP Port";
                lInterfaceType.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lInterfaceType, 0, row);

                bpCtrl = new BackColorChangingTextBox();
                bpCtrl.AutoSize = true;
                bpCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                bpCtrl.Name = "BP";
                bpCtrl.ReadOnly = isBacnetModule;
                bpCtrl.Text = "47808";
                bpCtrl.MaxLength = 10;
                bpCtrl.Enter += new EventHandler(textBoxEnter);
                bpCtrl.Leave += new EventHandler(textBoxLeave);

                /* Ugly workaround for port */
                if (isBacnetModule && bacDevice.adr != null)
                {
                    // Bytes 4 and 5 of the address form a big-endian 16-bit number. For example,
                    // 0xBA and 0xC0 give 47808, shown as "BAC0 (47808)". Because of this format,
                    // the text is not a plain number in BACnet mode.
                    int dec = (bacDevice.adr.adr[4] << 8) + bacDevice.adr.adr[5];
                    String hex = dec.ToString("X");
                    bpCtrl.Text = String.Format("{0} ({1})", hex, dec.ToString());
                }
                tlpNETCONFIG.Controls.Add(bpCtrl, 1, row++);

                /* Reload Settings Button */
                Button reloadSettings = new Button();
                reloadSettings.AutoSize = true;
                reloadSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                reloadSettings.Name = "reloadSettingsIP";
                reloadSettings.Text = "Reload Settings";
                // Reload needs the pending edits on the device first. When online mode is off, the
                // user is asked to write first. A No answer, or a worker that is already busy,
                // returns without reloading.
                reloadSettings.Click += new EventHandler((object s, EventArgs e) =>
                {
                    // onlineSwitch and readWriteWorker are used here without being defined in this
                    // class.
                    if (!onlineSwitch.Checked)
                    {
                        DialogResult result = MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                        {
                            if (!readWriteWorker.IsBusy)
                            {
                                // The write is queued on the worker and the reload waits for it
                                // to finish while the UI keeps processing messages.
                                readWriteWorker.RunWorkerAsync(1);
                                while (readWriteWorker.IsBusy)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(10);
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
                    // Runs directly when online mode is on, or after the forced write has
                    // finished.
                    reloadModule();

                    // Clears the red marks that textBoxLeave put on edited boxes. Only TextBox
                    // controls are reset. The CF checkbox is not recoloured by either path.
                    foreach (var c in tlpNETCONFIG.Controls)
                    {
                        if (c is TextBox)
                        {
                            (c as TextBox).ForeColor = Color.Black;
                        }
                    }
                    (s as Button).Text = "Reload Settings";
                    (s as Button).ForeColor = Color.Black;

                    (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = String.Empty;
                });
                // The button takes column 1 of the last row, and the info label takes column 2.
                // textBoxLeave finds both by Name to flag that a reload is needed.
                tlpNETCONFIG.Controls.Add(reloadSettings, 1, row);

                Label reloadIPSettingsInfoLabel = new Label();
                reloadIPSettingsInfoLabel.AutoSize = true;
                reloadIPSettingsInfoLabel.Anchor = AnchorStyles.Left;
                reloadIPSettingsInfoLabel.Name = "reloadIPSettingsInfoLabel";
                reloadIPSettingsInfoLabel.Text = String.Empty;
                reloadIPSettingsInfoLabel.ForeColor = Color.Red;
                tlpNETCONFIG.Controls.Add(reloadIPSettingsInfoLabel, 2, row++);

                // The table is attached to the tab page only after all rows are built.
                tpNETCONFIG.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Blocks the register while its box has focus, so updateControls does not overwrite the
        /// text being typed. It also saves the starting text so that Leave can tell whether
        /// anything changed.
        /// </summary>
        private void textBoxEnter(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            Module.SpecialReg reg = specialRegisters[tb.Name];
            reg.status = Module.RegisterStatus.Blocked;
            specialRegisters[tb.Name] = reg;
            
            // oldValue is one shared field, so only the box that most recently gained focus can be
            // compared correctly on Leave.
            oldValue = tb.Text;
        }

        /// <summary>
        /// If the text differs from oldValue, the new text is stored with status Changed, and the
        /// reload button and info label are flagged. If the text is unchanged, the status returns
        /// to Unblocked so later updates refresh the box again.
        /// </summary>
        private void textBoxLeave(object sender, EventArgs e)
        {
            // The return happens before the status is touched, so a register keeps the status that
            // Enter gave it while silentUpdate is set.
            if (silentUpdate) return;

            TextBox tb = sender as TextBox;
            if (!tb.Text.Equals(oldValue))
            {
                Module.SpecialReg reg = specialRegisters[tb.Name];
                reg.status = Module.RegisterStatus.Changed;
                reg.value = tb.Text;
                specialRegisters[tb.Name] = reg;
                tb.ForeColor = Color.Red;

                // The controls are looked up through getControls by Name, not through a stored
                // field, so these names must stay unique in the control tree.
                var controls = getControls().Controls;
                 (controls.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controls.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";

                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            }
            else
            {
                // An untouched box goes back to Unblocked. A box that was edited stays Changed
                // until something outside this class resets its status.
                Module.SpecialReg reg = specialRegisters[tb.Name];
                reg.status = Module.RegisterStatus.Unblocked;
                specialRegisters[tb.Name] = reg;
            }
        }

        /// <summary>
        /// A full refresh after the base class's page-by-page update. Unlike updateControls, it
        /// does not check register status, so every special register with a value overwrites its
        /// control, including Blocked and Changed ones.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            base.updateControlsPageByPage(page);

            // Raised for the whole refresh, so that setting Text or Checked does not trigger
            // textBoxLeave or the CF handler as if the user had edited.
            silentUpdate = true;
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var ctrls = getControls().Controls;

                if (devInterface != DeviceInterface.BACNET) /* Modbus special registers */
                {
                    // The keys are copied to a list because the loop body replaces dictionary
                    // entries by key.
                    foreach (var srKey in new List<String>(specialRegisters.Keys))
                    {
                        if (specialRegisters[srKey].value == null)
                        {
                            continue;
                        }
                        
                        // Each lookup indexes Find directly, so every special register key needs a
                        // control with the same Name.
                        if (ctrls.Find(srKey, true)[0] is TextBox)
                        {
                            (ctrls.Find(srKey, true)[0] as TextBox).Text = specialRegisters[srKey].value.ToString();
                        }
                        else if(ctrls.Find(srKey, true)[0] is CheckBox)
                        {
                            // Values other than "1" or "0" leave the checkbox unchanged.
                            if (specialRegisters[srKey].value.ToString() == "1")
                            {
                                (ctrls.Find(srKey, true)[0] as CheckBox).Checked = true;
                            }
                            else if (specialRegisters[srKey].value.ToString() == "0")
                            {
                                (ctrls.Find(srKey, true)[0] as CheckBox).Checked = false;
                            }
                        }
                    }
                }

                (ctrls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
            }
            // Cleared after the refresh, so later user edits reach the handlers again.
            silentUpdate = false;
        }

        /// <summary>
        /// Per-page refresh. Page 0 updates the ACI boxes, and page 2 updates this settings tab.
        /// Unlike the page-by-page refresh, only Unblocked registers are written, so focused or
        /// edited fields keep the user's text.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            base.updateControls(pageId);

            silentUpdate = true;
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var ctrls = getControls().Controls;

                switch (pageId)
                {
                    case 0:
                        {
                            // Uses keys ACI1 to ACIn, where n is noOfAO. These keys must already
                            // be present in specialRegisters and as control names for the loop to
                            // succeed.
                            for (byte i = 1; i <= noOfAO; i++)
                            {
                                if (specialRegisters["ACI" + i].status == Module.RegisterStatus.Unblocked)
                                {
                                    (ctrls.Find("ACI" + i, true)[0] as TextBox).Text = specialRegisters["ACI" + i].value.ToString();
                                }
                            }
                            break;
                        }
                    case 2:
                        {
                            /* IP Configuration */
                            foreach (var srKey in new List<String>(specialRegisters.Keys))
                            {
                                if (specialRegisters[srKey].value == null)
                                {
                                    continue;
                                }

                                // Blocked (focused) and Changed (edited but not yet confirmed)
                                // registers are skipped, so pending edits are not replaced by
                                // device values.
                                if(specialRegisters[srKey].status == Module.RegisterStatus.Unblocked)
                                {
                                    if (ctrls.Find(srKey, true)[0] is TextBox)
                                    {
                                        (ctrls.Find(srKey, true)[0] as TextBox).Text = specialRegisters[srKey].value.ToString();
                                    }
                                    else if (ctrls.Find(srKey, true)[0] is CheckBox)
                                    {
                                        if (specialRegisters[srKey].value.ToString() == "1")
                                        {
                                            (ctrls.Find(srKey, true)[0] as CheckBox).Checked = true;
                                        }
                                        else if (specialRegisters[srKey].value.ToString() == "0")
                                        {
                                            (ctrls.Find(srKey, true)[0] as CheckBox).Checked = false;
                                        }
                                    }
                                }
                                   
                            }

                            (ctrls.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

                            /* Get module protocol type */
                            if (registers["CFG_PROTOCOL_TYPE"].value != null)
                            {
                                // Bits 3 and 4 of the register select the protocol name. For
                                // example, 0x18 gives (0x18 >> 3) & 3 = 3, which shows "BACnet"
                                // and sets isBacNetSlave. isBacNetSlave is reset first, so any
                                // other value clears it.
                                UInt16 value = (UInt16)registers["CFG_PROTOCOL_TYPE"].value;

                                isBacNetSlave = false;
                                String valueS = "";
                                // Any 2-bit result falls into one of cases 0 to 3.
                                switch ((value >> 3) & 3)
                                {
                                    case 0: valueS = "Modbus RTU"; break;
                                    case 1: valueS = "BACnet"; break;
                                    case 2: valueS = "Modbus ASCII"; break;
                                    case 3: valueS = "BACnet"; isBacNetSlave = true; break;
                                    default: valueS = "Unknown"; break;
                                }
                                (ctrls.Find("ProtocolType", true)[0] as TextBox).Text = valueS;
                            }

                            // The id is refreshed only when LO and HI are both Unblocked. While
                            // the box has focus both are Blocked, so typed text is not overwritten
                            // during editing.
                            if(registers["BACNET_DEVICE_ID_LO"].status == Module.RegisterStatus.Unblocked && 
                                registers["BACNET_DEVICE_ID_HI"].status == Module.RegisterStatus.Unblocked)
                            {
                                // HI is cast to UInt32 before the shift so its bits are not lost.
                                // For example, HI 1 and LO 34464 give 65536 + 34464 = 100000.
                                UInt32 value = ((UInt32)(UInt16)registers["BACNET_DEVICE_ID_HI"].value << 16) + (UInt16)registers["BACNET_DEVICE_ID_LO"].value;
                                // The all-ones pair written by the Leave handler means the default
                                // id. It is shown as the mode's default base plus the DIP value, while a real id is
                                // shown as the joined 32-bit number, HI shifted left by 16 plus
                                // LO.
                                if (value == 0xFFFFFFFF)
                                {
                                    (ctrls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave == true) ? 826126 : 826000) + (UInt16)registers["ADDR_DIP_BACNET"].value).ToString();
                                }
                                else (ctrls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();                      
                            }
                            break;
                        }
                }
            }
            silentUpdate = false;
        }

        /// <summary>
        /// Copies the current control states back into the special registers before the base
        /// class's data is used. TextBoxes supply their text and the checkbox supplies "1" or "0".
        /// The BacnetId, ProtocolType and deviceModbusAddress boxes are not special registers, so
        /// they are not read here.
        /// </summary>
        protected override void readControls()
        {
            base.readControls();
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                var ctrls = getControls().Controls;

                if(devInterface != DeviceInterface.BACNET)
                {
                    /* Modbus special registers */
                    foreach (var srKey in new List<String>(specialRegisters.Keys))
                    {
                        // The value is replaced without changing the status. Blocked or Changed
                        // marks set by the handlers are kept.
                        Module.SpecialReg reg = specialRegisters[srKey];
                        // A control that is neither a TextBox nor a CheckBox leaves the value as
                        // it was, but the entry is still written back.
                        if (ctrls.Find(srKey, true)[0] is TextBox)
                        {
                            reg.value = (ctrls.Find(srKey, true)[0] as TextBox).Text;
                        }
                        else if (ctrls.Find(srKey, true)[0] is CheckBox)
                        {
                            // Uses the same "1"/"0" encoding as the CF CheckedChanged handler and
                            // the update methods.
                            reg.value = (ctrls.Find(srKey, true)[0] as CheckBox).Checked ? "1" : "0";
                        }
                        specialRegisters[srKey] = reg;
                    }
                }
            }
        }
    }
}
