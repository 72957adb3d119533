/*
 * Runs the signed-in session against the CYLETOR SOAP service over TLS 1.2 with the client
 * certificate, either asynchronously with a completion handler or synchronously, where each
 * successful reply supplies the next session token. Both request paths restart the idle countdown
 * and identify the caller by the device id joined to a profile uid, plus the profile code and the
 * token m_sesja. Logout closes open transfer and code windows, sends a logout notice, then clears
 * login flags, selection, token and profile, and reopens the first window unless told not to.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using App;
using mideLio;
using System.Windows.Threading;
using mideLio.CYLETOR;
using System.Net;
using System.Net.Security;
using System.Linq;
using System.Net.NetworkInformation;
using System.Management;
using FirstFloor.ModernUI.Windows;
using System.Security.Cryptography;

namespace App
{
    public partial class MainApp : Application
    {
        /// <summary>
        /// The signature matches EventHandler&lt;proxCompletedEventArgs&gt;, which lets
        /// SendSignedRequest subscribe it through Invoke.
        /// </summary>
        public delegate void ProfileCompletedHandler(object sender, proxCompletedEventArgs completeEvent);

        static private void SendLogoutNotice()
        {
            try
            {
                // Operation 4 with empty data; exceptions are swallowed so logout carries on when
                // the service cannot be reached, and the reply only writes a log line.
                SendProfileRequest(4, "", new ProfileCompletedHandler(pusta_Odp));
            }
            catch
            {
            }
        }
        static private void pusta_Odp(object sender, proxCompletedEventArgs completeEvent)
        {
            // Runs when the asynchronous reply arrives, which can be after Logout has already
            // cleared CurrentProfile, so Name may be empty by then.
            LogPracy.zapiszOk(CurrentProfile.Name + StringConstants.Get(178));
        }
        static public void Logout(bool poLogowaniu)
        {
            ResetIdleTimer();
            Current.MainWindow.Hide();

            try
            {
                // SingleOrDefault throws when more than one window of that type is open; the catch
                // then skips the remaining closes.
                Window d = Current.Windows.OfType<OknoPrzelewu>().SingleOrDefault();
                if (d != null)
                {
                    d.Close();
                }
                d = Current.Windows.OfType<OknoKodu>().SingleOrDefault();
                if (d != null)
                {
                    d.Close();
                }
            }
            catch
            {
            }

            // Sent before m_sesja and CurrentProfile are cleared, because the request reads the
            // token, uid and code from them when the call starts.
            SendLogoutNotice();

            CurrentAction = "";
            czyZalogowany = false;
            m_zaznaczonaGrupa.czysc();
            m_sesja = "";

            CurrentProfile.Clear();

            // MainWindow.OnClosing passes true, so no new first window is created while the app
            // closes; false replaces the main window with a fresh OknoPierwsze.
            if (!poLogowaniu)
            {
                OknoPierwsze okno = new OknoPierwsze();
                // The new window exists before the old main window closes, and MainWindow is
                // reassigned to it only after it is shown.
                Current.MainWindow.Close();
                okno.Title = StringConstants.Get(135);
                okno.Show();
                Current.MainWindow = okno;
            }
        }

        /// <summary>
        /// The text to show for a failed call.
        /// </summary>
        static public string WyjatekKomunikat(Exception ex)
        {
            return ex.Message;
        }

        /// <summary>
        /// The HTTP status code of a failed call (e.g. 403 or 500), read from the WebException
        /// inside it; 0 when there is none.
        /// </summary>
        static public int WyjatekKod(Exception ex)
        {
            // Walks the InnerException chain, so a WebException wrapped inside another exception
            // is still found; the first one carrying an HttpWebResponse gives the code.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                HttpWebResponse odp = (e as WebException)?.Response as HttpWebResponse;
                if (odp != null)
                    return (int)odp.StatusCode;
            }
            return 0;
        }

        static public void ResetIdleTimer()
        {
            // Refills the countdown with a configured number of seconds; MainWindow's timer
            // subtracts from idleTime on each tick.
            idleTime = System.TimeSpan.FromSeconds(IntConstants.GetDouble(24));
        }

        static public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when the platform reported no chain, name or
            // availability errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        static public bool SendProfileRequest(int op, string data, MainApp.ProfileCompletedHandler handler)
        {
            return SendSignedRequest(CurrentProfile, op, data, handler);
        }
        /// <summary>
        /// Returns true once the asynchronous call has started, not when it succeeds; the outcome
        /// arrives only through handler.
        /// </summary>
        static public bool SendSignedRequest(mideLio.Profil pr, int op, string data, MainApp.ProfileCompletedHandler handler)
        {
            bool wynik = false;

            ResetIdleTimer();

            try
            {
                // A new client is built for each call from the static binding, endpoint and
                // certificate set in the MainApp constructor.
                CYLETOR_PPSoapClient Client = new CYLETOR_PPSoapClient(binding, m_adres);

                Client.ClientCredentials.ClientCertificate.Certificate = cyletorAppCert;
                // Both ServicePointManager settings are process-wide, so they also apply to any
                // other HTTP traffic in this process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                // handler.Invoke adapts the custom delegate to the event's EventHandler type.
                Client.proxCompleted += new System.EventHandler<proxCompletedEventArgs>(handler.Invoke);
                Client.proxAsync(m_udid + StringConstants.Get(201) + pr.Uid, pr.Code,
                    m_sesja, op, data);

                LogPracy.zapiszDebug(StringConstants.Get(204));
                wynik = true;
            }
            catch (Exception ex)
            {
                // On any setup failure the error is logged, false is returned and the handler is
                // never called.
                LogPracy.zapiszError(StringConstants.Get(221) + ex.Message);
            }

            return wynik;
        }

        /// <summary>
        /// Synchronous counterpart that throws on every failure instead of returning false; a zero
        /// result replaces the session token with the returned one, so each call depends on the
        /// token from the previous reply.
        /// </summary>
        static public bool SubmitSignature(int op, string data, out string opis, out string odp)
        {
            bool wynik = false;
            int result = 0;
            string zwrot = "";
            opis = "";
            odp = "";

            ResetIdleTimer();

            // Checked before any network work; Logout clears this flag.
            if (!czyZalogowany)
            {
                throw new Exception(mideLio.Properties.Resources.NotLoggedIn);
            }

            try
            {
                CYLETOR_PPSoapClient Client = new CYLETOR_PPSoapClient(binding, m_adres);

                Client.ClientCredentials.ClientCertificate.Certificate = cyletorAppCert;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                Client.prox(m_udid + StringConstants.Get(201) + CurrentProfile.Uid, CurrentProfile.Code,
                    m_sesja, op, data, out result, out opis, out odp, out zwrot);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Result 7 gets the signature-rejected text; any other nonzero result is reported by
            // its number, so result 3 gives a message starting with "3" followed by the separator
            // and opis.
            if (result == 7)
            {
                throw new Exception(mideLio.Properties.Resources.SignatureRejected + StringConstants.Get(260) + opis);
            }

            if (result != 0)
            {
                throw new Exception(result.ToString() + StringConstants.Get(260) + opis);
            }

            // The token changes only after a zero result; on any error the previous token stays.
            m_sesja = zwrot;
            wynik = true;

            return wynik;
        }
    }

}
