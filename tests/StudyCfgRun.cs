using System.Diagnostics;
using System.Xml.Linq;

namespace StudyCfg.Tests;

/// <summary>
/// Runs the built studycfg.exe under mono as a user does, with MONO_REGISTRY_PATH pointed at a
/// fresh copy of the stand-in registry (stubs/registry) that is deleted on Dispose.
/// </summary>
internal sealed class StudyCfgRun : IDisposable
{
    public static readonly string Root = FindRoot();

    public static readonly string Exe = Path.Combine(Root, "src", "bin", "Debug", "net48", "studycfg.exe");

    public string RegistryPath { get; } = Directory.CreateTempSubdirectory("studycfg-reg-").FullName;

    public StudyCfgRun() => CopyTree(Path.Combine(Root, "stubs", "registry", "LocalMachine"), Path.Combine(RegistryPath, "LocalMachine"));

    /// <summary>The values.xml file of an HKLM key in the store, which Mono keeps in lower case.</summary>
    public string ValuesFile(string key) =>
        Path.Combine(RegistryPath, "LocalMachine", Path.Combine(key.ToLowerInvariant().Split('\\')), "values.xml");

    public string? ReadValue(string key, string name) =>
        XDocument.Load(ValuesFile(key)).Root!.Elements("value").FirstOrDefault(v => (string?)v.Attribute("name") == name)?.Value;

    /// <summary>Sets a string value in the store, or removes it where value is null.</summary>
    public void WriteValue(string key, string name, string? value)
    {
        var values = XDocument.Load(ValuesFile(key));
        values.Root!.Elements("value").Where(v => (string?)v.Attribute("name") == name).Remove();
        if (value != null)
        {
            values.Root.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value));
        }
        values.Save(ValuesFile(key));
    }

    public XElement SysInfo()
    {
        var (exitCode, output, error) = Run("sysinfo");
        Assert.True(exitCode == 0, error);
        return XElement.Parse(output);
    }

    /// <summary>
    /// Mono now and then hangs in Environment.Exit after a registry write, its flush timer's thread
    /// starting as the runtime shuts down; such a run is killed and made again on the registry as
    /// it was before.
    /// </summary>
    public (int ExitCode, string Output, string Error) Run(params string[] args)
    {
        var before = Directory.CreateTempSubdirectory("studycfg-before-").FullName;
        CopyTree(RegistryPath, before);
        try
        {
            for (var attempt = 1; ; attempt++)
            {
                var last = attempt == 3;
                var run = RunOnce(args, last ? 60_000 : 15_000);
                if (run != null)
                {
                    return run.Value;
                }
                Assert.False(last, "studycfg did not exit");
                Directory.Delete(RegistryPath, true);
                CopyTree(before, RegistryPath);
            }
        }
        finally
        {
            Directory.Delete(before, true);
        }
    }

    private (int ExitCode, string Output, string Error)? RunOnce(string[] args, int timeoutMilliseconds)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Exe);
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        start.Environment["MONO_REGISTRY_PATH"] = RegistryPath;

        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(timeoutMilliseconds))
        {
            process.Kill();
            return null;
        }
        return (process.ExitCode, output.Result, error.Result);
    }

    private static void CopyTree(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
    }

    public void Dispose() => Directory.Delete(RegistryPath, true);

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "studycfg.csproj")))
        {
            dir = dir.Parent ?? throw new InvalidOperationException("no src/studycfg.csproj above the tests");
        }
        return dir.FullName;
    }
}
