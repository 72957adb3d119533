// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>A plain TextBlock; callers use it only for its LinkNavigator.</summary>
    public class BBCodeBlock : TextBlock
    {
        public BBCodeBlock()
        {
            LinkNavigator = new DefaultLinkNavigator();
        }

        public ILinkNavigator LinkNavigator { get; set; }
    }

    public interface ILinkNavigator
    {
        void Navigate(Uri uri, FrameworkElement source, string parameter = null);
    }

    /// <summary>Shows the page at uri in the ModernWindow that holds source.</summary>
    public class DefaultLinkNavigator : ILinkNavigator
    {
        public void Navigate(Uri uri, FrameworkElement source, string parameter = null)
        {
            var window = source == null ? null : Window.GetWindow(source) as ModernWindow;
            if (window == null)
                throw new InvalidOperationException("Nie znaleziono okna ModernWindow dla elementu źródłowego.");
            window.ContentSource = uri;
        }
    }
}
