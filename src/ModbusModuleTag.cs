using System;
using MixConfigurator.Communication;

namespace MixConfigurator
{
    /// <summary>
    /// A module on the RS485 line, reached through the window's shared Modbus RTU port.
    /// </summary>
    public class ModbusModuleTag : ModuleTag
    {
        public ModbusModuleTag(byte address, byte type, Modbus mb) : base(address, type)
        {
            module = createModule(address, mb);
        }

        /// <summary>
        /// "8U (5)": the model name and the Modbus address.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1})", Name(), Address);
        }
    }
}
