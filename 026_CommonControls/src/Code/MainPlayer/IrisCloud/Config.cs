/*
 * Defines the player's configuration tree. IrisCloudConfig holds the connection, scaling and
 * start-up settings, InitialSetting holds the start-up playback options, and
 * NetworkStreamsSettings holds the custom read-stream configs. Every property setter follows one
 * pattern: compare the new value with the stored one, return if they are equal, otherwise store it
 * and call OnPropertyChanged with the property name. Value types and nullables compare by value
 * and strings ordinally. Other objects compare through Equals, which for a class without its own
 * override means by reference.
 */
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Performance;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback;
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;

namespace CommonControls.Code.MainPlayer.IrisCloud
{
    /// <summary>
    /// Root of the settings. Only TCPConn and WampConn are filled in by the constructor; Scaling,
    /// ScalingForStreaming and InitSetting stay null until assigned, so code reading them must
    /// handle null.
    /// </summary>
    public class IrisCloudConfig : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Backing fields are written only through the setters below, which keeps change
        /// notification in step with the stored values.
        /// </summary>
        private TCPConn _TCPConn;
        private WampConn _WampConn;
        private Scaling _Scaling;
        private ScalingForStreaming _ScalingForStreaming;
        private InitialSetting _InitSetting;
        private bool _MakeIrisQuitWhenNoConnection;
        private string _AssetsDirectoryBasePath;

        /// <summary>
        /// Assigning the same instance does nothing. Assigning a different instance raises the
        /// change even if its contents match, unless the type overrides Equals.
        /// </summary>
        public TCPConn TCPConn { get => _TCPConn; set { if (Equals(_TCPConn, value)) return; _TCPConn = value; OnPropertyChanged(nameof(TCPConn)); } }
        public WampConn WampConn { get => _WampConn; set { if (Equals(_WampConn, value)) return; _WampConn = value; OnPropertyChanged(nameof(WampConn)); } }
        public Scaling Scaling { get => _Scaling; set { if (Equals(_Scaling, value)) return; _Scaling = value; OnPropertyChanged(nameof(Scaling)); } }
        public ScalingForStreaming ScalingForStreaming { get => _ScalingForStreaming; set { if (Equals(_ScalingForStreaming, value)) return; _ScalingForStreaming = value; OnPropertyChanged(nameof(ScalingForStreaming)); } }
        public InitialSetting InitSetting { get => _InitSetting; set { if (Equals(_InitSetting, value)) return; _InitSetting = value; OnPropertyChanged(nameof(InitSetting)); } }

        /// <summary>
        /// Plain bool, so it is false until set; the setter raises a change only when the value
        /// actually flips.
        /// </summary>
        public bool MakeIrisQuitWhenNoConnection { 
            get => _MakeIrisQuitWhenNoConnection; 
            set { if (_MakeIrisQuitWhenNoConnection == value) return; _MakeIrisQuitWhenNoConnection = value; OnPropertyChanged(nameof(MakeIrisQuitWhenNoConnection)); } }

        public string AssetsDirectoryBasePath {
            get => _AssetsDirectoryBasePath;
            set
            {
                // Ordinal comparison: a change of letter case alone counts as a new value and
                // raises the event, while null to null does not.
                if (string.Equals(_AssetsDirectoryBasePath, value, StringComparison.Ordinal)) return;
                _AssetsDirectoryBasePath = value;
                OnPropertyChanged(nameof(AssetsDirectoryBasePath));
            }
        }

        /// <summary>
        /// Both connection objects are assigned through their setters, so OnPropertyChanged runs
        /// for TCPConn and WampConn during construction.
        /// </summary>
        public IrisCloudConfig()
        {
            TCPConn = new TCPConn();
            WampConn = new WampConn();
        }

