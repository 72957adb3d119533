using mideLio;
using Xunit;

namespace mideLio.Tests
{
    public class PrzelewTests
    {
        // One record of the "LP#|" list that Przelewy downloads (31 '#'-separated fields).
        internal const string Rekord = "7#5111#12 1020 3040 5060 7080 9010 1112##Faktura# 12/2024###1234.5#PLN#2024-03-01#1#Jan Nowak#Firma A#ul. Polna 1#00-001 Warszawa##Firma B#ul. Leśna 2#00-002 Kraków##2024-02-28#Anna#83#1020#3040#5060#7080#9010#11#1";

        [Fact]
        public void RekordListyDajeTekstDoPodpisu()
        {
            Przelew p = new Przelew();

            // Field 30 (the 31st) holds "1", which sets akceptacja.
            Assert.True(p.parsuj(Rekord));
            Assert.Equal(7, p.id);
            Assert.Equal(1234.5M, p.kwota);
            Assert.True(p.akceptacja);
            // The signed text starts with the id and '>'. Spaces are dropped from the account, and
            // the amount is written with a dot and two decimals (1234.5 → 1234.50).
            Assert.Equal("7>8310203040121020304050607080901011125060708090101234.50PLN112024-03-01", p.ToStrDoPodpisu());
        }
    }
}
