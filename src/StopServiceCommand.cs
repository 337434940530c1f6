/*
 * Stops one of two known Windows services, named by the first argument through aliases that ignore
 * case, and waits up to 10 seconds for it to reach Stopped. A missing or unknown name throws.
 * Controller failures are printed and returned as false, and the controller is disposed once the
 * attempt ends.
 */
using System;
using System.ServiceProcess;

namespace StudyCfg
{
    internal class StopServiceCommand : Command
    {
        public StopServiceCommand()
        {
            this.Name = "stop";
        }

        public override bool Execute()
        {
            if (Arguments.Length < 1)
            {
                throw new Exception("Missing service name");
            }


            string serviceName = Arguments[0].Trim();

            int timeoutMilliseconds = 10000;

            // Example: Helper lowercases to helper and becomes SanakoStudyHelper, while tutor
            // throws Unknown service name.
            if (serviceName.ToLower() == "sanakostudyserver" || serviceName.ToLower() == "studyserver" || serviceName.ToLower() == "server")
            {
                serviceName = "StudyServer";
            } else if (serviceName.ToLower() == "studyhelper" || serviceName.ToLower() == "helper" || serviceName.ToLower() == "sanakostudyhelper")
            {
                serviceName = "SanakoStudyHelper";
            }
            else
            {
                throw new Exception("Unknown service name");
            }


            Console.WriteLine("Stopping service: " + serviceName);

            var service = new ServiceController(serviceName);
            
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // No status check comes first, unlike restart, so Stop is called even on a service
                // that is already stopped.
                service.Stop();
                // Waits up to 10 seconds for the stop. A timeout or an already stopped service is
                // printed, and false is returned.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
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
