/*
 * Holds the player's per-user playback and layout state as one ApplicationSettingsBase subclass,
 * whose properties read and write through the base indexer by name and are loaded and saved by the
 * provider named on the class. Two scalar settings, positionDisplayMode and volume, get their
 * defaults from DefaultSettingValue strings. Every other setting is a nested group object: the
 * getter creates the group on first read when the store holds null and writes it back, so later
 * reads share that one instance. Each setter returns early when the value equals the current one;
 * otherwise it stores the value and raises PropertyChanged for that property. The nested groups
 * raise their own per-field notifications through their base OnPropertyChanged, so an edit inside
 * a group notifies that group's listeners and not the outer StateSettings property.
 */
using IXVELIO.Object;
using IXVELIO.WPF.Controls;
using IXVELIO.WPF.UI;
using UIHelper = IXVELIO.WPF.UI.UIHelper;
using IXVELIO.DataTypeHandle;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging;
using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices.AccountManagement;
using System.Windows.Controls;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using System.Linq;
using CommonControls.Controls.MainPlayer.AudioMixer;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    /// <summary>
    /// Every setting below goes through the provider type named in this attribute, since no
    /// property names a provider of its own. Each property is user scoped, so the values held here
    /// are the ones a Save call would write for the current user.
    /// </summary>
    [SettingsProvider(typeof(ARPSettingsProvider))]
    public class StateSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// When the store has no value, this default string is converted to the enum, so it has to
        /// name a member of PositionDisplayMode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("TCR")]
        public AXPlayerWrapper.PositionDisplayMode positionDisplayMode
        {
            // The indexer returns object, and the cast assumes the stored value is a
            // PositionDisplayMode; both the converted default string and the setter store one.
            get { return (AXPlayerWrapper.PositionDisplayMode)this[nameof(positionDisplayMode)]; }
            set
            {
                // Assigning the mode that is already set returns here, without touching the store
                // and without raising a change.
                if(positionDisplayMode == value)
                {
                    return;
                }

                this[nameof(positionDisplayMode)] = value;
                // The value is stored before the event is raised, so a handler that reads
                // positionDisplayMode sees the new value.
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(positionDisplayMode)));
            }
        }

        /// <summary>
        /// The value starts at 0 from the default string. The setter takes any int; no range is
        /// applied here, so the whole int span reaches the store.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int volume
        {
            get { return (int)this[nameof(volume)]; }
            set
            {
                // Equality is exact for an int, so only a different number passes this check and
                // gets stored and announced.
                if(volume == value)
                {
                    return;
                }

                this[nameof(volume)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(volume)));
            }
        }

        /// <summary>
        /// No default string is given, so a first read finds null in the store, and the getter
        /// below builds the value itself.
        /// </summary>
        [UserScopedSetting]
        public Playlist playlist
        {
            get
            {
                // For a reference-type setting without a default string, the indexer yields null
                // until something has been stored.
                Playlist result = (Playlist)this[nameof(playlist)];

                // The new Playlist is written back into the store, so every later read returns
                // this same object. Edits made to its fields therefore stay with the settings that
                // get saved, instead of going to a throwaway copy.
                if (result == null)
                {
                    result = new Playlist();
                    this[nameof(playlist)] = result;
                }
                return result;
            }
            set
            {
                // This comparison calls the getter, which may first create and store a default
                // Playlist. Assigning the instance already held is a no-op. Assigning null stores
                // null, and the next read then replaces it with a fresh Playlist.
                if (object.Equals(playlist, value))
                {
                    return;
                }

                this[nameof(playlist)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(playlist)));
            }
        }
        /// <summary>
        /// Holds the playlist state inside the settings. Its setters notify through this group's
        /// own OnPropertyChanged, so changing playlistMode raises no change on the outer playlist
        /// property.
        /// </summary>
        public class Playlist : ObjectWithApplyDefaultValue
        {
            private AXPlayerWrapper.PlaylistMode _playlistMode;
            private string _lastPlaylistFilepath;
            /// <summary>
            /// The attribute does not assign _playlistMode by itself. The field starts at the
            /// enum's zero value unless something applies the attribute's REPEAT_OFF.
            /// </summary>
            [DefaultValue(AXPlayerWrapper.PlaylistMode.REPEAT_OFF)]
            public AXPlayerWrapper.PlaylistMode playlistMode
            {
                get { return _playlistMode; }
                set
                {
                    if (this._playlistMode == value)
                    {
                        return;
                    }

                    _playlistMode = value;
                    base.OnPropertyChanged(nameof(playlistMode));
                }
            }
            public string lastPlaylistFilepath
            {
                get { return _lastPlaylistFilepath; }
                set
                {
                    // The ordinal comparison is case-sensitive. A path that differs from the
                    // current one only in letter case counts as a change and is announced. Null
                    // against null counts as equal, and null against an empty string counts as
                    // different.
                    if (string.Equals(_lastPlaylistFilepath, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _lastPlaylistFilepath = value;
                    base.OnPropertyChanged(nameof(lastPlaylistFilepath));
                }
            }
        }

        /// <summary>
        /// Follows the same create-on-first-read pattern. A fresh Direct3DOption starts with its
        /// constructor's values rather than all zeroes.
        /// </summary>
        [UserScopedSetting]
        public Direct3DOption direct3Doption
        {
            get
            {
                Direct3DOption result = (Direct3DOption)this[nameof(direct3Doption)];

                if (result == null)
                {
                    result = new Direct3DOption();
                    this[nameof(direct3Doption)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(direct3Doption, value))
                {
                    return;
                }

                this[nameof(direct3Doption)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(direct3Doption)));
            }
        }

        /// <summary>
        /// Holds the rendering display options. Unlike most groups here, its starting values are
        /// set in the constructor and not declared through DefaultValue attributes.
        /// </summary>
        public class Direct3DOption : ObjectWithApplyDefaultValue
        {
            private int _overlayDisplay;
            /// <summary>
            /// No starting value is assigned to this flag, so a new instance holds false.
            /// </summary>
            private bool _sdiOverlayDisplayEnabled;
            private uint _displayMode;
            public int overlayDisplay
            {
                get { return _overlayDisplay; }
                set
                {
                    if (_overlayDisplay == value)
                    {
                        return;
                    }

                    _overlayDisplay = value;
                    base.OnPropertyChanged(nameof(overlayDisplay));
                }
            }
            public bool sdiOverlayDisplayEnabled
            {
                get { return _sdiOverlayDisplayEnabled; }
                set
                {
                    if (_sdiOverlayDisplayEnabled == value)
                    {
                        return;
                    }

                    _sdiOverlayDisplayEnabled = value;
                    base.OnPropertyChanged(nameof(sdiOverlayDisplayEnabled));
                }
            }
            public uint displayMode
            {
                get { return _displayMode; }
                set
                {
                    if (_displayMode == value)
                    {
                        return;
                    }

                    _displayMode = value;
                    base.OnPropertyChanged(nameof(displayMode));
                }
            }

            /// <summary>
            /// The constructor goes through the setters, so a new instance holds displayMode 1 and
            /// overlayDisplay 307, while sdiOverlayDisplayEnabled stays false. Both assigned values
            /// differ from the zeroed fields, so each assignment passes the equality check and
            /// raises a change on the new object.
            /// </summary>
            public Direct3DOption()
            {
                displayMode = 1;
                overlayDisplay = 307;
            }
        }

        /// <summary>
        /// The Subtitle group declares no members, so the stored object carries only what its base
        /// type holds. The create-on-first-read getter still guarantees callers a non-null
        /// instance.
        /// </summary>
        [UserScopedSetting]
        public Subtitle subtitle
        {
            get
            {
                Subtitle result = (Subtitle)this[nameof(subtitle)];

                if (result == null)
                {
                    result = new Subtitle();
                    this[nameof(subtitle)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(subtitle, value))
                {
                    return;
                }

                this[nameof(subtitle)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(subtitle)));
            }
        }

        public class Subtitle : ObjectWithApplyDefaultValue
        {

        }




        /// <summary>
        /// Same lazy pattern. Readers of browseAssets never see null, even before any value has
        /// been saved.
        /// </summary>
        [UserScopedSetting]
        public BrowseAssets browseAssets
        {
            get
            {
                BrowseAssets result = (BrowseAssets)this[nameof(browseAssets)];

                if (result == null)
                {
                    result = new BrowseAssets();
                    this[nameof(browseAssets)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(browseAssets, value))
                {
                    return;
                }

                this[nameof(browseAssets)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(browseAssets)));
            }
        }

        /// <summary>
        /// Holds the options for browsing assets: one stored flag and one fixed flag.
        /// </summary>
        public class BrowseAssets : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// This field backs enableEmbeddedAudio. The attribute's true is not assigned here, so
            /// the field starts false unless something applies the attribute value.
            /// </summary>
            private bool _enableEmbededAudio;
            [DefaultValue(true)]
            public bool enableEmbeddedAudio
            {
                get { return _enableEmbededAudio; }
                set
                {
                    if (this._enableEmbededAudio == value)
                    {
                        return;
                    }

                    _enableEmbededAudio = value;
                    base.OnPropertyChanged(nameof(enableEmbeddedAudio));
                }
            }
            /// <summary>
            /// This property is read-only and fixed at true. It has no backing field and no setter,
            /// so no stored data can change what it returns, and it never raises a change.
            /// </summary>
            [DefaultValue(true)]
            public bool enableEmbeddedSubtitle
            {
                get { return true; }
            }
        }


        /// <summary>
        /// Same lazy pattern. A first read stores a DialogPaths that already carries the
        /// test-pattern path from its constructor.
        /// </summary>
        [UserScopedSetting]
        public DialogPaths dialogPaths
        {
            get
            {
                DialogPaths result = (DialogPaths)this[nameof(dialogPaths)];

                if (result == null)
                {
                    result = new DialogPaths();
                    this[nameof(dialogPaths)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(dialogPaths, value))
                {
                    return;
                }

                this[nameof(dialogPaths)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(dialogPaths)));
            }
        }

        /// <summary>
        /// Holds the last-used locations for file dialogs, plus a stream address. Each one is a
        /// string compared ordinally in its setter. All of them start null except testPattern.
        /// </summary>
        public class DialogPaths : ObjectWithApplyDefaultValue
        {
            private string _browseVideoSingle;
            private string _browseVideoImageSequence;
            private string _browseAudio;
            private string _browseSubtitle;
            private string _testPattern;
            private string _filePropertiesSave;
            private string _dolbyVisionValidateByMetafierSave;
            private string _qcReportSave;
            private string _networkStreamUrl;

            /// <summary>
            /// This setter and the eight below follow one pattern: an ordinal, case-sensitive
            /// comparison, then store the value and announce it. A value that differs only in
            /// letter case is treated as new.
            /// </summary>
            public string browseVideoSingle
            {
                get { return _browseVideoSingle; }
                set
                {
                    if (string.Equals(_browseVideoSingle, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _browseVideoSingle = value;
                    base.OnPropertyChanged(nameof(browseVideoSingle));
                }
            }
            public string browseVideoImageSequence
            {
                get { return _browseVideoImageSequence; }
                set
                {
                    if (string.Equals(_browseVideoImageSequence, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _browseVideoImageSequence = value;
                    base.OnPropertyChanged(nameof(browseVideoImageSequence));
                }
            }
            public string browseAudio
            {
                get { return _browseAudio; }
                set
                {
                    if (string.Equals(_browseAudio, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _browseAudio = value;
                    base.OnPropertyChanged(nameof(browseAudio));
                }
            }
            public string browseSubtitle
            {
                get { return _browseSubtitle; }
                set
                {
                    if (string.Equals(_browseSubtitle, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _browseSubtitle = value;
                    base.OnPropertyChanged(nameof(browseSubtitle));
                }
            }
            public string testPattern
            {
                get { return _testPattern; }
                set
                {
                    if (string.Equals(_testPattern, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _testPattern = value;
                    base.OnPropertyChanged(nameof(testPattern));
                }
            }
            public string filePropertiesSave
            {
                get { return _filePropertiesSave; }
                set
                {
                    if (string.Equals(_filePropertiesSave, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _filePropertiesSave = value;
                    base.OnPropertyChanged(nameof(filePropertiesSave));
                }
            }
            public string dolbyVisionValidateByMetafierSave
            {
                get { return _dolbyVisionValidateByMetafierSave; }
                set
                {
                    if (string.Equals(_dolbyVisionValidateByMetafierSave, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _dolbyVisionValidateByMetafierSave = value;
                    base.OnPropertyChanged(nameof(dolbyVisionValidateByMetafierSave));
                }
            }
            public string qcReportSave
            {
                get { return _qcReportSave; }
                set
                {
                    if (string.Equals(_qcReportSave, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _qcReportSave = value;
                    base.OnPropertyChanged(nameof(qcReportSave));
                }
            }
            public string networkStreamUrl
            {
                get { return _networkStreamUrl; }
                set
                {
                    if (string.Equals(_networkStreamUrl, value, System.StringComparison.Ordinal))
                    {
                        return;
                    }

                    _networkStreamUrl = value;
                    base.OnPropertyChanged(nameof(networkStreamUrl));
                }
            }

            /// <summary>
            /// Seeds testPattern from Config.Paths.TestPatternDefault through the setter, so a new
            /// DialogPaths has that value while the other paths stay null.
            /// </summary>
            public DialogPaths()
            {
                testPattern = Config.Paths.TestPatternDefault;
            }
        }



        /// <summary>
        /// Same lazy pattern. A first read stores a History whose recent-files collection already
        /// exists.
        /// </summary>
        [UserScopedSetting]
        public History history
        {
            get
            {
                History result = (History)this[nameof(history)];

                if (result == null)
                {
                    result = new History();
                    this[nameof(history)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(history, value))
                {
                    return;
                }

                this[nameof(history)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(history)));
            }
        }

        /// <summary>
        /// Holds the history of recently opened files as an observable list of path strings.
        /// </summary>
        public class History : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The setter compares references, because ObservableCollection does not override
            /// Equals. Adding or removing entries leaves the reference unchanged and raises no
            /// recentOpenFiles change, so listeners that care about the contents have to watch
            /// CollectionChanged.
            /// </summary>
            private ObservableCollection<string> _recentOpenFiles;
            public ObservableCollection<string> recentOpenFiles
            {
                get { return _recentOpenFiles; }
                set
                {
                    if (object.Equals(_recentOpenFiles, value))
                    {
                        return;
                    }

                    _recentOpenFiles = value;
                    base.OnPropertyChanged(nameof(recentOpenFiles));
                }
            }

            /// <summary>
            /// Starts with an empty collection rather than null, so callers can add to
            /// recentOpenFiles on a fresh History without checking for null.
            /// </summary>
            public History()
            {
                recentOpenFiles = new ObservableCollection<string>();
            }
        }




        /// <summary>
        /// Same lazy pattern for the annotation messaging layout.
        /// </summary>
        [UserScopedSetting]
        public AnnotationMessages annotationMessages
        {
            get
            {
                AnnotationMessages result = (AnnotationMessages)this[nameof(annotationMessages)];

                if (result == null)
                {
                    result = new AnnotationMessages();
                    this[nameof(annotationMessages)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(annotationMessages, value))
                {
                    return;
                }

                this[nameof(annotationMessages)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(annotationMessages)));
            }
        }

        /// <summary>
        /// Holds the annotation messaging layout. The tab mode uses the
        /// AnnotationTabHeaderDisplayMode enum brought in by the static import of InstantMessaging.
        /// </summary>
        public class AnnotationMessages : ObjectWithApplyDefaultValue
        {
            private AnnotationTabHeaderDisplayMode _tabDisplayMode;
            private double _contactsListWidth;
            private double _annotationsWidth;
            private bool _showThumbnails;
            /// <summary>
            /// The attribute declares FRAMES, but the field starts at the enum's zero value until
            /// that default is applied or the property is set.
            /// </summary>
            [DefaultValue(AnnotationTabHeaderDisplayMode.FRAMES)]
            public AnnotationTabHeaderDisplayMode tabDisplayMode
            {
                get { return _tabDisplayMode; }
                set
                {
                    if (_tabDisplayMode == value)
                    {
                        return;
                    }

                    _tabDisplayMode = value;
                    base.OnPropertyChanged(nameof(tabDisplayMode));
                }
            }
            /// <summary>
            /// The widths use exact double equality, so a change from 200 to 200.0000001 counts as
            /// a change. NaN never equals itself, so assigning NaN raises a change every time.
            /// </summary>
            [DefaultValue(200d)]
            public double contactsListWidth
            {
                get { return _contactsListWidth; }
                set
                {
                    if (_contactsListWidth == value)
                    {
                        return;
                    }

                    _contactsListWidth = value;
                    base.OnPropertyChanged(nameof(contactsListWidth));
                }
            }
            /// <summary>
            /// The declared 0 matches the field's starting value, so this width holds its default
            /// even if the attribute is never applied.
            /// </summary>
            [DefaultValue(0d)]
            public double annotationsWidth
            {
                get { return _annotationsWidth; }
                set
                {
                    if (_annotationsWidth == value)
                    {
                        return;
                    }

                    _annotationsWidth = value;
                    base.OnPropertyChanged(nameof(annotationsWidth));
                }
            }
            /// <summary>
            /// The declared true differs from the field's false start. A fresh instance reads false
            /// until the attribute value is applied or the property is set.
            /// </summary>
            [DefaultValue(true)]
            public bool showThumbnails
            {
                get { return _showThumbnails; }
                set
                {
                    if (_showThumbnails == value)
                    {
                        return;
                    }

                    _showThumbnails = value;
                    base.OnPropertyChanged(nameof(showThumbnails));
                }
            }
        }



        /// <summary>
        /// Same lazy pattern for the message board layout.
        /// </summary>
        [UserScopedSetting]
        public MessageBoard messageBoard
        {
            get
            {
                MessageBoard result = (MessageBoard)this[nameof(messageBoard)];

                if (result == null)
                {
                    result = new MessageBoard();
                    this[nameof(messageBoard)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(messageBoard, value))
                {
                    return;
                }

                this[nameof(messageBoard)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(messageBoard)));
            }
        }

        /// <summary>
        /// Holds one width, which has the same declared default and the same exact-equality setter
        /// as the annotation contacts list.
        /// </summary>
        public class MessageBoard : ObjectWithApplyDefaultValue
        {
            private double _contactsListWidth;
            [DefaultValue(200d)]
            public double contactsListWidth
            {
                get { return _contactsListWidth; }
                set
                {
                    if (_contactsListWidth == value)
                    {
                        return;
                    }

                    _contactsListWidth = value;
                    base.OnPropertyChanged(nameof(contactsListWidth));
                }
            }
        }






        /// <summary>
        /// Same lazy pattern for the CurioSearcher group.
        /// </summary>
        [UserScopedSetting]
        public CurioSearcher curioSearcher
        {
            get
            {
                CurioSearcher result = (CurioSearcher)this[nameof(curioSearcher)];

                if (result == null)
                {
                    result = new CurioSearcher();
                    this[nameof(curioSearcher)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(curioSearcher, value))
                {
                    return;
                }

                this[nameof(curioSearcher)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(curioSearcher)));
            }
        }

        /// <summary>
        /// The backing field keeps the contactsListWidth name but stores Width. The notification
        /// names Width, and that is the name bindings react to.
        /// </summary>
        public class CurioSearcher : ObjectWithApplyDefaultValue
        {
            private double _contactsListWidth;
            [DefaultValue(200d)]
            public double Width
            {
                get { return _contactsListWidth; }
                set
                {
                    if (_contactsListWidth == value)
                    {
                        return;
                    }

                    _contactsListWidth = value;
                    base.OnPropertyChanged(nameof(Width));
                }
            }
        }



        /// <summary>
        /// Same lazy pattern for the project thumbnail option.
        /// </summary>
        [UserScopedSetting]
        public ProjectThumbnails projectThumbnails
        {
            get
            {
                ProjectThumbnails result = (ProjectThumbnails)this[nameof(projectThumbnails)];

                if (result == null)
                {
                    result = new ProjectThumbnails();
                    this[nameof(projectThumbnails)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(projectThumbnails, value))
                {
                    return;
                }

                this[nameof(projectThumbnails)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(projectThumbnails)));
            }
        }

        /// <summary>
        /// Holds one flag, declared true. Its field starts false, as in AnnotationMessages.
        /// </summary>
        public class ProjectThumbnails : ObjectWithApplyDefaultValue
        {
            private bool _showThumbnails;
            [DefaultValue(true)]
            public bool showThumbnails
            {
                get { return _showThumbnails; }
                set
                {
                    if (_showThumbnails == value)
                    {
                        return;
                    }

                    _showThumbnails = value;
                    base.OnPropertyChanged(nameof(showThumbnails));
                }
            }
        }




        /// <summary>
        /// Same lazy pattern for the project management layout.
        /// </summary>
        [UserScopedSetting]
        public ManageProjects manageProjects
        {
            get
            {
                ManageProjects result = (ManageProjects)this[nameof(manageProjects)];

                if (result == null)
                {
                    result = new ManageProjects();
                    this[nameof(manageProjects)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(manageProjects, value))
                {
                    return;
                }

                this[nameof(manageProjects)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(manageProjects)));
            }
        }

        /// <summary>
        /// Both widths declare 350 as their default, and both fields start at 0 until that default
        /// is applied or the widths are set.
        /// </summary>
        public class ManageProjects : ObjectWithApplyDefaultValue
        {
            private double _projectsListWidth;
            private double _projectsFilterWidth;

            [DefaultValue(350d)]
            public double projectsListWidth
            {
                get { return _projectsListWidth; }
                set
                {
                    if (_projectsListWidth == value)
                    {
                        return;
                    }

                    _projectsListWidth = value;
                    base.OnPropertyChanged(nameof(projectsListWidth));
                }
            }
            [DefaultValue(350d)]
            public double projectsFilterWidth
            {
                get { return _projectsFilterWidth; }
                set
                {
                    if (_projectsFilterWidth == value)
                    {
                        return;
                    }

                    _projectsFilterWidth = value;
                    base.OnPropertyChanged(nameof(projectsFilterWidth));
                }
            }
        }





        /// <summary>
        /// Same lazy pattern for the annotation toolbox state.
        /// </summary>
        [UserScopedSetting]
        public AnnotationToolbox annotationToolbox
        {
            get
            {
                AnnotationToolbox result = (AnnotationToolbox)this[nameof(annotationToolbox)];

                if (result == null)
                {
                    result = new AnnotationToolbox();
                    this[nameof(annotationToolbox)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(annotationToolbox, value))
                {
                    return;
                }

                this[nameof(annotationToolbox)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(annotationToolbox)));
            }
        }

        /// <summary>
        /// Holds the toolbox's visibility and which edge it docks to.
        /// </summary>
        public class AnnotationToolbox : ObjectWithApplyDefaultValue
        {
            private bool _isVisible;
            private Dock _dockPosition;
            [DefaultValue(false)]
            public bool isVisible
            {
                get { return _isVisible; }
                set
                {
                    if (_isVisible == value)
                    {
                        return;
                    }
                    _isVisible = value;
                    base.OnPropertyChanged(nameof(isVisible));
                }
            }
            /// <summary>
            /// Dock is the WPF enum from System.Windows.Controls, and Left is its zero member. The
            /// field therefore already starts at the declared default.
            /// </summary>
            [DefaultValue(Dock.Left)]
            public Dock dockPosition
            {
                get { return _dockPosition; }
                set
                {
                    if (_dockPosition == value)
                    {
                        return;
                    }
                    _dockPosition = value;
                    base.OnPropertyChanged(nameof(dockPosition));
                }
            }
        }




        /// <summary>
        /// Same lazy pattern. The column settings inside start null until assigned.
        /// </summary>
        [UserScopedSetting]
        public AssetsListViewColumnSettings assetsListViewColumnSettings
        {
            get
            {
                AssetsListViewColumnSettings result = (AssetsListViewColumnSettings)this[nameof(assetsListViewColumnSettings)];

                if (result == null)
                {
                    result = new AssetsListViewColumnSettings();
                    this[nameof(assetsListViewColumnSettings)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(assetsListViewColumnSettings, value))
                {
                    return;
                }

                this[nameof(assetsListViewColumnSettings)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(assetsListViewColumnSettings)));
            }
        }

        /// <summary>
        /// Wraps the column layout of the assets list, so that it can be stored as one user
        /// setting.
        /// </summary>
        public class AssetsListViewColumnSettings : ObjectWithApplyDefaultValue
        {
            DataGridExtendedColumnSettings _columnSettings;
            public DataGridExtendedColumnSettings columnSettings
            {
                get { return _columnSettings; }
                set
                {
                    // object.Equals makes assigning the same instance a no-op. Whether an equal
                    // but distinct DataGridExtendedColumnSettings counts as unchanged depends on
                    // that type's own Equals.
                    if (object.Equals(_columnSettings, value))
                    {
                        return;
                    }

                    _columnSettings = value;
                    base.OnPropertyChanged(nameof(columnSettings));
                }
            }
        }



        /// <summary>
        /// Same lazy pattern for the subtitles viewer.
        /// </summary>
        [UserScopedSetting]
        public SubtitlesViewer subtitlesViewer
        {
            get
            {
                SubtitlesViewer result = (SubtitlesViewer)this[nameof(subtitlesViewer)];

                if (result == null)
                {
                    result = new SubtitlesViewer();
                    this[nameof(subtitlesViewer)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(subtitlesViewer, value))
                {
                    return;
                }

                this[nameof(subtitlesViewer)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(subtitlesViewer)));
            }
        }

        /// <summary>
        /// Holds the subtitles viewer's font size, its open panels and its enabled flag.
        /// </summary>
        public class SubtitlesViewer : ObjectWithApplyDefaultValue
        {
            int _fontSize;
            List<string>  _openedPanels;
            bool _ViewersEnabled;
            /// <summary>
            /// The attribute declares a font size of 1, but the field starts at 0 until that value
            /// is applied or the property is set.
            /// </summary>
            [DefaultValue(1)]
            public int fontSize
            {
                get { return _fontSize; }
                set
                {
                    if (_fontSize == value)
                    {
                        return;
                    }

                    _fontSize = value;
                    base.OnPropertyChanged(nameof(fontSize));
                }
            }

            /// <summary>
            /// The list starts null, as declared. List does not override Equals, so only assigning
            /// a different list object raises a change. Adding to or removing from the current list
            /// stays silent.
            /// </summary>
            [DefaultValue(null)]
            public List<string> openedPanels
            {
                get { return _openedPanels; }
                set
                {
                    if (object.Equals(_openedPanels, value))
                    {
                        return;
                    }

                    _openedPanels = value;
                    base.OnPropertyChanged(nameof(openedPanels));
                }
            }

            /// <summary>
            /// The declared false matches the field's starting value.
            /// </summary>
            [DefaultValue(false)]
            public bool ViewersEnabled
            {
                get { return _ViewersEnabled; }
                set
                {
                    if (_ViewersEnabled == value)
                    {
                        return;
                    }

                    _ViewersEnabled = value;
                    base.OnPropertyChanged(nameof(ViewersEnabled));
                }
            }
        }


        /// <summary>
        /// This setting is stored under a literal key, while its change notification names the
        /// property itself. A rename of the property has to keep the two in line with how the store
        /// finds the setting.
        /// </summary>
        [UserScopedSetting]
        public CaptionsTerminalViewer captionsTerminalViewer
        {
            get
            {
                CaptionsTerminalViewer result = (CaptionsTerminalViewer)this["CaptionsTerminalViewer"];

                if (result == null)
                {
                    result = new CaptionsTerminalViewer();
                    this["CaptionsTerminalViewer"] = result;
                }
                return result;
            }
            set
            {
                // The comparison runs the getter first, so a missing value is created and stored
                // before it is compared with the incoming one.
                if (object.Equals(captionsTerminalViewer, value))
                {
                    return;
                }

                this["CaptionsTerminalViewer"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(captionsTerminalViewer)));
            }
        }

        /// <summary>
        /// Holds the caption terminal viewer's display options and the panels it has open.
        /// </summary>
        public class CaptionsTerminalViewer : ObjectWithApplyDefaultValue
        {
            int _fontSize;
            bool _autoScroll;
            bool _clearOnNewFile;
            bool _historyView;
            /// <summary>
            /// Holds panel identifiers rather than names. As with the subtitles viewer, the setter
            /// notices only a new list object, not edits made in place.
            /// </summary>
            List<AppDockPanel.PanelID> _openedPanels;
            bool _ViewersEnabled;
            [DefaultValue(1)]
            public int fontSize
            {
                get { return _fontSize; }
                set
                {
                    if (_fontSize == value)
                    {
                        return;
                    }

                    _fontSize = value;
                    base.OnPropertyChanged(nameof(fontSize));
                }
            }
            
            /// <summary>
            /// autoScroll and clearOnNewFile both declare true, but their fields start false until
            /// the defaults are applied or the properties are set.
            /// </summary>
            [DefaultValue(true)]
            public bool autoScroll
            {
                get { return _autoScroll; }
                set
                {
                    if (_autoScroll == value)
                    {
                        return;
                    }

                    _autoScroll = value;
                    base.OnPropertyChanged(nameof(autoScroll));
                }
            }

            
            [DefaultValue(true)]
            public bool clearOnNewFile
            {
                get { return _clearOnNewFile; }
                set
                {
                    if (_clearOnNewFile == value)
                    {
                        return;
                    }

                    _clearOnNewFile = value;
                    base.OnPropertyChanged(nameof(clearOnNewFile));
                }
            }

            
            /// <summary>
            /// The declared false matches the field's start, so history view begins off either way.
            /// </summary>
            [DefaultValue(false)]
            public bool historyView
            {
                get { return _historyView; }
                set
                {
                    if (_historyView == value)
                    {
                        return;
                    }

                    _historyView = value;
                    base.OnPropertyChanged(nameof(historyView));
                }
            }
            [DefaultValue(null)]
            public List<AppDockPanel.PanelID> openedPanels
            {
                get { return _openedPanels; }
                set
                {
                    if (object.Equals(_openedPanels, value))
                    {
                        return;
                    }

                    _openedPanels = value;
                    base.OnPropertyChanged(nameof(openedPanels));
                }
            }

            /// <summary>
            /// This declares true, unlike the subtitles viewer's ViewersEnabled, which declares
            /// false. The field itself starts false in both.
            /// </summary>
            [DefaultValue(true)]
            public bool ViewersEnabled
            {
                get { return _ViewersEnabled; }
                set
                {
                    if (_ViewersEnabled == value)
                    {
                        return;
                    }

                    _ViewersEnabled = value;
                    base.OnPropertyChanged(nameof(ViewersEnabled));
                }
            }
        }



        /// <summary>
        /// Also stored under a literal key, which differs in case from the property name used in
        /// the notification.
        /// </summary>
        [UserScopedSetting]
        public CurioAPIViewer curioAPIViewer
        {
            get
            {
                CurioAPIViewer result = (CurioAPIViewer)this["CurioAPIViewer"];

                if (result == null)
                {
                    result = new CurioAPIViewer();
                    this["CurioAPIViewer"] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(curioAPIViewer, value))
                {
                    return;
                }

                this["CurioAPIViewer"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(curioAPIViewer)));
            }
        }

        /// <summary>
        /// Holds a list of per-instance settings, null until assigned. The list follows the same
        /// reference-only change rule as the other list settings.
        /// </summary>
        public class CurioAPIViewer : ObjectWithApplyDefaultValue
        {
            List<instanceSetting>  _instanceSettings;
            [DefaultValue(null)]
            public List<instanceSetting> instanceSettings
            {
                get { return _instanceSettings; }
                set
                {
                    if (object.Equals(_instanceSettings, value))
                    {
                        return;
                    }

                    _instanceSettings = value;
                    base.OnPropertyChanged(nameof(instanceSettings));
                }
            }

            /// <summary>
            /// Holds the options of one entry in instanceSettings. It uses plain auto-properties
            /// with no change notification, so edits to an entry are never announced. The
            /// constructor leaves ID unset, so it stays 0 unless assigned.
            /// </summary>
            public class instanceSetting
            {
                [DefaultValue(0)]
                public int ID { get; set; }
                public int fontSize { get; set; }
                public bool autoScroll { get; set; }
                public bool editMode { get; set; }
                public bool historyView { get; set; }
                /// <summary>
                /// A new entry gets fontSize 1 with autoScroll on, and editMode and historyView
                /// off. These values hold even though no DefaultValue attributes are declared for
                /// them.
                /// </summary>
                public instanceSetting()
                {
                    fontSize = 1;
                    autoScroll = true;
                    editMode = false;
                    historyView = false;
                }
            }
        }

        /// <summary>
        /// Same lazy pattern for the audio meter flags.
        /// </summary>
        [UserScopedSetting]
        public AudioMeter audioMeter
        {
            get
            {
                AudioMeter result = (AudioMeter)this[nameof(audioMeter)];

                if (result == null)
                {
                    result = new AudioMeter();
                    this[nameof(audioMeter)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(audioMeter, value))
                {
                    return;
                }

                this[nameof(audioMeter)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioMeter)));
            }
        }

        /// <summary>
        /// Neither flag declares a default, so both start false on a new instance.
        /// </summary>
        public class AudioMeter : ObjectWithApplyDefaultValue
        {
            bool _ShowPeak;
            bool _EnableManualPeakHold;

            
            public bool ShowPeak
            {
                get { return _ShowPeak; }
                set
                {
                    if (_ShowPeak == value)
                    {
                        return;
                    }

                    _ShowPeak = value;
                    base.OnPropertyChanged(nameof(ShowPeak));
                }
            }

            public bool EnableManualPeakHold
            {
                get { return _EnableManualPeakHold; }
                set
                {
                    if (_EnableManualPeakHold == value)
                    {
                        return;
                    }

                    _EnableManualPeakHold = value;
                    base.OnPropertyChanged(nameof(EnableManualPeakHold));
                }
            }
        }


        /// <summary>
        /// Inside StateSettings, the name AudioMixer resolves to the nested settings class below
        /// and not to the imported AudioMixer namespace. The cast and the constructor call
        /// therefore both refer to the settings group.
        /// </summary>
        [UserScopedSetting]
        public AudioMixer audioMixer
        {
            get
            {
                AudioMixer result = (AudioMixer)this[nameof(audioMixer)];

                if (result == null)
                {
                    result = new AudioMixer();
                    this[nameof(audioMixer)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(audioMixer, value))
                {
                    return;
                }

                this[nameof(audioMixer)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioMixer)));
            }
        }

        /// <summary>
        /// Holds the audio mixer's navigation list width and its listen-only-mixings flag.
        /// </summary>
        public class AudioMixer : ObjectWithApplyDefaultValue
        {
            double _MixingNavigationListWidth;
            bool _ListenMixingsOnly;


            /// <summary>
            /// The attribute declares 200 for a double property, but the field starts at 0 until
            /// that value is applied or the width is set.
            /// </summary>
            [DefaultValue(200)]
            public double MixingNavigationListWidth
            {
                get { return _MixingNavigationListWidth; }
                set
                {
                    if (_MixingNavigationListWidth == value)
                    {
                        return;
                    }

                    _MixingNavigationListWidth = value;
                    base.OnPropertyChanged(nameof(MixingNavigationListWidth));
                }
            }

            public bool ListenMixingsOnly
            {
                get { return _ListenMixingsOnly; }
                set
                {
                    if (_ListenMixingsOnly == value)
                    {
                        return;
                    }

                    _ListenMixingsOnly = value;
                    base.OnPropertyChanged(nameof(ListenMixingsOnly));
                }
            }
        }


        /// <summary>
        /// Same lazy pattern for the waveform and loudness layout.
        /// </summary>
        [UserScopedSetting]
        public AudioWaveforms audioWaveforms
        {
            get
            {
                AudioWaveforms result = (AudioWaveforms)this[nameof(audioWaveforms)];

                if (result == null)
                {
                    result = new AudioWaveforms();
                    this[nameof(audioWaveforms)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(audioWaveforms, value))
                {
                    return;
                }

                this[nameof(audioWaveforms)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(audioWaveforms)));
            }
        }

        public class AudioWaveforms : ObjectWithApplyDefaultValue
        {
            double _loudnessResultTreeViewFieldHeaderWidth;
            double _loudnessWorksLeftPanelWidth;

            /// <summary>
            /// The Range attribute only describes the allowed span of 30 to 250. The setter does
            /// not clamp, so a width of 10 or 400 is stored and announced as given unless something
            /// validates against the attribute.
            /// </summary>
            [Range(30, 250)]
            [DefaultValue(150)]
            public double loudnessResultTreeViewFieldHeaderWidth
            {
                get { return _loudnessResultTreeViewFieldHeaderWidth; }
                set
                {
                    if (_loudnessResultTreeViewFieldHeaderWidth == value)
                    {
                        return;
                    }

                    _loudnessResultTreeViewFieldHeaderWidth = value;
                    base.OnPropertyChanged(nameof(loudnessResultTreeViewFieldHeaderWidth));
                }
            }

            /// <summary>
            /// Declares 200, with no range attached, so any double is accepted.
            /// </summary>
            [DefaultValue(200)]
            public double loudnessWorksLeftPanelWidth
            {
                get { return _loudnessWorksLeftPanelWidth; }
                set
                {
                    if (_loudnessWorksLeftPanelWidth == value)
                    {
                        return;
                    }

                    _loudnessWorksLeftPanelWidth = value;
                    base.OnPropertyChanged(nameof(loudnessWorksLeftPanelWidth));
                }
            }
        }



        /// <summary>
        /// The store key comes from the property name assetMetadata, not from the type name
        /// AssetMetadataSettings.
        /// </summary>
        [UserScopedSetting]
        public AssetMetadataSettings assetMetadata
        {
            get
            {
                AssetMetadataSettings result = (AssetMetadataSettings)this[nameof(assetMetadata)];

                if (result == null)
                {
                    result = new AssetMetadataSettings();
                    this[nameof(assetMetadata)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(assetMetadata, value))
                {
                    return;
                }

                this[nameof(assetMetadata)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(assetMetadata)));
            }
        }

        public class AssetMetadataSettings : ObjectWithApplyDefaultValue
        {
            private double  _treeViewFieldHeaderWidth;

            /// <summary>
            /// The declared 100 lies inside the declared 30 to 300 span. As with the waveform
            /// width, the setter itself enforces neither bound.
            /// </summary>
            [DefaultValue(100)]
            [Range(30, 300)]
            public double treeViewFieldHeaderWidth
            {
                get { return _treeViewFieldHeaderWidth; }
                set
                {
                    if (_treeViewFieldHeaderWidth == value)
                    {
                        return;
                    }
                    _treeViewFieldHeaderWidth = value;
                    base.OnPropertyChanged(nameof(treeViewFieldHeaderWidth));
                }
            }
        }


        /// <summary>
        /// Same lazy pattern. A fresh Timeline already carries an empty GridState from its
        /// constructor.
        /// </summary>
        [UserScopedSetting]
        public Timeline timeline
        {
            get
            {
                Timeline result = (Timeline)this[nameof(timeline)];

                if (result == null)
                {
                    result = new Timeline();
                    this[nameof(timeline)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(timeline, value))
                {
                    return;
                }

                this[nameof(timeline)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(timeline)));
            }
        }

        /// <summary>
        /// Holds the timeline grid layout and exposes one named column from it as a derived
        /// property.
        /// </summary>
        public class Timeline : ObjectWithApplyDefaultValue
        {
            private UIHelper.GridState _gridState;
            /// <summary>
            /// Only GridState is stored. CD_TimelineSeriesEditor_ColumnState is computed from it on
            /// every read.
            /// </summary>
            public UIHelper.GridState GridState
            {
                get
                {
                    return _gridState;
                }
                set
                {
                    if (object.Equals(_gridState, value))
                    {
                        return;
                    }

                    _gridState = value;
                    // The derived column property is announced first, because its value depends
                    // entirely on GridState. Changes inside the current GridState, such as columns
                    // added to it, raise neither notification, since only a new GridState reaches
                    // this setter.
                    OnPropertyChanged(nameof(CD_TimelineSeriesEditor_ColumnState));
                    OnPropertyChanged(nameof(GridState));
                }
            }

            /// <summary>
            /// Looks up the column whose Name is exactly "CD_TimelineSeriesEditor" in the current
            /// grid state, or returns null.
            /// </summary>
            public UIHelper.GridState.Column CD_TimelineSeriesEditor_ColumnState
            {
                get
                {
                    // A GridState set to null after construction leads here, and the property
                    // reports no column.
                    if (GridState == null)
                    {
                        return null;
                    }

                    // This skips the search when IsNullOrEmpty reports the column collection as
                    // null or empty, and returns null in that case.
                    if (GridState.Columns.IsNullOrEmpty())
                    {
                        return null;
                    }

                    // The == comparison on strings is ordinal and case-sensitive, and
                    // FirstOrDefault returns the first match. With columns named "Start" and
                    // "CD_TimelineSeriesEditor", the second column is returned. With no exact
                    // match, the result is null.
                    return GridState.Columns.FirstOrDefault(c =>
                                                                c.Name == "CD_TimelineSeriesEditor");
                }
            }

            /// <summary>
            /// A new Timeline gets an empty GridState, so the first null check above only matters
            /// if null is assigned later.
            /// </summary>
            public Timeline()
            {
                GridState = new UIHelper.GridState();
            }
        }




        /// <summary>
        /// Same lazy pattern for the video toolbar visibility.
        /// </summary>
        [UserScopedSetting]
        public VideoToolbar videoToolbar
        {
            get
            {
                VideoToolbar result = (VideoToolbar)this[nameof(videoToolbar)];

                if (result == null)
                {
                    result = new VideoToolbar();
                    this[nameof(videoToolbar)] = result;
                }
                return result;
            }
            set
            {
                if (object.Equals(videoToolbar, value))
                {
                    return;
                }

                this[nameof(videoToolbar)] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(videoToolbar)));
            }
        }

        public class VideoToolbar : ObjectWithApplyDefaultValue
        {
            private bool _isVisible;
            /// <summary>
            /// The declared true differs from the field's false start. The toolbar reads as hidden
            /// on a fresh instance until the attribute is applied or isVisible is set.
            /// </summary>
            [DefaultValue(true)]
            public bool isVisible
            {
                get { return _isVisible; }
                set
                {
                    if (_isVisible == value)
                    {
                        return;
                    }
                    _isVisible = value;
                    base.OnPropertyChanged(nameof(isVisible));
                }
            }
        }
    }
}
