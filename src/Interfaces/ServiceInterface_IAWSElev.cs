/*
 * Adds two wrappers that fetch host and key data from the service with the same validate, open
 * channel, call and close sequence used throughout ServiceInterface. One returns the service's
 * dictionary as received, and the other wraps a single key in a SecureString before handing it to
 * the caller.
 */
using IXVEVO.SupportFramework.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Security;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.ServiceManager.Protect;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Generic interface to make requests, receive updates, and cancel tasks.
    /// </summary>
    public partial class ServiceInterface : InterfaceBase
    {
        #region HostAndKey
        /// <summary>
        /// Returns the service's dictionary, or null when validation, the channel or the call
        /// fails.
        /// </summary>
        public Dictionary<string, string> GetHostAndKey()
        {
            string token = "GetHostAndKey";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetHostAndKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (System.Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in GetHostAndKey in IAWSElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }
        #endregion

        #region Key
        /// <summary>
        /// Fetches the host and key for one version. On any failure it returns
        /// default(KeyValuePair), whose Key and Value are both null, so callers must check Value
        /// before use.
        /// </summary>
        public KeyValuePair<string, SecureString> GetSpecificHostAndKey(string version)
        {
            string token = "GetSpecificHostAndKey";
            if (!Instance.InitiateClientSession(token))
            {
                return new KeyValuePair<string, SecureString>();
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    KeyValuePair<string, string> data = client.GetSpecificHostAndKey(version, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                    // The key arrives as a plain string and is copied into a SecureString by
                    // SharedCommon.StringToSecureString; the plain string itself stays in managed
                    // memory until it is collected.
                    return new KeyValuePair<string, SecureString>(data.Key, SharedCommon.StringToSecureString(data.Value));
                }
            }
            catch (System.Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in GetSpecificHostAndKey in IAWSElev.cs: " + e.Message);
                return new KeyValuePair<string, SecureString>();
            }
            finally
            {
                Close(client);
            }
            return new KeyValuePair<string, SecureString>();
        }
        #endregion
    }
}
