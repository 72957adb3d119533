/*
 * Profile record whose code, uid, name, bank name, description and two flags are written to XML
 * under short element names, while client, unit, account and certificate data marked XmlIgnore
 * stay in memory only. A profile can also be written as one delimited string by ToString and read
 * back from one by fromString. Clear and CopyFrom reset the in-memory parts, and
 * zaladujListeCertow fills the certificate list from delimited input.
 */
namespace mideLio
{
    using System;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Security;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Linq;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute("profil")]
    public class Profil
    {
        /// <summary>
        /// Backing fields of the properties stored under elements k, u, n, b, o and p; renaming
        /// those elements would stop values saved under the old names from loading.
        /// </summary>
        private string kodField;
        private string uidField;
        private string nazwaField;
        private string nazwaBankuField;
        private string opisField;
        private bool pokNiezaakceptowaneField;

        /// <summary>
        /// XmlIgnore members are never written to or read from XML; Clear and CopyFrom reset them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string tKlient { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Unit { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int UnitNumber { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string tListaJednostek { get; set; }

        /// <summary>
        /// Initialised at declaration, so every constructor, and Clear, can rely on the lists and
        /// tCertOK existing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.Generic.List<Rachunek> tListaRach = new System.Collections.Generic.List<Rachunek>();

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public CertBankowy tCertOK = new CertBankowy();

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.Generic.List<CertBankowy> tListaCertow = new System.Collections.Generic.List<CertBankowy>();

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, which sets all strings to
        /// empty.
        /// </summary>
        public Profil()
        {
            Clear();
        }

        public Profil(string razem)
        {
            fromString(razem);
        }

        /// <summary>
        /// Does not call Clear, so the XmlIgnore strings stay null here, unlike the parameterless
        /// constructor, which sets them to empty.
        /// </summary>
        public Profil(string _kod, string _uid, string _nazwa, string _nazwaBanku)
        {
            Code = _kod;
            Uid = _uid;
            Name = _nazwa;
            nazwaBanku = _nazwaBanku;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("k")]
        public string Code
        {
            get
            {
                return this.kodField;
            }
            set
            {
                this.kodField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("u")]
        public string Uid
        {
            get
            {
                return this.uidField;
            }
            set
            {
                this.uidField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("n")]
        public string Name
        {
            get
            {
                return this.nazwaField;
            }
            set
            {
                this.nazwaField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("b")]
        public string nazwaBanku
        {
            get
            {
                return this.nazwaBankuField;
            }
            set
            {
                this.nazwaBankuField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("o")]
        public string Description
        {
            get
            {
                return this.opisField;
            }
            set
            {
                this.opisField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("p")]
        public bool pokNiezaakceptowane
        {
            get
            {
                return this.pokNiezaakceptowaneField;
            }
            set
            {
                this.pokNiezaakceptowaneField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("kon")]
        public bool pokKontrah { get; set; }

        /// <summary>
        /// Empties the existing lists and tCertOK instead of replacing them, so any reference held
        /// elsewhere sees the emptied contents.
        /// </summary>
        public void Clear()
        {
            Code = "";
            Uid = "";
            Name = "";
            nazwaBanku = "";
            Description = "";
            pokNiezaakceptowane = false;
            pokKontrah = false;
            tKlient = "";
            Unit = "";
            UnitNumber = 0;
            tListaJednostek = "";

            tListaRach.Clear();
            tCertOK.czysc();
            tListaCertow.Clear();
        }

        /// <summary>
        /// Kopiuje dane z przekazanego profilu.
        /// </summary>
        /// <param name="zrodlo"></param>
        public void CopyFrom(Profil zrodlo)
        {
            // Copies only the XML-stored fields; the in-memory data is reset rather than copied,
            // and a null source throws.
            Code = zrodlo.Code;
            Uid = zrodlo.Uid;
            Name = zrodlo.Name;
            nazwaBanku = zrodlo.nazwaBanku;
            Description = zrodlo.Description;
            pokNiezaakceptowane = zrodlo.pokNiezaakceptowane;
            pokKontrah = zrodlo.pokKontrah;
            tKlient = "";
            Unit = "";
            UnitNumber = 0;
            tListaJednostek = "";

            tListaRach.Clear();
            tCertOK.czysc();
            tListaCertow.Clear();
        }




        /// <summary>
        /// Wczytuje podany profil wraz z podanym uid
        /// </summary>
        /// <param name="razem">profil</param>
        public void fromString(string razem)
        {
            Clear();
            try
            {
                // Extra parts are ignored; with fewer than five the indexing throws into the
                // catch, so two parts set Code and Uid, then fail at Name and leave the rest empty
                // from Clear.
                string[] p = razem.Split(new char[] { (char)App.IntConstants.Get(836) });
                Code = p[0];
                Uid = p[1];
                Name = p[2];
                nazwaBanku = p[3];
                Description = p[4];
            }
            catch
            {
                LogPracy.zapiszError(App.StringConstants.Get(13981));

            }

        }


        public void zaladujListeCertow(string snListaWej)
        {
            tListaCertow.Clear();
            // Only an empty string gets this early return; the list has already been cleared.
            if (snListaWej == "")
            {
                LogPracy.zapiszError(App.StringConstants.Get(14028));
                return;
            }

            LogPracy.zapiszOk(App.StringConstants.Get(14077) + snListaWej);

            string[] snLista = snListaWej.Split(new char[] { (char)App.IntConstants.Get(868) });

            // Only even-indexed parts are read, so five parts give items at 0, 2 and 4, and empty
            // items are skipped.
            for (int i = 0; i < snLista.Length; i += 2)
            {
                string item = snLista[i];

                if (item.Length > 0)
                {
                   
#pragma warning disable IDE0019 // Użyj dopasowania wzorca
                    // A failing item is skipped without a log entry, so the count logged at the
                    // end can be lower than the number of items.
                    try
                    {
                        string cert = "";
                        string nazwa = "";
                        bool kosw = false;

                        // An item containing a line feed yields its certificate and name through
                        // Tools.entry using delimiters char 10 and char 20, with kosw set;
                        // otherwise the whole item is used as both.
                        if (item.Contains((char)10))
                        {
                            cert = Tools.entry(4, item, (char)10);
                            nazwa = Tools.entry(14, item, (char)20);
                            kosw = true;
                        }
                        else
                        {
                            cert = item;
                            nazwa = item;
                        }
                        tListaCertow.Add(new CertBankowy(cert, nazwa, kosw));
                    }
                    catch
                    {
                    }
#pragma warning restore IDE0019 // Użyj dopasowania wzorca
                }
            }
            LogPracy.zapiszOk(App.StringConstants.Get(14104) + tListaCertow.Count().ToString());
        }

        public override string ToString()
        {
            // Five fields interleaved with four copies of the table separator, so Code "A" and Uid
            // "B" produce "A", separator, "B", separator and so on.
            string[] tab = new string[9];
            tab[0] = Code;
            tab[1] = App.StringConstants.Get(201);
            tab[2] = Uid;
            tab[3] = App.StringConstants.Get(201);
            tab[4] = Name;
            tab[5] = App.StringConstants.Get(201);
            tab[6] = nazwaBanku;
            tab[7] = App.StringConstants.Get(201);
            tab[8] = Description;
            return string.Concat(tab);
        }
    }

}
