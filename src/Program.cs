using System;
using System.Windows.Forms;

namespace netset
{
    public static class Program
    {
        /// <summary>
        /// Arguments: layout file, region key, default IP address. The exit code is MainWindow's
        /// ExitCode: 0 after NextClose and -1 after CancelClose.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            MainWindow mainWindow = new MainWindow(args);
            Application.Run(mainWindow);
            return mainWindow.ExitCode;
        }
    }
}
