/*
 * Turns one '#'-separated record of eight fields into a transfer group: description, closed flag,
 * id, number of transfers to sign, amount with currency, number partly signed, date and a
 * certainty flag. The string constructor calls parsuj and, when it reports failure, czysc resets
 * every field, so a partly parsed record never survives construction. Called directly, parsuj
 * leaves the fields it already assigned in place when it fails, and kopiujZ copies all eight
 * properties from another instance.
 */
using System;
using System.Globalization;

namespace mideLio
{
    public class GrupaPrzelewow
    {
        public string opis { get; set; }
        public int id { get; set; }
        public bool zamknieta { get; set; }
        public int ileP_doPodpisu { get; set; }
        public string kwota { get; set; }
        public int ileP_CzesciowoPodpisanych { get; set; }
        public string data { get; set; }
        public bool pewna { get; set; }

        public GrupaPrzelewow()
        {
            czysc();

        }

        public GrupaPrzelewow(string dane)
        {

            if (!parsuj(dane))
                czysc();

        }


        public void czysc()
        {
            opis = "";
            id = 0;
            zamknieta = false;
            ileP_doPodpisu = 0;
            kwota = "";
            ileP_CzesciowoPodpisanych = 0;
            data = "";
            pewna = false;
        }

        public void kopiujZ(GrupaPrzelewow skad)
        {
            this.opis = skad.opis;
            this.id = skad.id;
            this.zamknieta = skad.zamknieta;
            this.ileP_doPodpisu = skad.ileP_doPodpisu;
            this.kwota = skad.kwota;
            this.ileP_CzesciowoPodpisanych = skad.ileP_CzesciowoPodpisanych;
            this.data = skad.data;
            this.pewna = skad.pewna;
        }

        /// <summary>
        /// Returns true only when no exception occurs and both id and ileP_doPodpisu parse as
        /// integers. Fewer than eight fields, or a parsable amount with no currency part after a
        /// space, raise an index exception that is logged and gives false; a null wej throws
        /// outside the try.
        /// </summary>
        public bool parsuj(string wej)
        {
            bool czyOK = false;
            bool liczbyOK = true;
            string[] czesci = wej.Split('#');

            int a = 0;
            decimal b;

            try
            {
                opis = czesci[0];
                // Maps the fixed code of the ungrouped bucket to its display name.
                if (opis == "prz-niezgr-1")
                    opis = "Przelewy niezgrupowane";

                if (czesci[1] == "1")
                    zamknieta = true;
                else
                    zamknieta = false;

                // A bad id or count keeps its previous value and makes the result false.
                if (!int.TryParse(czesci[2], out a))
                    liczbyOK = false;
                else
                    id = a;

                if (!int.TryParse(czesci[3], out a))
                    liczbyOK = false;
                else
                    ileP_doPodpisu = a;                    

                // Dots become commas so that the pl-PL parse reads "1234.50 PLN" as 1234,50; the
                // text before the first space is the number and the next part is the currency.
                kwota = czesci[4].Replace('.', ',');

                string[] czKwota = kwota.Split(' ');

                // When parsing fails, kwota keeps the comma-converted raw text. On success the
                // number is regrouped: 1234.5 with "PLN" gives "1 234", two decimals and "PLN",
                // with the decimal mark taken from the current culture. Trim removes surrounding
                // spaces.
                if (decimal.TryParse(czKwota[0], NumberStyles.Currency, CultureInfo.CreateSpecificCulture("pl-PL"), out b))
                    kwota = String.Format("{0:### ### ##0.00} {1}", b, czKwota[1]).Trim();

                // A bad partly-signed count keeps its old value and, unlike id, does not change
                // the result.
                if (int.TryParse(czesci[5], out a))
                    ileP_CzesciowoPodpisanych = a;

                data = czesci[6];

                if (czesci[7] == "1")
                    pewna = true;
                else
                    pewna = false;

                czyOK = liczbyOK;
            }
            catch (Exception e)
            {
                LogPracy.zapiszError("bład parsowania grupy " + e.Message);
            }

            return czyOK;
        }

        /// <summary>
        /// Single-line dump of all eight properties for logs.
        /// </summary>
        public override string ToString()
        {
            string st = "opis:" + opis + "; " +
                    "id:" + id + "; " +
                    "zamknieta:" + zamknieta + "; " +
                    "ileP_doPodpisu:" + ileP_doPodpisu + "; " +
                    "kwota:" + kwota + "; " +
                    "ileP_CzesciowoPodpisanych:" + ileP_CzesciowoPodpisanych
                    ;

            st = st + "; " +
                    "data: " + data + "; " +
                    "pewna:" + pewna;


            return st;
        }

    }
}
