using System;
using System.ServiceProcess;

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
}
