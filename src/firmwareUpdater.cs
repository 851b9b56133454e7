using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Xml;
using MixConfigurator.Communication;

namespace MixConfigurator
{
    /// <summary>
    /// Downloads every firmware of the remote firmwares.xml that is newer than the local one into
    /// the firmware folder and records it in the local firmwares.xml, on a worker.
    /// </summary>
    public class firmwareUpdater
    {
        CollectibleBackgroundWorker worker = new CollectibleBackgroundWorker();

        public firmwareUpdater(RunWorkerCompletedEventHandler onCompleted)
        {
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += onCompleted;
        }

        public void check()
        {
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The firmware list softwareChecker reads (its test server's with "FirmwareTestMode").
        /// </summary>
        static string remoteFirmwaresUrl()
        {
            string[] cla = Environment.GetCommandLineArgs();
            return (cla.Length > 1 && cla[1] == "FirmwareTestMode" ? "http://test." : "http://") + "updates.example/app/firmware/firmwares.xml";
        }

        static string localIndex()
        {
            return softwareChecker.firmwarePath + "/firmwares.xml";
        }

        static Dictionary<DictKey, Firmware> localFirmwares()
        {
            Dictionary<DictKey, Firmware> firmwares = new Dictionary<DictKey, Firmware>();
            if (File.Exists(localIndex()))
            {
                XmlTextReader reader = new XmlTextReader(localIndex());
                softwareChecker.parseFirmwares(reader, firmwares);
                reader.Close();
            }
            return firmwares;
        }

        /// <summary>
        /// The image is kept under the file name of its url.
        /// </summary>
        static string fileOf(Firmware firmware)
        {
            return softwareChecker.firmwarePath + Path.GetFileName(new Uri(firmware.url).AbsolutePath);
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<DictKey, Firmware> remote = new Dictionary<DictKey, Firmware>();
            XmlTextReader reader = new XmlTextReader(remoteFirmwaresUrl());
            softwareChecker.parseFirmwares(reader, remote);
            reader.Close();

            Dictionary<DictKey, Firmware> local = localFirmwares();
            Directory.CreateDirectory(softwareChecker.firmwarePath);
            try
            {
                using (WebClient client = new WebClient())
                {
                    foreach (var firmware in remote)
                    {
                        if (local.ContainsKey(firmware.Key) && firmware.Value.fv <= local[firmware.Key].fv)
                            continue;
                        client.DownloadFile(firmware.Value.url, fileOf(firmware.Value));
                        local[firmware.Key] = firmware.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogErrorFile(ex.ToString());
            }

            using (XmlWriter writer = XmlWriter.Create(localIndex(), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("firmwares");
                foreach (Firmware firmware in local.Values)
                {
                    writer.WriteStartElement("module");
                    writer.WriteElementString("name", firmware.name);
                    writer.WriteElementString("version", firmware.fv.ToString());
                    writer.WriteElementString("url", firmware.url);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The local image of the device, when its version is newer than the given one (or the
        /// same, with orSame); null when there is none.
        /// </summary>
        public static string newestFirmwareFileFor(string device, Version version, bool orSame)
        {
            Firmware firmware;
            if (!localFirmwares().TryGetValue(new DictKey { name = device }, out firmware))
                return null;
            if (firmware.fv > version || (orSame && firmware.fv == version))
                return fileOf(firmware);
            return null;
        }
    }
}
