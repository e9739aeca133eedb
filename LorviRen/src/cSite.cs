/*
 * Holds one site's details as plain public fields, with no behaviour: integer ids, text fields and
 * surcharge flags that callers set and read directly.
 */
namespace LorviRen
{
    /// <summary>
    /// One site of the logged-in user, as GetUserClientSite listed it; Global.Sites keys them by
    /// site id.
    /// </summary>
    public class cSite
    {
        /// <summary>
        /// The three ids and the four flags start at 0 and false until they are set.
        /// </summary>
        public int clientid;
        public int siteid;
        public int priceid;
        /// <summary>
        /// Each string field starts as "" rather than null.
        /// </summary>
        public string merchantid = "";
        public string businesstype = "";
        public string creditroute = "";
        public string checkroute = "";
        public string giftroute = "";
        public string cardtypes = "";
        public string checkmask = "";
        public string clientname = "";
        public string sitename = "";
        public string dba = "";
        public string address = "";
        public string address2 = "";
        public string city = "";
        public string state = "";
        public string zip = "";
        public string country = "";
        public string phone = "";
        public string email = "";
        /// <summary>
        /// The percentage is kept as text; this class neither parses nor checks it.
        /// </summary>
        public string surcharge_percentage = "";
        public bool force_surcharge;
        public bool skip_surcharge_binlookup;
        public bool surcharge_active;
        public bool level3indicator;
    }
}
