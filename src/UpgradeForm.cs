/*
 * Shows the image found for the module and, on Start, runs the upgrade on a background worker so
 * the window stays responsive. The worker first writes the bootloader command to register 0 and
 * then, depending on the interface, either stops there (USB) or uploads the bytes read from the
 * chosen file. The worker's result is null on success or a message, and the completion handler
 * turns it into a dialog. The handler then closes the window or re-enables the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.BACnet;
using System.Linq;
using System.Windows.Forms;
using MixConfigurator.Communication;
using MixConfigurator.Modules;
using MixConfigurator.Properties;

namespace MixConfigurator
{
    /// <summary>
    /// Puts new firmware into a module: the newest local image for it (or a file the user
    /// chooses) is uploaded after the module was sent to its bootloader. Over USB the module's
    /// bootloader module uploads it once the module reconnects in bootloader mode; over Modbus TCP
    /// an IP module takes it as a file and a module behind a gateway in function 104 blocks; a
    /// BACnet/IP module takes the file over Modbus TCP at its IP address.
    /// </summary>
    public class UpgradeForm : Form
    {
        /// <summary>
        /// Bytes per upload block; the last block holds the remainder. A 300-byte image goes out as
        /// blocks at offsets 0, 128 and 256, the last one 44 bytes long.
        /// </summary>
        private const int chunk = 128;

        /// <summary>
        /// Stays false when the constructor returns early: over Modbus RTU or BACnet MS/TP, or when
        /// no local image exists.
        /// </summary>
        public bool canStart;

        Module module;
        string firmwareFile;
        Label fileLabel = new Label() { Location = new Point(12, 12), Size = new Size(360, 36) };
        Button chooseButton = new Button() { Name = "chooseButton", Text = "Choose file...", Location = new Point(12, 52), Size = new Size(110, 26) };
        Button startButton = new Button() { Name = "startButton", Text = "Start", Location = new Point(262, 52), Size = new Size(110, 26) };
        ProgressBar progressBar = new ProgressBar() { Location = new Point(12, 88), Size = new Size(360, 20) };
        /// <summary>
        /// Reports progress, so upgrader_DoWork and the two upload methods may call ReportProgress
        /// from the worker thread.
        /// </summary>
        CollectibleBackgroundWorker upgrader = new CollectibleBackgroundWorker() { WorkerReportsProgress = true };

        public UpgradeForm(Module module)
        {
            this.module = module;
            Text = "Upgrade " + module.getName();
            ClientSize = new Size(384, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { fileLabel, chooseButton, startButton, progressBar });
            chooseButton.Click += new EventHandler(chooseButton_Click);
            startButton.Click += new EventHandler(startButton_Click);
            upgrader.DoWork += new DoWorkEventHandler(upgrader_DoWork);
            upgrader.ProgressChanged += (s, e) => progressBar.Value = e.ProgressPercentage;
            upgrader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(upgrader_RunWorkerCompleted);

            // A module already in its bootloader reports its name with " Bootloader" appended;
            // removing it makes the lookup use the device's own name.
            string device = module.getName().Replace(" Bootloader", "");
            if (module.devInterface == DeviceInterface.RTU || (module.devInterface == DeviceInterface.BACNET && module.bacnetClient.Transport.Type == BacnetAddressTypes.MSTP))
            {
                MessageBox.Show("Firmware cannot be uploaded over " + (module.devInterface == DeviceInterface.RTU ? "Modbus RTU" : "BACnet MS/TP") + ".\nConnect the module over USB or Ethernet.", "Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Version 0.0 with orSame set accepts any recorded image. When none is recorded the
            // result is null, and File.Exists(null) returns false, so that case also takes the
            // message below.
            firmwareFile = firmwareUpdater.newestFirmwareFileFor(device, new Version(0, 0), true);
            if (!File.Exists(firmwareFile))
            {
                MessageBox.Show("There is no firmware for " + device + ".\nDownload the newest firmwares first.", "Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            fileLabel.Text = firmwareFile;
            // The bootloader module uploads the newest local image itself.
            chooseButton.Enabled = module.devInterface != DeviceInterface.USB;
            canStart = true;
        }

        void chooseButton_Click(object sender, EventArgs e)
        {
            // The dialog opens in the folder of the image found for the device.
            using (OpenFileDialog dialog = new OpenFileDialog() { InitialDirectory = Path.GetDirectoryName(firmwareFile), Filter = "Firmware (*.bin)|*.bin|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fileLabel.Text = firmwareFile = dialog.FileName;
            }
        }

        void startButton_Click(object sender, EventArgs e)
        {
            // Both buttons stay disabled while the worker runs; on failure the completion handler
            // enables them again.
            startButton.Enabled = chooseButton.Enabled = false;
            // The file is read here, on the UI thread, and its bytes are the worker's argument.
            upgrader.RunWorkerAsync(File.ReadAllBytes(firmwareFile));
        }

        /// <summary>
        /// Result: null when done, else the reason it failed.
        /// </summary>
        void upgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            byte[] image = (byte[])e.Argument;
            // The one register written at address 0 is the same on every interface.
            short[] bootloader = { (short)MainWindow.SpecialCommands.BOOTLOADER };
            switch (module.devInterface)
            {
                case DeviceInterface.USB:
                    // The bootloader module that connects next uploads only when no upgrade is in progress.
                    MainWindow.upgradeInProgress = false;
                    // Success here only means the command was accepted; the image is uploaded
                    // later, after the module reconnects.
                    e.Result = module.usb.writeRegisters(0, 1, bootloader) ? null : "The module did not answer.";
                    return;
                case DeviceInterface.TCP:
                    // The TCP object stays locked from Open to Close, so the command and the whole
                    // upload run as one sequence on it.
                    lock (module.tcp)
                    {
                        // If Open fails, SendFc16 is not tried; either failure leaves the
                        // connection's status text as the result.
                        if (!module.tcp.Open() || !module.tcp.SendFc16(module.Address, 0, 1, bootloader))
                            e.Result = module.tcp.tcpStatus;
                        else
                            e.Result = module.getName().EndsWith("IP") ? uploadFile(module.tcp, module.Address, image) : uploadThroughGateway(module.tcp, module.Address, image);
                        // Closed on both success and failure before the lock is released.
                        module.tcp.Close();
                    }
                    return;
                default:
                    // A BACnet device gets its own Modbus TCP connection. The host is the part of
                    // its BACnet address before the first ':', the port comes from the settings,
                    // and the unit address is 1.
                    TCP tcp = new TCP();
                    IList<BacnetValue> name;
                    if (!tcp.Open(module.bacDevice.adr.ToString().Split(':')[0], int.Parse(Settings.Default.ModbusIpPort)) || !tcp.SendFc16(1, 0, 1, bootloader))
                        e.Result = tcp.tcpStatus;
                    // The name in the bootloader, which UpdateDevicesListAfterUpgrade compares with the name after the upload.
                    else if (!module.bacnetClient.ReadPropertyRequest(module.bacDevice.adr, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, module.bacDevice.device_id), BacnetPropertyIds.PROP_MODEL_NAME, out name))
                        e.Result = "The module did not answer.";
                    else
                    {
                        // Only the first value of the model name is kept.
                        module.bacDevice.deviceName = name[0].ToString();
                        e.Result = uploadFile(tcp, 1, image);
                    }
                    // Reached on all three outcomes of the BACnet branch.
                    tcp.Close();
                    return;
            }
        }

        /// <summary>
        /// An IP module stores the image as a file in its emptied file system and takes it on reset.
        /// </summary>
        string uploadFile(TCP tcp, byte address, byte[] image)
        {
            // The file system is formatted before the file is opened under the name of the chosen
            // image. The 2 is passed to the open call as it stands.
            if (!tcp.FC_SFAR_CMD_FORMAT(address) || !tcp.FC_SFAR_CMD_OpenFile(address, Path.GetFileName(firmwareFile), 2))
                return tcp.tcpStatus;
            for (int offset = 0; offset < image.Length; offset += chunk)
            {
                // The block at offset 256 of a 300-byte image holds bytes 256 to 299.
                byte[] data = image.Skip(offset).Take(chunk).ToArray();
                if (!tcp.FC_SFAR_CMD_WriteFile(address, (uint)offset, (byte)data.Length, data))
                    return tcp.tcpStatus;
                // Progress is computed before the block's bytes are counted, so for 300 bytes it
                // reads 0, 42 and 85 and never reaches 100 here.
                upgrader.ReportProgress(offset * 100 / image.Length);
            }
            if (!tcp.FC_SFAR_CMD_CloseFile(address))
                return tcp.tcpStatus;
            // The reset's result is not checked; the upload counts as done once the file is
            // closed.
            tcp.FC_SFAR_CMD_Reset(0, address);
            return null;
        }

        /// <summary>
        /// A module behind a gateway takes the image (zero-padded to whole words) in function 104
        /// blocks addressed by word, then a cold reset.
        /// </summary>
        string uploadThroughGateway(TCP tcp, byte unit, byte[] image)
        {
            ushort id = 0;
            for (int offset = 0; offset < image.Length; offset += chunk)
            {
                // Rounds the block's byte count up to whole words: a 45-byte last block gives 23
                // words.
                short[] words = new short[(Math.Min(chunk, image.Length - offset) + 1) / 2];
                for (int i = 0; i < words.Length; i++)
                    words[i] = (short)(image[offset + 2 * i] << 8 | (offset + 2 * i + 1 < image.Length ? image[offset + 2 * i + 1] : 0));
                // The block id increases by one per block. The address is in words: offset 256 is
                // word 128, which is exact because every offset is a multiple of 128.
                if (!tcp.FC_SFAR_CMD_WriteFileGateway(id++, unit, (uint)offset / 2, (ushort)words.Length, words))
                    return "No reply from the module";
                upgrader.ReportProgress(offset * 100 / image.Length);
            }
            // The reset takes the next unused block id, and its outcome is not checked.
            tcp.FC_SFAR_CMD_Reset90(id, unit);
            return null;
        }

        void upgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Value = 0;
            // An exception thrown in upgrader_DoWork arrives as e.Error; its message is shown and
            // its full text is logged. Otherwise the worker's string result is used.
            string error = e.Error != null ? e.Error.Message : (string)e.Result;
            if (e.Error != null)
                ErrorLogger.LogErrorFile(e.Error.ToString());
            if (error != null)
            {
                MessageBox.Show("Upgrade failed: " + error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                startButton.Enabled = true;
                // Same rule as in the constructor: over USB the file cannot be chosen.
                chooseButton.Enabled = module.devInterface != DeviceInterface.USB;
                return;
            }
            MessageBox.Show(module.devInterface == DeviceInterface.USB ? "The module restarts in its bootloader; the newest firmware is uploaded when it connects again." : "Upgrade successful", "Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
            // Only BACnet modules refresh the device list, using the model name stored in
            // upgrader_DoWork.
            if (module.devInterface == DeviceInterface.BACNET)
            {
                foreach (Form form in Application.OpenForms)
                {
                    // The main window is found by its Name; if none is open, nothing is refreshed.
                    if (form.Name == "MainWindow")
                    {
                        ((MainWindow)form).UpdateDevicesListAfterUpgrade(module);
                        break;
                    }
                }
            }
        }
    }
}
