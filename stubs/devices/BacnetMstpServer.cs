// Stand-in for BACnet MS/TP I/O modules on one serial line: each unit is a device whose MAC is
// its address. No token passing: data frames are answered at once, and a broadcast Who-Is is
// answered with each device's I-Am right away.
using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Linq;

namespace DeviceStandIn
{
    public class BacnetMstpServer : IDisposable
    {
        private const uint MaxApdu = 480;
        private readonly string path;
        private readonly List<BacnetDevice> devices;
        private MstpLink link;

        public BacnetMstpServer(DeviceSet set, string path)
        {
            this.path = path;
            devices = set.Units.Values.Select(unit => new BacnetDevice(unit)).ToList();
        }

        public void Start()
        {
            link = new MstpLink(path, 115200, (type, destination, source, npdu) =>
            {
                if (type != MstpLink.DataExpectingReply && type != MstpLink.DataNotExpectingReply)
                    return;
                foreach (var device in devices.Where(x => x.Unit.Address != destination && destination != 0xFF))
                    device.Count(BacnetPropertyIds.MYPROP_VALID_FRAMES_NOT_FOR_US);
                BacnetDevice.Serve(npdu, devices.Where(x => x.Unit.Address == destination || destination == 0xFF).ToList(), MaxApdu, (device, answer, broadcast) =>
                {
                    link.Send(MstpLink.DataNotExpectingReply, broadcast ? (byte)0xFF : source, device.Unit.Address, answer);
                    device.Count(BacnetPropertyIds.MYPROP_TRANSMITTED_FRAMES);
                });
            });
        }

        public void Dispose()
        {
            link?.Dispose();
        }
    }
}
