// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A plain Window whose Content is the page at ContentSource. The page is loaded later
    /// through the dispatcher, so a window may set ContentSource in its own constructor and
    /// its creator can still set state before the page's constructor runs.
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register("ContentSource", typeof(Uri), typeof(ModernWindow),
                new PropertyMetadata(null, OnContentSourceChanged));

        private Uri shownSource;

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        private static void OnContentSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (ModernWindow)d;
            window.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(window.LoadContentSource));
        }

        private void LoadContentSource()
        {
            // Several changes may be queued; load only the latest value, once.
            Uri source = ContentSource;
            if (source == shownSource)
                return;
            shownSource = source;

            var oldPage = Content as IContent;
            if (oldPage != null)
            {
                oldPage.OnNavigatingFrom(new NavigatingCancelEventArgs { Source = source });
                oldPage.OnNavigatedFrom(new NavigationEventArgs { Source = source });
            }

            object page;
            try
            {
                page = source == null ? null : Application.LoadComponent(source);
            }
            catch (Exception ex)
            {
                // A page that can't be loaded is shown as a text in its place; the program goes on.
                Content = new TextBlock { Text = FirstFloor.ModernUI.Resources.NavigationFailed + ": " + ex.Message, Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
                return;
            }
            Content = page;

            var newPage = page as IContent;
            if (newPage != null)
                newPage.OnNavigatedTo(new NavigationEventArgs { Source = source, Content = page });
        }
    }
}
