/*
 * Signals that command parsing was given an empty argument array.
 */
using System;

namespace StudyCfg
{
    public class EmptyCommandArguments : Exception
    {
        public EmptyCommandArguments() : base("Empty command arguments")
        {
        }
    }
}
