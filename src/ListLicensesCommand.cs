/*
 * Lists installations through SimpleActivationTool's GetInstallations and always reports success;
 * any arguments are ignored.
 */
using System.Configuration;
using Sanako.SimpleActivationTool;

namespace StudyCfg
{
    internal class ListLicensesCommand : Command
    {
        public ListLicensesCommand()
        {
            this.Name = "list";
        }

        public override bool Execute()
        {
            var appSettings = ConfigurationManager.AppSettings;

            var tool = new SimpleActivationTool();

            // Nothing is printed by this command itself, whatever the tool returns.
            tool.GetInstallations();

            return true;
        }
    }
}
