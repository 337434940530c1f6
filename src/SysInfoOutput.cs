/*
 * Data shapes for the XML report. SysInfoOutput is the root, written as a SysInfo element with no
 * namespace, and holds one list per section. Each item class has an XmlType name that becomes the
 * element name of its list entries, for example Process inside Processes. XmlSerializer leaves out
 * null properties, so unset fields do not appear.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace StudyCfg
{
    [XmlType("SysInfo", Namespace = "")]
    public class SysInfoOutput
    {
        public OperatingSystemInfo OperatingSystem { get; set; }
        public List<InstallationInfo> Deployments { get; set; }
        public List<StudyProcess> Processes { get; set; }
        public List<StudyService> Services { get; set; }
        public List<StudyAssembly> Assemblies { get; set; }
        /// <summary>
        /// Only this list starts non-null, so AppRegistrations always appears in the output even if
        /// it is never assigned.
        /// </summary>
        public List<ApplicationRegistry> AppRegistrations { get; set; } = new List<ApplicationRegistry>();
    }

    /// <summary>
    /// For files that are not managed assemblies, FullName and ProcessorArchitecture stay unset.
    /// </summary>
    [XmlType("Assembly")]
    public class StudyAssembly
    {
        public string Name { get; set; }
        
        public string FullName { get; set;}
        
        public string ProcessorArchitecture { get; set; }
        
        public string Path { get; set; }
        public string FileVersion { get; set; }
        public string ProductVersion { get; set; }
        /// <summary>
        /// The lowercase hex SHA-256 of the file, or empty if it could not be read.
        /// </summary>
        public string Hash { get; set; }
    }

    [XmlType("Service")]
    public class StudyService
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The service controller's enum names, stored as text.
        /// </summary>
        public string StartType { get; set; }
    }
    [XmlType("Installation")]
    public class InstallationInfo
    {
        public string DisplayName { get; set; }
        public string InstallLocation { get; set; }
        public string InstallDate { get; set; }
        public string DisplayVersion { get; set; }
        public string Publisher { get; set; }
        /// <summary>
        /// Holds the uninstall subkey name, not a registry value.
        /// </summary>
        public string ProductCode { get; set; }
        public string UpgradeCode { get; set; }
    }

    [XmlType("ApplicationRegistry")]
    public class ApplicationRegistry
    {
        /** Student / Tutor / Helper / Server / LicenseManager **/
        public string AppName { get; set; }
        public string InstallFolder { get; set; }
        public string InstallVersion { get; set; }
        public string InstallDate { get; set; }
    }

    [XmlType("OperatingSystem")]
    public class OperatingSystemInfo
    {
        public string Platform { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string Version { get; set; }
        public string PSVersion { get; set; }
    }

    [XmlType("Process")]
    public class StudyProcess
    {
        public string Name { get; set; }
        /// <summary>
        /// The process start time in round-trip format, or empty when it cannot be read.
        /// </summary>
        public string StartTime { get; set; }
        public string Path { get; set; }
        public int Id { get; set; }
        public string Company { get; set; }
        public string FileVersion { get; set; }
        public string ProductVersion { get; set; }
        public string UserName { get; set; }
    }
}
