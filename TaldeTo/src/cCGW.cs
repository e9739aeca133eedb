/*
 * Holds four string settings read from XML elements named like the fields. A null source or blank
 * XML leaves all four as empty strings, and the copy constructor copies each field across.
 */
using System.Xml.Serialization;

namespace TaldeTo
{
	public class cCGW
	{
		public string seccodes;
		public string defaultseccode;
		public string defaulttranstype;
		public string popverificationonly;

        public cCGW(cCGW source = null)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            seccodes = source.seccodes;
			defaultseccode = source.defaultseccode;
			defaulttranstype = source.defaulttranstype;
			popverificationonly = source.popverificationonly;
        }

		public cCGW(string xml)
		{
            if (string.IsNullOrWhiteSpace(xml)) {
                Clear();
                return;
            }
            DeSerialize(xml);
		}

		public void Clear()
		{
			seccodes = "";
			defaultseccode = "";
			defaulttranstype = "";
			popverificationonly = "";
        }

        /// <summary>
        /// Each call overwrites all four fields, so an element absent from xml replaces the earlier
        /// value with whatever Utility.XMLExtract returns for it.
        /// </summary>
        public void DeSerialize(string xml)
        {
			seccodes = Utility.XMLExtract(xml, "seccodes", false, false);
			defaultseccode = Utility.XMLExtract(xml, "defaultseccode", false, false);
			defaulttranstype = Utility.XMLExtract(xml, "defaulttranstype", false, false);
			popverificationonly = Utility.XMLExtract(xml, "popverificationonly", false, false);
        }

    }
}
