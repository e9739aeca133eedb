/*
 * Holds ten string flags and values read from XML elements named like the fields. Every field is a
 * string, including enabled switches and swipe_dl_dob_prompt_floor, so no value is parsed or
 * checked here. An instance can be copied field by field, parsed from XML, or reset to empty
 * strings.
 */
using System.Xml.Serialization;

namespace TaldeTo
{
	public class cECC
	{
		public string active;
		public string date_of_birth_enabled;
		public string auth_only_enabled;
		public string phone10_enabled;
		public string service_type;
		public string imaging_check_reader;
		public string conversion_only;
		public string swipe_dl_dob_prompt_enabled;
	    public string swipe_dl_dob_prompt_floor;
		public string certegy_merchant_id;

        /// <summary>
        /// A bare null literal matches both this constructor and the string one, so new cECC(null)
        /// needs a cast; new cECC() picks this one and clears all fields.
        /// </summary>
        public cECC(cECC source = null)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            active = source.active;
            date_of_birth_enabled = source.date_of_birth_enabled;
            auth_only_enabled = source.auth_only_enabled;
            phone10_enabled = source.phone10_enabled;
            service_type = source.service_type;
            imaging_check_reader = source.imaging_check_reader;
            conversion_only = source.conversion_only;
            swipe_dl_dob_prompt_enabled = source.swipe_dl_dob_prompt_enabled;
            swipe_dl_dob_prompt_floor = source.swipe_dl_dob_prompt_floor;
			certegy_merchant_id = source.certegy_merchant_id;
        }

		/// <summary>
		/// Null, empty or whitespace XML clears every field instead of calling DeSerialize.
		/// </summary>
		public cECC(string xml)
		{
            if (string.IsNullOrWhiteSpace(xml))
            {
                Clear();
                return;
            }
            DeSerialize(xml);
		}

		public void Clear()
		{
			active = "";
			date_of_birth_enabled = "";
			auth_only_enabled = "";
			phone10_enabled = "";
			service_type = "";
			imaging_check_reader = "";
			conversion_only = "";
			swipe_dl_dob_prompt_enabled = "";
			swipe_dl_dob_prompt_floor = "";
			certegy_merchant_id = "";
        }

        /// <summary>
        /// Overwrites all ten fields on every call, each from its own element in xml.
        /// </summary>
        public void DeSerialize(string xml)
        {
			active = Utility.XMLExtract(xml, "active", false, false);
			date_of_birth_enabled = Utility.XMLExtract(xml, "date_of_birth_enabled", false, false);
			auth_only_enabled = Utility.XMLExtract(xml, "auth_only_enabled", false, false);
			phone10_enabled = Utility.XMLExtract(xml, "phone10_enabled", false, false);
			service_type = Utility.XMLExtract(xml, "service_type", false, false);
			imaging_check_reader = Utility.XMLExtract(xml, "imaging_check_reader", false, false);
			conversion_only = Utility.XMLExtract(xml, "conversion_only", false, false);
			swipe_dl_dob_prompt_enabled = Utility.XMLExtract(xml, "swipe_dl_dob_prompt_enabled", false, false);
			swipe_dl_dob_prompt_floor = Utility.XMLExtract(xml, "swipe_dl_dob_prompt_floor", false, false);
			certegy_merchant_id = Utility.XMLExtract(xml, "certegy_merchant_id", false, false);
        }

    }
}
