using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

// LogPracy is static: the tests that log must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mideLio.Tests
{
    /// <summary>
    /// These tests change the current culture and the static LogPracy settings, and restore both in
    /// finally blocks.
    /// </summary>
    public class NarzedziaTests
    {
        [Fact]
        public void SumyWalutRachunkiIPola()
        {
            CultureInfo byla = Thread.CurrentThread.CurrentCulture;
            // Kwoty formats with the current culture, so the expected separators only hold under
            // pl-PL. The culture is restored afterwards so later tests see the original one.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                Assert.Equal("1 234,50 / 1 000 000,00", new Kwoty(1234.5M, 1000000M).ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = byla;
            }

            // A 26-character account becomes its first 2 characters followed by blocks of 4.
            Assert.Equal("12 1020 3040 5060 7080 9010 1112", Tools.dodajSpacje("12102030405060708090101112"));
            // A 4-character value is returned unchanged, with no trailing space.
            Assert.Equal("PL12", Tools.dodajSpacje("PL12"));
            // entry counts fields from 1, so index 2 gives "b".
            Assert.Equal("b", Tools.entry(2, "a|b|c", '|'));
            // An index past the last field gives an empty string, not an exception.
            Assert.Equal("", Tools.entry(4, "a|b|c", '|'));
        }

        [Fact]
        public void DziennikPracy()
        {
            // A fresh folder for each run, so files left by earlier runs cannot satisfy the
            // asserts.
            string katalog = Path.Combine(Path.GetTempPath(), "mideLioLog" + Guid.NewGuid().ToString("N"));
            // This must match the daily file name that LogPracy writes: year, month and day
            // without leading zeros, e.g. mideLio_2024_3_1.txt.
            string plik = katalog + @"\mideLio_" + DateTime.Today.Year + "_" + DateTime.Today.Month + "_" + DateTime.Today.Day + ".txt";
            try
            {
                // While logging is off, even an error must not create the file.
                LogPracy.setEnv(katalog, false);
                LogPracy.zapiszError("wyłączony");
                Assert.False(File.Exists(plik));

                LogPracy.setEnv(katalog, true);
                // Errors are written whatever trybDebug is, but debug lines only while it is true.
                LogPracy.trybDebug = false;
                LogPracy.zapiszError("błąd 1");
                LogPracy.zapiszDebug("debug 1");
                LogPracy.trybDebug = true;
                LogPracy.zapiszDebug("debug 2");

                string tresc = File.ReadAllText(plik);
                Assert.Contains(" ERROR błąd 1", tresc);
                Assert.DoesNotContain("debug 1", tresc);
                Assert.Contains(" DEB   debug 2", tresc);
            }
            finally
            {
                // LogPracy is static, so it is switched off again here and later tests start
                // without logging.
                LogPracy.setEnv("", false);
                LogPracy.trybDebug = false;
                if (File.Exists(plik)) File.Delete(plik);
                if (Directory.Exists(katalog)) Directory.Delete(katalog, true);
            }
        }

        [Fact]
        public void FormatCfgXml()
        {
            mideLioCfg cfg = new mideLioCfg();
            cfg.Version = 5;
            cfg.profile.Add(new Profil("KOD12", "uid-1", "Jan", "Bank") { Description = "opis", pokKontrah = true });
            XmlSerializer ser = new XmlSerializer(typeof(mideLioCfg));
            StringWriter tekst = new StringWriter();
            ser.Serialize(tekst, cfg);

            string xml = tekst.ToString();
            foreach (string el in new[] { "<mideLioCfg", "<ver>5</ver>", "<profile>", "<profil>", "<k>KOD12</k>", "<u>uid-1</u>", "<n>Jan</n>", "<b>Bank</b>", "<o>opis</o>", "<p>false</p>", "<kon>true</kon>" })
                Assert.Contains(el, xml);

            mideLioCfg wczytany = (mideLioCfg)ser.Deserialize(new StringReader(xml));
            Assert.Equal("uid-1", wczytany.profile[0].Uid);
        }
    }
}
