/*
 * Fills a tree view from Outlook storage files and wires the wizard's form events: closing, the
 * desktop output option, running the result helper and opening the website. FillTree runs off the
 * UI thread and adds every node through folderTree.Invoke(AddTreeNode). AddTreeNode stores the new
 * node in the shared lastAddedNode field, which callers read right after Invoke returns. Folder
 * mode walks directories through ScanDirectory, while file mode loads each selected file. Both
 * modes hand each opened PersonalStorage to MakeTreeViewMenu, which recurses through its folders
 * and places each label with BuildFolderPath. A set confirmed field stops the scanning and folder
 * recursion early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using System.Security.Principal;
using System.Diagnostics;
namespace PSTConverterWizard
{
    public partial class MainWindow : Form 
    {
        #region Private Methods

        /// <summary>
        /// Decides whether the window may close; any exception thrown inside is swallowed, and the
        /// close then goes ahead unless Cancel was already set.
        /// </summary>
        private void HandleFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A live workerThread means an export is running, so closing is always refused
                // while it exists.
                if (workerThread != null)
                {
                    //Exports Suspend
                    workerThread.Suspend();
                    string warnMsg = LocalizedStrings.StringTable.GetString(20459);
                    MessageBoxButtons btnMessageBox = MessageBoxButtons.OK;
                    MessageBox.Show(warnMsg, appCaption, btnMessageBox, MessageBoxIcon.Exclamation);
                    if (workerThread != null)
                    {
                        //Exports ReSume
                        workerThread.Resume();
                    }
                    e.Cancel = true;
                    return;
                }

                string exitMsg = LocalizedStrings.StringTable.GetString(20635);
                DialogResult result = MessageBox.Show(exitMsg, appCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    // On Yes, every running process whose lowercase name contains the configured
                    // text is killed before the form closes. An exception here skips the remaining
                    // processes but still lets the form close.
                    Process[] prs = Process.GetProcesses();
                    for (int i = 0; i < prs.Length; i++)
                    {
                        Process pro = prs[i];
                        string proName = pro.ProcessName.ToLower();
                        if (proName.Contains(LocalizedStrings.StringTable.GetString(20676)))
                        {
                            pro.Kill();
                        }
                    }  
                }
                else { e.Cancel = true; }
            }
            catch { }
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
        }

        private void OnFormShown(object sender, EventArgs e)
        {
        }

        private void OnFormResize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing while the checkbox is hidden, so code that toggles it while hidden leaves
        /// the output path and Run button unchanged.
        /// </summary>
        private void OnDesktopCheckChanged(object sender, EventArgs e)
        {
            if (desktopCheckBox.Visible)
            {
                if (desktopCheckBox.Checked)
                {
                    // Uses the parent of the source directory, e.g. "C:\Mail\Archive" gives
                    // "C:\Mail"; a path with no backslash is used whole.
                    int pos = strSourceDirectory.ToString().LastIndexOf('\\');

                    if (pos != -1)
                    {
                        outputPathBox.Text = strSourceDirectory.Substring(0, pos);
                    }
                    else
                        outputPathBox.Text = strSourceDirectory;
                    outputKind = LocalizedStrings.StringTable.GetString(2095);
                    runButton.Enabled = false;
                }
                else
                {
                    // Unchecked builds a fresh desktop subfolder path from the configured
                    // separator text and the current time in the configured format, so each toggle
                    // yields a new name.
                    DateTime now = DateTime.Now;
                    string timeText = now.ToString(LocalizedStrings.StringTable.GetString(2062));
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    desktopPath = desktopPath + LocalizedStrings.StringTable.GetString(9007) + timeText;
                    outputPathBox.Text = desktopPath;
                    outputKind = LocalizedStrings.StringTable.GetString(2095);
                    runButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs the helper with processArguments only if its file exists, and blocks the calling
        /// thread until the helper exits; after that the wizard state is reset.
        /// </summary>
        private void OpenResultFile(object sender, EventArgs e)
        {
            if (File.Exists(LocalizedStrings.StringTable.GetString(20713)))
            {
                Process helper = Process.Start(LocalizedStrings.StringTable.GetString(20713), processArguments);
                helper.WaitForExit();
                helper.Dispose();

                ShowSourcePage();
                ResetFormState();
            }
        }

        /// <summary>
        /// Hands the configured target to the shell through ProcessStartInfo, so the system's
        /// default handler opens it.
        /// </summary>
        private void OpenWebsite(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo(LocalizedStrings.StringTable.GetString(2719)));
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Must run on the UI thread, which is why callers go through folderTree.Invoke; Invoke
        /// waits, so lastAddedNode is set before the caller reads it.
        /// </summary>
        public void AddTreeNode(TreeNode treeNodes, string strSource, int iImage, int yImage)
        {
            statusLabel.Text = strSource + LocalizedStrings.StringTable.GetString(20738);
            // The first node ever added becomes the root whatever treeNodes is, which lets
            // FillTree pass null as the parent of the machine-name node.
            if (folderTree.Nodes.Count == 0)
            {
                lastAddedNode = folderTree.Nodes.Add(strSource, strSource, iImage, yImage);
                folderTree.SelectedNode = folderTree.Nodes[0];
                folderTree.Focus();
            }
            else
            {
                // Key and text are both strSource, so BuildFolderPath can find an existing child
                // by its label with ContainsKey.
                lastAddedNode = treeNodes.Nodes.Add(strSource, strSource, iImage, yImage);
            }
            // Expanding after every add keeps the tree fully open as it grows during the scan.
            folderTree.ExpandAll();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Used to fill the nodes with the subdirs.
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="parentNode"></param>
        private void ScanDirectory(string sPath, TreeNode parentNode)
        {
            // Any IO error, such as an unreadable directory, abandons the rest of this level of
            // the scan and leaves the nodes already added.
            try
            {
                string sPath1 = string.Empty;
                // Only files directly in sPath are examined here; subfolders are handled by the
                // second loop below.
                string[] filePaths = Directory.GetFiles(sPath, LocalizedStrings.StringTable.GetString(20783), SearchOption.TopDirectoryOnly);
                for (int i = 0; i < filePaths.Length; i++)
                {
                    // A set confirmed flag stops adding further files.
                    if (confirmed)
                        break;
                    sPath1 = filePaths[i];
                    // Both suffix checks run on the lowercased path, so the match ignores case.
                    if (sPath1.ToLower().EndsWith(LocalizedStrings.StringTable.GetString(20790)) || sPath1.ToLower().EndsWith(LocalizedStrings.StringTable.GetString(20797)))
                    {
                        // A path with no backslash leaves the node label empty.
                        string folderName = string.Empty;
                        int pos = sPath1.ToString().LastIndexOf('\\');
                        if (pos != -1)
                        {
                            folderName = sPath1.ToString().Substring(pos + 1);
                        }
                        folderTree.Invoke(new Add(AddTreeNode), new object[] { parentNode, folderName, 19, 20 });
                        // Reads the node that AddTreeNode just stored, which is only valid because
                        // Invoke returned after AddTreeNode ran.
                        TreeNode node1 = lastAddedNode;
                        PersonalStorage thePst = null;
                        try
                        {
                            // A file that fails to open or read keeps its file node with no
                            // folders under it, because the exception is swallowed.
                            thePst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sPath1);
                            if (thePst.RootFolder.DisplayName.Length == 0)
                                rootFolderName = LocalizedStrings.StringTable.GetString(13932);
                            else
                                rootFolderName = thePst.RootFolder.DisplayName;

                            MakeTreeViewMenu(thePst.RootFolder, thePst, node1, 6);
                            thePst.Dispose();
                        }
                        catch
                        {
                            // A store that opened but could not be read is released too.
                            if (thePst != null)
                                thePst.Dispose();
                        }
                    }
                }

                sPath1 = string.Empty;
                string[] directoryArray = Directory.GetDirectories(sPath, LocalizedStrings.StringTable.GetString(20783), SearchOption.TopDirectoryOnly);
                for (int i = 0; i < directoryArray.Length; i++)
                {
                    // As with the files above, a set confirmed flag stops the scan.
                    if (confirmed)
                        break;
                    sPath1 = directoryArray[i];
                    string folderName = string.Empty;
                    int pos = sPath1.ToString().LastIndexOf('\\');
                    if (pos != -1)
                    {
                        folderName = sPath1.ToString().Substring(pos + 1);
                    }

                    // Looks through the whole subtree for a matching file, so a folder is listed
                    // only if some file at any depth below it has one of the two suffixes.
                    string[] subfilePaths = Directory.GetFiles(sPath1, LocalizedStrings.StringTable.GetString(20783), SearchOption.AllDirectories);
                    if (subfilePaths.Length > 0)
                    {
                        bool checktrueflag = false;
                        for (int it = 0; it < subfilePaths.Length; it++)
                        {
                            string localext = subfilePaths[it];
                            if (localext.ToLower().EndsWith(LocalizedStrings.StringTable.GetString(20790)) || localext.ToLower().EndsWith(LocalizedStrings.StringTable.GetString(20797)))
                            {
                                checktrueflag = true;
                                break;
                            }
                        }
                        // Only folders that passed that check get a node and are recursed into, so
                        // empty branches never show in the tree.
                        if (checktrueflag)
                        {
                            folderTree.Invoke(new Add(AddTreeNode), new object[] { parentNode, folderName, 6, 6 });
                            TreeNode node = lastAddedNode;
                            ScanDirectory(sPath1, node);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Places one slash-separated label path under parentNode, creating or reusing one node per
        /// segment and descending with the remainder.
        /// </summary>
        private void BuildFolderPath(string folderPath, TreeNode parentNode, FolderInfo folderInfo)
        {
            try
            {
                // Only the first segment is handled in this call; e.g. "A/B" adds or finds "A",
                // then recurses with "B" under it.
                int pos = folderPath.IndexOf('/', 0);
                bool hasMore = pos != -1;
                string folderName = hasMore ? folderPath.Substring(0, pos) : folderPath;

                // The icon defaults to 6. The keyword tests run in order and the first match wins,
                // so a name matching both the first group and a later keyword gets 3.
                int imageIndex = 6;
                string lowerName = folderName.ToLower().Trim();
                if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20804))
                    || lowerName.Contains(LocalizedStrings.StringTable.GetString(20829))
                    || lowerName.Contains(LocalizedStrings.StringTable.GetString(20848))
                    || lowerName.Contains(LocalizedStrings.StringTable.GetString(20867))
                    || folderInfo.ContainerClass.IndexOf(LocalizedStrings.StringTable.GetString(13829), 0) == 0)
                {
                    imageIndex = 3;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20884)))
                {
                    imageIndex = 2;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20901)))
                {
                    imageIndex = 4;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20928)))
                {
                    imageIndex = 5;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(12282)))
                {
                    imageIndex = 8;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20941)))
                {
                    imageIndex = 17;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20962)))
                {
                    imageIndex = 13;
                }
                else if (lowerName.Contains(LocalizedStrings.StringTable.GetString(20973)))
                {
                    imageIndex = 18;
                }

                TreeNode node = null;
                // Reuses an existing child with the same label instead of adding a duplicate; in
                // that case lastAddedNode is pointed at the reused node.
                if (!parentNode.Nodes.ContainsKey(folderName))
                {
                    folderTree.Invoke(new Add(AddTreeNode), new object[] { parentNode, folderName, imageIndex, imageIndex });
                    node = lastAddedNode;
                }
                else
                    node = lastAddedNode = parentNode.Nodes[folderName];

                if (hasMore)
                {
                    // A trailing slash leaves rest empty, which ends the recursion without adding
                    // an empty node.
                    string rest = folderPath.Remove(0, pos + 1);
                    if (rest.Length > 0)
                    {
                        BuildFolderPath(rest, node, folderInfo);
                    }
                }
            }
            catch
            {
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Runs on a worker thread and touches the tree only through Invoke; it resets the temp
        /// folder and then builds the tree in folder or file mode.
        /// </summary>
        public void FillTree()
        {
            #region Fill Tree

            string appTemTest = System.IO.Path.GetTempPath();
            appTemTest += LocalizedStrings.StringTable.GetString(20984);
           
            TreeNode node;
            try
            {
                // An existing temp folder is deleted with its contents and recreated, so each run
                // starts empty; failures here are ignored and the tree is still built.
                if (!System.IO.Directory.Exists(appTemTest))
                {
                    System.IO.Directory.CreateDirectory(appTemTest);
                }
                else
                {
                    System.IO.Directory.Delete(appTemTest, true);
                    System.IO.Directory.CreateDirectory(appTemTest);
                }
            }
            catch { }
            try
            {
                // Folder mode adds a machine-name root and a source-directory node, then scans the
                // path in folderPathBox. Both modes pass null as the first parent, which relies on
                // the tree being empty.
                if (filesChosen == false)
                {
                    folderTree.Invoke(new Add(AddTreeNode), new object[] { null, Environment.MachineName, 21, 21 });
                    node = lastAddedNode;
                    folderTree.Invoke(new Add(AddTreeNode), new object[] { node, strSourceDirectory, 0, 0 });
                    node = lastAddedNode;
                    ScanDirectory(folderPathBox.Text, node);
                    SortAndExpandTree();
                }
                else
                {
                    #region FileBrowsing

                    string strFileName = string.Empty;
                    string[] fileArray = Array.ConvertAll(fileDialog.FileNames, name => name.Replace('/', '\\'));
                    int fileCount = fileArray.Length;
                    if (fileArray.Length > 0)
                    {
                        // The first selected file's directory becomes strSourceDirectory; if it
                        // has no backslash, no nodes are added and no file is loaded.
                        int pos = fileArray[0].ToString().LastIndexOf('\\');
                        if (pos != -1)
                        {
                            strSourceDirectory = fileArray[0].ToString().Substring(0, pos);
                            folderTree.Invoke(new Add(AddTreeNode), new object[] { null, Environment.MachineName, 21, 21 });
                            node = lastAddedNode;
                            folderTree.Invoke(new Add(AddTreeNode), new object[] { node, strSourceDirectory, 0, 0 });
                            node = lastAddedNode;

                            for (int i = 0; i < fileCount; i++)
                            {
                                strFileName = fileArray[i];
                                string path = string.Empty;
                                int pos1 = strFileName.ToString().LastIndexOf('\\');
                                if (pos1 != -1)
                                {
                                    path = strFileName.ToString().Substring(pos1 + 1);
                                }
                                // Only names longer than five characters are checked; when the
                                // last five characters equal the configured text, Replace removes
                                // every occurrence of it, not only the trailing one.
                                if (path.Length > 5)
                                {
                                    string pathExtension = path.Substring(path.Length - 5, 5);
                                    if (pathExtension == LocalizedStrings.StringTable.GetString(21013))
                                        path = path.Replace(LocalizedStrings.StringTable.GetString(21013), "");
                                }

                                folderTree.Invoke(new Add(AddTreeNode), new object[] { node, path, 19, 20 });
                                TreeNode node1 = lastAddedNode;
                                PersonalStorage thePst = null;
                                try
                                {
                                    thePst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(strFileName);
                                    if (thePst.RootFolder.DisplayName.Length == 0)
                                        rootFolderName = LocalizedStrings.StringTable.GetString(13932);
                                    else
                                        rootFolderName = thePst.RootFolder.DisplayName;

                                    MakeTreeViewMenu(thePst.RootFolder, thePst, node1, 6);
                                    thePst.Dispose();
                                }

                                catch
                                {
                                    if (thePst != null)
                                        thePst.Dispose();
                                }
                            }
                        }
                        // Runs even when no nodes were added, so selectedFileName always ends up
                        // as the first chosen file.
                        fileDialog.FileName = fileArray[0];
                        selectedFileName = fileDialog.FileName;
                        SortAndExpandTree();
                    }

                    #endregion FileBrowsing
                }
            }
            catch (Exception)
            {
            }
            #endregion Fill Tree
        }

        /// <summary>
        /// Adds a node for folderInfo under node and recurses into its subfolders; nodepos is
        /// passed down unchanged.
        /// </summary>
        public void MakeTreeViewMenu(FolderInfo folderInfo, PersonalStorage pst, TreeNode node, int nodepos)
        {
            try
            {
                if (!confirmed)
                {
                    // The label is the display name, the first fixed text, the item count and the
                    // second fixed text; e.g. a folder with 12 items gets 12 between the two
                    // texts. An empty name uses a fixed default name instead.
                    object[] ds = new object[] { folderInfo.DisplayName, LocalizedStrings.StringTable.GetString(13941), folderInfo.ContentCount, LocalizedStrings.StringTable.GetString(13946) };
                    if (folderInfo.DisplayName.Length == 0)
                    {
                        ds = new object[] { LocalizedStrings.StringTable.GetString(13932), LocalizedStrings.StringTable.GetString(13941), folderInfo.ContentCount, LocalizedStrings.StringTable.GetString(13946) };
                    }

                    // The count is part of the label, so a name containing '/' is split into
                    // nested nodes, and nodes are reused only when name and count both match.
                    BuildFolderPath(string.Concat(ds), node, folderInfo);

                    // Subfolders attach to the node BuildFolderPath added or reused for this
                    // folder.
                    node = lastAddedNode;
                    if ((!folderInfo.HasSubFolders))
                    {
                        // rootFolderName is a shared field that each recursion level overwrites;
                        // it is cleared for leaf folders and for one configured name.
                        rootFolderName = string.Empty;
                    }
                    else
                    {
                        rootFolderName = folderInfo.DisplayName;
                        if (rootFolderName == LocalizedStrings.StringTable.GetString(14158))
                        {
                            rootFolderName = string.Empty;
                        }
                        foreach (FolderInfo fInfo in folderInfo.GetSubFolders())
                        {
                            if (confirmed)
                                break;
                            else
                            {
                                try
                                {
                                    // Each subfolder is walked as enumerated, since a lookup by
                                    // display name finds only the first of two namesakes.
                                    FolderInfo localFile = fInfo;
                                    MakeTreeViewMenu(localFile, pst, node, nodepos);
                                }
                                catch { MakeTreeViewMenu(fInfo, pst, node, nodepos); }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a child with key ParentFolder and text value, sets its icon and records the folder
        /// in folderInfoList; an empty value adds nothing.
        /// </summary>
        public void AddNode(string ParentFolder, TreeNodeCollection nodes, string value, FolderInfo folderInfo)
        {
            try
            {
                if (value.Length > 0)
                {
                    TreeNode node = nodes.Add(ParentFolder, value);
                    #region Icon Image Added
                    // The icon is set on the last node in the collection. The first matching
                    // keyword or container-class test wins, and with no match the default image
                    // stays.
                    if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20867)) || folderInfo.ContainerClass.IndexOf(LocalizedStrings.StringTable.GetString(13829), 0) == 0)
                    {
                        nodes[nodes.Count - 1].ImageIndex = 3;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20901)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 4;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20928)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 5;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(12282)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 8;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20884)) || folderInfo.ContainerClass == LocalizedStrings.StringTable.GetString(13852))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 2;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(21024)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 14;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20941)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 17;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20973)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 18;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(21037)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 9;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(20962)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 13;
                    }
                    else if (value.ToLower().Trim().Contains(LocalizedStrings.StringTable.GetString(21052)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 6;
                    }
                    #endregion Icon Image Added

                    // Each added node gets an entry holding its label and the full folder path,
                    // appended to folderInfoList in the order nodes are added.
                    FolderInfoClass list = new FolderInfoClass();
                    list.FolderName = value;
                    list.Parent = folderInfo.RetrieveFullPath();
                    FolderInfoClass localFile = list;
                    folderInfoList.Add(localFile);
                }
            }
            catch { }
        }

        #endregion Public Methods
    }
}
