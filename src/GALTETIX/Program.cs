using System;
using System.Windows.Forms;

namespace GALTETIX
{
    static class Program
    {
        /// <summary>
        /// The command line, read by ControlForm as key/value pairs, e.g.
        /// "DEBUG_DISABLEAUTHENTICATION true".
        /// </summary>
        public static string[] arguments = new string[0];

        [STAThread]
        static void Main(string[] args)
        {
            arguments = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ControlForm());
        }
    }
}
