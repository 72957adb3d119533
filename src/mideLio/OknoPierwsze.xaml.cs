/*
 * Startup window. On the first construction in the process it logs the application, .NET and
 * Windows versions, checks for an active antivirus through WMI and then the registry, and asks the
 * user whether to continue when none is found. On later constructions it only shows an inactivity
 * logout message, and only when the public czyTimeout flag is set, clearing the flag first. Every
 * construction then navigates to the start page when no profiles exist, otherwise to the login
 * page.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Media.Animation;
using App;

namespace mideLio
{
    /// <summary>
    /// Pierwsze okno, po starcie. 
    /// w zależności od liczby profili przekierowanie do logowania lub startowego dla pustej liczby profili
    /// </summary>
    public partial class OknoPierwsze : ModernWindow
    {
        /// <summary>
        /// Static, so it outlives each window instance; the first constructor clears it, which
        /// makes the startup checks run once per process.
        /// </summary>
        private static bool czyStart = true;
        public static bool czyTimeout = false;

        public OknoPierwsze()
        {
            InitializeComponent();
            int ileProfili;

            if (czyStart)
            {
                czyStart = false;
                LogPracy.zapiszOk("Start aplikacji." + SprawdzOS());
                int wynik = czyJestAntywirus();
                // Any result other than 1 triggers the warning: -1 means no product is listed, -2
                // means no entry matched or a query error occurred. Declining closes the main
                // window. Accepting only logs the error, and MainApp.czyAntywirus stays unset.
                if (wynik != 1){
                    if (MessageBox.Show("Brak włączonego i aktualnego oprogramowania antywirusowego.\n" +
                        "Czy kontynuować pomimo tego ?", "Błąd zabezpieczeń", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    {
                        Application.Current.MainWindow.Close();
                    }
                    else
                    {
                        LogPracy.zapiszError("Brak włączonego i aktualnego oprogramowania antywirusowego.");
                    }
                }
                else MainApp.czyAntywirus = true;
            }
            else if (czyTimeout)
            {
                // Cleared before the message is shown, so each set of the flag produces a single
                // notice.
                czyTimeout = false;
                ModernDialog.ShowMessage("Przekroczony czas bezczynności ...",
                       "Wylogowanie", MessageBoxButton.OK);
            }
            // Runs on every construction, including the first start and after a timeout, so the
            // target page always follows the current profile count.
            ileProfili = MainApp.Config.profile.Count();
            // przejście do strony startowej przy pierwszym uruchomieniu programu
            if (ileProfili == 0)
                ContentSource = new Uri("/Pages/StronaStartowa.xaml", UriKind.Relative);
            else
                ContentSource = new Uri("/Pages/Logowanie.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Sprawdza obecność zainstalowanego programu antywirusowego poprzez odwzołanie do odpowiedniej klasy Windows. 
        /// Zwraca wartość, gdy możliwy jest dostęp (tylko aktywny antywirus)
        /// </summary>
        int czyJestAntywirus()
        {
            // pStan holds the last productState read; wyn starts at -2 and changes only to -1 for
            // an empty collection, while a match returns 1 directly.
            int pStan = 0;
            int wyn = -2;
            try
            {
                const string SELECTED_FIELDS = "*";
                const string WMI_OBJECTS = @"root\SecurityCenter2";
                const string WMI_FUNCTION = "AntivirusProduct";
                // pobranie wiadomości o zainstalowanych i włączonych antywirusach
                ManagementObjectSearcher objSearchAV = new ManagementObjectSearcher(WMI_OBJECTS, "SELECT " + SELECTED_FIELDS + " FROM " + WMI_FUNCTION + "");
                ManagementObjectCollection objCollectionAV = objSearchAV.Get();
                if (objCollectionAV.Count == 0)
                    wyn = -1;
                else {
                    // Every product and every property is scanned, and the first productState that
                    // passes both masks ends the search with 1.
                    foreach (ManagementObject obj in objCollectionAV)
                    {
                        foreach (PropertyData witem in obj.Properties)
                        {
                            if (witem.Name == "productState")
                            {
                                try
                                {
                                    // A value Convert cannot turn into an int is ignored by the
                                    // empty catch, and the scan moves to the next property.
                                    pStan = Convert.ToInt32(witem.Value);
                                    // The second byte must equal 0x10, or this property is
                                    // skipped. For pStan 0x041000 the middle byte is 0x10 and the
                                    // low byte is 0x00, which differs from 0x10, so 1 is returned;
                                    // for 0x041010 the low byte equals 0x10 and the scan
                                    // continues.
                                    if ((pStan & 0x0000ff00) != 0x00001000) continue;
                                    if ((pStan & 0x000000ff) != 0x00000010) return 1; // istnieje aktywny i aktualny antywirus
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                // dodatkowa analiza dostępności Windows Defender, ze względu na ewentualny jego błąd
                if (wyn < 1)
                {
                    // Opens the 64-bit view explicitly, so a 32-bit process reads the same Windows
                    // Defender key as a 64-bit one.
                    using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        RegistryKey rks = rk.OpenSubKey(@"SOFTWARE\Microsoft\Windows Defender", false);
                        if (rks != null)
                        {
                            // GetValue gives null for a missing value, and the null-conditional
                            // keeps it null, so only a stored value whose text is "1" returns 1.
                            string wynWD = rks.GetValue("DisableAntiVirus")?.ToString();
                            rks.Close();
                            if (wynWD == "1") return 1;
                        }
                    }
                }
            }
            catch { }
            // Returns -1 when WMI listed no product and the registry gave no match, and -2
            // otherwise; after an exception, whichever of these was already set is returned.
            return wyn;
        }
        /// <summary>
        /// rozpoznanie wersji windows i dostępność .net 
        /// </summary>
        string SprawdzOS() {
            string ret = "";
            // Produces a text like " ver. <wersja> <wersjaNOE>; .NET: 4.6.2; OS: Windows 10
            // <Version>", which is appended to the start log entry.
            ret = " ver. " + MainApp.wersja + " " + MainApp.wersjaNOE + "; .NET: ";
            // OpenSubKey returns null for a missing key, which the check below handles; using on a
            // null reference disposes nothing.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // The cast unboxes an int, so the Release value must be stored as a DWORD; any
                    // other type throws from here out through the constructor.
                    Console.WriteLine(@".NET Framework Version: " + CheckFor45PlusVersion((int)ndpKey.GetValue("Release")));
                    ret += CheckFor45PlusVersion((int)ndpKey.GetValue("Release"));
                }
                else
                {
                    Console.WriteLine(@".NET Framework Version 4.5 or later is not detected.");
                    ret +="not detected";
                }
            }
            // Appends the mapped name followed by the full version. For example, version 6.1 maps
            // to "Windows 7" and is followed by its four-part version text.
            ret += "; OS: " + GetOSName(Environment.OSVersion) + " " + Environment.OSVersion.Version;
            return ret;
        }
        /// <summary>
        /// wyznaczenie wersji .NET
        /// </summary>
        private static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are tested from highest to lowest, so the first one met wins. For
            // example, 394802 up to 460797 gives "4.6.2", and anything from 461808 up gives "4.7.2
            // or later".
            if (releaseKey >= 461808)
                return "4.7.2 or later";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }
        /// <summary>
        /// określa typ systemu Windows
        /// </summary>
        private static string GetOSName(OperatingSystem osInfo)
        {
            var name = @"unknown";
            // Only the two Windows platform IDs are mapped. Any other Platform value keeps the
            // lower-case "unknown", unlike the "Unknown" returned by the two helpers.
            switch (osInfo.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        name = ForWin32Windows(osInfo);
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        name = ForWin32NT(osInfo);
                        break;
                    }
            }

            return name;
        }
        /// <summary>
        /// jak wyżej
        /// </summary>
        private static string ForWin32Windows(OperatingSystem osInfo)
        {
            string name = "Unknown";
            // The older family is told apart by minor version alone: 0, 10 and 90. Any other minor
            // keeps "Unknown".
            switch (osInfo.Version.Minor)
            {
                case 0:
                    name = "Windows 95";
                    break;
                case 10:
                    switch (osInfo.Version.Revision.ToString())
                    {
                        case "2222A":
                            name = "Windows 98 Second Edition";
                            break;
                        default:
                            name = "Windows 98";
                            break;
                    }
                    break;
                case 90:
                    name = "Windows Me";
                    break;
            }
            return name;
        }
        /// <summary>
        /// jak wyżej
        /// </summary>
        private static string ForWin32NT(OperatingSystem osInfo)
        {
            string name = "Unknown";
            // Majors 5 and 6 are split further by minor, and an unlisted minor under them, such as
            // 6.4, keeps "Unknown".
            switch (osInfo.Version.Major)
            {
                case 3:
                    name = "Windows NT 3.51";
                    break;
                case 4:
                    name = "Windows NT 4.0";
                    break;
                case 5:
                    switch (osInfo.Version.Minor)
                    {
                        case 0:
                            name = "Windows 2000";
                            break;
                        case 1:
                            name = "Windows XP";
                            break;
                        case 2:
                            name = "Windows 2003";
                            break;
                    }
                    break;
                case 6:
                    switch (osInfo.Version.Minor)
                    {
                        case 0:
                            name = "Windows Vista";
                            break;
                        case 1:
                            name = "Windows 7";
                            break;
                        case 2:
                            name = "Windows 8";
                            break;
                        case 3:
                            name = "Windows 8.1";
                            break;
                    }
                    break;
                // Every version with major 10 maps here, whatever its minor or build.
                case 10:
                    name = "Windows 10";
                    break;
            }
            return name;
        }
    }
}
