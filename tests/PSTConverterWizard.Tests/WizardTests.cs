// The wizard's own flow, driven through MainWindow's handlers as the program joins them.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PSTConverterWizard.Tests
{
    /// <summary>
    /// Each test builds its own WizardHarness in a using block, so every window it opens and every
    /// private field it reads or sets belongs to that test alone; all reads and writes of controls
    /// are wrapped in h.Ui.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Shorthand for h.Get&lt;T&gt; by control name, kept short so that the lambdas passed to
        /// h.Ui stay on one line.
        /// </summary>
        static T Control<T>(WizardHarness h, string name) where T : Control
        {
            return h.Get<T>(name);
        }

        [Fact]
        public void StartsOnTheSourcePageWithEveryDestination()
        {
            using (WizardHarness h = new WizardHarness())
            {
                // A fresh window's destination list holds 22 entries and its source list 10, so
                // adding or removing an entry in either list breaks these counts.
                Assert.Equal(22, h.Ui(() => Control<ComboBox>(h, "destinationCombo").Items.Count));
                Assert.Equal(10, h.Ui(() => Control<ComboBox>(h, "sourceCombo").Items.Count));
                Assert.True(h.Ui(() => Control<TextBox>(h, "folderPathBox").Visible));
                // On the first page the folder path box is shown and Panelinfo is hidden, and the
                // action button text is compared against a fixed string.
                Assert.False(h.Ui(() => Control<Panel>(h, "Panelinfo").Visible));
                Assert.Equal("1649", h.Ui(() => Control<Button>(h, "actionButton").Text));
            }
        }

        [Fact]
        public void AddedStoresGiveATreeWithFolderCounts()
        {
            // Each test makes a new folder with its own copy of example.pst, so output files from
            // one test never collide with another's.
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            using (WizardHarness h = new WizardHarness())
            {
                h.AddStores(store);
                // AddStores sets the private filesChosen flag, and the path box shows the store
                // path with every forward slash turned into a backslash.
                Assert.True(h.Get<bool>("filesChosen"));
                Assert.Equal(store.Replace('/', '\\'), h.Ui(() => Control<TextBox>(h, "folderPathBox").Text));
                h.Next();
                string[] labels = h.Ui(() => WizardHarness.AllNodes(Control<TreeView>(h, "folderTree").Nodes).Select(n => n.FullPath).ToArray());
                // The tree's root is the machine name, and FullPath joins the labels of each level
                // with a backslash, so the store node and its folder nodes end with their own
                // labels.
                Assert.Equal(Environment.MachineName, labels[0]);
                Assert.Contains(labels, l => l.EndsWith("\\example.pst"));
                Assert.Contains(labels, l => l.EndsWith("\\Inbox13941" + "2" + "13946"));
                Assert.True(h.Ui(() => Control<TreeView>(h, "folderTree").Visible));
                // Once the tree is filled, the load button is hidden and the tree is shown.
                Assert.False(h.Ui(() => Control<Button>(h, "loadButton").Visible));

                // The load button while loading stops the scan before the store's folders.
                h.Ui(() => Control<TreeView>(h, "folderTree").Nodes.Clear());
                // AskConfirmation is clicked on an emptied tree before FillTree runs, so the scan
                // stops early and AllNodes, which counts every level, finds only 3 nodes.
                h.Click("AskConfirmation");
                h.Call("FillTree");
                Assert.Equal(3, h.Ui(() => WizardHarness.AllNodes(Control<TreeView>(h, "folderTree").Nodes).Count()));

                // A folder chosen with the browse button is scanned instead of the added files.
                h.DialogFolder = dir;
                // DialogFolder is the folder the harness's browse dialog returns; after
                // OnBrowseClick, filesChosen is false and the path box shows that folder.
                h.Click("OnBrowseClick");
                Assert.False(h.Get<bool>("filesChosen"));
                Assert.Equal(dir.Replace('/', '\\'), h.Ui(() => Control<TextBox>(h, "folderPathBox").Text));
            }
        }

        [Fact]
        public void PagesCheckTheirInputAndGoBack()
        {
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            using (WizardHarness h = new WizardHarness())
            {
                // Next with no files chosen stays on the first page; h.Messages.Last is the latest
                // message the window showed.
                h.Next();
                Assert.Equal("1710", h.Messages.Last());
                h.AddStores(store);
                h.Next();
                // The second Next on the tree page, with nothing ticked, shows a message and
                // leaves wizardStep at 3.
                h.Next();
                Assert.Equal("1785", h.Messages.Last());
                Assert.Equal(3, h.Get<int>("wizardStep"));

                // Ticking a store ticks its folders; Next turns the ticks into the store's path.
                h.Tick("example.pst");
                // Levels count from 0 at the root, so this checks that every node deeper than
                // level 2 became ticked.
                Assert.True(h.Ui(() => WizardHarness.AllNodes(Control<TreeView>(h, "folderTree").Nodes).Where(n => n.Level > 2).All(n => n.Checked)));
                h.Next();
                // Many ticked folders still give sourcePstFiles a single entry, the store path in
                // backslash form.
                Assert.Equal(new[] { store.Replace('/', '\\') }, h.Get<ArrayList>("sourcePstFiles").Cast<string>());
                Assert.True(h.Ui(() => Control<Panel>(h, "Panelinfo").Visible));

                // With no worker, HandleStopClick acts as Back: it shows a message, keeps
                // wizardStep at 3, shows the tree again and hides Panelinfo.
                h.Click("HandleStopClick");
                Assert.Equal("2624", h.Messages.Last());
                Assert.Equal(3, h.Get<int>("wizardStep"));
                Assert.True(h.Ui(() => Control<TreeView>(h, "folderTree").Visible && !Control<Panel>(h, "Panelinfo").Visible));

                // While a worker exists, Back only shows its message.
                Thread worker = new Thread(() => Thread.Sleep(2000));
                worker.Start();
                h.Set("workerThread", worker);
                h.Click("HandleStopClick");
                Assert.Equal("2442", h.Messages.Last());
                Assert.Equal(3, h.Get<int>("wizardStep"));
                // The field is cleared so that the window no longer sees a worker.
                h.Set("workerThread", null);
            }
        }

        [Fact]
        public void OptionsSetTheOutputAndTheControls()
        {
            string dir = WizardHarness.NewFolder();
            using (WizardHarness h = new WizardHarness())
            {
                // Two stores in one folder: save-at-source gives that folder, not the joined names.
                h.AddStores(StoreTests.TwoStores(dir));
                h.Next();
                h.Tick();
                h.Next();
                // ChooseDestination picks destination index 4 with a file path; the save dialog
                // keeps that path with backslashes.
                h.ChooseDestination(4, dir + "/new.pst");
                Assert.Equal((dir + "/new.pst").Replace('/', '\\'), h.Ui(() => h.Get<SaveFileDialog>("saveDialog").FileName));
                Assert.Equal("2376", h.Get<string>("outputKind"));
                // For this destination, splitBySizeCheckBox is enabled and sourceCombo is
                // disabled.
                Assert.True(h.Ui(() => Control<CheckBox>(h, "splitBySizeCheckBox").Enabled && !Control<ComboBox>(h, "sourceCombo").Enabled));

                h.ChooseDestination(15, null);
                // Destination 15 shows the name box in place of the output path box.
                Assert.True(h.Ui(() => Control<TextBox>(h, "nameTextBox").Visible && !Control<TextBox>(h, "outputPathBox").Visible));

                h.ChooseDestination(1, null);
                // For destination 1, the index selected in sourceCombo is copied into
                // fileNamePattern, here 3.
                h.Ui(() => Control<ComboBox>(h, "sourceCombo").SelectedIndex = 3);
                Assert.Equal(3, h.Get<int>("fileNamePattern"));
                h.Ui(() => Control<CheckBox>(h, "desktopCheckBox").Checked = true);
                // Ticking desktopCheckBox fills the output path with dir, the folder that holds
                // both stores.
                Assert.Equal(dir.Replace('/', '\\'), h.Ui(() => Control<TextBox>(h, "outputPathBox").Text));
                h.Ui(() => Control<CheckBox>(h, "enableFormatCheck").Checked = true);
                h.Ui(() => Control<ComboBox>(h, "formatCombo").SelectedIndex = 2);
                // enableFormatCheck enables formatCombo, and the selected index, 2, is copied into
                // formatIndex.
                Assert.True(h.Ui(() => Control<ComboBox>(h, "formatCombo").Enabled));
                Assert.Equal(2, h.Get<int>("formatIndex"));

                // A path of one space makes Run show a message instead of converting.
                h.Ui(() => Control<TextBox>(h, "outputPathBox").Text = " ");
                h.Run();
                Assert.Equal("2389", h.Messages.Last());
                h.Get<ArrayList>("sourcePstFiles").Clear();
                // With the path still blank, an empty source list gives a different last message,
                // which tells the two checks apart.
                h.Run();
                Assert.Equal("2025", h.Messages.Last());
            }
        }

        [Fact]
        public void ARunEndsUsableAndShowsTheFolder()
        {
            string dir = WizardHarness.NewFolder();
            string store = WizardHarness.CopyData("example.pst", dir);
            using (WizardHarness h = new WizardHarness())
            {
                // Convert drives a whole run with destination 1 into dir/out from the one store.
                h.Convert(1, dir + "/out", new[] { store });
                // Exactly one message is recorded: a fixed text followed by the output path
                // exactly as passed, with its forward slash kept.
                Assert.Equal(new[] { "1312813197" + dir + "/out" }, h.Messages.ToArray());
                // After the run, the action button text is back to the first page's, the
                // destination list is enabled and workerThread is null.
                Assert.Equal("1649", h.Ui(() => Control<Button>(h, "actionButton").Text));
                Assert.True(h.Ui(() => Control<ComboBox>(h, "destinationCombo").Enabled));
                Assert.Null(h.Get<Thread>("workerThread"));
            }
        }

        [Fact]
        public void CancelAsksAndStopsBeforeTheNextStore()
        {
            string dir = WizardHarness.NewFolder();
            // Three copies sit in subfolders s0, s1 and s2, so the run has several stores and the
            // cancel can land between two of them.
            string[] stores = Enumerable.Range(0, 3).Select(i => WizardHarness.CopyData("example.pst", Path.Combine(dir, "s" + i))).ToArray();
            using (WizardHarness h = new WizardHarness())
            {
                h.AddStores(stores);
                h.Next();
                h.Tick();
                h.Next();
                h.ChooseDestination(1, dir + "/out");
                // The second click comes while the worker runs: it asks, and Yes cancels.
                h.Ui(() => { h.Call("HandleNextClick", h.Window, EventArgs.Empty); h.Call("HandleNextClick", h.Window, EventArgs.Empty); });
                // The test waits up to 60000 ms for a message that starts with the fixed prefix,
                // which shows the run has ended.
                Assert.True(h.WaitFor(() => h.Messages.Any(m => m.StartsWith("13089")), 60000));
                // The question message appears among the recorded messages, and isCancelled is
                // still true afterwards.
                Assert.Contains("1962", h.Messages);
                Assert.True(h.Get<bool>("isCancelled"));
            }
        }

        [Fact]
        public void CloseAsksAndIsRefusedWhileAWorkerExists()
        {
            using (WizardHarness h = new WizardHarness())
            {
                Thread worker = new Thread(() => Thread.Sleep(2000));
                worker.Start();
                h.Set("workerThread", worker);
                // With a worker set, Close shows one message and is refused.
                h.Ui(() => h.Window.Close());
                Assert.Equal("20459", h.Messages.Last());
                h.Set("workerThread", null);
                // With no worker and the reply set to No, Close shows its question; the window
                // stays visible, so the close was declined.
                h.Reply = DialogResult.No;
                h.Ui(() => h.Window.Close());
                Assert.Equal("20635", h.Messages.Last());
                Assert.True(h.Ui(() => h.Window.Visible));
            }
        }
    }
}
