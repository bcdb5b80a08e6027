/*
 * Converts each listed source mail store into .pst output with Aspose.Email, and builds quoted
 * comma-separated rows from messages and calendar items. ConvertPstToNewPst either creates one
 * output store up front and gives each source its own subfolder, or, when splitting is checked,
 * creates a fresh store per source file, then hands ReadFolderStructure the source root and the
 * target folder. CheckPstSize reads the shared currentPstPath, outputPath, pstDisplayName and
 * currentSourcePath fields. Once the file passes the chosen size, it closes the current store,
 * opens a numbered successor and rebuilds the folder path there. The row builders stand apart:
 * every field is quoted, and a failing property yields an empty field.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.Drawing.Printing;
using SautinSoft;
using Aspose.Email;
using System.Diagnostics;
using iTextSharp.text.pdf;
using iTextSharp.text;
using NReco.PdfGenerator;
using System.Drawing.Imaging;
using Microsoft.Win32;
namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Chooses the size limit in CheckPstSize: 0 gives 2 GiB, 1 gives 5 GiB, 2 gives 10 GiB,
        /// and any other value keeps the 2 GiB default.
        /// </summary>
        int formatIndex = 0;
        /// <summary>
        /// Set by CheckPstSize to the subfolder it created in the new output file after a split.
        /// </summary>
        FolderInfo lastWrittenFolder = null;
        
        private System.Windows.Forms.SaveFileDialog saveDialog;
        private TextBox outputPathBox; 
        private CheckBox enableFormatCheck;
        private CheckBox splitBySizeCheckBox;
        /// <summary>
        /// Checked at the start of each source file, so the batch stops before the next file rather
        /// than partway through one.
        /// </summary>
        bool isCancelled = false;
        /// <summary>
        /// When true after a source file, the loop stops and the output at outputPath is deleted
        /// before the whole conversion runs again.
        /// </summary>
        bool conversionActive = false;
        bool showCompletionNotice;
        bool outputDeleted;
        /// <summary>
        /// The output store being written; it is shared with CheckPstSize, which can replace it
        /// mid-conversion, so only this field should be disposed.
        /// </summary>
        PersonalStorage currentStorage = null;
        bool sizeLimitReached = false;
        string outputPath = "";
        
        /// <summary>
        /// The source file being read, kept so CheckPstSize can derive the same folder name for the
        /// new output file.
        /// </summary>
        string currentSourcePath = "";
        /// <summary>
        /// The file whose on-disk length CheckPstSize measures; it is updated whenever a new output
        /// file is created.
        /// </summary>
        string currentPstPath = "";
        
        string pstDisplayName = "";
        /// <summary>
        /// Counts size-based splits and numbers the successor files; it is never reset here, so
        /// numbering continues across source files.
        /// </summary>
        int splitCounter = 0;
        string appCaption;

        /// <summary>
        /// Full paths of the source stores, each opened with PersonalStorage.FromFile in list
        /// order.
        /// </summary>
        public ArrayList sourcePstFiles=new ArrayList();
        
        
        /// <summary>
        /// Runs the whole batch: it creates or chooses the output store, copies each source into
        /// it, then reports the result and opens the output folder. The per-file try lets one
        /// failing source be skipped without stopping the others.
        /// </summary>
        private void ConvertPstToNewPst()
        {
            
            try
            {        
                // Single-file mode: one store is created before the loop, and each source becomes
                // a subfolder of its root.
                if (splitBySizeCheckBox.Checked == false)
                {
                    outputPath = outputPathBox.Text;
                    currentPstPath = outputPath;

                    pstDisplayName = saveDialog.FileName;
                    
                    currentStorage = PersonalStorage.Create(outputPathBox.Text.Trim(), FileFormatVersion.Unicode);
                    currentStorage.Store.ChangeDisplayName(pstDisplayName);
                }
                for (int i = 0; i < sourcePstFiles.Count; i++)
                {
                    try
                    {
                        if (isCancelled == true) break;

                        PersonalStorage sourcePst = null;
                        String srcFldrName = string.Empty;
                        
                        // The folder name is the file name without its last four characters. For
                        // example, C:\mail\inbox.pst gives spPos at the last backslash, then
                        // inbox.pst, then inbox. With no backslash the name stays empty.
                        int spPos = sourcePstFiles[i].ToString().LastIndexOf('\\');
                        if (spPos != -1)
                        {
                            srcFldrName = sourcePstFiles[i].ToString().Substring(spPos + 1);
                            srcFldrName = srcFldrName.Substring(0, srcFldrName.Length - 4);
                        }
                    
                        FolderInfo srcFldrInfo = null;                            
                        if (splitBySizeCheckBox.Checked == true)
                        {
                            // Closes the previous source's output before a new file is created for
                            // this source.
                            if (currentStorage != null) currentStorage.Dispose();
                            string srcFilePath = outputPathBox.Text.Substring(0, outputPathBox.Text.Length - 4);
                            // Probes up to 100 candidate names and keeps the first that does not
                            // exist. The suffix is appended to srcFldrName on every pass. With
                            // C:\out\all.pst and inbox, k=0 tries C:\out\all_inbox_0.pst, and if
                            // that exists, k=1 tries C:\out\all_inbox_0_1.pst.
                            for (int k = 0; k < 100; k++)
                            {
                                srcFilePath = outputPathBox.Text.Substring(0, outputPathBox.Text.Length - 4);

                                srcFldrName = srcFldrName + "_" + k;
                                
                                srcFilePath = srcFilePath + "_" + srcFldrName + ".pst";
                                
                                if (File.Exists(srcFilePath)) continue;
                                else
                                {
                                        break;
                                }
                            }
                            // The display name is built from the dialog's file name and the same
                            // suffixed folder name used in the file path.
                            string fFullPath = saveDialog.FileName + "_" + srcFldrName;
                            currentPstPath = srcFilePath;
                            
                            outputPath = srcFilePath;
                            pstDisplayName = fFullPath;
                           
                            currentStorage = PersonalStorage.Create(srcFilePath.Trim(), FileFormatVersion.Unicode);
                            currentStorage.Store.ChangeDisplayName(fFullPath);
                            // In per-file mode the source tree is copied straight under the root,
                            // with no extra subfolder.
                            srcFldrInfo = currentStorage.RootFolder;

                        }
                        else
                        {
                            
                            // If AddSubFolder throws, the index suffix gives another name. A
                            // second failure falls through to the per-file catch, and that source
                            // is skipped.
                            try
                            {
                                //Create desiredfolders
                                srcFldrInfo = currentStorage.RootFolder.AddSubFolder(srcFldrName);
                            }
                            catch
                            {
                                //For second time execution.
                                srcFldrName = srcFldrName + "_" + i.ToString();
                                srcFldrInfo = currentStorage.RootFolder.AddSubFolder(srcFldrName);
                            }
                        }

                        // Open the source store
                        currentSourcePath = sourcePstFiles[i].ToString();
                      
                        sourcePst = PersonalStorage.FromFile(sourcePstFiles[i].ToString());

                        // The source store is released right after its folder tree has been walked
                        // into the target folder, or has failed to.
                        try
                        {
                            ReadFolderStructure(0, sourcePst.RootFolder, sourcePst, srcFldrInfo, "", sourcePstFiles[i].ToString(), "", null,null);
                        }
                        finally
                        {
                            sourcePst.Dispose();
                        }

                        
                        if (conversionActive == true) break;
                    }
                    catch (Exception exp)
                    {
                        // A source that fails to open or convert is reported, and the batch goes on.
                        TopMostMessageBox.Show(sourcePstFiles[i].ToString() + "\n\n" + exp.Message, appCaption);
                    }
                
                }
                // Closes whichever store is current at the end, including one that CheckPstSize
                // may have swapped in.
                if (currentStorage != null) currentStorage.Dispose();

                if (conversionActive == false)
                {
                    string strmsg;
                    if (splitBySizeCheckBox.Checked == true) strmsg = "Mail messages are converted into multiple .pst files for selected mbox files at Mbox file(s) location.";
                    else strmsg = "Mail messages are converted into new .pst file at Mbox file(s) location.";

                    string fpath;
                    // When format or split mode is on, the reported path has its last four
                    // characters replaced by .txt, so C:\out\all.pst is shown as C:\out\all.txt.
                    fpath = outputPathBox.Text.Trim();
                    if (enableFormatCheck.Checked == true || splitBySizeCheckBox.Checked == true)
                    {
                        fpath = fpath.Substring(0, fpath.Length - 4);
                        fpath = fpath + ".txt";
                    }

                    strmsg = strmsg + "\n\nPath: " + fpath;

                    string fdest = "";
                    // fdest keeps everything up to and including the last backslash, so
                    // C:\out\all.pst gives C:\out\. With no backslash it stays empty, and Explorer
                    // is not opened.
                    int k = outputPathBox.Text.LastIndexOf('\\');

                    if (k != -1)
                    {
                        fdest = outputPathBox.Text.Substring(0);
                        fdest = fdest.Remove(k + 1);

                    }

                    resetStatus();
                    TopMostMessageBox.Show(strmsg, appCaption);
                    
                    if (showCompletionNotice == true)
                    {
                        strmsg = "Click OK button to browse converted put file(s).";
                        TopMostMessageBox.Show(strmsg, appCaption);
                    }

                    if (Directory.Exists(fdest) == true )
                    {
                        System.Diagnostics.Process.Start("explorer.exe", fdest.Replace('\\', '/'));
                    }
                }
                else
                {
                    // Clears the flag first so the rerun does not take this branch again at once.
                    // Failures of the delete or the rerun are swallowed.
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;
                        File.Delete(outputPath);
                        ConvertPstToNewPst();
                    }
                    catch { }
                }
            }
            catch (Exception exp)
            {
                // Any failure outside the per-file loop, such as creating the single output store,
                // is shown to the user, and then resetStatus re-enables the form.
                System.Windows.Forms.MessageBox.Show(exp.Message);
                
                resetStatus();
            }
            
        }

        /// <summary>
        /// Called while folders are being written. Once the current output file exceeds the limit,
        /// it continues the same folder path in a new numbered file. folderInfo_Write is passed by
        /// ref, so the caller keeps writing into the new store. folderInfo supplies the source
        /// folder's container class.
        /// </summary>
        public void CheckPstSize(ref FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, FolderInfo folderInfo)
        {
            try
            {
                System.IO.FileInfo info = new System.IO.FileInfo(currentPstPath);

                long nNewFileSize = 2 * 1073741824L;
                if (formatIndex == 0)
                {
                    nNewFileSize = 2 * 1073741824L;
                }
                else if (formatIndex == 1)
                {
                    nNewFileSize = 5L * 1073741824L;
                }
                else if (formatIndex == 2)
                {
                    nNewFileSize = 10L * 1073741824L;
                }
                
                // The check uses the length on disk, so items already written before the check are
                // not moved; only later items go to the new file.
                if (info.Length > nNewFileSize)
                {
                    sizeLimitReached = true;

                    splitCounter++;
                    currentStorage.Dispose();


                    string newFilePath = outputPath;

                    // Drops the four-character extension and appends the split number. For
                    // example, C:\out\all.pst with splitCounter 2 becomes C:\out\all_2.pst, and
                    // the display name gets the same _2 suffix.
                    newFilePath = newFilePath.Remove(newFilePath.Length - 4, 4);

                    newFilePath = newFilePath + "_" + splitCounter + ".pst";

                    currentPstPath = newFilePath;

                    try
                    {
                        currentStorage = PersonalStorage.Create(newFilePath, FileFormatVersion.Unicode);
                    }
                    catch (Exception exp)
                    {
                        // The old store is closed already, so the run stops with the error shown
                        // rather than writing on into it.
                        isCancelled = true;
                        TopMostMessageBox.Show(exp.Message, appCaption);
                        return;
                    }
                    string destInnerFileName = pstDisplayName + "_" + splitCounter;
                    currentStorage.Store.ChangeDisplayName(destInnerFileName);

                    string srcFldrName = string.Empty;

                    // Derives the top-level folder name from the current source path the same way
                    // ConvertPstToNewPst does, so the new file mirrors the original layout.
                    int spPos = currentSourcePath.LastIndexOf('\\');
                    if (spPos != -1)
                    {
                        srcFldrName = currentSourcePath.Substring(spPos + 1);
                        srcFldrName = srcFldrName.Substring(0, srcFldrName.Length - 4);
                    }

                    try
                    {
                        //Create desiredfolders

                        // In per-file mode the tree sits straight under the root, as in
                        // ConvertPstToNewPst, so no source-named folder is added there.
                        FolderInfo srcFldrInfo = splitBySizeCheckBox.Checked ? currentStorage.RootFolder : currentStorage.RootFolder.AddSubFolder(srcFldrName);

                        // If adding the subfolder fails, folderInfo_Write still points into the
                        // disposed store, and the path rebuild below is likely to fail into its
                        // own catch.
                        folderInfo_Write = srcFldrInfo;
                        lastWrittenFolder = folderInfo_Write;
                        
                    }
                    catch
                    {
                    }

                    
                    

                    try
                    {
                        // Walks the backslash-separated path one segment at a time, reusing or
                        // creating each folder. For Inbox\Work\Projects, Inbox and Work are found
                        // or added, and then Projects is handled as the last segment.
                        string MainFolderPath = strCurrentFolder;
                        int pos = 1;

                        while (pos != -1)
                        {
                            pos = MainFolderPath.IndexOf('\\');
                            if (pos != -1)
                            {
                                string FolderName = MainFolderPath.Substring(0, pos);
                                FolderInfo subFI = folderInfo_Write.GetSubFolder(FolderName);
                                if (subFI == null)
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(FolderName);
                                else
                                    folderInfo_Write = subFI;
                                MainFolderPath = MainFolderPath.Remove(0, pos + 1);
                            }
                            else
                            {
                                FolderInfo subFI = folderInfo_Write.GetSubFolder(MainFolderPath);
                                if (subFI == null)
                                {
                                    // Only the last segment takes the source's container class. A
                                    // class starting with IPF.StickyNote gives a note folder, an
                                    // exact IPF.Task gives a task folder, and anything else gives a
                                    // plain folder.
                                    if (folderInfo.ContainerClass.IndexOf("IPF.StickyNote", 0) == 0)
                                    {
                                        FolderInfo subFolderInfo = folderInfo_Write.AddSubFolder(MainFolderPath, "IPF.StickyNote");
                                        folderInfo_Write = subFolderInfo;
                                    }
                                    else if (folderInfo.ContainerClass == "IPF.Task")
                                    {
                                        FolderInfo subFolderInfo = folderInfo_Write.AddSubFolder(MainFolderPath, "IPF.Task");
                                        folderInfo_Write = subFolderInfo;
                                    }
                                    else
                                    {
                                        FolderInfo subFolderInfo = folderInfo_Write.AddSubFolder(MainFolderPath);
                                        folderInfo_Write = subFolderInfo;
                                    }
                                }
                                else
                                    folderInfo_Write = subFI;
                            }
                        }

                    }
                    catch
                    {
                    }

                    
                    
                    
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds one row of six quoted fields, each followed by a comma: delivery time, subject,
        /// body, sender address, To display and Cc display. A property that throws gives an empty
        /// quoted field, which keeps the column count fixed.
        /// </summary>
        private string BuildMessageRow(MapiMessage currentMessage)
        {
            string sData = string.Empty;

            string Splitter = ",";
            try
            {
                char strAppend = '"';
                try
                {
                    DateTime dtValue = currentMessage.DeliveryTime;
                    // The date uses DateTime.ToString with the current culture, so the text
                    // depends on the machine's regional settings.
                    sData = sData + strAppend + dtValue.ToString() + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    sData = sData + strAppend + currentMessage.Subject?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    string body = currentMessage.Body;
                    // Embedded quotes are doubled, as CSV quoting requires, here and in every
                    // text field. A body of say "hi" becomes "say ""hi""".
                    body =  body.Replace("\"", "\"" + "\"");
                    sData = sData + strAppend + body + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    sData = sData + strAppend + currentMessage.SenderEmailAddress?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    sData = sData + strAppend + currentMessage.DisplayTo?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    sData = sData + strAppend + currentMessage.DisplayCc?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                
            }
            catch
            {
            }
            // The row keeps a trailing comma after the last field and has no line break, so the
            // caller supplies the separators between rows.
            return sData;

        }

        /// <summary>
        /// Builds a calendar row in this fixed column order: subject, start, end, all-day, reminder
        /// state, reminder file, two unquoted empty columns, billing, first category, location and
        /// mileage. A field that throws becomes an empty quoted field.
        /// </summary>
        private string BuildCalendarRow(MapiCalendar calendar)
        {
            string sData = string.Empty;

            string Splitter = ",";
            try
            {
                char strAppend = '"';
               
                try
                {
                    sData = sData + strAppend + calendar.Subject?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    // Convert.ToDateTime normalises the value before it is formatted with the
                    // current culture; a conversion failure leaves the field empty.
                    DateTime dtValue = Convert.ToDateTime(calendar.StartDate);
                    sData = sData + strAppend + dtValue.ToString() + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    DateTime dtValue = Convert.ToDateTime(calendar.EndDate);
                    sData = sData + strAppend + dtValue.ToString() + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    bool value= calendar.IsAllDay;
                    sData = sData + strAppend + value.ToString() + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    bool value = calendar.ReminderSet;
                    // The reminder column holds Set or None rather than True or False.
                    if (value == true)
                    {
                        sData = sData + strAppend + "Set" + strAppend + Splitter;
                    }
                    else
                    {
                        sData = sData + strAppend + "None" + strAppend + Splitter;
                    }
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    string value = calendar.ReminderFileParameter;
                    sData = sData + strAppend + value?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                // Two bare commas add two empty columns without quotes, keeping later fields in
                // their positions.
                sData = sData + Splitter;
                sData = sData + Splitter;
                try
                {
                    string value = calendar.Billing;
                    sData = sData + strAppend + value?.Replace("\"", "\"\"") + strAppend + Splitter;

                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    String[] saValue = calendar.Categories;
                    // Only the first category is written. A null or empty array throws here and
                    // gives an empty field.
                    sData = sData + strAppend + saValue[0]?.Replace("\"", "\"\"") + strAppend + Splitter;

                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    string value = calendar.Location;
                    sData = sData + strAppend + value?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;
                }
                try
                {
                    string value = calendar.Mileage;
                    sData = sData + strAppend + value?.Replace("\"", "\"\"") + strAppend + Splitter;
                }
                catch
                {
                    sData = sData + strAppend + "" + strAppend + Splitter;

                }
                
            }
            catch
            {
            }
            return sData;

        }

	}
}
