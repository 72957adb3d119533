// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public static class ModernDialog
    {
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, Window owner = null)
        {
            return owner != null
                ? MessageBox.Show(owner, text, title, button)
                : MessageBox.Show(text, title, button);
        }
    }
}
