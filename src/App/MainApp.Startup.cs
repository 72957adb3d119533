/*
 * Builds the process-wide state when the application object is created: a device id from WMI, the
 * configuration, the CYLETOR binding and endpoint, the log target, a client certificate read from
 * disk and a culture with its own decimal separator. The configuration and service blocks each
 * catch their own errors, which only reach debug output or the log. OnStartup stops the app in a
 * remote session. BuildDeviceId prefers a WMI serial and falls back to prefixing another WMI
 * value, and cnh reports whether any object of a WMI query matches string-table values.
 */
using mideLio.CYLETOR;
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Linq;
using System.Xml.Serialization;
using System.Threading;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Management;
using System.Globalization;

namespace App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// 
    public partial class MainApp : Application
    {
        public static string wersja;
        public static int wersjaNOE { get; set; } = 3;
        public static bool wersjaNOESprawdzona { get; set; } = false;
        public static bool hashSHA256 { get; private set; } = false;

        public static bool DebugMode = false;

        private Crypto m_crypto;

        /// <summary>
        /// Sets process-wide options: idle lifetime in milliseconds and no 100-Continue handshake;
        /// Nagle is on when the connection limit is 1 or more (limit 2 gives true) and off
        /// otherwise (limit 0 gives false).
        /// </summary>
        static public void ApplyTimeoutSettings(int maxIdleTime)
        {
            ServicePointManager.MaxServicePointIdleTime = maxIdleTime;
            ServicePointManager.Expect100Continue = false;
            if (ServicePointManager.DefaultConnectionLimit >= 1)
            {
                ServicePointManager.UseNagleAlgorithm = true;
            }
            else
            {
                ServicePointManager.UseNagleAlgorithm = false;
            }
        }

        public MainApp()
        {
            // Built first; every uid sent to the service starts with it.
            m_udid = BuildDeviceId();

            m_crypto = new Crypto();

            //reset stanu logowania
            m_sesja = "";

            try
            {
                //konfiguracja
                Config = new mideLio.mideLioCfg();
                // Version is assigned after cfg_wczytaj runs, so it ends up as the constant
                // whatever that call set.
                new mideLio.Tools().cfg_wczytaj();
                Config.Version = IntConstants.Get(124);
                // The result of the provider check is discarded; only an exception from it reaches
                // the catch.
                m_crypto.CheckProvider();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }

            try
            {
                //CYLETOR
                m_adres = new EndpointAddress(StringConstants.Get(1009));
                binding = new System.ServiceModel.BasicHttpBinding();
                binding.MaxBufferSize = IntConstants.Get(128);
                binding.MaxReceivedMessageSize = IntConstants.Get(132);
                // Transport security with certificate credentials means HTTPS with the client
                // certificate that each request assigns to its client.
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
                // One minute each to open, close and send, and ten minutes to receive a reply.
                binding.OpenTimeout = new TimeSpan(0, 1, 0);
                binding.CloseTimeout = new TimeSpan(0, 1, 0);
                binding.SendTimeout = new TimeSpan(0, 1, 0);
                binding.ReceiveTimeout = new TimeSpan(0, 10, 0);

                // These defaults are used when reading Config throws, for example when Config was
                // never created above.
                bool czyLog = false;
                string gdzieLog = StringConstants.Get(12059);
                try
                {
                    czyLog = Config.czyLog;
                    gdzieLog = Config.gdzieLog;
                }
                catch { }
                // The log target is set before the certificate is read, so an error from that read
                // goes to the configured log.
                mideLio.LogPracy.setEnv(gdzieLog, czyLog);

                // The path joins a string-table value cut at a configured offset with two more
                // parts, and the password also comes from the table; any read or parse error
                // leaves cyletorAppCert null.
                cyletorAppCert = new X509Certificate2(File.ReadAllBytes(StringConstants.Get(1482).Substring(IntConstants.Get(192)) + StringConstants.Get(1638) + StringConstants.Get(1092)), StringConstants.Get(12056));

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                mideLio.LogPracy.zapiszError("CYLETOR: " + ex.Message);
            }

            // Created outside the try blocks, so the session code finds a profile even when
            // configuration or service setup failed.
            CurrentProfile = new mideLio.Profil();
            // A new CultureInfo from the current name is writable, so its decimal separator can be
            // changed before it becomes the thread culture.
            CultureInfo ci = new CultureInfo(CultureInfo.CurrentCulture.Name);
            ci.NumberFormat.NumberDecimalSeparator = StringConstants.Get(12086);
            Thread.CurrentThread.CurrentCulture = ci;

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Shutdown does not return from this method, so base.OnStartup still runs
                // afterwards.
                if (SystemParameters.IsRemoteSession)
                {
                    MessageBox.Show(StringConstants.Get(1));
                    Current.Shutdown();
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine(StringConstants.Get(116) + ex.Message);
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Sets the UI and formatting cultures of the calling thread and stores the name, which
        /// replaces the custom decimal separator set in the constructor; an unknown name throws on
        /// the first line and is swallowed, leaving everything unchanged.
        /// </summary>
        static public void SetLanguage(string jezyk)
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(jezyk);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(jezyk);
                Language = jezyk;
            }
            catch { }
        }

        /// <summary>
        /// Reads a property from every object of a WMI query and keeps the last value, trimmed; if
        /// it is shorter than 16 characters or its first 16 match a table value, a property of the
        /// first object of a second query is put in front. Table separators are then removed, and
        /// when the cleaned id is under 33 characters it is logged and a fixed prefix is put before
        /// it; a 20-character cleaned id therefore comes back prefixed.
        /// </summary>
        private string BuildDeviceId()
        {
            string serial = "";
            string deviceId = "";
            try
            {
                string queryMB = StringConstants.Get(265);

                ManagementScope sc = new ManagementScope(StringConstants.Get(284) + queryMB, ManagementSettings.Options);
                sc.Connect();
                ObjectQuery ob = new ObjectQuery(StringConstants.Get(317));
                using (ManagementObjectCollection.ManagementObjectEnumerator searcher = new ManagementObjectSearcher(sc, ob).Get().GetEnumerator())
                {
                    while (searcher.MoveNext())
                    {
                        serial = Convert.ToString(((ManagementObject)searcher.Current)[StringConstants.Get(406)]).Trim();
                    }
                }


                // Substring(0, 16) is reached only when the length is at least 16, because ||
                // stops at the first true test.
                if (serial.Length < 16 || serial.Substring(0, 16) == StringConstants.Get(415))
                {
                    string strDriveLetter = "";
                    ManagementObjectSearcher driveSearcher = new ManagementObjectSearcher(StringConstants.Get(432));
                    int i = 0;
                    using (ManagementObjectCollection.ManagementObjectEnumerator searcher = driveSearcher.Get().GetEnumerator())
                    {
                        while (searcher.MoveNext())
                        {
                            ManagementObject queryObj = (ManagementObject)searcher.Current;
                            // Only the first object's value is kept, although the loop still
                            // visits all of them.
                            if (i == 0)
                            {
                                if (queryObj[StringConstants.Get(491)] != null) strDriveLetter = Convert.ToString(queryObj[StringConstants.Get(491)]);
                            }
                            i++;
                        }
                    }
                    serial = strDriveLetter + serial;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(StringConstants.Get(516) + ex.Message + ex.StackTrace);
            }

            // If the WMI calls failed, serial is still empty, so the result is just the fixed
            // prefix.
            deviceId = serial.Replace(StringConstants.Get(563), "").Trim();
            var cleanId = deviceId.Replace(StringConstants.Get(566), "").Replace(StringConstants.Get(569), "").Trim();

            // Only the length check uses cleanId; a long enough id is returned with just the first
            // replacement applied.
            if (cleanId.Length < 33)
            {
                mideLio.LogPracy.zapiszError(StringConstants.Get(572) + deviceId);
                deviceId = StringConstants.Get(653) + cleanId;

            }
            return deviceId;
        }

        /// <summary>
        /// Scans the objects of a WMI query and returns true on the first whose identifier and a
        /// second property match table values, or whose boolean property is true; false when none
        /// match or the query returns nothing.
        /// </summary>
        private bool cnh()
        {

            ManagementObjectSearcher m_searcher;

            m_searcher = new ManagementObjectSearcher(StringConstants.Get(722));

            using (m_searcher)
            using (ManagementObjectCollection objects = m_searcher.Get())
            {
                using (ManagementObjectCollection.ManagementObjectEnumerator searcher = objects.GetEnumerator())
                {
                    while (searcher.MoveNext())
                    {
                        ManagementBaseObject o = searcher.Current;

                        string deviceId = Convert.ToString(
                                   o[StringConstants.Get(791)]).ToUpper();

                        if (StringConstants.Get(816) == deviceId
                           && Convert.ToString(
                                    o[StringConstants.Get(859)]).ToUpper().Contains(StringConstants.Get(870)))
                        {
                            return true;
                        }
                        if (deviceId.Contains(StringConstants.Get(885)) || StringConstants.Get(898) == Convert.ToString(
                                    o[StringConstants.Get(859)]))
                        {
                            return true;
                        }

                        var prop = o.Properties.OfType<PropertyData>().FirstOrDefault(p => p.Name == StringConstants.Get(25560));
                        // prop is null when the object has no such property, and the
                        // null-conditional then gives null, which fails the == true test.
                        var diskState = (bool?)prop?.Value;

                        if (diskState == true)
                        {

                            return true;

                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Attribute that accepts a string argument and stores nothing.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
