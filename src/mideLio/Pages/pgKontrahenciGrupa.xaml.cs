/*
 * Shows the counterparties of the group held in MainApp.m_zaznaczonaGrupaKontrah and lets the
 * operator select and sign them. Loading follows the same pattern as the group list page.
 * pobierzKontrahAS sends request 26 with the group id, and pobierzKontrahAS_Odp validates the
 * reply, refreshes MainApp.m_sesja and fills prCollection, which the grid sees through the default
 * view pCollection. Row checkboxes and the select-all checkbox keep a "checked / total" footer
 * current, and czyZaznaczanie mutes per-row updates during bulk changes. Signing joins the checked
 * ids and their ToStrDoPodpisu texts, signs them with a certificate chosen through Tools, submits
 * request 27, and then either reloads the list or returns to WidokZagregowany.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using mideLio.Languages;
using FirstFloor.ModernUI.Windows;
using App;

namespace mideLio.Pages
{
    /// <summary>
    /// Interaction logic for pgKontrahenciGrupa.xaml
    /// </summary>
    public partial class pgKontrahenciGrupa : UserControl, IContent
    {
        /// <summary>
        /// The default view over prCollection. The grid binds to it, and select-all and
        /// podsumowanie iterate it, while odznaczWszystkie and the signing handler iterate
        /// prCollection directly.
        /// </summary>
        public System.Windows.Data.CollectionView pCollection; //dostęp z innych klas
        /// <summary>
        /// Holds the parsed counterparties of the current group. It is cleared before each request
        /// and again in the response handler.
        /// </summary>
        private ObservableCollection<Kontrahent> prCollection { get; set; }
        /// <summary>
        /// Supplies certificate selection and signing to autoryzujKontrahenta.
        /// </summary>
        Tools tools;

        /// <summary>
        /// Each navigation here reloads the list for whichever group is currently stored in
        /// MainApp.m_zaznaczonaGrupaKontrah.
        /// </summary>
        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            Console.WriteLine("-- pgKontrah OnNavigatedTo");
            pobierzKontrahAS();
        }

        public void OnFragmentNavigation(FirstFloor.ModernUI.Windows.Navigation.FragmentNavigationEventArgs e)
        {
            Console.WriteLine("-- pgKontrah OnFragmentNavigation");
        }
        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            Console.WriteLine("-- pgKontrah OnNavigatedFrom");
        }
        public void OnNavigatingFrom(FirstFloor.ModernUI.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            Console.WriteLine("-- pgKontrah OnNavigatingFrom");
        }

        bool czyPobieranie = false;
        /// <summary>
        /// Set only while CheckBoxAll_Checked or odznaczWszystkie changes many rows. The per-row
        /// handlers skip podsumowanie while it is true, and the bulk method calls podsumowanie once
        /// at the end.
        /// </summary>
        bool czyZaznaczanie = false;


        public pgKontrahenciGrupa()
        {
            InitializeComponent();

            tbNaglowek.Text = MainApp.CurrentProfile.tKlient + "  |  " + MainApp.CurrentProfile.Unit;
            // The group name is read here and read again in trescPokaz after every load.
            tbNazwaGrupy.Text = MainApp.m_zaznaczonaGrupaKontrah.nazwa;
            tools = new Tools();

            prCollection = new ObservableCollection<Kontrahent>();
            // Items added to prCollection appear in DGkontrah through this view.
            pCollection = (CollectionView)CollectionViewSource.GetDefaultView(prCollection);
            DGkontrah.DataContext = pCollection;
            this.DataContext = this;
        }


        #region KLIKANIE W BUTTONY ...

        /// <summary>
        /// prog1 is visible while a request is pending, so refresh clicks are ignored until the
        /// current load has finished.
        /// </summary>
        private void btnOdsw_Click(object sender, RoutedEventArgs e)
        {
            if (prog1.Visibility == Visibility.Collapsed) pobierzKontrahAS();
        }
        #endregion

        #region POBIERANIE DANYCH Z SERWERA , ODPOWIEDŹ SERWERA
       
        /// <summary>
        /// Clears the list and the select-all box before sending, so no earlier selection remains
        /// when the new rows arrive. Returns false only when nobody is logged in.
        /// </summary>
        private bool pobierzKontrahAS()
        {
            try
            {
                trescUkryj();
                prCollection.Clear();
                cbWsio.IsChecked = false;

                if (!MainApp.czyZalogowany)
                {
                    ModernDialog.ShowMessage(Lang.msg_wymaganeLogowanie, Lang.msg_err, MessageBoxButton.OK);
                    trescPokaz();
                    return false;
                }

                // The group id chosen on pgKontrahenci is the only request parameter.
                string param = MainApp.m_zaznaczonaGrupaKontrah.id.ToString();
                if (!MainApp.SendProfileRequest(26, param,
                    new MainApp.ProfileCompletedHandler(pobierzKontrahAS_Odp)))
                {
                    ModernDialog.ShowMessage(Lang.msg_errCommunication + "", Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("ko bład komunikacji ");
                    trescPokaz();
                };

            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Lang.msg_errCommunication + "", MessageBoxButton.OK);
                LogPracy.zapiszError("ko01 " + ex.Message);
            }
            return true;
        }


        /// <summary>
        /// Uses the same check order as the group page: transport error, result -21, any result
        /// other than 1, null payload, then blank _s2. Each failure logs out and returns without
        /// calling trescPokaz.
        /// </summary>
        private void pobierzKontrahAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent)
        {
            LogPracy.zapiszDebug("op2 ASodp");
            try
            {
                prCollection.Clear();
                Kontrahent przelew = new Kontrahent();
                if (completeEvent.Error != null)
                {
                    ModernDialog.ShowMessage(Lang.msg_errCommunication, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("ko0 " + completeEvent.Error.Message);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._wyn == -21)
                {
                    ModernDialog.ShowMessage("błąd sesji, " + completeEvent._opis, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("ko1 " + Lang.msg_errSession + ", " + completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._wyn != 1)
                {
                    ModernDialog.ShowMessage(completeEvent._wyn.ToString() + ", " + completeEvent._opis, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("ko2 " + completeEvent._wyn.ToString() + ", " + completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._odp == null)
                {
                    ModernDialog.ShowMessage("brak danych", Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("ko brak danych");
                    MainApp.Logout(false);
                    return;
                }

                if (string.IsNullOrWhiteSpace(completeEvent._s2))
                {
                    LogPracy.zapiszError("ko brak sesji");
                    MainApp.Logout(false);
                    return;
                }

                //odśwież sesję
                MainApp.m_sesja = completeEvent._s2;
                // A blank payload is only logged. trescPokaz then finds prCollection empty and
                // navigates to WidokZagregowany.
                if (string.IsNullOrWhiteSpace(completeEvent._odp))
                {
                    LogPracy.zapiszError("lista grup kontrahentów jest pusta");
                }
                else
                {
                    string str = completeEvent._odp;

                    try
                    {
                        if (str.Length > 0)
                        {
                            // One leading separator is dropped before splitting. For example,
                            // "|X|Y" yields the entries "X" and "Y".
                            if (str.Substring(0, 1) == "|") str = str.Substring(1);
                            List<string> lista = new List<string>(str.Split('|'));
                            foreach (string kStr in lista)
                            {
                                // przelew is a reusable probe. Only entries that parsuj accepts
                                // are added, each as a new Kontrahent built from the same string,
                                // and czysc resets the probe.
                                if (przelew.parsuj(kStr))
                                    prCollection.Add(new Kontrahent(kStr));
                                przelew.czysc();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        LogPracy.zapiszError("ko4 " + ex.Message);
                    }
                    if (prCollection.Count == 0) LogPracy.zapiszError("lista grup kontrahentów jest pusta");
                }
            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Lang.msg_errCommunication + "", MessageBoxButton.OK);
                LogPracy.zapiszError("ko5 " + ex.Message);
            }
            //odblokuj pozostałe strony
            trescPokaz();
        }
        #endregion


        #region PODPISYWANIE KONTRAHENTÓW

        /// <summary>
        /// Marks every row in pCollection as checked, then updates the footer once.
        /// </summary>
        private void CheckBoxAll_Checked(object sender, RoutedEventArgs e)
        {
            czyZaznaczanie = true;
            foreach (Kontrahent przelew in pCollection)
            {
                przelew.czyZaznaczony = true;
            }
            czyZaznaczanie = false;
            podsumowanie();
        }

        /// <summary>
        /// A single row change updates the footer unless a bulk change is running.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!czyZaznaczanie) podsumowanie();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!czyZaznaczanie) podsumowanie();
        }
        private void CheckBoxAll_Unchecked(object sender, RoutedEventArgs e)
        {
            odznaczWszystkie();
        }

        /// <summary>
        /// Unchecks the select-all box and every row of prCollection. The flag keeps the row
        /// handlers from updating the footer on each row, and one podsumowanie call updates it at
        /// the end.
        /// </summary>
        private void odznaczWszystkie()
        {
            czyZaznaczanie = true;
            cbWsio.IsChecked = false;
            foreach (Kontrahent przelew in prCollection)
            {
                przelew.czyZaznaczony = false;
            }
            czyZaznaczanie = false;
            podsumowanie();
        }


        /// <summary>
        /// Collects the checked rows in list order into a comma-separated id list and one
        /// concatenated ToStrDoPodpisu text. For example, checked ids 4 and 9 give "4,9".
        /// </summary>
        private void btn_PodpiszZaznaczone_Click(object sender, RoutedEventArgs e)
        {
            string id_lista = "";
            string doPodpisu = "";
            int cnt = 0;
            bool czyWszystkiezGrupy = false;
            //przygotuj listę id kontrahentów i string do podpisania
            foreach (Kontrahent f in prCollection)
            {
                if (f.czyZaznaczony)
                {
                    if (id_lista != "") id_lista += ",";
                    id_lista += f.id.ToString();
                    doPodpisu += f.ToStrDoPodpisu();
                    cnt++;
                }
            }
            Console.WriteLine("prc--> " + prCollection.Count);
            Console.WriteLine("pco--> " + cnt);
            //czy zaznaczono wszystkich kontrahentów z grupy
            if (cnt >= prCollection.Count) czyWszystkiezGrupy = true;

            // Nothing is sent when no row is checked. czyWszystkiezGrupy is true when every row is
            // checked (for example 3 of 3), and then a successful signing leaves for
            // WidokZagregowany instead of reloading.
            if (id_lista.Length > 0) autoryzujKontrahenta(id_lista, doPodpisu, czyWszystkiezGrupy);
        }

        /// <summary>
        /// Sends request 27 synchronously as "ids#snNoe#signature". Only a sent request whose
        /// description is "ok" counts as success; any other reply or an error is shown. A
        /// signature of 10 characters or fewer ends without a message.
        /// </summary>
        private bool autoryzujKontrahenta(string p_id_lista, string doPodpisu, bool czyWszystkiezGrupy)
        {
            string wyn = "";
            string opis = "";
            string podpis = "";

            // PROŚBA O CERTYFIKAT
            if (MainApp.CurrentProfile.tListaCertow.Count() == 0)
            {
                // The Linq Count() is taken on the profile's certificate list. An operator with no
                // certificates gets a message, and nothing is signed.
                ModernDialog.ShowMessage("Operator nie ma przypisanych żadnych certyfikatów.", Lang.msg_errSign, MessageBoxButton.OK);
                return false;
            }

            // wybierz ceryfikat
            CertBankowy cb = tools.wybierzCert(MainApp.CurrentProfile.tListaCertow);

            // A null result from wybierzCert ends the operation with msg_noCert.
            if (cb == null)
            {
                ModernDialog.ShowMessage(Lang.msg_noCert, Lang.msg_errSign, MessageBoxButton.OK);
                return false;
            }

            // The concatenated text of all checked rows is signed at once, so one signature covers
            // every selected counterparty.
            podpis = tools.podpisz(cb, doPodpisu);

            if (podpis.Length > 10)
            {

                try
                {
                    //WEB POST --autoryzuj kontrahent
                    string param = p_id_lista + "#" + cb.snNoe + "#" + podpis;
                    // With ids "4,9" the parameter is "4,9#" followed by cb.snNoe, "#" and the
                    // signature.
                    if (MainApp.SubmitSignature(27, param, out wyn, out opis))
                    {
                        // Only opis is compared. After success, a full-group signing navigates
                        // away, and a partial one reloads the group through pobierzKontrahAS.
                        if (opis == "ok")
                        {
                            ModernDialog.ShowMessage("Autoryzowano zaznaczonych kontrahentów" + "", "OK", MessageBoxButton.OK);
                            //jeśli wszystkie z grupy podpisane wróć do widoku zagregowanego, inaczej odśwież listę
                            if (czyWszystkiezGrupy)
                            {
                                // The BBCodeBlock only supplies a LinkNavigator. Any navigation
                                // failure is swallowed.
                                BBCodeBlock lnkDalej = new BBCodeBlock();
                                try
                                {
                                    lnkDalej.LinkNavigator.Navigate(new Uri("/Pages/WidokZagregowany.xaml", UriKind.Relative), this);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else pobierzKontrahAS();
                        }
                        else ModernDialog.ShowMessage(Lang.msg_operacjaNieudana, Lang.msg_errSign, MessageBoxButton.OK);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions raised while submitting or handling the reply are shown under
                    // msg_errSign.
                    ModernDialog.ShowMessage(ex.Message, Lang.msg_errSign, MessageBoxButton.OK);
                }
            }

            return true;

        }

        /// <summary>
        /// Counts the checked rows in pCollection against its total and writes the result to
        /// tbStopka. For example, two checked rows out of five give "2 / 5".
        /// </summary>
        private void podsumowanie()
        {
            int i_razem = pCollection.Count;
            int i_podpisane = 0;
            foreach (Kontrahent o in pCollection)
            {
                if (o.czyZaznaczony) i_podpisane++;
            }
            tbStopka.Text = i_podpisane.ToString() + " / " + i_razem.ToString();
        }
        #endregion


        /// <summary>
        /// Refreshes the group name, shows tbBrak instead of the grid when the view is empty, and
        /// updates the footer. When prCollection is empty it navigates to WidokZagregowany, which
        /// also happens after a reload that returns no counterparties.
        /// </summary>
        private void trescPokaz()
        {
            MainApp.ResetIdleTimer();
            prog1.Visibility = Visibility.Collapsed;
            spWszystko.Visibility = Visibility.Visible;
            spButtony.Visibility = Visibility.Visible;

            tbNazwaGrupy.Text = MainApp.m_zaznaczonaGrupaKontrah.nazwa;

            if (pCollection.IsEmpty)
            {
                DGkontrah.Visibility = Visibility.Collapsed;
                tbBrak.Visibility = Visibility.Visible;
            }
            else
            {
                DGkontrah.Visibility = Visibility.Visible;
                tbBrak.Visibility = Visibility.Collapsed;
            }

            podsumowanie();

            if (prCollection.Count == 0)
            {
                BBCodeBlock lnkDalej = new BBCodeBlock();
                try
                {
                    lnkDalej.LinkNavigator.Navigate(new Uri("/Pages/WidokZagregowany.xaml", UriKind.Relative), this);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// spButtony uses Hidden rather than Collapsed, so the buttons keep their layout space
        /// while a load runs.
        /// </summary>
        private void trescUkryj()
        {
            spWszystko.Visibility = Visibility.Collapsed;
            prog1.Visibility = Visibility.Visible;
            spButtony.Visibility = Visibility.Hidden;
        }
    }
}
