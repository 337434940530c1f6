/*
 * Writes a named setting into HKLM keys under the WOW6432Node branch. Arguments are the name,
 * optionally prefixed by a scope and a colon, and then the value; fewer than two arguments throw.
 * Execute splits the scope from the name and dispatches on the lowercase name. noexit and
 * licensesrvaddress require one exact scope, while classroom writes every key its scope selects.
 * Missing keys are skipped silently, and unknown names write nothing but still return true.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace StudyCfg
{
    internal class SetVariableCommand : Command
    {
        public SetVariableCommand()
        {
            this.Name = "set";
        }

        public override bool Execute()
        {
            // Without a colon prefix the scope stays *, which IsDefaultScope treats as selecting
            // every scope.
            string variableScope = "*";

            if (Arguments.Length < 2)
            {
                throw new Exception("Missing value");
            }

            var variableName = Arguments[0].Trim();
            var variableValue = Arguments[1].Trim();

            // Only the first colon splits: tutor:classroom gives scope tutor, and :classroom gives
            // an empty scope, which also counts as default.
            if (variableName.Contains(":"))
            {
                var parts = variableName.Split(new char[] { ':' }, 2);
                variableScope = parts[0];
                variableName = parts[1];
            }

            // Names match ignoring case, and the value is passed on trimmed.
            switch (variableName.ToLower())
            {
                case "classroom":
                    SetClassroom(variableScope, variableValue);
                    break;
                case "noexit":
                    SetNoExit(variableScope, variableValue);
                    break;
                case "licensesrvaddress":
                    SetLicenseSrvAddress(variableScope, variableValue);
                    break;
            }
           
            return true;
        }

        /// <summary>
        /// True for * and for the empty scope left by a leading colon.
        /// </summary>
        private bool IsDefaultScope(string scope)
        {
            if (scope == "*")
            {
                return true;
            }
            else if (scope == "")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The match is exact and case-sensitive; an unprefixed name keeps scope *, which fails
        /// every required scope.
        /// </summary>
        protected void RequireScope(string requiredScope, string currentScope)
        {
            if (requiredScope != currentScope)
            {
                throw new InvalidScope(currentScope);
            }
        }

        private void SetLicenseSrvAddress(string scope, string value)
        {
            RequireScope("stm", scope);

            // Opened for writing; a missing key skips the write without an error.
            using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Sanako\Shared Components\STMService", true))
            {
                if (registryHandle == null)
                {
                    return;
                }

                registryHandle.SetValue("LicenseSrvAddress", value, RegistryValueKind.String);
            }
        }

        private void SetNoExit(string scope, string value)
        {
            RequireScope("student", scope);

            // Matching is case-sensitive: 1, yes and t become true, while 0, no, n and f become
            // false. True or Y throw InvalidValue. Either way the string true or false is stored,
            // not a number.
            if (value == "true" || value == "1" || value == "yes" || value == "t")
            {
                value = "true";
            }
            else if (value == "false" || value == "0" || value == "no" || value == "n" || value == "f")
            {
                value = "false";
            }
            else
            {
                throw new InvalidValue(value);
            }


            // NoExit and a second value, Fake exit, both receive the same normalized string; both
            // are skipped when the key is missing.
            using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Sanako\Study\Student\Settings", true))
            {
                registryHandle?.SetValue("NoExit", value, RegistryValueKind.String);

                if (registryHandle == null)
                {
                    return;
                }

                registryHandle.SetValue("Fake exit", value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Scope student, tutor or server writes only that key, and the default scope writes all
        /// three, each under its own value name. Any other scope writes nothing and raises no
        /// error.
        /// </summary>
        private void SetClassroom(string scope, string value)
        {
            if (scope == "student" || IsDefaultScope(scope))
            {
                using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Sanako\Study\Student\Settings", true))
                {
                    if (registryHandle != null)
                    {
                        registryHandle.SetValue("Server name", value, RegistryValueKind.String);
                    }
                }
            }

            if (scope == "tutor" || IsDefaultScope(scope))
            {
                using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Sanako\Study\Tutor\Settings", true))
                {
                    if (registryHandle != null)
                    {
                        registryHandle.SetValue("Server", value, RegistryValueKind.String);
                    }
                }
            }

            // This branch comes last, so its early return on a missing key skips no other write.
            if (scope == "server" || IsDefaultScope(scope))
            {
                using (var registryHandle = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Sanako\Shared Components\Study Server", true))
                {
                    if (registryHandle == null)
                    {
                        return;
                    }

                    registryHandle.SetValue("ServerName", value, RegistryValueKind.String);
                }
            }
        }
    }
}
