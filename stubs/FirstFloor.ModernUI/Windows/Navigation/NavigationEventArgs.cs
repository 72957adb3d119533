// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System;
using System.ComponentModel;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public Uri Source { get; set; }
        public object Content { get; set; }
    }

    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public Uri Source { get; set; }
    }
}