        /* e.g. Playback settings settings that apply on the start of the iris*/
        public class InitialSetting : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Every option here is nullable or a reference type, so each can be null, which is
            /// distinct from false or zero; a new instance has all of them null.
            /// </summary>
            private bool? _EnablePcDisplay;
            private bool? _DontShowLoginDialogOnStartup;
            /// <summary>
            /// Equals on the boxed nullable compares by value, so setting the same mode again
            /// raises nothing.
            /// </summary>
            private AXPlayerWrapper.FrameRateMode? _FrameSequence_FrameRateMode;
            private AXPlayerWrapper.HDRMode? _HDRMode;
            private bool? mHDRSplitScreen;
            private bool? mDolbyAtmos_Enable;
            private bool? mDolbyE_Enable;
            private bool? mDolbyVision_ExtractAssetMetadata;
            private bool? mDolbyVision_ValidateAssetMetadata;
            private bool? mDigitalAudio_EnablePassThrough;
            private bool? mSDI_Enable;
            private bool? mPlayOnLoad;
            private bool? mShowAudioWaveformsToolWindow;
            private bool? mMute;
            private bool? mMinimized;
            private bool? mDisableSignedOutFromAnotherPlaceCheck;
            /// <summary>
            /// Stored as given: the setter does no range check, so zero or negative values are
            /// kept.
            /// </summary>
            private double? mPlayBuffersTimeSeconds;
            /// <summary>
            /// Not clamped: any int, including values above 100 or below 0, is stored.
            /// </summary>
            private int? mStartPlaybackAfterBuffersFilledPercent;
            /// <summary>
            /// null and 0 are distinct states here; the setter interprets neither.
            /// </summary>
            private int? mDecoderThreads;
            private J2KDecoder mJ2KDecoder;
            /// <summary>
            /// Compared ordinally like AssetsDirectoryBasePath, and stored as given without path
            /// normalization.
            /// </summary>
            private string _TempFolder;
            private NetworkStreamsSettings mNetworkStreamsSettings;

            // For showing pcdisplays
            public bool? EnablePcDisplay { get => _EnablePcDisplay; set { if (Equals(_EnablePcDisplay, value)) return; _EnablePcDisplay = value; OnPropertyChanged(nameof(EnablePcDisplay)); } }

            public bool? DontShowLoginDialogOnStartup { get => _DontShowLoginDialogOnStartup; set { if (Equals(_DontShowLoginDialogOnStartup, value)) return; _DontShowLoginDialogOnStartup = value; OnPropertyChanged(nameof(DontShowLoginDialogOnStartup)); } }

