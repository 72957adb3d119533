// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
namespace FirstFloor.ModernUI
{
    /// <summary>Plain texts used by the callers.</summary>
    public static class Resources
    {
        public static string NavigationFailed
        {
            get { return "Nawigacja nie powiodła się"; }
        }
    }
}
