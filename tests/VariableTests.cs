/*
 * Runs get and set and checks both the printed value and the values.xml of the target keys in the
 * registry copy. One setting is a boolean, normalised to true or false and written under two value
 * names. Other tests reject a bad value and a scope that a setting does not allow. A classroom
 * value goes to the student, tutor and server keys when no scope is given, and only to the scoped
 * key otherwise.
 */
namespace StudyCfg.Tests;

/// <summary>get and set against the product's keys in the stand-in registry.</summary>
public class VariableTests
{
    private const string StudentSettings = @"Software\WOW6432Node\Sanako\Study\Student\Settings";
    private const string TutorSettings = @"Software\WOW6432Node\Sanako\Study\Tutor\Settings";
    private const string StudyServer = @"Software\WOW6432Node\Sanako\Shared Components\Study Server";

    [Fact]
    public void NoExitRoundTripsUnderBothNames()
    {
        using var studycfg = new StudyCfgRun();
        Assert.Equal(0, studycfg.Run("set", "student:noexit", "yes").ExitCode);
        // "yes" reads back as "true" and "0" as "false", and the first set writes the same text
        // under both NoExit and Fake exit.
        Assert.Equal("true", studycfg.Run("get", "student:noexit").Output.Trim());
        Assert.Equal("true", studycfg.ReadValue(StudentSettings, "NoExit"));
        Assert.Equal("true", studycfg.ReadValue(StudentSettings, "Fake exit"));

        studycfg.Run("set", "student:noexit", "0");
        Assert.Equal("false", studycfg.Run("get", "student:noexit").Output.Trim());
        Assert.Equal("false", studycfg.ReadValue(StudentSettings, "Fake exit"));
    }

    [Fact]
    public void NoExitRejectsBadValueAndMissingScope()
    {
        using var studycfg = new StudyCfgRun();
        var before = File.ReadAllText(studycfg.ValuesFile(StudentSettings));

        var (exitCode, output, _) = studycfg.Run("set", "student:noexit", "maybe");
        Assert.Equal(1, exitCode);
        Assert.Equal("Command failed: Invalid value: maybe", output.Trim());
        // A rejected value leaves the student values.xml text unchanged, so the value is checked
        // before anything is written.
        Assert.Equal(before, File.ReadAllText(studycfg.ValuesFile(StudentSettings)));

        (exitCode, output, _) = studycfg.Run("get", "noexit");
        Assert.Equal(1, exitCode);
        // Without a scope prefix the scope is reported as *, which noexit refuses.
        Assert.Equal("Command failed: Invalid scope: *", output.Trim());
    }

    [Fact]
    public void LicenseServerAddressRoundTripsUnderStmScopeOnly()
    {
        using var studycfg = new StudyCfgRun();
        Assert.Equal(0, studycfg.Run("set", "stm:licensesrvaddress", "127.0.0.1").ExitCode);
        Assert.Equal("127.0.0.1", studycfg.Run("get", "stm:licensesrvaddress").Output.Trim());

        var (exitCode, output, _) = studycfg.Run("set", "student:licensesrvaddress", "localhost");
        Assert.Equal(1, exitCode);
        Assert.Equal("Command failed: Invalid scope: student", output.Trim());
        // The refused student-scope set must leave the stm value from the first set untouched.
        Assert.Equal("127.0.0.1", studycfg.Run("get", "stm:licensesrvaddress").Output.Trim());
    }

    [Fact]
    public void ClassroomWritesAllKeysOrOnlyItsScope()
    {
        using var studycfg = new StudyCfgRun();
        Assert.Equal(0, studycfg.Run("set", "classroom", "ROOM1").ExitCode);
        Assert.Equal("ROOM1", studycfg.ReadValue(StudentSettings, "Server name"));
        Assert.Equal("ROOM1", studycfg.ReadValue(TutorSettings, "Server"));
        Assert.Equal("ROOM1", studycfg.ReadValue(StudyServer, "ServerName"));

        // With the tutor scope only the tutor key's Server changes, and the student and server
        // keys keep ROOM1.
        studycfg.Run("set", "tutor:classroom", "ROOM2");
        Assert.Equal("ROOM1", studycfg.ReadValue(StudentSettings, "Server name"));
        Assert.Equal("ROOM2", studycfg.ReadValue(TutorSettings, "Server"));
        Assert.Equal("ROOM1", studycfg.ReadValue(StudyServer, "ServerName"));
    }
}
