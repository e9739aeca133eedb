/*
 * Fills a cGlobal with the program's identity text and with the map from form keys to form types
 * that cGlobal builds on demand. It then refreshes the main window title and names the first and
 * home form keys. It runs from inside cGlobal's constructor, after MainForm has been set.
 */
using System;
using System.Windows.Forms;

namespace LorviRen
{
    public class cCustomize
    {
        private cGlobal Global;

        public cCustomize(cGlobal global)
        {

            Global = global;
            Global.ProgramName = "Program Name";
            Global.ProgramVersion = "Version 1.0";
            Global.ProgramDescription = "Program Description";

            // The keys are upper case because cGlobal stores built forms under the upper-cased
            // name. Each type needs a constructor that takes a cGlobal.
            Global.Available_Forms.Add("FRMABOUT", typeof(frmAbout));
            Global.Available_Forms.Add("FRMLOGIN", typeof(frmLogin));
            Global.Available_Forms.Add("FRMPLEASEWAIT", typeof(frmPleaseWait));
            Global.Available_Forms.Add("FRMHOME", typeof(frmHome));
            Global.Available_Forms.Add("FRMIMPORT", typeof(frmImport));
            Global.Available_Forms.Add("FRMDLGOPTIONS", typeof(frmDlgOptions));
            // This runs after the three program strings are assigned, so the title uses the new
            // values.
            Global.MainForm.UpdateTitle(Global);

            Global.FirstForm = "FRMLOGIN";
            Global.HomeForm = "FRMHOME";

           
            
        }

        private void perform_close_app(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
