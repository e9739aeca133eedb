/*
 * Holds two string settings, seccodes and defaultseccode, which can be copied from another
 * instance, parsed from XML by DeSerialize, or reset to empty strings.
 */
using System.Xml.Serialization;

namespace TaldeTo
{
	public class cGMS
	{
		public string seccodes;
		public string defaultseccode;

        public cGMS(cGMS source = null)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            seccodes = source.seccodes;
			defaultseccode = source.defaultseccode;
        }

		public cGMS(string xml)
		{
            // Blank XML is treated like no source: both fields become empty strings.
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
        }

        public void DeSerialize(string xml)
        {
			seccodes = Utility.XMLExtract(xml, "seccodes", false, false);
			defaultseccode = Utility.XMLExtract(xml, "defaultseccode", false, false);
        }

    }
}
