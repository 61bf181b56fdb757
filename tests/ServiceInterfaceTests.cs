using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using Xunit;

// The library keeps its session and debug log in static state, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    public class ServiceInterfaceTests
    {
        [Fact]
        public void InstanceWithoutServiceIsInvalidAndEachKindOfOperationReturnsItsFallback()
        {
            var service = ServiceInterface.Instance;

            Assert.True(service.isInvalidClient);
            Assert.False(service.IsPNValid("PN-1"));
            Assert.Equal(string.Empty, service.GetVideoRAM());
            Assert.Empty(service.GetEligibleElements());
            Assert.Null(service.GetCurrentPCInfoFromPID());
            Assert.Equal(-1, service.GetChildrenProcessID(1));
            service.EncryptString("name", "value");
        }
    }
}
