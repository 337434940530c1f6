/*
 * Checks how studycfg reports the refusals. For activate, restoreall and list, the announcement
 * goes to stdout, the refusal text goes to stderr, and the exit code is non-zero. A failed cancel
 * instead prints Error to stdout and exits with 1.
 */
namespace StudyCfg.Tests;

/// <summary>Every licence command reaches the activation stand-in, which always refuses.</summary>
public class LicenseTests
{
    [Theory]
    [InlineData("activate", "T1", "Activating license: T1", "refused to activate token T1")]
    [InlineData("restoreall", "x", "Restoring licenses ...", "refused to restore the licenses")]
    [InlineData("list", null, "", "refused to list the installations")]
    public void RefusedCommandsEndNonZero(string subCommand, string? argument, string printed, string refusal)
    {
        using var studycfg = new StudyCfgRun();
        // list takes no token, so a null argument in the data leaves it off the command line.
        var args = argument == null ? new[] { "license", subCommand } : new[] { "license", subCommand, argument };
        var (exitCode, output, error) = studycfg.Run(args);
        Assert.NotEqual(0, exitCode);
        Assert.Equal(printed, output.Trim());
        Assert.Contains(refusal, error);
    }

    [Fact]
    public void FailedCancelPrintsErrorAndEndsNonZero()
    {
        using var studycfg = new StudyCfgRun();
        var (exitCode, output, _) = studycfg.Run("license", "cancel", "T2");
        Assert.Equal(1, exitCode);
        Assert.Equal(new[] { "Cancelling license: T2", "Error" }, output.Trim().Split('\n'));
    }
}
