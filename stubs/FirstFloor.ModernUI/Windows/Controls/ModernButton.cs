// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>A plain Button; IconData and EllipseDiameter are stored but not drawn.</summary>
    public class ModernButton : Button
    {
        public static readonly DependencyProperty IconDataProperty =
            DependencyProperty.Register("IconData", typeof(Geometry), typeof(ModernButton));

        public static readonly DependencyProperty EllipseDiameterProperty =
            DependencyProperty.Register("EllipseDiameter", typeof(double), typeof(ModernButton),
                new PropertyMetadata(22.0));

        public Geometry IconData
        {
            get { return (Geometry)GetValue(IconDataProperty); }
            set { SetValue(IconDataProperty, value); }
        }

        public double EllipseDiameter
        {
            get { return (double)GetValue(EllipseDiameterProperty); }
            set { SetValue(EllipseDiameterProperty, value); }
        }
    }
}
