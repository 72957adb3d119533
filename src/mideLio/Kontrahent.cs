using System;
using System.ComponentModel;

namespace mideLio
{
    public class Kontrahent : INotifyPropertyChanged
    {
        public int id { get; set; }
        /// <summary>
        /// pola rekordu po id, podpisywane razem z id
        /// </summary>
        string dane;
        private bool _czyZaznaczony;
        public bool czyZaznaczony
        {
            get => _czyZaznaczony;
            set
            {
                _czyZaznaczony = value;
                OnPropertyChanged("czyZaznaczony");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public Kontrahent()
        {
            czysc();
        }

        public Kontrahent(string dane)
        {
            // A failed parse resets everything, so no half-read record is kept.
            if (!parsuj(dane)) czysc();
        }

        /// <summary>
        /// czyszczenie stanu obiektu
        /// </summary>
        public void czysc()
        {
            id = 0;
            dane = "";
            czyZaznaczony = false;
        }

        /// <summary>
        /// rozkładanie rekordu "id;pole;..." otrzymanego z bazy, np. "7;x"
        /// </summary>
        public bool parsuj(string wej)
        {
            // Despite its name, this holds the result: true only when both the id and the fields
            // were read.
            bool blad = true;
            // A null input throws here, outside the try.
            string[] podzial = wej.Split(';');
            int _aInt = 0;
            try
            {
                // A non-numeric first field keeps the old id but still lets dane be set. "7;x"
                // gives id 7 and dane "x".
                if (!int.TryParse(podzial[0], out _aInt)) blad = false; else id = _aInt;
                // Input without ';' makes Substring throw, which is logged and gives false.
                dane = wej.Substring(podzial[0].Length + 1);
            }
            catch (Exception exc)
            {
                blad = false;
                LogPracy.zapiszError("bład parsowania kontrahenta " + exc.Message);
            }
            return blad;
        }

        /// <summary>
        /// tekst do podpisu: id, '>' i pola rekordu, bez spacji
        /// </summary>
        public string ToStrDoPodpisu()
        {
            // Spaces are removed from both parts: id 7 and dane "a b;c" give "7>ab;c".
            string wynik = this.id.ToString() + ">" + this.dane;
            wynik = wynik.Replace(" ", "");
            return wynik;
        }
    }
}
