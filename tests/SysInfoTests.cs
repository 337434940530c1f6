/*
 * Checks the XML that sysinfo prints against the registry copy made for each test, sometimes after
 * editing or deleting keys in that copy first. One test reads the report as copied: installations,
 * both services, the five app registrations in order, and an operating-system name. The other
 * tests delete the 32-bit Uninstall key, or point the student InstallFolder at a temporary folder
 * holding a copy of studycfg.exe. One removes that value while a process named student runs, and
 * each checks how the matching sections change.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace StudyCfg.Tests;

/// <summary>sysinfo over the stand-in registry, service manager and WMI.</summary>
public class SysInfoTests
{
    private const string StudentSettings = @"Software\WOW6432Node\Sanako\Study\Student\Settings";

    [Fact]
    public void ReportsInstallsServicesAndRegistrations()
    {
        using var studycfg = new StudyCfgRun();
        var sysInfo = studycfg.SysInfo();

        var deployments = sysInfo.Element("Deployments")!.Elements("Installation").Select(i => i.Element("DisplayName")!.Value).ToList();
        Assert.Equal(2, deployments.Count);
        Assert.Contains("Sanako Examination Module", deployments);
        Assert.Contains(sysInfo.Element("Deployments")!.Elements("Installation"), i => i.Element("Publisher")!.Value.Contains("Sanako"));
        Assert.DoesNotContain("Plain Text Editor", deployments);

        var services = sysInfo.Element("Services")!.Elements("Service").ToDictionary(s => s.Element("ServiceName")!.Value.ToLowerInvariant());
        Assert.Equal(new[] { "Running", "Automatic" }, new[] { services["studyserver"].Element("Status")!.Value, services["studyserver"].Element("StartType")!.Value });
        Assert.Equal(new[] { "Stopped", "Manual" }, new[] { services["sanakostudyhelper"].Element("Status")!.Value, services["sanakostudyhelper"].Element("StartType")!.Value });

        Assert.Equal(new[] { "Student", "Tutor", "LicenseManager", "Server", "Helper" },
            sysInfo.Element("AppRegistrations")!.Elements("ApplicationRegistry").Select(a => a.Element("AppName")!.Value));

        var friendlyName = sysInfo.Element("OperatingSystem")!.Element("FriendlyName")!.Value;
        Assert.NotEqual("Unknown", friendlyName);
        Assert.NotEmpty(friendlyName);
    }

    [Fact]
    public void ReportsWithoutThe32BitUninstallKey()
    {
        using var studycfg = new StudyCfgRun();
        // With the WOW6432Node Uninstall key gone, sysinfo still exits 0 and reports both
        // services, and only Deployments comes out empty.
        Directory.Delete(Path.GetDirectoryName(studycfg.ValuesFile(@"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"))!, true);

        var sysInfo = studycfg.SysInfo();
        Assert.Empty(sysInfo.Element("Deployments")!.Elements());
        Assert.Equal(2, sysInfo.Element("Services")!.Elements("Service").Count());
    }

    [Fact]
    public void HashesManagedFilesInTheInstallFolder()
    {
        using var studycfg = new StudyCfgRun();
        var folder = Directory.CreateTempSubdirectory("studycfg-student-").FullName;
        try
        {
            var student = Path.Combine(folder, "student.exe");
            // The copy is the single managed file in the folder. Its Name is the assembly's own
            // name, studycfg, not the file name student.exe, and the reported Hash must be the
            // lowercase hex SHA-256 of that copy.
            File.Copy(StudyCfgRun.Exe, student);
            studycfg.WriteValue(StudentSettings, "InstallFolder", folder);

            var assembly = Assert.Single(studycfg.SysInfo().Element("Assemblies")!.Elements("Assembly"));
            Assert.Equal("studycfg", assembly.Element("Name")!.Value);
            Assert.Equal(student, assembly.Element("Path")!.Value);
            Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(student))), assembly.Element("Hash")!.Value);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void RunningStudentProcessGivesTheMissingInstallFolder()
    {
        using var studycfg = new StudyCfgRun();
        var folder = Directory.CreateTempSubdirectory("studycfg-student-").FullName;
        var student = Path.Combine(folder, "student");
        // A copy of /bin/sleep named student, run for 60 seconds, gives a live process called
        // student whose executable sits in the temporary folder.
        File.Copy("/bin/sleep", student);
        using var process = Process.Start(student, "60");
        try
        {
            // With InstallFolder removed, the Student registration's InstallFolder must still
            // equal the folder of the running student process.
            studycfg.WriteValue(StudentSettings, "InstallFolder", null);
            var sysInfo = studycfg.SysInfo();

            var listed = sysInfo.Element("Processes")!.Elements("Process").Single(p => p.Element("Id")!.Value == process.Id.ToString());
            Assert.Equal("student", listed.Element("Name")!.Value);
            Assert.Equal(student, listed.Element("Path")!.Value);
            var registration = sysInfo.Element("AppRegistrations")!.Elements("ApplicationRegistry").First(a => a.Element("AppName")!.Value == "Student");
            Assert.Equal(folder, registration.Element("InstallFolder")!.Value);
        }
        finally
        {
            // Killing and waiting here ends the sleep process even when an assertion fails, and
            // does so before its folder is deleted.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}
