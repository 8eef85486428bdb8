/*
 * Manages exporting the loaded media through the player's transcode export. At construction it
 * reads export profiles from a config.ini in the application's Export folder. Export is offered
 * only when the license type is QCManager and at least one [Profile:...] header was found.
 * canExportTranscodeVideo also needs the player to be loaded, and it is re-announced whenever the
 * player's isLoaded changes. An export starts a native job, and a background task then polls its
 * status. The status, progress and errors are published through a fresh ExportingJob object that
 * the UI observes, and CancelExport stops it.
 */
using static CommonClass.Applications.Products;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CommonControls.Code.MainPlayer.TranscodeVideoExport
{
    public class TranscodeVideoExportManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Multiline mode lets ^ match at every line start. The lazy capture stops at the first
        /// ']', so "[Profile:HD SRT]" yields "HD SRT".
        /// </summary>
        public static Regex iniConfigRegex = new Regex(@"^\[Profile:(?<profile_name>.+?)\]", RegexOptions.Multiline);

        public class TranscodeVideoConfig : ObjectWithApplyDefaultValue
        {
            public class Profile : ObjectWithApplyDefaultValue
            {
                public enum ProfileType
                {
                    Default,
                    SRT
                }

                private string _name;
                private ProfileType _type;

                public string Name
                { get => _name; set { if (string.Equals(_name, value))return; _name = value; OnPropertyChanged("Name"); } }
                public ProfileType Type
                { get => _type; set { if (_type == value)return; _type = value; OnPropertyChanged("Type"); } }
            }

            private List<Profile> _profiles;

            public List<Profile> Profiles { get => _profiles; set { if (Equals(_profiles,value))return;  _profiles = value; OnPropertyChanged("Profiles"); } }
        }

        /// <summary>
        /// Observable state of a single export run. progress receives the raw value from the
        /// player's status poll.
        /// </summary>
        public class ExportingJob : ObjectWithApplyDefaultValue
        {
            public enum ExportingStatus
            {
                IDLE,
                STARTED,
                FINISH,
                FINISH_WITH_ERROR
            }

            private ExportingStatus _status;
            private int _progress;
            private string _errMsg;

            public ExportingStatus status { get => _status; set { if (_status == value)return;  _status = value;  OnPropertyChanged("status"); } }
            public int progress { get => _progress; set { if (_progress == value)return;  _progress = value; OnPropertyChanged("progress"); } }
            public string errMsg { get => _errMsg; set { if (string.Equals(_errMsg, value))return;  _errMsg = value; OnPropertyChanged("errMsg"); } }
        }

        /// <summary>
        /// This folder is passed to the player as the settings directory, and config.ini is read
        /// from it.
        /// </summary>
        public string settingsDir { get => Path.Combine(ApplicationSettings.Config.Paths.ApplicationDirectory, "Export"); }
        public string iniConfigFilePath { get => Path.Combine(settingsDir, "config.ini"); }

        private AXPlayerController axPlayerController;

        private TranscodeVideoConfig _transcodeVideoConfig;
        private bool _isExportingTranscodeVideo;
        private ExportingJob _job;

        /// <summary>
        /// The two derived flags depend on this config, so their change notifications are raised
        /// along with its own.
        /// </summary>
        public TranscodeVideoConfig transcodeVideoConfig { get => _transcodeVideoConfig; set { if (Equals(_transcodeVideoConfig, value)) return; _transcodeVideoConfig = value; OnPropertyChanged("isTranscodeVideoExportSupported"); OnPropertyChanged("canExportTranscodeVideo"); OnPropertyChanged("transcodeVideoConfig"); } }
        /// <summary>
        /// A null config means LoadConfig found no usable file, so export stays unsupported.
        /// </summary>
        public bool isTranscodeVideoExportSupported { get { if (ApplicationSettings.Config.ProductInfo.LicAppType != ProductInfo.LicenseAppType.QCManager) return false; return transcodeVideoConfig != null; } }
        public bool canExportTranscodeVideo { get { return isTranscodeVideoExportSupported && axPlayerController.isLoaded; } }

        public bool isExportingTranscodeVideo { get => _isExportingTranscodeVideo; set { if (_isExportingTranscodeVideo == value) return; _isExportingTranscodeVideo = value; OnPropertyChanged("isExportingTranscodeVideo"); } }
        public ExportingJob exportingJob { get => _job; set { if (Equals(_job, value)) return; _job = value; OnPropertyChanged("exportingJob"); } }

        public TranscodeVideoExportManager(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
            LoadConfig();
            // Removing the handler before adding it keeps the handler subscribed at most once.
            this.axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            this.axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        /// <summary>
        /// Any failure is swallowed, and transcodeVideoConfig is left unchanged, which keeps it
        /// null after construction. A config is created whenever at least one header matches, even
        /// if all headers are skipped, so export can be supported with an empty profile list.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                if (File.Exists(iniConfigFilePath))
                {
                    var fileContent = File.ReadAllText(iniConfigFilePath);
                    var matches = iniConfigRegex.Matches(fileContent);

                    if (matches.Count > 0)
                    {
                        var profiles = new List<TranscodeVideoConfig.Profile>();
                        foreach (Match match in matches)
                        {
                            var profileName = match.Groups["profile_name"].Value;

                            // Names starting with "Interlaced:" (any case) are not offered as
                            // profiles.
                            if (profileName.StartsWith("Interlaced:", StringComparison.OrdinalIgnoreCase))
                            {
                                // skip
                            }
                            else
                            {
                                var profile = new TranscodeVideoConfig.Profile();
                                profile.Name = profileName;
                                profile.Type = TranscodeVideoConfig.Profile.ProfileType.Default;

                                // A name ending in "SRT" (any case) makes it an SRT profile, so
                                // the export target is a URL rather than a file path.
                                if (profileName.EndsWith("SRT", StringComparison.OrdinalIgnoreCase))
                                {
                                    profile.Type = TranscodeVideoConfig.Profile.ProfileType.SRT;
                                }

                                profiles.Add(profile);
                            }
                        }

                        this.transcodeVideoConfig = new TranscodeVideoConfig()
                        {
                            Profiles = profiles,
                        };
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only isLoaded matters here, since it is the only player property that
        /// canExportTranscodeVideo reads.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "isLoaded")
            {
                OnPropertyChanged("canExportTranscodeVideo");
            }
        }

        /// <summary>
        /// The method is async void, so callers cannot await it; completion is observed through
        /// exportingJob.status. The size arguments and location are handed to the player unchanged.
        /// </summary>
        public async void exportTranscodeVideo(TranscodeVideoConfig.Profile profile, int? width, int? height, string saveLocation, string saveFilename, string SRTurl)
        {
            string location = "";
            if (profile.Type == TranscodeVideoConfig.Profile.ProfileType.Default)
            {
                // Default profiles write to a file built from the chosen folder and file name; SRT
                // profiles send to SRTurl instead.
                location = Path.Combine(saveLocation, saveFilename);
            }
            else if (profile.Type == TranscodeVideoConfig.Profile.ProfileType.SRT)
            {
                location = SRTurl;
            } 

            // A new job object replaces any previous one, so observers see a fresh IDLE-to-STARTED
            // run with progress 0.
            this.exportingJob = new ExportingJob();
            this.exportingJob.status = ExportingJob.ExportingStatus.STARTED;
            this.axPlayerController.transcodeVideo_ExportAs(width, height, this.settingsDir, profile.Name, location);

            await Task.Run(() =>
            {
                var now = DateTime.Now;
                do
                {
                    var secDiff = DateTime.Now.Subtract(now).TotalSeconds;
                    // The whole export may take at most 300 seconds from the start of polling.
                    // After that it is reported as an error even if the player is still working.
                    if (secDiff > 5 * 60) //wait for max 5 mins
                    {
                        // On timeout the job is marked as finished with an error.
                        this.exportingJob.status = ExportingJob.ExportingStatus.FINISH_WITH_ERROR;
                        return;
                    }

                    // The first status read happens only after this first 300 ms wait.
                    Thread.Sleep(300);

                    var status = this.axPlayerController.transcodeVideo_GetExportStatus();
                    // A negative status means the player reports a failure. Otherwise the value is
                    // taken as a percentage, so 40, then 85, then 100 keeps polling until 100 ends
                    // the loop with FINISH.
                    if (status < 0)
                    {
                        this.exportingJob.status = ExportingJob.ExportingStatus.FINISH_WITH_ERROR;
                        return;
                    }
                    else
                    {
                        exportingJob.progress = status;
                    }
                } while (exportingJob.progress < 100);
                this.exportingJob.status = ExportingJob.ExportingStatus.FINISH;
            });
        }

        /// <summary>
        /// The prompt opens as a modal dialog owned by the player's main window and blocks until it
        /// closes; nothing opens when export is unsupported.
        /// </summary>
        public void openTranscodeVideoExportDialog()
        {
            if (false == this.isTranscodeVideoExportSupported) return;
            Window owner = axPlayerController.mainWindowAsOwner;
            Window window = new Controls.MainPlayer.TranscodeVideoExport.TranscodeVideoExport_Prompt(axPlayerController);
            window.Owner = owner;
            window.ShowDialog();
        }

        /// <summary>
        /// The player is asked to cancel only while a job is running, but any existing job is reset
        /// to IDLE.
        /// </summary>
        public void CancelExport()
        {
            if (exportingJob?.status == ExportingJob.ExportingStatus.STARTED)
            {
                this.axPlayerController.transcodeVideo_CancelExport();
            }
            if (exportingJob != null)
            {
                exportingJob.status = ExportingJob.ExportingStatus.IDLE;
            }
        }
    }
}
