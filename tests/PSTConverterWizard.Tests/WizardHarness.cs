// Runs MainWindow the way Program starts it, on an STA thread with its own message loop, and
// drives it through its handlers as a person would. Message boxes and the file dialogs are
// answered by a timer on the UI thread, so the program itself never skips them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PSTConverterWizard.Tests
{
    public sealed class WizardHarness : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        public MainWindow Window;
        public readonly List<string> Messages = new List<string>();
        /// <summary>The answer to questions (Yes/No boxes); OK boxes are answered OK.</summary>
        public DialogResult Reply = DialogResult.Yes;
        /// <summary>The files the next file dialog is answered with.</summary>
        public string[] DialogFiles;
        /// <summary>The folder the next folder dialog is answered with.</summary>
        public string DialogFolder;
        readonly HashSet<Form> answered = new HashSet<Form>();
        static WizardHarness current;
        static Control marshal;

        static WizardHarness()
        {
            // The file manager stand-in that the exports start with their output folder.
            string stubs = Path.Combine(Root, "stubs", "bin");
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // One UI thread with one message loop serves every test in turn.
            // The UI thread touches no static field until this constructor has ended.
            ManualResetEvent started = new ManualResetEvent(false);
            Control uiControl = null;
            Thread ui = new Thread(() =>
            {
                uiControl = new Control();
                IntPtr handle = uiControl.Handle;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => current?.AnswerDialogs();
                timer.Start();
                started.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            started.WaitOne();
            marshal = uiControl;
        }

        public WizardHarness()
        {
            current = this;
            marshal.Invoke(new MethodInvoker(() =>
            {
                Window = new MainWindow();
                Window.Show();
            }));
        }

        /// <summary>The repository's root folder (the one holding stubs/ and tests/).</summary>
        public static readonly string Root = typeof(WizardHarness).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepositoryRoot").Value;

        /// <summary>Copies tests/data/name into dir and gives its path.</summary>
        public static string CopyData(string name, string dir)
        {
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, name);
            File.Copy(Path.Combine(Root, "tests", "data", name), target, true);
            return target;
        }

        /// <summary>The example store converted to the destination; gives the folder holding the output.</summary>
        public static string Export(int destination)
        {
            string dir = NewFolder();
            string store = CopyData("example.pst", dir);
            using (WizardHarness h = new WizardHarness())
                h.Convert(destination, Path.Combine(dir, "out"), new[] { store });
            return dir;
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pstw-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public void Ui(Action action)
        {
            Window.Invoke(action);
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)Window.Invoke(func);
        }

        public T Get<T>(string member)
        {
            return Ui(() => (T)typeof(MainWindow).GetField(member, Private).GetValue(Window));
        }

        public void Set(string member, object value)
        {
            Ui(() => typeof(MainWindow).GetField(member, Private).SetValue(Window, value));
        }

        public object Call(string method, params object[] args)
        {
            try
            {
                return Ui(() => typeof(MainWindow).GetMethod(method, Private).Invoke(Window, args));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>A click on a button or check box, through the handler the designer joined to it.</summary>
        public void Click(string handler)
        {
            Call(handler, Window, EventArgs.Empty);
        }

        public void AddStores(params string[] storePaths)
        {
            DialogFiles = storePaths;
            Click("addbtnfile_Click");
        }

        /// <summary>The Next button; on the tree page it waits for the tree to be built.</summary>
        public void Next()
        {
            Click("HandleNextClick");
            WaitFor(() => !Get<BackgroundWorker>("treeWorker").IsBusy, 60000);
        }

        public bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Ticks the nodes whose text starts with one of the names (all nodes when none is named).</summary>
        public void Tick(params string[] names)
        {
            Ui(() =>
            {
                TreeView tree = (TreeView)typeof(MainWindow).GetField("folderTree", Private).GetValue(Window);
                foreach (TreeNode node in AllNodes(tree.Nodes).ToList())
                    if (names.Length == 0 ? node.Level == 2 : names.Any(n => node.Text.StartsWith(n)))
                        node.Checked = true;
            });
        }

        public static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>The options page as a person fills it: the destination, then the output.</summary>
        public void ChooseDestination(int destination, string output)
        {
            Ui(() => ((ComboBox)typeof(MainWindow).GetField("destinationCombo", Private).GetValue(Window)).SelectedIndex = destination);
            if (output == null)
                return;
            if (destination == 4 || destination == 16)
            {
                DialogFiles = new[] { output };
                Click("fileselectbtn_click");
            }
            else
                Ui(() => ((TextBox)typeof(MainWindow).GetField("outputPathBox", Private).GetValue(Window)).Text = output);
        }

        /// <summary>
        /// A whole run: the stores added, the tree built, the named folders ticked (every store
        /// when none is named), the destination and output chosen, and Next until the run ends.
        /// </summary>
        public void Convert(int destination, string output, string[] stores, params string[] folders)
        {
            AddStores(stores);
            Next();
            Tick(folders);
            Next();
            ChooseDestination(destination, output);
            Run();
        }

        /// <summary>Next on the options page, then waits for the worker's finish message.</summary>
        public void Run()
        {
            int before = Messages.Count;
            Click("HandleNextClick");
            Func<bool> finished = () => { lock (Messages) return Messages.Skip(before).Any(m => m.StartsWith("13128") || m.StartsWith("13089")); };
            Func<bool> idle = () => Get<Thread>("workerThread") == null && !Get<BackgroundWorker>("scanWorker").IsBusy;
            WaitFor(() => finished() || idle(), 600000);
            WaitFor(finished, 3000);
            Thread.Sleep(200);
        }

        void AnswerDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || answered.Contains(form))
                    continue;
                Type type = form.GetType();
                if (type.Name == "MessageBoxForm")
                {
                    answered.Add(form);
                    lock (Messages)
                        Messages.Add((string)type.GetField("msgbox_text", Private).GetValue(form));
                    MessageBoxButtons buttons = (MessageBoxButtons)type.GetField("msgbox_buttons", Private).GetValue(form);
                    DialogResult answer = buttons == MessageBoxButtons.OK ? DialogResult.OK : Reply;
                    form.BeginInvoke(new MethodInvoker(() => form.DialogResult = answer));
                }
                else if (type.Name == "DialogForm" && DialogFolder != null
                         && type.GetField("owner", Private).GetValue(form) is FolderBrowserDialog folders)
                {
                    answered.Add(form);
                    typeof(FolderBrowserDialog).GetField("selectedPath", Private).SetValue(folders, DialogFolder);
                    DialogFolder = null;
                    form.DialogResult = DialogResult.OK;
                }
                else if (type.Name == "DialogForm" && DialogFiles != null)
                {
                    FileDialog dialog = new[] { "fileDialog", "saveDialog" }
                        .Select(name => (FileDialog)typeof(MainWindow).GetField(name, Private).GetValue(Window))
                        .FirstOrDefault(d => typeof(FileDialog).GetField("form", Private).GetValue(d) == form);
                    if (dialog == null)
                        continue;
                    answered.Add(form);
                    // Typed into the dialog's name box as quoted names, then its Open/Save button.
                    ComboBox names = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog);
                    names.Text = string.Join(" ", DialogFiles.Select(f => "\"" + f + "\""));
                    DialogFiles = null;
                    typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Private).Invoke(dialog, new object[] { this, EventArgs.Empty });
                }
            }
        }

        public void Dispose()
        {
            Ui(() =>
            {
                typeof(MainWindow).GetField("workerThread", Private).SetValue(Window, null);
                Reply = DialogResult.Yes;
                Window.Close();
            });
            current = null;
        }
    }
}
