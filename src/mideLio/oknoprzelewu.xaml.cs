/*
 * Declares a ModernWindow whose constructor only loads its XAML-defined layout and adds no
 * behaviour in code.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace mideLio
{
    /// <summary>
    /// Interaction logic for OknoPrzelewu.xaml
    /// </summary>
    public partial class OknoPrzelewu : ModernWindow
    {
        public OknoPrzelewu()
        {
            InitializeComponent();
        }
    }
}
