using System;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using IXVEVO.SupportFramework.Common.Utilities;

namespace IXVEVO.SupportFramework.ServiceManager.Protect
{
    static class DecryptUtil
    {
        internal static string DecryptString(string cipher, string key)
        {
            try
            {
                using (RijndaelManaged aes = new RijndaelManaged())
                {
                    aes.Key = GetKey(Assembly.GetEntryAssembly().Location, Process.GetCurrentProcess().Id, key);
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;
                    byte[] cipherBytes = Convert.FromBase64String(cipher);

                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("DecryptString exception: " + ex.ToString());
                }

            }

            return string.Empty;
        }

        /// <summary>
        /// The AES key of a token meant for the process whose entry assembly is at path, with
        /// process id pid, and for the given key (the client id).
        /// </summary>
        internal static byte[] GetKey(string path, int pid, string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes((path.ToLowerInvariant() + pid.ToString() + key).Replace('c', 'd').Replace('e', 'c')));
            }
        }
    }
}
