/*
 * Runs one request-and-reply exchange with a named-pipe server to get either a client id or a
 * named one-time secret. The constructor blocks until a reply is handled or 60 seconds pass. It
 * opens the client pipe and starts a background reader, then sends the request. The reader stores
 * the reply on ServiceInterface.ClientInfo, sends the shutdown message back and signals the wait
 * event. ValidResult holds the outcome once construction returns, and every exit from the reader
 * releases the pipe.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using System.Threading;
using System.ComponentModel;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Utilities
{
    internal class ServiceValidator : IDisposable
    {
        ManagedPipe _pipe = null;
        /// <summary>
        /// Static, so only one instance in the process opens its pipe and sends its request at a
        /// time; the wait for the reply happens outside the lock.
        /// </summary>
        private static readonly object PipeInitLock = new object();
        BackgroundWorker _recievebgThread = null;
        ServiceInterface _serviceInstance;
        bool _validResult = false;
        /// <summary>
        /// Signalled by the reader on every exit and waited on by the constructor.
        /// </summary>
        ManualResetEvent _validationEvent = new ManualResetEvent(false);
        object objLock = new object();
        /// <summary>
        /// Locked because the reader thread writes it while the thread that built the object reads
        /// it.
        /// </summary>
        internal bool ValidResult
        {
            get
            {
                lock (objLock)
                {
                    return _validResult;
                }
            }
            set
            {
                lock (objLock)
                {
                    _validResult = value;
                }
            }
        }
        string _messageToServer;

        /// <summary>
        /// A null or empty messageToServer asks for a client id; any other value asks for a secret
        /// to be stored under that value. Failures while opening the pipe or sending are rethrown
        /// out of the constructor.
        /// </summary>
        internal ServiceValidator(string name, ServiceInterface instance, string messageToServer)
        {
            lock (PipeInitLock)
            {
                _messageToServer = messageToServer;
                _serviceInstance = instance;
                InitializeClient(name);
                GetServiceToken();
            }

            // On timeout ValidResult is forced to false. Otherwise it holds what the reader set,
            // which stays false unless a reply was stored.
            if (!_validationEvent.WaitOne(60000))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("serviceInterface init wait timeout");
                }
                ValidResult = false;
            }
        }

        void InitializeClient(string name)
        {
            try
            {
                // The pipe name is the fixed prefix plus the given name, so the server must listen
                // on that full name.
                _pipe = new ManagedPipe("HPSA_" + name, ManagedPipeType.Client, BlockingMode.Wait, 1024u, 1024u);
                _pipe.Open();
                _recievebgThread = new BackgroundWorker();
                _recievebgThread.WorkerSupportsCancellation = true;
                _recievebgThread.DoWork += _recievebgThread_DoWork;
                _recievebgThread.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in InitializeClient: " + ex.Message);
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
                throw;
            }
        }

        void _recievebgThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A single blocking read: the reader handles exactly one reply and then ends.
                string receivedMessage = _pipe.Receive();
                // An empty reply leaves ValidResult false; the finally block still releases the
                // pipe and signals the wait.
                if (string.IsNullOrEmpty(receivedMessage))
                {
                    return;
                }
                if (receivedMessage.ToLowerInvariant() == ServiceUtil.SHUTDOWN_SERVERTHREAD_MESSAGE)
                {
                    ValidResult = false;
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("the caller is not valid, exiting the client token pipe thread");
                    }
                    _validationEvent.Set();
                    return;
                }
                else
                {
                    // With no service instance or no ClientInfo, nothing is stored, no shutdown
                    // message is sent back and ValidResult stays false.
                    if (_serviceInstance != null && ServiceInterface.ClientInfo != null)
                    {
                        if (!string.IsNullOrEmpty(_messageToServer))
                        {
                            // For a secret request, the reply is stored under the request name for
                            // a single later GetTempToken read.
                            ServiceInterface.ClientInfo.AddTempToken(_messageToServer, receivedMessage);
                            ValidResult = true;
                        }
                        else
                        {
                            // Convert.ToInt32 throws on text that is not a number, which lands in
                            // the catch with ValidResult false. An id of zero or less is still
                            // stored but leaves ValidResult false and skips SetClientToken.
                            ServiceInterface.ClientInfo.ClientId = Convert.ToInt32(receivedMessage);
                            if (ServiceInterface.ClientInfo.ClientId > 0)
                            {
                                if (DebugLog.IsDebug)
                                {
                                    DebugLog.LogDebugMessage("received clientId from token pipe server: " + ServiceInterface.ClientInfo.ClientId);
                                }
                                _serviceInstance.SetClientToken();
                                ValidResult = true;
                            }
                        }
                        //return the shutdown message so server will exit the pipe thread
                        _pipe.Send(ServiceUtil.SHUTDOWN_SERVERTHREAD_MESSAGE);
                        _validationEvent.Set();
                    }
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("The client token pipe thread is stopped");
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in _recievebgThread_DoWork: " + ex.Message);
                    DebugLog.LogDebugMessage("Stacetrace: " + ex.StackTrace);
                }
                return;
            }
            finally
            {
                // Interlocked.Exchange lets the reader and Dispose race for the pipe, so only
                // whichever takes it releases it.
                var pipe = Interlocked.Exchange(ref _pipe, null);
                if (pipe != null)
                {
                    pipe.ReleaseHandle();
                    pipe.Dispose();
                }
                //Every way out, a failed read included, ends the constructor's wait.
                _validationEvent?.Set();
            }
        }

        void GetServiceToken()
        {
            try
            {
                // The field is read once, because the reader may already have cleared it after a
                // failed read.
                var pipe = _pipe;
                if (pipe != null)
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("GetServiceToken: " + _messageToServer);
                    }
                    // "Validate" is the request for a client id; otherwise the function name
                    // itself is sent.
                    pipe.Send(string.IsNullOrEmpty(_messageToServer) ? "Validate" : _messageToServer);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetServiceToken: " + ex.Message);
                    DebugLog.LogDebugMessage("Stacktrace: " + ex.StackTrace);
                }
                throw;
            }
        }

        /// <summary>
        /// Takes the pipe only if the reader has not already released it, then closes the wait
        /// event and clears the field.
        /// </summary>
        public void Dispose()
        {
            var pipe = Interlocked.Exchange(ref _pipe, null);
            if (pipe != null)
            {
                pipe.Dispose();
            }
            if (_validationEvent != null)
            {
                _validationEvent.Close();
                _validationEvent = null;
            }
        }
    }
}
