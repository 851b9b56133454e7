using System;
using MixConfigurator.Communication;

namespace MixConfigurator
{
    /// <summary>
    /// A Modbus TCP module. The window's one TCP object is re-pointed before each tag is built, so
    /// the tag keeps its own copy of the endpoint.
    /// </summary>
    public class TcpModuleTag : ModuleTag
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }

        public TcpModuleTag(byte address, byte type, TCP tcp) : base(address, type)
        {
            IpAddress = tcp.IpAddress;
            Port = tcp.Port;
            module = createModule(address, tcp);
        }

        /// <summary>
        /// "8U-IP (127.0.0.1:502, 1)": the model name, the endpoint and the Modbus address.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1}:{2}, {3})", Name(), IpAddress, Port, Address);
        }
    }
}
