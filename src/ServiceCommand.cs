/*
 * Passes the remaining arguments to the RestartServiceCommand, StopServiceCommand or
 * StartServiceCommand instance whose name matches, and returns that command's result.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace StudyCfg
{
    internal class ServiceCommand : Command
    {
        public ServiceCommand()
        {
            Name = "service";
        }


        public override void Help()
        {
            Console.WriteLine("Usage: studycfg service <command>");
        }

        public override bool Execute()
        {

            var subCommands = new List<Command>() { new RestartServiceCommand(), new StopServiceCommand(), new StartServiceCommand() };

            Command subCommand = null;

            try
            {
                // An empty argument list prints usage and returns false; an unknown subcommand
                // name still throws CommandNotFound to the caller.
                subCommand = ParseCommand(subCommands, Arguments);
            } catch(EmptyCommandArguments)
            {
                this.Help();
                return false;
            }

            return subCommand.Execute();
        }
    }
}
