/*
 * Joins the client token, session token, function name, entry assembly path and current process id
 * into one comma-separated string.
 */
using System.Diagnostics;
using System.Reflection;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Protect
{
    internal static class TokenBuilder
    {
        /// <summary>
        /// Example: ("a", "b", "f") in process 42 gives "a,b,f,", then the assembly path, then
        /// ",42". Commas inside the parts are not escaped.
        /// </summary>
        internal static string GetToken(string clientToken, string sessionToken, string funName)
        {
            // by default use the current process
            return string.Join(",",
                clientToken,
                sessionToken,
                funName,
                Assembly.GetEntryAssembly().Location,
                Process.GetCurrentProcess().Id.ToString());
        }
    }
}
