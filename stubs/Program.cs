/*
 * Stand-in for the support service: a console program that hosts IServiceInterface at the
 * address and with the binding that the library's InterfaceBase builds, until Enter or Ctrl+C.
 */
using System;
using System.ServiceModel;
using System.Threading;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;

namespace SupportServiceStandIn
{
    static class Program
    {
        static void Main()
        {
            // The client's own factory gives the binding and the address, so both ends share them.
            var client = new InterfaceBase();
            var endpoint = client.ChannelFactoryClient.Endpoint;
            using (var host = new ServiceHost(typeof(StandInService)))
            {
                host.AddServiceEndpoint(typeof(IServiceInterface), endpoint.Binding, endpoint.Address.Uri);
                host.Open();
                client.Close();
                Console.WriteLine("Support service stand-in listening on " + endpoint.Address.Uri + " (Enter or Ctrl+C stops it)");

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                // With no console input (stdin closed) only Ctrl+C or a kill stops it.
                new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
                stop.WaitOne();
                host.Close();
            }
        }
    }
}
