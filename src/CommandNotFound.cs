/*
 * Signals that no command in the searched list has the requested name.
 */
using System;

namespace StudyCfg
{
    public class CommandNotFound : Exception
    {
        public CommandNotFound(string commandName) : base("Command not found: " + commandName)
        {
        }
    }
}
