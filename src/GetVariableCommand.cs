/*
 * Prints one named setting read from HKLM keys under the WOW6432Node branch. The first argument is
 * the name, optionally prefixed by a scope and a colon. Each readable name demands one exact
 * scope, and a mismatch throws InvalidScope. A missing key or value prints an empty line or false
 * rather than failing.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace StudyCfg
{ 
    internal class GetVariableCommand : Command
    {

        public GetVariableCommand()
        {
            this.Name = "get";
        }

        public override bool Execute()
        {
            string variableScope = "*";
            var variableName = Arguments[0].Trim();

            // Splits on the first colon only: stm:LicenseSrvAddress gives scope stm and name
            // LicenseSrvAddress, while a:b:c gives scope a and name b:c. Without a colon the scope
            // stays *.
            if (variableName.Contains(":"))
            {
                var parts = variableName.Split(new char[] { ':' }, 2);
                variableScope = parts[0];
                variableName = parts[1];
            }
            
            // Names match ignoring case; classroom and unknown names print nothing, and Execute
            // returns true either way.
            switch (variableName.ToLower())
            {
                case "noexit":
                    GetNoExit(variableScope);
                    break;
                case "licensesrvaddress":
                    GetLicenseSrvAddress(variableScope);
                    break;
                case "classroom":
                    break;
            }

            return true;
        }

        private bool IsDefaultScope(string scope)
        {
            if (scope == "*")
            {
                return true;
            } else if (scope == "")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so STM or an unprefixed name with scope * is
        /// rejected.
        /// </summary>
        protected void RequireScope(string requiredScope, string currentScope)
        {
            if (requiredScope != currentScope)
            {
                throw new InvalidScope(currentScope);
            }
        }

        private void GetLicenseSrvAddress(string scope)
        {
            RequireScope("stm", scope);

            
            using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Sanako\Shared Components\STMService", false))
            {
                // A missing key or value prints an empty line.
                Console.WriteLine(registryHandle?.GetValue("LicenseSrvAddress")?.ToString() ?? "");
            }
        }

        private void GetNoExit(string scope)
        {
            RequireScope("student", scope);

            using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Sanako\Study\Student\Settings", false))
            {
                // 1, true or yes in any case print true; anything else, including a missing key or
                // value, prints false.
                string value = registryHandle?.GetValue("NoExit")?.ToString().ToLower();

                if (value != null && (value == "1" || value == "true" || value == "yes"))
                {
                    Console.WriteLine("true");
                }
                else
                {
                    Console.WriteLine("false");
                }
            }
           
        }


    }
}
