// Stand-in for another machine's registry, reached on Windows through RegistryKey.OpenRemoteBaseKey
// (not implemented by Mono). Each remote machine is a folder named after it (name or address, as
// typed) under the folder that the SUS_REMOTE_REGISTRY environment variable names, laid out as
// Mono stores a registry: <machine>/<hive>/<key path in lower case>/values.xml.
namespace Microsoft.Win32
{
    using System;
    using System.IO;
    using System.Xml;

    public enum RegistryHive
    {
        LocalMachine
    }

    public class RegistryKey
    {
        private readonly string sFolder;

        private RegistryKey(string sFolder)
        {
            this.sFolder = sFolder;
        }

        public static RegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName)
        {
            string sRoot = Environment.GetEnvironmentVariable("SUS_REMOTE_REGISTRY") ?? "";
            string sMachine = Path.Combine(sRoot, machineName);
            if (machineName.Length == 0 || machineName.IndexOfAny(new char[] {'/', '\\'}) != -1 || !Directory.Exists(sMachine))
                throw new IOException("The network path was not found.\r\n");
            return new RegistryKey(Path.Combine(sMachine, hKey.ToString()));
        }

        public RegistryKey OpenSubKey(string name)
        {
            string sKey = Path.Combine(sFolder, name.ToLowerInvariant().Replace('\\', '/'));
            return Directory.Exists(sKey) ? new RegistryKey(sKey) : null;
        }

        public RegistryKey OpenSubKey(string name, bool writable)
        {
            return OpenSubKey(name);
        }

        // Nothing is held open here, so there is nothing to release.
        public void Close()
        {
        }

        public object GetValue(string name)
        {
            string sValues = Path.Combine(sFolder, "values.xml");
            if (!File.Exists(sValues))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(sValues);
            foreach (XmlElement value in doc.DocumentElement.GetElementsByTagName("value"))
            {
                if (string.Equals(value.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase))
                    return value.GetAttribute("type") == "bytearray" ? (object)Convert.FromBase64String(value.InnerText) : value.InnerText;
            }
            return null;
        }
    }
}
