using System;
using System.Windows.Forms;
using PCPeregrinatoService.Supporting;

namespace PCPeregrinatoService
{
    static class Program
    {
        /// <summary>
        /// Sets up the connections, then runs the window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Processings.Initialise();
            Application.Run(new UI.Connections());
        }
    }
}
