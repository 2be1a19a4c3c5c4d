// Stand-in for Windows' service control manager, for running RemoteLibrary on Linux, where Mono's
// ServiceController.GetServices is not implemented. The services are the lines of the text file
// that SERVICE_CONTROL_FILE names, a service name and its state on each: "Spooler Running".
using System.IO;
using System.Linq;
using System.Threading;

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

    public class ServiceController
    {
        private const string FileVariable = "SERVICE_CONTROL_FILE";

        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status
        {
            get
            {
                foreach (string line in Lines())
                {
                    if (Name(line) == ServiceName)
                    {
                        return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), line.Substring(line.LastIndexOf(' ') + 1));
                    }
                }
                throw new InvalidOperationException("Service " + ServiceName + " was not found.");
            }
        }

        public static ServiceController[] GetServices()
        {
            return Lines().Select(line => new ServiceController(Name(line))).ToArray();
        }

        /// <summary>
        /// Sets Running at once and never throws, unlike .NET, where Start throws
        /// InvalidOperationException for a service that already runs.
        /// </summary>
        public void Start()
        {
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Service " + ServiceName + " did not reach " + desiredStatus + " in time.");
                }
                Thread.Sleep(250);
            }
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            string[] lines = Lines().Select(line => Name(line) == ServiceName ? ServiceName + " " + status : line).ToArray();
            File.WriteAllLines(Environment.GetEnvironmentVariable(FileVariable), lines);
        }

        private static string Name(string line)
        {
            return line.Substring(0, Math.Max(0, line.LastIndexOf(' ')));
        }

        private static string[] Lines()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            return File.Exists(path) ? File.ReadAllLines(path).Where(line => line.Trim().Length > 0).ToArray() : new string[0];
        }
    }
}
