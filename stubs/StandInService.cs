/*
 * Stand-in for the support service: the operations. Each checks the caller's token; values that
 * a Set/Save operation receives are kept in memory for the matching Get. Restore points,
 * registry, UEFI, battery, processes, device detection and the like are not on this machine, so
 * those operations return a plain result built from their input.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using Microsoft.Win32;

namespace SupportServiceStandIn
{
    public partial class StandInService
    {
        static readonly ConcurrentDictionary<string, object> Values = new ConcurrentDictionary<string, object>();

        static readonly ConcurrentDictionary<string, ActionItemBase> ActionItems = new ConcurrentDictionary<string, ActionItemBase>();

        static readonly ConcurrentDictionary<string, ScheduledTask> Tasks = new ConcurrentDictionary<string, ScheduledTask>();

        class ScheduledTask
        {
            public DateTime LastRun = DateTime.MinValue;
            public DateTime NextRun;
            public bool Running;
        }

        static void Keep(string name, object value)
        {
            Values[name] = value;
        }

        static T Read<T>(string name)
        {
            object value;
            return Values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        static void Forget(Func<string, bool> names)
        {
            object unused;
            foreach (string name in Values.Keys.Where(names).ToList())
            {
                Values.TryRemove(name, out unused);
            }
        }

        static void CreateTask(string name, double hoursToPostpone)
        {
            Tasks[name] = new ScheduledTask { NextRun = DateTime.Now.AddHours(hoursToPostpone) };
        }

        static ScheduledTask FindTask(string name)
        {
            ScheduledTask task;
            return Tasks.TryGetValue(name, out task) ? task : new ScheduledTask { NextRun = DateTime.MinValue };
        }

        static byte[] Protect(byte[] plain)
        {
            return ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser);
        }

        static byte[] Unprotect(byte[] cipher)
        {
            return ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser);
        }

        // Action items

        public List<ActionItemBase> GetAllActionItems(string token) { Check(token); return ActionItems.Values.ToList(); }

        public void SaveActionItem(string guid, string serialNumber, DateTime date, string activity, bool isRead, string token) { Check(token); ActionItems.GetOrAdd(guid, g => new ActionItemBase()); }

        public bool SaveUpdatesSize(string serialNumber, string token) { Check(token); Keep("UpdatesSize/" + serialNumber, true); return true; }

        public void SaveProfileActions(List<DeviceInfoWithIssues> devices, string profileFolder, string primaryPCSerialNumber, string token) { Check(token); Keep("ProfileActions", devices); }

        public void RemoveProfileActions(string token) { Check(token); Forget(name => name == "ProfileActions"); }

        public void RetriggerActions(string guid, string token) { Check(token); }

        public ActionItemBase DownloadInstallUpdate(string guid, string serialNumber, bool isManual, string token) { Check(token); return ActionItems.TryGetValue(guid, out var item) ? item : null; }

        public List<ActionItemBase> ValidateRebootUpdate(string token) { Check(token); return new List<ActionItemBase>(); }

        public ActionItemBase CancelDownloadInstall(string guid, string serialNumber, string token) { Check(token); return ActionItems.TryGetValue(guid, out var item) ? item : null; }

        public ActionItemBase UpdateLoudInstallResult(string guid, string serialNumber, IssueResult result, string token) { Check(token); Keep("InstallResult/" + guid, result); return ActionItems.TryGetValue(guid, out var item) ? item : null; }

        // Analysis

        public void SetAnalysisStatus(bool isStarted, string token) { Check(token); Keep("AnalysisStatus", isStarted); }

        public void RunAnalysis(bool isManual, ScanTypeEnum scanType, List<string> serialNumberList, string token) { Check(token); }

        public void SaveAnaysisSettings(string frequency, string time, string level, string token) { Check(token); Keep("AnalysisSettings", new[] { frequency, time, level }); }

        public void StopAnalysis(bool isLocal, string token) { Check(token); }

        public void SetAnalysisScheduledTask(string userName, string strName, string strDescription, string token) { Check(token); CreateTask(strName, 0); }

        public void SetTaskBarStatusInReg(int taskbarIconIndex, string token) { Check(token); Keep("TaskBarStatus", taskbarIconIndex); }

        public void RunBatteryCheck(string Token) { Check(Token); }

        public void KillBatteryTest(string Token) { Check(Token); }

        public void deleteTestFile(string Token) { Check(Token); }

        public void deleteLightHouseFile(string Token) { Check(Token); }

        public void deleteObjectAPIFile(string Token) { Check(Token); }

        // System, files and processes

        public bool CreateRestorePoint(string strDescription, string token) { Check(token); return false; }

        public bool IsWindowsUpdateRebootPending(string token) { Check(token); return false; }

        public void SetLastHPSFRunTime(DateTime lastRunTime, string token) { Check(token); Keep("LastHPSFRunTime", lastRunTime); }

        public void TerminateHPSA(string tokenss) { Check(tokenss); }

        public void DeleteFile(string filePath, string token) { Check(token); File.Delete(filePath); }

        public bool UncompressCabFile(string cabFilePath, string destDirectory, string token) { Check(token); return false; }

        public void KillProcess(int processId, string token, bool killProcessTree = false) { Check(token); }

        public int GetChildrenProcessID(int processId, string token) { Check(token); return 0; }

        public string WaitForProcessAndGetExitCode(int processId, string token) { Check(token); return string.Empty; }

        public void UpdateNoCO(string serialNumber, string token) { Check(token); Keep("NoCO/" + serialNumber, true); }

        public void DeleteNoCO(string serialNumber, string token) { Check(token); Forget(name => name == "NoCO/" + serialNumber); }

        public bool DeleteServiceRestartedKey(string token) { Check(token); return true; }

        public void SetSessionID(string token) { Check(token); }

        // Devices

        public void StartDeviceDetection(int detectionTimeout, string Token, string Auto = "0") { Check(Token); }

        public int StartDeviceDetections(int detectionTimeout, string Token, string Auto = "0") { Check(Token); return 0; }

        public void CancelDeviceDetections(string Token) { Check(Token); }

        public void DownloadImageForDevices(string[] devices, string Token) { Check(Token); }

        public void UpdatePIDInfoForAllDevices(string Token) { Check(Token); }

        public void PIDDevicesWithIncompleteData(List<PrinterInfo> printers, List<PrinterInfo> availableDevices, string Token) { Check(Token); }

        public void ModiyDeviceToProfile(PrinterInfo deviceInfo, bool isEditMode, string Token) { Check(Token); Keep("Devices", (Read<List<PrinterInfo>>("Devices") ?? new List<PrinterInfo>()).Concat(new[] { deviceInfo }).ToList()); }

        public void ModiyDeviceToLoginProfile(PrinterInfo deviceInfo, bool isEditMode, string Token, bool IsUserSignedIn) { ModiyDeviceToProfile(deviceInfo, isEditMode, Token); }

        public void AddDeviceToProfile(string serialNumber, string nickName, string Token) { Check(Token); Keep("NickName/" + serialNumber, nickName); }

        public void RemoveDeviceFromProfile(string serialNumber, string Token) { Check(Token); Forget(name => name == "NickName/" + serialNumber); }

        public void RemoveDeviceFromLoginProfile(string serialNumber, string Token, bool IsUserSignedIn) { RemoveDeviceFromProfile(serialNumber, Token); }

        public void ChangePCNickName(string nickName, string Token) { Check(Token); Keep("PCNickName", nickName); }

        public void ChangePCNickNameForLoginProfile(string nickName, string Token, bool IsUserSignedIn) { ChangePCNickName(nickName, Token); }

        public bool AddOrModifyDeviceProperty(string serialNumber, string propertyName, object propertyValue, string Token, RegistryValueKind valueKind = RegistryValueKind.String) { Check(Token); Keep("Device/" + serialNumber + "/" + propertyName, propertyValue); return true; }

        public void DeleteDeviceProperty(List<string> snList, List<string> propertyList, string Token) { Check(Token); Forget(name => snList.Any(sn => propertyList.Any(property => name == "Device/" + sn + "/" + property))); }

        public void DeleteDevicesFromRegistry(List<string> snList, string Token) { Check(Token); Forget(name => snList.Any(sn => name.StartsWith("Device/" + sn + "/"))); }

        public string EvaluateSamsungDevice(ref PrinterInfo deviceInfo, string Token) { Check(Token); return string.Empty; }

        public bool IsSamsungIntegration(string Token) { Check(Token); return false; }

        public bool IsSNValid(string serialNumber, string Token) { Check(Token); return !string.IsNullOrWhiteSpace(serialNumber); }

        public bool IsPNValid(string productNumber, string Token) { Check(Token); return !string.IsNullOrWhiteSpace(productNumber); }

        public void ChangeSinglePingValue(string SerialNumber, string Field, string Value, string Token) { Check(Token); Keep("SinglePing/" + SerialNumber + "/" + Field, Value); }

        public bool IsSinglePingHasBeenSent(string SerialNumber, int ActionFlag, string Token) { Check(Token); return false; }

        public List<PrinterInfo> GetDevicesInfoFromRegistry(string Token) { Check(Token); return Read<List<PrinterInfo>>("Devices") ?? new List<PrinterInfo>(); }

        public List<PrinterInfo> GetRemoteDevicesInfoFromRegistry(string Token) { Check(Token); return new List<PrinterInfo>(); }

        public PCInfo GetCurrentPCInfoFromPID(string token) { Check(token); return new PCInfo(); }

        public void SaveDeviceSpecFromService(List<PrinterInfo> printerInfo, string Token) { Check(Token); }

        public DeviceSpecification SetDeviceSpecificationsFromLocal(PrinterInfo printer, string Token) { Check(Token); return new DeviceSpecification(); }

        public void SaveDeviceSpecifications(List<DeviceSpecification> list, string serialNo, string local, string token) { Check(token); Keep("DeviceSpecifications/" + serialNo, list); }

        public PCInfo GetCurrentPCInfoFromRegistry(string Token) { Check(Token); return new PCInfo(); }

        public ProductIDServiceResult[] GetDevicesInfoFromPID(string clientId, string Token, List<string> serialNumberList = null, List<string> productNameList = null, List<string> productNumberList = null) { Check(Token); return new ProductIDServiceResult[0]; }

        public void SetPIDDataForManuallyAddDevice(string Token, ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd) { Check(Token); }

        public void SetPIDForLoginManuallyAddDevice(string Token, ProductIDServiceResult result, PrinterInfo deviceInfo, bool isManuallyAdd, bool IsUserSignedIn) { Check(Token); }

        public void SetProductType(string Token, Dictionary<string, string> sNProductTypedic) { Check(Token); Keep("ProductType", sNProductTypedic); }

        // Settings

        public void SetUILanguage(string sLang, string Token) { Check(Token); Keep("UILanguage", sLang); }

        public void SetCountry(string IsoTwoLetter, string Token) { Check(Token); Keep("Country", IsoTwoLetter); }

        public void SetProductLine(string productLine, string Token) { Check(Token); Keep("ProductLine", productLine); }

        public void SetNotifyMessengerSetting(string Token, string notifyTray, string notifyPopup, bool checkRegistration, string notifyWarranty = null) { Check(Token); Keep("NotifyTray", notifyTray); Keep("NotifyPopup", notifyPopup); Keep("NotifyWarranty", notifyWarranty); }

        public void SetNotifyTray(string Token, string notifyTray) { Check(Token); Keep("NotifyTray", notifyTray); }

        public void ResetOOBEModeKey(string Token) { Check(Token); }

        public void SetProfileEnabled(bool profileIsEnabled, string Token) { Check(Token); Keep("ProfileEnabled", profileIsEnabled); }

        public void SetServicesEnabled(bool servicesIsEnabled, string Token) { Check(Token); Keep("ServicesEnabled", servicesIsEnabled); }

        public void SetMyServicesVersion(string version, string Token) { Check(Token); Keep("MyServicesVersion", version); }

        public void SetPersonalizedOffer(string value, string Token) { Check(Token); Keep("PersonalizedOffer", value); }

        public void UpdateContactOptionParameter(string parameterName, string parameterValue, string Token) { Check(Token); Keep("ContactOption/" + parameterName, parameterValue); }

        public void UpdateContactOptionData(string parameterName, string parameterValue, string Token) { Check(Token); Keep("ContactOptionData/" + parameterName, parameterValue); }

        public void RemovePreviousContactOptionParameters(string Token) { Check(Token); Forget(name => name.StartsWith("ContactOption/")); }

        public void SetOOBEOptinKeys(string Token) { Check(Token); }

        public void SetFirstBootTaskStatus(string status, string Token) { Check(Token); Keep("FirstBootTaskStatus", status); }

        public void RemoveFirstBootTaskStatusKey(string Token) { Check(Token); Forget(name => name == "FirstBootTaskStatus"); }

        public void SaveCIPOption(string cipOptin, string Token) { Check(Token); Keep("CIPOption", cipOptin); }

        public string GetSysColor(string Token) { Check(Token); return Read<string>("SysColor"); }

        public void SetSysColor(string sysColor, string Token) { Check(Token); Keep("SysColor", sysColor); }

        public void SaveConfigVersion(string strKey, string strValue, string Token) { Check(Token); Keep("ConfigVersion/" + strKey, strValue); }

        public string GetVideoRAM(string token) { Check(token); return string.Empty; }

        public bool IsEdgeInstalled(string token) { Check(token); return false; }

        public List<XmlNode> GetEligibleElements(string token, int ResultNumber = 5, int DayRangeBeforeLastCheckDate = 100) { Check(token); return new List<XmlNode>(); }

        public void DeleteTempSession(string Token) { Check(Token); }

        public void SetOptinDate(string date, string Token) { Check(Token); Keep("OptinDate", date); }

        // Scheduled tasks, kept in memory

        public void StartTask(string strName, string token) { Check(token); if (Tasks.ContainsKey(strName)) { FindTask(strName).Running = true; FindTask(strName).LastRun = DateTime.Now; } }

        public void StopTask(string taskName, string token) { Check(token); FindTask(taskName).Running = false; }

        public void DeleteTask(string strName, string token) { Check(token); Tasks.TryRemove(strName, out var unused); }

        public void PostponeTask(string taskName, TimeSpan timeToPostpone, string token) { Check(token); if (Tasks.ContainsKey(taskName)) FindTask(taskName).NextRun += timeToPostpone; }

        public bool DoesTaskExist(string strName, string taskFolder, string token) { Check(token); return Tasks.ContainsKey(strName); }

        public bool DoesHPSATaskExist(string taskName, string token) { Check(token); return Tasks.ContainsKey(taskName); }

        public bool IsTaskRunning(string strName, string token) { Check(token); return FindTask(strName).Running; }

        public DateTime GetTaskLastRunDate(string taskName, string token) { Check(token); return FindTask(taskName).LastRun; }

        public DateTime GetTaskNextRunDate(string taskName, string token) { Check(token); return FindTask(taskName).NextRun; }

        public void CreateOptinTask(bool isPreinstall, bool rebootRequired, string token) { Check(token); CreateTask("OptinTask", 0); }

        public void CreateQuickStartTask(string token) { Check(token); CreateTask("QuickStartTask", 0); }

        public void CreateFirstBootTask(bool isPreinstall, string token) { Check(token); CreateTask("FirstBootTask", 0); }

        public void CreateRebootTask(string rebootTaskName, double hoursToPostpone, string token) { Check(token); CreateTask(rebootTaskName, hoursToPostpone); }

        public void CreateActionPendingTask(double postponeHours, string token) { Check(token); CreateTask("ActionPendingTask", postponeHours); }

        public void CreateUpdaterInstantTask(string taskName, string updaterParams, string token) { Check(token); CreateTask(taskName, 0); }

        public void CreateInstantTask(string sApp, string strName, string updaterParams, string token) { Check(token); CreateTask(strName, 0); }

        public void CreateCriticalUpdateTask(string taskName, double hoursToPostpone, string token) { Check(token); CreateTask(taskName, hoursToPostpone); }

        public void PostponeOptinTask(string token) { Check(token); }

        public void SetScheduledTaskLastOptinPopupDate(DateTime time, string token) { Check(token); Keep("LastOptinPopupDate", time); }

        // Warranty and UEFI

        public void SaveWarrantyKey(string strKey, string strValue, string Token) { Check(Token); Keep("Warranty/" + strKey, strValue); }

        public void saveWarrantyKeyToChild(string strKey, string strValue, string childNode, string Token) { Check(Token); Keep("Warranty/" + childNode + "/" + strKey, strValue); }

        public string ReadMount(string mountFolder, string Token) { Check(Token); return string.Empty; }

        public void SetFirstBoot(string value, string Token) { Check(Token); Keep("FirstBoot", value); }

        public string GetUEFIDiagnosticResult(string token) { Check(token); return string.Empty; }

        // Encryption, with this user's data protection

        public void EncryptFile(string filePath, string destinationPath, string token) { Check(token); File.WriteAllBytes(destinationPath, Protect(File.ReadAllBytes(filePath))); }

        public void EncryptFile(byte[] fileContent, string destinationPath, string token) { Check(token); File.WriteAllBytes(destinationPath, Protect(fileContent)); }

        public void SaveAsEncryptedFile(string fileContent, string destinationPath, string token) { Check(token); File.WriteAllBytes(destinationPath, Protect(Encoding.UTF8.GetBytes(fileContent))); }

        public string DecryptFile(string filePath, string token) { Check(token); return Encoding.UTF8.GetString(Unprotect(File.ReadAllBytes(filePath))); }

        public void EncryptString(string name, string value, string token) { Check(token); Keep("Secret/" + name, Protect(Encoding.UTF8.GetBytes(value))); }

        public string DecryptString(string name, string token) { Check(token); var cipher = Read<byte[]>("Secret/" + name); return cipher == null ? null : Encoding.UTF8.GetString(Unprotect(cipher)); }

        public Dictionary<string, string> GetHostAndKey(string Token) { Check(Token); return new Dictionary<string, string>(); }

        public KeyValuePair<string, string> GetSpecificHostAndKey(string version, string Token) { Check(Token); return default(KeyValuePair<string, string>); }
    }
}
