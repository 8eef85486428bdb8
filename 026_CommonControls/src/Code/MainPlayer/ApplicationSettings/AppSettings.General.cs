/*
 * Defines the general group of application settings as a class nested in AppSettings, next to a
 * static palette of eight audio-phase colors shared by the whole process. Each public instance
 * property compares the incoming value with its backing field and returns early when they match.
 * Otherwise it stores the value and calls OnPropertyChanged with the property's own name, so
 * listeners hear only real changes. The General constructor assigns the background color, three
 * step/jog parameters and the nested VideoTools_CommonSettings through those same setters.
 * getTempFolderPath turns the optional tempFolder text into a directory path, falling back to the
 * system temp folder when the setting is blank or its directory cannot be created.
 */
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    // The class attributes (OptionInIrisAnywhereParentClass, SettingsProvider) stand on the part in AppSettings.cs.
    public partial class AppSettings : ApplicationSettingsBase
    {

        /// <summary>
        /// Belongs to the type rather than to any settings instance, so every reader in the process
        /// shares one list; the first read or write here is what initializes the holder class
        /// below.
        /// </summary>
        public static List<Color> AUDIOPHASE_PREDEFINED_COLORS
        {
            // Hands out the live list, not a copy: a caller that adds, removes or reorders colors
            // changes the palette for everyone else.
            get { return AudioPhasePredefinedColors.list; }
            // Swaps in a whole new list for all readers; assigning null makes every later read
            // return null.
            set { AudioPhasePredefinedColors.list = value; }
        }

        // A class of its own, so that AppSettings loads without WPF's Color (made on first use).
        private static class AudioPhasePredefinedColors
        {
            /// <summary>
            /// Eight entries, all fully opaque because FromRgb sets alpha to 255; position is the
            /// only key, e.g. index 0 is (255, 255, 0) and index 7 is (128, 128, 255).
            /// </summary>
            internal static List<Color> list = new List<Color>()
            {
                Color.FromRgb(255, 255, 0),
                Color.FromRgb(0, 255, 255),
                Color.FromRgb(0, 255, 0),
                Color.FromRgb(255, 0, 255),
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(0, 0, 255),
                Color.FromRgb(128, 255, 128),
                Color.FromRgb(128, 128, 255),
            };
        }


        /// <summary>
        /// OptionInIrisAnywhereParentClass marks the whole class, while OptionInIrisAnywhere sits
        /// only on some properties; DontShowLoginDialogOnStartup, checkForUpdates,
        /// allowRemoteControl, tempFolder, showPlayHigherThanHD_in_32bitPlayer_Notice,
        /// showLicenseLeftWarning, enableAudioTracksMultiSelection and videoTools_CommonSettings
        /// carry none.
        /// </summary>
        [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhereParentClass]
        public class General : IXVELIO.Object.ObjectWithApplyDefaultValue
        {

            private Data.AXPlayerWrapper.DefaultColourRangeForGraticulesAndTools m_defaultColourRange;
            private bool m_useAudioSourceFromInput;
            private bool m_showMixerOutputOnAudioInputSetting;
            private bool m_DontShowLoginDialogOnStartup;
            private bool m_checkForUpdates;
            private bool m_allowRemoteControl;
            // held as object so that the type loads without WPF
            private object _defaultBkgColor;
            /// <summary>
            /// Typed view over the boxed field; every read and write of the color in this class
            /// goes through it, so the null check and the cast live in one place.
            /// </summary>
            private Color m_defaultBkgColor
            {
                // A never-assigned field is null and reads as default(Color), which is A=0, R=0,
                // G=0, B=0; that differs from the opaque black (A=255) the constructor stores.
                get { return _defaultBkgColor == null ? default(Color) : (Color)_defaultBkgColor; }
                set { _defaultBkgColor = value; }
            }
            private string m_tempFolder;
            private bool m_showPlayHigherThanHD_in_32bitPlayer_Notice;
            private bool m_showLicenseLeftWarning;
            private bool m_closeDialogAfterSearchTimecode;
            private Data.AXPlayerController.StepJogCustomParam m_stepCustom1;
            private Data.AXPlayerController.StepJogCustomParam m_stepCustom2;
            private Data.AXPlayerController.StepJogCustomParam m_stepCustom3;
            private bool m_enableAudioTracksMultiSelection;
            private VideoTools_CommonSettings m_videoTools_CommonSettings;

            /// <summary>
            /// DefaultValue only records metadata; neither the setter nor anything else in General
            /// reads it, so the field holds the enum's zero value until something assigns the
            /// property.
            /// </summary>
            [DefaultValue(Data.AXPlayerWrapper.DefaultColourRangeForGraticulesAndTools.FromMetadata)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerWrapper.DefaultColourRangeForGraticulesAndTools defaultColourRange
            {
                get { return m_defaultColourRange; }
                set
                {
                    if (m_defaultColourRange == value)
                    {
                        return;
                    }

                    m_defaultColourRange = value;
                    OnPropertyChanged("defaultColourRange");
                }
            }

            [DefaultValue(false)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool useAudioSourceFromInput
            {
                get { return m_useAudioSourceFromInput; }
                set
                {
                    if (m_useAudioSourceFromInput == value)
                    {
                        return;
                    }

                    m_useAudioSourceFromInput = value;
                    OnPropertyChanged("useAudioSourceFromInput");
                }
            }

            [DefaultValue(true)]
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public bool showMixerOutputOnAudioInputSetting
            {
                get { return m_showMixerOutputOnAudioInputSetting; }
                set
                {
                    if (m_showMixerOutputOnAudioInputSetting == value)
                    {
                        return;
                    }

                    m_showMixerOutputOnAudioInputSetting = value;
                    OnPropertyChanged("showMixerOutputOnAudioInputSetting");
                }
            }


            /// <summary>
            /// The only property here with an upper-case first letter; the string given to
            /// OnPropertyChanged must match that spelling exactly, or listeners get a name that no
            /// property has.
            /// </summary>
            [DefaultValue(false)]
            public bool DontShowLoginDialogOnStartup
            {
                get { return m_DontShowLoginDialogOnStartup; }
                set
                {
                    if (m_DontShowLoginDialogOnStartup == value)
                    {
                        return;
                    }

                    m_DontShowLoginDialogOnStartup = value;
                    OnPropertyChanged("DontShowLoginDialogOnStartup");
                }
            }

            [DefaultValue(true)]
            public bool checkForUpdates
            {
                get { return m_checkForUpdates; }
                set
                {
                    if (m_checkForUpdates == value)
                    {
                        return;
                    }

                    m_checkForUpdates = value;
                    OnPropertyChanged("checkForUpdates");
                }
            }

            [DefaultValue(true)]
            public bool allowRemoteControl
            {
                get { return m_allowRemoteControl; }
                set
                {
                    if (m_allowRemoteControl == value)
                    {
                        return;
                    }

                    m_allowRemoteControl = value;
                    OnPropertyChanged("allowRemoteControl");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Color defaultBkgColor
            {
                get { return m_defaultBkgColor; }
                set
                {
                    // Uses Color's own equality through the generic comparer. During construction
                    // the stored default(Color) has alpha 0 and the new value has alpha 255, so
                    // that first assignment stores and notifies.
                    if (EqualityComparer<Color>.Default.Equals(m_defaultBkgColor, value))
                    {
                        return;
                    }

                    m_defaultBkgColor = value;
                    OnPropertyChanged("defaultBkgColor");
                }
            }


            /// <summary>
            /// No DefaultValue and no constructor assignment, so on a new General the field is
            /// null; read it through getTempFolderPath when a usable directory is needed.
            /// </summary>
            public string tempFolder
            {
                get { return m_tempFolder; }
                set
                {
                    // Ordinal comparison: null and an empty string count as different, and so do
                    // paths that differ only in letter case or in surrounding spaces, so each such
                    // edit stores and notifies.
                    if (string.Equals(m_tempFolder, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    m_tempFolder = value;
                    OnPropertyChanged("tempFolder");
                }
            }


            /// <summary>
            /// Picks the directory to use: the configured path with surrounding spaces trimmed, or
            /// the system temp path when the setting is blank or the configured directory cannot be
            /// created. Exceptions from both creation attempts are caught and discarded, and the
            /// path chosen so far is returned either way.
            /// </summary>
            public string getTempFolderPath()
            {
                string tempFolderPath = "";
                // A blank setting goes straight to the system temp path; otherwise the value is
                // trimmed, e.g. "  D:\Work  " becomes "D:\Work".
                if (this.tempFolder.IsNullOrEmpty(true))
                {
                    tempFolderPath = System.IO.Path.GetTempPath();
                }
                else tempFolderPath = this.tempFolder.Trim();


                //If the directory not exist
                try
                {
                    // Stays null when creation throws, and that null is what routes control to the
                    // fallback below.
                    System.IO.DirectoryInfo di = null;
                    try
                    {
                        // Any exception here is swallowed so that an unusable configured path
                        // falls through to the fallback instead of leaving the method.
                        di = IXVELIO.IO.DirectoryHelper.CreateDirectoryIfNotExist(tempFolderPath, true);
                    }
                    catch (Exception ex)
                    { }

                    // Reached when creation threw or returned null; for example, a configured path
                    // on a drive that cannot be written switches to the system temp path, and that
                    // directory is created instead.
                    if (di == null)
                    {
                        tempFolderPath = System.IO.Path.GetTempPath();
                        // If this second attempt throws, the outer catch discards it and the temp
                        // path is still returned, so callers cannot assume the returned directory
                        // exists.
                        di = IXVELIO.IO.DirectoryHelper.CreateDirectoryIfNotExist(tempFolderPath, true);
                    }
                }
                catch (Exception ex)
                { }



                return tempFolderPath;
            }

            [DefaultValue(true)]
            public bool showPlayHigherThanHD_in_32bitPlayer_Notice
            {
                get { return m_showPlayHigherThanHD_in_32bitPlayer_Notice; }
                set
                {
                    if (m_showPlayHigherThanHD_in_32bitPlayer_Notice == value)
                    {
                        return;
                    }

                    m_showPlayHigherThanHD_in_32bitPlayer_Notice = value;
                    OnPropertyChanged("showPlayHigherThanHD_in_32bitPlayer_Notice");
                }
            }

            [DefaultValue(true)]
            public bool showLicenseLeftWarning
            {
                get { return m_showLicenseLeftWarning; }
                set
                {
                    if (m_showLicenseLeftWarning == value)
                    {
                        return;
                    }

                    m_showLicenseLeftWarning = value;
                    OnPropertyChanged("showLicenseLeftWarning");
                }
            }

            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool closeDialogAfterSearchTimecode
            {
                get { return m_closeDialogAfterSearchTimecode; }
                set
                {
                    if (m_closeDialogAfterSearchTimecode == value)
                    {
                        return;
                    }

                    m_closeDialogAfterSearchTimecode = value;
                    OnPropertyChanged("closeDialogAfterSearchTimecode");
                }
            }

            /// <summary>
            /// Compared with object.Equals, which is reference identity unless StepJogCustomParam
            /// overrides Equals; changing members of the stored instance in place never passes
            /// through this setter and raises nothing here.
            /// </summary>
            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerController.StepJogCustomParam stepCustom1
            {
                get { return m_stepCustom1; }
                set
                {
                    if (object.Equals(m_stepCustom1, value))
                    {
                        return;
                    }

                    m_stepCustom1 = value;
                    OnPropertyChanged("stepCustom1");
                }
            }


            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerController.StepJogCustomParam stepCustom2
            {
                get { return m_stepCustom2; }
                set
                {
                    if (object.Equals(m_stepCustom2, value))
                    {
                        return;
                    }

                    m_stepCustom2 = value;
                    OnPropertyChanged("stepCustom2");
                }
            }


            [Code.MainPlayer.WebSocket.Options.OptionInIrisAnywhere]
            public Data.AXPlayerController.StepJogCustomParam stepCustom3
            {
                get { return m_stepCustom3; }
                set
                {
                    if (object.Equals(m_stepCustom3, value))
                    {
                        return;
                    }

                    m_stepCustom3 = value;
                    OnPropertyChanged("stepCustom3");
                }
            }

            [DefaultValue(true)]
            public bool enableAudioTracksMultiSelection
            {
                get { return m_enableAudioTracksMultiSelection; }
                set
                {
                    if (m_enableAudioTracksMultiSelection == value)
                    {
                        return;
                    }

                    m_enableAudioTracksMultiSelection = value;
                    OnPropertyChanged("enableAudioTracksMultiSelection");
                }
            }

            /// <summary>
            /// Holds the nested group by reference; as with the step parameters, edits to its
            /// members notify on that object, not through this setter.
            /// </summary>
            public VideoTools_CommonSettings videoTools_CommonSettings
            {
                get { return m_videoTools_CommonSettings; }
                set
                {
                    if (object.Equals(m_videoTools_CommonSettings, value))
                    {
                        return;
                    }

                    m_videoTools_CommonSettings = value;
                    OnPropertyChanged("videoTools_CommonSettings");
                }
            }


            /// <summary>
            /// Assigns through the public setters, so every line below passes the equality guard
            /// and may raise OnPropertyChanged while the object is still being built.
            /// </summary>
            public General()
            {
                defaultBkgColor = Color.FromArgb(255, 0, 0, 0);

                // Only frameValue is set, to 10; mode and the other members keep
                // StepJogCustomParam's own initial values.
                this.stepCustom1 = new Data.AXPlayerController.StepJogCustomParam()
                {
                    frameValue = 10,
                };
                // Time mode with TimeSpan.FromMinutes(1).TotalMilliseconds, which is 60000.0
                // milliseconds.
                this.stepCustom2 = new Data.AXPlayerController.StepJogCustomParam()
                {
                    mode = Data.AXPlayerController.StepJogCustomParam.Mode.TIME,
                    timeValueInMilliSeconds = TimeSpan.FromMinutes(1).TotalMilliseconds,
                };
                this.stepCustom3 = new Data.AXPlayerController.StepJogCustomParam();


                // Created so the nested group is not null on a new General; its fields start at
                // false, the enum's zero value, 0 and 0.
                this.videoTools_CommonSettings = new VideoTools_CommonSettings();
            }



            public class VideoTools_CommonSettings : IXVELIO.Object.ObjectWithApplyDefaultValue
            {

                private bool m_showLineRangeMarkers;
                private Data.AXPlayerWrapper.LineRangeMode m_lineRangeMode;
                private int m_lineRangeStart;
                private int m_lineRangeEnd;

                public bool showLineRangeMarkers
                {
                    get { return m_showLineRangeMarkers; }
                    set
                    {
                        if (m_showLineRangeMarkers == value)
                        {
                            return;
                        }

                        m_showLineRangeMarkers = value;
                        OnPropertyChanged("showLineRangeMarkers");
                    }
                }

                public Data.AXPlayerWrapper.LineRangeMode lineRangeMode
                {
                    get { return m_lineRangeMode; }
                    set
                    {
                        if (m_lineRangeMode == value)
                        {
                            return;
                        }

                        m_lineRangeMode = value;
                        OnPropertyChanged("lineRangeMode");
                    }
                }


                /// <summary>
                /// Range is DataAnnotations metadata: the setter does not check it, so -5 is stored
                /// and notified unless a validator reads the attribute first. The message fills
                /// {0}, {1} and {2} with the member name, 0 and Int32.MaxValue, e.g. "Value for
                /// lineRangeStart must be between 0 and 2147483647."
                /// </summary>
                [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int lineRangeStart
                {
                    get { return m_lineRangeStart; }
                    set
                    {
                        if (m_lineRangeStart == value)
                        {
                            return;
                        }

                        m_lineRangeStart = value;
                        OnPropertyChanged("lineRangeStart");
                    }
                }


                /// <summary>
                /// Same unchecked range as lineRangeStart, and nothing here keeps the end at or
                /// above the start, so start 100 with end 50 is accepted.
                /// </summary>
                [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int lineRangeEnd
                {
                    get { return m_lineRangeEnd; }
                    set
                    {
                        if (m_lineRangeEnd == value)
                        {
                            return;
                        }

                        m_lineRangeEnd = value;
                        OnPropertyChanged("lineRangeEnd");
                    }
                }
            }
        }

    }



}
