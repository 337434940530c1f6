/*
 * Runs studycfg with no arguments, which prints the usage line and exits 0, and with an unknown
 * command, which names that command and exits 1.
 */
namespace StudyCfg.Tests;

public class CommandTests
{
    [Fact]
    public void NoArgumentsPrintsUsage()
    {
        using var studycfg = new StudyCfgRun();
        var (exitCode, output, _) = studycfg.Run();
        Assert.Equal(0, exitCode);
        Assert.Equal("Usage: studycfg <command> [parameters] <args>", output.Trim());
    }

    [Fact]
    public void UnknownCommandFails()
    {
        using var studycfg = new StudyCfgRun();
        var (exitCode, output, _) = studycfg.Run("nosuch");
        Assert.Equal(1, exitCode);
        Assert.Equal("Command not found: nosuch", output.Trim());
    }
}
