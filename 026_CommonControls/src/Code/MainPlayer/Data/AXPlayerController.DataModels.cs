/*
 * Holds the data types that the player controller's views and load path bind to or fill in. The
 * largest, Scaling, builds a fixed list of output-size choices for the current source, each with a
 * predicate over the controller's unscaled size, interlacing and frame rate, and appends
 * user-defined sizes taken from the application settings. Most other types are small
 * change-notifying models whose setters skip unchanged values before raising PropertyChanged with
 * the property's own name. There are also plain records for load timing, load results, unresolved
 * subtitle files and marker data.
 */
using CommonClass.Applications;
using static CommonClass.Applications.Products;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.Applications.InstanceSync;
using CommonControls.Code.MainPlayer.Applications.InstanceSync.Service;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Controls.MainPlayer.Dialog.LoadingAsset;
using CommonControls.Controls.MainPlayer.Markers;
using CommonControls.Controls.MainPlayer.OpenAsset;
using CommonControls.Controls.MainPlayer.WaveformMonitor;
using IrisQCManagerWebAPI;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using static IXVELIO.DataTypeHandle.FileDialogExtensions;
using IXVELIO.Object;
using IXVELIO.WPF.Visuals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using Brushes = System.Windows.Media.Brushes;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Path = System.IO.Path;
using LoadingAsset = CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset;
using MarkerResource = CommonControls.Code.IMF.Datas.MarkerResource;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Description: AXPlayer Controller, API helper helps to operate AXPlayer
    /// </summary>
    //Windows Forms ==> based on AXPlayer Lib
    public partial class AXPlayerController : AXPlayerWrapper
    {
        #region View Data Collections

        public partial class Scaling : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Builds the choices in display order: "no scaling" first, which is the only entry
            /// marked current and always available, then the preset sizes, then the "custom" entry.
            /// Presets carry an isAvailableFunc instead of a fixed isAvailable flag, so whether
            /// they apply is worked out from the loaded source.
            /// </summary>
            public Scaling()
            {
                // User-defined sizes from settings are not added here.
                // RefreshScallingOptionFromCustomSetting appends them after the custom entry.
                scalingOptions = new List<ScalingOption>()
                {
                    new ScalingOption()
                    {
                        type = ScalingOption.OptionType.NONE,
                        description = CommonControls.resources.Strings.NoScaling,  
                        isAvailable = true,
                        isCurrent = true,
                    },

                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_1080iCurtain,
                        width = 1440, height = 1080,
                        isAvailableFunc = (AXPlayerController axPlayerController, ScalingOption option) =>
                        {
                            // Offered only for an interlaced 720-wide source of 486 or 480 lines
                            // at about 29.97 fps. Any failed test returns false straight away.
                            if(axPlayerController.isInterlaced == false) { return false; }
                            if(axPlayerController.UnScaledWidth != 720) { return false; }
                            if(axPlayerController.UnScaledHeight != 486 && axPlayerController.UnScaledHeight != 480) { return false; }
                            // The rate is rounded to two decimals before comparing, so 30000/1001
                            // = 29.97002997… rounds to 29.97 and matches, while 30.0 does not.
                            if (Math.Round((decimal)axPlayerController.FrameRate, 2) != 29.97M) { return false; }

                            return true;
                        }
                    },
                    
                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_1080iCurtain,
                        width = 1440, height = 1080,
                        isAvailableFunc = (AXPlayerController axPlayerController, ScalingOption option) =>
                        {
                            // Second curtain entry with the same label and target size, for an
                            // interlaced 720 x 576 source.
                            if(axPlayerController.isInterlaced == false) { return false; }
                            if(axPlayerController.UnScaledWidth != 720) { return false; }
                            if(axPlayerController.UnScaledHeight != 576) { return false; }
                            // Unlike the 29.97 case, this compares the rate exactly with no
                            // rounding, so only a rate of exactly 25.0 matches.
                            if(axPlayerController.FrameRate != 25.0) { return false; }

                            return true;
                        }
                    },

                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_NTSC_LetterBox_16by9,
                        width = 720, height = 364,
                        isAvailableFunc = CommonIsAvaliableFunc.i1080_at_29_97
                    },

                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_NTSC_Anamorphic_16by9,
                        width = 720, height = 486,
                        isAvailableFunc = CommonIsAvaliableFunc.i1080_at_29_97
                    },

                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_PAL_LetterBox_16by9,
                        width = 720, height = 432,
                        isAvailableFunc = CommonIsAvaliableFunc.i1080_at_25
                    },

                    new ScalingOption()
                    {
                        description = CommonControls.resources.Strings.Scaling_PAL_Anamorphic_16by9,
                        width = 720, height = 576,
                        isAvailableFunc = CommonIsAvaliableFunc.i1080_at_25
                    },

                    new ScalingOption()
                    {
                        description = "1280 x 720",
                        width = 1280, height = 720,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_16_9
                    },

                    new ScalingOption()
                    {
                        description = "1920 x 1080",
                        width = 1920, height = 1080,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_16_9
                    },

                    new ScalingOption()
                    {
                        description = "3840 x 2160",
                        width = 3840, height = 2160,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_16_9
                    },

                    new ScalingOption()
                    {
                        description = "1280 x 675",
                        width = 1280, height = 675,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_19_10
                    },

                    new ScalingOption()
                    {
                        description = "1920 x 1012",
                        width = 1920, height = 1012,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_19_10
                    },

                    new ScalingOption()
                    {
                        description = "2048 x 1080",
                        width = 2048, height = 1080,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_19_10
                    },

                    new ScalingOption()
                    {
                        description = "3840 x 2025",
                        width = 3840, height = 2025,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_19_10
                    },

                    new ScalingOption()
                    {
                        description = "4096 x 2160",
                        width = 4096, height = 2160,
                        isAvailableFunc = CommonIsAvaliableFunc.progressive_on_19_10
                    },

                    new ScalingOption()
                    {
                        type = ScalingOption.OptionType.CUSTOM,
                        description = CommonControls.resources.Strings.Scaling_Custom,
                        isAvailable = true
                    }
                };
            }

            /// <summary>
            /// Rebuilds the user-defined part of the list from the playback settings. Calling it
            /// again does not duplicate entries, because earlier CUSTOM_DEFINED entries are removed
            /// first. Entries of other types stay where they are.
            /// </summary>
            public void RefreshScallingOptionFromCustomSetting()
            {
                // The settings collection is read on each call, so any edits made since the last
                // refresh are picked up.
                ObservableCollection<AppSettings.Playback.CustomScalingOption> customScalingOptions = AppSettingsManager.Instance.data.playback.customScalingOptions;

                // Remove all the existing custom options
                scalingOptions.RemoveAll((ScalingOption so) => so.type == ScalingOption.OptionType.CUSTOM_DEFINED);

                // Add the latest custom options
                foreach (AppSettings.Playback.CustomScalingOption cso in customScalingOptions)
                {
                    // New entries go to the end of the list, after the built-in custom entry. They
                    // are marked available outright and have no predicate, so they are offered for
                    // any source.
                    scalingOptions.Add(new ScalingOption()
                    {
                        type = ScalingOption.OptionType.CUSTOM_DEFINED,
                        description = cso.description,
                        width = cso.width,
                        height = cso.height,
                        isAvailable = true
                    });
                }

                // Raises a change for the whole list so that bindings read it again after entries
                // are removed and added.
                OnPropertyChanged("scalingOptions");
            }

            #region Utils
            /// <summary>
            /// Shared availability predicates that several preset entries refer to. Each takes the
            /// controller and the option being tested and returns false at the first condition that
            /// fails.
            /// </summary>
            public class CommonIsAvaliableFunc
            {
                /// <summary>
                /// Used by the NTSC letterbox and anamorphic entries. The source must be
                /// interlaced, 1920 wide, and 1080 or 480 high, at a rate that rounds to 29.97.
                /// </summary>
                public static bool i1080_at_29_97(AXPlayerController axPlayerController, ScalingOption itemData)
                {
                    if (axPlayerController.isInterlaced == false) { return false; }
                     
                    if (axPlayerController.UnScaledWidth != 1920) { return false; }
                    if (axPlayerController.UnScaledHeight != 1080 && axPlayerController.UnScaledHeight != 480) { return false; }
                    // Same two-decimal rounding as the curtain check, so 29.97002997 passes.
                    if (Math.Round((decimal)axPlayerController.FrameRate, 2) != 29.97M) { return false; }

                    return true;
                }

                /// <summary>
                /// Used by the PAL letterbox and anamorphic entries. The size rules are the same as
                /// i1080_at_29_97, but the rate must equal 25.0 exactly.
                /// </summary>
                public static bool i1080_at_25(AXPlayerController axPlayerController, ScalingOption itemData)
                {
                    if (axPlayerController.isInterlaced == false) { return false; }

                    if (axPlayerController.UnScaledWidth != 1920) { return false; }
                    if (axPlayerController.UnScaledHeight != 1080 && axPlayerController.UnScaledHeight != 480) { return false; }
                    if (axPlayerController.FrameRate != 25.0) { return false; }

                    return true;
                }

                /// <summary>
                /// Used by the 1280, 1920 and 3840 presets. It rejects interlaced sources, and it
                /// rejects any preset whose width or height equals the source's, so the source's
                /// own size is not offered as a target.
                /// </summary>
                public static bool progressive_on_16_9(AXPlayerController axPlayerController, ScalingOption itemData)
                {
                    if (axPlayerController.isInterlaced == true) { return false; }
                    // Example: a 1920 x 1080 progressive source fails here for the 1920 x 1080
                    // preset but goes on to the next checks for the 1280 x 720 and 3840 x 2160
                    // presets.
                    if (axPlayerController.UnScaledWidth == itemData.width) { return false; }
                    if (axPlayerController.UnScaledHeight == itemData.height) { return false; }
                    // The source width must itself be one of the three 16:9 widths.
                    if (!(new List<int> { 1280, 1920, 3840}).Contains(axPlayerController.UnScaledWidth)) { return false; }
                    // If both sizes are whole numbers, the division truncates. 1920 / 1080 = 1.77
                    // becomes 1 and passes, 1280 / 720 also gives 1, while a 3840 x 1080 source
                    // gives 3 and fails.
                    if(axPlayerController.UnScaledWidth / axPlayerController.UnScaledHeight != 1) { return false; }

                    return true;
                }

                /// <summary>
                /// Used by the 1280 x 675 through 4096 x 2160 presets. The source must be
                /// progressive, 2048 or 4096 wide, and differ from the preset in both width and
                /// height.
                /// </summary>
                public static bool progressive_on_19_10(AXPlayerController axPlayerController, ScalingOption itemData)
                {
                    if (axPlayerController.isInterlaced == true) { return false; }
                    if (axPlayerController.UnScaledWidth == itemData.width) { return false; }
                    if (axPlayerController.UnScaledHeight == itemData.height) { return false; }
                    // Example: a 4096 x 2160 source passes for 2048 x 1080 (4096 / 2160 truncates
                    // to 1), but the 4096 x 2160 preset is dropped at the width check.
                    if (!(new List<int> { 2048, 4096 }).Contains(axPlayerController.UnScaledWidth)) { return false; }
                    if(axPlayerController.UnScaledWidth / axPlayerController.UnScaledHeight != 1) { return false; }

                    return true;
                }
            }

            #endregion
            #region DataModels
            /// <summary>
            /// One entry in the scaling list. Every setter returns early when the value is
            /// unchanged, so PropertyChanged fires only on a real change.
            /// </summary>
            public class ScalingOption : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// NONE and CUSTOM are set only on the first and last built-in entries,
                /// CUSTOM_DEFINED marks entries copied from settings, and the presets leave the
                /// type unset.
                /// </summary>
                public enum OptionType
                {
                    NONE,
                    DYNAMIC,
                    CUSTOM_DEFINED,
                    CUSTOM
                }

                /// <summary>
                /// The attribute names DYNAMIC, but the backing field starts at NONE (enum value
                /// 0). So the presets differ from the "no scaling" entry only if the base class
                /// applies these attributes.
                /// </summary>
                [DefaultValue(OptionType.DYNAMIC)]
                public OptionType type
                {
                    get => this._type;
                    set
                    {
                        if (this._type == value) { return; }
                        this._type = value;
                        this.OnPropertyChanged("type");
                    }
                }
                private OptionType _type;

                /// <summary>
                /// Shown text: a localized string for most entries, a literal "W x H" for the
                /// progressive presets, or the user's own text for entries from settings.
                /// </summary>
                public string description
                {
                    get => this._description;
                    set
                    {
                        if (string.Equals(this._description, value)) { return; }
                        this._description = value;
                        this.OnPropertyChanged("description");
                    }
                }
                private string _description;

                /// <summary>
                /// Target size in pixels. It is zero on the NONE and CUSTOM entries, which set no
                /// size.
                /// </summary>
                public int width
                {
                    get => this._width;
                    set
                    {
                        if (this._width == value) { return; }
                        this._width = value;
                        this.OnPropertyChanged("width");
                    }
                }

                private int _width;

                public int height
                {
                    get => this._height;
                    set
                    {
                        if (this._height == value) { return; }
                        this._height = value;
                        this.OnPropertyChanged("height");
                    }
                }

                private int _height;

                /// <summary>
                /// Set true on the "no scaling" entry when the list is built.
                /// </summary>
                public bool isCurrent
                {
                    get => this._isCurrent;
                    set
                    {
                        if (this._isCurrent == value) { return; }
                        this._isCurrent = value;
                        this.OnPropertyChanged("isCurrent");
                    }
                }
                private bool _isCurrent;

                /// <summary>
                /// A fixed flag, set true on the NONE, CUSTOM and settings-derived entries. The
                /// presets leave it false and supply isAvailableFunc instead.
                /// </summary>
                public bool isAvailable
                {
                    get => this._isAvailable;
                    set
                    {
                        if (this._isAvailable == value) { return; }
                        this._isAvailable = value;
                        this.OnPropertyChanged("isAvailable");
                    }
                }
                private bool _isAvailable;

                /// <summary>
                /// Predicate called with the controller and this option, so shared checks can
                /// compare the source size against the option's own width and height.
                /// </summary>
                public Func<AXPlayerController, ScalingOption, bool> isAvailableFunc
                {
                    get => this._isAvailableFunc;
                    set
                    {
                        // Delegates are equal when they have the same target and method, so
                        // assigning the same static method again raises nothing.
                        if (object.Equals(this._isAvailableFunc, value)) { return; }
                        this._isAvailableFunc = value;
                        this.OnPropertyChanged("isAvailableFunc");
                    }
                }
                private Func<AXPlayerController, ScalingOption, bool> _isAvailableFunc;
            }
            #endregion
        }

        /// <summary>
        /// A WPF dependency object that exposes the application settings object as Data and also
        /// reports changes through INotifyPropertyChanged.
        /// </summary>
        public class AppSettingsData_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public AppSettings Data
            {
                // Reads through the dependency property store, so the value set by a binding is
                // returned here too.
                get => (AppSettings)GetValue(DataProperty);
                set
                {
                    // Skips the store and notification when the same settings object is assigned
                    // again.
                    if (object.Equals(this.Data, value)) { return; }

                    this.SetValue(DataProperty, value);

                    this.OnPropertyChanged("Data");
                }
            }
            /// <summary>
            /// Registered with a change callback and no default value, so Data is null until it is
            /// set.
            /// </summary>
            public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(AppSettings), typeof(AppSettingsData_MonitorDependencyObject),
                             new FrameworkPropertyMetadata(OnDataChanged));

            /// <summary>
            /// WPF calls this whenever the stored value changes, including when a binding calls
            /// SetValue directly and skips the CLR setter. It forwards the change as a
            /// PropertyChanged for "Data".
            /// </summary>
            static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                AppSettingsData_MonitorDependencyObject obj = d as AppSettingsData_MonitorDependencyObject;
                // The callback is static and only gets a DependencyObject, so anything other than
                // this type is ignored.
                if (obj == null) { return; }

                obj.OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Settings for a custom step or jog amount, counted in frames or in milliseconds depending
        /// on mode.
        /// </summary>
        public class StepJogCustomParam : ObjectWithApplyDefaultValue
        {
            public enum Mode
            {
                /// <summary>
                /// The Description text is attached to each value, and FRAME is 0, so it is the
                /// value of a field that was never set.
                /// </summary>
                [Description("Frame")] FRAME = 0,
                [Description("Time")] TIME = 1,
            }

            public Mode mode
            {
                get => this._mode;
                set
                {
                    if (this._mode == value) { return; }
                    this._mode = value;
                    this.OnPropertyChanged("mode");
                }
            }
            private Mode _mode;

            /// <summary>
            /// The Range rule (at least 2) is only data-annotation metadata. The setter accepts any
            /// value, including null, and only a validator that reads the attribute enforces it.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Range(2, int.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int? frameValue
            {
                get => this._frameValue;
                set
                {
                    // For nullable values this compares boxed values, so null to null counts as
                    // unchanged and raises nothing.
                    if (int.Equals(this._frameValue, value)) { return; }
                    this._frameValue = value;
                    this.OnPropertyChanged("frameValue");
                }
            }

            private int? _frameValue;

            /// <summary>
            /// Same as frameValue: the non-negative range is declared but not enforced by the
            /// setter.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Range(0, double.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double? timeValueInMilliSeconds
            {
                get => this._timeValueInMilliSeconds;
                set
                {
                    if (double.Equals(this._timeValueInMilliSeconds, value)) { return; }
                    this._timeValueInMilliSeconds = value;
                    this.OnPropertyChanged("timeValueInMilliSeconds");
                }
            }
            private double? _timeValueInMilliSeconds;
        }
        #endregion

        #region Subtitle Overlay

        /// <summary>
        /// Subtitle file paths gathered per format, SCC and PAC, kept in separate lists.
        /// </summary>
        public class UnresolvedSubtitleFiles
        {
            public List<string> unresolvedSCCFiles { get; set; }
            public List<string> unresolvedPACFiles { get; set; }

            /// <summary>
            /// Both lists start empty, so callers can add to them without a null check.
            /// </summary>
            public UnresolvedSubtitleFiles()
            {
                this.unresolvedSCCFiles = new List<string>();
                this.unresolvedPACFiles = new List<string>();
            }
        }

        #endregion

        #region View Data Models

        /// <summary>
        /// Timing record for one asset load: overall start and end times, the start and done time
        /// of each step, and free-form log entries.
        /// </summary>
        public class LoadFileProcessingTimeStatistics
        {
            public AssetPackage AssetPackage { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            // Steps of the load timed one by one (start, done and the time between).
            public TimeSpan TotalTime { get; set; }
            public TimeSpan AppFileSourceResolutionTime { get; set; }
            public TimeSpan RealAppFileSourceResolutionTime { get; set; }
            public TimeSpan HlsAppFileSourceResolutionTime { get; set; }
            public TimeSpan HlsSetFileNameTime { get; set; }
            public TimeSpan HlsPrepareSubtitleTrackListTime { get; set; }
            public TimeSpan HlsInitializeSubtitleTracksTime { get; set; }
            public TimeSpan HlsPrepareSubtitlesTime { get; set; }
            public DateTime AppFileSourceStartResolve { get; set; }
            public DateTime AppFileSourceDoneResolve { get; set; }
            public DateTime HlsAppFileSourceStartResolve { get; set; }
            public DateTime HlsAppFileSourceDoneResolve { get; set; }
            public DateTime HlsSetFileNameStartTime { get; set; }
            public DateTime HlsSetFileNameDoneTime { get; set; }
            public DateTime HlsPrepareSubtitleTrackListStartTime { get; set; }
            public DateTime HlsPrepareSubtitleTrackListDoneTime { get; set; }
            public DateTime HlsInitializeSubtitleTracksStartTime { get; set; }
            public DateTime HlsInitializeSubtitleTracksDoneTime { get; set; }
            public DateTime HlsPrepareSubtitlesStartTime { get; set; }
            public DateTime HlsPrepareSubtitlesDoneTime { get; set; }

            /// <summary>
            /// Clamped so that it is never negative. If EndTime is still the default
            /// DateTime.MinValue, or earlier than StartTime, the result is 0. Start 10:00:00.0 and
            /// end 10:00:02.5 give 2.5.
            /// </summary>
            public double DurationInSeconds
            {
                get
                {
                    double dDuration = EndTime.Subtract(StartTime).TotalSeconds;
                    if (dDuration <= 0)
                    {
                        dDuration = 0;
                    }
                    return dDuration;
                }
            }

            /// <summary>
            /// Starts as an empty list, so log items can be appended without a null check.
            /// </summary>
            public List<LoadFileProcessingTimeStatisticsLogItem> LogItems { get; set; } = new List<LoadFileProcessingTimeStatisticsLogItem>();
        }

        /// <summary>
        /// One timestamped note added during a load.
        /// </summary>
        public class LoadFileProcessingTimeStatisticsLogItem
        {
            public String Description { get; set; }
            public DateTime LogTime { get; set; }
        }
        #endregion
        #region Data Models
        /// <summary>
        /// Outcome of a file load: success and cancel flags, an optional error code, and messages.
        /// </summary>
        public class LoadFileResult : ObjectWithApplyDefaultValue
        {
            public bool Success
            {
                get => this._Success;
                set
                {
                    if (this._Success == value) { return; }
                    this._Success = value;
                    this.OnPropertyChanged("Success");
                }
            }
            private bool _Success;

            public bool Cancelled
            {
                get => this._Cancelled;
                set
                {
                    if (this._Cancelled == value) { return; }
                    this._Cancelled = value;
                    this.OnPropertyChanged("Cancelled");
                }
            }
            private bool _Cancelled;

            /// <summary>
            /// Null means no error code is set. Nullable.Equals treats two nulls as equal and
            /// compares values otherwise.
            /// </summary>
            public AXPlayerWrapper.LoadFileResult.ErrorCode? ErrCode
            {
                get => this._ErrCode;
                set
                {
                    if (Nullable.Equals(this._ErrCode, value)) { return; }
                    this._ErrCode = value;
                    this.OnPropertyChanged("ErrCode");
                }
            }
            /// <summary>
            /// Starts null, so a result that was never given an error code reports none.
            /// </summary>
            private AXPlayerWrapper.LoadFileResult.ErrorCode? _ErrCode = null;

            /// <summary>
            /// The setter compares references, so adding to the existing list raises no
            /// notification. Only assigning a different list does.
            /// </summary>
            public List<string> ErrMsgs
            {
                get => this._ErrMsgs;
                set
                {
                    if (object.Equals(this._ErrMsgs, value)) { return; }
                    this._ErrMsgs = value;
                    this.OnPropertyChanged("ErrMsgs");
                }
            }
            /// <summary>
            /// Starts as an empty list rather than null.
            /// </summary>
            private List<string> _ErrMsgs = new List<string>();
        }
        #endregion

        #region OLD SUBTITLE OVERLAY LOGIC

        /// <summary>
        /// A time code string with an index and a start flag, all set together by the constructor.
        /// </summary>
        private class SubtitleTimeCode
        {
            public int Index { get; set; }
            public string TC { get; set; }
            public Boolean IsStartTC { get; set; }

            public SubtitleTimeCode(int iIndex, string sTC, Boolean bIsStartTC)
            {
                Index = iIndex;
                TC = sTC;
                IsStartTC = bIsStartTC;
            }
        }

        #endregion



        #region Data Models 41

        /// <summary>
        /// Pairs a marker resource with the asset composition data it goes with.
        /// </summary>
        public class MarkerResourceWithCompositionData
        {
            public MarkerResource markerResource { get; set; }
            public CommonClass.Data.AssetPackage.Asset.CompositionData compositionData { get; set; }
        }
        /// <summary>
        /// Groups two folder names with a product info record. All three are plain settable
        /// properties with no change notification.
        /// </summary>
        public class ProductInfoClass
        {
            public string CompanyFolderName { get; set; }
            public string ProductFolderName { get; set; }
            public ProductInfo ProductInfo { get; set; }
        }
        #endregion

        /// <summary>
        /// Language detection state for one external subtitle track, identified by its track
        /// number. Both properties raise PropertyChanged only when the value changes.
        /// </summary>
        public class ExternalSubtitlesLanguageDetectionState : ObjectWithApplyDefaultValue
        {
            public int TrackNo
            {
                get => this._TrackNo;
                set
                {
                    if (this._TrackNo == value) { return; }
                    this._TrackNo = value;
                    this.OnPropertyChanged("TrackNo");
                }
            }
            private int _TrackNo;

            public LanguageDetectionState State
            {
                get => this._State;
                set
                {
                    if (this._State == value) { return; }
                    this._State = value;
                    this.OnPropertyChanged("State");
                }
            }
            private LanguageDetectionState _State;
        }


    }
}
