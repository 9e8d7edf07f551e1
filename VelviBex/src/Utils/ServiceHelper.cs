using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace VelviBex.Utils
{
    /// <summary>
    /// Service settings that ServiceController cannot change itself.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Sets how the service starts (for example Automatic) in the service control manager of
        /// the controller's machine. Throws Win32Exception when the manager or the service cannot
        /// be opened or changed (for example without administrator rights).
        /// </summary>
        public static void ChangeStartMode(ServiceController serviceController, ServiceStartMode mode)
        {
            IntPtr scManager = NativeMethods.OpenSCManager(
                serviceController.MachineName == "." ? null : serviceController.MachineName, null, NativeMethods.SC_MANAGER_CONNECT);
            if (scManager == IntPtr.Zero)
                throw new Win32Exception();
            try
            {
                IntPtr service = NativeMethods.OpenService(scManager, serviceController.ServiceName,
                    NativeMethods.SERVICE_QUERY_CONFIG | NativeMethods.SERVICE_CHANGE_CONFIG);
                if (service == IntPtr.Zero)
                    throw new Win32Exception();
                try
                {
                    if (!NativeMethods.ChangeServiceConfig(service, NativeMethods.SERVICE_NO_CHANGE, (uint)mode, NativeMethods.SERVICE_NO_CHANGE,
                            null, null, IntPtr.Zero, null, null, null, null))
                        throw new Win32Exception();
                }
                finally
                {
                    NativeMethods.CloseServiceHandle(service);
                }
            }
            finally
            {
                NativeMethods.CloseServiceHandle(scManager);
            }
        }
    }
}
