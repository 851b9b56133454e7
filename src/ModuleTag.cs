using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MixConfigurator.Modules;
using Module = MixConfigurator.Modules.Module;

namespace MixConfigurator
{
    /// <summary>
    /// The Tag of a device node in the tree. It builds the module once, from the type byte the
    /// device reported (or the user chose), over the link it was given. ToString() is the node text.
    /// </summary>
    public abstract class ModuleTag
    {
        /// <summary>
        /// Null when no module class has the type byte as its getId() or takes this link.
        /// </summary>
        public Module module;

        public byte Address { get; set; }

        /// <summary>
        /// The type byte; saved to .cfg files as a decimal number and parsed back by the loader.
        /// </summary>
        public byte Type { get; private set; }

        /// <summary>
        /// The device's BACnet node; null for Modbus and USB tags.
        /// </summary>
        protected BacNode node;

        public BacnetAddress BacnetAddress
        {
            get { return node?.adr; }
        }


        protected ModuleTag(byte address, byte type)
        {
            Address = address;
            Type = type;
        }

        public Module getModule()
        {
            return module;
        }

        /// <summary>
        /// Builds the module class of this tag's type with the constructor taking exactly the
        /// given link arguments, trailing optional parameters left at their defaults. Returns null
        /// when there is no such class or constructor.
        /// </summary>
        protected Module createModule(params object[] link)
        {
            System.Type moduleClass;
            if (!Devices.Classes.TryGetValue(Type, out moduleClass))
                return null;

            foreach (ConstructorInfo ctor in moduleClass.GetConstructors().OrderBy(c => c.GetParameters().Length))
            {
                ParameterInfo[] parameters = ctor.GetParameters();
                if (parameters.Length < link.Length || parameters.Skip(link.Length).Any(p => !p.IsOptional))
                    continue;
                bool matches = true;
                for (int i = 0; i < link.Length; i++)
                    matches &= parameters[i].ParameterType.IsInstanceOfType(link[i]);
                if (!matches)
                    continue;

                object[] args = link.Concat(parameters.Skip(link.Length).Select(p => p.DefaultValue)).ToArray();
                try
                {
                    return (Module)ctor.Invoke(args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// The model name, or "Unknown" for a type no module class has; MainWindow offers such
        /// nodes only Delete and opens no panel for them.
        /// </summary>
        protected string Name()
        {
            return module == null ? "Unknown" : module.getName();
        }
    }
}
