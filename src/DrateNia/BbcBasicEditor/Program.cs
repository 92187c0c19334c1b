using System;
using System.Windows.Forms;

namespace DrateNia.BbcBasicEditor
{
    static class Program
    {
        /// <summary>
        /// Gets the command line arguments used to start the program.
        /// </summary>
        public static String[] CommandLineArguments { get; private set; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Stored before the main form is created, so the arguments are already set when it is
            // constructed.
            CommandLineArguments = args;
            Application.EnableVisualStyles();
            // Must run before any window is created, so it comes before Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainInterface());
        }
    }
}
