using System;
using System.Windows.Forms;

namespace MMO
{
    static class Program
    {
        /// <summary>
        /// The main window, for the classes that call back into it (map view, raw data files).
        /// </summary>
        public static MainForm theMainForm;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            theMainForm = new MainForm();
            Application.Run(theMainForm);
        }
    }
}
