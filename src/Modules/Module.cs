using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.BACnet;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using MixConfigurator.Communication;
using MixConfigurator.Properties;

namespace MixConfigurator.Modules
{
    /// <summary>
    /// The link a module is reached through. BACNET is 0, so "not BACnet" is any other value.
    /// </summary>
    public enum DeviceInterface { BACNET = 0, RTU, TCP, USB }

    /// <summary>
    /// Base of every module page: the link to the device, the name-keyed register tables and the
    /// panel with the read, write, online, save and load buttons. Registers are read and repainted
    /// page by page, where a page is a tab index and a register's block.
    /// </summary>
    public abstract partial class Module
    {
        public enum RegisterStatus { Unblocked = 0, Blocked, Changed }
        public enum RegisterType { RO, RW }
        /// <summary>
        /// u16 and s16 take one Modbus register; u32, s32 and str (4 ASCII characters) take two,
        /// low word first.
        /// </summary>
        public enum RegisterSize { u16, s16, u32, s32, str }

        /// <summary>
        /// One device value: a Modbus holding register or a BACnet property. A placeholder has no
        /// device address; it only holds a value loaded from a file of the other protocol.
        /// </summary>
        public struct Reg
        {
            public object value;
            public RegisterStatus status;
            public RegisterSize size;
            public int block;
            public int registerNumber;
            public RegisterType type;
            public BacnetObjectId bacnetAddr;
            public BacnetPropertyIds propertyId;
            public bool isDummy;

            public Reg(int block, int registerNumber, RegisterSize registerSize, RegisterType registerType,
                       object defaultValue = null, bool isDummy = false)
                : this(isDummy)
            {
                this.block = block;
                this.registerNumber = registerNumber;
                this.size = registerSize;
                this.type = registerType;
                this.value = defaultValue;
            }

            public Reg(int block, BacnetObjectId bacnetAddr, BacnetPropertyIds propertyId,
                       RegisterType registerType, RegisterSize registerSize,
                       object defaultValue = null, bool isDummy = false)
                : this(block, 0, registerSize, registerType, defaultValue, isDummy)
            {
                this.bacnetAddr = bacnetAddr;
                this.propertyId = propertyId;
            }

            public Reg(bool isDummy)
            {
                this = default(Reg);
                this.isDummy = isDummy;
            }
        }

        /// <summary>
        /// A value with no holding register (IP settings, COV increments), read and written as
        /// text through the TCP console keys.
        /// </summary>
        public struct SpecialReg
        {
            public object value;
            public RegisterStatus status;
            public int block;

            public SpecialReg(int block, object reg = null)
            {
                this.block = block;
                this.value = reg;
                this.status = RegisterStatus.Unblocked;
            }
        }

        protected Dictionary<string, Reg> registers = new Dictionary<string, Reg>();
        protected Dictionary<string, SpecialReg> specialRegisters = new Dictionary<string, SpecialReg>();
        /// <summary>File-only mirror of a BACnet IP module's network settings; never sent.</summary>
        protected Dictionary<string, Reg> bacnetSpecialRegisters = new Dictionary<string, Reg>();

        public byte Address { get; set; }
        public DeviceInterface devInterface;
        public TCP tcp;
        protected Modbus mb;
        protected internal USB usb;
        public BacNode bacDevice;
        protected internal BacnetClient bacnetClient;

        protected int currentPage;
        protected bool silentUpdate;
        protected CheckBox onlineSwitch;
        /// <summary>The online switch under the name Module2D and Module2D1B use.</summary>
        protected CheckBox switchToOnlineButton { get { return onlineSwitch; } }
        /// <summary>Argument 1 (or ProtocolDirectionWrite) writes, anything else reads.</summary>
        protected CollectibleBackgroundWorker readWriteWorker;
        protected CollectibleBackgroundWorker onlineWorker;
        protected string[] universalInputTemperatureUnits;

