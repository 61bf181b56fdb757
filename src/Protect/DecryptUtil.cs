/*
 * Decrypts Base64 AES cipher text with a key derived from the entry assembly path, the current
 * process id and a caller-supplied string. Any failure returns an empty string.
 */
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
                using (SHA256 sha = SHA256.Create())
                {
                    using (RijndaelManaged aes = new RijndaelManaged())
                    {
                        // The key is the SHA-256 hash of the lowercased assembly path, the process
                        // id and the key text, after two character replacements. The result
                        // therefore depends on the process id, and the 32-byte hash gives a
                        // 256-bit AES key.
                        aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes((Assembly.GetEntryAssembly().Location.ToLowerInvariant() + Process.GetCurrentProcess().Id.ToString() + key).Replace('c', 'd').Replace('e', 'c')));
                        aes.Mode = CipherMode.ECB;
                        aes.Padding = PaddingMode.PKCS7;
                        byte[] cipherBytes = Convert.FromBase64String(cipher);

                        using (ICryptoTransform decryptor = aes.CreateDecryptor())
                        {
                            // TransformFinalBlock checks the PKCS7 padding, so a wrong key or
                            // damaged input usually throws here and lands in the catch.
                            byte[] plain = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                            return Encoding.UTF8.GetString(plain);
                        }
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

            // Reached only after an exception, so callers cannot tell a failure from an empty
            // plaintext.
            return string.Empty;
        }
    }
}
