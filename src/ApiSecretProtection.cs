using System;
using System.Security.Cryptography;
using System.Text;

namespace SimpleRegister
{
    /// <summary>
    /// Protects text for this user on this machine (DPAPI, current-user scope), carried as Base64.
    /// Unprotect throws for text that Protect did not make here.
    /// </summary>
    internal static class ApiSecretProtection
    {
        public static string Protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        public static string Unprotect(string text)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }
    }
}
