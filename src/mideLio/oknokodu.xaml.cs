/*
 * Window that stores the passed code in the static kod and then loads /Pages/pgKod.xaml as its
 * content. kod is shared by all instances, so opening another window replaces it.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace mideLio
{
    /// <summary>
    /// Interaction logic for OknoKodu.xaml
    /// </summary>
    public partial class OknoKodu : ModernWindow
    {
        public static string kod = "";

        public OknoKodu(string _kod)
        {
            InitializeComponent();
            kod = _kod;
            base.ContentSource = new Uri("/Pages/pgKod.xaml", UriKind.Relative);

        }
    }
}
