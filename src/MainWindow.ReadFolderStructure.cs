/*
 * Exports one folder of an opened PST store, and then each of its sub-folders through recursion,
 * to the output chosen by iSavingType. The outputs are another PST, per-item MSG, EML, MHT, HTML,
 * PDF, TIFF, DOCX, DOC or text files, MBOX files, combined iCalendar, vCard or delimited text
 * files, a Notes database through the Domino interop, a server mailbox through Client, or an IMAP
 * server. On entry each call extends the paths inherited from its parent and makes the output
 * folder when its tree path lies on one of the paths in ListSelectedPath. Items are exported only
 * when the tree path equals a selected path; they are read in pages of 100, each extracted as a
 * MapiMessage, turned into a MailMessage and handed to the branch for the current mode. Form
 * fields carry state across calls: isCancelled stops item reading in later folders,
 * bIsFolderReadingStopped makes later calls return at once, and activeImapClient and
 * contactsNotesDb hold connections shared between folders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using Aspose.Email;
using Aspose.Email.Printing;
using Aspose.Email.Calendar;
using NReco.PdfGenerator;

using SautinSoft;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Domino;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {

        /// <summary>
        /// Exports one folder and then recurses into its sub-folders. folderInfo is read from pst.
        /// folderInfo_Write is the PST folder that mode 0 writes into. folderPath is the disk or
        /// IMAP path of the parent's output folder. strTreePath and strCurrentFolder are the
        /// parent's tree and display paths; each is extended here before being handed to the
        /// children. parentOffice365Folder is only passed on to the children. The whole body sits
        /// in one try with an empty catch, so a failure in this folder ends its work, including the
        /// descent into its children, while the parent's loop goes on with the next sibling.
        /// </summary>
        public void ReadFolderStructure(int iSavingType, FolderInfo folderInfo, PersonalStorage pst, FolderInfo folderInfo_Write, String folderPath, string strTreePath, string strCurrentFolder, ExchangeFolderInfo parentOffice365Folder, ImapClient clientImap)
        {
            try
            {
                // Set in the paging loop's catch when reading a page fails with one specific
                // message. Once it is set, every later call returns here without doing anything,
                // including the siblings and children still waiting in the loops of the callers.
                if (bIsFolderReadingStopped)
                    return;

                // folderInfo_Read is an alias of folderInfo that is used only by the sub-folder
                // walk at the end. folderInfo is never reassigned, so both always refer to the
                // same source folder.
                FolderInfo folderInfo_Read = folderInfo;
                // fs and oMbox_Writer hold the MBOX output for mode 12, and the writer alone is
                // used for mode 4. Both are locals, so each folder opens and closes its own, and
                // nothing carries over to the children, which open their own in their own calls.
                FileStream fs = null;

                // Starts as an empty ExchangeFolderInfo. Modes 11 and 15 replace it with the
                // folder created on the server, and mode 11 items are uploaded to its Uri. For
                // contact folders it stays empty, because contacts are created without a target
                // folder.
                ExchangeFolderInfo office365_Folder = new ExchangeFolderInfo();
                // Becomes true only for mode 9 calendar folders on a selected path. It then routes
                // that folder's items into combined iCalendar output under
                // strFolderPath_For_Office365 instead of per-item EML files, and it suppresses the
                // plain CreateDirectory call below. strFolderPath_For_Office365 stays empty for
                // every other folder.
                bool bIsO365PersonaRestriction = false;
                string strFolderPath_For_Office365 = string.Empty;
                MboxrdStorageWriter oMbox_Writer = null;

                // An empty display name is replaced by a localized fallback, so paths, labels and
                // tree matching never get an empty segment for this folder.
                string sFolderDisplayName = folderInfo.DisplayName;
                if (sFolderDisplayName.Length == 0)
                {
                    sFolderDisplayName = LocalizedStrings.StringTable.GetString(13932);
                }
                // strCurrentFolder grows into a backslash-separated chain of display names from
                // the walk's root downward, for example "Inbox" and then "Inbox\Projects". It
                // feeds the progress label, the path rebuilt in a split PST, the Office 365 folder
                // names, the mode 9 directory name and the Notes folders.
                if (strCurrentFolder.Length > 0)
                    strCurrentFolder += '\\';
                strCurrentFolder += sFolderDisplayName;

                // The progress label shows at most the last 40 characters of the chain, with a
                // localized prefix. For a 52-character chain, Remove(0, 12) drops the first 12
                // characters and keeps characters 12 to 51. strCurrentFolderLabel is a form field,
                // so it always shows the folder whose call entered last.
                string sLabelFileName = strCurrentFolder;
                if (sLabelFileName.Length > 40)
                {
                    sLabelFileName = sLabelFileName.Remove(0, sLabelFileName.Length - 40);
                    sLabelFileName = Program.RM.GetString("TreeLP	1") + sLabelFileName;
                }
                strCurrentFolderLabel = sLabelFileName;

                // The tree node text is rebuilt here from the display name and the current item
                // count, wrapped in two localized pieces. strTreePath is then compared with the
                // entries of ListSelectedPath. Because the count is part of the text, a folder
                // whose ContentCount differs from the count in its stored path does not match that
                // path.
                string sSubFolderCount = sFolderDisplayName + LocalizedStrings.StringTable.GetString(13941) + folderInfo.ContentCount + LocalizedStrings.StringTable.GetString(13946);

                // strTreePath gains one backslash-separated node text per level. Its root part
                // comes from the caller, so it must be built the same way as the entries in
                // ListSelectedPath for any folder to match.
                strTreePath = strTreePath + '\\' + sSubFolderCount;

                // bIsMatchingSelectedTreeFolder is true when some selected path contains this tree
                // path, ignoring case. That holds for the selected folder itself and for every
                // folder above it, so output folders are created along the whole chain leading to
                // a selection. Whether items are exported is decided separately by the exact test
                // further down.
                bool bIsMatchingSelectedTreeFolder = false;
                for (int iIndex_MatchSelectedFolders = 0; iIndex_MatchSelectedFolders < ListSelectedPath.Count; iIndex_MatchSelectedFolders++)
                {
                    // Contains is a plain substring test on the two lowercased path strings, and
                    // the first selected path that contains this tree path ends the search.
                    bIsMatchingSelectedTreeFolder = ListSelectedPath[iIndex_MatchSelectedFolders].ToLower().Contains(strTreePath.ToLower());
                    if (bIsMatchingSelectedTreeFolder == true)
                    {
                        // For modes 0 and 11, three folders named by localized strings get no
                        // output folder of their own even when they lie on a selected path. Only
                        // the display name is lowercased, not the resource string. The break still
                        // ends the search, so the remaining selected paths are not tried.
                        if ((iSavingType == 0 || iSavingType == 11) && (sFolderDisplayName.ToLower() == Program.RM.GetString("TreeLP	5") ||
                            sFolderDisplayName.ToLower() == Program.RM.GetString("TreeLP	6") || sFolderDisplayName.ToLower() == Program.RM.GetString("TreeLP	35")))
                        {
                            bIsMatchingSelectedTreeFolder = false;
                        }
                        break;
                    }
                }

                // Mode 0 writes into another PST. folderInfo_Write is replaced by the new or found
                // sub-folder and then passed to the children, so the target tree mirrors the
                // source tree level by level. Folders off every selected path leave
                // folderInfo_Write unchanged.
                if (iSavingType == 0)
                {
                    if (bIsMatchingSelectedTreeFolder)
                        if (sizeLimitReached == true)
                        {
                            try
                            {
                                // Starts from lastWrittenFolder instead of the folderInfo_Write
                                // passed in by the parent, and the rebuilt folder is what the
                                // children receive.
                                folderInfo_Write = lastWrittenFolder;

                                string sStringLast = string.Empty;
                                // The part of strCurrentFolder after the last occurrence of a
                                // localized marker is the path to rebuild; the substring starts 12
                                // characters after the start of the marker. Without the marker,
                                // the whole chain is used.
                                int index1 = strCurrentFolder.LastIndexOf(Program.RM.GetString("TreeLP	8"));
                                if (index1 != -1)
                                {
                                    sStringLast = strCurrentFolder.Substring(index1 + 12);
                                }
                                else
                                {
                                    sStringLast = strCurrentFolder;
                                }


                                string file_StrCurrent_Split = sStringLast;

                                // Splits the path at backslashes and, for each segment, reuses an
                                // existing sub-folder or adds one, then descends into it. For
                                // "Inbox\Projects", the first pass takes "Inbox" and strips
                                // "Inbox\". The second pass finds no backslash, handles "Projects"
                                // and breaks. Only the last segment gets a container class, so
                                // contact and calendar folders keep their type while the
                                // intermediate folders are plain.
                                int iRes = 1;
                                while (iRes != -1)
                                {
                                    iRes = file_StrCurrent_Split.IndexOf('\\');
                                    if (iRes != -1)
                                    {
                                        string value1 = file_StrCurrent_Split.Substring(0, iRes);
                                        // GetSubFolder looks the name up in the current target
                                        // folder. A folder is added only when nothing is found, so
                                        // a chain that was already rebuilt for an earlier folder
                                        // is reused.
                                        FolderInfo result1 = folderInfo_Write.GetSubFolder(value1);
                                        if (result1 == null)
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(value1);
                                        else
                                            folderInfo_Write = result1;


                                        file_StrCurrent_Split = file_StrCurrent_Split.Remove(0, iRes + 1);

                                    }
                                    else
                                    {
                                        FolderInfo result1 = folderInfo_Write.GetSubFolder(file_StrCurrent_Split);
                                        if (result1 == null)
                                        {
                                            // IndexOf(...) == 0 tests that the container class
                                            // starts with the contact class, so derived contact
                                            // classes also match. The appointment test below it
                                            // requires an exact match.
                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                            {
                                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(file_StrCurrent_Split, "IPF.Contact");
                                                folderInfo_Write = folderInfo_Write_1;
                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                            {
                                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(file_StrCurrent_Split, "IPF.Appointment");
                                                folderInfo_Write = folderInfo_Write_1;
                                            }
                                            else
                                            {
                                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(file_StrCurrent_Split);
                                                folderInfo_Write = folderInfo_Write_1;
                                            }
                                        }
                                        else
                                            folderInfo_Write = result1;
                                        break;
                                    }
                                }
                            }
                            catch
                            { }
                        }
                        else
                        {
                            // Without a split, one sub-folder named after this folder is added
                            // under the parent's target folder. AddSubFolder is called directly
                            // here, with no GetSubFolder lookup as in the split case above.
                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                            {
                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(sFolderDisplayName, "IPF.Contact");
                                folderInfo_Write = folderInfo_Write_1;
                            }
                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                            {
                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(sFolderDisplayName, "IPF.Appointment");
                                folderInfo_Write = folderInfo_Write_1;
                            }
                            else
                            {
                                FolderInfo folderInfo_Write_1 = folderInfo_Write.AddSubFolder(sFolderDisplayName);
                                folderInfo_Write = folderInfo_Write_1;
                            }
                        }
                }
                else if (iSavingType == 11 || iSavingType == 15)
                {
                    // Modes 11 and 15 create one flat folder for each folder on a selected path,
                    // under the root of exchangeTargetFolder. Its name is currentFileName, an
                    // underscore and the relative path with backslashes turned into underscores:
                    // for "Inbox\Projects" this gives currentFileName + "_Inbox_Projects". Contact
                    // folders get no server folder here.
                    if (bIsMatchingSelectedTreeFolder)
                    {
                        try
                        {
                            string sStringLast = string.Empty;
                            // Uses the same marker handling as the split-PST case: the relative
                            // path begins 12 characters after the start of the last marker, or is
                            // the whole chain when there is no marker.
                            int index1 = strCurrentFolder.LastIndexOf(Program.RM.GetString("TreeLP	8"));
                            if (index1 != -1)
                            {
                                sStringLast = strCurrentFolder.Substring(index1 + 12);
                            }
                            else
                            {
                                sStringLast = strCurrentFolder;
                            }

                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                            {
                            }
                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                            {
                                string sFolderName_O365 = sStringLast.Replace("\\", "_");
                                string strEntireFolderName_O365 = currentFileName + "_" + sFolderName_O365;
                                // Calendar folders are created with the IPF.Appointment class,
                                // which matches the CreateAppointment calls that later target
                                // office365_Folder.Uri. All other folders use the plain overload.
                                office365_Folder = Client.CreateFolder(exchangeTargetFolder.RootUri, strEntireFolderName_O365, null, "IPF.Appointment");
                            }
                            else
                            {
                                string sFolderName_O365 = sStringLast.Replace("\\", "_");
                                string strEntireFolderName_O365 = currentFileName + "_" + sFolderName_O365;
                                office365_Folder = Client.CreateFolder(exchangeTargetFolder.RootUri, strEntireFolderName_O365);
                            }

                        }
                        catch (System.Exception ex)
                        {
                            // The folder's items cannot be uploaded without it, so the error is shown.
                            TopMostMessageBox.Show(ex.Message, appCaption);
                        }
                    }
                }
                else if (iSavingType == 21)
                {
                    // Mode 21 mirrors the tree on an IMAP server. Names are trimmed and joined
                    // with backslashes into folderPath. Unlike the other modes, this runs for
                    // every folder visited, whether or not it is on a selected path. clientImap is
                    // always taken from activeImapClient, so a client rebuilt in another folder is
                    // picked up here.
                    sFolderDisplayName = sFolderDisplayName.Trim();
                    folderPath = folderPath + "\\" + sFolderDisplayName;
                    clientImap = activeImapClient;

                    // Loops until the folder exists or the user gives up. Abort sets isCancelled,
                    // so this and every later folder stop reading items. Retry drops the
                    // connection and builds a fresh one before trying again. Ignore, or any other
                    // answer, leaves the folder missing and goes on. Once isCancelled is set, the
                    // loop ends at its top without contacting the server.
                    while (true)
                    {
                        if (isCancelled)
                            break;

                        try
                        {
                            // An existing folder is reused and only a missing one is created, so a
                            // second run into the same account does not fail on folders that are
                            // already there.
                            if (!clientImap.ExistFolder(folderPath))
                            {
                                clientImap.CreateFolder(folderPath);
                            }
                            break;
                        }
                        catch
                        {
                            string message = "Sorry, an error occurred";
                            var buttons = MessageBoxButtons.AbortRetryIgnore;
                            // The dialog shows a fixed text, not the exception's message, and the
                            // user's button decides how the loop continues.
                            var result = TopMostMessageBox.Show(message, appCaption, buttons);
                            if (result == DialogResult.Abort)
                            {
                                // Abort raises the shared isCancelled flag, so the loops in this
                                // and every later folder, and every item loop, stop at their next
                                // check.
                                isCancelled = true;
                                break;
                            }
                            else if (result == DialogResult.Retry)
                            {

                                try
                                {
                                    // The old client is disposed before it is replaced. Errors
                                    // while disposing are ignored, so a broken connection cannot
                                    // prevent the retry.
                                    clientImap.Dispose();
                                }
                                catch
                                { }

                                try
                                {
                                    // The new client connects to the fixed hosted IMAP endpoint on
                                    // port 993 with imapUserName and imapPassword, with SSLAuto as
                                    // its security option. It is stored in activeImapClient, so
                                    // later folders and the per-item appends use it.
                                    clientImap = new ImapClient("outlook.office365.com", 993, imapUserName, imapPassword);
                                    clientImap.SecurityOptions = SecurityOptions.SSLAuto;
                                    activeImapClient = clientImap;
                                }
                                catch
                                { }

                            }
                            else
                                break;

                        }
                    }
                }
                else
                {
                    // For the file-based modes, folderPath gains one segment per level. With
                    // createSubfolderCheckBox checked, three folders named by localized strings
                    // are flattened: their name is not appended, so their items and their
                    // children's folders land in the parent's directory. The path is extended
                    // whether or not this folder is on a selected path, so children always get
                    // their full path.
                    if (!createSubfolderCheckBox.Checked)
                    {
                        string file_PathRead = sFolderDisplayName;
                        folderPath = folderPath + '\\' + file_PathRead;
                    }
                    else
                    {
                        if (String.Compare(sFolderDisplayName, Program.RM.GetString("TreeLP	9"), true) != 0 && String.Compare(sFolderDisplayName, Program.RM.GetString("TreeLP	10"), true) != 0 && String.Compare(sFolderDisplayName, Program.RM.GetString("TreeLP	11"), true) != 0)
                        {
                            string file_PathRead = sFolderDisplayName;
                            folderPath = folderPath + '\\' + file_PathRead;
                        }
                    }

                    if (bIsMatchingSelectedTreeFolder)
                    {
                        try
                        {
                            // Mode 9 calendar folders get a directory whose name is derived from
                            // folderPath. The chain strCurrentFolder is replaced by this folder's
                            // name plus a backslash, the last character is dropped and ".pst" is
                            // appended. For folderPath C:\Out\Inbox\Cal and chain Inbox\Cal this
                            // gives C:\Out\Cal\, then C:\Out\Cal, then C:\Out\Cal.pst. If the
                            // chain does not occur in folderPath, Replace changes nothing and the
                            // last character of the name itself is dropped.
                            if (iSavingType == 9 && folderInfo.ContainerClass == "IPF.Appointment")
                            {
                                bIsO365PersonaRestriction = true;
                                strFolderPath_For_Office365 = folderPath;
                                strFolderPath_For_Office365 = strFolderPath_For_Office365.Replace(strCurrentFolder, sFolderDisplayName + '\\');
                                strFolderPath_For_Office365 = strFolderPath_For_Office365.Remove(strFolderPath_For_Office365.Length - 1, 1);
                                strFolderPath_For_Office365 += ".pst";

                                // If that directory already exists, digits are appended, starting
                                // from 1, until a free name is found. For an existing
                                // C:\Out\Cal.pst the first try is C:\Out\Cal.pst1. iCount stops
                                // the search after suffix 199, and if that name exists too, the
                                // existing directory is reused because the CreateDirectory below
                                // is skipped.
                                if (Directory.Exists(strFolderPath_For_Office365))
                                {
                                    var iCount = 1;
                                    var sBasePath = strFolderPath_For_Office365;
                                    do
                                    {
                                        strFolderPath_For_Office365 = sBasePath + iCount.ToString();
                                        iCount++;
                                    }
                                    while (Directory.Exists(strFolderPath_For_Office365) && iCount < 200);
                                }

                                if (!Directory.Exists(strFolderPath_For_Office365))
                                {
                                    Directory.CreateDirectory(strFolderPath_For_Office365);
                                }

                            }
                        }
                        catch
                        {

                        }

                        // Every file mode except 10 and 12 needs a real directory at folderPath.
                        // CreateDirectory also makes any missing parents, so a folder whose
                        // ancestors were flattened or skipped still gets its full path.
                        if (bIsO365PersonaRestriction == false)
                        {
                            if (!(iSavingType == 10 || iSavingType == 12))
                            {
                                Directory.CreateDirectory(folderPath);
                            }
                            else if (iSavingType == 12)
                            {
                                try
                                {
                                    if (fs != null)
                                    {
                                        fs.Close();
                                        fs = null;
                                    }
                                    if (oMbox_Writer != null)
                                    {
                                        oMbox_Writer.Dispose();
                                        oMbox_Writer = null;
                                    }
                                }
                                catch
                                {
                                }

                                // Mode 12 splits folderPath into parent and last segment and joins
                                // them again, so file_Path_Mime ends up equal to folderPath before
                                // ".mbox" is appended. For C:\Out\Inbox, the MBOX data goes to a
                                // file named C:\Out\Inbox, and a directory C:\Out\Inbox.mbox is
                                // created beside it. That directory is the parent path handed to
                                // the children.
                                int slash_Index = folderPath.LastIndexOf('\\');

                                string sFolderNameInSavePath = string.Empty;
                                string sPathWithoutFolderInSavePath = string.Empty;

                                if (slash_Index != -1)
                                {
                                    sFolderNameInSavePath = folderPath.Substring(slash_Index + 1);
                                    sPathWithoutFolderInSavePath = folderPath.Substring(0, slash_Index);
                                }

                                string file_OnlyName = sFolderNameInSavePath;
                                string file_Path__Fld_Writer = sPathWithoutFolderInSavePath + "\\" + file_OnlyName;
                                folderPath += ".mbox";

                                // file_Path_Mime is a form field that is overwritten for every
                                // mode 12 folder. It holds the MBOX file of the folder being
                                // written at the moment.
                                file_Path_Mime = file_Path__Fld_Writer;

                                if (!Directory.Exists(folderPath))
                                {
                                    Directory.CreateDirectory(folderPath);
                                }

                                // An existing file is opened for appending rather than replaced,
                                // so exporting again into the same place adds the messages after
                                // the earlier ones. The writer wraps fs, and both are closed
                                // together after the item loop.
                                if (!File.Exists(file_Path_Mime))
                                {
                                    fs = new FileStream(file_Path_Mime, System.IO.FileMode.Create, FileAccess.Write);
                                    oMbox_Writer = new MboxrdStorageWriter(fs, false);
                                }
                                else
                                {
                                    fs = new FileStream(file_Path_Mime, System.IO.FileMode.Append, FileAccess.Write);
                                    oMbox_Writer = new MboxrdStorageWriter(fs, false);
                                }
                            }
                        }
                    }
                }

                // Items are exported only from the folder whose tree path equals a selected path
                // exactly, ignoring case. This differs from the contains test above, which also
                // admits ancestors. Even then, a folder whose lowercased display name contains a
                // localized marker is skipped.
                bool bIsMacing_Select_Folder = false;
                for (int iIndex_MatchSelectedFolders = 0; iIndex_MatchSelectedFolders < ListSelectedPath.Count; iIndex_MatchSelectedFolders++)
                {
                    if (ListSelectedPath[iIndex_MatchSelectedFolders].ToLower() == strTreePath.ToLower())
                    {
                        if (!folderInfo.DisplayName.ToLower().Contains(Program.RM.GetString("TreeLP	19")))
                            bIsMacing_Select_Folder = true;
                        break;
                    }
                }

                // Mode 17 exports only calendar folders and mode 18 only contact folders. For any
                // other folder the flag is cleared, although the directory made above remains.
                if (iSavingType == 17 && folderInfo.ContainerClass != "IPF.Appointment")
                {
                    bIsMacing_Select_Folder = false;
                }
                else if (iSavingType == 18 && folderInfo.ContainerClass != "IPF.Contact")
                {
                    bIsMacing_Select_Folder = false;
                }

                if (folderInfo.ContentCount > 0 && (bIsMacing_Select_Folder == true))
                {
                    // Mode 4 opens one MBOX file per folder inside the directory made for it,
                    // named after the directory's last segment: for C:\Out\Inbox the file is
                    // C:\Out\Inbox\Inbox.mbox. It is disposed after the item loop.
                    if (iSavingType == 4 && folderInfo.ContentCount > 0)
                    {
                        string sStringLast = string.Empty;
                        int index1 = folderPath.LastIndexOf('\\');
                        if (index1 != -1)
                        {
                            sStringLast = folderPath.Substring(index1 + 1);
                        }
                        string filename_Out = folderPath + '\\' + sStringLast + ".mbox";

                        oMbox_Writer = new MboxrdStorageWriter(filename_Out, false);
                    }

                    // The item loop reads in pages. iStart moves by 100 after each page, so 250
                    // items are read as pages starting at 0, 100 and 200, and the loop ends when
                    // iStart reaches 300. iIteration counts items across all pages and numbers the
                    // fallback file names, so it is unique within this folder only.
                    int iCount = folderInfo.ContentCount;

                    int iStart = 0;

                    int iIteration = 0;

                    while (true)
                    {
                        // Checked before each page. A cancel during a page also breaks the inner
                        // loop, and this check then stops the next read.
                        if (isCancelled)
                            break;
                        if (iStart >= iCount)
                        {
                            break;
                        }
                        // b_Demo_Version_iSavingStatus caps each folder at 25 items. The same test
                        // inside the item loop stops in the middle of a page, and this one
                        // prevents another read.
                        if (b_Demo_Version_iSavingStatus && iIteration >= 25)
                            break;

                        // When enableFormatCheck is checked, CheckPstSize gets folderInfo_Write by
                        // reference before every page, so it can swap the mode 0 target folder
                        // between pages of 100 items. Later pages then go into whatever folder it
                        // leaves there, and the children receive that folder as well.
                        if (this.enableFormatCheck.Checked == true)
                        {
                            CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo);
                        }


                        MessageInfoCollection folderMessageCollection = null;

                        try
                        {
                            // With the demo flag or the REST option, the item counter is reset,
                            // the folder name is shown and the whole folder is read in one call.
                            // Otherwise a page of at most 100 items is requested, starting at
                            // iStart.
                            if (b_Demo_Version_iSavingStatus || checkBox_Office365_UseRestAPI.Checked)
                            {
                                ShowItemCount(0);
                                ShowFolderName(folderInfo.DisplayName);
                                folderMessageCollection = folderInfo.GetContents(true);
                                // The whole folder is read at once, so this pass is the last.
                                iStart = iCount;
                            }
                            else
                                folderMessageCollection = folderInfo.GetContents(iStart, 100);

                            // Each item is handled in its own try, and any exception skips just
                            // that item through the continue in its catch. An exception thrown
                            // while reading the page itself reaches the outer catch and ends this
                            // folder.
                            foreach (MessageInfo messageInfo in folderMessageCollection)
                            {
                                try
                                {
                                    if (isCancelled)
                                        break;
                                    if (b_Demo_Version_iSavingStatus && iIteration >= 25)
                                        break;
                                    // iIteration is incremented before anything is saved, so the
                                    // first item is 1, and an item that fails later still uses up
                                    // its number.
                                    iIteration++;

                                    ShowItemCount(iIteration);

                                    // Every item, whatever its type, is extracted as a MapiMessage
                                    // and converted to a MailMessage with ConvertAsTnef off. The
                                    // MAPI form serves the PST, Notes, contact and calendar
                                    // outputs, and the MailMessage form serves the file and server
                                    // outputs. A failed conversion skips the item in every mode.
                                    MapiMessage eMail_msg = pst.ExtractMessage(messageInfo);

                                    MailConversionOptions options = new MailConversionOptions();
                                    options.ConvertAsTnef = false;

                                    MailMessage oMailMessageForSaving = eMail_msg.ToMailMessage(options);

                                    // Mode 0 adds the MAPI message to the current target PST
                                    // folder. A failure drops that item without any notice.
                                    if (iSavingType == 0)
                                    {
                                        try
                                        {
                                            String messageid_2 = folderInfo_Write.AddMessage(eMail_msg);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else if (iSavingType == 1)
                                    {
                                        // Mode 1 writes one MSG per item, named by
                                        // BuildMessageFileName. If the name is taken, "_" and the
                                        // item number are added, so Report.msg becomes
                                        // Report_7.msg for item 7. The name is then probed by
                                        // creating the file. If the file exists afterwards, it is
                                        // deleted and the name is used. If creation failed, for
                                        // example on characters the file system rejects, the bare
                                        // item number is used instead, as in 7.msg. The other file
                                        // modes below repeat this probe.
                                        String file_MSG_Path = String.Empty;
                                        String file_MSG_FileName = String.Empty;
                                        file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                        file_MSG_Path = folderPath + '\\' + file_MSG_FileName + ".msg";
                                        if (File.Exists(file_MSG_Path))
                                        {

                                            file_MSG_Path = String.Empty;
                                            file_MSG_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".msg";
                                        }
                                        try
                                        {
                                            using (FileStream fs1 = File.Create(file_MSG_Path))
                                                File.Create(file_MSG_Path).Close();
                                        }
                                        catch
                                        {
                                        }

                                        if (File.Exists(file_MSG_Path))
                                        {
                                            File.Delete(file_MSG_Path);
                                        }
                                        else
                                        {
                                            file_MSG_Path = folderPath + '\\' + iIteration + ".msg";
                                        }
                                        oMailMessageForSaving.Save(file_MSG_Path, SaveOptions.DefaultMsgUnicode);
                                    }
                                    else if (iSavingType == 3)
                                    {
                                        // Mode 3 with operationMode 8 writes MHT files, using the
                                        // same naming and probe as mode 1.
                                        if (operationMode == 8)
                                        {
                                            String file_MSG_Path = String.Empty;
                                            String file_MSG_FileName = String.Empty;
                                            file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                            file_MSG_Path = folderPath + '\\' + file_MSG_FileName + ".mht";
                                            if (File.Exists(file_MSG_Path))
                                            {

                                                file_MSG_Path = String.Empty;
                                                file_MSG_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".mht";
                                            }
                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_MSG_Path))
                                                    File.Create(file_MSG_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_MSG_Path))
                                            {
                                                File.Delete(file_MSG_Path);
                                            }
                                            else
                                            {
                                                file_MSG_Path = folderPath + '\\' + iIteration + ".mht";
                                            }

                                            oMailMessageForSaving.Save(file_MSG_Path, SaveOptions.DefaultMhtml);
                                        }
                                        else
                                        {
                                            // Otherwise mode 3 writes HTML. The item is first
                                            // saved as MSG under its number in the output
                                            // directory and reloaded, and the HTML is rendered
                                            // from that reloaded mail. The temporary MSG is
                                            // deleted once the HTML exists. Everything after the
                                            // MSG save runs in one try, so a failure leaves
                                            // whatever files were made by then.
                                            String file_MSG_Path_1 = folderPath + '\\' + iIteration + ".msg";

                                            oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultMsgUnicode);
                                            try
                                            {
                                                MailMessage mail = MailMessage.Load(file_MSG_Path_1);

                                                String file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                                String file_MSG_Path = folderPath + '\\' + file_MSG_FileName + ".htm";
                                                if (File.Exists(file_MSG_Path))
                                                {
                                                    file_MSG_Path = String.Empty;
                                                    file_MSG_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".htm";
                                                }
                                                try
                                                {
                                                    using (FileStream fs1 = File.Create(file_MSG_Path))
                                                        File.Create(file_MSG_Path).Close();
                                                }
                                                catch
                                                {
                                                }

                                                if (File.Exists(file_MSG_Path))
                                                {
                                                    File.Delete(file_MSG_Path);
                                                }
                                                else
                                                {
                                                    file_MSG_Path = folderPath + '\\' + iIteration + ".htm";
                                                }

                                                mail.Save(file_MSG_Path, SaveOptions.DefaultHtml);
                                                if (File.Exists(file_MSG_Path_1))
                                                    File.Delete(file_MSG_Path_1);

                                                // The rendered HTML is read as raw bytes now and
                                                // decoded as UTF-8 later, after the header has been
                                                // built, so the original content ends up after the
                                                // header in the same file.
                                                Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                                MapiMessage msg_1 = MapiMessage.FromMailMessage(mail);

                                                String asAttachmentsOnly = String.Empty;
                                                // Attachments come from a MapiMessage rebuilt from
                                                // the reloaded mail. Each name is the first non-null
                                                // of LongFileName, DisplayName and FileName, reduced
                                                // to its last path segment so the file lands
                                                // directly in the attachment directory. An
                                                // attachment that throws is skipped without
                                                // affecting the others.
                                                foreach (MapiAttachment attachment in msg_1.Attachments)
                                                {
                                                    try
                                                    {
                                                        string name = string.Empty;

                                                        if (attachment.LongFileName != null)
                                                            name = attachment.LongFileName;
                                                        else if (attachment.DisplayName != null)
                                                            name = attachment.DisplayName;
                                                        else if (attachment.FileName != null)
                                                            name = attachment.FileName;

                                                        name = Path.GetFileName(name);

                                                        // Attachments go to one directory per output folder,
                                                        // which is folderPath plus a localized suffix,
                                                        // shared by all items. A name already present there
                                                        // is not saved again, so two items with attachments
                                                        // of the same name both link to the first one's
                                                        // file.
                                                        String sPDFSaveFilePath = folderPath + Program.RM.GetString("TreeLP	23");

                                                        if (!Directory.Exists(sPDFSaveFilePath))
                                                        {
                                                            Directory.CreateDirectory(sPDFSaveFilePath);
                                                        }

                                                        try
                                                        {

                                                            String filename_on_local = sPDFSaveFilePath + '\\' + name;
                                                            if (!File.Exists(filename_on_local))
                                                            {
                                                                attachment.Save(filename_on_local);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // For each named attachment, a link entry is built
                                                        // from three localized pieces with the name inserted
                                                        // twice, followed by a separator piece. Together
                                                        // these entries form the attachment line of the
                                                        // header.
                                                        if (name.Length > 0)
                                                        {
                                                            String asAttachment = Program.RM.GetString("TreeLP	24") + name + Program.RM.GetString("TreeLP	25") + name + Program.RM.GetString("TreeLP	26");
                                                            asAttachmentsOnly += asAttachment;


                                                            asAttachmentsOnly += Program.RM.GetString("TreeLP	27");
                                                        }
                                                    }
                                                    catch { }
                                                }

                                                // The header starts with a localized opening that
                                                // embeds the PDF_ACCESS text. It then adds one line
                                                // each for date, sender, To, CC, BCC and subject,
                                                // each wrapped in its own label and a shared closing
                                                // piece. Each line has its own try, so a missing
                                                // field drops only that line. CC and BCC appear only
                                                // when they have entries.
                                                String body = String.Empty;

                                                String PDF_ACCESS = String.Empty;
                                                try
                                                {
                                                    PDF_ACCESS = Program.RM.GetString("TreeLP	60");
                                                }
                                                catch
                                                { }

                                                body = Program.RM.GetString("TreeLP	28") + PDF_ACCESS + Program.RM.GetString("TreeLP	29");

                                                try
                                                {
                                                    if (mail.Date.ToString().Length > 0)
                                                        body = body + Program.RM.GetString("TreeLP	30") + mail.Date.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (mail.From.ToString().Length > 0)
                                                        body = body + Program.RM.GetString("TreeLP	32") + mail.From.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                { }

                                                try
                                                {
                                                    if (mail.To.ToString().Length > 0)
                                                        body = body + Program.RM.GetString("TreeLP	33") + mail.To.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                { }

                                                try
                                                {
                                                    if (mail.CC.Count > 0)
                                                        body = body + Program.RM.GetString("TreeLP	34") + mail.CC.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                { }

                                                try
                                                {
                                                    if (mail.Bcc.Count > 0)
                                                        body = body + Program.RM.GetString("TreeLP	35") + mail.Bcc.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                { }

                                                try
                                                {
                                                    if (mail.Subject.ToString().Length > 0)
                                                        body = body + Program.RM.GetString("TreeLP	36") + mail.Subject.ToString() + Program.RM.GetString("TreeLP	31");
                                                }
                                                catch
                                                { }

                                                // The attachment line is added only when at least
                                                // one attachment had a name. A localized separator
                                                // follows, then the original HTML, then a localized
                                                // closing piece. The result overwrites the HTML
                                                // file, with UTF-8 used both to decode the original
                                                // bytes and to write the new ones.
                                                if (asAttachmentsOnly.Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	37") + asAttachmentsOnly.ToString() + Program.RM.GetString("TreeLP	31");
                                                body = body + Program.RM.GetString("TreeLP	38");

                                                body += Encoding.UTF8.GetString(bytes);
                                                body = body + Program.RM.GetString("TreeLP	39");

                                                File.WriteAllBytes(file_MSG_Path, Encoding.UTF8.GetBytes(body));
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    else if (iSavingType == 2)
                                    {
                                        // Mode 2 writes EML files with the usual naming and probe.
                                        String file_MSG_Path = String.Empty;
                                        String file_MSG_FileName = String.Empty;
                                        file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                        file_MSG_Path = folderPath + '\\' + file_MSG_FileName + ".eml";
                                        if (File.Exists(file_MSG_Path))
                                        {

                                            file_MSG_Path = String.Empty;
                                            file_MSG_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".eml";
                                        }
                                        try
                                        {
                                            using (FileStream fs1 = File.Create(file_MSG_Path))
                                                File.Create(file_MSG_Path).Close();
                                        }
                                        catch
                                        {
                                        }

                                        if (File.Exists(file_MSG_Path))
                                        {
                                            File.Delete(file_MSG_Path);
                                        }
                                        else
                                        {
                                            file_MSG_Path = folderPath + '\\' + iIteration + ".eml";
                                        }

                                        // With operationMode 2, a localized suffix is appended
                                        // after the probe, so the probe checked the name without
                                        // that suffix.
                                        if (operationMode == 2)
                                        {
                                            file_MSG_Path += Program.RM.GetString("TreeLP	101");
                                        }

                                        oMailMessageForSaving.Save(file_MSG_Path, SaveOptions.DefaultEml);
                                    }
                                    else if (iSavingType == 4)
                                    {
                                        // Mode 4 appends each item to the MBOX file opened for
                                        // this folder before the loop.
                                        if (oMbox_Writer != null)
                                            oMbox_Writer.WriteMessage(oMailMessageForSaving);
                                    }
                                    else if (iSavingType == 5)
                                    {
                                        // Mode 5 makes one PDF per item. It first builds the same
                                        // header-plus-HTML file as mode 3, except that attachments
                                        // are only listed by name and not saved to disk. It then
                                        // converts that HTML to PDF and finally embeds the
                                        // attachments into the PDF with iTextSharp.
                                        String file_MSG_Path_1 = folderPath + '\\' + iIteration + ".msg";

                                        oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultMsgUnicode);
                                        try
                                        {
                                            MailMessage mail = MailMessage.Load(file_MSG_Path_1);
                                            String file_MSG_Path = folderPath + '\\' + iIteration + ".htm";
                                            mail.Save(file_MSG_Path, SaveOptions.DefaultHtml);
                                            if (File.Exists(file_MSG_Path_1))
                                                File.Delete(file_MSG_Path_1);

                                            Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                            MapiMessage msg_1 = MapiMessage.FromMailMessage(mail);

                                            String asAttachmentsOnly = String.Empty;
                                            foreach (MapiAttachment attachment in msg_1.Attachments)
                                            {
                                                string name = string.Empty;

                                                if (attachment.LongFileName != null)
                                                    name = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    name = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    name = attachment.FileName;

                                                // Names are listed exactly as taken from the
                                                // attachment, without Path.GetFileName, each
                                                // followed by the separator piece.
                                                if (name.Length > 0)
                                                {
                                                    asAttachmentsOnly += name;

                                                    asAttachmentsOnly += Program.RM.GetString("TreeLP	27");
                                                }
                                            }

                                            String body = String.Empty;

                                            String PDF_ACCESS = String.Empty;
                                            try
                                            {
                                                PDF_ACCESS = Program.RM.GetString("TreeLP	60");
                                            }
                                            catch
                                            { }

                                            // The header has the same shape as in mode 3: the
                                            // opening with the PDF_ACCESS text, one wrapped line
                                            // per present field, the attachment line, the
                                            // separator, the original HTML and the closing piece.
                                            body = Program.RM.GetString("TreeLP	28") + PDF_ACCESS + Program.RM.GetString("TreeLP	29");

                                            try
                                            {
                                                if (mail.Date.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	30") + mail.Date.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (mail.From.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	32") + mail.From.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.To.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	33") + mail.To.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.CC.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	34") + mail.CC.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Bcc.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	35") + mail.Bcc.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Subject.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	36") + mail.Subject.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            if (asAttachmentsOnly.Length > 0)
                                                body = body + Program.RM.GetString("TreeLP	37") + asAttachmentsOnly.ToString() + Program.RM.GetString("TreeLP	31");
                                            body = body + Program.RM.GetString("TreeLP	38");

                                            body += Encoding.UTF8.GetString(bytes);
                                            body = body + Program.RM.GetString("TreeLP	39");

                                            // This header-plus-HTML file is the converter's input
                                            // below, and it is deleted at the end of this branch.
                                            File.WriteAllBytes(file_MSG_Path, Encoding.UTF8.GetBytes(body));

                                            // The PDF name comes from the reloaded mail and gets
                                            // the usual collision suffix and probe, so after the
                                            // probe file_PDF_Path does not exist on disk.
                                            String file_MSG_FileName = BuildMessageFileName(mail, iIteration);
                                            String file_PDF_Path = folderPath + '\\' + file_MSG_FileName + ".pdf";
                                            if (File.Exists(file_PDF_Path))
                                            {
                                                file_PDF_Path = String.Empty;
                                                file_PDF_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".pdf";
                                            }

                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_PDF_Path))
                                                    File.Create(file_PDF_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_PDF_Path))
                                            {
                                                File.Delete(file_PDF_Path);
                                            }
                                            else
                                            {
                                                file_PDF_Path = folderPath + '\\' + iIteration + ".pdf";
                                            }

                                            // Without attachments, the converter writes straight
                                            // to the final name. With attachments, it writes to a
                                            // fixed intermediate file in the output directory,
                                            // named from a localized string. That file is stamped
                                            // into the final file later and then deleted, and the
                                            // same intermediate name is reused by every item.
                                            String file_MSG_Path_1_Pdf = file_PDF_Path;
                                            if (msg_1.Attachments.Count > 0)
                                                file_MSG_Path_1_Pdf = folderPath + '\\' + Program.RM.GetString("TreeLP	102") + ".pdf";

                                            // Conversion tries HtmlToPdfConverter first and
                                            // ignores its errors. If no PDF appears, the HTML is
                                            // copied to a fixed name in the temp directory,
                                            // converted from there, and the result is copied back
                                            // over the intended output. The temp pair is then
                                            // deleted.
                                            try
                                            {
                                                HtmlToPdfConverter _htmlPdfConverter = new HtmlToPdfConverter();

                                                try
                                                {
                                                    _htmlPdfConverter.GeneratePdfFromFile(file_MSG_Path, null, file_MSG_Path_1_Pdf);
                                                }
                                                catch
                                                { }

                                                if (!File.Exists(file_MSG_Path_1_Pdf))
                                                {
                                                    String file_MSG_Path_new = Path.GetTempPath();
                                                    String file_MSG_Path_1_new = Path.GetTempPath();

                                                    file_MSG_Path_1_new = file_MSG_Path_1_new + Program.RM.GetString("TreeLP	102") + ".pdf";
                                                    file_MSG_Path_new = file_MSG_Path_new + Program.RM.GetString("TreeLP	102") + ".htm";

                                                    if (File.Exists(file_MSG_Path))
                                                    {
                                                        File.Copy(file_MSG_Path, file_MSG_Path_new, true);
                                                    }

                                                    _htmlPdfConverter.GeneratePdfFromFile(file_MSG_Path_new, null, file_MSG_Path_1_new);

                                                    if (File.Exists(file_MSG_Path_1_new))
                                                    {
                                                        File.Copy(file_MSG_Path_1_new, file_MSG_Path_1_Pdf, true);
                                                    }
                                                    File.Delete(file_MSG_Path_new);
                                                    File.Delete(file_MSG_Path_1_new);
                                                }
                                            }
                                            catch
                                            {
                                                if (pdfConverter != null)
                                                {
                                                    try
                                                    {
                                                        int retVal_3 = pdfConverter.ConvertHtmlFileToPDFFile(file_MSG_Path, file_MSG_Path_1_Pdf);
                                                    }
                                                    catch
                                                    { }

                                                    if (!File.Exists(file_MSG_Path_1_Pdf))
                                                    {
                                                        String file_MSG_Path_new = Path.GetTempPath();
                                                        String file_MSG_Path_1_new = Path.GetTempPath();

                                                        file_MSG_Path_1_new = file_MSG_Path_1_new + Program.RM.GetString("TreeLP	102") + ".pdf";
                                                        file_MSG_Path_new = file_MSG_Path_new + Program.RM.GetString("TreeLP	102") + ".htm";

                                                        if (File.Exists(file_MSG_Path))
                                                        {
                                                            File.Copy(file_MSG_Path, file_MSG_Path_new, true);
                                                        }

                                                        int retVal_3 = pdfConverter.ConvertHtmlFileToPDFFile(file_MSG_Path_new, file_MSG_Path_1_new);

                                                        if (File.Exists(file_MSG_Path_1_new))
                                                        {
                                                            File.Copy(file_MSG_Path_1_new, file_MSG_Path_1_Pdf, true);
                                                        }
                                                        File.Delete(file_MSG_Path_new);
                                                        File.Delete(file_MSG_Path_1_new);
                                                    }
                                                }
                                            }
                                            // The stamped result goes to a second fixed name in
                                            // the output directory. PdfStamper copies the
                                            // converted PDF into it. If no converted file exists,
                                            // PdfReader throws, and the item's try ends with no
                                            // PDF.
                                            String file_MSG_Path_2 = folderPath + '\\' + Program.RM.GetString("TreeLP	103") + ".pdf";

                                            PdfReader pdfReader = new PdfReader(file_MSG_Path_1_Pdf);
                                            FileStream outputFileStream = new FileStream(file_MSG_Path_2, FileMode.Create);
                                            PdfStamper pdfStamper = new PdfStamper(pdfReader, outputFileStream);
                                            PdfWriter writer = pdfStamper.Writer;

                                            #region AttachmentPath
                                            // Each attachment is saved next to the output under
                                            // its file name, embedded into the stamped PDF as a
                                            // file attachment whose description and display name
                                            // are that path, and then deleted again. A failure
                                            // skips only that attachment.
                                            foreach (MapiAttachment attachment in msg_1.Attachments)
                                            {
                                                string name = string.Empty;

                                                if (attachment.LongFileName != null)
                                                    name = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    name = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    name = attachment.FileName;

                                                try
                                                {
                                                    if (name != null)
                                                    {
                                                        name = Path.GetFileName(name);
                                                        attachment.Save(folderPath + '\\' + name);

                                                        string attachmentpath = folderPath + '\\' + name;

                                                        PdfFileSpecification fileSpecification = null;
                                                        fileSpecification = PdfFileSpecification.FileEmbedded(writer, attachmentpath, attachmentpath, null);
                                                        writer.AddFileAttachment(attachmentpath, fileSpecification);

                                                        if (File.Exists(attachmentpath))
                                                            File.Delete(attachmentpath);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            #endregion

                                            #region WaterMark
                                            // With b_Demo_Version_iSavingStatus set, a fixed text
                                            // is drawn on every page under the existing content:
                                            // 25-point Helvetica, blue at 0.4 fill opacity,
                                            // centred on the page and rotated 45 degrees.
                                            if (b_Demo_Version_iSavingStatus)
                                            {
                                                for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                                                {
                                                    Rectangle pageSize = pdfReader.GetPageSizeWithRotation(i);
                                                    PdfContentByte cb = pdfStamper.GetUnderContent(i);

                                                    cb.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false), 25);

                                                    PdfGState gState = new PdfGState();
                                                    gState.FillOpacity = 0.4f;
                                                    cb.SetGState(gState);


                                                    cb.SetColorFill(BaseColor.Blue);
                                                    cb.BeginText();
                                                    cb.ShowTextAligned(Element.ALIGN_CENTER, "Aspose.Email 21.8", pageSize.Width / 2, pageSize.Height / 2, 45);
                                                    cb.EndText();

                                                }
                                            }
                                            #endregion

                                            // Closing the stamper writes out the stamped file and
                                            // ends the reader's use in this item.
                                            pdfStamper.Close();

                                            // On success the intermediate is deleted before
                                            // File.Copy, which does not overwrite here. Without
                                            // attachments the intermediate is the final path
                                            // itself, so it must be gone first. The stamped file
                                            // is then copied to the final name and removed. The
                                            // HTML work file is deleted after either branch.
                                            if (File.Exists(file_MSG_Path_2))
                                            {
                                                if (File.Exists(file_MSG_Path_1_Pdf))
                                                    File.Delete(file_MSG_Path_1_Pdf);
                                                File.Copy(file_MSG_Path_2, file_PDF_Path);
                                                File.Delete(file_MSG_Path_2);
                                            }
                                            else
                                            {
                                                if (File.Exists(file_MSG_Path_2))
                                                    File.Delete(file_MSG_Path_2);
                                            }

                                            if (File.Exists(file_MSG_Path))
                                                File.Delete(file_MSG_Path);
                                        }
                                        catch
                                        { }
                                    }
                                    else if (iSavingType == 6)
                                    {
                                        // Mode 6 makes one TIFF image per item. It saves the item
                                        // as EML under its number, reloads it, renders HTML and
                                        // removes the EML, then builds the same header as mode 3.
                                        String file_MSG_Path_1 = folderPath + '\\' + iIteration + ".eml";

                                        oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultEml);
                                        try
                                        {
                                            MailMessage mail = MailMessage.Load(file_MSG_Path_1);
                                            String file_MSG_Path = folderPath + '\\' + iIteration + ".htm";
                                            mail.Save(file_MSG_Path, SaveOptions.DefaultHtml);
                                            if (File.Exists(file_MSG_Path_1))
                                                File.Delete(file_MSG_Path_1);

                                            Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                            MapiMessage msg_1 = MapiMessage.FromMailMessage(mail);

                                            String asAttachmentsOnly = String.Empty;
                                            foreach (MapiAttachment attachment in msg_1.Attachments)
                                            {
                                                string name = string.Empty;

                                                if (attachment.LongFileName != null)
                                                    name = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    name = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    name = attachment.FileName;

                                                name = Path.GetFileName(name);

                                                // Attachments are saved to a shared per-folder
                                                // directory, folderPath plus a localized suffix.
                                                // Unlike mode 3, an existing name is not skipped:
                                                // the item number is prefixed, so report.pdf from
                                                // item 7 becomes 7_report.pdf, and the header lists
                                                // that prefixed name. This loop has no try of its
                                                // own, so a failed save aborts the whole item.
                                                String sPDFSaveFilePath = folderPath + Program.RM.GetString("TreeLP	40");
                                                if (!Directory.Exists(sPDFSaveFilePath))
                                                {
                                                    Directory.CreateDirectory(sPDFSaveFilePath);
                                                }

                                                String filename_on_local = sPDFSaveFilePath + '\\' + name;
                                                if (File.Exists(filename_on_local))
                                                {
                                                    name = iIteration.ToString() + '_' + name;
                                                    filename_on_local = sPDFSaveFilePath + '\\' + name;
                                                }
                                                attachment.Save(filename_on_local);

                                                if (name.Length > 0)
                                                {
                                                    asAttachmentsOnly += name;

                                                    asAttachmentsOnly += Program.RM.GetString("TreeLP	27");
                                                }
                                            }

                                            String body = String.Empty;

                                            String PDF_ACCESS = String.Empty;
                                            try
                                            {
                                                PDF_ACCESS = Program.RM.GetString("TreeLP	60");
                                            }
                                            catch
                                            { }

                                            body = Program.RM.GetString("TreeLP	28") + PDF_ACCESS + Program.RM.GetString("TreeLP	29");

                                            try
                                            {
                                                if (mail.Date.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	30") + mail.Date.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (mail.From.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	32") + mail.From.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.To.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	33") + mail.To.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.CC.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	34") + mail.CC.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Bcc.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	35") + mail.Bcc.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Subject.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	36") + mail.Subject.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (asAttachmentsOnly.Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	37") + asAttachmentsOnly.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }
                                            body = body + Program.RM.GetString("TreeLP	38");

                                            body += Encoding.UTF8.GetString(bytes);
                                            body = body + Program.RM.GetString("TreeLP	39");
                                            // HtmlBody is replaced with the header-plus-HTML text,
                                            // so MailPrinter renders the header together with the
                                            // original content. The same text is also written back
                                            // to the HTML file, which is deleted after printing.
                                            mail.HtmlBody = body;

                                            File.WriteAllBytes(file_MSG_Path, Encoding.UTF8.GetBytes(body));

                                            String file_MSG_FileName = BuildMessageFileName(mail, iIteration);
                                            // The TIFF name uses a localized extension and gets
                                            // the usual collision suffix and probe.
                                            String file_Out_Path = folderPath + '\\' + file_MSG_FileName + Program.RM.GetString("TreeLP	104");
                                            if (File.Exists(file_Out_Path))
                                            {
                                                file_Out_Path = String.Empty;
                                                file_Out_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + Program.RM.GetString("TreeLP	104");
                                            }

                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_Out_Path))
                                                    File.Create(file_Out_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_Out_Path))
                                            {
                                                File.Delete(file_Out_Path);
                                            }
                                            else
                                            {
                                                file_Out_Path = folderPath + '\\' + iIteration + Program.RM.GetString("TreeLP	104");
                                            }

                                            // With FormattingFlags set to None, the mail is
                                            // printed to the unique output name as TIFF.
                                            MailPrinter printer = new MailPrinter();
                                            printer.FormattingFlags = MessageFormattingFlags.None;
                                            printer.Print(mail, file_Out_Path, PrintFormat.Tiff);

                                            if (File.Exists(file_MSG_Path))
                                                File.Delete(file_MSG_Path);
                                        }
                                        catch
                                        { }
                                    }
                                    else if (iSavingType == 7 || iSavingType == 8 || iSavingType == 20)
                                    {
                                        // Modes 7, 8 and 20 build the same header-plus-HTML file
                                        // as mode 6, including saving attachments to the shared
                                        // directory, and then hand that file to wordConverter.
                                        String file_MSG_Path_1 = folderPath + '\\' + iIteration + ".eml";

                                        oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultEml);
                                        try
                                        {
                                            MailMessage mail = MailMessage.Load(file_MSG_Path_1);
                                            String file_MSG_Path = folderPath + '\\' + iIteration + ".htm";
                                            mail.Save(file_MSG_Path, SaveOptions.DefaultHtml);
                                            if (File.Exists(file_MSG_Path_1))
                                                File.Delete(file_MSG_Path_1);

                                            Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                            MapiMessage msg_1 = MapiMessage.FromMailMessage(mail);

                                            String asAttachmentsOnly = String.Empty;
                                            foreach (MapiAttachment attachment in msg_1.Attachments)
                                            {
                                                string name = string.Empty;

                                                if (attachment.LongFileName != null)
                                                    name = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    name = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    name = attachment.FileName;

                                                name = Path.GetFileName(name);

                                                // Attachment handling matches mode 6, including the
                                                // item-number prefix on collisions and the lack of a
                                                // try per attachment.
                                                String sPDFSaveFilePath = folderPath + Program.RM.GetString("TreeLP	40");
                                                if (!Directory.Exists(sPDFSaveFilePath))
                                                {
                                                    Directory.CreateDirectory(sPDFSaveFilePath);
                                                }

                                                String filename_on_local = sPDFSaveFilePath + '\\' + name;
                                                if (File.Exists(filename_on_local))
                                                {
                                                    name = iIteration.ToString() + '_' + name;
                                                    filename_on_local = sPDFSaveFilePath + '\\' + name;
                                                }
                                                attachment.Save(filename_on_local);

                                                if (name.Length > 0)
                                                {
                                                    asAttachmentsOnly += name;

                                                    asAttachmentsOnly += Program.RM.GetString("TreeLP	27");
                                                }
                                            }

                                            String body = String.Empty;

                                            String PDF_ACCESS = String.Empty;
                                            try
                                            {
                                                PDF_ACCESS = Program.RM.GetString("TreeLP	60");
                                            }
                                            catch
                                            { }

                                            body = Program.RM.GetString("TreeLP	28") + PDF_ACCESS + Program.RM.GetString("TreeLP	29");

                                            try
                                            {
                                                if (mail.Date.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	30") + mail.Date.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (mail.From.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	32") + mail.From.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.To.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	33") + mail.To.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.CC.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	34") + mail.CC.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Bcc.Count > 0)
                                                    body = body + Program.RM.GetString("TreeLP	35") + mail.Bcc.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (mail.Subject.ToString().Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	36") + mail.Subject.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }

                                            try
                                            {
                                                if (asAttachmentsOnly.Length > 0)
                                                    body = body + Program.RM.GetString("TreeLP	37") + asAttachmentsOnly.ToString() + Program.RM.GetString("TreeLP	31");
                                            }
                                            catch
                                            { }
                                            body = body + Program.RM.GetString("TreeLP	38");

                                            body += Encoding.UTF8.GetString(bytes);
                                            body = body + Program.RM.GetString("TreeLP	39");
                                            mail.HtmlBody = body;

                                            File.WriteAllBytes(file_MSG_Path, Encoding.UTF8.GetBytes(body));

                                            // The output defaults to DOCX. Mode 8 switches to DOC
                                            // and mode 20 to plain text, each with its own
                                            // localized extension. wordConverter reads the HTML
                                            // work file on disk, so the header written into it is
                                            // part of the document, and that file is removed after
                                            // the conversion.
                                            String sDocExtension = Program.RM.GetString("TreeLP	105");
                                            SautinSoft.UseOffice.eDirection eConvertDirection = SautinSoft.UseOffice.eDirection.HTML_to_DOCX;
                                            if (iSavingType == 8)
                                            {
                                                sDocExtension = Program.RM.GetString("TreeLP	106");
                                                eConvertDirection = SautinSoft.UseOffice.eDirection.HTML_to_DOC;
                                            }
                                            else if (iSavingType == 20)
                                            {
                                                sDocExtension = Program.RM.GetString("TreeLP	124");
                                                eConvertDirection = SautinSoft.UseOffice.eDirection.HTML_to_TEXT;
                                            }

                                            String file_MSG_FileName = BuildMessageFileName(mail, iIteration);
                                            // The output name gets the mode's extension together
                                            // with the usual collision suffix and probe.
                                            String file_Out_Path = folderPath + '\\' + file_MSG_FileName + sDocExtension;
                                            if (File.Exists(file_Out_Path))
                                            {
                                                file_Out_Path = String.Empty;
                                                file_Out_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + sDocExtension;
                                            }

                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_Out_Path))
                                                    File.Create(file_Out_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_Out_Path))
                                            {
                                                File.Delete(file_Out_Path);
                                            }
                                            else
                                            {
                                                file_Out_Path = folderPath + '\\' + iIteration + sDocExtension;
                                            }

                                            int iConvertResult = wordConverter.ConvertFile(file_MSG_Path, file_Out_Path, eConvertDirection);

                                            if (File.Exists(file_MSG_Path))
                                                File.Delete(file_MSG_Path);
                                        }
                                        catch
                                        { }
                                    }
                                    else if (iSavingType == 9)
                                    {
                                        String file_MSG_FileName = String.Empty;
                                        String file_MSG_Path = String.Empty;
                                        // Mode 9 in a calendar folder writes each appointment as
                                        // an iCalendar file inside the .pst directory made above.
                                        // It appends that file's text to one combined file in the
                                        // same directory and deletes the single file. The
                                        // separator goes in only when the combined file already
                                        // exists, so the first entry starts the file and every
                                        // later one follows a separator. An item that is not a
                                        // calendar fails the cast and is skipped by the catch.
                                        if (bIsO365PersonaRestriction)
                                        {
                                            try
                                            {
                                                file_MSG_Path = strFolderPath_For_Office365 + '\\' + Program.RM.GetString("TreeLP	107") + iIteration + Program.RM.GetString("TreeLP	108");
                                                String file_Calendar_All = String.Empty;
                                                // The combined file has a fixed localized name per
                                                // directory, so all appointments of this folder
                                                // collect in one file. The single file is named with
                                                // the item number.
                                                file_Calendar_All = strFolderPath_For_Office365 + '\\' + Program.RM.GetString("TreeLP	109") + Program.RM.GetString("TreeLP	108");
                                                MapiCalendar calendar_1 = (MapiCalendar)eMail_msg.ToMapiMessageItem();
                                                if (calendar_1 != null)
                                                {
                                                    calendar_1.Save(file_MSG_Path, AppointmentSaveFormat.Ics);
                                                    try
                                                    {
                                                        Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                                        String sCalendarText = Encoding.UTF8.GetString(bytes);
                                                        if (File.Exists(file_Calendar_All))
                                                            File.AppendAllText(file_Calendar_All, Program.RM.GetString("TreeLP	38"));
                                                        File.AppendAllText(file_Calendar_All, sCalendarText);
                                                        File.Delete(file_MSG_Path);
                                                    }
                                                    catch
                                                    { }
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                        else
                                        {
                                            // In other folders, mode 9 writes EML files with the
                                            // usual naming and probe. It sets each file's last
                                            // write time to the message date, so the files sort by
                                            // date on disk.
                                            file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                            file_MSG_Path = folderPath + '\\' + file_MSG_FileName + ".eml";
                                            if (File.Exists(file_MSG_Path))
                                            {
                                                file_MSG_Path = String.Empty;
                                                file_MSG_Path = folderPath + '\\' + file_MSG_FileName + '_' + iIteration + ".eml";
                                            }
                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_MSG_Path))
                                                    File.Create(file_MSG_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_MSG_Path))
                                            {
                                                File.Delete(file_MSG_Path);
                                            }
                                            else
                                            {
                                                file_MSG_Path = folderPath + '\\' + iIteration + ".eml";
                                            }

                                            oMailMessageForSaving.Save(file_MSG_Path, SaveOptions.DefaultEml);
                                            DateTime receivedDate = oMailMessageForSaving.Date;
                                            File.SetLastWriteTime(file_MSG_Path, receivedDate);
                                        }
                                    }
                                    else if (iSavingType == 10)
                                    {
                                        // Mode 10 imports into Notes. The item is saved as MSG in
                                        // the temp directory, reloaded and rendered to an HTML
                                        // file there. The next step is chosen by the source
                                        // folder's container class: exact matches for contacts and
                                        // calendars, and everything else is treated as mail.
                                        String sTempPath = Path.GetTempPath();
                                        String file_MSG_Path_1 = sTempPath + '\\' + iIteration + ".msg";

                                        oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultMsgUnicode);
                                        try
                                        {
                                            MailMessage mail = MailMessage.Load(file_MSG_Path_1);
                                            String file_MSG_Path = sTempPath + Program.RM.GetString("TreeLP	110") + iIteration + ".htm";
                                            mail.Save(file_MSG_Path, SaveOptions.DefaultHtml);

                                            // Nothing is imported unless the HTML rendering
                                            // produced a file. This check gates the contact and
                                            // calendar cases too, even though they do not use the
                                            // HTML.
                                            if (File.Exists(file_MSG_Path))
                                            {
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    try
                                                    {
                                                        // The contacts database is created from the template
                                                        // at contactsNotesDbPath only once, on the first
                                                        // contact, and kept in the field for all later
                                                        // contact folders. Reader access is granted to a
                                                        // localized name. If creation fails, a message is
                                                        // shown, and it is shown again for every later
                                                        // contact while the field stays null.
                                                        if (contactsNotesDb == null)
                                                        {
                                                            NotesDatabase oDb = notesSession.GetDatabase("", Program.RM.GetString("TreeLP	42"), true);
                                                            string template = contactsNotesDbPath;

                                                            contactsNotesDb = oDb.CreateFromTemplate("", template, true, 0);
                                                            contactsNotesDb.GrantAccess(Program.RM.GetString("TreeLP	44"), ACLLEVEL.ACLLEVEL_READER);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        String strMSG = String.Empty;
                                                        strMSG = Program.RM.GetString("TreeLP	45");
                                                        TopMostMessageBox.Show(strMSG, appCaption, MessageBoxButtons.OK);
                                                    }

                                                    try
                                                    {
                                                        if (contactsNotesDb != null)
                                                        {
                                                            // One Notes document is made per contact. The form
                                                            // and a second item are set to the same localized
                                                            // value, and the display name fills two items. Each
                                                            // further field is copied in its own try, so a
                                                            // contact missing an address, phone or other part
                                                            // loses only that field.
                                                            MapiContact contact_1 = (MapiContact)eMail_msg.ToMapiMessageItem();

                                                            NotesDocument firstDocument = contactsNotesDb.CreateDocument();
                                                            firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	46"), Program.RM.GetString("TreeLP	47"));
                                                            firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	48"), Program.RM.GetString("TreeLP	47"));

                                                            try
                                                            {
                                                                object firstDocument_FullName = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	49"), contact_1.NameInfo.DisplayName);
                                                                object firstDocument_Title = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	50"), contact_1.NameInfo.DisplayName);

                                                                // Name fallbacks: an empty given name becomes the
                                                                // first space-separated word of the display name,
                                                                // and an empty surname becomes the second word. For
                                                                // display name "Ada Lovelace" with both empty, this
                                                                // gives Ada and Lovelace. A one-word display name
                                                                // leaves the surname empty, and a null given name or
                                                                // surname throws and skips the rest of this block.
                                                                String name_Combined = contact_1.NameInfo.DisplayName.Trim();
                                                                String[] split = name_Combined.Split(new Char[] { ' ' });
                                                                String givenName = contact_1.NameInfo.GivenName;

                                                                if (givenName.Trim() == String.Empty && contact_1.NameInfo.DisplayName.Trim() != String.Empty)
                                                                {
                                                                    String givenName_1 = contact_1.NameInfo.DisplayName.Trim();
                                                                    givenName = givenName_1.Split(new Char[] { ' ' })[0];
                                                                }

                                                                object firstDocument_GivenName = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	51"), givenName);

                                                                object firstDocument_MiddleInitial = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	52"), contact_1.NameInfo.MiddleName);

                                                                String sSurName = contact_1.NameInfo.Surname;
                                                                if (sSurName.Trim() == String.Empty && split.Length > 1)
                                                                {
                                                                    sSurName = split[1].Trim();
                                                                }

                                                                object firstDocument_Surname = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	53"), sSurName);
                                                            }
                                                            catch
                                                            { }
                                                            try
                                                            {
                                                                // The remaining blocks each copy one contact
                                                                // property into one Notes item: mobile phone, work
                                                                // and home address parts, email, title, company,
                                                                // department, faxes, phones and web page. Each is
                                                                // guarded so that a null sub-object loses only that
                                                                // item.
                                                                object firstDocument_MobilePhone = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	54"), contact_1.Telephones.MobileTelephoneNumber);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_City = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	55"), contact_1.PhysicalAddresses.WorkAddress.City);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_Email = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	56"), contact_1.ElectronicAddresses.Email1.EmailAddress);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_JObTitle = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	57"), contact_1.ProfessionalInfo.Title);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_Company = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	58"), contact_1.ProfessionalInfo.CompanyName);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocumenetBussCOuntry = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	59"), contact_1.PhysicalAddresses.WorkAddress.Country);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_BussZipCode = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	60"), contact_1.PhysicalAddresses.WorkAddress.PostalCode);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_BussState = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	61"), contact_1.PhysicalAddresses.WorkAddress.StateOrProvince);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_BussAddress = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	62"), contact_1.PhysicalAddresses.WorkAddress.Street);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_BussFax = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	63"), contact_1.ElectronicAddresses.BusinessFax.FaxNumber);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_BussPhone2 = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	62"), contact_1.Telephones.BusinessTelephoneNumber);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_Department = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	64"), contact_1.ProfessionalInfo.DepartmentName);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomeCity = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	65"), contact_1.PhysicalAddresses.HomeAddress.City);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocumenetHomeCountry = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	66"), contact_1.PhysicalAddresses.HomeAddress.Country);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomeZipCode = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	67"), contact_1.PhysicalAddresses.HomeAddress.PostalCode);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomeState = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	68"), contact_1.PhysicalAddresses.HomeAddress.StateOrProvince);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomeAddress = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	69"), contact_1.PhysicalAddresses.HomeAddress.Street);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomeFax = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	70"), contact_1.ElectronicAddresses.HomeFax.FaxNumber);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_HomePhone2 = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	71"), contact_1.Telephones.HomeTelephoneNumber);
                                                            }
                                                            catch
                                                            { }

                                                            try
                                                            {
                                                                object firstDocument_WebPage = firstDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	72"), contact_1.PersonalInfo.BusinessHomePage);
                                                            }
                                                            catch
                                                            { }

                                                            // The document is saved and filed into the Notes
                                                            // folder named by the backslash-separated display
                                                            // chain. With true as the second PutInFolder
                                                            // argument, Notes creates that folder when it does
                                                            // not exist.
                                                            firstDocument.Save(true, true, false);
                                                            firstDocument.PutInFolder(strCurrentFolder, true);

                                                        }
                                                    }
                                                    catch
                                                    { }
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    try
                                                    {
                                                        // Calendar items become documents in MainNotesDb
                                                        // with a localized form and subform. The start date
                                                        // is written to four items and the end date to one.
                                                        // The detail and body items get a fixed localized
                                                        // text, and a third item gets the appointment body.
                                                        // ComputeWithForm runs the form's formulas before
                                                        // the document is saved and filed like a contact.
                                                        MapiCalendar calendar_1 = (MapiCalendar)eMail_msg.ToMapiMessageItem();

                                                        NotesDocument secondDocument = MainNotesDb.CreateDocument();
                                                        secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	46"), Program.RM.GetString("TreeLP	73"));
                                                        try
                                                        {
                                                            secondDocument.ReplaceItemValue(Program.RM.GetString("SubForm"), Program.RM.GetString("Appt"));
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            // Convert.ToDateTime turns the calendar's start and
                                                            // end into DateTime values for the Notes date items.
                                                            // A failure loses only those items.
                                                            DateTime startDate = Convert.ToDateTime(calendar_1.StartDate);
                                                            object secondDocument_CalendarDateTime = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	74"), startDate);
                                                            object secondDocument_CalendarDateTime_1 = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	75"), startDate);
                                                            object secondDocumentStartDate = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	76"), startDate);
                                                            object secondDocument_StartDate_1 = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	77"), startDate);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            DateTime endDate = Convert.ToDateTime(calendar_1.EndDate);
                                                            object secondDocumentEndDate = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	78"), endDate);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            object secondDocument_Subject = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	79"), calendar_1.Subject);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            object secondDocument_Location = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	80"), calendar_1.Location);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            object secondDocument_Detail = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	81"), Program.RM.GetString("TreeLP	82"));
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            object secondDocument_Body = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	83"), Program.RM.GetString("TreeLP	82"));
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            object secondDocument_Body_Text = secondDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	84"), calendar_1.Body);
                                                        }
                                                        catch
                                                        { }
                                                        bool bIsFormulaExecute = secondDocument.ComputeWithForm(true, false);

                                                        secondDocument.Save(true, false, false);
                                                        secondDocument.PutInFolder(strCurrentFolder, true);
                                                        secondDocument = null;
                                                    }
                                                    catch
                                                    { }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // For mail items, attachments are extracted straight
                                                        // from the PST entry. The MailMessage's linked
                                                        // resources are saved into a temp folder under the
                                                        // file-name part of their content-type names, and
                                                        // their paths are collected in attachmentList.
                                                        String sAttachments = null;
                                                        MapiAttachmentCollection attachments = pst.ExtractAttachments(messageInfo);

                                                        LinkedResourceCollection oLinkedResource = oMailMessageForSaving.LinkedResources;
                                                        ArrayList attachmentList = new ArrayList();

                                                        String attachmentsFolder = System.IO.Path.GetTempPath() + Program.RM.GetString("TreeLP	85");
                                                        if (!Directory.Exists(attachmentsFolder))
                                                        {
                                                            Directory.CreateDirectory(attachmentsFolder);
                                                        }

                                                        foreach (LinkedResource linkedResource in oLinkedResource)
                                                        {
                                                            try
                                                            {
                                                                string linkedResourcePath = attachmentsFolder + Path.GetFileName(linkedResource.ContentType.Name);
                                                                linkedResource.Save(linkedResourcePath);

                                                                int i = attachmentList.Add(linkedResourcePath);
                                                            }
                                                            catch
                                                            { }
                                                        }

                                                        NotesDocument emailDocument = MainNotesDb.CreateDocument();

                                                        // The body goes through a NotesStream into a MIME
                                                        // entity. It is the PST's HTML body when there is
                                                        // one, and otherwise the HTML file rendered above,
                                                        // decoded as UTF-8.
                                                        NotesStream oStream = notesSession.CreateStream();
                                                        if (eMail_msg.BodyHtml.Length == 0)
                                                        {
                                                            Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                                            String Body = Encoding.UTF8.GetString(bytes);

                                                            oStream.WriteText(Body, EOL_TYPE.EOL_NONE);
                                                        }
                                                        else
                                                        {
                                                            int iData_Len = oStream.WriteText(eMail_msg.BodyHtml, EOL_TYPE.EOL_NONE);
                                                        }
                                                        // SetContentFromText with ENC_IDENTITY_8BIT stores
                                                        // the stream's text unencoded in a MIME entity named
                                                        // by a localized item name, under a localized
                                                        // content type.
                                                        emailDocument.CreateMIMEEntity(Program.RM.GetString("TreeLP	84")).SetContentFromText(oStream, Program.RM.GetString("TreeLP	87"), MIME_ENCODING.ENC_IDENTITY_8BIT);

                                                        // Form, subject, the To, CC and BCC display strings,
                                                        // sender and date are each set in their own try. The
                                                        // sender comes from the reloaded mail, and the date
                                                        // from the converted MailMessage.
                                                        NotesItem newItem = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	46"), Program.RM.GetString("TreeLP	88"));

                                                        try
                                                        {
                                                            emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	79"), eMail_msg.Subject);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            NotesItem newItemTo = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	89"), eMail_msg.DisplayTo);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            NotesItem newItemCC = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	90"), eMail_msg.DisplayCc);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            NotesItem newItemBCC = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	91"), eMail_msg.DisplayBcc);
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            NotesItem newItemBCC_1 = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	92"), mail.From.ToString());
                                                        }
                                                        catch
                                                        { }

                                                        try
                                                        {
                                                            NotesItem newItemBCC_2 = emailDocument.ReplaceItemValue(Program.RM.GetString("TreeLP	93"), oMailMessageForSaving.Date);
                                                        }
                                                        catch
                                                        { }

                                                        // One rich-text item receives both kinds of files.
                                                        // Linked resources are embedded first, and each is
                                                        // deleted right after it is embedded. The list is
                                                        // then reused for the real attachments, which are
                                                        // saved by LongFileName into the same temp folder,
                                                        // embedded, and deleted only after the document has
                                                        // been saved and filed.
                                                        NotesRichTextItem rtitem = emailDocument.CreateRichTextItem(Program.RM.GetString("TreeLP	94"));

                                                        System.Collections.IEnumerator enumerator = attachmentList.GetEnumerator();
                                                        while (enumerator.MoveNext())
                                                        {
                                                            string locDoc = (string)enumerator.Current;
                                                            try
                                                            {
                                                                NotesEmbeddedObject oEmbed = (NotesEmbeddedObject)rtitem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", locDoc, Program.RM.GetString("TreeLP	94"));
                                                                File.Delete(locDoc);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        }
                                                        // The list is emptied after the linked resources are
                                                        // embedded, so from here on it tracks only the
                                                        // attachment files that must be deleted after
                                                        // saving.
                                                        attachmentList.Clear();
                                                        foreach (MapiAttachment attachment in attachments)
                                                        {
                                                            try
                                                            {
                                                                string attachmentPath = attachmentsFolder + Path.GetFileName(attachment.LongFileName);
                                                                attachment.Save(attachmentPath);
                                                                int i = attachmentList.Add(attachmentPath);
                                                                NotesEmbeddedObject oEmbed = (NotesEmbeddedObject)rtitem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", attachmentPath, Program.RM.GetString("TreeLP	94"));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        // The document is saved and filed into the Notes
                                                        // folder named after strCurrentFolder, as for
                                                        // contacts. The attachment files saved above are
                                                        // deleted only after that.
                                                        bool saveDoc = emailDocument.Save(true, true, false);
                                                        emailDocument.PutInFolder(strCurrentFolder, true);

                                                        enumerator = attachmentList.GetEnumerator();
                                                        while (enumerator.MoveNext())
                                                        {
                                                            string locDoc = (string)enumerator.Current;
                                                            try
                                                            {
                                                                File.Delete(locDoc);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        }
                                                        // Finally, a temp directory named from a localized
                                                        // string is deleted recursively, ignoring errors.
                                                        try
                                                        {
                                                            String attachmentsForlder = System.IO.Path.GetTempPath() + Program.RM.GetString("TreeLP	95");
                                                            Directory.Delete(attachmentsForlder, true);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                    catch
                                                    { }


                                                    // The per-item HTML and temp MSG are deleted after
                                                    // the import. An error here is swallowed by the
                                                    // catch around this mode.
                                                    File.Delete(file_MSG_Path);
                                                    File.Delete(file_MSG_Path_1);
                                                }
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                    else if (iSavingType == 11)
                                    {
                                        // Mode 11 uploads through Client. Contacts are created
                                        // without a target folder. Calendar items are
                                        // round-tripped through iCalendar and created in the
                                        // folder made for this source folder. All other items are
                                        // appended as messages to that folder. Failures skip the
                                        // item without notice.
                                        try
                                        {
                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                            {
                                                MapiContact oOutlookContact = (MapiContact)eMail_msg.ToMapiMessageItem();

                                                string contactUrl = Client.CreateContact(oOutlookContact);
                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                            {
                                                MapiCalendar calendar_1 = (MapiCalendar)eMail_msg.ToMapiMessageItem();
                                                String file_Path_Contact = System.IO.Path.GetTempPath();
                                                // The temp iCalendar file has a fixed name and is
                                                // deleted before each save, so Appointment.Load
                                                // never reads the previous item's file.
                                                file_Path_Contact = file_Path_Contact + Program.RM.GetString("TreeLP	111") + Program.RM.GetString("TreeLP	108");

                                                if (File.Exists(file_Path_Contact))
                                                    File.Delete(file_Path_Contact);

                                                calendar_1.Save(file_Path_Contact, AppointmentSaveFormat.Ics);

                                                Aspose.Email.Calendar.Appointment cApp = Aspose.Email.Calendar.Appointment.Load(file_Path_Contact);

                                                string url = Client.CreateAppointment(cApp, office365_Folder.Uri);
                                            }
                                            else
                                            {
                                                Client.AppendMessage(office365_Folder.Uri, oMailMessageForSaving);
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                    else if (iSavingType == 12)
                                    {
                                        // Mode 12 appends each item to the MBOX file opened for
                                        // this folder above.
                                        oMbox_Writer.WriteMessage(oMailMessageForSaving);
                                    }
                                    else if (iSavingType == 16)
                                    {
                                        // Mode 16 first saves the item as EML in the temp
                                        // directory to learn its size in bytes. The final name
                                        // joins, with localized pieces, the item number, the
                                        // message file name, the tree folder name and that size.
                                        String file_MSG_Path_1 = Path.GetTempPath();
                                        file_MSG_Path_1 = file_MSG_Path_1 + iIteration.ToString() + '_' + Program.RM.GetString("TreeLP	112");

                                        if (File.Exists(file_MSG_Path_1))
                                            File.Delete(file_MSG_Path_1);

                                        oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultEml);

                                        if (File.Exists(file_MSG_Path_1))
                                        {
                                            long iData_Lenth1 = new FileInfo(file_MSG_Path_1).Length;

                                            // The tree folder name is the last segment of
                                            // strTreePath with everything from its last dot
                                            // removed. With no dot it is kept whole, and with no
                                            // backslash it stays empty.
                                            string sTreeFolderName = string.Empty;
                                            int index1 = strTreePath.LastIndexOf('\\');
                                            if (index1 != -1)
                                            {
                                                sTreeFolderName = strTreePath.Substring(index1 + 1);
                                                index1 = sTreeFolderName.LastIndexOf('.');
                                                if (index1 != -1)
                                                    sTreeFolderName = sTreeFolderName.Substring(0, index1);
                                            }

                                            String file_MSG_FileName = BuildMessageFileName(oMailMessageForSaving, iIteration);
                                            String file_MSG_Path = folderPath + '\\' + iIteration + Program.RM.GetString("TreeLP	113") + file_MSG_FileName + Program.RM.GetString("TreeLP	113") + sTreeFolderName + Program.RM.GetString("TreeLP	114") + iData_Lenth1 + Program.RM.GetString("TreeLP	115");
                                            if (File.Exists(file_MSG_Path))
                                            {
                                                file_MSG_Path = String.Empty;
                                                file_MSG_Path = folderPath + '\\' + iIteration + Program.RM.GetString("TreeLP	113") + file_MSG_FileName + Program.RM.GetString("TreeLP	113") + sTreeFolderName + Program.RM.GetString("TreeLP	114") + iData_Lenth1 + Program.RM.GetString("TreeLP	115");
                                            }

                                            try
                                            {
                                                using (FileStream fs1 = File.Create(file_MSG_Path))
                                                    File.Create(file_MSG_Path).Close();
                                            }
                                            catch
                                            {
                                            }

                                            if (File.Exists(file_MSG_Path))
                                            {
                                                File.Delete(file_MSG_Path);
                                            }
                                            else
                                            {
                                                // If the full name cannot be created, the fallback
                                                // keeps only the item number and the size. The temp
                                                // EML is then copied over, replacing any file of
                                                // that name, and deleted.
                                                file_MSG_Path = folderPath + '\\' + iIteration + Program.RM.GetString("TreeLP	114") + iData_Lenth1 + Program.RM.GetString("TreeLP	115");
                                            }

                                            File.Copy(file_MSG_Path_1, file_MSG_Path, true);
                                            File.Delete(file_MSG_Path_1);
                                        }
                                    }
                                    else if (iSavingType == 17)
                                    {
                                        // Mode 17 works like the mode 9 calendar case, but the
                                        // single and combined iCalendar files are written in
                                        // folderPath. Only calendar folders reach this point,
                                        // because the selection filter above cleared the others.
                                        String file_MSG_Path = String.Empty;
                                        if (folderInfo.ContainerClass == "IPF.Appointment")
                                        {
                                            try
                                            {
                                                file_MSG_Path = folderPath + '\\' + Program.RM.GetString("TreeLP	107") + iIteration + Program.RM.GetString("TreeLP	108");
                                                String file_Calendar_All = String.Empty;
                                                file_Calendar_All = folderPath + '\\' + Program.RM.GetString("TreeLP	109") + Program.RM.GetString("TreeLP	108");
                                                MapiCalendar calendar_1 = (MapiCalendar)eMail_msg.ToMapiMessageItem();
                                                if (calendar_1 != null)
                                                {
                                                    calendar_1.Save(file_MSG_Path, AppointmentSaveFormat.Ics);
                                                    try
                                                    {
                                                        Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                                        String sCalendarText = Encoding.UTF8.GetString(bytes);
                                                        if (File.Exists(file_Calendar_All))
                                                            File.AppendAllText(file_Calendar_All, Program.RM.GetString("TreeLP	38"));
                                                        File.AppendAllText(file_Calendar_All, sCalendarText);
                                                        File.Delete(file_MSG_Path);
                                                    }
                                                    catch
                                                    { }
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    else if (iSavingType == 18)
                                    {
                                        // Mode 18 does the same for contacts as vCard. Each
                                        // contact is saved alone, its text is appended to one
                                        // combined file per folder with the separator before every
                                        // entry except the first, and the single file is deleted.
                                        String file_MSG_Path = String.Empty;
                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                        {
                                            try
                                            {
                                                file_MSG_Path = folderPath + '\\' + Program.RM.GetString("TreeLP	116") + iIteration + Program.RM.GetString("TreeLP	117");
                                                String file_Contact_All = String.Empty;
                                                file_Contact_All = folderPath + '\\' + Program.RM.GetString("TreeLP	118") + Program.RM.GetString("TreeLP	117");
                                                MapiContact contact_1 = (MapiContact)eMail_msg.ToMapiMessageItem();
                                                if (contact_1 != null)
                                                {
                                                    contact_1.Save(file_MSG_Path, ContactSaveFormat.VCard);
                                                    try
                                                    {
                                                        Byte[] bytes = File.ReadAllBytes(file_MSG_Path);
                                                        String sContactText = Encoding.UTF8.GetString(bytes);
                                                        if (File.Exists(file_Contact_All))
                                                            File.AppendAllText(file_Contact_All, Program.RM.GetString("TreeLP	38"));
                                                        File.AppendAllText(file_Contact_All, sContactText);
                                                        File.Delete(file_MSG_Path);
                                                    }
                                                    catch
                                                    { }
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    else if (iSavingType == 19)
                                    {
                                        // Mode 19 writes one delimited text file per folder and
                                        // kind. Contacts, calendar items and other messages each
                                        // have their own file name and header line, and the header
                                        // is written only when the file is first created. Every
                                        // row is preceded by the localized separator, so the
                                        // header is followed directly by the separator and then
                                        // the first row. The row text comes from ContactToCsvRow,
                                        // BuildCalendarRow or BuildMessageRow.
                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                        {
                                            try
                                            {
                                                String file_Text_Path = String.Empty;
                                                file_Text_Path = folderPath + '\\' + Program.RM.GetString("TreeLP	118") + Program.RM.GetString("TreeLP	119");
                                                if (!File.Exists(file_Text_Path))
                                                {
                                                    String sHeader = Program.RM.GetString("TreeLP	120");
                                                    File.WriteAllText(file_Text_Path, sHeader);
                                                }
                                                MapiContact contact_1 = (MapiContact)eMail_msg.ToMapiMessageItem();
                                                if (contact_1 != null)
                                                {
                                                    String sLine = String.Empty;
                                                    sLine = ContactToCsvRow(contact_1);
                                                    File.AppendAllText(file_Text_Path, Program.RM.GetString("TreeLP	38"));
                                                    File.AppendAllText(file_Text_Path, sLine);
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                        {
                                            try
                                            {
                                                String file_Text_Path = String.Empty;
                                                file_Text_Path = folderPath + '\\' + Program.RM.GetString("TreeLP	109") + Program.RM.GetString("TreeLP	119");
                                                if (!File.Exists(file_Text_Path))
                                                {
                                                    String sHeader = Program.RM.GetString("TreeLP	121");
                                                    File.WriteAllText(file_Text_Path, sHeader);
                                                }
                                                MapiCalendar calendar_1 = (MapiCalendar)eMail_msg.ToMapiMessageItem();
                                                if (calendar_1 != null)
                                                {
                                                    String sLine = String.Empty;
                                                    sLine = BuildCalendarRow(calendar_1);
                                                    File.AppendAllText(file_Text_Path, Program.RM.GetString("TreeLP	38"));
                                                    File.AppendAllText(file_Text_Path, sLine);
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                String file_Text_Path = String.Empty;
                                                file_Text_Path = folderPath + '\\' + Program.RM.GetString("TreeLP	122") + Program.RM.GetString("TreeLP	119");
                                                if (!File.Exists(file_Text_Path))
                                                {
                                                    String sHeader = Program.RM.GetString("TreeLP	123");
                                                    File.WriteAllText(file_Text_Path, sHeader);
                                                }
                                                String sLine = String.Empty;
                                                sLine = BuildMessageRow(eMail_msg);
                                                File.AppendAllText(file_Text_Path, Program.RM.GetString("TreeLP	38"));
                                                File.AppendAllText(file_Text_Path, sLine);
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    else if (iSavingType == 21)
                                    {
                                        // Mode 21 first saves the item as MSG in the temp
                                        // directory only to measure it. Items of 26214400 bytes
                                        // (25 × 1024 × 1024) or more are not uploaded. Items whose
                                        // trial save fails are not uploaded either, because the
                                        // flag then stays false. The temp file is deleted right
                                        // away.
                                        bool bIsMsgFileTempFileAccessEligible = false;
                                        try
                                        {
                                            String file_MSG_Path_1 = Path.GetTempPath();
                                            file_MSG_Path_1 = file_MSG_Path_1 + Program.RM.GetString("TreeLP	110") + iIteration + ".msg";
                                            oMailMessageForSaving.Save(file_MSG_Path_1, SaveOptions.DefaultMsgUnicode);

                                            FileInfo oFileInfo = new FileInfo(file_MSG_Path_1);
                                            if (oFileInfo.Length < 26214400)
                                                bIsMsgFileTempFileAccessEligible = true;

                                            File.Delete(file_MSG_Path_1);

                                        }
                                        catch
                                        { }

                                        // The upload loop mirrors the folder-creation loop. An
                                        // item not uploaded breaks out at once. On an error, the
                                        // user chooses Abort, which cancels everything; Retry,
                                        // which reconnects, selects the folder and appends again;
                                        // or Ignore, which drops this item.
                                        while (true)
                                        {
                                            try
                                            {
                                                if (bIsMsgFileTempFileAccessEligible == true)
                                                {
                                                    // AppendMessage addresses the folder by the
                                                    // backslash path that was created or found when this
                                                    // folder was entered.
                                                    String messageid_2 = clientImap.AppendMessage(folderPath, oMailMessageForSaving);
                                                }
                                                break;
                                            }
                                            catch
                                            {
                                                string message = "Sorry, an error occurred";
                                                var buttons = MessageBoxButtons.AbortRetryIgnore;
                                                var result = TopMostMessageBox.Show(message, appCaption, buttons);
                                                if (result == DialogResult.Abort)
                                                {
                                                    isCancelled = true;
                                                    break;
                                                }
                                                else if (result == DialogResult.Retry)
                                                {

                                                    try
                                                    {
                                                        clientImap.Dispose();
                                                    }
                                                    catch
                                                    { }

                                                    try
                                                    {
                                                        // Retry builds a fresh client the same way as the
                                                        // folder-creation loop and shares it through
                                                        // activeImapClient. It then selects the target
                                                        // folder before the append is tried again.
                                                        clientImap = new ImapClient("outlook.office365.com", 993, imapUserName, imapPassword);
                                                        clientImap.SecurityOptions = SecurityOptions.SSLAuto;
                                                        activeImapClient = clientImap;
                                                    }
                                                    catch
                                                    { }

                                                    try
                                                    {
                                                        clientImap.SelectFolder(folderPath);
                                                    }
                                                    catch
                                                    { }
                                                }
                                                else
                                                    break;
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // Any other failure while handling an item moves on to the
                                    // next item of the page.
                                    continue;
                                }

                            }
                        }
                        catch (System.Exception mesex)
                        {
                            // A failure while reading or walking a page ends this folder's item
                            // loop. If the message contains the phrase about contacts, calendar
                            // and notes folders, and neither the demo flag nor the REST option is
                            // set, bIsFolderReadingStopped is raised, so every later call returns
                            // at once.
                            if (mesex.Message.ToLower().Contains("in office365 personal pst folders does not contain contacts, calendar, notes folders") && !b_Demo_Version_iSavingStatus && !checkBox_Office365_UseRestAPI.Checked)
                            {
                                bIsFolderReadingStopped = true;
                            }
                            break;
                        }
                        // Advances to the next page of 100.
                        iStart = iStart + 100;
                    }

                    // The per-folder MBOX output is released here, after the last page, so the
                    // file is complete before the children open their own files. For mode 12 the
                    // stream is closed first and the writer disposed after it.
                    if (iSavingType == 4 && oMbox_Writer != null)
                    {
                        oMbox_Writer.Dispose();
                    }
                    else if (iSavingType == 12 && oMbox_Writer != null)
                    {
                        if (fs != null)
                        {
                            fs.Close();
                            fs = null;
                        }

                        if (oMbox_Writer != null)
                        {
                            oMbox_Writer.Dispose();
                            oMbox_Writer = null;
                        }
                    }
                }
                // A mode 12 stream opened for a folder with nothing to write is closed as well.
                if (fs != null)
                    fs.Close();


                // sLastFolderInHierarchy is a form field. It is empty for a leaf; otherwise it
                // holds this folder's name, except that a folder named by one localized string is
                // also recorded as empty.
                if (folderInfo_Read.HasSubFolders == false)
                {
                    sLastFolderInHierarchy = String.Empty;
                }
                else
                {
                    sLastFolderInHierarchy = sFolderDisplayName;
                    if (sLastFolderInHierarchy == Program.RM.GetString("TreeLP	9"))
                    {
                        sLastFolderInHierarchy = String.Empty;
                        // Both branches recurse into each sub-folder in enumeration order, passing
                        // the updated target folder, output path, tree and display paths and IMAP
                        // client. A child that fails is handled inside its own call, so the loop
                        // continues with the next child. The catch here calls the same child a
                        // second time with the same arguments.
                        FolderInfoCollection subFolderCollection = folderInfo_Read.GetSubFolders();
                        foreach (var folderInfo1 in subFolderCollection)
                        {

                            try
                            {
                                // Walked as enumerated: a lookup by name finds only the first of two namesakes.
                                FolderInfo folderInfoSub = folderInfo1;
                                ReadFolderStructure(iSavingType, folderInfoSub, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder, clientImap);
                            }
                            catch
                            {
                                ReadFolderStructure(iSavingType, folderInfo1, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder, clientImap);
                            }
                        }
                    }
                    else
                    {
                        // Every other folder with children is walked the same way; the two
                        // branches differ only in the value left in sLastFolderInHierarchy.
                        FolderInfoCollection subFolderCollection = folderInfo_Read.GetSubFolders();
                        foreach (var folderInfo1 in subFolderCollection)
                        {

                            try
                            {
                                // Walked as enumerated: a lookup by name finds only the first of two namesakes.
                                FolderInfo folderInfoSub = folderInfo1;
                                ReadFolderStructure(iSavingType, folderInfoSub, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder, clientImap);
                            }
                            catch
                            {
                                ReadFolderStructure(iSavingType, folderInfo1, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder, clientImap);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

    }
}
