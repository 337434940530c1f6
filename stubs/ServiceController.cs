// Stand-in for the Windows service manager, which Mono cannot reach on Linux: only what studycfg
// calls. Its services are the subkeys of HKLM\SYSTEM\CurrentControlSet\Services, where Windows
// registers them (values DisplayName and Start); it keeps each service's status in the same key,
// as the value Status, so that a later run sees what an earlier one started or stopped.
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }

    public class TimeoutException : Exception
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController : ComponentModel.Component
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        public ServiceController(string name)
        {
            this.ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public string DisplayName
        {
            get { return (string)Read("DisplayName", ServiceName); }
        }

        /// <summary>
        /// This stub reads Status from the registry on every access, whereas the real
        /// ServiceController caches it until Refresh is called.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)(int)Read("Status", (int)ServiceControllerStatus.Stopped); }
        }

        public ServiceStartMode StartType
        {
            get { return (ServiceStartMode)(int)Read("Start", (int)ServiceStartMode.Manual); }
        }

        public static ServiceController[] GetServices()
        {
            using (var services = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (services == null)
                {
                    return new ServiceController[0];
                }

                // This stub lists every subkey of Services, drivers included, while the real
                // GetServices lists only Win32 services.
                return services.GetSubKeyNames().Select(name => new ServiceController(name)).ToArray();
            }
        }

        public void Start()
        {
            if (Status != ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot start service " + ServiceName + ": an instance of it is already running.");
            }

            // This stub sets Running at once, with no StartPending step as Windows reports, so
            // WaitForStatus returns on its first check.
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            if (Status == ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot stop service " + ServiceName + ": it has not been started.");
            }

            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;

            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= deadline)
                {
                    throw new TimeoutException("Service " + ServiceName + " did not reach " + desiredStatus + " in time.");
                }

                Thread.Sleep(100);
            }
        }

        private object Read(string name, object defaultValue)
        {
            using (var key = Open(false))
            {
                return key.GetValue(name, defaultValue);
            }
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            using (var key = Open(true))
            {
                key.SetValue("Status", (int)status, RegistryValueKind.DWord);
            }
        }

        private RegistryKey Open(bool writable)
        {
            var key = Registry.LocalMachine.OpenSubKey(ServicesKey + @"\" + ServiceName, writable);

            if (key == null)
            {
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            }

            return key;
        }
    }
}
