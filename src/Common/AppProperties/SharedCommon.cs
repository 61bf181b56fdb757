/*
 * Helpers shared by the application's parts: SecureString conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace IXVEVO.SupportFramework.Common.AppProperties
{
    public static class SharedCommon
    {
        /// <summary>
        /// Copies the secret into unmanaged memory and reads it back as a managed string. The
        /// finally block zeroes and frees that memory even if the read throws. A null SecureString
        /// gives an empty string.
        /// </summary>
        public static string SecureStringToString(SecureString value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(buffer);
            }
        }

        /// <summary>
        /// A null input gives an empty SecureString. MakeReadOnly means no caller can append to the
        /// result.
        /// </summary>
        public static SecureString StringToSecureString(string value)
        {
            var secure = new SecureString();
            foreach (char c in value ?? string.Empty)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }
    }
}
