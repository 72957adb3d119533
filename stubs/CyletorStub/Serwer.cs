// Stand-in for the bank's CYLETOR_PP SOAP service, written for tests. This file holds the HTTP and
// SOAP 1.1 side: an HttpListener on http://127.0.0.1:<port>/ that takes the request of operation
// "prox" (action "CYLETOR_PP/prox", wrapper proxRequest with id, code, session, op, data) and writes
// the proxResponse (proxResult, _wyn, _opis, _odp, _s2) that the program's CYLETOR_PPSoapClient
// reads. Plain System.Xml, no WCF service host. Bank.cs gives the answers.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace CyletorStub
{
    public sealed class Serwer
    {
        public const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string UslugaNs = "CYLETOR_PP";
        public const string Akcja = "CYLETOR_PP/prox";
        const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        readonly Bank bank;
        HttpListener listener;
        Thread watek;

        public Serwer() : this(new Bank(Bank.DomyslnyPlik)) { }

        public Serwer(Bank bank)
        {
            this.bank = bank;
        }

        public string Adres { get; private set; }

        public void Start(int port)
        {
            Adres = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Adres);
            listener.Start();
            watek = new Thread(Petla) { IsBackground = true, Name = "CyletorStub" };
            watek.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Stop();
            listener.Close();
            watek.Join(5000);
            listener = null;
        }

        void Petla()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }   // Stop() was called
                ThreadPool.QueueUserWorkItem(_ => Obsluz(ctx));
            }
        }

        void Obsluz(HttpListenerContext ctx)
        {
            try
            {
                string akcja = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
                if (ctx.Request.HttpMethod != "POST" || akcja != Akcja)
                {
                    Wyslij(ctx, 500, Blad("Client", "Nieobsługiwana akcja: " + akcja));
                    return;
                }
                XmlDocument zadanie = new XmlDocument();
                zadanie.Load(ctx.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(zadanie.NameTable);
                ns.AddNamespace("s", SoapNs);
                ns.AddNamespace("c", UslugaNs);
                XmlElement opakowanie = zadanie.SelectSingleNode("/s:Envelope/s:Body/c:*", ns) as XmlElement;
                if (opakowanie == null)
                {
                    Wyslij(ctx, 500, Blad("Client", "Brak treści żądania"));
                    return;
                }
                int op;
                if (!int.TryParse(Pole(opakowanie, "op"), out op))
                {
                    Wyslij(ctx, 500, Blad("Client", "Brak numeru operacji"));
                    return;
                }
                Odpowiedz o = bank.Wykonaj(Pole(opakowanie, "id"), Pole(opakowanie, "code"),
                    Pole(opakowanie, "session"), op, Pole(opakowanie, "data"));
                Wyslij(ctx, 200, Wynik(o));
            }
            catch (Exception ex)
            {
                try { Wyslij(ctx, 500, Blad("Server", ex.Message)); } catch { }
            }
        }

        /// <summary>Text of the child element of that name, null when absent or xsi:nil.</summary>
        static string Pole(XmlElement opakowanie, string nazwa)
        {
            foreach (XmlNode n in opakowanie.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null || e.LocalName != nazwa) continue;
                if (e.GetAttribute("nil", XsiNs) == "true") return null;
                return e.InnerText;
            }
            return null;
        }

        static byte[] Koperta(Action<XmlWriter> tresc)
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                tresc(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return ms.ToArray();
        }

        static byte[] Wynik(Odpowiedz o)
        {
            return Koperta(w =>
            {
                w.WriteStartElement("proxResponse", UslugaNs);
                w.WriteElementString("proxResult", UslugaNs, o.Wyn.ToString());
                w.WriteElementString("_wyn", UslugaNs, o.Wyn.ToString());
                w.WriteElementString("_opis", UslugaNs, o.Opis ?? "");
                w.WriteElementString("_odp", UslugaNs, o.Odp ?? "");
                w.WriteElementString("_s2", UslugaNs, o.S2 ?? "");
                w.WriteEndElement();
            });
        }

        static byte[] Blad(string kod, string tekst)
        {
            return Koperta(w =>
            {
                w.WriteStartElement("s", "Fault", SoapNs);
                w.WriteElementString("faultcode", "s:" + kod);
                w.WriteElementString("faultstring", tekst);
                w.WriteEndElement();
            });
        }

        static void Wyslij(HttpListenerContext ctx, int status, byte[] tresc)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = tresc.Length;
            ctx.Response.OutputStream.Write(tresc, 0, tresc.Length);
            ctx.Response.OutputStream.Close();
        }

        /// <summary>CyletorStub.exe port [data file]: serves on 127.0.0.1 until Enter or Ctrl+C.</summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("użycie: CyletorStub <port> [plik danych]");
                return 2;
            }
            Serwer s = new Serwer(new Bank(args.Length > 1 ? args[1] : Bank.DomyslnyPlik));
            s.Start(port);
            Console.WriteLine("CYLETOR_PP (zastępczy) nasłuchuje na " + s.Adres + " - Enter lub Ctrl+C kończy");
            ManualResetEvent koniec = new ManualResetEvent(false);
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; koniec.Set(); };
            // With no console input (EOF) only Ctrl+C ends it.
            new Thread(() => { if (Console.ReadLine() != null) koniec.Set(); }) { IsBackground = true }.Start();
            koniec.WaitOne();
            s.Stop();
            return 0;
        }
    }
}
