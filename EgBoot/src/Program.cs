using System;
using System.Windows.Forms;

namespace EgBoot
{
    static class Program
    {
        /// <summary>
        /// The splash stays up while MainForm's constructor boots the engine; MainForm then runs
        /// in the tray until it is stopped.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            EgCoreSplash splash = new EgCoreSplash();
            splash.Show();
            splash.Refresh();

            MainForm mainForm = new MainForm();

            splash.Close();
            Application.Run(mainForm);
        }
    }
}
