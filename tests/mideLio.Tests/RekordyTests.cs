using System.Globalization;
using System.Threading;
using Xunit;

namespace mideLio.Tests
{
    public class RekordyTests
    {
        [Fact]
        public void PrzelewKrotkiRekordZlaKwotaIBezAkceptacji()
        {
            Assert.False(new Przelew().parsuj("7#5111#1234"));
            // The constructor parses too, and a failed parse leaves id at 0.
            Assert.Equal(0, new Przelew("7#5111#1234").id); // too short: the record is cleared

            string[] pola = PrzelewTests.Rekord.Split('#');
            // Field 8 is the amount.
            pola[8] = "12x4";
            Przelew zlaKwota = new Przelew(string.Join("#", pola));
            Assert.Equal(0, zlaKwota.id);                   // a bad amount clears the whole record

            Przelew bezAkceptacji = new Przelew();
            // Only fields 0–29 are kept. The record still parses, but without field 30 akceptacja
            // stays false, and ro7 takes field 29 ("11").
            Assert.True(bezAkceptacji.parsuj(string.Join("#", pola, 0, 30).Replace("12x4", "1.5")));
            Assert.False(bezAkceptacji.akceptacja);
            Assert.Equal("11", bezAkceptacji.ro7);
        }

        [Fact]
        public void GrupaPrzelewow()
        {
            CultureInfo byla = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                // The "prz-niezgr-1" key is shown as a fixed description. The amount is
                // reformatted with the current culture: "1234.5 PLN" → "1 234,50 PLN".
                GrupaPrzelewow g = new GrupaPrzelewow("prz-niezgr-1#1#-1#3#1234.5 PLN#1#2024-03-01#1");
                Assert.Equal("Przelewy niezgrupowane", g.opis);
                Assert.True(g.zamknieta);
                Assert.Equal(-1, g.id);
                Assert.Equal("1 234,50 PLN", g.kwota);

                Assert.False(new GrupaPrzelewow().parsuj("Paczka#0#15#2#99.00#0#2024-03-01#0"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = byla;
            }
        }

        [Fact]
        public void GrupaKontrahentowIKontrahenci()
        {
            GrupaKontrah g = new GrupaKontrah("4#Dostawcy#12#2");
            Assert.Equal(4, g.id);
            Assert.Equal("Dostawcy", g.nazwa);
            // A record with only two fields is rejected.
            Assert.False(new GrupaKontrah().parsuj("4#Dostawcy"));

            // Kontrahent fields are separated by ';', not '#'.
            Kontrahent k = new Kontrahent("7;Firma B;12 1020 3040");
            Assert.Equal(7, k.id);
            // Spaces are removed from both the name and the account.
            Assert.Equal("7>FirmaB;1210203040", k.ToStrDoPodpisu());
            // Rejected: a record with only an id, or one with a non-numeric id.
            Assert.False(new Kontrahent().parsuj("7"));
            Assert.False(new Kontrahent().parsuj("x;Firma"));
        }
    }
}
