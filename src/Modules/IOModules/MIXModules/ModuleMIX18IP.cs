/*
 * Adds IP-specific configuration to the MIX18 module. For any interface other than BACnet, it
 * registers network, Modbus and BACnet settings as special registers and builds an "IP
 * Configuration" tab whose input controls are named after those register keys. Editing a text box
 * blocks its register on focus; on leave, the new text is stored with Changed status and the
 * reload button is flagged. The Send Modbus Errors checkbox and the BACnet Id box write straight
 * into their registers. The update overrides copy register values into the controls with
 * silentUpdate set, so the checkbox and textBoxLeave handlers ignore those changes, and
 * readControls copies the controls back into the registers.
 */
using MixConfigurator.Communication;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.BACnet;
using System.Threading;
using System.Windows.Forms;

namespace MixConfigurator.Modules.IOModules.MIXModules
{
    /// <summary>
    /// The USB and TCP constructors also create the special registers and the IP tab, and the ones
    /// without counts pass 5, 5, 4 and 4 as the DI, UI, AO and DO counts. The two BACnet
    /// constructors set only isBacnetModule and bacnetId.
    /// </summary>
    public class ModuleMIX18IP : ModuleMIX18
    {
        /// <summary>
        /// Checkbox bound to the CF special register. It starts disabled, and the update methods
        /// enable it only when the version decoded from MODULE_TYPE_VERSION is 4.0 or higher.
        /// </summary>
        public CheckBox sendModbusErrors = new CheckBox();
        /// <summary>
        /// Decoded from the high byte of MODULE_TYPE_VERSION on each update. It gates the CF
        /// checkbox, whether the UCI/ACI text boxes are editable, and the page 2 and 3 refreshes.
        /// </summary>
        private Version version = new Version();

