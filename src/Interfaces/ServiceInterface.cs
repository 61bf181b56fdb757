/*
 * Wraps a WCF service contract so that each public operation becomes one authenticated round trip
 * to a background service. Every operation follows the same steps: open a fresh channel, run
 * Instance.InitiateClientSession on it with an action string, send the call with a token from
 * TokenBuilder, and close the channel in finally. The static Instance getter builds the singleton
 * on first use. It starts the service if needed, checks the calling process, creates the shared
 * Client record in ClientInfo and runs a first handshake on a proxy held in _proxyReference. A
 * static timer repeats the handshake every 58 minutes. Close ends the session and marks the
 * singleton closed, after which Instance returns a dummy object; CloseWCF and
 * DestroyServiceInstance reset the same state without that mark. Errors are swallowed and turned
 * into per-method fallback values such as null, false, empty strings or sentinel numbers.
 */
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security;
using IXVEVO.SupportFramework.ServiceManager.Protect;
using IXVEVO.SupportFramework.ServiceManager;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Timers;
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common;
using System.Xml;
using Microsoft.Win32;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Singleton proxy: the constructor is private, so callers reach it only through the Instance
    /// property. All session state it relies on is static, so replacing _instance does not discard
    /// ClientInfo, the timer or _proxyReference.
    /// </summary>
    public class ServiceInterface : InterfaceBase
    {
        /// <summary>
        /// The shared singleton. The Instance getter replaces it whenever a new session must be
        /// built, and DestroyServiceInstance and CloseWCF set it to null.
        /// </summary>
        private static ServiceInterface _instance;

        /// <summary>
        /// Static, so one timer serves the whole process. InitServiceInterface creates it only
        /// while it is null. DestroyServiceInstance and CloseWCF dispose it, so the next successful
        /// init starts a new one.
        /// </summary>
        private static Timer ReCreateSessionTimer;

        /// <summary>
        /// Returns the service's list of action items. It returns null when the handshake fails,
        /// the channel is null or the call throws, so callers cannot tell an empty service answer
        /// from a failure unless the service returns an empty list.
        /// </summary>
        public List<ActionItemBase> GetAllActionItems()
        {
            const string strAction = "GetAllActionItems";
            // Each operation opens its own channel. The same channel carries first the session
            // handshake and then the operation itself, and the finally block below closes it.
            IServiceInterface wcfChannel = GetHPSAChannel();

            // Instance is read after the channel is opened, so its getter may rebuild the
            // singleton and ClientInfo before the handshake runs on this channel. Passing a
            // non-null channel keeps InitiateClientSession from opening its own proxy into
            // _proxyReference.
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                // With a null channel, InitiateClientSession opened and used its own proxy. This
                // check then sends nothing, and the method falls through to its fallback value.
                if (wcfChannel != null)
                {
                    // The token combines three parts: the client token unprotected from
                    // ClientInfo, the temp token that ClientInfo holds for this action string, and
                    // the action string itself. The string must stay identical to the one passed
                    // to InitiateClientSession just above.
                    return wcfChannel.GetAllActionItems(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug log only when debug logging is on; otherwise
                // they vanish and only the fallback return value shows the failure.
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetAllActionItems client: " + ex.Message);
                }
            }
            finally
            {
                // Runs after the call returns or after a caught exception, so a successful call
                // still releases its channel before the result reaches the caller.
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Fire-and-forget update of one action item. A failed handshake returns silently, and the
        /// empty catch swallows any exception without logging, so the caller gets no signal either
        /// way.
        /// </summary>
        public void SaveActionItem(String guid, String serialNumber, DateTime date, String activity, bool isRead)
        {
            const string strAction = "SaveActionItem";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveActionItem(guid, serialNumber, date, activity, isRead, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to record update sizes for one device. It returns false when the
        /// handshake fails, the channel is null or the call throws, as well as when the service
        /// itself answers false.
        /// </summary>
        public bool SaveUpdatesSize(string serialNumber)
        {
            // The serial number is appended to the action name. For serial ABC123 the key becomes
            // SaveUpdatesSizeABC123, and the same string is used for the handshake and for the
            // temp-token lookup.
            string strAction = "SaveUpdatesSize" + serialNumber;
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.SaveUpdatesSize(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }

            catch
            {
                // Exceptions map straight to false with no logging, unlike most methods here.
                return false;
            }
            finally
            {
                Close(wcfChannel);
            }

            return false;
        }

        /// <summary>
        /// Forwards the devices with their issues, the profile folder and the primary PC's serial
        /// number in one call. Debug messages bracket the call and record the channel object.
        /// Errors are swallowed without logging.
        /// </summary>
        public void SaveProfileActions(List<DeviceInfoWithIssues> devices, string profileFolder, string primaryPCSerialNumber)
        {
            const string strAction = "SaveProfileActions";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("SaveProfileActions");
                }

                if (DebugLog.IsDebug)
                {
                    // Logs the channel's string form, which shows whether a proxy object was
                    // obtained at all.
                    DebugLog.LogDebugMessage("service=" + wcfChannel);
                }

                if (wcfChannel != null)
                {
                    wcfChannel.SaveProfileActions(devices, profileFolder, primaryPCSerialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("End SaveProfileActions");
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Clears the profile actions on the service side. No result is returned, and exceptions
        /// are swallowed silently.
        /// </summary>
        public void RemoveProfileActions()
        {
            const string strAction = "RemoveProfileActions";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RemoveProfileActions(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to run again the actions tied to one guid. Like the other void
        /// operations, a failed handshake or exception leaves no trace for the caller.
        /// </summary>
        public void RetriggerActions(string guid)
        {
            const string strAction = "RetriggerActions";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RetriggerActions(guid, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Starts a download and install for one item identified by guid and serial number.
        /// isManual is passed through unchanged. The service's updated action item is returned, or
        /// null on any failure.
        /// </summary>
        public ActionItemBase DownloadInstallUpdate(string guid, string serialNumber, bool isManual)
        {
            const string strAction = "DownloadInstallUpdate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DownloadInstallUpdate(guid, serialNumber, isManual, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Returns the action items the service reports for reboot validation. The fallback differs
        /// by path: null if the handshake fails, but an empty list if the channel is null or the
        /// call throws, so callers must handle both.
        /// </summary>
        public List<ActionItemBase> ValidateRebootUpdate()
        {
            const string strAction = "ValidateRebootUpdate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.ValidateRebootUpdate(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
            // Reached after a caught exception or a null channel; an empty list rather than null
            // is returned here.
            return new List<ActionItemBase>();
        }

        /// <summary>
        /// Cancels a running download or install and returns the service's updated action item, or
        /// null on any failure.
        /// </summary>
        public ActionItemBase CancelDownloadInstall(string guid, string serialNumber)
        {
            const string strAction = "CancelDownloadInstall";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.CancelDownloadInstall(guid, serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Reports the outcome of an install back to the service as an IssueResult and returns the
        /// updated action item, or null when anything fails.
        /// </summary>
        public ActionItemBase UpdateLoudInstallResult(string guid, string serialNumber, IssueResult result)
        {
            const string strAction = "UpdateLoudInstallResult";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.UpdateLoudInstallResult(guid, serialNumber, result, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch
            {
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Fetches a dictionary of host and key strings from the service. It returns null on every
        /// failure path, and the exception message is logged only in debug mode.
        /// </summary>
        public Dictionary<string, string> GetHostAndKey()
        {

            const string strAction = "GetHostAndKey";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetHostAndKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in GetHostAndKey in IAWSElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Fetches the host and key for one version. The service sends both as plain strings; only
        /// the key value is turned into a SecureString before it is returned. On failure the
        /// default pair is returned, with both parts null.
        /// </summary>
        public KeyValuePair<String, SecureString> GetSpecificHostAndKey(string version)
        {
            const string strAction = "GetSpecificHostAndKey";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return default(KeyValuePair<string, SecureString>);
            }

            try
            {
                if (wcfChannel != null)
                {
                    KeyValuePair<string, String> hostAndKey = wcfChannel.GetSpecificHostAndKey(version, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                    // Only the value is wrapped through SharedCommon.StringToSecureString; the
                    // host string is passed on as it came back.
                    return new KeyValuePair<string, SecureString>(hostAndKey.Key, SharedCommon.StringToSecureString(hostAndKey.Value));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in GetSpecificHostAndKey in IAWSElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return default(KeyValuePair<string, SecureString>);
        }

        /// <summary>
        /// Has the service encrypt the file at filePath and write the result to destinationPath.
        /// Nothing is returned, so a failure shows only in the debug log.
        /// </summary>
        public void EncryptFile(string filePath, string destinationPath)
        {
            const string strAction = "EncryptFile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.EncryptFile(filePath, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Overload that sends the file bytes instead of a path. It uses the action key
        /// EncryptFile2, which keeps its handshake and temp token apart from the path overload's
        /// EncryptFile key.
        /// </summary>
        public void EncryptFile(byte[] fileContent, string destinationPath)
        {
            const string strAction = "EncryptFile2";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.EncryptFile(fileContent, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in EncryptFile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Sends string content for the service to write encrypted at destinationPath.
        /// </summary>
        public void SaveAsEncryptedFile(string fileContent, string destinationPath)
        {
            const string strAction = "SaveAsEncryptedFile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveAsEncryptedFile(fileContent, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SaveAsEncryptedFile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Has the service decrypt a file and returns the text. The fallback differs by path: null
        /// when the handshake fails, an empty string when the channel is null or the call throws.
        /// </summary>
        public string DecryptFile(string filePath)
        {
            const string strAction = "DecryptFile";

            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DecryptFile(filePath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return string.Empty;
        }

        /// <summary>
        /// Lock used only by GetPCInfo in this class; it makes concurrent PC-info fetches run one
        /// at a time.
        /// </summary>
        private object _objLocker = new object();
        /// <summary>
        /// Sends a name and a value for the service to encrypt and store. DecryptString takes the
        /// same name argument on the way back.
        /// </summary>
        public void EncryptString(string name, string value)
        {
            const string strAction = "EncryptString";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.EncryptString(name, value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Returns the decrypted string for name, or an empty string on every failure path, so an
        /// empty stored value and a failure look the same.
        /// </summary>
        public string DecryptString(string name)
        {
            const string strAction = "DecryptString";

            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return string.Empty;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DecryptString(name, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return string.Empty;
        }

        /// <summary>
        /// Starts device detection with the given timeout. Auto defaults to "0" and is passed after
        /// the token, following the contract's argument order. Nothing is returned.
        /// </summary>
        public void StartDeviceDetection(int detectionTimeout, string Auto = "0")
        {
            const string strAction = "StartDeviceDetection";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.StartDeviceDetection(detectionTimeout, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), Auto);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }
        /// <summary>
        /// Starts device detection and returns the service's scan result. The action key is
        /// StartDeviceDetections2, separate from the void variant above. On failure the sentinel 99
        /// comes back, and the full exception text, stack included, is logged in debug mode.
        /// </summary>
        public int StartDeviceDetections(int detectionTimeout, string Auto = "0")
        {
            // Fallback result: it stays 99 unless the service call completes, whether the
            // handshake failed, the channel was null or the call threw.
            int scanResult = 99;
            const string strAction = "StartDeviceDetections2";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return scanResult;
            }

            try
            {
                if (wcfChannel != null)
                {
                    scanResult = wcfChannel.StartDeviceDetections(detectionTimeout, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), Auto);
                }
                return scanResult;
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in StartDeviceDetections in IDevicesElev.cs: " + ex.ToString());
                }
                return scanResult;
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to stop a running detection. Failures are logged in debug mode and
        /// otherwise ignored.
        /// </summary>
        public void CancelDeviceDetections()
        {
            const string strAction = "CancelDeviceDetections";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.CancelDeviceDetections(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CancelDeviceDetections in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Sends an array of device identifiers for which the service should download images; the
        /// array is forwarded as is, including when empty.
        /// </summary>
        public void DownloadImageForDevices(string[] devices)
        {
            const string strAction = "DownloadImageForDevices";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.DownloadImageForDevices(devices, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in DownloadImageForDevices in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Triggers a PID data refresh for all known devices on the service side; nothing is
        /// returned.
        /// </summary>
        public void UpdatePIDInfoForAllDevices()
        {
            const string strAction = "UpdatePIDInfoForAllDevices";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.UpdatePIDInfoForAllDevices(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in UpdatePIDInfoForAllDevices in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Passes two printer lists, the printers to fill in and the available devices, so that the
        /// service can complete their PID data. Both lists go across unchanged.
        /// </summary>
        public void PIDDevicesWithIncompleteData(List<PrinterInfo> printers, List<PrinterInfo> availableDevices)
        {
            const string strAction = "PIDDevicesWithIncompleteData";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.PIDDevicesWithIncompleteData(printers, availableDevices, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in PIDDevicesWithIncompleteData in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Adds or edits a device in the profile depending on isEditMode. The device object is
        /// serialized to the service, so changes made there do not flow back into deviceInfo.
        /// </summary>
        public void ModiyDeviceToProfile(PrinterInfo deviceInfo,bool isEditMode)
        {
            const string strAction = "ModiyDeviceToProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ModiyDeviceToProfile(deviceInfo, isEditMode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in ModiyDeviceToProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Login-profile variant of ModiyDeviceToProfile. IsUserSignedIn comes after the token in
        /// the contract call, which differs from the parameter order here.
        /// </summary>
        public void ModiyDeviceToLoginProfile(PrinterInfo deviceInfo, bool isEditMode, bool IsUserSignedIn)
        {
            const string strAction = "ModiyDeviceToLoginProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ModiyDeviceToLoginProfile(deviceInfo, isEditMode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), IsUserSignedIn);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in ModiyDeviceToProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Adds a device by serial number with a nickname. Errors are logged in debug mode only.
        /// </summary>
        public void AddDeviceToProfile(string serialNumber, string nickName)
        {
            const string strAction = "AddDeviceToProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.AddDeviceToProfile(serialNumber, nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in AddDeviceToProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Changes one named field of the single-ping record for a device. Field and value travel
        /// as plain strings, with no checking on this side.
        /// </summary>
        public void ChangeSinglePingValue(String SerialNumber, String Field, String Value)
        {
            const string strAction = "ChangeSinglePingValue";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ChangeSinglePingValue(SerialNumber, Field, Value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in ChangeSinglePingValue in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks whether the single ping for a device and action flag was already sent. Every
        /// failure path returns false, the same as a genuine "not sent".
        /// </summary>
        public bool IsSinglePingHasBeenSent(String SerialNumber, Int32 ActionFlag)
        {
            const string strAction = "IsSinglePingHasBeenSent";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsSinglePingHasBeenSent(SerialNumber, ActionFlag, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }

                return false;

            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsSinglePingHasBeenSent in IDevicesElev.cs: " + ex.Message);
                }
                return false;
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Removes a device from the profile by serial number.
        /// </summary>
        public void RemoveDeviceFromProfile(string serialNumber)
        {
            const string strAction = "RemoveDeviceFromProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RemoveDeviceFromProfile(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in RemoveDeviceFromProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Login-profile removal. IsUserSignedIn is passed after the token.
        /// </summary>
        public void RemoveDeviceFromLoginProfile(string serialNumber,bool IsUserSignedIn)
        {
            const string strAction = "RemoveDeviceFromLoginProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RemoveDeviceFromLoginProfile(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction),IsUserSignedIn);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in RemoveDeviceFromLoginProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Renames the PC in the profile. The service's answer, if any, is not surfaced to the
        /// caller.
        /// </summary>
        public void ChangePCNickName(string nickName)
        {
            const string strAction = "ChangePCNickName";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ChangePCNickName(nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in ChangePCNickName in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Login-profile variant of ChangePCNickName, with IsUserSignedIn sent after the token.
        /// </summary>
        public void ChangePCNickNameForLoginProfile(string nickName,bool IsUserSignedIn)
        {
            const string strAction = "ChangePCNickNameForLoginProfile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ChangePCNickNameForLoginProfile(nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction),IsUserSignedIn);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in ChangePCNickNameFromLoginProfile in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates or updates one device property. valueKind defaults to RegistryValueKind.String
        /// and is sent last. The method returns false on any failure, the same value a service-side
        /// refusal would give.
        /// </summary>
        public bool AddOrModifyDeviceProperty(string serialNumber, string propertyName, object propertyValue, RegistryValueKind valueKind = RegistryValueKind.String)
        {
            const string strAction = "AddOrModifyDeviceProperty";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.AddOrModifyDeviceProperty(serialNumber, propertyName, propertyValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), valueKind);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in AddOrModifyDeviceProperty in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Deletes the listed properties for the listed serial numbers. Both lists are forwarded in
        /// one call.
        /// </summary>
        public void DeleteDeviceProperty(List<string> snList, List<string> propertyList)
        {
            const string strAction = "DeleteDeviceProperty";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.DeleteDeviceProperty(snList, propertyList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteDeviceProperty in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Removes the devices with the given serial numbers from the service's stored device data.
        /// </summary>
        public void DeleteDevicesFromRegistry(List<string> snList)
        {
            const string strAction = "DeleteDevicesFromRegistry";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.DeleteDevicesFromRegistry(snList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteDevicesFromRegistry in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Sends deviceInfo by reference, so the object the service sends back replaces the
        /// caller's reference when the call succeeds. The string result comes back as is. On
        /// failure an empty string is returned, and on the early return the caller's reference is
        /// untouched.
        /// </summary>
        public string EvaluateSamsungDevice(ref PrinterInfo deviceInfo)
        {
            const string strAction = "EvaluateSamsungDevice";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return "";
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.EvaluateSamsungDevice(ref deviceInfo, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in EvaluateSamsungDevice in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return "";
        }

        /// <summary>
        /// Returns the service's yes or no for this integration check. Every failure path returns
        /// false.
        /// </summary>
        public bool IsSamsungIntegration()
        {
            const string strAction = "IsSamsungIntegration";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsSamsungIntegration(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsSamsungIntegration in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Validates a serial number through the service. A communication failure also yields
        /// false, so false does not prove the number is invalid.
        /// </summary>
        public bool IsSNValid(String serialNumber)
        {
            const string strAction = "IsSNValid";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsSNValid(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsSNValid in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Validates a product number through the service. As with IsSNValid, every failure path
        /// returns false.
        /// </summary>
        public bool IsPNValid(String productNumber)
        {
            const string strAction = "IsPNValid";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsPNValid(productNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsPNValid in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Returns the printers stored locally on the service side, or null on any failure.
        /// </summary>
        public List<PrinterInfo> GetDevicesInfoFromRegistry()
        {
            const string strAction = "GetDevicesInfoFromRegistry";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetDevicesInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetDevicesInfoFromRegistry in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Returns the stored remote devices, or null on any failure.
        /// </summary>
        public List<PrinterInfo> GetRemoteDevicesInfoFromRegistry()
        {
            const string strAction = "GetRemoteDevicesInfoFromRegistry";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetRemoteDevicesInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetRemoteDevicesInfoFromRegistry in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Returns PC information the service derives from PID data, or null on any failure.
        /// </summary>
        public PCInfo GetCurrentPCInfoFromPID()
        {
            const string strAction = "GetCurrentPCInfoFromPID";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetCurrentPCInfoFromPID(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetCurrentPCInfoFromPID in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// True while GetPCInfo holds _objLocker and is fetching. GetCurrentPCInfoFromRegistry
        /// reads it without the lock.
        /// </summary>
        private Boolean _isGetCurrentPCInfoExecuting = false;
        /// <summary>
        /// Last PC info returned by the service. It is kept after a fetch ends and is only
        /// overwritten by a later successful fetch.
        /// </summary>
        private PCInfo _pcInfo = null;
        /// <summary>
        /// Returns the cached value when a fetch is running and a cache exists; otherwise it
        /// fetches again under the lock.
        /// </summary>
        public PCInfo GetCurrentPCInfoFromRegistry()
        {
            // Example: thread A is inside GetPCInfo and an earlier fetch filled _pcInfo, so thread
            // B gets that cached object at once. Had no earlier fetch succeeded, B would wait on
            // _objLocker and then fetch itself.
            if (_isGetCurrentPCInfoExecuting == true && _pcInfo != null)
            {
                return _pcInfo;
            }
            
            return GetPCInfo();
        }

        /// <summary>
        /// Serialized fetch: only one thread at a time runs the handshake and the service call, and
        /// the result is stored in _pcInfo on success.
        /// </summary>
        private PCInfo GetPCInfo()
        {
            lock (_objLocker)
            {
                // Set before the handshake so that other threads arriving meanwhile can be served
                // from the cache.
                _isGetCurrentPCInfoExecuting = true;
                const string strAction = "GetCurrentPCInfoFromRegistry";
                IServiceInterface wcfChannel = GetHPSAChannel();

                if (!Instance.InitiateClientSession(strAction, wcfChannel))
                {
                    _isGetCurrentPCInfoExecuting = false;
                    return null;
                }

                try
                {
                    if (wcfChannel != null)
                    {
                        // The cache is replaced only on a successful call; an exception leaves the
                        // previous value in place.
                        _pcInfo = wcfChannel.GetCurrentPCInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                        return _pcInfo;
                    }
                }
                catch (Exception ex)
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("exception in GetCurrentPCInfoFromRegistry in IDevicesElev.cs: " + ex.Message);
                    }
                }
                finally
                {
                    Close(wcfChannel);
                    // Cleared after each fetch, as after a failed handshake above, so the cache is
                    // served only while another fetch is in progress.
                    _isGetCurrentPCInfoExecuting = false;
                }

                return null;
            }
        }

        /// <summary>
        /// Sends the printers' specifications for the service to store. Nothing is returned.
        /// </summary>
        public void SaveDeviceSpecFromService(List<PrinterInfo> printerInfo)
        {
            const string strAction = "SaveDeviceSpecFromService";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveDeviceSpecFromService(printerInfo, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetDeviceSpecifications in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return;
        }

        /// <summary>
        /// Has the service build a specification for one printer from local data, and returns it or
        /// null on failure.
        /// </summary>
        public DeviceSpecification SetDeviceSpecificationsFromLocal(PrinterInfo printer)
        {
            const string strAction = "SetDeviceSpecificationsFromLocal";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.SetDeviceSpecificationsFromLocal(printer, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetDeviceSpecificationsFromLocal in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Stores a list of specifications for one serial number. The local argument is forwarded
        /// as a plain string.
        /// </summary>
        public void SaveDeviceSpecifications(List<DeviceSpecification> list, String serialNo, String local)
        {
            const string strAction = "SaveDeviceSpecifications";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveDeviceSpecifications(list, serialNo, local, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SaveDeviceSpecifications in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Looks up device data from PID. The three optional lists default to null and are
        /// forwarded unchanged after the token. The method returns null on any failure.
        /// </summary>
        public ProductIDServiceResult[] GetDevicesInfoFromPID(String clientId, List<String> serialNumberList = null, List<String> productNameList = null, List<String> productNumberList = null)
        {
            const string strAction = "GetDevicesInfoFromPID";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetDevicesInfoFromPID(clientId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), serialNumberList, productNameList, productNumberList);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetDevicesInfoFromPID in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Applies a PID lookup result to a manually added device. In the contract call the token
        /// comes first, ahead of result, deviceInfo and isManuallyAdd.
        /// </summary>
        public void SetPIDDataForManuallyAddDevice(ProductIDServiceResult result, PrinterInfo deviceInfo,bool isManuallyAdd)
        {
            const string strAction = "SetPIDDataForManuallyAddDevice";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetPIDDataForManuallyAddDevice(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), result, deviceInfo, isManuallyAdd);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetDevicesInfoFromPID in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Login-profile variant of SetPIDDataForManuallyAddDevice, with IsUserSignedIn appended
        /// last.
        /// </summary>
        public void SetPIDForLoginManuallyAddDevice(ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd,bool IsUserSignedIn)
        {
            const string strAction = "SetPIDForLoginManuallyAddDevice";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetPIDForLoginManuallyAddDevice(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), result, deviceInfo, isManuallyAdd, IsUserSignedIn);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetPIDForLoginManuallyAddDevice in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Sends the dictionary of serial numbers and product types after the token. Entries are
        /// not checked here.
        /// </summary>
        public void SetProductType(Dictionary<string, string> sNProductTypedic)
        {
            const string strAction = "SetProductType";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetProductType(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), sNProductTypedic);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetProductType in IDevicesElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Saves one key and value pair. There is no null check on the channel, so a null channel
        /// ends in the catch below as a NullReferenceException.
        /// </summary>
        public void SaveConfigVersion(string strKey, string strValue)
        {
            const string strAction = "SaveConfigVersion";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.SaveConfigVersion(strKey, strValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SaveConfigVersion: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Returns the diagnostic result text from the service. An empty string comes back on the
        /// early return and whenever the call does not complete.
        /// </summary>
        public string GetUEFIDiagnosticResult()
        {
            const string strAction = "GetUEFIDiagnosticResult";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return string.Empty;
            }

            // Stays empty unless the service call returns, so one return statement covers the
            // null-channel and exception paths.
            String strResultTxt = string.Empty;

            try
            {
                if (wcfChannel != null)
                {
                    strResultTxt = wcfChannel.GetUEFIDiagnosticResult(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in GetUEFIDiagnosticResult in IUEFIDiagnosticElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return strResultTxt;
        }

        /// <summary>
        /// Static client record shared by every instance and thread. It carries the client id and
        /// protected token and supplies the temp token for each action string. CloseClientSession,
        /// DestroyServiceInstance and CloseWCF set it to null, and the next Instance access then
        /// builds a new one.
        /// </summary>
        internal static Client ClientInfo { get; set; }

        /// <summary>
        /// Taken by the Instance getter and by Close, so a rebuild and a shutdown cannot
        /// interleave.
        /// </summary>
        private static readonly object InstanceCheckLock = new object();

        /// <summary>
        /// Set once by Close and not cleared anywhere in this class; from then on Instance returns
        /// a dummy object.
        /// </summary>
        private static bool _instanceClosed = false;

        /// <summary>
        /// Returns the singleton and rebuilds it whenever no valid session is held. The path is:
        /// closed check, fast reuse, service start, Client creation, caller checks, a new instance,
        /// InitServiceInterface, and closing the init proxy on success.
        /// </summary>
        public static ServiceInterface Instance
        {
            get
            {
                lock (InstanceCheckLock)
                {
                    if (_instanceClosed)
                    {
                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("ServiceInterface Instance already closed, return a dummy instance");
                        }
                        // Creates an object only if none exists. Close has just set _instance to
                        // null, so after Close callers still get a non-null object, marked as a
                        // dummy.
                        if (_instance == null) _instance = new ServiceInterface();
                        _instance.isDummyInstance = true;
                        return _instance;
                    }

                    // Fast path: with a token already held and the service running, the existing
                    // singleton is returned without a new handshake.
                    if (ClientInfo != null && ClientInfo.Token != null)
                    {
                        //Make sure service is started
                        if (!ServiceUtil.IsServiceStarted())
                        {
                            if (DebugLog.IsDebug)
                            {
                                DebugLog.LogDebugMessage("service not started, trying to start the service");
                            }

                            // The result of StartService is not checked here. InitServiceInterface
                            // checks the service again further down and fails the instance if it
                            // is still not running.
                            ServiceUtil.StartService();

                            //When a service being stopped, by design it would clear all the pipe clients. To make sure ClientInfo has valid token, we have to reset it when required.
                            ClientInfo = null;
                        }
                        else
                        {
                            return _instance;
                        }
                    }

                    // Keeps an existing Client, for example one still waiting for its token, and
                    // creates one only when it is null.
                    ClientInfo = ClientInfo ?? new Client();

                    var callingProcessName = Process.GetCurrentProcess().ProcessName;
                    // The process id is only used to name the debug log below.
                    var processId = Process.GetCurrentProcess().Id.ToString();

                    // Processes named in this list keep their current debug log; any other process
                    // gets a log named after itself. For example, process "Tool" with id 4120 logs
                    // to ServiceInterface_Tool_4120. The name match ignores case.
                    var whiteProcessList = new List<string>() { "HPSF","HPSF_Utils", "HPSF_Tasks", "HPWSD", "ProductConfig" };
                    var result = whiteProcessList.Find(s => String.Compare(s, callingProcessName, ignoreCase: true) == 0);
                    if (string.IsNullOrEmpty(result))
                    {
                        DebugLog.Init("ServiceInterface_" + callingProcessName + "_" + processId);
                    }

                    // StackFrame(1) is the method that read Instance. If its name contains
                    // "invoke" in any letter case, as with a call routed through reflection's
                    // Invoke, the paths are compared below.
                    var method = new StackFrame(1).GetMethod();
                    var type = method.DeclaringType;
                    var name = method.Name;
                    if (name.ToLowerInvariant().Contains("invoke"))
                    {
                        var pathRunningProcess = GetProcessExecutablePath(Process.GetCurrentProcess());
                        // Both paths are made absolute, URL-unescaped and compared in lower case,
                        // so a difference in letter case alone does not count as a mismatch.
                        pathRunningProcess = Uri.UnescapeDataString(System.IO.Path.GetFullPath(pathRunningProcess));
                        var pathInvokingProcess = Assembly.GetEntryAssembly().Location;
                        pathInvokingProcess = Uri.UnescapeDataString(System.IO.Path.GetFullPath(pathInvokingProcess));
                        if (pathInvokingProcess.ToLowerInvariant() != pathRunningProcess.ToLowerInvariant())
                        {
                            // Do not exit, throw an exception instead
                            if (DebugLog.IsDebug)
                            {
                                DebugLog.LogDebugMessage($@"Illegal operation. Calling process ({pathInvokingProcess}) is not the same as process invoking method  ({pathRunningProcess})");
                            }
                            // Thrown rather than returned, so the code that read Instance sees the
                            // failure. No new singleton is created on this path.
                            throw (new Exception("Invoking methods is not allowed."));
                        }
                    }

                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("start to init ServiceInterface instance, the calling assembly name is: " + Assembly.GetCallingAssembly().FullName);
                        DebugLog.LogDebugMessage($"the calling type is {type} and the method name is {name}");
                    }

                    // A new singleton replaces any previous one. InitiateClientSession then passes
                    // this new object through _instance to its validator.
                    _instance = new ServiceInterface();

                    // A failed init does not return null: the new object is marked with
                    // isInvalidClient and handed back as is.
                    if (!_instance.InitServiceInterface())
                    {
                        _instance.isInvalidClient = true;
                        return _instance;
                    }

                    //Close the WCF proxy(_proxyReference) after initiate session is done
                    Close(_proxyReference);
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("close the token init service proxy reference");
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Private, so the singleton can only be built inside the Instance getter.
        /// </summary>
        private ServiceInterface()
        {

        }

        /// <summary>
        /// Makes sure the service runs, starts the session-refresh timer once, and runs the
        /// handshake on a fresh proxy. It returns false if the service is still not started after
        /// one start attempt, or if the handshake fails.
        /// </summary>
        private bool InitServiceInterface()
        {
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("inside InitServiceInterface, called from process: " +
                                         Process.GetCurrentProcess().ProcessName);
            }

            if (!ServiceUtil.IsServiceStarted())
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("service not started, trying to start the service");
                }
                ServiceUtil.StartService();

                if (!ServiceUtil.IsServiceStarted())
                {
                    return false;
                }
            }

            if (ReCreateSessionTimer == null)
            {
                // 3480000 ms is 58 minutes. System.Timers.Timer repeats by default, so the
                // handshake runs again at each interval until the timer is disposed.
                ReCreateSessionTimer=new Timer(3480000);
                ReCreateSessionTimer.Elapsed += new ElapsedEventHandler(recreateSessionTimer_Elapsed);
                ReCreateSessionTimer.Start();
            }

            return InitiateClientSession();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Passing no channel makes InitiateClientSession open a new
        /// proxy into _proxyReference and run the handshake with an empty message.
        /// </summary>
        private void recreateSessionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            InitiateClientSession();
        }

        /// <summary>
        /// Proxy opened by InitiateClientSession when it is given no channel. SetClientToken
        /// fetches the client token through it, and the Instance getter closes it after a
        /// successful init.
        /// </summary>
        static IServiceInterface _proxyReference = null;

        /// <summary>
        /// Handshake in two steps: send a new GUID through StartClientSession, then let
        /// ServiceValidator check it along with messageToServer. It returns the validator's result,
        /// or false if no channel exists or either step throws. Operations pass their action string
        /// as the message; the getter and the timer pass an empty one. A failed handshake closes the
        /// channel it ran on, since the caller then returns at once.
        /// </summary>
        internal bool InitiateClientSession(string messageToServer = "", IServiceInterface serviceInterface = null)
        {
            if (serviceInterface == null)
            {
                // Only when no channel is given. Per-operation calls pass their own channel and
                // leave _proxyReference as it was. The proxy of an earlier handshake is closed first.
                Close(_proxyReference);
                _proxyReference = serviceInterface = GetHPSAChannel();
            }
            // A new GUID for every handshake, so no two handshakes share a temp token.
            var tempToken = Guid.NewGuid().ToString();

            try
            {
                if (serviceInterface != null)
                {
                    serviceInterface.StartClientSession(tempToken);
                }
                else
                {
                    // GetHPSAChannel gave no channel, so the handshake cannot start.
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in InitiateClientSession: " + ex.Message);
                }
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
                Close(serviceInterface);
                return false;
            }

            try
            {
                // The validator is created and disposed for each handshake. It receives the static
                // _instance rather than this, which matters when the timer fires on an older
                // instance.
                using (ServiceValidator sv = new ServiceValidator(tempToken, _instance, messageToServer))
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("Valid result sent from server: " + sv.ValidResult);
                    }
                    if (!sv.ValidResult)
                    {
                        Close(serviceInterface);
                    }
                    return sv.ValidResult;
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in InitiateClientSession: " + ex.Message);
                }
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
            }

            Close(serviceInterface);
            return false;
        }

        /// <summary>
        /// Asks the service, through _proxyReference, for the token of ClientInfo.ClientId and
        /// stores it in ClientInfo through ClientUtil.ProtectToken. It works only while
        /// _proxyReference is open; the Instance getter closes it after InitServiceInterface
        /// returns. Exceptions are logged and swallowed, which leaves ClientInfo without a new
        /// token.
        /// </summary>
        internal void SetClientToken()
        {
            try
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("trying to get the token from pipe server for the client: " + ClientInfo.ClientId);
                }
                if (_proxyReference != null)
                    ClientUtil.ProtectToken(ClientInfo, _proxyReference.GetClientToken(ClientInfo.ClientId));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetClientToken: " + ex.Message);
                }
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Resets the static session state so that the next Instance access rebuilds everything, a
        /// new timer included. It closes no channel, takes no lock and leaves _instanceClosed
        /// unchanged.
        /// </summary>
        public static void DestroyServiceInstance()
        {
            _instance = null;
            ClientInfo = null;
            ReCreateSessionTimer?.Dispose();
            ReCreateSessionTimer = null;
        }

        /// <summary>
        /// Closes the base connection and clears the same state as DestroyServiceInstance. Unlike
        /// Close, it leaves _instanceClosed false and does not end the client session on the
        /// service, so a later Instance access builds a working singleton again.
        /// </summary>
        public void CloseWCF()
        {
            base.Close();
            //Reset session
            _instance = null;
            ClientInfo = null;
            ReCreateSessionTimer?.Dispose();
            ReCreateSessionTimer = null;
        }

        /// <summary>
        /// One-time shutdown under InstanceCheckLock: end the client session, close the base
        /// connection, clear the static state and set _instanceClosed. Any later call returns at
        /// once.
        /// </summary>
        public override void Close()
        {
            lock (InstanceCheckLock)
            {
                if (_instanceClosed) return;

                if (DebugLog.IsDebug)
                {
                    //Log where is calling Close this time, used for bug tracking
                    var method = new StackFrame(1).GetMethod();
                    var type = method.DeclaringType;
                    var name = method.Name;
                    DebugLog.LogDebugMessage("Close called to close WCF channel, the calling assembly name is: " + Assembly.GetCallingAssembly().FullName);
                    DebugLog.LogDebugMessage($"the calling type is {type} and the method name is {name}");
                }

                if (_instance != null)
                {
                    // CloseClientSession reads Instance, whose getter takes InstanceCheckLock
                    // again. Monitor locks are re-entrant on the same thread, so this does not
                    // deadlock, and _instanceClosed is still false here, so the getter follows its
                    // normal path.
                    _instance.CloseClientSession();
                }

                base.Close();

                //Reset session
                DestroyServiceInstance();

                // Set last, after the state is cleared; from now on Instance hands out only the
                // dummy object.
                _instanceClosed = true;
            }
        }

        /*
         * In below cases, the process.MainModule will failed:
         * 1. target process is 64 bit, current process is 32 bit
         * 2. part of common services used to run under LocalService and LocalSystem respectively, if current user is LocalService and process is LocalSystem or otherwise, it will failed
         * 3. current process has no enough permission to access target process
         * **/
        private static string GetProcessExecutablePath(Process process)
        {
            try
            {
                // MainModule is the quick path; the comment above lists when it throws.
                return process.MainModule.FileName;
            }
            catch
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("get executable name with MainModule failed, try the wmi way");
                }
                // Fallback: scan every process through WMI and return the executable path whose
                // ProcessID matches. Ids are compared as strings, and rows that throw while being
                // read are skipped.
                using (var searcher = new ManagementObjectSearcher("SELECT ExecutablePath, ProcessID FROM Win32_Process"))
                using (var objects = searcher.Get())
                {
                    foreach (var managementObject in objects)
                    {
                        try
                        {
                            var id = managementObject["ProcessID"];
                            var path = managementObject["ExecutablePath"];
                            if (path != null && id.ToString() == process.Id.ToString())
                            {
                                return path.ToString();
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            managementObject.Dispose();
                        }
                    }
                }
            }
            // Reached when the WMI scan finds no matching process with a path.
            return "";
        }

        /// <summary>
        /// Tells the service whether an analysis has started or stopped; nothing is returned.
        /// </summary>
        public void SetAnalysisStatus(bool isStarted)
        {
            const string strAction = "SetAnalysisStatus";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetAnalysisStatus(isStarted, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetAnalysisStatus: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Starts an analysis of the given scan type for the listed serial numbers. isManual is
        /// forwarded unchanged. In debug mode an exception logs both its message and its stack.
        /// </summary>
        public void RunAnalysis(bool isManual,ScanTypeEnum scanType,List<string> serialNumberList)
        {
            const string strAction = "RunAnalysis";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RunAnalysis(isManual, scanType, serialNumberList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in RunAnalysis: " + ex.Message);
                }
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("stacktrace: " + ex.StackTrace);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Saves the analysis schedule as three strings. SetAnalysisScheduleFrequncey calls it with
        /// only a weekday and null time and level.
        /// </summary>
        public void SaveAnaysisSettings(String frequency, String time, String level)
        {
            const string strAction = "SaveAnaysisSettings";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveAnaysisSettings(frequency, time, level, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SaveAnaysisSettings: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stops the running analysis; isLocal is forwarded as given.
        /// </summary>
        public void StopAnalysis(Boolean isLocal)
        {
            const string strAction = "StopAnalysis";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.StopAnalysis(isLocal,TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in StopAnalysis: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Has the service create the scheduled task for analysis under the given user name, task
        /// name and description.
        /// </summary>
        public void SetAnalysisScheduledTask(String userName, String strName, String strDescription)
        {
            const string strAction = "SetAnalysisScheduledTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetAnalysisScheduledTask(userName,strName,strDescription, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetAnalysisScheduledTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the taskbar icon index through the service. In debug mode the full exception text
        /// is logged.
        /// </summary>
        public void SetTaskBarStatusInReg(int taskbarIconIndex)
        {
            const string strAction = "SetTaskBarStatusInReg";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetTaskBarStatusInReg(taskbarIconIndex, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("[ERROR] Exception in SetTaskBarStatusInReg: " + ex.ToString());
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Saves tomorrow's weekday as the analysis frequency, with time and level left null. On a
        /// Wednesday it sends "Thursday"; on a Saturday it wraps to "Sunday".
        /// </summary>
        public void SetAnalysisScheduleFrequncey()
        {
            String dayOfWeek = DayOfWeek.Sunday.ToString();
            try
            {

                switch (DateTime.Now.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        dayOfWeek = DayOfWeek.Monday.ToString();
                        break;

                    case DayOfWeek.Monday:
                        dayOfWeek = DayOfWeek.Tuesday.ToString();
                        break;

                    case DayOfWeek.Tuesday:
                        dayOfWeek = DayOfWeek.Wednesday.ToString();
                        break;

                    case DayOfWeek.Wednesday:
                        dayOfWeek = DayOfWeek.Thursday.ToString();
                        break;

                    case DayOfWeek.Thursday:
                        dayOfWeek = DayOfWeek.Friday.ToString();
                        break;

                    case DayOfWeek.Friday:
                        dayOfWeek = DayOfWeek.Saturday.ToString();
                        break;

                    case DayOfWeek.Saturday:
                        dayOfWeek = DayOfWeek.Sunday.ToString();
                        break;
                }

                // The switch covers all seven weekdays, so dayOfWeek always holds the next day by
                // this point.
                SaveAnaysisSettings(dayOfWeek, null, null);
            }
            catch
            {
                SaveAnaysisSettings(dayOfWeek, null, null);
            }
        }

        /// <summary>
        /// Asks the service to run a battery check; the result is not returned here.
        /// </summary>
        public void RunBatteryCheck()
        {
            const string strAction = "RunBatteryCheck";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RunBatteryCheck(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in RunBatteryCheck in IBatteryElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to end a running battery test.
        /// </summary>
        public void KillBatteryTest()
        {
            const string strAction = "KillBatteryTest";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.KillBatteryTest(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in KillBatteryTest in IBatteryElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }
        /// <summary>
        /// Has the service delete a test file; the file is chosen on the service side, not passed
        /// from here.
        /// </summary>
        public void deleteTestFile()
        {
            const string strAction = "deleteTestFile";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.deleteTestFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in deleteTestFile in IBatteryElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Has the service delete a file it chooses itself; no path is sent from this side.
        /// </summary>
        public void deleteLightHouseFile()
        {
            const string strAction = "deleteLightHouseFile";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.deleteLightHouseFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in deleteLightHouseFile in IBatteryElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Another service-side deletion with no path argument; failures are only logged in debug
        /// mode.
        /// </summary>
        public void deleteObjectAPIFile()
        {
            const string strAction = "deleteObjectAPIFile";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.deleteObjectAPIFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in deleteObjectAPIFile in IBatteryElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Under CloseClientSessionLock, runs one last handshake and tells the service to drop this
        /// client id. ClientInfo is then cleared in finally whatever the outcome, so the next
        /// Instance access builds a new Client. If the handshake fails, the method returns before
        /// the try block and ClientInfo is kept.
        /// </summary>
        public void CloseClientSession()
        {
            lock (CloseClientSessionLock)
            {
                IServiceInterface wcfChannel = GetHPSAChannel();

                const string strAction = "CloseClientSession";

                if (!Instance.InitiateClientSession(strAction, wcfChannel))
                {
                    return;
                }

                try
                {
                    if (wcfChannel != null)
                    {
                        // ClientInfo.ClientId is read here, before the finally block sets
                        // ClientInfo to null.
                        wcfChannel.CloseClientSession(ClientInfo.ClientId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                    }
                }
                catch (Exception ex)
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("exception in CloseClientSession: " + ex.Message);
                    }

                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("stacktrace: " + ex.StackTrace);
                    }
                }
                finally
                {
                    if (wcfChannel != null)
                    {
                        Close(wcfChannel);
                    }

                    ClientInfo = null;
                }
            }
        }

        /// <summary>
        /// Releases one channel. A Faulted channel is aborted and a Closing one is left as it is; any
        /// other channel is closed gracefully and disposed. If closing throws, the channel is aborted and
        /// disposed instead. A client that is not an IClientChannel is ignored.
        /// </summary>
        public static void Close(IServiceInterface client)
        {
            IClientChannel cc = client as IClientChannel;
            try
            {
                if (cc != null && cc.State != CommunicationState.Faulted && cc.State != CommunicationState.Closing)
                {
                    cc.Close();
                    ((IDisposable)client).Dispose();
                    cc = null;
                }
                else if (cc != null && cc.State == CommunicationState.Faulted)
                {
                    cc.Abort();
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in Close in ServiceInterface: " + ex.Message);
                }

                // Abort tears the channel down at once, without the graceful exchange that Close
                // attempted.
                if (cc != null)
                {
                    cc.Abort();
                    ((IDisposable)client).Dispose();
                    cc = null;
                }
            }
        }

        /// <summary>
        /// Sends the last run time to the service. There is no null check on the channel, so a null
        /// channel ends in the catch below.
        /// </summary>
        public void SetLastHPSFRunTime(DateTime lastRunTime)
        {
            const string strAction = "SetLastHPSFRunTime";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.SetLastHPSFRunTime(lastRunTime, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetLastHPSFRunTime: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to record the session id. As with SetLastHPSFRunTime, a null channel is
        /// caught as an exception rather than skipped.
        /// </summary>
        public void SetSessionID()
        {
            const string strAction = "SetSessionID";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.SetSessionID(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetSessionID: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Checks the service state locally through ServiceUtil; no channel or handshake is
        /// involved.
        /// </summary>
        public bool IsServiceStarted()
        {
            return ServiceUtil.IsServiceStarted();
        }

        /// <summary>
        /// Requests a system restore point with the given description. It returns false on a failed
        /// handshake or exception, the same as a refusal from the service.
        /// </summary>
        public bool CreateRestorePoint(string description)
        {
            const string strAction = "CreateRestorePoint";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                return wcfChannel.CreateRestorePoint(description, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateRestorePoint: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return false;
        }

        /// <summary>
        /// Returns the service's answer on whether an update reboot is pending, and false on every
        /// failure path.
        /// </summary>
        public bool IsWindowsUpdateRebootPending()
        {
            const string strAction = "IsWindowsUpdateRebootPending";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                return wcfChannel.IsWindowsUpdateRebootPending(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsWindowsUpdateRebootPending: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return false;
        }

        /// <summary>
        /// A proper way to terminate HPSA, should replace the other 
        /// Environment.Exit invoking.
        /// </summary>
        public void TerminateHPSA()
        {
            const string strAction = "TerminateHPSA";
            IServiceInterface wcfChannel = GetHPSAChannel();

            // A failed handshake returns silently, so the caller cannot tell whether termination
            // was requested.
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.TerminateHPSA(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in TerminateHPSA: " + ex.Message);
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// The handshake and the channel close happen for every caller, but the delete is sent only
        /// when the entry assembly's path equals MainAppPath joined to the executable name. The
        /// comparison ignores case and joins the two by plain concatenation, so MainAppPath must
        /// end with a path separator for them to match.
        /// </summary>
        public void DeleteFile(string filePath)
        {
            const string strAction = "DeleteFile";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                // If the calling process is not the executable HPSF.exe, ignore this operation for service do not have many permissions
                if (wcfChannel != null && String.Compare(Assembly.GetEntryAssembly().Location, SupportAssistantCommon.MainAppPath + "HPSF.exe", ignoreCase: true) == 0)
                {
                    wcfChannel.DeleteFile(filePath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteFile: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        public bool UncompressCabFile(string cabFilePath, string destDirectory)
        {
            return false;
        }

        /// <summary>
        /// Asks the service to end a process, and optionally its whole tree when killProcessTree is
        /// true. The process id is part of the action key: id 4312 gives KillProcess4312.
        /// </summary>
        public void KillProcess(int processId, bool killProcessTree = false)
        {
            string strAction = "KillProcess" + processId;
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.KillProcess(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), killProcessTree);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in KillProcess: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Returns the child process id reported by the service for processId, or -1 on every
        /// failure path.
        /// </summary>
        public int GetChildrenProcessID(int processId)
        {
            const string strAction = "GetChildrenProcessID";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return -1;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetChildrenProcessID(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetChildrenProcessID: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return -1;
        }

        /// <summary>
        /// The proxy waits for the service's reply, so this returns only once the service answers
        /// or the call fails. It returns the exit code as a string, or null on failure.
        /// </summary>
        public string WaitForProcessAndGetExitCode(int processId)
        {
            const string strAction = "WaitForProcessAndGetExitCode";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return null;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.WaitForProcessAndGetExitCode(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in WaitForProcessAndGetExitCode: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return null;
        }

        /// <summary>
        /// Updates the service's record for one serial number; nothing is returned.
        /// </summary>
        public void UpdateNoCO(string serialNumber)
        {
            const string strAction = "UpdateNoCO";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.UpdateNoCO(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in UpdateNoCO: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Deletes the service's record for one serial number.
        /// </summary>
        public void DeleteNoCO(string serialNumber)
        {
            const string strAction = "DeleteNoCO";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.DeleteNoCO(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteNoCO: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to delete a restart marker. It returns false on any failure, as well as
        /// when the service answers false.
        /// </summary>
        public bool DeleteServiceRestartedKey()
        {
            const string strAction = "DeleteServiceRestartedKey";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DeleteServiceRestartedKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteServiceRestartedKey: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }

            return false;
        }

        /// <summary>
        /// Stores the UI language code through the service. The code is sent as is, with no
        /// checking on this side.
        /// </summary>
        public void SetUILanguage(String languageCode)
        {
            const string strAction = "SetUILanguage";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetUILanguage(languageCode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetUILanguage in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores an opt-in setting string through the service.
        /// </summary>
        public void SaveCIPOption(String cipOptin)
        {
            const string strAction = "SaveCIPOption";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SaveCIPOption(cipOptin, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SaveCIPOption in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Reads a color setting from the service. The fallback differs by path: an empty string
        /// when the handshake fails, null when the channel is null or the call throws.
        /// </summary>
        public String GetSysColor()
        {
            const string strAction = "GetSysColor";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return string.Empty; }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetSysColor(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in GetSysColor in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return null;
        }

        /// <summary>
        /// Stores a color setting through the service.
        /// </summary>
        public void SetSysColor(String sysColor)
        {
            const string strAction = "SetSysColor";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetSysColor(sysColor, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetSysColor in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the country, given as a two-letter ISO code.
        /// </summary>
        public void SetCountry(String isoTwoLetter)
        {
            const string strAction = "SetCountry";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetCountry(isoTwoLetter, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetCountry in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the product line string through the service.
        /// </summary>
        public void SetProductLine(String productLine)
        {
            const string strAction = "SetProductLine";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetProductLine(productLine, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetProductLine in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the notification settings. The token comes first in the contract call, and
        /// notifyWarranty, which defaults to null, is forwarded last.
        /// </summary>
        public void SetNotifyMessengerSetting(String notifyTray, String notifyPopup, bool checkRegistration, string notifyWarranty = null)
        {
            const string strAction = "SetNotifyMessengerSetting";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetNotifyMessengerSetting(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), notifyTray, notifyPopup, checkRegistration, notifyWarranty);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetNotifyMessengerSetting in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }
        /// <summary>
        /// Stores only the tray notification setting, with the token sent first.
        /// </summary>
        public void SetNotifyTray(string notifyTray)
        {
            const string strAction = "SetNotifyTray";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetNotifyTray(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), notifyTray);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetNotifyTray in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to reset a mode key; no arguments besides the token are sent.
        /// </summary>
        public void ResetOOBEModeKey()
        {
            const string strAction = "ResetOOBEModeKey";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.ResetOOBEModeKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in ResetOOBEModeKey in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Switches the profile feature on or off through the service.
        /// </summary>
        public void SetProfileEnabled(Boolean profileIsEnabled)
        {
            const string strAction = "SetProfileEnabled";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetProfileEnabled(profileIsEnabled, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetProfileEnabled in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Switches the services feature on or off through the service.
        /// </summary>
        public void SetServicesEnabled(Boolean servicesIsEnabled)
        {
            const string strAction = "SetServicesEnabled";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetServicesEnabled(servicesIsEnabled, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetServicesEnabled in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the version string given by the caller.
        /// </summary>
        public void SetMyServicesVersion(String version)
        {
            const string strAction = "SetMyServicesVersion";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetMyServicesVersion(version, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetMyServicesVersion in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores a preference value as a string.
        /// </summary>
        public void SetPersonalizedOffer(String value)
        {
            const string strAction = "SetPersonalizedOffer";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetPersonalizedOffer(value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetPersonalizedOffer in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Updates one named contact option parameter.
        /// </summary>
        public void UpdateContactOptionParameter(string parameterName, string parameterValue)
        {
            const string strAction = "UpdateContactOptionParameter";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.UpdateContactOptionParameter(parameterName, parameterValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in UpdateContactOptionParameter in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Updates one named entry of contact option data. It has the same shape as the parameter
        /// method above, but a separate action key and contract operation.
        /// </summary>
        public void UpdateContactOptionData(string parameterName, string parameterValue)
        {
            const string strAction = "UpdateContactOptionData";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.UpdateContactOptionData(parameterName, parameterValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in UpdateContactOptionData in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to remove the stored contact option parameters.
        /// </summary>
        public void RemovePreviousContactOptionParameters()
        {
            const string strAction = "RemovePreviousContactOptionParameters";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RemovePreviousContactOptionParameters(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in RemovePreviousContactOptionParameters in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to write the opt-in keys; the values are chosen on the service side.
        /// </summary>
        public void SetOOBEOptinKeys()
        {
            const string strAction = "SetOOBEOptinKeys";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetOOBEOptinKeys(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetOOBEOptinKeys in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the first-boot task status string.
        /// </summary>
        public void SetFirstBootTaskStatus(String status)
        {
            const string strAction = "SetFirstBootTaskStatus";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetFirstBootTaskStatus(status, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in SetFirstBootTaskStatus in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Removes the first-boot task status key set by SetFirstBootTaskStatus.
        /// </summary>
        public void RemoveFirstBootTaskStatusKey()
        {
            const string strAction = "RemoveFirstBootTaskStatusKey";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.RemoveFirstBootTaskStatusKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Exception in RemoveFirstBootTaskStatusKey in IHPSASettingsElev.cs: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Asks the service to delete a temporary session. The channel is not null-checked, so a
        /// null channel is caught and logged.
        /// </summary>
        public void DeleteTempSession()
        {
            const string strAction = "DeleteTempSession";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.DeleteTempSession(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteTempSession: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores an opt-in date string as given; it is not parsed on this side.
        /// </summary>
        public void SetOptinDate(string date)
        {
            const string strAction = "SetOptinDate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.SetOptinDate(date, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetOptinDate: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Starts a named task through the service.
        /// </summary>
        public void StartTask(string strName)
        {
            const string strAction = "StartTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.StartTask(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in StartTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stops a named task through the service.
        /// </summary>
        public void StopTask(string taskName)
        {
            const string strAction = "StopTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.StopTask(taskName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in StopTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Deletes a named task through the service. Only strName and the token are sent.
        /// </summary>
        public void DeleteTask(string strName, bool closeSession = false)
        {
            const string strAction = "DeleteTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.DeleteTask(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DeleteTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Postpones a named task by the given TimeSpan, which is sent to the service unchanged.
        /// </summary>
        public void PostponeTask(string taskName, TimeSpan timeToPostpone)
        {
            const string strAction = "PostponeTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.PostponeTask(taskName, timeToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in PostponeTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Checks whether a task exists in the given folder, and returns false on every failure
        /// path.
        /// </summary>
        public bool DoesTaskExist(string strName,string taskFolder)
        {
            const string strAction = "DoesTaskExist";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DoesTaskExist(strName, taskFolder, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DoesHPSATaskExist: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// The task name is part of the action key, so for a task named Daily the key is
        /// DoesHPSATaskExistDaily. It returns false on every failure path.
        /// </summary>
        public bool DoesHPSATaskExist(string taskName)
        {
            string strAction = "DoesHPSATaskExist" + taskName;
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.DoesHPSATaskExist(taskName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in DoesHPSATaskExist: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Returns whether the named task is running, and false on every failure path.
        /// </summary>
        public bool IsTaskRunning(string strName)
        {
            const string strAction = "IsTaskRunning";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return false;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsTaskRunning(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsTaskRunning: " + ex.Message);
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("stacktrace: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Returns the task's last run time, or DateTime.MinValue when anything fails.
        /// </summary>
        public DateTime GetTaskLastRunDate(string strName)
        {
            const string strAction = "GetTaskLastRunDate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return DateTime.MinValue;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetTaskLastRunDate(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetTaskLastRunDate: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the task's next run time, or DateTime.MinValue when anything fails.
        /// </summary>
        public DateTime GetTaskNextRunDate(string strName)
        {
            const string strAction = "GetTaskNextRunDate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return DateTime.MinValue;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetTaskNextRunDate(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetTaskNextRunDate: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Creates the opt-in task; isPreinstall and rebootRequired are forwarded as given.
        /// </summary>
        public void CreateOptinTask(bool isPreinstall, bool rebootRequired)
        {
            const string strAction = "CreateOptinTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.CreateOptinTask(isPreinstall, rebootRequired, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateOptinTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates the quick-start task; only the token is sent.
        /// </summary>
        public void CreateQuickStartTask()
        {
            const string strAction = "CreateQuickStartTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.CreateQuickStartTask(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateQuickStartTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates the first-boot task. The channel is not null-checked, so a null channel is
        /// caught as an exception.
        /// </summary>
        public void CreateFirstBootTask(bool isPreinstall)
        {
            const string strAction = "CreateFirstBootTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.CreateFirstBootTask(isPreinstall, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateFirstBootTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates a reboot task postponed by hoursToPostpone. The value is sent as a double, so
        /// fractions of an hour reach the service unchanged.
        /// </summary>
        public void CreateRebootTask(string rebootTaskName,double hoursToPostpone)
        {
            const string strAction = "CreateRebootTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.CreateRebootTask(rebootTaskName,hoursToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateRebootTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates the pending-action task postponed by the given number of hours.
        /// </summary>
        public void CreateActionPendingTask(double postponeHours)
        {
            const string strAction = "CreateActionPendingTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.CreateActionPendingTask(postponeHours, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateActionPendingTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates an instant task that runs the updater with the given parameter string.
        /// </summary>
        public void CreateUpdaterInstantTask(string taskName, String updaterParams)
        {
            const string strAction = "CreateUpdaterInstantTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.CreateUpdaterInstantTask(taskName, updaterParams, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateUpdaterInstantTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Sends the request only when the entry assembly is the main executable under MainAppPath.
        /// Path.Combine is used here, so unlike DeleteFile, MainAppPath needs no trailing
        /// separator. Other callers still run the handshake, but nothing is created.
        /// </summary>
        public void CreateInstantTask(string sApp, string taskName, string updaterParams)
        {
            const string strAction = "CreateInstantTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                // Only HPSF running from the program directory can call this method with success
                if (String.Compare(Assembly.GetEntryAssembly().Location, System.IO.Path.Combine(SupportAssistantCommon.MainAppPath, "HPSF.exe"), ignoreCase: true) == 0)
                {
                    wcfChannel.CreateInstantTask(sApp, taskName, updaterParams, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
                else if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("CreateInstantTask: Callder is not in whitelist");
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateInstantTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Creates the critical-update task postponed by hoursToPostpone, with no null check on the
        /// channel.
        /// </summary>
        public void CreateCriticalUpdateTask(string taskName,double hoursToPostpone)
        {
            const string strAction = "CreateCriticalUpdateTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                wcfChannel.CreateCriticalUpdateTask(taskName,hoursToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in CreateCriticalUpdateTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Postpones the opt-in task; the delay is chosen on the service side.
        /// </summary>
        public void PostponeOptinTask()
        {
            const string strAction = "PostponeOptinTask";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.PostponeOptinTask(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in PostponeOptinTask: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the time of the last opt-in popup.
        /// </summary>
        public void SetScheduledTaskLastOptinPopupDate(DateTime time)
        {
            const string strAction = "SetScheduledTaskLastOptinPopupDate";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return;
            }

            try
            {
                if (wcfChannel != null)
                {
                    wcfChannel.SetScheduledTaskLastOptinPopupDate(time, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetScheduledTaskLastOptinPopupDate: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Returns a video memory value as a string, or an empty string on every failure path.
        /// </summary>
        public String GetVideoRAM()
        {
            const string strAction = "GetVideoRAM";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return string.Empty;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetVideoRAM(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetVideoRAM: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the service's answer on whether the browser is installed. The fallback differs
        /// by path: true when the handshake fails, false when the channel is null or the call
        /// throws.
        /// </summary>
        public bool IsEdgeInstalled()
        {
            const string strAction = "IsEdgeInstalled";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return true;
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.IsEdgeInstalled(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in IsEdgeInstalled: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return false;
        }

        /// <summary>
        /// Returns up to ResultNumber eligible XML elements, 5 by default, with
        /// DayRangeBeforeLastCheckDate defaulting to 100. Both are forwarded after the token. On
        /// failure a new empty list is returned rather than null.
        /// </summary>
        public List<XmlNode> GetEligibleElements(int ResultNumber = 5, int DayRangeBeforeLastCheckDate = 100)
        {
            const string strAction = "GetEligibleElements";
            IServiceInterface wcfChannel = GetHPSAChannel();

            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            {
                return new List<XmlNode>();
            }

            try
            {
                if (wcfChannel != null)
                {
                    return wcfChannel.GetEligibleElements(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction), ResultNumber, DayRangeBeforeLastCheckDate);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetEligibleElements: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
            return new List<XmlNode>();
        }

        /// <summary>
        /// Saves one warranty key and value through the contract's SaveWarrantyKey, without a null
        /// check on the channel.
        /// </summary>
        public void saveWarrantyKey(String strKey, String strValue)
        {
            const string strAction = "saveWarrantyKey";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                wcfChannel.SaveWarrantyKey(strKey, strValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in saveWarrantyKey: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Saves a warranty key and value under childNode. The debug message shares its text with
        /// saveWarrantyKey, so the log line alone does not show which one failed.
        /// </summary>
        public void saveWarrantyKeyToChild(String strKey, String strValue,String childNode)
        {
            const string strAction = "saveWarrantyKeyToChild";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                wcfChannel.saveWarrantyKeyToChild(strKey, strValue, childNode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in saveWarrantyKey: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Returns the text the service reads for mountFolder. Both the failed handshake and an
        /// exception give an empty string.
        /// </summary>
        public String readMount(String mountFolder)
        {
            const string strAction = "readMount";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return string.Empty; }

            try
            {
                return wcfChannel.ReadMount(mountFolder, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in readMount: " + ex.Message);
                }
                return "";
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Stores the first-boot value string through the service.
        /// </summary>
        public void SetFirstBoot(String value)
        {
            const string strAction = "SetFirstBoot";
            IServiceInterface wcfChannel = GetHPSAChannel();
            if (!Instance.InitiateClientSession(strAction, wcfChannel))
            { return; }

            try
            {
                wcfChannel.SetFirstBoot(value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(strAction), strAction));
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in SetFirstBoot: " + ex.Message);
                }
            }
            finally
            {
                Close(wcfChannel);
            }
        }

        /// <summary>
        /// Static, so CloseClientSession calls from any thread run one at a time.
        /// </summary>
        private static readonly object CloseClientSessionLock = new object();
    }
}
