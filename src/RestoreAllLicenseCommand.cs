/*
 * Restores licenses through SimpleActivationTool and always reports success.
 */
using System;
using Sanako.SimpleActivationTool;

namespace StudyCfg
{
    internal class RestoreAllLicenseCommand : Command
    {
        public RestoreAllLicenseCommand()
        {
            this.Name = "restoreall";
        }

        public override bool Execute()
        {
            // With no argument after restoreall, indexing throws IndexOutOfRangeException before
            // anything is printed.
            var token = Arguments[0].Trim();

            Console.WriteLine("Restoring licenses ...");

            var tool = new SimpleActivationTool();


            tool.RestoreLicenses();

            return true;
        }

    }
}
