/*
 * Stand-in for the support service: the session handshake that the library's ServiceValidator,
 * ClientUtil, DecryptUtil and TokenBuilder expect, done for real over the project's ManagedPipe.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using IXVEVO.SupportFramework.Common.Utilities;
using IXVEVO.SupportFramework.ServiceManager.Interfaces;
using IXVEVO.SupportFramework.ServiceManager.Utilities;
using Microsoft.Win32.SafeHandles;

namespace SupportServiceStandIn
{
    [GlobalErrorBehavior(typeof(GlobalErrorHandler))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class StandInService : IServiceInterface
    {
        static int _lastClientId;

        // Entry-assembly path and process id of each client id's process, read off its pipe.
        static readonly ConcurrentDictionary<int, KeyValuePair<string, int>> Callers = new ConcurrentDictionary<int, KeyValuePair<string, int>>();

        static readonly ConcurrentDictionary<int, string> ClientTokens = new ConcurrentDictionary<int, string>();

        // "action,temp token" for each temp token handed out and not yet used.
        static readonly ConcurrentDictionary<string, byte> TempTokens = new ConcurrentDictionary<string, byte>();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetNamedPipeClientProcessId(SafePipeHandle pipe, out int clientProcessId);

        /// <summary>
        /// Opens the server end of "HPSA_" + guid and answers the client on a thread of its own, so
        /// the call returns before the client connects.
        /// </summary>
        public void StartClientSession(string guid)
        {
            var pipe = new ManagedPipe("HPSA_" + guid, ManagedPipeType.Server, BlockingMode.Wait, 1024u, 1024u);
            new Thread(() => Answer(pipe)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// "Validate" gets a new client id; an action name gets a new temp token for that action.
        /// Then the client's shutdown message (or its closing the pipe) ends the exchange.
        /// </summary>
        static void Answer(ManagedPipe pipe)
        {
            try
            {
                pipe.Open();
                string message = pipe.Receive();
                if (message == "Validate")
                {
                    int clientId = Interlocked.Increment(ref _lastClientId);
                    Callers[clientId] = ClientOf(pipe);
                    pipe.Send(clientId.ToString());
                }
                else if (!string.IsNullOrEmpty(message))
                {
                    string tempToken = Guid.NewGuid().ToString();
                    TempTokens[message + "," + tempToken] = 0;
                    pipe.Send(tempToken);
                }
                pipe.Receive();
            }
            catch (Exception ex)
            {
                Console.WriteLine("handshake failed: " + ex.Message);
            }
            finally
            {
                pipe.Dispose();
            }
        }

        /// <summary>
        /// The path and id of the process at the client end of the pipe; no path where Windows'
        /// pipe call is missing.
        /// </summary>
        static KeyValuePair<string, int> ClientOf(ManagedPipe pipe)
        {
            try
            {
                int pid;
                if (GetNamedPipeClientProcessId(pipe.Handle, out pid))
                {
                    return new KeyValuePair<string, int>(Process.GetProcessById(pid).MainModule.FileName, pid);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("cannot tell the client process: " + ex.Message);
            }
            return default(KeyValuePair<string, int>);
        }

        /// <summary>
        /// A new client token, encrypted with DecryptUtil's key for the client's path, process id
        /// and client id, so that ClientUtil.UnprotectToken gives it back in that process alone.
        /// </summary>
        public string GetClientToken(int clientId)
        {
            KeyValuePair<string, int> caller;
            if (!Callers.TryGetValue(clientId, out caller) || caller.Key == null)
            {
                return string.Empty;
            }
            string token = Guid.NewGuid().ToString("N");
            ClientTokens[clientId] = token;
            // The key that DecryptUtil.DecryptString reads in the client's process.
            using (SHA256 sha = SHA256.Create())
            using (var aes = new RijndaelManaged { Key = sha.ComputeHash(Encoding.UTF8.GetBytes((caller.Key.ToLowerInvariant() + caller.Value.ToString() + clientId.ToString()).Replace('c', 'd').Replace('e', 'c'))), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(token);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public void CloseClientSession(int clientId, string token)
        {
            Check(token);
            string unused;
            ClientTokens.TryRemove(clientId, out unused);
            KeyValuePair<string, int> caller;
            Callers.TryRemove(clientId, out caller);
        }

        /// <summary>
        /// Reads the string made by TokenBuilder.GetToken: client token, temp token, function name,
        /// entry-assembly path (which may hold commas) and process id. The temp token must have
        /// been handed out for that function and is used up; otherwise the call fails.
        /// </summary>
        static void Check(string token)
        {
            string[] parts = (token ?? string.Empty).Split(',');
            byte unused;
            if (parts.Length < 5 || !TempTokens.TryRemove(parts[2] + "," + parts[1], out unused))
            {
                throw new FaultException("the temp token was not handed out for this call");
            }
            Console.WriteLine("{0} from process {1}{2}", parts[2], parts[parts.Length - 1],
                ClientTokens.Values.Contains(parts[0]) ? string.Empty : " (without a client token)");
        }
    }
}
