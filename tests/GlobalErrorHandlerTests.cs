/*
 * Checks GlobalErrorHandler on both of its calls. HandleError should log an ordinary exception and
 * return true, and return false for a FaultException. ProvideFault should leave a FaultException
 * without a fault message and turn any other exception into one. Thrown gives each exception a
 * stack trace, Log reads the handler's file back, and SentText takes the client's text out of the
 * built message.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using Xunit;

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    public class GlobalErrorHandlerTests
    {
        // Thrown and caught, so the exception carries the method that threw it.
        static Exception Thrown(Exception error)
        {
            try
            {
                throw error;
            }
            catch (Exception caught)
            {
                return caught;
            }
        }

        static string Log()
        {
            // Flushes the debug log first so entries the handler has just written are in the file
            // before it is read.
            DebugLog.Flush(false);
            // FileShare.ReadWrite lets the file open while the logger may still hold it for
            // writing. FileMode.Open throws if nothing has created the file yet. The whole file is
            // read, so the assertions find text anywhere in it.
            using (var stream = new FileStream(Path.Combine(Path.GetTempPath(), "ServiceGlobalError.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        // Mono cannot write a fault whose code has no name, as FaultException(string) makes it, so
        // the text that the client would get is read from the fault the message's body holds.
        static string SentText(Message fault)
        {
            const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;
            // GetField returns null when a field of that name is absent, so a message type without
            // these private fields fails here with a NullReferenceException.
            object body = fault.GetType().GetField("body", Field).GetValue(fault);
            var messageFault = (MessageFault)body.GetType().GetField("fault", Field).GetValue(body);
            return messageFault.Reason.GetMatchingTranslation().Text;
        }

        [Fact]
        public void HandleErrorLogsAndLeavesFaultExceptionsToWcf()
        {
            var handler = new GlobalErrorHandler();

            Assert.True(handler.HandleError(Thrown(new InvalidOperationException("disk is gone"))));
            // HandleError returns false for a FaultException, yet it still writes a line saying
            // so, as the second Contains checks.
            Assert.False(handler.HandleError(Thrown(new FaultException("already a fault"))));

            string log = Log();
            Assert.Contains("Message:disk is gone", log);
            Assert.Contains("The exception is a FaultException", log);
        }

        [Fact]
        public void ProvideFaultTurnsAnExceptionIntoAFaultAndLeavesFaultExceptionsAlone()
        {
            var handler = new GlobalErrorHandler();
            Message fault = null;

            handler.ProvideFault(Thrown(new FaultException("already a fault")), MessageVersion.Soap12WSAddressing10, ref fault);
            // For a FaultException, ProvideFault leaves the ref argument as it came in, which is
            // null here.
            Assert.Null(fault);

            handler.ProvideFault(Thrown(new InvalidOperationException("disk is gone", Thrown(new IOException("inner cause")))), MessageVersion.Soap12WSAddressing10, ref fault);
            Assert.True(fault.IsFault);
            Assert.Equal(MessageVersion.Soap12WSAddressing10, fault.Version);
            string sent = SentText(fault);
            Assert.Contains("Message:disk is gone", sent);
            Assert.Contains("Message:inner cause", sent);
            // Thrown is the method that threw. Its absence, together with no StackTrace, shows
            // that the client text holds the messages of the exception and its inner exception but
            // not where they were thrown.
            Assert.DoesNotContain("Thrown", sent);
            Assert.DoesNotContain("StackTrace", sent);
            // The service's own log keeps where the exception was thrown.
            string log = Log();
            Assert.Contains("Method: Thrown", log);
            Assert.Contains("Message:disk is gone", log);
            Assert.Contains("Message:inner cause", log);
        }
    }
}
