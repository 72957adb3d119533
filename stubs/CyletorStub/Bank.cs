// Stand-in for the bank's CYLETOR_PP SOAP service, written for tests. This file holds the bank's
// side: the data (read from CyletorStub.dane.txt, then kept in memory only) and the answer to each
// operation, in the format that the program's callers parse. It checks no real signatures: it has
// no public keys, so a signature is accepted when it comes with a certificate of the operator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CyletorStub
{
    /// <summary>One answer of op "prox": the values of proxResult/_wyn, _opis, _odp and _s2.</summary>
    public sealed class Odpowiedz
    {
        public int Wyn;
        public string Opis = "";
        public string Odp = "";
        public string S2 = "";
    }

    public sealed class Bank
    {
        public const int BladSesji = -21;
        public const int BrakProfilu = -103;
        public const int ZlyPodpis = 7;     // MainApp.SubmitSignature shows it as a rejected signature

        sealed class Kod { public string Nazwa; public List<string[]> Certy = new List<string[]>(); }
        sealed class Profil { public string Kod; public string Hash; }
        sealed class Zlecenie { public string Kod, Temat; public bool Sms, CzekaNaSms, Zakonczone; }
        sealed class Grupa { public int Id; public string[] Pola; }
        sealed class Przelew { public int Id, Grupa; public string[] Pola; public decimal Kwota; public bool Podpisany; }
        sealed class GrupaK { public int Id; public string Nazwa, Jednostka; }
        sealed class Kontrahent { public int Id, Grupa; public string Nazwa, Rachunek, Adres; public bool Autoryzowany; }

        readonly object blokada = new object();
        readonly Dictionary<string, string> ustawienia = new Dictionary<string, string>();
        readonly Dictionary<string, Kod> kody = new Dictionary<string, Kod>();
        readonly Dictionary<string, Profil> profile = new Dictionary<string, Profil>();
        readonly Dictionary<string, string> parowane = new Dictionary<string, string>();  // id -> device code after op 10
        readonly Dictionary<string, string> sesje = new Dictionary<string, string>();     // id -> session token
        readonly List<string[]> jednostki = new List<string[]>();
        readonly List<string[]> rachunki = new List<string[]>();
        readonly List<Zlecenie> zlecenia = new List<Zlecenie>();
        readonly List<Grupa> grupy = new List<Grupa>();
        readonly List<Przelew> przelewy = new List<Przelew>();
        readonly List<GrupaK> grupyK = new List<GrupaK>();
        readonly List<Kontrahent> kontrahenci = new List<Kontrahent>();

        /// <summary>The data file beside this assembly.</summary>
        public static string DomyslnyPlik
        {
            // CodeBase, not Location: a test runner may load a shadow copy without the data file.
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Bank).Assembly.CodeBase).LocalPath), "CyletorStub.dane.txt"); }
        }

        public Bank(string plikDanych)
        {
            foreach (string wiersz in File.ReadAllLines(plikDanych, Encoding.UTF8))
            {
                if (wiersz.Trim().Length == 0 || wiersz.StartsWith("#")) continue;
                string[] p = wiersz.Split('|');
                switch (p[0])
                {
                    case "kod":
                        Kod k = new Kod { Nazwa = p[2] };
                        foreach (string c in p[3].Split(';')) k.Certy.Add(c.Split('='));
                        kody[p[1]] = k;
                        break;
                    case "profil": profile[p[1]] = new Profil { Kod = p[2], Hash = p[3] }; break;
                    case "jednostka": jednostki.Add(p.Skip(1).ToArray()); break;
                    case "rachunek": rachunki.Add(p.Skip(1).ToArray()); break;
                    case "zlecenie": zlecenia.Add(new Zlecenie { Kod = p[1], Temat = p[2], Sms = p[3] == "true" }); break;
                    case "grupa": grupy.Add(new Grupa { Id = int.Parse(p[1]), Pola = p }); break;
                    case "przelew":
                        przelewy.Add(new Przelew { Id = int.Parse(p[1]), Grupa = int.Parse(p[2]), Pola = p,
                            Kwota = decimal.Parse(p[6], CultureInfo.InvariantCulture) });
                        break;
                    case "grupaKontrah": grupyK.Add(new GrupaK { Id = int.Parse(p[1]), Nazwa = p[2], Jednostka = p[3] }); break;
                    case "kontrahent":
                        kontrahenci.Add(new Kontrahent { Id = int.Parse(p[1]), Grupa = int.Parse(p[2]), Nazwa = p[3],
                            Rachunek = p[4], Adres = p[5], Autoryzowany = p[6] == "1" });
                        break;
                    default: ustawienia[p[0]] = p.Length > 1 ? p[1] : ""; break;
                }
            }
        }

        /// <summary>Answers one call of "prox" with the arguments it was sent.</summary>
        public Odpowiedz Wykonaj(string id, string code, string session, int op, string data)
        {
            id = id ?? ""; code = code ?? ""; session = session ?? ""; data = data ?? "";
            lock (blokada)
            {
                if (op == 10) return SprawdzKod(id, code);
                if (op == 11) return Zarejestruj(id, code, data);
                if (op == 12) return Zaloguj(id, code, data);

                string s;
                if (session.Length == 0 || !sesje.TryGetValue(id, out s) || s != session)
                    return Blad(BladSesji, "Niepoprawna lub wygasła sesja", "");

                Odpowiedz o;
                switch (op)
                {
                    case 13: return Wyloguj(id);
                    case 4: if (data.Length == 0) return Wyloguj(id); o = PodpiszKod(id, data); break;
                    case 1: o = Widok(data); break;
                    case 21: o = Przelewy(data); break;
                    case 22: o = PodpiszPrzelewy(id, data); break;
                    case 25: o = GrupyKontrah(); break;
                    case 26: o = KontrahenciGrupy(data); break;
                    case 27: o = AutoryzujKontrah(id, data); break;
                    default: o = Blad(-1, "Nieznana operacja " + op, ""); break;
                }
                // The token changes after every accepted request; a refused one leaves it valid.
                bool ok = (op == 4 || op == 22 || op == 27) ? o.Wyn == 0 : o.Wyn == 1;
                o.S2 = ok ? NowaSesja(id) : session;
                return o;
            }
        }

        static Odpowiedz Blad(int wyn, string opis, string s2)
        {
            return new Odpowiedz { Wyn = wyn, Opis = opis, S2 = s2 };
        }

        string NowaSesja(string id)
        {
            return sesje[id] = Guid.NewGuid().ToString("N");
        }

        string Ustawienie(string nazwa)
        {
            string w;
            return ustawienia.TryGetValue(nazwa, out w) ? w : "";
        }

        /// <summary>Certificate list as Profil.zaladujListeCertow reads it: serial, description, serial, ...</summary>
        string ListaCertow(Kod k)
        {
            string sep = ((char)int.Parse(Ustawienie("separatorCertow"))).ToString();
            return string.Join(sep, k.Certy.Select(c => c[0] + sep + (c.Length > 1 ? c[1] : "")));
        }

        bool CzyCertOperatora(string id, string serial)
        {
            Profil p;
            Kod k;
            return profile.TryGetValue(id, out p) && kody.TryGetValue(p.Kod, out k) && k.Certy.Any(c => c[0] == serial);
        }

        // op 10: NowyProfil.paruj_1 reads the list from _odp and wants _wyn 1.
        Odpowiedz SprawdzKod(string id, string code)
        {
            Kod k;
            if (!kody.TryGetValue(code, out k)) return Blad(-10, "Nieznany kod urządzenia", "");
            parowane[id] = code;
            return new Odpowiedz { Wyn = 1, Opis = "OK", Odp = ListaCertow(k) };
        }

        // op 11: data "snNoe:signature:passwordHash"; paruj_2 returns _odp + ":" + _opis, which
        // NowyProfil stores as the profile's name and bank name.
        Odpowiedz Zarejestruj(string id, string code, string data)
        {
            Kod k;
            if (!kody.TryGetValue(code, out k)) return Blad(-10, "Nieznany kod urządzenia", "");
            string kodParowany;
            if (!parowane.TryGetValue(id, out kodParowany) || kodParowany != code)
                return Blad(-11, "Brak pierwszego kroku parowania dla tego urządzenia", "");
            if (profile.ContainsKey(id)) return Blad(-12, "Profil już istnieje", "");
            string[] p = data.Split(':');
            if (p.Length != 3 || p[1].Length == 0 || p[2].Length == 0)
                return Blad(-13, "Niepełne dane profilu", "");
            if (!k.Certy.Any(c => c[0] == p[0])) return Blad(-14, "Certyfikat nie jest przypisany do operatora", "");
            profile[id] = new Profil { Kod = code, Hash = p[2] };
            parowane.Remove(id);
            return new Odpowiedz { Wyn = 1, Opis = Ustawienie("bank"), Odp = k.Nazwa };
        }

        // op 12: data "hash|version|antivirus"; read by Logowanie.czyZalogowanyAS_Odp.
        Odpowiedz Zaloguj(string id, string code, string data)
        {
            Profil p;
            if (!profile.TryGetValue(id, out p)) return Blad(BrakProfilu, "Nieznany profil", "");
            if (p.Kod != code || data.Split('|')[0] != p.Hash) return Blad(-104, "Niepoprawne hasło", "");
            string klucz = jednostki.Where(j => j[2] == "1").Select(j => j[0]).FirstOrDefault() ?? "";
            string stare = string.Join("#", jednostki.Select(j => j[0] + "," + j[1]));
            string nowe = string.Concat(jednostki.Select(j => j[0] + "," + j[1] + "," + j[2] + "#"));
            string rach = string.Join("#", rachunki.Select(r => r[0] + "," + r[1] + "," + r[2]));
            return new Odpowiedz
            {
                Wyn = 1,
                Opis = ListaCertow(kody[p.Kod]) + "#" + klucz + "#" + Ustawienie("klient") + "#" + Ustawienie("komunikat") + "#" + Ustawienie("wersja"),
                Odp = stare + "|" + nowe + "|" + rach,
                S2 = NowaSesja(id)
            };
        }

        // op 13, op 4 with no data.
        Odpowiedz Wyloguj(string id)
        {
            sesje.Remove(id);
            return new Odpowiedz { Wyn = 1, Opis = "Wylogowano" };
        }

        Zlecenie Oczekujace()
        {
            return zlecenia.FirstOrDefault(z => !z.Zakonczone);
        }

        IEnumerable<Przelew> DoPodpisu(int grupa, bool teNiezaakceptowane)
        {
            return przelewy.Where(p => p.Grupa == grupa && !p.Podpisany && (teNiezaakceptowane || p.Pola[15] == "1"));
        }

        // op 1: data starts with the flag "1"/"0" (include transfers not yet accepted). The body
        // is read by WidokZagregowany.czyJestZlecenieAS_Odp with a plain text search, not as XML.
        Odpowiedz Widok(string data)
        {
            bool wszystkie = data.StartsWith("1");
            Zlecenie z = Oczekujace();
            int ileK = kontrahenci.Count(k => !k.Autoryzowany);
            var grupyTxt = new List<string>();
            foreach (Grupa g in grupy)
            {
                var lista = DoPodpisu(g.Id, wszystkie).ToList();
                if (lista.Count == 0) continue;
                // opis#closed#id#to sign#"amount currency"#partly signed#date#certain (GrupaPrzelewow.parsuj)
                grupyTxt.Add(g.Pola[2] + "#" + g.Pola[3] + "#" + g.Id + "#" + lista.Count + "#"
                    + lista.Sum(p => p.Kwota).ToString("F2", CultureInfo.InvariantCulture) + " " + lista[0].Pola[7] + "#"
                    + lista.Count(p => p.Pola[10].Length > 0) + "#" + g.Pola[4] + "#" + g.Pola[5]);
            }
            string odp = "<Odpowiedz><Msg>" + (z == null ? "" : z.Kod + "&" + z.Temat) + "</Msg>"
                + "<CzyKarta>" + (z != null && z.Sms ? "true" : "false") + "</CzyKarta>"
                + "<Error>" + (ileK > 0 ? "Kontrahenci oczekujący na autoryzację: " + ileK : "") + "</Error>"
                + "<infStatus>" + string.Join("|", grupyTxt) + "</infStatus></Odpowiedz>";
            return new Odpowiedz { Wyn = 1, Opis = "OK", Odp = odp };
        }

        // op 4 with data: subject, serial, signature, flag, extra, joined by a separator the
        // program hides; the subject comes first and a certificate serial of the operator follows.
        Odpowiedz PodpiszKod(string id, string data)
        {
            Zlecenie z = Oczekujace();
            if (z == null) return Blad(ZlyPodpis, "Brak zlecenia do podpisu", "");
            if (!data.StartsWith(z.Temat)) return Blad(ZlyPodpis, "Podpisana treść nie zgadza się ze zleceniem", "");
            string reszta = data.Substring(z.Temat.Length);
            Profil p = profile[id];
            bool certOk = kody[p.Kod].Certy.Any(c =>
            {
                int i = reszta.IndexOf(c[0], StringComparison.Ordinal);
                return i > 0 && reszta.Length - i - c[0].Length > 10;
            });
            if (!certOk) return Blad(ZlyPodpis, "Brak podpisu certyfikatem operatora", "");
            // An SMS-confirmed order needs a second signature; _opis "1" tells the program to ask
            // for the SMS code, and _odp "ok" is the status of an accepted signature.
            bool czekaj = z.Sms && !z.CzekaNaSms;
            if (czekaj) z.CzekaNaSms = true; else z.Zakonczone = true;
            return new Odpowiedz { Wyn = 0, Opis = czekaj ? "1" : "0", Odp = "ok" };
        }

        static string[] Podzial(string nrb)
        {
            string n = nrb.Replace(" ", "").PadRight(26);
            return new[] { n.Substring(0, 2), n.Substring(2, 4), n.Substring(6, 4), n.Substring(10, 4),
                           n.Substring(14, 4), n.Substring(18, 4), n.Substring(22, 4) };
        }

        // The 31 '#'-separated fields that Przelew.parsuj reads.
        static string RekordPrzelewu(Przelew p)
        {
            // Data line: 1 id, 2 group, 3 type, 4 sender account, 5 title, 6 amount, 7 currency,
            // 8 date, 9 certain, 10 signatures, 11 sender, 12 receiver, 13 receiver account,
            // 14 modified by, 15 accepted.
            string[] d = p.Pola;
            string[] g = Podzial(d[13]);
            // The program rebuilds the receiver's account as ro7 ro2 ro5 ro4 ro3 ro6 ro1.
            string[] ro = { g[6], g[1], g[4], g[3], g[2], g[5], g[0] };
            var f = new List<string> { d[1], d[3], d[4], d[2], d[5], "", "", "",
                p.Kwota.ToString("F2", CultureInfo.InvariantCulture), d[7], d[8], d[9], d[10],
                d[11], "", "", "", d[12], "", "", "", d[8], d[14] };
            f.AddRange(ro);
            f.Add(d[15]);
            return string.Join("#", f);
        }

        // op 21: data "groupId|flag"; answer "LP#|" and the records separated by '|'.
        Odpowiedz Przelewy(string data)
        {
            string[] d = data.Split('|');
            int g;
            if (!int.TryParse(d[0], out g) || !grupy.Any(x => x.Id == g)) return Blad(-2, "Nieznana grupa przelewów", "");
            bool wszystkie = d.Length > 1 && d[1] == "1";
            return new Odpowiedz { Wyn = 1, Opis = "OK", Odp = "LP#|" + string.Join("|", DoPodpisu(g, wszystkie).Select(RekordPrzelewu)) };
        }

        // Shared by op 22 and op 27: "ids#snNoe#signature", ids joined by ','.
        Odpowiedz Podpisz<T>(string id, string data, List<T> wszystkie, Func<T, int> idOf, Func<T, bool> czyCzeka, Action<T> podpisz, string co) where T : class
        {
            string[] d = data.Split('#');
            if (d.Length != 3) return Blad(-2, "Niepoprawne dane do podpisu", "");
            if (!CzyCertOperatora(id, d[1])) return Blad(ZlyPodpis, "Certyfikat nie jest przypisany do operatora", "");
            if (d[2].Length <= 10) return Blad(ZlyPodpis, "Niepoprawny podpis", "");
            var wybrane = new List<T>();
            foreach (string s in d[0].Split(','))
            {
                int n;
                T x = int.TryParse(s, out n) ? wszystkie.FirstOrDefault(e => idOf(e) == n && czyCzeka(e)) : null;
                if (x == null) return Blad(3, co + " " + s + " nie istnieje lub już jest podpisany", "");
                wybrane.Add(x);
            }
            wybrane.ForEach(podpisz);
            return new Odpowiedz { Wyn = 0, Opis = d[0], Odp = "ok" };
        }

        // op 22: answered as MainApp.SubmitSignature and Przelewy.podpiszPrzelew read it.
        Odpowiedz PodpiszPrzelewy(string id, string data)
        {
            return Podpisz(id, data, przelewy, p => p.Id, p => !p.Podpisany, p => p.Podpisany = true, "Przelew");
        }

        // op 25: groups that hold counterparties to authorise, "|id#name#count#unit" per group.
        Odpowiedz GrupyKontrah()
        {
            var sb = new StringBuilder();
            foreach (GrupaK g in grupyK)
            {
                int ile = kontrahenci.Count(k => k.Grupa == g.Id && !k.Autoryzowany);
                if (ile > 0) sb.Append("|" + g.Id + "#" + g.Nazwa + "#" + ile + "#" + g.Jednostka);
            }
            return new Odpowiedz { Wyn = 1, Opis = "OK", Odp = sb.ToString() };
        }

        // op 26: data = group id; "|7;name;account;address" per counterparty to authorise.
        Odpowiedz KontrahenciGrupy(string data)
        {
            int g;
            if (!int.TryParse(data, out g) || !grupyK.Any(x => x.Id == g)) return Blad(-2, "Nieznana grupa kontrahentów", "");
            return new Odpowiedz { Wyn = 1, Opis = "OK", Odp = string.Concat(kontrahenci
                .Where(k => k.Grupa == g && !k.Autoryzowany)
                .Select(k => "|" + k.Id + ";" + k.Nazwa + ";" + k.Rachunek + ";" + k.Adres)) };
        }

        // op 27: authorises counterparties, answered like op 22 (pgKontrahenciGrupa wants "ok").
        Odpowiedz AutoryzujKontrah(string id, string data)
        {
            return Podpisz(id, data, kontrahenci, k => k.Id, k => !k.Autoryzowany, k => k.Autoryzowany = true, "Kontrahent");
        }
    }
}
