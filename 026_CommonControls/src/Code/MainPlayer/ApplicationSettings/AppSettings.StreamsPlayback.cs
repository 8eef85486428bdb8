/*
 * Holds nested setting groups that belong to AppSettings, plus AppSettingsManager, which schedules
 * saves of those settings. Almost every property uses the same setter: it returns early when the
 * new value equals the stored one, then stores it and raises OnPropertyChanged. StreamsPlayback
 * keeps built-in and user-defined external read-stream commands, and GetActiveReadStreamConfig
 * resolves the selected one, falling back when it is missing. PrepareValuesWhenLoad must run once
 * the settings are loaded, so that edits inside custom configs are reported as changes of
 * customReadStreamConfigs. AppSettingsManager merges bursts of save requests into one Save on the
 * WPF dispatcher.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using CommonControls.Code.MainPlayer.AnnotationProject.DocumentViewer.Data;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : System.Configuration.ApplicationSettingsBase
    {
        public partial class InstanceSync : ObjectWithApplyDefaultValue
        {
            public partial class SyncFrom : ObjectWithApplyDefaultValue
            {
                private long _positionFrameOffset;
                [System.ComponentModel.DefaultValue((long)0)]
                public long positionFrameOffset
                {
                    get => _positionFrameOffset;
                    set
                    {
                        // The early return keeps assigning the current value from raising
                        // PropertyChanged, so subscribers see only real changes.
                        if (_positionFrameOffset == value)
                            return;

                        _positionFrameOffset = value;

                        OnPropertyChanged();
                    }
                }
            }
        }

        public class TachyonWormhole : ObjectWithApplyDefaultValue
        {
            private string _webGuiURL;

            public string webGuiURL
            {
                get => _webGuiURL;
                set
                {
                    // The static string.Equals compares ordinally and is null-safe, so two nulls
                    // count as equal and raise nothing.
                    if (string.Equals(_webGuiURL, value))
                        return;

                    _webGuiURL = value;

                    OnPropertyChanged();
                }
            }
        }

        public class DorsaDexFarm : ObjectWithApplyDefaultValue
        {
            private string _webGuiURL;

            public string webGuiURL
            {
                get => _webGuiURL;
                set
                {
                    if (string.Equals(_webGuiURL, value))
                        return;

                    _webGuiURL = value;

                    OnPropertyChanged();
                }
            }
        }

        public class Curio : ObjectWithApplyDefaultValue
        {
            public const string EncryptorKey = "ENCRYPTOR_KEY_PLACEHOLDER";

            private string _EncryptedCurioAccessTokens;

            public void SetEncryptedCurioAccessTokens(List<CurioAccessToken> tokens)
            {
                // When the IsNullOrEmpty check passes, the stored value is cleared to null rather
                // than encrypting an empty list.
                if (tokens.IsNullOrEmpty())
                {
                    this.EncryptedCurioAccessTokens = null;
                    return;
                }

                // If serialization or encryption throws, the exception is swallowed and
                // EncryptedCurioAccessTokens keeps whatever value it had before.
                try
                {
                    // Tokens are first serialized to JSON and then encrypted with EncryptorKey.
                    // GetCurioAccessTokens undoes these steps in reverse order with the same key,
                    // so the two methods must stay in step.
                    var tokenStr = new IXVELIO.Security.Cryptography.StringCrypt(EncryptorKey).Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(tokens));

                    this.EncryptedCurioAccessTokens = tokenStr;
                }
                catch (Exception)
                { }
            }

            /// <summary>
            /// Returns null both when nothing is stored and when decryption or deserialization
            /// fails, so a caller cannot tell the two cases apart.
            /// </summary>
            public List<CurioAccessToken> GetCurioAccessTokens()
            {
                if (EncryptedCurioAccessTokens.IsNullOrEmpty())
                    return null;

                try
                {
                    var decryptStr = new IXVELIO.Security.Cryptography.StringCrypt(EncryptorKey).Decrypt(this.EncryptedCurioAccessTokens);
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<CurioAccessToken>>(decryptStr);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// This is the encrypted form that is stored; callers normally go through
            /// SetEncryptedCurioAccessTokens and GetCurioAccessTokens instead of using it directly.
            /// </summary>
            public string EncryptedCurioAccessTokens
            {
                get => _EncryptedCurioAccessTokens;
                set
                {
                    if (string.Equals(_EncryptedCurioAccessTokens, value))
                        return;

                    _EncryptedCurioAccessTokens = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// One email and token pair; a list of these is what gets serialized and encrypted as a
            /// whole.
            /// </summary>
            public class CurioAccessToken : ObjectWithApplyDefaultValue
            {
                private string _Email;
                private string _Token;

                public string Email
                {
                    get => _Email;
                    set
                    {
                        if (string.Equals(_Email, value))
                            return;

                        _Email = value;

                        OnPropertyChanged();
                    }
                }
                public string Token
                {
                    get => _Token;
                    set
                    {
                        if (string.Equals(_Token, value))
                            return;

                        _Token = value;

                        OnPropertyChanged();
                    }
                }
            }
        }


        public class DocumentViewer : ObjectWithApplyDefaultValue
        {
            private OpenedFileData _openedFile;

            public OpenedFileData openedFile
            {
                get => _openedFile;
                set
                {
                    // object.Equals falls back to OpenedFileData's own Equals, which is reference
                    // equality unless that type overrides it.
                    if (object.Equals(_openedFile, value))
                        return;

                    _openedFile = value;

                    OnPropertyChanged();
                }
            }
        }

        [WebSocket.Options.OptionInIrisAnywhereParentClass]
        public class StreamsPlayback : ObjectWithApplyDefaultValue
        {
            private int _streamMinBufferTimeInSeconds;
            private int _streamUpdateTimeInSeconds;
            private int _streamStartTimeoutInSeconds;
            private ExObservableCollection<ReadStreamConfig> _customReadStreamConfigs;
            private ActiveReadStreamConfig _activeReadStreamConfig;
            private bool _useCustomReadStreamConfigOnly;

            /// <summary>
            /// Static and shared by every StreamsPlayback instance. It is filled once by the static
            /// constructor and is never saved with the user's settings.
            /// </summary>
            public static ExObservableCollection<ReadStreamConfig> SystemReadStreamConfigs;

            static StreamsPlayback()
            {
                // Holds a single entry named "Default", which GetActiveReadStreamConfig uses as
                // its first fallback unless useCustomReadStreamConfigOnly is set.
                SystemReadStreamConfigs = new ExObservableCollection<ReadStreamConfig>
                {
                    new ReadStreamConfig
                    {
                        // The quotes around %input_url% and %output_file% keep a value that
                        // contains spaces as one ffmpeg argument; -c copy copies the streams
                        // without re-encoding, and -y overwrites the output file.
                        Name = "Default",
                        CommandExe = "ffmpeg.exe",
                        CommandArguments = "-i \"%input_url%\" -c copy -y \"%output_file%\""
                    }
                };
            }

            /// <summary>
            /// The Range attribute only declares a minimum of 2. The setter does not check it, so a
            /// smaller value is stored as given unless something that reads the attribute rejects
            /// it.
            /// </summary>
            [WebSocket.Options.OptionInIrisAnywhere]
            [System.ComponentModel.DataAnnotations.Range(2, Int32.MaxValue, ErrorMessage = "Value {0} must be greater than or equal to {1}.")]
            [System.ComponentModel.DefaultValue(5)]
            public int streamMinBufferTimeInSeconds
            {
                get => _streamMinBufferTimeInSeconds;
                set
                {
                    if (_streamMinBufferTimeInSeconds == value)
                        return;

                    _streamMinBufferTimeInSeconds = value;

                    OnPropertyChanged();
                }
            }

            [WebSocket.Options.OptionInIrisAnywhere]
            [System.ComponentModel.DataAnnotations.Range(1, Int32.MaxValue, ErrorMessage = "Value {0} must be greater than or equal to {1}.")]
            [System.ComponentModel.DefaultValue(2)]
            public int streamUpdateTimeInSeconds
            {
                get => _streamUpdateTimeInSeconds;
                set
                {
                    if (_streamUpdateTimeInSeconds == value)
                        return;

                    _streamUpdateTimeInSeconds = value;

                    OnPropertyChanged();
                }
            }

            [WebSocket.Options.OptionInIrisAnywhere]
            [System.ComponentModel.DataAnnotations.Range(10, Int32.MaxValue, ErrorMessage = "Value {0} must be greater than or equal to {1}.")]
            [System.ComponentModel.DefaultValue(60)]
            public int streamStartTimeoutInSeconds
            {
                get => _streamStartTimeoutInSeconds;
                set
                {
                    if (_streamStartTimeoutInSeconds == value)
                        return;

                    _streamStartTimeoutInSeconds = value;

                    OnPropertyChanged();
                }
            }

            [WebSocket.Options.OptionInIrisAnywhere]
            public ExObservableCollection<ReadStreamConfig> customReadStreamConfigs
            {
                get => _customReadStreamConfigs;
                set
                {
                    // If ExObservableCollection does not override Equals, only a different
                    // collection instance passes this check. Adding, removing or editing items
                    // never goes through this setter; those changes are reported by the handlers
                    // that PrepareValuesWhenLoad attaches.
                    if (object.Equals(_customReadStreamConfigs, value))
                        return;

                    _customReadStreamConfigs = value;

                    OnPropertyChanged();
                }
            }

            [WebSocket.Options.OptionInIrisAnywhere]
            public ActiveReadStreamConfig activeReadStreamConfig
            {
                get => _activeReadStreamConfig;
                set
                {
                    if (object.Equals(_activeReadStreamConfig, value))
                        return;

                    _activeReadStreamConfig = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// When true, the shared system configs are excluded both from the lookup by name and
            /// from the fallback in GetActiveReadStreamConfig.
            /// </summary>
            [System.ComponentModel.DefaultValue(false)]
            public bool useCustomReadStreamConfigOnly
            {
                get => _useCustomReadStreamConfigOnly;
                set
                {
                    if (_useCustomReadStreamConfigOnly == value)
                        return;

                    _useCustomReadStreamConfigOnly = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The lookup by name is a case-sensitive == on Name and takes the first match when
            /// names repeat. Example: {IsFromCustom=true, ConfigName="HLS"} with no custom config
            /// named "HLS" and the flag false gives null, then falls back to the system "Default".
            /// With the flag true it gives the first custom config instead, or null when the custom
            /// list is null or empty.
            /// </summary>
            public ReadStreamConfig GetActiveReadStreamConfig()
            {
                ReadStreamConfig result = null;

                if (activeReadStreamConfig != null)
                {
                    if (activeReadStreamConfig.IsFromCustom)
                    {
                        if(customReadStreamConfigs != null)
                            result = customReadStreamConfigs.FirstOrDefault(c => c.Name == activeReadStreamConfig.ConfigName);
                    }
                    else if (!useCustomReadStreamConfigOnly)
                    {
                        result = SystemReadStreamConfigs.FirstOrDefault(c => c.Name == activeReadStreamConfig.ConfigName);
                    }
                }

                if (result == null && !useCustomReadStreamConfigOnly)
                {
                    result = SystemReadStreamConfigs.FirstOrDefault();
                }

                if (result == null)
                {
                    result = customReadStreamConfigs?.FirstOrDefault();
                }

                return result;
            }

            /// <summary>
            /// Uses an empty collection when none was loaded. Each subscription is removed before
            /// it is added, so calling this method again does not attach duplicate handlers.
            /// </summary>
            public void PrepareValuesWhenLoad()
            {
                var collection = customReadStreamConfigs ?? new();
                collection.CollectionChanged -= CustomReadStreamConfigs_CollectionChanged;
                collection.CollectionChanged += CustomReadStreamConfigs_CollectionChanged;
                foreach (ReadStreamConfig item in collection)
                {
                    // Attaches to every ObjectWithNotifyChanges value that getAllPropertiesValue
                    // returns for the item, so an edit to an existing config is reported.
                    getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                    {
                        p.PropertyChanged -= CustomReadStreamConfig_PropertyChanged;
                        p.PropertyChanged += CustomReadStreamConfig_PropertyChanged;
                    });
                }
                // If the loaded value was null, this stores the new collection and raises a
                // change. If it is the same instance, the setter returns early.
                customReadStreamConfigs = collection;
            }

            /// <summary>
            /// Raises the change first. It then detaches removed items so they stop reporting, and
            /// re-attaches added items with -= before += so an item that is re-added is not
            /// subscribed twice.
            /// </summary>
            private void CustomReadStreamConfigs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged(nameof(customReadStreamConfigs));

                if (e.OldItems != null)
                {
                    foreach (ReadStreamConfig item in e.OldItems)
                    {
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                        {
                            p.PropertyChanged -= CustomReadStreamConfig_PropertyChanged;
                        });
                    }
                }
                
                if (e.NewItems != null)
                {
                    foreach (ReadStreamConfig item in e.NewItems)
                    {
                        getAllPropertiesValue<ObjectWithNotifyChanges>(item).ForEach(p =>
                        {
                            p.PropertyChanged -= CustomReadStreamConfig_PropertyChanged;
                            p.PropertyChanged += CustomReadStreamConfig_PropertyChanged;
                        });
                    }
                }
            }

            /// <summary>
            /// Any property edit inside a custom config is reported as a change of the whole
            /// customReadStreamConfigs property.
            /// </summary>
            private void CustomReadStreamConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(customReadStreamConfigs));
            }

            [WebSocket.Options.OptionInIrisAnywhereParentClass]
            public class ReadStreamConfig : ObjectWithApplyDefaultValue
            {
                private string _Name;
                private string _CommandExe;
                private string _CommandArguments;

                [WebSocket.Options.OptionInIrisAnywhere]
                public string Name
                {
                    get => _Name;
                    set
                    {
                        if (string.Equals(_Name, value))
                            return;

                        _Name = value;

                        OnPropertyChanged();
                    }
                }

                public string CommandExe
                {
                    get => _CommandExe;
                    set
                    {
                        if (string.Equals(_CommandExe, value))
                            return;

                        _CommandExe = value;

                        OnPropertyChanged();
                    }
                }

                public string CommandArguments
                {
                    get => _CommandArguments;
                    set
                    {
                        if (string.Equals(_CommandArguments, value))
                            return;

                        _CommandArguments = value;

                        OnPropertyChanged();
                    }
                }

                public ReadStreamConfig Clone()
                {
                   return this.CloneByJsonSerialization();
                }
            }

            /// <summary>
            /// Points at a config by source and name instead of holding the object, so
            /// GetActiveReadStreamConfig resolves it on each call. Renaming the target config
            /// breaks the link and triggers the fallback.
            /// </summary>
            public class ActiveReadStreamConfig : ObjectWithApplyDefaultValue
            {
                private bool _IsFromCustom;
                private string _ConfigName;

                public bool IsFromCustom
                {
                    get => _IsFromCustom;
                    set
                    {
                        if (_IsFromCustom == value)
                            return;

                        _IsFromCustom = value;

                        OnPropertyChanged();
                    }
                }

                public string ConfigName
                {
                    get => _ConfigName;
                    set
                    {
                        if (string.Equals(_ConfigName, value))
                            return;

                        _ConfigName = value;

                        OnPropertyChanged();
                    }
                }
            }
        }

        public class ExportTranscodeVideo : ObjectWithApplyDefaultValue
        {
            private string _lastSaveLocation;

            public string lastSaveLocation
            {
                get => _lastSaveLocation;
                set
                {
                    if (string.Equals(_lastSaveLocation, value))
                        return;

                    _lastSaveLocation = value;

                    OnPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Debounces saving of AppSettings: each request restarts a one-shot 300 ms timer, and only the
    /// last request in a burst leads to a Save.
    /// </summary>
    public class AppSettingsManager : SettingsManagerBase<AppSettingsManager, AppSettings>
    {
        const int delayTimerForSaveAppSettings_INTERVAL_MILLISECONDS = 300;

        System.Timers.Timer delayTimerForSaveAppSettings;

        public AppSettingsManager() : base()
        {
            // With AutoReset false the timer fires once per Start instead of repeating.
            delayTimerForSaveAppSettings = new System.Timers.Timer
            {
                Interval = delayTimerForSaveAppSettings_INTERVAL_MILLISECONDS,
                AutoReset = false
            };

            // Removing the handler before adding it guarantees that exactly one Elapsed handler is
            // attached.
            delayTimerForSaveAppSettings.Elapsed -= delayTimerForSaveAppSettings_Elapsed;
            delayTimerForSaveAppSettings.Elapsed += delayTimerForSaveAppSettings_Elapsed;
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown. Example: calls at 0, 100 and 250 ms
        /// produce a single save at about 550 ms.
        /// </summary>
        public void saveSettingsWithDelay()
        {
            delayTimerForSaveAppSettings.Stop();
            delayTimerForSaveAppSettings.Start();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so Save is queued asynchronously onto the WPF
        /// Application's dispatcher. A running Application.Current is therefore required.
        /// </summary>
        private void delayTimerForSaveAppSettings_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                data.Save();
            }));

            // Leaves the timer stopped until the next saveSettingsWithDelay call.
            delayTimerForSaveAppSettings.Stop();
        }
    }
}
