/*
 * Raised when a setting value is outside the accepted spellings.
 */
using System;

namespace StudyCfg
{ 
    public class InvalidValue : Exception
    {
        public InvalidValue(string value) : base("Invalid value: " + value)
        {
        }
    }
}
