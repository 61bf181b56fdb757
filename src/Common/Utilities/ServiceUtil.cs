/*
 * Control of the support service through the Service Control Manager, and the message that
 * ends a token pipe session.
 */
using System;
using System.ServiceProcess;

namespace IXVEVO.SupportFramework.Common.Utilities
{
    public static class ServiceUtil
    {
        public const string SHUTDOWN_SERVERTHREAD_MESSAGE = "shutdown_server_thread";

        public const string SERVICE_NAME = "HPSupportSolutionsFrameworkService";

        /// <summary>
        /// True when the service is installed and running; false when it is stopped, missing, or
        /// cannot be queried on this machine.
        /// </summary>
        public static bool IsServiceStarted()
        {
            try
            {
                using (var controller = new ServiceController(SERVICE_NAME))
                {
                    return controller.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsServiceStarted: " + ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Starts the service and waits up to 30 seconds for it to run.
        /// </summary>
        public static void StartService()
        {
            try
            {
                using (var controller = new ServiceController(SERVICE_NAME))
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in StartService: " + ex.Message);
                }
            }
        }
    }
}
