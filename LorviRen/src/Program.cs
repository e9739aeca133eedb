using System;
using System.Windows.Forms;

namespace LorviRen
{
    static class Program
    {
        /// <summary>
        /// The program's start: the main form takes the command line and opens on the first screen
        /// that cCustomize names (the login screen).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args));
        }
    }
}
