/*
 * Flashes a firmware image to a USB HID device on a background worker and reports the outcome in
 * the main window. The USB constructor wires the worker's DoWork, ProgressChanged and
 * RunWorkerCompleted handlers, and the subclass starts the worker with a device string as its
 * argument. DoWork reads the device's version byte, finds the firmware file for that device and
 * version, pads it and streams it in 32-byte reports, leaving a BootloaderResult in e.Result. The
 * completion handler turns that result into a notifier popup or an error box, and both handlers do
 * nothing while MainWindow.upgradeInProgress is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.IO;
using System.IO.BACnet;
using System.Windows.Forms;
using MixConfigurator.Properties;
using MixConfigurator.Communication;
using BacnetClient = System.IO.BACnet.BacnetClient;

namespace MixConfigurator.Modules
{
    public class BootloaderModule : Module
    {
        /// <summary>
        /// Outcome passed from updater_DoWork to updater_RunWorkerCompleted through e.Result, where
        /// it is cast back to this type.
        /// </summary>
        private enum BootloaderResult {
            Successful,
            FileNotExists,
            InvalidDevice,
            CommunicationError
        };
        USB usbHandler;
        /// <summary>
        /// Created and wired only in the USB constructor; the BacNode constructor leaves it null.
        /// </summary>
        protected CollectibleBackgroundWorker updater;
        public BootloaderModule(USB usb) : base(usb) {
            updater = new CollectibleBackgroundWorker();
            usbHandler = usb;
            updater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.updater_DoWork);
            updater.RunWorkerCompleted +=new System.ComponentModel.RunWorkerCompletedEventHandler(this.updater_RunWorkerCompleted);
            // ReportProgress throws unless this is true, so it must be set before the send loop in
            // updater_DoWork reports progress.
            updater.WorkerReportsProgress = true;
            updater.ProgressChanged+=new System.ComponentModel.ProgressChangedEventHandler(this.updater_ProgressChanged);
        }

        public BootloaderModule(BacNode type, BacnetClient comm) : base(type, comm) {}

        /// <summary>
        /// Runs for each updater.ReportProgress call and copies the percentage to the progress bar
        /// of the open form named MainWindow.
        /// </summary>
        void updater_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            foreach (var form in Application.OpenForms) {
                if (((Form)form).Name == "MainWindow") {
                    ((MainWindow)form).toolStripProgressBar1.Value = e.ProgressPercentage;
                }
            }
        }

        void updater_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            // While an upgrade is flagged, neither the progress reset nor any message is shown.
            if (MainWindow.upgradeInProgress) return;
            foreach (var item in Application.OpenForms) {
                var form = item as Form;
                if (form.Name == "MainWindow") {
                    ((MainWindow)item).taskbarNotifier1.Invoke(new Action(() => {
                                        ((MainWindow)form).toolStripProgressBar1.Value = 0;
                                // DoWork sets a result on every path past its own upgrade check,
                                // including the catch block, so this cast has a value to work on.
                                switch ((BootloaderResult)e.Result) {
                                    // Skins the taskbar notifier, places its close button and text
                                    // areas, then shows the success popup.
                                    case BootloaderResult.Successful:
                                        ((MainWindow)form).taskbarNotifier1.SetBackgroundBitmap(new Bitmap(Resources.skin3), Color.FromArgb(255, 0, 255));
                                        ((MainWindow)form).taskbarNotifier1.SetCloseBitmap(new Bitmap(Resources.close), Color.FromArgb(255, 0, 255), new Point(280, 57));
                                        ((MainWindow)form).taskbarNotifier1.TitleRectangle = new Rectangle(150, 57, 125, 28);
                                        ((MainWindow)form).taskbarNotifier1.ContentRectangle = new Rectangle(75, 92, 215, 55);
                                        ((MainWindow)form).taskbarNotifier1.Show("Upgrade successfull", "Upgrade successfull", 300, 5000, 300);
                                        break;
                                    case BootloaderResult.InvalidDevice:
                                        MessageBox.Show("Invalid device name.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case BootloaderResult.FileNotExists:
                                        MessageBox.Show("Firmware file does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case BootloaderResult.CommunicationError:
                                        MessageBox.Show("Communication error has occured.\nReconnect your device and try again", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                }
                    }));
                    // Only the first form named MainWindow is handled.
                    break;
                }
            }
        }

        void updater_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            // Returns without setting e.Result while an upgrade is flagged; the completion handler
            // checks the same flag and returns too.
            if (MainWindow.upgradeInProgress) return;
            // Starts as Successful and is overwritten on each failure path below.
            e.Result = BootloaderResult.Successful;
            string device = e.Argument as string;
            if (device == null) {
                e.Result = BootloaderResult.InvalidDevice;
                return;
            }

            try {
                // One output report buffer reused for every command sent here: byte 1 holds the
                // command, and the chunk layout writes up to index 38, so the report must be at
                // least 39 bytes long.
                byte[] data = new byte[usbHandler.usbHidPort.SpecifiedDevice.OutputReportLength];
                // The first byte read is split into two digits for the version string: 23 gives
                // "2.3".
                byte[] dBuff = usbHandler.readDevice(1, (byte)1);
                string version = string.Format("{0}.{1}", dBuff[0] / 10, dBuff[0] % 10);
                // Command 0x03 is sent before the firmware file is looked up, so the device
                // receives it whether or not the file exists.
                data[1] = 0x03;
                usbHandler.usbHidPort.SpecifiedDevice.SendData(data);
                byte[] file = null;
                string fullPath = firmwareUpdater.newestFirmwareFileFor(device, new Version(version), true);
                if (File.Exists(fullPath)) {
                    int fileSize = File.ReadAllBytes(fullPath).Length;
                    // Rounds the size up to a multiple of 256: 1000 bytes gives 3*256+256 = 1024,
                    // while 512 stays 512.
                    file = new byte[((fileSize % 256) == 0) ? fileSize : (((fileSize / 256) * 256) + 256)];
                    // Copies the file into the front of the padded buffer; the tail beyond the
                    // file stays zero.
                    Array.Copy(File.ReadAllBytes(fullPath), file, File.ReadAllBytes(fullPath).Length);
                    // A multiple of 256 is also a multiple of 32, so every Array.Copy below takes
                    // a full 32-byte chunk; 1024 bytes take 32 reports at offsets 0 to 992.
                    for (int i = 0; i < file.Length; i += 32) {
                        data[1] = 0x04;
                        data[2] = 32;
                        // Bytes 3 to 6 hold the chunk offset as a 4-byte int in the machine's byte
                        // order, byte 2 the chunk length and bytes 7 to 38 the chunk data.
                        BitConverter.GetBytes(i).CopyTo(data, 3);
                        Array.Copy(file, i, data, 7, 32);
                        usbHandler.usbHidPort.SpecifiedDevice.SendData(data);
                        // Progress is taken from the chunk's start offset, so it never reaches 100
                        // here: with 1024 bytes the last report is 992*100/1024 = 96.
                        updater.ReportProgress((i * 100) / file.Length);
                    }
                    data[1] = 0x11; //Run image
                    usbHandler.usbHidPort.SpecifiedDevice.SendData(data);
                } else {
                    e.Result = BootloaderResult.FileNotExists;
                }
            } catch (Exception except) {
                // Any exception from the USB or file steps is logged and reported as a
                // communication error, whichever step threw.
                ErrorLogger.LogErrorFile(except.ToString());
                e.Result = BootloaderResult.CommunicationError;
            }
        }

        /// <summary>
        /// Base id of 0; Module2DBootloader hides it with its own static getId.
        /// </summary>
        public static byte getId() {
            return 0;
        }

        /// <summary>
        /// Empty name here; Module2DBootloader supplies a display name.
        /// </summary>
        public override string getName() {
           return "";
        }

        /// <summary>
        /// The bootloader shows no controls, so these overrides do nothing.
        /// </summary>
        protected override void readControls() { }  

        protected override void updateControlsPageByPage(int page) { }

        protected override void updateControls(int pageId)
        {
        }           

        
    }

    /// <summary>
    /// Starts flashing as soon as it is constructed, passing "2D" as the device string to
    /// updater_DoWork.
    /// </summary>
    public class Module2DBootloader : BootloaderModule
    {
        public Module2DBootloader(USB usb)
            : base(usb) {
            updater.RunWorkerAsync("2D");
        }

        /// <summary>
        /// Hides the static base method with new, so which id is returned depends on the type named
        /// at the call site.
        /// </summary>
        public static new byte getId()
        {
            return 0xF3;
        }

        public override string getName()
        {
            return "2D Bootloader";
        }

        /// <summary>
        /// Matches the device string this class passes to RunWorkerAsync.
        /// </summary>
        public static string getStaticString() {
            return "2D";
        }
    }
}
