/*
 * Adds a certificate check to the process-wide ServicePointManager callback for the lifetime of a
 * using block and removes it on Dispose. For connections whose sender is the given request, or for
 * every sender when none is given, the callback applies ValidateSSLCertificate. For other senders
 * it returns what the earlier callback returns, or whether there were no policy errors.
 * ValidateSSLCertificate rejects any policy error, then accepts only certificates whose subject
 * organisation or common name matches a fixed list, unless the subject check is turned off. The
 * outcome of the last check can be read through ErrorType and two detail properties.
 */
using System;
using System.ServiceModel;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Utilities
{
    public class ServerCertificateValidationScope : IDisposable
    {
        /// <summary>
        /// Runs once per AppDomain before first use and sets the default connection limit for new
        /// service points to 15 across the process.
        /// </summary>
        static ServerCertificateValidationScope()
        {
            ServicePointManager.DefaultConnectionLimit = 15;
        }

        /// <summary>
        /// Registers no callback; Dispose then removes a null delegate, which leaves the callback
        /// list unchanged.
        /// </summary>
        public ServerCertificateValidationScope()
        { }

        /// <summary>
        /// Chains to the one-argument constructor, so the callback is registered before the flag is
        /// set; the flag is read only when the callback fires.
        /// </summary>
        public ServerCertificateValidationScope(object request, bool ignoreCertSubjectCheck = false)
            : this(request)
        {
            _ignoreCertSubjectCheck = ignoreCertSubjectCheck;
        }

        public ServerCertificateValidationScope(object request)
        {
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("ServerCertificateValidationScope: setting up callback");
                }

                // Captured before registering, so the lambda hands other senders to what was
                // registered earlier rather than to itself.
                var previous = ServicePointManager.ServerCertificateValidationCallback;
                _callback = (sender, certificate, chain, errors) =>
                                {
                                    // The sender test uses reference equality: only the exact
                                    // request object passed in, or every sender when request is
                                    // null, gets this scope's rules.
                                    return (sender == request || request == null) ? ValidateSSLCertificate(sender, certificate, chain, errors) : (previous == null ? errors == SslPolicyErrors.None : previous(sender, certificate, chain, errors));
                                };
            }

            ServicePointManager.ServerCertificateValidationCallback += _callback;
        }

        public void Dispose()
        {
            // Dispose can run more than once, because removing a delegate that is no longer in the
            // list leaves the list as it is.
            if (ServicePointManager.ServerCertificateValidationCallback != null)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("ServerCertificateValidationScope: removing callback");
                }

                ServicePointManager.ServerCertificateValidationCallback -= _callback;
            }
        }

        /// <summary>
        /// ErrorType codes: 0 accepted by subject, 1 chain error, 2 other policy error, 3 subject
        /// not listed, 4 exception. An acceptance through the ignore flag leaves ErrorType at its
        /// earlier value.
        /// </summary>
        public bool ValidateSSLCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Enter into function ValidateSSLCertificate");
                }

                // chec sslPolicyErrors
                if (sslPolicyErrors != SslPolicyErrors.None)
                {
                    // For chain errors, the first status that is not NoError is stored. If no such
                    // status is found, ErrorType becomes 1 and X509ChainStatusFlagsError keeps its
                    // earlier value.
                    if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                    {
                        if (chain != null && chain.ChainStatus != null)
                        {
                            foreach (var chainStatus in chain.ChainStatus)
                            {
                                if (chainStatus.Status == X509ChainStatusFlags.NoError)
                                {
                                    continue;
                                }
                                else
                                {
                                    if (DebugLog.IsDebug)
                                    {
                                        DebugLog.LogDebugMessage("There're ssl errors: " + chainStatus.StatusInformation);
                                    }

                                    _ErrorType = 1;
                                    _ChainStatusFlagsError = (int)chainStatus.Status;
                                    return false;
                                }
                            }
                        }

                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("There're ssl errors: " + sslPolicyErrors);
                        }

                        _ErrorType = 1;
                        return false;
                    }
                    else
                    {
                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("There're other ssl policy errors: " + sslPolicyErrors);
                        }

                        // Policy errors without the chain bit, such as a name mismatch or a
                        // missing certificate, are stored whole in PolicyError. When the chain bit
                        // and another bit are both set, the chain branch above wins.
                        _ErrorType = 2;
                        _PolicyError = (int)sslPolicyErrors;
                        return false;
                    }
                }

                if (_ignoreCertSubjectCheck)
                {
                    return true;
                }

                // Used only for the log line below; a sender that is not an HttpWebRequest leaves
                // it null and that line is skipped.
                var request = sender as HttpWebRequest;

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("check certificate subject");
                }

                var cert = new X509Certificate2(certificate);
                var subject = cert.Subject;

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage(subject);
                }

                // vendor hosts: the subject's organisation, or the domain its common name ends in
                var names = cert.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines).ToLowerInvariant().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // UseNewLines puts each part of the name on its own line, lowercased, such as
                // "cn=host.domain" or "o=org". The first cn= entry is kept with its prefix, or an
                // empty string if there is none.
                var host = Array.Find(names, name => name.StartsWith("cn=")) ?? "";
                // The domain suffixes include the leading dot, so a common name that is exactly
                // the bare domain does not match. The organisation line must equal the listed
                // value exactly.
                if (Array.IndexOf(names, "o=vendor corp") >= 0 ||
                    host.EndsWith(".vendorcorp.example") ||
                    host.EndsWith(".vendor.example") ||
                    host.EndsWith(".vendorcloud.vendornet.example") ||
                    host.EndsWith(".vendoricloud.example"))
                {
                    if (request != null && DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("current certificate is a valid vendor certificate, the request is from: " + request.Address);
                    }

                    _ErrorType = 0;
                    return true;
                }

                _ErrorType = 3;
                return false;
            }
            catch (Exception ex)
            {
				if (DebugLog.IsDebug)
                {
                	DebugLog.LogDebugMessage("exception in ValidateSSLCertificate: " + ex.Message);
                	DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
				}

				// An exception gives false with ErrorType 4; the two detail fields keep any values
				// from earlier checks.
				_ErrorType = 4;
            }

            return false;
        }

        /// <summary>
        /// These values are written by ValidateSSLCertificate and never reset between checks, so
        /// read them right after the connection being checked.
        /// </summary>
        public int ErrorType
        {
            get { return _ErrorType; }
        }

        public int X509ChainStatusFlagsError
        {
            get { return _ChainStatusFlagsError; }
        }

        public int PolicyError
        {
            get { return _PolicyError; }
        }

        int _ErrorType;
        int _ChainStatusFlagsError;
        int _PolicyError;

        /// <summary>
        /// Kept so Dispose removes the same delegate instance the constructor added.
        /// </summary>
        readonly RemoteCertificateValidationCallback _callback;
        bool _ignoreCertSubjectCheck;
    }
}
