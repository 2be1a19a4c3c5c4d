/*
 * Stops or starts the Windows services listed in the comma-separated RestartingService appSetting.
 * StopServices stops only services that IsServiceRunning reports as running, and StartServices
 * starts only those it reports as not running. Each start or stop then waits up to WaitTimeout for
 * the target state.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace RemoteLibrary
{
    public class ManageServices
    {
        /// <summary>
        /// Applies to both the start wait and the stop wait. WaitForStatus throws a
        /// TimeoutException when this limit passes.
        /// </summary>
        private static readonly TimeSpan WaitTimeout = TimeSpan.FromSeconds(30);

        public static void StopServices()
        {
            var s = GetRestartingService();

            if (!string.IsNullOrEmpty(s))
            {
                string[] serviceArray;

                // Entries are not trimmed and FindService compares them exactly, so each one must
                // match a ServiceName character for character.
                serviceArray = s.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                // Nothing catches exceptions in this loop, so a timeout or failure on one service
                // leaves the later services in the list untouched.
                foreach (var item in serviceArray)
                {
                    if (IsServiceRunning(item))
                    {
                        StopService(item);
                    }

                }
            }
        }


        public static void StartServices()
        {
            var s = GetRestartingService();

            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            string[] serviceArray;

            serviceArray = s.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);


            foreach (var item in serviceArray)
            {
                if (!IsServiceRunning(item))
                {
                    StartService(item);
                }

            }
        }

        private static string GetRestartingService()
        {
            return AppConfiguration.GetAppConfig("RestartingService");
        }


        /// <summary>
        /// Enumerates all services on each call and matches ServiceName, not the display name, with
        /// a case-sensitive comparison. It returns null when none matches.
        /// </summary>
        private static ServiceController FindService(string sServiceName)
        {
            return ServiceController.GetServices().FirstOrDefault(c => c.ServiceName.Equals(sServiceName));
        }

        /// <summary>
        /// Polls up to 30 times at 100 ms intervals, about 3 seconds, until the service reaches
        /// Stopped or Running. A service that is still pending after that, or that cannot be found,
        /// counts as not running.
        /// </summary>
        private static bool IsServiceRunning(string sServiceName)
        {
            ServiceControllerStatus systemServiceStatus;

            uint count = 0;
            uint maxCount = 30;
            do
            {
                // A new controller is fetched on each pass, because a ServiceController caches
                // Status until Refresh is called.
                var service = FindService(sServiceName);
                if (service == null)
                {
                    return false;
                }

                Thread.Sleep(100);

                systemServiceStatus = service.Status;

                if (systemServiceStatus == ServiceControllerStatus.Stopped ||
                    systemServiceStatus == ServiceControllerStatus.Running)
                {
                    break;
                }
                count++;
            } while (count < maxCount);

            return systemServiceStatus == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Performs the same lookup as FindService, reduced to whether a match exists.
        /// </summary>
        private static bool IsServiceExisted(String sServiceName)
        {
            var services = ServiceController.GetServices();
            ServiceController myService = services.FirstOrDefault(service => service.ServiceName.Equals(sServiceName));
            if (myService == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A service name that cannot be found is ignored without error.
        /// </summary>
        private static void StartService(string sServiceName)
        {
            var service = FindService(sServiceName);
            if (service == null)
            {
                return;
            }

            service.Start();
            // A service that does not reach Running in time ends the wait with a TimeoutException.
            service.WaitForStatus(ServiceControllerStatus.Running, WaitTimeout);
        }

        private static void StopService(string sServiceName)
        {
            var service = FindService(sServiceName);
            if (service == null)
            {
                return;
            }

            service.Stop();
            // Waits up to WaitTimeout for the Stopped state and throws a TimeoutException if the
            // service has not stopped by then.
            service.WaitForStatus(ServiceControllerStatus.Stopped, WaitTimeout);
        }
    }
}
