/*
 * Hosts a web page inside a WinForms WebBrowser and bridges it to the player. The start URL comes
 * from the MetaFarmManager settings and is loaded only while the user is logged in, with progress
 * shown through the state property. A cookie is fetched by requesting the page URL with user_id
 * and project_id query values, then stored through WinINet so the browser sends it. Page script
 * calls a COM-visible ScriptInterface to download files, open local or UNC paths, and select or
 * open projects and annotations. Each download goes to a temp file, and a save-as dialog runs
 * alongside it; whichever of "path chosen" and "download finished" happens last copies the file
 * and opens it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;
using System.Web;
using CommonControls.Code.MainPlayer.AnnotationProject;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Browser.ExWebBrowser;
using System.Net;
using System.Windows.Forms.Integration;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.IO;
using Microsoft.Win32;
using System.Net.Mime;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace CommonControls.Controls.MainPlayer.DorsaDexFarm
{
	public partial class DorsaDexFarm : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared player controller. Its annotations object supplies the workspace IDs and opens
		/// projects, and Load plays a file.
		/// </summary>
		private AXPlayerController axPlayerController = AXPlayerController.Instance();
		/// <summary>
		/// Supplies the login state, the logged-in user and the ID-with-GUID encoding used in the
		/// cookie query and for IDs received from the page.
		/// </summary>
		private AnnotationProjectManager apm = Singleton<AnnotationProjectManager>.Instance;

		/// <summary>
		/// The one download the control treats as active. DownloadClearUp resets it to null when
		/// its own record is cleared, which lets the next DownloadFile start without a prompt.
		/// </summary>
		private DownloadingProcess _downloadingProcess;
		public DownloadingProcess downloadingProcess
		{
			get
			{
				return _downloadingProcess;
			}
			set
			{
				if (Equals(_downloadingProcess, value))
					return;

				_downloadingProcess = value;

				OnPropertyChanged("downloadingProcess");
			}
		}

		/// <summary>
		/// Record for one download: temp file, source URI, target path, progress and the flags that
		/// together decide when FinishDownloading may copy.
		/// </summary>
		public class DownloadingProcess : INotifyPropertyChanged
		{
			private WebClient _downloadClient;
			public WebClient downloadClient
			{
				get
				{
					return _downloadClient;
				}
				set
				{
					if (Equals(_downloadClient, value))
						return;

					_downloadClient = value;

					OnPropertyChanged("downloadClient");
				}
			}

			private string _filename;
			public string filename
			{
				get
				{
					return _filename;
				}
				set
				{
					if (string.Equals(_filename, value, StringComparison.Ordinal))
						return;

					_filename = value;

					OnPropertyChanged("filename");
				}
			}

			private string _saveFilePath;
			public string saveFilePath
			{
				get
				{
					return _saveFilePath;
				}
				set
				{
					if (string.Equals(_saveFilePath, value, StringComparison.Ordinal))
						return;

					_saveFilePath = value;

					OnPropertyChanged("saveFilePath");
				}
			}

			private int _progressInPercent;
			public int progressInPercent
			{
				get
				{
					return _progressInPercent;
				}
				set
				{
					if (_progressInPercent == value)
						return;

					_progressInPercent = value;

					OnPropertyChanged("progressInPercent");
				}
			}

			private string _tmpFilepath;
			public string tmpFilepath
			{
				get
				{
					return _tmpFilepath;
				}
				set
				{
					if (string.Equals(_tmpFilepath, value, StringComparison.Ordinal))
						return;

					_tmpFilepath = value;

					OnPropertyChanged("tmpFilepath");
				}
			}

			private Uri _downloadFilepath;
			public Uri downloadFilepath
			{
				get
				{
					return _downloadFilepath;
				}
				set
				{
					if (Equals(_downloadFilepath, value))
						return;

					_downloadFilepath = value;

					OnPropertyChanged("downloadFilepath");
				}
			}

			/// <summary>
			/// Null means the dialog has not been shown yet. It is set to false just before the
			/// dialog opens, then to the dialog's outcome, so later calls reuse the answer.
			/// </summary>
			private bool? _saveAsDialogResult;
			public bool? saveAsDialogResult
			{
				get
				{
					return _saveAsDialogResult;
				}
				set
				{
					if (Equals(_saveAsDialogResult, value))
						return;

					_saveAsDialogResult = value;

					OnPropertyChanged("saveAsDialogResult");
				}
			}

			/// <summary>
			/// Set only by WebClient_DownloadFileCompleted, on success for the active download.
			/// FinishDownloading will not copy the file until it is true.
			/// </summary>
			private bool _downloadFinished;
			public bool downloadFinished
			{
				get
				{
					return _downloadFinished;
				}
				set
				{
					if (_downloadFinished == value)
						return;

					_downloadFinished = value;

					OnPropertyChanged("downloadFinished");
				}
			}

			private bool _saveAsDialogShowing;
			public bool saveAsDialogShowing
			{
				get
				{
					return _saveAsDialogShowing;
				}
				set
				{
					if (_saveAsDialogShowing == value)
						return;

					_saveAsDialogShowing = value;

					OnPropertyChanged("saveAsDialogShowing");
				}
			}


			#region INotifyPropertyChanged
			[NonSerialized]
			private PropertyChangedEventHandler _propertyChanged;
			/// <summary>
			/// Lock-free subscribe: the combined delegate is written only if the field still holds
			/// the value read, otherwise the loop retries with the newer value.
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged
			{
				add
				{
					PropertyChangedEventHandler handler = _propertyChanged;

					PropertyChangedEventHandler assumedHandler;
					do
					{
						assumedHandler = handler;
						PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumedHandler, value);
						handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumedHandler);
					} while (handler != assumedHandler);
				}
				remove
				{
					PropertyChangedEventHandler handler = _propertyChanged;

					PropertyChangedEventHandler assumedHandler;
					do
					{
						assumedHandler = handler;
						PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(assumedHandler, value);
						handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumedHandler);
					} while (handler != assumedHandler);
				}
			}

			public virtual void OnPropertyChanged(string propertyName)
			{
				// Reading the field into a local means a concurrent unsubscribe that sets it to
				// null between the check and the call cannot cause a null invocation.
				var handler = _propertyChanged;

				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion
		}

		/// <summary>
		/// Event handlers only receive the sending WebClient, so they find their record here. A
		/// client cancelled by a newer download stays in this map until its cancelled completion
		/// calls DownloadClearUp.
		/// </summary>
		private Dictionary<WebClient, DownloadingProcess> downloadingProcessPool = new Dictionary<WebClient, DownloadingProcess>();

		private MetaFarmManager mfm = Singleton<MetaFarmManager>.Instance;



		private State _state;
		public State state
		{
			get
			{
				return _state;
			}
			set
			{
				// handle set same value
				if (_state == value)
					return;

				_state = value;

				OnPropertyChanged("state");
			}
		}

		/// <summary>
		/// PENDING is set at construction, NOT_LOGIN on logout, URL_NOT_CONFIGURED_YET when the
		/// base URL is empty, LOADING after Navigate and READY after the first Navigated event.
		/// </summary>
		public enum State
		{
			PENDING = 0,
			NOT_LOGIN = 1,
			URL_NOT_CONFIGURED_YET = 2,
			NO_WORKSPACES_CONTAIN_PROJECT = 3,
			LOADING = 4, 
			READY = 5,
		}


		/// <summary>
		/// Encoded into the project_id query of the cookie request; when null or empty, the literal
		/// "NA" is sent instead.
		/// </summary>
		List<int> workspaceIDsContainProject;

		public DorsaDexFarm()
		{
			// set initial state
			state = State.PENDING;

			// Must exist before it is assigned as ObjectForScripting below.
			scriptInterface = new ScriptInterface(this);

			apm.PropertyChanged += Apm_PropertyChanged;
			if (apm.IsLogin)
				workspaceIDsContainProject = axPlayerController.annotations.workspacesListContainingProjects;
			else
				state = State.NOT_LOGIN;

			GetBaseURLFromMetaFarmSettings();

			InitializeComponent();

			wbDorsaDex.ScriptErrorsSuppressed = true;
			// Makes ScriptInterface's public methods callable from page script as window.external.
			wbDorsaDex.ObjectForScripting = scriptInterface;
			wbDorsaDex.DocumentCompleted += WbDorsaDex_DocumentCompleted;




			mfm.PropertyChanged += Mfm_PropertyChanged;

			axPlayerController.annotations.WorkspaceIDsUpdatedEvent += Annotations_WorkspaceIDsUpdatedEvent;

			// UpdateBrowserCookie is async void, so SetBrowserUrl runs without waiting. The first
			// navigation can therefore start before the cookie has been stored.
			UpdateBrowserCookie();



			SetBrowserUrl();
		}

		/// <summary>
		/// Only a logout changes state here; logging in again does not navigate from this handler.
		/// </summary>
		void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsLogin" && !apm.IsLogin)
			{
				state = State.NOT_LOGIN;
			}
		}

		/// <summary>
		/// Refreshes the cookie with the new project list but does not re-navigate the browser.
		/// </summary>
		private void Annotations_WorkspaceIDsUpdatedEvent(object sender, Code.MainPlayer.Data.Annotations.WorkspaceIDsUpdatedEventArgs e)
		{
			workspaceIDsContainProject = e.workspaceIds;

			UpdateBrowserCookie();
		}

		/// <summary>
		/// Returns without touching state when the browser is missing or nobody is logged in. A
		/// null or empty base URL sets URL_NOT_CONFIGURED_YET.
		/// </summary>
		private void SetBrowserUrl()
		{
			if (wbDorsaDex == null)
				return;
			if (!Singleton<AnnotationProjectManager>.Instance.IsLogin)
				return;

			string url = metafarmBaseUrl;

			// error handle
			if (url.IsNullOrEmpty())
			{
				state = State.URL_NOT_CONFIGURED_YET;
				return;
			}

			try
			{
				state = State.LOADING;

				wbDorsaDex.Navigate(url);
				// Detaching before attaching keeps at most one Navigated subscription when this
				// runs again, for example after a settings change.
				wbDorsaDex.Navigated -= WbDorsaDex_Navigated;
				wbDorsaDex.Navigated += WbDorsaDex_Navigated;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Detaches itself so only the first navigation after SetBrowserUrl sets READY; later
		/// in-page navigations leave state alone.
		/// </summary>
		void WbDorsaDex_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
		{
			wbDorsaDex.Navigated -= WbDorsaDex_Navigated;

			state = State.READY;
		}






		private async Task DoUpdateBrowserCookie()
		{
			try
			{
				// IMPORTANT: resolve uri from full qualified origin under the same domain name, and set cookie on that resolved origin.

				// retrieve signature cookie, and set it on the browser control
				string examinedUrl = "";

				if (wbDorsaDex.Url != null)
					examinedUrl = wbDorsaDex.Url.ToString();

				if (examinedUrl.IsNullOrEmpty())
					examinedUrl = metafarmBaseUrl;

				UriBuilder uriBuilder = new UriBuilder(examinedUrl);
				NameValueCollection parsedQueryString = HttpUtility.ParseQueryString(uriBuilder.Query);

				int userId = apm.loggedInUser.ID;
				string examinedUserId = apm.GetIDwithSystemGUID(userId);

				List<int> relevantProjectIDs = workspaceIDsContainProject;
				string examinedProjectIds = "NA";
				if (!relevantProjectIDs.IsNullOrEmpty())
					examinedProjectIds = relevantProjectIDs.Select(w => apm.GetIDwithSystemGUID(w)).sJoin(",");

				parsedQueryString["user_id"] = examinedUserId;
				parsedQueryString["project_id"] = examinedProjectIds;
				// Assigning through the indexer replaces existing keys, so repeated updates never
				// duplicate user_id or project_id.
				uriBuilder.Query = parsedQueryString.ToString();

				Uri uri = uriBuilder.Uri;

				HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
				string cookie;
				using (WebResponse response = await webRequest.GetResponseAsync())
					cookie = response.Headers[HttpResponseHeader.SetCookie];

				// A null cookie name means the name=value pair is taken from the header text
				// itself. The WebBrowser control reads cookies from this WinINet store.
				InternetSetCookie(uri.ToString(), null, cookie);
			}
			catch
			{

			}
		}




		/// <summary>
		/// Fire-and-forget wrapper for the constructor and event handlers; DoUpdateBrowserCookie
		/// already catches all exceptions.
		/// </summary>
		private async void UpdateBrowserCookie()
		{
			if (wbDorsaDex == null)
				return;
			if (!Singleton<AnnotationProjectManager>.Instance.IsLogin)
				return;

			await DoUpdateBrowserCookie();
		}







		string metafarmBaseUrl;

		/// <summary>
		/// Sets the URL to null when the settings are absent, which SetBrowserUrl reports as not
		/// configured.
		/// </summary>
		private void GetBaseURLFromMetaFarmSettings()
		{
			if (mfm.settings != null)
			{
				metafarmBaseUrl = mfm.settings.WebGUI_startPagePath;
			}
			else
			{
				metafarmBaseUrl = null;
			}
		}


		/// <summary>
		/// When the settings object is replaced, the URL is read again and the browser navigates
		/// again; the cookie is not refreshed here.
		/// </summary>
		private void Mfm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "settings")
			{
				GetBaseURLFromMetaFarmSettings();
				SetBrowserUrl();
			}
		}

		private void WbDorsaDex_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
		}

		[DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);



		/// <summary>
		/// Object exposed to page script; each method forwards to the owning control. ComVisible is
		/// required for the browser to expose it.
		/// </summary>
		[ComVisible(true)]
		public class ScriptInterface
		{
			DorsaDexFarm dorsaDexFarm;
			public ScriptInterface(DorsaDexFarm dorsaDexFarm)
			{
				this.dorsaDexFarm = dorsaDexFarm;
			}

			public void DownloadFile(string path, string filename = null)
			{
				dorsaDexFarm.DownloadFile(path, filename);
			}

			public bool OpenUNCPath(string path)
			{
				return dorsaDexFarm.OpenUNCPath(path);
			}

			public void SelectProject(int projectID, int workspaceID)
			{
				dorsaDexFarm.SelectProject(projectID, workspaceID);
			}

			/// <summary>
			/// The ID arrives as a GUID-qualified string and is parsed by
			/// OpenProjectByProjectMemberAssetPackageID.
			/// </summary>
			public void OpenProjectByProjectMemberAssetPackageID(string metaFarmFileID)
			{
				dorsaDexFarm.OpenProjectByProjectMemberAssetPackageID(metaFarmFileID);
			}


			public void OpenProject(int projectID)
			{
				dorsaDexFarm.OpenProject(projectID);
			}

			public void OpenProjectAnnotation(long annotationID)
			{
				dorsaDexFarm.OpenProjectAnnotation(annotationID);
			}
		}

		ScriptInterface scriptInterface;


		




		public bool OpenUNCPath(string path)
		{
			Uri uri = null;

			try
			{
				uri = new Uri(path);
			}
			catch (Exception)
			{
				MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_OpenUNCPath_NotValidPath_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			path = uri.LocalPath;

			if (!System.IO.File.Exists(path))
			{
				MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_OpenUNCPath_FileNotAccessible_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			if (!Config.FileDialogFilters.IS_SUPPORTED_OPENABLE_FILES(path))
			{
				if (MessageBox.Show(string.Format(CommonControls.resources.Strings.ReallyOpenFileAfterDownload, path), CommonControls.resources.Strings.ReallyOpenFile, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				{
					return false;
				}
				try
				{
					System.Diagnostics.Process.Start(path);
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
			{
				PlayFile(path);
			}

			return true;
		}

		private Uri GetDownloadPath(string path)
		{
			Uri uri = null;
			try
			{
				uri = new Uri(path);
			}
			catch
			{
				try
				{
					// assume url without leading hostmachine and protocol-scheme
					Uri refer = new Uri(new UriBuilder(wbDorsaDex.Url).ToString());
					path = refer.GetLeftPart(UriPartial.Authority) + path;
					uri = new Uri(path);
				}
				catch
				{
				}
			}

			return uri;
		}


		/// <summary>
		/// Takes the filename from the argument or from the path's last segment, then URL-decodes
		/// it, so "My%20Clip.mp4" becomes "My Clip.mp4". If a download is active, answering No
		/// keeps it; answering Yes cancels it, and its cancelled completion later removes it from
		/// the pool. A fresh temp file then receives the new download.
		/// </summary>
		public void DownloadFile(string path, string filename = null)
		{
			// ensure there is a filename specified for downloading
			if (filename.IsNullOrEmpty())
				filename = Path.GetFileName(path);
			else
				filename = Path.GetFileName(filename);

			// decode the url-encoded filename
			filename = WebUtility.UrlDecode(filename);

			// ensure downloading url is well qualified
			Uri downloadUri = GetDownloadPath(path);

			if (downloadUri == null)
			{
				MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// ensure there is no other download progress ongoing
			if (downloadingProcess != null)
			{
				MessageBoxResult downloadOrNot = MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_PreviousDownloadFound_PromptMessageBoxContent, CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_NotValidPath_MessgeBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);

				if (downloadOrNot == MessageBoxResult.No)
					return;

				downloadingProcess.downloadClient.CancelAsync();
			}




			downloadingProcess = new DownloadingProcess
			{
				filename = Path.GetFileName(filename),
				tmpFilepath = System.IO.Path.GetTempFileName(),
				downloadFilepath = downloadUri,
			};

			WebClient downloadClient = new WebClient();
			downloadClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
			downloadClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
			downloadClient.DownloadFileAsync(downloadUri, downloadingProcess.tmpFilepath);

			downloadingProcess.downloadClient = downloadClient;
			// Handlers look up the record by sender. OpenDownloadSaveAsDialog and DownloadClearUp
			// do nothing for a client that is not in the pool.
			downloadingProcessPool.Add(downloadClient, downloadingProcess);
		}

		/// <summary>
		/// Called on every progress event and on completion, but shows the dialog at most once per
		/// record and otherwise returns the cached answer. The default name comes from
		/// Content-Disposition, else from the URI. "report.pdf" yields a default "*.pdf" filter
		/// ahead of "*.*". Accepting stores the path and copies at once if the download has already
		/// finished. Cancelling stops the download and deletes the temp file.
		/// </summary>
		private bool OpenDownloadSaveAsDialog(WebClient downloadClient)
		{
			if (!downloadingProcessPool.ContainsKey(downloadClient))
				return false;

			var downloadingProcess = downloadingProcessPool[downloadClient];

			// only one save as interface 
			if (downloadingProcess.saveAsDialogResult != null)
				return (bool)downloadingProcess.saveAsDialogResult;

			if (!downloadingProcess.saveFilePath.IsNullOrEmpty())
				return true;


			// get file name from remote content disposition info
			string filename = downloadClient.ResponseHeaders["Content-Disposition"];
			string downloadDefaultFilename = System.IO.Path.GetFileName(downloadingProcess.downloadFilepath.ToString());

			if (filename != null)
			{
				ContentDisposition contentDisposition = new ContentDisposition(filename);
				if (!contentDisposition.FileName.IsNullOrEmpty())
					downloadDefaultFilename = contentDisposition.FileName;
			}


			//get extension before GetExtension according https://msdn.microsoft.com/en-us/library/system.io.path.getextension(v=vs.110).aspx Remarks.
			string savedExt = Path.GetExtension(downloadDefaultFilename);
			// set save dialog with context-based suggestion for filename
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			var saveFilters = new List<IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter>
			{
				new IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter
				{
					description = "*.*",
					exts = new List<string> {".*"},
					isDefault = false,
				},
			};

			if (!savedExt.IsNullOrEmpty())
				saveFilters.Insert(0, new IXVELIO.DataTypeHandle.FileDialogExtensions.FD_Filter
				{
					description = "*" + savedExt,
					exts = new List<string> { savedExt },
					isDefault = true,
				});

			saveFileDialog.SetFilters(saveFilters);
			saveFileDialog.FileName = downloadDefaultFilename;

			bool dialogResult = false;
			// Any re-entrant call made while the modal dialog is open, such as another progress or
			// completion event, sees false and returns without opening a second dialog.
			downloadingProcess.saveAsDialogResult = false;
			if (saveFileDialog.ShowDialogWithoutException().GetValueOrDefault())
			{
				downloadingProcess.saveFilePath = saveFileDialog.FileName;

				// later case: save file path set before finish downloading job
				if (downloadingProcess.downloadFinished)
				{
					// Completion arrived while the dialog was open and returned the cached false,
					// so the copy has to happen here.
					FinishDownloading(downloadClient);
				}

				dialogResult = true;
			}
			else
			{
				// if not downloaded, cancel the downloading
				if (!downloadingProcess.downloadFinished)
				{
					downloadClient.CancelAsync();
					DownloadClearUp(downloadClient);
				}
				else
					DownloadClearUp(downloadClient);
			}

			downloadingProcess.saveAsDialogResult = dialogResult;

			return dialogResult;
		}

		private void WebClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			if (downloadingProcess == null)
				return;

			// Progress is recorded on the active record. The dialog opens on the first progress
			// event, so the user picks a target while the download continues.
			downloadingProcess.progressInPercent = e.ProgressPercentage;

			// not allow save as interface popup until there is any file chunk re-fetched
			var downloadClient = sender as WebClient;

			OpenDownloadSaveAsDialog(downloadClient);
		}

		/// <summary>
		/// Deletes the temp file, ignoring errors, and removes the pool entry. It also clears the
		/// active download if this record is that download. Repeat calls for the same client are
		/// no-ops.
		/// </summary>
		private void DownloadClearUp(WebClient downloadClient)
		{
			if (!downloadingProcessPool.ContainsKey(downloadClient))
				return;

			var downloadingProcess = downloadingProcessPool[downloadClient];

			try
			{
				File.Delete(downloadingProcess.tmpFilepath);
			}
			catch { }

			downloadingProcessPool.Remove(downloadClient);

			if (downloadingProcess == this.downloadingProcess)
			{
				this.downloadingProcess = null;
			}
		}

		/// <summary>
		/// Runs only when a target path exists and the download has finished. The copy overwrites
		/// the target. Clean-up happens before opening the file, so the temp file is gone and a new
		/// download can start even while the opened file is loading.
		/// </summary>
		private void FinishDownloading(WebClient downloadClient)
		{
			if (!downloadingProcessPool.ContainsKey(downloadClient))
				return;
			var downloadingProcess = downloadingProcessPool[downloadClient];


			if (!downloadingProcess.downloadFinished)
				return;

			File.Copy(downloadingProcess.tmpFilepath, downloadingProcess.saveFilePath, true);
			string savedFilename = downloadingProcess.saveFilePath;

			DownloadClearUp(downloadClient);

			if (!Config.FileDialogFilters.IS_SUPPORTED_OPENABLE_FILES(savedFilename))
			{
				MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Completed_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Completed_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);

				try
				{
					System.Diagnostics.Process.Start(savedFilename);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Completed_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Completed_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
				PlayFile(savedFilename);
			}

		}

		/// <summary>
		/// A cancelled download is cleaned up silently. Errors always clean up, but the message
		/// appears only for the active download. On success the finished flag is set and the dialog
		/// is reused or shown. If the dialog first opens here and is accepted, it copies the file
		/// itself, so the FinishDownloading call below finds no pool entry and returns.
		/// </summary>
		private void WebClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			var downloadClient = sender as WebClient;
			// canceled
			if (e.Cancelled)
			{
				DownloadClearUp(downloadClient);
				return;
			}

			bool downloadingProcessForCurrentDownloadClient = false;

			if (downloadingProcess != null && downloadingProcess.downloadClient == downloadClient)
			{
				downloadingProcessForCurrentDownloadClient = true;
			}

			// error handle
			if (e.Error != null)
			{
				DownloadClearUp(downloadClient);

				if (downloadingProcessForCurrentDownloadClient)
					MessageBox.Show(CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Fail_MessgeBoxContent, CommonControls.resources.Strings.DorsaDexFarm_DownloadFile_Fail_MessgeBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);

				return;
			}

			if (!downloadingProcessForCurrentDownloadClient)
				return;

			downloadingProcess.downloadFinished = true;

			// if this is not called at downloadprogresschanged, do it.
			if (!downloadingProcess.saveAsDialogShowing)
			{
				// try to trigger the save as dialog again
				if (!OpenDownloadSaveAsDialog(downloadClient))
				{
					return;
				}

				FinishDownloading(downloadClient);
			}
		}





		/// <summary>
		/// When a user is logged in, the file is wrapped in a temporary "New Project" workspace,
		/// and loading happens only if that workspace got an ID other than -1. Without a user, the
		/// file is loaded directly.
		/// </summary>
		private void PlayFile(string path)
		{
			AssetPackage specificAssetPackage = axPlayerController.CreateAssetPackageForSingleFile(path);
			if (axPlayerController.annotations.loggedInUser != null)
			{
				int workspaceID = axPlayerController.annotations.CreateWorkspace("New Project", null, specificAssetPackage, PersonalProjectDetails.PROJECT_STATUS.TEMPORARY).IDs.workspaceID;
				if (workspaceID != -1)
					axPlayerController.Load(specificAssetPackage);
			}
			else
				axPlayerController.Load(specificAssetPackage);
		}

		public void SelectProject(int workspaceID, int projectID)
		{
			apm.ToSelectProject(workspaceID, projectID);
		}

		/// <summary>
		/// A string that does not parse to an ID is ignored. Exceptions are swallowed so page
		/// script never receives an error from this call.
		/// </summary>
		public void OpenProjectByProjectMemberAssetPackageID(string metaFarmFileID)
		{
			Code.MainPlayer.Data.Annotations annotations = AXPlayerController.Instance().annotations;

			try
			{
				long? fileID = apm.ParseIDfromIDwithSystemGUID(metaFarmFileID);
				if (fileID == null)
					return;

				annotations.OpenProjectByProjectMemberAssetPackageID((long)fileID);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Exceptions from opening are swallowed, so a failed open has no visible effect.
		/// </summary>
		public void OpenProject(int projectID)
		{
			Code.MainPlayer.Data.Annotations annotations = AXPlayerController.Instance().annotations;

			try
			{
				annotations.OpenProject(projectID);
			}
			catch (Exception)
			{
			}
		}

		public void OpenProjectAnnotation(long annotationID)
		{
			Code.MainPlayer.Data.Annotations annotations = AXPlayerController.Instance().annotations;

			try
			{
				annotations.OpenProjectAndGotoPosition(annotationID);
			}
			catch (Exception)
			{
			}
		}


		#region INotifyPropertyChanged
		/// <summary>
		/// Same lock-free subscription as DownloadingProcess; the state and downloadingProcess
		/// setters raise change events through OnPropertyChanged.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler handler = _propertyChanged;

				PropertyChangedEventHandler assumedHandler;
				do
				{
					assumedHandler = handler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumedHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
			remove
			{
				PropertyChangedEventHandler handler = _propertyChanged;

				PropertyChangedEventHandler assumedHandler;
				do
				{
					assumedHandler = handler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(assumedHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = _propertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
