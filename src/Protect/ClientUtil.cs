/*
 * Keeps a client's token in memory only in ProtectedMemory form. ProtectToken decodes the Base64
 * text, pads it to a 16-byte multiple and protects it in place. UnprotectToken works on a copy: it
 * unprotects it, trims the padding using the stored length and passes the Base64 result to
 * DecryptUtil with the client id as key. Before ProtectToken has run, UnprotectToken returns an
 * empty string.
 */
using System;
using System.Security.Cryptography;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Protect
{
    static class ClientUtil
    {
        internal static void ProtectToken(Client client, string encryptedToken)
        {
            if (client == null || string.IsNullOrEmpty(encryptedToken))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage(string.Format("Token received for client:{0} is empty", client != null ? client.ClientId : 0));
                }
                return;
            }

            byte[] bytes = Convert.FromBase64String(encryptedToken);
            int len = bytes.Length;
            client.ByteLength = len;
            // ProtectedMemory needs a length that is a multiple of 16. Example: 20 bytes gives 16
            // - 4 = 12 zero bytes of padding, 32 in total; 32 bytes gives 16, which is reset to 0
            // below.
            int remains = 16 - (len % 16);
            if (remains == 16)
            {
                remains = 0;
            }
            byte[] passBytes = new byte[len + remains];
            bytes.CopyTo(passBytes, 0);
            // The plain decoded bytes and any earlier token are cleared, so only the protected
            // buffer is left.
            Array.Clear(bytes, 0, bytes.Length);
            if (client.Token != null)
            {
                Array.Clear(client.Token, 0, client.Token.Length);
            }
            client.Token = passBytes;
            // SameProcess scope means only this process can unprotect the buffer.
            ProtectedMemory.Protect(client.Token, MemoryProtectionScope.SameProcess);
        }
        internal static string UnprotectToken(Client client)
        {
            if (client == null || client.Token == null || client.Token.Length == 0)
            {
                return string.Empty;
            }

            // Unprotecting a copy leaves client.Token protected for later calls.
            byte[] memoryProtectedToken = new byte[client.Token.Length];
            client.Token.CopyTo(memoryProtectedToken, 0);
            ProtectedMemory.Unprotect(memoryProtectedToken, MemoryProtectionScope.SameProcess);
            string token = string.Empty;
            // Only a padded buffer is longer than ByteLength; its first ByteLength bytes are the
            // original token, for example 20 of 32.
            if (memoryProtectedToken.Length > client.ByteLength)
            {
                byte[] tmp = new byte[client.ByteLength];
                Array.Copy(memoryProtectedToken, tmp, client.ByteLength);
                token = Convert.ToBase64String(tmp, 0, tmp.Length);
                Array.Clear(tmp, 0, tmp.Length);
                Array.Clear(memoryProtectedToken, 0, memoryProtectedToken.Length);
            }
            else
            {
                token = Convert.ToBase64String(memoryProtectedToken, 0, memoryProtectedToken.Length);
                Array.Clear(memoryProtectedToken, 0, memoryProtectedToken.Length);
            }
            // The key is built from ClientId as it is now, so the id must be the one used to
            // encrypt the token. DecryptString returns an empty string on any failure.
            return DecryptUtil.DecryptString(token, client.ClientId.ToString());
        }
    }
}
