/*
 * Drives ServiceValidator's handshake against the server side of the named pipe, with one test per
 * kind of reply. ServiceEnd runs that side on a task. Validate pairs it with a new validator under
 * a unique pipe name and returns what the server side received. Each test then checks ValidResult
 * and the client state that ServiceInterface.ClientInfo keeps: a temp token, a client id, or none.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using IXVEVO.SupportFramework.ServiceManager.Utilities;
using Xunit;

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    public class HandshakeTests
    {
        // Plays the service end of the token pipe: reads the client's message, sends the reply,
        // then reads what the client sends back (null once the client has closed its end).
        static Task<string[]> ServiceEnd(string name, string reply)
        {
            var pipe = new ManagedPipe("HPSA_" + name, ManagedPipeType.Server, BlockingMode.Wait, 1024u, 1024u);
            return Task.Run(() =>
            {
                using (pipe)
                {
                    pipe.Open();
                    string message = pipe.Receive();
                    pipe.Send(reply);
                    // The pair is returned only after both reads, so the task ends once the
                    // validator has finished its side of the exchange.
                    return new[] { message, pipe.Receive() };
                }
            });
        }

        static bool Validate(string messageToServer, string reply, out string[] serviceSaw)
        {
            var service = ServiceInterface.Instance;
            // A new Guid per call keeps each test on its own pipe name, so no validator connects
            // to another test's server.
            string name = Guid.NewGuid().ToString();
            var serviceEnd = ServiceEnd(name, reply);
            using (var validator = new ServiceValidator(name, service, messageToServer))
            {
                // Result blocks until the server side has read twice. Waiting inside the using
                // keeps the validator alive until then, and ValidResult is read only after the
                // exchange is over.
                serviceSaw = serviceEnd.Result;
                return validator.ValidResult;
            }
        }

        [Fact]
        public void ActionGetsItsTempTokenFromTheServiceEnd()
        {
            string[] serviceSaw;

            Assert.True(Validate("GetSysColor", "temp-1", out serviceSaw));

            Assert.Equal(new[] { "GetSysColor", ServiceUtil.SHUTDOWN_SERVERTHREAD_MESSAGE }, serviceSaw);
            Assert.Equal("temp-1", ServiceInterface.ClientInfo.GetTempToken("GetSysColor"));
        }

        [Fact]
        public void EmptyMessageAsksToValidateAndGetsTheClientId()
        {
            string[] serviceSaw;

            // An empty action goes to the service as "Validate", and the reply "7" is taken as the
            // client id rather than as a temp token.
            Assert.True(Validate("", "7", out serviceSaw));

            Assert.Equal("Validate", serviceSaw[0]);
            Assert.Equal(7, ServiceInterface.ClientInfo.ClientId);
        }

        [Fact]
        public void ShutdownMessageFromTheServiceEndMakesTheCallerInvalid()
        {
            string[] serviceSaw;

            Assert.False(Validate("SetSysColor", ServiceUtil.SHUTDOWN_SERVERTHREAD_MESSAGE, out serviceSaw));

            // When the reply is the shutdown message, the validator sends nothing more, so the
            // second read gets null and no temp token is stored for the action.
            Assert.Null(serviceSaw[1]);
            Assert.Equal(string.Empty, ServiceInterface.ClientInfo.GetTempToken("SetSysColor"));
        }
    }
}
