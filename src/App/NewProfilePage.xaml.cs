/*
 * Page that binds to itself to show a label string and, when its button is clicked, navigates to
 * the D panel, showing any navigation exception in a dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    using FirstFloor.ModernUI.Windows.Controls;

    public sealed partial class NewProfilePage : UserControl
    {


        public NewProfilePage()
        {
            InitializeComponent();
            // Setting DataContext to the page itself lets the XAML bind directly to the wersja
            // property.
            DataContext = this;
        }

        public string wersja
        {
            get
            {
                // Joins the fixed "lb_wer" prefix with MainApp.Config.Version read at binding
                // time, so Config must already be loaded.
                return "lb_wer" + MainApp.Config.Version.ToString();
            }
        }

        private void btn_NowyProfil_Click(object sender, RoutedEventArgs e)
        {
            BBCodeBlock bbcn = new BBCodeBlock();
            try
            {
                // The target frame is whatever FrameTarget.TargetFrame holds at click time; an
                // empty string is passed unchanged.
                bbcn.LinkNavigator.Navigate(new Uri("/Panels/D.xaml", UriKind.Relative), this, FrameTarget.TargetFrame);
            }
            catch (Exception exc)
            {
                ModernDialog.ShowMessage(MainApp.WyjatekKomunikat(exc), mideLio.Languages.Lang.msg_err, MessageBoxButton.OK, OwnerWindowHolder.OwnerWindow);
            }
        }
    }
}
