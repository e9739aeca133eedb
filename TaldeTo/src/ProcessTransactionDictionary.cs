/*
 * Supplies the allowed and forbidden key lists that a ValidatedDictionary uses for its rules. The
 * constructor hands one factory delegate for each list to SetRules. Each factory first calls Load
 * with its flag and returns the base class's stored list when that call succeeds. Otherwise it
 * fills a fresh list with defaults, passes it to Save and returns it.
 */
using System.Collections.Generic;


namespace TaldeTo
{
    public class ProcessTransactionDictionary : ValidatedDictionary
    {
        public ProcessTransactionDictionary() : base()
        {
            // Passes the factories as delegates, so the key lists come from these methods rather
            // than from the constructor itself.
            SetRules(new delKeyNameFactory(AllowedKeyFactory), new delKeyNameFactory(ForbiddenKeyFactory));
        }

        protected List<string> AllowedKeyFactory()
        {
            List<string> keys = new List<string>();
            // On a successful load, the empty local list is dropped and AllowedKeys is returned
            // instead.
            if (Load(true)) return AllowedKeys;
            //if no file, use default values..and save the file
            Default_Keys(true, keys);
            Save(true, keys);
            return keys;
        }

        protected List<string> ForbiddenKeyFactory()
        {
            List<string> keys = new List<string>();
            // On a successful load, the empty local list is dropped and ForbiddenKeys is returned
            // instead.
            if (Load(false)) return ForbiddenKeys;
            //if no file, use default values..and save the file
            Default_Keys(false, keys);
            Save(false, keys);
            return keys;
        }

        protected void Default_Keys(bool allowed, List<string> keys)
        {
            // Only the allowed list has defaults; with false, the caller's list is left as it was.
            if (!allowed) return;

            // Names are added with their casing exactly as written, for example both "Auditadjust"
            // and "auditno".
            keys.Add("AmtClinic4W");
            keys.Add("AmtDental4X");
            keys.Add("AmtHealth4S");
            keys.Add("AmtPrescr4U");
            keys.Add("AmtVision4V");
            keys.Add("Auditadjust");
            keys.Add("auditno");
            keys.Add("chargetype");
            keys.Add("checkindate");
            keys.Add("checkintime");
            keys.Add("checkoutdate");
            keys.Add("checkouttime");
            keys.Add("customercode");
            keys.Add("duplicates_window");
            keys.Add("ebt");
            keys.Add("ebt_transid");
            keys.Add("egoodsindicator");
            keys.Add("extracharge");
            keys.Add("feeusagetype");
            keys.Add("IIASindicator");
            keys.Add("IIASVerified");
            keys.Add("match_window");
            keys.Add("nonroomcharge");
            keys.Add("noshow");
            keys.Add("prestigiousind");
            keys.Add("quasicash");
            keys.Add("RentalAgrmntNbr");
            keys.Add("rentalcity");
            keys.Add("RentalClassID");
            keys.Add("rentaldate");
            keys.Add("rentaldistance");
            keys.Add("rentaldistanceunit");
            keys.Add("rentallocationdba");
            keys.Add("rentalreturndate");
            keys.Add("rentalreturntime");
            keys.Add("rentalstate");
            keys.Add("rentaltime");
            keys.Add("rentername");
            keys.Add("retrievalrefno");
            keys.Add("returncity");
            keys.Add("returnlocationid");
            keys.Add("returnstate");
            keys.Add("roomamount");
            keys.Add("roomnumber");
            keys.Add("roomrate");
            keys.Add("roomratetax");
            keys.Add("roomtax");
            keys.Add("shipdate");
            keys.Add("stayduration");
            keys.Add("use_pooled");
            keys.Add("vehicleclassid");
            keys.Add("voucherno");
        }
    }
}
