// Stand-in for Modern UI for WPF (FirstFloor.ModernUI), written for this project
// because the library is not served by NuGet. Only the members the project uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
