/*
 * Keeps a tree of configurable devices under five fixed root nodes and shows the controls of the
 * double-clicked device in the right panel. The root order must match ProtocolNodes, because roots
 * are reached by index. A right-click records the node in clickedNode and builds a menu whose
 * handlers add, discover, readdress, upgrade or delete devices. BACnet MS/TP and IP transmissions
 * start on background workers; these create the clients, collect I-Am answers into per-protocol
 * lists and hand the live client to each stored BACnet tag. Save and load handle the first four
 * roots as an XML fragment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Windows.Forms;
using MixConfigurator.Communication;
using MixConfigurator.Widgets;
using System.IO;
using MixConfigurator.Modules;
using System.IO.BACnet;
using System.Diagnostics;
using MixConfigurator.Properties;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Xml;
using System.IO.Ports;

namespace MixConfigurator
{
    public partial class MainWindow : Form
    {
        public static bool isTcpOnlineModeActive = false;

        /// <summary>
        /// Rebuilt from scratch on every right-click, so items never carry over from one node's
        /// menu to the next.
        /// </summary>
        ContextMenu moduleMenu;
        /// <summary>
        /// Node under the pointer at the last right-click, or null when the click hit empty space.
        /// Every context-menu handler acts on this node, not on SelectedNode, which the MouseUp
        /// handler puts back to its earlier value after showing the menu.
        /// </summary>
        TreeNode clickedNode;

        /// <summary>
        /// Module whose controls a double-click last placed in the right panel;
        /// ChangeDeviceBacnetId(false) acts on it instead of on clickedNode.
        /// </summary>
        Modules.Module activeModule;

        /// <summary>
        /// Created in the constructor. Its recognised-type and removal events add and remove the
        /// children of the USB root, and WndProc feeds it every window message.
        /// </summary>
        USB usbModule = null;
        /// <summary>
        /// Serial Modbus channel given to every RS485 tag and to serial discovery; mbSetPortParams
        /// reapplies its port settings whenever a connection dialog returns OK.
        /// </summary>
        Modbus mb = null;
        /// <summary>
        /// Each Modbus TCP tag added by hand, loaded or found by a scan is appended here.
        /// Double-click looks up the entry whose module equals the opened one to restore the shared
        /// tcp endpoint, and the IP and port handlers change that entry along with the module.
        /// </summary>
        public static List<TcpModuleTag> listOfTcpModules = new List<TcpModuleTag>();

        /// <summary>
        /// Each flag is set only at the very end of a successful worker run and cleared by the
        /// matching Stop method. PerformBacnetDiscover reads these flags, not the client fields, to
        /// decide whether discovery may run.
        /// </summary>
        internal static bool bacnetMstpTransmissionStarted = false;
        internal static bool bacnetIpTransmissionStarted = false;
        /// <summary>
        /// True only while upgradeModule_Click has the upgrade dialog open; the finally block
        /// clears it even when building the dialog throws.
        /// </summary>
        internal static bool upgradeInProgress = false;

        /// <summary>
        /// Each value is the index of one root node added in InitializeComponent, in the same
        /// order. Enum.GetName of a value is the element name that save writes and load matches, so
        /// reordering or renaming a member breaks both the index lookups and existing configuration
        /// files.
        /// </summary>
        enum ProtocolNodes
        {
            ModbusRS485,
            ModbusTCP,
            BACnetMSTP,
            BACnetIP,
            USB
        };

        /// <summary>
        /// Discovery kinds; the chosen one is stored as an int in searchOption. ModbusTCPGateway
        /// scans unit addresses behind one TCP endpoint taken from Settings, while ModbusTCP scans
        /// a range of IP addresses and ports.
        /// </summary>
        internal enum SearchOptions
        {
            ModbusRS485,
            ModbusTCP,
            ModbusTCPGateway,
            BACnetMSTP,
            BACnetIP
        };

        public enum SpecialCommands
        {
            RESET_DEVICE            = 511,
            RELOAD_SETTINGS         = 767,
            DEFAULT_SETTINGS        = 1023,
            BOOTLOADER              = 1279
        }

        /// <summary>
        /// Last discovery kind, as an int cast from SearchOptions. It is set before each discovery
        /// form opens, and QueryBacnetDevicesThatRespondedWithIAmAndAddToTheDeviceTreeView reads it
        /// to choose both the device list and the tag class.
        /// </summary>
        internal static int searchOption = 0;

        /// <summary>
        /// One TCP endpoint object for the whole window. Its IpAddress and Port are overwritten
        /// right before each TcpModuleTag is built, before a gateway discovery, and on double-click
        /// from the listOfTcpModules entry, so at any moment it holds the values of the latest of
        /// those steps.
        /// </summary>
        TCP tcp = null;
        /// <summary>
        /// Caption read once after InitializeComponent. Device captions are built as the device
        /// text, then " - ", then this value, and it is put back whenever the right panel is
        /// emptied for a removed device.
        /// </summary>
        string windowTitle;
        public TaskbarNotifier taskbarNotifier1 = new TaskbarNotifier();

        /// <summary>
        /// Every BACnet tag created by load or by the add dialog. After a transmission starts, the
        /// worker methods walk this list so that tags built before the start get the live client.
        /// </summary>
        List<ModuleTag> listOfBacnetModules = new List<ModuleTag>();
        /// <summary>
        /// Registered clients keyed by the client itself. Dictionary.Add throws on an existing key,
        /// and AddMSTPItems and AddIPItems catch that to refuse registering the same client twice.
        /// </summary>
        Dictionary<BacnetClient, BacnetDeviceLine> m_devices = new Dictionary<BacnetClient, BacnetDeviceLine>();
        /// <summary>
        /// Devices that answered I-Am on MS/TP. The I-Am handler adds to it under a lock, Stop
        /// clears it, and a finished discovery replaces the whole list with the form's result;
        /// ChangeDeviceBacnetId scans it for ID clashes.
        /// </summary>
        List<BacNode> devicesListMSTP = new List<BacNode>();
        List<BacNode> devicesListIP = new List<BacNode>();
        /// <summary>
        /// Null until the MS/TP worker creates it and again after Stop. StartBacnetMstpTransmission
        /// treats a non-null client whose Transport is null as not started.
        /// </summary>
        BacnetClient MSTPBacnetClient;
        BacnetClient IPBacnetClient;

        /// <summary>
        /// Node currently drawn bold on a green background; the next double-click resets it before
        /// highlighting the new one.
        /// </summary>
        TreeNode activeTreeNode = null;

        /// <summary>
        /// Builds the controls, then the shared Modbus and TCP channels, applies the saved serial
        /// settings, and wires the USB watcher before asking it to look for an already attached
        /// device.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            windowTitle = Text;

            // eldaLio Software Checker service
            softwareChecker checker = new softwareChecker();
            // End of eldaLio Software Checker service

            // Init mb and tcp
            mb = new Communication.Modbus();
            tcp = new Communication.TCP();

            // The menu is built on button release, and the node it targets is taken from the
            // release point.
            deviceTreeView.MouseUp += new MouseEventHandler(treeView1_MouseUp);
            deviceTreeView.NodeMouseDoubleClick += treeView1_NodeMouseDoubleClick;
            deviceTreeView.TreeViewNodeSorter = new NodeSorter();

            // Setting app Modbus Parameters
            mbSetPortParams();

            usbModule = new USB();

            // The handlers are attached before CheckDevicePresent, so any event that call raises
            // finds them in place.
            usbModule.OnSpecifiedDeviceArrived += new EventHandler(usbModule_OnSpecifiedDeviceArrived);
            usbModule.OnSpecifiedDeviceRemoved += new EventHandler(usbModule_OnSpecifiedDeviceRemoved);
            usbModule.OnModuleRecognizedType += new EventHandler(usbModule_OnModuleRecognizedType);
            usbModule.CheckDevicePresent();

            StartPosition = FormStartPosition.CenterScreen;

            // On closing, every live CollectibleBackgroundWorker is asked to cancel.
            FormClosing += MainWindow_FormClosing;
        }

        /// <summary>
        /// Same shape as the reset and reload handlers below. The menu offers these items only on
        /// tagged nodes, so the cast to ModuleTag holds, and a tag whose getModule gives null makes
        /// the click do nothing.
        /// </summary>
        private void resetToDefaultModule_Click(object sender, EventArgs e)
        {
            Module module = (clickedNode.Tag as ModuleTag).getModule();

            if (module != null)
            {
                module.resetToDefaultModule();
            }
        }

        private void reloadModule_Click(object sender, EventArgs e)
        {
            Module module = (clickedNode.Tag as ModuleTag).getModule();

            if (module != null)
            {
                module.reloadModule();
            }
        }

        private void resetModule_Click(object sender, EventArgs e)
        {
            Module module = (clickedNode.Tag as ModuleTag).getModule();

            if (module != null)
            {
                module.resetModule();
            }
        }

        /// <summary>
        /// Opens the upgrade dialog only when the form reports that it can start. A failure while
        /// building or running the dialog goes to the error log and the console instead of reaching
        /// the user.
        /// </summary>
        private void upgradeModule_Click(object sender, EventArgs e)
        {
            Modules.Module module = (clickedNode.Tag as ModuleTag).getModule();

            if (module != null)
            {
                try
                {
                    upgradeInProgress = true;
                    UpgradeForm upgradeForm = new UpgradeForm(module);
                    if(upgradeForm.canStart)
                        upgradeForm.ShowDialog();
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogErrorFile(ex.ToString());
                    Console.Out.WriteLine(ex.ToString());
                }
                finally
                {
                    upgradeInProgress = false;
                }
            }
        }

        /// <summary>
        /// Removes the right-clicked node and releases its module. Untagged placeholder nodes go
        /// first, without a cast. USB devices are refused, because only the device-removed event
        /// takes them out. A removed TCP module also leaves listOfTcpModules.
        /// </summary>
        private void deleteModule_Click(object sender, EventArgs e)
        {
            // Remove unidentified module
            if (clickedNode.Text.Contains("Unidentified"))
            {
                clickedNode.Remove();
                return;
            }

            Module module = (clickedNode.Tag as ModuleTag).getModule();

            // We cannot remove USB module!
            if (module != null && module.getInterface() == DeviceInterface.USB)
                return;

            clickedNode.Remove();

            if (module != null)
            {
                // Looked up before the interface test; List.Remove with a null or absent entry
                // returns false and changes nothing.
                TcpModuleTag itemToRemove = (from o in listOfTcpModules where o.getModule().Equals(module) select o).FirstOrDefault();

                if (module.devInterface == DeviceInterface.TCP)
                {
                    listOfTcpModules.Remove(itemToRemove);
                }

                // The panel is emptied and the caption reset only when the panel shows this
                // module, so deleting a device that is not on display leaves the open one in
                // place.
                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    splitContainer1.Panel2.Controls.Clear();
                    this.Text = windowTitle;
                }
                // Stops the module's worker so that it does not keep running after its node is
                // gone.
                module.forceStopWorker();
            }
        }

        /// <summary>
        /// Asks for a new IP and writes it both to the module's own tcp settings and to its
        /// listOfTcpModules entry, which double-click later copies into the shared tcp object. A
        /// null from the input box leaves everything unchanged. The direct cast needs a
        /// TcpModuleTag, and the menu ensures one by offering this item only under the Modbus TCP
        /// root.
        /// </summary>
        private void changeIpProperties_Click(object sender, EventArgs e)
        {
            TcpModuleTag tag = (TcpModuleTag) clickedNode.Tag;

            Module module = tag.getModule();
            if (module.getInterface() != DeviceInterface.TCP)
                return;

            if (module != null)
            {
                IPAddress address = MixConfigurator.Widgets.Components.InputBox.GetIP("New IP", String.Format("{0}", module.tcp.IpAddress));

                if (address == null) return;

                module.tcp.IpAddress = address.ToString();
                (from o in listOfTcpModules where o.getModule().Equals(module) select o).FirstOrDefault().IpAddress = address.ToString();
                clickedNode.Text = (clickedNode.Tag as TcpModuleTag).ToString();

                // The caption is refreshed only when the panel currently shows this module.
                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    Text = module.GetDeviceNameWithInterfaceAndAddress() + " - " + windowTitle;
                }
            }
        }

        /// <summary>
        /// Same flow as changeIpProperties_Click, applied to the port. InputBox.GetInt returning
        /// null cancels; otherwise the module settings and the list entry both get the new value.
        /// </summary>
        private void changePortProperties_Click(object sender, EventArgs e)
        {
            TcpModuleTag tag = (TcpModuleTag) clickedNode.Tag;

            Module module = tag.getModule();
            if (module.getInterface() != DeviceInterface.TCP)
                return;

            if (module != null)
            {
                int? portNumber = MixConfigurator.Widgets.Components.InputBox.GetInt("New Port", String.Format("{0}", module.tcp.Port));

                if (portNumber == null) return;

                module.tcp.Port = portNumber.Value;
                (from o in listOfTcpModules where o.getModule().Equals(module) select o).FirstOrDefault().Port = portNumber.Value;
                clickedNode.Text = (clickedNode.Tag as TcpModuleTag).ToString();

                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    Text = module.GetDeviceNameWithInterfaceAndAddress() + " - " + windowTitle;
                }
            }
        }

        /// <summary>
        /// Opens a device. Root nodes, which have no Tag, and nodes whose text holds "Unknown" are
        /// ignored. Otherwise the panel is emptied, the module's controls are added, the caption
        /// and activeModule follow, and then the node is highlighted.
        /// </summary>
        void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag == null || e.Node.Text.Contains("Unknown"))
                return;

            // Cleared before the module is looked up, so the panel stays empty even when getModule
            // returns null.
            splitContainer1.Panel2.Controls.Clear();

            // This handler already runs on the UI thread, so Invoke runs the delegate
            // synchronously, before the highlight code below.
            Invoke(new Action(() =>
            {
                Module module = (e.Node.Tag as ModuleTag).getModule();
                if (module != null)
                {
                    // A TCP module reopens with the shared tcp endpoint set from its
                    // listOfTcpModules entry; with no entry, the endpoint stays as it was last
                    // set.
                    if (module.devInterface == DeviceInterface.TCP)
                    {
                        TcpModuleTag itemToRemove = (from o in listOfTcpModules where o.getModule().Equals(module) select o).FirstOrDefault();
                        if (itemToRemove != null)
                        {
                            tcp.IpAddress = itemToRemove.IpAddress;
                            tcp.Port = itemToRemove.Port;
                        }
                    }

                    splitContainer1.Panel2.Controls.Add(module.getControls());
                    this.Text = module.GetDeviceNameWithInterfaceAndAddress() + " - " + windowTitle;

                    activeModule = module;
                }
            }));

            // Change font of the active treeNode to bold
            if (activeTreeNode != null)
            {
                // The previous node returns to the tree's regular font and a transparent
                // background.
                activeTreeNode.NodeFont = new System.Drawing.Font((sender as TreeView).Font, System.Drawing.FontStyle.Regular);
                activeTreeNode.BackColor = System.Drawing.Color.Transparent;
            }
            e.Node.BackColor = Color.LightGreen;
            e.Node.NodeFont = new System.Drawing.Font((sender as TreeView).Font, System.Drawing.FontStyle.Bold);
            // Reassigning the same text makes the tree re-measure the label for the bold font;
            // without it, the bold text can be cut off.
            e.Node.Text = e.Node.Text;
            activeTreeNode = e.Node;
        }

        /// <summary>
        /// Starts a gateway scan on one TCP endpoint. For an untagged placeholder the endpoint is
        /// parsed from the node's text; for a TCP tag it comes from the tag. Either way it is
        /// written into Settings, which PerformModbusDiscover reads back.
        /// </summary>
        private void identifyAndDiscover_Click(object sender, EventArgs e)
        {
            TreeNode node = clickedNode;

            // If tag does not exist, it means identifying unidentified modbusTCP modules (only with their IP address and port)
            if (node.Tag == null)
            {
                string[] arr = node.Text.Split(new char[] { ':', ' ' });
                
                string ipAddress = arr[0];
                Settings.Default.ModbusIpAddress = ipAddress;

                string port = arr[1];
                Settings.Default.ModbusIpPort = port;

                PerformModbusDiscover(SearchOptions.ModbusTCPGateway);
            }
            else
            {
                if (node.Tag is TcpModuleTag)
                {
                    Settings.Default.ModbusIpAddress = (node.Tag as TcpModuleTag).IpAddress;
                    Settings.Default.ModbusIpPort = (node.Tag as TcpModuleTag).Port.ToString();

                    PerformModbusDiscover(SearchOptions.ModbusTCPGateway);
                }
                else
                {
                    MessageBox.Show("Failed to identificate device by IP Address and TCP Port. Please ensure that IP Address and TCP Port are valid.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Menu entry point; passing true makes the change act on clickedNode.
        /// </summary>
        private void changeBacnetID_Click(object sender, EventArgs e)
        {
            ChangeDeviceBacnetId(true);
        }

        /// <summary>
        /// Writes a new one-byte Modbus address into both the tag and the module and relabels the
        /// node. USB devices keep their address, and a null from the input box cancels.
        /// </summary>
        private void changeAddress_Click(object sender, EventArgs e)
        {
            ModuleTag modTag = (ModuleTag) clickedNode.Tag;
            Module module = modTag.getModule();

            if (module.getInterface() == DeviceInterface.USB)
                return;

            if (module != null)
            {
                Byte? address = MixConfigurator.Widgets.Components.InputBox.getByte("New Address", String.Format("{0}", module.Address));

                if (address == null) return;

                modTag.Address = address.Value;
                module.Address = address.Value;
                clickedNode.Text = modTag.ToString();

                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    this.Text = module.GetDeviceNameWithInterfaceAndAddress() + " - " + windowTitle;
                }
            }
        }

        /// <summary>
        /// Shared with the toolbar button. After OK, the Modbus serial settings are reapplied to
        /// mb; the BACnet and gateway settings are read again by the action that uses them next.
        /// </summary>
        private void configureConnection_Click(object sender, EventArgs e)
        {
            ConfigureConnection cf = new ConfigureConnection();
            if (cf.ShowDialog() == DialogResult.OK)
            {
                mbSetPortParams();
            }
        }

        private void discoverDevicesMSTP_Click(object sender, EventArgs e)
        {
            PerformBacnetDiscover(SearchOptions.BACnetMSTP);
        }

        private void discoverDevicesIP_Click(object sender, EventArgs e)
        {
            PerformBacnetDiscover(SearchOptions.BACnetIP);
        }

        /// <summary>
        /// Builds a fresh context menu on each right-button release. Tagged device nodes get items
        /// chosen from their parent's text and their own text. Untagged nodes are the protocol
        /// roots or unidentified TCP placeholders, and they get add, discover or transmission
        /// items. The clicked node is SelectedNode only while the menu is shown.
        /// </summary>
        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                moduleMenu = new ContextMenu();

                MenuItem removeDeviceMenuItem = new MenuItem("Delete");
                removeDeviceMenuItem.Click += new EventHandler(deleteModule_Click);

                MenuItem changeIp = new MenuItem("Change IP");
                changeIp.Click += new EventHandler(changeIpProperties_Click);

                MenuItem changePort = new MenuItem("Change Port");
                changePort.Click += new EventHandler(changePortProperties_Click);

                MenuItem upgradeDeviceMenuItem = new MenuItem("Upgrade");
                upgradeDeviceMenuItem.Click += new EventHandler(upgradeModule_Click);

                MenuItem resetModule = new MenuItem("Reset Module");
                resetModule.Click += new EventHandler(resetModule_Click);

                MenuItem reloadModule = new MenuItem("Reload Settings");
                reloadModule.Click += new EventHandler(reloadModule_Click);

                MenuItem resetToDefaultModule = new MenuItem("Default Settings");
                resetToDefaultModule.Click += new EventHandler(resetToDefaultModule_Click);

                MenuItem changeAddress = new MenuItem("Change Address");
                changeAddress.Click += new EventHandler(changeAddress_Click);

                MenuItem configureConnection = new MenuItem("Configure Connection");
                configureConnection.Click += new EventHandler(configureConnection_Click);


                // Both add items share one handler, which reads the item's text to tell RS485 from
                // TCP. The discover, BACnet add and stop items work the same way, so their texts
                // must keep the words those handlers test for.
                MenuItem addModbusRS = new MenuItem("Add Modbus RS485 Module");
                addModbusRS.Click += new EventHandler(addModbusModuleButton_Click);

                MenuItem addModbusTCP = new MenuItem("Add Modbus TCP Module");
                addModbusTCP.Click += new EventHandler(addModbusModuleButton_Click);

                MenuItem discoverModbusRS = new MenuItem("Discover Modbus RS485 Modules");
                discoverModbusRS.Click += new EventHandler(discoverModbusModules_Click);

                MenuItem discoverModbusTCP = new MenuItem("Discover Modbus TCP Modules");
                discoverModbusTCP.Click += new EventHandler(discoverModbusModules_Click);


                MenuItem startBacnetMstp = new MenuItem("Start BACnet MSTP Transmission");
                startBacnetMstp.Click += new EventHandler(startBacnetMstpTransmission_Click);

                MenuItem startBacnetIp = new MenuItem("Start BACnet IP Transmission");
                startBacnetIp.Click += new EventHandler(startBacnetIpTransmission_Click);

                MenuItem addBacnetMstp = new MenuItem("Add BACnet MSTP Module");
                addBacnetMstp.Click += new EventHandler(addBacnetModuleButton_Click);

                MenuItem addBacnetIp = new MenuItem("Add BACnet IP Module");
                addBacnetIp.Click += new EventHandler(addBacnetModuleButton_Click);

                MenuItem discoverBacnetMstp = new MenuItem("Discover BACnet MSTP Devices");
                discoverBacnetMstp.Click += new EventHandler(discoverDevicesMSTP_Click);

                MenuItem discoverBacnetIp = new MenuItem("Discover BACnet IP Devices");
                discoverBacnetIp.Click += new EventHandler(discoverDevicesIP_Click);

                MenuItem stopMstpTransmission = new MenuItem("Stop BACnet MSTP Transmission");
                stopMstpTransmission.Click += new EventHandler(stopTransmission_Click);

                MenuItem stopIpTransmission = new MenuItem("Stop BACnet IP Transmission");
                stopIpTransmission.Click += new EventHandler(stopTransmission_Click);

                MenuItem changeBacnetId = new MenuItem("Change BACnet ID");
                changeBacnetId.Click += new EventHandler(changeBacnetID_Click);

                MenuItem identifyTcpBridge = new MenuItem("Identify Device And Discover Gateway Devices");
                identifyTcpBridge.Click += new EventHandler(identifyAndDiscover_Click);

                MenuItem discoverTcpBridge = new MenuItem("Discover Gateway Devices");
                discoverTcpBridge.Click += new EventHandler(identifyAndDiscover_Click);

                // clickedNode is overwritten even when the release hits no node; in that case no
                // menu opens.
                TreeNode currNode = deviceTreeView.GetNodeAt(e.Location);
                clickedNode = currNode;
                if (currNode != null)
                {
                    TreeNode selNode = deviceTreeView.SelectedNode;
                    deviceTreeView.SelectedNode = currNode;

                    if (currNode.Tag != null)
                    {
                        // Add ability to discover devices in MODBUS TCP IP Gateway
                        if (currNode.Tag is TcpModuleTag && (currNode.Tag as TcpModuleTag).module.getName() == "eldaLio Modbus Tunnel IP")
                        {
                            // A TCP device that reports one particular model name gets only
                            // gateway discovery and delete, and none of the module commands below.
                            moduleMenu.MenuItems.Add(discoverTcpBridge);
                            moduleMenu.MenuItems.Add(removeDeviceMenuItem);
                        }
                        else
                        {
                            // Parent is read without a null check, so a tagged node must never be
                            // a root. Every device except USB can be deleted; a USB device gets
                            // upgrade instead.
                            if (!currNode.Parent.Text.StartsWith("USB"))
                            {
                                moduleMenu.MenuItems.Add(removeDeviceMenuItem);
                            }
                            else
                            {
                                moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                            }

                            // StartsWith("Modbus") also matches the "Modbus TCP" root, so a TCP
                            // device first gets change address and upgrade here, and then the
                            // TCP-only items below.
                            if (currNode.Parent.Text.StartsWith("Modbus"))
                            {
                                moduleMenu.MenuItems.Add(changeAddress);
                                moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                            }

                            // Nodes whose label contains "Bootloader" get no BACnet ID change here
                            // and none of the three module commands further down, which leaves
                            // delete and upgrade.
                            if (currNode.Parent.Text.StartsWith("BACnet") && !currNode.Text.Contains("Bootloader"))
                            {
                                moduleMenu.MenuItems.Add(changeBacnetId);
                            }

                            if (currNode.Parent.Text.StartsWith("BACnet"))
                            {
                                moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                            }

                            if (currNode.Parent.Text.StartsWith("Modbus TCP"))
                            {
                                moduleMenu.MenuItems.Add(discoverTcpBridge);
                                moduleMenu.MenuItems.Add(changeIp);
                                moduleMenu.MenuItems.Add(changePort);
                                moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                            }

                            // Children loaded under an unidentified TCP placeholder have that
                            // placeholder as parent, so they get upgrade through its text.
                            if (currNode.Parent.Text.Contains("Unidentified"))
                            {
                                moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                            }

                            // Children of an identified TCP device get upgrade when that parent's
                            // module is on the TCP interface.
                            if (currNode.Parent.Tag is TcpModuleTag)
                            {
                                if ((currNode.Parent.Tag as TcpModuleTag).module != null)
                                {
                                    if ((currNode.Parent.Tag as TcpModuleTag).module.devInterface == DeviceInterface.TCP)
                                    {
                                        moduleMenu.MenuItems.Add(upgradeDeviceMenuItem);
                                    }
                                }
                            }

                            // Do not add commands in Bootloader mode
                            if (!currNode.Text.Contains("Bootloader"))
                            {
                                moduleMenu.MenuItems.Add(resetModule);
                                moduleMenu.MenuItems.Add(reloadModule);
                                moduleMenu.MenuItems.Add(resetToDefaultModule);
                            }

                            // Remove upgrade on AAC20 and FCU
                            if(currNode.Text.Contains("AAC20") ||
                                currNode.Text.Contains("FCU"))
                            {
                                // A label that contains either of these two model names loses the
                                // upgrade item, however many branches above added it.
                                if(moduleMenu.MenuItems.Contains(upgradeDeviceMenuItem))
                                    moduleMenu.MenuItems.Remove(upgradeDeviceMenuItem);
                            }

                            // Remove all menu items if device is unknown.
                            if(currNode.Text.Contains("Unknown"))
                            {
                                // A label containing "Unknown" overrides everything above, leaving
                                // only delete.
                                moduleMenu.MenuItems.Clear();
                                moduleMenu.MenuItems.Add(removeDeviceMenuItem);
                            }
                        }

                        moduleMenu.Show(deviceTreeView, e.Location);
                    }
                    else if (currNode == deviceTreeView.Nodes[(Int32)ProtocolNodes.USB])
                    {

                    }
                    else
                    {
                        // Untagged nodes: the USB root gets no menu at all. Each other root gets
                        // its discover, add or transmission items, an unidentified placeholder
                        // gets identify and delete, and all of them end with Configure Connection.
                        if (currNode == deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485])
                        {
                            moduleMenu.MenuItems.Add(discoverModbusRS);
                            moduleMenu.MenuItems.Add(addModbusRS);
                        }
                        else if (currNode == deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP])
                        {
                            moduleMenu.MenuItems.Add(discoverModbusTCP);
                            moduleMenu.MenuItems.Add(addModbusTCP);
                        }
                        else if (currNode == deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP])
                        {
                            moduleMenu.MenuItems.Add(startBacnetMstp);
                            moduleMenu.MenuItems.Add(discoverBacnetMstp);
                            moduleMenu.MenuItems.Add(addBacnetMstp);
                            moduleMenu.MenuItems.Add(stopMstpTransmission);
                        }
                        else if (currNode == deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP])
                        {
                            moduleMenu.MenuItems.Add(startBacnetIp);
                            moduleMenu.MenuItems.Add(discoverBacnetIp);
                            moduleMenu.MenuItems.Add(addBacnetIp);
                            moduleMenu.MenuItems.Add(stopIpTransmission);
                        }
                        else if(currNode.Text.Contains("Unidentified"))
                        {
                            moduleMenu.MenuItems.Add(identifyTcpBridge);
                            moduleMenu.MenuItems.Add(removeDeviceMenuItem);
                        }
                        moduleMenu.MenuItems.Add(configureConnection);
                        moduleMenu.Show(deviceTreeView, e.Location);
                    }

                    // Gives the selection back to the node that had it before the right-click.
                    deviceTreeView.SelectedNode = selNode;
                    selNode = null;
                }
            }
        }

        /// <summary>
        /// Toolbar add. The protocol dialog's Selected string chooses the Modbus add dialog for RTU
        /// or TCP, or a BACnet add dialog built with 0 for MS/TP and 1 for IP.
        /// </summary>
        private void addModuleButton_Click(object sender, EventArgs e)
        {
            ChooseDiscoverProtocol cdp = new ChooseDiscoverProtocol();
            if (cdp.ShowDialog() == DialogResult.OK)
            {
                switch (cdp.Selected)
                {
                    case "ModbusRTU":
                    case "ModbusTCP":
                        ProtocolNodes x = cdp.Selected.Equals("ModbusRTU") ? ProtocolNodes.ModbusRS485 : ProtocolNodes.ModbusTCP;
                        AddModbusModule(x);
                        break;
                    case "BACnetMSTP":
                    case "BACnetIP":
                        MixConfigurator.Widgets.AddBacnetModule abm = cdp.Selected.Equals("BACnetMSTP") ?
                            new MixConfigurator.Widgets.AddBacnetModule(0) :
                           new MixConfigurator.Widgets.AddBacnetModule(1);
                        if (abm.ShowDialog() == DialogResult.OK)
                        {
                            AddBacnetDeviceToList(abm);
                        }
                        deviceTreeView.ExpandAll();
                        break;
                }
            }
        }

        void addModbusModuleButton_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            ProtocolNodes x = (item.Text.Contains("TCP")) ? ProtocolNodes.ModbusTCP : ProtocolNodes.ModbusRS485;
            AddModbusModule(x);
        }

        /// <summary>
        /// Menu discovery. "485" in the item text selects an address scan on the serial bus; any
        /// other text selects an IP and port range scan. searchOption is set before either one
        /// starts.
        /// </summary>
        void discoverModbusModules_Click(object sender, EventArgs e)
        {
            SearchOptions option = (sender as MenuItem).Text.Contains("485") ? SearchOptions.ModbusRS485 : SearchOptions.ModbusTCP;
            searchOption = (Int32)option;
            if (option == SearchOptions.ModbusRS485 || option == SearchOptions.ModbusTCPGateway)
            {
                PerformModbusDiscover(option);
            }
            else if (option == SearchOptions.ModbusTCP)
            {
                PerformModbusTcpIpScan();
            }
        }

        void addBacnetModuleButton_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            MixConfigurator.Widgets.AddBacnetModule abm = (item.Text.Contains("MSTP")) ?
                new MixConfigurator.Widgets.AddBacnetModule(0) :
                new MixConfigurator.Widgets.AddBacnetModule(1);
            if (abm.ShowDialog() == DialogResult.OK)
            {
                AddBacnetDeviceToList(abm);
            }
            deviceTreeView.ExpandAll();
        }

        void startBacnetMstpTransmission_Click(object sender, EventArgs e)
        {
            StartBacnetMstpTransmission();
        }

        void startBacnetIpTransmission_Click(object sender, EventArgs e)
        {
            StartBacnetIpTransmission();
        }

        /// <summary>
        /// Stops the transmission named in the item text. A true result gets a confirmation. False
        /// means either nothing was started, which the Stop method reports itself, or a client
        /// without a transport, which shows nothing.
        /// </summary>
        void stopTransmission_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            bool isMSTP = item.Text.Contains("MSTP") ? true : false;
            try
            {
                if (isMSTP)
                {
                    bool result = StopBacnetMstpTransmission();
                    if (result)
                        MessageBox.Show("BACnet MSTP transmission stopped successfully.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    bool result = StopBacnetIpTransmission();
                    if (result)
                        MessageBox.Show("BACnet IP transmission stopped successfully.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void configurePortButton_Click(object sender, EventArgs e)
        {
            ConfigureConnection cf = new ConfigureConnection();
            if (cf.ShowDialog() == DialogResult.OK)
            {
                mbSetPortParams();
            }
        }

        /// <summary>
        /// Toolbar discovery asks for confirmation first. PerformModbusDiscover asks again for
        /// RS485, and PerformBacnetDiscover asks again when the transmission is already running.
        /// </summary>
        private void findModulesButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Performing discover devices action will result in erasing current list of the modules in the chosen protocol and replacing it with the new one.\nAre you sure to continue?", "Discover devices", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                ChooseDiscoverProtocol cdp = new ChooseDiscoverProtocol();
                if (cdp.ShowDialog() == DialogResult.OK)
                {
                    switch (cdp.Selected)
                    {
                        case "ModbusRTU":
                            PerformModbusDiscover(SearchOptions.ModbusRS485);
                            break;
                        case "ModbusTCP":
                            PerformModbusTcpIpScan();
                            break;
                        case "BACnetMSTP":
                            PerformBacnetDiscover(SearchOptions.BACnetMSTP);
                            break;
                        case "BACnetIP":
                            PerformBacnetDiscover(SearchOptions.BACnetIP);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The button stays disabled until firmwareUpdater calls downloadFirmwareComplete, so a
        /// second check cannot start in the meantime.
        /// </summary>
        void downloadFirmwareButton_Click(object sender, System.EventArgs e)
        {
            downloadFirmwareButton.Enabled = false;
            firmwareUpdater fd = new firmwareUpdater(downloadFirmwareComplete);
            fd.check();
        }

        private void downloadFirmwareComplete(object sender, RunWorkerCompletedEventArgs r)
        {
            downloadFirmwareButton.Enabled = true;
        }

        void toolStripButton1_Click(object sender, EventArgs e)
        {
            Contact c = new Contact();
            c.ShowDialog();
        }

        void newConfigurationButton_Click(object sender, System.EventArgs e)
        {
            // Clear modules.
            clearModules(true);
        }

        /// <summary>
        /// Writes the first four roots as an XML fragment inside a Configuration element, one
        /// element per device named after its ProtocolNodes member. USB devices are not saved.
        /// Identified devices get protocol-specific attributes, and untagged Modbus TCP
        /// placeholders get Type "Unidentified" with nested Child elements; any other untagged node
        /// is skipped.
        /// </summary>
        void saveConfigurationButton_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog s_F = new SaveFileDialog();
            s_F.Filter = "Configuration files (*.cfg) | *.cfg";
            if (s_F.ShowDialog() == DialogResult.OK)
            {
                using (Stream s = File.Open(s_F.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    try
                    {
                        // At fragment level no XML declaration is written, which matches the
                        // fragment-level reader in load. With CloseOutput false, the using block,
                        // not the writer, closes the file.
                        XmlWriterSettings ws = new XmlWriterSettings()
                        {
                            ConformanceLevel = ConformanceLevel.Fragment,
                            NewLineOnAttributes = true,
                            Indent = true,
                            CloseOutput = false
                        };

                        XmlWriter writer = XmlWriter.Create(s, ws);

                        writer.WriteStartElement("Configuration");

                        // The loop stops before the USB root at index 4.
                        Int32 protocolTrees = 4;
                        for (Int32 i = 0; i < protocolTrees; ++i)
                        {
                            // GetNodeCount(false) counts only direct children; gateway children
                            // are written by the inner loops of their parent.
                            Int32 devicesCount = deviceTreeView.Nodes[i].GetNodeCount(false);
                            ProtocolNodes pn = (ProtocolNodes)i;
                            for (Int32 j = 0; j < devicesCount; ++j)
                            {
                                if (deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag != null)
                                {
                                    // Goes here if device is identified (tag is not null)
                                    Modules.Module module = (deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag).getModule();

                                    if (module != null)
                                    {
                                        writer.WriteStartElement(Enum.GetName(typeof(ProtocolNodes), i));

                                        switch (pn)
                                        {
                                            case ProtocolNodes.ModbusRS485:
                                                writer.WriteAttributeString("Type", ((deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag).Type).ToString());
                                                writer.WriteAttributeString("ModbusAddress", (deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag).Address.ToString());
                                                break;

                                            case ProtocolNodes.ModbusTCP:
                                                writer.WriteAttributeString("Type", ((deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag).Type).ToString());
                                                writer.WriteAttributeString("ModbusAddress", (deviceTreeView.Nodes[i].Nodes[j].Tag as ModuleTag).Address.ToString());
                                                writer.WriteAttributeString("IP", (deviceTreeView.Nodes[i].Nodes[j].Tag as TcpModuleTag).IpAddress);
                                                writer.WriteAttributeString("Port", (deviceTreeView.Nodes[i].Nodes[j].Tag as TcpModuleTag).Port.ToString());
                                                // Gateway children of an identified TCP device
                                                // become attributes Child_0, Child_1 and so on, each
                                                // holding "type@address", so type 12 at address 62
                                                // gives Child_0 = "12@62". Load counts them as
                                                // AttributeCount minus the four fixed attributes, so
                                                // no other attribute may be added to this element.
                                                Int32 m = 0;
                                                foreach (TreeNode n in deviceTreeView.Nodes[i].Nodes[j].Nodes)
                                                {
                                                    if (n.Tag as ModuleTag != null)
                                                    {
                                                        writer.WriteAttributeString(String.Format("Child_{0}", m++), (n.Tag as ModuleTag).Type.ToString() + "@" + (n.Tag as ModuleTag).Address.ToString());
                                                    }
                                                }
                                                break;

                                            case ProtocolNodes.BACnetMSTP:
                                                // Type stores the device id looked up from the
                                                // module name with a fixed prefix added. MacAddress
                                                // keeps only the first address byte, which is the
                                                // whole MS/TP address.
                                                writer.WriteAttributeString("Type", Devices.GetDeviceId("eldaLio-B-" + module.getName()).ToString());
                                                writer.WriteAttributeString("MacAddress", module.bacDevice.adr.adr[0].ToString());
                                                writer.WriteAttributeString("BACnetID", module.bacDevice.device_id.ToString());
                                                break;

                                            case ProtocolNodes.BACnetIP:
                                                writer.WriteAttributeString("Type", Devices.GetDeviceId("eldaLio-B-" + module.getName()).ToString());
                                                writer.WriteAttributeString("IP", module.bacDevice.adr.ToString().Split(':')[0]);
                                                writer.WriteAttributeString("Port", module.bacDevice.adr.ToString().Split(':')[1]);
                                                writer.WriteAttributeString("BACnetID", module.bacDevice.device_id.ToString());
                                                break;

                                        }

                                        writer.WriteEndElement();
                                    }
                                }
                                else if (deviceTreeView.Nodes[i].Nodes[j].Text.Contains("Unidentified") && pn == ProtocolNodes.ModbusTCP)
                                {
                                    // Goes here if device is not identified and tag is null
                                    writer.WriteStartElement(Enum.GetName(typeof(ProtocolNodes), i));
                                    string[] ip_port = deviceTreeView.Nodes[i].Nodes[j].Text.Split(new char[] {':'});
                                    string ip = ip_port[0];
                                    string port = ip_port[1].Split(new char[] { ' ' })[0];

                                    writer.WriteAttributeString("Type", "Unidentified");
                                    writer.WriteAttributeString("IP", ip);
                                    writer.WriteAttributeString("Port", port);
                                    // Here the children are nested Child elements rather than
                                    // Child_n attributes; load attaches each Child element to the
                                    // TCP entry read just before it.
                                    foreach (TreeNode n in deviceTreeView.Nodes[i].Nodes[j].Nodes)
                                    {
                                        if (n.Tag as ModuleTag != null)
                                        {
                                            writer.WriteStartElement("Child");
                                            writer.WriteAttributeString("Type", (n.Tag as ModuleTag).Type.ToString());
                                            writer.WriteAttributeString("ModbusAddress", (n.Tag as ModuleTag).Address.ToString());
                                            writer.WriteEndElement();
                                        }
                                    }
                                    writer.WriteEndElement();
                                }
                            }
                        }

                        writer.WriteEndElement();

                        // Close flushes the writer; the stream is closed by the using block.
                        writer.Close();
                    }
                    catch (Exception ex)
                    {
                        // On failure, the file already created keeps whatever was written up to
                        // that point.
                        Console.WriteLine(ex.Message);
                        ErrorLogger.LogErrorFile("Unable to save configuration.");
                        MessageBox.Show("Unable to save configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the first four roots with the devices from a saved file. The tree is cleared
        /// before reading while a wait dialog runs on its own thread. Elements become tree nodes
        /// collected per protocol and are added in one batch at the end, and any exception clears
        /// the roots again.
        /// </summary>
        void loadConfigurationButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog o_F = new OpenFileDialog();
            o_F.Filter = "Configuration files (*.cfg) | *.cfg";
            if (o_F.ShowDialog() == DialogResult.OK)
            {
                if (!File.Exists(o_F.FileName))
                {
                    MessageBox.Show("Configuration file does not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // Cleared before the file is read, so a failed load leaves these roots empty
                    // rather than restoring the old list.
                    clearModules(false);

                    WaitForm waitForm = new WaitForm("Adding all Modules from the selected file. It might take a while.\nPlease wait...");
                    // The parsing below runs on the UI thread, so the wait dialog runs its own
                    // message loop on a separate thread.
                    Thread tr = new Thread(() =>
                    {
                        try
                        {
                            waitForm.ShowDialog();
                        }
                        catch { }
                    });

                    tr.Start();
                    string filename = o_F.FileName;

                    try
                    {
                        List<TreeNode> listOfModbusRs485Devices = new List<TreeNode>();
                        List<TreeNode> listOfModbusTcpDevices = new List<TreeNode>();
                        List<TreeNode> listOfBacnetMstpDevices = new List<TreeNode>();
                        List<TreeNode> listOfBacnetIpDevies = new List<TreeNode>();

                        using (Stream s = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            XmlReaderSettings r_s = new XmlReaderSettings();
                            r_s.ConformanceLevel = ConformanceLevel.Fragment;
                            r_s.CloseInput = false;

                            XmlReader reader = XmlReader.Create(s, r_s);

                            // The do/while handles the current node before the first Read; at that
                            // point the reader is still on its initial node, which matches no
                            // case.
                            do
                            {
                                switch (reader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        switch (reader.Name)
                                        {
                                            case "ModbusRS485":
                                                byte type485;
                                                // A Type that does not parse leaves 0. A missing or
                                                // invalid ModbusAddress makes Convert.ToByte throw,
                                                // which ends the whole load in the catch below.
                                                byte.TryParse(reader.GetAttribute("Type"), out type485);

                                                byte addr485 = Convert.ToByte(reader.GetAttribute("ModbusAddress"));

                                                ModuleTag mt485 = new ModbusModuleTag(addr485, type485, mb);
                                                TreeNode rs485 = new TreeNode(mt485.ToString()) { Tag = mt485 };
                                                listOfModbusRs485Devices.Add(rs485);
                                                break;

                                            case "ModbusTCP":
                                                byte typeTcp;
                                                // Type "Unidentified" does not parse as a byte,
                                                // which leaves 0 and selects the placeholder branch.
                                                byte.TryParse(reader.GetAttribute("Type"), out typeTcp);

                                                String ip = reader.GetAttribute("IP");
                                                String port = reader.GetAttribute("Port");

                                                TreeNode mainTcp = null;
                                                if (typeTcp == 0)
                                                {
                                                    // Handle unidentified devices
                                                    listOfModbusTcpDevices.Add(new TreeNode(ip + ":" + port + " (Unidentified)"));
                                                }
                                                else
                                                {
                                                    byte addrTcp = Convert.ToByte(reader.GetAttribute("ModbusAddress"));
                                                    // tcp is set to this endpoint right before the tag
                                                    // is built, as it is everywhere else a TcpModuleTag
                                                    // is created.
                                                    tcp.IpAddress = ip;
                                                    tcp.Port = Convert.ToInt32(port);

                                                    TcpModuleTag mtTcp = new TcpModuleTag(addrTcp, typeTcp, tcp);
                                                    MainWindow.listOfTcpModules.Add(mtTcp);
                                                    mainTcp = new TreeNode(mtTcp.ToString()) { Tag = mtTcp };
                                                    listOfModbusTcpDevices.Add(mainTcp);
                                                }

                                                // The four fixed attributes are Type, ModbusAddress,
                                                // IP and Port, so an element with 6 attributes has
                                                // children Child_0 and Child_1. A placeholder
                                                // element has only Type, IP and Port, which gives -1
                                                // and skips the loop.
                                                Int32 attrCount = reader.AttributeCount - 4;
                                                if (attrCount > 0)
                                                {
                                                    for (Int32 i = 0; i < attrCount; ++i)
                                                    {
                                                        // e.g. 12@62
                                                        String[] type_addr = reader.GetAttribute(String.Format("Child_{0}", i)).ToString().Split(new char[] { '@' });
                                                        // "12@62" splits at '@' into type 12 and address 62.
                                                        byte type = Convert.ToByte(type_addr[0]);
                                                        byte addr = Convert.ToByte(type_addr[1]);
                                                        tcp.IpAddress = ip;
                                                        tcp.Port = Convert.ToInt32(port);
                                                        TcpModuleTag tag = new TcpModuleTag(addr, type, tcp);
                                                        TreeNode child = new TreeNode(tag.ToString()) { Tag = tag };
                                                        // Children attach to the identified node built just
                                                        // above. mainTcp is null only in the placeholder
                                                        // branch, which the attribute count keeps out of
                                                        // this loop for files written by save.
                                                        Int32 index = listOfModbusTcpDevices.IndexOf(mainTcp);
                                                        listOfModbusTcpDevices[index].Nodes.Add(child);
                                                    }
                                                }

                                                break;

                                            case "Child":
                                                // A gateway child of an unidentified entry is a
                                                // Child element nested in it, so it belongs to the
                                                // entry read last, whose text holds "ip:port".
                                                TreeNode unidentified = listOfModbusTcpDevices[listOfModbusTcpDevices.Count - 1];
                                                String[] endpoint = unidentified.Text.Split(new char[] { ':', ' ' });
                                                tcp.IpAddress = endpoint[0];
                                                tcp.Port = Convert.ToInt32(endpoint[1]);
                                                TcpModuleTag childTag = new TcpModuleTag(Convert.ToByte(reader.GetAttribute("ModbusAddress")), Convert.ToByte(reader.GetAttribute("Type")), tcp);
                                                unidentified.Nodes.Add(new TreeNode(childTag.ToString()) { Tag = childTag });
                                                break;

                                            case "BACnetMSTP":
                                                byte BAType;
                                                byte.TryParse(reader.GetAttribute("Type"), out BAType);

                                                byte mac = Convert.ToByte(reader.GetAttribute("MacAddress"));
                                                UInt32 baCnetId = Convert.ToUInt32(reader.GetAttribute("BACnetID"));

                                                // The MS/TP address holds just the one-byte MAC.
                                                BacNode node = new BacNode(new BacnetAddress(BacnetAddressTypes.MSTP, 0, new byte[] { mac }), baCnetId);

                                                // With no MS/TP client running, a new client on COM1
                                                // at 115200 baud is built for the tag; starting the
                                                // transmission later gives each MSTP tag in
                                                // listOfBacnetModules the live client.
                                                ModuleTag mtMSTP = new MSTPModuleTag(node, BAType, MSTPBacnetClient ?? new BacnetClient("COM1", 115200, 1000, 3));
                                                listOfBacnetModules.Add(mtMSTP);

                                                TreeNode tnMSTP = new TreeNode(mtMSTP.ToString()) { Tag = mtMSTP };
                                                listOfBacnetMstpDevices.Add(tnMSTP);
                                                break;

                                            case "BACnetIP":
                                                byte BAType2;
                                                byte.TryParse(reader.GetAttribute("Type"), out BAType2);

                                                String BAIp = reader.GetAttribute("IP");
                                                UInt32 BAId = Convert.ToUInt32(reader.GetAttribute("BACnetID"));
                                                UInt16 BAPort = Convert.ToUInt16(reader.GetAttribute("Port"));

                                                Byte[] BAPortBytes = BitConverter.GetBytes(BAPort);
                                                String[] buffer = BAIp.Split('.');
                                                Byte[] mac2 = new Byte[6];

                                                Array.Reverse(BAPortBytes);

                                                for (Int32 i = 0; i < 4; ++i)
                                                {
                                                    mac2[i] = Convert.ToByte(buffer[i]);
                                                }

                                                mac2[4] = BAPortBytes[0];
                                                mac2[5] = BAPortBytes[1];

                                                BacNode node2 = new BacNode(new BacnetAddress(BacnetAddressTypes.IP, 0, mac2), BAId);

                                                // 0xBAC0 is 47808, the same port the add-dialog path
                                                // uses when no IP client is running.
                                                ModuleTag mtIP = new IPModuleTag(node2, BAType2, IPBacnetClient ?? new BacnetClient(0xBAC0, 1000, 3));
                                                listOfBacnetModules.Add(mtIP);

                                                TreeNode tnIP = new TreeNode(mtIP.ToString()) { Tag = mtIP };
                                                listOfBacnetIpDevies.Add(tnIP);
                                                break;
                                        }
                                        break;
                                }
                            } while (reader.Read());
                        }

                        // Already on the UI thread, so Invoke runs at once; each of the four roots
                        // gets its nodes in one AddRange call.
                        Invoke(new MethodInvoker(() =>
                        {
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485].Nodes.AddRange(listOfModbusRs485Devices.ToArray());
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.AddRange(listOfModbusTcpDevices.ToArray());
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Nodes.AddRange(listOfBacnetMstpDevices.ToArray());
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Nodes.AddRange(listOfBacnetIpDevies.ToArray());

                            deviceTreeView.ExpandAll();
                        }));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        MessageBox.Show("Unable to load configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Clears the roots again after reporting the error.
                        Invoke(new System.Action(() =>
                        {
                            clearModules(false);
                        }));
                    }

                    // Closes the wait dialog and aborts its thread; any exception from either step
                    // is swallowed.
                    Invoke(new System.Action(() =>
                    {
                        try
                        {
                            waitForm.Dispose();
                            tr.Abort();
                        }
                        catch { }
                    }));
                }
            }
        }

        /// <summary>
        /// Maps the stored serial settings to System.IO.Ports values, applies them to mb and
        /// returns whether mb accepted them. Unrecognised parity or stop-bit texts fall back to
        /// None and One. A baud rate or data-bit count that does not parse reaches SetPortParams as
        /// 0.
        /// </summary>
        bool mbSetPortParams()
        {
            Settings settings = Settings.Default;
            System.IO.Ports.Parity parity = System.IO.Ports.Parity.None;
            System.IO.Ports.StopBits stopBits = System.IO.Ports.StopBits.One;

            switch (settings.ModbusRsParityBits)
            {
                case "None":
                    parity = System.IO.Ports.Parity.None;
                    break;
                case "Odd":
                    parity = System.IO.Ports.Parity.Odd;
                    break;
                case "Even":
                    parity = System.IO.Ports.Parity.Even;
                    break;
                // "Force 0" and "Force 1" map to Space and Mark parity, where the parity bit is
                // always 0 or always 1.
                case "Force 0":
                    parity = System.IO.Ports.Parity.Space;
                    break;
                case "Force 1":
                    parity = System.IO.Ports.Parity.Mark;
                    break;
                default:
                    break;
            }

            switch (settings.ModbusRsStopBits)
            {
                case "1":
                    stopBits = System.IO.Ports.StopBits.One;
                    break;
                case "2":
                    stopBits = System.IO.Ports.StopBits.Two;
                    break;
                default:
                    break;
            }

            int baudrate;
            int.TryParse(settings.ModbusRsBaudrate, out baudrate);

            int dataBits;
            int.TryParse(settings.ModbusRsDataBits, out dataBits);

            if (mb.SetPortParams(
                                    settings.ModbusRsComPort,
                                    baudrate,
                                    dataBits,
                                    parity,
                                    stopBits))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Empties the first four roots, stopping each module's worker and clearing the panel if it
        /// shows one of them; the USB device stays. With ask true, the user can decline first.
        /// </summary>
        void clearModules(bool ask = false)
        {
            // Clear modules and dispose.
            if (ask)
            {
                if (MessageBox.Show("Are you sure to clear configuration?", "Clear Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            for (Int32 j = 0; j < 4; ++j)
            {
                Int32 subNodesCount = deviceTreeView.Nodes[j].GetNodeCount(false);
                // Reverse to workaround clear list.
                for (Int32 i = subNodesCount - 1; i >= 0; --i)
                {
                    // Goes here if device is identified (tag is not null)
                    if (deviceTreeView.Nodes[j].Nodes[i].Tag as ModuleTag != null)
                    {
                        Modules.Module module = (deviceTreeView.Nodes[j].Nodes[i].Tag as ModuleTag).getModule();
                        if (module != null)
                        {
                            if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                            {
                                splitContainer1.Panel2.Controls.Clear();
                            }
                            module.forceStopWorker();
                        }
                    }
                    // Walking from the last index means RemoveAt(i) never shifts a node not yet
                    // visited: with 3 children it removes index 2, then 1, then 0.
                    deviceTreeView.Nodes[j].Nodes.RemoveAt(i);
                }
            }

        }

        /// <summary>
        /// The value must stay within the bar's Minimum and Maximum, which the designer leaves at 0
        /// and 100. ToolStripProgressBar throws ArgumentOutOfRangeException for any byte above
        /// that.
        /// </summary>
        public void showProgress(byte percent)
        {
            toolStripProgressBar1.Value = percent;
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {

        }

        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the add dialog and builds a tag and node from its fields. RS485 tags use mb. TCP
        /// tags use the shared tcp object, set to the dialog's IP and port, and are listed in
        /// listOfTcpModules. A device id of 0 is refused, and an address that does not parse
        /// becomes 0.
        /// </summary>
        private void AddModbusModule(ProtocolNodes option)
        {
            AddModule am = (option == ProtocolNodes.ModbusTCP) ? new AddModule((Int32)ProtocolNodes.ModbusTCP) :
             new AddModule((Int32)ProtocolNodes.ModbusRS485);

            if (am.ShowDialog() == DialogResult.OK)
            {
                WaitForm waitForm = new WaitForm("Adding Modbus Module. Please wait...");
                Thread tr = new Thread(() =>
                {
                    try
                    {
                        waitForm.ShowDialog();
                    }
                    catch { }
                });

                tr.Start();

                byte address;
                byte.TryParse(am.moduleAddressTextBox.Text, out address);

                ModuleTag moduleTag;
                TreeNode node;

                byte deviceId = am.deviceId();
                if (deviceId == 0)
                {
                    waitForm.Dispose();
                    MessageBox.Show("Unable to add unspecified device.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Combo index 0 means RS485, whatever root index the dialog was created with.
                if (am.moduleProtocolCombo.SelectedIndex == 0)
                {
                    moduleTag = new ModbusModuleTag(address, deviceId, mb);
                    node = new TreeNode(moduleTag.ToString()) { Tag = moduleTag };
                    deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485].Nodes.Add(node);
                }
                else
                {
                    string ip = am.IPAddressTextBox.Text;
                    // Port text that is not an integer makes Convert.ToInt32 throw.
                    int port =  Convert.ToInt32(am.PortTextBox.Text);
                    tcp.IpAddress = ip;
                    tcp.Port = port;

                    moduleTag = new TcpModuleTag(address, deviceId, tcp);

                    listOfTcpModules.Add((TcpModuleTag)moduleTag);
                    node = new TreeNode(moduleTag.ToString()) { Tag = moduleTag };
                    deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Add(node);
                }

                deviceTreeView.ExpandAll();

                Invoke(new System.Action(() =>
                {
                    try
                    {
                        waitForm.Dispose();
                        tr.Abort();
                    }
                    catch { }
                }));
            }
        }

        /// <summary>
        /// Closing is never cancelled here. Each worker that is still alive only receives a
        /// cancellation request; a worker that rejects the request may throw, and that is ignored.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel event if needed
            e.Cancel = false;

            // Weak references let finished workers be collected; dead references are skipped.
            foreach (WeakReference wr in CollectibleBackgroundWorker.instances)
            {
                if (!wr.IsAlive)
                    continue;

                CollectibleBackgroundWorker worker = wr.Target as CollectibleBackgroundWorker;
                try
                {
                    if (worker != null)
                        worker.CancelAsync();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// The event may arrive off the UI thread, so node creation runs through Invoke on the
        /// tree. A tag whose module is null, meaning an unrecognised device type, adds no node.
        /// </summary>
        void usbModule_OnModuleRecognizedType(object sender, EventArgs e)
        {
            deviceTreeView.Invoke(new Action(() =>
            {
                UsbModuleTag mt485 = new UsbModuleTag(usbModule);
                if (mt485.module == null)
                {
                    return;
                }

                TreeNode rs485 = new TreeNode(mt485.ToString());
                rs485.Tag = mt485;

                deviceTreeView.Nodes[(Int32)ProtocolNodes.USB].Nodes.Add(rs485);
                deviceTreeView.ExpandAll();
            }));
        }

        /// <summary>
        /// Takes out only the first USB child, after stopping its module's worker and emptying the
        /// panel if the panel shows that module.
        /// </summary>
        void usbModule_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            // A module of a type that was not recognised added no node.
            if (deviceTreeView.Nodes[(Int32)ProtocolNodes.USB].Nodes.Count == 0)
                return;
            // We do not need to reinitialize USB module again since it was not changed
            Modules.Module module = (deviceTreeView.Nodes[(Int32)ProtocolNodes.USB].Nodes[0].Tag as ModuleTag).getModule();
            if (module != null)
            {
                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    splitContainer1.Panel2.Controls.Clear();
                    this.Text = windowTitle;
                }
                module.forceStopWorker();
            }

            deviceTreeView.Nodes[(Int32)ProtocolNodes.USB].Nodes[0].Remove();
        }

        void usbModule_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Registers the window handle with the USB watcher once the handle exists; a recreated
        /// handle is registered again through this override.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            usbModule.RegisterHandle(Handle);

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Every message goes to the USB watcher first and then to normal processing.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            usbModule.ParseMessages(ref m);

            base.WndProc(ref m);
        }

        /// <summary>
        /// Scans Modbus unit addresses either on the serial bus or behind the TCP endpoint stored
        /// in Settings, after a confirmation and an address-range dialog. Serial results replace
        /// the RS485 root's children. Gateway results replace the clicked TCP node's children, and
        /// a result that looks like the TCP device itself takes the clicked node's place.
        /// </summary>
        private void PerformModbusDiscover(SearchOptions option)
        {
            string msg = String.Empty;
            if (option == SearchOptions.ModbusRS485)
            {
                msg = "Performing discover devices action will result in erasing current list of the modules in the chosen protocol and replacing it with the new one.\nAre you sure to continue?";
            }
            else if(option == SearchOptions.ModbusTCPGateway)
            {
                msg = "Performing discover devices on chosen device action will result in erasing current list of gateway modules in the chosen TCP device and replacing it with the new one.\nAre you sure to continue?";
            }

            // For ModbusTCP, msg stays empty; callers in this class send that option to
            // PerformModbusTcpIpScan instead.
            if (MessageBox.Show(msg, "Discover devices", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                DiscoverModbusDevices dmd = new DiscoverModbusDevices();
                if (dmd.ShowDialog() == DialogResult.OK)
                {
                    MixConfigurator.Widgets.DiscoverForm df = null;
                    searchOption = (Int32)option;
                    switch (option)
                    {
                        case SearchOptions.ModbusRS485:
                            df = new MixConfigurator.Widgets.DiscoverForm(mb, dmd.StartAddress, dmd.StopAddress);
                            break;
                        case SearchOptions.ModbusTCPGateway:

                            tcp.IpAddress = Settings.Default.ModbusIpAddress;
                            // Convert.ToInt32 throws when the stored port is not an integer.
                            tcp.Port = Convert.ToInt32(Settings.Default.ModbusIpPort);
                            df = new MixConfigurator.Widgets.DiscoverForm(tcp, dmd.StartAddress, dmd.StopAddress);
                            break;
                    }

                    if (df != null)
                    {
                        df.ShowDialog();
                        if (df.FoundDevicesCount > 0)
                        {
                            if (option == SearchOptions.ModbusTCPGateway)
                            {
                                List<TreeNode> result = df.ListOfDiscoveredDevices;
                                // The index is captured before removal so the replacement lands at
                                // the same position.
                                Int32 indexOfOldNode = clickedNode.Index;
                                TreeNode itemToRemove = null;
                                foreach (TreeNode node in result)
                                {
                                    // The first result whose label contains "IP" or a fixed model
                                    // prefix is taken as the TCP device itself. It replaces
                                    // clickedNode at the same index and is registered in
                                    // listOfTcpModules.
                                    if (node.Text.Contains("IP") || node.Text.Contains("AAC"))
                                    {
                                        deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Remove(clickedNode);
                                        deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Insert(indexOfOldNode, node);
                                        listOfTcpModules.Add(node.Tag as TcpModuleTag);
                                        itemToRemove = node;
                                        break;
                                    }
                                }
                                if(itemToRemove != null)
                                    result.Remove(itemToRemove);

                                // If previous item had discovered itself as eldaLio Modbus TCP Gateway AAC20, every previous node
                                // needs to be removed from devices in order to maintain relation as 1 tcp device -> n child modules
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes[indexOfOldNode].Nodes.Clear();
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes[indexOfOldNode].Nodes.AddRange(df.ListOfDiscoveredDevices?.ToArray());
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].ExpandAll();
                            }
                            else
                            {
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485].Nodes.Clear();
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485].Nodes.AddRange(df.ListOfDiscoveredDevices?.ToArray());
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusRS485].ExpandAll();
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Could not start Discover Form. Please ensure that communication parameters are proper.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Scans a range of IP addresses and ports. Identified devices replace the Modbus TCP
        /// root's children and join listOfTcpModules. Endpoints that answered without
        /// identification become "ip:port (Unidentified)" placeholders, the text form that
        /// identify, save and load parse. When nothing at all is found, the root is left as it was.
        /// </summary>
        private void PerformModbusTcpIpScan()
        {
            MixConfigurator.Widgets.ModbusIPAddressRange mia = new MixConfigurator.Widgets.ModbusIPAddressRange();
            if (mia.ShowDialog() == DialogResult.OK)
            {
                searchOption = (Int32)SearchOptions.ModbusTCP;
                IPAddress startIpAddress = mia.StartIpAddress;
                IPAddress stopIpAddress = mia.StopIpAddress;
                ushort startPortNumber = mia.StartPort;
                ushort stopPortNumber = mia.StopPort;

                MixConfigurator.Widgets.DiscoverForm df = null;
                try
                {
                    df = new MixConfigurator.Widgets.DiscoverForm(startIpAddress, stopIpAddress, startPortNumber, stopPortNumber);
                    df.ShowDialog();

                    List<TreeNode> listOfIdentifiedDevices = new List<TreeNode>(df.ListOfIdentifiedTcpDevices);
                    Dictionary<UInt16, List<IPAddress>> openPorts = new Dictionary<UInt16, List<IPAddress>>(df.ListOfOpenPorts);
                    if (listOfIdentifiedDevices.Count > 0)
                    {
                        deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Clear();
                        foreach (TreeNode t in listOfIdentifiedDevices)
                        {
                            listOfTcpModules.Add(t.Tag as TcpModuleTag);
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Add(t);
                        }
                    }

                    if (openPorts.Count > 0)
                    {
                        // With no identified devices the root has not been cleared yet, so it is
                        // cleared here before the placeholders go in.
                        if (listOfIdentifiedDevices.Count == 0)
                            deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Clear();

                        foreach (KeyValuePair<UInt16, List<IPAddress>> kvp in openPorts)
                        {
                            foreach (IPAddress ipa in kvp.Value)
                            {
                                deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].Nodes.Add(String.Format("{0}:{1} (Unidentified)", ipa, kvp.Key));
                            }
                        }
                    }

                    deviceTreeView.Nodes[(Int32)ProtocolNodes.ModbusTCP].ExpandAll();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the bw_BACnetMSTP thread. It creates the MS/TP client, registers it in
        /// m_devices, hooks its handlers and starts it. Returns false, with nothing started, when
        /// the client is already registered or Start throws.
        /// </summary>
        private bool AddMSTPItems(MSTPParameters parameters)
        {
            string comPort = parameters.ComPort;
            uint baudRate = parameters.Baudrate;
            short deviceId = (short)parameters.SoftwareDeviceId;
            byte MAX_MASTER = 127;
            byte maxInfoFrames = 1;

            int timeout = 1000;
            int retries = 3;
            byte window = 20;
            byte segmentation = 65;

            // MyMaxMaster is max master on network usually 127
            // maxInfoFrames is the number of packets can be received before it must release mstp token
            BacnetMstpProtocolTransport port = new BacnetMstpProtocolTransport(comPort, (Int32)baudRate, deviceId, MAX_MASTER, maxInfoFrames)
            {
                StateLogging = false
            };
            // The field is assigned before registration, so after a false return it still refers
            // to this new client, which has not been started.
            MSTPBacnetClient = new BacnetClient(port, timeout, retries) { };

            BacnetClient client = MSTPBacnetClient;

            try
            {
                m_devices.Add(client, new BacnetDeviceLine(client));
            }
            catch
            {
                return false;
            }

            try
            {
                client.ProposedWindowSize = window;
                client.Retries = retries;
                client.Timeout = timeout;
                client.MaxSegments = BacnetClient.GetSegmentsCount(segmentation);

                // Who-Is requests go to an empty handler; I-Am answers go to handler_OnIAmMSTP,
                // which fills devicesListMSTP.
                client.OnWhoIs += new BacnetClient.WhoIsHandler(OnWhoIsIgnore);
                client.OnIam += new BacnetClient.IamHandler(handler_OnIAmMSTP);

                client.Start();
                return true;
            }
            catch (Exception ex)
            {
                // Unregistering on failure lets a later start register a client again.
                m_devices.Remove(client);
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                return false;
            }
        }

        /// <summary>
        /// Starts MS/TP when no client with a transport exists. Port, baud rate and software device
        /// id come from Settings, with 0 and 115200 when they do not parse, and go to bw_BACnetMSTP
        /// once checked. A failed check offers the connection dialog and returns, and a busy worker
        /// makes the request do nothing.
        /// </summary>
        private void StartBacnetMstpTransmission()
        {
            if (MSTPBacnetClient == null || MSTPBacnetClient.Transport == null)
            {
                Settings settings = Settings.Default;
                MSTPParameters parameters;

                parameters = new MSTPParameters()
                {
                    SoftwareDeviceId = uint.TryParse(settings.BacnetMstpSoftwareId, out var result) ? result : 0,
                    ComPort = settings.BacnetMstpComPort,
                    Baudrate = uint.TryParse(settings.BacnetMstpBaudrate, out var result2) ? result2 : 115200
                };

                string message = parameters.CheckTransmissionSettings();
                // CheckTransmissionSettings returns an empty string when the settings pass.
                if (!message.Equals(string.Empty))
                {
                    if (MessageBox.Show(String.Format("{0}\nDo you want to open Configure Connection window?", message), "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        ConfigureConnection cf = new ConfigureConnection();
                        if (cf.ShowDialog() == DialogResult.OK)
                        {
                            mbSetPortParams();
                        }
                    }
                    return;
                }
                else
                {
                    if (!bw_BACnetMSTP.IsBusy)
                    {
                        bw_BACnetMSTP.RunWorkerAsync(parameters);

                        // The root turns bold as soon as the worker is queued, before the client
                        // exists. Only Stop sets it back to regular; whether the start succeeded
                        // is shown by bacnetMstpTransmissionStarted, not by the font.
                        deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].NodeFont = new System.Drawing.Font(deviceTreeView.Font, System.Drawing.FontStyle.Bold);
                        deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Text = deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Text;
                    }
                }
            }
            else
            {
                MessageBox.Show("BACnet MSTP transmission is already started.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns true after tearing down a client that has a transport: unregister, dispose, drop
        /// the client and its discovered devices, clear the flag and unbold the root. A client
        /// without a transport returns false with no message; no client at all shows a warning.
        /// </summary>
        private bool StopBacnetMstpTransmission()
        {
            if (MSTPBacnetClient != null)
            {
                if (MSTPBacnetClient.Transport != null)
                {
                    m_devices.Remove(MSTPBacnetClient);
                    MSTPBacnetClient.Dispose();
                    MSTPBacnetClient = null;

                    // Locked because handler_OnIAmMSTP adds to this list under the same lock.
                    lock (devicesListMSTP)
                    {
                        devicesListMSTP.Clear();
                    }

                    bacnetMstpTransmissionStarted = false;

                    deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].NodeFont = new System.Drawing.Font(deviceTreeView.Font, System.Drawing.FontStyle.Regular);
                    deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Text = deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Text;

                    return true;
                }
                return false;
            }
            else
            {
                MessageBox.Show("BACnet MSTP transmission was not started.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Records each announcing device once. If getAdd of any stored node gives a result for
        /// this device_id, the announcement is dropped, so the first address seen for an ID is
        /// kept.
        /// </summary>
        private void handler_OnIAmMSTP(BacnetClient sender, BacnetAddress addr, UInt32 device_id, UInt32 max_apdu, BacnetSegmentations segmentation, UInt16 vendor_id)
        {
            lock (devicesListMSTP)
            {
                foreach (BacNode node in devicesListMSTP)
                {
                    if (node.getAdd(device_id) != null)
                        return;
                }
                devicesListMSTP.Add(new BacNode(addr, device_id));
            }
        }

        /// <summary>
        /// Worker body: registers and starts the client, waits 500 ms, gives every MSTP tag the new
        /// client, reports success through the UI thread, and only then sets
        /// bacnetMstpTransmissionStarted. Invoke waits for the message box to close, so discovery
        /// still reports the transmission as not started until the user dismisses it.
        /// </summary>
        private void bw_BACnetMSTP_DoWork(object sender, DoWorkEventArgs e)
        {
            MSTPParameters parameters = (MSTPParameters)e.Argument;
            try
            {
                // A false return was either already reported or a duplicate registration; in both
                // cases the flag stays false.
                if (!AddMSTPItems(parameters))
                    return;
                Thread.Sleep(500);

                foreach (ModuleTag mt in listOfBacnetModules)
                {
                    if (mt is MSTPModuleTag)
                    {
                        mt.module.UpdateDeviceBacnetClient(MSTPBacnetClient);
                    }
                }

                Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(this, String.Format("BACnet MSTP transmission successfuly started with parameters:" +
                                                        "{0}" +
                                                        "Port: {1}" +
                                                        "{0}" +
                                                        "Baudrate: {2}", Environment.NewLine, parameters.ComPort, parameters.Baudrate),
                        "Transmission started", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }));

                bacnetMstpTransmissionStarted = true;
            }
            catch (Exception ex)
            {
                Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(this, String.Format("Exception: {0}", ex.Message), "Error");
                }));
                return;
            }
        }

        /// <summary>
        /// Same sequence as AddMSTPItems, for a UDP transport bound to the configured local address
        /// and port: create and store IPBacnetClient, refuse a duplicate registration, set window,
        /// retries, timeout and segments, hook Who-Is and I-Am, then start. A failing Start
        /// unregisters the client and shows the error.
        /// </summary>
        private bool AddIPItems(IPParameters parameters)
        {
            string ip = parameters.IpAddress;
            uint port = parameters.Port;
            Settings settings = Settings.Default;

            bool exclusive = false;
            bool disableBroadcast = false;
            int maxPayload = 1472;

            int timeout = 1000;
            int retries = 3;
            byte window = 20;
            byte segmentation = 65;

            BacnetIpUdpProtocolTransport transport = new BacnetIpUdpProtocolTransport((int)port, exclusive, disableBroadcast, maxPayload, ip);

            IPBacnetClient = new BacnetClient(transport, timeout, retries);
            BacnetClient client = IPBacnetClient;

            try
            {
                m_devices.Add(client, new BacnetDeviceLine(client));
            }
            catch
            {
                return false;
            }

            try
            {
                client.ProposedWindowSize = window;
                client.Retries = retries;
                client.Timeout = timeout;
                client.MaxSegments = BacnetClient.GetSegmentsCount(segmentation);

                client.OnWhoIs += new BacnetClient.WhoIsHandler(OnWhoIsIgnore);
                client.OnIam += new BacnetClient.IamHandler(handler_OnIamIP);

                client.Start();
                return true;
            }
            catch (Exception ex)
            {
                m_devices.Remove(client);
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                return false;
            }
        }

        /// <summary>
        /// Looks the local address up among the endpoints offered for BACnet IP and returns its
        /// interface name. The first equal key wins, and "Unknown name" is returned when none
        /// matches.
        /// </summary>
        private string GetLocalEndpointInterfaceName(string ipAddress)
        {
            string name = "Unknown name";
            List<KeyValuePair<string, string>> list = ConfigureConnection.LocalEndpointsAvailableForBACnetIpTransmission();

            foreach (KeyValuePair<string, string> kvp in list)
            {
                if (kvp.Key.Equals(ipAddress))
                {
                    name = kvp.Value;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// IP counterpart of StartBacnetMstpTransmission. The local address and port come from
        /// Settings, with 47808 when the port text does not parse, and go to bw_BACnetIP once
        /// CheckTransmissionSettings passes.
        /// </summary>
        private void StartBacnetIpTransmission()
        {
            if (IPBacnetClient == null || IPBacnetClient.Transport == null)
            {
                Settings settings = Settings.Default;

                IPParameters parameters = new IPParameters
                {
                    IpAddress = settings.BacnetIpAddress,
                    Port = uint.TryParse(settings.BacnetIpPort.ToString(), out var result) ? result : 47808
                };

                string message = parameters.CheckTransmissionSettings();
                if (!message.Equals(string.Empty))
                {
                    if (MessageBox.Show(String.Format("{0}\nDo you want to open Configure Connection window?", message), "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        ConfigureConnection cf = new ConfigureConnection();
                        if (cf.ShowDialog() == DialogResult.OK)
                        {
                            mbSetPortParams();
                        }
                    }
                    return;
                }
                else
                {
                    if (!bw_BACnetIP.IsBusy)
                    {
                        bw_BACnetIP.RunWorkerAsync(parameters);

                        deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].NodeFont = new System.Drawing.Font(deviceTreeView.Font, System.Drawing.FontStyle.Bold);
                        deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Text = deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Text;
                    }
                }
            }
            else
            {
                MessageBox.Show("BACnet IP transmission is already started.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// IP counterpart of StopBacnetMstpTransmission, with the same three outcomes.
        /// </summary>
        private bool StopBacnetIpTransmission()
        {
            if (IPBacnetClient != null)
            {
                if (IPBacnetClient.Transport != null)
                {
                    m_devices.Remove(IPBacnetClient);
                    IPBacnetClient.Dispose();
                    IPBacnetClient = null;

                    lock (devicesListIP)
                    {
                        devicesListIP.Clear();
                    }

                    bacnetIpTransmissionStarted = false;

                    deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].NodeFont = new System.Drawing.Font(deviceTreeView.Font, System.Drawing.FontStyle.Regular);
                    deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Text = deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Text;

                    return true;
                }
                return false;
            }
            else
            {
                MessageBox.Show("BACnet IP transmission was not started.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Same once-per-ID rule as handler_OnIAmMSTP, applied to devicesListIP.
        /// </summary>
        private void handler_OnIamIP(BacnetClient sender, BacnetAddress adr, UInt32 device_id, UInt32 max_apdu, BacnetSegmentations segmentation, UInt16 vendor_id)
        {
            lock (devicesListIP)
            {
                foreach (BacNode node in devicesListIP)
                {
                    if (node.getAdd(device_id) != null)
                        return;
                }
                devicesListIP.Add(new BacNode(adr, device_id));
            }
        }

        /// <summary>
        /// IP counterpart of bw_BACnetMSTP_DoWork; here too the flag is set only after the success
        /// box is closed.
        /// </summary>
        private void bw_BACnetIP_DoWork(object sender, DoWorkEventArgs e)
        {
            IPParameters parameters = (IPParameters)e.Argument;
            try
            {
                if (!AddIPItems(parameters))
                    return;

                Thread.Sleep(500);

                foreach (ModuleTag mt in listOfBacnetModules)
                {
                    if (mt is IPModuleTag)
                    {
                        mt.module.UpdateDeviceBacnetClient(IPBacnetClient);
                    }
                }

                Invoke(new MethodInvoker(() =>
                {
                    // The port is shown in decimal and in hex, for example 47808 (BAC0), next to
                    // the interface name looked up for the local address.
                    MessageBox.Show(this, String.Format("BACnet IP transmission successfuly started with parameters:" +
                                                        "{0}" +
                                                        "Interface: {1}" +
                                                        "{0}" +
                                                        "IP Address: {2}" +
                                                        "{0}" +
                                                        "Port: {3} ({4})", Environment.NewLine, GetLocalEndpointInterfaceName(parameters.IpAddress),
                                                        parameters.IpAddress, parameters.Port, parameters.Port.ToString("X")),
                        "Transmission started", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }));

                bacnetIpTransmissionStarted = true;
            }
            catch (Exception ex)
            {
                Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(this, String.Format("Exception: {0}", ex.Message), "Error");
                }));
                return;
            }
        }

        /// <summary>
        /// Builds a BACnet tag from the add dialog and appends its node to the MS/TP or IP root
        /// while a wait dialog runs on its own thread. The IP and port fields are parsed before the
        /// MS/TP check, so an MS/TP add also needs a valid IP and a hex port in the dialog. Type 0
        /// is refused.
        /// </summary>
        private void AddBacnetDeviceToList(MixConfigurator.Widgets.AddBacnetModule abm)
        {
            WaitForm waitForm = new WaitForm("Adding BACnet Module. Please wait...");
            Thread tr = new Thread(() => waitForm.ShowDialog());

            tr.Start();

            byte bacnetDevAddress = abm.DeviceMacAddress;
            uint bacnetDevId = abm.DeviceBacnetId;

            byte bacDevType = abm.DeviceType;
            IPAddress bacDevIP;
            if (!IPAddress.TryParse(abm.DeviceIP, out bacDevIP))
            {
                waitForm.Dispose();
                MessageBox.Show("Please choose proper IP Address.", "IP Address", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Split into the four octets used for the six-byte address.
            string[] arrayOfBytes = abm.DeviceIP.Split('.');
            String bacDevPort = abm.DevicePort;
            // DevicePort is read as hexadecimal text, so "BAC0" yields 47808; the dialog lets only
            // hex up to FFFF through.
            ushort bacDevPortNumHex = UInt16.Parse(bacDevPort, System.Globalization.NumberStyles.HexNumber);

            ushort bacDevPortNum;
            if (!UInt16.TryParse(bacDevPortNumHex.ToString(), out bacDevPortNum))
            {
                waitForm.Dispose();
                MessageBox.Show("Please choose proper BACnet Port.", "BACnet Port", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            byte[] fullMacAdd = new byte[6];
            Byte[] portBytes = BitConverter.GetBytes(bacDevPortNumHex);

            Array.Reverse(portBytes);

            for (Int32 i = 0; i < 4; ++i)
            {
                fullMacAdd[i] = Convert.ToByte(arrayOfBytes[i]);
            }

            fullMacAdd[4] = portBytes[0];
            fullMacAdd[5] = portBytes[1];

            if (bacDevType == 0)
            {
                waitForm.Dispose();
                MessageBox.Show("Unable to add unspecified device.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (abm.IsMSTP)
            {
                BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.MSTP, 0, new byte[] { bacnetDevAddress }), bacnetDevId);
                // A tag built before the transmission starts gets a client of its own; the worker
                // later replaces it through listOfBacnetModules.
                ModuleTag mt = new MSTPModuleTag(bacNode, bacDevType, MSTPBacnetClient ?? new BacnetClient("COM1", 115200, 1000, 3));
                listOfBacnetModules.Add(mt);
                TreeNode node = new TreeNode(mt.ToString()) { Tag = mt };
                deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP].Nodes.Add(node);
            }
            else
            {
                BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.IP, 0, fullMacAdd), bacnetDevId);
                // 47808 equals the 0xBAC0 that load uses for the same case.
                ModuleTag mt = new IPModuleTag(bacNode, bacDevType, IPBacnetClient ?? new BacnetClient(47808, 1000, 3));
                listOfBacnetModules.Add(mt);
                TreeNode node = new TreeNode(mt.ToString()) { Tag = mt };
                deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP].Nodes.Add(node);
            }

            Invoke(new System.Action(() =>
            {
                try
                {
                    waitForm.Dispose();
                    tr.Abort();
                }
                catch { }
            }));
        }

        /// <summary>
        /// Changes a BACnet device's ID. It asks for the new ID, refuses one that another device in
        /// the matching discovered list already announced, writes the new ID to the device, and
        /// then replaces the device's node with one built from the updated module.
        /// </summary>
        internal void ChangeDeviceBacnetId(bool fromMainMenu)
        {
            Module module = null;
            if (fromMainMenu)
            {
                module = (clickedNode.Tag as ModuleTag).getModule();
            }
            else
            {
                module = activeModule;
            }
            if (module == null)
                return;

            uint oldId = module.bacDevice.device_id;
            BacnetAddress oldAdd = module.bacDevice.adr;
            // newAdd refers to the same byte array as the old address, not a copy; later code only
            // reads its contents.
            byte[] newAdd = oldAdd.adr;
            string deviceOldName = module.bacDevice.deviceName;

            uint newId = 0;
            ChangeBacnetId cbi = new ChangeBacnetId(oldId.ToString());
            if (cbi.ShowDialog() == DialogResult.OK)
            {
                newId = cbi.BacnetId;
            }
            else
                return;

            // Check if there is a device with such BACnet ID
            bool isMSTP = (module.bacnetClient.Transport.Type == BacnetAddressTypes.MSTP) ? true : false;
            bool change = false;
            uint deviceFound = 0;
            Int32 deviceMacAddress = 0;
            // The module's own entry is recognised as the very address object the module holds;
            // any other entry carrying the new ID blocks the change.
            foreach (BacNode node in isMSTP ? devicesListMSTP : devicesListIP)
            {
                if (node.device_id == newId && !ReferenceEquals(node.adr, oldAdd))
                {
                    change = true;
                    deviceFound = node.device_id;
                    deviceMacAddress = node.adr.adr[0];
                    break;
                }
            }

            if (change)
            {
                MessageBox.Show(String.Format("Device with MAC Address {0} has the same BACnet ID {1} that was just chosen. Please choose other BACnet ID in order to maintain connection.", deviceMacAddress, deviceFound), "Duplicate BACnet ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            BacnetValue[] bv = new BacnetValue[1];
            bv[0] = new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, newId));
            // Picks the running client that matches the module's transport.
            BacnetClient client = isMSTP ? MSTPBacnetClient : IPBacnetClient;
            // Writes the device object's Object_Identifier, addressed by the old ID. Before the
            // transmission is started there is no client, and the change fails.
            if (client != null && client.WritePropertyRequest(oldAdd, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, oldId), BacnetPropertyIds.PROP_OBJECT_IDENTIFIER, bv, 0))
            {
                // Remove old module so that new with proper BACnet ID can be added
                if (fromMainMenu)
                {
                    clickedNode.Remove();
                }
                else
                {
                    TreeNode node2Remove = null;
                    // Finds the node by rebuilding its label as "name (id:mac)" or "name (id:ip)",
                    // for example "Name (5:12)". This must happen before device_id is overwritten
                    // below, because the label still carries the old ID.
                    foreach (TreeNode node in (isMSTP ? deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP] : deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP]).Nodes)
                    {
                        string nodeText = node.Text;
                        string moduleText = string.Empty;

                        if (isMSTP)
                        {
                            moduleText = String.Format("{0} ({1}:{2})", module.getName(), module.bacDevice.device_id, module.bacDevice.adr.adr[0]);
                        }
                        else
                        {
                            moduleText = String.Format("{0} ({1}:{2})", module.getName(), module.bacDevice.device_id, module.bacDevice.adr.ToString().Split(':')[0]);
                        }

                        if (nodeText.Equals(moduleText))
                        {
                            node2Remove = node;
                            break;
                        }
                    }
                    if (node2Remove != null)
                        node2Remove.Remove();
                }

                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    splitContainer1.Panel2.Controls.Clear();
                    Text = windowTitle;
                }
                module.forceStopWorker();

                // Add new
                ModuleTag mt = null;
                // Only now does the module take the new ID; the name read before the dialog is
                // written back.
                module.bacDevice.device_id = newId;
                module.bacDevice.deviceName = deviceOldName;
                if (isMSTP)
                {
                    BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.MSTP, 0, new byte[] { newAdd[0] }), newId);
                    bacNode.deviceName = deviceOldName;
                    // The device type is looked up from the kept name, and the client that
                    // performed the write is reused.
                    mt = new MSTPModuleTag(bacNode, Devices.GetDeviceId(module.bacDevice.deviceName), client);	
                }
                else
                {
                    BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.IP, 0, newAdd), newId);
                    bacNode.deviceName = deviceOldName;
                    mt = new IPModuleTag(bacNode, Devices.GetDeviceId(module.bacDevice.deviceName), client);
                }

                TreeNode node2Add = new TreeNode(mt.ToString());
                node2Add.Tag = mt;
                deviceTreeView.Nodes[isMSTP ? (Int32)ProtocolNodes.BACnetMSTP : (Int32)ProtocolNodes.BACnetIP].Nodes.Add(node2Add);

                MessageBox.Show(String.Format("BACnet ID of the device with MAC Address {0} successfully changed to {1}.", isMSTP ? newAdd[0].ToString() : mt.BacnetAddress.ToString(), newId), "Done", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show("BACnet ID change failed.", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Discovers BACnet devices on a running transmission. With the flag set, it confirms, asks
        /// for a timeout whose default comes from Settings per protocol, runs the discovery form on
        /// the live client and, if anything was found, replaces both the discovered-device list and
        /// the root's children with the form's results. Without the flag, it offers to start the
        /// transmission instead, and discovery then needs a second request.
        /// </summary>
        private void PerformBacnetDiscover(SearchOptions searchOption)
        {
            Settings settings = Settings.Default;
            string timeout = searchOption == SearchOptions.BACnetMSTP ? settings.BacnetMstpDiscoverTimeout : settings.BacnetIpDiscoverTimeout;

            DiscoverBacnetDevicesTimeout dbdt = new DiscoverBacnetDevicesTimeout(timeout);
            if ((searchOption == SearchOptions.BACnetMSTP && bacnetMstpTransmissionStarted) ||
                (searchOption == SearchOptions.BACnetIP && bacnetIpTransmissionStarted))
            {
                if (MessageBox.Show("Performing discover devices action will result in erasing current list of the modules in the chosen protocol and replacing it with the new one.\nAre you sure to continue?", "Discover devices", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    if (dbdt.ShowDialog() == DialogResult.OK)
                    {
                        MixConfigurator.Widgets.DiscoverForm df = null;

                        BacnetClient client = null;

                        switch (searchOption)
                        {
                            case SearchOptions.BACnetMSTP:
                                // The parameter shadows the static field, so the field is reached
                                // through the class name.
                                MainWindow.searchOption = (Int32)SearchOptions.BACnetMSTP;
                                client = MSTPBacnetClient;
                                break;
                            case SearchOptions.BACnetIP:
                                MainWindow.searchOption = (Int32)SearchOptions.BACnetIP;
                                client = IPBacnetClient;
                                break;
                        }

                        if (client != null)
                        {
                            df = new MixConfigurator.Widgets.DiscoverForm(client, dbdt.Timeout);
                            df.ShowDialog();

                            if (df.FoundDevicesCount > 0)
                            {
                                if (searchOption == SearchOptions.BACnetMSTP)
                                {
                                    // The form's list object replaces the field, so later I-Am
                                    // handler calls lock and append to that new list.
                                    devicesListMSTP = df.ListOfBacnetDevices;
                                }
                                else if (searchOption == SearchOptions.BACnetIP)
                                {
                                    devicesListIP = df.ListOfBacnetDevices;
                                }

                                Int32 index = (searchOption == SearchOptions.BACnetMSTP) ? (Int32)ProtocolNodes.BACnetMSTP : (Int32)ProtocolNodes.BACnetIP;
                                deviceTreeView.Nodes[index].Nodes.Clear();
                                deviceTreeView.Nodes[index].Nodes.AddRange((searchOption == SearchOptions.BACnetMSTP) ? df.ListOfBacnetMstpDevices.ToArray() : df.ListOfBacnetIpDevices.ToArray());
                                deviceTreeView.Nodes[index].ExpandAll();
                            }
                            // Disposing the closed form takes its I-Am handler off the client.
                            df.Dispose();
                        }
                        else
                        {
                            MessageBox.Show("BACnet transmission was not started. Please start the transmission before performing discover action", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            else
            {
                if (MessageBox.Show("In order to perform discover action, BACnet transmission must be started.\nDo you want to start the transmission?", "BACnet transmission", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    switch (searchOption)
                    {
                        case SearchOptions.BACnetMSTP:
                            StartBacnetMstpTransmission();
                            break;
                        case SearchOptions.BACnetIP:
                            StartBacnetIpTransmission();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// For each device in the list chosen by searchOption, reads its model name, stores it on
        /// the node, maps it to a device type and adds a tag node under the matching root through
        /// Invoke. Devices whose read returns false are skipped, and exceptions go to the debug
        /// output.
        /// </summary>
        private void QueryBacnetDevicesThatRespondedWithIAmAndAddToTheDeviceTreeView(BacnetClient bacnetClient)
        {
            List<TreeNode> discoveredDevices = new List<TreeNode>();

            foreach (BacNode node in ((searchOption == (Int32)SearchOptions.BACnetMSTP) ? devicesListMSTP : devicesListIP))
            {
                uint devId = node.device_id;
                BacnetAddress adr = node.getAdd(devId);

                try
                {
                    IList<BacnetValue> values;
                    if (bacnetClient.ReadPropertyRequest(adr, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, devId), BacnetPropertyIds.PROP_MODEL_NAME, out values))
                    {
                        node.deviceName = values[0].ToString();
                        byte deviceId = Devices.GetDeviceId(node.deviceName);

                        Invoke(new System.Action(() =>
                        {
                            ModuleTag mt = null;
                            if (searchOption == (Int32)SearchOptions.BACnetMSTP)
                            {
                                mt = new MSTPModuleTag(node, deviceId, bacnetClient);
                            }
                            else if (searchOption == (Int32)SearchOptions.BACnetIP)
                            {
                                mt = new IPModuleTag(node, deviceId, bacnetClient);
                            }

                            if (mt != null)
                            {
                                TreeNode mtNode = new TreeNode(mt.ToString()) { Tag = mt };
                                discoveredDevices.Add(mtNode);
                                int index = (searchOption == (Int32)SearchOptions.BACnetMSTP) ? (Int32)ProtocolNodes.BACnetMSTP : (Int32)ProtocolNodes.BACnetIP;
                                deviceTreeView.Nodes[index].Nodes.Add(mtNode);
                                deviceTreeView.Nodes[index].ExpandAll();
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Attached to Who-Is on both clients; it takes no action on the request.
        /// </summary>
        private void OnWhoIsIgnore(BacnetClient sender, BacnetAddress adr, int low_limit, int high_limit)
        {
        }

        /// <summary>
        /// Re-reads a BACnet device's model name after an upgrade and rebuilds its node. The stored
        /// name without its last five characters is compared with the answer: a match means the
        /// device left its upgrade state, so its old node is found by label and removed. An answer
        /// equal to the full stored name means the device is still in the bootloader, and nothing
        /// changes.
        /// </summary>
        internal void UpdateDevicesListAfterUpgrade(Module module)
        {
            uint devId = module.bacDevice.device_id;
            BacnetAddress adr = module.bacDevice.adr;
            byte[] mac = adr.adr;
            string deviceFullName = module.bacDevice.deviceName;
            // For example, a 12-character name keeps its first 7 characters; a name shorter than 5
            // characters makes Remove throw.
            string deviceNameTrimmed = deviceFullName.Remove(deviceFullName.Length - 5);

            bool isMSTP = (module.bacnetClient.Transport.Type == BacnetAddressTypes.MSTP);
            BacnetClient bc = isMSTP ? MSTPBacnetClient : IPBacnetClient;

            // Device nedds to init
            Thread.Sleep(500);
            IList<BacnetValue> values;
            try
            {
                // With no running client, bc is null and the call throws; the catch reports that
                // the same way as a missing answer.
                if (!bc.ReadPropertyRequest(adr, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, devId), BacnetPropertyIds.PROP_MODEL_NAME, out values))
                    throw new Exception("No answer to the model name read.");
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
                MessageBox.Show("Could not get device model name after upgrade process. Please check connection settings", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Delete Old icon
            TreeNode node2Remove = null;
            if (deviceNameTrimmed.Equals(values[0].ToString()))
            {
                foreach (TreeNode node in (isMSTP ? deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetMSTP] : deviceTreeView.Nodes[(Int32)ProtocolNodes.BACnetIP]).Nodes)
                {
                    string nodeText = node.Text;
                    string moduleText = string.Empty;
                    string moduleText2 = string.Empty;
                    if (!isMSTP)
                    {
                        string[] arr = module.bacDevice.adr.ToString().Split(':');
                        string ipAddress = arr[0];
                        // Labels are "name (id:ip)" for IP and "name (id:mac)" for MS/TP, the same
                        // forms ChangeDeviceBacnetId searches for.
                        moduleText = String.Format("{0}:{1}", module.bacDevice.device_id, ipAddress);
                        moduleText2 = String.Format("{0} ({1})", module.getName(), moduleText);
                    }
                    else
                    {
                        string str = String.Format("{0}:{1}", module.bacDevice.device_id, module.bacDevice.adr.adr[0].ToString());
                        moduleText2 = String.Format("{0} ({1})", module.getName(), str);
                    }
                    if (nodeText.Equals(moduleText2))
                    {
                        node2Remove = node;
                        break;
                    }
                }
            }
            else if (deviceFullName.Equals(values[0].ToString()))
            {
                MessageBox.Show("Device still in bootloader after uploading process. Please check connection settings", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // When the answer matched neither name, no node is removed, yet a new node is still
            // added below.
            if (node2Remove != null)
            {
                node2Remove.Remove();
                if (splitContainer1.Panel2.Controls.Contains(module.getControls()))
                {
                    splitContainer1.Panel2.Controls.Clear();
                    Text = windowTitle;
                }
            }
            module.forceStopWorker();

            // Add New one
            ModuleTag mt = null;
            if (isMSTP)
            {
                BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.MSTP, 0, new byte[] { mac[0] }), devId);
                // The new node carries the model name just read, so its device type comes from
                // that answer and not from the stored name.
                bacNode.deviceName = values[0].ToString();
                mt = new MSTPModuleTag(bacNode, Devices.GetDeviceId(values[0].ToString()), bc);
            }
            else
            {
                BacNode bacNode = new BacNode(new BacnetAddress(BacnetAddressTypes.IP, 0, mac), devId);
                bacNode.deviceName = values[0].ToString();
                mt = new IPModuleTag(bacNode, Devices.GetDeviceId(values[0].ToString()), bc);
            }

            TreeNode node2Add = new TreeNode(mt.ToString());
            node2Add.Tag = mt;

            deviceTreeView.Nodes[isMSTP ? (Int32)ProtocolNodes.BACnetMSTP : (Int32)ProtocolNodes.BACnetIP].Nodes.Add(node2Add);
        }
    }
}
