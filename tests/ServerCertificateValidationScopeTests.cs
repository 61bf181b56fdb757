using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.SupportFramework.ServiceManager.Utilities;
using Xunit;

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    public class ServerCertificateValidationScopeTests
    {
        // Self-signed test certificates, DER in base64: subject "CN=api.vendor.example, O=Vendor Corp"
        // and subject "CN=other.example".
        static readonly X509Certificate2 VendorCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBvTCCAWOgAwIBAgIUNm0rg0u+uU+n0uZIT5xwbhWVDpowCgYIKoZIzj0EAwIwMzEbMBkGA1UEAwwSYXBpLnZlbmRvci5leGFtcGxlMRQwEgYDVQQKDAtWZW5kb3IgQ29ycDAgFw0yNjEyMjUxNDU2NTdaGA8yMTI2MTIwMTE0NTY1N1owMzEbMBkGA1UEAwwSYXBpLnZlbmRvci5leGFtcGxlMRQwEgYDVQQKDAtWZW5kb3IgQ29ycDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABFbjx3h4AXYemkQtLrZzJyWClkswtzv/ne8zBlEQi+CRAfcsvw5/VL67oUspv4S2WFg3cEvKPgBdgBtLFQ8ugQajUzBRMB0GA1UdDgQWBBTT0zuorsrdtY052S/umKiqmV5YwDAfBgNVHSMEGDAWgBTT0zuorsrdtY052S/umKiqmV5YwDAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0gAMEUCIQDPuezm4H5yrly2Rr2foN+pMmgdAdxipFLHA1WFwFEmwgIgMbl/lgoX7YcC23ODNUwazqLcYpqJfIKyIZGugpjqA/8="));

        static readonly X509Certificate2 OtherCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBhjCCAS2gAwIBAgIUG09EZ/y+7dkvjh+Sy/WiqzBe8AMwCgYIKoZIzj0EAwIwGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTAgFw0yNjEyMjUxNDU2NTdaGA8yMTI2MTIwMTE0NTY1N1owGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABCb/4s+7/lRDhXm40+IqTutv2ICTOLHjPuN/8lOfMP57y8xgbkSnAK3KwvUnVmE4YVPdFYP/LYdtA4RiAa38uj2jUzBRMB0GA1UdDgQWBBQI33cltJs5duIKUw6PwkfYlkeXaTAfBgNVHSMEGDAWgBQI33cltJs5duIKUw6PwkfYlkeXaTAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0cAMEQCIGov2KiuwY300OBmZteu2p0OTkN/BDeE5I18lMHNBCxRAiBiuTZ+wLa/3nzk38j2r/wEZBRs7O6aC0wLe2OzBDpopA=="));

        [Fact]
        public void PolicyErrorsFailWithTheirErrorRecorded()
        {
            var scope = new ServerCertificateValidationScope();

            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.Equal(1, scope.ErrorType);

            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.Equal(2, scope.ErrorType);
            Assert.Equal((int)SslPolicyErrors.RemoteCertificateNameMismatch, scope.PolicyError);
        }

        [Fact]
        public void WithoutErrorsOnlyAVendorSubjectPassesUnlessTheCheckIsIgnored()
        {
            var scope = new ServerCertificateValidationScope();

            Assert.True(scope.ValidateSSLCertificate(null, VendorCertificate, null, SslPolicyErrors.None));
            Assert.Equal(0, scope.ErrorType);

            Assert.False(scope.ValidateSSLCertificate(null, OtherCertificate, null, SslPolicyErrors.None));
            Assert.Equal(3, scope.ErrorType);

            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.None));
            Assert.Equal(4, scope.ErrorType);

            using (var ignoring = new ServerCertificateValidationScope(null, true))
            {
                Assert.True(ignoring.ValidateSSLCertificate(null, OtherCertificate, null, SslPolicyErrors.None));
            }
        }

        [Fact]
        public void CallbackValidatesItsOwnRequestUntilDisposed()
        {
            var ownRequest = new object();
            var scope = new ServerCertificateValidationScope(ownRequest);
            var callback = ServicePointManager.ServerCertificateValidationCallback;

            Assert.False(callback(ownRequest, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.Equal(2, scope.ErrorType);
            Assert.True(callback(new object(), null, null, SslPolicyErrors.None));

            scope.Dispose();
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);
        }
    }
}
