using System;
using System.Collections.Generic;
using System.Management;
using System.ServiceProcess;
using System.Security.Principal;

namespace StudyCfg
{
    /// <summary>
    /// Starts one of the two known product services by alias and waits up to the timeout for it to
    /// report Running.
    /// </summary>
    class StartServiceCommand : Command
    {
        public StartServiceCommand()
        {
            Name = "start";
        }

        override public bool Execute()
        {
            if( Arguments.Length < 1)
            {
                throw new Exception("Missing service name");
            }

            string name = Arguments[0].Trim();

            // Ten seconds, in milliseconds, for the wait below.
            int timeout = 10 * 1000;

            // Aliases are matched case-insensitively after trimming, e.g. " Helper" maps to
            // SanakoStudyHelper; anything else is rejected before any service is touched.
            if (name.ToLower() == "studyserver" || name.ToLower() == "server" || name.ToLower() == "sanakostudyserver")
            {
                name = "StudyServer";
            }
            else if (name.ToLower() == "studyhelper" || name.ToLower() == "helper" || name.ToLower() == "sanakostudyhelper")
            {
                name = "SanakoStudyHelper";
            }
            else
            {
                throw new Exception("Unknown service name");
            }

            Console.WriteLine("Starting service: " + name);

            ServiceController srvController = new ServiceController(name);

            // Start and wait failures are printed rather than rethrown, and Execute then returns
            // false, so the process exits with the error code.
            try
            {
                TimeSpan tmo = TimeSpan.FromMilliseconds(timeout);

                srvController.Start();
                srvController.WaitForStatus(ServiceControllerStatus.Running, tmo);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
            finally
            {
                srvController.Dispose();
            }

            return true;

        }
    }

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
