/*
 * Holds an account record: a modulo number, the IBAN with all spaces removed, and the trimmed
 * name. Null arguments throw.
 */
using System;

namespace mideLio
{
    public class Rachunek
    {
        public int modulo = 0;
        public string iban = "";
        public string nazwa = "";

        public Rachunek(int _modulo, string _iban, string _nazwa)
        {
            modulo = _modulo;
            iban = _iban.Replace(" ","").Trim();
            nazwa = _nazwa.Trim();
        }
    }
}
