/*
 * Holds two string settings, merchantid and transtype, which can be copied from another instance,
 * read from XML by DeSerialize, or reset to empty strings by Clear.
 */
using System.Xml.Serialization;

namespace TaldeTo
{
	public class cCER
	{
		public string merchantid;
		public string transtype;

        public cCER(cCER source = null)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            merchantid = source.merchantid;
			transtype = source.transtype;
        }

		/// <summary>
		/// Null or whitespace XML clears both fields instead of parsing.
		/// </summary>
		public cCER(string xml)
		{
            if (string.IsNullOrWhiteSpace(xml)) {
                Clear();
                return;
            }
            DeSerialize(xml);
		}

		public void Clear()
		{
			merchantid = "";
			transtype = "";
        }

        public void DeSerialize(string xml)
        {
			merchantid = Utility.XMLExtract(xml, "merchantid", false, false);
			transtype = Utility.XMLExtract(xml, "transtype", false, false);
        }

    }
}
