using System;
using System.Net;

namespace TaldeTo
{
    public class TaldeTo
    {
        public bool _Debug;
        public bool debug {
            get { return this._Debug; }
            set
            {
                this._Debug = value;
            }
        }
        /// <summary>
        /// These static defaults are shared by all instances and are the fallback whenever an
        /// address is set blank.
        /// </summary>
        public static string default_transURL = "https://trans.payments.example";
        public static string default_statsURL = "https://stats.payments.example";
        public static string default_test_transURL = "http://test.payments.example";
        public static string default_test_statsURL = "http://test.payments.example";
        /// <summary>
        /// This is set to the full URL of the Transaction server without trailing slash.
        /// </summary>
        public string _transURL = "https://trans.payments.example";
        public string transURL
        {
            // A blank or whitespace-only stored value reads back as the default, so callers never
            // get an empty server address.
            get { return _transURL.Trim().Length <= 0 ? default_transURL : _transURL; }
            set
            {
                // Null, empty or whitespace-only input stores the default rather than a blank, so
                // "" or "  " resets the address to default_transURL.
                string v = ((value == null) || (value.Trim().Length == 0)) ? default_transURL : value;

                if (_transURL != v)
                {
                    _transURL = v;
                }

            }
        }
        /// <summary>
        /// This is set to the full URL of the Images server without trailing slash.
        /// </summary>
        public string _statsURL = "https://stats.payments.example";
        public string statsURL
        {
            get { return _statsURL.Trim().Length <= 0 ? default_statsURL : _statsURL; }
            set {
                // Same rule as transURL: a blank value resets the address to default_statsURL.
                string v = ((value == null) || (value.Trim().Length == 0)) ? default_statsURL : value;
                if (_statsURL != v)
                    _statsURL = v;
            }
        }
        /// <summary>
        /// This is the IWebProxy object that is given to the Login, Transact, Reports, Images and
        /// Sessions objects when they are created.
        /// </summary>
        private IWebProxy _Proxy;
        private bool _usePreconfigProxy;
        public IWebProxy Proxy
        {
            get => _Proxy;
            set => _Proxy = value;
        }
        /// <summary>
        /// When set, the value is also applied to the Login, Transact, Reports, Images and
        /// Sessions objects that have already been created.
        /// </summary>
        public bool UsePreconfigProxy
        {
            get => _usePreconfigProxy;
            set
            {
                // The flag is pushed only to helpers already created; ones not yet built are left
                // alone here.
                _usePreconfigProxy = value;

                if (_Login != null) _Login.UsePreconfigProxy = _usePreconfigProxy;
                if (_Transact != null) _Transact.UsePreconfigProxy = _usePreconfigProxy;
                if (_Reports != null) _Reports.UsePreconfigProxy = _usePreconfigProxy;
                if (_Images != null) _Images.UsePreconfigProxy = _usePreconfigProxy;
                if (_Sessions != null) _Sessions.UsePreconfigProxy = _usePreconfigProxy;
            }
        }

        public Login _Login;
        /// <summary>
        /// Each helper is built once on first access and copies the proxy current at that moment,
        /// so setting Proxy afterwards does not reach helpers that already exist.
        /// </summary>
        public Login Login => _Login ?? (_Login = new Login(this) { Proxy = _Proxy });

        public Transact _Transact;
        public Transact Transact => _Transact ?? (_Transact = new Transact(this) { Proxy = _Proxy });

        public Reports _Reports;
        public Reports Reports => _Reports ?? (_Reports = new Reports(this) { Proxy = _Proxy });

        public Images _Images;
        public Images Images => _Images ?? (_Images = new Images(this) { Proxy = _Proxy });

        public Sessions _Sessions;
        public Sessions Sessions => _Sessions ?? (_Sessions = new Sessions(this) { Proxy = _Proxy });
        public string version = "1.0.0";
        public Validate _Validate;
        /// <summary>
        /// Unlike the other helpers, Validate is built without this settings object and gets no
        /// proxy.
        /// </summary>
        public Validate Validate => _Validate ?? (_Validate = new Validate());
    }
}
