using System.Diagnostics;

namespace StudyCfg.Tests;

/// <summary>
/// Runs the built studycfg.exe under mono as a user does, with MONO_REGISTRY_PATH pointed at a
/// scratch folder of its own that is deleted on Dispose.
/// </summary>
internal sealed class StudyCfgRun : IDisposable
{
    public static readonly string Root = FindRoot();

    public string RegistryPath { get; } = Directory.CreateTempSubdirectory("studycfg-reg-").FullName;

    public (int ExitCode, string Output, string Error) Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(Root, "src", "bin", "Debug", "net48", "studycfg.exe"));
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        start.Environment["MONO_REGISTRY_PATH"] = RegistryPath;

        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(60_000), "studycfg did not exit");
        return (process.ExitCode, output, error.Result);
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