        private Panel panel;
        private Label statusLabel;
        private const int pollPeriod = 500;

        // The SpecialCommands word is written to holding register 0, the type/version register
        // every module has and none writes: 0xFF in the low byte is no module type, the high byte
        // is the command.
        private const ushort commandRegister = 0;

        protected Module(byte addr, Modbus mb) : this(DeviceInterface.RTU)
        {
            Address = addr;
            this.mb = mb;
        }

        protected Module(USB usb) : this(DeviceInterface.USB)
        {
            this.usb = usb;
        }

        protected Module(byte addr, TCP tcp) : this(DeviceInterface.TCP)
        {
            Address = addr;
            this.tcp = tcp;
        }

        protected Module(BacNode type, BacnetClient comm) : this(DeviceInterface.BACNET)
        {
            bacDevice = type;
            bacnetClient = comm;
        }

        private Module(DeviceInterface link)
        {
            devInterface = link;
            readWriteWorker = new CollectibleBackgroundWorker();
            readWriteWorker.WorkerSupportsCancellation = true;
            readWriteWorker.DoWork += readWriteWorker_DoWork;
            readWriteWorker.RunWorkerCompleted += worker_RunWorkerCompleted;
            onlineWorker = new CollectibleBackgroundWorker();
            onlineWorker.WorkerSupportsCancellation = true;
            onlineWorker.DoWork += onlineWorker_DoWork;
            onlineWorker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        public abstract string getName();
        public static byte getId() { return 0; }
        public static string getStaticString() { return string.Empty; }
        public DeviceInterface getInterface() { return devInterface; }

        public string GetDeviceNameWithInterfaceAndAddress()
        {
            switch (devInterface)
            {
                case DeviceInterface.RTU: return String.Format("{0} - Modbus RTU, address {1}", getName(), Address);
                case DeviceInterface.TCP: return String.Format("{0} - Modbus TCP {1}:{2}, address {3}", getName(), tcp.IpAddress, tcp.Port, Address);
                case DeviceInterface.USB: return String.Format("{0} - USB", getName());
                default: return String.Format("{0} - BACnet {1} {2}", getName(), bacDevice.adr, bacDevice.device_id);
            }
        }

        /// <summary>Modules built before BACnet transmission started are switched to the live client.</summary>
        public void UpdateDeviceBacnetClient(BacnetClient client)
        {
            bacnetClient = client;
        }

        /// <summary>Version from the high byte of register 0 (tens and units), or the BACnet firmware revision.</summary>
        protected Version firmwareVersion
        {
            get
            {
                Reg r;
                Version v;
                if ((registers.TryGetValue("MODULE_TYPE_VERSION", out r) || registers.TryGetValue("FIRMWARE_VERSION", out r)) && r.value != null)
                {
                    int n = Convert.ToUInt16(r.value) >> 8;
                    return new Version(n / 10, n % 10);
                }
                if (registers.TryGetValue("FIRMWARE-VERSION", out r) && r.value != null && Version.TryParse(r.value.ToString(), out v))
                    return v;
                return new Version(0, 0);
            }
        }

        protected abstract void readControls();
        protected abstract void updateControls(int pageId);
        protected abstract void updateControlsPageByPage(int page);
        /// <summary>Shows the loaded values; by default the page is repainted as after a read.</summary>
        protected virtual void updateControlsWithDataFromFile(bool fileLoadedFromModbusDevice, int page)
        {
            updateControlsPageByPage(page);
        }

        #region Panel

        /// <summary>Builds the module's panel with the base's toolbar; the module then adds its TabControl.</summary>
        protected void createPanel()
        {
            panel = new Panel();
            panel.Dock = DockStyle.Fill;

            FlowLayoutPanel toolbar = new FlowLayoutPanel();
            toolbar.Dock = DockStyle.Top;
            toolbar.AutoSize = true;

            Button read = new Button();
            read.Name = "readFromDevice";
            read.Text = "Read From Device";
            read.AutoSize = true;
            read.Click += (s, e) => { if (!readWriteWorker.IsBusy) readWriteWorker.RunWorkerAsync(0); };

            Button write = new Button();
            write.Name = "writeToDevice";
            write.Text = "Write To Device";
            write.AutoSize = true;
            write.Click += (s, e) => { if (!readWriteWorker.IsBusy) readWriteWorker.RunWorkerAsync(1); };

            onlineSwitch = new CheckBox();
            onlineSwitch.Name = "onlineSwitch";
            onlineSwitch.Appearance = Appearance.Button;
            onlineSwitch.Text = "Switch To Online";
            onlineSwitch.AutoSize = true;
            onlineSwitch.TextImageRelation = TextImageRelation.ImageBeforeText;
            onlineSwitch.CheckedChanged += onlineSwitch_CheckedChanged;

            Button save = new Button();
            save.Name = "saveSettings";
            save.Text = "Save To File";
            save.AutoSize = true;
            save.Click += (s, e) =>
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Module settings (*.xml)|*.xml";
                dialog.FileName = getName();
                if (dialog.ShowDialog() == DialogResult.OK)
                    saveSettingsToFile(dialog.FileName);
            };

            Button load = new Button();
            load.Name = "loadSettings";
            load.Text = "Load From File";
            load.AutoSize = true;
            load.Click += (s, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Module settings (*.xml)|*.xml";
                if (dialog.ShowDialog() == DialogResult.OK)
                    loadSettingsFromFile(dialog.FileName);
            };

            statusLabel = new Label();
            statusLabel.Name = "moduleStatus";
            statusLabel.AutoSize = true;
            statusLabel.Anchor = AnchorStyles.Left;

            toolbar.Controls.AddRange(new Control[] { read, write, onlineSwitch, save, load, statusLabel });
            panel.Controls.Add(toolbar);
        }

