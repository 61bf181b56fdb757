/*
 * Logs every exception that reaches the WCF dispatcher to a debug log. For exceptions that are not
 * already FaultExceptions, it replaces the reply with a fault that carries only the exception and
 * inner-exception messages. GlobalErrorBehaviorAttribute, applied to a service class, creates one
 * instance of the named handler type and adds it to each channel dispatcher. WCF calls
 * ProvideFault on that instance to build the reply, then HandleError. The handler starts the debug
 * log on its first logged error.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Interfaces
{
	public class GlobalErrorHandler : IErrorHandler
	{
		/// <summary>
		/// Builds one debug entry from the exception's method name, message and stack trace, plus
		/// one level of inner exception, then flushes it. Nothing is formatted when debug logging
		/// is off.
		/// </summary>
		private void LogError(Exception error, string caller)
		{
			// The flag is per instance, and the attribute shares one handler across dispatchers,
			// so the log is started on that handler's first error.
			if (!debugLogInit)
			{
				DebugLog.Init("ServiceGlobalError", false, false);
				debugLogInit = true;
			}
			if (DebugLog.IsDebug)
			{
				DebugLog.LogDebugMessage(caller + " is called to log the error as below:");
				// TargetSite can be null, which leaves the method part of the entry blank rather
				// than throwing.
				var err = string.Format(
										"Exception caught at Service Application GlobalErrorHandler {0} " +
										"Method: {1} {0} " +
										"Message:{2} {0} " +
										"StackTrace: {3}",
										Environment.NewLine,
										error.TargetSite?.Name,
										error.Message,
										error.StackTrace);
				if (error.InnerException != null)
				{
					err += string.Format(
								  "{0}InnerException Method: {1} {0} " +
								  "Message:{2} {0} " +
								  "StackTrace: {3}",
								  Environment.NewLine,
								  error.InnerException.TargetSite?.Name,
								  error.InnerException.Message,
								  error.InnerException.StackTrace);

				}

				DebugLog.LogDebugMessage(err);

				DebugLog.Flush(true);
			}

		}
		/// <summary>
		/// False for a FaultException leaves WCF's default handling in place. True for any other
		/// exception marks it as handled here.
		/// </summary>
		public bool HandleError(Exception error)
		{
			LogError(error, "HandleError");
			if (error is FaultException)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("The exception is a FaultException");
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A FaultException returns with fault untouched, so the fault the service raised reaches
		/// the client unchanged. Any other exception is turned into a new untyped FaultException
		/// below.
		/// </summary>
		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			LogError(error, "ProvideFault");
			if (error is FaultException)
			{
				if (DebugLog.IsDebug)
				{
					DebugLog.LogDebugMessage("The exception is a FaultException");
				}
				return;
			}

			// The fault goes to the client: it carries the messages, while the methods and stack
			// traces go only to the service's debug log (LogError above).
			var err = string.Format(
									"Exception caught at Service Application GlobalErrorHandler {0} " +
									"Message:{1}",
									Environment.NewLine,
									error.Message);
			if (error.InnerException != null)
			{
				err += string.Format(
							  "{0}InnerException Message:{1}",
							  Environment.NewLine,
							  error.InnerException.Message);

			}

			// Example: an exception "x" wrapping an inner "y" gives the header line, then
			// "Message:x", then "InnerException Message:y", each on its own line.
			var detail = new FaultException(err);

			MessageFault messageFault = detail.CreateMessageFault();
			// Using the caller's message version keeps the fault in the envelope format the
			// binding expects; detail.Action supplies the fault action.
			fault = Message.CreateMessage(version, messageFault, detail.Action);
		}

		private bool debugLogInit = false;

	}

	/// <summary>
	/// Service-level attribute that names the IErrorHandler type to install; WCF calls
	/// ApplyDispatchBehavior when the host opens.
	/// </summary>
	public class GlobalErrorBehaviorAttribute : Attribute, IServiceBehavior
	{
		Type errorHandlerType;

		public GlobalErrorBehaviorAttribute(Type errorHandlerType)
		{
			this.errorHandlerType = errorHandlerType;
		}

		#region IServiceBehavior Members

		/// <summary>
		/// Validate and AddBindingParameters leave the description and bindings unchanged.
		/// </summary>
		public void Validate(ServiceDescription description, ServiceHostBase serviceHostBase)
		{
		}

		public void AddBindingParameters(ServiceDescription description, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
		{
		}

		public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase serviceHostBase)
		{
			IErrorHandler handler = null;
			try
			{
				// The type needs a public parameterless constructor and must implement
				// IErrorHandler. A creation failure or a failed cast is rewrapped, so opening the
				// host fails with the type name in the message.
				handler = (IErrorHandler)Activator.CreateInstance(errorHandlerType);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("GlobalErrorBehavior cannot use " + errorHandlerType + " as its error handler", ex);
			}

			// The same handler instance goes to every channel dispatcher, so any state it holds,
			// such as its log flag, is shared across endpoints.
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
			{
				dispatcher.ErrorHandlers.Add(handler);
			}
		}

		#endregion
	}
}
