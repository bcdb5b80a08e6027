/*
 * Lets the user pick a folder. FileName holds the chosen folder with '\' separators, the form
 * the rest of the program splits paths by.
 */
using System;
using System.Windows.Forms;

namespace FolderSelect
{
    public class FolderSelectDialog
    {
        public string FileName { get; private set; }

        /// <summary>
        /// Shows the dialog over the window whose handle is given; true when a folder was chosen.
        /// </summary>
        public bool ShowDialog(IntPtr owner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(Control.FromHandle(owner)) != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath.Replace('/', '\\');
                return true;
            }
        }
    }
}
