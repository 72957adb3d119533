/*
 * Lists the transfer orders of the selected group, lets the user narrow them by unit and account,
 * totals the ticked ones per currency, and sends the ticked ones for signing. Entering the page
 * resets both combos and calls pobierzPrzelewyAS, which hides the content and sends profile
 * request 21. The reply comes back in pobierzPrzelewyAS_Odp, which fills prCollection and the
 * per-currency totals in waluty, then calls trescPokaz. The grid shows pCollection, a filtered
 * view over prCollection that mFilter tests against tmpListaRach. The flags czyPobieranie and
 * czyZaznaczanie keep selection events from redrawing or re-summing in the middle of a download or
 * a bulk tick.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;

using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using mideLio.Languages;
using App;




namespace mideLio.Pages {
    /// <summary>
    /// Interaction logic for Przelewy.xaml
    /// </summary>
    public partial class Przelewy : UserControl, IContent {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region Zmienne publiczne
        /// <summary>
        /// Per-currency totals keyed by currency code. The response handler adds each loaded
        /// order's amount to razem. podsumowanie resets ile and then adds only the ticked orders to
        /// it.
        /// </summary>
        Dictionary<string, Kwoty> waluty = new Dictionary<string, Kwoty>();
        /// <summary>
        /// Accounts that mFilter lets through. filtrujRachunki first fills it with every account of
        /// the chosen unit, and cbRachunki_SelectionChanged then replaces it with the chosen
        /// account or the whole combo list.
        /// </summary>
        List<string> tmpListaRach = new List<string>();
        /// <summary>
        /// True when the profile's unit list is empty; mFilter then accepts every order and the
        /// filter panel stays collapsed.
        /// </summary>
        bool czyBezJednostek = false;
        /// <summary>
        /// Unit combo items. Key 0 is the "all units" entry that filtrujRachunki treats as no unit
        /// restriction.
        /// </summary>
        public ObservableCollection<KeyValuePair<int,string>> CmbContentJednostki { get; private set; }
        /// <summary>
        /// Account combo items keyed by account number. The key "all" marks the entry that selects
        /// every listed account.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> CmbContentRachunki { get; private set; }
        /// <summary>
        /// Default view over prCollection. Visibility, the check-all action and the footer count
        /// all go through this filtered view, while signing and untick-all walk the full
        /// prCollection.
        /// </summary>
        public CollectionView pCollection;
        #endregion
        #region Zmienne prywatne
        private ObservableCollection<Przelew> prCollection { get; set; }
        private Tools tools;
        /// <summary>
        /// True while request 21 is outstanding, so an account change during loading does not
        /// replace the progress indicator with stale content.
        /// </summary>
        bool czyPobieranie = false;
        /// <summary>
        /// Set during bulk ticking so the per-row Checked/Unchecked handlers skip podsumowanie; the
        /// bulk method then sums once at the end.
        /// </summary>
        bool czyZaznaczanie = false;
        #endregion


        public Przelewy() {
            LogPracy.zapiszOk("op1");
            InitializeComponent();
            tbNaglowek.Text = MainApp.CurrentProfile.tKlient + "  |  " + MainApp.CurrentProfile.Unit;
            tools = new Tools();
            CmbContentJednostki = new ObservableCollection<KeyValuePair<int, string>>();
            CmbContentRachunki = new ObservableCollection<KeyValuePair<string, string>>();
            zaladujComboJednostek();
            prCollection = new ObservableCollection<Przelew>();
            pCollection = (CollectionView)CollectionViewSource.GetDefaultView(prCollection);
            DGprzelewy.DataContext = pCollection;
            this.DataContext = this;
            LogPracy.zapiszOk("op1 - end");
        }

        /// <summary>
        /// Accepts an order if its sender account, with spaces removed, is in tmpListaRach, or if
        /// ro7, ro2, ro5, ro4, ro3, ro6, ro1 joined in that order is. An item that is not a Przelew
        /// leaves e null; the resulting exception is caught and logged, and the item is hidden.
        /// </summary>
        private bool mFilter(object item) {
            Przelew e = item as Przelew;
            if(czyBezJednostek) return true;
            try {
                string iban = e.ro7 + e.ro2 + e.ro5 + e.ro4 + e.ro3 + e.ro6 + e.ro1;
                string t = e.rachNadawcy.Replace(" ", "");
                if(tmpListaRach.Contains(t) || tmpListaRach.Contains(iban)) {
                    return true;
                }
                return false;
            }
            catch(Exception ex) {
                LogPracy.zapiszError("błąd filtrowania rachunków " + ex.Message);
            }
            return false;
        }

        #region Interface members
        /// <summary>
        /// Selecting index 0 in both combos brings back the "all" entries before the list is
        /// reloaded for the current group.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e) {
            LogPracy.zapiszDebug("op1 OnNavigatedTo");
            cbRachunki.SelectedIndex = 0;
            cbJednostki.SelectedIndex = 0;
            pobierzPrzelewyAS();
            LogPracy.zapiszDebug("op2 OnNavigatedTo");
        }
        public void OnFragmentNavigation(FragmentNavigationEventArgs e) {
            Console.WriteLine("-- Przel OnFragmentNavigation");

        }
        public void OnNavigatedFrom(NavigationEventArgs e) {
            Console.WriteLine("-- Przel OnNavigatedFrom");
        }
        public void OnNavigatingFrom(NavigatingCancelEventArgs e) {
            Console.WriteLine("-- Przel OnNavigatingFrom");

        }
        #endregion

        #region Przydatne funkcje
        /// <summary>
        /// Chooses between the grid and the "none" text by whether the filtered view is empty. It
        /// leaves the page for the aggregated view only when no order was loaded at all, ignoring
        /// filters. The BBCodeBlock serves only to reach a LinkNavigator, and a failed navigation
        /// is ignored.
        /// </summary>
        private void trescPokaz() {
            MainApp.ResetIdleTimer();
            prog1.Visibility = Visibility.Collapsed;
            spWszystko.Visibility = Visibility.Visible;
            spButtony.Visibility = Visibility.Visible;
            if(pCollection.IsEmpty) {
                DGprzelewy.Visibility = Visibility.Collapsed;
                tbBrak.Visibility = Visibility.Visible;
            }
            else {
                DGprzelewy.Visibility = Visibility.Visible;
                tbBrak.Visibility = Visibility.Collapsed;
            }
            podsumowanie();
            if(prCollection.Count == 0) {
                BBCodeBlock b = new BBCodeBlock();
                try { b.LinkNavigator.Navigate(new Uri("/Pages/WidokZagregowany.xaml", UriKind.Relative), this); }
                catch(Exception) { }
            }
        }
        /// <summary>
        /// Buttons are Hidden rather than Collapsed, so they keep their layout space while the
        /// progress bar shows.
        /// </summary>
        private void trescUkryj() {
            spWszystko.Visibility = Visibility.Collapsed;
            prog1.Visibility = Visibility.Visible;
            spButtony.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Sekcja combo
        /// <summary>
        /// Entries are separated by '#' and each one is "number,name". For example,
        /// "3,North#7,South" gives (0, all), (3, North), (7, South). An entry with a missing comma
        /// or a non-numeric number throws inside the inner try and is skipped without logging.
        /// </summary>
        private void zaladujComboJednostek() {
            try {
                CmbContentJednostki.Clear();
                CmbContentJednostki.Add(new KeyValuePair<int, string>(0, "--- Wszystkie jednostki ---"));
                if(MainApp.CurrentProfile.tListaJednostek.Length > 0) {
                    czyBezJednostek = false;
                    try {
                        string[] linie = MainApp.CurrentProfile.tListaJednostek.Split('#');
                        foreach(string linia in linie) {
                            try {
                                string[] r = linia.Split(',');
                                CmbContentJednostki.Add(new KeyValuePair<int, string>(Convert.ToInt32(r[0]), r[1]));
                            }
                            catch { }
                        }
                    }
                    catch(Exception ex) {
                        LogPracy.zapiszError("błąd odczytu jednostek " + ex.Message); 
                    }
                }
                else czyBezJednostek = true;
                cbJednostki.SelectedIndex = 0;
                if(czyBezJednostek) spFiltry.Visibility = Visibility.Collapsed;
                else spFiltry.Visibility = Visibility.Visible;

            }
            catch(Exception ex) {
                LogPracy.zapiszError("błąd ustawiania jednostek " + ex.Message); 
            }

        }
        /// <summary>
        /// Passes the chosen unit key to filtrujRachunki. When the combo's selection is cleared,
        /// SelectedItem is null and the unboxing cast throws; that case is only logged.
        /// </summary>
        private void OnCbJednostkiSelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                KeyValuePair<int, string> r = (KeyValuePair<int, string>)((ComboBox)sender).SelectedItem;
                filtrujRachunki(r.Key);
            }
            catch(Exception ex) {
                LogPracy.zapiszError("błąd wyboru jednostki " + ex.Message); 
            }

        }
        /// <summary>
        /// The null check skips the event raised when filtrujRachunki clears CmbContentRachunki.
        /// For "all" every key is copied, including "all" itself, which matches no account.
        /// </summary>
        private void cbRachunki_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if(((ComboBox)sender).SelectedItem != null) {
                KeyValuePair<string, string> r = (KeyValuePair<string, string>)((ComboBox)sender).SelectedItem;
                tmpListaRach.Clear();
                if(r.Key == "all") {
                    foreach(KeyValuePair<string, string> r1 in CmbContentRachunki) {
                        tmpListaRach.Add(r1.Key);
                    }
                }
                else {
                    tmpListaRach.Add(r.Key);
                }

                // Setting Filter makes the view re-run mFilter against the new tmpListaRach. Ticks
                // are then cleared, so no order hidden by the new filter stays ticked and gets
                // signed.
                pCollection.Filter += mFilter;
                odznaczWszystkie();
                if(!czyPobieranie) trescPokaz();
            }
        }
        /// <summary>
        /// With mod 0 every profile account is listed; otherwise only accounts whose modulo equals
        /// the unit key, e.g. unit 7 keeps only accounts with modulo 7. Setting SelectedIndex to 0
        /// afterwards picks "all" and, through cbRachunki_SelectionChanged, refilters the grid.
        /// </summary>
        private void filtrujRachunki(int mod) {
            tmpListaRach.Clear();
            CmbContentRachunki.Clear();
            CmbContentRachunki.Add(new KeyValuePair<string, string>("all", "--- Wszystkie rachunki ---"));
            try {
                foreach(Rachunek r in MainApp.CurrentProfile.tListaRach) {
                    if(mod == 0 || r.modulo == mod) {
                        tmpListaRach.Add(r.iban);
                        CmbContentRachunki.Add(new KeyValuePair<string, string>(r.iban, r.iban + " - " + r.nazwa));
                    }
                }
            }
            catch(Exception ex) {
                LogPracy.zapiszError("błąd wyboru rachunku " + ex.Message);
            }
            cbRachunki.SelectedIndex = 0;
        }
        #endregion

        #region pobieranie listy
        /// <summary>
        /// Group id 0 means no group is selected, and the method returns false without touching the
        /// page. The request payload is "&lt;groupId&gt;|&lt;flag&gt;", where the flag is 1 when
        /// the profile shows unaccepted orders, e.g. group 15 gives "15|1". The orders arrive
        /// asynchronously in pobierzPrzelewyAS_Odp. Every path past the id check returns true,
        /// including send failure and exceptions.
        /// </summary>
        private bool pobierzPrzelewyAS() {
            try {
                if(MainApp.m_zaznaczonaGrupa.id == 0) return false;
                trescUkryj();
                prCollection.Clear();
                // If cbWsio was ticked, unticking it raises CheckBoxAll_Unchecked, which runs
                // odznaczWszystkie on the now-empty collection.
                cbWsio.IsChecked = false;
                if(!MainApp.czyZalogowany) {
                    ModernDialog.ShowMessage(
                        Lang.msg_wymaganeLogowanie,
                        Lang.msg_err,
                        MessageBoxButton.OK
                   );
                    trescPokaz();
                    return false;
                }
                czyPobieranie = true;
                string k = MainApp.CurrentProfile.pokNiezaakceptowane ? "1" : "0";
                string idg = MainApp.m_zaznaczonaGrupa.id.ToString() + "|" + k;
                if(!MainApp.SendProfileRequest(21, idg, pobierzPrzelewyAS_Odp)) {
                    ModernDialog.ShowMessage(
                                 Lang.msg_errCommunication,
                                 Lang.msg_err,
                                 MessageBoxButton.OK
                                );
                    LogPracy.zapiszError("p bład komunikacji ");
                    czyPobieranie = false;
                    trescPokaz();
                }
            }
            catch(Exception e) {
                ModernDialog.ShowMessage(e.Message,
                                 Lang.msg_errCommunication,
                                 MessageBoxButton.OK
                                );
                LogPracy.zapiszError("p05 " + e.Message);
            }
            return true;
        }
        /// <summary>
        /// The checks run in order: transport error, _wyn of -21 (session), any _wyn other than 1,
        /// null _odp, blank _s2. Each of these logs out and returns without calling trescPokaz. A
        /// blank but non-null _odp is logged and leads to an empty list.
        /// </summary>
        private void pobierzPrzelewyAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent) {
            LogPracy.zapiszDebug("op2 ASodp");
            Przelew przelew = new Przelew();
            czyPobieranie = false;
            waluty.Clear();
            try {
                prCollection.Clear();
                if(completeEvent.Error != null) {
                    ModernDialog.ShowMessage(Lang.msg_errCommunication,
                                      Lang.msg_errConnection,
                                      MessageBoxButton.OK
                                     );
                    LogPracy.zapiszError("p0 " + completeEvent.Error.Message);
                    MainApp.Logout(false);
                    return;
                }

                if(completeEvent._wyn == -21) {
                    ModernDialog.ShowMessage("błąd sesji, "+completeEvent._opis,
                                      Lang.msg_errConnection,
                                      MessageBoxButton.OK
                                     );
                    LogPracy.zapiszError("p1 " + Lang.msg_errSession+", "+completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }
                if(completeEvent._wyn != 1) {
                    ModernDialog.ShowMessage(
                            completeEvent._wyn.ToString() + ", " + completeEvent._opis,
                            Lang.msg_errConnection,
                            MessageBoxButton.OK
                         );
                    LogPracy.zapiszError("p2 " + completeEvent._wyn.ToString() + ", " + completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }


                if(completeEvent._odp == null) {
                    ModernDialog.ShowMessage(                        
                                        "brak danych",
                                        Lang.msg_err,
                                        MessageBoxButton.OK
                                       );
                    LogPracy.zapiszError("p brak danych");
                    MainApp.Logout(false);
                    return;
                }
       
                if(string.IsNullOrWhiteSpace(completeEvent._s2)) {
                    LogPracy.zapiszError("p brak sesji");
                    MainApp.Logout(false);
                    return;
                }
                // The session token from this reply replaces the stored one for later requests.
                MainApp.m_sesja = completeEvent._s2;
                if(string.IsNullOrWhiteSpace(completeEvent._odp))
                    LogPracy.zapiszError("lista przelewów jest pusta, grupa: " + MainApp.m_zaznaczonaGrupa.ToString());
                else {
                    LogPracy.zapiszDebug("-->" + completeEvent._odp + "<--");
                    string lista = completeEvent._odp;
                    try {
                        // The list must start with "LP#|", followed by orders separated by '|'. A
                        // reply shorter than four characters makes Substring throw, and that is
                        // logged as p4. A reply without the prefix loads nothing.
                        if(lista.Substring(0, 4) == "LP#|") {
                            lista = lista.Substring(4);
                            List<string> przelewy = new List<string>(lista.Split('|'));
                            foreach(string p in przelewy) {
                                // parsuj fills one reused scratch Przelew, so each parsed order is
                                // copied into a fresh instance. czysc resets the scratch after
                                // every item, including ones that failed to parse.
                                if(przelew.parsuj(p)) {
                                    Przelew n_przelew = new Przelew();
                                    n_przelew.kopiujZ(przelew);
                                    // Spaces are added for display only; mFilter strips them again
                                    // before comparing account numbers.
                                    n_przelew.rachNadawcy = Tools.dodajSpacje(n_przelew.rachNadawcy);
                                    prCollection.Add(n_przelew);
                                    // For example, two PLN orders of 100 and 50 leave razem for
                                    // PLN at 150.
                                    if(waluty.ContainsKey(przelew.waluta)) waluty[przelew.waluta].razem += przelew.kwota;
                                    else waluty.Add(przelew.waluta, new Kwoty(0M, przelew.kwota));
                                }
                                przelew.czysc();
                            }
                            // Group id -1 is the list of ungrouped orders. Other groups are titled
                            // as an open group or, when zamknieta is set, as a closed package,
                            // followed by the group description.
                            if(MainApp.m_zaznaczonaGrupa.id == -1) tbTytulListy.Text = Lang.msg_listaPrzelewowNiezgrupowanych;
                            else {
                                if(!MainApp.m_zaznaczonaGrupa.zamknieta) tbTytulListy.Text = Lang.msg_listaPrzelewowGrupa + " ";
                                else tbTytulListy.Text = Lang.msg_listaPrzelewowPaczka + " ";
                                tbTytulListy.Text += MainApp.m_zaznaczonaGrupa.opis;
                            }

                        }
                    }
                    catch(Exception e) {
                        LogPracy.zapiszError("p4 " + e.Message); 
                    }
                    if(prCollection.Count == 0) LogPracy.zapiszError("lista wynikowa przelewów jest pusta, grupa: " + MainApp.m_zaznaczonaGrupa.ToString());
                }
            }
            catch(Exception e) {
                ModernDialog.ShowMessage(e.Message,
                                 Lang.msg_errCommunication,
                                 MessageBoxButton.OK
                                );
                LogPracy.zapiszError("p5 " + e.Message); 
            }
            Console.WriteLine("----- deb 10 odp 2");
            // Reached after normal parsing and after an exception in the outer try, but not after
            // the early logout returns.
            trescPokaz();
            Console.WriteLine("----- deb 10 odp 3");
        }

        #endregion

        #region zdarzenia
        private void btnOdsw_Click(object sender, RoutedEventArgs e) {
            pobierzPrzelewyAS();
        }
        private void btn_szczegoly_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The details window reads the order from MainApp.m_przelew, so it is set before the
            // window opens.
            MainApp.m_przelew = ((sender as Button).DataContext as Przelew);
            // ShowDialog blocks until the details window closes, so m_przelew stays set for its
            // whole lifetime.
            OknoPrzelewu okno = new OknoPrzelewu();
            Window owner = Window.GetWindow(this);
            okno.Owner = owner;
            okno.ShowDialog();
        }
        /// <summary>
        /// Ticks only the orders that pass the current filter, then sums once.
        /// </summary>
        private void CheckBoxAll_Checked(object sender, RoutedEventArgs e) {
            czyZaznaczanie = true;
            foreach(Przelew p in pCollection) {
                p.czyZaznaczony = true; // this works
            }
            czyZaznaczanie = false;
            podsumowanie();
        }
        /// <summary>
        /// Per-row tick handler; it recomputes the footer unless a bulk tick is in progress.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            if(!czyZaznaczanie) podsumowanie();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            if(!czyZaznaczanie) podsumowanie();
        }
        private void CheckBoxAll_Unchecked(object sender, RoutedEventArgs e) {
            odznaczWszystkie();
        }
        /// <summary>
        /// Unticks every loaded order, filtered out or not. If cbWsio was ticked, assigning false
        /// raises CheckBoxAll_Unchecked, which runs this method once more nested. The inner
        /// assignment changes nothing, so the nesting stops after one level.
        /// </summary>
        private void odznaczWszystkie() {
            czyZaznaczanie = true;
            cbWsio.IsChecked = false;
            foreach(Przelew p in prCollection) {
                p.czyZaznaczony = false; // this works
            }
            czyZaznaczanie = false;
            podsumowanie();
        }
        /// <summary>
        /// Returns false only when the operator has no certificates or picks none; every other path
        /// returns true. A signature of ten characters or fewer is dropped without any message.
        /// </summary>
        private bool podpiszPrzelew(string p_id_lista, string doPodpisu, bool czyWszystkiezGrupy) {
            string lista = "";
            string sesja = "";
            string podpis = "";
            if(MainApp.CurrentProfile.tListaCertow.Count() == 0) {
                ModernDialog.ShowMessage(
                    "Operator nie ma przypisanych żadnych certyfikatów.",
                    Lang.msg_errSign,
                    MessageBoxButton.OK
                    );
                return false;
            }
            CertBankowy wybrany = tools.wybierzCert(MainApp.CurrentProfile.tListaCertow);
            if(wybrany == null) {
                ModernDialog.ShowMessage(
                    Lang.msg_noCert,
                    Lang.msg_errSign,
                    MessageBoxButton.OK
                    );
                return false;
            }

            podpis = tools.podpisz(wybrany, doPodpisu);
            
            if(podpis.Length > 10) {
                try {
                    // The payload is "ids#snNoe#signature", e.g. "12,15#" followed by the
                    // certificate's snNoe, then "#" and the signature text.
                    string p21 = p_id_lista + "#" + wybrany.snNoe + "#" + podpis;
                    if(MainApp.SubmitSignature(22, p21, out lista, out sesja)) {
                        // Only a returned sesja of "ok" counts as success. If every loaded order
                        // was signed, the page goes to the aggregated view; otherwise it reloads
                        // the remaining list.
                        if(sesja == "ok") {
                            ModernDialog.ShowMessage(Lang.msg_przelewOk,
                                "OK",
                                MessageBoxButton.OK
                               );
                            if(czyWszystkiezGrupy) {
                                BBCodeBlock b = new BBCodeBlock();
                                try { b.LinkNavigator.Navigate(new Uri("/Pages/WidokZagregowany.xaml", UriKind.Relative), this); }
                                catch(Exception) { }
                            }
                            else pobierzPrzelewyAS();

                        }
                        else ModernDialog.ShowMessage(Lang.msg_przelewNieOk,
                                Lang.msg_errSign,
                                MessageBoxButton.OK
                               );
                    }
                }
                catch(Exception e) {
                    ModernDialog.ShowMessage(e.Message,
                                 Lang.msg_errSign,
                                 MessageBoxButton.OK
                                );
                }

            }
            return true;
        }
        /// <summary>
        /// Walks the full prCollection and builds a comma-separated id list, e.g. ids 12 and 15
        /// give "12,15". It also concatenates each ticked order's ToStrDoPodpisu text in the same
        /// order, to be signed.
        /// </summary>
        private void btn_PodpiszZaznaczone_Click(object sender, RoutedEventArgs e) {
            string idLIst = "";
            string doPodpisu = "";
            int lWybranych = 0;
            bool czyWszystkiezGrupy = false;
            foreach(Przelew p in prCollection) {
                if(p.czyZaznaczony) {
                    if(idLIst != "") idLIst += ",";
                    idLIst += p.id.ToString();
                    doPodpisu += p.ToStrDoPodpisu();
                    lWybranych++;
                }
            }

            Console.WriteLine("prc--> " + prCollection.Count());
            Console.WriteLine("pco--> " + lWybranych);
            // Compares against every loaded order, not the filtered view, to decide whether the
            // whole group was signed.
            if(lWybranych >= prCollection.Count()) czyWszystkiezGrupy = true;
            // Nothing is sent when no order is ticked, even though the count check above is then
            // true for an empty list.
            if(idLIst.Length > 0) podpiszPrzelew(idLIst, doPodpisu, czyWszystkiezGrupy);
        }

        #endregion

        /// <summary>
        /// First zeroes ile for every currency, then adds the amount of each ticked, visible order
        /// to its currency. Every currency loaded in the response is listed, even when nothing in
        /// it is ticked.
        /// </summary>
        private void podsumowanie() {
            int l = 0;
            string s;
            foreach(KeyValuePair<string, Kwoty> k in waluty) {
                k.Value.ile = 0;
            }
            foreach(Przelew p in pCollection) {
                if(p.czyZaznaczony) {
                    if(waluty.ContainsKey(p.waluta)) waluty[p.waluta].ile += p.kwota;
                    l++;
                }
            }
            s = "";
            foreach(KeyValuePair<string, Kwoty> k in waluty) {
                s += k.Value.ToString() + " " + k.Key + "    ";
            }
            // Shows ticked against visible orders, e.g. "2 / 5". The second footer lists each
            // currency's Kwoty text and code, separated by four spaces.
            tbStopka.Text = l.ToString() + " / " + pCollection.Count.ToString();
            tbStopka2.Text = s;
        }

       
    }
}
