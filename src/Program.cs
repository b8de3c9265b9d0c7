using System;
using System.Windows.Forms;

namespace Tiler
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainApp ma = new MainApp();
            // With no main form, the message loop runs until Application.Exit, which the Exit menu
            // item calls.
            Application.Run();
        }
    }
}
