/*
 * Restarts one of two known Windows services by stopping it if needed and then starting it within
 * one shared 10 second budget. The first argument names the service through several aliases; a
 * missing or unknown name throws. Controller failures, including timeouts, are printed and
 * reported as false, and the controller is disposed once the attempt ends.
 */
using System;
using System.ServiceProcess;

namespace StudyCfg
{
    internal class RestartServiceCommand : Command
    {
        public RestartServiceCommand()
        {
            this.Name = "restart";
        }

        public override bool Execute()
        {
            if (Arguments.Length < 1)
            {
                throw new Exception("Missing service name");
            }


            string serviceName = Arguments[0].Trim();

            int timeoutMilliseconds = 10000;

            // Aliases ignore case: server, studyserver and sanakostudyserver map to StudyServer;
            // helper, studyhelper and sanakostudyhelper map to SanakoStudyHelper.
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


            Console.WriteLine("Restarting service: " + serviceName);

            var service = new ServiceController(serviceName);

            try
            {
                // Taken before the stop so the time the stop uses can be subtracted from the
                // start's budget.
                int ticksBeforeStop = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // A service that is already stopped is only started.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }

                // count the rest of the timeout
                int ticksAfterStop = Environment.TickCount;
                // The start gets what remains of the budget. Example: a stop that took 3500 ms
                // leaves 10000 - 3500 = 6500 ms for the service to reach Running.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (ticksAfterStop - ticksBeforeStop));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                // Failures are printed and the command returns false.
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
