/*
 * Raised when a variable's scope prefix differs from the one it requires.
 */
using System;

namespace StudyCfg
{
    public class InvalidScope : Exception
    {
        public InvalidScope(string scope) : base("Invalid scope: " + scope)
        {
        }
    }
}
