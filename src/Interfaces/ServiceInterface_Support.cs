/*
 * Forwards file and string encryption, device detection, device profile edits, device properties
 * held in the registry and product lookups to the service. Each method validates a session named
 * after its operation, opens its own channel, passes its arguments plus the built token, and
 * closes the channel in finally, so no channel outlives a call. Exceptions from the service call
 * are caught: void methods log in debug mode and return, and the others return a fixed fallback
 * such as null, false, an empty string or, for StartDeviceDetections, 99.
 */
using IXVEVO.SupportFramework.Common.Common;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Protect;
using System;
using DeviceSpecification = IXVEVO.SupportFramework.Common.Devices.DeviceSpecification;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Generic interface to make requests, receive updates, and cancel tasks.
    /// </summary>
    public partial class ServiceInterface : InterfaceBase
    {
        #region Device Detection (Win8)
        /// <summary>
        /// Asks the service to encrypt the file at filePath into destinationPath; both paths are
        /// sent unchanged.
        /// </summary>
        public void EncryptFile(string filePath, string destinationPath)
        {
            string token = "EncryptFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.EncryptFile(filePath, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Overload that takes the content as bytes instead of a path. It validates under the name
        /// EncryptFile2, so each overload has its own operation name for validation and for
        /// GetTempToken.
        /// </summary>
        public void EncryptFile(byte[] fileContent, string destinationPath)
        {
            string token = "EncryptFile2";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.EncryptFile(fileContent, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in EncryptFile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends text content that the service writes in encrypted form at destinationPath.
        /// </summary>
        public void SaveAsEncryptedFile(string fileContent, string destinationPath)
        {
            string token = "SaveAsEncryptedFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveAsEncryptedFile(fileContent, destinationPath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SaveAsEncryptedFile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the decrypted text of filePath. Failed validation gives null, while a missing
        /// channel or an exception gives an empty string.
        /// </summary>
        public string DecryptFile(string filePath)
        {
            string token = "DecryptFile";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DecryptFile(filePath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + e.Message);
                return string.Empty;
            }
            finally
            {
                Close(client);
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends a name and a value to the service for encryption; nothing is returned.
        /// </summary>
        public void EncryptString(string name, string value)
        {
            string token = "EncryptString";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.EncryptString(name, value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the decrypted value for name, or an empty string on any failure, so an empty
        /// result cannot be told apart from an empty stored value.
        /// </summary>
        public string DecryptString(string name)
        {
            string token = "DecryptString";
            if (!Instance.InitiateClientSession(token))
            {
                return string.Empty;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DecryptString(name, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + e.Message);
                return string.Empty;
            }
            finally
            {
                Close(client);
            }
            return string.Empty;
        }

        /// <summary>
        /// Starts detection with the given timeout. Auto is a string defaulting to "0" and is sent
        /// after the token.
        /// </summary>
        public void StartDeviceDetection(int detectionTimeout, string Auto = "0")
        {
            string token = "StartDeviceDetection";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.StartDeviceDetection(detectionTimeout, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), Auto);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetection in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Starts detection and returns the device count from the service. The count starts at 99
        /// and keeps that value when validation fails, the call throws or no channel exists, so a
        /// failed session yields 99, not 0.
        /// </summary>
        public int StartDeviceDetections(int detectionTimeout, string Auto = "0")
        {
            var deviceCount = 99;
            string token = "StartDeviceDetections2";
            if (!Instance.InitiateClientSession(token))
            {
                return deviceCount;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    deviceCount = client.StartDeviceDetections(detectionTimeout, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), Auto);
                }
                // Returning inside try lets finally close the channel after the count has been
                // read.
                return deviceCount;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in StartDeviceDetections in IDevicesElev.cs: " + e.ToString());
                return deviceCount;
            }
            finally
            {
                Close(client);
            }

        }

        /// <summary>
        /// Only the token is sent; the caller cannot tell whether a detection was running.
        /// </summary>
        public void CancelDeviceDetections()
        {
            string token = "CancelDeviceDetections";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.CancelDeviceDetections(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CancelDeviceDetections in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Passes the array of device identifiers as given.
        /// </summary>
        public void DownloadImageForDevices(string[] devices)
        {
            string token = "DownloadImageForDevices";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.DownloadImageForDevices(devices, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in DownloadImageForDevices in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Only the token is sent.
        /// </summary>
        public void UpdatePIDInfoForAllDevices()
        {
            string token = "UpdatePIDInfoForAllDevices";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.UpdatePIDInfoForAllDevices(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in UpdatePIDInfoForAllDevices in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends two printer lists: the devices in question and the available devices.
        /// </summary>
        public void PIDDevicesWithIncompleteData(System.Collections.Generic.List<PrinterInfo> printers, System.Collections.Generic.List<PrinterInfo> availableDevices)
        {
            string token = "PIDDevicesWithIncompleteData";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.PIDDevicesWithIncompleteData(printers, availableDevices, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in PIDDevicesWithIncompleteData in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }


        #endregion

        #region Modify Printer Profile
        /// <summary>
        /// The operation name keeps the spelling Modiy, and that string is what validation and
        /// GetTempToken receive, so it has to match the proxy method name used here.
        /// </summary>
        public void ModiyDeviceToProfile(PrinterInfo deviceInfo, bool isEditMode)
        {
            string token = "ModiyDeviceToProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ModiyDeviceToProfile(deviceInfo, isEditMode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in ModiyDeviceToProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Same as ModiyDeviceToProfile for the login profile; IsUserSignedIn is sent after the
        /// token.
        /// </summary>
        public void ModiyDeviceToLoginProfile(PrinterInfo deviceInfo, bool isEditMode, bool IsUserSignedIn)
        {
            string token = "ModiyDeviceToLoginProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ModiyDeviceToLoginProfile(deviceInfo, isEditMode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), IsUserSignedIn);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in ModiyDeviceToProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends the serial number and nickname of the device to add.
        /// </summary>
        public void AddDeviceToProfile(string serialNumber, string nickName)
        {
            string token = "AddDeviceToProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.AddDeviceToProfile(serialNumber, nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in AddDeviceToProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sets one named field to a string value for the device with SerialNumber.
        /// </summary>
        public void ChangeSinglePingValue(string SerialNumber, string Field, string Value)
        {
            string token = "ChangeSinglePingValue";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ChangeSinglePingValue(SerialNumber, Field, Value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in ChangeSinglePingValue in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the service's flag for the given serial number and action, or false on any
        /// failure, so false can also mean the check was not made.
        /// </summary>
        public bool IsSinglePingHasBeenSent(string SerialNumber, int ActionFlag)
        {
            string token = "IsSinglePingHasBeenSent";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsSinglePingHasBeenSent(SerialNumber, ActionFlag, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsSinglePingHasBeenSent in IDevicesElev.cs: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }
        /// <summary>
        /// Sends the serial number of the device to remove.
        /// </summary>
        public void RemoveDeviceFromProfile(string serialNumber)
        {
            string token = "RemoveDeviceFromProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RemoveDeviceFromProfile(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in RemoveDeviceFromProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Login-profile version of RemoveDeviceFromProfile; IsUserSignedIn follows the token.
        /// </summary>
        public void RemoveDeviceFromLoginProfile(string serialNumber, bool IsUserSignedIn)
        {
            string token = "RemoveDeviceFromLoginProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RemoveDeviceFromLoginProfile(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), IsUserSignedIn);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in RemoveDeviceFromLoginProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends the new PC nickname.
        /// </summary>
        public void ChangePCNickName(string nickName)
        {
            string token = "ChangePCNickName";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ChangePCNickName(nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in ChangePCNickName in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Login-profile version of ChangePCNickName; IsUserSignedIn follows the token.
        /// </summary>
        public void ChangePCNickNameForLoginProfile(string nickName, bool IsUserSignedIn)
        {
            string token = "ChangePCNickNameForLoginProfile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ChangePCNickNameForLoginProfile(nickName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), IsUserSignedIn);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in ChangePCNickNameFromLoginProfile in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }
        #endregion

        #region check sn Exists
        /// <summary>
        /// propertyValue is an object whose registry kind defaults to String, and valueKind goes
        /// last, after the token. Returns the service's result, or false on any failure.
        /// </summary>
        public bool AddOrModifyDeviceProperty(string serialNumber, string propertyName, object propertyValue, Microsoft.Win32.RegistryValueKind valueKind = Microsoft.Win32.RegistryValueKind.String)
        {
            string token = "AddOrModifyDeviceProperty";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.AddOrModifyDeviceProperty(serialNumber, propertyName, propertyValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), valueKind);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in AddOrModifyDeviceProperty in IDevicesElev.cs: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Sends two lists, serial numbers and property names, in one call.
        /// </summary>
        public void DeleteDeviceProperty(System.Collections.Generic.List<string> snList, System.Collections.Generic.List<string> propertyList)
        {
            string token = "DeleteDeviceProperty";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.DeleteDeviceProperty(snList, propertyList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteDeviceProperty in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends the list of serial numbers whose devices are removed from the registry.
        /// </summary>
        public void DeleteDevicesFromRegistry(System.Collections.Generic.List<string> snList)
        {
            string token = "DeleteDevicesFromRegistry";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.DeleteDevicesFromRegistry(snList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteDevicesFromRegistry in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// deviceInfo is passed by ref straight through to the proxy, so the caller's variable
        /// holds whatever the proxy call leaves in it. The returned string is empty on any failure.
        /// </summary>
        public string EvaluateSamsungDevice(ref PrinterInfo deviceInfo)
        {
            string token = "EvaluateSamsungDevice";
            if (!Instance.InitiateClientSession(token))
            {
                return "";
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.EvaluateSamsungDevice(ref deviceInfo, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in EvaluateSamsungDevice in IDevicesElev.cs: " + e.Message);
                return "";
            }
            finally
            {
                Close(client);
            }
            return "";
        }
        #endregion

        #region sn
        /// <summary>
        /// Returns the service's flag, or false on any failure.
        /// </summary>
        public bool IsSamsungIntegration()
        {
            string token = "IsSamsungIntegration";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsSamsungIntegration(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsSamsungIntegration in IDevicesElev.cs: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// false means either an invalid serial number or that the check could not be made.
        /// </summary>
        public bool IsSNValid(string serialNumber)
        {
            string token = "IsSNValid";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsSNValid(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsSNValid in IDevicesElev.cs: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// false means either an invalid product number or that the check could not be made.
        /// </summary>
        public bool IsPNValid(string productNumber)
        {
            string token = "IsPNValid";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsPNValid(productNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsPNValid in IDevicesElev.cs: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }
        #endregion

        #region On Register Device
        /// <summary>
        /// Returns null on every failure path, including an explicit null inside try when no
        /// channel exists.
        /// </summary>
        public System.Collections.Generic.List<PrinterInfo> GetDevicesInfoFromRegistry()
        {
            string token = "GetDevicesInfoFromRegistry";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetDevicesInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }

                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetDevicesInfoFromRegistry in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Same failure handling as GetDevicesInfoFromRegistry: every failure gives null.
        /// </summary>
        public System.Collections.Generic.List<PrinterInfo> GetRemoteDevicesInfoFromRegistry()
        {
            string token = "GetRemoteDevicesInfoFromRegistry";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetRemoteDevicesInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }

                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetRemoteDevicesInfoFromRegistry in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the service's PCInfo, or null on any failure.
        /// </summary>
        public PCInfo GetCurrentPCInfoFromPID()
        {
            string token = "GetCurrentPCInfoFromPID";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetCurrentPCInfoFromPID(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }

                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetCurrentPCInfoFromPID in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the service's PCInfo, or null on any failure, as GetCurrentPCInfoFromPID does.
        /// </summary>
        public PCInfo GetCurrentPCInfoFromRegistry()
        {
            string token = "GetCurrentPCInfoFromRegistry";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetCurrentPCInfoFromRegistry(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }

                return null;
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetCurrentPCInfoFromRegistry in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends the printer list; failures are logged and dropped.
        /// </summary>
        public void SaveDeviceSpecFromService(System.Collections.Generic.List<PrinterInfo> printerInfo)
        {
            string token = "SaveDeviceSpecFromService";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveDeviceSpecFromService(printerInfo, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetDeviceSpecifications in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Returns the DeviceSpecification the service builds for the printer, or null on any
        /// failure.
        /// </summary>
        public DeviceSpecification SetDeviceSpecificationsFromLocal(PrinterInfo printer)
        {
            string token = "SetDeviceSpecificationsFromLocal";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.SetDeviceSpecificationsFromLocal(printer, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetDeviceSpecificationsFromLocal in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }

            return null;
        }

        /// <summary>
        /// Sends the specification list together with the serial number and the local value.
        /// </summary>
        public void SaveDeviceSpecifications(System.Collections.Generic.List<DeviceSpecification> list, string serialNo, string local)
        {
            string token = "SaveDeviceSpecifications";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveDeviceSpecifications(list, serialNo, local, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SaveDeviceSpecifications in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// clientId goes first, then the token, then three optional filter lists that default to
        /// null. Returns null on any failure.
        /// </summary>
        public ProductIDServiceResult[] GetDevicesInfoFromPID(string clientId, System.Collections.Generic.List<string> serialNumberList = null, System.Collections.Generic.List<string> productNameList = null, System.Collections.Generic.List<string> productNumberList = null)
        {
            string token = "GetDevicesInfoFromPID";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetDevicesInfoFromPID(clientId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), serialNumberList, productNameList, productNumberList);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetDevicesInfoFromPID in IDevicesElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }

        /// <summary>
        /// The token is the first argument of this proxy call, ahead of the result, the device and
        /// the flag.
        /// </summary>
        public void SetPIDDataForManuallyAddDevice(ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd)
        {
            string token = "SetPIDDataForManuallyAddDevice";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetPIDDataForManuallyAddDevice(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), result, deviceInfo, isManuallyAdd);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetDevicesInfoFromPID in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// The token is again the first argument, with IsUserSignedIn appended after the manual
        /// flag.
        /// </summary>
        public void SetPIDForLoginManuallyAddDevice(ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd, bool IsUserSignedIn)
        {
            string token = "SetPIDForLoginManuallyAddDevice";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetPIDForLoginManuallyAddDevice(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), result, deviceInfo, isManuallyAdd, IsUserSignedIn);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetPIDForLoginManuallyAddDevice in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Sends the dictionary after the token.
        /// </summary>
        public void SetProductType(System.Collections.Generic.Dictionary<string, string> sNProductTypedic)
        {
            string token = "SetProductType";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetProductType(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), sNProductTypedic);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetProductType in IDevicesElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }
        #endregion
    }
}
