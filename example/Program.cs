/*
 * Example client: a few operations of the library, each result printed, against the support
 * service (or the stand-in in stubs/).
 */
using System;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;

namespace SupportServiceExample
{
    static class Program
    {
        static void Main()
        {
            ServiceInterface service = ServiceInterface.Instance;
            Console.WriteLine("isInvalidClient: " + service.isInvalidClient);
            Console.WriteLine("IsServiceStarted: " + service.IsServiceStarted());

            // The count is printed instead of the items, and a null list prints as "null" rather
            // than failing on Count.
            var actionItems = service.GetAllActionItems();
            Console.WriteLine("GetAllActionItems: " + (actionItems == null ? "null" : actionItems.Count + " items"));

            Console.WriteLine("GetCurrentPCInfoFromPID: " + (service.GetCurrentPCInfoFromPID()?.ToString() ?? "null"));

            // Setting a value and then reading it back shows whether the value made the round trip
            // through the service. A null answer prints as "null".
            service.SetSysColor("blue");
            Console.WriteLine("SetSysColor(\"blue\"), then GetSysColor: " + (service.GetSysColor() ?? "null"));

            // The value is stored under the name "example" and read back under that same name, so
            // both calls must use one name.
            service.EncryptString("example", "secret value");
            Console.WriteLine("EncryptString(\"example\", ...), then DecryptString: " + (service.DecryptString("example") ?? "null"));

            var hostAndKey = service.GetHostAndKey();
            Console.WriteLine("GetHostAndKey: " + (hostAndKey == null ? "null" : hostAndKey.Count + " entries"));

            // Close comes after every other call, as the last use of the service object.
            service.Close();
            Console.WriteLine("closed");
        }
    }
}
