// Stand-in for WMI, which Mono cannot reach on Linux: only what studycfg calls. It answers the one
// query that studycfg makes, the Caption of Win32_OperatingSystem, with this machine's own
// operating system name, and gives an empty result for any other class.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : ComponentModel.Component
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;

            if (!className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                return new ManagementObjectCollection(new ManagementObject[0]);
            }

            var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Caption", OperatingSystemName() } };

            return new ManagementObjectCollection(new[] { new ManagementObject(properties) });
        }

        /// <summary>
        /// PRETTY_NAME from /etc/os-release, e.g. Debian GNU/Linux 12 (bookworm); where there is
        /// none, the version string that the runtime gives.
        /// </summary>
        private static string OperatingSystemName()
        {
            const string osRelease = "/etc/os-release";
            const string prettyName = "PRETTY_NAME=";

            var line = File.Exists(osRelease) ? File.ReadAllLines(osRelease).FirstOrDefault(l => l.StartsWith(prettyName)) : null;

            return line != null ? line.Substring(prettyName.Length).Trim('"') : Environment.OSVersion.VersionString;
        }
    }

    public class ManagementObjectCollection : Collections.IEnumerable, IDisposable
    {
        private readonly ManagementObject[] objects;

        public ManagementObjectCollection(ManagementObject[] objects)
        {
            this.objects = objects;
        }

        public Collections.IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        public ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }
    }
}
