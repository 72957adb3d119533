/*
 * Code-behind for a WPF ModernUI page that creates a new profile in two rounds with the same SOAP
 * service. The first click of the Next button validates the code and password fields and calls the
 * service with operation 10 to get a certificate list. The second click picks a certificate from
 * that list and signs the device:session identifier with it. It then sends the certificate value,
 * the signature and a SHA-512 password hash with operation 11. The service's answer names the new
 * profile, which is saved to the config before the page navigates to Logowanie.xaml.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using mideLio.Languages;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using App;



namespace mideLio.Pages
{
    public partial class NowyProfil : UserControl, IContent
    {
        Tools tools;
        /// <summary>
        /// Current round: 1 before the first service call succeeds, 2 afterwards; naStart resets it
        /// to 1.
        /// </summary>
        int etap = 1;
        /// <summary>
        /// Holds the string returned by paruj_1, which is handed to paruj_2 in round 2.
        /// </summary>
        string certId = "";
        string uidTmp = "";
        /// <summary>
        /// Set in naStart as m_udid + ":" + uidTmp; it is sent as the first argument of both calls
        /// and is also the text that gets signed.
        /// </summary>
        string udiduid = "";

        public NowyProfil()
        {
            this.InitializeComponent();
            tools = new Tools();
        }

        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            Console.WriteLine("refresh nowego profilu");
            // Every visit to the page starts over at round 1 with empty fields and a new uidTmp.
            naStart();
        }
        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }
        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        void naStart()
        {
            etap = 1;
            tbEtap2.Visibility = Visibility.Collapsed;
            tbKod.IsEnabled = true;
            tbP1.IsEnabled = true;
            tbP2.IsEnabled = true;

            tbKod.Text = "";
            tbP1.Password = "";
            tbP2.Password = "";
            // The first 13 characters of a GUID string are 8 hex digits, a dash and 4 hex digits,
            // for example "3f2a9c1e-7b4d".
            uidTmp = Guid.NewGuid().ToString().Substring(0, 13).Trim();
            udiduid = MainApp.m_udid+":"+uidTmp;
        }

        void btn_Dalej_Click(object sender, RoutedEventArgs e)
        {
            // The current profile is cleared before each round, so no certificate state from an
            // earlier attempt carries over.
            MainApp.CurrentProfile.Clear();
            paruj();
        }

        void paruj()
        {
            string blad_tresc = "";
            // These checks run in both rounds; the fields are disabled in round 2, so their values
            // stay as they were accepted in round 1.
            if (MainApp.m_udid.Length < 10) blad_tresc = Lang.msg_zlyIdentyfikatorUrzadzenia;                
            else if (tbKod.Text.Length < 5) blad_tresc = Lang.msg_zlyKod;
            else if (tbP1.Password.Length < 4) blad_tresc = Lang.msg_noPassword;
            else if (tbP1.Password != tbP2.Password) blad_tresc = Lang.msg_zlyPass;

            if (blad_tresc.Length > 0)
            {
                ModernDialog.ShowMessage(blad_tresc, Lang.msg_err, MessageBoxButton.OK);
                return;
            }

            LogPracy.zapiszOk("zakładanie profilu: >" + uidTmp + "<");

            if (etap == 1) {
                try
                {
                    certId = paruj_1();
                }
                catch (Exception exc)
                {
                    ModernDialog.ShowMessage(Lang.msg_operacjaNieudana + ":\n" + exc.Message, Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("p1 " + exc.Message);
                    return;
                }

                // On success the inputs are locked so round 2 uses the same code, password and
                // identifier as round 1.
                etap = 2; 
                tbEtap2.Visibility = Visibility.Visible;
                tbKod.IsEnabled = false;
                tbP1.IsEnabled = false;
                tbP2.IsEnabled = false;
                return;
            }
 
            string nazwa = "";

            if (etap == 2)
            {
                try
                {
                    nazwa = paruj_2(certId);
                }
                catch (Exception exc)
                {
                    ModernDialog.ShowMessage(Lang.msg_operacjaNieudana + ":\n" + exc.Message, Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("p2 " + exc.Message);
                    return;
                }

                // The stored profile string is code:uidTmp:name, and the name itself holds a
                // colon, so it has four colon-separated parts.
                Profil p = new Profil(tbKod.Text + ":" + uidTmp + ":" + nazwa);
                MainApp.Config.profile.Add(p);
                tools.cfg_zapisz();
                LogPracy.zapiszOk("profil " + p.Name + " " + p.Description + " dodany");

                // A new BBCodeBlock is created only to use its LinkNavigator; any navigation
                // exception is ignored, and by then the profile is already saved.
                FirstFloor.ModernUI.Windows.Controls.BBCodeBlock bBCodeBlock = new FirstFloor.ModernUI.Windows.Controls.BBCodeBlock();
                try
                {
                    bBCodeBlock.LinkNavigator.Navigate(new Uri("/Pages/Logowanie.xaml", UriKind.Relative), this);
                }
                catch (Exception) { }

            }

        }

        string paruj_1()
        {
            // The out parameters overwrite these starting values whenever prox returns.
            int znak = -11;
            string czyOK = "";
            string opis = "";
            string payload = "";
            string lista = "";

            CYLETOR.CYLETOR_PPSoapClient prosClnt;
            try
            {
                prosClnt = new CYLETOR.CYLETOR_PPSoapClient(MainApp.binding, MainApp.m_adres);
                prosClnt.ClientCredentials.ClientCertificate.Certificate = MainApp.cyletorAppCert;


                // ServicePointManager settings apply to the whole process, so TLS 1.2 and this
                // validation callback also govern every later connection the app makes.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                            delegate (Object obj, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
                            {
                                // The server certificate is accepted only when there are no SSL
                                // policy errors at all.
                                return errors == System.Net.Security.SslPolicyErrors.None;
                            };

                prosClnt.prox(udiduid, tbKod.Text, "", 10, "", out znak, out czyOK, out opis, out payload);
            }
            catch (Exception exc)
            {
                // These two HResult values produce the "try again" message; any other failure adds
                // its HResult and message to the text.
                if (exc.HResult == -2146233087 || exc.HResult == -2146233083)  // błędy połączenia - timeout
                    throw new InvalidOperationException(Lang.msg_noConnectionTryAgain);
                else
                    throw new InvalidOperationException(Lang.msg_noConnection + " (" + exc.HResult + ") " + exc.Message);
            }

            // The service signals success with 1; any other value turns its status text and code
            // into the error shown to the user.
            if (znak != 1)
            {
                throw new InvalidOperationException(czyOK + " (" + znak + ")");
            }
            lista = opis;
            return lista;
        }

        string paruj_2(string lista)
        {
            int znak;
            string czyOK ="" ;
            string opis = "";
            string payload = "";
            string odp = "";
            string podpis_cyfrowy = "";

            // The list from round 1 is loaded into the current profile so that tools.wybierzCert
            // can choose from it.
            MainApp.CurrentProfile.zaladujListeCertow(lista);
            CertBankowy c = tools.wybierzCert(MainApp.CurrentProfile.tListaCertow);
            if (c == null) throw new InvalidOperationException(Lang.msg_noCert);

            podpis_cyfrowy = tools.podpisz(c, udiduid);
            // The selected certificate state is emptied as soon as the signature exists, before
            // the empty-signature check.
            MainApp.CurrentProfile.tCertOK.czysc();
            
            if (podpis_cyfrowy == "") throw new InvalidOperationException("brak podpisu cyfrowego");

            payload = c.snNoe;

            MainApp.CurrentProfile.Clear();

            System.Security.Cryptography.SHA512 algorithm = System.Security.Cryptography.SHA512.Create();
            // SHA-512 gives 64 bytes, which Base64 turns into an 88-character string ending in
            // "==", so no plain password reaches the payload.
            byte[] hashvalue = algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(tbP1.Password));
            string password = Convert.ToBase64String(hashvalue);
            // The payload format is snNoe:signature:passwordHash.
            payload = payload + ":" + podpis_cyfrowy + ":" + password;

            CYLETOR.CYLETOR_PPSoapClient prosClnt;
            try
            {
                prosClnt = new CYLETOR.CYLETOR_PPSoapClient(MainApp.binding,MainApp.m_adres);
                prosClnt.ClientCredentials.ClientCertificate.Certificate = MainApp.cyletorAppCert;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                            delegate (Object obj, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
                            {
                                return errors == System.Net.Security.SslPolicyErrors.None;
                            };


                // Operation 11 uses the same identifier and code as operation 10 in round 1.
                prosClnt.prox(udiduid, tbKod.Text, "", 11, payload, out znak, out czyOK, out opis, out odp);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);

                if (exc.HResult == -2146233087 || exc.HResult ==  -2146233083)  // błędy połączenia - timeout
                    throw new InvalidOperationException(Lang.msg_noConnectionTryAgain);
                else
                    throw exc;
            }

            if (znak != 1)
            {
                throw new InvalidOperationException(czyOK + " (" + znak + ")");
            }
            // The returned name is opis:czyOK, and it becomes the last part of the Profil string
            // built in paruj.
            czyOK = opis + ":" + czyOK;
            return czyOK;
        }
    }
}
