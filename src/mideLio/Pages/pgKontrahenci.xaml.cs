/*
 * Lists the counterparty groups fetched from the server and lets the user open one. Navigating to
 * the page or pressing refresh calls pobierzGrupyKontrahAS. That method hides the content behind
 * prog1, clears grCollection and sends profile request 25, with pobierzGrupyKontrahAS_Odp as the
 * completion handler. The handler checks the reply, stores the returned session in MainApp.m_sesja
 * and parses the '|'-separated payload into grCollection, which is bound to DGgrupy. It then calls
 * trescPokaz, which shows the content again or moves to WidokZagregowany when no group was loaded.
 * Choosing a group copies it into the shared MainApp.m_zaznaczonaGrupaKontrah and navigates to
 * pgKontrahenciGrupa.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.ObjectModel;
using mideLio.Languages;
using FirstFloor.ModernUI.Windows;
using App;

namespace mideLio.Pages
{
    /// <summary>
    /// Interaction logic for pgKontrahenci.xaml
    /// </summary>
    public partial class pgKontrahenci : UserControl, IContent
    {
        /// <summary>
        /// Each navigation to the page starts a fresh load, so coming back to it rebuilds the group
        /// list from the server.
        /// </summary>
        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e)
        {
            Console.WriteLine("-- pgKontrah OnNavigatedTo");
            pobierzGrupyKontrahAS();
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


        /// <summary>
        /// Bound to DGgrupy in the constructor. It is cleared when a load starts and again in the
        /// response handler, so it holds only the groups from the latest reply.
        /// </summary>
        private ObservableCollection<GrupaKontrah> grCollection = new ObservableCollection<GrupaKontrah>();

        public pgKontrahenci()
        {
            InitializeComponent();
            tbNaglowek.Text = MainApp.CurrentProfile.tKlient + "  |  " + MainApp.CurrentProfile.Unit;
            DGgrupy.DataContext = grCollection;
        }

        /// <summary>
        /// Ends each load that reaches it. It restarts the idle timer and swaps prog1 for the
        /// content panel. When grCollection is empty it navigates to WidokZagregowany, and because
        /// the collection is cleared before each request, the not-logged-in and failed-send paths
        /// also end with that navigation.
        /// </summary>
        private void trescPokaz()
        {
            MainApp.ResetIdleTimer();
            prog1.Visibility = Visibility.Collapsed;
            spWszystko.Visibility = Visibility.Visible;

            if (grCollection.Count == 0)
            {
                // The BBCodeBlock is created only to reach its LinkNavigator. Any navigation
                // exception is swallowed and the page stays where it is.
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

        private void trescUkryj()
        {
            spWszystko.Visibility = Visibility.Collapsed;
            prog1.Visibility = Visibility.Visible;
        }

        #region KLIKANIE W BUTTONY ...

        /// <summary>
        /// prog1 is visible while a request is pending (see trescUkryj), so refresh clicks are
        /// ignored until the previous load has finished.
        /// </summary>
        private void btnOdsw_Click(object sender, RoutedEventArgs e)
        {
            if (prog1.Visibility == Visibility.Collapsed) pobierzGrupyKontrahAS();
        }
        #endregion



        #region POBIERANIE DANYCH Z SERWERA , ODPOWIEDŹ SERWERA
        /// <summary>
        /// Returns false only on the not-logged-in path. The server reply arrives later in
        /// pobierzGrupyKontrahAS_Odp, which is what shows the content again after a sent request.
        /// </summary>
        private bool pobierzGrupyKontrahAS()
        {
            try
            {
                trescUkryj();
                grCollection.Clear();

                if (!MainApp.czyZalogowany)
                {
                    ModernDialog.ShowMessage(Lang.msg_wymaganeLogowanie, Lang.msg_err, MessageBoxButton.OK);
                    trescPokaz();
                    return false;
                }

                // Request 25 is sent with an empty parameter. A false result means the request was
                // not sent, so the content is shown again here.
                if (!MainApp.SendProfileRequest(25, "",
                    new MainApp.ProfileCompletedHandler(pobierzGrupyKontrahAS_Odp)))
                {
                    ModernDialog.ShowMessage(Lang.msg_errCommunication + "", Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("kg bład komunikacji ");
                    trescPokaz();
                };

            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Lang.msg_errCommunication + "", MessageBoxButton.OK);
                LogPracy.zapiszError("kg01 " + ex.Message);
            }
            return true;
        }


        /// <summary>
        /// Checks run in a fixed order: transport error, result -21, any result other than 1, null
        /// payload, then blank _s2. Each failure logs out and returns without calling trescPokaz.
        /// Only when all pass is the new session stored and the payload parsed.
        /// </summary>
        private void pobierzGrupyKontrahAS_Odp(object sender, mideLio.CYLETOR.proxCompletedEventArgs completeEvent)
        {
            LogPracy.zapiszDebug("op2 ASodp");
            Przelew przelew = new Przelew();
            try
            {
                grCollection.Clear();
                GrupaKontrah cc = new GrupaKontrah();
                if (completeEvent.Error != null)
                {
                    ModernDialog.ShowMessage(Lang.msg_errCommunication, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("kg0 " + completeEvent.Error.Message);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._wyn == -21)
                {
                    ModernDialog.ShowMessage("błąd sesji, " + completeEvent._opis, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("kg1 " + Lang.msg_errSession + ", " + completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._wyn != 1)
                {
                    ModernDialog.ShowMessage(completeEvent._wyn.ToString() + ", " + completeEvent._opis, Lang.msg_errConnection, MessageBoxButton.OK);
                    LogPracy.zapiszError("kg2 " + completeEvent._wyn.ToString() + ", " + completeEvent._opis);
                    MainApp.Logout(false);
                    return;
                }

                if (completeEvent._odp == null)
                {
                    ModernDialog.ShowMessage("brak danych", Lang.msg_err, MessageBoxButton.OK);
                    LogPracy.zapiszError("kg brak danych");
                    MainApp.Logout(false);
                    return;
                }

                if (string.IsNullOrWhiteSpace(completeEvent._s2))
                {
                    LogPracy.zapiszError("kg brak sesji");
                    MainApp.Logout(false);
                    return;
                }

                //odśwież sesję
                MainApp.m_sesja = completeEvent._s2;
                // A blank payload is only logged, not treated as an error. trescPokaz then finds
                // grCollection empty and leaves the page.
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
                            // "|A|B" becomes "A|B" and yields the entries "A" and "B".
                            if (str.Substring(0, 1) == "|") str = str.Substring(1);
                            List<string> lista = new List<string>(str.Split('|'));
                            foreach (string przelewStr in lista)
                            {
                                // cc is a reusable probe. Its parsuj result decides whether the
                                // entry is kept, a fresh GrupaKontrah is built from the same
                                // string for the list, and czysc resets the probe for the next
                                // entry.
                                if (cc.parsuj(przelewStr)) grCollection.Add(new GrupaKontrah(przelewStr));
                                cc.czysc();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while parsing stops the loop, but the groups already added
                        // stay in the list and the page is still shown.
                        LogPracy.zapiszError("kg4 " + ex.Message);
                    }
                    if (grCollection.Count == 0) LogPracy.zapiszError("lista grup kontrahentów jest pusta");
                }
            }
            catch (Exception ex)
            {
                ModernDialog.ShowMessage(ex.Message, Lang.msg_errCommunication + "", MessageBoxButton.OK);
                LogPracy.zapiszError("kg5 " + ex.Message);
            }
            //odblokuj pozostałe strony
            trescPokaz();
        }
        #endregion


        #region szczegóły kontrahenta
        private void btn_szczegoly_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's DataContext is the group of its row. A sender that is not a Button
                // throws here, and the outer catch logs it.
                GrupaKontrah grCzynnosci = (sender as Button).DataContext as GrupaKontrah;
                if (grCzynnosci == null)
                {
                    LogPracy.zapiszError("nieokreślona grupa kontrahentów");
                    return;
                }

                // This copy must happen before navigating, because pgKontrahenciGrupa reads this
                // shared object in its constructor and sends its id as the request parameter.
                MainApp.m_zaznaczonaGrupaKontrah.kopiujZ(grCzynnosci);

                BBCodeBlock lnkDalej = new BBCodeBlock();
                try
                {
                    lnkDalej.LinkNavigator.Navigate(new Uri("/Pages/pgKontrahenciGrupa.xaml", UriKind.Relative), this);
                }
                catch (Exception ex)
                {
                    LogPracy.zapiszError("błąd nawigacji do okna kontrahentów " + ex.Message);
                }

            }
            catch (Exception ex)
            {
                LogPracy.zapiszError("błąd wyświetlenia grupy kontrahentów " + ex.Message);
            }
        }
        #endregion
    }
}
