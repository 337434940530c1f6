/*
 * Drives the service commands through StudyCfgRun and checks the result in the Services section
 * that sysinfo prints, whose Status follows the value the stub service manager keeps in the
 * registry copy. Each test gets a fresh copy, in which StudyServer starts Running and
 * SanakoStudyHelper starts Stopped, so every command acts on a known state.
 */
using System.Xml.Linq;

namespace StudyCfg.Tests;

/// <summary>service start|stop|restart against the stand-in service manager.</summary>
public class ServiceTests
{
    /// <summary>
    /// Finds the one Service element whose ServiceName matches case-insensitively; Single fails the
    /// test when none or several match, and a missing Status element gives null.
    /// </summary>
    private static string? Status(XElement sysInfo, string serviceName) =>
        sysInfo.Element("Services")!.Elements("Service")
            .Single(s => string.Equals(s.Element("ServiceName")!.Value, serviceName, StringComparison.OrdinalIgnoreCase))
            .Element("Status")?.Value;

    /// <summary>
    /// Drops stderr and trims stdout, so a whole run compares against a single (exit code, line)
    /// tuple.
    /// </summary>
    private static (int, string) Done((int ExitCode, string Output, string Error) run) => (run.ExitCode, run.Output.Trim());

    [Fact]
    public void StopIsSeenBySysinfo()
    {
        using var studycfg = new StudyCfgRun();
        Assert.Equal("Running", Status(studycfg.SysInfo(), "StudyServer"));

        var (exitCode, output, _) = studycfg.Run("service", "stop", "server");
        Assert.Equal(0, exitCode);
        Assert.Equal("Stopping service: StudyServer", output.Trim());
        Assert.Equal("Stopped", Status(studycfg.SysInfo(), "StudyServer"));
    }

    [Fact]
    public void StartAndRestartLeaveServicesRunning()
    {
        using var studycfg = new StudyCfgRun();
        studycfg.Run("service", "stop", "server");
        Assert.Equal((0, "Starting service: StudyServer"), Done(studycfg.Run("service", "start", "studyserver")));

        // The helper is stopped: restart only starts it. The server is running: restart stops and starts it.
        Assert.Equal((0, "Restarting service: SanakoStudyHelper"), Done(studycfg.Run("service", "restart", "helper")));
        Assert.Equal((0, "Restarting service: StudyServer"), Done(studycfg.Run("service", "restart", "server")));

        var sysInfo = studycfg.SysInfo();
        Assert.Equal("Running", Status(sysInfo, "StudyServer"));
        Assert.Equal("Running", Status(sysInfo, "SanakoStudyHelper"));
    }

    [Fact]
    public void FailuresArePrintedAndEndNonZero()
    {
        using var studycfg = new StudyCfgRun();
        // Stopping the already stopped helper throws InvalidOperationException. It is printed to
        // stdout, the exit code is 1, and the status stays Stopped.
        var (exitCode, output, _) = studycfg.Run("service", "stop", "SanakoStudyHelper");
        Assert.Equal(1, exitCode);
        Assert.Contains("System.InvalidOperationException", output);
        Assert.Equal("Stopped", Status(studycfg.SysInfo(), "SanakoStudyHelper"));

        // Deleting the folder that holds the helper key's values.xml removes that key from Mono's
        // store, so opening it fails and start reports the service as not found.
        Directory.Delete(Path.GetDirectoryName(studycfg.ValuesFile(@"SYSTEM\CurrentControlSet\Services\SanakoStudyHelper"))!, true);
        (exitCode, output, _) = studycfg.Run("service", "start", "helper");
        Assert.Equal(1, exitCode);
        Assert.Contains("was not found", output);
    }

    [Fact]
    public void UsageAndUnknownServiceName()
    {
        using var studycfg = new StudyCfgRun();
        Assert.Equal("Usage: studycfg service <command>", studycfg.Run("service").Output.Trim());

        var (exitCode, output, error) = studycfg.Run("service", "start", "nosuch");
        Assert.NotEqual(0, exitCode);
        Assert.Contains("Unknown service name", error);
        Assert.DoesNotContain("Starting service", output);
    }
}