        /// <summary>Adds the module's TabControl, filling the panel below the toolbar.</summary>
        protected void addControl(Control control)
        {
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(control);
            control.BringToFront();
        }

        /// <summary>The module's panel, the same each call; null when the module has none.</summary>
        public Control getControls()
        {
            return panel;
        }

        private void onlineSwitch_CheckedChanged(object sender, EventArgs e)
        {
            onlineSwitch.Text = onlineSwitch.Checked ? "Switch To Offline" : "Switch To Online";
            onlineSwitch.Image = onlineSwitch.Checked ? Resources.pause : null;
            if (onlineSwitch.Checked && !onlineWorker.IsBusy)
                onlineWorker.RunWorkerAsync();
            else if (!onlineSwitch.Checked)
                onlineWorker.CancelAsync();
        }

        /// <summary>Stops polling and any read or write before the module is dropped.</summary>
        public void forceStopWorker()
        {
            if (onlineSwitch != null)
                onlineSwitch.Checked = false;
            onlineWorker.CancelAsync();
            readWriteWorker.CancelAsync();
        }

        /// <summary>Runs a hook on the panel's thread once the panel has a window.</summary>
        private void onUi(Action action)
        {
            if (panel != null && panel.IsHandleCreated && panel.InvokeRequired)
                panel.Invoke(action);
            else
                action();
        }

        private void showStatus(string text)
        {
            if (statusLabel != null)
                onUi(() => statusLabel.Text = text);
        }

        /// <summary>Pages to repaint: the tabs of the module's TabControl, or the register blocks.</summary>
        private IEnumerable<int> pages()
        {
            Control[] found = panel == null ? new Control[0] : panel.Controls.Find("TabControl", true);
            if (found.Length > 0)
                return Enumerable.Range(0, (found[0] as TabControl).TabCount);
            return registers.Values.Select(r => r.block).Distinct().OrderBy(b => b);
        }

        #endregion

        #region Workers

