/*
 * Declares two small enums with no logic of their own, used as mode flags by callers.
 */
using System.ServiceProcess;
using System.Management;
using System.Security.Cryptography;
using System.Security;

namespace IXVEVO.SupportFramework.ServiceManager.Utilities
{
    public enum BlockingMode
    {
        /// <summary>
        /// Value 0, so an unassigned BlockingMode defaults to Wait.
        /// </summary>
        Wait,
        NoWait
    }

    public enum ManagedPipeType
    {
        /// <summary>
        /// Value 0, so default(ManagedPipeType) is Client.
        /// </summary>
        Client,
        Server
    }
}
