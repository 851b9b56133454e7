/*
 * Shows a progress dialog and runs one device discovery on a BackgroundWorker. The branch is
 * picked from MainWindow.searchOption, which the private constructor reads; the public constructor
 * only supplies that branch's parameters. The branches are a BACnet WhoIs followed by model-name
 * reads, a Modbus register read at each address in a range over RS-485 or a TCP gateway, or an IP
 * range scan handed to ModbusIpScanner. The worker touches the UI only through Invoke and fills
 * the public lists, which the caller reads once the form has closed. Finish and Cancel both call
 * CancelAsync, and cancelActionPerformed tells the two apart: Finish keeps results, Cancel
 * discards the count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Net;
using System.IO.BACnet;
using System.Windows.Forms;
using System.Diagnostics;
using MixConfigurator;
using MixConfigurator.Communication;
using MixConfigurator.Properties;

namespace MixConfigurator.Widgets
{
	public class DiscoverForm : Form
	{
		private readonly BacnetClient bacnetClient;
		/// <summary>
		/// Copied from MainWindow.searchOption and used to choose every branch below, so it has to
		/// match the constructor that was called.
		/// </summary>
		private readonly MainWindow.SearchOptions discoverProtocol;
		private readonly Modbus modbusRs;
		private readonly TCP modbusTcp;

		/// <summary>
		/// Created only by the BACnet constructor; PerformBacnetDiscover treats its Enabled flag as
		/// the listening window.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// Each timer tick lasts timeout * 10 ms and the bar needs 100 ticks, so listening takes
		/// about timeout seconds. For example, timeout 3 gives 30 ms ticks and 3 s in total.
		/// </summary>
		private uint timeout;
		/// <summary>
		/// Inclusive bounds of the Modbus address range.
		/// </summary>
		private byte startAddress;
		private byte stopAddress;
		private IPAddress ipStart;
		private IPAddress ipStop;
		private ushort portStart;
		private ushort portStop;
		private ModbusIpScanner ipScanner;
		/// <summary>
		/// Set by Finish, Cancel and closing while in IP-scan mode. It is internal and this class
		/// never reads it back.
		/// </summary>
		internal bool ipScannerFinishClicked;
		/// <summary>
		/// Needed because Finish and Cancel both end the worker with CancelAsync; this flag decides
		/// whether results are kept and whether the summary box is shown.
		/// </summary>
		private bool cancelActionPerformed;
		/// <summary>
		/// Set by Finish and by worker completion so that the Close at the end of completion is not
		/// treated as a cancel in FormClosing.
		/// </summary>
		private bool finishActionPerformed;

		private System.Windows.Forms.TableLayoutPanel TLPMain;
		private System.Windows.Forms.Label InfoLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.TableLayoutPanel tlp_DownButtons;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Finish;
		private System.ComponentModel.BackgroundWorker bw_Discover;

		public List<TreeNode> ListOfBacnetMstpDevices { get; private set; } = new List<TreeNode>();
		public List<TreeNode> ListOfBacnetIpDevices { get; private set; } = new List<TreeNode>();
		public Dictionary<ushort, List<IPAddress>> ListOfOpenPorts { get; private set; }
		public List<TreeNode> ListOfIdentifiedTcpDevices { get; private set; }
		/// <summary>
		/// Raw I-Am replies, deduplicated by device id and locked in handler_OnIAm while it adds to
		/// them.
		/// </summary>
		public List<BacNode> ListOfBacnetDevices { get; private set; }
		/// <summary>
		/// Set to null by Finish in BACnet mode; BACnet results are read from the two BACnet lists
		/// instead.
		/// </summary>
		public List<TreeNode> ListOfDiscoveredDevices { get; private set; }
		public List<TcpModuleTag> ListOfTcpModules { get; private set; }
		public int FoundDevicesCount { get; private set; }
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Shared setup for every public constructor, run before each starts the worker.
		/// </summary>
		private DiscoverForm()
		{
			this.InitializeComponent();
			// The worker starts in the constructor and reports through Invoke, which needs the
			// handle before ShowDialog would make it.
			this.CreateHandle();
			this.StartPosition = FormStartPosition.CenterParent;
			discoverProtocol = (MainWindow.SearchOptions)MainWindow.searchOption;
			this.ListOfDiscoveredDevices = new List<TreeNode>();
		}

		/// <summary>
		/// This constructor is used to start search for BACnet devices.
		/// </summary>
		/// <param name="bacnetClient"></param>
		/// <param name="timeout"></param>
		public DiscoverForm(BacnetClient bacnetClient, uint timeout) : this()
		{
			// The client is shared with the caller; this form only adds and removes its I-Am
			// handler.
			this.bacnetClient = bacnetClient;
			this.timeout = timeout;
			// Subscribed before WhoIs is sent so that no reply is missed; Dispose removes it.
			bacnetClient.OnIam += handler_OnIAm;
			this.ListOfBacnetDevices = new List<BacNode>();

			// Must come before the worker starts, because the worker reads timer.Enabled right
			// after sending WhoIs.
			SetAndStartTimer();
			if (!this.bw_Discover.IsBusy)
			{
				this.bw_Discover.RunWorkerAsync();
			}
		}

		/// <summary>
		/// This constructor is used to perform discover operation with Modbus protocol on RS-485 channel.
		/// </summary>
		/// <param name="modbusRs"></param>
		/// <param name="startAddress"></param>
		/// <param name="stopAddress"></param>
		public DiscoverForm(Modbus modbusRs, byte startAddress, byte stopAddress) : this()
		{
			this.modbusRs = modbusRs;
			this.startAddress = startAddress;
			this.stopAddress = stopAddress;

			if (!this.bw_Discover.IsBusy)
			{
				this.bw_Discover.RunWorkerAsync();
			}
		}

		/// <summary>
		/// This constructor is used to perform discover operation with Modbus protocol on TCP gateway.
		/// </summary>
		/// <param name="modbusTcp"></param>
		/// <param name="startAddress"></param>
		/// <param name="stopAddress"></param>
		public DiscoverForm(TCP modbusTcp, byte startAddress, byte stopAddress) : this()
		{
			this.modbusTcp = modbusTcp;
			this.startAddress = startAddress;
			this.stopAddress = stopAddress;
			// Only the gateway path fills this list; it stays null for RS-485.
			ListOfTcpModules = new List<TcpModuleTag>();

			if (!this.bw_Discover.IsBusy)
			{
				this.bw_Discover.RunWorkerAsync();
			}
		}

		/// <summary>
		/// This constructor is used to perform IP scan on specified IP address range.
		/// </summary>
		public DiscoverForm(IPAddress ipStart, IPAddress ipStop, ushort portStart, ushort portStop) : this()
		{
			this.ipStart = ipStart;
			this.ipStop = ipStop;
			this.portStart = portStart;
			this.portStop = portStop;

			// IP scanning skips bw_Discover_DoWork. Completion and closing then take their
			// ModbusTCP branches, which expects searchOption to be ModbusTCP.
			this.bw_Discover.DoWork -= this.bw_Discover_DoWork;
			this.bw_Discover.DoWork += Bw_PerformIpScan_DoWork;

			if (!this.bw_Discover.IsBusy) this.bw_Discover.RunWorkerAsync();
		}

		/// <summary>
		/// Called from worker and event threads. Invoke blocks the caller until the UI thread has
		/// updated the count and the label.
		/// </summary>
		internal void IncrementDiscoveredDevices()
		{
			this.Invoke(new Action(
				() =>
				{
					this.FoundDevicesCount++;
					InfoLabel.Text = "Discovered Devices: " + FoundDevicesCount;
				})
			);
		}

		/// <summary>
		/// Values above the bar's Maximum are ignored, and any exception from Invoke is discarded,
		/// for example when the form has already closed.
		/// </summary>
		internal void ReportProgress(int val)
		{
			try
			{
				this.Invoke(new MethodInvoker(
					() =>
					{
						if (val <= progressBar.Maximum)
							progressBar.Value = val;
					})
				);
			}
			catch { }
		}

		/// <summary>
		/// Setting Enabled in the initializer starts the timer, and the tick handler is attached
		/// right after.
		/// </summary>
		private void SetAndStartTimer()
		{
			timer = new System.Windows.Forms.Timer
			{
				Enabled = true,
				Interval = (int)timeout * 10
			};
			timer.Tick += Timer_Tick;
		}

		/// <summary>
		/// Moves the bar by one per tick until it reaches 100, then stops the timer. The stopped
		/// timer reports Enabled false, which ends the wait loop in PerformBacnetDiscover.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			if (this.progressBar.Value != 100)
			{
				this.progressBar.Value++;
			}
			else
			{
				timer.Stop();
				timer.Dispose();
			}
		}

		/// <summary>
		/// This function prepares Modbus port for search operation.
		/// </summary>
		private void PrepareModbusDiscover()
		{
			// Runs on the worker thread; the Modbus loop starts only if the port opened.
			Settings settings = Settings.Default;
			bool opened = false;

			switch (discoverProtocol)
			{
				case MainWindow.SearchOptions.ModbusRS485:
					opened = modbusRs.Open();
					break;
				case MainWindow.SearchOptions.ModbusTCPGateway:
					// If the stored port text does not parse, it falls back to 502, the standard
					// Modbus TCP port.
					opened = modbusTcp.Open(settings.ModbusIpAddress, int.TryParse(settings.ModbusIpPort, out int port) ? port : 502, true);
					break;
				default:
					opened = false;
					break;
			}

			if (opened)
			{
				PerformModbusDiscover();
			}
			else
			{
				// Shown from the worker thread without an owner window; the worker then ends and
				// completion closes the dialog.
				MessageBox.Show($@"Could not start Modbus {(discoverProtocol == MainWindow.SearchOptions.ModbusRS485
					? "RS485"
					: "TCP")} with chosen configuration. Please check connection.",
					@"Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// This function performs Discover operation with Modbus protocol.
		/// </summary>
		private void PerformModbusDiscover()
		{
			// One-register buffer reused across every address.
			short[] res = new short[1];

			// The counter is an int, so a stopAddress of 255 ends the loop instead of wrapping a
			// byte counter.
			for (int i = startAddress; i <= stopAddress; i++)
			{
				// check for cancellation pending
				if (bw_Discover.CancellationPending)
				{
					if (discoverProtocol == MainWindow.SearchOptions.ModbusTCPGateway)
						modbusTcp.Close();
					else if (discoverProtocol == MainWindow.SearchOptions.ModbusRS485)
						modbusRs.Close();
					return;
				}

				if (discoverProtocol == MainWindow.SearchOptions.ModbusTCPGateway)
				{
					// Here check if port is still open
					if (!modbusTcp.tcpPortOpen)
					{
						// Reopens with the parameterless overload if the gateway connection
						// dropped between addresses.
						modbusTcp.Open();
					}
					// Any address that answers the read counts as a device. The low byte of the
					// first register is passed to the tag constructor.
					if (modbusTcp.SendFc3((byte)i, 0, 1, ref res))
					{
						// The lambda captures i, but Invoke runs synchronously, so it sees the
						// current address.
						this.Invoke(new MethodInvoker(() =>
						{
							ModuleTag tg = new TcpModuleTag((byte)i, (byte)(res[0] & 255), modbusTcp);
							TreeNode tn = new TreeNode(tg + "") { Tag = tg };
							ListOfDiscoveredDevices.Add(tn);
							ListOfTcpModules.Add((TcpModuleTag)tg);
						}));
						IncrementDiscoveredDevices();
					}
				}
				else
				{
					if (modbusRs.SendFc3((byte)i, 0, 1, ref res))
					{
						this.Invoke(new MethodInvoker(() =>
						{
							ModuleTag tg = new ModbusModuleTag((byte)i, (byte)(res[0] & 255), modbusRs);
							TreeNode tn = new TreeNode(tg + "") { Tag = tg };
							ListOfDiscoveredDevices.Add(tn);
						}));
						IncrementDiscoveredDevices();
					}
				}

				// Lastly, report the progress made
				bw_Discover.ReportProgress(100 * (i - startAddress) / (stopAddress - startAddress + 1));

				// check for cancellation pending
				if (bw_Discover.CancellationPending)
				{
					if (discoverProtocol == MainWindow.SearchOptions.ModbusTCPGateway)
						modbusTcp.Close();
					else if (discoverProtocol == MainWindow.SearchOptions.ModbusRS485)
						modbusRs.Close();
					return;
				}
			}

			// Normal end of the range; the early returns above close the port themselves.
			if (discoverProtocol == MainWindow.SearchOptions.ModbusTCPGateway)
			{
				modbusTcp.Close();
			}
			else if (discoverProtocol == MainWindow.SearchOptions.ModbusRS485)
			{
				modbusRs.Close();
			}
		}

		/// <summary>
		/// This is the main function for searching BACnet devices over IP or MS/TP network.
		/// </summary>
		private void PerformBacnetDiscover()
		{
			// send global WhoIs
			bacnetClient.WhoIs();

			// wait until timeout is fired
			while (timer.Enabled)
			{
				// Checks every 200 ms. Cancel returns at once, while Finish breaks out and goes on
				// to query the devices already heard.
				Thread.Sleep(200);

				// check for cancellation pending
				if (bw_Discover.CancellationPending)
				{
					// check if cancel or finish was pressed
					if (cancelActionPerformed)
					return;

					// if finish was pressed perform further actions on discovered devices
					break;
				}
			}

			// pick all the discovered BACnet Devices to send new ReadPropertyRequest's
			List<BacNode> listOfBacnetDevices = new List<BacNode> ();
			// Copied so that I-Am replies still arriving through handler_OnIAm do not change the
			// list being enumerated.
			listOfBacnetDevices.AddRange (this.ListOfBacnetDevices);

			// update UI
			this.Invoke (new MethodInvoker (() =>
			{
				this.InfoLabel.Text += ".... Querying devices... Please wait";
				this.InfoLabel.ForeColor = System.Drawing.Color.Red;
				// The bar now counts devices, 1 to n, instead of percent.
				this.progressBar.Maximum = listOfBacnetDevices.Count;
				this.Finish.Enabled = false;
			}));

			// to update the progressbar
			int countDevices = 1;

			// cross-check these devices by sending ReadPropertyRequest
			// operation will be stopped if timeout occurs during a request
			foreach (var bn in listOfBacnetDevices)
			{
				// check for cancellation
				if (bw_Discover.CancellationPending && cancelActionPerformed)
				{
					return;
				}

				// compose BACnetObjectId and BacnetAddresss
				uint device_id = bn.device_id;
				var adr = bn.getAdd(device_id);

				try
				{
					// Confirms each device by reading the model name of its device object.
					if (bacnetClient.ReadPropertyRequest(adr, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, device_id), BacnetPropertyIds.PROP_MODEL_NAME, out IList<BacnetValue> modelName))
					{
						bn.deviceName = modelName[0].ToString();
						// Maps the reported model name to the byte id that the tag constructors
						// take.
						byte deviceId = Devices.GetDeviceId(bn.deviceName);

						// as the panel reported it's existance, report it to the user
						this.Invoke(new Action(() =>
						{
							ModuleTag tg = null;
							if (discoverProtocol == MainWindow.SearchOptions.BACnetMSTP)
							{
								tg = new MSTPModuleTag(bn, deviceId, bacnetClient);
							}
							else if (discoverProtocol == MainWindow.SearchOptions.BACnetIP)
							{
								tg = new IPModuleTag(bn, deviceId, bacnetClient);
							}

							if (tg != null)
							{
								TreeNode tn = new TreeNode(tg + "");
								tn.Tag = tg;
								if (this.discoverProtocol == MainWindow.SearchOptions.BACnetMSTP)
									this.ListOfBacnetMstpDevices.Add(tn);
								else if (this.discoverProtocol == MainWindow.SearchOptions.BACnetIP)
									this.ListOfBacnetIpDevices.Add(tn);
							}
							// Advances only when a read succeeds, so failed devices leave the bar
							// short of Maximum.
							this.progressBar.Value = countDevices++;
						}));
					}
				}
				catch (Exception e)
				{
					// A failed device is logged and skipped, and the loop continues with the next
					// one.
					Debug.WriteLine(e.Message);
				}
				// check for cancellation
				if (bw_Discover.CancellationPending && cancelActionPerformed)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Ignores a reply if any stored node already returns an address for that device id;
		/// otherwise it records the node and raises the visible count.
		/// </summary>
		private void handler_OnIAm(BacnetClient sender, BacnetAddress addr, uint device_id, uint max_apdu, BacnetSegmentations segmentation, ushort vendor_id)
		{
			lock (this.ListOfBacnetDevices)
			{
				foreach (BacNode tmp in this.ListOfBacnetDevices)
					if (tmp.getAdd(device_id) != null)
						return;

				this.ListOfBacnetDevices.Add (new BacNode(addr, device_id));
				IncrementDiscoveredDevices ();
			}
		}

		private void Bw_PerformIpScan_DoWork(object sender, DoWorkEventArgs e)
		{
			// The worker runs only for the duration of this constructor call; the form is passed
			// in so the scanner can report back through it.
			ipScanner = new ModbusIpScanner(this.ipStart, this.ipStop, this.portStart, this.portStop, this);
		}

		private void bw_Discover_DoWork (object sender, DoWorkEventArgs e)
		{
			// Options other than the four listed do nothing here, and the worker completes at
			// once.
			FoundDevicesCount = 0;
			switch (discoverProtocol)
			{
				case MainWindow.SearchOptions.ModbusRS485:
				case MainWindow.SearchOptions.ModbusTCPGateway:
					PrepareModbusDiscover();
					break;
				case MainWindow.SearchOptions.BACnetMSTP:
				case MainWindow.SearchOptions.BACnetIP:
					PerformBacnetDiscover();
					break;
			}
		}

		private void bw_Discover_ProgressChanged (object sender, ProgressChangedEventArgs e)
		{
			// Runs on the UI thread, so the bar can be set directly.
			this.progressBar.Value = e.ProgressPercentage;
		}

		private void bw_Discover_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e)
		{
			// Set first so that the Close at the end is not treated as a user cancel.
			finishActionPerformed = true;
			if (this.discoverProtocol == MainWindow.SearchOptions.ModbusTCP)
			{
				// Waits for threads started by the scanner before its results are read.
				Thread.Sleep(200);
				if (cancelActionPerformed)
				{
					// if scan was stopped by user
					ListOfOpenPorts = new Dictionary<ushort, List<IPAddress>>();
					ListOfIdentifiedTcpDevices = new List<TreeNode>();
				}
				else
				{
					var tmp = this.ipScanner.OpenedPorts;
					// Copies the scanner's port map instead of keeping a reference to it.
					this.ListOfOpenPorts = new Dictionary<ushort, List<IPAddress>>(tmp);
					this.ListOfIdentifiedTcpDevices = this.ipScanner.ListOfFoundAndIdentifiedDevices; // variable has to be loaded last!
					this.Invoke(new MethodInvoker(() =>
					{
						MessageBox.Show(this,
							"Operation completed. Found " + this.FoundDevicesCount + " devices that will be shown in Modbus TCP node in devices tree.",
							"Scan completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}));
				}
			}
			else
			{
				// A cancelled run closes without a summary.
				if (!this.cancelActionPerformed)
					this.Invoke(new MethodInvoker(() =>
					{
						MessageBox.Show(this,
							$"Discover action finished. Found {FoundDevicesCount} {(FoundDevicesCount == 1 ? "device" : "devices")}.", "Finished",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}));
			}

			this.Close ();
		}

		private void DiscoverForm_FormClosing (object sender, FormClosingEventArgs e)
		{
			// Closing the window during a run acts like Cancel. After Finish, Cancel or completion
			// nothing more happens here.
			if (!this.cancelActionPerformed && !finishActionPerformed)
			{
				// set flag that cancel was performed
				cancelActionPerformed = true;

				switch (this.discoverProtocol)
				{
					case MainWindow.SearchOptions.ModbusTCP:
						// This code is for ModbusIpScanner
						this.ipScannerFinishClicked = true;
						cancelActionPerformed = true;
						// take some time for threads spawned by ModbusIpScanner to finish
						System.Threading.Thread.Sleep(200);
						break;
					default:
						// This code is for both BacnetDiscover and ModbusDiscover
						this.FoundDevicesCount = 0;
						if (this.timer != null) this.timer.Enabled = false;
						if (this.bw_Discover.IsBusy) this.bw_Discover.CancelAsync();
						break;
				}
			}
		}

		/// <summary>
		/// Stops the run but keeps what was found. The Modbus loop sees CancellationPending, closes
		/// its port and returns, and BACnet goes on to its query phase.
		/// </summary>
		private void Finish_Click (object sender, EventArgs e)
		{
			this.finishActionPerformed = true;
			switch (this.discoverProtocol)
			{
				case MainWindow.SearchOptions.ModbusTCP:
					// This code is for ModbusIpScanner
					this.ipScannerFinishClicked = true;
					break;

				case MainWindow.SearchOptions.ModbusRS485:
				case MainWindow.SearchOptions.ModbusTCPGateway:
					if (this.bw_Discover.IsBusy) this.bw_Discover.CancelAsync();
					break;

				case MainWindow.SearchOptions.BACnetMSTP:
				case MainWindow.SearchOptions.BACnetIP:
					this.ListOfDiscoveredDevices = null;
					if (this.timer != null) this.timer.Enabled = false;
					if (this.bw_Discover.IsBusy) this.bw_Discover.CancelAsync();
					break;
			}
		}

		/// <summary>
		/// Zeroes the count and stops the worker. The BACnet and Modbus loops then return without
		/// further work.
		/// </summary>
		private void Cancel_Click (object sender, EventArgs e)
		{
			// set flag that cancel was performed
			this.cancelActionPerformed = true;

			switch (this.discoverProtocol)
			{
				case MainWindow.SearchOptions.ModbusTCP:
					// This code is for ModbusIpScanner
					this.ipScannerFinishClicked = true;
					break;

				default:
					// This code is for both BacnetDiscover and ModbusDiscover
					this.FoundDevicesCount = 0;
					if (this.timer != null) this.timer.Enabled = false;
					if (this.bw_Discover.IsBusy) this.bw_Discover.CancelAsync();
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && bacnetClient != null)
			{
				// Detaching stops the shared client from calling into a disposed form.
				bacnetClient.OnIam -= handler_OnIAm;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. It also enables progress reporting and cancellation on bw_Discover and
		/// wires its handlers; the IP-scan constructor replaces the DoWork handler wired here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscoverForm));
			this.TLPMain = new System.Windows.Forms.TableLayoutPanel();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.tlp_DownButtons = new System.Windows.Forms.TableLayoutPanel();
			this.Cancel = new System.Windows.Forms.Button();
			this.Finish = new System.Windows.Forms.Button();
			this.bw_Discover = new System.ComponentModel.BackgroundWorker();
			this.TLPMain.SuspendLayout();
			this.tlp_DownButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// TLPMain
			// 
			this.TLPMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.TLPMain.ColumnCount = 1;
			this.TLPMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.TLPMain.Controls.Add(this.InfoLabel, 0, 1);
			this.TLPMain.Controls.Add(this.progressBar, 0, 0);
			this.TLPMain.Controls.Add(this.tlp_DownButtons, 0, 2);
			this.TLPMain.Location = new System.Drawing.Point(12, 12);
			this.TLPMain.Name = "TLPMain";
			this.TLPMain.RowCount = 3;
			this.TLPMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.TLPMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.TLPMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.TLPMain.Size = new System.Drawing.Size(603, 175);
			this.TLPMain.TabIndex = 2;
			// 
			// InfoLabel
			// 
			this.InfoLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.InfoLabel.AutoSize = true;
			this.InfoLabel.Location = new System.Drawing.Point(244, 98);
			this.InfoLabel.Name = "InfoLabel";
			this.InfoLabel.Size = new System.Drawing.Size(115, 13);
			this.InfoLabel.TabIndex = 1;
			this.InfoLabel.Text = "Discovered Devices: 0";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.progressBar.Location = new System.Drawing.Point(27, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(548, 23);
			this.progressBar.TabIndex = 2;
			// 
			// tlp_DownButtons
			// 
			this.tlp_DownButtons.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.tlp_DownButtons.ColumnCount = 2;
			this.tlp_DownButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlp_DownButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlp_DownButtons.Controls.Add(this.Cancel, 1, 0);
			this.tlp_DownButtons.Controls.Add(this.Finish,0,0);
			this.tlp_DownButtons.Location = new System.Drawing.Point(155, 125);
			this.tlp_DownButtons.Name = "tlp_DownButtons";
			this.tlp_DownButtons.RowCount = 1;
			this.tlp_DownButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlp_DownButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlp_DownButtons.Size = new System.Drawing.Size(293, 47);
			this.tlp_DownButtons.TabIndex = 3;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.Cancel.Location = new System.Drawing.Point(163, 12);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(113, 23);
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// Finish
			// 
			this.Finish.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.Finish.Location = new System.Drawing.Point(16, 12);
			this.Finish.Name = "Finish";
			this.Finish.Size = new System.Drawing.Size(113, 23);
			this.Finish.TabIndex = 2;
			this.Finish.Text = "Finish";
			this.Finish.UseVisualStyleBackColor = true;
			this.Finish.Click += new System.EventHandler(this.Finish_Click);
			// 
			// bw_Discover
			// 
			this.bw_Discover.WorkerReportsProgress = true;
			this.bw_Discover.WorkerSupportsCancellation = true;
			this.bw_Discover.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_Discover_DoWork);
			this.bw_Discover.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bw_Discover_ProgressChanged);
			this.bw_Discover.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_Discover_RunWorkerCompleted);
			// 
			// DiscoverForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(627, 199);
			this.Controls.Add(this.TLPMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DiscoverForm";
			this.Text = "Discover";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DiscoverForm_FormClosing);
			this.TLPMain.ResumeLayout(false);
			this.TLPMain.PerformLayout();
			this.tlp_DownButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
