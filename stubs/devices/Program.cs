// Stand-in for the I/O modules: a console program that serves the modules named on its command
// line ("ADDR:TYPE", e.g. "1:8U 2:2D") on the links selected by its options, until Enter or kill.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var specs = new List<string>();
            var sides = new List<IDisposable>();
            var options = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                    options.Add(new KeyValuePair<string, string>(args[i], args[++i]));
                else
                    specs.Add(args[i]);
            }
            var devices = DeviceSet.Parse(specs);
            foreach (var option in options)
            {
                switch (option.Key)
                {
                    case "--tcp":
                        int colon = option.Value.LastIndexOf(':');
                        var tcp = new ModbusTcpServer(devices, new IPEndPoint(IPAddress.Parse(option.Value.Substring(0, colon)), int.Parse(option.Value.Substring(colon + 1))));
                        tcp.Start();
                        sides.Add(tcp);
                        Console.WriteLine("Modbus TCP on " + option.Value.Substring(0, colon) + ":" + tcp.Port);
                        break;
                    case "--rtu":
                        var rtu = new ModbusRtuServer(devices, option.Value);
                        rtu.Start();
                        sides.Add(rtu);
                        break;
                    case "--bacnet-ip":
                        string[] parts = option.Value.Split(':');
                        var bacnetIp = new BacnetIpServer(devices, new IPEndPoint(IPAddress.Parse(parts[0]), int.Parse(parts[1])), parts.Length > 2 ? int.Parse(parts[2]) : 0);
                        bacnetIp.Start();
                        sides.Add(bacnetIp);
                        break;
                    case "--mstp":
                        var mstp = new BacnetMstpServer(devices, option.Value);
                        mstp.Start();
                        sides.Add(mstp);
                        break;
                    case "--usb":
                        int at = option.Value.LastIndexOf(':');
                        var usb = new UsbDevice(devices.Find(byte.Parse(option.Value.Substring(at + 1))), option.Value.Substring(0, at));
                        usb.Start();
                        sides.Add(usb);
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + option.Key);
                        return 2;
                }
            }
            Console.WriteLine("serving " + string.Join(" ", specs));
            if (Console.In.Read() < 0)
                Thread.Sleep(Timeout.Infinite);
            foreach (var side in sides)
                side.Dispose();
            return 0;
        }
    }
}