            public AXPlayerWrapper.FrameRateMode? FrameSequence_FrameRateMode { get => _FrameSequence_FrameRateMode; set { if (Equals(_FrameSequence_FrameRateMode, value)) return; _FrameSequence_FrameRateMode = value; OnPropertyChanged(nameof(FrameSequence_FrameRateMode)); } }
            public AXPlayerWrapper.HDRMode? HDRMode { get => _HDRMode; set { if (Equals(_HDRMode, value)) return; _HDRMode = value; OnPropertyChanged(nameof(HDRMode)); } }
            public bool? HDRSplitScreen { get => mHDRSplitScreen; set { if (Equals(mHDRSplitScreen, value)) return; mHDRSplitScreen = value; OnPropertyChanged(nameof(HDRSplitScreen)); } }
            public bool? DolbyAtmos_Enable { get => mDolbyAtmos_Enable; set { if (Equals(mDolbyAtmos_Enable, value)) return; mDolbyAtmos_Enable = value; OnPropertyChanged(nameof(DolbyAtmos_Enable)); } }
            public bool? DolbyE_Enable { get => mDolbyE_Enable; set { if (Equals(mDolbyE_Enable, value)) return; mDolbyE_Enable = value; OnPropertyChanged(nameof(DolbyE_Enable)); } }
            public bool? DolbyVision_ExtractAssetMetadata { get => mDolbyVision_ExtractAssetMetadata; set { if (Equals(mDolbyVision_ExtractAssetMetadata, value)) return; mDolbyVision_ExtractAssetMetadata = value; OnPropertyChanged(nameof(DolbyVision_ExtractAssetMetadata)); } }
            public bool? DolbyVision_ValidateAssetMetadata { get => mDolbyVision_ValidateAssetMetadata; set { if (Equals(mDolbyVision_ValidateAssetMetadata, value)) return; mDolbyVision_ValidateAssetMetadata = value; OnPropertyChanged(nameof(DolbyVision_ValidateAssetMetadata)); } }
            public bool? DigitalAudio_EnablePassThrough { get => mDigitalAudio_EnablePassThrough; set { if (Equals(mDigitalAudio_EnablePassThrough, value)) return; mDigitalAudio_EnablePassThrough = value; OnPropertyChanged(nameof(DigitalAudio_EnablePassThrough)); } }
            public bool? SDI_Enable { get => mSDI_Enable; set { if (Equals(mSDI_Enable, value)) return; mSDI_Enable = value; OnPropertyChanged(nameof(SDI_Enable)); } }
            public bool? PlayOnLoad { get => mPlayOnLoad; set { if (Equals(mPlayOnLoad, value)) return; mPlayOnLoad = value; OnPropertyChanged(nameof(PlayOnLoad)); } }
            public bool? ShowAudioWaveformsToolWindow { get => mShowAudioWaveformsToolWindow; set { if (Equals(mShowAudioWaveformsToolWindow, value)) return; mShowAudioWaveformsToolWindow = value; OnPropertyChanged(nameof(ShowAudioWaveformsToolWindow)); } }
            public bool? Mute { get => mMute; set { if (Equals(mMute, value)) return; mMute = value; OnPropertyChanged(nameof(Mute)); } }
            public bool? Minimized { get => mMinimized; set { if (Equals(mMinimized, value)) return; mMinimized = value; OnPropertyChanged(nameof(Minimized)); } }
            public bool? DisableSignedOutFromAnotherPlaceCheck { get => mDisableSignedOutFromAnotherPlaceCheck; set { if (Equals(mDisableSignedOutFromAnotherPlaceCheck, value)) return; mDisableSignedOutFromAnotherPlaceCheck = value; OnPropertyChanged(nameof(DisableSignedOutFromAnotherPlaceCheck)); } }
            public double? PlayBuffersTimeSeconds { get => mPlayBuffersTimeSeconds; set { if (Equals(mPlayBuffersTimeSeconds, value)) return; mPlayBuffersTimeSeconds = value; OnPropertyChanged(nameof(PlayBuffersTimeSeconds)); } }
            public int? StartPlaybackAfterBuffersFilledPercent { get => mStartPlaybackAfterBuffersFilledPercent; set { if (Equals(mStartPlaybackAfterBuffersFilledPercent, value)) return; mStartPlaybackAfterBuffersFilledPercent = value; OnPropertyChanged(nameof(StartPlaybackAfterBuffersFilledPercent)); } }
            public int? DecoderThreads { get => mDecoderThreads; set { if (Equals(mDecoderThreads, value)) return; mDecoderThreads = value; OnPropertyChanged(nameof(DecoderThreads)); } }
            public J2KDecoder J2KDecoder { get => mJ2KDecoder; set { if (Equals(mJ2KDecoder, value)) return; mJ2KDecoder = value; OnPropertyChanged(nameof(J2KDecoder)); } }
            public string TempFolder { get => _TempFolder; set { if (string.Equals(_TempFolder, value, StringComparison.Ordinal)) return; _TempFolder = value; OnPropertyChanged(nameof(TempFolder)); } }
            /// <summary>
            /// Changes made inside the current NetworkStreamsSettings raise that object's own
            /// events; this setter fires only when a different object is assigned.
            /// </summary>
            public NetworkStreamsSettings NetworkStreamsSettings { get => mNetworkStreamsSettings; set { if (Equals(mNetworkStreamsSettings, value)) return; mNetworkStreamsSettings = value; OnPropertyChanged(nameof(NetworkStreamsSettings)); } }
        }
    }

    /// <summary>
    /// Groups the custom ReadStreamConfig list with the UseCustomReadStreamConfigOnly flag.
    /// </summary>
    public class NetworkStreamsSettings : ObjectWithApplyDefaultValue
    {
        private List<ReadStreamConfig> mCustomReadStreamConfigs;
        private bool mUseCustomReadStreamConfigOnly;

        /// <summary>
        /// The list is compared by reference: Add or Remove on the current list raises no change
        /// event, and only assigning another list does.
        /// </summary>
        public List<ReadStreamConfig> CustomReadStreamConfigs { get => mCustomReadStreamConfigs; set { if (Equals(mCustomReadStreamConfigs, value)) return; mCustomReadStreamConfigs = value; OnPropertyChanged(nameof(CustomReadStreamConfigs)); } }
        /// <summary>
        /// DefaultValue(false) records the same value the bool field starts with, so the attribute
        /// and the actual default agree.
        /// </summary>
        [DefaultValue(false)]
        public bool UseCustomReadStreamConfigOnly {
            get => mUseCustomReadStreamConfigOnly;
            set
            {
                if (mUseCustomReadStreamConfigOnly == value) return;
                mUseCustomReadStreamConfigOnly = value;
                OnPropertyChanged(nameof(UseCustomReadStreamConfigOnly));
            }
        }
    }
}
