/*
 * Declares the session-bound WCF contract through which a client asks a local service to run
 * update, scan, device, profile, settings, scheduled-task, warranty, process, file and encryption
 * work. SessionMode.Required makes the binding support sessions. Every operation asks for
 * EncryptAndSign protection, so a host on a binding that cannot give message protection fails to
 * open. A channel's first call must be an initiating operation: StartClientSession, or one
 * declared without session flags, such as GetEligibleElements and the encryption and host-key
 * calls. The other operations cannot open a session, and all but CloseClientSession end it after
 * replying, so a client opens a new channel and calls StartClientSession before each of them. The
 * two EncryptFile overloads carry distinct Name values because one contract cannot hold two
 * operations with the same name.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using Microsoft.Win32;
using System.Net.Security;
using System.Xml;


/// <summary>
/// Service Interface Namespace.
/// </summary>
namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Service interface.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IServiceInterface
    {
        #region Update Communication Methods

        /// <summary>
        /// Gets all action items.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <returns>All action items.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        List<ActionItemBase> GetAllActionItems(string token);

        /// <summary>
        /// Saves the action item.
        /// </summary>
        /// <param name="guid">GUID of the action item.</param>
        /// <param name="serialNumber">Serial Number of the associated device.</param>
        /// <param name="date">Date and time of the action.</param>
        /// <param name="activity">Associated activity done for the action item.</param>
        /// <param name="isRead">Is the action item read?.</param>
        /// <param name="token">Token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveActionItem(string guid, string serialNumber, DateTime date, string activity, bool isRead, string token);

        /// <summary>
        /// The bool return is the only result this call gives back, unlike DownloadInstallUpdate,
        /// which returns the resulting action item. Like the other update operations, it must
        /// follow StartClientSession on a fresh channel and closes the session when it replies.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool SaveUpdatesSize(string serialNumber, string token);

        /// <summary>
        /// The whole device list, the folder and the primary PC serial go in one request, so the
        /// number of devices sets the message size. A long list can exceed the binding's
        /// message-size quota, which is configured outside this contract.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveProfileActions(List<DeviceInfoWithIssues> devices, string profileFolder,string primaryPCSerialNumber, string token);

        /// <summary>
        /// Only the token is sent. A caller therefore cannot name which profile actions or which
        /// folder to remove, though SaveProfileActions received both.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RemoveProfileActions(string token);

        /// <summary>
        /// Triggers updates urls for retrigger actions.
        /// </summary>
        /// <param name="guid">GUID of the action item.</param>
        /// <param name="token"></param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RetriggerActions(string guid, string token);

        /// <summary>
        /// Downloads an update.
        /// </summary>
        /// <param name="guid">GUID of the updtate.</param>
        /// <param name="serialNumber">Serial number of the target device.</param>
        /// <param name="isManual">Is a manual action.</param>
        /// <param name="token">Token.</param>
        /// <returns>Resulting action item.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        ActionItemBase DownloadInstallUpdate(string guid, string serialNumber, bool isManual, string token);

        /// <summary>
        /// Validates updates with the Updater before rebooting PC to ensure updates are valid.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <returns>List of updates that could not be validated.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        List<ActionItemBase> ValidateRebootUpdate(string token);

        /// <summary>
        /// Cancels the updating process for an update.
        /// </summary>
        /// <param name="guid">GUID of the update to cancel.</param>
        /// <param name="serialNumber">Serial Number of the target device.</param>
        /// <param name="token">Token.</param>
        /// <returns>Resulting action item.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        ActionItemBase CancelDownloadInstall(string guid, string serialNumber, string token);

        /// <summary>
        /// Updates the loudInstallResult attribute for an update action item.
        /// </summary>
        /// <param name="guid">GUID of the update action item.</param>
        /// <param name="serialNumber">Serial Number of the target device.</param>
        /// <param name="result">Last silent install result.</param>
        /// <param name="token">Token.</param>
        /// <returns>Resulting action item.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        ActionItemBase UpdateLoudInstallResult(string guid, string serialNumber, IssueResult result, string token);

        #endregion

        #region Analysis Communication Methods

        /// <summary>
        /// Sets the isAnalysisStarted flag in the registry.
        /// </summary>
        /// <param name="isStarted">Is the analysis started.</param>
        /// <param name="token">Token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void SetAnalysisStatus(bool isStarted, string token);

        /// <summary>
        /// Runs analysis on the Service. This overload is used by the client to validate the token and check if analysis is already running.
        /// </summary>
        /// <param name="isManual">Is manual.</param>
        /// <param name="scanType">Type of the scan.</param>
        /// <param name="serialNumberList">The serial Number list.</param>
        /// <param name="token">Token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void RunAnalysis(bool isManual, ScanTypeEnum scanType, List<string> serialNumberList, string token);

        /// <summary>
        /// Saves the frequency and time.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="time">The time.</param>
        /// <param name="level">The Level.</param>
        /// <param name="token">The token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void SaveAnaysisSettings(string frequency, string time, string level, string token);

        /// <summary>
        /// Stops the analysis process. This overload is used by the client.
        /// </summary>
        /// <param name="isLocal">The is local value.</param>
        /// <param name="token">Token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void StopAnalysis(bool isLocal, string token);

        /// <summary>
        /// Sets the scheduled task for HPSA Analysis.
        /// </summary>
        /// <param name="userName">Name of the changed user</param>
        /// <param name="strName">Name of the task.</param>
        /// <param name="strDescription">Description of the task.</param>
        /// <param name="token">Security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void SetAnalysisScheduledTask(string userName, string strName, string strDescription, string token);

        /// <summary>
        /// Sets the whether or not scan running lock.
        /// </summary>
        /// <param name="taskbarIconIndex">Taskbar icon to be displayed.</param>
        /// <param name="token">Token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void SetTaskBarStatusInReg(int taskbarIconIndex, string token);

        /// <summary>
        /// Run the Battery Check.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void RunBatteryCheck(string Token);

        /// <summary>
        /// Kills the Battery Check.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void KillBatteryTest(string Token);

        /// <summary>
        /// Deletes BatteryCheck report file test.cls
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void deleteTestFile(string Token);

        /// <summary>
        /// Deletes Device SCAN report file LightHouseResult.xml
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void deleteLightHouseFile(string Token);

        /// <summary>
        /// Deletes Object API Device SCAN report file LightHouseObjectAPIResult.xml
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false,
            IsTerminating = true)]
        void deleteObjectAPIFile(string Token);

        #endregion

        #region Client Session Operations (Validation APIs)

        /// <summary>
        /// Assigns a unique ID to a client object and opens up the session.
        /// </summary>
        /// <param name="guid">GUID of the action item or device.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = true, IsTerminating = false)]
        void StartClientSession(string guid);

        /// <summary>
        /// Gets the token for communications.
        /// </summary>
        /// <param name="clientId">Id of the client object.</param>
        /// <returns>Token</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string GetClientToken(int clientId);

        /// <summary>
        /// Closes the session
        /// </summary>
        /// <param name="token">Assigned token available after OOBE.</param>
        /// <param name="clientId">Id of the client object.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = false)]
        void CloseClientSession(int clientId, string token);

        #endregion

        #region Helper Service Operations

        /// <summary>
        /// Create a System Restore point using Vss API
        /// </summary>
        /// <param name="strDescription">Description of the System Restore point</param>
        /// <param name="token">Guid current user id</param>
        /// <returns>The result of creating system restore point.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool CreateRestorePoint(string strDescription, string token);

        /// <summary>
        /// Checks if a reboot is pending
        /// </summary>
        /// <param name="token">Guid current user id</param>
        /// <returns>If a reboot is pending</returns>

        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsWindowsUpdateRebootPending(string token);

        /// <summary>
        /// Sets the last HPSF run time.
        /// </summary>
        /// <param name="lastRunTime">The last run time.</param>
        /// <param name="token">The token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetLastHPSFRunTime(DateTime lastRunTime, string token);

        /// <summary>
        /// The single parameter is named tokenss. WCF uses parameter names as message part names,
        /// so a client generated from metadata sends the element under exactly that name, and
        /// renaming the parameter here changes the wire contract.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void TerminateHPSA(string tokenss);

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="token">The token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteFile(string filePath, string token);

        /// <summary>
        /// Uncompresses a cab file.
        /// </summary>
        /// <param name="cabFilePath">The path of the CAB file.</param>
        /// <param name="destDirectory">The destination directory.</param>
        /// <param name="token">The token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool UncompressCabFile(string cabFilePath, string destDirectory, string token);

        /// <summary>
        /// Kills a process
        /// </summary>
        /// <param name="processId">The ID of the process.</param>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void KillProcess(int processId, string token, bool killProcessTree = false);

        /// <summary>
        /// Find the pid for an email processes
        /// </summary>
        /// <param name="processId">The ID of the process.</param>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        int GetChildrenProcessID(int processId, string token);

        /// <summary>
        /// Waits for a process to end and gets its exit code
        /// </summary>
        /// <param name="processId">The ID of the process.</param>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string WaitForProcessAndGetExitCode(int processId, string token);

        /// <summary>
        /// Updates the NoCO value for a specific device and sets a flag indicating whether PID needs to be fetched again
        /// </summary>
        /// <param name="serialNumber">The serial Number of the device.</param>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void UpdateNoCO(string serialNumber, string token);

        /// <summary>
        /// Deletes the NoCO value for a specific device and sets a flag indicating whether PID needs to be fetched again
        /// </summary>
        /// <param name="serialNumber">The serial Number of the device.</param>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteNoCO(string serialNumber, string token);

        /// <summary>
        /// Delete Service Restarted registry key
        /// </summary>       
        /// <param name="token">The security token.</param>
        /// <returns>bool</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool DeleteServiceRestartedKey(string token);

        /// <summary>
        /// Sets the SessionID previously stored in a Temp Registry Key by Service to the main Local Machine Software key.
        /// </summary>
        /// <param name="token">The security token.</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetSessionID(string token);

        #endregion

        #region device functions

        /// <summary>
        /// Starts device detection
        /// </summary>
        /// <param name="detectionTimeout">for device detection</param>
        /// <param name="Token"></param>
        /// <param name="Auto">
        /// 0: manual dectection;
        /// 1: auto detection;
        /// </param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void StartDeviceDetection(int detectionTimeout, string Token, string Auto = "0");

        /// <summary>
        /// Starts device detection
        /// </summary>
        /// <param name="detectionTimeout">for device detection</param>
        /// <param name="Token"></param>
        /// <param name="Auto">
        /// 0: manual dectection;
        /// 1: auto detection;
        /// </param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        int StartDeviceDetections(int detectionTimeout, string Token, string Auto = "0");

        /// <summary>
        /// Cancels device detection
        /// </summary>
        /// <param name="Token"></param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CancelDeviceDetections(string Token);

        /// <summary>
        /// Download images for devices
        /// </summary>
        /// <param name="devices">Array of serial numbers</param>
        /// <param name="Token">token for communications</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DownloadImageForDevices(string[] devices, string Token);

        /// <summary>
        /// Updates the product ID for all devices. Basically calls the private PID methods.
        /// </summary>
        /// <param name="Token">token for communications</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void UpdatePIDInfoForAllDevices(string Token);

        /// <summary>
        /// Handle device info with incomplete data from PID service
        /// </summary>
        /// <param name="printers"></param>
        /// <param name="availableDevices"></param>
        /// <param name="Token"></param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void PIDDevicesWithIncompleteData(List<PrinterInfo> printers, List<PrinterInfo> availableDevices,string Token);

        /// <summary>
        /// PrinterInfo is passed by value, so changes the service makes to deviceInfo never reach
        /// the caller, unlike the operation further down that takes PrinterInfo by ref. isEditMode
        /// is a plain caller-chosen flag.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ModiyDeviceToProfile(PrinterInfo deviceInfo, bool isEditMode, string Token);

        /// <summary>
        /// Has the same shape as ModiyDeviceToProfile with IsUserSignedIn appended. The
        /// login-profile forms of modify, remove and nickname change all take this bool last, with
        /// no default, so callers must always pass it.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ModiyDeviceToLoginProfile(PrinterInfo deviceInfo, bool isEditMode, string Token, bool IsUserSignedIn);

        /// <summary>
        /// Names the device only by serial number and nickname, whereas ModiyDeviceToProfile sends
        /// a full PrinterInfo. No login-profile form of this call takes IsUserSignedIn.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void AddDeviceToProfile(string serialNumber, string nickName, string Token);

        /// <summary>
        /// Takes one serial number per call, and the session closes after the reply. Removing three
        /// devices this way takes three channels, each opened with StartClientSession;
        /// DeleteDevicesFromRegistry instead accepts a list.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RemoveDeviceFromProfile(string serialNumber, string Token);

        /// <summary>
        /// Differs from RemoveDeviceFromProfile only by the trailing IsUserSignedIn argument, and
        /// ends the session in the same way.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RemoveDeviceFromLoginProfile(string serialNumber, string Token, bool IsUserSignedIn);

        /// <summary>
        /// Only the nickname and the token are sent. The PC it applies to is not named in the
        /// request, unlike the device calls that carry a serial number.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ChangePCNickName(string nickName, string Token);

        /// <summary>
        /// The login-profile form of ChangePCNickName. IsUserSignedIn has no default, so the
        /// sign-in state is stated on every call.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ChangePCNickNameForLoginProfile(string nickName, string Token, bool IsUserSignedIn);

        /// <summary>
        /// propertyValue is typed object, so its runtime type must be one the serializer knows,
        /// such as string or int; otherwise serialization throws. A DWord value means passing an
        /// int such as 1 with RegistryValueKind.DWord. The String default exists only for callers
        /// compiled against this interface, because C# defaults are not part of the service
        /// description.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool AddOrModifyDeviceProperty(string serialNumber, string propertyName, object propertyValue, string Token,  RegistryValueKind valueKind = RegistryValueKind.String);

        /// <summary>
        /// Takes two independent lists rather than pairs, and nothing in the signature ties a
        /// property to a serial. Two serials and three property names send five strings, and the
        /// service decides how they combine.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteDeviceProperty(List<string> snList, List<string> propertyList, string Token);

        /// <summary>
        /// Batch form that takes a list of serials, so many devices are handled in one session
        /// instead of one session per serial. An empty list is still a well-formed message.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteDevicesFromRegistry(List<string> snList, string Token);

        /// <summary>
        /// deviceInfo is a ref parameter. WCF sends the PrinterInfo in the request and returns the
        /// service's copy in the reply, replacing the caller's variable, while the string return
        /// comes back alongside it. Other references the caller holds to the old object do not see
        /// the changes, because the reply is a newly deserialized instance.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string EvaluateSamsungDevice(ref PrinterInfo deviceInfo, string Token);

        /// <summary>
        /// Only the token is sent, so the bool answer cannot depend on a device the caller chooses.
        /// Like the evaluation call above, it ends the session.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsSamsungIntegration(string Token);

        /// <summary>
        /// Each validation is a full round trip that closes its session. Checking one serial here
        /// and one product number through IsPNValid therefore takes two channels, each begun with
        /// StartClientSession.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsSNValid(string serialNumber, string Token);

        /// <summary>
        /// Returns only a bool, as IsSNValid does, so a false result comes with no reason the
        /// caller could show.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsPNValid(string productNumber, string Token);

        /// <summary>
        /// Field and Value are both free strings, so the contract restricts neither which field is
        /// set nor how a value is written. A number or flag has to travel as text, for example "1".
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ChangeSinglePingValue(string SerialNumber, string Field, string Value, string Token);

        /// <summary>
        /// Here the action is an int ActionFlag, while ChangeSinglePingValue names fields by
        /// string. No shared enum appears in the contract, so mapping between the two is left to
        /// callers.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsSinglePingHasBeenSent(string SerialNumber, int ActionFlag, string Token);

        /// <summary>
        /// Gets the devices information from registry.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        List<PrinterInfo> GetDevicesInfoFromRegistry(string Token);

        /// <summary>
        /// Gets the remote devices information from registry.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        List<PrinterInfo> GetRemoteDevicesInfoFromRegistry(string Token);

        /// <summary>
        /// The PID-named counterpart of GetCurrentPCInfoFromRegistry, and both return PCInfo.
        /// Because each ends its session, reading both for a comparison takes two sessions.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        PCInfo GetCurrentPCInfoFromPID(string token);

        /// <summary>
        /// Sends full PrinterInfo objects for every device in one message, whereas
        /// SaveDeviceSpecifications takes DeviceSpecification items for a single serial. The list
        /// length therefore drives the request size.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveDeviceSpecFromService(List<PrinterInfo> printerInfo, string Token);

        /// <summary>
        /// Returns a DeviceSpecification built on the service side. printer goes by value, so the
        /// caller sees only the returned object and no changes made to the argument.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        DeviceSpecification SetDeviceSpecificationsFromLocal(PrinterInfo printer, string Token);
        
        /// <summary>
        /// Every item in list is filed under the one serialNo, so specifications for two devices
        /// take two calls and two sessions. local is a string, not a bool, and the contract leaves
        /// its values open.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveDeviceSpecifications(List<DeviceSpecification> list, string serialNo, string local, string token);

        /// <summary>
        /// The parameter is named Token here but token in GetCurrentPCInfoFromPID. WCF matches
        /// message parts by name, so generated clients see different part names even though both
        /// carry the token.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        PCInfo GetCurrentPCInfoFromRegistry(string Token);

        /// <summary>
        /// clientId is a string here, while GetClientToken and CloseClientSession take it as an
        /// int, so callers convert it; 7 becomes "7". The three lists default to null only for
        /// callers compiled against this interface, so a call with just clientId and Token sends
        /// null for all three. The result is an array, not a List.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        ProductIDServiceResult[] GetDevicesInfoFromPID(string clientId, string Token, List<string> serialNumberList = null, List<string> productNameList = null, List<string> productNumberList = null);
        
        /// <summary>
        /// Token comes first here, unlike most operations. result has the element type that
        /// GetDevicesInfoFromPID returns, so a caller can pass one array element from that call
        /// straight back.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetPIDDataForManuallyAddDevice(string Token, ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd);

        /// <summary>
        /// The login-profile form of SetPIDDataForManuallyAddDevice, with IsUserSignedIn after
        /// isManuallyAdd. The two adjacent bools compile even if swapped, so argument order is the
        /// only guard.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetPIDForLoginManuallyAddDevice(string Token, ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd, bool IsUserSignedIn);

        /// <summary>
        /// The dictionary is sent whole, and its keys are unique, so one call can never carry the
        /// same key twice. Three devices mean three pairs in a single message.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetProductType(string Token, Dictionary<string, string> sNProductTypedic);

        /// <summary>
        /// The language is a free string with no format imposed by the contract, so the service
        /// receives whatever code the client sends.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetUILanguage(string sLang, string Token);

        /// <summary>
        /// The parameter name matches the two-letter form that RegionInfo.TwoLetterISORegionName
        /// returns, such as "GB". The type is a plain string, so the contract enforces no length.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetCountry(string IsoTwoLetter, string Token);

        /// <summary>
        /// Carries one productLine string with no serial number, so in this contract the value is
        /// not scoped to a device.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetProductLine(string productLine, string Token);

        /// <summary>
        /// notifyWarranty defaults to null only for callers built against this interface, so a
        /// four-argument call sends no warranty value. checkRegistration is the only typed flag
        /// among the settings.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetNotifyMessengerSetting(string Token, string notifyTray, string notifyPopup, bool checkRegistration, string notifyWarranty = null);

        /// <summary>
        /// Sends only the tray value, so a caller changing just that does not have to resend
        /// notifyPopup and checkRegistration as SetNotifyMessengerSetting requires.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetNotifyTray(string Token, string notifyTray);

        /// <summary>
        /// Only the token is sent, so the caller has no say over what the reset writes.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void ResetOOBEModeKey(string Token);

        /// <summary>
        /// One call both enables and disables, through true or false. The contract has no getter
        /// for this flag, so a client cannot read it back here.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetProfileEnabled(bool profileIsEnabled, string Token);

        /// <summary>
        /// Has the same bool-flag shape as SetProfileEnabled, and likewise the contract offers no
        /// way to read the current state back.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetServicesEnabled(bool servicesIsEnabled, string Token);

        /// <summary>
        /// The version travels as a string, not System.Version, so the contract checks no format.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetMyServicesVersion(string version, string Token);

        /// <summary>
        /// value is a free string rather than a bool, so the contract does not limit it to two
        /// states.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetPersonalizedOffer(string value, string Token);

        /// <summary>
        /// Has exactly the same signature as UpdateContactOptionData, and only the operation name
        /// differs. Calling the wrong one still compiles and sends a well-formed message.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void UpdateContactOptionParameter(string parameterName, string parameterValue, string Token);

        /// <summary>
        /// A name/value pair like UpdateContactOptionParameter. Each pair costs one session, so
        /// writing three parameters takes three sessions.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void UpdateContactOptionData(string parameterName, string parameterValue, string Token);

        /// <summary>
        /// The only removal call for contact options here, and it takes no names. Callers cannot
        /// pick single entries; the service decides the scope.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RemovePreviousContactOptionParameters(string Token);

        /// <summary>
        /// Only the token is sent, so the service fixes which opt-in keys are written and with what
        /// values. The opt-in date goes through the separate SetOptinDate call.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetOOBEOptinKeys(string Token);

        /// <summary>
        /// status is a free string. RemoveFirstBootTaskStatusKey is the matching removal and takes
        /// only the token.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetFirstBootTaskStatus(string status, string Token);

        /// <summary>
        /// The contract has no getter for this status, so a caller cannot confirm the removal
        /// through it.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void RemoveFirstBootTaskStatusKey(string Token);

        /// <summary>
        /// The opt-in value is a string, not a bool, so its accepted values are not constrained by
        /// the contract.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveCIPOption(string cipOptin, string Token);

        /// <summary>
        /// Returns the colour as a string, and SetSysColor accepts a string. A value read here can
        /// be passed back unchanged to restore it, at the cost of a second session.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string GetSysColor(string Token);

        /// <summary>
        /// Accepts the same string form that GetSysColor returns. The contract enforces no colour
        /// format.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetSysColor(string sysColor, string Token);

        /// <summary>
        /// A general key/value write with both strings chosen by the caller, in the same
        /// key-then-value order as SaveWarrantyKey.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveConfigVersion(string strKey, string strValue, string Token);

        /// <summary>
        /// Returns the amount as a string, not a number, so the caller must parse it before any
        /// arithmetic or threshold comparison.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string GetVideoRAM(string token);

        /// <summary>
        /// Takes only the token and returns a bool. It ends the session, so a follow-up call cannot
        /// reuse this channel.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsEdgeInstalled(string token);

        //Uses XmlSerializer to serialize xmlnodes into strings to maintain compatibility for older code referencing and deserializing the return value as xmlnode.
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        [XmlSerializerFormat]
        List<XmlNode> GetEligibleElements(string token, int ResultNumber = 5, int DayRangeBeforeLastCheckDate = 100);

        /// <summary>
        /// Unlike CloseClientSession, which takes a clientId and leaves the session open, this call
        /// takes only the token and ends the session after replying.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteTempSession(string Token);

        /// <summary>
        /// The date travels as a string, whereas SetScheduledTaskLastOptinPopupDate and
        /// SetLastHPSFRunTime take DateTime, so the caller picks the format. The round-trip "o"
        /// format and the current culture give different text for the same moment.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetOptinDate(string date, string Token);

        #endregion

        #region ScheduledTask

        /// <summary>
        /// Names the task only, while DoesTaskExist also takes a folder, so the name alone has to
        /// identify the task for this call.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void StartTask(string strName, string token);

        /// <summary>
        /// Uses taskName where StartTask and DeleteTask use strName. WCF part names follow
        /// parameter names, so generated clients send different element names for the same kind of
        /// value.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void StopTask(string taskName, string token);

        /// <summary>
        /// Each call uses its own session, so deleting a task and recreating it with
        /// CreateInstantTask takes two channels, each begun with StartClientSession.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void DeleteTask(string strName, string token);

        /// <summary>
        /// Postpone a task to run in the future
        /// </summary>
        /// <param name="taskName">Name of the task</param>
        /// <param name="timeToPostpone">A TimeSpan object specifying the time from now in the future to run the task</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void PostponeTask(string taskName, TimeSpan timeToPostpone, string token);

        /// <summary>
        /// Check if a task exists
        /// </summary>
        /// <param name="strName">The Task name</param>
        /// <param name="taskFolder">The Task folder name</param>
        /// <param name="token">The security token</param>
        /// <returns>Returns true if the task exists</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool DoesTaskExist(string strName, string taskFolder, string token);

        /// <summary>
        /// Returns true if task with HPSA task prefix exists.
        /// </summary>
        /// <param name="taskName">The Task name.</param>
        /// <param name="token">The security token.</param>
        /// <returns>Returns true if the HPSA task exists.</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool DoesHPSATaskExist(string taskName, string token);

        /// <summary>
        /// Returns a point-in-time bool. Since the session closes after the reply, a caller polling
        /// for a task to finish opens a new session for each poll.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        bool IsTaskRunning(string strName, string token);

        /// <summary>
        /// DateTime cannot be null, so the contract has no way to return "no date"; a never-run
        /// task can only come back as some DateTime value or as an error reply.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        DateTime GetTaskLastRunDate(string taskName, string token);

        /// <summary>
        /// Has the same non-nullable DateTime return as GetTaskLastRunDate, and reading both dates
        /// for one task takes two sessions.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        DateTime GetTaskNextRunDate(string taskName, string token);

        /// <summary>
        /// Two adjacent bools: swapping isPreinstall and rebootRequired compiles and sends a valid
        /// message, so argument order is the only guard.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateOptinTask(bool isPreinstall, bool rebootRequired, string token);

        /// <summary>
        /// Only the token is sent, so the task's name, schedule and target all come from the
        /// service.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateQuickStartTask(string token);

        /// <summary>
        /// Shares the isPreinstall flag with CreateOptinTask but has no rebootRequired flag.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateFirstBootTask(bool isPreinstall, string token);

        /// <summary>
        /// The delay is a double count of hours, while PostponeTask takes a TimeSpan. 1.5 here
        /// corresponds to TimeSpan.FromHours(1.5), or 90 minutes, when converting between the two.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateRebootTask(string rebootTaskName, double hoursToPostpone, string token);

        /// <summary>
        /// Takes no task name, unlike CreateRebootTask and CreateCriticalUpdateTask. postponeHours
        /// is a double, so 0.25 means 15 minutes.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateActionPendingTask(double postponeHours, string token);

        /// <summary>
        /// Takes the task name and one updaterParams string. CreateInstantTask has the same two
        /// strings plus an sApp argument, which this variant does not take.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateUpdaterInstantTask(string taskName, string updaterParams, string token);

        /// <summary>
        /// Three strings in a row, ordered sApp, name, then parameters, so swapping any two
        /// compiles and sends a valid message.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateInstantTask(string sApp, string strName, string updaterParams, string token);

        /// <summary>
        /// Has the same shape as CreateRebootTask, a name and then a double hour count before the
        /// token. A value of 24 means one day.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void CreateCriticalUpdateTask(string taskName, double hoursToPostpone, string token);

        /// <summary>
        /// Unlike PostponeTask it takes no TimeSpan, so the caller does not choose the delay.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void PostponeOptinTask(string token);

        /// <summary>
        /// Takes a typed DateTime, unlike the string in SetOptinDate, so the serializer carries the
        /// value and its Kind with no caller-chosen text format.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetScheduledTaskLastOptinPopupDate(DateTime time, string token);

        #endregion

        #region warranty

        /// <summary>
        /// Writes one key/value pair per session. saveWarrantyKeyToChild is the same call with a
        /// childNode string added before the token.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SaveWarrantyKey(string strKey, string strValue, string Token);

        /// <summary>
        /// The lower-case first letter is part of the operation name on the wire, because WCF uses
        /// the method name when no Name is set. Renaming it to match SaveWarrantyKey would break
        /// existing clients.
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void saveWarrantyKeyToChild(string strKey, string strValue, string childNode, string Token);

        /// <summary>
        /// Reads a Mount
        /// </summary>
        /// <param name="mountFolder">The Mount folder</param>
        /// <param name="Token">The security token</param>
        /// <returns>Returns the read text</returns>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string ReadMount(string mountFolder, string Token);

        /// <summary>
        /// Set a value in first boot registry
        /// </summary>
        /// <param name="value">The Value to add</param>
        /// <param name="Token">The security token</param>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        void SetFirstBoot(string value, string Token);

        /// <summary>
        /// Get UEFI Diagnostic HDD Test results from WMI
        /// </summary>
        [OperationContract(ProtectionLevel = ProtectionLevel.EncryptAndSign, IsInitiating = false, IsTerminating = true)]
        string GetUEFIDiagnosticResult(string token);

        #endregion

        #region FIle Encryption

        /// <summary>
        /// Encrypt a file and save it to the destination directory on the server
        /// </summary>
        /// <param name="filePath">The file path to encrypt</param>
        /// <param name="destinationPath">The destination path</param>
        /// <param name="token">The security token</param>
        [OperationContract(Name = "EncryptFile", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void EncryptFile(string filePath, string destinationPath, string token);


        /// <summary>
        /// Encrypt a file and save it to the destination directory on the server
        /// </summary>
        /// <param name="fileContent">The file content to encrypt</param>
        /// <param name="destinationPath">The destination path</param>
        /// <param name="token">The security token</param>
        [OperationContract(Name = "EncryptFileContent", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void EncryptFile(byte[] fileContent, string destinationPath, string token);


        /// <summary>
        /// Encrypt a file and save it to the destination directory on the server
        /// </summary>
        /// <param name="fileContent">The file content to encrypt</param>
        /// <param name="destinationPath">The destination path</param>
        /// <param name="token">The security token</param>
        [OperationContract(Name = "SaveAsEncryptedFile", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void SaveAsEncryptedFile(string fileContent, string destinationPath, string token);

        /// <summary>
        /// Decrypt a file
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="token">The security token</param>
        /// <returns>The decrypted content of the file</returns>
        [OperationContract(Name = "DecryptFile", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        string DecryptFile(string filePath, string token);

        #endregion

        #region Encryption

        /// <summary>
        /// Encrypt a string and add it to the registry under the provided name
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="value">The value</param>
        /// <param name="token">The security token</param>
        [OperationContract(Name = "EncryptString", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void EncryptString(string name, string value, string token);

        /// <summary>
        /// Decrypt a string that is fetched from the registry
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="token">The security token</param>
        /// <returns></returns>
        [OperationContract(Name = "DecryptString", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        string DecryptString(string name, string token);
        #endregion


        #region HostnameAndKey

        /// <summary>
        /// Declares no session flags, so it takes the defaults: it can start a session and does not
        /// end it. The explicit Name keeps the wire name fixed even if the method is renamed.
        /// </summary>
        [OperationContract(Name = "GetHostAndKey", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        Dictionary<string, string> GetHostAndKey(string Token);

        /// <summary>
        /// Returns a single KeyValuePair where GetHostAndKey returns a whole dictionary, and
        /// version is the only selector the caller supplies. Neither call ends its session, so a
        /// caller can fetch both on one channel.
        /// </summary>
        [OperationContract(Name = "GetSpecificHostAndKey", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        KeyValuePair<string, string> GetSpecificHostAndKey(string version, string Token);

        #endregion
    }
}
