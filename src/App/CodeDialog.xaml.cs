/*
 * Window that stores the code passed to its constructor in the static Code field, then navigates
 * its content to a page whose relative URI comes from the string table.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
    /// <summary>
    /// Interaction logic for CodeDialog.xaml
    /// </summary>
    public partial class CodeDialog : ModernWindow
    {
        static public string Code = "";
        public CodeDialog(string k)
        {
            InitializeComponent();
            // Code is static, so each new dialog overwrites the value left by any earlier one, and
            // pages can read it without a reference to the window.
            Code = k;
            ContentSource = new Uri(StringConstants.Get(12411), UriKind.Relative);
        }
    }
}
