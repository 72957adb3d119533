/*
 * Holds an X509 certificate with the strings sn and snNoe and the flag czyObcy. The three-argument
 * constructor sets the strings and flag but leaves cert null, czysc resets everything to null,
 * empty and false, and kopiujZ copies all four values from another instance.
 */
namespace mideLio
{
    public  class CertBankowy
    {
        public System.Security.Cryptography.X509Certificates.X509Certificate2 cert { get; set; }
        public string sn { get; set; }
        public string snNoe { get; set; }
        public bool czyObcy { get; set; }

        public CertBankowy()
        {
            czysc();
        }
        public CertBankowy(string _sn, string _snNoe, bool _czyObcy)
        {
            cert = null;
            sn = _sn;
            snNoe = _snNoe;
            czyObcy = _czyObcy;
        }

        /// <summary>
        /// czyszczenie obiektu
        /// </summary>
        public void czysc()
        {
            cert = null;
            sn = "";
            snNoe = "";
            czyObcy = false;
        }
        /// <summary>
        /// kopiowanie danych z innegi egzemplarza obiektu
        /// </summary>
        public void kopiujZ(CertBankowy skad)
        {
            // Copies the reference, so both instances then share one certificate object.
            cert = skad.cert;
            sn = skad.sn;
            snNoe = skad.snNoe;
            czyObcy = skad.czyObcy;
        }

    }
}
