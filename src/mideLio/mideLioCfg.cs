/*
 * XML-serialized configuration root holding a format version, logging switch and location,
 * language, saved profiles and a PIN cache flag. The constructor sets the defaults, and any value
 * that deserialization does not supply keeps its default.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace mideLio
{
    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute("mideLioCfg")]
    public class mideLioCfg
    {
        private int _ver;
        private bool _czyLog;
        private string _gdzieLog;
        /// <summary>
        /// Defaults: version 2, logging off, log location and language from the string table, an
        /// empty profile list and the PIN cache off; MainApp later overwrites Version with its own
        /// constant.
        /// </summary>
        public mideLioCfg()
        {
            this._ver = 2;
            this._czyLog = false;
            this._gdzieLog = App.StringConstants.Get(13954);
            this._profile = new System.Collections.Generic.List<mideLio.Profil>();
            _jakiJezyk = App.StringConstants.Get(12107);
            _pinCache = false;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ver")]
        public int Version
        {
            get
            {
                return this._ver;
            }
            set
            {
                this._ver = value;
            }
        }

        /// <remarks/>
        public bool czyLog
        {
            get
            {
                return this._czyLog;
            }
            set
            {
                this._czyLog = value;
            }
        }

        /// <remarks/>
        public string gdzieLog
        {
            get
            {
                return this._gdzieLog;
            }
            set
            {
                this._gdzieLog = value;
            }
        }

        /// <remarks/>
        private string _jakiJezyk;
        /// <summary>
        /// Stored as jakiJezyk even though the property is named Language; changing the element
        /// name would stop existing files from setting it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("jakiJezyk")]
        public string Language
        {
            get
            {
                return this._jakiJezyk;
            }
            set
            {
                this._jakiJezyk = value;
            }
        }

        /// <summary>
        /// Starts as an empty list from the constructor; the setter accepts null, after which the
        /// getter returns null.
        /// </summary>
        private System.Collections.Generic.List<mideLio.Profil> _profile;
        /// <remarks/>
        public System.Collections.Generic.List<mideLio.Profil> profile
        {
            get
            {
                return this._profile;
            }
            set
            {
                this._profile = value;
            }
        }
        /// <remarks/>
        private bool _pinCache;
        public bool pinCache
        {
            get
            {
                return this._pinCache;
            }
            set
            {
                this._pinCache = value;
            }
        }
    }
}