        #region "Constructors"
        /// <summary>
        /// MIX18IP module constructor
        /// </summary>
        public ModuleMIX18IP(USB usb)
            : base(usb, 5, 5, 4, 4, true, true)
        {
            // Registers are created before the tab, and both methods do nothing for a BACnet
            // interface. Each editable text box on the tab is named after a specialRegisters key,
            // and the handlers and update methods rely on that name for their lookups.
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// MIX18IP module constructor
        /// </summary>
        public ModuleMIX18IP(byte addr, TCP tcp)
            : base(addr, tcp, 5, 5, 4, 4, true, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// MIX18IP module constructor with specific number of connectors
        /// </summary>
        public ModuleMIX18IP(USB usb, int noDI, int noUI, int noAO, int noDO)
            : base(usb, noDI, noUI, noAO, noDO, true, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// MIX18IP module constructor with specific number of connectors
        /// </summary>
        public ModuleMIX18IP(byte addr, TCP tcp, int noDI, int noUI, int noAO, int noDO)
            : base(addr, tcp, noDI, noUI, noAO, noDO, true, true)
        {
            createSpecialRegisters();
            createSpecialControls();
        }

        /// <summary>
        /// MIX18IP module constructor for BACnet devices
        /// </summary>
        public ModuleMIX18IP(BacNode type, BacnetClient comm)
            : base(type, comm, true)
        {
            // No special registers and no IP tab are created here, so none of the tab handlers in
            // this class are wired; the id is taken from the BACnet node.
            isBacnetModule = true;
            bacnetId = type.device_id;
        }

        /// <summary>
        /// MIX18IP module constructor for BACnet devices with specific number of channels
        /// </summary>
        public ModuleMIX18IP(BacNode type, BacnetClient comm, int noDI, int noUI, int noAO, int noDO, bool exAO = true, bool ipModule = true)
            : base(type, comm, noDI, noUI, noAO, noDO, true, true)
        {
            isBacnetModule = true;
            bacnetId = type.device_id;

            // These counts are the upper bounds of the update loops over the UCI and ACI text
            // boxes.
            this.noOfDI = noDI;
            this.noOfUI = noUI;
            this.noOfAO = noAO;
            this.noOfDO = noDO;
        }
        #endregion

        #region "General information"

        /// <summary>
        /// Returns module unique id
        /// </summary>
        /// <returns>unique module id</returns>
        public static byte getId()
        {
            return 0x34; // MIX18-IP device mark
        }

        /// <summary>
        /// Returns module name
        /// </summary>
        /// <returns>module name</returns>
        public override string getName()
        {
            return "MIX18-IP";
        }

        /// <summary>
        /// Returns templates module name string
        /// </summary>
        /// <returns>module name string</returns>
        public static string getStaticString()
        {
            // Returns the same text as getName but needs no instance.
            return "MIX18-IP";
        }
        #endregion

        #region "Module functionality functions"
        /// <summary>
        /// Creates control components of the module for special registers
        /// </summary>
        protected void createSpecialRegisters()
        {
            // Special registers for IP module
            if (devInterface != DeviceInterface.BACNET)
            {
                // Read-only register whose value the update methods copy into the read-only
                // deviceModbusAddress box; it is never read back from that box.
                registers.Add("MODBUS_DEVICE_ADDRESS", new Reg(5, (UInt16)1, RegisterSize.u16, RegisterType.RO));

                // Every key added here must match the Name of a control under getControls(),
                // because readControls and the update loops call Find(key)[0] for each key and
                // indexing an empty result throws. They all use the same 5 that updateControls
                // matches as the pageId for refreshing this tab.
                specialRegisters.Add("IP", new SpecialReg(5));			 // Net configuration IP
                specialRegisters.Add("SN", new SpecialReg(5));			 // Net configuration mask
                specialRegisters.Add("GW", new SpecialReg(5));			 // Net configuration gateway
                specialRegisters.Add("MAC", new SpecialReg(5));			 // Net configuration MAC

                // MP, HP and BP hold port numbers and CT and RT timeouts, all kept as the text of
                // their boxes.
                specialRegisters.Add("MP", new SpecialReg(5));			 // Modbus port
                specialRegisters.Add("HP", new SpecialReg(5));			 // Http port
                specialRegisters.Add("CT", new SpecialReg(5));			 // TCP timeout
                specialRegisters.Add("RT", new SpecialReg(5));			 // RS485 timeout
                specialRegisters.Add("BP", new SpecialReg(5));			 // BACnet port
                // CF is the only key backed by a checkbox; its value is kept as the string "1" or
                // "0".
                specialRegisters.Add("CF", new SpecialReg(5));			 // Modbus errors responses
            }
        }

        /// <summary>
        /// Creates control components of the module - network tab
        /// </summary>
        protected void createSpecialControls()
        {
            // Find searches recursively, so the shared TabControl may sit anywhere under the
            // module's controls, but one named TabControl must exist for the [0] index. The IP
            // page is appended after the pages it already holds.
            Control mainTab = getControls();
            TabControl TabControl = (mainTab.Controls.Find("TabControl", true)[0] as TabControl);

            // Tab for IP configuration
            if (devInterface != DeviceInterface.BACNET)
            {
                // Row index for the table. Each label/input pair goes into row ic, after which ic
                // advances; headings and spacer labels take a row of their own.
                int ic = 0; // Controls counter

                // Tab page container for network configuration
                TabPage tpNETCONFIG = new Widgets.Components.FocusableTabPage();
                tpNETCONFIG.Name = "tpNETCONFIG";
                tpNETCONFIG.Text = "IP Configuration";
                TabControl.TabPages.Add(tpNETCONFIG);

                // Container for network configuration components
                TableLayoutPanel tlpNETCONFIG = new Widgets.Components.FocusableTableLayoutPanel();
                tlpNETCONFIG.Name = "tlpNETCONFIG";
                tlpNETCONFIG.AutoSize = true;
                // Column 0 holds labels and column 1 inputs; column 2 is used only by the reload
                // info label on the last row.
                tlpNETCONFIG.ColumnCount = 3;
                for (int i = 0; i < tlpNETCONFIG.ColumnCount; ++i)
                    tlpNETCONFIG.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));   // Column styles
                tlpNETCONFIG.Padding = new Padding(10);
                tlpNETCONFIG.Location = new Point(0, 0);
                tlpNETCONFIG.RowCount = 16;                             // Number of rows
                for (int i = 0; i < tlpNETCONFIG.RowCount; ++i)
                    tlpNETCONFIG.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // Row styles

                // Heading
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Network Configuration";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                // Section headings span both the label and the input column.
                tlpNETCONFIG.SetColumnSpan(lb, 2);
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // Create label, textbox pair for ip address
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Ip Address";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                // Editable network fields use BackColorChangingTextBox and share textBoxEnter and
                // textBoxLeave, which find their special register by the box's Name.
                TextBox tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "IP";
                // This default is shown until an update writes the register value; if readControls
                // runs first, it copies this text into the register.
                tx.Text = "192.168.1.123";
                // Fifteen characters fit the longest dotted IPv4 address, such as 255.255.255.255.
                tx.MaxLength = 15;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Create label, textbox pair for net mask
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Mask";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "SN";
                tx.Text = "255.255.255.0";
                tx.MaxLength = 15;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Create label, textbox pair for gateway
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Gateway";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "GW";
                tx.Text = "192.168.1.1";
                tx.MaxLength = 15;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Create label, textbox pair for MAC address
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "MAC Address";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                // MAC is a plain read-only box with no Enter/Leave handlers, so it is never marked
                // Changed, but readControls still copies its text into the MAC register.
                tx = new TextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "MAC";
                tx.Text = "00:1E:C0:AF:8E:D1";
                tx.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Create label, textbox pair for http port
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Http Port";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "HP";
                tx.Text = "80";
                // Five characters cover port numbers up to 65535.
                tx.MaxLength = 5;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Spacing element 1
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // Heading for protocol type
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Protocol Type";
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                // Filled by updateControls from bits 3–4 of CFG_PROTOCOL_TYPE. ProtocolType is not
                // a special-register key, so readControls never reads it back.
                tx = new TextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "ProtocolType";
                tx.Text = "Unknown";
                tx.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Spacing element 2
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // Modbus heading
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Modbus Configuration";       // Label
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lb, 2);
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // Modbus port label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Modbus TCP Port";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "MP";
                tx.Text = "502";
                tx.MaxLength = 5;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Modbus address textbox label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Modbus Address";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                // Not a special-register key: it displays MODBUS_DEVICE_ADDRESS and is never
                // written back.
                tx = new TextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "deviceModbusAddress";
                tx.Text = "1";
                tx.MaxLength = 3;
                tx.ReadOnly = true;
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Tcp timeout label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points 
                lb.Text = "Modbus TCP Timeout [s]";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "CT";
                tx.Text = "1000";
                tx.MaxLength = 10;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // RS485 timeout label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "RS485 Timeout [ms]";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "RT";
                tx.Text = "1000";
                tx.MaxLength = 10;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Send Modbus errors label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "Send Modbus Errors";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                // Because the checkbox is a class field, the update methods can enable it and set
                // Checked directly; its Name CF ties it to the CF special register.
                sendModbusErrors.AutoSize = true;
                // It stays disabled until an update finds version 4.0 or higher.
                sendModbusErrors.Enabled = false;
                sendModbusErrors.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                sendModbusErrors.Name = "CF";
                sendModbusErrors.Text = null;
                // Each user toggle writes "1" or "0" into CF with Changed status. Unlike the text
                // boxes, it does not turn the reload button red or set the info label.
                sendModbusErrors.CheckedChanged += (s, e) =>
                {
                    // Set while the update methods assign Checked from the register, so a refresh
                    // does not mark CF as Changed again.
                    if (silentUpdate)
                        return;
                    CheckBox cb = s as CheckBox;
                    if (cb.Checked)
                    {
                        // Both branches read the CF entry, edit it and store it back under the
                        // checkbox's Name.
                        SpecialReg reg = specialRegisters[cb.Name];
                        reg.value = "1";
                        reg.status = RegisterStatus.Changed;
                        specialRegisters[cb.Name] = reg;
                    }
                    if (!cb.Checked)
                    {
                        SpecialReg reg = specialRegisters[cb.Name];
                        reg.value = "0";
                        reg.status = RegisterStatus.Changed;
                        specialRegisters[cb.Name] = reg;
                    }

                };
                tlpNETCONFIG.Controls.Add(sendModbusErrors, 1, ic++);

                // Spacing element 3
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // BACnet heading
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "BACnet Configuration";       // Label
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.SetColumnSpan(lb, 2);
                tlpNETCONFIG.Controls.Add(lb, 0, ic++);

                // BACnet Id label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points 
                lb.Text = "BACnet Id";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                // BacnetId is not a special-register key. It maps onto the BACNET_DEVICE_ID_LO/HI
                // register pair through its own Enter and Leave handlers instead of textBoxEnter
                // and textBoxLeave.
                tx.Name = "BacnetId";
                tx.Text = "0";
                // Blocking both halves stops updateControls page 5 from overwriting the box while
                // it has focus, because that refresh runs only when both halves are Unblocked.
                tx.Enter += (s, e) =>
                {
                    Reg reg = registers["BACNET_DEVICE_ID_LO"];
                    reg.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_LO"] = reg;
                    reg = registers["BACNET_DEVICE_ID_HI"];
                    reg.status = RegisterStatus.Blocked;
                    registers["BACNET_DEVICE_ID_HI"] = reg;
                };
                // Splits the typed 32-bit id over the LO and HI registers and marks both Changed,
                // whether or not the text changed. Unparsable text, or the computed default id
                // (826000, plus 126 when isBacNetSlave, plus ADDR_DIP_BACNET), stores 0xFFFF in
                // both halves. Any other id reaches the catch through the thrown exception and is
                // split there.
                tx.Leave += (s, e) =>
                {
                    Reg reg0 = registers["BACNET_DEVICE_ID_LO"];
                    reg0.status = RegisterStatus.Changed;
                    Reg reg1 = registers["BACNET_DEVICE_ID_HI"];
                    reg1.status = RegisterStatus.Changed;
                    UInt32 id = 0;
                    // When parsing fails, id stays 0 and success is false, which sends the handler
                    // down the 0xFFFF branch.
                    bool success = UInt32.TryParse((s as TextBox).Text, out id);
                    try
                    {
                        // With ADDR_DIP_BACNET 5 and isBacNetSlave false, the default is 826005,
                        // and typing exactly 826005 stores the 0xFFFF pair. An exception raised
                        // while evaluating this condition also lands in the catch and stores the
                        // parsed id.
                        if (id == ((826000 + (isBacNetSlave ? 126 : 0)) + (UInt16)registers["ADDR_DIP_BACNET"].value) || !success)
                        {
                            reg0.value = UInt16.MaxValue;
                            reg1.value = UInt16.MaxValue;
                        }
                        else
                            throw new Exception();
                    }
                    catch (Exception)
                    {
                        // The low 16 bits go to LO and the high 16 to HI; for example, 100000 is
                        // 0x186A0, giving LO 0x86A0 (34464) and HI 1.
                        reg0.value = (UInt16)(id & 0x0000FFFF);
                        reg1.value = (UInt16)((id & 0xFFFF0000) >> 16);
                    }
                    // Both halves are stored back only after their values are settled, each with
                    // Changed status.
                    registers["BACNET_DEVICE_ID_LO"] = reg0;
                    registers["BACNET_DEVICE_ID_HI"] = reg1;
                };
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // BACnet server port label
                lb = new Label();
                lb.AutoSize = true;
                lb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                lb.Text = "BACnet UDP Port";       // Label 		
                lb.TextAlign = ContentAlignment.MiddleCenter;
                tlpNETCONFIG.Controls.Add(lb, 0, ic);
                tx = new Widgets.Components.BackColorChangingTextBox();
                tx.AutoSize = true;
                tx.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                tx.Name = "BP";
                tx.Text = "47808";
                tx.MaxLength = 10;
                tx.Enter += new EventHandler(textBoxEnter);
                tx.Leave += new EventHandler(textBoxLeave);
                tlpNETCONFIG.Controls.Add(tx, 1, ic++);

                // Create reload button
                Button bt = new Button();
                bt.AutoSize = true;
                bt.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);   // Anchor points
                bt.Name = "reloadSettingsIP";
                bt.Text = "Reload Settings";
                // When online mode is off, the user must agree to a forced write before
                // reloadModule runs. Declining, or finding the worker already busy, shows a
                // message and returns without reloading.
                bt.Click += (s, e) =>
                    {
                        // Check if online mode is on
                        if (!onlineSwitch.Checked)
                        {
                            if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                            {
                                // Force write data to module
                                if (!readWriteWorker.IsBusy)
                                {
                                    // Argument 1 asks the worker for a write. The worker runs
                                    // asynchronously, so the loop below waits for it to finish
                                    // before the reload.
                                    readWriteWorker.RunWorkerAsync(1);

                                    // Wait for the write operation to complete
                                    while (readWriteWorker.IsBusy)
                                        Application.DoEvents();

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
                        // Reached when online mode is on, or after the forced write has finished.
                        reloadModule();

                        // Discard marked changes
                        foreach (object o in tlpNETCONFIG.Controls)
                        {
                            if (o is TextBox)
                            {
                                (o as TextBox).ForeColor = Color.Black;
                            }
                        }
                        (s as Button).Text = "Reload Settings";
                        (s as Button).ForeColor = Color.Black;
                        (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
                    };
                // The button shares its row with the info label in column 2.
                tlpNETCONFIG.Controls.Add(bt, 1, ic);

                // Reload details
                Label reloadDetails = new Label();
                reloadDetails.AutoSize = true;
                reloadDetails.Anchor = AnchorStyles.Left;   // Anchor points
                reloadDetails.Name = "reloadIPSettingsInfoLabel";
                reloadDetails.Text = string.Empty;
                reloadDetails.ForeColor = Color.Red;
                // textBoxLeave and the reload handler find this label by its Name to set and clear
                // the warning text.
                tlpNETCONFIG.Controls.Add(reloadDetails, 2, ic++);

                // The table is added to the page only after all of its rows are placed.
                tpNETCONFIG.Controls.Add(tlpNETCONFIG);
            }
        }

        /// <summary>
        /// Event handler for special register textboxes registering change action.
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Args</param>
        void textBoxEnter(object sender, EventArgs e)
        {
            // Runs when an editable special-register box gains focus. Blocked status stops
            // updateControls page 5 from replacing the text while the user edits it.
            TextBox t = sender as TextBox;
            SpecialReg reg = specialRegisters[t.Name];
            reg.status = RegisterStatus.Blocked;
            specialRegisters[t.Name] = reg;

            // Saved so textBoxLeave can tell whether the text changed. One field serves every box
            // because only one box holds focus at a time.
            oldValue = t.Text;
        }

        /// <summary>
        /// Event handler for special register textboxes deregistering change action.
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Args</param>
        void textBoxLeave(object sender, EventArgs e)
        {
            // During a silent update the handler returns at once, so the register keeps the
            // Blocked status set on Enter.
            if (silentUpdate)
                return;
            TextBox t = sender as TextBox;
            // Unchanged text sets the register back to Unblocked, with no Changed mark and no
            // reload prompt.
            if (!t.Text.Equals(oldValue))
            {
                // The typed text is stored as the register value, as typed, with Changed status.
                SpecialReg reg = specialRegisters[t.Name];
                reg.status = RegisterStatus.Changed;
                reg.value = t.Text;
                specialRegisters[t.Name] = reg;

                // Mark changed field with red color, inform about reloading
                t.ForeColor = Color.Red;

                // Get reload button and mark it with informative information
                Control.ControlCollection controllCollection = getControls().Controls;
                (controllCollection.Find("reloadSettingsIP", true)[0] as Button).ForeColor = Color.Red;
                (controllCollection.Find("reloadSettingsIP", true)[0] as Button).Text = "! Reload Settings !";

                (getControls().Controls.Find("reloadIPSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
            }
            else
            {
                // Unchanged text sets the register back to Unblocked, so later page 5 refreshes
                // can update the box again.
                SpecialReg reg = specialRegisters[t.Name];
                reg.status = RegisterStatus.Unblocked;
                specialRegisters[t.Name] = reg;
            }
        }

        /// <summary>
        /// Updates all module control elements (page by page)
        /// </summary>
        /// <param name="page">Page of the controls</param>
        protected override void updateControlsPageByPage(int page)
        {
            // The base update runs first; the IP-specific part below runs only for TCP and USB
            // connections.
            base.updateControlsPageByPage(page);

            // Stops the checkbox and textBoxLeave handlers from reacting while values are assigned
            // in code; it is cleared at the end.
            silentUpdate = true;

            // Read special registers from device for IP device
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controllCollection = getControls().Controls;

                // Update versioning
                int versionReg = (((UInt16)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8;
                // The tens and units of the high byte become major and minor: a register of 0x2A05
                // has high byte 0x2A, which is 42, giving version 4.2.
                version = new Version(string.Format("{0}.{1}", versionReg / 10, versionReg % 10));
                // From 4.0 up, the CF checkbox is enabled and the UCI/ACI boxes are editable;
                // below 4.0, the checkbox is disabled and the boxes are read-only.
                sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;
                // The boxes are named UCI1 to UCI{noOfUI} and ACI1 to ACI{noOfAO}, and each is
                // looked up with Find(...)[0], so each of these names must exist.
                for (byte i = 1; i <= noOfUI; ++i)
                {
                    (controllCollection.Find(string.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;

                }
                for (byte i = 1; i <= noOfAO; ++i)
                {
                    (controllCollection.Find(string.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;
                }

                if (devInterface != DeviceInterface.BACNET)
                {
                    // Covers every special-register key, such as the UCI/ACI entries read on pages
                    // 2 and 3, not just the IP tab's keys. Unlike updateControls, this refresh
                    // ignores Blocked and Changed status and overwrites every control whose
                    // register has a value.
                    foreach (string reg in (new List<string>(specialRegisters.Keys)))
                    {
                        // A null value leaves the control as it is.
                        if (specialRegisters[reg].value == null)
                            continue;
                        // The control's type decides how the value is applied: as text for a text
                        // box, or as "1"/"0" for the CF checkbox.
                        if ((controllCollection.Find(reg, true)[0] as Control) is TextBox)
                        {
                            (controllCollection.Find(reg, true)[0] as TextBox).Text = specialRegisters[reg].value.ToString();
                        }
                        else if ((controllCollection.Find(reg, true)[0] as Control) is CheckBox)
                        {
                            // Any value other than "1" or "0" leaves the checkbox state unchanged.
                            if (specialRegisters[reg].value.ToString() == "1")
                            {
                                (controllCollection.Find(reg, true)[0] as CheckBox).Checked = true;
                            }
                            else if(specialRegisters[reg].value.ToString() == "0")
                            {
                                (controllCollection.Find(reg, true)[0] as CheckBox).Checked = false;
                            }
                        }
                    }
                }
                (controllCollection.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();
            }

            // Cleared even when the interface block was skipped.
            silentUpdate = false;
        }

        /// <summary>
        /// Updates all module control elements (when reloading info from device)
        /// </summary>
        /// <param name="pageId"></param>
        protected override void updateControls(int pageId)
        {
            // Unlike updateControlsPageByPage, this refresh updates only the page given by pageId
            // and skips any register that is not Unblocked. Boxes being edited, or holding changes
            // not yet written, therefore keep their text.
            base.updateControls(pageId);
            silentUpdate = true;

            // Read special registers from device for IP device
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                Control.ControlCollection controllCollection = getControls().Controls;

                // Update versioning
                int versionReg = (((UInt16)registers["MODULE_TYPE_VERSION"].value) & 0xFF00) >> 8;
                version = new Version(string.Format("{0}.{1}", versionReg / 10, versionReg % 10));
                sendModbusErrors.Enabled = version >= new Version("4.0") ? true : false;
                for (byte i = 1; i <= noOfUI; ++i)
                {
                    (controllCollection.Find(string.Format("UCI{0}", i), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;

                }
                for (byte i = 1; i <= noOfAO; ++i)
                {
                    (controllCollection.Find(string.Format("ACI{0}", i), true)[0] as TextBox).ReadOnly = version >= new Version("4.0") ? false : true;
                }

                // Page 2 refreshes the UCI boxes and page 3 the ACI boxes, both only from version
                // 4.0; page 5 refreshes the IP tab, and any other id changes nothing more here.
                switch (pageId)
                {
                    // Below version 4.0 these boxes are read-only and are not refreshed from the
                    // special registers.
                    case 2:
                        if (version >= new Version("4.0"))
                        {
                            for (byte i = 1; i <= noOfUI; ++i)
                            {
                                // Only Unblocked entries are written, so a UCI box that is being
                                // edited or holds a pending change keeps its text.
                                if (specialRegisters[string.Format("UCI{0}", i)].status == RegisterStatus.Unblocked)
                                {
                                    (controllCollection.Find(string.Format("UCI{0}", i), true)[0] as TextBox).Text = specialRegisters[string.Format("UCI{0}", i)].value.ToString();
                                }
                            }
                        }
                        break;
                    case 3:
                        if (version >= new Version("4.0"))
                        {
                            for (byte i = 1; i <= noOfAO; ++i)
                            {
                                if (specialRegisters[string.Format("ACI{0}", i)].status == RegisterStatus.Unblocked)
                                {
                                    (controllCollection.Find(string.Format("ACI{0}", i), true)[0] as TextBox).Text = specialRegisters[string.Format("ACI{0}", i)].value.ToString();
                                }
                            }
                        }
                        break;
                    // Refreshes the IP tab: the special registers, the Modbus address, the
                    // protocol type and the BACnet id.
                    case 5:
                        foreach (string reg in (new List<string>(specialRegisters.Keys)))
                        {
                            if (specialRegisters[reg].value == null)
                                continue;
                            // Blocked or Changed registers keep the control's current text or
                            // checked state.
                            if (specialRegisters[reg].status == RegisterStatus.Unblocked)
                            {
                                if ((controllCollection.Find(reg, true)[0] as Control) is TextBox)
                                {
                                    (controllCollection.Find(reg, true)[0] as TextBox).Text = specialRegisters[reg].value.ToString();
                                }
                                else if ((controllCollection.Find(reg, true)[0] as Control) is CheckBox)
                                {
                                    if (specialRegisters[reg].value.ToString() == "1")
                                    {
                                        (controllCollection.Find(reg, true)[0] as CheckBox).Checked = true;
                                    }
                                    else if (specialRegisters[reg].value.ToString() == "0")
                                    {
                                        (controllCollection.Find(reg, true)[0] as CheckBox).Checked = false;
                                    }
                                }
                            }
                        }
                        (controllCollection.Find("deviceModbusAddress", true)[0] as TextBox).Text = registers["MODBUS_DEVICE_ADDRESS"].value.ToString();

                        // Bits 3–4 of CFG_PROTOCOL_TYPE select the protocol. For example, 0x0010
                        // gives 2 (Modbus ASCII), and 0x0018 gives 3, which is BACnet with
                        // isBacNetSlave set.
                        if (registers["CFG_PROTOCOL_TYPE"].value != null)
                        {
                            UInt16 protocolType = (UInt16)registers["CFG_PROTOCOL_TYPE"].value;
                            // Reset whenever the register has a value. The flag adds 126 to the
                            // computed default BACnet id, both here and in the BacnetId Leave
                            // handler.
                            isBacNetSlave = false; 
                            string type = "";
                            switch ((protocolType & 0x18) >> 3)
                            {
                                case 0: type = "Modbus RTU"; break;
                                case 1: type = "BACnet"; break;
                                case 2: type = "Modbus ASCII"; break;
                                case 3:
                                    type = "BACnet";
                                    isBacNetSlave = true;
                                    break;
                                default: type = "Unknown"; break;
                            }
                            (controllCollection.Find("ProtocolType", true)[0] as TextBox).Text = type;
                        }
                        // Skipped while the BacnetId box has focus (both halves Blocked) and after
                        // its Leave handler has marked them Changed.
                        if (registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                        {
                            // HI supplies the upper 16 bits and LO the lower: HI 1 and LO 34464
                            // give 100000.
                            UInt32 deviceId = (((UInt32)(UInt16)registers["BACNET_DEVICE_ID_HI"].value << 16) + ((UInt16)registers["BACNET_DEVICE_ID_LO"].value));
                            // 0xFFFF in both halves is how the Leave handler stores the default
                            // id, so the box shows the computed default rather than 4294967295.
                            if (deviceId == uint.MaxValue)
                            {
                                (controllCollection.Find("BacnetId", true)[0] as TextBox).Text = (826000 + (isBacNetSlave ? 126 : 0) + (UInt16)registers["ADDR_DIP_BACNET"].value).ToString();
                            }
                            else
                                (controllCollection.Find("BacnetId", true)[0] as TextBox).Text = deviceId.ToString();
                        }
                        break;
                    default:
                        break;
                }
            }

            silentUpdate = false;
        }

        /// <summary>
        /// Reads all module controls to corrseponding registers
        /// </summary>
        protected override void readControls()
        {
            // Base controls are read first. Then, for TCP and USB, each special register takes its
            // value from the control with the same Name: a TextBox's text, or "1"/"0" for a
            // CheckBox. Status is not changed.
            base.readControls();
            Control.ControlCollection controllCollection = getControls().Controls;

            // Read special registers from device for IP device
            if (devInterface == DeviceInterface.TCP || devInterface == DeviceInterface.USB)
            {
                // The keys are copied into a list so the loop can store entries into
                // specialRegisters while iterating; assigning into a Dictionary while enumerating
                // its own Keys can throw.
                foreach (string reg in (new List<string>(specialRegisters.Keys)))
                {
                    SpecialReg s = specialRegisters[reg];
                    if ((controllCollection.Find(reg, true)[0] as Control) is TextBox)
                    {
                        s.value = (controllCollection.Find(reg, true)[0] as TextBox).Text;
                    }
                    else if ((controllCollection.Find(reg, true)[0] as Control) is CheckBox)
                    {
                        // A checked box becomes "1" and an unchecked one "0", the same strings the
                        // update methods test for.
                        s.value = (controllCollection.Find(reg, true)[0] as CheckBox).Checked ? "1" : "0";
                    }
                    // The edited entry is stored back under its key so the new value is kept.
                    specialRegisters[reg] = s;
                }
            }
        }
        #endregion
    }
}
