/*
 * Gives client processes one shared ServiceInterface through which requests to the background
 * service travel over WCF channels. The Instance getter builds or reuses the singleton under
 * InstanceCheckLock, starting the service when it is not running and validating a new client
 * session, while a static timer renews that session every 58 minutes. Each wrapper follows one
 * order: validate a session named after the operation through InitiateClientSession, open a fresh
 * channel with GetHPSAChannel, send the call with a token built from the protected client token, a
 * temporary token and the operation name, then close the channel in finally. ClientInfo,
 * _instance, _proxyReference and the timer are static state shared by all wrappers, and Close ends
 * the session and switches the getter to a dummy instance.
 */
using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Common;
using IXVEVO.SupportFramework.Common.Devices;
using IXVEVO.SupportFramework.Common.HPSAIssues;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Protect;
using IXVEVO.SupportFramework.ServiceManager.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.ServiceModel;
using System.ServiceProcess;
using System.Timers;
using System.Xml;
using DeviceSpecification = IXVEVO.SupportFramework.Common.Devices.DeviceSpecification;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    public partial class ServiceInterface : InterfaceBase
    {
        #region Private members
        /// <summary>
        /// Singleton returned by Instance. The getter replaces it with a new object every time it
        /// goes past its fast path, and DestroyServiceInstance and CloseWCF set it back to null.
        /// </summary>
        private static ServiceInterface _instance;
        /// <summary>
        /// Guards the Instance getter and Close so that building, returning and tearing down the
        /// singleton never interleave between threads. It is a Monitor lock, so the same thread may
        /// enter it again while already holding it.
        /// </summary>
        private static readonly object InstanceCheckLock = new object();
        /// <summary>
        /// Set to true by Close as its last step. While it is true the getter does no connection
        /// work and hands back an instance marked isDummyInstance.
        /// </summary>
        private static bool _instanceClosed = false;
        /// <summary>
        /// Channel used only for session validation. InitiateClientSession closes the previous one
        /// and stores a fresh one here, and SetClientToken reads the client token through it, so it
        /// must stay open until validation has finished.
        /// </summary>
        private static IServiceInterface _proxyReference = null;
        /// <summary>
        /// Serialises the CloseClientSession request, so two threads cannot send it at the same
        /// moment and clear ClientInfo under each other.
        /// </summary>
        private static readonly object CloseClientSessionLock = new object();
        #endregion

        #region Pending Actions
        /// <summary>
        /// Fetches all pending action items from the service. Returns null when session validation
        /// fails, when no channel is available or when the call throws; the exception message is
        /// logged only in debug mode. Every wrapper below repeats this shape, and a return from
        /// inside try still runs the finally block, so the per-call channel is closed on every
        /// path.
        /// </summary>
        public List<ActionItemBase> GetAllActionItems()
        {
            // The operation name is used twice: as the message for session validation and as the
            // key passed to GetTempToken. Renaming this string therefore changes both what
            // validation receives and which temporary token is built.
            string token = "GetAllActionItems";
            // Going through Instance rather than this lets the getter restart a stopped service
            // and rebuild ClientInfo before validating. When validation returns false the wrapper
            // sends nothing and returns its fallback value.
            if(!Instance.InitiateClientSession(token))
            {
                return null;
            }
            // A channel separate from _proxyReference: each request gets its own proxy, and the
            // Close call in finally disposes it.
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    // The token is built at call time, so it uses whatever protected token
                    // ClientInfo holds at that moment, combined by TokenBuilder with the temporary
                    // token for this operation and the operation name.
                    return client.GetAllActionItems(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetAllActionItems client: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
            // Reached only when GetHPSAChannel returned null, since every other path has already
            // returned.
            return null;
        }

        /// <summary>
        /// Sends the read state and activity text of one action item, identified by guid and device
        /// serial number, with its date. A bare catch returns without logging, so the caller gets
        /// no sign of failure.
        /// </summary>
        public void SaveActionItem(string guid, string serialNumber, DateTime date, string activity, bool isRead)
        {
            string token = "SaveActionItem";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveActionItem(guid, serialNumber, date, activity, isRead, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Asks the service to save the updates size for a serial number and returns its answer.
        /// Failed validation, a missing channel and any exception all give false, so false alone
        /// does not say which of these happened.
        /// </summary>
        public bool SaveUpdatesSize(string serialNumber)
        {
            string token = "SaveUpdatesSize";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.SaveUpdatesSize(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Passes the device list with their issues, the profile folder and the primary PC's serial
        /// number to the service in a single call. Errors are swallowed by a bare catch after
        /// validation.
        /// </summary>
        public void SaveProfileActions(List<DeviceInfoWithIssues> devices, string profileFolder, string primaryPCSerialNumber)
        {
            string token = "SaveProfileActions";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("SaveProfileActions");
                // Logs the proxy's string form before the null check, which shows in the debug log
                // whether a channel was obtained.
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("service=" + client);
                if (client != null)
                {
                    client.SaveProfileActions(devices, profileFolder, primaryPCSerialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
                // Skipped when the service call throws, so a missing end message in the log marks
                // a failed call.
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("End SaveProfileActions");
            }
            catch
            {
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Asks the service to remove the saved profile actions; only the token is sent. Errors are
        /// swallowed without logging.
        /// </summary>
        public void RemoveProfileActions()
        {
            string token = "RemoveProfileActions";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RemoveProfileActions(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Re-triggers the action identified by guid. Like the other void wrappers in this region
        /// it gives the caller no sign of failure.
        /// </summary>
        public void RetriggerActions(string guid)
        {
            string token = "RetriggerActions";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RetriggerActions(guid, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Starts the download and install of the update guid for a device and returns the action
        /// item the service sends back, or null on any failure. isManual is forwarded unchanged.
        /// </summary>
        public ActionItemBase DownloadInstallUpdate(string guid, string serialNumber, bool isManual)
        {
            string token = "DownloadInstallUpdate";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DownloadInstallUpdate(guid, serialNumber, isManual, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }

        /// <summary>
        /// Returns the action items reported after reboot validation. Failed session validation
        /// yields null, while a missing channel or an exception yields an empty list, so callers
        /// have to handle both.
        /// </summary>
        public List<ActionItemBase> ValidateRebootUpdate()
        {
            string token = "ValidateRebootUpdate";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.ValidateRebootUpdate(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return new List<ActionItemBase>();
            }
            finally
            {
                Close(client);
            }
            return new List<ActionItemBase>();
        }

        /// <summary>
        /// Cancels the download or install of an item on a device and returns the resulting action
        /// item, or null when anything fails.
        /// </summary>
        public ActionItemBase CancelDownloadInstall(string guid, string serialNumber)
        {
            string token = "CancelDownloadInstall";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.CancelDownloadInstall(guid, serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }

        /// <summary>
        /// Reports an IssueResult for an item on a device and returns the action item the service
        /// sends back; null on any failure.
        /// </summary>
        public ActionItemBase UpdateLoudInstallResult(string guid, string serialNumber, IssueResult result)
        {
            string token = "UpdateLoudInstallResult";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.UpdateLoudInstallResult(guid, serialNumber, result, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }
        #endregion

        #region Instance
        /// <summary>
        /// Client identity and protected token read by every wrapper. It is set to null by the
        /// getter after a service restart, by CloseClientSession, by DestroyServiceInstance and by
        /// CloseWCF, and the getter recreates it with new Client() on its next slow-path run.
        /// </summary>
        internal static Client ClientInfo { get; set; }

        /// <summary>
        /// Gets the single instance of ServiceInterface
        /// </summary>
        public static ServiceInterface Instance
        {
            // Every wrapper reaches the singleton through here, so this runs on each request.
            // There are three outcomes: after Close, a dummy instance; when ClientInfo already
            // holds a token and the service is running, the cached instance unchanged; otherwise a
            // new instance is built and its session validated. The whole body runs under
            // InstanceCheckLock.
            get
            {
                lock (InstanceCheckLock)
                {
                    // After Close no connection work is done. Close clears _instance before
                    // setting the flag, so the first call afterwards creates a fresh object here
                    // and later calls keep returning that same object, marked isDummyInstance.
                    if (_instanceClosed)
                    {
                        if (DebugLog.IsDebug) DebugLog.LogDebugMessage("ServiceInterface Instance already closed, return a dummy instance");
                        if (_instance == null)
                        {
                            _instance = new ServiceInterface();
                        }
                        _instance.isDummyInstance = true;
                        return _instance;
                    }

                    //service has been renewed, need to open a new token.
                    if (ClientInfo != null && ClientInfo.Token != null)
                    {
                        // A token exists, so a session was set up earlier. If the service has
                        // stopped since, it is started again and ClientInfo is dropped, which
                        // forces the code below to build a new Client and validate afresh instead
                        // of reusing a token from the previous run of the service.
                        if (!ServiceUtil.IsServiceStarted())
                        {
                            if (DebugLog.IsDebug) DebugLog.LogDebugMessage("service not started, trying to start the service");
                            ServiceUtil.StartService();
                            ClientInfo = null;
                        }
                        else
                        {
                            // Fast path: the service is up and a token is on hand, so the cached
                            // instance is returned without validating here; the wrapper that asked
                            // then validates its own operation right away.
                            return _instance;
                        }
                    }

                    // Keeps an existing Client when only its token was missing; a new Client is
                    // made when ClientInfo was null or was just cleared above.
                    ClientInfo = ClientInfo ?? new Client();

                    // Process name and id are used only to label the debug log for processes that
                    // are not in the list below.
                    string callingProcessName = Process.GetCurrentProcess().ProcessName;
                    string callingProcessID = Process.GetCurrentProcess().Id.ToString();
                    // Matching is case-insensitive, so a process named hpsf_utils matches the
                    // HPSF_Utils entry.
                    List<string> procNameList = new List<string>() { "HPSF", "HPSF_Utils", "HPSF_Tasks",
                        "HPWSD", "ProductConfig" };
                    string procName = procNameList.Find(s => 0 == string.Compare(s, callingProcessName, true));

                    // Processes outside the list get their own debug log; for example a process
                    // Foo with id 1234 logs under ServiceInterface_Foo_1234. Listed processes skip
                    // this initialisation.
                    if (string.IsNullOrEmpty(procName))
                    {
                        DebugLog.Init("ServiceInterface_" + callingProcessName + "_" + callingProcessID);
                    }

                    //Validate who is calling this
                    MethodBase currMethod = new StackFrame(1).GetMethod();
                    // Frame 1 is the method that read Instance, so its declaring type and name
                    // describe the caller. A caller whose method name contains invoke, in any
                    // letter case, triggers the path check below.
                    Type callingType = currMethod.DeclaringType;
                    string methodName = currMethod.Name;
                    // For such callers the executable path of the running process must equal the
                    // entry assembly's location. Both paths are made absolute, unescaped and
                    // lower-cased before the comparison, and a mismatch throws out of the getter.
                    if (methodName.ToLowerInvariant().Contains("invoke"))
                    {
                        string runningProcessPath = GetProcessExecutablePath(Process.GetCurrentProcess());
                        runningProcessPath = Uri.UnescapeDataString(Path.GetFullPath(runningProcessPath));

                        // Assembly.GetEntryAssembly returns null when the process has no managed
                        // entry point, and reading Location then throws.
                        string thisProcessPath = Assembly.GetEntryAssembly().Location;
                        thisProcessPath = Uri.UnescapeDataString(Path.GetFullPath(thisProcessPath));

                        if (thisProcessPath.ToLowerInvariant() != runningProcessPath.ToLowerInvariant())
                        {
                            if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Illegal operation. Calling process (" +
                                    thisProcessPath + ") is not the same as process invoking method  (" + runningProcessPath + ")");
                            // Not caught in the getter. In the wrappers the Instance read sits
                            // before their try block, so this exception reaches the caller of the
                            // wrapper.
                            throw new Exception("Invoking methods is not allowed.");
                        }
                    }

                    // GetCallingAssembly is evaluated only when debug logging is on, because the
                    // whole statement sits behind the IsDebug check.
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("start to init ServiceInterface instance, the calling assembly name is: " +
                                        Assembly.GetCallingAssembly().FullName);
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage(string.Format("the calling type is {0} and the method name is {1}",
                                        callingType, methodName));

                    // A fresh object replaces the old singleton on every slow-path run; callers
                    // that kept the previous object still hold that old instance.
                    _instance = new ServiceInterface();

                    // When the service cannot be started or validation fails, the new instance is
                    // still stored and returned, but flagged isInvalidClient, and the validation
                    // channel is left as it is on this path.
                    if (!_instance.InitServiceInterface())
                    {
                        _instance.isInvalidClient = true;
                        return _instance;
                    }
                    // On success the validation channel is no longer needed and is closed; the
                    // next InitiateClientSession would replace it in any case.
                    Close(_proxyReference); 
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("close the token init service proxy reference");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so instances can only be obtained through the Instance getter.
        /// </summary>
        private ServiceInterface()
        {
        }

        /// <summary>
        /// Makes sure the service is running, arms the renewal timer once, then validates a
        /// session. Returns false when the service is still not running after one start attempt, or
        /// when validation fails.
        /// </summary>
        private bool InitServiceInterface()
        {
            if (DebugLog.IsDebug) DebugLog.LogDebugMessage("inside InitServiceInterface, called from process: " + Process.GetCurrentProcess().ProcessName);

            if (!ServiceUtil.IsServiceStarted())
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("service not started, trying to start the service");
                // One start attempt followed by one status check, with no wait or retry here;
                // whether the check sees the service running depends on what StartService does
                // before returning.
                ServiceUtil.StartService();

                //check service availability
                if (!ServiceUtil.IsServiceStarted())
                {
                    return false;
                }
            }

            // The timer is static and created only while null, so only the first instance built
            // after start-up or after DestroyServiceInstance arms it; later instances reuse the
            // running timer.
            if (ReCreateSessionTimer == null)
            {
                //3480000 miliseconds, 58 minutes, thats how long a session is valid
                ReCreateSessionTimer = new System.Timers.Timer(3480000);
                // System.Timers.Timer repeats by default, so this fires every 58 minutes on a
                // thread-pool thread, outside InstanceCheckLock. The handler is bound to the
                // instance that created the timer, so renewals run on that object even after
                // _instance has been replaced.
                ReCreateSessionTimer.Elapsed += new ElapsedEventHandler(recreateSessionTimer_Elapsed);
                ReCreateSessionTimer.Start();
            }

            // Validation here uses the empty default message, unlike the wrappers, which pass
            // their operation name.
            return InitiateClientSession();
        }

        /// <summary>
        /// Static renewal timer shared by all instances; null until InitServiceInterface first
        /// runs, and null again after DestroyServiceInstance or CloseWCF.
        /// </summary>
        private static Timer ReCreateSessionTimer;

        /// <summary>
        /// Renews the session on each tick. The result is discarded, so a failed renewal only shows
        /// when the next wrapper call validates again.
        /// </summary>
        private void recreateSessionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            InitiateClientSession();
        }

        /// <summary>
        /// Opens a session in two steps: StartClientSession registers a new random id on a fresh
        /// validation channel, then a ServiceValidator is built with that id, the current singleton
        /// and the message, and its ValidResult is returned. Returns false if either step throws.
        /// If no channel could be created the first step is skipped and the validator still runs.
        /// </summary>
        internal bool InitiateClientSession(string messageToServer = "")
        {
            // The static proxy is closed and replaced. SetClientToken, which may be called during
            // validation, uses this same channel.
            Close(_proxyReference);
            _proxyReference = GetHPSAChannel();

            // A new GUID for every attempt, so two wrappers called back to back validate under two
            // different session ids.
            string sessionIDUsedDuringValidation = Guid.NewGuid().ToString();

            try
            {
                if (_proxyReference != null)
                {
                    // An exception here, such as one raised when the service is not listening,
                    // ends the method with false before any validation starts.
                    _proxyReference.StartClientSession(sessionIDUsedDuringValidation);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in InitiateClientSession: " + e.Message);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Stacktrace: " + e.StackTrace);
                return false;
            }

            try
            {
                // The validator receives the static _instance rather than this; on the getter's
                // slow path both are the same object. The validator is disposed as soon as
                // ValidResult has been read.
                using (ServiceValidator serviceValidator =
                        new ServiceValidator(sessionIDUsedDuringValidation, _instance, messageToServer))
                {
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Valid result sent from server: " + serviceValidator.ValidResult);
                    return serviceValidator.ValidResult;
                }
                        
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in InitiateClientSession: " + e.Message);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Stacktrace: " + e.StackTrace);
            }
           // Reached only after the validator threw.
           return false;
        }

        /// <summary>
        /// Obtain and store the token
        /// </summary>
         internal void SetClientToken()
        {
            // Reads this client's token over the validation channel and stores it in ClientInfo
            // through ClientUtil.ProtectToken, so wrappers read it back only through
            // UnprotectToken. Nothing is stored when _proxyReference is null, and an exception
            // from GetClientToken leaves ClientInfo untouched. The getter's fast path checks
            // ClientInfo.Token, so this step decides whether later calls can skip rebuilding the
            // instance.
            try
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("trying to get the token from pipe server for the client: " + ClientInfo.ClientId);
                if (_proxyReference != null)
                {
                    ClientUtil.ProtectToken(ClientInfo, _proxyReference.GetClientToken(ClientInfo.ClientId));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetClientToken: " + e.Message);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Stacktrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Drops the singleton, the client info and the renewal timer, so the next Instance call
        /// starts from scratch. It does not end the session on the service, does not set
        /// _instanceClosed and takes no lock.
        /// </summary>
        public static void DestroyServiceInstance()
        {
            _instance = null;
            ClientInfo = null;
            if (ReCreateSessionTimer != null)
            {
                // Dispose stops further ticks, and the field is then nulled so that
                // InitServiceInterface creates a new timer next time.
                ReCreateSessionTimer.Dispose();
            }
            ReCreateSessionTimer = null;
        }

        /// <summary>
        /// Closes the base communication object and resets the same static state as
        /// DestroyServiceInstance. Unlike Close it neither ends the client session nor sets
        /// _instanceClosed, so a later Instance call builds a working instance again.
        /// </summary>
        public void CloseWCF()
        {
            base.Close();
            _instance = null;
            ClientInfo = null;
            if (ReCreateSessionTimer != null)
            {
                ReCreateSessionTimer.Dispose();
            }
            ReCreateSessionTimer = null;
        }

        /// <summary>
        /// Close the communication object with the service pipe. All instances of the ServiceInterface are invalidated.
        /// </summary>
        public override void Close()
        {
            // Runs its work once: the first call ends the session, closes the base object, clears
            // all static state and sets _instanceClosed. Later calls return at once.
            lock (InstanceCheckLock)
            {
                if (_instanceClosed)
                {
                    return;
                }

                // The stack frame and calling assembly are looked up only in debug mode, so the
                // caller of Close is recorded without extra cost otherwise.
                if (DebugLog.IsDebug)
                {
                    MethodBase currMethod = new StackFrame(1).GetMethod();
                    Type callingType = currMethod.DeclaringType;
                    string methodName = currMethod.Name;
                    DebugLog.LogDebugMessage("Close called to close WCF channel, the calling assembly name is: " +
                        Assembly.GetCallingAssembly().FullName);
                    DebugLog.LogDebugMessage(string.Format("the calling type is {0} and the method name is {1}",
                        callingType, methodName));
                }

                if (_instance != null)
                {
                    // CloseClientSession reads Instance, which takes InstanceCheckLock again;
                    // Monitor locks are re-entrant, so this thread does not block on itself.
                    // Because _instanceClosed is still false here, that getter call takes its
                    // normal path and may rebuild the instance before the session is ended.
                    _instance.CloseClientSession();
                }

                // Order matters: the session is ended first, while a channel can still be
                // obtained, then the base object is closed and the static state cleared.
                base.Close();
                DestroyServiceInstance();

                // Set last, so the nested getter call made by CloseClientSession above was not
                // answered with a dummy instance.
                _instanceClosed = true;
            }
        }
        #endregion

        #region GetProcessExecutablePath
        /// <summary>
        /// Returns the full path of the process's main executable. Process.MainModule can throw,
        /// for example when access is denied, and the path is then looked up through WMI by
        /// matching the process id among all Win32_Process entries. Returns an empty string when
        /// neither way finds it.
        /// </summary>
        private static string GetProcessExecutablePath(Process process)
        {
            try
            {
                return process.MainModule.FileName;
            }
            catch
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("get executable name with MainModule failed, try the wmi way");
                }
                // Queries every process instead of filtering by id in the query; the id is matched
                // in the loop below.
                string wmiQueryString = "SELECT ExecutablePath, ProcessID FROM Win32_Process";
                using (var searcher = new System.Management.ManagementObjectSearcher(wmiQueryString))
                using (var items = searcher.Get())
                {
                    foreach (var item in items)
                    {
                        try
                        {
                            object pid = item["ProcessID"];
                            object procPath = item["ExecutablePath"];

                            // Entries without an executable path are skipped.
                            if (procPath != null)
                            {
                                // Ids are compared as strings, so a ProcessID of 4321 matches
                                // process.Id 4321 because both give "4321".
                                if(pid.ToString() == process.Id.ToString())
                                {
                                    return procPath.ToString();
                                }
                            }
                        }
                        catch
                        {
                            // Do nothing
                        }
                        finally
                        {
                            // Each management object is disposed as the loop moves on, including
                            // the matching one: its path string is already built when finally
                            // runs, before the return completes.
                            item.Dispose();
                        }
                    }
                }
            }

            return string.Empty;
        }
        #endregion

        #region WinValidate
        /// <summary>
        /// Request sent to the service, to set whether analysis is running.
        /// </summary>
        public void SetAnalysisStatus(bool isStarted)
        {
            // Tells the service whether an analysis is running. Exceptions are logged in debug
            // mode and not passed on.
            string token = "SetAnalysisStatus";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetAnalysisStatus(isStarted, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetAnalysisStatus: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to start an analysis scan.
        /// </summary>
        public void RunAnalysis(bool isManual, ScanTypeEnum scanType, List<string> serialNumberList)
        {
            // Passes the manual flag, the scan type and the serial numbers to scan. On failure
            // both the message and the stack trace are logged in debug mode.
            string token = "RunAnalysis";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RunAnalysis(isManual, scanType, serialNumberList, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in RunAnalysis: " + e.Message);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("stacktrace: " + e.StackTrace);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to save settings for WinValidate Analysis.
        /// </summary>
        public void SaveAnaysisSettings(string frequency, string time, string level)
        {
            // Sends frequency, time and level as strings. SetAnalysisScheduleFrequncey below calls
            // this with only the frequency set and nulls for the other two.
            string token = "SaveAnaysisSettings";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveAnaysisSettings(frequency, time, level, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SaveAnaysisSettings: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to stop the running an analysis scan.
        /// </summary>
        public void StopAnalysis(bool isLocal)
        {
            // isLocal is forwarded unchanged; the caller cannot tell whether the stop request
            // reached the service.
            string token = "StopAnalysis";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.StopAnalysis(isLocal, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in StopAnalysis: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set the Scheduled Analysis Task.
        /// </summary>
        public void SetAnalysisScheduledTask(string userName, string strName, string strDescription)
        {
            // Sends the user name, task name and description used for the scheduled analysis task.
            string token = "SetAnalysisScheduledTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetAnalysisScheduledTask(userName, strName, strDescription, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetAnalysisScheduledTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to save the task bar icon status
        /// </summary>
        public void SetTaskBarStatusInReg(int taskbarIconIndex)
        {
            // Sends the taskbar icon index as an int. Unlike most wrappers it logs the full
            // exception text, stack trace included, on failure.
            string token = "SetTaskBarStatusInReg";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetTaskBarStatusInReg(taskbarIconIndex, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("[ERROR] Exception in SetTaskBarStatusInReg: " + e.ToString());
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Saves the day after today as the analysis frequency: on a Wednesday it saves "Thursday",
        /// and on a Saturday it wraps round to "Sunday". The text comes from DayOfWeek.ToString, so
        /// it is always an English weekday name whatever the culture.
        /// </summary>
        public void SetAnalysisScheduleFrequncey()
        {
            // Starting value that the catch below sends if an exception is thrown before the
            // switch has assigned a day.
            string dayOfWeek = System.DayOfWeek.Sunday.ToString();

            try
            {
                DayOfWeek currentday = DateTime.Now.DayOfWeek;
                switch (currentday)
                {
                    case System.DayOfWeek.Sunday:
                        dayOfWeek = System.DayOfWeek.Monday.ToString();
                        break;

                    case System.DayOfWeek.Monday:
                        dayOfWeek = System.DayOfWeek.Tuesday.ToString();
                        break;

                    case System.DayOfWeek.Tuesday:
                        dayOfWeek = System.DayOfWeek.Wednesday.ToString();
                        break;

                    case System.DayOfWeek.Wednesday:
                        dayOfWeek = System.DayOfWeek.Thursday.ToString();
                        break;

                    case System.DayOfWeek.Thursday:
                        dayOfWeek = System.DayOfWeek.Friday.ToString();
                        break;

                    case System.DayOfWeek.Friday:
                        dayOfWeek = System.DayOfWeek.Saturday.ToString();
                        break;

                    case System.DayOfWeek.Saturday:
                        dayOfWeek = System.DayOfWeek.Sunday.ToString();
                        break;

                    // Not reached for real dates, since all seven DayOfWeek values have a case
                    // above.
                    default:
                        break;
                }

                // The catch repeats this save once with whatever dayOfWeek holds. If the first
                // attempt failed inside the Instance getter, the retry can fail the same way, and
                // that second exception leaves the method.
                SaveAnaysisSettings(dayOfWeek, null, null);
            }
            catch
            {
                SaveAnaysisSettings(dayOfWeek, null, null);
            }
        }

        #endregion

        #region WinBatteryCheck
        /// <summary>
        /// Request sent to the service, to Run WinBatteryCheck.
        /// </summary>
        public void RunBatteryCheck()
        {
            // Asks the service to run the battery check. Only the token is sent, and failures are
            // logged in debug mode and dropped.
            string token = "RunBatteryCheck";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RunBatteryCheck(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in RunBatteryCheck in IBatteryElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to Kill WinBatteryCheck.
        /// </summary>
        public void KillBatteryTest()
        {
            // Asks the service to stop a running battery test; the caller gets no result back.
            string token = "KillBatteryTest";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.KillBatteryTest(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in KillBatteryTest in IBatteryElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to delete the WinBatteryCheck result file.
        /// </summary>
        public void deleteTestFile()
        {
            // The operation name is in lower camel case here, and it is this exact string that
            // goes to validation and to GetTempToken.
            string token = "deleteTestFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.deleteTestFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in deleteTestFile in IBatteryElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to delete the light house file in the datapath.
        /// </summary>
        public void deleteLightHouseFile()
        {
            // Asks the service to delete the file named in the summary; no path is passed from
            // this side, only the token.
            string token = "deleteLightHouseFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.deleteLightHouseFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in deleteLightHouseFile in IBatteryElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to delete the object API file in the datapath.
        /// </summary>
        public void deleteObjectAPIFile()
        {
            // Same shape as deleteLightHouseFile: no path is passed, only the token, and failures
            // are logged and dropped.
            string token = "deleteObjectAPIFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.deleteObjectAPIFile(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in deleteObjectAPIFile in IBatteryElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }
        #endregion

        #region WCF
        /// <summary>
        /// Closes the client session on the HPSA service.
        /// </summary>
        public void CloseClientSession()
        {
            // Ends this client's session on the service. It first validates a session of its own,
            // then, under CloseClientSessionLock, sends ClientInfo.ClientId and clears ClientInfo
            // in finally, so ClientInfo is null afterwards even when the call throws. If
            // validation fails it returns before the lock and leaves ClientInfo as it was.
            string token = "CloseClientSession";

            if (!Instance.InitiateClientSession(token))
            {
                return;
            }

            // Declared outside try so that finally can see whether a channel was obtained.
            IServiceInterface client = null;
            lock (CloseClientSessionLock)
            {
                try
                {
                    client = GetHPSAChannel();

                    if (client != null)
                    {
                        // ClientId is read here, before finally clears ClientInfo; the lock keeps
                        // a second thread from reaching this line at the same time.
                        client.CloseClientSession(ClientInfo.ClientId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                    }
                }
                catch (Exception e)
                {
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CloseClientSession: " + e.Message);
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("stacktrace: " + e.StackTrace);
                    return;
                }
                finally
                {
                    if (client != null)
                    {
                        Close(client);
                    }

                    // Clearing ClientInfo sends the next Instance call down its slow path, with a
                    // new Client and a new validation.
                    ClientInfo = null;
                }
            }
        }

        /// <summary>
        /// Closes the channel gracefully when it is usable. If closing throws, the channel is
        /// aborted instead. Faulted channels are aborted, closing channels are skipped, and a null
        /// client does nothing.
        /// </summary>
        public static void Close(IServiceInterface client)
        {
            try
            {
                // Anything that is not an IClientChannel, null included, gives null here, and then
                // nothing is done.
                var clientChannel = client as IClientChannel;
                // Calling Close on a faulted channel throws, so that state is aborted instead.
                if (clientChannel != null && clientChannel.State != CommunicationState.Faulted && clientChannel.State != CommunicationState.Closing)
                {
                    // Close is attempted in every state except Faulted and Closing, and the proxy
                    // is then disposed.
                    clientChannel.Close();
                    ((IDisposable)client).Dispose();
                    // Only the local variable is nulled; the caller's reference is unaffected.
                    clientChannel = null;
                }
                else if (clientChannel != null && clientChannel.State == CommunicationState.Faulted)
                {
                    clientChannel.Abort();
                }
            }
            catch (Exception e)
            {
                // Close can throw, for example on a timeout or a communication error; the channel
                // is then aborted, which discards it without waiting, and disposed.
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in Close in ServiceInterface: " + e.Message);

                var clientChannel = client as IClientChannel;
                if (clientChannel != null)
                {
                    clientChannel.Abort();
                    ((IDisposable)client).Dispose();
                    clientChannel = null;
                }
            }
        }
        #endregion

        #region HPSA Settings
        /// <summary>
        /// Set Last Run Time of HPSF to the service registry
        /// </summary>
        public void SetLastHPSFRunTime(DateTime lastRunTime)
        {
            // Sends the last run time as a DateTime. There is no null check on the channel here: a
            // null channel makes the call throw inside try, the catch logs it like any other
            // failure, and Close then does nothing for null.
            string token = "SetLastHPSFRunTime";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SetLastHPSFRunTime(lastRunTime, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetLastHPSFRunTime: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Set session ID to the service registry
        /// </summary>
        public void SetSessionID()
        {
            // Only the token is sent. As in SetLastHPSFRunTime, a null channel shows up as a
            // logged exception.
            string token = "SetSessionID";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SetSessionID(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetSessionID: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service if WinValidate Services is on.
        /// </summary>
        public bool IsServiceStarted()
        {
            // Checks the service state directly through ServiceUtil, with no session or channel,
            // so it gives an answer even when validation would fail.
            return ServiceUtil.IsServiceStarted();
        }

        /// <summary>
        /// Query to the service to create a restore point before updates if restore point setting is enabled
        /// </summary>
        public bool CreateRestorePoint(string description)
        {
            // Returns the service's result for a restore point with the given description; false
            // for failed validation or any exception, a null channel included.
            string token = "CreateRestorePoint";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                return client.CreateRestorePoint(description, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateRestorePoint: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to see if reboot is needed for Windows updates
        /// </summary>
        public bool IsWindowsUpdateRebootPending()
        {
            // Returns the service's answer, or false when validation fails or the call throws;
            // false therefore also covers the case where the state could not be read.
            string token = "IsWindowsUpdateRebootPending";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                return client.IsWindowsUpdateRebootPending(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsWindowsUpdateRebootPending: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
        }


        /// <summary>
        /// Request sent to the service, to terminate HPSA app to release mutex before upgrade.
        /// </summary>
        public void TerminateHPSA()
        {
            // Only the token is sent; the caller cannot tell whether the request was delivered,
            // since failures are logged and dropped.
            string token = "TerminateHPSA";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.TerminateHPSA(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in TerminateHPSA: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to delete given file.
        /// </summary>
        public void DeleteFile(string filePath)
        {
            // Sends the delete request only when the entry assembly is HPSF.exe in the main
            // application folder; from any other process it does nothing and logs nothing.
            string token = "DeleteFile";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                var entryAssemblyPath = Assembly.GetEntryAssembly().Location;
                // The comparison below is case-insensitive, so a path that differs only in letter
                // case still passes.
                var path = SupportAssistantCommon.MainAppPath + "HPSF.exe";
                if((client != null) && (0 == string.Compare(entryAssemblyPath, path, true)))
                {
                    client.DeleteFile(filePath, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteFile: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, uncompress given file to destDirectory.
        /// </summary>
        public bool UncompressCabFile(string cabFilePath, string destDirectory)
        {
            return false;
        }

        /// <summary>
        /// Request sent to the service, kill process with the given id.
        /// </summary>
        public void KillProcess(int processId, bool killProcessTree = false)
        {
            // The proxy call takes the token before killProcessTree, which defaults to false;
            // argument order here must follow the proxy's signature.
            string token = "KillProcess";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.KillProcess(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), killProcessTree);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in KillProcess: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, get children process Id of the process with the given id, if any.
        /// </summary>
        public int GetChildrenProcessID(int processId)
        {
            // Returns the id reported by the service, or -1 on any failure, so a failure looks the
            // same as a service answer of -1.
            string token = "GetChildrenProcessID";
            if (!Instance.InitiateClientSession(token))
            {
                return -1;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetChildrenProcessID(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetChildrenProcessID: " + e.Message);
                return -1;
            }
            finally
            {
                Close(client);
            }
            return -1;
        }

        /// <summary>
        /// Request sent to the service, wait for the process and get exit code.
        /// </summary>
        public string WaitForProcessAndGetExitCode(int processId)
        {
            // Returns the exit code as a string, or null on any failure. The call returns only
            // when the service replies.
            string token = "WaitForProcessAndGetExitCode";
            if (!Instance.InitiateClientSession(token))
            {
                return null;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.WaitForProcessAndGetExitCode(processId, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in WaitForProcessAndGetExitCode: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }

        /// <summary>
        /// Query to the service to update notification of Contact Optin (set the time of the last notification)
        /// </summary>
        public void UpdateNoCO(string serialNumber)
        {
            // Sends the serial number whose notification entry is updated; failures are logged and
            // dropped.
            string token = "UpdateNoCO";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.UpdateNoCO(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in UpdateNoCO: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to delete Contact Optin notification entry (remove the time of the last notification)
        /// </summary>
        public void DeleteNoCO(string serialNumber)
        {
            // Sends the serial number whose notification entry is removed; failures are logged and
            // dropped.
            string token = "DeleteNoCO";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.DeleteNoCO(serialNumber, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteNoCO: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to delete the ServieRestarted Key from registry
        /// </summary>
        public bool DeleteServiceRestartedKey()
        {
            // Returns the service's result, or false on any failure, so false does not prove the
            // key is still there.
            string token = "DeleteServiceRestartedKey";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DeleteServiceRestartedKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteServiceRestartedKey: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Request sent to the service, to set UI language.
        /// </summary>
        public void SetUILanguage(string languageCode)
        {
            // The language code is forwarded unchanged; no format check is done here.
            string token = "SetUILanguage";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetUILanguage(languageCode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetUILanguage in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to save IXVEVO Customer Innovation program option
        /// </summary>
        public void SaveCIPOption(string cipOptin)
        {
            // Sends the option value as a string, unchanged.
            string token = "SaveCIPOption";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SaveCIPOption(cipOptin, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SaveCIPOption in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service to get the color theme for the UI.
        /// </summary>
        public string GetSysColor()
        {
            // Returns the theme name from the service. Failed validation returns an empty string,
            // but a missing channel or an exception returns null, so callers should test with
            // string.IsNullOrEmpty.
            string token = "GetSysColor";
            if (!Instance.InitiateClientSession(token))
            {
                return string.Empty;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetSysColor(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in GetSysColor in IHPSASettingsElev.cs: " + e.Message);
                return null;
            }
            finally
            {
                Close(client);
            }
            return null;
        }

        /// <summary>
        /// Request sent to the service, to set the color theme for the UI.
        /// </summary>
        public void SetSysColor(string sysColor)
        {
            // Sends the theme name as a string, unchanged.
            string token = "SetSysColor";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetSysColor(sysColor, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetSysColor in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set the country for the device.
        /// </summary>
        public void SetCountry(string isoTwoLetter)
        {
            // The country value is sent as given; no format check happens here.
            string token = "SetCountry";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetCountry(isoTwoLetter, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetCountry in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }

        }

        /// <summary>
        /// Request sent to the service, to set the product line for the device.
        /// </summary>
        public void SetProductLine(string productLine)
        {
            // The product line string is sent as given.
            string token = "SetProductLine";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetProductLine(productLine, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetProductLine in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set notification settings.
        /// </summary>
        public void SetNotifyMessengerSetting(string notifyTray, string notifyPopup, bool checkRegistration, string notifyWarranty=null)
        {
            // The token goes first in this proxy call, followed by the tray and popup settings,
            // the registration flag and the optional warranty setting, which is sent as null when
            // the caller omits it.
            string token = "SetNotifyMessengerSetting";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetNotifyMessengerSetting(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token),
                                                        notifyTray, notifyPopup, checkRegistration, notifyWarranty);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetNotifyMessengerSetting in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set tray notification settings.
        /// </summary>
        public void SetNotifyTray(string notifyTray)
        {
            // The token is again the first argument, ahead of the tray setting.
            string token = "SetNotifyTray";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetNotifyTray(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token), notifyTray);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetNotifyTray in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to reset OOBE Mode Key.
        /// </summary>
        public void ResetOOBEModeKey()
        {
            // Only the token is sent; failures are logged in debug mode and dropped.
            string token = "ResetOOBEModeKey";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.ResetOOBEModeKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in ResetOOBEModeKey in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Profile status.
        /// </summary>
        public void SetProfileEnabled(bool profileIsEnabled)
        {
            // Sends the profile flag as a bool.
            string token = "SetProfileEnabled";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetProfileEnabled(profileIsEnabled, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetProfileEnabled in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Services status.
        /// </summary>
        public void SetServicesEnabled(bool servicesIsEnabled)
        {

            // Sends the services flag as a bool.
            string token = "SetServicesEnabled";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetServicesEnabled(servicesIsEnabled, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetServicesEnabled in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set MyHPServices VERSION.
        /// </summary>
        public void SetMyServicesVersion(string version)
        {
            // The version string is forwarded unchanged.
            string token = "SetMyServicesVersion";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetMyServicesVersion(version, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetMyServicesVersion in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set personalized offer.
        /// </summary>
        public void SetPersonalizedOffer(string value)
        {
            // The value string is forwarded unchanged.
            string token = "SetPersonalizedOffer";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetPersonalizedOffer(value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetPersonalizedOffer in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to update contact options info from registry to xml for Parameters.
        /// </summary>
        public void UpdateContactOptionParameter(string parameterName, string parameterValue)
        {
            // Sends one parameter name and value pair per call.
            string token = "UpdateContactOptionParameter";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.UpdateContactOptionParameter(parameterName, parameterValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in UpdateContactOptionParameter in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to update contact options data from registry to xml for Data.
        /// </summary>
        public void UpdateContactOptionData(string parameterName, string parameterValue)
        {
            // Same call shape as UpdateContactOptionParameter, routed to the data operation.
            string token = "UpdateContactOptionData";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.UpdateContactOptionData(parameterName, parameterValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in UpdateContactOptionData in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to remove previous contact options XML Records
        /// </summary>
        public void RemovePreviousContactOptionParameters()
        {
            // Only the token is sent.
            string token = "RemovePreviousContactOptionParameters";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RemovePreviousContactOptionParameters(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in RemovePreviousContactOptionParameters in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set UI Optin registry keys available at first launch of HPSA in OOBE Mode.
        /// </summary>
        public void SetOOBEOptinKeys()
        {
            // Only the token is sent.
            string token = "SetOOBEOptinKeys";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetOOBEOptinKeys(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetOOBEOptinKeys in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Set FirstBootTask status to Running or Success.
        /// </summary>
        /// <param name="status">New value to be set</param>
        public void SetFirstBootTaskStatus(string status)
        {
            // The status string is sent as given; no check restricts it to particular values here.
            string token = "SetFirstBootTaskStatus";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetFirstBootTaskStatus(status, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in SetFirstBootTaskStatus in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Removed the FirstBootTask status key completely.
        /// </summary>
        public void RemoveFirstBootTaskStatusKey()
        {
            // Only the token is sent.
            string token = "RemoveFirstBootTaskStatusKey";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.RemoveFirstBootTaskStatusKey(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("Exception in RemoveFirstBootTaskStatusKey in IHPSASettingsElev.cs: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to delete the session temp folder
        /// </summary>
        public void DeleteTempSession()
        {
            // A null channel here shows up as a logged exception, since there is no null check
            // before the call.
            string token = "DeleteTempSession";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.DeleteTempSession(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteTempSession: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to set the optin date to the service registry
        /// </summary>
        public void SetOptinDate(string date)
        {
            // The date is passed as a string, so its format is whatever the caller produced.
            string token = "SetOptinDate";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SetOptinDate(date, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetOptinDate: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Start Scheduled task
        /// </summary>
        public void StartTask(string strName)
        {
            // Starts the named scheduled task through the service.
            string token = "StartTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.StartTask(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in StartTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Stop Scheduled task
        /// </summary>
        public void StopTask(string taskName)
        {
            // Stops the named scheduled task through the service.
            string token = "StopTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.StopTask(taskName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in StopTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Delete Scheduled task
        /// </summary>
        public void DeleteTask(string strName, bool closeSession = false)
        {
            // Deletes the named scheduled task; only the name and token reach the service.
            string token = "DeleteTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.DeleteTask(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DeleteTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Postpone task
        /// </summary>
        /// <param name="taskName">TaskName of Task to be postponed</param>
        /// <param name="timeToPostpone">Time span by which to postpone the task</param>
        public void PostponeTask(String taskName, TimeSpan timeToPostpone)
        {
            // Sends the task name and the postponement span; for example TimeSpan.FromHours(2) is
            // sent as a span of two hours.
            string token = "PostponeTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.PostponeTask(taskName, timeToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in PostponeTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to see if scheduled task was created.
        /// </summary>
        public bool DoesTaskExist(string strName, string taskFolder)
        {
            // Returns whether the task exists in the given folder, or false on any failure, so
            // false also covers an unanswered query.
            string token = "DoesTaskExist";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DoesTaskExist(strName, taskFolder, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DoesHPSATaskExist: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Query to the service to check a specific task name was created
        /// </summary>
        public bool DoesHPSATaskExist(string taskName)
        {
            // Returns the service's answer for the named task, or false on any failure.
            string token = "DoesHPSATaskExist";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.DoesHPSATaskExist(taskName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in DoesHPSATaskExist: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Query to the service to see if scheduled task is running.
        /// </summary>
        public bool IsTaskRunning(string strName)
        {
            // Returns whether the named task is running, or false on any failure.
            string token = "IsTaskRunning";
            if (!Instance.InitiateClientSession(token))
            {
                return false;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsTaskRunning(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsTaskRunning: " + e.Message);
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("stacktrace: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Query to the service for the last run date of a Scheduled task.
        /// </summary>
        public DateTime GetTaskLastRunDate(string strName)
        {
            // DateTime.MinValue is returned on every failure path, so callers should treat it as
            // an unknown date.
            string token = "GetTaskLastRunDate";
            if (!Instance.InitiateClientSession(token))
            {
                return DateTime.MinValue;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetTaskLastRunDate(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetTaskLastRunDate: " + e.Message);
                return DateTime.MinValue;
            }
            finally
            {
                Close(client);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Query to the service for the next run date of a Scheduled task.
        /// </summary>
        public DateTime GetTaskNextRunDate(string strName)
        {
            // DateTime.MinValue is returned on every failure path, as in GetTaskLastRunDate.
            string token = "GetTaskNextRunDate";
            if (!Instance.InitiateClientSession(token))
            {
                return DateTime.MinValue;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetTaskNextRunDate(strName, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetTaskNextRunDate: " + e.Message);
                return DateTime.MinValue;
            }
            finally
            {
                Close(client);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Request sent to the service, to set Optin Task.
        /// </summary>
        public void CreateOptinTask(bool isPreinstall, bool rebootRequired)
        {
            // Sends both flags as bools in the order preinstall, then reboot required.
            string token = "CreateOptinTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.CreateOptinTask(isPreinstall, rebootRequired, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateOptinTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set QuickStart Task.
        /// </summary>
        public void CreateQuickStartTask()
        {
            // Only the token is sent.
            string token = "CreateQuickStartTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.CreateQuickStartTask(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateQuickStartTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set FirstBoot Task.
        /// </summary>
        public void CreateFirstBootTask(bool isPreinstall)
        {
            // A null channel here shows up as a logged exception, since there is no null check
            // before the call.
            string token = "CreateFirstBootTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.CreateFirstBootTask(isPreinstall, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateFirstBootTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Reboot Task.
        /// </summary>
        public void CreateRebootTask(string rebootTaskName, double hoursToPostpone)
        {
            // hoursToPostpone is a double, so fractions such as 0.5 can be sent.
            string token = "CreateRebootTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.CreateRebootTask(rebootTaskName, hoursToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateRebootTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Action Pending Task.
        /// </summary>
        public void CreateActionPendingTask(double postponeHours)
        {
            // postponeHours is a double, as in CreateRebootTask.
            string token = "CreateActionPendingTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.CreateActionPendingTask(postponeHours, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateActionPendingTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Updater Instant Task.
        /// </summary>
        public void CreateUpdaterInstantTask(string taskName, string updaterParams)
        {
            // Sends the task name and the parameter string for the updater, unchanged.
            string token = "CreateUpdaterInstantTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.CreateUpdaterInstantTask(taskName, updaterParams, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateUpdaterInstantTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to set Instant Task.
        /// </summary>
        public void CreateInstantTask(string sApp, string taskName, string updaterParams)
        {
            // Sends the request only when the entry assembly is HPSF.exe in the main application
            // folder.
            string token = "CreateInstantTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                // The same entry-assembly check as in DeleteFile, with the path built by
                // Path.Combine; any other caller only gets a debug log entry.
                if (0 == string.Compare(Assembly.GetEntryAssembly().Location,
                                            Path.Combine(SupportAssistantCommon.MainAppPath, "HPSF.exe"), true))
                {
                    client.CreateInstantTask(sApp, taskName, updaterParams, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
                else
                {
                    if (DebugLog.IsDebug) DebugLog.LogDebugMessage("CreateInstantTask: Callder is not in whitelist");
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateInstantTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to create critical update task.
        /// </summary>
        /// <param name="taskName">Name of the scheduled task job</param>
        /// <param name="hoursToPostpone">Number of hours to postpone or run immediately</param>
        public void CreateCriticalUpdateTask(string taskName, double hoursToPostpone)
        {
            // hoursToPostpone is a double, so fractions can be sent as in CreateRebootTask.
            string token = "CreateCriticalUpdateTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.CreateCriticalUpdateTask(taskName, hoursToPostpone, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in CreateCriticalUpdateTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to postpone optin task.
        /// </summary>
        public void PostponeOptinTask()
        {
            // Only the token is sent.
            string token = "PostponeOptinTask";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.PostponeOptinTask(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in PostponeOptinTask: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Set Optin Popup Last DateTime in the service registry
        /// </summary>
        public void SetScheduledTaskLastOptinPopupDate(DateTime time)
        {
            // Sends the popup date as a DateTime.
            string token = "SetScheduledTaskLastOptinPopupDate";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    client.SetScheduledTaskLastOptinPopupDate(time, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetScheduledTaskLastOptinPopupDate: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to  to get Video RAM
        /// </summary>
        public string GetVideoRAM()
        {
            // Returns the value reported by the service, or an empty string on any failure.
            string token = "GetVideoRAM";
            if (!Instance.InitiateClientSession(token))
            {
                return string.Empty;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetVideoRAM(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetVideoRAM: " + e.Message);
                return string.Empty;
            }
            finally
            {
                Close(client);
            }
            return string.Empty;
        }

        /// <summary>
        /// Request sent to the service, to check is Edge installed.
        /// </summary>
        public bool IsEdgeInstalled()
        {
            // Returns the service's answer. Failed validation gives true, while a missing channel
            // or an exception gives false.
            string token = "IsEdgeInstalled";
            if (!Instance.InitiateClientSession(token))
            {
                return true;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.IsEdgeInstalled(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in IsEdgeInstalled: " + e.Message);
                return false;
            }
            finally
            {
                Close(client);
            }
            return false;
        }

        /// <summary>
        /// Passes ResultNumber, default 5, and DayRangeBeforeLastCheckDate, default 100, after the
        /// token. Every failure returns a new empty list rather than null, so callers can iterate
        /// the result directly.
        /// </summary>
        public List<XmlNode> GetEligibleElements(int ResultNumber = 5, int DayRangeBeforeLastCheckDate = 100)
        {
            string token = "GetEligibleElements";
            if (!Instance.InitiateClientSession(token))
            {
                return new List<XmlNode>();
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                if (client != null)
                {
                    return client.GetEligibleElements(TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo),
                        ClientInfo.GetTempToken(token), token), ResultNumber, DayRangeBeforeLastCheckDate);
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in GetEligibleElements: " + e.Message);
                return new List<XmlNode>();
            }
            finally
            {
                Close(client);
            }
            return new List<XmlNode>();
        }

        /// <summary>
        /// Request sent to the service, to save given key value pair as config version.
        /// </summary>
        public void SaveConfigVersion(string strKey, string strValue)
        {
            // Sends one key and value pair; a null channel shows up as a logged exception.
            string token = "SaveConfigVersion";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SaveConfigVersion(strKey, strValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SaveConfigVersion: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to save given key value pair in warranty registry path.
        /// </summary>
        public void saveWarrantyKey(string strKey, string strValue)
        {
            // The operation name here is "saveWarrantyKey", while the proxy method is
            // SaveWarrantyKey.
            string token = "saveWarrantyKey";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SaveWarrantyKey(strKey, strValue, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in saveWarrantyKey: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Request sent to the service, to save given key value pair as child in warranty registry path.
        /// </summary>
        public void saveWarrantyKeyToChild(string strKey, string strValue, string childNode)
        {
            // Sends the key, value and child node name together in one call.
            string token = "saveWarrantyKeyToChild";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.saveWarrantyKeyToChild(strKey, strValue, childNode, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in saveWarrantyKey: " + e.Message);
                return;
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Query to the service to read PresetLocalization volume mount folder.
        /// </summary>
        /// <param name="mountFolder">The PresetLocalization volume path</param>
        /// <returns></returns>
        public string readMount(string mountFolder)
        {
            // Returns the service's string for the mount folder, or an empty string on any
            // failure, a null channel included.
            string token = "readMount";
            if (!Instance.InitiateClientSession(token))
            {
                return string.Empty;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                return client.ReadMount(mountFolder, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in readMount: " + e.Message);
                return "";
            }
            finally
            {
                Close(client);
            }
        }

        /// <summary>
        /// Alert server that we are running for the firstboot task
        /// </summary>
        public void SetFirstBoot(string value)
        {
            // Sends the value string unchanged; failures are logged and dropped.
            string token = "SetFirstBoot";
            if (!Instance.InitiateClientSession(token))
            {
                return;
            }
            IServiceInterface client = GetHPSAChannel();
            try
            {
                client.SetFirstBoot(value, TokenBuilder.GetToken(ClientUtil.UnprotectToken(ClientInfo), ClientInfo.GetTempToken(token), token));
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug) DebugLog.LogDebugMessage("exception in SetFirstBoot: " + e.Message);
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
