/*
 * A dialog that collects settings for a transcoded video export and passes them to the player's
 * transcodeVideoExportManager. The constructor seeds the save folder from app settings and the
 * output size from the player's frame size, and it registers the Export, Cancel and Browse
 * handlers. The first Loaded picks the first configured profile if none was set. Export checks the
 * fields that the selected profile type needs and then calls exportTranscodeVideo, while Cancel
 * and window closing both call CancelExport.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.TranscodeVideoExport;
using Microsoft.WindowsAPICodePack.Dialogs;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.TranscodeVideoExport
{
    /// <summary>
    /// Interaction logic for TranscodeVideoExport_Prompt.xaml
    /// </summary>
    public partial class TranscodeVideoExport_Prompt : RWindow, INotifyPropertyChanged
    {
    	public class Commands
    	{
    		/// <summary>
    		/// A command local to this window, bound to Export_Executed in the constructor.
    		/// </summary>
    		public static readonly RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(Commands));
    	}	
    	
    	public AXPlayerController axPlayerController
    	{
    		get { return axPlayerController_Value; }
    		set
    		{
    			// Assigning the current value raises no PropertyChanged. Every property below
    			// follows the same guard.
    			if (object.Equals(axPlayerController_Value, value)) return;
    			axPlayerController_Value = value;
    			OnPropertyChanged("axPlayerController");
    		}
    	}
    	private AXPlayerController axPlayerController_Value;
    	
    	public Action Callback_Generate
    	{
    		get { return Callback_Generate_Value; }
    		set
    		{
    			if (object.Equals(Callback_Generate_Value, value)) return;
    			Callback_Generate_Value = value;
    			OnPropertyChanged("Callback_Generate");
    		}
    	}
    	private Action Callback_Generate_Value;
    	
    	public Action Callback_GenerateWithoutLoudness
    	{
    		get { return Callback_GenerateWithoutLoudness_Value; }
    		set
    		{
    			if (object.Equals(Callback_GenerateWithoutLoudness_Value, value)) return;
    			Callback_GenerateWithoutLoudness_Value = value;
    			OnPropertyChanged("Callback_GenerateWithoutLoudness");
    		}
    	}
    	private Action Callback_GenerateWithoutLoudness_Value;
    	
    	public Action Callback_Cancel
    	{
    		get { return Callback_Cancel_Value; }
    		set
    		{
    			if (object.Equals(Callback_Cancel_Value, value)) return;
    			Callback_Cancel_Value = value;
    			OnPropertyChanged("Callback_Cancel");
    		}
    	}
    	private Action Callback_Cancel_Value;
    	
    	public TranscodeVideoExportManager.TranscodeVideoConfig.Profile SelectedProfile
    	{
    		get { return SelectedProfile_Value; }
    		set
    		{
    			if (object.Equals(SelectedProfile_Value, value)) return;
    			SelectedProfile_Value = value;
    			OnPropertyChanged("SelectedProfile");
    		}
    	}
    	private TranscodeVideoExportManager.TranscodeVideoConfig.Profile SelectedProfile_Value;

        /// <summary>
        /// Seeded from the player's FrameWidth. It is sent to the export only when
        /// UseOriginalVideoWidth is false.
        /// </summary>
        public int SpecifiedOutputVideoWidth
        {
            get { return SpecifiedOutputVideoWidth_Value; }
            set
            {
                if (SpecifiedOutputVideoWidth_Value == value) return;
                SpecifiedOutputVideoWidth_Value = value;
                OnPropertyChanged("SpecifiedOutputVideoWidth");
            }
        }
        private int SpecifiedOutputVideoWidth_Value;

        /// <summary>
        /// Will use the actual video size for transcode if this option is selected.
        /// For filter, can use the UseOriginalVideoWidth.
        /// </summary>
        public bool UseOriginalVideoWidth
        {
            get { return UseOriginalVideoWidth_Value; }
            set
            {
                if (UseOriginalVideoWidth_Value == value) return;
                UseOriginalVideoWidth_Value = value;
                OnPropertyChanged("UseOriginalVideoWidth");
            }
        }
        /// <summary>
        /// Starts true, so exports keep the source size until the user opts out.
        /// </summary>
        private bool UseOriginalVideoWidth_Value = true;



        public int SpecifiedOutputVideoHeight
        {
            get { return SpecifiedOutputVideoHeight_Value; }
            set
            {
                if (SpecifiedOutputVideoHeight_Value == value) return;
                SpecifiedOutputVideoHeight_Value = value;
                OnPropertyChanged("SpecifiedOutputVideoHeight");
            }
        }
        private int SpecifiedOutputVideoHeight_Value;

        /// <summary>
        /// Will use the actual video size for transcode if this option is selected.
        /// For filter, can use the UseOriginalVideoHeight.
        /// </summary>
        public bool UseOriginalVideoHeight
        {
            get { return UseOriginalVideoHeight_Value; }
            set
            {
                if (UseOriginalVideoHeight_Value == value) return;
                UseOriginalVideoHeight_Value = value;
                OnPropertyChanged("UseOriginalVideoHeight");
            }
        }
        private bool UseOriginalVideoHeight_Value = true;

        public string SaveLocation
        {
            get { return SaveLocation_Value; }
            set
            {
                // The comparison is ordinal and case-sensitive, so a path differing only in letter
                // case still counts as a change and notifies.
                if (string.Equals(SaveLocation_Value, value, StringComparison.Ordinal)) return;
                SaveLocation_Value = value;
                OnPropertyChanged("SaveLocation");
            }
        }
        private string SaveLocation_Value;

        public string SaveFilename
        {
            get { return SaveFilename_Value; }
            set
            {
                if (string.Equals(SaveFilename_Value, value, StringComparison.Ordinal)) return;
                SaveFilename_Value = value;
                OnPropertyChanged("SaveFilename");
            }
        }
        private string SaveFilename_Value;






        public string SRTurl
        {
            get { return SRTurl_Value; }
            set
            {
                if (string.Equals(SRTurl_Value, value, StringComparison.Ordinal)) return;
                SRTurl_Value = value;
                OnPropertyChanged("SRTurl");
            }
        }
        /// <summary>
        /// The default SRT target. It is passed to every export whatever the profile type.
        /// </summary>
        private string SRTurl_Value = "srt://localhost:5000?mode=listener";


        /// <summary>
        /// Values are assigned before InitializeComponent, so the controls built from XAML start
        /// from them. The controller must be non-null, because FrameWidth is read from it directly.
        /// </summary>
        public TranscodeVideoExport_Prompt(AXPlayerController inAXPlayerController)
    	{
    		axPlayerController = inAXPlayerController;
            AppSettings currentAppSettings = AppSettingsManager.Instance.data;

            // Restores the folder last chosen through Browse.
            SaveLocation = currentAppSettings.exportTranscodeVideo.lastSaveLocation;

            SpecifiedOutputVideoWidth = axPlayerController.FrameWidth;
            SpecifiedOutputVideoHeight = axPlayerController.FrameHeight;

            this.CommandBindings.Add(new CommandBinding(Commands.Export, Export_Executed));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Browse, Browse_Executed));
            this.Loaded += TranscodeVideoExport_Prompt_Loaded;
            this.Closing += TranscodeVideoExport_Prompt_Closing;

            InitializeComponent();
    	}

        /// <summary>
        /// Closing by any route stops a running export, including the Close call in
        /// Cancel_Executed.
        /// </summary>
        private void TranscodeVideoExport_Prompt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            axPlayerController.transcodeVideoExportManager.CancelExport();
        }

        private void TranscodeVideoExport_Prompt_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches straight away, so the profile default is applied only on the first load.
            this.Loaded -= TranscodeVideoExport_Prompt_Loaded;

            if (SelectedProfile == null)
            {
                // A profile set before loading is kept. Otherwise the first configured profile is
                // used, or null if the chain yields none, in which case Export does nothing.
                SelectedProfile = axPlayerController?.transcodeVideoExportManager?.transcodeVideoConfig?.Profiles?.FirstOrDefault();
            }
        }

        private void Export_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedProfile == null)
            {
                return;
            }

            string errorMessage = null;

            // Checks depend on the profile type: Default needs an existing folder and a file name,
            // and SRT needs a URL. Any other type passes unchecked. The first failing check is
            // shown in a message box and nothing is exported.
            if (SelectedProfile.Type == TranscodeVideoExportManager.TranscodeVideoConfig.Profile.ProfileType.Default)
            {
                if (StringExtensions.IsNullOrEmpty(SaveLocation, true))
                {
                    errorMessage = "Please enter save location";
                }
                else if (!Directory.Exists(SaveLocation))
                {
                    errorMessage = "Save location does not exist";
                }
                else if (StringExtensions.IsNullOrEmpty(SaveFilename, true))
                {
                    errorMessage = "Please enter save file name";
                }
            }
            else if (SelectedProfile.Type == TranscodeVideoExportManager.TranscodeVideoConfig.Profile.ProfileType.SRT)
            {
                if (StringExtensions.IsNullOrEmpty(SRTurl, true))
                {
                    errorMessage = "Please enter SRT url";
                }
            }

            if (!StringExtensions.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(this, errorMessage, "Export Transcode Video");
                return;
            }

            // Null tells the manager to keep the source size. With UseOriginalVideoWidth false and
            // width 1280, but UseOriginalVideoHeight true, the call receives 1280 and null.
            int? customVideoWidth = UseOriginalVideoWidth ? null : (int?)SpecifiedOutputVideoWidth;
            int? customVideoHeight = UseOriginalVideoHeight ? null : (int?)SpecifiedOutputVideoHeight;

            // Location, filename and URL are all passed together, and the window stays open after
            // the call.
            axPlayerController.transcodeVideoExportManager.exportTranscodeVideo(SelectedProfile, customVideoWidth, customVideoHeight, SaveLocation, SaveFilename, SRTurl);
        }

        /// <summary>
        /// Opens a folder picker that starts at SaveLocation when that folder exists. A confirmed
        /// choice updates SaveLocation and is written to app settings at once, so the next prompt
        /// starts there.
        /// </summary>
        private void Browse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();

            if (Directory.Exists(SaveLocation))
            {
                dialog.InitialDirectory = SaveLocation;
            }

            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                string selectedFolder = dialog.FileName;
                SaveLocation = selectedFolder;

                AppSettings currentAppSettings = AppSettingsManager.Instance.data;
                currentAppSettings.exportTranscodeVideo.lastSaveLocation = SaveLocation;
                currentAppSettings.Save();
            }
        }

        /// <summary>
        /// Cancels the export, closes the window and then runs Callback_Cancel. Close raises
        /// Closing, so CancelExport runs a second time through the Closing handler.
        /// </summary>
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.transcodeVideoExportManager.CancelExport();
            Close();
            Callback_Cancel?.Invoke();
        }







        #region "INotifyPropertyChanged"

        /// <summary>
        /// The field: target puts the attribute on the event's backing delegate, which keeps
        /// subscribers out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local, so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
