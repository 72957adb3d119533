using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using CyletorStub;
using mideLio.CYLETOR;
using Xunit;

namespace mideLio.Tests
{
    /// <summary>
    /// The program's own service client against the stand-in for the bank's service
    /// (stubs/CyletorStub), started in-process on 127.0.0.1 with its data file.
    /// </summary>
    public sealed class CyletorClientTests : IDisposable
    {
        // The profile and device code seeded in CyletorStub.dane.txt; its password is "haslo123".
        const string Profil = "TESTUDID0001:seed-0001";
        const string Kod = "KOD-12345";

        readonly Serwer serwer = new Serwer();
        readonly CYLETOR_PPSoapClient klient;

        public CyletorClientTests()
        {
            // Binding port 0 lets the system choose a free loopback port; the listener is stopped
            // at once so the stub can bind that same port.
            TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            serwer.Start(port);
            klient = new CYLETOR_PPSoapClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + port + "/"));
        }

        public void Dispose()
        {
            // Abort, not Close, so that a channel left faulted by a failed call does not throw
            // during cleanup.
            klient.Abort();
            serwer.Stop();
        }

        /// <summary>The password hash that Logowanie and NowyProfil send: SHA-512, Base64 of UTF-8.</summary>
        static string Hash(string haslo)
        {
            using (var sha = System.Security.Cryptography.SHA512.Create())
                return Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(haslo)));
        }

        [Fact]
        public void Enrolment_ChecksTheCodeThenRegistersTheProfile()
        {
            int wyn;
            string opis, odp, s2;
            string id = "UDID-TEST-42:3f2a9c1e-7b4d";

            // Op 10 with an empty session checks only the device code; a wyn of 1 means the step
            // was accepted.
            klient.prox(id, Kod, "", 10, "", out wyn, out opis, out odp, out s2);
            Assert.Equal(1, wyn);
            // NowyProfil.paruj_1 takes the certificate list from _odp: serial, description, serial, ...
            string serial = odp.Split((char)868)[0];
            Assert.Equal("1A2B3C4D", serial);

            // The data is the serial, a Base64 field and the new password's hash, joined by ':'.
            klient.prox(id, Kod, "", 11, serial + ":c2lnbmF0dXJlLW9mLXRoZS1pZA==:" + Hash("nowe-haslo"),
                out wyn, out opis, out odp, out s2);
            Assert.Equal(1, wyn);
            Assert.Equal("Jan Kowalski:Bank Testowy S.A.", odp + ":" + opis);   // what paruj_2 returns
            // The same login as op 12 with the new hash; prox returns proxResult, which the stub
            // always sets to the same number as _wyn.
            Assert.Equal(1, klient.prox(id, Kod, "", 12, Hash("nowe-haslo") + "|1.1.3.2|0", out wyn, out opis, out odp, out s2));
        }

        [Fact]
        public void Login_ThroughProxAsync_RaisesCompletedWithTheProfileData()
        {
            proxCompletedEventArgs e = null;
            var gotowe = new ManualResetEventSlim();
            klient.proxCompleted += (s, a) => { e = a; gotowe.Set(); };

            klient.proxAsync(Profil, Kod, "", 12, Hash("haslo123") + "|1.1.3.2|0");

            // The time limit makes a missing event fail the test instead of hanging it.
            Assert.True(gotowe.Wait(TimeSpan.FromSeconds(30)), "proxCompleted not raised");
            Assert.Null(e.Error);
            Assert.Equal(1, e._wyn);
            // _opis: certificates#unitKey#client#bankMessage#version; _odp: oldUnits|units|accounts
            string[] opis = e._opis.Split('#');
            Assert.Equal("1A2B3C4D", opis[0].Split((char)868)[0]);
            // Exactly four fields must follow the certificates; the bank message field is empty
            // here.
            Assert.Equal(new[] { "1", "Firma Testowa Sp. z o.o.", "", "1132" }, opis.Skip(1));
            string[] odp = e._odp.Split('|');
            // Each unit ends in '#', including the last, so the text ends with '#'.
            Assert.Equal("1,Centrala,1#2,Oddział Kraków,0#", odp[1]);
            Assert.StartsWith("1,61109010140000071219812874,Rachunek bieżący#", odp[2]);
            // _s2 carries the session that later calls send back as their session argument.
            Assert.False(string.IsNullOrEmpty(e._s2));
        }

        [Fact]
        public void Request_WithAWrongSession_IsRefusedWithMinus21()
        {
            int wyn;
            string opis, odp, sesja;
            klient.prox(Profil, Kod, "", 12, Hash("haslo123") + "|1.1.3.2|0", out wyn, out opis, out odp, out sesja);
            Assert.Equal(1, wyn);

            // Appending "x" gives a session that differs from the one issued, so op 25 is refused
            // with -21.
            klient.prox(Profil, Kod, sesja + "x", 25, "", out wyn, out opis, out odp, out sesja);
            Assert.Equal(-21, wyn);
        }
    }
}
