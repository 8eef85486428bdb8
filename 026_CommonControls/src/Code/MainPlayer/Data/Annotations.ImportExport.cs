/*
 * Imports third-party QC reports as annotations, imports and exports workspaces on background
 * workers, turns database message rows into annotation messages, loads annotations from XML and
 * forces thumbnail regeneration. A QC report goes from ImportQuameroer through
 * Import3rdPartyReportHelper.Import to ImportQCReportData, which stores its QC result and
 * detection list, converts the items with PrepareListsForQCImport, inserts them, then refreshes
 * the message views. ImportWorkspace and ExportWorkspace each start a BackgroundWorker with a
 * five-item argument list and pump the dispatcher until the completed handler fills a result
 * string. That string is "1" on success, "2" when the static CancelImport or CancelExport flag was
 * set, and otherwise an exception message or empty.
 */
#region using
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System.ComponentModel;
using System.Data;
using System.IO;
using Dorvorio.SubtitleEdit.Logic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Globalization;
using DatabaseCOM;
using IrisDB;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.Windows.Media;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static IrisDB.WorkspacesImporter;
using Microsoft.Win32;
using static CommonControls.Code.MainPlayer.AnnotationProject.ImportReportAsAnnotationsHelper;
using static IXVELIO.Util.VideoMaths;
#endregion


namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : IXVELIO.Object.ObjectWithNotifyChanges
    {
		/// <summary>
		/// Builds a QCReportData from a parsed report and returns null when the report or its item
		/// list is null. General messages hold a header line, any system and user notes, and the
		/// description of each generic item. Every other item becomes one QCReportAnnotation if it
		/// has a usable frame, timecode or time reference. fromAPIRequest only changes the header
		/// wording, and forImportAnnotation only changes how timecodes appear in frame-range
		/// messages.
		/// </summary>
		public static QCReportData PrepareListsForQCImport(AnnotationProject.Import3rdPartyReportHelper.ImportDatas importedData, bool fromAPIRequest = false, bool forImportAnnotation = true)
		{
			if (importedData == null || importedData.datas == null)
			{
				return null;
			}

			List<QCReportAnnotation> listQCAnnotations = new List<QCReportAnnotation>();
			List<string> generalMessages = new List<string>();


			if (fromAPIRequest)
			{
				generalMessages.Add(string.Format("Imported " + importedData.reportName + " QC Report from API request" + Environment.NewLine));
			}
			else
			{
				generalMessages.Add(string.Format("Imported " + importedData.reportName + " QC Report from \"{0}\"" + Environment.NewLine, importedData.importedFilepath));
			}


			if (!importedData.systemNotes.IsNullOrEmpty(true))
			{
				generalMessages.Add(string.Format("System Notes - " + Environment.NewLine + "{0}" + Environment.NewLine, importedData.systemNotes));
			}

			if (!importedData.userNotes.IsNullOrEmpty(true))
			{
				generalMessages.Add(string.Format("User Notes - " + Environment.NewLine + "{0}" + Environment.NewLine, importedData.userNotes));
			}

			List<AnnotationProject.Import3rdPartyReportHelper.ImportData> toImportDatas = new List<AnnotationProject.Import3rdPartyReportHelper.ImportData>();

			// Generic items are kept only as text in the general messages and never become
			// annotations.
			foreach (var data in importedData.datas)
			{
				if (data.isGeneric())
				{
					generalMessages.Add(data.description);
				}
				else
				{
					toImportDatas.Add(data);
				}
			}

			// These values come from the report as a whole, so they are computed once, on the
			// first frame-referenced item, and reused for every later one; bTimeReferenced marks
			// that this has happened.
			bool bTimeReferenced = false;
			double frameRate = 0.0;
			string startTimecode = null;
			long nStartTimecodeFrame = 0;
			bool stringContainsSemicolon = false;

			foreach (AnnotationProject.Import3rdPartyReportHelper.ImportData importedQCAnnotation in toImportDatas)
			{
				bool frameReferenced = false;
				bool timeCodeReferenced = false;
				bool timeReferenced = false;

				// Checks run in order: frame first, then timecode, then time. A frame reference
				// also needs a report-level frame rate and the item's start frame, and it applies
				// when the item gives no reference at all. An item that fits none of the three
				// branches is dropped without any message.
				if ((importedQCAnnotation.annotationTimeReference == Annotations.AnnotationTimeReference.FRAME || importedQCAnnotation.annotationTimeReference == null) && !toImportDatas.IsNullOrEmpty() && importedData.frameRate != null && importedQCAnnotation.startFrameNo != null)
				//qc report/all available checker doesn't have a specified frame reference key
				{
					frameReferenced = true;
				}
				else if (importedQCAnnotation.annotationTimeReference == Annotations.AnnotationTimeReference.TIMECODE && importedQCAnnotation.startTimecode != null)
				{
					timeCodeReferenced = true;
				}
				else if (importedQCAnnotation.annotationTimeReference == Annotations.AnnotationTimeReference.TIME && importedQCAnnotation.startTime != null)
				{
					timeReferenced = true;
				}

				if (frameReferenced)
				{
					if (!bTimeReferenced)
					{
						frameRate = (double)importedData.frameRate;

						startTimecode = importedData.startTimecode;

						if (startTimecode == null)
						{
							// A report with no start timecode is treated as starting at zero, so
							// generated timecodes equal the plain frame positions.
							startTimecode = "00:00:00:00";
						}

						frameRate = IXVELIO.Util.VideoMaths.GetExactFrameRate(frameRate);

						// This offset is added to every item frame so that the generated timecodes
						// are counted from the report's start timecode. For example, a start of
						// 01:00:00:00 at 25 fps gives 90000 frames, and item frame 50 then becomes
						// two seconds past one hour.
						nStartTimecodeFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(startTimecode, frameRate);

						// The semicolon check is passed on to ConvertFrameToTimecode, so the
						// generated timecodes keep the same separator style as the report's start
						// timecode.
						stringContainsSemicolon = startTimecode.Contains(';');

						bTimeReferenced = true;
					}

					long nStart = 0, nEnd = 0;
					bool bCreateEndFrame;

					// A range message is built only when both frames exist and differ; a single
					// frame or a zero-length range gets the bare description.
					bCreateEndFrame = (importedQCAnnotation.startFrameNo != null && importedQCAnnotation.endFrameNo != null && importedQCAnnotation.startFrameNo != importedQCAnnotation.endFrameNo);

					nStart = (long)importedQCAnnotation.startFrameNo;
					// A missing end frame makes the annotation end on its start frame.
					nEnd = (long)(importedQCAnnotation.endFrameNo != null ? importedQCAnnotation.endFrameNo : nStart);

					// Items with a negative start frame produce no annotation and no message.
					if (nStart > -1)
					{
						//generate timecodes
						string strTimecode = IXVELIO.Util.VideoMaths.ConvertFrameToTimecode(nStartTimecodeFrame + nStart, frameRate, stringContainsSemicolon);

						string strEndTimecode = IXVELIO.Util.VideoMaths.ConvertFrameToTimecode(nStartTimecodeFrame + nEnd, frameRate, stringContainsSemicolon);

						// Times are measured from frame zero, without the start-timecode offset,
						// and are given in milliseconds. For example, frame 50 at 25 fps is 2.0 s,
						// which passes 2000 to TimeCode.
						string strTime = new TimeCode((double)((double)nStart / frameRate) * 1000).ToString();

						string strEndTime = new TimeCode((double)((double)nEnd / frameRate) * 1000).ToString();


						QCReportAnnotation qcAnnotation = null;

						qcAnnotation = new QCReportAnnotation
						{

							annotation = new Annotation
							{
								type = importedQCAnnotation.annotationType,
								DataDetections = new Annotation.DataDetection()
								{
									DataDetectionList = importedQCAnnotation.dataDetectionList,
								},
								AnnotationID = -1,
								frameNumber = nStart,
								frameNumber_end = nEnd,
								timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
								user = "",
								colour = "0,0,0",   //additonal if no colour known
								annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
								Priority = importedQCAnnotation.level,
								timecode = strTimecode,
								timecode_end = strEndTimecode,
								time = strTime,
								time_end = strEndTime
							}
						};

						listQCAnnotations.Add(qcAnnotation);

						// The annotation is kept even when the description is empty; it then
						// simply carries no message.
						if (qcAnnotation != null && !importedQCAnnotation.description.IsNullOrEmpty())
						{
							if (bCreateEndFrame)
							{
								string tc = "";
								// The bracketed suffix depends on the item's own report timecode
								// being present, not on the timecode generated above.
								if (importedQCAnnotation.startTimecode != null)
								{
									tc = " (";

									// For annotation import the suffix is a macro string built
									// from the frame number rather than the report's literal
									// timecode text.
									if (forImportAnnotation)
									{
										tc += GetMacroString(new MacroData
										{
											type = MacroData.Type.Timecode,
											frameNo = importedQCAnnotation.startFrameNo
										});
									}
									else
									{
										tc += importedQCAnnotation.startTimecode.getDisplayString;
									}

									tc += ")";
								}

								string tcEnd = "";
								if (importedQCAnnotation.endTimecode != null)
								{
									tcEnd = " (";
									if (forImportAnnotation)
									{
										tcEnd += GetMacroString(new MacroData
										{
											type = MacroData.Type.Timecode,
											frameNo = importedQCAnnotation.endFrameNo
										});
									}
									else
									{
										tcEnd += importedQCAnnotation.endTimecode.getDisplayString;
									}

									tcEnd += ")";
								}

								// Frame numbers are shown one-based, so frames 0 to 24 read "Frame
								// 1 to 25"; both values are non-null here because bCreateEndFrame
								// required them.
								string strMessage = string.Format("Frame {0}{1} to {2}{3} - " + Environment.NewLine + "{4}", importedQCAnnotation.startFrameNo + 1, tc,
									importedQCAnnotation.endFrameNo + 1, tcEnd,
									importedQCAnnotation.description);

								qcAnnotation.annotationMessages.Add(strMessage);
							}
							else
							{
								qcAnnotation.annotationMessages.Add(importedQCAnnotation.description);
							}
						}
					}
				}
				else if (timeReferenced)
				{
					// Time-referenced items keep the report's time values as given and carry no
					// frame numbers or timecodes.
					QCReportAnnotation qcAnnotation = new QCReportAnnotation
					{
						annotation = new Annotation
						{
							type = importedQCAnnotation.annotationType,
							DataDetections = new Annotation.DataDetection()
							{
								DataDetectionList = importedQCAnnotation.dataDetectionList,
							},
							AnnotationID = -1,
							frameNumber = null,
							frameNumber_end = null,
							timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
							user = "",
							colour = "0,0,0",
							annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
							Priority = importedQCAnnotation.level,
							time = importedQCAnnotation.startTime,
							time_end = importedQCAnnotation.endTime

						}
					};

					listQCAnnotations.Add(qcAnnotation);

					if (!importedQCAnnotation.description.IsNullOrEmpty())
					{
						// The "Time ... to ..." prefix is added only when both times are present
						// and not equal.
						if (importedQCAnnotation.startTime != null && importedQCAnnotation.endTime != null &&
							importedQCAnnotation.startTime != importedQCAnnotation.endTime)
						{
							string strMessage = string.Format("Time {0} to {1} - " + Environment.NewLine + "{2}", importedQCAnnotation.startTime, importedQCAnnotation.endTime, importedQCAnnotation.description);

							qcAnnotation.annotationMessages.Add(strMessage);
						}
						else
						{
							qcAnnotation.annotationMessages.Add(importedQCAnnotation.description);
						}
					}
				}
				else if (timeCodeReferenced)
				{
					// Timecode-referenced items need a start timecode; the end may be missing,
					// which leaves timecode_end null through the null-conditional access.
					QCReportAnnotation qcAnnotation = new QCReportAnnotation
					{
						annotation = new Annotation
						{
							type = importedQCAnnotation.annotationType,
							DataDetections = new Annotation.DataDetection()
							{
								DataDetectionList = importedQCAnnotation.dataDetectionList,
							},
							AnnotationID = -1,
							frameNumber = null,
							frameNumber_end = null,
							timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
							user = "",
							colour = "0,0,0",
							annotationDrawings = new ObservableCollection<AnnotationDrawingShape>(),
							Priority = importedQCAnnotation.level,
							timecode = importedQCAnnotation.startTimecode.getDisplayString,
							timecode_end = importedQCAnnotation.endTimecode?.getDisplayString

						}
					};

					listQCAnnotations.Add(qcAnnotation);

					if (!importedQCAnnotation.description.IsNullOrEmpty())
					{
						if (importedQCAnnotation.startTimecode != null && importedQCAnnotation.endTimecode != null && importedQCAnnotation.startTimecode != importedQCAnnotation.endTimecode)
						{
							string strMessage = string.Format("Timecode {0} to {1} - " + Environment.NewLine + "{2}", importedQCAnnotation.startTimecode.getDisplayString, importedQCAnnotation.endTimecode.getDisplayString, importedQCAnnotation.description);

							qcAnnotation.annotationMessages.Add(strMessage);
						}
						else
						{
							qcAnnotation.annotationMessages.Add(importedQCAnnotation.description);
						}
					}
				}
			}

			// A report whose items are all generic or unusable still returns an object, with an
			// empty annotation list.
			return new QCReportData
			{
				listQCAnnotations = listQCAnnotations,
				generalMessages = generalMessages
			};
		}

		/// <summary>
		/// Writes a parsed report into the current project and needs currentProject and
		/// loggedInUser to be set. Failures while storing the QC result or the detection list are
		/// swallowed, so annotation import still goes ahead. Any exception while inserting
		/// annotations sets CurrentConnectionOpen to false and returns before the refreshes, the
		/// file bookkeeping and the report panels.
		/// </summary>
		public void ImportQCReportData(AnnotationProject.Import3rdPartyReportHelper.ImportDatas importedData)
		{
			AXPlayerController mainPlayer = AXPlayerController.Instance();

			if (importedData.qcResult != null)
			{
				try
				{
					InsertQcResultFromQCReport(importedData.qcResult, currentProject.ProjectID);
				}
				catch (Exception e1)
				{

				}
			}

			if (importedData.dataDetectionListJsonString != null)
			{
				try
				{
					InsertDataDetectionListFromQCReport(importedData.dataDetectionListJsonString, currentProject.ProjectID);
				}
				catch (Exception e1)
				{

				}
			}

			// Called with the default arguments, so the header names the imported file path and
			// frame-range messages use macro timecodes.
			QCReportData qcReportData = PrepareListsForQCImport(importedData);
			if (qcReportData != null)
			{
				try
				{
					InsertAnnotationFromQCReport(qcReportData, MessageSource.QC, currentProject.ProjectID, loggedInUser.ID);
				}
				catch (Npgsql.NpgsqlException ne)
				{
					CurrentConnectionOpen = false;
					return;
				}
				catch (IOException ie)
				{
					CurrentConnectionOpen = false;
					return;
				}
				catch (UnrecognisedPglException ur)
				{
					CurrentConnectionOpen = false;
					return;
				}
				catch (Exception ex)
				{
					CurrentConnectionOpen = false;
					return;
				}

				RefreshGeneralMessages();
				RefreshAnnotationMessages();

				if (importedData.deleteAfterClose)
				{
					// Remember this file to delete later
					string importedFilename = importedData.importedFilepath;
					// The contains check keeps the project's list free of duplicate paths when the
					// same report is imported more than once.
					if (!currentProject.ImportedReportFilePaths.Contains(importedFilename))
					{
						currentProject.ImportedReportFilePaths.Add(importedFilename);
					}
				}

				// Reached only after a successful insert and refresh.
				ReportManager.ReportManager.ShowPanelsAfterImportingReport();
			}
		}

		//  import from checker
		public void ImportQuameroer(string sPath)
		{
			// Parses the report at sPath. On failure an error box appears only in GUI mode, and
			// nothing is imported in either mode.
			AnnotationProject.Import3rdPartyReportHelper.ImportDatas importedData = AnnotationProject.Import3rdPartyReportHelper.Import(new AnnotationProject.Import3rdPartyReportHelper.ImportReportParam() { path = sPath }, true);
			if (importedData == null)
			{
				if (AXPlayerController.Instance().isGUIMode())
				{
					MessageBox.Show(Application.Current.MainWindow, resources.Strings.CannotImportQuameroer, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
				}

				return;
			}
			AXPlayerController mainPlayer = AXPlayerController.Instance();

			ImportQCReportData(importedData);
		}
		
		/// <summary>
		/// Lists the logged-in user's exportable workspaces, filtered by the two icon codes. The
		/// collection is empty when no user is logged in or the query returns no table.
		/// </summary>
		public ObservableCollection<WorkspacesExporter.WorkspaceExportDetails> GetWorkspacesToBeExported()
		{
			ObservableCollection<WorkspacesExporter.WorkspaceExportDetails> workspacesExportDetails = new ObservableCollection<WorkspacesExporter.WorkspaceExportDetails>();

			if (loggedInUser != null)
			{
				List<int> filterIconList = new List<int> {
					
					1, // 'A' e.g own and public workspaces (DB) W_READ and W_WRITE
					5, // 'O' e.g own workspaces only (DB) W_READ_WRITE
				};

				DataTable dt = Database.cPostGresDatabase.Instance().Workspaces_GetWorkspacesByUserID(loggedInUser.ID, filterIconList);

				if (dt != null)
				{
					foreach (DataRow row in dt.Rows)
					{
						WorkspacesExporter.WorkspaceExportDetails workspace = new WorkspacesExporter.WorkspaceExportDetails();

						workspace.OriginalID = Convert.ToInt32(row["workspace_id"]);
						workspace.Name = row["name"].ToString();
						workspace.Creator = row["creator"].ToString();

						// Round-tripping through a format with whole seconds drops any fraction of
						// a second, and ParseExact returns an unspecified Kind, which ToLocalTime
						// treats as UTC before converting to local time.
						DateTime dateTime = IrisDB.cPostGresDatabase.GetStartDate(row["creation_date"]);
						dateTime = DateTime.ParseExact(dateTime.ToString(@"MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture), @"MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
						dateTime = dateTime.ToLocalTime();
						// Stored as display text in the current culture, not as a DateTime.
						workspace.CreationDate = dateTime.ToString(CultureInfo.CurrentCulture);

						workspacesExportDetails.Add(workspace);
					}
				}
			}

			return workspacesExportDetails;
		}

		/// <summary>
		/// Returns the single workspace with that ID under the same filters. It returns null when
		/// no user is logged in or no row is found, and the date is converted the same way as in
		/// the list overload.
		/// </summary>
		public WorkspacesExporter.WorkspaceExportDetails GetWorkspacesToBeExported(int iWorkspaceID)
		{
			WorkspacesExporter.WorkspaceExportDetails workspace = null;

			if (loggedInUser != null)
			{
				List<int> filterIconList = new List<int> {
					
					5, // 'O' e.g own workspaces only (DB) W_READ_WRITE
					1, // 'A' e.g own and public workspaces (DB) W_READ and W_WRITE

				};

				DataRow dr = Database.cPostGresDatabase.Instance().Workspaces_GetWorkspaceByWorkspaceID(iWorkspaceID, filterIconList);

				if (dr != null)
				{
					workspace = new WorkspacesExporter.WorkspaceExportDetails();

					workspace.OriginalID = Convert.ToInt32(dr["workspace_id"]);
					workspace.Name = dr["name"].ToString();
					workspace.Creator = dr["creator"].ToString();

					DateTime dateTime = IrisDB.cPostGresDatabase.GetStartDate(dr["creation_date"]);
					dateTime = DateTime.ParseExact(dateTime.ToString(@"MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture), @"MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
					dateTime = dateTime.ToLocalTime();
					workspace.CreationDate = dateTime.ToString(CultureInfo.CurrentCulture);
				}
			}

			return workspace;
		}

		////  use import/export thread to avoid app not responding with large annotations
		#region ImportExportDatabaseThread

		private AnnotationsDBHelper SetThreadsDBConnections()
		{
			string host = "";
			string database = "";
			string username = "";
			string password = "";

			Database.cPostGresDatabase.GetDBConnection(ref host, ref database, ref username, ref password);

			return new AnnotationsDBHelper(true, host, database, username, password);
		}

		/// <summary>
		/// Blocks the caller until the worker finishes, while still pumping the dispatcher so the
		/// UI stays responsive. It returns "1" on success, "2" if cancelled, "" when the arguments
		/// or database helper were unusable, or the exception message.
		/// </summary>
		public string ImportWorkspace(string sXMLFilename, XDocument doc, IEnumerable<WorkspacesImporter.WorkspaceImportDetails> workspaceImportDetails, Action<int> displayProgressMethod = null)
		{
			CloseImportWorkspaceThread();

			if (backgroundWorkerImportWorkspace == null)
			{
				backgroundWorkerImportWorkspace = new BackgroundWorker();
				backgroundWorkerImportWorkspace.WorkerSupportsCancellation = true;
				backgroundWorkerImportWorkspace.DoWork += new DoWorkEventHandler(backgroundWorkerImportWorkspace_DoWork);

				// The static cancel flag is reset before each run, so a cancel from an earlier
				// import does not stop this one.
				WorkspacesImporter.CancelImport = false;

				// The order must match the indexes read in backgroundWorkerImportWorkspace_DoWork,
				// which ignores any list that does not hold exactly five items.
				List<object> args = new List<object>();
				args.Add(doc);
				args.Add(workspaceImportDetails);
				args.Add(sXMLFilename);
				args.Add(displayProgressMethod);
				// CloseImportWorkspaceThread has just set this field to null, so the worker builds
				// its own connection through SetThreadsDBConnections.
				args.Add(threadDBHelperImportWorkspace);

				// Null is the "still running" marker the wait loop below relies on, so it must be
				// cleared before the worker starts.
				sImportWorkspaceResult = null; // clear
				backgroundWorkerImportWorkspace.RunWorkerCompleted += BackgroundWorkerImportWorkspace_RunWorkerCompleted;
				backgroundWorkerImportWorkspace.RunWorkerAsync(args);

				// DoEvents lets queued dispatcher work run, including the completed handler that
				// sets the result and ends this loop.
				while (sImportWorkspaceResult == null)
				{
					//// yield to allow the worker thread to finish
					System.Threading.Thread.Sleep(0);
					Application.Current.DoEvents();
				}

				if (sImportWorkspaceResult == "1")
				{
					//// import was successful
					OnImportedWorkspace(new EventArgs());

					// Only a successful import raises the event and sends the final progress
					// value.
					if (displayProgressMethod != null)
					{
						displayProgressMethod(100); //// final update of progress bar
					}
				}

				return sImportWorkspaceResult;
			}
			else
			{
				return "Cannot create import thread";
			}
		}

		private void BackgroundWorkerImportWorkspace_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Every DoWork path leaves a non-null string in Result, which releases the waiting
			// loop in ImportWorkspace.
			sImportWorkspaceResult = (string)e.Result;
		}

		private void CloseImportWorkspaceThread()
		{
			if (backgroundWorkerImportWorkspace != null)
			{
				// CancelAsync only raises the worker's own flag; the DoWork handler checks
				// WorkspacesImporter.CancelImport instead.
				backgroundWorkerImportWorkspace.CancelAsync();
				backgroundWorkerImportWorkspace = null;

				threadDBHelperImportWorkspace = null;
			}
		}

		/// <summary>
		/// Runs on the worker thread, unpacking the five arguments by index and casting each with
		/// as, so a wrong type becomes null and skips the import.
		/// </summary>
		private void backgroundWorkerImportWorkspace_DoWork(object sender, DoWorkEventArgs e)
		{
			List<object> args = e.Argument as List<object>;

			// Left empty when the arguments or helper are unusable, which the caller receives as a
			// failure string.
			e.Result = ""; //// default

			if (args != null && args.Count == 5)
			{
				XDocument doc = args[0] as XDocument;
				IEnumerable<WorkspacesImporter.WorkspaceImportDetails> workspaceImportDetails = args[1] as IEnumerable<WorkspacesImporter.WorkspaceImportDetails>;
				string sXMLFilename = args[2] as string;
				Action<int> displayProgressMethod = args[3] as Action<int>;

				if (doc != null && workspaceImportDetails != null && sXMLFilename != null)
				{
					AnnotationsDBHelper dBHelper = (AnnotationsDBHelper)args[4];

					if (dBHelper == null)
					{
						dBHelper = SetThreadsDBConnections();
					}

					if (dBHelper != null)
					{
						try
						{
							// The cancel flag is checked both before and after the import, so a
							// cancel during the import still yields "2".
							if (!WorkspacesImporter.CancelImport)
							{
								if (displayProgressMethod != null)
								{
									displayProgressMethod(0);
								}

								Database.cPostGresDatabase currentDBObject = dBHelper.GetDB();

								if (currentDBObject != null)
								{
									WorkspacesImporter.ImportWorkspacesFromXML(sXMLFilename, doc, currentDBObject, workspaceImportDetails, displayProgressMethod);
								}
							}

							if (!WorkspacesImporter.CancelImport)
							{
								e.Result = "1"; //// import was successful
							}
							else
							{
								e.Result = "2";
							}
						}
						catch(Exception ex)
						{
							// The exception text becomes the result that ImportWorkspace returns
							// to its caller.
							e.Result = ex.Message;
						}
					}
				}
			}
		}

		/// <summary>
		/// Works like ImportWorkspace, with the argument order details, filename, options, progress
		/// and helper, and the same return values. It does not send a final progress value of 100.
		/// </summary>
		public string ExportWorkspace(string sFilename, IEnumerable<WorkspacesExporter.WorkspaceExportDetails> workspaceExportDetails, WorkspacesExporter.WorkspaceExportOptions workspaceExportOptions, Action<int> displayProgressMethod = null)
		{
			CloseExportWorkspaceThread();

			if (backgroundWorkerExportWorkspace == null)
			{
				backgroundWorkerExportWorkspace = new BackgroundWorker();
				backgroundWorkerExportWorkspace.WorkerSupportsCancellation = true;
				backgroundWorkerExportWorkspace.DoWork += new DoWorkEventHandler(backgroundWorkerExportWorkspace_DoWork);

				WorkspacesExporter.CancelExport = false;

				List<object> args = new List<object>();
				args.Add(workspaceExportDetails);
				args.Add(sFilename);
				args.Add(workspaceExportOptions);
				args.Add(displayProgressMethod);
				args.Add(threadDBHelperExportWorkspace);

				sExportWorkspaceResult = null; // clear
				backgroundWorkerExportWorkspace.RunWorkerCompleted += BackgroundWorkerExportWorkspace_RunWorkerCompleted;
				backgroundWorkerExportWorkspace.RunWorkerAsync(args);

				while (sExportWorkspaceResult == null)
				{
					//// yield to allow the worker thread to finish
					System.Threading.Thread.Sleep(0);
					Application.Current.DoEvents();
				}

				if (sExportWorkspaceResult == "1")
				{
					//// export was successful
					AXPlayerController mainPlayer = AXPlayerController.Instance();
					OnExportedWorkspace(new EventArgs());
				}

				return sExportWorkspaceResult;
			}
			else
			{
				return "Cannot create export thread";
			}
		}

		private void BackgroundWorkerExportWorkspace_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			sExportWorkspaceResult = (string)e.Result;
		}

		private void CloseExportWorkspaceThread()
		{
			if (backgroundWorkerExportWorkspace != null)
			{
				// As with import, cancellation is signalled through
				// WorkspacesExporter.CancelExport, not through the worker's CancellationPending.
				backgroundWorkerExportWorkspace.CancelAsync();
				backgroundWorkerExportWorkspace = null;

				threadDBHelperExportWorkspace = null;
			}
		}

		/// <summary>
		/// Needs only the details and the file name to proceed. The options and progress callback
		/// are read after a database helper is available, and either may be null.
		/// </summary>
		private void backgroundWorkerExportWorkspace_DoWork(object sender, DoWorkEventArgs e)
		{
			List<object> args = e.Argument as List<object>;

			e.Result = ""; //// default

			if (args != null && args.Count == 5)
			{
				IEnumerable<WorkspacesExporter.WorkspaceExportDetails> workspaceExportDetails = args[0] as IEnumerable<WorkspacesExporter.WorkspaceExportDetails>;
				string sFilename = args[1] as string;

				if (workspaceExportDetails != null && sFilename != null)
				{
					AnnotationsDBHelper dBHelper = (AnnotationsDBHelper)args[4];

					if (dBHelper == null)
					{
						dBHelper = SetThreadsDBConnections();
					}

					if (dBHelper != null)
					{
						
						WorkspacesExporter.WorkspaceExportOptions workspaceExportOptions = args[2] as WorkspacesExporter.WorkspaceExportOptions;
						Action<int> displayProgressMethod = args[3] as Action<int>;
						try
						{
							if (!WorkspacesExporter.CancelExport)
							{
								if (displayProgressMethod != null)
								{
									displayProgressMethod(0);
								}

								Database.cPostGresDatabase currentDBObject = dBHelper.GetDB();

								if (currentDBObject != null)
								{
									WorkspacesExporter.ExportWorkspacesToXML(currentDBObject, workspaceExportDetails, sFilename, workspaceExportOptions, displayProgressMethod);
								}
							}

							if (!WorkspacesExporter.CancelExport)
							{
								e.Result = "1"; //// export was successful
							}
							else
							{
								e.Result = "2";
							}
						}
						catch(Exception ex)
						{
							e.Result = ex.Message;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps one message row onto an AnnotationMessageInfo, including sender text, send time and
		/// any attachment. When bMessageSource is true and message_source is 1, the text is first
		/// passed through ProcessMacroIris and written back into the row itself, so the caller's
		/// DataRow is changed.
		/// </summary>
		public AnnotationMessageInfo GetMessageFromDataRowForAnnotationID(DataRow row,bool bMessageSource=false)
		{
			AnnotationMessageInfo annotationMessage = new AnnotationMessageInfo();

			AXPlayerController mainPlayer = AXPlayerController.Instance();

			annotationMessage.messageID = Convert.ToInt32(row["message_id"]);
			annotationMessage.senderID = Convert.ToInt32(row["sender_id"]);

			if(bMessageSource && Convert.ToUInt16(row["message_source"])==1 && row["message_text"] !=null)
			{
				row["message_text"] = ImportReportAsAnnotationsHelper.ProcessMacroIris( mainPlayer,row["message_text"].ToString());
			}

			annotationMessage.message = row["message_text"].ToString();

			string sUsername1 = row["first_name"] != DBNull.Value ? row["first_name"]?.ToString() : string.Empty;

			string sUsername2 = row["last_name"] != DBNull.Value ? row["last_name"]?.ToString() : string.Empty;

			string sLoginName = row["login"] != DBNull.Value ? row["login"]?.ToString() : string.Empty;

			// The first and last names are joined and trimmed, and the login is added in angle
			// brackets. For example, first "A", last "B" and login "ab" give "A B <ab>", while
			// empty names with login "ab" give " <ab>".
			annotationMessage.msgSender = (sUsername1 + " " + sUsername2).Trim();

			if (!string.IsNullOrEmpty(sLoginName))
			{
				annotationMessage.msgSender = annotationMessage.msgSender + " <" + sLoginName + ">";
			}

			object tStamp = row["sent_time"];
			annotationMessage.timeStampUTC = Convert.ToDateTime(tStamp);
			annotationMessage.attachment = null;

			string sFilename = null;

			// An attachment is built only when the filename column holds a value; otherwise
			// attachment stays null.
			if (row["filename"] != DBNull.Value)
			{
				sFilename = row["filename"].ToString();

				int nAttachment_type = Convert.ToInt16(row["attachment_type"]);

				string sAttachmentProperties = null;

				if (row["attachment_properties"] != DBNull.Value)
				{
					sAttachmentProperties = row["attachment_properties"].ToString();
				}

				ImageSource thumbnail = null;
				byte[] imageBytes = null;

				// The thumbnail is stored as base64 text. An empty string leaves imageBytes null,
				// and that null is still passed to GetBitmapFromByteArray.
				if (row["attachment_thumbnail"] != DBNull.Value)
				{
					string thumbnail_text = row["attachment_thumbnail"].ToString();

					if ((thumbnail_text.Length > 0))
					{
						imageBytes = Convert.FromBase64String(thumbnail_text);
					}

					thumbnail = IXVELIO.Util.ImageHelper.GetBitmapFromByteArray(imageBytes);
				}

				string sAttachmentUploadedPath = null;

				// These checks compare with null rather than DBNull, so a database null here
				// becomes an empty string through DBNull's ToString.
				if (row["folder_location"] != null)
				{
					sAttachmentUploadedPath = row["folder_location"].ToString();
				}

				string sAttachmentFilename = null;

				if (row["attachment_downloaded_path"] != null)
				{
					sAttachmentFilename = row["attachment_downloaded_path"].ToString();
				}

				// The stored integer attachment_type is cast directly to the enum, so its values
				// must match the enum's numbering.
				annotationMessage.attachment = new ChatMessage.Attachments
				{
					MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION,
					ID = annotationMessage.messageID,
					Filename = sFilename,
					AttachmentType = (ChatMessage.Attachments.eAttachmentType)nAttachment_type,
					Properties = sAttachmentProperties,
					thumbnail = thumbnail,
					UploadedPath = sAttachmentUploadedPath,
					DownloadedPath = sAttachmentFilename
				};
			}

			return annotationMessage;
		}

		/// <summary>
		/// Lets the user pick one segment-data file and loads annotations from it with
		/// InsertAnnotationsByXMLFile. A reported failure is shown in a message box, but an
		/// exception is swallowed with no feedback.
		/// </summary>
		public void ImportAnnotationsAndSegmentDataFromXML()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.SetFilters(ApplicationSettings.Config.FileDialogFilters.SUPPORTED_SEGMENTDATA);
			openFileDialog.Multiselect = false;

			if (openFileDialog.ShowDialogWithoutException().GetValueOrDefault())
			{
				var appSettings = Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data;

				try
				{
					LoadAnnotationsXMLResults loadAnnotationsXMLResults = InsertAnnotationsByXMLFile(openFileDialog.FileName);

					if (!loadAnnotationsXMLResults.success)
					{
						MessageBox.Show(Application.Current.MainWindow, loadAnnotationsXMLResults.errorMessage, ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
				catch (Exception e1)
				{

				}
			}
		}


		/// <summary>
		/// Combines the short date and short time patterns of the instance manager's culture with a
		/// space. For en-US this gives "M/d/yyyy h:mm tt".
		/// </summary>
		public string DateTimeCurrentCultureFormatString
		{
			get
			{
				var ip = IXVELIO.ProgramPattern.Singleton<Applications.InstanceManager>.Instance;

				return ip.currentCulture.DateTimeFormat.ShortDatePattern + " " + ip.currentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

		//// refreshes thumbnails for each annotation - to be used when burnin color changes
		public void ForceRefreshAllAnnotationThumbnails()
		{
			// Does nothing unless the annotation list, the drawing object and its pending-ID list
			// all exist. Otherwise it clears cached thumbnails and both failure lists, queues
			// every annotation ID once, and asks for regeneration only when a project is open.
			if (annotations != null && annotationDrawing != null && annotationDrawing.AnnotationIDsRequireThumbnailUpdate != null)
			{
				foreach(Annotation annotation in annotations)
				{
					annotation.thumbnail = null;
				}

				m_FailedThumbnailAnnotationID.Clear();
				m_UnavailableThumbnailAnnotationID.Clear();

				annotationDrawing.AnnotationIDsRequireThumbnailUpdate.Clear();
				// Distinct keeps one queue entry per ID even when several annotations share the
				// same ID.
				annotationDrawing.AnnotationIDsRequireThumbnailUpdate.AddRange(annotations.Select(a => a.AnnotationID).Distinct());

				if (currentProject != null)
				{
					OnGenerateAnnotationThumbnails(new GenerateAnnotationThumbnailsEventArgs() { ProjectID = currentProject.ProjectID });
				}
			}
		}
		#endregion
	}
}
