/*
 * Start page whose new-profile button sends the hosting Modern UI frame to the NowyProfil page and
 * shows a dialog if navigation throws.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace mideLio.Pages
{
    /// <summary>
    /// Interaction logic for StronaStartowa.xaml
    /// </summary>
    public partial class StronaStartowa : UserControl
    {
        public StronaStartowa()
        {
            InitializeComponent();
        }

        private void btn_NowyProfil_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This BBCodeBlock is used only to reach its LinkNavigator.
            BBCodeBlock bbCodeBlock = new BBCodeBlock();
            try
            {

                // Passing this control as the source lets the navigator find the frame hosting it.
                bbCodeBlock.LinkNavigator.Navigate(new Uri("/Pages/NowyProfil.xaml", UriKind.Relative), this, null);
            }
            catch (Exception err)
            {
                // A navigation exception is shown to the user instead of escaping the click
                // handler.
                ModernDialog.ShowMessage(err.Message, FirstFloor.ModernUI.Resources.NavigationFailed, System.Windows.MessageBoxButton.OK);
            }

        }
    }
}
