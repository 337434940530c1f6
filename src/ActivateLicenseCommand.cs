/*
 * Activates the license token given as the first argument, after trimming, through
 * SimpleActivationTool, and always reports success.
 */
using System;
using Sanako.SimpleActivationTool;

namespace StudyCfg
{
    internal class ActivateLicenseCommand : Command
    {
        public ActivateLicenseCommand()
        {
            this.Name = "activate";
        }

        public override bool Execute()
        {
            // With no argument after activate, indexing throws IndexOutOfRangeException before
            // anything is printed.
            var token = Arguments[0].Trim();

            Console.WriteLine("Activating license: " + token);

            var tool = new SimpleActivationTool();


            tool.ActivateToken(token);

            return true;
        }
    }
}
