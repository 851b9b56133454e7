using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceStandIn;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// The BACnet/IP stand-in (devices at 127.0.0.2..4 on a free port) and a client started as
    /// MainWindow.AddIPItems starts it, bound to 127.0.0.1 on the same port.
    /// </summary>
    public sealed class BacnetIpLink : IDisposable
    {
        public readonly int Port;
        public readonly BacnetIpServer Server;
        public readonly BacnetClient Client;
        public readonly List<BacNode> Devices = new List<BacNode>();

        public BacnetIpLink()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                Port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            Server = new BacnetIpServer(DeviceSet.Parse(new[] { "1:8U-IP", "2:4TO-H-IP", "3:8I-IP" }), new IPEndPoint(IPAddress.Parse("127.0.0.2"), Port));
            Server.Start();
            Client = new BacnetClient(new BacnetIpUdpProtocolTransport(Port, false, false, 1472, "127.0.0.1"), 1000, 3);
            Client.ProposedWindowSize = 20;
            Client.MaxSegments = BacnetClient.GetSegmentsCount(65);
            Client.OnIam += (sender, adr, device_id, max_apdu, segmentation, vendor_id) =>
            {
                lock (Devices)
                    Devices.Add(new BacNode(adr, device_id));
            };
            Client.Start();
        }

        /// <summary>Who-Is, then the I-Ams heard within a second (by address text).</summary>
        public Dictionary<string, uint> WhoIs()
        {
            lock (Devices)
                Devices.Clear();
            Client.WhoIs();
            for (int i = 0; i < 20 && Devices.Count < 3; i++)
                Thread.Sleep(50);
            lock (Devices)
                return Devices.ToDictionary(node => node.adr.ToString(), node => node.device_id);
        }

        public BacnetAddress Address(int k) => new BacnetAddress(BacnetAddressTypes.IP, 0, new byte[] { 127, 0, 0, (byte)k, (byte)(Port >> 8), (byte)Port });

        public void Dispose()
        {
            Client.Dispose();
            Server.Dispose();
        }
    }

    public class BacnetTests : IClassFixture<BacnetIpLink>
    {
        readonly BacnetIpLink link;

        public BacnetTests(BacnetIpLink link)
        {
            this.link = link;
        }

        [Fact]
        public void WhoIsGetsTheServedDevicesIAm()
        {
            var heard = link.WhoIs();
            Assert.Equal(3, heard.Count);
            Assert.Equal(1u, heard["127.0.0.2:" + link.Port]);
            Assert.Equal(2u, heard["127.0.0.3:" + link.Port]);
        }

        [Fact]
        public void ReadPropertyOfTheModelNameReturnsIt()
        {
            // As DiscoverForm: the device object of the id the I-Am gave.
            var node = new BacNode(link.Address(2), 1);
            Assert.True(link.Client.ReadPropertyRequest(node.getAdd(1), new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 1), BacnetPropertyIds.PROP_MODEL_NAME, out IList<BacnetValue> modelName));
            Assert.Equal("eldaLio-B-8U-IP", modelName[0].ToString());
        }

        [Fact]
        public void WritingTheObjectIdentifierChangesTheIdWhoIsReports()
        {
            // As MainWindow.ChangeDeviceBacnetId: written to the old id, one OBJECT_ID value.
            var bv = new[] { new BacnetValue(BacnetApplicationTags.BACNET_APPLICATION_TAG_OBJECT_ID, new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 826003)) };
            Assert.True(link.Client.WritePropertyRequest(link.Address(4), new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 3), BacnetPropertyIds.PROP_OBJECT_IDENTIFIER, bv, 0));
            Assert.Equal(826003u, link.WhoIs()["127.0.0.4:" + link.Port]);
        }

        [Fact]
        public void ReadOfAnUnknownObjectReturnsFalse()
        {
            Assert.False(link.Client.ReadPropertyRequest(link.Address(2), new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 77), BacnetPropertyIds.PROP_MODEL_NAME, out IList<BacnetValue> values));
            Assert.Null(values);
        }

        [Fact]
        public void ReadOfASilentDeviceTimesOutWithFalse()
        {
            var client = new BacnetClient(new BacnetIpUdpProtocolTransport(0, true, false, 1472, "127.0.0.1"), 100, 2);
            client.Start();
            try
            {
                Assert.False(client.ReadPropertyRequest(link.Address(9), new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 1), BacnetPropertyIds.PROP_MODEL_NAME, out IList<BacnetValue> values));
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void ReadPropertyOverMstpReturnsTheModelName()
        {
            // As MainWindow.AddMSTPItems: the software id is the client's MAC.
            using (var pty = new PtyPair())
            using (var server = new BacnetMstpServer(DeviceSet.Parse(new[] { "5:8U" }), pty.B))
            {
                server.Start();
                var client = new BacnetClient(new BacnetMstpProtocolTransport(pty.A, 115200, 0, 127, 1) { StateLogging = false }, 1000, 3);
                client.Start();
                try
                {
                    Assert.True(client.ReadPropertyRequest(new BacnetAddress(BacnetAddressTypes.MSTP, 0, new byte[] { 5 }), new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, 5), BacnetPropertyIds.PROP_MODEL_NAME, out IList<BacnetValue> modelName));
                    Assert.Equal("eldaLio-B-8U", modelName[0].ToString());
                }
                finally
                {
                    client.Dispose();
                }
            }
        }
    }
}
