/*
 * Base type for every command, plus the lookup that routes an argument array to one of them.
 * ParseCommand matches the first argument against each Name, ignoring case, stores the remaining
 * arguments on the matched instance and returns it, so Execute must be called only after parsing.
 * Subclasses set Name in their constructors and override Execute and, optionally, Help.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StudyCfg
{
    internal class Command
    {
        public string Name { get; protected set; }
        public string[] Arguments { get; protected set; }
        public Parameter[] ParentParameters { get; protected set; }

        public Parameter[] Parameters { get; protected set; }

        /// <summary>
        /// The first argument is trimmed and compared ignoring case, and the first match in list
        /// order wins. Example: args {"Service","restart","helper"} selects service with Arguments
        /// {"restart","helper"}.
        /// </summary>
        public static Command ParseCommand(List<Command> commands, string[] args){
            if (args.Length == 0)
            {
                throw new EmptyCommandArguments();
            }

            var commandName = args[0].Trim();

            Command foundCommand = commands.Where(c => c.Name.ToLower() == commandName.ToLower()).FirstOrDefault();

            if (foundCommand == null)
            {
                throw new CommandNotFound(commandName);
            }

            // The matched instance itself is changed, so a list reused for a second parse keeps
            // only the latest arguments.
            foundCommand.Arguments = args.Skip(1).ToArray();

            return foundCommand;
        }

        /// <summary>
        /// Only CommandNotFound becomes false; EmptyCommandArguments still propagates to the
        /// caller.
        /// </summary>
        public static bool TryParseCommand(List<Command> commands, string[] args, out Command command){
            try
            {
                command = Command.ParseCommand(commands, args);
                return true;
            }
            catch(CommandNotFound)
            {
                command = null;
                return false;
            }
        }

        public virtual bool Execute()
        {
            return true;
        }

        public virtual void Help()
        {
            Console.WriteLine("Help not implemented for this command");
        }
    }
}
