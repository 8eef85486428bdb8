/*
 * Builds a text report of file properties for the player's current asset package and lets the user
 * save it. The constructor binds Save As and Close, then Prepare runs GetFilePropertiesContent on
 * a BackgroundWorker while isLoading is true. That method starts from the controller's
 * filePropertyList XML and adds an element extracted from the MXF dumps of the package's video,
 * audio and subtitle files. It pretty-prints the XML and appends the raw dump text. Save As stays
 * disabled until the worker completes, and then writes contentString to a UTF-8 text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.FileProperties;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;


using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Path = System.IO.Path;

using CommonControls.Code.MainPlayer.ApplicationSettings;

using System.IO;
using Microsoft.Win32;

namespace CommonControls.Controls.MainPlayer.Dialog.FileProperties { 
	public partial class FileProperties : INotifyPropertyChanged
	{
		/// <summary>
		/// Raises a notification only on a real change. Prepare sets it to true before the worker
		/// starts, and the completion handler clears it. SaveAs_CanExecute reads it.
		/// </summary>
		public bool isLoading
		{
			get => _isLoading;
			set
			{
				if (_isLoading == value) return;
				_isLoading = value;
				OnPropertyChanged("isLoading");
			}
		}
		bool _isLoading = false;
		/// <summary>
		/// Holds the finished report, assigned once at the end of the background work. The ordinal
		/// comparison skips the notification when the text is unchanged.
		/// </summary>
		public string contentString
		{
			get => _contentString;
			set
			{ 
				if (string.Equals(_contentString, value, StringComparison.Ordinal)) return;
				_contentString = value;
				OnPropertyChanged("contentString");
			}
		}
		string _contentString;
		/// <summary>
		/// Returns the directory of the first image sequence for image-sequence packages, and
		/// otherwise the path of the first video. Returns null when that list is empty. It gates
		/// report building and also supplies the base name for the save dialog.
		/// </summary>
		string videoFile
		{
			get
			{
				var controller = AXPlayerController.Instance();
				var assetPackage = controller.currentAssetPackage;

				if (assetPackage.isImageSequence)
				{
					var imageSequence = assetPackage.imageSequences.FirstOrDefault();
					if (imageSequence == null)
						return null;
					return imageSequence.dirPath;
				}
				else
				{
					var video = assetPackage.videos.FirstOrDefault();
					if (video == null)
						return null;
					return video.path;
				}
			}
		}

		string dashline = "";

		public FileProperties()
		{
			CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAs_Executed, SaveAs_CanExecute));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed));
			
			InitializeComponent();
			
			Prepare();
		}
		/// <summary>
		/// RunWorkerCompleted fires even when the work throws, so isLoading always returns to
		/// false. Any exception from the work ends up in e.Error, which is not read here.
		/// </summary>
		void Prepare()
		{
			isLoading = true;
			BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
			worker.DoWork += (sender, e) =>
			{
			    GetFilePropertiesContent();
			};
			worker.RunWorkerCompleted += (sender, e) =>
			{
				isLoading = false;
			};
			worker.RunWorkerAsync();
		}
		void GetFilePropertiesContent()
		{
			var controller = AXPlayerController.Instance();
			var assetPackage = controller.currentAssetPackage;
			
			// Without a first video or image sequence, contentString is never set and the dialog
			// stays empty.
			if (videoFile.IsNullOrEmpty()) return;
			
			var dumpContent = controller.filePropertyList;
			
			// Paths are gathered as videos first, then every audio of every channel in channel
			// order, then subtitles.
			var filePaths = new  List<string>();
			assetPackage.videos.ForEach((a) => 
            {
                filePaths.Add(a.path);    
            }); 
			assetPackage.audioChannels.ForEach((ac) => 
			{
				ac.audios.ForEach((a) => 
				{
					filePaths.Add(a.path);    
				});
			});
			assetPackage.subtitles.ForEach((a) => 
            {
                filePaths.Add(a.path);    
            });   
			// Files whose dump is empty are dropped. Each remaining dump is prefixed by four
			// newlines, the file path and two newlines, and the entries are joined with no
			// separator.
			string fileData = controller.mxfDumpManager
				.GetMXFDumpForFiles(filePaths)
				.Where(m => !m.dumpText.IsNullOrEmpty())
				.Select(m => Environment.NewLine.Repeat(4) + dashline + m.filePath + Environment.NewLine.Repeat(2) + m.dumpText)
				.sJoin("", "", "", "");
			
			var xmlExtracter = new CommonControls.Code.MainPlayer.MXFDumpManager.MXFDumpManager.AS11Extracter();
			string xmlData = xmlExtracter.Extract(fileData);
			
			// If dumpContent is not valid XML, it stays as the raw string and only the formatting
			// is skipped. If the extracted XML is malformed, it is dropped, but the base document
			// is still reformatted.
			try
			{			
				var xmlDoc = XDocument.Parse(dumpContent);
				if (!xmlData.IsNullOrEmpty())
				{
					try
					{
						var xmlElement = XElement.Parse(xmlData);
						xmlDoc.Root.Add(xmlElement);
					}
					catch (System.Exception)
					{
					}
				}
				// Re-serializes the document with tab indentation and no XML declaration,
				// replacing the unformatted text.
				StringBuilder sb = new StringBuilder();
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				settings.Indent = true;
				settings.IndentChars = "\t";
				using (System.Xml.XmlWriter wr = System.Xml.XmlWriter.Create(sb, settings))
				{
	        	    xmlDoc.Save(wr);
				}
				dumpContent = sb.ToString();
			}
			catch (System.Exception)
			{
			}
				
			
			// The report is the XML (formatted or raw) followed by the raw dump text.
			contentString = dumpContent + fileData;
		}
		/// <summary>
		/// Suggests the name of videoFile without its extension plus "_dump". A confirmed choice
		/// overwrites the file with contentString in UTF-8. Any result other than true, such as
		/// cancel, writes nothing.
		/// </summary>
		void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			var store = StateSettingsManager.Instance.data;
			
			SaveFileDialog diag = new SaveFileDialog();
	    	diag.FileName = Path.GetFileNameWithoutExtension(videoFile) + "_dump";
	    	diag.Filter = "Text (.txt)|*.txt|All files|*.*";
            var result = diag.ShowDialogWithoutException();
	    	if (result == true)
	    	{
                using (var sw = new StreamWriter(diag.FileName, false, System.Text.Encoding.UTF8))
	            {
	                sw.Write(contentString);
	            }
	    	}
        }
        void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

		/// <summary>
		/// Prevents saving a partial or empty report while the worker is still running.
		/// </summary>
		void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !isLoading;
        }
		/// <summary>
		/// Each resource key is created on first access and cached in its static field.
		/// </summary>
		public static System.Windows.ResourceKey RK_container
		{
			get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(FileProperties), "RK_container")); }
		}
		static System.Windows.ResourceKey _RK_container;
		
		public static System.Windows.ResourceKey RK_container_GENERIC
		{
			get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(FileProperties), "RK_container_GENERIC")); }
		}
		static System.Windows.ResourceKey _RK_container_GENERIC;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
