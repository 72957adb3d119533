/*
 * Helpers for the banking client: picking an operator certificate from the current user's store,
 * signing text with its private key, RSA decryption, dropping the PIN held by the key's provider,
 * chain validation, saving and loading the XML config, deleting a profile, and small string
 * utilities. Certificate choice and signing share MainApp.CurrentProfile.tCertOK as a cache.
 * wybierzCert returns it directly when it holds a certificate. The public podpisz fills it after a
 * successful signature and clears it after a failure, so a working certificate is reused and a
 * failing one forces a new choice.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Xml.Serialization;
using FirstFloor.ModernUI.Windows.Controls;
using App;

namespace mideLio
{
    public class Tools
    {
        /// <summary>
        /// CryptoAPI imports used only by ClearPINCache to reach the key container behind an
        /// RSACryptoServiceProvider.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        public static extern bool CryptSetProvParam(IntPtr hProv, UInt32 dwParam, IntPtr pvData, UInt32 dwFlags);

        [DllImport("advapi32.dll", SetLastError=true, CharSet=CharSet.Auto)]
        public static extern bool CryptAcquireContext(
          ref IntPtr hProv,
          string pszContainer,
          string pszProvider,
          uint dwProvType,
          uint dwFlags);

        [DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern void CryptReleaseContext(
          IntPtr hProv,
          uint dwFlags);


        /// <summary>
        /// Returns the cached certificate when there is one. Otherwise it shows a chooser limited
        /// to certificates whose serial numbers appear in listaCrt, or all of the user's
        /// certificates when the list is empty. The result is a new CertBankowy holding the chosen
        /// certificate plus sn, snNoe and czyObcy from the matching list entry. Returns null when
        /// nothing is installed, the user cancels, the choice matches no entry, a czyObcy
        /// certificate fails validation, or an exception occurs inside the selection.
        /// </summary>
        public CertBankowy wybierzCert(List<CertBankowy> listaCrt)
        {
            MainApp.ResetIdleTimer();
            CertBankowy cert = null;
            
            // The cached certificate is returned without checking its expiry or revocation again;
            // those checks run only on a fresh choice.
            if (MainApp.CurrentProfile.tCertOK.cert != null)
            {
                cert = MainApp.CurrentProfile.tCertOK;
            }
            else
            {
                cert = new CertBankowy();

                try
                {
                    X509Certificate2Collection fcollection;
                    X509Certificate2Collection collectionToDisplay = new X509Certificate2Collection();
                    X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                    store.Open(OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection scollection = store.Certificates;

                    if (listaCrt.Count() == 0)
                        collectionToDisplay = scollection;
                    else
                    {
                        //ograniczamy listę wybieranych do tej którą znam
                        foreach (CertBankowy cb in listaCrt)
                        {
                            try
                            {
                                // With validOnly false, expired or untrusted certificates stay in
                                // the list. List entries whose serial is not found are skipped
                                // silently, and a Find exception is logged for that entry without
                                // stopping the loop.
                                fcollection = scollection.Find(X509FindType.FindBySerialNumber, cb.sn, false);

                                if (fcollection.Count >0)
                                    collectionToDisplay.Add(fcollection[0]);
                            }
                            catch (Exception rex)
                            {
                                LogPracy.zapiszError("błąd przypisania certyfikatu " + cb.sn + ", " + rex.Message);
                            }
                        }
                    }

                    if (collectionToDisplay.Count < 1)
                    {
                        ModernDialog.ShowMessage("Żaden certyfikat operatora nie jest zainstalowany na tym komputerze.", "OK", MessageBoxButton.OK);
                        return null;
                    }

                    // SingleSelection yields one certificate on OK and an empty collection on
                    // cancel; the empty case returns null below.
                    X509Certificate2Collection collection = X509Certificate2UI.SelectFromCollection(collectionToDisplay, "Wybór certyfikatu", "Wybierz certyfikat dostarczony przez bank.", X509SelectionFlag.SingleSelection);

                    if (collection.Count == 1)
                    {
                        cert.cert = collection[0];

                        // The store reports serial numbers as hexadecimal strings, so this first
                        // match works for list entries that keep sn in the same form.
                        CertBankowy cb1 = listaCrt.FirstOrDefault(p => p.sn == collection[0].SerialNumber);

                        if (cb1 != null)
                        {
                            cert.sn = cb1.sn;
                            cert.snNoe = cb1.snNoe;
                            cert.czyObcy = cb1.czyObcy;
                        }
                        else
                        {
                            //może zamienimy szesnastka na dziesietne?
                            string snInt="";
                            try
                            {
                                // Second attempt for entries kept in decimal: hex "1A" becomes
                                // "26". Values too large for Int64, or non-hex text, throw and are
                                // ignored, leaving snInt empty.
                                snInt = Convert.ToInt64(collection[0].GetSerialNumberString(),16).ToString();
                            }
                            catch
                            {
                            }

                            cb1 = listaCrt.FirstOrDefault(p => p.sn == snInt);

                            if (cb1 != null)
                            {
                                cert.sn = cb1.sn;
                                cert.snNoe = cb1.snNoe;
                                cert.czyObcy = cb1.czyObcy;
                            }
                            else
                            {
                                LogPracy.zapiszError("wybrany certyfikat " + collection[0].SerialNumber + ", " + collection[0].Subject + " nie jest przypisany do operatora");
                                return null;
                            }
                        }


                        //sprawdźmy termin ważności certa
                        int ileDni = (cert.cert.NotAfter - DateTime.Today).Days;
                        if (ileDni < 30)
                            ModernDialog.ShowMessage("Uwaga!. Wybrany certyfikat wygasa w ciągu " + ileDni.ToString() + " dni.", "OK", MessageBoxButton.OK);

                        // Only entries flagged czyObcy get chain and revocation validation. Other
                        // certificates are accepted once they are mapped to a list entry.
                        if (cert.czyObcy)
                        {
                            if (!sprCertyfikat(cert.cert))
                            {
                                ModernDialog.ShowMessage("Wybrany certyfikat jest niepoprawny lub odwołany.", "OK", MessageBoxButton.OK);
                                return null;
                            }
                        }
                    }
                    else
                        return null;

                    
                    store.Close();

                }
                catch (Exception ex)
                {
                    ModernDialog.ShowMessage("Błąd wyboru certyfikatu:\r\n" + ex.Message, Languages.Lang.msg_err, MessageBoxButton.OK);
                    return null;
                }

                if (cert.cert == null)
                    cert = null;

                MainApp.ResetIdleTimer();
            }

            return cert;

        }

        /// <summary>
        /// Signs with the certificate in cb and updates the profile cache. A result longer than one
        /// character counts as success and copies cb into tCertOK. Anything else, including a
        /// missing cert, clears the cache, so the next wybierzCert shows the chooser again.
        /// </summary>
        public string podpisz(CertBankowy cb, string doPodpisu)
        {
            string sp = "";
            if (cb.cert != null)
                sp = podpisz(cb.cert, doPodpisu);

            if (sp.Length > 1)
                MainApp.CurrentProfile.tCertOK.kopiujZ(cb);
            else
                MainApp.CurrentProfile.tCertOK.czysc();

            return sp;
        }

        /// <summary>
        /// Produces a base64 PKCS#1 v1.5 RSA signature over the SHA-1 hash of doPodpisu, after
        /// removing all spaces and encoding with Encoding.Default. A verifier must apply the same
        /// space removal and encoding. Any failure, including a key that cannot be cast, shows a
        /// message and returns an empty string.
        /// </summary>
        private string podpisz(X509Certificate2 cert, string doPodpisu)
        {
            string e = "";
            MainApp.ResetIdleTimer();
            try
            {
                RSACryptoServiceProvider RSACsp = null;

                RSACsp = (RSACryptoServiceProvider)cert.PrivateKey;

                if (RSACsp == null)
                {
                    ModernDialog.ShowMessage("Wybrany certyfikat nie posiada klucza prywatnego.", Languages.Lang.msg_err, MessageBoxButton.OK);
                    return "";
                }

                // Runs before each key use. Its boolean result is ignored, so a failure here does
                // not stop the signature.
                Tools.ClearPINCache(RSACsp);

                SHA1Managed sh = new SHA1Managed();

                byte[] doPodpisu1 = Encoding.Default.GetBytes(doPodpisu.Replace(" ",""));
                byte[] doPodpisu2 = sh.ComputeHash(doPodpisu1);

                byte[] szyfr = RSACsp.SignHash(doPodpisu2, CryptoConfig.MapNameToOID("SHA1"));

                e = Convert.ToBase64String(szyfr);

            }
            catch (Exception ex)
            {
                e = "";
                Console.WriteLine(ex.Message);
                ModernDialog.ShowMessage(ex.Message + "\r\nProszę upewnić się że wybrano odpowiedni certyfikat,\r\noraz że karta kryptograficzna jest w czytniku.", Languages.Lang.msg_err, MessageBoxButton.OK);
            }
            MainApp.ResetIdleTimer();

            return e;

        }

        /// <summary>
        /// Reverses a base64 RSA encryption made with PKCS#1 v1.5 padding (false selects it over
        /// OAEP) and decodes the bytes with Encoding.Default. On any failure it logs the error,
        /// clears the cached certificate in the profile and returns an empty string.
        /// </summary>
        private string odszyfruj(X509Certificate2 cert, string doOdszyfrowania)
        {
            string e = "";

            try
            {
                RSACryptoServiceProvider RSACsp = null;

                RSACsp = (RSACryptoServiceProvider)cert.PrivateKey;

                if (RSACsp == null)
                {
                    ModernDialog.ShowMessage("Wybrany certyfikat nie posiada klucza prywatnego.", Languages.Lang.msg_err, MessageBoxButton.OK);
                    MainApp.CurrentProfile.tCertOK.cert = null;
                    return "";
                }

                Tools.ClearPINCache(RSACsp);

                byte[] doOdszyfrowania1 = Convert.FromBase64String(doOdszyfrowania);
                byte[] szyfr = RSACsp.Decrypt(doOdszyfrowania1, false);
                e = Encoding.Default.GetString(szyfr);

            }
            catch (Exception ex)
            {
                e = "";
                LogPracy.zapiszError("błąd odszyfrowania kodu: " + ex.Message);
                MainApp.CurrentProfile.tCertOK.cert = null;
                Console.WriteLine(ex.Message);
            }

            return e;

        }

        /// <summary>
        /// Opens a second CryptoAPI context on the same key container and provider as key, then
        /// sets both PIN parameters to a null value for that container. Returns true only when the
        /// context opens and both settings succeed. The context is released whenever it was opened.
        /// </summary>
        public static bool ClearPINCache(RSACryptoServiceProvider key)
        {
            bool operationStatus = false;
            IntPtr hProv = IntPtr.Zero;

            if (Tools.CryptAcquireContext(ref hProv, key.CspKeyContainerInfo.KeyContainerName, key.CspKeyContainerInfo.ProviderName, (uint)key.CspKeyContainerInfo.ProviderType, 0x00000000))
            {
                if (Tools.CryptSetProvParam(hProv, 32, IntPtr.Zero, 0)) // PP_SIGNATURE_PIN
                {
                    if (Tools.CryptSetProvParam(hProv, 33, IntPtr.Zero, 0)) // PP_KEYEXCHANGE_PIN
                    {
                        operationStatus = true;
                    }
                }                   
            }

            // hProv stays zero when CryptAcquireContext fails, so release is attempted only for a
            // handle that was actually obtained.
            if (hProv != IntPtr.Zero)
            {
                Tools.CryptReleaseContext(hProv, 0x00000000);
                hProv = IntPtr.Zero;
            }

            return operationStatus;
        }

        /// <summary>
        /// Builds the certificate chain, checking revocation online for the end certificate only;
        /// issuers whose name contains the marker below are not checked for revocation. Returns
        /// false on any chain error or exception and logs both cases.
        /// </summary>
        private static bool sprCertyfikat(X509Certificate2 cert)
        {
            bool czy = false;
            X509Chain chain = new X509Chain();
            
            if (cert.Issuer.Contains("PWPW"))
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            else
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EndCertificateOnly;
            // new TimeSpan(1000) is 1000 ticks of 100 ns, which is 0.1 ms for fetching revocation
            // data.
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1000);
            // NoFlag tolerates no chain error, so an untrusted root or an expired certificate also
            // makes Build return false.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            chain.ChainPolicy.VerificationTime = System.DateTime.Now;
            
            try
            {
                czy = chain.Build(cert);
                if (!czy)
                    LogPracy.zapiszError("wybrany certyfikat " + cert.SerialNumber + ", " + cert.Subject + " nie jest poprawny");
            }
            catch (Exception ex)
            {
                LogPracy.zapiszError("błąd certyfikatu: " + ex.Message);
            }

            return czy;
        }


        /// <summary>
        /// Writes MainApp.Config to %LOCALAPPDATA%\mideLio\cfg.xml, overwriting any existing file.
        /// Returns false on any error, without saying which.
        /// </summary>
        public bool cfg_zapisz()
        {
            bool czyOk = false;

            try
            {
                string appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mideLio");
                string plik = Path.Combine(appDir, "cfg.xml");

                if (!Directory.Exists(appDir))
                    Directory.CreateDirectory(appDir);

                // FileMode.Create truncates an existing cfg.xml before writing.
                using (var writer = new FileStream(plik, FileMode.Create))
                {
                    var ser = new XmlSerializer(typeof(mideLioCfg));
                    ser.Serialize(writer, MainApp.Config);
                }

                czyOk = true;

            }
            catch
            { 
            }

            return czyOk;
        }

        /// <summary>
        /// A missing file returns false and leaves MainApp.Config untouched. A corrupt file also returns
        /// false.
        /// </summary>
        public bool cfg_wczytaj()
        {
            bool czyOk = false;

            try
            {
                string appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mideLio");
                string plik = Path.Combine(appDir, "cfg.xml");

                if (!File.Exists(plik))
                    return false;

                using (var reader = new StreamReader(plik))
                {
                    var ser = new XmlSerializer(typeof(mideLioCfg));
                    // Config is replaced only after Deserialize returns, so a corrupt file leaves
                    // the previous configuration in place.
                    MainApp.Config = (mideLioCfg)ser.Deserialize(reader);
                }

                czyOk = true;

            }
            catch
            { 
            }

            return czyOk;
        }

        /// <summary>
        /// Removes the profile with the given Uid and saves the configuration, even when no profile
        /// matched. An empty uid returns without saving. Two profiles with the same Uid make
        /// SingleOrDefault throw, and that exception is not caught here.
        /// </summary>
        public void prof_usun(string uid)
        {
            if (uid.Length < 1)
                return;

            Profil p1 = MainApp.Config.profile.SingleOrDefault(pr => pr.Uid == uid);

            if (p1 != null)
                MainApp.Config.profile.Remove(p1);

            cfg_zapisz();
        }

        /// <summary>
        /// Splits a 26-character account number into one 2-character group and six 4-character
        /// groups. For example, "12345678901234567890123456" becomes "12 3456 7890 1234 5678 9012
        /// 3456". Any other length is returned unchanged.
        /// </summary>
        public static string dodajSpacje(string wej)
        {
            string wyj = "";

            if (wej.Length == 26)
            {
                wyj = wej.Substring(0, 2) + " "
                    + wej.Substring(2, 4) + " "
                    + wej.Substring(6, 4) + " "
                    + wej.Substring(10, 4) + " "
                    + wej.Substring(14, 4) + " "
                    + wej.Substring(18, 4) + " "
                    + wej.Substring(22, 4);
            }
            else
                wyj = wej;

            return wyj;
        }


        /// <summary>
        /// Returns field number ktory of co split on separator, counting from 1: entry(2, "a#b#c",
        /// '#') gives "b". An index of 0, an index past the end, or a null co yields an empty
        /// string.
        /// </summary>
        public static string entry(int ktory, string co, char separator)
        {
            string rev = "";

            try
            {
                string[] parts = co.Split(separator);
                rev = parts[ktory - 1];
            }
            catch
            {
            }

            return rev;
        }


        /// <summary>
        /// Returns the text between the first &lt;co&gt; and the first &lt;/co&gt; in wej; for
        /// example, dajNoda("&lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;", "b") gives "x". Tags with
        /// attributes are not found, and a missing closing tag, or one placed before the opening
        /// tag, yields an empty string.
        /// </summary>
        private string dajNoda(string wej, string co)
        {
            string e = "";

            int poz1 = 0;
            int poz2 = 0;

            try
            {
                poz1 = wej.IndexOf("<" + co + ">");

                if (poz1 >= 0)
                {
                    // Moves past the opening tag: the length of co plus the two characters "<" and
                    // ">".
                    poz1 += co.Length + 2;
                    poz2 = wej.IndexOf("</" + co + ">");
                    if (poz2 > 0 && poz2 >= poz1)
                        e = wej.Substring(poz1, poz2 - poz1);
                }
            }
            catch
            {
            }

            return e;


        }
    }
}
