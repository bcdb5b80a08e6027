/*
 * Drives the wizard's buttons and starts the conversion. Next moves through the tab pages and
 * checks each page before moving on: page 3 needs a source folder and rebuilds the tree, and page 4
 * turns the ticked tree nodes into a list of distinct mailbox files in sourcePstFiles. From page 5
 * on, Next either starts a worker picked by operationMode or, while one runs, asks whether to
 * cancel. The state shared by these handlers is wizardStep, workerThread, isCancelled and the text
 * of actionButton. That text also serves as the running flag that decides which of the two actions
 * a click takes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
namespace PSTConverterWizard
{
	/// <summary>
	/// Summary description for MainWindow.
	/// </summary>    
	public partial class MainWindow : System.Windows.Forms.Form
	{
		#region Button Handlers

		/// <summary>
		/// wizardStep + 1 is the page being requested. On pages 5 and up the handler always returns
		/// before wizardStep++, so those clicks never move the wizard forward.
		/// </summary>
		private void HandleNextClick(object sender, System.EventArgs e)
		{
			MessageBoxButtons msgbox;

			// If the source folder box is empty when page 3 is requested, the handler warns,
			// renames the current tab caption and does not change the step.
			bool sourceFolderEmpty = (wizardStep + 1 == 3 &&
			                            folderPathBox.Text.Length == 0);
			if (sourceFolderEmpty)
			{
				wizardTabs.SelectedTab.Text = LocalizedStrings.StringTable.GetString(1591);
				string messageBox =
					LocalizedStrings.StringTable.GetString(
						1710);
				msgbox = MessageBoxButtons.OK;
				MessageBox.Show(messageBox,
				                                appCaption,
				                                msgbox, MessageBoxIcon.Exclamation);
			}
			else
			{
				if (wizardStep + 1 == 4)
				{
					//check if selected nodes are available
					List<string> lststrSelectedPath = CollectCheckedPaths(folderTree.Nodes);

					if (lststrSelectedPath.Count == 0)
					{
						string messageBox = LocalizedStrings.StringTable.GetString(1785);
						msgbox = MessageBoxButtons.OK;
						MessageBox.Show(messageBox, appCaption, msgbox,
						                MessageBoxIcon.Exclamation);
						return;
					}
					// The file list is rebuilt from scratch on every visit to page 4, so going
					// back and ticking different nodes replaces the earlier choice.
					sourcePstFiles.Clear();
					strSourceDirectory = folderPathBox.Text;
					ListSelectedPath = lststrSelectedPath;

					// Each ticked path is trimmed from the right at backslashes until it names an
					// existing file. For example, "C:\Mail\a.pst\Inbox\Sub" becomes
					// "C:\Mail\a.pst\Inbox", then "C:\Mail\a.pst", which exists and is recorded.
					// A path that runs out of backslashes without matching a file is dropped.
					foreach (string path in ListSelectedPath)
					{
						string mailpath = path;
						bool ispath = true;
						bool fileFound = false;
						do
						{
							if (File.Exists(mailpath))
							{
								fileFound = true;
								break;
							}
							int indexofbackslash = mailpath.LastIndexOf('\\');
							if (indexofbackslash == -1)
							{
								ispath = false;
								break;
							}
							mailpath = mailpath.Substring(0, indexofbackslash);
						} while (ispath);

						if (fileFound)
						{
							bool ifexists = false;

							// A linear, case-sensitive comparison keeps one entry per file when
							// several folders inside the same mailbox are ticked.
							for (int j = 0; j < sourcePstFiles.Count; j++)
							{
								if (mailpath == sourcePstFiles[j].ToString())
								{
									ifexists = true;
									break;
								}
							}
							if (!ifexists)
							{
								sourcePstFiles.Add(mailpath);
							}
						}
					}
				}
				else if (wizardStep + 1 >= 5)
				{
					try
					{
						// Once a worker starts, actionButton carries string 1953, so the next
						// click reaches this prompt instead of starting a second run.
						if (actionButton.Text == LocalizedStrings.StringTable.GetString(1953))
						{
							// The worker is suspended while the question is open. The answer, yes
							// or no, overwrites isCancelled before the worker resumes.
							if (workerThread != null)
								workerThread.Suspend();

							string messageBox = LocalizedStrings.StringTable.GetString(1962);
							msgbox = MessageBoxButtons.YesNo;
							DialogResult result = MessageBox.Show(messageBox,
							                                      appCaption,
							                                      msgbox, MessageBoxIcon.Question);

							if (result == DialogResult.Yes)
								isCancelled = true;
							else
								isCancelled = false;

							if (workerThread != null)
								workerThread.Resume();
						}
						else
						{
							//temp local source directory
							lastSourceDirectory = strSourceDirectory;

							// The progress bar counts whole mailbox files, so an empty list is
							// refused just below before any output is touched.
							conversionProgress.Maximum = sourcePstFiles.Count;

							if (sourcePstFiles.Count == 0)
							{
								string messageBox =
									LocalizedStrings.StringTable.GetString(
										2025);
								msgbox = MessageBoxButtons.OK;
								MessageBox.Show(messageBox,
								                                            appCaption, msgbox,
								                                            MessageBoxIcon.Exclamation);
								return;
							}
							// Modes 15, 19 and 21 use no Thread. They put the current time,
							// formatted with string 2062, into the output box and run scanWorker.
							if (operationMode == 15 || operationMode == 19 ||
							    operationMode == 21)
							{
								DateTime now = System.DateTime.Now;
								string csvfileDate = now.ToString(LocalizedStrings.StringTable.GetString(2062));

								outputPathBox.Text = csvfileDate;

								actionButton.Text = LocalizedStrings.StringTable.GetString(1953);
								nameTextBox.Enabled = false;
								extraTextBox.Enabled = false;
								scanWorker.RunWorkerAsync();
							}
							else
							{
								// An output path that is empty or only whitespace stops the run
								// with a warning.
								if (outputPathBox.Text.Trim() != string.Empty)
								{
									// outputKind picks between two sets of modes. This set creates
									// the output folder first, except for mode 18, which builds
									// its own folder below.
									if (outputKind == LocalizedStrings.StringTable.GetString(2095))
									{
										if (!Directory.Exists(outputPathBox.Text) &&
										    operationMode != 18)
										{
											Directory.CreateDirectory(outputPathBox.Text);
										}

										if (operationMode == 1 ||
										    operationMode == 2)
										{
											workerThread =
												new Thread(ExportPstToEml);
										}
										else if (operationMode == 0)
										{
											workerThread =
												new Thread(ExportPstToMsg);
										}
										else if (operationMode == 3)
										{
											workerThread =
												new Thread(ExportPstToWordFormatWithOpen);
										}
										else if (operationMode == 5)
										{
											workerThread =
												new Thread(ExportPstToPdf);
										}
										else if (operationMode == 6)
										{
											workerThread =
												new Thread(ExportPstToFolders);
										}
										else if (operationMode == 7 ||
										         operationMode == 8)
										{
											workerThread =
												new Thread(ExportPstToPerFileFolders);
										}
										else if (operationMode == 9)
										{
											workerThread =
												new Thread(ExportPstToTiff);
										}
										else if (operationMode == 10)
										{
											workerThread =
												new Thread(ExportPstToWordFormat);
										}
										else if (operationMode == 11)
										{
											workerThread =
												new Thread(ExportPstToWordFormatAlt);
										}
										else if (operationMode == 12)
										{
											workerThread =
												new Thread(ExportPstToICalendar);
										}
										else if (operationMode == 13)
										{
											workerThread =
												new Thread(ExportPstToVCard);
										}
										else if (operationMode == 14)
										{
											workerThread =
												new Thread(ExportPstToCsv);
										}
										else if (operationMode == 17)
										{
											// For mode 17, timestampedPath is the chosen path plus
											// separator string 2133, the time and a suffix. The
											// output box then gets suffix 2145, and that folder is
											// created before the thread starts.
											DateTime now = System.DateTime.Now;
											string strfilterdate = now.ToString(LocalizedStrings.StringTable.GetString(2112));
											timestampedPath = outputPathBox.Text;
											timestampedPath = timestampedPath + LocalizedStrings.StringTable.GetString(2133) +
											                     strfilterdate + LocalizedStrings.StringTable.GetString(2136);
											outputPathBox.Text = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2145);
											Directory.CreateDirectory(outputPathBox.Text);

											workerThread =
												new Thread(ExportPstToTarGz);
										}
										else if (operationMode == 18)
										{
											sourceCombo.Enabled = false;
											// Mode 18 has already disabled sourceCombo by this
											// point; when processingAllowed is false it enables it
											// again and returns here with no worker.
											if (!processingAllowed)
											{
												string messageBox =
													LocalizedStrings.StringTable.GetString(2160);

												msgbox = MessageBoxButtons.OK;
												MessageBox.Show(messageBox,
																				appCaption,
																				msgbox, MessageBoxIcon.Exclamation);
												sourceCombo.Enabled = true;
												return;
											}
											else
											{
												DateTime now = System.DateTime.Now;
												string strfilterdate = now.ToString(LocalizedStrings.StringTable.GetString(2062));
												// A file named after the timestamp is created under
												// outputRoot, and then a folder with the same name
												// plus suffix 2367. The output box shows that
												// folder.
												outputFolder = outputRoot +
												                 LocalizedStrings.StringTable.GetString(2133) + LocalizedStrings.StringTable.GetString(2348) +
												                 strfilterdate;
												FileStream outputFile = File.Create(outputFolder);
												outputFile.Dispose();
												outputFolder = outputRoot +
												                 LocalizedStrings.StringTable.GetString(2133) + LocalizedStrings.StringTable.GetString(2348) +
												                 strfilterdate + LocalizedStrings.StringTable.GetString(2367);
												Directory.CreateDirectory(outputFolder);
												outputPathBox.Text = outputFolder;

												workerThread =
													new Thread(ExportPstToMboxFiles);
											}
										}
										else if (operationMode == 20)
										{
											workerThread =
												new Thread(ExportPstToEmlWithSize);
										}

										// Relabelling actionButton here is what sends later clicks
										// to the cancel prompt.
										if (workerThread != null)
										{
											actionButton.Text = LocalizedStrings.StringTable.GetString(
												1953);
											runButton.Enabled = false;
											sourceCombo.Enabled = false;
											destinationCombo.Enabled = false;
										}

										workerThread.Start();
									}
									else if (outputKind == LocalizedStrings.StringTable.GetString(2376))
									{
										// This set holds only modes 4 and 16.
										if (operationMode == 4)
											workerThread =
												new Thread(ConvertPstToNewPst);
										else if (operationMode == 16)
											workerThread =
												new Thread(ConvertPstToNotes);

										if (workerThread != null)
										{
											actionButton.Text = LocalizedStrings.StringTable.GetString(
												1953);
											sourceCombo.Enabled = false;
											destinationCombo.Enabled = false;
										}

										workerThread.Start();
									}
								}
								else
								{
									string messageBox = LocalizedStrings.StringTable.GetString(
										2389);
									msgbox = MessageBoxButtons.OK;
									MessageBox.Show(messageBox,
									                                            appCaption, msgbox,
									                                            MessageBoxIcon.Exclamation);
									return;
								}
							}
						}
					}
					catch (Exception movefail)
					{
						MessageBox.Show(movefail.ToString());
					}
					return;
				}

				wizardStep++;
				SelectTab(wizardStep);

				// Entering page 3 clears the old tree and the confirmed flag, shows the load
				// controls, and lets treeWorker rebuild the tree in the background.
				if (wizardStep == 3)
				{
					// A tree walk still running from the last visit is stopped first, so that
					// the worker can be started again.
					confirmed = true;
					while (treeWorker.IsBusy)
						Application.DoEvents();
					confirmed = false;
					if (rootNode != null)
						rootNode.Nodes.Clear();

					if (folderTree != null)
						folderTree.Nodes.Clear();
					optionsGroup.Visible = true;
					loadButton.Visible = true;
					treeWorker.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Once any worker has been created, Stop only shows a message, pausing the thread while
		/// the message is up if it is still running. The IsAlive checks keep Suspend and Resume off
		/// a thread that has finished. With no worker, Stop offers to go back one page.
		/// </summary>
		private void HandleStopClick(object sender, System.EventArgs e)
		{
			if (workerThread != null)
			{
				if (workerThread != null)
				{
					if (workerThread.IsAlive)
						workerThread.Suspend();
				}

				string messageBox = LocalizedStrings.StringTable.GetString(2442);
				MessageBoxButtons msgbox = MessageBoxButtons.OK;
				MessageBox.Show(messageBox, appCaption, msgbox, MessageBoxIcon.Exclamation);
				if (workerThread != null)
				{
					if (workerThread.IsAlive)
						workerThread.Resume();
				}
			}
			else
			{
				string messageBox = LocalizedStrings.StringTable.GetString(2624);
				MessageBoxButtons msgbox = MessageBoxButtons.YesNo;
				DialogResult butOnPause = MessageBox.Show(messageBox,
				                                               appCaption,
				                                               msgbox, MessageBoxIcon.Question);
				if (butOnPause == DialogResult.Yes) // If 'Yes', move back to the previous step.
				{
					wizardStep--;
					SelectTab(wizardStep);
				}
			}
		}

		private void HandleHelpLinkClick(object sender, EventArgs e)
		{
			// Starts string 2719 through the shell, so it opens in whatever program the system
			// links to that kind of value.
			System.Diagnostics.Process.Start(new ProcessStartInfo(LocalizedStrings.StringTable.GetString(2719)));
		}

		#endregion

		#region Source Tree

		/// <summary>
		/// Builds a two-level tree: the machine name at the root and the source folder under it,
		/// tagged with its own path.
		/// </summary>
		private void BuildSourceTree()
		{
			rootNode = new TreeNode(Environment.MachineName, 0, 0);
			var sourceFolderNode = new TreeNode(folderPathBox.Text, 2, 2)
			                       {
				                       Tag = folderPathBox.Text
					                       , Text = folderPathBox.Text
			                       };
			// The single text child makes the TreeView show the folder as expandable before its
			// real contents are added.
			sourceFolderNode.Nodes.Add(LocalizedStrings.StringTable.GetString(2802));
			rootNode.Nodes.Add(sourceFolderNode);
			// Invoke runs AddRootNode on the form's thread, so this method can be called from a
			// background worker.
			Invoke(new MethodInvoker(AddRootNode));
		}

		#endregion

		#region conversion Methods

		//collect the paths of all checked nodes
		private List<string> CollectCheckedPaths(TreeNodeCollection mnodescollection)
		{
			List<string> fullselectpathcollection = new List<string>();
			if (mnodescollection != null)
			{
				foreach (TreeNode node in mnodescollection)
				{
					if (node.Checked)
					{
						string strsystemname = System.Environment.MachineName +
						                       folderTree.PathSeparator;

						// FullPath starts with the machine name and the tree's PathSeparator. Replace
						// strips every occurrence of that text, which leaves the file-system path.
						string psthpath = node.FullPath.Replace(strsystemname, "");
						fullselectpathcollection.Add(psthpath);
					}
						fullselectpathcollection.AddRange(
							                              CollectCheckedPaths(node.Nodes));
				}
			}
			return fullselectpathcollection;
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(
			bool disposing
		)
		{
			// components holds designer-created parts and exists only when the form created any.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Form Events

		private void HandleFormLoad(object sender, EventArgs e)
		{
		}

		private void HandleFormStart(object sender, EventArgs e)
		{
			// ValidateEnvironment runs before InitializeState.
			ValidateEnvironment();
			InitializeState();
		}

		#endregion
	}
}
