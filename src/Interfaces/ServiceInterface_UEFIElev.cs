/*
 * Fetches the UEFI diagnostic result string from the service through the usual validate, open,
 * call and close sequence, returning an empty string whenever no result arrives.
 */
using IXVEVO.SupportFramework.Common.Utilities;
using System;
using IXVEVO.SupportFramework.ServiceManager.Protect;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Generic interface to make requests, receive updates, and cancel tasks.
    /// </summary>
    public partial class ServiceInterface : InterfaceBase
    {
        #region UEFI

        /// <summary>
        /// Request sent to the service, to DeSerialize the Service Diagnostic Result XML.
        /// </summary>
        public string GetUEFIDiagnosticResult()
        {
            string token = "GetUEFIDiagnosticResult";
            if (!Instance.InitiateClientSession(token))
            {
                return string.Empty;
            }

            // Starts empty and is overwritten only by a successful call, so the catch and the
            // final return both give string.Empty unless the service replied.
            string result = string.Empty;
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    result = client.GetUEFIDiagnosticResult(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in GetUEFIDiagnosticResult in IUEFIDiagnosticElev.cs: " + e.Message);
                return result;
            }
            finally
            {
                Close(client);
            }
            return result;
        }
        #endregion
    }
}
