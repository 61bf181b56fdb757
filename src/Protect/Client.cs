/*
 * Holds one client's id and its memory-protected token bytes. It also keeps a lock-guarded map of
 * one-time secrets keyed by function name, each held as a SecureString until it is read.
 */
using System.Collections.Generic;
using System.Security;

namespace IXVEVO.SupportFramework.ServiceManager.Protect
{
    class Client
    {
        public Client() { }

        /// <summary>
        /// Store ByteLength so we can send only that portion of the array.
        /// </summary>
        internal int ByteLength { get; set; }

        internal int ClientId { get; set; }

        internal byte[] Token { get; set; }

        /// <summary>
        /// Store sensitive info (passwords, etc) out-of-band as a SecureString.
        /// </summary>
        internal Dictionary<string, SecureString> TempTokens = new Dictionary<string, SecureString>();
        private object _objLock = new object();

        /// <summary>
        /// Reads a secret once: the entry is turned back into a string, its SecureString is
        /// disposed and the key is removed. A second call for the same name, or any unknown name,
        /// returns an empty string.
        /// </summary>
        internal string GetTempToken(string funName)
        {
            lock (_objLock)
            {
                if (TempTokens.ContainsKey(funName))
                {
                    string token = IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.SecureStringToString(TempTokens[funName]);
                    TempTokens[funName].Dispose();
                    TempTokens[funName] = null;
                    TempTokens.Remove(funName);
                    return token;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// A repeated name replaces the stored value, so only the latest secret for that name can
        /// be read.
        /// </summary>
        internal void AddTempToken(string funName, string token)
        {
            lock (_objLock)
            {
                TempTokens[funName] = IXVEVO.SupportFramework.Common.AppProperties.SharedCommon.StringToSecureString(token);
            }
        }
    }
}
