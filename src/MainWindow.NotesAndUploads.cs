/*
 * Resets the wizard's controls and runs three export loops. Each loop opens every selected archive
 * with Aspose.Email's PersonalStorage and passes its root folder to ReadFolderStructure, which
 * gets the destination through its arguments and shared fields: a Domino database created from a
 * template, an IMAP folder or an Exchange folder. All three loops use the same flags. isCancelled
 * stops the run before the next file; if conversionActive is still set after a file, the loop
 * stops, the flag is reset and the whole run starts again. Each run ends by re-enabling the form
 * and showing a message that names the output path. BuildMessageFileName builds a message's name
 * from its subject, sender and date, following the layout in the fileNamePattern field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Storage.Pst;
using StringTable = LocalizedStrings.StringTable;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Sets every choice back to its first option and disables the controls that apply only to
        /// later choices. It always returns true. The selections are reset before the destination
        /// list is trimmed, so index 0 stays selected.
        /// </summary>
        private Boolean ResetFormState()
        {
            fileNamePattern = 0;
            sourceCombo.SelectedIndex = 0;
            destinationCombo.SelectedIndex = 0;
            operationMode = 0;
            sourceCombo.Enabled = false;
            // The desktop path is set first so that the save dialog starts there. The box is then
            // overwritten below with a time-stamped folder name.
            outputPathBox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            saveDialog.InitialDirectory = outputPathBox.Text;
            String timeText = null;
            DateTime now = DateTime.Now;
            // The current time is formatted with a pattern from the string table, so runs started
            // at different times get different folder names.
            timeText = now.ToString(StringTable.GetString(2062));
            String filePathString = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            filePathString += String.Concat(StringTable.GetString(9007), timeText);
            outputPathBox.Text = filePathString;
            outputKind = StringTable.GetString(2095);
            createSubfolderCheckBox.Enabled = true;
            splitBySizeCheckBox.Enabled = false;
            enableFormatCheck.Enabled = false;
            formatCombo.Enabled = false;

            // RemoveAt shifts later items down, so removing index 15 seven times deletes the
            // entries that were at 15 through 21. When extended targets are off, seventeen
            // removals at index 5 delete entries 5 through 21, which leaves five. When both flags
            // are on, nothing is removed.
            if (extendedTargetsEnabled && !allTargetsEnabled)
            {
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
                destinationCombo.Items.RemoveAt(15);
            }
            else if (!extendedTargetsEnabled)
            {
                for (int removed = 0; removed < 17; removed++)
                {
                    destinationCombo.Items.RemoveAt(5);
                }
            }

            formatCombo.SelectedIndex = 0;
            return true;
        }

        /// <summary>
        /// Which layout is used comes from the fileNamePattern field, not from the arguments.
        /// CheckedOption is used only by layout 9, and any layout number above 9 returns an empty
        /// string. No extension is added.
        /// </summary>
        private String BuildMessageFileName(MailMessage msg, Int32 CheckedOption)
        {
            String OutputFileName = String.Empty;
            String Subject = String.Empty;
            String SenderEmail = String.Empty;
            String Day = String.Empty;
            String Month = String.Empty;
            String Year = String.Empty;
            String Hour = String.Empty;
            String Min = String.Empty;
            String Sec = String.Empty;
            try
            {

                // Subject, sender and date are each read in their own try block. A failure in one
                // leaves only that part empty, and the rest of the name is still built.
                if (msg.Subject.ToString().Length > 0)
                {
                    //Reading and Formatting the subject line
                    Subject = msg.Subject.ToString();
                    // Characters that Windows does not allow in file names, plus tab and newline,
                    // become underscores, so a subject a:b?c becomes a_b_c.
                    Subject = Subject.Replace(':', '_');
                    Subject = Subject.Replace('*', '_');
                    Subject = Subject.Replace('?', '_');
                    Subject = Subject.Replace('>', '_');
                    Subject = Subject.Replace('<', '_');
                    Subject = Subject.Replace('|', '_');
                    Subject = Subject.Replace('\"', '_');
                    Subject = Subject.Replace('\\', '_');
                    Subject = Subject.Replace('/', '_');
                    Subject = Subject.Replace('\t', '_');
                    Subject = Subject.Replace('\n', '_');
                }
            }
            catch
            { }
            try
            {

                if (msg.From.ToString().Length > 0)
                {
                    //Reading and Formatting From line
                    SenderEmail = msg.From.ToString();
                    // The sender text goes through the same replacements as the subject.
                    SenderEmail = SenderEmail.Replace(':', '_');
                    SenderEmail = SenderEmail.Replace('*', '_');
                    SenderEmail = SenderEmail.Replace('?', '_');
                    SenderEmail = SenderEmail.Replace('>', '_');
                    SenderEmail = SenderEmail.Replace('<', '_');
                    SenderEmail = SenderEmail.Replace('|', '_');
                    SenderEmail = SenderEmail.Replace('\"', '_');
                    SenderEmail = SenderEmail.Replace('\\', '_');
                    SenderEmail = SenderEmail.Replace('/', '_');
                    SenderEmail = SenderEmail.Replace('\t', '_');
                    SenderEmail = SenderEmail.Replace('\n', '_');
                }
            }
            catch
            { }
            try
            {
                // The date parts come from ToString on integers and have no leading zeros, so day
                // 7 of month 3 gives 7 and 3.
                Day = msg.Date.Day.ToString();
                Month = msg.Date.Month.ToString();
                Year = msg.Date.Year.ToString();
                Hour = msg.Date.Hour.ToString();
                Min = msg.Date.Minute.ToString();
                Sec = msg.Date.Second.ToString();
            }
            catch
            { }

            // The three separators come from the string table, so the characters they add depend
            // on that table.
            String fieldSeparator = StringTable.GetString(12733);
            String dateSeparator = StringTable.GetString(12736);
            String dateTimeSeparator = StringTable.GetString(12739);

            // With layout 0, subject Report, day 7 and month 3, the name is Report, the field
            // separator, 7, the date separator, 3, the date separator and the year.
            if (fileNamePattern == 0)
            {
                OutputFileName = Subject + fieldSeparator + Day + dateSeparator + Month + dateSeparator + Year;
            }
            else if (fileNamePattern == 1)
            {
                OutputFileName = SenderEmail + fieldSeparator + Subject + fieldSeparator
                                + Year + dateSeparator + Month + dateSeparator + Day;
            }
            else if (fileNamePattern == 2)
            {
                OutputFileName = SenderEmail + fieldSeparator + Subject +
                                    fieldSeparator + Day + dateSeparator + Month + dateSeparator + Year;
            }
            else if (fileNamePattern == 3)
            {
                OutputFileName = Day + dateSeparator + Month + dateSeparator + Year +
                                    fieldSeparator + SenderEmail + fieldSeparator + Subject;
            }
            else if (fileNamePattern == 4)
            {
                OutputFileName = Year + dateSeparator + Month + dateSeparator + Day + dateTimeSeparator + Hour + fieldSeparator + Min + fieldSeparator + Sec + fieldSeparator + SenderEmail + fieldSeparator + Subject;
            }
            else if (fileNamePattern == 5)
            {
                // Hour and minute are joined with no separator and no padding, so hour 14 and
                // minute 7 give 147.
                OutputFileName = Year + dateSeparator + Month + dateSeparator + Day + dateSeparator + Hour + Min;
            }
            else if (fileNamePattern == 6)
            {
                OutputFileName = SenderEmail + fieldSeparator + Year + dateSeparator + Month + dateSeparator + Day + dateSeparator + Hour + Min;
            }
            else if (fileNamePattern == 7)
            {
                OutputFileName = Month + dateSeparator + Day + dateSeparator + Year + fieldSeparator + Subject + fieldSeparator + SenderEmail;
            }
            else if (fileNamePattern == 8)
            {
                OutputFileName = Year + dateSeparator + Month + dateSeparator + Day + fieldSeparator + SenderEmail + fieldSeparator + Subject;
            }
            else if (fileNamePattern == 9)
                OutputFileName = CheckedOption.ToString();

            return OutputFileName;
        }

        //This function will export the archive files to Notes databases
        private void ConvertPstToNotes()
        {
            // Creates one new Domino database per archive in the output folder and exports the
            // archive into it. Each database is built from a template whose file name includes the
            // installed Notes version.
            try
            {
                String FileString = String.Empty;
                String dominoVersion = String.Empty;

                try
                {
                    ShowStoreProgress(-1);

                    // A failure anywhere from creating the session to parsing the version lands in
                    // the catch below. That catch shows a message, re-enables the form and returns
                    // before any file is read.
                    notesSession = new Domino.NotesSessionClass();
                    notesSession.Initialize("");

                    // One table string is removed from the version text and the result is cut to
                    // its first three characters. Two more table strings are then removed, and
                    // what remains goes into the template file name below.
                    FileString = notesSession.NotesVersion;
                    FileString = FileString.Replace(StringTable.GetString(12742), "");
                    dominoVersion = FileString.Substring(0, 3);

                    if (dominoVersion.Length > 0)
                    {
                        dominoVersion = dominoVersion.Replace(StringTable.GetString(1), "");
                        dominoVersion = dominoVersion.Replace(StringTable.GetString(12759), "");
                    }
                }
                catch  // If we are here then Domino classes are not registered or Notes is not running
                {
                    FileString = StringTable.GetString(12762);

                    TopMostMessageBox.Show(FileString, appCaption, MessageBoxButtons.OK);
                    resetStatus();
                    return;
                }

                // isCancelled is checked before each file, so a cancel takes effect between
                // archives and not in the middle of one.
                for (int n = 0; n < sourcePstFiles.Count; n++)
                {
                    try
                    {
                        if (isCancelled)
                            break;

                        PersonalStorage ps;
                        String NewNSFFile = string.Empty;

                        // The database name is the file name after the last backslash with its
                        // last four characters removed, so C:\mail\box.pst gives box. A path with
                        // no backslash leaves the name empty.
                        Int32 LastIndex = sourcePstFiles[n].ToString().LastIndexOf('\\');

                        if (LastIndex != -1)
                        {
                            NewNSFFile = sourcePstFiles[n].ToString().Substring(LastIndex + 1);
                            NewNSFFile = NewNSFFile.Substring(0, NewNSFFile.Length - 4);
                        }

                        try       // If a specified template is not available
                        {
                            contactsNotesDb = null;
                            MainNotesDb = null;
                            // Both paths join the output folder and the archive name but end with
                            // different table strings. Only DestDBName is created here;
                            // contactsNotesDbPath is left in the field for other code.
                            contactsNotesDbPath = outputPathBox.Text + StringTable.GetString(2133) + NewNSFFile + StringTable.GetString(12910);
                            String DestDBName = outputPathBox.Text + StringTable.GetString(2133) + NewNSFFile + StringTable.GetString(8731);
                            String SourceNSFFile = StringTable.GetString(12931) + dominoVersion + StringTable.GetString(12940);

                            // The template is opened with an empty server name and the new
                            // database is created from it with design inheritance turned on. A
                            // name from the string table is then given reader access.
                            Domino.NotesDatabase tmpNotesDb = notesSession.GetDatabase("", SourceNSFFile, true);
                            MainNotesDb = tmpNotesDb.CreateFromTemplate("", DestDBName, true, 0);
                            MainNotesDb.GrantAccess(StringTable.GetString(12949), Domino.ACLLEVEL.ACLLEVEL_READER);

                            // Open the PST File
                            ps = PersonalStorage.FromFile(sourcePstFiles[n].ToString());

                            // Call the recursive function for export folders
                            try
                            {
                                ReadFolderStructure(10, ps.RootFolder, ps, null, "", sourcePstFiles[n].ToString(), "", null, null);
                            }
                            finally
                            {
                                // Dispose the PST file
                                ps.Dispose();
                            }
                            // If conversionActive is still set after the archive has been
                            // exported, the loop stops here and the restart branch after the loop
                            // takes over.
                            if (conversionActive)
                                break;

                            contactsNotesDb = null;
                            MainNotesDb = null;
                            tmpNotesDb = null;
                        }
                        catch
                        {
                            // A failure while creating the database or reading the archive ends
                            // the whole loop, not just this file. The report after the loop still
                            // follows.
                            TopMostMessageBox.Show(StringTable.GetString(12964), appCaption, MessageBoxButtons.OK);
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
                try
                {
                    // Clears the shared session field once every file has been handled.
                    notesSession = null;
                }
                catch
                {
                }

                // The report is the cancelled or finished text, then a table string, then the
                // trimmed output path. The form is re-enabled before the message box appears.
                if (!conversionActive)
                {
                    String message;
                    if (isCancelled)
                        message = StringTable.GetString(13089);
                    else
                        message = StringTable.GetString(13128);
                    String trimmedPath = outputPathBox.Text.Trim();
                    message += String.Concat(StringTable.GetString(13197), trimmedPath);
                    String outputPath = outputPathBox.Text;
                    resetStatus();
                    TopMostMessageBox.Show(message, appCaption);
                    if (showCompletionNotice)
                    {
                        message = StringTable.GetString(13264);
                        TopMostMessageBox.Show(message, appCaption);
                    }
                    // After the messages are closed, the output folder, if it exists, is passed in
                    // quotes to the program named by a table string.
                    if (Directory.Exists(outputPath))
                        Process.Start(StringTable.GetString(13512), "\"" + outputPath + "\"");
                }
                else
                {
                    try
                    {
                        // This is the restart path. The flag is cleared first so that the next run
                        // does not stop at once. The output is then marked deleted, removal of the
                        // output folder is attempted with any failure ignored, and the whole
                        // export runs again from the first file.
                        conversionActive = false;
                        outputDeleted = true;
                        try
                        {
                            Directory.Delete(outputPathBox.Text);
                        }
                        catch
                        {
                        }
                        ConvertPstToNotes();
                    }
                    catch
                    {
                        resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected error shows its text and re-enables the form so the user can
                // start again.
                MessageBox.Show(ex.Message);
                resetStatus();
            }
        }

        /// <summary>
        /// Uploads each archive to the IMAP host named in the string table, on port 993, using the
        /// stored user name and password.
        /// </summary>
        private void UploadPstToImap()
        {
            int LoopVar = 0;
            ImapClient objMaildump = null;
            PersonalStorage pst;
            string NewNSFFile;
            Int32 LastIndex;
            string fetchus;

            try
            {
                for (LoopVar = 0; LoopVar < sourcePstFiles.Count; LoopVar++)
                {
                    try
                    {
                        // A new client is opened for each archive and disposed once that archive
                        // has been uploaded, so every file uses its own connection.
                        objMaildump = new ImapClient(StringTable.GetString(12253), 993, imapUserName, imapPassword);
                        objMaildump.Timeout = 400000;

                        pst = null;
                        if (isCancelled)
                            break;

                        NewNSFFile = string.Empty;

                        LastIndex = sourcePstFiles[LoopVar].ToString().LastIndexOf('\\');

                        if (LastIndex != -1)
                        {
                            NewNSFFile = sourcePstFiles[LoopVar].ToString().Substring(LastIndex + 1);
                            NewNSFFile = NewNSFFile.Substring(0, NewNSFFile.Length - 4);
                        }

                        // The remote folder name is the output box text, a table separator and the
                        // archive name. It is created only if it is missing, and a failure here is
                        // ignored so that the upload still goes ahead.
                        fetchus = outputPathBox.Text.ToString();

                        try
                        {
                            fetchus = fetchus + StringTable.GetString(13537) + NewNSFFile;

                            if (!objMaildump.ExistFolder(fetchus))
                            {
                                objMaildump.CreateFolder(fetchus);
                            }
                        }
                        catch { }

                        // These fields give the open client and the current source path to the
                        // folder walk and to other code that reads them.
                        activeImapClient = objMaildump;
                        currentSourcePath = sourcePstFiles[LoopVar].ToString();

                        pst = PersonalStorage.FromFile(sourcePstFiles[LoopVar].ToString());
                        // The mode value, the remote folder name, exchangeTargetFolder and the
                        // client are all passed to ReadFolderStructure, which starts at the
                        // archive's root folder.
                        try
                        {
                            ReadFolderStructure(21, pst.RootFolder, pst, null, fetchus, sourcePstFiles[LoopVar].ToString(), "", exchangeTargetFolder, objMaildump);
                        }
                        finally
                        {
                            pst.Dispose();
                        }

                        if (conversionActive)
                            break;
                    }
                    catch (Exception ex)
                    {
                        // A failure on one archive ends the whole run. The error is shown, the
                        // form is re-enabled, and no completion message follows.
                        MessageBox.Show(ex.Message);
                        resetStatus();
                        return;
                    }
                    finally
                    {
                        // The archive's client is disposed however its pass ends: done, cancelled,
                        // restarted or failed.
                        try
                        {
                            objMaildump.Dispose();
                        }
                        catch
                        { }
                    }
                }

                // Gives the same report as the Notes export, but with a different table string
                // before the path, and no folder is opened afterwards.
                if (!conversionActive)
                {
                    String message;
                    if (isCancelled)
                        message = StringTable.GetString(13089);
                    else
                        message = StringTable.GetString(13128);
                    String trimmedPath = outputPathBox.Text.Trim();
                    message += String.Concat(StringTable.GetString(13540), trimmedPath);
                    resetStatus();
                    TopMostMessageBox.Show(message, appCaption);
                    if (showCompletionNotice)
                    {
                        message = StringTable.GetString(13264);
                        TopMostMessageBox.Show(message, appCaption);
                    }
                }
                else
                {
                    try
                    {
                        // Restarts the same way as the Notes export, except that no folder
                        // deletion is attempted.
                        conversionActive = false;
                        outputDeleted = true;
                        UploadPstToImap();
                    }
                    catch
                    {
                        resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                resetStatus();
            }
        }

        /// <summary>
        /// Creates one folder per archive under the mailbox root of the connected Exchange client
        /// and exports the archive into it.
        /// </summary>
        private void UploadPstToExchange()
        {
            Int32 fileCounter;

            try
            {
                for (fileCounter = 0; fileCounter < sourcePstFiles.Count; fileCounter++)
                {
                    try
                    {
                        PersonalStorage pst;

                        if (isCancelled)
                            break;
                        pst = null;
                        String firstFolder = string.Empty;
                        // currentFileName keeps the file name with its extension, while
                        // firstFolder drops the last four characters, so inbox.pst gives inbox.
                        Int32 firstIndex = sourcePstFiles[fileCounter].ToString().LastIndexOf('\\');

                        if (firstIndex != -1)
                        {
                            firstFolder = sourcePstFiles[fileCounter].ToString().Substring(firstIndex + 1);
                            currentFileName = firstFolder;
                            firstFolder = firstFolder.Substring(0, firstFolder.Length - 4);
                        }
                        // The folder path is the output box text, the same separator the IMAP
                        // upload uses, and the archive name. exchangeFolderPath keeps this path
                        // for other code.
                        String fetchus = outputPathBox.Text.ToString() + StringTable.GetString(13537) + firstFolder;
                        exchangeFolderPath = fetchus;

                        IEWSClient client = Client;
                        String rootUri = mailboxInfo.RootUri;
                        // CreateFolder returns the new folder's information, which is stored in
                        // exchangeTargetFolder and passed to ReadFolderStructure as the target.
                        exchangeTargetFolder = client.CreateFolder(rootUri, fetchus);
                        currentSourcePath = sourcePstFiles[fileCounter].ToString();

                        pst = PersonalStorage.FromFile(sourcePstFiles[fileCounter].ToString());
                        try
                        {
                            ReadFolderStructure(11, pst.RootFolder, pst, null, "", sourcePstFiles[fileCounter].ToString(), "", exchangeTargetFolder, null);
                        }
                        finally
                        {
                            pst.Dispose();
                        }
                        if (conversionActive)
                            break;
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one while creating the folder, stops the run here
                        // without a completion message.
                        MessageBox.Show(ex.Message);
                        resetStatus();
                        return;
                    }
                }

                // currentStorage is disposed once, after all files, if the field holds one.
                if (currentStorage != null)
                    currentStorage.Dispose();

                // Gives the same report as the other uploads, with its own table string before the
                // output path.
                if (!conversionActive)
                {
                    String message;
                    if (isCancelled)
                        message = StringTable.GetString(13089);
                    else
                        message = StringTable.GetString(13128);
                    String trimmedPath = outputPathBox.Text.Trim();
                    message += String.Concat(StringTable.GetString(13672), trimmedPath);
                    resetStatus();
                    TopMostMessageBox.Show(message, appCaption);
                    if (showCompletionNotice)
                    {
                        message = StringTable.GetString(13264);
                        TopMostMessageBox.Show(message, appCaption);
                    }
                }
                else
                {
                    try
                    {
                        // Restarts the same way as the IMAP upload: the flag is cleared, the
                        // output is marked deleted, and the export runs again from the first file.
                        conversionActive = false;
                        outputDeleted = true;
                        UploadPstToExchange();
                    }
                    catch
                    {
                        resetStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                resetStatus();
            }
        }
    }
}
