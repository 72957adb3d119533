/*
 * Two-click enrollment driven by m_stanLogowania. The first valid click calls UstalKod, which
 * sends SOAP prox operation 1 and keeps the returned code in m_kod, then switches the state to
 * 1001 and locks CodeInput. The second click calls UstalProfil, which loads the profile's
 * certificates, signs m_sha2 and sends operation 3. The result becomes a new Profil that is added
 * to MainApp.Config before the page navigates to the P panel. Init runs on every navigation to the
 * page and resets everything to state 2000.
 */
using mideLio;
using mideLio.CYLETOR;
using mideLio.Languages;
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Navigation;

    public sealed partial class SigningPage : UserControl, IContent
    {
        private Tools m_certF;
        /// <summary>
        /// Only two states are tested: 2000 means no code has been fetched yet, and 1001 means
        /// m_kod is set and the next click finishes enrollment.
        /// </summary>
        private int m_stanLogowania = 2000;
        /// <summary>
        /// Holds the syserr value that UstalKod returned; the second step passes it to UstalProfil.
        /// </summary>
        private string m_kod = "";
        private string m_iv = "";
        /// <summary>
        /// Built as m_udid + " " + m_iv; it is the first argument of every prox call and the text
        /// that gets signed.
        /// </summary>
        private string m_sha2 = "";

        public SigningPage()
        {
            InitializeComponent();

            m_certF = new Tools();

        }

        /// <summary>
        /// Calling Init here means every visit restarts the flow at state 2000 with empty inputs.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            Debug.WriteLine("fragment D");

            Init();
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {

        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {

        }

        private void Init()
        {
            m_stanLogowania = 2000;

            StatusText.Visibility = Visibility.Hidden;
            CodeInput.IsEnabled = true;
            PasswordInput.IsEnabled = true;
            ConfirmPasswordInput.IsEnabled = true;
            
            CodeInput.Text = "";
            PasswordInput.Password = "";
            ConfirmPasswordInput.Password = "";

            // Substring(0, 8) needs m_udid to have at least 8 characters and not be null,
            // otherwise it throws here, before log's 16-character check ever runs.
            m_iv = MainApp.m_udid.Substring(0, 8).OdbSha();
            m_sha2 = MainApp.m_udid + " " + m_iv;
        }

        private void btn_Dalej_Click(object sender, RoutedEventArgs e)
        {
            // WczytajHasloProfilu is called before every attempt, whichever step the click
            // performs.
            Autoryzacja.WczytajHasloProfilu(MainApp.CurrentProfile);
            log();
        }

        private void log()
        {
            string error = "";
            string kod2 = "";

            // The checks run in order and the first failure wins: with a non-empty code and the
            // password "abc", only msg_podajHaslo is shown, and the confirmation match is checked
            // only once the password has at least 8 characters.
            if (MainApp.m_udid.Length < 16)
                error = Lang.msg_errDecrypt;
            else if (CodeInput.Text.Length < 1)
                error = Lang.msg_zlyIdentyfikatorUrzadzenia;
            else if (PasswordInput.Password.Length < 8)
                error = Lang.msg_podajHaslo;
            else if (PasswordInput.Password != ConfirmPasswordInput.Password)
                error = Lang.msg_zmianaHasla;
            if (error.Length > 0)
            {
                ModernDialog.ShowMessage(error, Lang.msg_err, MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                return;
            }

            LogPracy.zapiszOk("log udid=" + MainApp.m_udid + " " + m_iv + " ");

            // If UstalKod fails, the state stays at 2000, so the user can simply click again.
            if (m_stanLogowania == 2000)
            {

                try
                {
                    m_kod = UstalKod();
                }
                catch (Exception ex)
                {
                    ModernDialog.ShowMessage(Lang.msg_errDecrypt + "\n" + MainApp.WyjatekKomunikat(ex), Lang.msg_err, MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                    LogPracy.zapiszError("UstalKod " + MainApp.WyjatekKomunikat(ex));
                    return;
                }

                // Disabling CodeInput keeps the code typed in step one as the one sent in step two
                // and used in the Profil string.
                m_stanLogowania = 1001;
                StatusText.Visibility = Visibility.Visible;
                CodeInput.IsEnabled = false;
                PasswordInput.IsEnabled = true;
                ConfirmPasswordInput.IsEnabled = true;

                return;
            }

            // Because the 2000 branch returns, one click never runs both steps.
            if (m_stanLogowania == 1001)
            {
                try
                {
                    kod2 = UstalProfil(m_kod);
                }
                catch (Exception ex)
                {
                    ModernDialog.ShowMessage(Lang.msg_errDecrypt + "\n" + MainApp.WyjatekKomunikat(ex), Lang.msg_err, MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                    LogPracy.zapiszError("UstalProfil " + MainApp.WyjatekKomunikat(ex));
                    return;
                }

                // The profile string is space-joined: code text, m_iv, then kod2, which is itself
                // syserr + " " + status from UstalProfil.
                Profil p = new Profil(CodeInput.Text + " " + m_iv + " " + kod2);


                MainApp.Config.profile.Add(p);
                m_certF.cfg_zapisz();
                LogPracy.zapiszOk("prefix=" + p.Code + " id=" + p.Uid + " key=" + MainApp.m_udid + " " + m_iv);

                var bbc = new BBCodeBlock();
                try
                {
                    // A navigation failure is swallowed after the profile is already added; the
                    // state stays 1001 until Init runs again.
                    bbc.LinkNavigator.Navigate(new Uri("/Panels/P.xaml", UriKind.Relative), this, FrameTarget.TargetFrame);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns syserr from operation 1 when rc is 0. Any exception from the client is rethrown
        /// as a message-only exception, and a nonzero rc also throws.
        /// </summary>
        private string UstalKod()
        {
            int rc = 0;
            string status = "", syserr = "", ser = "";
            int iRc2 = 0;
            string postAnswer = "", responseFromServer = "", answerTail = "";
            string[] parsedString;
            int diff = 0;

            CYLETOR_PPSoapClient client = null;

            try
            {
                client = new CYLETOR_PPSoapClient(MainApp.binding, MainApp.m_adres);
                client.ClientCredentials.ClientCertificate.Certificate = MainApp.cyletorAppCert;
                // ServicePointManager settings are process-wide, so they also affect other
                // connections made afterwards; a null callback leaves default certificate
                // validation in place.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = null;

                client.prox(m_sha2, CodeInput.Text, "", 1, "", out rc, out status, out syserr, out ser);

                try
                {
                    // Operation 2 runs only without a debugger, and any failure in it is ignored.
                    // For example, responseFromServer "30 abc" yields the token "30", and
                    // ApplyTimeoutSettings(30) is called; zero, negative or non-numeric values are
                    // skipped.
                    if (!Debugger.IsAttached)
                    {
                        client.prox("CzasAplikacjiIntern", CodeInput.Text, "", 2, "", out iRc2, out postAnswer, out responseFromServer, out answerTail);
                        if (iRc2 == 0)
                        {
                            if (!string.IsNullOrEmpty(responseFromServer))
                            {
                                parsedString = responseFromServer.Split(new char[] { ' ' });
                                if (parsedString.Length > 0)
                                    if (Int32.TryParse(parsedString[0], out diff) && diff > 0)
                                        MainApp.ApplyTimeoutSettings(diff);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                // A 403 or 500 becomes msg_errConnection; any other code becomes
                // msg_noConnection^code^message, for example with 404 as the middle part.
                if (MainApp.WyjatekKod(e) == 403 || MainApp.WyjatekKod(e) == 500)
                {
                    throw new Exception(Lang.msg_errConnection);
                }
                else
                    throw new Exception(Lang.msg_noConnection + "^" + MainApp.WyjatekKod(e).ToString() + "^" + MainApp.WyjatekKomunikat(e));
            }

            // For example, rc 7 with status "S" throws "S^7.", which log shows after
            // msg_errDecrypt.
            if (rc != 0)
                throw new Exception(status + "^" + rc.ToString() + ".");

            return syserr;
        }

        private string UstalProfil(string pkod)
        {
            int rc;
            string status = "", syserr = "", fullcert = "", wynik = "", podpis = "", klucz = "";

            // The certificate list of the shared current profile is loaded from pkod with
            // zaladujListeCertow before the certificate lookup.
            MainApp.CurrentProfile.zaladujListeCertow(pkod);
            // A null result from wybierzCert means no usable certificate was found and aborts with
            // msg_brakKlucza.
            CertBankowy cert = m_certF.wybierzCert(MainApp.CurrentProfile.tListaCertow);
            if (cert == null)
                throw new Exception(Lang.msg_brakKlucza);
            podpis = m_certF.podpisz(cert, m_sha2);
            klucz = cert.sn;
            // tCertOK.czysc runs before the empty-signature check, so it is cleared even when
            // signing fails.
            MainApp.CurrentProfile.tCertOK.czysc();
            if (podpis == "")
                throw new Exception("Błąd podpisu");

            // Operation 3 receives four space-separated fields: snNoe, the signature, the password
            // hash and cert.sn.
            string dane = cert.snNoe;
            Autoryzacja.WczytajHasloProfilu(MainApp.CurrentProfile);
            // The password was already checked in log to be at least 8 characters and to match its
            // confirmation.
            string k = PasswordInput.Password.OdbSha2();
            dane = dane + " " + podpis + " " + k;
            dane = dane + " " + klucz;

            try
            {
                CYLETOR_PPSoapClient client = new CYLETOR_PPSoapClient(MainApp.binding, MainApp.m_adres);
                client.ClientCredentials.ClientCertificate.Certificate = MainApp.cyletorAppCert;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = null;

                client.prox(m_sha2, CodeInput.Text, "", 3, dane, out rc, out status, out syserr, out fullcert);
            }
            catch (Exception e)
            {
                Debug.WriteLine(MainApp.WyjatekKomunikat(e));
                if (MainApp.WyjatekKod(e) == 403 || MainApp.WyjatekKod(e) == 500)
                {
                    throw new Exception(Lang.msg_errConnection);
                }
                // Codes other than 403 and 500 rethrow the original exception with its stack trace
                // intact, and log shows it after msg_errDecrypt.
                throw;
            }

            if (rc != 0)
                throw new Exception(status + "^" + rc.ToString() + ".");

            // Here syserr comes first and status second; log appends this pair to the Profil
            // string.
            wynik = syserr + " " + status;
            return wynik;
        }
    }
}
