/*
 * Runs a configuration screen for an eight-input digital module that is reached in one of two
 * ways: through numbered registers over a Modbus, USB or TCP link object, or through BACnet
 * objects. Each constructor fills the shared registers dictionary, using createRegisters or
 * createBacnetObjects, and then CreateControls builds two tabs. The tabs' handlers edit those
 * entries in place, marking one Blocked when its control gains focus and Changed when the user
 * commits a value. The update methods copy register values back into controls, finding each
 * control by the Name given in CreateControls, so a name used in one place must match the other.
 * They hold silentUpdate true while they work so that handlers testing it ignore programmatic
 * edits. readControls goes the other way and pulls widget values into the numbered registers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading; 
using System.IO.BACnet; 
using MixConfigurator.Communication;
using SFAR.LED;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// Keeps one register table and one tabbed panel. Which register set exists, and which rows the
    /// communication tab gets, depends on isIpModule and isBacnetModule. Both flags are fixed in
    /// the constructor before anything is built.
    /// </summary>
    public class Module8I : Module
    {
        /// <summary>
        /// Number of inputs. It sizes the register loops, the grid rows and the reset bit mask.
        /// Handlers read the zero-based input index back from control names with Substring(2, 1),
        /// which works only while that index is a single digit, that is for at most 10 inputs.
        /// </summary>
        protected int noOfDI = 8; 
        /// <summary>
        /// Set by the update methods when bits 3 and 4 of CFG_DIP_SWITCH read 3. It selects the
        /// 826128 base instead of 826000 when a default BACnet id is shown, or when a typed id is
        /// compared against the default.
        /// </summary>
        protected bool isBacNetSlave = false;
        /// <summary>
        /// Chooses the IP variant of the register set and of the layout. It must be set before
        /// createRegisters or createBacnetObjects runs, because it picks Reg arguments, decides
        /// which BACnet objects exist and decides which rows CreateControls adds.
        /// </summary>
        protected bool isIpModule = false;
        /// <summary>
        /// True only when the BACnet constructor built the instance. Handlers and update methods
        /// branch on it between the numbered registers and the BACnet object entries.
        /// </summary>
        protected bool isBacnetModule = false;
        /// <summary>
        /// Device instance of the BACnet peer, copied from the BacNode in the BACnet constructor.
        /// Every OBJECT_DEVICE entry in createBacnetObjects uses it as its instance number.
        /// </summary>
        protected uint bacnetId = 0;

        /// <summary>
        /// Text the baudrate, stop-bit, data-bit or parity control had when it gained focus. The
        /// change handlers compare against it, so re-selecting the same value neither marks the
        /// register Changed nor raises the reload prompt. The four controls share it, and only the
        /// focused one writes it.
        /// </summary>
        internal string oldValue = string.Empty; 

        /// <summary>
        /// Numbered-register variant. Registers are added before CreateControls so that the
        /// handlers find their keys. isIpModule stays false, so the IP-dependent entries get 1 as
        /// their first Reg argument.
        /// </summary>
        public Module8I(byte addr, Modbus mb) //since here we create new buffer
            : base(addr, mb)
        {
            createRegisters();
            CreateControls();
        }


        /// <summary>
        /// USB variant without an IP flag. A call that passes only a USB binds here rather than to
        /// the overload below, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        public Module8I(USB usb) //since here we create new buffer
            : base(usb)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// TCP variant without the IP flag, built in the same order as the other numbered-register
        /// constructors.
        /// </summary>
        public Module8I(byte addr, TCP tcp) : base(addr, tcp)
        {
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// USB variant that can mark the module as the IP kind; with ipModule false it builds the
        /// same registers as the one-argument USB constructor.
        /// </summary>
        public Module8I(USB usb, bool ipModule = false) : base(usb)
        {
            // Assigned before createRegisters because that method reads isIpModule when it chooses
            // the first Reg argument of the IP-dependent entries.
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// TCP variant with the IP flag. It follows the same order as the USB one: flag assignment,
        /// then register creation, then control creation.
        /// </summary>
        public Module8I(byte addr, TCP tcp, bool ipModule = false) : base(addr, tcp)
        {
            // Must come before createRegisters for the same reason as in the USB constructor.
            isIpModule = ipModule;
            createRegisters();
            CreateControls();
        }

        /// <summary>
        /// BACnet variant. The registers dictionary is filled with object and property entries
        /// instead of numbered addresses, and the flags set here make CreateControls build the
        /// BACnet rows.
        /// </summary>
        public Module8I(BacNode type, BacnetClient comm, bool ipModule = false) : base(type, comm)
        {
            isIpModule = ipModule;
            isBacnetModule = true;
            // Needed before createBacnetObjects, whose OBJECT_DEVICE ids are built from bacnetId.
            bacnetId = type.device_id;
            // Both flags are already set at this point, and CreateControls depends on them as well
            // as the register builder does.
            createBacnetObjects();
            CreateControls();
        }

        /// <summary>
        /// Hides the base getId with a fixed module type value. Because it is static and declared
        /// new, the compile-time type decides which getId runs, not virtual dispatch.
        /// </summary>
        public static new byte getId()
        {
            return 0x51;
        }

        /// <summary>
        /// Instance name returned through the base virtual call. It is the same text
        /// getStaticString gives without an instance.
        /// </summary>
        public override string getName()
        {
            return "8I";
        }

        public new static string getStaticString()
        {
            return "8I";
        }

        /// <summary>
        /// Builds the numbered register map: information registers, the input bitmap, counters and
        /// reset flags, serial settings, the uptime halves and the BACnet id halves. Handlers and
        /// update methods index by these keys, so renaming a key means renaming every lookup of it.
        /// </summary>
        protected void createRegisters()
        {
            // adding information registers 
            registers.Add("MODULE_TYPE_VERSION", new Reg(1, 0x0000, RegisterSize.u16, RegisterType.RO, (ushort)0, false));
            registers.Add("HARDWARE_VERSION", new Reg(1, 0x0081, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("ADDR_DIP_SWITCH", new Reg(1, 0x0001, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("CFG_DIP_SWITCH", new Reg(1, 0x0002, RegisterSize.u16, RegisterType.RO, null, false));
            // The three frame counters are u32 and occupy two 16-bit addresses each, so their
            // addresses step by two: 0x0003, 0x0005, 0x0007.
            registers.Add("RECEIVED_FRAMES_COUNTER", new Reg(1, 0x0003, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("ERROR_FRAMES_COUNTER", new Reg(1, 0x0005, RegisterSize.u32, RegisterType.RO, null, false));
            registers.Add("TRANSMITTED_FRAME_COUNTER", new Reg(1, 0x0007, RegisterSize.u32, RegisterType.RO, null, false));

            // adding signal registers
            registers.Add("DIGITAL_INPUT", new Reg(0, 0x000F, RegisterSize.u16, RegisterType.RO, null, false));
            // Read-write bitmask in which bit i asks for the counter of input i + 1 to be reset.
            // The reset button handler and readControls rebuild it from all eight reset buttons.
            registers.Add("COUNTER_RESET_FLAG", new Reg(0, 0x0015, RegisterSize.u16, RegisterType.RW, null, false));

            // Each counter is u32 and takes two addresses: input 1 at 0x0016, input 2 at 0x0018,
            // and so on up to input 8 at 0x0016 + 2 * 7 = 0x0024.
            for (int i = 0; i < noOfDI; i++)
            {
                registers.Add("DI" + (i + 1) + "_COUNTER", new Reg(0x0000, (ushort)(0x0016 + 2 * i), RegisterSize.u32, RegisterType.RW, null, false));
            }
            // adding setting registers
            registers.Add("USER_BAUDRATE", new Reg(1, 0x0087, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("STOP_BITS", new Reg(1, 0x0088, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("DATA_BITS", new Reg(1, 0x0089, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("PARITY_BITS", new Reg(1, 0x008A, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("RESPONSE_DELAY", new Reg(1, 0x008B, RegisterSize.u16, RegisterType.RW, null, false));
            // Uptime split into two 16-bit halves. The update methods join them as HI << 16 plus
            // LO and read the result as seconds.
            registers.Add("LIVE_TIME_LO", new Reg(1, 0x000B, RegisterSize.u16, RegisterType.RO, null, false));
            registers.Add("LIVE_TIME_HI", new Reg(1, 0x000C, RegisterSize.u16, RegisterType.RO, null, false));
            
            // ip
            registers.Add("ADDR_DIP_BACNET", new Reg(isIpModule ? 2 : 1, 0x0001, RegisterSize.u16, RegisterType.RO, null, false));
            // This entry and its neighbours, ADDR_DIP_BACNET through BACNET_DEVICE_ID_HI, take 2
            // as the first Reg argument on IP modules and 1 otherwise. That is why isIpModule must
            // be set before this method runs.
            registers.Add("CFG_PROTOCOL_TYPE", new Reg(isIpModule ? 2 : 1, 0x0002, RegisterSize.u16, RegisterType.RO, null, false));
            // The BACnet device id is stored as two 16-bit halves. The update methods and the
            // BacnetId handler treat the pair 0xFFFF/0xFFFF as the marker for a default id,
            // computed from the DIP address.
            registers.Add("BACNET_DEVICE_ID_LO", new Reg(isIpModule ? 2 : 1, 0x0085, RegisterSize.u16, RegisterType.RW, null, false));
            registers.Add("BACNET_DEVICE_ID_HI", new Reg(isIpModule ? 2 : 1, 0x0086, RegisterSize.u16, RegisterType.RW, null, false));
        }

        /// <summary>
        /// Builds the BACnet counterpart of the register map, where each entry names an object
        /// type, an instance and a property instead of an address. Device-level entries use
        /// bacnetId as their instance. Whether frame counters or IP settings exist depends on
        /// isIpModule, and the update methods look up only the keys made for the current variant.
        /// </summary>
        protected void createBacnetObjects()
        {
            // adding information registers 
            registers.Add("UP-TIME", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, 0), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RO, Module.RegisterSize.u16, null, false));
            // The update methods turn this value into a System.Version, so its text must read like
            // 5.6.
            registers.Add("FIRMWARE-VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.PROP_FIRMWARE_REVISION, Module.RegisterType.RO, Module.RegisterSize.u16, null, false));
            registers.Add("HARDWARE_VERSION", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HARDWARE_VERSION, Module.RegisterType.RO, Module.RegisterSize.u16, null, false));
            registers.Add("BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_BAUDRATE, Module.RegisterType.RO, Module.RegisterSize.u32, null, false));
            registers.Add("USER_BAUDRATE", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_USER_BAUDRATE, Module.RegisterType.RW, Module.RegisterSize.u32, null, false));
            // The serial variant gets the frame statistics and the IP variant gets network
            // settings instead. The update methods follow the same split, so a key is only looked
            // up in the variant that created it.
            if (!isIpModule)
            {
                registers.Add("VALID_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32, null, false));
                registers.Add("VALID_FRAMES_NOT_FOR_US", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US, Module.RegisterType.RO, Module.RegisterSize.u32, null, false));
                registers.Add("ERROR_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_ERROR_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32, null, false));
                registers.Add("TRANSMITTED_FRAMES", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES, Module.RegisterType.RO, Module.RegisterSize.u32, null, false));
            }
            else
            {
                // ip settings
                registers.Add("IP", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_IP, Module.RegisterType.RW, Module.RegisterSize.str, null, false));
                registers.Add("MASK", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_SUBNET, Module.RegisterType.RW, Module.RegisterSize.str, null, false));
                registers.Add("GATEWAY", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_GATEWAY, Module.RegisterType.RW, Module.RegisterSize.str, null, false));
                registers.Add("HTTP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_HTTPPORT, Module.RegisterType.RW, Module.RegisterSize.u16, null, false));
                registers.Add("UDP_PORT", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_UDPPORT, Module.RegisterType.RW, Module.RegisterSize.u16, null, false));
                registers.Add("RS485_BIASING", new Reg(1, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, bacnetId), BacnetPropertyIds.MYPROP_RS485BIASING, Module.RegisterType.RW, Module.RegisterSize.u16, null, false));
            }
            // adding signal registers

            for (int i = 1; i <= noOfDI; i++)
            {
                // Input n maps to BINARY_INPUT instance n - 1 and its counter to ACCUMULATOR
                // instance n - 1. For example, DI3 reads binary input 2 and accumulator 2.
                registers.Add("DI" + i, new Reg(0, new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_INPUT, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RO, Module.RegisterSize.u16, null, false));
                // Counters get the same key pattern as the numbered-register variant, DIn_COUNTER,
                // so the counter handlers can build the key the same way in both variants.
                registers.Add("DI" + i + "_COUNTER", new Reg(0x0000, new BacnetObjectId(BacnetObjectTypes.OBJECT_ACCUMULATOR, (uint)(i - 1)), BacnetPropertyIds.PROP_PRESENT_VALUE, Module.RegisterType.RW, Module.RegisterSize.u16, null, false));
            }
            // Short keys that mirror the IP settings. The update methods copy the texts of the IP,
            // MASK, GATEWAY, HTTP_PORT and UDP_PORT boxes into IP, SN, GW, HP and BP, and the
            // file-loading path copies them back into the registers.
            if (isIpModule && isBacnetModule)
            {
                bacnetSpecialRegisters.Add("IP", new Reg(true));
                bacnetSpecialRegisters.Add("SN", new Reg(true));
                bacnetSpecialRegisters.Add("GW", new Reg(true));
                bacnetSpecialRegisters.Add("MAC", new Reg(true));
                bacnetSpecialRegisters.Add("HP", new Reg(true));
                bacnetSpecialRegisters.Add("BP", new Reg(true));
            }
        }

        /// <summary>
        /// Builds the panel with two tabs. Page 0 has one row per input with a state LED, a counter
        /// box and a reset button. Page 1 has settings, statistics and version rows whose set
        /// depends on isBacnetModule and isIpModule. The handlers attached here read and write
        /// registers at event time, and the control names chosen here are what the update methods
        /// later search for.
        /// </summary>
        protected void CreateControls()
        {
            createPanel();

            TabControl tc = new TabControl();
            tc.Name = "TabControl";
            tc.Dock = DockStyle.Fill;
            // Keeps currentPage equal to the visible tab: 0 is the inputs tab and 1 the
            // communication tab, the same page numbers the update methods switch on.
            tc.SelectedIndexChanged += (a, b) =>
            {
                currentPage = tc.SelectedIndex;
            };

            // Digital Inputs Page

            TabPage tpDI = new MixConfigurator.Widgets.Components.FocusableTabPage();
            tpDI.Name = "tpDI";
            tpDI.Text = "Digital Inputs";
            tc.TabPages.Add(tpDI);

            // Four auto-sized columns: name, state, counter and reset.
            TableLayoutPanel tlpDI = new MixConfigurator.Widgets.Components.FocusableTableLayoutPanel();
            tlpDI.Name = "tlpDI";
            tlpDI.AutoSize = true;
            tlpDI.ColumnCount = 4;
            for (int i = 0; i < tlpDI.ColumnCount; i++)
            {
                tlpDI.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            tlpDI.Padding = new Padding(10);
            tlpDI.Location = new Point(0, 0);
            // One legend row plus one row per input. The legend sits in row 0, so input i goes
            // into row i + 1.
            tlpDI.RowCount = 1 + noOfDI; //legend + noOfModules rows
            for (int i = 0; i < tlpDI.RowCount; i++)
            {
                tlpDI.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            // Adding Legend
            Label lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Input Name";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(lbl, 0, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Input State";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(lbl, 1, 0);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Counter";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(lbl, 2, 0);


            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Counter Reset";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpDI.Controls.Add(lbl, 3, 0);
            // end legend

            for (int i = 0; i < noOfDI; i++)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Name = "DIName" + (i + 1);
                lbl.Text = "Input " + (i + 1);
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpDI.Controls.Add(lbl, 0, i + 1);

                LED led = new LED();
                led.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                // Control names use the zero-based index i, while labels and register keys use i +
                // 1. For example, DI0State shows bit 0 of DIGITAL_INPUT and DI0Counter pairs with
                // DI1_COUNTER.
                led.Name = "DI" + i + "State";
                led.ColorOn = Color.LimeGreen;
                led.Anchor = AnchorStyles.None;
                tlpDI.Controls.Add(led, 1, i + 1);

                // The counter box is tracked through focus rather than TextChanged, so a typed
                // value reaches the register only when focus leaves the box.
                TextBox tbtemp = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "DI" + i + "Counter";
                tbtemp.Text = "0";
                // Blocking the counter keeps updateControls, which refreshes a counter only while
                // it is Unblocked, from overwriting what the user is typing.
                tbtemp.Enter += (s, e) =>
                {
                    // block registers
                    String nr = (s as TextBox).Name.Substring(2, 1);
                    // Substring(2, 1) takes the single index digit after DI in a name such as
                    // DI4Counter, giving 4, and 4 + 1 selects DI5_COUNTER.
                    Reg reg = registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"];
                    reg.status = RegisterStatus.Blocked;
                    registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"] = reg;
                };
                // On leaving, the counter is marked Changed and stores the typed value, or 0 when
                // the text does not parse as an unsigned integer. The silentUpdate check stops the
                // handler from acting while an update method is setting controls.
                tbtemp.Leave += (s, e) =>
                {
                    if (silentUpdate) return; 
                    String nr = (s as TextBox).Name.Substring(2, 1);
                    Reg reg = registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"];
                    reg.status = RegisterStatus.Changed;

                    uint value = 0;
                    var dodajSkrolBar = getControls().Controls;
                    // When the input's reset button is on, the stored counter is 0 whatever the
                    // box shows, so a pending reset wins over a typed value.
                    if (!(dodajSkrolBar.Find("DI" + nr + "Reset", true)[0] as CheckBox).Checked)
                    {
                        uint.TryParse((s as TextBox).Text, out value);
                    }
                    reg.value = value;
                    registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"] = reg;
                
                };
                tlpDI.Controls.Add(tbtemp, 2, i + 1);

                // Push-style toggle whose caption mirrors its state. On numbered-register modules
                // it feeds COUNTER_RESET_FLAG. On BACnet modules it writes the accumulator entry
                // directly.
                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                checkBox.Name = "DI" + i + "Reset";
                checkBox.Appearance = Appearance.Button;
                checkBox.Text = "OFF";
                checkBox.TextAlign = ContentAlignment.MiddleCenter;
                checkBox.CheckedChanged += (a, b) =>
                {
                    // The caption is set before the silentUpdate check, so it stays right even
                    // when an update method sets Checked.
                    if ((a as CheckBox).Checked)
                    {
                        (a as CheckBox).Text = "ON";
                    }
                    else
                    {
                        (a as CheckBox).Text = "OFF";
                    }

                    if (silentUpdate) return; 
                    var controls = getControls().Controls;
                    // For numbered registers the whole mask is rebuilt from every reset button
                    // rather than toggled bit by bit, so the register matches all eight buttons at
                    // once.
                    if (!isBacnetModule)
                    {
                        ushort val = 0;
                        for (byte j = 0; j < noOfDI; j++)
                        {
                            if ((controls.Find("DI" + j + "Reset", true)[0] as CheckBox).Checked)
                            {
                                // For example, with the buttons for inputs 1 and 3 on, j = 0 and j
                                // = 2 give val = 0x0001 | 0x0004 = 0x0005.
                                val |= (ushort)(1 << j);
                            }
                        }
                        Reg reg = registers["COUNTER_RESET_FLAG"];
                        reg.value = val;
                        reg.status = RegisterStatus.Changed;
                        registers["COUNTER_RESET_FLAG"] = reg;
                    }
                    else
                    {
                        // BACnet has no reset bitmask. Switching the button on writes 0 to that
                        // input's accumulator entry. Switching it off keeps the current value but
                        // still marks the entry Changed.
                        string nr = (a as CheckBox).Name.Substring(2, 1);
                        Module.Reg reg = registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"];
                        reg.value = (controls.Find("DI" + nr + "Reset", true)[0] as CheckBox).Checked ? 0 : reg.value;
                        reg.status = RegisterStatus.Changed;
                        registers["DI" + (Convert.ToByte(nr) + 1) + "_COUNTER"] = reg;
                    }


                };
                tlpDI.Controls.Add(checkBox, 3, i + 1);
            }
            tpDI.Controls.Add(tlpDI);

            // END Digital Input Page

            TabPage tpCOMM = new MixConfigurator.Widgets.Components.FocusableTabPage();
            tpCOMM.Name = "tpCOMM";
            tpCOMM.Text = isBacnetModule ? "Device Information" : "RS485 Configuration";
            tc.TabPages.Add(tpCOMM);

            TableLayoutPanel tlpCOMM = new MixConfigurator.Widgets.Components.FocusableTableLayoutPanel();
            tlpCOMM.Name = "tlpCOMM";
            tlpCOMM.AutoSize = true;
            tlpCOMM.ColumnCount = 3;
            for (int i = 0; i < tlpCOMM.ColumnCount; i++)
            {
                tlpCOMM.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            tlpCOMM.Padding = new Padding(10);
            tlpCOMM.Location = new Point(0, 0);
            tlpCOMM.RowCount = 20; 
            for (int i = 0; i < tlpCOMM.RowCount; i++)
            {
                tlpCOMM.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            // Next free row of tlpCOMM. Each label goes into row counter, and the post-increment
            // on the control beside it moves on, so the order of the Add calls is the on-screen
            // order.
            int counter = 0; 
            // Rows for numbered-register modules: serial settings, followed by device
            // configuration rows on non-IP modules only.
            if (!isBacnetModule)
            {
                //Communication Configuration 
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Communication Configuration";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter++);
                tlpCOMM.SetColumnSpan(lbl, 2);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Actual baud rate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);


                // Read-only. The update methods fill it from the low three bits of CFG_DIP_SWITCH,
                // or from USER_BAUDRATE times 10.
                TextBox tbtemp = new TextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "actualBaudrate";
                tbtemp.Text = "0 baud";
                tbtemp.ReadOnly = true;
                tlpCOMM.Controls.Add(tbtemp, 1, counter++);


                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "User baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // User baud rate box. The register holds the rate divided by 10, and the label in
                // column 2 shows the full rate.
                tbtemp = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "baudrate";
                tbtemp.Text = "0";
                // Shows the typed value times 10, so 960 becomes 9600 baud. Text that does not
                // convert leaves the label unchanged, because the exception is swallowed. Nothing
                // here checks silentUpdate, so the label also follows text set by the update
                // methods.
                tbtemp.TextChanged += (s, e) =>
                {
                    try
                    {
                        (getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = (Convert.ToUInt32((s as TextBox).Text) * 10).ToString() + " baud";
                    }
                    catch
                    {

                    }
                };
                // Blocks USER_BAUDRATE while the box has focus, so a poll cannot overwrite what is
                // being typed, and records the starting text in oldValue.
                tbtemp.Enter += (s, e) =>
                {
                    // block registers
                    Reg reg = registers["USER_BAUDRATE"];
                    reg.status = RegisterStatus.Blocked;
                    registers["USER_BAUDRATE"] = reg;
                    oldValue = (s as TextBox).Text;
                };
                // Commits only a real change. The register gets the parsed value, the box turns
                // red, and the reload button and info label ask for a reload after writing.
                tbtemp.Leave += (s, e) =>
                {
                    if (silentUpdate) return;
                    TextBox textbox = s as TextBox;
                    if (!textbox.Text.Equals(oldValue))
                    {
                        Reg reg = registers["USER_BAUDRATE"];
                        reg.status = RegisterStatus.Changed;
                        long value = 0;
                        // A failed parse leaves value at 0, so the register is written as 0 and
                        // the box is reset to 0.
                        if (!long.TryParse(textbox.Text, out value))
                        {
                            textbox.Text = "0";
                        }
                        reg.value = (ushort)value;
                        registers["USER_BAUDRATE"] = reg;
                        // Red text marks settings that take effect only after a reload. The reload
                        // button's click handler turns the tlpCOMM boxes and combos back to black.
                        textbox.ForeColor = Color.Red;
                        var controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";

                    }
                };
                tlpCOMM.Controls.Add(tbtemp, 1, counter);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Left);
                lbl.Name = "baudrateLbl";
                lbl.Text = "0 baud";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 2, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Stop bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Stop bits: index 0 is 1 and index 1 is 2. The register can also carry bit 8 for
                // RS485 biasing, which the checkbox on IP modules handles.
                ComboBox cbtemp = new ComboBox();
                cbtemp.Items.Add("1");
                cbtemp.Items.Add("2");
                cbtemp.AutoSize = true;
                cbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                cbtemp.SelectedIndex = 0;
                cbtemp.Name = "stopbits";
                // Blocks STOP_BITS while the combo has focus and saves the current text for the
                // change test below.
                cbtemp.Enter += (s, e) =>
                {
                    // block registers
                    Reg reg = registers["STOP_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["STOP_BITS"] = reg;
                    oldValue = (s as ComboBox).Text;
                };
                // Fires on every selection change, including those made in code. The silentUpdate
                // check and the oldValue comparison keep programmatic or unchanged selections from
                // marking the register.
                cbtemp.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    ComboBox textbox = s as ComboBox;
                    if (!textbox.Text.Equals(oldValue))
                    {
                        Reg reg = registers["STOP_BITS"];
                        reg.status = RegisterStatus.Changed;
                        UInt32 value = 0;
                        if (UInt32.TryParse(textbox.Text, out value))
                        {
                            // The combo only offers "1" and "2", so the 257/258 cases are never
                            // matched from here. Selecting a value writes 1 or 2, keeping bit 8.
                            switch (value)
                            {
                                case 1: // without biasing RS485 resistors
                                case 2:
                                    // For example, a register of 0x0101 with index 1 selected
                                    // gives (1 + 1) | 0x0100 = 0x0102.
                                    reg.value = (ushort)(((s as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(reg.value) & 0x100));
                                    break;
                                case 257: // biasing RS485 resistors
                                case 258:
                                    reg.value = (ushort)((s as ComboBox).SelectedIndex + 1 + 256);
                                    break;
                            }
                            registers["STOP_BITS"] = reg;
                            textbox.ForeColor = Color.Red;
                            var controls = getControls().Controls;
                            (controls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                            (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                            (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                        }
                        else
                        {
                            textbox.Text = "0";
                        }
                    }


                };
                tlpCOMM.Controls.Add(cbtemp, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Data bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Data bits: index 0 is 7 and index 1 is 8, so the register value is SelectedIndex
                // + 7.
                cbtemp = new ComboBox();
                cbtemp.Items.Add("7");
                cbtemp.Items.Add("8");
                cbtemp.AutoSize = true;
                cbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                cbtemp.SelectedIndex = 1;
                cbtemp.Name = "databits";
                cbtemp.Enter += (s, e) =>
                {
                    // block registers
                    Reg reg = registers["DATA_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["DATA_BITS"] = reg;
                    oldValue = (s as ComboBox).Text;
                };
                cbtemp.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    ComboBox textbox = s as ComboBox;
                    if (!textbox.Text.Equals(oldValue))
                    {
                        Reg reg = registers["DATA_BITS"];
                        reg.status = RegisterStatus.Changed;
                        Byte value = 0;
                        if (!Byte.TryParse(textbox.Text, out value))
                        {
                            textbox.Text = "0";
                        }
                        // The register takes the index, not the parsed text, so index 1 gives 8.
                        // The parse above only resets the text to 0 when the text is not a number.
                        ushort tempVal = (ushort)((s as ComboBox).SelectedIndex + 7);
                        reg.value = tempVal;
                        registers["DATA_BITS"] = reg;
                        textbox.ForeColor = Color.Red;
                        var controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }


                };
                tlpCOMM.Controls.Add(cbtemp, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Parity bits";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Parity is stored as the list index: 0 None, 1 Odd, 2 Even, 3 Force 1, 4 Force 0.
                // The update methods set SelectedIndex straight from the register.
                cbtemp = new ComboBox();
                cbtemp.Items.Add("None");
                cbtemp.Items.Add("Odd");
                cbtemp.Items.Add("Even");
                cbtemp.Items.Add("Force 1");
                cbtemp.Items.Add("Force 0");
                cbtemp.AutoSize = true;
                cbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                cbtemp.SelectedIndex = 0;
                cbtemp.Name = "parity";
                cbtemp.Enter += (s, e) =>
                {
                    // block registers
                    Reg reg = registers["PARITY_BITS"];
                    reg.status = RegisterStatus.Blocked;
                    registers["PARITY_BITS"] = reg;
                    oldValue = (s as ComboBox).Text;
                };
                cbtemp.SelectedIndexChanged += (s, e) =>
                {
                    if (silentUpdate) return;
                    ComboBox textbox = s as ComboBox;
                    if (!textbox.Text.Equals(oldValue))
                    {
                        Reg reg = registers["PARITY_BITS"];
                        reg.status = RegisterStatus.Changed;
                        // The index itself is the register value, so the item order above must not
                        // change.
                        ushort tempVal = (ushort)(s as ComboBox).SelectedIndex;
                        reg.value = tempVal;
                        registers["PARITY_BITS"] = reg;
                        textbox.ForeColor = Color.Red;
                        var controls = getControls().Controls;
                        (controls.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
                        (controls.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
                        (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
                    }


                };
                tlpCOMM.Controls.Add(cbtemp, 1, counter++);

                // checkbox for rs485 resistors

                if (isIpModule)
                {
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "RS485 Biasing Resistors";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter);

                    // Numbered-register IP modules keep the biasing flag as bit 8 of STOP_BITS
                    // rather than in a register of its own.
                    CheckBox checkBox = new CheckBox();
                    checkBox.AutoSize = true;
                    // Stays disabled until an update method finds firmware 6.0 or later and
                    // enables it.
                    checkBox.Enabled = false;
                    checkBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    checkBox.Name = "RS485_BIASING";
                    // Sets or clears bit 8 of STOP_BITS without touching the stop-bit count:
                    // 0x0002 becomes 0x0102 when checked and goes back to 0x0002 when cleared.
                    // CheckedChanged fires only on a real change, so no oldValue test is needed.
                    checkBox.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate) return;
                        var cb = s as CheckBox;
                        var reg = registers["STOP_BITS"];
                        if (cb.Checked)
                        {
                            reg.value = (ushort)(Convert.ToUInt16(reg.value) | 0x0100);
                        }
                        else
                        {
                            reg.value = (ushort)(Convert.ToUInt16(reg.value) & ~0x0100);
                        }
                        reg.status = RegisterStatus.Changed;
                        registers["STOP_BITS"] = reg;
                    };
                    tlpCOMM.Controls.Add(checkBox, 1, counter++);
                }

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Response delay [ms]";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Response delay in milliseconds, stored as a 16-bit value.
                tbtemp = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "response";
                tbtemp.Text = "0";
                tbtemp.Enter += (s, e) =>
                {
                    // block registers
                    Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Blocked;
                    registers["RESPONSE_DELAY"] = reg;
                };
                // Marks RESPONSE_DELAY Changed and stores the parsed value, or 0 when the text is
                // not a valid ushort. For example, 70000 fails to parse and stores 0.
                tbtemp.Leave += (s, e) =>
                {
                    Reg reg = registers["RESPONSE_DELAY"];
                    reg.status = RegisterStatus.Changed;
                    ushort value = 0;
                    ushort.TryParse((s as TextBox).Text, out value);
                    reg.value = value;
                    registers["RESPONSE_DELAY"] = reg;
                };
                tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                // Device configuration rows exist only on non-IP numbered-register modules, so
                // ModbusAddress, BacnetId and ProtocolType are only found in that layout.
                if (!isIpModule)
                {
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tlpCOMM.Controls.Add(lbl, 0, counter++);
                    tlpCOMM.SetColumnSpan(lbl, 2);
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "Device Configuration";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter++);
                    tlpCOMM.SetColumnSpan(lbl, 2);
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "MAC Address";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter);

                    // Read-only view of ADDR_DIP_SWITCH, filled by the update methods.
                    tbtemp = new TextBox();
                    tbtemp.AutoSize = true;
                    tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tbtemp.Name = "ModbusAddress";
                    tbtemp.Text = "0";
                    tbtemp.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "BACnet Id";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter);

                    // Editable BACnet device id, written to the module as the two halves
                    // BACNET_DEVICE_ID_LO and BACNET_DEVICE_ID_HI.
                    tbtemp = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tbtemp.AutoSize = true;
                    tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tbtemp.Name = "BacnetId";
                    tbtemp.Text = "0";
                    // Both halves are blocked together, because the box shows them combined.
                    // updateControls refreshes the box only while both are Unblocked.
                    tbtemp.Enter += (s, e) =>
                    {
                        // block registers
                        Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_LO"] = reg;
                        reg = registers["BACNET_DEVICE_ID_HI"];
                        reg.status = RegisterStatus.Blocked;
                        registers["BACNET_DEVICE_ID_HI"] = reg;
                    };
                    // Both halves are marked Changed on every leave, whether or not the text
                    // changed.
                    tbtemp.Leave += (s, e) =>
                    {
                        Reg reg = registers["BACNET_DEVICE_ID_LO"];
                        reg.status = RegisterStatus.Changed;
                        Reg reg2 = registers["BACNET_DEVICE_ID_HI"];
                        reg2.status = RegisterStatus.Changed;
                        uint value = 0;
                        bool success = uint.TryParse((s as TextBox).Text, out value);
                        try
                        {
                            // Typing the default id, or text that is not a uint, stores 0xFFFF in
                            // both halves, which the update methods read as the default marker.
                            // For example, with no slave setting and ADDR_DIP_BACNET 5 the default
                            // is 826005, so typing 826005 stores 0xFFFF/0xFFFF. A null
                            // ADDR_DIP_BACNET value makes the unboxing throw and ends in the
                            // catch, with the same result.
                            if (value == ((isBacNetSlave && !isIpModule) ? 826128 : 826000) + (ushort)registers["ADDR_DIP_BACNET"].value || success == false)
                            {
                                reg.value = (ushort)0xffff;
                                reg2.value = (ushort)0xffff;
                            }
                            else
                            {
                                // For example, 900001 = 0x000DBBA1 splits into LO 0xBBA1 (48033)
                                // and HI 0x000D (13).
                                reg.value = (ushort)(value & 0xffff);
                                reg2.value = (ushort)(value >> 16 & 0xffff);
                            }
                        }
                        catch
                        {
                            reg.value = (ushort)0xffff;
                            reg2.value = (ushort)0xffff;
                        }
                        registers["BACNET_DEVICE_ID_LO"] = reg;
                        registers["BACNET_DEVICE_ID_HI"] = reg2;
                    };
                    tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "Protocol Type";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter);

                    tbtemp = new TextBox();
                    tbtemp.AutoSize = true;
                    tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tbtemp.Name = "ProtocolType";
                    tbtemp.Text = "Unknown";
                    tbtemp.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tlpCOMM.Controls.Add(lbl, 0, counter++);
                    tlpCOMM.SetColumnSpan(lbl, 2);
                }
            }


            //bacnet added here
            if (isBacnetModule)
            {
                // BACnet IP modules get editable network rows. Each text box's Name equals its
                // register key, and textBoxEnter and textBoxLeave depend on that.
                if (isIpModule)
                {
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "Network Information";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.SetColumnSpan(lbl, 2);
                    tlpCOMM.Controls.Add(lbl, 0, counter++);

                    Label lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "Ip Address";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    TextBox tb = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "IP";
                    tb.Text = "192.168.1.123";
                    // 15 characters fit the longest dotted IPv4 address, such as 255.255.255.255.
                    tb.MaxLength = 15;
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave; //register updated also here
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "BACnet UDP Port";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    tb = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "UDP_PORT";
                    tb.Text = "Unknown";
                    
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "Mask";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    tb = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "MASK";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "Gateway";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    tb = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "GATEWAY";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "HTTP Port";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    tb = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "HTTP_PORT";
                    tb.Text = "Unknown";
                    tb.Enter += textBoxEnter;
                    tb.Leave += textBoxLeave;
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "Protocol Type";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    tb = new TextBox();
                    tb.AutoSize = true;
                    tb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tb.Name = "ProtocolType";
                    // Shows BACnet followed by the name of the transport type the BACnet client
                    // reports.
                    tb.Text = string.Format("BACnet {0}", bacnetClient.Transport.Type.ToString());
                    tb.ReadOnly = true;
                    tlpCOMM.Controls.Add(tb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.Text = "RS485 Biasing Resistors";
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter);

                    // On BACnet IP modules biasing is a boolean register of its own,
                    // RS485_BIASING. The checkbox has the same Name, and the handler uses that
                    // Name as the key.
                    CheckBox cb = new CheckBox();
                    cb.AutoSize = true;
                    cb.Enabled = false;
                    cb.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    cb.Name = "RS485_BIASING";
                    // Stores true or false and marks the register Changed. The update methods read
                    // it back by comparing its lowercased text with true.
                    cb.CheckedChanged += (s, e) =>
                    {
                        if (silentUpdate) return;
                        CheckBox c = s as CheckBox;
                        if (c.Checked)
                        {
                            Reg reg = registers[c.Name];
                            reg.value = true;
                            reg.status = RegisterStatus.Changed;
                            registers[c.Name] = reg;
                        }
                        else
                        {
                            Reg reg = registers[c.Name];
                            reg.value = false;
                            reg.status = RegisterStatus.Changed;
                            registers[c.Name] = reg;
                        }
                    };
                    tlpCOMM.Controls.Add(cb, 1, counter++);

                    lbl1 = new Label();
                    lbl1.AutoSize = true;
                    lbl1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl1.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl1, 0, counter++);
                }
                // Rows common to all BACnet modules: the id, the baud rates and the vendor fields.
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "BACnet Information";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.SetColumnSpan(lbl, 2);
                tlpCOMM.Controls.Add(lbl, 0, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "BACnet Id";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Read-only. The id comes from the base bacDevice, and changes go through the
                // button below rather than through this box.
                var bacId = new TextBox();
                bacId.AutoSize = true;
                bacId.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                bacId.Name = "BacnetId";
                bacId.ReadOnly = true;
                bacId.Text = bacDevice.device_id.ToString();
                tlpCOMM.Controls.Add(bacId, 1, counter++);

                var changeId = new Button();
                changeId.AutoSize = true;
                changeId.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                changeId.Name = "changeBacnetId";
                changeId.Text = "Change BACnet ID";
                // Passes the click's sender and arguments on to changeBacnetID.
                changeId.Click += (s, e) =>
                {
                    changeBacnetID(s, e);
                };
                tlpCOMM.Controls.Add(changeId, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Read-only current rate from the BAUDRATE entry, or a not-supported text before
                // firmware 5.6.
                var baud = new TextBox();
                baud.AutoSize = true;
                baud.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                baud.Name = "baudrateBacnet";
                baud.ReadOnly = true;
                baud.Text = "Unknown";
                tlpCOMM.Controls.Add(baud, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "User Baudrate";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                // Named USER_BAUDRATE to match its register key for textBoxEnter and textBoxLeave.
                // The update methods make it editable from firmware 5.6 on.
                var userbaud = new MixConfigurator.Widgets.Components.BackColorChangingTextBox();
                userbaud.AutoSize = true;
                userbaud.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                userbaud.Name = "USER_BAUDRATE";
                userbaud.Text = "Unknown";

                userbaud.Enter += textBoxEnter;
                userbaud.Leave += textBoxLeave;
                tlpCOMM.Controls.Add(userbaud, 1, counter++);
                //end user baudrate

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Vendor ID";
                lbl.Name = "vendorId";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                var vendorId = new TextBox();
                vendorId.AutoSize = true;
                vendorId.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                vendorId.Name = "deviceVendorId";
                // Fixed text that is not read from the device.
                vendorId.Text = "826"; 
                vendorId.ReadOnly = true;
                tlpCOMM.Controls.Add(vendorId, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Vendor Name";
                lbl.Name = "vendorName";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                var vendorName = new TextBox();
                vendorName.AutoSize = true;
                vendorName.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                vendorName.Name = "deviceVendorName";
                vendorName.Text = "Example Automation";
                vendorName.ReadOnly = true;
                tlpCOMM.Controls.Add(vendorName, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tlpCOMM.Controls.Add(lbl, 0, counter++);
                tlpCOMM.SetColumnSpan(lbl, 2);
            }

            // Statistics rows are added unless the module is both IP and BACnet. Both kinds of
            // numbered-register module get them, and so do serial BACnet modules.
            if (!isIpModule || !isBacnetModule)
            {
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Statistics";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter++);
                tlpCOMM.SetColumnSpan(lbl, 2);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Received Frames";
                lbl.Name = "ReceivedFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                TextBox tbtemp = new TextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                // Named after the numbered register, but on serial BACnet modules it is filled
                // from VALID_FRAMES, so one control serves both register sets.
                tbtemp.Name = "RECEIVED_FRAMES_COUNTER";
                tbtemp.Text = "0";
                tbtemp.ReadOnly = true;
                tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                // Serial BACnet modules also show a count of frames addressed to other devices.
                if (isBacnetModule)
                {
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    lbl.Text = "Received Frames Not For Us";
                    lbl.Name = "receivedFramesNotForUs";
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    tlpCOMM.Controls.Add(lbl, 0, counter);


                    tbtemp = new TextBox();
                    tbtemp.AutoSize = true;
                    tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    tbtemp.Name = "VALID_FRAMES_NOT_FOR_US";
                    tbtemp.Text = "0";
                    tbtemp.ReadOnly = true;
                    tlpCOMM.Controls.Add(tbtemp, 1, counter++);
                }
                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Error Frames";
                lbl.Name = "ErrorFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                tbtemp = new TextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "ERROR_FRAMES_COUNTER";
                tbtemp.Text = "0";
                tbtemp.ReadOnly = true;
                tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                lbl.Text = "Transmitted Frames";
                lbl.Name = "TransmittedFrames";
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                tlpCOMM.Controls.Add(lbl, 0, counter);

                tbtemp = new TextBox();
                tbtemp.AutoSize = true;
                tbtemp.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tbtemp.Name = "TRANSMITTED_FRAME_COUNTER";
                tbtemp.Text = "0";
                tbtemp.ReadOnly = true;
                tlpCOMM.Controls.Add(tbtemp, 1, counter++);

                lbl = new Label();
                lbl.AutoSize = true;
                lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                tlpCOMM.Controls.Add(lbl, 0, counter++);
                tlpCOMM.SetColumnSpan(lbl, 2);
            }

            // Rows present in every variant: uptime, firmware and hardware version, and the reload
            // button.
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Information";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, counter++);
            tlpCOMM.SetColumnSpan(lbl, 2);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Uptime";
            lbl.Name = "LiveTime";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, counter);

            // Uptime box. The update methods fill it with TimeSpan text, for example 1.00:00:00
            // for one day.
            TextBox dodajSkrolBar = new TextBox();
            dodajSkrolBar.AutoSize = true;
            dodajSkrolBar.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            dodajSkrolBar.Name = "LIVE_TIME";
            dodajSkrolBar.Text = "0";
            dodajSkrolBar.ReadOnly = true;
            tlpCOMM.Controls.Add(dodajSkrolBar, 1, counter++);



            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Firmware Version";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, counter);

            // Firmware label. Numbered-register modules show the decoded high byte of
            // MODULE_TYPE_VERSION, and BACnet modules show the FIRMWARE-VERSION text.
            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "?.?";
            lbl.Name = "FirmwareVersion";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 1, counter++);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "Hardware Version";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 0, counter);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lbl.Text = "?.?";
            lbl.Name = "HARDWARE_VERSION";
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            tlpCOMM.Controls.Add(lbl, 1, counter++);

            // The settings handlers turn this button red with a ! caption. The click handler
            // restores it once reloadModule has run.
            Button b = new Button();
            b.AutoSize = true;
            b.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            b.Name = "reloadSettings";
            b.Text = "Reload Settings";
            b.Click += (s, e) =>
            {
                // if online is not checked
                if (!onlineSwitch.Checked)
                {
                    var result = MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?",
                                        "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        // With online mode off, the reload first starts a forced write (argument
                        // 1), and the reload command waits until that write has finished.
                        // Without Yes, the reload is aborted.
                        if (!readWriteWorker.IsBusy)
                        {
                            readWriteWorker.RunWorkerAsync(1);
                            // RunWorkerAsync returns at once, so this loop waits on the UI thread.
                            // BackgroundWorker delivers completion through the message loop, and
                            // DoEvents lets that run, which is what allows IsBusy to turn false
                            // and the loop to end.
                            while (readWriteWorker.IsBusy)
                            {
                                Application.DoEvents();
                                Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            // If a worker is already running, the forced write cannot start, so
                            // the click stops here without reloading.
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

                // Reached directly when online mode is on, or after the forced write has finished.
                reloadModule();

                // Only direct children of tlpCOMM are reset, which covers the settings boxes and
                // combos that the change handlers turned red.
                foreach (var item in tlpCOMM.Controls)
                {
                    if (item is TextBox)
                    {
                        (item as TextBox).ForeColor = Color.Black;
                    }
                    if (item is ComboBox)
                    {
                        (item as ComboBox).ForeColor = Color.Black;
                    }
                }
                (s as Button).Text = "Reload Settings";
                (s as Button).ForeColor = Color.Black;
                (getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
            }; 
            // The button and its info label share the last row, in columns 1 and 2.
            tlpCOMM.Controls.Add(b, 1, counter);

            lbl = new Label();
            lbl.AutoSize = true;
            lbl.Anchor = (AnchorStyles.Left);
            // Info text beside the reload button. The settings handlers fill it when a reload is
            // needed, and the reload click clears it.
            lbl.Name = "reloadSettingsInfoLabel";
            lbl.Text = string.Empty;
            lbl.ForeColor = Color.Red;
            tlpCOMM.Controls.Add(lbl, 2, counter++);

            tpCOMM.Controls.Add(tlpCOMM);

            // Hands the finished tab control to addControl, for the panel made by createPanel.
            addControl(tc);

        }

        /// <summary>
        /// Shared focus handler for BACnet text boxes. It uses the box's Name as the register key
        /// and blocks the register of that name.
        /// </summary>
        void textBoxEnter(object sender, EventArgs e)
        {
            var cb = sender as TextBox;
            Reg reg = registers[cb.Name];
            reg.status = RegisterStatus.Blocked;
            registers[cb.Name] = reg;
        }

        /// <summary>
        /// Commits the box text as a string, with no parsing or range check, and marks the register
        /// Changed. silentUpdate suppresses it during programmatic updates.
        /// </summary>
        void textBoxLeave(object sender, EventArgs e)
        {
            if (silentUpdate) return;
            var cb = sender as TextBox;
            Reg reg = registers[cb.Name];
            reg.status = RegisterStatus.Changed;
            reg.value = cb.Text;
            registers[cb.Name] = reg;
        }


        /// <summary>
        /// Refreshes one tab from the registers and overwrites every field whatever its register
        /// status. This is unlike updateControls, which skips entries that are not Unblocked.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // Set first because the assignments below raise CheckedChanged, SelectedIndexChanged
            // and similar events. Handlers that test silentUpdate must not mark registers Changed
            // for those.
            silentUpdate = true;
            var controls = getControls().Controls;
            if (!isBacnetModule)
            {
                switch (page)
                {
                    #region Two: Digital Input page

                    // Digital inputs page: LED i lights when bit i of DIGITAL_INPUT is set, and a
                    // null register counts as 0. For example, 0x0009 lights inputs 1 and 4.
                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "State", true)[0] as LED).Active = Convert.ToBoolean((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0x0000) & (1 << i));
                            (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = ((uint)registers["DI" + (i + 1) + "_COUNTER"].value).ToString();
                            (controls.Find("DI" + i + "Reset", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["COUNTER_RESET_FLAG"].value) & (1 << i));
                        }
                        break;
                    #endregion

                    #region One: Communication page

                    case 1:
                        {
                            // update firmware Version  
                            var fwVersion = (((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xff00) >> 8;
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", fwVersion / 10, fwVersion % 10);
                            // The firmware version is the high byte of MODULE_TYPE_VERSION read as
                            // tens and units. A high byte of 0x38 = 56 gives 5.6, which the
                            // comparisons below test against 5.6 and 6.0.
                            var fwVerssion = new Version(string.Format("{0}.{1}", fwVersion / 10, fwVersion % 10));
                            // update baud rate for Modbus devices
                            if (registers["CFG_DIP_SWITCH"].value != null)
                            {
                                ushort res = (ushort)registers["CFG_DIP_SWITCH"].value;

                                // The low three bits pick a fixed baud rate, and value 0 falls
                                // through to the default branch, which shows USER_BAUDRATE times
                                // 10. For example, CFG_DIP_SWITCH 0x000B has low bits 3, giving
                                // 57600 baud.
                                switch (res & 0x07)
                                {
                                    case 1: // 19200
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                        break;
                                    case 2: // 4800
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                        break;
                                    case 3: // 57600
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                        break;
                                    case 4: // 76800
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                        break;
                                    case 5: // 38400
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                        break;
                                    case 6: // 9600
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                        break;
                                    case 7: // 115200
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                        break;
                                    default: // USER BAUDRATE
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                        break;
                                }

                                // Reset before decoding so that a slave setting from an earlier
                                // read does not outlive a DIP change.
                                isBacNetSlave = false;
                                string comType = "";
                                // Bits 3 and 4 pick the protocol. For example, 0x000B >> 3 & 0x03
                                // = 1 gives BACnet. Value 3 also sets isBacNetSlave, which changes
                                // the default id shown below.
                                switch ((res >> 3) & 0x03)
                                {
                                    case 0: // MB-RTU
                                        comType = "Modbus RTU";
                                        break;
                                    case 1: // BACnet Default
                                        comType = "BACnet";
                                        break;
                                    case 2: // MB-ASCII
                                        comType = "Modbus ASCII";
                                        break;
                                    case 3: // BACnet Slave Address
                                        comType = isIpModule ? "BACnet" : "BACnet SLAVE";
                                        isBacNetSlave = true;
                                        break;
                                    default: // Unknown/Something else
                                        comType = "Unknown";
                                        break;
                                }
                                (controls.Find("ProtocolType", true)[0] as TextBox).Text = comType;
                                // Biasing is offered only from firmware 6.0 on; older firmware
                                // shows it cleared and disabled. The flag is bit 8 of STOP_BITS,
                                // so 0x0101 shows checked.
                                if (isIpModule)
                                {
                                    if (fwVerssion >= new Version("6.0"))
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = ((((ushort)registers["STOP_BITS"].value) & 0x0100) == 0x0100 ? true : false);
                                    }
                                    else
                                    {
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    }
                                }
                                // Serial framing controls can be edited only for the Modbus
                                // protocols. Other protocols show fixed values: 1 stop bit, 8 data
                                // bits, no parity and zero delay.
                                if (comType.Contains("Modbus"))
                                {
                                    (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("response", true)[0] as TextBox).Enabled = true;

                                    // Subtracting 1 maps 1 and 2 to indexes 0 and 1, and maps the
                                    // biasing forms 0x0101 and 0x0102 to 0x100 and 0x101. Any
                                    // other value leaves the selection as it was.
                                    switch (((ushort)registers["STOP_BITS"].value) - 1)
                                    {
                                        case 0x00:
                                        case 0x01:
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value) - 1;
                                            break;
                                        case 0x100: // biasing RS485 resistors, 1 stopbit 
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                            break;
                                        case 0x101: // biasing RS485 resistors, 2 stopbit 
                                            (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                            break;

                                    }
                                    (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value) - 7;
                                    (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                                    (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                                }
                                else
                                {
                                    (controls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("response", true)[0] as TextBox).Enabled = false;
                                    (controls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                    (controls.Find("databits", true)[0] as ComboBox).Text = "8";
                                    (controls.Find("parity", true)[0] as ComboBox).Text = "None";
                                    (controls.Find("response", true)[0] as TextBox).Text = "0";
                                }







                            }
                            else
                                (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";

                            // Joins the two halves: HI 13 and LO 48033 give 13 * 65536 + 48033 =
                            // 900001. Both halves at 0xFFFF give uint.MaxValue, the default
                            // marker.
                            uint value = ((uint)(ushort)(registers["BACNET_DEVICE_ID_HI"].value) << 16) + ((ushort)registers["BACNET_DEVICE_ID_LO"].value);
                            if (value == uint.MaxValue)
                            {
                                // For the marker, non-IP slaves show 826128 plus ADDR_DIP_SWITCH.
                                // Everyone else shows 826000, or 826126 for IP slaves, plus the
                                // DIP address. For example, a non-slave at address 5 shows 826005.
                                if (isBacNetSlave && !isIpModule)
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                else
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value).ToString();
                            }
                            else
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                            // ModbusAddress exists only in the non-IP layout, so it is filled only
                            // there.
                            if (!isIpModule)
                                (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();
                            (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();
                            // Uptime in seconds from two halves: HI 1 and LO 20864 give 65536 +
                            // 20864 = 86400, shown as 1.00:00:00.
                            uint res2 = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + ((ushort)registers["LIVE_TIME_LO"].value);
                            TimeSpan t = TimeSpan.FromSeconds(res2);
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();

                            // HARDWARE_VERSION is read only from firmware 5.6 on. A value of 21
                            // shows as 2.1.
                            if (fwVerssion >= new Version("5.6"))
                            {
                                int hw = (ushort)registers["HARDWARE_VERSION"].value;
                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format("{0}.{1}", (hw / 10), (hw % 10));
                            }
                            else
                            {
                                ((controls.Find("HARDWARE_VERSION", true)[0] as Label)).Text = "Not supported by this firmware";
                            }

                        }
                        break;
                    #endregion
                }
            }
            else
            {
                // BACnet firmware arrives as text and is parsed once for the whole call. It must
                // read like 5.6 or the Version constructor throws, and it is parsed even when only
                // the inputs page is refreshed.
                var firmware = registers["FIRMWARE-VERSION"].value.ToString();
                var fwVerssion = new Version(firmware);
                switch (page)
                {
                    #region One: Digital Input page

                    // BACnet inputs page: any present value other than the text 0 lights the LED,
                    // and counters are shown as their raw text.
                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "State", true)[0] as LED).Active = registers["DI" + (i + 1)].value.ToString().Equals("0") ? false : true;
                            (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = registers["DI" + (i + 1) + "_COUNTER"].value.ToString();
                        }
                        break;
                    #endregion

                    #region Two: Communication page

                    case 1:
                        {
                            // Below firmware 5.6, baud, hardware version, statistics and IP
                            // settings show a not-supported text, and the editable ones become
                            // read-only. Hardware version is formatted with one decimal and any
                            // comma turned into a dot, so 2.1 reads 2.1 in every culture.
                            if (fwVerssion >= new Version("5.6"))
                            {
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                                // Serial modules fill the boxes named after the numbered counters
                                // from the BACnet frame entries. IP modules get editable network
                                // settings instead.
                                if (!isIpModule)
                                {
                                    (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                    (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                    (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                    (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                                }
                                else
                                {
                                    (controls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                    (controls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                    (controls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                    (controls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false;
                                    // After the boxes are filled, their texts are copied into the
                                    // short bacnetSpecialRegisters keys. That keeps the mirror
                                    // equal to what the screen shows at this point.
                                    Reg tmp = bacnetSpecialRegisters["IP"];
                                    tmp.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["IP"] = tmp;
                                    tmp = bacnetSpecialRegisters["SN"];
                                    tmp.value = (controls.Find("MASK", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["SN"] = tmp;
                                    tmp = bacnetSpecialRegisters["GW"];
                                    tmp.value = (controls.Find("GATEWAY", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["GW"] = tmp;
                                    tmp = bacnetSpecialRegisters["HP"];
                                    tmp.value = (controls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["HP"] = tmp;
                                    tmp = bacnetSpecialRegisters["BP"];
                                    tmp.value = (controls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["BP"] = tmp;
                                    tmp = bacnetSpecialRegisters["IP"];
                                    tmp.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["IP"] = tmp;

                                }
                            }
                            else
                            {
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                                if (!isIpModule)
                                {
                                    (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                }
                                else
                                {
                                    (controls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    (controls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                }
                            }

                            // UP-TIME is converted to seconds as a double, so 3661 shows as
                            // 01:01:01.
                            TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();

                        }
                        break;
                    #endregion
                }
            }
            silentUpdate = false;
        }

        /// <summary>
        /// Maps registers to controls like updateControlsPageByPage, but leaves alone any editable
        /// field whose register is not Unblocked. A value being typed (Blocked) or waiting to be
        /// written (Changed) is therefore not replaced by a poll. LED states, frame counters and
        /// uptime are refreshed every time.
        /// </summary>
        protected override void updateControls(int pageId)
        {
            // Raised for the same reason as in updateControlsPageByPage: programmatic control
            // changes must not look like user edits.
            silentUpdate = true;
            var controls = getControls().Controls;
            if (!isBacnetModule)
            {
                switch (pageId)
                {
                    #region Two: Digital Input page

                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "State", true)[0] as LED).Active = Convert.ToBoolean((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0x0000) & (1 << i));
                            // Counter text is refreshed only while its register is Unblocked, that
                            // is, neither focused nor pending.
                            if (registers["DI" + (i + 1) + "_COUNTER"].status == RegisterStatus.Unblocked) (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = ((uint)registers["DI" + (i + 1) + "_COUNTER"].value).ToString();
                            // All reset buttons share COUNTER_RESET_FLAG, so one pending reset
                            // change freezes all eight buttons until that register is Unblocked
                            // again.
                            if (registers["COUNTER_RESET_FLAG"].status == RegisterStatus.Unblocked) (controls.Find("DI" + i + "Reset", true)[0] as CheckBox).Checked = Convert.ToBoolean(((ushort)registers["COUNTER_RESET_FLAG"].value) & (1 << i));
                        }
                        break;
                    #endregion

                    #region One: Communication page

                    case 1:
                        {
                            // update firmware Version
                            var hwVersion = (((ushort)registers["MODULE_TYPE_VERSION"].value) & 0xff00) >> 8;
                            // Decoded the same way as in updateControlsPageByPage: a high byte of
                            // 56 gives version 5.6.
                            var fwVersion2 = new Version(string.Format("{0}.{1}", hwVersion / 10, hwVersion % 10));
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = string.Format("{0}.{1}", hwVersion / 10, hwVersion % 10);
                            // update baud rate for Modbus devices
                            if (registers["CFG_DIP_SWITCH"].value != null)
                            {
                                ushort res = (ushort)registers["CFG_DIP_SWITCH"].value;

                                switch (res & 0x07)
                                {
                                    case 1: // 19200
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                        break;
                                    case 2: // 4800
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                        break;
                                    case 3: // 57600
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                        break;
                                    case 4: // 76800
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                        break;
                                    case 5: // 38400
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                        break;
                                    case 6: // 9600
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                        break;
                                    case 7: // 115200
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                        break;
                                    default: // USER BAUDRATE
                                        (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";
                                        break;
                                }

                                isBacNetSlave = false;
                                string comType = "";
                                switch ((res >> 3) & 0x03)
                                {
                                    case 0: // MB-RTU
                                        comType = "Modbus RTU";
                                        break;
                                    case 1: // BACnet Default
                                        comType = "BACnet";
                                        break;
                                    case 2: // MB-ASCII
                                        comType = "Modbus ASCII";
                                        break;
                                    case 3: // BACnet Slave Address
                                        comType = "BACnet SLAVE";
                                        isBacNetSlave = true;
                                        break;
                                    default: // Unknown/Something else
                                        comType = "Unknown";
                                        break;
                                }
                                (controls.Find("ProtocolType", true)[0] as TextBox).Text = comType;
                                if (isIpModule)
                                {

                                    // The biasing checkbox follows STOP_BITS, so it is refreshed
                                    // only while that register is Unblocked. Otherwise a pending
                                    // change to bit 8 would be undone on screen.
                                    if ((registers["STOP_BITS"].status == RegisterStatus.Unblocked))
                                    {
                                        if (fwVersion2 >= new Version("6.0"))
                                        {
                                            (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                            (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = ((((ushort)registers["STOP_BITS"].value) & 0x0100) == 0x0100 ? true : false);
                                        }
                                        else
                                        {
                                            (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                            (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                        }
                                    }
                                }
                                if (comType.Contains("Modbus"))
                                {
                                    (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                    (controls.Find("response", true)[0] as TextBox).Enabled = true;

                                    // Each framing control is refreshed only from an Unblocked
                                    // register, so a selection the user has just made stays in
                                    // place until it is written.
                                    if (registers["STOP_BITS"].status == RegisterStatus.Unblocked)
                                    {
                                        switch (((ushort)registers["STOP_BITS"].value) - 1)
                                        {
                                            case 0x00:
                                            case 0x01:
                                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["STOP_BITS"].value) - 1;
                                                break;
                                            case 0x100: // biasing RS485 resistors, 1 stopbit 
                                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 0;
                                                break;
                                            case 0x101: // biasing RS485 resistors, 2 stopbit 
                                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = 1;
                                                break;

                                        }
                                    }
                                    if (registers["DATA_BITS"].status == RegisterStatus.Unblocked)
                                        (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = ((ushort)registers["DATA_BITS"].value) - 7;
                                    if (registers["PARITY_BITS"].status == RegisterStatus.Unblocked)
                                        (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = (ushort)registers["PARITY_BITS"].value;
                                    if (registers["RESPONSE_DELAY"].status == RegisterStatus.Unblocked)
                                        (controls.Find("response", true)[0] as TextBox).Text = ((ushort)registers["RESPONSE_DELAY"].value).ToString();
                                }
                                else
                                {
                                    (controls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                    (controls.Find("response", true)[0] as TextBox).Enabled = false;
                                    (controls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                    (controls.Find("databits", true)[0] as ComboBox).Text = "8";
                                    (controls.Find("parity", true)[0] as ComboBox).Text = "None";
                                    (controls.Find("response", true)[0] as TextBox).Text = "0";
                                }

                            }
                            else
                                (controls.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value * 10).ToString() + " baud";

                            if (!isIpModule)
                            {
                                // The id box is rewritten only when neither half is blocked or
                                // pending, because the box shows both halves combined.
                                if ((registers["BACNET_DEVICE_ID_LO"].status == RegisterStatus.Unblocked) && registers["BACNET_DEVICE_ID_HI"].status == RegisterStatus.Unblocked)
                                {
                                    uint value = ((uint)(ushort)(registers["BACNET_DEVICE_ID_HI"].value) << 16) + ((ushort)registers["BACNET_DEVICE_ID_LO"].value);
                                    if (value == uint.MaxValue)
                                    {
                                        if (isBacNetSlave)
                                            (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + (ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                                        else
                                            (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + (ushort)registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value).ToString();
                                    }
                                    else
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                                }
                                (controls.Find("ModbusAddress", true)[0] as TextBox).Text = ((ushort)registers["ADDR_DIP_SWITCH"].value).ToString();
                            }
                            // The user baud rate is shown as stored, the rate divided by 10. The
                            // baudrateLbl label beside it follows through the box's TextChanged
                            // handler.
                            if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                (controls.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["USER_BAUDRATE"].value).ToString();

                            // Firmware 5.6 is the first that reports a hardware version; older
                            // firmware gets a fixed text.
                            if (fwVersion2 >= new Version("5.6"))
                            {
                                int hw = (ushort)registers["HARDWARE_VERSION"].value;

                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = string.Format("{0}.{1}", (hw / 10), (hw % 10));
                            }
                            else
                            {
                                ((controls.Find("HARDWARE_VERSION", true)[0] as Label)).Text = "Not supported by this firmware"; // for backward capability, if HW has veriosn >=2.1 and runs fw < 5.6, then disable
                            }

                            (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["RECEIVED_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = ((uint)registers["ERROR_FRAMES_COUNTER"].value).ToString();
                            (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = ((uint)registers["TRANSMITTED_FRAME_COUNTER"].value).ToString();

                            // Same HI << 16 + LO join into seconds as in updateControlsPageByPage.
                            uint value2 = ((uint)(ushort)registers["LIVE_TIME_HI"].value << 16) + ((ushort)registers["LIVE_TIME_LO"].value);
                            TimeSpan t = TimeSpan.FromSeconds(value2);
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();

                        }
                        break;
                    #endregion
                }
            }
            else
            {
                switch (pageId)
                {
                    #region One: Digital Input page

                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "State", true)[0] as LED).Active = registers["DI" + (i + 1)].value.ToString().Equals("0") ? false : true;
                            // BACnet counters are refreshed only while their accumulator entry is
                            // Unblocked.
                            if (registers["DI" + (i + 1) + "_COUNTER"].status == RegisterStatus.Unblocked) (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = registers["DI" + (i + 1) + "_COUNTER"].value.ToString();
                        }
                        break;
                    #endregion

                    #region Two: Communication page

                    case 1:
                        {
                            var firmware = registers["FIRMWARE-VERSION"].value.ToString();
                            var fwVerssion = new Version(firmware);
                            // The firmware text is parsed on every refresh of this page and must
                            // parse as a Version.
                            if (fwVerssion >= new Version("5.6"))
                            {
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = false;
                                (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = registers["BAUDRATE"].value.ToString();
                                // On serial BACnet modules, user baud rate is the only editable
                                // field on this page, so it alone needs the status check there.
                                if (registers["USER_BAUDRATE"].status == RegisterStatus.Unblocked)
                                    (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();
                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = Convert.ToDouble(registers["HARDWARE_VERSION"].value).ToString("0.0").Replace(',', '.');
                                if (!isIpModule)
                                {
                                    (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["VALID_FRAMES"].value.ToString();
                                    (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = registers["VALID_FRAMES_NOT_FOR_US"].value.ToString();
                                    (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = registers["ERROR_FRAMES"].value.ToString();
                                    (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = registers["TRANSMITTED_FRAMES"].value.ToString();
                                }
                                else
                                {
                                    (controls.Find("IP", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("MASK", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = false;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = true;
                                    // Each IP setting, and the biasing checkbox, is refreshed only
                                    // while its register is Unblocked.
                                    if (registers["IP"].status == RegisterStatus.Unblocked)
                                        (controls.Find("IP", true)[0] as TextBox).Text = registers["IP"].value.ToString();
                                    if (registers["MASK"].status == RegisterStatus.Unblocked)
                                        (controls.Find("MASK", true)[0] as TextBox).Text = registers["MASK"].value.ToString();
                                    if (registers["GATEWAY"].status == RegisterStatus.Unblocked)
                                        (controls.Find("GATEWAY", true)[0] as TextBox).Text = registers["GATEWAY"].value.ToString();
                                    if (registers["HTTP_PORT"].status == RegisterStatus.Unblocked)
                                        (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = registers["HTTP_PORT"].value.ToString();
                                    if (registers["UDP_PORT"].status == RegisterStatus.Unblocked)
                                        (controls.Find("UDP_PORT", true)[0] as TextBox).Text = registers["UDP_PORT"].value.ToString();
                                    if (registers["RS485_BIASING"].status == RegisterStatus.Unblocked)
                                        (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = registers["RS485_BIASING"].value.ToString().ToLower().Equals("true") ? true : false;
                                    // The mirror copies the box texts, not the register values, so
                                    // a setting being edited is mirrored with whatever the user
                                    // has typed so far.
                                    Reg tmp = bacnetSpecialRegisters["IP"];
                                    tmp.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["IP"] = tmp;
                                    tmp = bacnetSpecialRegisters["SN"];
                                    tmp.value = (controls.Find("MASK", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["SN"] = tmp;
                                    tmp = bacnetSpecialRegisters["GW"];
                                    tmp.value = (controls.Find("GATEWAY", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["GW"] = tmp;
                                    tmp = bacnetSpecialRegisters["HP"];
                                    tmp.value = (controls.Find("HTTP_PORT", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["HP"] = tmp;
                                    tmp = bacnetSpecialRegisters["BP"];
                                    tmp.value = (controls.Find("UDP_PORT", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["BP"] = tmp;
                                    tmp = bacnetSpecialRegisters["IP"];
                                    tmp.value = (controls.Find("IP", true)[0] as TextBox).Text;
                                    bacnetSpecialRegisters["IP"] = tmp;

                                }
                            }
                            else
                            {
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).ReadOnly = true;
                                (controls.Find("baudrateBacnet", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = "Not supported by this firmware";
                                (controls.Find("HARDWARE_VERSION", true)[0] as Label).Text = "Not supported by this firmware";
                                if (!isIpModule)
                                {
                                    (controls.Find("RECEIVED_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("VALID_FRAMES_NOT_FOR_US", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("ERROR_FRAMES_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("TRANSMITTED_FRAME_COUNTER", true)[0] as TextBox).Text = "Not supported by this firmware";
                                }
                                else
                                {
                                    (controls.Find("IP", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("MASK", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("GATEWAY", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).ReadOnly = true;
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Enabled = false;
                                    (controls.Find("IP", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("MASK", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("GATEWAY", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("UDP_PORT", true)[0] as TextBox).Text = "Not supported by this firmware";
                                    (controls.Find("RS485_BIASING", true)[0] as CheckBox).Checked = false;
                                }
                            }

                            // Uptime and firmware are read-only, so they are refreshed without a
                            // status check.
                            TimeSpan t = TimeSpan.FromSeconds(Convert.ToDouble(registers["UP-TIME"].value));
                            (controls.Find("LIVE_TIME", true)[0] as TextBox).Text = t.ToString();
                            (controls.Find("FirmwareVersion", true)[0] as Label).Text = registers["FIRMWARE-VERSION"].value.ToString();

                        }
                        break;
                    #endregion
                }
            }
            silentUpdate = false;
        }

        /// <summary>
        /// Copies the current widget values into the numbered registers without changing their
        /// status. BACnet modules are left untouched. Counter, baud or delay text that does not
        /// parse becomes 0.
        /// </summary>
        protected override void readControls()
        {
            if (!isBacnetModule)
            {

                var controls = getControls().Controls;
                ushort resetReg = 0;
                Reg tmp;
                // Counters and the reset mask are rebuilt from every input. For example, reset
                // buttons 2 and 8 on give 0x0002 | 0x0080 = 0x0082.
                for (byte i = 0; i < noOfDI; i++)
                {
                    tmp = registers["DI" + (i + 1) + "_COUNTER"];
                    uint cntTmp = 0;
                    uint.TryParse((controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text, out cntTmp);
                    tmp.value = cntTmp;
                    registers["DI" + (i + 1) + "_COUNTER"] = tmp;
                    if ((controls.Find("DI" + i + "Reset", true)[0] as CheckBox).Checked)
                    {
                        resetReg |= (ushort)(1 << i);
                    }
                }
                tmp = registers["COUNTER_RESET_FLAG"];
                tmp.value = resetReg;
                registers["COUNTER_RESET_FLAG"] = tmp;

                tmp = registers["USER_BAUDRATE"];

                ushort tempU = 0;
                // USER_BAUDRATE keeps the rate divided by 10, so the text 960 stores 960.
                ushort.TryParse((controls.Find("baudrate", true)[0] as TextBox).Text, out tempU);
                tmp.value = tempU;
                registers["USER_BAUDRATE"] = tmp;

                tmp = registers["STOP_BITS"];
                // readControls takes the register values straight from the widgets. STOP_BITS is
                // written as 1 or 2 here, keeping bit 8 (biasing) already in the register.
                tmp.value = (ushort)(((controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex + 1) | (Convert.ToUInt16(tmp.value) & 0x100));
                registers["STOP_BITS"] = tmp;

                tmp = registers["DATA_BITS"];
                // Index 0 stores 7 and index 1 stores 8.
                tmp.value = (ushort)((controls.Find("databits", true)[0] as ComboBox).SelectedIndex + 7);
                registers["DATA_BITS"] = tmp;

                tmp = registers["PARITY_BITS"];
                // Parity is stored as the list index, 0 to 4.
                tmp.value = (ushort)(controls.Find("parity", true)[0] as ComboBox).SelectedIndex;
                registers["PARITY_BITS"] = tmp;

                tmp = registers["RESPONSE_DELAY"];

                tempU = 0;
                ushort.TryParse((controls.Find("response", true)[0] as TextBox).Text, out tempU);
                tmp.value = tempU;
                registers["RESPONSE_DELAY"] = tmp;
            }
        }

        /// <summary>
        /// Shows register values that came from a saved file. fileLoadedFromModbusDevice says which
        /// register set the file came from, and values are converted where the two sets differ. For
        /// example, USER_BAUDRATE holds the rate divided by 10 for numbered registers but the full
        /// rate on BACnet.
        /// </summary>
        protected override void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            silentUpdate = true;
            var controls = getControls().Controls;
            if (!isBacnetModule)
            {
                switch (page)
                {
                    #region One: Digital Input page

                    // Only the counters are restored from the file on this page.
                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = ((uint)registers["DI" + (i + 1) + "_COUNTER"].value).ToString();
                        }
                        break;
                    #endregion

                    #region Two: Communication page

                    case 1:
                        {
                            // A file from a numbered-register device carries serial settings, so
                            // they are enabled and selected directly.
                            if (fileLoadedFromModbusDevice)
                            {
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = true;
                                (controls.Find("response", true)[0] as TextBox).Enabled = true;
                                // The stop-bit index uses only the low byte and drops the biasing
                                // bit: 0x0102 & 0x00FF = 2, which gives index 1.
                                uint value;
                                (controls.Find("stopbits", true)[0] as ComboBox).SelectedIndex = (Convert.ToUInt16(registers["STOP_BITS"].value.ToString()) & 0x00FF) - 1;
                                (controls.Find("databits", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["DATA_BITS"].value.ToString()) - 7;
                                (controls.Find("parity", true)[0] as ComboBox).SelectedIndex = Convert.ToUInt16(registers["PARITY_BITS"].value.ToString());
                                (controls.Find("response", true)[0] as TextBox).Text = registers["RESPONSE_DELAY"].value.ToString();
                                // The id halves are joined as in the update methods. 0xFFFF in
                                // both halves shows the default id derived from the DIP address.
                                value = ((uint)Convert.ToUInt16(registers["BACNET_DEVICE_ID_HI"].value) << 16) + Convert.ToUInt16(registers["BACNET_DEVICE_ID_LO"].value);
                                if (value == UInt32.MaxValue)
                                {
                                    if (isBacNetSlave && !isIpModule)
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = (826128 + Convert.ToUInt16(registers["ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                    else
                                        (controls.Find("BacnetId", true)[0] as TextBox).Text = (((isBacNetSlave && isIpModule) ? 826126 : 826000) + Convert.ToUInt16(registers[isIpModule ? "ADDR_DIP_BACNET" : "ADDR_DIP_SWITCH"].value.ToString())).ToString();
                                }
                                else
                                    (controls.Find("BacnetId", true)[0] as TextBox).Text = value.ToString();
                            }
                            else
                            {
                                //do not update READ ONLY fields for STOP_BITS and DATA_BITS - 8N1 format is set because of bacnet stack
                                (controls.Find("stopbits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("databits", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("parity", true)[0] as ComboBox).Enabled = false;
                                (controls.Find("response", true)[0] as TextBox).Enabled = false;
                                //if read file from bacnet device
                                (controls.Find("stopbits", true)[0] as ComboBox).Text = "1";
                                (controls.Find("databits", true)[0] as ComboBox).Text = "8";
                                (controls.Find("parity", true)[0] as ComboBox).Text = "None";
                                (controls.Find("response", true)[0] as TextBox).Text = "0";
                                (controls.Find("BacnetId", true)[0] as TextBox).Text = "826000";

                            }

                            // Converts a BACnet file's full rate to the numbered form: 9600
                            // becomes 960. The register is marked Changed so the converted value
                            // counts as an edit.
                            int value2 = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                            if (!fileLoadedFromModbusDevice)
                            {
                                value2 /= 10;
                                Module.Reg reg = registers["USER_BAUDRATE"];
                                reg.value = value2;
                                reg.status = RegisterStatus.Changed;
                                registers["USER_BAUDRATE"] = reg;
                            }

                            (controls.Find("baudrate", true)[0] as TextBox).Text = registers["USER_BAUDRATE"].value.ToString();

                        }
                        break;
                    #endregion

                    #region Three: Ip settings page
                    // Page 2 fills controls named after the specialRegisters keys: a TextBox gets
                    // the text, and a CheckBox is checked when the value is 1. Entries with a null
                    // value, or keys starting with UCI or ACI, are skipped. Every other key needs
                    // a control with that name.
                    case 2:
                        {
                            if (isIpModule)
                            {
                                foreach (var item in specialRegisters.Keys)
                                {
                                    if (specialRegisters[item].value == null || item.StartsWith("UCI") || item.StartsWith("ACI"))
                                    {
                                        continue;
                                    }
                                    if (controls.Find(item, true)[0] is TextBox)
                                    {
                                        (controls.Find(item, true)[0] as TextBox).Text = specialRegisters[item].value.ToString();
                                    }
                                    else if (controls.Find(item, true)[0] is CheckBox)
                                    {
                                        (controls.Find(item, true)[0] as CheckBox).Checked = specialRegisters[item].value.ToString().Equals("1") ? true : false;
                                    }
                                }
                                // When the file did not come from a numbered-register device, MP,
                                // CT and RT get the fixed values 502, 1000 and 1000.
                                if (!fileLoadedFromModbusDevice)
                                {
                                    if (controls.Find("MP", true)[0] is TextBox)
                                        (controls.Find("MP", true)[0] as TextBox).Text = "502";
                                    if (controls.Find("CT", true)[0] is TextBox)
                                        (controls.Find("CT", true)[0] as TextBox).Text = "1000";
                                    if (controls.Find("RT", true)[0] is TextBox)
                                        (controls.Find("RT", true)[0] as TextBox).Text = "1000";
                                }
                            }
                        }
                        break;
                    #endregion
                }
            }
            else
            {
                switch (page)
                {
                    #region One: Digital Input page

                    case 0:
                        for (byte i = 0; i < noOfDI; i++)
                        {
                            (controls.Find("DI" + i + "Counter", true)[0] as TextBox).Text = registers["DI" + (i + 1) + "_COUNTER"].value.ToString();
                        }
                        break;
                    #endregion

                    #region Two: Device page
                    case 1:
                        {
                            // The reverse of the conversion above: a numbered-register file holds
                            // the rate divided by 10, so 960 becomes 9600 and is marked Changed.
                            int value2 = Convert.ToInt32(registers["USER_BAUDRATE"].value.ToString());
                            if (fileLoadedFromModbusDevice)
                            {
                                value2 *= 10;
                                Module.Reg reg = registers["USER_BAUDRATE"];
                                reg.value = value2;
                                reg.status = RegisterStatus.Changed;
                                registers["USER_BAUDRATE"] = reg;
                            }
                            (controls.Find("USER_BAUDRATE", true)[0] as TextBox).Text = value2.ToString();

                            // For BACnet IP modules the network settings come from the mirror: IP,
                            // SN, GW, HP and BP feed IP, MASK, GATEWAY, HTTP_PORT and UDP_PORT.
                            // Each is marked Changed, and the boxes show the same texts.
                            if (isIpModule)
                            {
                                Module.Reg temp = registers["IP"];
                                temp.value = bacnetSpecialRegisters["IP"].value.ToString();
                                temp.status = RegisterStatus.Changed;
                                registers["IP"] = temp;

                                temp = registers["MASK"];
                                temp.value = bacnetSpecialRegisters["SN"].value.ToString();
                                temp.status = RegisterStatus.Changed;
                                registers["MASK"] = temp;

                                temp = registers["GATEWAY"];
                                temp.value = bacnetSpecialRegisters["GW"].value.ToString();
                                temp.status = RegisterStatus.Changed;
                                registers["GATEWAY"] = temp;

                                temp = registers["HTTP_PORT"];
                                temp.value = bacnetSpecialRegisters["HP"].value.ToString();
                                temp.status = RegisterStatus.Changed;
                                registers["HTTP_PORT"] = temp;

                                temp = registers["UDP_PORT"];
                                temp.value = bacnetSpecialRegisters["BP"].value.ToString();
                                temp.status = RegisterStatus.Changed;
                                registers["UDP_PORT"] = temp;

                                (controls.Find("IP", true)[0] as TextBox).Text = bacnetSpecialRegisters["IP"].value.ToString();
                                (controls.Find("MASK", true)[0] as TextBox).Text = bacnetSpecialRegisters["SN"].value.ToString();
                                (controls.Find("GATEWAY", true)[0] as TextBox).Text = bacnetSpecialRegisters["GW"].value.ToString();
                                (controls.Find("HTTP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["HP"].value.ToString();
                                (controls.Find("UDP_PORT", true)[0] as TextBox).Text = bacnetSpecialRegisters["BP"].value.ToString();
                            }
                        }
                        break;

                        #endregion
                }
            }
            // Cleared last so that handlers respond to user edits again.
            silentUpdate = false;
        }
    }
}
