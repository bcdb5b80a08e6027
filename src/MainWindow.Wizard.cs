/*
 * The wizard's state and the handlers the designer names that the other parts do not hold: the
 * pages (SelectTab), adding stores, building the tree on treeWorker, the output options, the
 * upload worker, the re-enable step after a run and the progress callbacks of the workers.
 * Workers call back from their own threads, so everything that touches a control here runs on
 * the UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Domino;
using FolderSelect;
using SautinSoft;

namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        Thread workerThread;
        int operationMode;
        int wizardStep;
        int fileNamePattern;
        string strSourceDirectory = string.Empty;
        string lastSourceDirectory;
        string outputKind;
        string outputRoot;
        string outputFolder;
        string timestampedPath;
        string rootFolderName;
        string selectedFileName;
        string processArguments;
        string exchangeFolderPath;
        string currentFileName;
        string contactsNotesDbPath;
        string imapUserName;
        string imapPassword;
        string strCurrentFolderLabel;
        string sLastFolderInHierarchy;
        string file_Path_Mime;
        bool processingAllowed;
        bool filesChosen;
        bool confirmed;
        bool bIsFolderReadingStopped;
        /// <summary>
        /// The program runs as an unregistered trial (shared/GUIDE.md): 25 items a folder and
        /// the PDF watermark. The trial offers every destination.
        /// </summary>
        bool b_Demo_Version_iSavingStatus = true;
        bool extendedTargetsEnabled = true;
        bool allTargetsEnabled = true;
        TreeNode rootNode;
        TreeNode lastAddedNode;
        List<string> ListSelectedPath = new List<string>();
        List<FolderInfoClass> folderInfoList = new List<FolderInfoClass>();
        UseOffice wordConverter;
        PdfVision pdfConverter;
        NotesSession notesSession;
        NotesDatabase MainNotesDb;
        NotesDatabase contactsNotesDb;
        IEWSClient Client;
        ExchangeMailboxInfo mailboxInfo;
        ExchangeFolderInfo exchangeTargetFolder;
        ImapClient activeImapClient;
        CheckBox checkBox_Office365_UseRestAPI = new CheckBox();

        public MainWindow()
        {
            InitializeComponent();
        }

        private bool ValidateEnvironment()
        {
            return true;
        }

        /// <summary>
        /// Puts the wizard on its first page, the choice of the source stores.
        /// </summary>
        private void InitializeState()
        {
            // Mono first stacks the bottom panel over the page's buttons; raise them again.
            foreach (Control button in new Control[] { Switchbtnaddfolder, Nextbtnfile, actionButton })
                button.BringToFront();
            ShowSourcePage();
            ResetFormState();
        }

        /// <summary>
        /// Back to the first page, the choice of the source stores.
        /// </summary>
        private void ShowSourcePage()
        {
            wizardStep = 2;
            SelectTab(wizardStep);
        }

        /// <summary>
        /// Shows the controls of a page: up to 2 the source choice, 3 the folder tree, from 4 on
        /// the options. The loading controls of the tree are shown by HandleNextClick.
        /// </summary>
        private void SelectTab(int step)
        {
            foreach (Control control in new Control[] { label1, folderPathBox, modifybtnfile, addbtnfile, directbtn, label4 })
                control.Visible = step <= 2;
            folderTree.Visible = step == 3;
            optionsGroup.Visible = false;
            Panelinfo.Visible = step >= 4;
        }

        /// <summary>
        /// The dialogs' filters come from the hidden string table, whose stand-in gives only the
        /// key, which is no filter: the dialog then shows every file.
        /// </summary>
        private static void SetFilter(FileDialog dialog, string filter)
        {
            try
            {
                dialog.Filter = filter;
            }
            catch (ArgumentException)
            {
            }
        }

        private void AddRootNode()
        {
            folderTree.Nodes.Add(rootNode);
        }

        private void addbtnfile_Click(object sender, EventArgs e)
        {
            if (fileDialog.ShowDialog(this) != DialogResult.OK)
                return;
            sourcePstFiles.Clear();
            filesChosen = true;
            folderPathBox.Text = fileDialog.FileName.Replace('/', '\\');
        }

        private void AskConfirmation(object sender, EventArgs e)
        {
            confirmed = true;
        }

        private void BuildTreeInBackground(object sender, DoWorkEventArgs e)
        {
            FillTree();
            Invoke(new MethodInvoker(delegate
            {
                optionsGroup.Visible = false;
                loadButton.Visible = false;
            }));
        }

        private void SortAndExpandTree()
        {
            Invoke(new MethodInvoker(delegate
            {
                folderTree.Sort();
                folderTree.ExpandAll();
            }));
        }

        /// <summary>
        /// The output browse button: the store destinations (4 and 16) are saved to a file named
        /// in saveDialog, the others write into a chosen folder.
        /// </summary>
        private void fileselectbtn_click(object sender, EventArgs e)
        {
            if (operationMode == 4 || operationMode == 16)
            {
                if (saveDialog.ShowDialog(this) == DialogResult.OK)
                {
                    saveDialog.FileName = saveDialog.FileName.Replace('/', '\\');
                    outputPathBox.Text = saveDialog.FileName;
                }
                return;
            }
            FolderSelectDialog folderDialog = new FolderSelectDialog();
            if (folderDialog.ShowDialog(Handle))
                outputPathBox.Text = folderDialog.FileName;
        }

        private void OnEnableFormatChanged(object sender, EventArgs e)
        {
            formatCombo.Enabled = enableFormatCheck.Checked;
        }

        private void OnFormatIndexChanged(object sender, EventArgs e)
        {
            formatIndex = formatCombo.SelectedIndex;
        }

        /// <summary>
        /// The upload destinations: 21 goes to the IMAP host, 15 and 19 to the Exchange mailbox,
        /// whose address is the PSTWIZARD_EWS_URL setting.
        /// </summary>
        private void scanWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            imapUserName = nameTextBox.Text;
            imapPassword = extraTextBox.Text;
            if (operationMode == 21)
            {
                UploadPstToImap();
                return;
            }
            try
            {
                Client = EWSClient.GetEWSClient(Environment.GetEnvironmentVariable("PSTWIZARD_EWS_URL"), imapUserName, imapPassword);
                mailboxInfo = Client.GetMailboxInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                resetStatus();
                return;
            }
            UploadPstToExchange();
        }

        /// <summary>
        /// Makes the form usable again after a run: the first caption on actionButton, the
        /// choices enabled and no worker, so that Close and Back work again.
        /// </summary>
        private void resetStatus()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(resetStatus));
                return;
            }
            actionButton.Text = LocalizedStrings.StringTable.GetString(1649);
            runButton.Enabled = true;
            sourceCombo.Enabled = true;
            destinationCombo.Enabled = true;
            nameTextBox.Enabled = true;
            extraTextBox.Enabled = true;
            workerThread = null;
        }

        private void ShowItemCount(int itemCount)
        {
            Invoke(new MethodInvoker(delegate { Lblprogressinfo.Text = itemCount.ToString(); }));
        }

        private void ShowFolderName(string folderName)
        {
            Invoke(new MethodInvoker(delegate { label8.Text = folderName; }));
        }

        /// <summary>
        /// -1 when a store starts, -2 when its output is written.
        /// </summary>
        private void ShowStoreProgress(int state)
        {
            Invoke(new MethodInvoker(delegate
            {
                conversionProgress.Value = state == -2 ? conversionProgress.Maximum : 0;
            }));
        }

        /// <summary>
        /// A message box over the wizard; from a worker thread it is shown on the UI thread.
        /// </summary>
        internal static class TopMostMessageBox
        {
            public static DialogResult Show(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
            {
                Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                if (owner != null && owner.InvokeRequired)
                    return (DialogResult)owner.Invoke(new Func<DialogResult>(() => Show(text, caption, buttons)));
                return MessageBox.Show(owner, text, caption, buttons);
            }
        }
    }
}
