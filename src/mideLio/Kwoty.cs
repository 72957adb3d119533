/*
 * Pairs two decimal amounts and prints them as "ile / razem". For example, 1500 and 20000 become
 * "1 500.00 / 20 000.00", with a culture-dependent decimal mark.
 */
using System;

namespace mideLio
{
    public class Kwoty
    {
        public decimal ile = 0;
        public decimal razem = 0;

        public Kwoty(decimal i, decimal r)
        {
            ile = i;
            razem = r;
        }

        public override string  ToString()
        {
            return ile.ToString("### ### ##0.00").Trim() + " / " + razem.ToString("### ### ##0.00").Trim();
        }
    }
}
