/*
 * Window that only loads its XAML-defined layout and holds no logic or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Management;

using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
    public partial class GroupWindow : ModernWindow
    {
        public GroupWindow()
        {
            InitializeComponent();
        }
    }
}
