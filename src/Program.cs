using System;
using System.Collections.Generic;

namespace StudyCfg
{
    class Program
    {

        static int EXIT_ERROR = 1;
        static int EXIT_SUCCESS = 0;
      
        static void Main(string[] args)
        {
            // With no arguments the usage text is printed and Main returns, giving exit code 0.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: studycfg <command> [parameters] <args>");
                return;
            }

            // Order of this list is the order ParseCommand is given the commands.
            List<Command> commandChain = new List<Command>();

            commandChain.Add(new LicenseCommand());
            commandChain.Add(new SetVariableCommand());
            commandChain.Add(new SysInfoCommand());
            commandChain.Add(new GetVariableCommand());
            commandChain.Add(new ServiceCommand());

            // A command that returns false and these four exception types produce the error exit
            // code; any other exception escapes Main unhandled.
            try
            {
                Command cmd = Command.ParseCommand(commandChain, args);

                if (!cmd.Execute())
                {
                    Environment.Exit(EXIT_ERROR);
                }
            }
            catch (CommandNotFound ex)
            {
                Console.WriteLine(ex.Message);
                Environment.Exit(EXIT_ERROR);
            }
            catch (InvalidScope ex)
            {
                Console.WriteLine( "Command failed: " + ex.Message );
                Environment.Exit(EXIT_ERROR);
            }
            catch (InvalidValue ex)
            {
                Console.WriteLine("Command failed: " + ex.Message);
                Environment.Exit(EXIT_ERROR);
            }
            catch (System.Security.SecurityException ex)
            {
                Console.WriteLine("Command failed: " + ex.Message);
                Environment.Exit(EXIT_ERROR);
            }
            
            // Reached only when no handled exception occurred and the command succeeded, since
            // each handler exits the process first.
            Environment.Exit(EXIT_SUCCESS); // success

        }
      
    }

}
