/*
 * The program's start: runs the wizard window on an STA thread. RM stands in for the program's
 * hidden resource strings; it hands back the key it is asked for (see shared/GUIDE.md).
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public static class Program
    {
        /// <summary>
        /// Stand-in for the hidden "TreeLP\tN" strings: GetString returns its key unchanged.
        /// </summary>
        public static readonly ResourceManager RM = new KeyResourceManager();

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }

        private sealed class KeyResourceManager : ResourceManager
        {
            public override string GetString(string name)
            {
                return name;
            }
        }
    }
}
