/*
 * Cancels the license token given as the first argument and returns whether SimpleActivationTool's
 * CancelToken succeeded, printing a matching message.
 */
using System;
using System.Configuration;
using Sanako.SimpleActivationTool;

namespace StudyCfg
{
    internal class CancelLicenseCommand : Command
    {
        public CancelLicenseCommand()
        {
            this.Name = "cancel";
        }

        public override bool Execute()
        {

            // With no argument after cancel, indexing throws IndexOutOfRangeException before
            // anything is printed.
            var token = Arguments[0].Trim();

            Console.WriteLine("Cancelling license: " + token);

            var appSettings = ConfigurationManager.AppSettings;

            var tool = new SimpleActivationTool();

            // A false result prints Error and makes the whole command report failure.
            if (tool.CancelToken(token))
            {
                Console.WriteLine("License cancelled.");
                return true;
            }
            else
            {
                Console.WriteLine("Error");
                
                return false;
            }
        }

    }
}
