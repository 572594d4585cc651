/*
 * Entry point: sets the restart flag if any argument equals "/restart" in any letter case
 * (ToLower), then runs MainForm with it, which restarts the spooler once it loads.
 */
using System;
using System.Windows.Forms;

namespace PrinterSpoolerRestart {
    internal static class Program {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            bool bRestart = false;
            foreach (string sArg in args) {
                if (sArg.ToLower() == "/restart") {
                    bRestart = true;
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(bRestart));
        }
    }
}