        private void readWriteWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Convert.ToInt32(e.Argument) == 1)
            {
                onUi(readControls);
                showStatus(writeChanged() ? "Written to device" : "Write failed: " + linkStatus());
                return;
            }
            List<int> blocks = null;
            onUi(() => blocks = registers.Values.Select(r => r.block).Concat(specialRegisters.Values.Select(r => r.block)).Distinct().ToList());
            Dictionary<string, object> values, special;
            if (!readPages(blocks, out values, out special))
            {
                showStatus("Read failed: " + linkStatus());
                return;
            }
            onUi(() =>
            {
                store(values, special);
                string focused = panel == null || panel.FindForm() == null || panel.FindForm().ActiveControl == null ? null : panel.FindForm().ActiveControl.Name;
                foreach (string key in registers.Keys.ToList())
                {
                    Reg r = registers[key];
                    if (r.status == RegisterStatus.Blocked && key != focused)
                    {
                        r.status = RegisterStatus.Unblocked;
                        registers[key] = r;
                    }
                }
                foreach (int page in pages())
                    updateControlsPageByPage(page);
            });
            showStatus("Read from device");
        }

        /// <summary>While online: writes pending changes, then reads and repaints the shown page.</summary>
        private void onlineWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!onlineWorker.CancellationPending)
            {
                Dictionary<string, object> values, special;
                int page = currentPage;
                if (writeChanged() && readPages(new List<int> { page }, out values, out special))
                {
                    onUi(() =>
                    {
                        store(values, special);
                        updateControls(page);
                    });
                    showStatus("Online");
                }
                else
                    showStatus("Online: " + linkStatus());
                for (int i = 0; i < pollPeriod / 50 && !onlineWorker.CancellationPending; i++)
                    System.Threading.Thread.Sleep(50);
            }
            showStatus("Offline: polling stopped");
            e.Cancel = true;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ErrorLogger.LogErrorFile(e.Error.ToString());
                showStatus(e.Error.Message);
            }
        }

        /// <summary>Stores values read from the device, keeping pending edits (Changed).</summary>
        private void store(Dictionary<string, object> values, Dictionary<string, object> special)
        {
            foreach (var v in values)
            {
                Reg r = registers[v.Key];
                if (r.status == RegisterStatus.Changed) continue;
                r.value = v.Value;
                registers[v.Key] = r;
            }
            foreach (var v in special)
            {
                SpecialReg r = specialRegisters[v.Key];
                if (r.status == RegisterStatus.Changed) continue;
                r.value = v.Value;
                specialRegisters[v.Key] = r;
            }
        }

        #endregion

        #region Register I/O

        /// <summary>The object a link's requests are serialised on: one request at a time per link.</summary>
        private object link()
        {
            return (object)mb ?? (object)tcp ?? (object)usb ?? bacnetClient;
        }

        private string linkStatus()
        {
            switch (devInterface)
            {
                case DeviceInterface.RTU: return mb.modbusStatus;
                case DeviceInterface.TCP: return tcp.tcpStatus;
                default: return "no reply";
            }
        }

        private bool openLink()
        {
            switch (devInterface)
            {
                case DeviceInterface.RTU: return mb.Open();
                case DeviceInterface.TCP: return tcp.Open();
                default: return true;
            }
        }

        /// <summary>Closes the link; its status keeps the last request's text for the status line.</summary>
        private void closeLink()
        {
            string status = linkStatus();
            if (devInterface == DeviceInterface.RTU) { mb.Close(); mb.modbusStatus = status; }
            else if (devInterface == DeviceInterface.TCP) { tcp.Close(); tcp.tcpStatus = status; }
        }

        private bool readWords(ushort start, ushort count, ref short[] words)
        {
            switch (devInterface)
            {
                case DeviceInterface.RTU: return mb.SendFc3(Address, start, count, ref words);
                case DeviceInterface.TCP: return tcp.SendFc3(Address, start, count, ref words);
                default: return usb.readRegisters(start, count, ref words);
            }
        }

        private bool writeWords(ushort start, short[] words)
        {
            switch (devInterface)
            {
                case DeviceInterface.RTU: return mb.SendFc16(Address, start, (ushort)words.Length, words);
                case DeviceInterface.TCP: return tcp.SendFc16(Address, start, (ushort)words.Length, words);
                default: return usb.writeRegisters(start, (ushort)words.Length, words);
            }
        }

        private static int wordCount(RegisterSize size)
        {
            return size == RegisterSize.u16 || size == RegisterSize.s16 ? 1 : 2;
        }

        /// <summary>Boxes a register's words as the modules unbox them; str holds its four characters packed as u32.</summary>
        private static object fromWords(RegisterSize size, ushort w0, ushort w1)
        {
            switch (size)
            {
                case RegisterSize.u16: return w0;
                case RegisterSize.s16: return (short)w0;
                case RegisterSize.s32: return w0 | w1 << 16;
                default: return (uint)(w0 | w1 << 16);
            }
        }

        /// <summary>The inverse of fromWords; a value may also be a number or the text of a UI edit (str: its characters, each word's bytes low first).</summary>
        private static short[] toWords(RegisterSize size, object value)
        {
            string text = value as string;
            long n;
            if (size == RegisterSize.str && text != null)
            {
                byte[] b = new byte[4];
                Encoding.ASCII.GetBytes(text, 0, Math.Min(4, text.Length), b, 0);
                n = BitConverter.ToUInt32(b, 0);
            }
            else
                n = text != null ? (long)decimal.Parse(text, CultureInfo.InvariantCulture) : Convert.ToInt64(value);
            return wordCount(size) == 1 ? new[] { (short)n } : new[] { (short)n, (short)(n >> 16) };
        }

        /// <summary>
        /// Reads every register and special register of the given blocks. Modbus registers at
        /// neighbouring addresses are read together, at most 125 per request.
        /// </summary>
        private bool readPages(List<int> blocks, out Dictionary<string, object> values, out Dictionary<string, object> special)
        {
            values = new Dictionary<string, object>();
            special = new Dictionary<string, object>();
            List<KeyValuePair<string, Reg>> regs = null;
            List<string> specialKeys = null;
            onUi(() =>
            {
                regs = registers.Where(r => !r.Value.isDummy && blocks.Contains(r.Value.block)).ToList();
                specialKeys = specialRegisters.Where(r => blocks.Contains(r.Value.block)).Select(r => r.Key).ToList();
            });
            lock (link())
            {
                if (devInterface == DeviceInterface.BACNET)
                {
                    foreach (var r in regs)
                    {
                        IList<BacnetValue> list;
                        if (!bacnetClient.ReadPropertyRequest(bacDevice.adr, r.Value.bacnetAddr, r.Value.propertyId, out list) || list.Count == 0)
                            return false;
                        values[r.Key] = list[0].Value;
                    }
                    return true;
                }
                if (!openLink())
                    return false;
                try
                {
                    var words = new Dictionary<int, ushort>();
                    List<int> addresses = regs.SelectMany(r => Enumerable.Range(r.Value.registerNumber, wordCount(r.Value.size))).Distinct().OrderBy(a => a).ToList();
                    for (int i = 0; i < addresses.Count; )
                    {
                        int start = addresses[i], count = 1;
                        while (i + count < addresses.Count && addresses[i + count] == start + count && count < 125) count++;
                        short[] buffer = new short[count];
                        if (!readWords((ushort)start, (ushort)count, ref buffer))
                            return false;
                        for (int k = 0; k < count; k++) words[start + k] = (ushort)buffer[k];
                        i += count;
                    }
                    foreach (var r in regs)
                        values[r.Key] = fromWords(r.Value.size, words[r.Value.registerNumber], wordCount(r.Value.size) == 2 ? words[r.Value.registerNumber + 1] : (ushort)0);
                    if (devInterface == DeviceInterface.TCP)
                    {
                        foreach (string key in specialKeys)
                        {
                            string text = tcp.FC_SFAR_CMD_CONSOLE_GET(Address, key);
                            if (text == null) return false;
                            special[key] = text.Trim();
                        }
                    }
                    return true;
                }
                finally
                {
                    closeLink();
                }
            }
        }

        /// <summary>
        /// Writes every Changed RW register and Changed special register, and marks the written
        /// ones Unblocked unless they were edited again meanwhile.
        /// </summary>
        private bool writeChanged()
        {
            List<KeyValuePair<string, Reg>> regs = null;
            List<KeyValuePair<string, SpecialReg>> specials = null;
            onUi(() =>
            {
                regs = registers.Where(r => !r.Value.isDummy && r.Value.type == RegisterType.RW && r.Value.status == RegisterStatus.Changed && r.Value.value != null).ToList();
                specials = devInterface == DeviceInterface.TCP ? specialRegisters.Where(r => r.Value.status == RegisterStatus.Changed && r.Value.value != null).ToList() : new List<KeyValuePair<string, SpecialReg>>();
            });
            if (regs.Count == 0 && specials.Count == 0)
                return true;
            var written = new List<string>();
            var writtenSpecial = new List<string>();
            bool ok = true;
            lock (link())
            {
                if (devInterface == DeviceInterface.BACNET)
                {
                    foreach (var r in regs)
                    {
                        if (!writeBacnet(r.Value)) { ok = false; break; }
                        written.Add(r.Key);
                    }
                }
                else if (!openLink())
                    ok = false;
                else
                {
                    foreach (var r in regs)
                    {
                        if (!writeWords((ushort)r.Value.registerNumber, toWords(r.Value.size, r.Value.value))) { ok = false; break; }
                        written.Add(r.Key);
                    }
                    foreach (var r in ok ? specials : new List<KeyValuePair<string, SpecialReg>>())
                    {
                        if (tcp.FC_SFAR_CMD_CONSOLE_SET(Address, r.Key, r.Value.value.ToString()) == null) { ok = false; break; }
                        writtenSpecial.Add(r.Key);
                    }
                    closeLink();
                }
            }
            onUi(() =>
            {
                foreach (var r in regs.Where(r => written.Contains(r.Key)))
                {
                    Reg now = registers[r.Key];
                    if (now.status == RegisterStatus.Changed && Equals(now.value, r.Value.value))
                    {
                        now.status = RegisterStatus.Unblocked;
                        registers[r.Key] = now;
                    }
                }
                foreach (var r in specials.Where(r => writtenSpecial.Contains(r.Key)))
                {
                    SpecialReg now = specialRegisters[r.Key];
                    if (now.status == RegisterStatus.Changed && Equals(now.value, r.Value.value))
                    {
                        now.status = RegisterStatus.Unblocked;
                        specialRegisters[r.Key] = now;
                    }
                }
            });
            return ok;
        }

        /// <summary>
        /// Writes one BACnet property with the tag its object takes: REAL for analog objects,
        /// ENUMERATED for binary ones, BOOLEAN and CHARACTER_STRING for such values, else UNSIGNED.
        /// </summary>
        private bool writeBacnet(Reg r)
        {
            BacnetValue v;
            bool flag;
            string name = r.bacnetAddr.type.ToString();
            if (r.value is bool || (r.value is string && bool.TryParse((string)r.value, out flag)))
                v = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_BOOLEAN, Convert.ToBoolean(r.value));
            else if (r.size == RegisterSize.str)
                v = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_CHARACTER_STRING, r.value.ToString());
            else if (name.Contains("ANALOG"))
                v = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_REAL, Convert.ToSingle(r.value, CultureInfo.InvariantCulture));
            else if (name.Contains("BINARY"))
                v = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_ENUMERATED, Convert.ToUInt32(r.value, CultureInfo.InvariantCulture));
            else
                v = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_UNSIGNED_INT, Convert.ToUInt32(r.value, CultureInfo.InvariantCulture));
            return bacnetClient.WritePropertyRequest(bacDevice.adr, r.bacnetAddr, r.propertyId, new[] { v });
        }

        /// <summary>Writes one register now (a command pulse); its status is left as it is.</summary>
        protected bool writeCommandTo2D1B(string regKey)
        {
            Reg r = registers[regKey];
            lock (link())
            {
                if (devInterface == DeviceInterface.BACNET)
                    return writeBacnet(r);
                if (!openLink())
                    return false;
                bool ok = writeWords((ushort)r.registerNumber, toWords(r.size, r.value));
                closeLink();
                return ok;
            }
        }

        /// <summary>
        /// Sends a SpecialCommands word to the command register; a BACnet/IP module takes it over
        /// Modbus TCP at its own address, unit 1, as UpgradeForm sends BOOTLOADER; MS/TP has no Modbus link.
        /// </summary>
        private void sendCommand(MainWindow.SpecialCommands command, string done)
        {
            if (devInterface == DeviceInterface.BACNET)
            {
                if (bacnetClient.Transport.Type == BacnetAddressTypes.MSTP)
                {
                    showStatus("Not sent: BACnet MS/TP modules take no module commands");
                    return;
                }
                TCP ip = new TCP();
                bool sent = ip.Open(bacDevice.adr.ToString().Split(':')[0], int.Parse(Settings.Default.ModbusIpPort)) && ip.SendFc16(1, commandRegister, 1, new[] { (short)command });
                string status = ip.tcpStatus;
                ip.Close();
                showStatus(sent ? done : "Command failed: " + status);
                return;
            }
            bool ok;
            lock (link())
            {
                ok = openLink() && writeWords(commandRegister, new[] { (short)command });
                closeLink();
            }
            showStatus(ok ? done : "Command failed: " + linkStatus());
        }

        public void reloadModule()
        {
            sendCommand(MainWindow.SpecialCommands.RELOAD_SETTINGS, "Settings reloaded");
        }

        public void resetModule()
        {
            sendCommand(MainWindow.SpecialCommands.RESET_DEVICE, "Module reset");
        }

        public void resetToDefaultModule()
        {
            sendCommand(MainWindow.SpecialCommands.DEFAULT_SETTINGS, "Default settings restored");
        }

        #endregion

        #region Settings file

        /// <summary>
        /// Saves the tables to an XML file; the root's Interface attribute tells a Modbus file
        /// (RTU, TCP, USB) from a BACnet one.
        /// </summary>
        internal void saveSettingsToFile(string fileName)
        {
            readControls();
            // A Modbus name (str) edited or loaded as text is saved as the number the device holds.
            Func<Reg, object> saved = r =>
            {
                if (r.size != RegisterSize.str || devInterface == DeviceInterface.BACNET || !(r.value is string))
                    return r.value;
                short[] w = toWords(r.size, r.value);
                return fromWords(r.size, (ushort)w[0], (ushort)w[1]);
            };
            Func<string, IEnumerable<KeyValuePair<string, object>>, XElement> table = (name, entries) =>
                new XElement(name, entries.Where(v => v.Value != null).Select(v =>
                    new XElement("Value", new XAttribute("Key", v.Key), Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            new XDocument(new XElement("ModuleSettings",
                new XAttribute("Module", getName()),
                new XAttribute("Interface", devInterface),
                table("Registers", registers.Select(r => new KeyValuePair<string, object>(r.Key, saved(r.Value)))),
                table("SpecialRegisters", specialRegisters.Select(r => new KeyValuePair<string, object>(r.Key, r.Value.value))),
                table("BacnetSpecialRegisters", bacnetSpecialRegisters.Select(r => new KeyValuePair<string, object>(r.Key, r.Value.value))))).Save(fileName);
        }

        /// <summary>
        /// Loads a settings file into the tables, marks the loaded writable values Changed so the
        /// next write sends them, then lets the module show them page by page.
        /// </summary>
        internal void loadSettingsFromFile(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            bool fromModbus = (string)root.Attribute("Interface") != DeviceInterface.BACNET.ToString();
            foreach (XElement e in root.Element("Registers").Elements())
                loadValue(registers, (string)e.Attribute("Key"), e.Value);
            foreach (XElement e in root.Element("BacnetSpecialRegisters").Elements())
                loadValue(bacnetSpecialRegisters, (string)e.Attribute("Key"), e.Value);
            foreach (XElement e in root.Element("SpecialRegisters").Elements())
            {
                SpecialReg r;
                if (!specialRegisters.TryGetValue((string)e.Attribute("Key"), out r)) continue;
                r.value = e.Value;
                r.status = RegisterStatus.Changed;
                specialRegisters[(string)e.Attribute("Key")] = r;
            }
            foreach (int page in pages())
                updateControlsWithDataFromFile(fromModbus, page);
        }

        /// <summary>A placeholder takes the value as int; a Modbus register as its size; a BACnet one as a number or text.</summary>
        private void loadValue(Dictionary<string, Reg> table, string key, string text)
        {
            Reg r;
            if (!table.TryGetValue(key, out r)) return;
            decimal number;
            bool isNumber = decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if (r.isDummy)
                r.value = isNumber ? (object)(int)number : text;
            else if (devInterface != DeviceInterface.BACNET && (isNumber || r.size == RegisterSize.str))
            {
                short[] w = toWords(r.size, isNumber ? (object)(long)number : text);
                r.value = fromWords(r.size, (ushort)w[0], w.Length > 1 ? (ushort)w[1] : (ushort)0);
                // A name (str) is loaded as the text a name edit stores: the characters in register order.
                if (r.size == RegisterSize.str)
                    r.value = Encoding.ASCII.GetString(BitConverter.GetBytes((uint)r.value));
            }
            else
                r.value = isNumber && r.size != RegisterSize.str ? (object)(float)number : text;
            if (!r.isDummy && r.type == RegisterType.RW)
                r.status = RegisterStatus.Changed;
            table[key] = r;
        }

        #endregion

        #region Shared helpers

        protected void setCombo(ComboBox comboBox, ushort value)
        {
            if (value < comboBox.Items.Count)
                comboBox.SelectedIndex = value;
        }

        /// <summary>Maps a BACnet sensor number (1-based list position) to the Modbus code of that sensor.</summary>
        protected ushort ConvertBacnetUICfgToModbus(ushort cfg)
        {
            if (!UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames.ContainsKey(cfg))
                return cfg;
            return UIConfig.SensorTypes.GetModbusRegisterValueFromComboBoxSelectedIndex(cfg - 1);
        }

        /// <summary>Maps a Modbus sensor code (low 7 bits) to the BACnet number of the same sensor name.</summary>
        protected ushort ConvertModbusUICfgToBacnet(ushort cfg)
        {
            if (!UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames.ContainsKey(cfg & 0x7F))
                return cfg;
            string name = UIConfig.SensorTypes.ModbusSensorsRegisterValuesAndNames[cfg & 0x7F];
            foreach (var sensor in UIConfig.SensorTypes.BacnetSensorsRegisterValuesAndNames)
                if (sensor.Value == name)
                    return (ushort)sensor.Key;
            return cfg;
        }

        /// <summary>The "Change BACnet ID" buttons: the open window changes the shown module's id.</summary>
        protected void changeBacnetID(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == "MainWindow")
                    ((MainWindow)form).ChangeDeviceBacnetId(false);
            }
        }

        #endregion
    }
}
