/*
 * Holds the player's user-scoped settings sections on top of ApplicationSettingsBase, with storage
 * routed through ARPSettingsProvider. Each section property reads its object from the settings
 * store and puts a fresh default there when the slot is empty, so callers never get null. Some
 * getters also rewrite the stored object on every read: they migrate an old field, reset
 * unsupported modes, fill empty lists, or encrypt a plain-text password. Setters skip equal values
 * and raise a property-change notification otherwise. AttachChangedHandler walks every section by
 * reflection and subscribes one handler to each change-notifying object it finds, so edits
 * anywhere in the tree reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using System.Reflection;
using IXVELIO.Object;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.Security.Cryptography;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    [OptionInIrisAnywhereParentClass]
    [SettingsProvider(typeof(ARPSettingsProvider))]
    public partial class AppSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Every section below follows the same pattern. The getter casts the stored slot to the
        /// section type and, on null, stores and returns a new default. The setter compares with
        /// the current value, then stores it and notifies. The string key must equal the property
        /// name, because ApplicationSettingsBase registers settings by property name. The event
        /// uses nameof while the key is a literal, so a rename must change both.
        /// </summary>
        [OptionInIrisAnywhere, UserScopedSetting]
        public General general
        {
            get
            {
                // The `as` cast yields null both for an empty slot and for a stored value of
                // another type, so either case ends up replaced by a new default.
                var returnValue = this["general"] as General;

                if (returnValue == null)
                {
                    returnValue = new General();
                    // Writing the default back makes later reads return this same instance, and it
                    // is the instance that gets persisted on save.
                    this["general"] = returnValue;
                }

                return returnValue;
            }

            set
            {
                // Reading `general` here runs the getter, so a default may be created just to do
                // the comparison. Passing the instance already stored returns early and raises no
                // notification.
                if (Equals(general, value))
                    return;
      
                this["general"] = value;
                // The notification goes out only after the new object is in the store, so a
                // handler that reads `general` sees the new value.
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(general)));
            }
        }

        /// <summary>
        /// Besides the lazy default, this getter moves the older audioDelayAdvance value into
        /// audioDelay.frames on every read.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public Playback playback
        {
            get
            {
                var returnValue = this["playback"] as Playback;

                if (returnValue == null)
                {
                    returnValue = new Playback();
                    this["playback"] = returnValue;
                }
              
                if (returnValue != null)
                {
                    // audioDelay must exist before the migration below, which writes into its
                    // frames field.
                    if (returnValue.audioDelay == null)
                        returnValue.audioDelay = new AudioDelay();

                    // For example, if audioDelayAdvance is 3, audioDelay.frames becomes 3 and
                    // audioDelayAdvance becomes null. The null check guards the cast to long,
                    // which would throw on an empty nullable.
                    if (returnValue.audioDelayAdvance != null)
                    {
                        returnValue.audioDelay.frames = (long)returnValue.audioDelayAdvance;
                        // Clearing the old field makes the migration happen once. Without it,
                        // every read would overwrite frames with the stale value and discard later
                        // edits to audioDelay.
                        returnValue.audioDelayAdvance = null;
                    }
                }

                return returnValue;
            }

            set
            {
                // The comparison reads `playback`, so the migration above also runs during a set.
                if (Equals(playback, value))
                    return;

                this["playback"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(playback)));
            }
        }

        /// <summary>
        /// Plain lazy-default section with no normalization on read.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public MXFSettings mxf
        {
            get
            {
                var returnValue = this["mxf"] as MXFSettings;

                if (returnValue == null)
                {
                    returnValue = new MXFSettings();
                    this["mxf"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(mxf, value))
                    return;

                this["mxf"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(mxf)));
            }
        }


        /// <summary>
        /// Same pattern, except the getter also calls PrepareDefault on each read.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public Overlays overlays
        {
            get
            {
                var returnValue = this["overlays"] as Overlays;

                if (returnValue == null)
                {
                    returnValue = new Overlays();
                    this["overlays"] = returnValue;
                }

                // PrepareDefault runs on every access, including the setter's comparison, not only
                // when the default is first created.
                returnValue.PrepareDefault();

                return returnValue;
            }

            set
            {
                if (Equals(overlays, value))
                    return;

                this["overlays"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(overlays)));
            }
        }


        /// <summary>
        /// Unlike most sections, this one carries only UserScopedSetting, without the
        /// OptionInIrisAnywhere marker.
        /// </summary>
        [UserScopedSetting]
        public Playlist playlist
        {
            get
            {
                var returnValue = this["playlist"] as Playlist;

                if (returnValue == null)
                {
                    returnValue = new Playlist();
                    this["playlist"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(playlist, value))
                    return;

                this["playlist"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(playlist)));
            }
        }

        /// <summary>
        /// The getter forces applyMode to OFF whenever it holds YCBCR_TO_RGB_FOR_BT2020_CONTENT or
        /// FORCE_YCBCR_TO_RGB, so neither mode survives a read.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere] 
        public HDR hdr
        {
            get
            {
                var returnValue = this["hdr"] as HDR;

                if (returnValue == null)
                {
                    returnValue = new HDR();
                    this["hdr"] = returnValue;
                }

                // OFF
                if (new List<HDRMode>() { HDRMode.YCBCR_TO_RGB_FOR_BT2020_CONTENT, HDRMode.FORCE_YCBCR_TO_RGB }.Contains(returnValue.applyMode))
                    returnValue.applyMode = HDRMode.OFF;

                // The reset changes the stored object itself, so the OFF value is what gets saved
                // on the next save, not just what this caller sees.
                return returnValue;
            }

            set
            {
                if (Equals(hdr, value))
                    return;

                this["hdr"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(hdr)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public DCP dcp
        {
            get
            {
                var returnValue = this["dcp"] as DCP;

                if (returnValue == null)
                {
                    returnValue = new DCP();
                    this["dcp"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(dcp, value))
                    return;

                this["dcp"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(dcp)));
            }
        }

        /// <summary>
        /// Plain lazy-default section carrying only UserScopedSetting.
        /// </summary>
        [UserScopedSetting]
        public Performance performance
        {
            get
            {
                var returnValue = this["performance"] as Performance;

                if (returnValue == null)
                {
                    returnValue = new Performance();
                    this["performance"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(performance, value))
                    return;

                this["performance"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(performance)));
            }
        }

        //SDI
        [UserScopedSetting]
        public SDI_output sdi_output
        {
            // Plain lazy-default getter. As with the other sections, the key "sdi_output" matches
            // the property name exactly, underscore included.
            get
            {
                var returnValue = this["sdi_output"] as SDI_output;

                if (returnValue == null)
                {
                    returnValue = new SDI_output();
                    this["sdi_output"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(sdi_output, value))
                    return;

                this["sdi_output"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(sdi_output)));
            }
        }


        /// <summary>
        /// Plain lazy-default section keyed by its underscored property name.
        /// </summary>
        [UserScopedSetting]
        public DVI_HDMI_fullscreen dvi_hdmi_fullscreen
        {
            get
            {
                var returnValue = this["dvi_hdmi_fullscreen"] as DVI_HDMI_fullscreen;

                if (returnValue == null)
                {
                    returnValue = new DVI_HDMI_fullscreen();
                    this["dvi_hdmi_fullscreen"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(dvi_hdmi_fullscreen, value))
                    return;

                this["dvi_hdmi_fullscreen"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(dvi_hdmi_fullscreen)));
            }
        }

        [UserScopedSetting, OptionInIrisAnywhere]
        public Subtitle subtitle
        {
            get
            {
                var returnValue = this["subtitle"] as Subtitle;

                if (returnValue == null)
                {
                    returnValue = new Subtitle();
                    this["subtitle"] = returnValue;
                }

                // When IsNullOrEmpty reports the page list as missing or empty, four default page
                // numbers are put back. A user who clears the list gets these defaults again on
                // the next read.
                if (returnValue.teletextPageNumbers.IsNullOrEmpty())
                    returnValue.teletextPageNumbers = new ObservableCollection<int>() { 0x801, 0x802, 0x888, 0x889 };

                return returnValue;
            }

            set
            {
                if (Equals(subtitle, value))
                    return;

                this["subtitle"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(subtitle)));
            }
        }

        /// <summary>
        /// Plain lazy-default section. Its locations collection is bridged to change notifications
        /// in AttachChangedHandler.
        /// </summary>
        [UserScopedSetting]
        public PackagesReader packagesReader
        {
            get
            {
                var returnValue = this["packagesReader"] as PackagesReader;

                if (returnValue == null)
                {
                    returnValue = new PackagesReader();
                    this["packagesReader"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(packagesReader, value))
                    return;

                this["packagesReader"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(packagesReader)));
            }
        }

        /// <summary>
        /// The property name, not the TimelineSettings type name, is the settings key.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public TimelineSettings timeline
        {
            get
            {
                var returnValue = this["timeline"] as TimelineSettings;

                if (returnValue == null)
                {
                    returnValue = new TimelineSettings();
                    this["timeline"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(timeline, value))
                    return;

                this["timeline"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(timeline)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public ShortcutKeysMapping shortcutKeysMapping
        {
            get
            {
                var returnValue = this["shortcutKeysMapping"] as ShortcutKeysMapping;

                if (returnValue == null)
                {
                    returnValue = new ShortcutKeysMapping();
                    this["shortcutKeysMapping"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(shortcutKeysMapping, value))
                    return;

                this["shortcutKeysMapping"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(shortcutKeysMapping)));
            }
        }


        /// <summary>
        /// This getter moves a plain-text password to its encrypted form and fills two default
        /// lists when they are empty. All of these changes go into the stored object and persist on
        /// the next save.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public Annotations annotations
        {
            get
            {
                var returnValue = this["annotations"] as Annotations;

                if (returnValue == null)
                {
                    returnValue = new Annotations();
                    this["annotations"] = returnValue;
                }

                // ENCRYPT PASSWORD
                if (returnValue != null && !string.IsNullOrEmpty(returnValue.password))
                {
                    // A new StringCrypt is created for each read that finds a plain-text password.
                    // Once the password is cleared, later reads skip this block.
                    var sc = new StringCrypt();
                    // The encrypted result overwrites any earlier encryptedPassword, so a newly
                    // typed plain password replaces the old one.
                    returnValue.encryptedPassword = sc.Encrypt(returnValue.password);

                    // Once the password is encrypted will be remove from app config file
                    returnValue.password = null;
                }

                // Five default color codes run from 5 down to 1, and only the two ends carry
                // descriptive text. An empty list is refilled on every read.
                if (returnValue.colorCodesDescriptions.IsNullOrEmpty())
                {
                    returnValue.colorCodesDescriptions = new List<Annotations.ColorCode>()
                    {
                        new Annotations.ColorCode() {value = 5, description = "5 = Highest"},
                        new Annotations.ColorCode() {value = 4, description = "4"},
                        new Annotations.ColorCode() {value = 3, description = "3"},
                        new Annotations.ColorCode() {value = 2, description = "2"},
                        new Annotations.ColorCode() {value = 1, description = "1 = Lowest"},
                    };
                }

                // Twelve placeholder messages numbered 1 to 12, all with empty text, fill the list
                // when it is empty.
                if (returnValue.preDefinedAnnotationMessages.IsNullOrEmpty())
                {
                    returnValue.preDefinedAnnotationMessages = new List<Annotations.PreDefinedAnnotationMessages>()
                    {
                        new Annotations.PreDefinedAnnotationMessages() {value = 1, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 2, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 3, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 4, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 5, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 6, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 7, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 8, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 9, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 10, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 11, message = ""},
                        new Annotations.PreDefinedAnnotationMessages() {value = 12, message = ""},
                    };
                }

                return returnValue;
            }

            set
            {
                // The comparison reads `annotations`, so encryption and list defaults also run
                // during a set.
                if (Equals(annotations, value))
                    return;

                this["annotations"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(annotations)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public Login login
        {
            get
            {
                var returnValue = this["login"] as Login;

                if (returnValue == null)
                {
                    returnValue = new Login();
                    this["login"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(login, value))
                    return;

                this["login"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(login)));
            }
        }

        // AudioMeter
        public const int AUDIO_METER_THRESHOLD_RED_MIN = -58;
        /// <summary>
        /// These audio meter bounds are integer constants. The red range spans -58 to 0. The yellow
        /// range spans -59 to YELLOW_MAX, which is derived as 0 - 1 = -1, so it stays one below
        /// RED_MAX if RED_MAX changes.
        /// </summary>
        public const int AUDIO_METER_THRESHOLD_RED_MAX = 0;
        public const int AUDIO_METER_THRESHOLD_YELLOW_MIN = -59;
        public const int AUDIO_METER_THRESHOLD_YELLOW_MAX = AUDIO_METER_THRESHOLD_RED_MAX - 1;

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public AudioMeter audioMeter
        {
            get
            {
                var returnValue = this["audioMeter"] as AudioMeter;

                if (returnValue == null)
                {
                    returnValue = new AudioMeter();
                    this["audioMeter"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(audioMeter, value))
                    return;

                this["audioMeter"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioMeter)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public AudioRouting audioRouting
        {
            get
            {
                var returnValue = this["audioRouting"] as AudioRouting;

                if (returnValue == null)
                {
                    returnValue = new AudioRouting();
                    this["audioRouting"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(audioRouting, value))
                    return;

                this["audioRouting"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioRouting)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public Waveforms waveforms
        {
            get
            {
                var returnValue = this["waveforms"] as Waveforms;

                if (returnValue == null)
                {
                    returnValue = new Waveforms();
                    this["waveforms"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(waveforms, value))
                    return;

                this["waveforms"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(waveforms)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public Vectorscope vectorscope
        {
            get
            {
                var returnValue = this["vectorscope"] as Vectorscope;

                if (returnValue == null)
                {
                    returnValue = new Vectorscope();
                    this["vectorscope"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(vectorscope, value))
                    return;

                this["vectorscope"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(vectorscope)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public Spectrascope spectrascope
        {
            get
            {
                var returnValue = this["spectrascope"] as Spectrascope;

                if (returnValue == null)
                {
                    returnValue = new Spectrascope();
                    this["spectrascope"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(spectrascope, value))
                    return;

                this["spectrascope"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(spectrascope)));
            }
        }

        /// <summary>
        /// Same pattern, plus a call to Init on each read.
        /// </summary>
        [UserScopedSetting]
        public AudioPhaseMeter audioPhaseMeter
        {
            get
            {
                var returnValue = this["audioPhaseMeter"] as AudioPhaseMeter;

                if (returnValue == null)
                {
                    returnValue = new AudioPhaseMeter();
                    this["audioPhaseMeter"] = returnValue;
                }

                // Init runs on every access, including the setter's comparison and the reflection
                // walk in AttachChangedHandler, so it must cope with being called many times on
                // the same object.
                returnValue.Init();

                return returnValue;
            }

            set
            {
                if (Equals(audioPhaseMeter, value))
                    return;

                this["audioPhaseMeter"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioPhaseMeter)));
            }
        }

        /// <summary>
        /// Plain lazy-default section carrying the OptionInIrisAnywhere marker.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public PC_OverlaySettings pc_OverlaySettings
        {
            get
            {
                var returnValue = this["pc_OverlaySettings"] as PC_OverlaySettings;

                if (returnValue == null)
                {
                    returnValue = new PC_OverlaySettings();
                    this["pc_OverlaySettings"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(pc_OverlaySettings, value))
                    return;

                this["pc_OverlaySettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(pc_OverlaySettings)));
            }
        }

        /// <summary>
        /// Same pattern, plus a call to PrepareValuesWhenLoad on each read.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public LoudnessMonitor loudnessMonitor
        {
            get
            {
                var returnValue = this["loudnessMonitor"] as LoudnessMonitor;

                if (returnValue == null)
                {
                    returnValue = new LoudnessMonitor();
                    this["loudnessMonitor"] = returnValue;
                }

                // Despite its name, this runs on every read, not only after loading from the
                // store.
                returnValue.PrepareValuesWhenLoad();

                return returnValue;
            }

            set
            {
                if (Equals(loudnessMonitor, value))
                    return;

                this["loudnessMonitor"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(loudnessMonitor)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public LanguageDetection languageDetection
        {
            get
            {
                var returnValue = this["languageDetection"] as LanguageDetection;

                if (returnValue == null)
                {
                    returnValue = new LanguageDetection();
                    this["languageDetection"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(languageDetection, value))
                    return;

                this["languageDetection"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(languageDetection)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public TextLanguageDetection textLanguageDetection
        {
            get
            {
                var returnValue = this["textLanguageDetection"] as TextLanguageDetection;

                if (returnValue == null)
                {
                    returnValue = new TextLanguageDetection();
                    this["textLanguageDetection"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(textLanguageDetection, value))
                    return;

                this["textLanguageDetection"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(textLanguageDetection)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public AudioMixer audioMixer
        {
            get
            {
                var returnValue = this["audioMixer"] as AudioMixer;

                if (returnValue == null)
                {
                    returnValue = new AudioMixer();
                    this["audioMixer"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(audioMixer, value))
                    return;

                this["audioMixer"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioMixer)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public AudioWaveforms audioWaveforms
        {
            get
            {
                var returnValue = this["audioWaveforms"] as AudioWaveforms;

                if (returnValue == null)
                {
                    returnValue = new AudioWaveforms();
                    this["audioWaveforms"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(audioWaveforms, value))
                    return;

                this["audioWaveforms"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioWaveforms)));
            }
        }

        /// <summary>
        /// Plain lazy-default section carrying the OptionInIrisAnywhere marker.
        /// </summary>
        [UserScopedSetting, OptionInIrisAnywhere]
        public Dolby dolby
        {
            get
            {
                var returnValue = this["dolby"] as Dolby;

                if (returnValue == null)
                {
                    returnValue = new Dolby();
                    this["dolby"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(dolby, value))
                    return;

                this["dolby"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(dolby)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public EnvironmentProfiles environmentProfiles
        {
            get
            {
                var returnValue = this["environmentProfiles"] as EnvironmentProfiles;

                if (returnValue == null)
                {
                    returnValue = new EnvironmentProfiles();
                    this["environmentProfiles"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(environmentProfiles, value))
                    return;

                this["environmentProfiles"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(environmentProfiles)));
            }
        }

        /// <summary>
        /// Plain lazy-default section. This and the sections down to documentViewer add no
        /// normalization on read.
        /// </summary>
        [UserScopedSetting]
        public InstanceSync instanceSync
        {
            get
            {
                var returnValue = this["instanceSync"] as InstanceSync;

                if (returnValue == null)
                {
                    returnValue = new InstanceSync();
                    this["instanceSync"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(instanceSync, value))
                    return;

                this["instanceSync"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(instanceSync)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public TachyonWormhole tachyonWormhole
        {
            get
            {
                var returnValue = this["tachyonWormhole"] as TachyonWormhole;

                if (returnValue == null)
                {
                    returnValue = new TachyonWormhole();
                    this["tachyonWormhole"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(tachyonWormhole, value))
                    return;

                this["tachyonWormhole"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(tachyonWormhole)));
            }
        }


        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public DorsaDexFarm dorsaDexFarm
        {
            get
            {
                var returnValue = this["dorsaDexFarm"] as DorsaDexFarm;

                if (returnValue == null)
                {
                    returnValue = new DorsaDexFarm();
                    this["dorsaDexFarm"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(dorsaDexFarm, value))
                    return;

                this["dorsaDexFarm"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(dorsaDexFarm)));
            }
        }



        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public Curio curio
        {
            get
            {
                var returnValue = this["curio"] as Curio;

                if (returnValue == null)
                {
                    returnValue = new Curio();
                    this["curio"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(curio, value))
                    return;

                this["curio"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(curio)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public DocumentViewer documentViewer
        {
            get
            {
                var returnValue = this["documentViewer"] as DocumentViewer;

                if (returnValue == null)
                {
                    returnValue = new DocumentViewer();
                    this["documentViewer"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(documentViewer, value))
                    return;

                this["documentViewer"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(documentViewer)));
            }
        }

        /// <summary>
        /// Same pattern, plus a call to PrepareValuesWhenLoad on each read.
        /// </summary>
        [OptionInIrisAnywhere, UserScopedSetting]
        public StreamsPlayback streamsPlayback
        {
            get
            {
                var returnValue = this["streamsPlayback"] as StreamsPlayback;

                if (returnValue == null)
                {
                    returnValue = new StreamsPlayback();
                    this["streamsPlayback"] = returnValue;
                }

                // This runs on every read, including the setter's comparison, not just the first
                // load.
                returnValue.PrepareValuesWhenLoad();

                return returnValue;
            }

            set
            {
                if (Equals(streamsPlayback, value))
                    return;

                this["streamsPlayback"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(streamsPlayback)));
            }
        }

        /// <summary>
        /// Plain lazy-default section.
        /// </summary>
        [UserScopedSetting]
        public ExportTranscodeVideo exportTranscodeVideo
        {
            get
            {
                var returnValue = this["exportTranscodeVideo"] as ExportTranscodeVideo;

                if (returnValue == null)
                {
                    returnValue = new ExportTranscodeVideo();
                    this["exportTranscodeVideo"] = returnValue;
                }
                return returnValue;
            }

            set
            {
                if (Equals(exportTranscodeVideo, value))
                    return;

                this["exportTranscodeVideo"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(exportTranscodeVideo)));
            }
        }

        /// <summary>
        /// Yields each public instance property value of p that is of type T, then p itself if it
        /// is a T. Values are read through the owner object that GetProperties pairs with each
        /// property. Results come out with nested values first and the root last.
        /// </summary>
        private static IEnumerable<T> getAllPropertiesValue<T>(object p)
        {
            foreach (var pp in p.GetProperties(BindingFlags.Public | BindingFlags.Instance, true))
            {
                var value = pp.propertyInfo.GetValue(pp.obj);

                // The `is` test is false for null, so empty properties yield nothing and never
                // reach the cast.
                if (value is T)
                    yield return (T) value;
            }

            // The root is checked too, so a section that is itself a T gets subscribed even when
            // none of its properties are.
            if (p is T)
                yield return (T) p;
        }

        /// <summary>
        /// Flattens every UserScopedSetting section into the values of type T found in or at each
        /// section.
        /// </summary>
        private IEnumerable<T> getAllPropertiesValue<T>()
        {

            // Reading these property values goes through the getters above, so this walk creates
            // missing defaults and runs every read-time normalization.
            var propsUser = this.GetPropertiesValueByAttribute<UserScopedSettingAttribute>(BindingFlags.Public | BindingFlags.Instance, false);

            foreach (var prop in propsUser)
            {
                // Each section is searched separately. An object reachable from two sections is
                // yielded once per section.
                IEnumerable<T> propsValues = getAllPropertiesValue<T>(prop);

                foreach (var pv in propsValues)
                    yield return pv;
            }
        }

        /// <summary>
        /// Narrows the walk to change-notifying objects, which are what AttachChangedHandler
        /// subscribes to.
        /// </summary>
        private IEnumerable<ObjectWithNotifyChanges> getAllPropertiesValueForObjectWithNotifyChanges()
        {
            return getAllPropertiesValue<ObjectWithNotifyChanges>();
        }

        /// <summary>
        /// Subscribes changedHandler to every ObjectWithNotifyChanges found in the sections.
        /// Subscriptions bind to the instances present at call time, so a section replaced later
        /// through its setter has no handler until this runs again. Each call also adds new
        /// subscriptions alongside any earlier ones.
        /// </summary>
        public void AttachChangedHandler(PropertyChangedEventHandler changedHandler)
        {
            // ForEach here is an extension applied to the lazy sequence. Enumerating it is what
            // drives the reflection walk.
            getAllPropertiesValueForObjectWithNotifyChanges()
                                .ForEach(p => p.PropertyChanged += changedHandler);

            // Changes inside the locations collection don't raise PropertyChanged on their own.
            // This lambda turns each change into a locations change on packagesReader so
            // subscribers see it.
            packagesReader.locations.CollectionChanged += (sender, e) => packagesReader.OnPropertyChanged(nameof(packagesReader.locations));

            // The same bridge applies to customScalingOptions, reported as a playback property
            // change.
            playback.customScalingOptions.CollectionChanged += (sender, e) => playback.OnPropertyChanged(nameof(playback.customScalingOptions));
        }
    }
}
