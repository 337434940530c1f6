using System.Collections.Generic;

namespace StudyCfg
{
    internal class LicenseCommand : Command
    {
        public LicenseCommand()
        {
            this.Name = "license";
        }

        /// <summary>
        /// Dispatches the remaining arguments to activate, cancel, restoreall or list. Unknown or
        /// missing subcommands propagate as exceptions; the subcommand's result is returned.
        /// </summary>
        public override bool Execute()
        {
            var subCommands = new List<Command>() { new ActivateLicenseCommand(), new CancelLicenseCommand(), new RestoreAllLicenseCommand(), new ListLicensesCommand() };

            return ParseCommand(subCommands, this.Arguments).Execute();
        }
    }
}
