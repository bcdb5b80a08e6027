/*
 * Exports each mailbox file listed in sourcePstFiles. Each one is opened with Aspose.Email's
 * PersonalStorage, and its root folder is passed to ReadFolderStructure together with a mode
 * number specific to each method and a target folder built from outputPathBox and the file's name.
 * The Word-based methods first set up a SautinSoft UseOffice instance in the shared wordConverter
 * field and close Word after the loop, while the tar.gz method packs each per-file folder with
 * Chilkat and then deletes it. Every method reads isCancelled before each file and
 * conversionActive after it. If conversionActive is still set at the end, the method clears it,
 * sets outputDeleted, tries to delete the output folder and calls itself again. Otherwise it shows
 * a cancelled or finished message, re-enables the convert button, optionally shows a second notice
 * and opens the output folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Runs the Word export with mode 7. It prepares wordConverter, walks every selected file,
        /// closes Word, and then either reports the result or, if conversionActive is still set,
        /// cleans up and restarts by calling itself. Any exception not caught by an inner block
        /// ends the method with a plain message box showing its text.
        /// </summary>
        private void ExportPstToWordFormat()
        {
            try
            {
                try
                {
                    // A new UseOffice instance replaces whatever wordConverter held before.
                    // Failures here are swallowed, so the InitWord call below runs against the
                    // field as it stands after this block.
                    wordConverter = new global::SautinSoft.UseOffice();
                    wordConverter.Serial = LocalizedStrings.StringTable.GetString(19751);
                }
                catch
                {
                }
                try
                {
                    // An InitWord result of 4 ends the method after the message from entry 19774,
                    // before any file is read. Any other result lets the export continue, and
                    // exceptions from InitWord are ignored.
                    int initResult = wordConverter.InitWord();
                    bool officeMissing = initResult == 4;

                    if (officeMissing)
                    {
                        string installMessage = LocalizedStrings.StringTable.GetString(19774);
                        // Returning here skips the file loop, the CloseWord call and the
                        // completion branch, so the convert button is re-enabled first.
                        this.resetStatus();
                        MainWindow.TopMostMessageBox.Show(installMessage, appCaption);

                        return;
                    }
                }
                catch
                {
                }

                int i = 0;

                // Files are handled in list order. The loop stops early if isCancelled is set
                // before a file or conversionActive is set after one; with an empty list it does
                // nothing and goes straight to the report.
                while (i < sourcePstFiles.Count)
                {
                    // This loop checks isCancelled only between files, so a file already being
                    // read is not interrupted by this check.

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    // The file name is the text after the last backslash. For example,
                    // C:\Mail\box.pst gives index 7 and fileName box.pst; a path with no backslash
                    // leaves fileName empty.
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                    }

                    string targetPath;
                    // When createSubfolderCheckBox is checked, output goes straight into the
                    // chosen folder. When it is unchecked, a folder named after the source file is
                    // created under it.

                    if (createSubfolderCheckBox.Checked)
                    {
                        targetPath = outputPathBox.Text;
                    }
                    else
                    {
                        // The path joins the output text, entry 2133 and the file name with no
                        // further checks. CreateDirectory also creates missing parent folders and
                        // does nothing if the folder already exists.
                        targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                     fileName;
                        DirectoryInfo targetDirectory =
                            Directory.CreateDirectory(targetPath);
                    }

                    PersonalStorage storage = null;
                    // The storage is opened per file and disposed once ReadFolderStructure
                    // returns or throws, so only one mailbox is open at a time.
                    storage =
                        PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                    // Mode 7 picks this method's output handling in ReadFolderStructure. The null
                    // and empty-string arguments are the same in every export method here.
                    try
                    {
                        this.ReadFolderStructure(7, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }
                    // If conversionActive is still set after a file, the loop breaks and control
                    // goes to the restart branch below instead of the report.

                    if (conversionActive)
                    {
                        break;
                    }

                    ++i;
                }

                try
                {
                    // CloseWord runs whether the loop finished or broke early, and its exceptions
                    // are ignored.
                    wordConverter.CloseWord();
                }
                catch
                {
                }

                // When conversionActive is false the user gets the report; when it is true the
                // output is cleaned up and the export is rerun.

                if (!conversionActive)
                {
                    string message;

                    // The first part of the message is entry 13089 after a cancel and entry 13128
                    // otherwise.
                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    // The trimmed output path is appended after entry 13197. The untrimmed text is
                    // kept in outputPath for the existence check and the folder launch.
                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    // The button is re-enabled before the modal message boxes, which block this
                    // method until the user dismisses them.
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(
                        message, appCaption);
                    // When showCompletionNotice is set, a second message from entry 13264 follows
                    // the first.

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show
                            (message, appCaption);
                    }

                    // The folder is opened only if it exists, by starting the program named in
                    // entry 13512 with the path as its argument.

                    if (Directory.Exists(outputPath))
                    {
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        // Clearing conversionActive before the recursive call means the restarted
                        // run reaches its report branch unless something sets the flag again.
                        conversionActive = false;
                        outputDeleted = true;

                        try
                        {
                            // Directory.Delete without the recursive flag removes only an empty
                            // folder. Any error, for example from a folder that still holds files,
                            // is swallowed and the restart goes ahead anyway.
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }

                        // The method calls itself, so the whole export, including Word setup, runs
                        // again from the first file.
                        this.ExportPstToWordFormat();
                    }
                    catch
                    {
                        // If the restarted run throws, the convert button is re-enabled so the
                        // form can start another conversion.
                        this.resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the file loop end the whole run here, for example a file
                // PersonalStorage cannot open. Files after the failing one are not processed.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as ExportPstToWordFormat but passes mode 8 to
        /// ReadFolderStructure. Its restart branch removes the output folder only when it is empty,
        /// and every exception in that branch is swallowed.
        /// </summary>
        private void ExportPstToWordFormatAlt()
        {
            try
            {
                try
                {
                    // The converter is rebuilt on every call, including the recursive restart, so
                    // each run works with its own UseOffice instance.
                    wordConverter = new global::SautinSoft.UseOffice();
                    wordConverter.Serial = LocalizedStrings.StringTable.GetString(19751);
                }
                catch
                {
                }

                try
                {
                    // As in the mode 7 export, only a result of 4 stops the method, and it stops
                    // before any file is processed.
                    int initResult = wordConverter.InitWord();
                    bool officeMissing = initResult == 4;

                    if (officeMissing)
                    {
                        string installMessage = LocalizedStrings.StringTable.GetString(19774);
                        this.resetStatus();
                        MainWindow.TopMostMessageBox.Show(
                            installMessage, appCaption);

                        return;
                    }
                }
                catch
                {
                }

                int i = 0;

                // Each pass handles one entry of sourcePstFiles. The entry's ToString text is used
                // both as the path to open and as the source path passed on.
                while (i < sourcePstFiles.Count)
                {

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                    }

                    string targetPath;
                    // A checked box sends every file's output into the same folder; an unchecked
                    // box gives each file its own folder named from fileName.

                    if (createSubfolderCheckBox.Checked)
                    {
                        targetPath = outputPathBox.Text;
                    }
                    else
                    {
                        targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                     fileName;
                        DirectoryInfo targetDirectory =
                            Directory.CreateDirectory(targetPath);
                    }

                    // FromFile throws for a file it cannot open, which ends the loop through the
                    // outer catch.
                    PersonalStorage storage = PersonalStorage.FromFile(sourcePstFiles[i].ToString
                        ());
                    try
                    {
                        this.ReadFolderStructure(8, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }
                    // The flag is tested only after the file has been fully processed and its
                    // storage disposed.

                    if (conversionActive)
                    {
                        break;
                    }

                    ++i;
                }

                try
                {
                    // Word is closed before any message is shown, so a modal dialog never holds
                    // the Word session open.
                    wordConverter.CloseWord();
                }
                catch
                {
                }


                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    // The completion text is the status entry, entry 13197 and the trimmed output
                    // path joined in that order.
                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(message,
                        appCaption);

                    // The second notice is optional and only shown after the first dialog closes.
                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show(message,
                            appCaption);
                    }

                    // If the output folder no longer exists, the launch step is skipped silently.

                    if (Directory.Exists(outputPath))
                    {
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;
                        // Directory.Delete without the recursive flag removes only an empty
                        // folder, so files already in the chosen folder stay; its error is
                        // swallowed and the restart goes ahead.
                        try
                        {
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }
                        // Restarts the same export from the beginning with conversionActive
                        // cleared.
                        this.ExportPstToWordFormatAlt();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the exception itself is not logged or
                // rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as ExportPstToWordFormatAlt, with mode 20 passed to ReadFolderStructure. It
        /// has the same Word setup, empty-folder delete and silent catch on restart.
        /// </summary>
        private void ExportPstToWordFormatWithOpen()
        {
            try
            {
                try
                {
                    wordConverter = new global::SautinSoft.UseOffice();
                    wordConverter.Serial = LocalizedStrings.StringTable.GetString(19751);
                }
                catch
                {
                }

                try
                {
                    // Any result other than 4 lets the file loop start, even when the converter
                    // could not be fully prepared.
                    int initResult = wordConverter.InitWord();
                    bool officeMissing = initResult == 4;

                    if (officeMissing)
                    {
                        string installMessage = LocalizedStrings.StringTable.GetString(19774);
                        this.resetStatus();
                        MainWindow.TopMostMessageBox.Show(
                            installMessage, appCaption);

                        return;
                    }
                }
                catch
                {
                }

                int i = 0;

                while (i < sourcePstFiles.Count)
                {

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    // Splitting on the last backslash keeps only the final path segment, for
                    // example D:\A\B\x.pst gives x.pst.
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                    }

                    string targetPath;
                    // useOutputRoot is simply the checkbox state; true writes into
                    // outputPathBox.Text itself.
                    bool useOutputRoot = createSubfolderCheckBox.Checked;

                    if (useOutputRoot)
                    {
                        targetPath = outputPathBox.Text;
                    }
                    else
                    {
                        targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                     fileName;
                        DirectoryInfo targetDirectory =
                            Directory.CreateDirectory(targetPath);
                    }

                    PersonalStorage storage = null;
                    storage =
                        PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                    // Mode 20 is passed together with the same target and source path as the other
                    // Word exports.
                    try
                    {
                        this.ReadFolderStructure(20, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }

                    if (conversionActive)
                    {
                        break;
                    }

                    ++i;
                }

                try
                {
                    wordConverter.CloseWord();
                }
                catch
                {
                }

                // The report branch runs only when conversionActive was cleared by the time the
                // loop ended.

                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(message,
                        appCaption);

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show(message,
                            appCaption);
                    }


                    if (Directory.Exists(outputPath))
                    {
                        // The started process is not kept or waited on; the method returns while
                        // it runs.
                        Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;
                        // As in the other methods, only an empty folder is removed.
                        try
                        {
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }
                        this.ExportPstToWordFormatWithOpen();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports with mode 3 and always creates a folder per source file, whatever the checkbox
        /// says. It does not use Word.
        /// </summary>
        private void ExportPstToPerFileFolders()
        {
            try
            {
                int i = 0;

                while (i < sourcePstFiles.Count)
                {

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        // currentFileName is updated only when the path contains a backslash. For
                        // a bare name it keeps the value from the previous file or run.
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                        currentFileName = fileName;
                    }

                    // The per-file folder is built from the output text, entry 2133 and fileName.
                    // With an empty fileName it becomes the output text plus entry 2133.
                    string targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                        fileName;
                    DirectoryInfo targetDirectory =
                        Directory.CreateDirectory(targetPath);

                    PersonalStorage storage = null;
                    storage =
                        PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                    // Mode 3 output is written under the per-file folder created just above.
                    try
                    {
                        this.ReadFolderStructure(3, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }

                    if (conversionActive)
                    {
                        break;
                    }

                    ++i;
                }

                // The cleanup-or-report choice is the same as in the Word exports, just without
                // the CloseWord step.

                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(
                        message, appCaption);

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show
                            (message, appCaption);
                    }


                    if (Directory.Exists(outputPath))
                    {
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;

                        try
                        {
                            // The non-recursive delete succeeds only for an empty output folder;
                            // failures are ignored before the restart.
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }

                        // The restart repeats every file, including ones that finished before the
                        // stop.
                        this.ExportPstToPerFileFolders();
                    }
                    catch
                    {
                        this.resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports with mode 4, and the checkbox decides between the shared output folder and
        /// per-file folders. It does not use Word.
        /// </summary>
        private void ExportPstToFolders()
        {
            try
            {
                int i = 0;

                while (i < sourcePstFiles.Count)
                {

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                    }

                    string targetPath;

                    if (createSubfolderCheckBox.Checked)
                    {
                        targetPath = outputPathBox.Text;
                    }
                    else
                    {
                        targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                     fileName;
                        // The returned DirectoryInfo is not used; the call is made only to make
                        // sure the folder exists.
                        DirectoryInfo targetDirectory =
                            Directory.CreateDirectory(targetPath);
                    }

                    PersonalStorage storage = null;
                    storage =
                        PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                    // Mode 4 receives the folder chosen above, which is either the root output or
                    // a per-file folder.
                    try
                    {
                        this.ReadFolderStructure(4, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }

                    if (conversionActive)
                    {
                        break;
                    }

                    ++i;
                }


                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(message,
                        appCaption);

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show(message,
                            appCaption);
                    }


                    if (Directory.Exists(outputPath))
                    {
                        // The launch happens after both dialogs, so the folder opens only once the
                        // user has dismissed them.
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;

                        try
                        {
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }

                        // Restarts from the first file after the flags are reset.
                        this.ExportPstToFolders();
                    }
                    catch
                    {
                        this.resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// For each file, writes mode 9 output into a per-file folder, packs that folder into a
        /// .tar.gz named after the file and deletes the folder once the archive is written. Archive
        /// errors for one file show a message and launch a process, and the loop then moves on to
        /// the next file.
        /// </summary>
        private void ExportPstToTarGz()
        {
            try
            {
                int i = 0;

                while (i < sourcePstFiles.Count)
                {

                    if (isCancelled)
                    {
                        break;
                    }

                    string fileName = string.Empty;
                    int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                    if (separatorIndex != -1)
                    {
                        fileName = sourcePstFiles[i].ToString()
                            .Substring(separatorIndex + 1);
                    }

                    // The per-file folder is always created here because the archive step packs
                    // exactly this folder.
                    string targetPath = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) +
                                        fileName;
                    DirectoryInfo targetDirectory =
                        Directory.CreateDirectory(targetPath);
                    PersonalStorage storage =
                        PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                    try
                    {
                        this.ReadFolderStructure(9, storage.RootFolder,
                            storage, null, targetPath,
                            sourcePstFiles[i].ToString(), "", null, null);
                    }
                    finally
                    {
                        storage.Dispose();
                    }
                    // A stop ends the loop before this file is archived, so its folder is left in
                    // place for the restart branch.

                    if (conversionActive)
                    {
                        break;
                    }

                    try
                    {
                        // ShowStoreProgress is called with -1 before archiving and with -2 only
                        // after the archive has been written.
                        this.ShowStoreProgress(-1);
                        Chilkat.Tar tarArchive = new Chilkat.Tar();
                        // If UnlockComponent or AddDirRoot fails, the archive is not written and
                        // the per-file folder is kept; no message is shown for these failures.
                        bool success =
                            tarArchive.UnlockComponent(LocalizedStrings.StringTable.GetString(19893));

                        if (success)
                        {
                            // The archive write format comes from entry 19946 and is set before
                            // the folder is added.
                            tarArchive.WriteFormat = LocalizedStrings.StringTable.GetString(19946);
                            success =
                                tarArchive.AddDirRoot(
                                    targetPath);

                            if (success)
                            {
                                // The extension is cut at the last dot, for example box.pst
                                // becomes box. A name with no dot is kept as it is.
                                int extensionIndex =
                                    fileName.LastIndexOf('.');

                                if (extensionIndex != -1)
                                {
                                    fileName =
                                        fileName.Remove(extensionIndex,
                                        fileName.Length - extensionIndex);
                                }

                                // The archive sits beside the per-file folder: output text, entry
                                // 2133, the shortened name and the suffix from entry 2136.
                                string archivePath = outputPathBox.Text +
                                                     LocalizedStrings.StringTable.GetString(2133) + fileName +
                                                     LocalizedStrings.StringTable.GetString(2136);
                                success =
                                    tarArchive.WriteTarGz(archivePath);

                                if (success)
                                {
                                    this.ShowStoreProgress(-2);
                                    // The per-file folder is deleted only after WriteTarGz reports
                                    // success, so a failed write leaves the unpacked output on
                                    // disk.
                                    Directory.Delete(targetPath, true);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any exception in the archive step shows entry 19953 and then starts the
                        // target named in entry 20265. The loop then continues with the next file.
                        DialogResult componentResult =
                            MessageBox.Show(LocalizedStrings.StringTable.GetString(19953));
                        Process.Start(
                            new ProcessStartInfo(LocalizedStrings.StringTable.GetString(20265)));
                    }

                    // The counter advances whether or not archiving succeeded.
                    ++i;
                }


                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    message +=
                        LocalizedStrings.StringTable.GetString(13197) +
                        outputPathBox.Text.Trim();
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(message,
                        appCaption);

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show(message,
                            appCaption);
                    }


                    if (Directory.Exists(outputPath))
                    {
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;

                        try
                        {
                            // Only an empty output folder is removed by this non-recursive call;
                            // archives already written would make it fail silently.
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }

                        this.ExportPstToTarGz();
                    }
                    catch
                    {
                        this.resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports with mode 12 into a folder named from the file name plus entry 2367. The first
        /// time that folder is made, an empty file named after the source is also created at the
        /// output root. An error in one file is shown and the loop moves on.
        /// </summary>
        private void ExportPstToMboxFiles()
        {
            try
            {
                int i = 0;

                while (i < sourcePstFiles.Count)
                {
                    // The per-file try means a file that fails to open or convert is reported and
                    // skipped without ending the run. The break statements inside it still leave
                    // the loop.
                    try
                    {

                        if (isCancelled)
                        {
                            break;
                        }

                        // targetPath stays empty when the source path has no backslash, and that
                        // empty path is then passed to ReadFolderStructure.
                        string targetPath = string.Empty;
                        string fileName = string.Empty;
                        int separatorIndex = sourcePstFiles[i].ToString().LastIndexOf('\\');

                        if (separatorIndex != -1)
                        {
                            fileName = sourcePstFiles[i].ToString()
                                .Substring(separatorIndex + 1);
                            // The folder name is the output text, a backslash, the source file
                            // name and entry 2367, for example C:\Out plus box.pst gives
                            // C:\Out\box.pst followed by that entry.
                            targetPath = outputPathBox.Text + '\\' + fileName +
                                         LocalizedStrings.StringTable.GetString(2367);
                            // The folder and the side file are created only if the folder does not
                            // exist yet, so a rerun into the same output keeps what is there.

                            if (!Directory.Exists(targetPath))
                            {
                                DirectoryInfo targetDirectory =
                                    Directory.CreateDirectory(targetPath);
                                // outputFolder is set to the output root plus the source file
                                // name, and File.Create makes an empty file at that path and
                                // closes it again.
                                outputFolder = outputPathBox.Text + '\\' + fileName;
                                File.Create(outputFolder).Dispose();
                            }
                        }

                        PersonalStorage storage = null;
                        storage =
                            PersonalStorage.FromFile(sourcePstFiles[i].ToString());
                        // Dispose runs whether ReadFolderStructure returns normally or throws.
                        try
                        {
                            this.ReadFolderStructure(12, storage.RootFolder,
                                storage, null, targetPath,
                                sourcePstFiles[i].ToString(), "", null, null);
                        }
                        finally
                        {
                            storage.Dispose();
                        }

                        if (conversionActive)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failing file is reported before the run goes on with the next one.
                        MainWindow.TopMostMessageBox.Show(sourcePstFiles[i].ToString() + "\n\n" + ex.Message, appCaption);
                    }

                    ++i;
                }


                if (!conversionActive)
                {
                    string message;

                    if (isCancelled)
                    {
                        message = LocalizedStrings.StringTable.GetString(13089);
                    }
                    else
                    {
                        message = LocalizedStrings.StringTable.GetString(13128);
                    }

                    string trimmedOutputPath = outputPathBox.Text.Trim();
                    // This report uses entry 20334 before the path instead of entry 13197, which
                    // all the other exports use.
                    message += LocalizedStrings.StringTable.GetString(20334) + trimmedOutputPath;
                    string outputPath = outputPathBox.Text;
                    this.resetStatus();
                    MainWindow.TopMostMessageBox.Show(message,
                        appCaption);

                    if (showCompletionNotice)
                    {
                        message = LocalizedStrings.StringTable.GetString(13264);
                        MainWindow.TopMostMessageBox.Show(message,
                            appCaption);
                    }


                    if (Directory.Exists(outputPath))
                    {
                        Process explorer =
                            Process.Start(LocalizedStrings.StringTable.GetString(13512), outputPath);
                    }
                }
                else
                {
                    try
                    {
                        conversionActive = false;
                        outputDeleted = true;

                        try
                        {
                            // The non-recursive delete removes only an empty output folder;
                            // otherwise the error is ignored and the export restarts.
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }

                        this.ExportPstToMboxFiles();
                    }
                    catch
                    {
                        this.resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-file try reach here, because each file's own
                // errors are already swallowed inside the loop.
                MessageBox.Show(ex.Message);
            }
        }

        #region HELPER FUNCTIONS
        //Helping Functions
        private string GetParentDirectory(string originalText)
        {
            string text;
            // Finds the last occurrence of the separator text from entry 2133 in the input.
            int num2 = originalText.LastIndexOf(LocalizedStrings.StringTable.GetString(2133));

            if (num2 != -1)
            {
                // Keeps everything before that last separator. For example, if it is found at
                // index 7, the first 7 characters are returned.
                text = originalText.Substring(0, num2);
            }
            else
            {
                // With no separator present, the input is returned unchanged rather than an empty
                // string.
                text = originalText;
            }

            return text;
        }
        #endregion
    }
}
