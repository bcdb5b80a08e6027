/*
 * Runs one PST export per output mode, using eight methods that share the same loop. Each method
 * walks sourcePstFiles in order and opens each file as an Aspose PersonalStorage. It passes the
 * root folder to ReadFolderStructure with the method's own mode number and a destination folder,
 * then disposes the storage. Form fields carry the shared state: isCancelled stops the loop between
 * files, and a true conversionActive after a file makes the method clear the output folder, set
 * outputDeleted and start over from the first file. A pass that ends with conversionActive false
 * shows a result message, an optional second notice, and then launches the destination folder if it
 * exists.
 */
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mail;
using Aspose.Email.Mapi;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using Exception = System.Exception;
using Rectangle = System.Drawing.Rectangle;
using Thread = System.Threading.Thread;
using Aspose.Email.Storage.Mbox;
using Domino;
using ThreadState = System.Threading.ThreadState;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using SautinSoft;
using NReco.PdfGenerator;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
		/// <summary>
		/// Exports every selected file with mode 16. This is the reference layout for all eight
		/// methods, which differ only in the mode number passed and the method they call again on
		/// restart.
		/// </summary>
		private void ExportPstToEmlWithSize() 
		{
			try
			{
				// The index only advances after a file finishes without a restart request, so
				// either break leaves i on the file that was being handled.
				int i = 0;
				
				while (i < sourcePstFiles.Count)
				{
					// Cancellation is checked here only, before each file starts. Files already
					// exported stay where they are, and the summary below reports the cancel.
					if (isCancelled)
					{
						break;
					}
					
					string sInputFile = string.Empty;
					// Takes the name after the last backslash, so C:\Mail\archive.pst gives
					// archive.pst. A path with no backslash gives -1, sInputFile stays empty, and
					// the per-file folder name is then built from the destination and entry 2133
					// alone.
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					// When the box is checked, every file writes straight into the destination
					// folder. Otherwise each file gets its own folder, made from the destination
					// text, string-table entry 2133 and the file name. That folder is created up
					// front, and CreateDirectory leaves an existing folder as it is.
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					// A fresh storage object is opened for each source file and disposed right
					// after its folders are walked.
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Starts the walk at the storage root, with a null parent, an empty string and
					// null for the last two arguments. Output for this file is placed under str.
					try
					{
						ReadFolderStructure(16, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					// A true conversionActive after a file is the restart signal that the else
					// branch below handles. Breaking here skips the files that remain.
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				// Reached once per finished pass, including a pass that stopped because of a
				// cancel.
				if (!conversionActive)
				{
					string sCommand;
					// The message opens with entry 13089 when cancelled and 13128 otherwise. Entry
					// 13197 and the trimmed destination text are then appended.
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					// Read before resetStatus runs, so the folder checked and launched below uses
					// the destination text as this run had it, untrimmed.
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					// The second notice appears only when showCompletionNotice is set. Neither
					// DialogResult changes what follows.
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
					
					// Launches string-table entry 13512 as the program, with the destination as
					// its argument, and only if that directory still exists.
					if (Directory.Exists(pathName))
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
				}
				else
				{
					try
					{
						// Clearing the flag before the retry lets the fresh pass end normally. A
						// pass that finishes with it false falls into the summary branch instead.
						conversionActive = false;
						outputDeleted = true;
						try
						{
							// Directory.Delete without the recursive flag removes only an empty
							// folder and throws otherwise. The empty catch lets the retry go ahead
							// in either case.
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Restarts the whole mode from the first file in a nested call. This frame
						// does nothing more once that call returns.
						ExportPstToEmlWithSize();
					}
					catch
					{
						// Anything that escapes the retry only resets the status, and no message
						// is shown.
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				// Any other exception, such as one from opening a source file, ends the run with
				// just its message. No summary, folder launch or resetStatus follows from here.
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs the same per-file export and restart cycle as ExportPstToEmlWithSize, passing
		/// mode 17 to the folder walk.
		/// </summary>
		private void ExportPstToICalendar()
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					// A checked box sends all files to the destination itself. An unchecked box
					// builds and creates one folder per source file.
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 17 selects the output handling inside ReadFolderStructure for this
					// method.
					try
					{
						ReadFolderStructure(17, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					// A restart request aborts the rest of this pass and is handled after the
					// loop.
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    // resetStatus runs before the message boxes, while pathName still holds the
				    // destination captured just above.
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
				
					if (Directory.Exists(pathName))
					{
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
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
							// This clears the destination only when it is already empty; a
							// non-empty folder throws and is ignored.
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// The nested call repeats the full mode-17 export from the first file.
						ExportPstToICalendar();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs the shared export cycle with mode 18.
		/// </summary>
		private void ExportPstToVCard() 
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
					
					string sInputFile = string.Empty;
					// Strips the directory part of the source path. Without a backslash the name
					// stays empty.
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 18 is passed with the same root-folder arguments as the other modes.
					try
					{
						ReadFolderStructure(18, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					// The DialogResult of the first message is discarded here, which matches the
					// other methods, where it is stored but never read.
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
					
					if (Directory.Exists(pathName))
					{
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
					}
				}
				else
				{
					try
					{
						// Resets the restart flag and marks the output as deleted before the
						// cleanup and the retry.
						conversionActive = false;
						outputDeleted = true;
						try
						{
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Re-enters ExportPstToVCard from the top, so the file list is walked
						// again from index 0.
						ExportPstToVCard();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs the shared export cycle with mode 19.
		/// </summary>
		private void ExportPstToCsv() 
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						// Per-file folder: destination text, entry 2133 and the file name, created
						// before the storage is opened.
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 19 is passed to the walk. The storage is disposed once the walk
					// returns or throws.
					try
					{
						ReadFolderStructure(19, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
					
					// The folder launch is skipped silently if the destination no longer exists.
					if (Directory.Exists(pathName))
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
				}
				else
				{
					try
					{
						conversionActive = false;
						outputDeleted = true;
						try
						{
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Restarts mode 19 from the first file after the output cleanup above.
						ExportPstToCsv();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				// Failures outside the retry path surface only as a plain message box with the
				// exception text.
				MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs the shared export cycle with mode 2.
		/// </summary>
		private void ExportPstToEml() 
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 2 is passed to ReadFolderStructure for each opened storage.
					try
					{
						ReadFolderStructure(2, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					// The appended destination is trimmed for display, while the launch below uses
					// the untrimmed text.
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
				
					if (Directory.Exists(pathName))
					{
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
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
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Re-runs mode 2 over every file after the restart flag has been cleared.
						ExportPstToEml();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs the shared export cycle with mode 1.
		/// </summary>
		private void ExportPstToMsg() 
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 1 is passed to the walk for each source file in list order.
					try
					{
						ReadFolderStructure(1, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						// The second notice's result is not kept, unlike the other methods, where
						// it is stored and unused.
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
				
					if (Directory.Exists(pathName))
					{
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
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
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Restarts mode 1 from the first file.
						ExportPstToMsg();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		
		/// <summary>
		/// Runs the shared export cycle with mode 5 after first preparing the PDF converter.
		/// </summary>
		private void ExportPstToPdf() 
		{
			try
			{
				try
				{
					// Stores a new PdfVision in the pdfConverter field and sets its Serial from
					// string-table entry 19728 and its page size to Auto. A failure here is
					// swallowed, so the export still runs with whatever pdfConverter then holds.
					pdfConverter = new SautinSoft.PdfVision();
					pdfConverter.Serial = LocalizedStrings.StringTable.GetString(19728);
					pdfConverter.PageStyle.PageSize.Auto();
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 5 is passed to the walk, which runs after the converter setup above.
					try
					{
						ReadFolderStructure(5, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
					
					// As in the other modes, the status is reset before the user sees the result.
					resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
					
					if (Directory.Exists(pathName))
					{
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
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
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// The retry runs from the top of this method, so a new converter is built
						// before the files are walked again.
						ExportPstToPdf();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		
        /// <summary>
        /// Runs the shared export cycle with mode 6.
        /// </summary>
        private void ExportPstToTiff() 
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
					
					string sInputFile = string.Empty;
					int pos = sourcePstFiles[i].ToString().LastIndexOf('\\');
					
					if (pos != - 1)
					{
						sInputFile = sourcePstFiles[i].ToString().Substring(pos + 1);
					}
					
					string str = string.Empty;
					
					if (createSubfolderCheckBox.Checked)
					{
						str = outputPathBox.Text;
					}
					else
					{
						str = outputPathBox.Text + LocalizedStrings.StringTable.GetString(2133) + sInputFile;
						System.IO.Directory.CreateDirectory(str);
					}
					
					Aspose.Email.Storage.Pst.PersonalStorage pf = null;
					pf = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(sourcePstFiles[i].ToString());
					// Mode 6 is passed to the walk, with this file's destination folder as the
					// output base.
					try
					{
						ReadFolderStructure(6, pf.RootFolder, pf, null, str, sourcePstFiles[i].ToString(), "", null, null);
					}
					finally
					{
						pf.Dispose();
					}
					
					if (conversionActive)
					{
						break;
					}
					
					i++;
				}
				
				if (!conversionActive)
				{
					string sCommand;
					if (isCancelled)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13089);
					}
					else
					{
						sCommand = LocalizedStrings.StringTable.GetString(13128);
					}
					sCommand += LocalizedStrings.StringTable.GetString(13197) + outputPathBox.Text.Trim();
					String pathName = outputPathBox.Text;
				    resetStatus(); 
					
					MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					if (showCompletionNotice)
					{
						sCommand = LocalizedStrings.StringTable.GetString(13264);
						MainWindow.TopMostMessageBox.Show(sCommand, appCaption);
					}
					
					// Opens the destination through entry 13512 once the messages have been shown.
					if (Directory.Exists(pathName))
						Process.Start(LocalizedStrings.StringTable.GetString(13512), pathName);
				}
				else
				{
					try
					{
						conversionActive = false;
						outputDeleted = true;
						try
						{
							System.IO.Directory.Delete(outputPathBox.Text);
						}
						catch
						{
						}
						// Restarts mode 6 from the first file once the output folder cleanup has
						// been tried.
						ExportPstToTiff();
					}
					catch
					{
						resetStatus();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
	}
	
}
