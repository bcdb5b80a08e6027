/*
 * Handles the main wizard form's events. Browsing records a chosen source folder in shared fields.
 * The tree handlers pass a node's check state down to its children and hide the check boxes of
 * root nodes. The link handlers start processes named by string-table entries. Changing the
 * destination list reshows controls and sets operationMode, outputKind, the output path and the
 * save dialog, which the export code reads later. Changing the source list stores its index in
 * fileNamePattern, and BuildMessageFileName uses that index to pick a file-name layout.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using FolderSelect;

namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        /// <summary>
        /// Lets the user pick one source folder, replacing any earlier choice of single files.
        /// </summary>
        private void OnBrowseClick(object sender, EventArgs e)
        {

            try
            {
                // The list is cleared before the dialog opens, so it stays empty even if the user
                // cancels.
                sourcePstFiles.Clear();

                FolderSelectDialog folderDialog = new FolderSelectDialog();

                // The dialog is owned by this window's handle. The fields are updated only when it
                // returns true, so cancelling leaves the old text box and folder unchanged.
                if (folderDialog.ShowDialog(Handle))
                {
                    folderPathBox.Text = folderDialog.FileName;
                    // filesChosen is set to false so that the folder in strSourceDirectory becomes
                    // the source, not individual files.
                    filesChosen = false;
                    strSourceDirectory = folderDialog.FileName;
                }

            }
            catch
            {
                // Any exception while clearing the list or showing the dialog hides the options
                // group instead of reaching the user.
                optionsGroup.Visible = false;
            }
        }




        private void Tabcontrol1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Expands the node and copies its new check state to its direct children. Setting a
        /// child's Checked raises AfterCheck again for that child, so the change spreads level by
        /// level through the whole subtree.
        /// </summary>
        private void treeview_aftercheck(object sender, TreeViewEventArgs e)
        {
            e.Node.ExpandAll();

            // Leaf nodes have no children, so only the expansion applies to them.
            if (e.Node.Nodes.Count > 0)
            {
                //only direct children                
                if (e.Node.Checked)
                {
                    SetNodeCheckedTrue(e.Node);
                }
                else
                {
                    SetNodeCheckedFalse(e.Node);
                }
            }
        }

        /// <summary>
        /// Runs for every node that is drawn. Level-0 nodes get HideCheckBox each time before the
        /// default drawing, so root nodes are never shown with a check box.
        /// </summary>
        private void treeview_drawnode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                e.Node.HideCheckBox();
            }
            e.DrawDefault = true;
        }
        /// <summary>
        /// Gives each direct child the parent's current Checked value. SetNodeCheckedFalse does
        /// exactly the same, so both branches of the after-check handler produce the same state.
        /// </summary>
        private void SetNodeCheckedTrue(TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = node.Checked;
            }
        }
        private void SetNodeCheckedFalse(TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = node.Checked;
            }
        }



        private void Tabpageabout_Clicked(object sender, EventArgs e)
        {

        }





        private void Tabpagefiles_Clicked(object sender, EventArgs e)
        {

        }


        private void addfiles_click(object sender, EventArgs e)
        {

        }
        private void addfolder_click(object sender, EventArgs e)
        {

        }
        private void label18_Click(object sender, EventArgs e)
        {

        }


        private void label19_Click(object sender, EventArgs e)
        {


        }

        private void Panel14_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label1_Clicked(object sender, EventArgs e)
        {

        }


        private void label20_Click(object sender, EventArgs e)
        {

        }

        private void Panel15_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label22_Clicked(object sender, EventArgs e)
        {

        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {

        }

        private void Panel16_Paint(object sender, PaintEventArgs e)
        {

        }

        private void Panel17_Paint(object sender, PaintEventArgs e)
        {
        }




        private void label4_Clicked(object sender, EventArgs e)
        {

        }

        private void Panelheader_Paint(object sender, PaintEventArgs e)
        {

        }

        private void contextmenustrip_opening(object sender, CancelEventArgs e)
        {

        }



        private void label7_Click(object sender, EventArgs e)
        {

        }

        private void lbloptionlist_textchanged(object sender, EventArgs e)
        {

        }

        private void removeallitmes_click(object sender, EventArgs e)
        {

        }

        private void removeselected_click(object sender, EventArgs e)
        {


        }




        private void selectall_items(object sender, EventArgs e)
        {

        }



        private void Panelmain_Paint(object sender, PaintEventArgs e)
        {

        }

        private void separator1_click(object sender, EventArgs e)
        {

        }

        private void separator2_click(object sender, EventArgs e)
        {

        }

        private void separator3_click(object sender, EventArgs e)
        {

        }

        private void unselectall_items(object sender, EventArgs e)
        {

        }

        private void OnIdleEvent(object sender, EventArgs e)
        {

        }

        private void control22_Event(object sender, EventArgs e)
        {

        }

        private void control23_Event(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Starts whatever the string-table entry names, using default start settings; the link
        /// does not pass its own target.
        /// </summary>
        private void PST_Clicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(LocalizedStrings.StringTable.GetString(7398)));

        }

        private void RelatedUrl_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(LocalizedStrings.StringTable.GetString(8515)));

        }


        private void PSTtoVcards_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(LocalizedStrings.StringTable.GetString(2719)));
        }



        private void control24_Event(object sender, EventArgs e)
        {

        }





        /// <summary>
        /// Rebuilds the output controls for the chosen destination index. The shared reset steps
        /// come first, then each special mode returns early from its own branch, and every other
        /// index falls through to the default setup at the end.
        /// </summary>
        private void ftype_selchanged(object sender, EventArgs e)
        {
            // Clear the content in text box
            outputPathBox.Text = "";

            runButton.Enabled = true;
            // Unchecked on every change, so the desktop-folder branch below depends on this state.
            desktopCheckBox.Checked = false;

            // operationMode keeps the raw index, and each comparison below tests it against fixed
            // indexes.
            operationMode = destinationCombo.SelectedIndex;

            // Mode 4 writes one file on the desktop. The save dialog starts on the desktop and
            // suggests a time-stamped name.
            if (operationMode == 4)
            {
                Lblftitle.Visible = true;
                outputPathBox.Visible = true;
                runButton.Visible = true;
                Lblexportmode.Visible = false;
                nameTextBox.Visible = false;
                Lblsrc.Visible = false;
                extraTextBox.Visible = false;
                desktopCheckBox.Visible = false;
                sourceCombo.Enabled = false;

                outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                saveDialog.InitialDirectory = outputPathBox.Text;

                outputKind = LocalizedStrings.StringTable.GetString(2376);
                SetFilter(saveDialog, LocalizedStrings.StringTable.GetString(8360));

                var now = DateTime.Now;

                var dtString = now.ToString(LocalizedStrings.StringTable.GetString(2062));

                var converted = LocalizedStrings.StringTable.GetString(8574) + dtString;

                saveDialog.FileName = converted;

                // The output box becomes the desktop path, a table separator, the time-stamped
                // name and an extension string from the table.
                outputPathBox.Text = outputPathBox.Text +
                    LocalizedStrings.StringTable.GetString(2133) + converted +
                    LocalizedStrings.StringTable.GetString(8597);

                // This is the only branch that turns the split and format controls on; every other
                // path turns them off just below.
                splitBySizeCheckBox.Enabled = true;
                enableFormatCheck.Enabled = true;
                formatCombo.Enabled = true;
                createSubfolderCheckBox.Enabled = false;
                return;
            }

            // The subfolder option is enabled by default. The 15/19/21, 16 and 18 branches disable
            // it again.
            createSubfolderCheckBox.Enabled = true;

            splitBySizeCheckBox.Enabled = false;
            enableFormatCheck.Enabled = false;
            formatCombo.Enabled = false;

            // These three modes differ only in the label text. The output row is hidden, the name
            // and extra boxes are shown, and the hidden output box gets just the timestamp.
            if (operationMode == 15 || operationMode == 19 || operationMode == 21)
            {
                if (operationMode == 15) Lblexportmode.Text = LocalizedStrings.StringTable.GetString(8606);
                else if (operationMode == 19) Lblexportmode.Text = LocalizedStrings.StringTable.GetString(4324);
                else if (operationMode == 21) Lblexportmode.Text = LocalizedStrings.StringTable.GetString(8651);

                outputKind = LocalizedStrings.StringTable.GetString(2095);

                desktopCheckBox.Visible = false;
                sourceCombo.Enabled = false;


                Lblftitle.Visible = false;
                outputPathBox.Visible = false;
                runButton.Visible = false;
                Lblexportmode.Visible = true;
                nameTextBox.Visible = true;
                Lblsrc.Visible = true;
                extraTextBox.Visible = true;
                var now = DateTime.Now;

                var dtString = now.ToString(LocalizedStrings.StringTable.GetString(2062));

                outputPathBox.Text = dtString;
                createSubfolderCheckBox.Enabled = false;
                return;
            }

            // Mode 16 matches mode 4 except for the filter and extension strings, and it leaves
            // split and format turned off.
            if (operationMode == 16)
            {
                Lblftitle.Visible = true;
                outputPathBox.Visible = true;
                runButton.Visible = true;
                Lblexportmode.Visible = false;
                nameTextBox.Visible = false;
                Lblsrc.Visible = false;
                extraTextBox.Visible = false;
                desktopCheckBox.Visible = false;
                sourceCombo.Enabled = false;

                outputPathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                saveDialog.InitialDirectory = outputPathBox.Text;

                outputKind = LocalizedStrings.StringTable.GetString(2376);

                var now = DateTime.Now;

                var dtString = now.ToString(LocalizedStrings.StringTable.GetString(2062));

                var converted = LocalizedStrings.StringTable.GetString(8574) + dtString;

                saveDialog.FileName = converted;

                SetFilter(saveDialog, LocalizedStrings.StringTable.GetString(8700));

                outputPathBox.Text = outputPathBox.Text +
                    LocalizedStrings.StringTable.GetString(2133) + converted +
                    LocalizedStrings.StringTable.GetString(8731);


                createSubfolderCheckBox.Enabled = false;
                return;
            }

            // These settings apply to every remaining mode and show the output row again.
            sourceCombo.Enabled = true;

            Lblftitle.Visible = true;
            outputPathBox.Visible = true;
            runButton.Visible = true;
            Lblexportmode.Visible = false;
            nameTextBox.Visible = false;
            Lblsrc.Visible = false;
            extraTextBox.Visible = false;

            // Mode 18 writes into a profile folder under the user's application data.
            // processingAllowed is cleared first, so each early exit below leaves processing off.
            if (operationMode == 18)
            {
                createSubfolderCheckBox.Enabled = false;

                desktopCheckBox.Visible = false;
                processingAllowed = false;

                runButton.Visible = false;
                sourceCombo.Enabled = false;

                var appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                appDataDir += LocalizedStrings.StringTable.GetString(8740);

                // If the base folder is missing, a warning is shown and the method returns with
                // the output box still empty.
                if (Directory.Exists(appDataDir) == false)
                {

                    var ss = LocalizedStrings.StringTable.GetString(2160);
                    var buttons = MessageBoxButtons.OK;
                    MessageBox.Show(ss, appCaption, buttons, MessageBoxIcon.Warning);
                    return;
                }

                outputKind = LocalizedStrings.StringTable.GetString(2095);

                DirectoryInfo dirInfo = new DirectoryInfo(appDataDir);

                string profilePath = string.Empty;

                // The first subfolder, in enumeration order, whose name ends with the table suffix
                // is taken.
                foreach (DirectoryInfo di in dirInfo.EnumerateDirectories())
                {
                    if (di.Name.EndsWith(LocalizedStrings.StringTable.GetString(8783)))
                    {
                        profilePath = di.FullName;
                        break;
                    }
                }

                // An empty profilePath means no match. The user is warned and processingAllowed
                // stays false.
                if (profilePath.Length > 0)
                {
                    processingAllowed = true;


                    profilePath += LocalizedStrings.StringTable.GetString(8800);
                    outputRoot = profilePath;
                    outputPathBox.Text = outputRoot;
                }
                else
                {
                    var ss = LocalizedStrings.StringTable.GetString(8839);
                    var buttons = MessageBoxButtons.OK;
                    MessageBox.Show(ss, appCaption, buttons, MessageBoxIcon.Warning);
                }


                return;
            }

            // These modes lock the source list and hide the desktop option; all other modes enable
            // and show them. Mode 20 then hides the desktop option again.
            if (operationMode == 6 || operationMode == 12 || operationMode == 13 || operationMode == 14 || operationMode == 17)
            {
                sourceCombo.Enabled = false;

                desktopCheckBox.Visible = false;
            }
            else
            {
                sourceCombo.Enabled = true;

                desktopCheckBox.Visible = true;
            }


            if (operationMode == 20)
                desktopCheckBox.Visible = false;

            if (desktopCheckBox.Checked == true)
            {
                // When checked, the output is the parent of the source folder, so C:\a\b gives
                // C:\a. A path with no backslash is used as it is.
                int iLastBackSlashInUploadPath = strSourceDirectory.ToString().LastIndexOf('\\');

                if (iLastBackSlashInUploadPath != -1)
                {
                    outputPathBox.Text = strSourceDirectory.Substring(0, iLastBackSlashInUploadPath);
                }
                else outputPathBox.Text = strSourceDirectory;

                outputKind = LocalizedStrings.StringTable.GetString(2095);
                runButton.Enabled = false;
            }
            else
            {
                // By default the output is a new time-stamped folder on the desktop, the same path
                // ResetFormState builds.
                var now = DateTime.Now;

                var dtString = now.ToString(LocalizedStrings.StringTable.GetString(2062));


                string strDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                strDesktop += LocalizedStrings.StringTable.GetString(9007) + dtString;

                outputPathBox.Text = strDesktop;
                outputKind = LocalizedStrings.StringTable.GetString(2095);
            }

        }


        private void cmbpst_selectchanged(object sender, EventArgs e)
        {

            // BuildMessageFileName reads this index to choose the file-name layout, so the order
            // of the list's entries must match the layouts 0 to 9.
            fileNamePattern = sourceCombo.SelectedIndex;
        }
    }
}
