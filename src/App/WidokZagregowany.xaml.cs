/*
 * A WPF page that asks the server about the logged-in profile's pending order and shows what comes
 * back: a grid of transfer groups, an authorization code with sign, confirm and cancel actions,
 * and an error text. OnNavigatedTo and the refresh button both call
 * AktualizacjaInformacjiOZleceniu, which switches to the loading view and sends a profile request.
 * The reply arrives in czyJestZlecenieAS_Odp, which resets and refills the shared fields code,
 * m_showMySubject, error, m_CzyKodNaKarteSMS and m_listaGrup, then calls CzyscOgoleAS to choose
 * which panels are visible. The code buttons sign m_showMySubject through WyslijDoPodpisania and
 * then query the server again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using mideLio;

namespace App
{
    public sealed partial class WidokZagregowany : System.Windows.Controls.UserControl, FirstFloor.ModernUI.Windows.IContent
    {
        /// <summary>
        /// The grid is bound to this one collection in the constructor, and later refreshes change
        /// its contents rather than replace it, so the binding stays valid. It is cleared both when
        /// a query starts and when a reply arrives, and is then refilled only from the infStatus
        /// entries that parse.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GrupaPrzelewow> m_listaGrup = new System.Collections.ObjectModel.ObservableCollection<GrupaPrzelewow>();
        public string code = "";
        private System.Collections.Generic.Dictionary<string, string> m_tablicaOpisowInformacji =
new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Text of the reply's Error element. CzyscOgoleAS shows it in contractorPanel only when it
        /// is non-empty and the profile has pokKontrah set.
        /// </summary>
        private string error = "";
        /// <summary>
        /// Second part of the Msg element. It is the data that WyslijDoPodpisania signs and
        /// that OknoKodu is opened with.
        /// </summary>
        private string m_showMySubject = "";
        /// <summary>
        /// Chooses between the SMS flow and the code-window flow. It is set from the CzyKarta
        /// element and again after each accepted signature. Boolean.TryParse writes false when the
        /// text does not parse. A reply without CzyKarta leaves the earlier value in place.
        /// </summary>
        private bool m_CzyKodNaKarteSMS;

        public WidokZagregowany()
        {
            System.Diagnostics.Trace.WriteLine("Entering fcn");
            InitializeComponent();

            userInfoText.Text = MainApp.CurrentProfile.tKlient + StringConstants.Get(18850) + MainApp.CurrentProfile.Unit;

            // Empties the shared selection, so it holds nothing until a row's details button
            // copies a group into it.
            MainApp.m_zaznaczonaGrupa.czysc();
            entriesGrid.ItemsSource = m_listaGrup;
        }

        /// <summary>
        /// Runs on every arrival at the page. It rebuilds the header from the current profile and
        /// starts a new server query, so the panels show the loading state until the reply is
        /// handled.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Entering fcn");

            userInfoText.Text = MainApp.CurrentProfile.tKlient + StringConstants.Get(18850) + MainApp.CurrentProfile.Unit;

            this.AktualizacjaInformacjiOZleceniu();
        }

        /// <summary>
        /// This and the two callbacks below only write a trace line. OnNavigatingFrom leaves
        /// e.Cancel untouched, so leaving the page is not blocked here.
        /// </summary>
        public void OnFragmentNavigation(FirstFloor.ModernUI.Windows.Navigation.FragmentNavigationEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Entering fcn");
        }

        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Entering fcn");
        }

        public void OnNavigatingFrom(FirstFloor.ModernUI.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Entering fcn");
        }

        private void btn_szczegoly_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The button sits in the row template, so its DataContext is that row's
                // GrupaPrzelewow. If the sender is not a Button, the outer catch logs the exception.
                var grupa_Info = (sender as System.Windows.Controls.Button).DataContext as GrupaPrzelewow;
                if (grupa_Info == null)
                {
                    LogPracy.zapiszError("grupa_Info == null");
                    return;
                }

                // The row is stored in the shared MainApp.m_zaznaczonaGrupa before the navigation
                // starts, so the selection is already set when Przelewy.xaml is requested.
                MainApp.m_zaznaczonaGrupa.kopiujZ(grupa_Info);

                // A BBCodeBlock is created only to use its LinkNavigator. The navigation goes to
                // FrameTarget.TargetFrame relative to this control. Navigation failures are logged
                // by the inner catch, so the outer catch sees only earlier failures such as a
                // sender that is not a Button.
                FirstFloor.ModernUI.Windows.Controls.BBCodeBlock wiadomoscBBCode = new FirstFloor.ModernUI.Windows.Controls.BBCodeBlock();

                try
                {
                    wiadomoscBBCode.LinkNavigator.Navigate(new System.Uri("/Pages/Przelewy.xaml", System.UriKind.Relative), this, FrameTarget.TargetFrame);
                }
                catch (Exception ex)
                {
                    LogPracy.zapiszError("P: nie zdekodowano wiadomosci BBCode" + ex.Message);
                }
            }
            catch (Exception ex)
            {
                LogPracy.zapiszError("L: blad odnosnie BBCode = " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same LinkNavigator pattern to open pgKontrahenci.xaml. Unlike the details
        /// button, it stores no selection first.
        /// </summary>
        private void btn_kontrah_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                FirstFloor.ModernUI.Windows.Controls.BBCodeBlock wiadomoscBBCode = new FirstFloor.ModernUI.Windows.Controls.BBCodeBlock();

                try
                {
                    wiadomoscBBCode.LinkNavigator.Navigate(new System.Uri("/Pages/pgKontrahenci.xaml", System.UriKind.Relative), this, FrameTarget.TargetFrame);
                }
                catch (Exception ex)
                {
                    LogPracy.zapiszError("P: nie zdekodowano wiadomosci BBCode" + ex.Message);
                }
            }
            catch (Exception ex)
            {
                LogPracy.zapiszError("L: blad odnosnie BBCode" + ex.Message);
            }
        }

        /// <summary>
        /// Acts only when the last reply carried a code. m_CzyKodNaKarteSMS is read after
        /// WyslijDoPodpisania, which may have just replaced it from the signing reply. The refresh
        /// runs whether or not signing succeeded, and it replaces code with the server's current
        /// state.
        /// </summary>
        private void btn_kod_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainApp.ResetIdleTimer();
            if (code.Length > 0)
            {
                if (WyslijDoPodpisania(false) == true)
                {
                    if (m_CzyKodNaKarteSMS == true)
                    {
                        ModernDialog.ShowMessage("Wpisz kod PIN z SMS, a następnie kliknij Zatwierdź", "", System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                    }
                    else
                    {
                        // PokazKod opens a modal window, so the refresh below starts only after
                        // that window is closed.
                        PokazKod(m_showMySubject);
                    }
                }

                AktualizacjaInformacjiOZleceniu();
            }
        }

        private void btn_kod_Zatwierdz_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainApp.ResetIdleTimer();
            if (code.Length > 0)
            {
                // Passing true puts the StringConstants.Get(12056) flag in the request's fourth
                // field. The other two code buttons pass false.
                if (WyslijDoPodpisania(true) == true)
                {
                    ModernDialog.ShowMessage("Zakodowano i weryfikujemy", "", System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                }

                AktualizacjaInformacjiOZleceniu();
            }
        }

        private void btn_kod_anuluj_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainApp.ResetIdleTimer();
            if (code.Length > 0)
            {
                // Builds the same request as btn_kod_Click; only the message shown on success
                // differs.
                if (WyslijDoPodpisania(false) == true)
                {
                    ModernDialog.ShowMessage("Anulowano zlecenie", "", System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                }

                AktualizacjaInformacjiOZleceniu();
            }
        }

        private void btnOdsw_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainApp.ResetIdleTimer();
            this.AktualizacjaInformacjiOZleceniu();
        }

        /// <summary>
        /// Any exception from this navigation is discarded without logging.
        /// </summary>
        private void btnUstawienia_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FirstFloor.ModernUI.Windows.Controls.BBCodeBlock wiadomoscBBCode = new FirstFloor.ModernUI.Windows.Controls.BBCodeBlock();

            try
            {
                wiadomoscBBCode.LinkNavigator.Navigate(new System.Uri("/W/", System.UriKind.Relative), this, FrameTarget.TargetFrame);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches to the loading view and empties the grid before the login check. The method
        /// always returns false; the real outcome arrives later through czyJestZlecenieAS_Odp.
        /// </summary>
        private bool AktualizacjaInformacjiOZleceniu()
        {
            PokazLadowanie();
            m_listaGrup.Clear();

            if (MainApp.czyZalogowany == false)
            {
                ModernDialog.ShowMessage(mideLio.Properties.Resources.NotLoggedIn, mideLio.Properties.Resources.MessageCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                return false;
            }

            // The request body is flag + separator + Uid + separator, with a trailing separator.
            // The flag depends on the profile's pokNiezaakceptowane setting.
            string sprNrAutoryzacyjny = MainApp.CurrentProfile.pokNiezaakceptowane ? StringConstants.Get(12056) : StringConstants.Get(566);
            string separator = StringConstants.Get(19148);
            string wiadomosc = sprNrAutoryzacyjny + separator + MainApp.CurrentProfile.Uid + separator;

            // If the request cannot be sent, no reply will come, so CzyscOgoleAS is called here to
            // leave the loading view. It uses the field values left from the last reply, while the
            // grid is already empty.
            if (!MainApp.SendProfileRequest(1, wiadomosc, new MainApp.ProfileCompletedHandler(czyJestZlecenieAS_Odp)))
            {
                ModernDialog.ShowMessage(mideLio.Properties.Resources.ConnectionError, mideLio.Properties.Resources.MessageCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                CzyscOgoleAS();
            }

            return false;
        }

        private void czyJestZlecenieAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent)
        {
            // A scratch GrupaPrzelewow used only to test whether each entry parses. A fresh one is
            // added for every entry that passes.
            GrupaPrzelewow o = new GrupaPrzelewow();

            // code, m_showMySubject and the list are reset before any check. error is not reset
            // here; it is overwritten only when the reply body is non-empty.
            code = "";
            m_showMySubject = "";
            m_tablicaOpisowInformacji.Clear();
            m_listaGrup.Clear();

            try
            {
                // The checks run in order: transport error, then result _wyn other than 1 (0 is
                // shown as a server error, any other value is shown with its number), then a null
                // body, then an empty _s2. Each failure shows or logs a message and calls
                // MainApp.Logout(false), and its return skips CzyscOgoleAS.
                if (completeEvent.Error != null)
                {
                    ModernDialog.ShowMessage(mideLio.Properties.Resources.ConnectionError, mideLio.Properties.Resources.ErrorCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                    LogPracy.zapiszError("P: " + completeEvent.Error.Message);
                    MainApp.Logout(false);
                    return;
                }
                else if (completeEvent._wyn != 1)
                {
                    if (completeEvent._wyn == 0)
                    {
                        ModernDialog.ShowMessage(mideLio.Properties.Resources.ServerError + StringConstants.Get(260) + completeEvent._opis, mideLio.Properties.Resources.ErrorCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                        LogPracy.zapiszError("P: " + mideLio.Properties.Resources.ServerError + StringConstants.Get(260) + completeEvent._opis);
                        MainApp.Logout(false);
                        return;
                    }
                    else
                    {
                        ModernDialog.ShowMessage(completeEvent._wyn.ToString() + StringConstants.Get(260) + completeEvent._opis, mideLio.Properties.Resources.ErrorCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                        LogPracy.zapiszError("P: " + completeEvent._wyn.ToString() + StringConstants.Get(260) + completeEvent._opis);
                        MainApp.Logout(false);
                        return;
                    }
                }
                else if (completeEvent._odp == null)
                {
                    ModernDialog.ShowMessage(StringConstants.Get(18322), mideLio.Properties.Resources.MessageCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                    LogPracy.zapiszError("P: " + completeEvent._odp + "<");
                    MainApp.Logout(false);
                    return;
                }
                else if (String.IsNullOrEmpty(completeEvent._s2))
                {
                    LogPracy.zapiszError("P: Wrong _sesja response.");
                    MainApp.Logout(false);
                    return;
                }
                else
                {
                    // MainApp.m_sesja is replaced only after every check above has passed.
                    MainApp.m_sesja = completeEvent._s2;
                }

                // An empty but non-null body passes the checks. It then leaves code, the subject
                // and the list empty, and error keeps its previous value.
                if (!String.IsNullOrEmpty(completeEvent._odp))
                {
                    string wynik = completeEvent._odp;

                    try
                    {
                        error = this.GetInnerTextFromXml(wynik, "Error");

                        string Msg = this.GetInnerTextFromXml(wynik, "Msg");

                        if (!String.IsNullOrEmpty(Msg))
                        {
                            // The split must give exactly two parts. "A&B" sets code to "A" and
                            // m_showMySubject to "B". "A" or "A&B&C" leaves both empty, which
                            // hides the code panel.
                            string[] i1 = Msg.Split('&');

                            if (i1.Length == 2)
                            {
                                code = i1[0];
                                m_showMySubject = i1[1];
                            }

                            // CzyKarta is read only when Msg is non-empty; otherwise the flag
                            // keeps its earlier value.
                            string CzyJestKarta = this.GetInnerTextFromXml(wynik, "CzyKarta");
                            if (!String.IsNullOrEmpty(CzyJestKarta))
                            {
                                try
                                {
                                    Boolean.TryParse(CzyJestKarta, out m_CzyKodNaKarteSMS);
                                }
                                catch { }

                            }
                        }

                        string listaInf = this.GetInnerTextFromXml(wynik, "infStatus");


                        if (!String.IsNullOrEmpty(listaInf))
                        {
                            // Drops a leading "&deg;" marker before the entries are split.
                            if (listaInf.StartsWith("&deg;")) listaInf = listaInf.Substring(5);

                            // Entries are separated by '|'. Only entries that GrupaPrzelewow.parsuj
                            // accepts become rows.
                            string[] i2 = listaInf.Split(new char[] { '|' });
                            // Trailing or doubled separators give empty entries; for example
                            // "a|b|" yields "a", "b" and "". Each entry is tested with parsuj on
                            // the scratch object, which czysc resets before the next entry.
                            foreach (string opis in i2)
                            {
                                if (o.parsuj(opis)) m_listaGrup.Add(new GrupaPrzelewow(opis));
                                o.czysc();
                            }
                        }

                    }
                    catch (Exception ex) { LogPracy.zapiszError("O:" + ex.Message); }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown outside the inner parsing block are shown to the user. Inner
                // parsing errors are only logged, and whatever rows were added before the failure
                // stay in the grid.
                ModernDialog.ShowMessage(ex.Message, mideLio.Properties.Resources.ErrorCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                LogPracy.zapiszError("O:" + ex.Message);
            }

            // Reached after a successful parse and after either catch, but not after the early
            // returns above.
            CzyscOgoleAS();
        }

        /// <summary>
        /// Leaves the loading view and chooses the panels. listPanel is collapsed first and shown
        /// again only if rows exist. loadingText is reused as an empty-state message, shown only
        /// when the list, code and contractor panels are all collapsed; for example no rows, an
        /// empty code and an empty error give exactly that.
        /// </summary>
        private void CzyscOgoleAS()
        {
            MainApp.ResetIdleTimer();
            progressRing.Visibility = System.Windows.Visibility.Collapsed;
            contentPanel.Visibility = System.Windows.Visibility.Visible;
            refreshButton.Visibility = System.Windows.Visibility.Visible;
            loadingText.Visibility = System.Windows.Visibility.Collapsed;
            listPanel.Visibility = System.Windows.Visibility.Collapsed;

            if (code.Length > 0)
            {
                codePanel.Visibility = System.Windows.Visibility.Visible;
                codeText.Text = code;
                // In SMS mode the single codeButton is replaced by codeActionsPanel, and the
                // status text switches to SmsCodeInfo.
                if (m_CzyKodNaKarteSMS == true)
                {
                    codeButton.Visibility = System.Windows.Visibility.Collapsed;
                    codeActionsPanel.Visibility = System.Windows.Visibility.Visible;
                    codeStatusText.Text = mideLio.Properties.Resources.SmsCodeInfo;
                }
                else
                {
                    codeButton.Visibility = System.Windows.Visibility.Visible;
                    codeActionsPanel.Visibility = System.Windows.Visibility.Collapsed;
                    codeStatusText.Text = mideLio.Properties.Resources.CodeInfo;
                }
            }
            else
            {
                codePanel.Visibility = System.Windows.Visibility.Collapsed;
            }

            // A non-empty error is shown only for profiles with pokKontrah set; otherwise it is
            // ignored.
            if (error.Length > 0 && MainApp.CurrentProfile.pokKontrah)
            {
                contractorPanel.Visibility = System.Windows.Visibility.Visible;
                infoText.Text = error;
            }
            else
            {
                contractorPanel.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (m_listaGrup.Count() > 0)
            {
                listPanel.Visibility = System.Windows.Visibility.Visible;
            }

            if (listPanel.Visibility == System.Windows.Visibility.Collapsed
                && codePanel.Visibility == System.Windows.Visibility.Collapsed
                && contractorPanel.Visibility == System.Windows.Visibility.Collapsed)
            {
                loadingText.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Does not touch listPanel; CzyscOgoleAS collapses it when the reply has been handled.
        /// </summary>
        private void PokazLadowanie()
        {
            contentPanel.Visibility = System.Windows.Visibility.Collapsed;
            progressRing.Visibility = System.Windows.Visibility.Visible;
            loadingText.Visibility = System.Windows.Visibility.Collapsed;
            codePanel.Visibility = System.Windows.Visibility.Collapsed;
            contractorPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Finds tags by plain string search, not an XML parser. It takes the first opening tag and
        /// the first closing tag of that name and returns the text between them unchanged, entities
        /// included. For "&lt;Msg&gt;ab&lt;/Msg&gt;", the tag is found at 0, so the start becomes
        /// 0+3+2=5 and the end is 7, giving "ab". It returns "" when either tag is missing or the
        /// closing tag comes first. Null input throws inside the try and also yields "".
        /// </summary>
        private string GetInnerTextFromXml(string encWiadomosc, string nazwaZmiennej)
        {
            string wynik = "";
            int pmsgStart = -1;
            int pmsgEnd = -1;

            try
            {
                pmsgStart = encWiadomosc.IndexOf("<" + nazwaZmiennej + ">");
                if (pmsgStart >= 0)
                {
                    pmsgStart = pmsgStart + nazwaZmiennej.Length + 2;

                    pmsgEnd = encWiadomosc.IndexOf("</" + nazwaZmiennej + ">");

                    if (pmsgEnd > 0 && pmsgEnd > pmsgStart && (pmsgStart > 0) == true)
                    {
                        wynik = encWiadomosc.Substring(pmsgStart, pmsgEnd - pmsgStart);
                    }
                }
            }
            catch { }

            return wynik;
        }

        /// <summary>
        /// Requires at least one certificate on the profile and a non-null choice from wybierzCert,
        /// and shows a message when either is missing. It returns true only when SubmitSignature
        /// succeeds and status equals StringConstants.Get(19151). If SubmitSignature itself returns
        /// false, it returns false without a message.
        /// </summary>
        private bool WyslijDoPodpisania(bool czyJestWeryfikacja = true)
        {
            bool wynik = false;
            string odpowiedz = "";
            string status = "";
            string podpis = "";
            string dane = "";
            Tools crypto = new Tools();

            if (MainApp.CurrentProfile.tListaCertow.Count() == 0)
            {
                ModernDialog.ShowMessage(StringConstants.Get(19047), mideLio.Properties.Resources.SigningCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                return false;
            }

            CertBankowy certyfikat = crypto.wybierzCert(MainApp.CurrentProfile.tListaCertow);
            if (certyfikat == null)
            {
                ModernDialog.ShowMessage(mideLio.Properties.Resources.CertificateNotFound, mideLio.Properties.Resources.SigningCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                return false;
            }

            // dane, which goes last in the request, is the certificate's sn, set after podpisz. An
            // empty signature returns false without any message.
            podpis = crypto.podpisz(certyfikat, m_showMySubject);
            dane = certyfikat.sn;
            if (podpis.Length > 0)
            {
                try
                {
                    // The fields are joined by StringConstants.Get(19148) in this order: subject,
                    // snNoe, signature, flag, then sn appended last.
                    string zapytanie = string.Concat(new string[]
                    {
                        m_showMySubject,
                        StringConstants.Get(19148),
                        certyfikat.snNoe,
                        StringConstants.Get(19148),
                        podpis,
                        StringConstants.Get(19148),
                        czyJestWeryfikacja ? StringConstants.Get(12056) : StringConstants.Get(566)
                    });
                    zapytanie = zapytanie + StringConstants.Get(19148) + dane;

                    if (MainApp.SubmitSignature(4, zapytanie, out odpowiedz, out status))
                    {
                        if (status == StringConstants.Get(19151))
                        {
                            wynik = true;
                            // The reply text is compared with the same constant used as the
                            // request flag, and the result decides whether the next screen state
                            // is the SMS flow.
                            m_CzyKodNaKarteSMS = odpowiedz == StringConstants.Get(12056);
                        }
                        else
                        {
                            ModernDialog.ShowMessage(StringConstants.Get(22986) + odpowiedz + StringConstants.Get(22999) + status, mideLio.Properties.Resources.SigningCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ModernDialog.ShowMessage(ex.Message, mideLio.Properties.Resources.SigningCaption, System.Windows.MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
                }
            }

            return wynik;
        }

        /// <summary>
        /// Shows the given text in the code window.
        /// </summary>
        private void PokazKod(string kod)
        {
            new OknoKodu(kod).ShowDialog();
        }
    }
}
