/*
 * Checks in the background whether newer software or firmware is available and shows a taskbar
 * popup about it. The constructor picks the remote XML addresses, reads the running assembly's
 * version and starts sc_DoWork on a background worker. That worker reads the newest software
 * version, loads the local firmware list from disk and the remote one from the web through
 * parseFirmwares, and counts remote modules that are new or newer. One of three popups is then
 * built and shown through taskbarNotifier1.Invoke. Clicking the popup text opens the download page
 * only when the software itself is outdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using MixConfigurator.Communication;
using windows = Microsoft.Win32;
using System.IO;

namespace MixConfigurator
{
    public class softwareChecker
    {
        System.Version runVersion;
        private readonly string remoteSoftwareUrl;
        private readonly string remoteFirmwaresUrl;

        /// <summary>
        /// Starts as version 0.0, so if the software XML yields no version text, no popup ever
        /// reports a new software version.
        /// </summary>
        System.Version newestVersion = new System.Version();

        /// <summary>
        /// Counts remote firmwares that are missing locally or have a higher version than the local
        /// copy. It is only incremented and never reset.
        /// </summary>
        int countFirmwares = 0;

        CollectibleBackgroundWorker sc = new CollectibleBackgroundWorker();

        TaskbarNotifier taskbarNotifier1 = new TaskbarNotifier();

        /// <summary>
        /// Folder under the per-user application data path that holds the local firmwares.xml.
        /// </summary>
        internal static string firmwarePath = Application.UserAppDataPath + "\\Firmware\\";

        Dictionary<DictKey, Firmware> remoteFirmwares = new Dictionary<DictKey, Firmware>();
        /// <summary>
        /// Static, so it is shared by every instance. When no local file exists, it keeps whatever
        /// an earlier load put in it.
        /// </summary>
        static Dictionary<DictKey, Firmware> localFirmwares = new Dictionary<DictKey, Firmware>();

        public softwareChecker()
        {
            bool fwTestMode = false;
            // Index 0 is the program path, so the first real argument is at index 1 and must match
            // the mode name exactly.
            string[] cla = System.Environment.GetCommandLineArgs();
            if (cla.Length > 1)
            {
                // Startup  Parameter
                if ((cla[1] != null) && (cla[1].Equals("FirmwareTestMode")))
                {
                    fwTestMode = true;
                }
            }

            remoteSoftwareUrl = fwTestMode ? "http://test.updates.example/app/software/software.xml" : "http://updates.example/app/software/software.xml";
            remoteFirmwaresUrl = fwTestMode ? "http://test.updates.example/app/firmware/firmwares.xml" : "http://updates.example/app/firmware/firmwares.xml";
            // The version of the started executable is what remote versions are compared against.
            runVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            sc.DoWork += new System.ComponentModel.DoWorkEventHandler(sc_DoWork);
            // The check starts as soon as the object is built; the caller does nothing more.
            sc.RunWorkerAsync();
        }

        void sc_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            XmlTextReader reader = new XmlTextReader(remoteSoftwareUrl);
            // With no resolver, the reader does not fetch external resources that the document
            // refers to.
            reader.XmlResolver = null;
            string tagName = "";
            // If the software XML cannot be reached or read, the whole check ends here: firmwares
            // are not compared and no popup is shown.
            try
            {
                reader.MoveToContent();
            }
            catch
            {
                return;
            }

            // Text is credited to the most recently opened element. The inner text of any element
            // named version, at any depth, overwrites newestVersion, so the last one read wins.
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    tagName = reader.Name;
                }

                else if (reader.NodeType == System.Xml.XmlNodeType.Text && reader.HasValue)
                {
                    switch (tagName)
                    {

                        case "version": newestVersion = new System.Version(reader.Value); break;

                    }
                }
            }

            // The local list must be loaded before the comparison loop below.
            loadLocalFirmwares();

            remoteFirmwares.Clear();
            reader = new XmlTextReader(remoteFirmwaresUrl);
            parseFirmwares(reader, remoteFirmwares);
            reader.Close();

            // For example, with local A 1.0 and remote A 1.2 and B 2.0, A counts as newer and B
            // counts as absent, so countFirmwares becomes 2.
            foreach (var firmware in remoteFirmwares)
            {

                if (localFirmwares.ContainsKey(firmware.Key))
                {
                    if (firmware.Value.fv > localFirmwares[firmware.Key].fv)
                    {
                        countFirmwares++;
                    }
                }
                else if (!localFirmwares.ContainsKey(firmware.Key))
                {
                    countFirmwares++;
                }

            }

            // The three branches split on two conditions, whether the software is outdated and
            // whether the firmware count is zero. When neither holds, no popup is shown.
            if (newestVersion > runVersion && countFirmwares == 0)
            { //if there is new software
                // The popup is set up and shown through taskbarNotifier1.Invoke instead of
                // directly from the worker thread.
                taskbarNotifier1.Invoke(new Action(() => //powiadomienie typu "taskbarNotifier1"
                {

                    taskbarNotifier1.SetBackgroundBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.skin3), System.Drawing.Color.FromArgb(255, 0, 255));
                    taskbarNotifier1.SetCloseBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.close), System.Drawing.Color.FromArgb(255, 0, 255), new System.Drawing.Point(280, 57));
                    taskbarNotifier1.TitleRectangle = new System.Drawing.Rectangle(150, 57, 125, 28);
                    taskbarNotifier1.ContentRectangle = new System.Drawing.Rectangle(75, 92, 215, 55);
                    // Only one branch runs per check, so the click handler is attached once.
                    taskbarNotifier1.ContentClick += new EventHandler(taskbarNotifier1_ContentClick);
                    taskbarNotifier1.Show("New software version", "There is new software version. You can download it from http://updates.example/app/ ", 300, 5000, 300);

                }
                ));
            }

            else if (newestVersion > runVersion && countFirmwares > 0)
            { // if there is new software and new firmwares
                taskbarNotifier1.Invoke(new Action(() => //powiadomienie typu "taskbarNotifier1"
                {

                    taskbarNotifier1.SetBackgroundBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.skin3), System.Drawing.Color.FromArgb(255, 0, 255));
                    taskbarNotifier1.SetCloseBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.close), System.Drawing.Color.FromArgb(255, 0, 255), new System.Drawing.Point(280, 57));
                    taskbarNotifier1.TitleRectangle = new System.Drawing.Rectangle(100, 57, 155, 28);
                    taskbarNotifier1.ContentRectangle = new System.Drawing.Rectangle(72, 92, 215, 55);
                    taskbarNotifier1.ContentClick += new EventHandler(taskbarNotifier1_ContentClick);
                    taskbarNotifier1.Show("New software and firmware", "You can download new software from http://updates.example/app/. There are also " + countFirmwares + " new firmwares ready to download.", 300, 5000, 300);

                }
                ));
            }

            else if (newestVersion <= runVersion && countFirmwares > 0)
            {
                // Only firmware is outdated here. This popup stays visible for 10000 instead of
                // 5000, and a click does nothing because the handler's condition is false.
                taskbarNotifier1.Invoke(new Action(() =>
                { //if firmware is outdate
                    taskbarNotifier1.SetBackgroundBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.skin3), System.Drawing.Color.FromArgb(255, 0, 255));
                    taskbarNotifier1.SetCloseBitmap(new System.Drawing.Bitmap(MixConfigurator.Properties.Resources.close), System.Drawing.Color.FromArgb(255, 0, 255), new System.Drawing.Point(280, 57));
                    taskbarNotifier1.TitleRectangle = new System.Drawing.Rectangle(150, 57, 125, 28);
                    taskbarNotifier1.ContentRectangle = new System.Drawing.Rectangle(75, 92, 215, 55);
                    taskbarNotifier1.ContentClick += new EventHandler(taskbarNotifier1_ContentClick);
                    taskbarNotifier1.Show("New firmwares", "There are " + countFirmwares + " new firmwares available to download by clicking Download Newest Firmwares button", 300, 10000, 300);

                }));
            }
        }

        /// <summary>
        /// Fills the given dictionary with one Firmware per module element, keyed by its name. The
        /// dictionary is cleared only after the document is reached, so an unreadable source leaves
        /// the old contents in place.
        /// </summary>
        internal static void parseFirmwares(XmlTextReader reader, Dictionary<DictKey, Firmware> firmwares)
        {
            reader.XmlResolver = null;

            try
            {
                reader.MoveToContent();
            }
            catch
            {
                return;
            }

            firmwares.Clear();

            DictKey key;

            Firmware firmware = null;
            string moduleName = "";
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    moduleName = reader.Name;
                    // A module element closes the Firmware being built and starts a new one. The
                    // last module has no successor, so it is added after the loop.
                    if (moduleName == "module")
                    {
                        if (firmware != null)
                        {
                            key = new DictKey();
                            key.name = firmware.name;

                            // When names repeat, the first module with that name is kept and later
                            // ones are dropped.
                            if (!firmwares.ContainsKey(key))
                                firmwares.Add(key, firmware);
                        }
                        firmware = new Firmware();
                    }
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.Text && reader.HasValue)
                {
                    switch (moduleName)
                    {
                        // Fields are set from text nodes by the last element name seen. A version
                        // string that System.Version cannot parse throws here.
                        case "version": firmware.fv = new System.Version(reader.Value); break;
                        case "name": firmware.name = reader.Value; break;
                        case "url": firmware.url = reader.Value; break;

                    }
                }
            }

            // A document with no module elements leaves the dictionary empty.
            if (firmware == null)
                return;

            key = new DictKey();
            key.name = firmware.name;

            if (!firmwares.ContainsKey(key))
                firmwares.Add(key, firmware);

        }

        /// <summary>
        /// Reads the firmwares.xml kept in firmwarePath into the shared static localFirmwares. When
        /// the file does not exist, nothing is read.
        /// </summary>
        private static void loadLocalFirmwares()
        {


            if (File.Exists(firmwarePath + "/firmwares.xml"))
            {
                XmlTextReader reader = new XmlTextReader(firmwarePath + "/firmwares.xml");
                parseFirmwares(reader, localFirmwares);
                reader.Close();
            }

        }

        void taskbarNotifier1_ContentClick(object sender, EventArgs e)
        {
            // Both halves require newestVersion > runVersion, and countFirmwares is never
            // negative, so the browser opens whenever the software is outdated, whatever the
            // firmware count.
            if ((newestVersion > runVersion && countFirmwares == 0) || (newestVersion > runVersion && countFirmwares > 0)) //if there is new software run default browser and open link
                System.Diagnostics.Process.Start("http://updates.example/app/");
        }
    }


}
