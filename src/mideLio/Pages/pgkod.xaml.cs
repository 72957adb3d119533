/*
 * Shows OknoKodu.kod in a text box that takes focus on load. The OK button resets the idle timer
 * and closes whichever window hosts this page.
 */
using System.Windows;
using System.Windows.Controls;
using App;

namespace mideLio.Pages
{
    public partial class pgKod : UserControl
    {
        public pgKod()
        {
            InitializeComponent();
            tbKod.Text = OknoKodu.kod;
        }

        private void pgKod_Loaded(object sender, RoutedEventArgs e)
        {
            tbKod.Focus();
        }
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            zamknij();
        }

        private void zamknij()
        {
            MainApp.ResetIdleTimer();
            Window win_this = Window.GetWindow(this);
            win_this.Close();
        }
    }
}
