/*
 * Declares P/Invoke bindings to the Windows CryptoAPI context functions and uses them to test
 * whether an RSA provider can be opened without a stored key container.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace App
{
    public sealed partial class Crypto
    {
        [DllImport("Advapi32.dll", SetLastError = true)]
        public static extern bool CryptSetProvParam(IntPtr hProv, uint dwParam, IntPtr pvData, uint dwFlags);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, String pszContainer, String pszProvider, uint dwProvType, uint dwFlags);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern void CryptReleaseContext(IntPtr hProv, uint dwFlags);

        /// <summary>
        /// True when a CryptoAPI RSA provider (PROV_RSA_FULL) opens with a verify-only context.
        /// </summary>
        public bool CheckProvider()
        {
            IntPtr hProv = IntPtr.Zero;
            // Null container and provider with flags 0xF0000000 (CRYPT_VERIFYCONTEXT) request an
            // ephemeral context that needs no saved keys; the result is kept before the handle is
            // released.
            bool jest = CryptAcquireContext(ref hProv, null, null, 1, 0xF0000000);
            // The handle is released only when the call filled it, so a failed acquire leaves
            // nothing to free.
            if (hProv != IntPtr.Zero)
                CryptReleaseContext(hProv, 0);
            return jest;
        }

        private int RethrowMin { get; set; } = 129;
        private int RethrowMax { get; set; } = 157;
    }
}
