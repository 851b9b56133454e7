using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MixConfigurator.Modules;
using Module = MixConfigurator.Modules.Module;

namespace MixConfigurator
{
    /// <summary>
    /// The module classes by type byte, and BACnet model names mapped to type bytes.
    /// </summary>
    public static class Devices
    {
        const string modelNamePrefix = "eldaLio-B-";

        static Dictionary<byte, Type> classes;

        /// <summary>
        /// Every non-abstract module class by the type byte its own static getId() returns. Id 0
        /// (the plain bootloader base) is left out: 0 means "unspecified" to the callers.
        /// </summary>
        internal static Dictionary<byte, Type> Classes
        {
            get
            {
                if (classes == null)
                {
                    Dictionary<byte, Type> found = new Dictionary<byte, Type>();
                    foreach (Type t in typeof(Module).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Module)) && !t.IsAbstract).OrderBy(t => t.FullName))
                    {
                        object id = StaticCall(t, "getId");
                        if (id is byte && (byte)id != 0 && !found.ContainsKey((byte)id))
                            found.Add((byte)id, t);
                    }
                    classes = found;
                }
                return classes;
            }
        }

        /// <summary>
        /// getStaticString() of every module class that is not a bootloader, with its type byte.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, byte>> Names
        {
            get
            {
                return from c in Classes
                       where !c.Value.Name.EndsWith("Bootloader") && StaticCall(c.Value, "getStaticString") is string
                       orderby c.Key
                       select new KeyValuePair<string, byte>((string)StaticCall(c.Value, "getStaticString"), c.Key);
            }
        }

        static object StaticCall(Type t, string method)
        {
            MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return m == null ? null : m.Invoke(null, null);
        }

        /// <summary>
        /// A model name is "eldaLio-B-" and the module's name, with a variant suffix for some
        /// ("eldaLio-B-LP-HC"). The longest module name the model name starts with gives the type
        /// byte; 0 when none matches.
        /// </summary>
        public static byte GetDeviceId(string deviceName)
        {
            if (deviceName == null)
                return 0;
            string name = deviceName.StartsWith(modelNamePrefix) ? deviceName.Substring(modelNamePrefix.Length) : deviceName;

            KeyValuePair<string, byte> match = Names.Where(n => name.StartsWith(n.Key)).OrderByDescending(n => n.Key.Length).FirstOrDefault();
            return match.Value;
        }
    }
}
