using System;
using System.Security.Cryptography;
using System.Text;

namespace App
{
    /// <summary>
    /// Hashes used by the enrolment page; this version keeps no profile password on the device.
    /// </summary>
    internal static class Autoryzacja
    {
        /// <summary>
        /// The profile's password is never stored locally, so there is nothing to load.
        /// </summary>
        internal static void WczytajHasloProfilu(mideLio.Profil profil)
        {
        }

        /// <summary>
        /// Base64 of the SHA-1 digest of the UTF-8 text.
        /// </summary>
        internal static string OdbSha(this string tekst)
        {
            return Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(tekst)));
        }

        /// <summary>
        /// Base64 of the SHA-512 digest of the UTF-8 text: the password hash that Logowanie and
        /// NowyProfil send.
        /// </summary>
        internal static string OdbSha2(this string tekst)
        {
            return Convert.ToBase64String(SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(tekst)));
        }
    }
}
