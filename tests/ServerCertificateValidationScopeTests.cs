/*
 * Checks ServerCertificateValidationScope, which judges a server's TLS certificate and records why
 * it refused one. A call to ValidateSSLCertificate first rejects any policy error. It then accepts
 * a certificate only for a vendor subject, unless the scope was made to skip that check. ErrorType
 * and PolicyError hold the outcome of the latest call. A scope made for a request object becomes
 * the process-wide ServicePointManager callback until disposed.
 */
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
        // and subject "CN=other.example"; then two whose subjects hold a vendor name only as part of
        // another: "CN=www.vendor.example.net" and "CN=shop.example, O=Vendor Corporation".
        static readonly X509Certificate2 VendorCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBvTCCAWOgAwIBAgIUNm0rg0u+uU+n0uZIT5xwbhWVDpowCgYIKoZIzj0EAwIwMzEbMBkGA1UEAwwSYXBpLnZlbmRvci5leGFtcGxlMRQwEgYDVQQKDAtWZW5kb3IgQ29ycDAgFw0yNjEyMjUxNDU2NTdaGA8yMTI2MTIwMTE0NTY1N1owMzEbMBkGA1UEAwwSYXBpLnZlbmRvci5leGFtcGxlMRQwEgYDVQQKDAtWZW5kb3IgQ29ycDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABFbjx3h4AXYemkQtLrZzJyWClkswtzv/ne8zBlEQi+CRAfcsvw5/VL67oUspv4S2WFg3cEvKPgBdgBtLFQ8ugQajUzBRMB0GA1UdDgQWBBTT0zuorsrdtY052S/umKiqmV5YwDAfBgNVHSMEGDAWgBTT0zuorsrdtY052S/umKiqmV5YwDAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0gAMEUCIQDPuezm4H5yrly2Rr2foN+pMmgdAdxipFLHA1WFwFEmwgIgMbl/lgoX7YcC23ODNUwazqLcYpqJfIKyIZGugpjqA/8="));

        static readonly X509Certificate2 OtherCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBhjCCAS2gAwIBAgIUG09EZ/y+7dkvjh+Sy/WiqzBe8AMwCgYIKoZIzj0EAwIwGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTAgFw0yNjEyMjUxNDU2NTdaGA8yMTI2MTIwMTE0NTY1N1owGDEWMBQGA1UEAwwNb3RoZXIuZXhhbXBsZTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABCb/4s+7/lRDhXm40+IqTutv2ICTOLHjPuN/8lOfMP57y8xgbkSnAK3KwvUnVmE4YVPdFYP/LYdtA4RiAa38uj2jUzBRMB0GA1UdDgQWBBQI33cltJs5duIKUw6PwkfYlkeXaTAfBgNVHSMEGDAWgBQI33cltJs5duIKUw6PwkfYlkeXaTAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0cAMEQCIGov2KiuwY300OBmZteu2p0OTkN/BDeE5I18lMHNBCxRAiBiuTZ+wLa/3nzk38j2r/wEZBRs7O6aC0wLe2OzBDpopA=="));

        static readonly X509Certificate2 OtherDomainCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBmDCCAT+gAwIBAgIUWe34j0DF2xLcZ8SBC1s/aDmPv88wCgYIKoZIzj0EAwIwITEfMB0GA1UEAwwWd3d3LnZlbmRvci5leGFtcGxlLm5ldDAgFw0yNjEyMjUyMTM5NThaGA8yMTI2MTIwMTIxMzk1OFowITEfMB0GA1UEAwwWd3d3LnZlbmRvci5leGFtcGxlLm5ldDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABDq+GiGAQShJ7UAjvll/R4/UMH4+5ZMinnRh8U2RIQ410pNFeD7hq3QTq1PiO9UZHCdgiFZFONLB+xqmgKRWga6jUzBRMB0GA1UdDgQWBBQ4GE8J0VcqcSH3/mHBrGKOaoZu9zAfBgNVHSMEGDAWgBQ4GE8J0VcqcSH3/mHBrGKOaoZu9zAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0cAMEQCIHG18/WnTPyzdtCK54S7jKA01y806/V1u9hG6rIFwTQZAiAzqZ0Kcm4ez5PWZfNN92Wpr+u+Q01ESMoCxZHxyaw6pw=="));

        static readonly X509Certificate2 OtherOrganisationCertificate = new X509Certificate2(System.Convert.FromBase64String(
            "MIIBvjCCAWWgAwIBAgIUQjii+3R4Z/62QWdeXcWbwsBB5FEwCgYIKoZIzj0EAwIwNDEVMBMGA1UEAwwMc2hvcC5leGFtcGxlMRswGQYDVQQKDBJWZW5kb3IgQ29ycG9yYXRpb24wIBcNMjYxMjI1MjEzOTU4WhgPMjEyNjEyMDEyMTM5NThaMDQxFTATBgNVBAMMDHNob3AuZXhhbXBsZTEbMBkGA1UECgwSVmVuZG9yIENvcnBvcmF0aW9uMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEhm2QDnwOxWHptfw3ULcnQKn9Sg3iKc9ixbC4Z/0zZJ6nOmtq/oxEJwX3R27eqM90L8cxrQx//rmOJ/5keWvJM6NTMFEwHQYDVR0OBBYEFCiup6U8R3oielptdnSu3e1R2oGYMB8GA1UdIwQYMBaAFCiup6U8R3oielptdnSu3e1R2oGYMA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDRwAwRAIgQb5n+Lt8H5JGU/8mQCL7kycH4gtr1VQQ0S9/3rUzXxwCIFnCgeIeO/qlxu7Mc2D400VB+gjOp5Nr3wIVdgsI84ld"));

        [Fact]
        public void PolicyErrorsFailWithTheirErrorRecorded()
        {
            // One scope is reused, so each call overwrites ErrorType. A null certificate is enough
            // because a chain error already gives 1 here rather than the 4 a missing certificate
            // gets.
            var scope = new ServerCertificateValidationScope();

            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.Equal(1, scope.ErrorType);

            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.Equal(2, scope.ErrorType);
            // A name mismatch is ErrorType 2, and PolicyError keeps the raw SslPolicyErrors value
            // as an int.
            Assert.Equal((int)SslPolicyErrors.RemoteCertificateNameMismatch, scope.PolicyError);
        }

        [Fact]
        public void WithoutErrorsOnlyAVendorSubjectPassesUnlessTheCheckIsIgnored()
        {
            var scope = new ServerCertificateValidationScope();

            Assert.True(scope.ValidateSSLCertificate(null, VendorCertificate, null, SslPolicyErrors.None));
            // With no policy error and the vendor subject, the call passes and records ErrorType
            // 0.
            Assert.Equal(0, scope.ErrorType);

            Assert.False(scope.ValidateSSLCertificate(null, OtherCertificate, null, SslPolicyErrors.None));
            Assert.Equal(3, scope.ErrorType);

            // These subjects hold the vendor's names only inside a longer domain or organisation,
            // and both get ErrorType 3, so the match is not a plain substring test.
            Assert.False(scope.ValidateSSLCertificate(null, OtherDomainCertificate, null, SslPolicyErrors.None));
            Assert.Equal(3, scope.ErrorType);
            Assert.False(scope.ValidateSSLCertificate(null, OtherOrganisationCertificate, null, SslPolicyErrors.None));
            Assert.Equal(3, scope.ErrorType);

            // No certificate and no policy error gives ErrorType 4, which keeps a missing
            // certificate apart from a wrong subject.
            Assert.False(scope.ValidateSSLCertificate(null, null, null, SslPolicyErrors.None));
            Assert.Equal(4, scope.ErrorType);

            using (var ignoring = new ServerCertificateValidationScope(null, true))
            {
                // The second constructor argument, true, skips the subject check, so the
                // certificate that got ErrorType 3 above now passes.
                Assert.True(ignoring.ValidateSSLCertificate(null, OtherCertificate, null, SslPolicyErrors.None));
            }
        }

        [Fact]
        public void CallbackValidatesItsOwnRequestUntilDisposed()
        {
            var ownRequest = new object();
            var scope = new ServerCertificateValidationScope(ownRequest);
            // The callback is read from ServicePointManager, so the test calls exactly what the
            // framework would call for a connection.
            var callback = ServicePointManager.ServerCertificateValidationCallback;

            // When the sender is the scope's own request, the scope's check runs and its code is
            // recorded on that scope.
            Assert.False(callback(ownRequest, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.Equal(2, scope.ErrorType);
            // A call for any other sender with no policy errors returns true.
            Assert.True(callback(new object(), null, null, SslPolicyErrors.None));

            scope.Dispose();
            // After Dispose the process-wide callback is null again, so later HTTPS requests fall
            // back to the framework's default validation.
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);
        }
    }
}
