// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows
{
    /// <summary>Implemented by pages that want to hear about navigation in a ModernWindow.</summary>
    public interface IContent
    {
        void OnFragmentNavigation(FragmentNavigationEventArgs e);
        void OnNavigatedFrom(NavigationEventArgs e);
        void OnNavigatedTo(NavigationEventArgs e);
        void OnNavigatingFrom(NavigatingCancelEventArgs e);
    }
}
