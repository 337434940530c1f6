/*
 * Collects diagnostic data about the installed study software and prints it as one XML document.
 * It gathers matching uninstall registry entries, the OS caption from WMI, matching processes and
 * services, per-application install folders and versions, and the hashes and assembly identities
 * of known executables. Install folders come from registry values first and fall back to the
 * folder of a running process, so the process list has to be built before the folders are
 * resolved. Failures while probing a single process or file are swallowed, so one unreadable item
 * does not stop the report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace StudyCfg
{
    internal class SysInfoCommand : Command
    {
        public SysInfoCommand()
        {
            this.Name = "sysinfo";
        }

        public override bool Execute()
        {

            var installationList = new List<InstallationInfo>();

            // Only the WOW6432Node branch is read, so entries registered only in the native 64-bit
            // uninstall key are not listed.
            var uninstallKeyPath = @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

            // Returns null when the key is absent, as on a 32-bit system; no entries are then read.
            var uninstallKey = Registry.LocalMachine.OpenSubKey(uninstallKeyPath);

            var uninstallSubKeys = uninstallKey?.GetSubKeyNames() ?? new string[0];

            foreach (var subKey in uninstallSubKeys)
            {
                var uninstallSubKey = uninstallKey.OpenSubKey(subKey);

                bool spotted = false;
                // ProductCode is the subkey name rather than a registry value; absent values stay
                // null.
                var item = new InstallationInfo()
                {
                    Publisher = (string)uninstallSubKey.GetValue("Publisher"), 
                    DisplayName = (string)uninstallSubKey.GetValue("DisplayName"), 
                    InstallDate = (string)uninstallSubKey.GetValue("InstallDate"), 
                    InstallLocation = (string)uninstallSubKey.GetValue("InstallLocation"),
                    DisplayVersion = (string)uninstallSubKey.GetValue("DisplayVersion"),
                    ProductCode = subKey
                };
                // Closed as soon as its values are copied, so only the parent key stays open
                // during the loop.
                uninstallSubKey.Close();

                // An entry is kept when its publisher contains sanako in any case, or its display
                // name equals sanako examination module ignoring case; a null publisher or name
                // simply does not match.
                if (item.Publisher != null && item.Publisher.ToLower().Contains("sanako"))
                {
                    spotted = true;
                }

                if (item.DisplayName != null && item.DisplayName.ToLower() == "sanako examination module")
                {
                    spotted = true;
                }

                if (spotted)
                {
                    installationList.Add(item);
                }
            }

            // Closed only after all subkeys are read, because each subkey is opened from it.
            uninstallKey?.Close();


            object osObject;
            // Only the first WMI result is used; if there is none, osObject stays null and the
            // report shows Unknown.
            using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (var results = searcher.Get())
            {
                osObject = results.Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
            }

            // Lowercase names used to select both processes and services.
            var processNames = new List<string> { "studyserver", "studyhelper", "sanakostudyhelper", "tutor", "student", "licenses", "helper" };

            // Processes whose name is in processNames are kept, and so are those whose file
            // company contains sanako.
            var processes = Process.GetProcesses().ToList().Where(p => {
                // ProcessName carries no .exe extension, so a process started from Student.exe
                // matches as student.
                if (processNames.Contains(p.ProcessName.ToLower()))
                {
                    return true;
                }
                else
                {
                    try
                    {
                        // Reading MainModule of a protected process or one of the other bitness
                        // throws, and so does a null CompanyName here; both are caught and the
                        // process is left out.
                        var isSanako = p.MainModule?.FileVersionInfo.CompanyName.ToLower().Contains("sanako");

                        // isSanako is a nullable bool, so null from a missing main module counts
                        // as no match.
                        if (isSanako == true)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }


                return false;
            }).ToList();


            List<StudyProcess> studyProcesses = new List<StudyProcess>();

            processes.ForEach(p => {
                // If MainModule throws, path stays null while the version and company keep their
                // empty defaults; if it succeeds, those two can still be null for a file without
                // version data.
                String path = null;

                String fileVersion = "";
                String company = "";
                String startTime = "";

                try
                {
                    path = p.MainModule.FileName;
                    fileVersion = p.MainModule?.FileVersionInfo.FileVersion;
                    company = p.MainModule?.FileVersionInfo.CompanyName;
                }
                catch (Exception)
                {
                }

                // StartTime throws for processes this tool cannot open; it then stays empty.
                try
                {
                    // The round-trip O format keeps full precision and the local time zone offset.
                    startTime = string.Format("{0:O}", p.StartTime);
                }
                catch (Exception)
                {
                }

                // Path falls back to StartInfo.FileName and then to an empty string, so later
                // EndsWith calls never see null.
                studyProcesses.Add(new StudyProcess() 
                {  
                    Id = p.Id, 
                    Name = p.ProcessName, 
                    Path = path ?? p.StartInfo.FileName ?? "",
                    FileVersion = fileVersion, 
                    Company = company, 
                    StartTime = startTime
                });
            });

            // Services match when the name contains sanako or equals one of processNames, both
            // ignoring case. Status and start type are stored as their enum names, such as Running
            // or Automatic.
            var services = ServiceController.GetServices().Where(s => s.ServiceName.ToLower().Contains("sanako") || processNames.Contains(s.ServiceName.ToLower())).Select(s => {
                return new StudyService()
                {
                    DisplayName = s.DisplayName,
                    ServiceName = s.ServiceName,
                    Status = s.Status.ToString(),
                    StartType = s.StartType.ToString()
                };
            }).ToList();


            // Full paths of the files to hash and inspect, added only for folders that were found.
            var assemblies = new List<string>();


            
            // Registry.GetValue returns the empty default when the value is absent but null when
            // the key is missing, so IsNullOrEmpty below handles both cases.
            var instFolderStudent = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Student\Settings", "InstallFolder", "");
            var instFolderTutor = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Tutor\Settings", "InstallFolder", "");
            var instFolderServer = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Study Server", "InstallFolder", "");
            // The license folder has no process fallback and appears only when its registry value
            // exists.
            var instFolderLicense = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Licenses", "InstallFolder", "");
            var instFolderHelper = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Helper", "InstallFolder", "");



            // The fallback takes the first process named student, or whose path ends in
            // student.exe. Example: path C:\Apps\Study\Student.exe yields C:\Apps\Study. An empty
            // path makes GetParent throw, which is caught and leaves the folder empty.
            if (string.IsNullOrEmpty(instFolderStudent))
            {
                var studyProcess = studyProcesses.Where(x =>  x.Name.ToLower() == "student" ||  x.Path.ToLower().EndsWith("student.exe")).FirstOrDefault();

                if (studyProcess != null)
                {
                    try
                    {
                        instFolderStudent = Directory.GetParent(studyProcess.Path).FullName;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (string.IsNullOrEmpty(instFolderTutor))
            {
                var studyProcess = studyProcesses.Where(x => x.Name.ToLower() == "tutor" || x.Path.ToLower().EndsWith("tutor.exe")).FirstOrDefault();

                if (studyProcess != null)
                {
                    try
                    {
                        instFolderTutor = Directory.GetParent(studyProcess.Path).FullName;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Same fallback for the server: the process name studyserver, or a path ending in
            // studyserver.exe.
            if (string.IsNullOrEmpty(instFolderServer))
            {
                var studyProcess = studyProcesses.Where(x => x.Name.ToLower() == "studyserver" || x.Path.ToLower().EndsWith("studyserver.exe")).FirstOrDefault();

                if (studyProcess != null)
                {
                    try
                    {
                        instFolderServer = Directory.GetParent(studyProcess.Path).FullName;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The path test matches any name ending in helper.exe, including studyhelper.exe and
            // sanakostudyhelper.exe, while the name test accepts only studyhelper.
            if (string.IsNullOrEmpty(instFolderHelper))
            {
                var studyProcess = studyProcesses.Where(x => x.Name.ToLower() == "studyhelper" || x.Path.ToLower().EndsWith("helper.exe")).FirstOrDefault();

                if (studyProcess != null)
                {
                    try
                    {
                        instFolderHelper = Directory.GetParent(studyProcess.Path).FullName;
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            // One entry per folder found. Version and date are always read from the registry, even
            // when the folder came from a process, so they can then be empty.
            var appRegistrations = new List<ApplicationRegistry>();

            // Each folder contributes fixed file names; files that do not exist are filtered out
            // before hashing.
            if (!string.IsNullOrEmpty(instFolderStudent))
            {
                assemblies.Add(Path.Combine(instFolderStudent, "student.exe"));
                assemblies.Add(Path.Combine(instFolderStudent, "cmc.dll"));

                appRegistrations.Add(new ApplicationRegistry()
                {
                    AppName = "Student",
                    InstallFolder = instFolderStudent,
                    InstallVersion = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Student\Settings", "InstallVersion", ""),
                    InstallDate = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Student\Settings", "InstallDate", "")
                });
            }

            if (!string.IsNullOrEmpty(instFolderTutor))
            {
                assemblies.Add(Path.Combine(instFolderTutor, "tutor.exe"));
                assemblies.Add(Path.Combine(instFolderTutor, "tutorplayer.exe"));
                assemblies.Add(Path.Combine(instFolderTutor, "cmc.dll"));

                appRegistrations.Add(new ApplicationRegistry()
                {
                    AppName = "Tutor",
                    InstallFolder = instFolderTutor,
                    InstallVersion = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Tutor\Settings", "InstallVersion", ""),
                    InstallDate = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Study\Tutor\Settings", "InstallDate", "")
                });
            }

            if (!string.IsNullOrEmpty(instFolderLicense))
            {
                assemblies.Add(Path.Combine(instFolderLicense, "licenses.exe"));

                appRegistrations.Add(new ApplicationRegistry()
                {
                    AppName = "LicenseManager",
                    InstallFolder = instFolderLicense,
                    InstallVersion = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Licenses", "InstallVersion", ""),
                    InstallDate = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Licenses", "InstallDate", "")
                });
            }

            if (!string.IsNullOrEmpty(instFolderServer))
            {
                assemblies.Add(Path.Combine(instFolderServer, "StudyServer.exe"));
                assemblies.Add(Path.Combine(instFolderServer, "cmc.dll"));

                appRegistrations.Add(new ApplicationRegistry()
                {
                    AppName = "Server",
                    InstallFolder = instFolderServer,
                    InstallVersion = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Study Server", "InstallVersion", ""),
                    InstallDate = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Study Server", "InstallDate", "")
                });
            }

            if (!string.IsNullOrEmpty(instFolderHelper))
            {
                assemblies.Add(Path.Combine(instFolderHelper, "helper.exe"));

                appRegistrations.Add(new ApplicationRegistry()
                {
                    AppName = "Helper",
                    InstallFolder = instFolderHelper,
                    InstallVersion = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Helper", "InstallVersion", ""),
                    InstallDate = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\WOW6432Node\Sanako\Shared Components\Helper", "InstallDate", "")
                });
            }

            // Each existing file gets a lowercase hex SHA-256 of its bytes, 64 characters with the
            // dashes from BitConverter removed; a read failure leaves the hash empty. A path added
            // twice, such as cmc.dll when student and tutor share a folder, is reported twice.
            var studyAssemblies = assemblies.Where(p => File.Exists(p)).Select(p =>
            {
                var hash = "";
                try
                {
                    try
                    {
                        using (FileStream fs = File.OpenRead(p))
                            hash = BitConverter.ToString(SHA256.Create().ComputeHash(fs)).Replace("-", "").ToLower();
                    }
                    catch (Exception)
                    {
                    }

                    // Throws for files that are not managed assemblies, which yields an Unknown
                    // entry that keeps the hash.
                    var assemblyName = AssemblyName.GetAssemblyName(p);

                    // FileVersion and ProductVersion both hold the assembly version, not the
                    // file's version resource.
                    return new StudyAssembly() { Name = assemblyName.Name, Path = p, FileVersion = assemblyName.Version.ToString(), ProductVersion = assemblyName.Version.ToString(), FullName = assemblyName.FullName, ProcessorArchitecture = assemblyName.ProcessorArchitecture.ToString(), Hash = hash };
                }
                catch(Exception)
                {
                    // Native executables and other non-assembly files keep their hash but get
                    // Unknown values and no full name or architecture.
                    return new StudyAssembly() { Name = "Unknown", Path = p, FileVersion = "Unknown", ProductVersion = "Unknown", Hash = hash };
                }
            }).ToList();

            // Platform and version come from Environment.OSVersion, and the friendly name comes
            // from the WMI caption, or Unknown when none was found.
            Console.WriteLine(XmlUtil.Serialize(new SysInfoOutput()
            {
                OperatingSystem = new OperatingSystemInfo()
                {
                    Platform = Environment.OSVersion.Platform.ToString(),
                    Version = Environment.OSVersion.Version.ToString(),
                    Name = Environment.OSVersion.VersionString,
                    FriendlyName = osObject != null ? osObject.ToString() : "Unknown"
                },
                Deployments = installationList,
                Processes = studyProcesses,
                Services = services,
                AppRegistrations = appRegistrations,
                Assemblies = studyAssemblies
            }));

            // Returns true even when nothing was found; the report then has empty sections.
            return true;
        }
    }
}
