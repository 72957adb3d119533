/*
 * Represents one transfer record read from a single '#'-separated line, with sender, recipient,
 * title, amount, currency and dates spread over fixed-position fields. A record is filled by
 * parsuj, reset by czysc or copied from another record by kopiujZ. The string constructor parses
 * first and falls back to czysc when parsing reports failure. Only czyZaznaczony raises
 * PropertyChanged, so a bound view sees selection changes but not edits to the other fields.
 * ToStrDoPodpisu turns the record into one compact string in a fixed field order.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace mideLio
{
    public class Przelew : INotifyPropertyChanged
    {
        public int id { get; set;}
        public string typ { get; set; }
        public string rachNadawcy { get; set; }
        public string ro1 { get; set; }
        public string ro2 { get; set; }
        public string ro3 { get; set; }
        public string ro4 { get; set; }
        public string ro5 { get; set; }
        public string ro6 { get; set; }
        public string ro7 { get; set; }
        public string tytul1 { get; set; }
        public string tytul2 { get; set; }
        public string tytul3 { get; set; }
        public string tytul4 { get; set; }
        public decimal kwota { get; set; }
        public string waluta { get; set; }
        public DateTime data { get; set; }
        public bool pewny { get; set; }
        public string podpisy { get; set; }
        private bool _czyZaznaczony;
        /// <summary>
        /// Setting this, including through czysc and kopiujZ, always raises PropertyChanged with
        /// the name "czyZaznaczony".
        /// </summary>
        public bool czyZaznaczony
        {
            get => _czyZaznaczony;
            set
            {
                _czyZaznaczony = value;
                OnPropertyChanged("czyZaznaczony");
            }
        }
        public string nadawca1 { get; set; }
        public string nadawca2 { get; set; }
        public string nadawca3 { get; set; }
        public string nadawca4 { get; set; }
        public string odbiorca1 { get; set; }
        public string odbiorca2 { get; set; }
        public string odbiorca3 { get; set; }
        public string odbiorca4 { get; set; }
        public DateTime data_modyfikacji { get; set; }
        public string kto_modyfikowal { get; set; }
        public bool akceptacja { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate into a local first means a handler removed between the null
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public Przelew()
        {
            czysc();
        }

        /// <summary>
        /// If parsing fails, czysc resets every field. If parsing succeeds, any field parsuj leaves
        /// unset (tytul2 to tytul4, or a date that failed to parse) keeps its default value, not
        /// the one czysc would give.
        /// </summary>
        public Przelew(string dane)
        {
            if (!parsuj(dane))
                czysc();
        }
        public void czysc()
        {
            id = 0;
            typ = "";
            rachNadawcy = "";
            ro1 = "";
            ro2 = "";
            ro3 = "";
            ro4 = "";
            ro5 = "";
            ro6 = "";
            ro7 = "";
            tytul1 = "";
            tytul2 = "";
            tytul3 = "";
            tytul4 = "";
            kwota = 0;
            waluta = "";
            // Both dates default to the current local time, not to an empty value.
            data = DateTime.Now;
            pewny = false;
            podpisy = "";
            czyZaznaczony = false;
            nadawca1 = "";
            nadawca2 = "";
            nadawca3 = "";
            nadawca4 = "";
            odbiorca1 = "";
            odbiorca2 = "";
            odbiorca3 = "";
            odbiorca4 = "";
            data_modyfikacji = DateTime.Now;
            kto_modyfikowal = "";
            akceptacja = false;
        }

        /// <summary>
        /// Copies field by field and raises the selection notification. Strings are shared by
        /// reference, and a null source throws.
        /// </summary>
        public void kopiujZ(Przelew skad)
        {
            id = skad.id;
            typ = skad.typ;
            rachNadawcy = skad.rachNadawcy;
            ro1 = skad.ro1;
            ro2 = skad.ro2;
            ro3 = skad.ro3;
            ro4 = skad.ro4;
            ro5 = skad.ro5;
            ro6 = skad.ro6;
            ro7 = skad.ro7;
            tytul1 = skad.tytul1;
            tytul2 = skad.tytul2;
            tytul3 = skad.tytul3;
            tytul4 = skad.tytul4;
            kwota = skad.kwota;
            waluta = skad.waluta;
            data = skad.data;
            pewny = skad.pewny;
            podpisy = skad.podpisy;
            czyZaznaczony = skad.czyZaznaczony;
            nadawca1 = skad.nadawca1;
            nadawca2 = skad.nadawca2;
            nadawca3 = skad.nadawca3;
            nadawca4 = skad.nadawca4;
            odbiorca1 = skad.odbiorca1;
            odbiorca2 = skad.odbiorca2;
            odbiorca3 = skad.odbiorca3;
            odbiorca4 = skad.odbiorca4;
            data_modyfikacji = skad.data_modyfikacji;
            kto_modyfikowal = skad.kto_modyfikowal;
            akceptacja = skad.akceptacja;
        }

        public bool parsuj(string wej)
        {
            bool wynik = true;
            // The fields are read by position: 0 id, 1 type, 2 sender account, 4 to 7 title, 8
            // amount, 9 currency, 10 date, 11 flag, 12 signatures, 13 to 16 sender, 17 to 20
            // recipient, 21 modification date, 22 modifier, 23 to 29 ro1 to ro7, and 30 acceptance
            // if present. Index 3 is skipped.
            string[] testowa = wej.Split('#');
            int outVal = 0;
            try
            {
                // A bad id sets the result to false, but parsing goes on, so a direct call still
                // fills the later fields.
                if (!Int32.TryParse(testowa[0], out outVal))
                    wynik = false;
                else
                    this.id = outVal;
                this.typ = testowa[1];
                this.rachNadawcy = testowa[2];
                // The four title parts are joined with single spaces into tytul1 alone. For
                // example, "A", "B", "", "C" gives "A B  C".
                this.tytul1 = testowa[4] + " " + testowa[5] + " " + testowa[6] + " " + testowa[7];
                decimal outD = 0;
                // Dots become commas before parsing with the Polish culture, so "1234.50" becomes
                // "1234,50" and parses to 1234.50.
                if (!decimal.TryParse(testowa[8].Replace('.', ','), NumberStyles.Currency, CultureInfo.CreateSpecificCulture("pl-PL"), out outD))
                {
                    LogPracy.zapiszError("Błąd parsowania kwoty przelewu, kw: " + testowa[8].Replace('.', ',') + "; cult: " + CultureInfo.CurrentCulture.DisplayName);
                    wynik = false;
                }
                else
                    this.kwota = outD;
                this.waluta = testowa[9];
                DateTime outDateTime;
                // A date that fails to parse is ignored silently and does not change the result.
                if (DateTime.TryParse(testowa[10], out outDateTime))
                    this.data = outDateTime;
                this.pewny = (testowa[11] == "1");
                this.podpisy = testowa[12];
                this.nadawca1 = testowa[13];
                this.nadawca2 = testowa[14];
                this.nadawca3 = testowa[15];
                this.nadawca4 = testowa[16];
                this.odbiorca1 = testowa[17];
                this.odbiorca2 = testowa[18];
                this.odbiorca3 = testowa[19];
                this.odbiorca4 = testowa[20];
                if (DateTime.TryParse(testowa[21], out outDateTime))
                    this.data_modyfikacji = outDateTime;
                this.kto_modyfikowal = testowa[22];
                // At least 30 parts are required, and field 30 is read only when a 31st part
                // exists.
                if (testowa.Count() > 30)
                    this.akceptacja = (testowa[30] == "1");
                this.ro1 = testowa[23];
                this.ro2 = testowa[24];
                this.ro3 = testowa[25];
                this.ro4 = testowa[26];
                this.ro5 = testowa[27];
                this.ro6 = testowa[28];
                this.ro7 = testowa[29];
            }
            catch
            {
                // A record too short for an index throws and lands here. The result is false, so
                // the string constructor clears the fields set before the throw.
                wynik = false;
                LogPracy.zapiszError("Błąd parsowania przelewu");
            }
            return wynik;
        }
        public override string ToString()
        {
            // The recipient account is shown as ro7, then "...", then ro1.
            string wynik = "id:" + this.id.ToString() + "; typ:" + typ + "; rachNadawcy:" + rachNadawcy + "; rachOdbiorcy:" + ro7 + "..." + ro1 + "; tytul:" + tytul1;
            wynik = wynik + "kwota:" + kwota.ToString() + "; waluta:" + waluta + "; data: " + data.ToString("yyyy-MM-dd") + 
                    "; pewny:" + pewny.ToString() + "; podpisy:" + podpisy;
            return wynik;
        }

        /// <summary>
        /// Builds the id, then "&gt;", then ro1 to ro3, the sender account, ro4 to ro6, the amount,
        /// the currency, ro7 and the date. For example, id 7, amount 1234.5, currency PLN and date
        /// 2020-01-02 with empty texts give "7&gt;1234.50PLN2020-01-02".
        /// </summary>
        public string ToStrDoPodpisu()
        {
            //format wersji XMLDSIG
            string wynik = this.id.ToString() + ">" +
                this.ro1 + this.ro2 + this.ro3 + this.rachNadawcy + this.ro4 + this.ro5 + this.ro6 +
                this.kwota.ToString("F", CultureInfo.InvariantCulture).Replace(',', '.') + this.waluta + this.ro7 +
                this.data.ToString("yyyy-MM-dd");
            // Removing every space makes the output independent of spacing inside the account and
            // number fields.
            wynik = wynik.Replace(" ", "");
            return wynik;
        }
    }
}
