/*
 * Defines the playback group of application settings as a partial class nested in AppSettings.
 * Each public property keeps its value in a private field and calls OnPropertyChanged with its own
 * name only when the value really changes. The comparison is == for bools, ints and enums,
 * Object.Equals for the object-valued sub-settings and Nullable.Equals for the optional audio
 * advance. The constructor creates every object-valued setting, including an empty custom scaling
 * collection, through those setters. Two nested classes, AudioDeviceSettings and a partial
 * CustomScalingOption, each wrap a single string behind the same ordinal compare-and-notify
 * setter.
 */
using CommonControls.Code.MainPlayer.WebSocket.Options;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : ApplicationSettingsBase
    {

        [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhereParentClass]
        public partial class Playback : IXVELIO.Object.ObjectWithApplyDefaultValue
        {

            private int m_firstFrameNumberForDisplay;
            private bool m_enablePCdisplay;
            private bool m_autoPlayOnLoad;
            private bool m_resumePlaybackAfterScrubbing;
            private bool m_resumePlaybackAfterSelectingAnnotation;
            private bool m_swapInterlace;
            private bool m_swapFieldOrder;
            private bool m_forceInterlace;
            private bool m_enableAudioWhenShuttle;
            private bool m_showBadFrames;
            private bool m_showD10VANC;
            private ControlTimeCode m_controlTimeCodeStart;
            private FrameSequence m_frameSequence;
            /// <summary>
            /// Nullable so that no advance at all is distinct from an advance of 0; the field
            /// starts null.
            /// </summary>
            private System.Nullable<long> m_audioDelayAdvance;
            private Data.AssetPackage.AudioDelay m_audioDelay;
            private AudioDeviceSettings m_audioDeviceSettings;
            private Data.AXPlayerWrapper.InterlaceJogMode m_interlaceJogMode;
            private Data.AXPlayerWrapper.ScalingMethod m_scalingMethod;
            /// <summary>
            /// Items added to or removed from this collection raise its own CollectionChanged, not
            /// this class's OnPropertyChanged, which fires only when the whole collection is
            /// replaced.
            /// </summary>
            private ObservableCollection<CustomScalingOption> m_customScalingOptions;
            private Deinterlace m_deinterlace;
            private bool m_forceStripedTCR;
            private bool m_useDropFrameForAutoTimecodeTrack;
            private bool m_enableExtendedTimecodeFrameCount;
            private AlphaChannel m_alphaChannel;

            /// <summary>
            /// Metadata default is 1, but the int field starts at 0 and nothing here assigns 1 to
            /// it; the attribute alone does not set the value.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(1)]
            public int firstFrameNumberForDisplay
            {
                get { return m_firstFrameNumberForDisplay; }
                set
                {
                    if (m_firstFrameNumberForDisplay == value)
                    {
                        return;
                    }

                    m_firstFrameNumberForDisplay = value;
                    OnPropertyChanged("firstFrameNumberForDisplay");
                }
            }


            /// <summary>
            /// Of the properties below, one of only two without OptionInIrisAnywhere;
            /// customScalingOptions is the other.
            /// </summary>
            [DefaultValue(true)]
            public bool enablePCdisplay
            {
                get { return m_enablePCdisplay; }
                set
                {
                    if (m_enablePCdisplay == value)
                    {
                        return;
                    }

                    m_enablePCdisplay = value;
                    OnPropertyChanged("enablePCdisplay");
                }
            }


            /// <summary>
            /// Attribute order on these properties varies, OptionInIrisAnywhere sometimes before
            /// DefaultValue and sometimes after, and makes no difference to either attribute.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(true)]
            public bool autoPlayOnLoad
            {
                get { return m_autoPlayOnLoad; }
                set
                {
                    if (m_autoPlayOnLoad == value)
                    {
                        return;
                    }

                    m_autoPlayOnLoad = value;
                    OnPropertyChanged("autoPlayOnLoad");
                }
            }

            /// <summary>
            /// Defaults true while resumePlaybackAfterSelectingAnnotation below defaults false; the
            /// two flags are independent and neither setter reads the other.
            /// </summary>
            [DefaultValue(true)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool resumePlaybackAfterScrubbing
            {
                get { return m_resumePlaybackAfterScrubbing; }
                set
                {
                    if (m_resumePlaybackAfterScrubbing == value)
                    {
                        return;
                    }

                    m_resumePlaybackAfterScrubbing = value;
                    OnPropertyChanged("resumePlaybackAfterScrubbing");
                }
            }

            [DefaultValue(false)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool resumePlaybackAfterSelectingAnnotation
            {
                get { return m_resumePlaybackAfterSelectingAnnotation; }
                set
                {
                    if (m_resumePlaybackAfterSelectingAnnotation == value)
                    {
                        return;
                    }

                    m_resumePlaybackAfterSelectingAnnotation = value;
                    OnPropertyChanged("resumePlaybackAfterSelectingAnnotation");
                }
            }

            /// <summary>
            /// swapInterlace, swapFieldOrder and forceInterlace are separate flags, all false by
            /// metadata; no setter checks or adjusts any combination of them.
            /// </summary>
            [DefaultValue(false)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool swapInterlace
            {
                get { return m_swapInterlace; }
                set
                {
                    if (m_swapInterlace == value)
                    {
                        return;
                    }

                    m_swapInterlace = value;
                    OnPropertyChanged("swapInterlace");
                }
            }

            [DefaultValue(false)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool swapFieldOrder
            {
                get { return m_swapFieldOrder; }
                set
                {
                    if (m_swapFieldOrder == value)
                    {
                        return;
                    }

                    m_swapFieldOrder = value;
                    OnPropertyChanged("swapFieldOrder");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool forceInterlace
            {
                get { return m_forceInterlace; }
                set
                {
                    if (m_forceInterlace == value)
                    {
                        return;
                    }

                    m_forceInterlace = value;
                    OnPropertyChanged("forceInterlace");
                }
            }

            /// <summary>
            /// Unlike the interlace flags above, this and showBadFrames default to true in
            /// metadata.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(true)]
            public bool enableAudioWhenShuttle
            {
                get { return m_enableAudioWhenShuttle; }
                set
                {
                    if (m_enableAudioWhenShuttle == value)
                    {
                        return;
                    }

                    m_enableAudioWhenShuttle = value;
                    OnPropertyChanged("enableAudioWhenShuttle");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(true)]
            public bool showBadFrames
            {
                get { return m_showBadFrames; }
                set
                {
                    if (m_showBadFrames == value)
                    {
                        return;
                    }

                    m_showBadFrames = value;
                    OnPropertyChanged("showBadFrames");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool showD10VANC
            {
                get { return m_showD10VANC; }
                set
                {
                    if (m_showD10VANC == value)
                    {
                        return;
                    }

                    m_showD10VANC = value;
                    OnPropertyChanged("showD10VANC");
                }
            }


            /// <summary>
            /// Object.Equals treats a new instance as equal to the stored one only if
            /// ControlTimeCode overrides Equals; edits to the stored instance's members never pass
            /// through this setter.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public ControlTimeCode controlTimeCodeStart
            {
                get { return m_controlTimeCodeStart; }
                set
                {
                    if (Object.Equals(m_controlTimeCodeStart, value))
                    {
                        return;
                    }

                    m_controlTimeCodeStart = value;
                    OnPropertyChanged("controlTimeCodeStart");
                }
            }

            /// <summary>
            /// Same object-valued pattern as controlTimeCodeStart; the first value it holds is the
            /// new FrameSequence from the constructor.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public FrameSequence frameSequence
            {
                get { return m_frameSequence; }
                set
                {
                    if (Object.Equals(m_frameSequence, value))
                    {
                        return;
                    }

                    m_frameSequence = value;
                    OnPropertyChanged("frameSequence");
                }
            }

            /// <summary>
            /// DefaultValue(null) records the same null the field already starts with, so attribute
            /// and field agree without any constructor step.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(null)]
            public System.Nullable<long> audioDelayAdvance
            {
                get { return m_audioDelayAdvance; }
                set
                {
                    // Nullable.Equals: null equals null, null differs from 0, and two values
                    // compare by number, so going from null to 0 stores and notifies while 250 to
                    // 250 returns early.
                    if (Nullable.Equals(m_audioDelayAdvance, value))
                    {
                        return;
                    }

                    m_audioDelayAdvance = value;
                    OnPropertyChanged("audioDelayAdvance");
                }
            }

            /// <summary>
            /// Set in the constructor to a fresh AudioDelay; like the other object-valued settings,
            /// only replacing the whole object notifies here.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AssetPackage.AudioDelay audioDelay
            {
                get { return m_audioDelay; }
                set
                {
                    if (object.Equals(m_audioDelay, value))
                    {
                        return;
                    }

                    m_audioDelay = value;
                    OnPropertyChanged("audioDelay");
                }
            }


            /// <summary>
            /// Replacing the wrapper notifies here as audioDeviceSettings, while changing
            /// activeAudioDeviceID inside it notifies on the wrapper instead.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public AudioDeviceSettings audioDeviceSettings
            {
                get { return m_audioDeviceSettings; }
                set
                {
                    if (object.Equals(m_audioDeviceSettings, value))
                    {
                        return;
                    }

                    m_audioDeviceSettings = value;
                    OnPropertyChanged("audioDeviceSettings");
                }
            }


            /// <summary>
            /// The metadata names MixedFields, yet the field begins at the enum's zero value, so
            /// the two agree only if MixedFields is that zero value.
            /// </summary>
            [DefaultValue(Data.AXPlayerWrapper.InterlaceJogMode.MixedFields)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerWrapper.InterlaceJogMode interlaceJogMode
            {
                get { return m_interlaceJogMode; }
                set
                {
                    if (m_interlaceJogMode == value)
                    {
                        return;
                    }

                    m_interlaceJogMode = value;
                    OnPropertyChanged("interlaceJogMode");
                }
            }


            /// <summary>
            /// Same metadata-only default as interlaceJogMode, here AUTO; the field starts at the
            /// enum's zero value.
            /// </summary>
            [DefaultValue(Data.AXPlayerWrapper.ScalingMethod.AUTO)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerWrapper.ScalingMethod scalingMethod
            {
                get { return m_scalingMethod; }
                set
                {
                    if (m_scalingMethod == value)
                    {
                        return;
                    }

                    m_scalingMethod = value;
                    OnPropertyChanged("scalingMethod");
                }
            }


            /// <summary>
            /// ObservableCollection keeps reference equality, so only a different collection
            /// instance passes the guard; assigning the same instance returns early even after its
            /// items changed.
            /// </summary>
            public ObservableCollection<CustomScalingOption> customScalingOptions
            {
                get { return m_customScalingOptions; }
                set
                {
                    if (object.Equals(m_customScalingOptions, value))
                    {
                        return;
                    }

                    m_customScalingOptions = value;
                    OnPropertyChanged("customScalingOptions");
                }
            }

            /// <summary>
            /// Holds the Deinterlace object created by the constructor; replacing it notifies, but
            /// editing it in place does not notify here.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Deinterlace deinterlace
            {
                get { return m_deinterlace; }
                set
                {
                    if (object.Equals(m_deinterlace, value))
                    {
                        return;
                    }

                    m_deinterlace = value;
                    OnPropertyChanged("deinterlace");
                }
            }


            /// <summary>
            /// forceStripedTCR, useDropFrameForAutoTimecodeTrack and
            /// enableExtendedTimecodeFrameCount all default false in metadata and are stored
            /// independently.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool forceStripedTCR
            {
                get { return m_forceStripedTCR; }
                set
                {
                    if (m_forceStripedTCR == value)
                    {
                        return;
                    }

                    m_forceStripedTCR = value;
                    OnPropertyChanged("forceStripedTCR");
                }
            }

            [DefaultValue(false)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool useDropFrameForAutoTimecodeTrack
            {
                get { return m_useDropFrameForAutoTimecodeTrack; }
                set
                {
                    if (m_useDropFrameForAutoTimecodeTrack == value)
                    {
                        return;
                    }

                    m_useDropFrameForAutoTimecodeTrack = value;
                    OnPropertyChanged("useDropFrameForAutoTimecodeTrack");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool enableExtendedTimecodeFrameCount
            {
                get { return m_enableExtendedTimecodeFrameCount; }
                set
                {
                    if (m_enableExtendedTimecodeFrameCount == value)
                    {
                        return;
                    }

                    m_enableExtendedTimecodeFrameCount = value;
                    OnPropertyChanged("enableExtendedTimecodeFrameCount");
                }
            }

            /// <summary>
            /// Created in the constructor like the other object-valued settings, so it is not null
            /// on a new Playback unless a caller assigns null, which the guard stores and notifies
            /// like any other change.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public AlphaChannel alphaChannel
            {
                get { return m_alphaChannel; }
                set
                {
                    if (object.Equals(m_alphaChannel, value))
                    {
                        return;
                    }

                    m_alphaChannel = value;
                    OnPropertyChanged("alphaChannel");
                }
            }



            /// <summary>
            /// Fills in only the object-valued settings; bool, int and enum fields keep their zero
            /// values and audioDelayAdvance stays null, whatever their DefaultValue attributes say.
            /// </summary>
            public Playback()
            {
                // Each assignment passes through its setter and equality guard, so construction
                // can raise OnPropertyChanged once per line here, seven in all.
                this.controlTimeCodeStart = new ControlTimeCode();
                this.frameSequence = new FrameSequence();
                this.deinterlace = new Deinterlace();
                // Starts empty, not null, so enumerating it on a new Playback yields zero items.
                this.customScalingOptions = new ObservableCollection<CustomScalingOption>();
                this.alphaChannel = new AlphaChannel();

                // Written without the this. prefix but goes through the same setter as its
                // neighbours.
                audioDelay = new Data.AssetPackage.AudioDelay();
                this.audioDeviceSettings = new AudioDeviceSettings();
            }


            /// <summary>
            /// Wraps one string so the audio device choice can be replaced as a unit or changed in
            /// place with its own notification.
            /// </summary>
            public class AudioDeviceSettings : IXVELIO.Object.ObjectWithApplyDefaultValue
            {

                private string m_activeAudioDeviceID;

                /// <summary>
                /// Metadata says empty string, but the field starts null; under the ordinal compare
                /// below those differ, so a first assignment of an empty string still stores and
                /// notifies.
                /// </summary>
                [DefaultValue("")]
                public string activeAudioDeviceID
                {
                    get { return m_activeAudioDeviceID; }
                    set
                    {
                        // Ordinal and case-sensitive: two identifiers differing only in letter
                        // case count as a change.
                        if (string.Equals(m_activeAudioDeviceID, value, StringComparison.Ordinal))
                        {
                            return;
                        }

                        m_activeAudioDeviceID = value;
                        OnPropertyChanged("activeAudioDeviceID");
                    }
                }

            }


            public partial class CustomScalingOption : IXVELIO.Object.ObjectWithApplyDefaultValue
            {

                private string m_description;

                /// <summary>
                /// Carries no DefaultValue, so a new option's description is null until assigned.
                /// </summary>
                public string description
                {
                    get { return m_description; }
                    set
                    {
                        // Ordinal comparison: changing "Fit" to "fit" stores and notifies, while
                        // assigning null over null returns early.
                        if (string.Equals(m_description, value, StringComparison.Ordinal))
                        {
                            return;
                        }

                        m_description = value;
                        OnPropertyChanged("description");
                    }
                }

            }

        }

    }



}
