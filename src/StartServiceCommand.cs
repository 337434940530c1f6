/*
 * Starts one of two known Windows services, named by the first argument, and waits up to ten
 * seconds for it to report Running. Several aliases in any letter case map to each real service
 * name. Any other name, or no argument at all, throws instead of returning false. The controller
 * is disposed on every path once it has been created, whether the start succeeds or fails.
 */
using System;
using System.ServiceProcess;

namespace StudyCfg
{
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

            string serviceName = Arguments[0].Trim();

            int timeoutMilliseconds = 10 * 1000;

            // Example: the argument "Server " trims to "server" and becomes StudyServer, while
            // "helper" becomes SanakoStudyHelper.
            if (serviceName.ToLower() == "studyserver" || serviceName.ToLower() == "server" || serviceName.ToLower() == "sanakostudyserver")
            {
                serviceName = "StudyServer";
            }
            else if (serviceName.ToLower() == "studyhelper" || serviceName.ToLower() == "helper" || serviceName.ToLower() == "sanakostudyhelper")
            {
                serviceName = "SanakoStudyHelper";
            }
            else
            {
                throw new Exception("Unknown service name");
            }

            Console.WriteLine("Starting service: " + serviceName);

            ServiceController service = new ServiceController(serviceName);

            // Start and wait failures are printed rather than rethrown, and Execute then returns
            // false, so the process exits with the error code.
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
            finally
            {
                service.Dispose();
            }

            return true;

        }
    }
}
