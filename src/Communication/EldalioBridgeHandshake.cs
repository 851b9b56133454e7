using System;

namespace MixConfigurator.Communication
{
    /// <summary>
    /// Identifies the Modbus TCP bridge right after TCP.Open has connected to it.
    /// </summary>
    public static class EldalioBridgeHandshake
    {
        /// <summary>
        /// Modbus TCP unit id that addresses the bridge itself rather than a device behind it.
        /// </summary>
        private const byte BridgeUnitId = 0xFF;

        /// <summary>
        /// Reads register 0 of the bridge and keeps its type id (low byte) in tcp.moduleType.
        /// Throws when the bridge does not answer, so TCP.Open reports the failure.
        /// </summary>
        public static void Perform(TCP tcp)
        {
            short[] res = new short[1];
            tcp.moduleType = null;
            if (!tcp.SendFc3(BridgeUnitId, 0, 1, ref res))
                throw new Exception("bridge handshake failed: " + tcp.tcpStatus);
            tcp.moduleType = (byte)(res[0] & 0xFF);
        }
    }
}
