/*
 * Holds one group record filled from a '#'-separated text whose segments are read by position. The
 * string constructor runs parsuj and, when it reports failure, calls czysc, so a partly parsed
 * object ends up zero and empty.
 */
using mideLio;
using System;


namespace mideLio
{
    public class GrupaKontrah
    {
        public int id { get; set; }
        public string nazwa { get; set; }
        public int ileKontrah { get; set; }
        public int idJednostki { get; set; }

        public GrupaKontrah() { 
            czysc();
        }
        public GrupaKontrah(string dane)
        {
            if (!parsuj(dane)) czysc();
        }
        /// <summary>
        /// czyszczenie stanu obiektu
        /// </summary>
        public void czysc()
        {
            id = 0;
            nazwa = "";
            ileKontrah = 0;
            idJednostki = 0;

        }
        /// <summary>
        /// wypełnianie obiektu z innego obiektu
        /// </summary>
        public void kopiujZ(GrupaKontrah skad)
        {
            id = skad.id;
            nazwa = skad.nazwa;
            ileKontrah = skad.ileKontrah;
            idJednostki = skad.idJednostki;
        }

        /// <summary>
        /// rozkładanie danych otrzymanych z bazy na elementy obiektu
        /// </summary>
        public bool parsuj(string wej)
        {
            // blad starts true and turns false on any failure, and it is returned as is, so true
            // means every field parsed.
            bool blad = true;
            // For "5#Hurt#12#3" this gives id 5, nazwa "Hurt", ileKontrah 12 and idJednostki 3.
            // Segments after the fourth are ignored, and a null wej throws here, outside the try.
            string[] podzial = wej.Split('#');
            int _aInt = 0;
            try
            {
                // A non-numeric segment leaves that property unchanged and only clears the flag,
                // so the remaining segments are still read.
                if (!int.TryParse(podzial[0], out _aInt)) blad = false; else id = _aInt;
                nazwa = podzial[1];
                if (!int.TryParse(podzial[2], out _aInt)) blad = false; else ileKontrah = _aInt;
                if (!int.TryParse(podzial[3], out _aInt)) blad = false; else idJednostki = _aInt;
            }
            catch (Exception exc)
            {
                // Fewer than four segments make the indexing throw, and values assigned before
                // that point stay set.
                blad = false;
                LogPracy.zapiszError("bład parsowania grupy kontrahentów " + exc.Message);
            }
            return blad;
        }
        /// <summary>
        /// do identyfikacji zawartości obiektu 
        /// </summary>
        public override string ToString()
        {
            string ret = "id:" + id + "; nazwa:" + nazwa + "; ileKontah:" + ileKontrah + "; idJednostki:" + idJednostki;
            return ret;
        }
    }

}
