/*
 * Runs ServiceInterface's operations end to end against StandInService hosted in this process.
 * StandInHost opens the service on net.tcp at a free loopback port once for the whole class.
 * Before each test, the constructor points the ServiceInterface singleton's channel factory at
 * that host. The service's state and the singleton carry over between the class's tests. One test
 * swaps the factory to an address with no listener and then back, to check recovery after a failed
 * handshake.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using SupportServiceStandIn;
using Xunit;

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    /// <summary>
    /// The stand-in service hosted on net.tcp at a free port of this machine.
    /// </summary>
    public sealed class StandInHost : IDisposable
    {
        readonly ServiceHost _host = new ServiceHost(typeof(StandInService));

        public readonly ChannelFactory<IServiceInterface> Factory;

        public static string FreeAddress()
        {
            // Port 0 makes the operating system pick a free port. The listener is stopped at once
            // so that ServiceHost can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/HPSA";
            listener.Stop();
            return address;
        }

        public StandInHost()
        {
            string address = FreeAddress();
            // Host and factory must agree on address and binding; both use NetTcpBinding with
            // security off.
            _host.AddServiceEndpoint(typeof(IServiceInterface), new NetTcpBinding(SecurityMode.None), address);
            _host.Open();
            Factory = new ChannelFactory<IServiceInterface>(new NetTcpBinding(SecurityMode.None), address);
        }

        public void Dispose()
        {
            // Abort closes at once without waiting for open channels, so disposal cannot hang on a
            // session a test left open.
            Factory.Abort();
            _host.Abort();
        }
    }

    /// <summary>
    /// Operations of ServiceInterface against the stand-in. Mono's WCF has no net.pipe client
    /// channel for this session contract, so the instance's channel factory is swapped for one on
    /// net.tcp; Instance, the handshake over ManagedPipe, the temp token, TokenBuilder, the call
    /// and Close(channel) are the library's own. ServiceInterface.Close() is not called: it marks
    /// the process's singleton closed for every later test.
    /// </summary>
    public class OperationTests : IClassFixture<StandInHost>
    {
        /// <summary>
        /// Instance is a process-wide singleton, so a factory set on it stays set for every later
        /// test and test class.
        /// </summary>
        readonly ServiceInterface _service = ServiceInterface.Instance;
        readonly StandInHost _host;

        public OperationTests(StandInHost host)
        {
            _host = host;
            // xUnit builds a new OperationTests for each test, so this runs before every test and
            // undoes any factory swap a test left behind.
            _service._channelFactoryClient = host.Factory;
        }

        [Fact]
        public void SavedActionItemsComeBackAndAnUnknownUpdateIsNull()
        {
            _service.SaveActionItem(Guid.NewGuid().ToString(), "SN1", DateTime.Now, "Install", false);
            _service.SaveActionItem(Guid.NewGuid().ToString(), "SN1", DateTime.Now, "Install", false);

            // Only this test saves action items, and the host lives for the whole class, so the
            // count of 2 holds as long as no other test adds one.
            Assert.Equal(2, _service.GetAllActionItems().Count);
            Assert.Null(_service.DownloadInstallUpdate(Guid.NewGuid().ToString(), "SN1", false));
        }

        [Fact]
        public void DevicesAddedToTheProfileComeBackAndSerialNumbersAreChecked()
        {
            _service.ModiyDeviceToProfile(new PrinterInfo(), false);
            _service.ModiyDeviceToProfile(new PrinterInfo(), false);

            // ModiyDeviceToProfile is called only here, so two added PrinterInfo objects give a
            // count of 2.
            Assert.Equal(2, _service.GetDevicesInfoFromRegistry().Count);
            Assert.False(_service.IsSNValid(""));
            Assert.True(_service.IsSNValid("5CD1234XYZ"));
        }

        [Fact]
        public void PCInfoIsFetchedAgainAfterAFailedHandshake()
        {
            PCInfo first = _service.GetCurrentPCInfoFromRegistry();
            Assert.NotNull(first);

            // Nothing listens at this address, so the handshake fails.
            _service._channelFactoryClient = new ChannelFactory<IServiceInterface>(new NetTcpBinding(SecurityMode.None), StandInHost.FreeAddress());
            // With nothing listening, the call yields null instead of throwing. The working
            // factory is then put back before the next call.
            Assert.Null(_service.GetCurrentPCInfoFromRegistry());
            _service._channelFactoryClient = _host.Factory;

            // A different instance after the failure shows the first result was not handed back
            // again and the info was fetched anew.
            Assert.NotSame(first, _service.GetCurrentPCInfoFromRegistry());
        }

        [Fact]
        public void SysColorSetIsGivenBack()
        {
            _service.SetSysColor("#0096D6");

            Assert.Equal("#0096D6", _service.GetSysColor());
        }

        [Fact]
        public void RebootTaskIsCreatedPostponedAndDeleted()
        {
            _service.CreateRebootTask("RebootTask", 1);
            Assert.True(_service.DoesTaskExist("RebootTask", ""));
            DateTime nextRun = _service.GetTaskNextRunDate("RebootTask");

            _service.PostponeTask("RebootTask", TimeSpan.FromHours(2));
            // The next run must be exactly two hours after the one read before, so PostponeTask
            // moves the stored run time, not the current time.
            Assert.Equal(nextRun.AddHours(2), _service.GetTaskNextRunDate("RebootTask"));

            _service.DeleteTask("RebootTask");
            Assert.False(_service.DoesTaskExist("RebootTask", ""));
        }

        [Fact]
        public void EncryptedStringAndFileAreDecryptedBack()
        {
            string plain = Path.GetTempFileName(), cipher = Path.GetTempFileName();
            File.WriteAllText(plain, "file text");

            _service.EncryptString("name", "value");
            _service.EncryptFile(plain, cipher);

            Assert.Equal("value", _service.DecryptString("name"));
            // The cipher file must differ from the plain text, and DecryptFile returns the
            // recovered text as a string.
            Assert.NotEqual("file text", File.ReadAllText(cipher));
            Assert.Equal("file text", _service.DecryptFile(cipher));
        }

        [Fact]
        public void DeleteFileIsNotSentForAProcessOtherThanTheMainApp()
        {
            string path = Path.GetTempFileName();

            _service.DeleteFile(path);

            // The handshake still stored a temp token for DeleteFile that the call never took, and
            // the file still exists; both show the delete request was not sent.
            Assert.NotEqual(string.Empty, ServiceInterface.ClientInfo.GetTempToken("DeleteFile"));
            Assert.True(File.Exists(path));
        }
    }
}
