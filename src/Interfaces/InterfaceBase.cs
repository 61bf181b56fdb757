using System;
using IXVEVO.SupportFramework.Common.Utilities;
using System.ServiceModel;
using System.Threading;
using System.ServiceModel.Channels;
using IXVEVO.SupportFramework.Common;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
    /// <summary>
    /// Base Class for Interfaces
    /// 
    /// Holds ChannelFactoryClient and GetHPSAChannel so they are available in every interface class.
    /// </summary>
    public class InterfaceBase : IDisposable
    {
        internal ChannelFactory<IServiceInterface> _channelFactoryClient = null;

        // Dummy Property for FirstChance Pipe Creation Dummy Instance
        public bool isDummyInstance { get; internal set; }

        /// <summary>
        /// A flag that represents that the HPSA client class has been accessed by a named pipe instance that was not created by the supported service.
        /// This is to protect the local resources from instances that were not created by the unmanaged HPSA service instance.
        /// DevSec Filter 2: Unexpected Named Pipe Instance
        /// </summary>
        public bool isInvalidClient { get; internal set; }

        /// <summary>
        /// This is the ChannelFactory instance that will be shared by all instances of HPSAClient during the lifetime of the unmanaged HPSA service instance.
        /// </summary>
        internal ChannelFactory<IServiceInterface> ChannelFactoryClient
        {
            get
            {
                // Unlocked first check skips the lock once the factory exists; the second check
                // inside the lock stops two threads that both saw null from each building a
                // factory.
                if (_channelFactoryClient == null)
                // Thread lock used to make accessing the channelFactoryClient object
                lock(FactoryClientLock)
                {
                    // A dummy instance never builds a factory, so the getter returns null for it
                    // even when called under the lock.
                    if (isDummyInstance)
                        return null;
                    if (_channelFactoryClient == null)  
                    {
                        if (DebugLog.IsDebug)
                            DebugLog.LogDebugMessage("creating the ChannelFactoryClient", DebugLog.IndentType.Indent);

                        // configure the net.pipes binding to the service/provider
                        CustomBinding binding = new CustomBinding(
                            new NetNamedPipeBinding
                            {
                                //Allow up to 2000 connections if needed (although we should only be using 2-8), and set everything to 10 minutes since this is an in-process, inter-process call.
                                //The reason the close timeout is so high is to deal with data download of large files.
                                MaxConnections = 2000,
                                MaxBufferSize = 655360, //Most messages are about 700 bytes, so of a .65MB buffer is overkill, most will need a 1-block buffer
                                MaxBufferPoolSize = 655360,
                                MaxReceivedMessageSize = 655360, //This is OVERKILL! Still most messages are about 700 bytes, so of a .65MB buffer
                                OpenTimeout = new TimeSpan(0, 10, 0),
                                ReceiveTimeout = TimeSpan.MaxValue, // Max must be used for receive timeout, since we can have long running calls and callbacks
                                SendTimeout = TimeSpan.MaxValue, // Max must be used for send timeout, since we can have long running calls and callbacks
                                CloseTimeout = new TimeSpan(0, 10, 0),
                                ReaderQuotas =
                                 {
                                     MaxStringContentLength = 2147483646,
                                     MaxDepth = 128,
                                     MaxArrayLength = 10485760
                                 }
                            });

                        // NetNamedPipeBinding exposes none of these transport settings, so the
                        // binding is wrapped in a CustomBinding and its named pipe transport
                        // element is edited directly.
                        NamedPipeTransportBindingElement bindingElement = binding.Elements.Find<NamedPipeTransportBindingElement>();
                        bindingElement.ChannelInitializationTimeout = new TimeSpan(0, 10, 0);
                        bindingElement.ConnectionPoolSettings.IdleTimeout = new TimeSpan(0, 30, 0);
                        bindingElement.ConnectionPoolSettings.MaxOutboundConnectionsPerEndpoint = 500;
                        bindingElement.MaxOutputDelay = new TimeSpan(0, 2, 0);
                        bindingElement.MaxPendingAccepts = 32;

                        // The factory is created last, after the binding is fully configured,
                        // because changes to the binding after this point would not be picked up
                        // reliably.
                        _channelFactoryClient = new ChannelFactory<IServiceInterface>(binding, new EndpointAddress("net.pipe://localhost/HPSupportSolutionsFramework/HPSA"));
                    }
                }

                return _channelFactoryClient;
            }

        }

        /// <summary>
        /// Static, so one lock is shared by every instance, while the factory field itself is per
        /// instance.
        /// </summary>
        internal static object FactoryClientLock = new object();
        
        // create a channel with the client to talk to the service
        internal IServiceInterface GetHPSAChannel()
        {
            // Dummy instances get no channel; returning early avoids touching the factory getter
            // at all.
            if (isDummyInstance)
                return null;
            IServiceInterface ret = null;
            try
            {
                // Any failure here, including a null factory, is caught and logged, so callers
                // must check for a null channel rather than expect an exception.
                ret = ChannelFactoryClient.CreateChannel();
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in GetHPSAChannel: " + e.Message, DebugLog.IndentType.Indent);
                    DebugLog.LogDebugMessage("stacktrace: " + e.StackTrace, DebugLog.IndentType.Indent);
                }

            } // end catch

            // return channel to client
            return ret;
        }

        /// <summary>
        /// API definition :: Purpose of this API is to provide an explicit and early way close the _channelFactory object before the client object itself is GC'ed.
        /// Caller can call this CloseChannelFactory to clean up the factory objects. If client is exercised after cleaning the factory object, client will automatically re-create the factory object.
        /// </summary>
        public void CloseChannelFactory()
        {
            if (_channelFactoryClient != null)
            {
                try
                {
                    // A faulted factory cannot be closed gracefully, so it is aborted; a closed or
                    // closing one is left alone because calling Close again would throw or wait
                    // for nothing.
                    if (_channelFactoryClient.State == CommunicationState.Faulted)
                    {
                        _channelFactoryClient.Abort();
                    }
                    else if (_channelFactoryClient.State != CommunicationState.Closed &&
                            _channelFactoryClient.State != CommunicationState.Closing)
                    {
                        // No timeout is passed here, so the factory's own close timeout of 10
                        // minutes applies, unlike Close below, which waits 10 seconds.
                        _channelFactoryClient.Close();
                    }

                }
                catch (Exception e)
                {
                    // If the graceful close throws, Abort tears the factory down at once so it
                    // cannot stay half open.
                    _channelFactoryClient.Abort();
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("exception in CloseChannelFactory: " + e.Message, DebugLog.IndentType.Indent);
                        DebugLog.LogDebugMessage("Stacktrace: " + e.StackTrace, DebugLog.IndentType.Indent);
                    }
                }
                finally
                {
                    ((IDisposable)_channelFactoryClient).Dispose();
                    // Clearing the field lets the ChannelFactoryClient getter build a fresh
                    // factory on the next use.
                    _channelFactoryClient = null;
                }
            }
        }

        /// <summary>
        /// close the client's connection to the server
        /// </summary>
        public virtual void Close()
        {
            // The outer catch also covers exceptions from Abort or Dispose, so Close never throws
            // to the caller.
            try
            {
                // first close the foundation of the abstract base class
                if (_channelFactoryClient != null)
                {
                    try
                    {
                        if (_channelFactoryClient.State == CommunicationState.Faulted)
                        {
                            _channelFactoryClient.Abort();
                        }
                        else if (_channelFactoryClient.State != CommunicationState.Closed &&
                                _channelFactoryClient.State != CommunicationState.Closing)
                        {
                            // Shutdown waits at most 10 seconds here instead of the 10 minute
                            // close timeout on the binding.
                            _channelFactoryClient.Close(new TimeSpan(0, 0, 10));
                        }

                    }
                    catch (Exception e)
                    {
                        _channelFactoryClient.Abort();

                        if (DebugLog.IsDebug)
                            DebugLog.LogDebugMessage("exception trying to close the channel factory: " + e.Message, DebugLog.IndentType.Indent);
                    }
                    finally
                    {
                        ((IDisposable)_channelFactoryClient).Dispose();
                        _channelFactoryClient = null;
                    }
                }
            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("exception in InterfaceBase Close: " + e.Message, DebugLog.IndentType.Indent);
                    DebugLog.LogDebugMessage("Stacktrace: " + e.StackTrace, DebugLog.IndentType.Indent);
                }
            } // catch
        }

        /// <summary>
        /// The client class dispose interface, which can be called manually.
        /// </summary>
        public void Dispose()
        {
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("InterfaceBase:Dispose called", DebugLog.IndentType.Indent);

            // Dispose does no work of its own; all teardown goes through Close, which subclasses
            // may override.
            Close();
        }
    }
}
