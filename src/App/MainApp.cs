/*
 * Holds the static state shared by all parts of MainApp: the service binding, endpoint and client
 * certificate set in the constructor, the idle countdown, configuration, session token and login
 * flags, current selections and the signed-in profile. Any code in the process can read or replace
 * these fields.
 */
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using mideLio;
using mideLio.CYLETOR;
using System;
using System.Security.Cryptography;

namespace App
{
    public sealed partial class MainApp
    {
        static protected string cyletorUrl;
        static public System.ServiceModel.BasicHttpBinding binding;  //bindingCYLETOR

        static public EndpointAddress m_adres;

        static public X509Certificate2 cyletorAppCert;

        static protected string BaseUrl;
        static protected string salt;

        /// <summary>
        /// Remaining idle time; ResetIdleTimer refills it and MainWindow's timer decreases it.
        /// </summary>
        static public System.TimeSpan idleTime;


        static public mideLioCfg Config;

        static public string CurrentAction;
        /// <summary>
        /// Device identifier built by BuildDeviceId() in the constructor; it prefixes every profile uid
        /// sent to the service.
        /// </summary>
        static public string m_udid;
        /// <summary>
        /// Session token sent with each request; empty after construction and after Logout,
        /// replaced by each successful SubmitSignature reply.
        /// </summary>
        static public string m_sesja;
        static public bool czyZalogowany = false;
        static public bool czyAntywirus = false;
        /// <summary>
        /// Set by MainWindow when the idle countdown runs out, just before the automatic logout.
        /// </summary>
        static public bool czyTimeout = false;

        static public GrupaPrzelewow m_zaznaczonaGrupa = new GrupaPrzelewow();
        static public GrupaKontrah m_zaznaczonaGrupaKontrah = new GrupaKontrah();
        static public string Language;

        public static string m_lastProfUid;
        public static int m_lastShift;


        static public mideLio.Profil CurrentProfile;
        static public Przelew m_przelew;
    }
}
