/*
 * Holds three string settings, seccodes, defaultseccode and defaulttranstype, filled by copying
 * another instance or by reading XML elements of the same names.
 */
using System.Xml.Serialization;

namespace TaldeTo
{
	public class cCPC
	{
		public string seccodes;
		public string defaultseccode;
		public string defaulttranstype;

        public cCPC(cCPC source = null)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            seccodes = source.seccodes;
			defaultseccode = source.defaultseccode;
			defaulttranstype = source.defaulttranstype;
        }

		/// <summary>
		/// Blank or null XML falls back to Clear, leaving every field an empty string.
		/// </summary>
		public cCPC(string xml)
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
        }

        public void DeSerialize(string xml)
        {
			seccodes = Utility.XMLExtract(xml, "seccodes", false, false);
			defaultseccode = Utility.XMLExtract(xml, "defaultseccode", false, false);
			defaulttranstype = Utility.XMLExtract(xml, "defaulttranstype", false, false);
        }

    }
}
