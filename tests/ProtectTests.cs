/*
 * Checks the client side of the token scheme. A token encrypted as EncryptedFor does must decrypt
 * only with its own client id. An empty token must leave the client without one. TokenBuilder must
 * join its parts in a fixed order, and a temp token must be handed out once and only for its
 * action.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using IXVEVO.SupportFramework.ServiceManager.Protect;
using Xunit;

namespace IXVEVO.SupportFramework.ServiceManager.Tests
{
    public class ProtectTests
    {
        // What the service sends: the token encrypted with the key of this process's entry-assembly
        // path and id and of the client id.
        static string EncryptedFor(int clientId, string token)
        {
            // The two Replace calls run in order, so an original 'c' becomes 'd' and an 'e'
            // becomes 'c' without going on to 'd'; for example "ce" gives "dc".
            string keySource = (Assembly.GetEntryAssembly().Location.ToLowerInvariant() + Process.GetCurrentProcess().Id + clientId)
                .Replace('c', 'd').Replace('e', 'c');
            // SHA-256 of the UTF-8 key text gives a 32-byte key, so this is AES-256 in ECB mode
            // with PKCS7 padding. The cipher bytes are returned as base64.
            using (var sha = SHA256.Create())
            using (var aes = new RijndaelManaged { Key = sha.ComputeHash(Encoding.UTF8.GetBytes(keySource)), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(token);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        // ClientUtil.ProtectToken keeps the token under ProtectedMemory, which Mono on Linux does
        // not support; the decryption that UnprotectToken ends with is tested here.
        [Fact]
        public void ServiceTokenDecryptsForItsClientIdOnly()
        {
            Assert.Equal("client-token-of-five", DecryptUtil.DecryptString(EncryptedFor(5, "client-token-of-five"), "5"));
            // Under client id 5 the key differs, so the result must not be the plain token; the
            // test expects DecryptString to return here rather than throw.
            Assert.NotEqual("client-token-of-six", DecryptUtil.DecryptString(EncryptedFor(6, "client-token-of-six"), "5"));
        }

        [Fact]
        public void EmptyTokenFromTheServiceLeavesTheClientWithoutToken()
        {
            var client = new Client { ClientId = 5 };

            // ProtectToken stores nothing for an empty token, so Token stays null and
            // UnprotectToken gives back an empty string.
            ClientUtil.ProtectToken(client, string.Empty);

            Assert.Null(client.Token);
            Assert.Equal(string.Empty, ClientUtil.UnprotectToken(client));
        }

        [Fact]
        public void TokenHasItsPartsInTheOrderTheServiceReads()
        {
            // The parts are joined with commas in this order: client token, temp token, action,
            // entry-assembly path, process id. Unlike in the key, the path is not lower-cased
            // here.
            Assert.Equal(
                "client,temp,GetSysColor," + Assembly.GetEntryAssembly().Location + "," + Process.GetCurrentProcess().Id,
                TokenBuilder.GetToken("client", "temp", "GetSysColor"));
        }

        [Fact]
        public void TempTokenIsGivenOnceAndOnlyForItsAction()
        {
            var client = new Client();
            client.AddTempToken("GetSysColor", "temp-1");

            Assert.Equal(string.Empty, client.GetTempToken("SetSysColor"));
            Assert.Equal("temp-1", client.GetTempToken("GetSysColor"));
            // A second request for the same action gets an empty string, so the token is removed
            // when first given out.
            Assert.Equal(string.Empty, client.GetTempToken("GetSysColor"));
        }
    }
}
