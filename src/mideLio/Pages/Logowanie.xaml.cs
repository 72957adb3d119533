/*
 * Login page: lists saved profiles four at a time, lets the user pick one, hashes the typed
 * password and sends a signed login request whose reply arrives in czyZalogowanyAS_Odp. The
 * constructor clears the global session state, then the Loaded handler runs initOkna, which calls
 * ustawPaneleProfili, which may call wybierzProfil to preselect a panel. The paging offset
 * pr_Shift and the selected-profile copy pp are shared by all these steps. On a successful reply,
 * session and profile data move into MainApp and the main window is replaced. On any failed reply,
 * trescPokaz re-enables the form.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using App;

namespace mideLio.Pages
{
    public partial class Logowanie : UserControl
    {
        /// <summary>
        /// Total number of configured profiles, refreshed by initOkna and ustawPaneleProfili;
        /// wybierzProfil clamps its argument to it.
        /// </summary>
        int pr_Ilosc = 0;
        /// <summary>
        /// Index of the profile shown in panel 1. It is changed one step at a time by the Next/Prev
        /// buttons and written back to MainApp.m_lastShift after a successful login, so the next
        /// login page opens on the same page.
        /// </summary>
        int pr_Shift = MainApp.m_lastShift;
        /// <summary>
        /// Working copy of the selected profile; it becomes MainApp.CurrentProfile only after the
        /// server accepts the login.
        /// </summary>
        Profil pp = new Profil();
        Tools tools = new Tools();

        public Logowanie()
        {
            InitializeComponent();

            // When the page is shown inside the window named "oknoDrugie", it sends request 13
            // with a handler that does nothing and swaps back to OknoPierwsze. The log line must
            // run before CurrentProfile.Clear below, or it would lose the profile name.
            if (MainApp.Current.MainWindow.Name == "oknoDrugie")
            {
                MainApp.SendProfileRequest(13, "", czyWylogowanyAS_Odp);
                OknoPierwsze np = new OknoPierwsze();
                Application.Current.MainWindow.Close();
                np.Show();
                Application.Current.MainWindow = np;
                LogPracy.zapiszOk(MainApp.CurrentProfile.Name + " wylogowany");
            }

            MainApp.CurrentAction = "";
            MainApp.czyZalogowany = false;
            MainApp.m_zaznaczonaGrupa.czysc();
            MainApp.m_sesja = "";
            MainApp.CurrentProfile.Clear();

            // Only the button for the other language is shown.
            if (MainApp.Language == "pl")
            {
                btnLangEn.Visibility = System.Windows.Visibility.Visible;
                btnLangPl.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                btnLangEn.Visibility = System.Windows.Visibility.Collapsed;
                btnLangPl.Visibility = System.Windows.Visibility.Visible;
            }

            // Panels and paging buttons stay hidden until ustawPaneleProfili fills them.
            st1.Visibility = System.Windows.Visibility.Hidden;
            st2.Visibility = System.Windows.Visibility.Hidden;
            st3.Visibility = System.Windows.Visibility.Hidden;
            st4.Visibility = System.Windows.Visibility.Hidden;
            btnPrev.Visibility = System.Windows.Visibility.Hidden;
            btnNext.Visibility = System.Windows.Visibility.Hidden;
        }


        private void stronaLogowania_Loaded(object sender, RoutedEventArgs e)
        {
            initOkna();
            trescPokaz();
            tbP1.Focus();
        }
        private void initOkna() 
        {
            pr_Ilosc = MainApp.Config.profile.Count();
            // With no profiles it navigates to the start page. ustawPaneleProfili still runs but
            // returns early because pl_ilosc is below 1.
            if (pr_Ilosc < 1) 
            {
                BBCodeBlock bb = new BBCodeBlock(); ;
                try
                {   //pane logowania
                    bb.LinkNavigator.Navigate(new Uri("/Pages/StronaStartowa.xaml", UriKind.Relative), this, null);
                }
                catch (Exception) 
                {
                }
            }

            ustawPaneleProfili();

            LogPracy.trybDebug = false;
        }
        private void ustawPaneleProfili()
        {
            string st_name="",btn_name="",tb_name="";
            int pl_ilosc = 0, akt = 0;
            string gg = "";
    
            btnPrev.Visibility = System.Windows.Visibility.Hidden;
            btnNext.Visibility = System.Windows.Visibility.Hidden;
            st1.Visibility = System.Windows.Visibility.Hidden;
            st2.Visibility = System.Windows.Visibility.Hidden;
            st3.Visibility = System.Windows.Visibility.Hidden;
            st4.Visibility = System.Windows.Visibility.Hidden;
            st1.Background = Brushes.Transparent;
            st2.Background = Brushes.Transparent;
            st3.Background = Brushes.Transparent;
            st4.Background = Brushes.Transparent;
    
            try
            {
                pr_Ilosc = MainApp.Config.profile.Count();
                // Panels to fill are the profiles left after the offset, capped at 4. For example,
                // 7 profiles with shift 2 gives 5, which is capped to 4; Next shows because 5 > 4
                // and Prev because the shift is above 0. With shift 3 it gives 4 and Next stays
                // hidden.
                pl_ilosc = pr_Ilosc - pr_Shift;
                if (pl_ilosc > 4) pl_ilosc = 4;
                if (pl_ilosc < 1) return;
    
                if (pr_Ilosc-pr_Shift > 4) btnNext.Visibility = System.Windows.Visibility.Visible;
                if (pr_Shift > 0) btnPrev.Visibility = System.Windows.Visibility.Visible;
    
                if (pp.Uid == "") gg = MainApp.m_lastProfUid;
                // The panel to highlight is the current selection, or, when nothing is selected
                // yet, the profile used at the last successful login.
                gg = pp.Uid == "" ? MainApp.m_lastProfUid : pp.Uid;
                // With nothing to highlight and on the first page, panel 1 is preselected.
                if(gg=="" && pr_Shift==0) akt = 1;
    
                // Panel i (1-based) shows profile i+pr_Shift-1, so with shift 2, panel 1 shows
                // profile[2].
                for (int i = 1; i <= pl_ilosc; i++)
                {
                    st_name = "st" + i.ToString();
                    btn_name = "btn" + i.ToString();
                    tb_name = "tb" + i.ToString();
    
                    // Controls are found by the names st1..st4, tb1..tb4 and btn1..btn4; a name
                    // that is not found is skipped.
                    StackPanel st; st = (StackPanel)this.FindName(st_name);
                    if (st != null) st.Visibility = System.Windows.Visibility.Visible;
                    TextBlock tb; tb = (TextBlock)this.FindName(tb_name);
                    if (tb != null) tb.Text = MainApp.Config.profile[i+pr_Shift-1].Name;
                    ModernButton mb; mb = (ModernButton)this.FindName(btn_name);
                    if (mb != null) mb.ToolTip = MainApp.Config.profile[i+pr_Shift-1].Description;
    
                    if(gg != "")
                    { 
                        // akt ends as the last visible panel whose Uid equals gg. If the
                        // remembered profile is not on this page, nothing is selected.
                        if(MainApp.Config.profile[i+pr_Shift-1].Uid== gg) akt = i;
                    }
                }

                if (akt > 0) wybierzProfil(akt);

            }
            catch(Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Languages.Lang.msg_errSign, MessageBoxButton.OK);
                LogPracy.zapiszError("ustawianie profili: " + ex.Message);
            }
        }
        /// <summary>
        /// Takes a 1-based panel number. The password box and pp are cleared first, so a password
        /// typed for one profile is never sent with another.
        /// </summary>
        private void wybierzProfil(int i)
        {
            string st_name = "";
            
            tbP1.Password = "";
            pp.Clear();

            // Clamped to 1..pr_Ilosc; a button Tag that fails to parse arrives as 0 and becomes 1.
            if(i>pr_Ilosc) i = pr_Ilosc;
            if (i < 1) i = 1;
            
            st_name = "st" + i.ToString();
            st1.Background = Brushes.Transparent;
            st2.Background = Brushes.Transparent;
            st3.Background = Brushes.Transparent;
            st4.Background = Brushes.Transparent;
            try
            {
                // pp keeps a copy of the chosen profile; MainApp.CurrentProfile is filled only after
                // a successful login.
                pp.CopyFrom(MainApp.Config.profile[i+pr_Shift-1]);
                tbOpis.Text = pp.Description + "    " + pp.nazwaBanku;

                StackPanel st; st = (StackPanel)this.FindName(st_name);
                // All panels were reset to transparent above, so only the chosen one ends up light
                // grey.
                if (st != null) st.Background = new SolidColorBrush(Color.FromArgb(255, 228, 228, 228));
            }
            catch(Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Languages.Lang.msg_errSign, MessageBoxButton.OK);
                LogPracy.zapiszError("ustawianie profili: " + ex.Message);
            }
            tbP1.Focus();
        }
    
        private void btnStN_Click(object sender, RoutedEventArgs e)
        {
            BBCodeBlock bb = new BBCodeBlock();
            try
            {   //pane logowania
                bb.LinkNavigator.Navigate(new Uri("/Pages/NowyProfil.xaml", UriKind.Relative), this, null);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// The panel number comes from the button's Tag string; TryParse leaves idx at 0 on
        /// failure.
        /// </summary>
        private void btnProfil_Click(object sender, RoutedEventArgs e)
        {
            int idx = 0;

            string btn_name = (string)(sender as ModernButton).Tag;
            int.TryParse(btn_name, out idx);
            
            wybierzProfil(idx);
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Moves by one profile, not a whole page; e.g. shift 0 shows profiles 0..3, shift 1
            // shows 1..4. The buttons are visible only when a move is possible, which keeps the
            // shift in range. pp is kept, so the highlight follows the chosen profile.
            pr_Shift++;
            ustawPaneleProfili();
        }
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            pr_Shift--;
            ustawPaneleProfili();
        }
        /// <summary>
        /// Switches between "pl" and "en", then rebuilds the first window so the new language is
        /// applied.
        /// </summary>
        private void btnLang_Click(object sender, RoutedEventArgs e)
        {
            if (MainApp.Language == "pl")
            {
                MainApp.SetLanguage("en");
            }
            else
            {
                MainApp.SetLanguage("pl");
            }
            OknoPierwsze np = new OknoPierwsze();
            Application.Current.MainWindow.Close();
            np.Show();
            Application.Current.MainWindow = np;
        }

        private void btn_Dalej_Click(object sender, RoutedEventArgs e)
        {
            akcja_dalej();
        }
        /// <summary>
        /// Return in the bound control acts like the Dalej button.
        /// </summary>
        private void EnterKeyEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                akcja_dalej();
            }
        }
        private static bool SprCertSerwera(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certSerwera, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when there are no SSL policy errors at all.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        private void akcja_dalej()
        {
            // Requires a selected profile with Code and Uid of at least 5 characters and a
            // non-empty Name. pp is cleared before any selection, so this check fails then.
            if (pp.Code.Length < 5 || pp.Uid.Length < 5 || pp.Name.Length < 1)
            {
                ModernDialog.ShowMessage(Languages.Lang.msg_zlyProfil2, Languages.Lang.msg_errLogin, MessageBoxButton.OK);
                return;
            }

            string r = tbP1.Password;
            if (r != "")
            {
                // The password is sent as Base64 of the SHA-512 digest of its UTF-8 bytes: 64
                // bytes, which gives 88 characters.
                System.Security.Cryptography.HashAlgorithm algorithm = System.Security.Cryptography.SHA512.Create();
                byte[] data = algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(r));
                r = Convert.ToBase64String(data);

                zaloguj(r);
            }
            else ModernDialog.ShowMessage(Languages.Lang.msg_podajHaslo, Languages.Lang.msg_errLogin, MessageBoxButton.OK);
        }
        private void zaloguj(string pass)
        {
            // Hides the form and shows the progress indicator; grWszystko is disabled so no second
            // request starts while waiting.
            trescUkryj();
            string cA = MainApp.czyAntywirus ? "1" : "0";
            string dp = pass + "|1.1.3.2|" + cA;
            // Request 12 is signed with pp's data. When sending fails, no reply will arrive, so
            // the form is restored here.
            if (!MainApp.SendSignedRequest(pp, 12, dp, czyZalogowanyAS_Odp))
            {
                ModernDialog.ShowMessage(Languages.Lang.msg_errCommunication, Languages.Lang.msg_err, MessageBoxButton.OK);
                trescPokaz();
            }
        }

        /// <summary>
        /// Checks the reply in order: a transport error, result -21, result -103, then any result
        /// other than 1. Each case restores the form, reports the problem and returns; only result
        /// 1 continues.
        /// </summary>
        void czyZalogowanyAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent)
        {
            LogPracy.zapiszOk("odpAS begin");

            try
            {
                if (completeEvent.Error != null)
                {
                    trescPokaz();
                    ModernDialog.ShowMessage(Languages.Lang.msg_errCommunication, Languages.Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("zapAS1 bład: " + completeEvent.Error.Message);
                    return;
                }

                if (completeEvent._wyn == -21)
                {
                    trescPokaz();
                    ModernDialog.ShowMessage(Languages.Lang.msg_errSession + ", " + completeEvent._opis, Languages.Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("zapAS2 błąd sesji (-21)");
                    return;
                }
                if (completeEvent._wyn == -103)
                {
                    trescPokaz();
                    // On -103 the user may delete the profile locally; the panels are then rebuilt
                    // without it.
                    if (ModernDialog.ShowMessage(Languages.Lang.msg_brakProfilu, Languages.Lang.msg_errLogin, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        tools.prof_usun(pp.Uid);
                        pp.Clear();
                        initOkna();
                        trescPokaz();
                        System.Windows.Input.Keyboard.Focus(tbP1);
                    }
                    LogPracy.zapiszError("zapAS3 brak profilu (-103)");
                    return;
                }
                if (completeEvent._wyn != 1)
                {
                    trescPokaz();
                    ModernDialog.ShowMessage(completeEvent._wyn.ToString() + ", " + completeEvent._opis, Languages.Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("zapAS4 bład, wyn " + completeEvent._wyn.ToString() + ", " + completeEvent._opis);
                    return;
                }
                
                Console.WriteLine("------------------ opis: " + completeEvent._opis);
                Console.WriteLine("------------------  odp: " + completeEvent._odp);

                string kL = "";
                string opisLog = "";
                string[] ent;
                string jednostki = "";
                string rachunki = "";
                int an = 0;

                // The session token is _s2. The profile is copied into CurrentProfile before pp is
                // cleared, and its Uid and page offset are remembered for the next login page.
                MainApp.m_sesja = completeEvent._s2;
                MainApp.CurrentProfile.CopyFrom(pp);
                MainApp.m_lastProfUid = pp.Uid;
                MainApp.m_lastShift = pr_Shift;
                pp.Clear();
                MainApp.czyZalogowany = true;
            
                try 
                {
                    // _opis is '#'-separated: [0] the certificate list, [1] a unit key kL, [2]
                    // tKlient, [3] a message shown to the user, and an optional [4] wersjaNOE (0
                    // if not an integer). With fewer than 4 fields the index throws, and fields
                    // already assigned stay set.
                    ent = (completeEvent._opis).Split('#');
                    MainApp.CurrentProfile.zaladujListeCertow(ent[0]);
                    MainApp.CurrentProfile.tKlient = ent[2];
                    kL = ent[1];
                    opisLog = ent[3];
                    if (ent.Count() > 4)
                    {
                        MainApp.wersjaNOE = int.TryParse(ent[4],out an) ? an : 0;
                    }
                }
                catch { }

                if(opisLog.Length>0) ModernDialog.ShowMessage(opisLog, "Informacja z Banku", MessageBoxButton.OK);

                try 
                { 
                    // Fields 1, 2 and 3 of _odp are read with '|' as the separator. A non-empty
                    // field 2 is the unit list, and field 3 holds accounts.
                    jednostki = Tools.entry(2, completeEvent._odp, '|');
                    if (jednostki.Length > 0)
                    {
                        MainApp.CurrentProfile.tListaJednostek = jednostki.TrimEnd('#');

                        opisLog = Tools.entry(1, completeEvent._odp, '|');

                        rachunki = Tools.entry(3, completeEvent._odp, '|');
                        if (rachunki.Length > 0)
                        {
                            // Each account entry is "index,a,b" and is added only when index > 0.
                            // A malformed entry is skipped on its own without stopping the loop.
                            ent = rachunki.Split('#');
                            foreach(string rach_x in ent)
                            {
                                try 
                                { 
                                    string[] enKom = rach_x.Split(',');
                                    int indeks = Convert.ToInt32(enKom[0]);
                                    if (indeks > 0) MainApp.CurrentProfile.tListaRach.Add(new Rachunek(indeks, enKom[1], enKom[2]));
                                }
                                catch { }
                            }
                        }

                    }
                    else
                    {
                        // Without a unit list, the whole _odp is searched for the unit keyed by
                        // kL.
                        opisLog = completeEvent._odp;
                    }
                         
                        // With no unit list, Unit is the second field of the entry whose first
                        // field equals kL. Otherwise it is the second field of the last entry
                        // flagged "1" in its third field; e.g. "A,U1,0#B,U2,1" gives U2.
                        if (MainApp.CurrentProfile.tListaJednostek == "")
                        {
                            ent = opisLog.Split('#');
                            foreach(string jedn_x in ent)
                            {
                                try { 
                                    string[] enKom = jedn_x.Split(',');
                                    if (enKom[0] == kL) MainApp.CurrentProfile.Unit = enKom[1];
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            ent = MainApp.CurrentProfile.tListaJednostek.Split('#');
                            foreach(string jedn_x in ent)
                            {
                                try
                                {
                                    string[] enKom = jedn_x.Split(',');
                                    if (enKom[2] == "1") MainApp.CurrentProfile.Unit = enKom[1];
                                }
                                catch { }
                            }
                            // Fallback when no entry is flagged: splitting the whole list on ','
                            // makes index 1 the second field of the first entry; e.g.
                            // "A,U1,0#B,U2,0" gives U1.
                            if (MainApp.CurrentProfile.Unit == "")
                            {
                                try
                                {
                                    string[] enKom = MainApp.CurrentProfile.tListaJednostek.Split(',');
                                    MainApp.CurrentProfile.Unit = enKom[1];
                                }
                                catch { }
                            }
                        }
                }
                catch { }
    
                // Replaces the login window with OknoDrugie; logging out later brings this page
                // back inside it.
                OknoDrugie nd = new OknoDrugie();
                Application.Current.MainWindow.Close();
                nd.Show();
                Application.Current.MainWindow = nd;
                LogPracy.zapiszOk(MainApp.CurrentProfile.Name + " zalogowany poprawnie");
            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Languages.Lang.msg_errConnection, MessageBoxButton.OK);
                LogPracy.zapiszError("odpASl " + ex.Message);
            }

            // Reached after success or a caught exception; the early returns above call trescPokaz
            // themselves.
            trescPokaz();
        }
        /// <summary>
        /// The reply to the logout request is ignored.
        /// </summary>
        void czyWylogowanyAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent)
        {
        }

        private void trescPokaz()
        {
            logPanel.Visibility = System.Windows.Visibility.Visible;
            prog1.Visibility = System.Windows.Visibility.Collapsed;
            grWszystko.IsEnabled = true;
        }
        private void trescUkryj()
        {
            logPanel.Visibility = System.Windows.Visibility.Collapsed;
            prog1.Visibility = System.Windows.Visibility.Visible;
            grWszystko.IsEnabled = false;
        }
    }
}
