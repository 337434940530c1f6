using System.Xml.Linq;

namespace StudyCfg.Tests;

/// <summary>service start|stop|restart against the stand-in service manager.</summary>
public class ServiceTests
{
    private static string? Status(XElement sysInfo, string serviceName) =>
        sysInfo.Element("Services")!.Elements("Service")
            .Single(s => string.Equals(s.Element("ServiceName")!.Value, serviceName, StringComparison.OrdinalIgnoreCase))
            .Element("Status")?.Value;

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
        Assert.Equal("Starting service: StudyServer", studycfg.Run("service", "start", "studyserver").Output.Trim());

        studycfg.Run("service", "start", "helper");
        Assert.Equal("Restarting service: SanakoStudyHelper", studycfg.Run("service", "restart", "helper").Output.Trim());

        var sysInfo = studycfg.SysInfo();
        Assert.Equal("Running", Status(sysInfo, "StudyServer"));
        Assert.Equal("Running", Status(sysInfo, "SanakoStudyHelper"));
    }

    [Fact]
    public void StoppingAStoppedServicePrintsTheFailure()
    {
        using var studycfg = new StudyCfgRun();
        var (exitCode, output, _) = studycfg.Run("service", "stop", "SanakoStudyHelper");
        Assert.Equal(0, exitCode);
        Assert.Contains("System.InvalidOperationException", output);
        Assert.Equal("Stopped", Status(studycfg.SysInfo(), "SanakoStudyHelper"));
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
