/*
 * Builds one shared set of player command groups around a single controller and exposes each group
 * as a change-notifying property. The constructor creates every group, binds its commands, and
 * then collects shortcut-editable commands by reflecting over the class's own public properties.
 * That collection is rebuilt whenever the annotation project manager reports a change to IsLogin.
 * RefreshForInputGestureText forces bindings to re-read every group by clearing each non-null
 * property and then restoring it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IXVELIO;
using IXVELIO.Events;
using IXVELIO.ProgramPattern;

using CommonControls.Code.MainPlayer.Commands;
using CommonControls.Code.MainPlayer.AnnotationProject;

namespace CommonControls.Code.MainPlayer.Data
{
    public class Commands : IXVELIO.Object.ObjectWithNotifyChanges
    {
        /// <summary>
        /// Shared instance filled by PrepareInstance. Calling the public constructor directly does
        /// not set it.
        /// </summary>
        public static Commands Instance;
        AXPlayerController axPlayerController;

        /// <summary>
        /// Only the first call constructs anything. Later calls ignore the controller argument and
        /// return the instance that already exists.
        /// </summary>
        public static Commands PrepareInstance(AXPlayerController inAXPlayerController)
        {
            if (Instance == null)
            {
                Instance = new Commands(inAXPlayerController);
            }
            return Instance;
        }

        /// <summary>
        /// Maps a property name such as "videoControls" to that group's shortcut-editable commands.
        /// GetCmdsDict replaces the whole dictionary rather than editing it, so code holding an
        /// older reference keeps the older snapshot.
        /// </summary>
        public Dictionary<String, IEnumerable<RoutedUICommand>> cmdsDict;

        private Project project_;
        /// <summary>
        /// Every group property follows the same pattern: assigning a value that object.Equals
        /// reports as equal returns early and raises no PropertyChanged.
        /// </summary>
        public Project project { get { return project_; } set { if (object.Equals(project_, value)) return; project_ = value; OnPropertyChanged("project"); } }
        private General general_;
        public General general { get { return general_; } set { if (object.Equals(general_, value)) return; general_ = value; OnPropertyChanged("general"); } }
        private VideoControls videoControls_;
        public VideoControls videoControls { get { return videoControls_; } set { if (object.Equals(videoControls_, value)) return; videoControls_ = value; OnPropertyChanged("videoControls"); } }
        private PositionDisplayMode positionDisplayMode_;
        public PositionDisplayMode positionDisplayMode { get { return positionDisplayMode_; } set { if (object.Equals(positionDisplayMode_, value)) return; positionDisplayMode_ = value; OnPropertyChanged("positionDisplayMode"); } }
        private DisplaySize displaySize_;
        public DisplaySize displaySize { get { return displaySize_; } set { if (object.Equals(displaySize_, value)) return; displaySize_ = value; OnPropertyChanged("displaySize"); } }
        private ScreenOverlay screenOverlay_;
        public ScreenOverlay screenOverlay { get { return screenOverlay_; } set { if (object.Equals(screenOverlay_, value)) return; screenOverlay_ = value; OnPropertyChanged("screenOverlay"); } }

        private AudioControls audioControls_;
        public AudioControls audioControls { get { return audioControls_; } set { if (object.Equals(audioControls_, value)) return; audioControls_ = value; OnPropertyChanged("audioControls"); } }
        private ViewPanel viewPanel_;
        public ViewPanel viewPanel { get { return viewPanel_; } set { if (object.Equals(viewPanel_, value)) return; viewPanel_ = value; OnPropertyChanged("viewPanel"); } }
        private AssetMetadataManagement assetMetadataManagement_;
        public AssetMetadataManagement assetMetadataManagement { get { return assetMetadataManagement_; } set { if (object.Equals(assetMetadataManagement_, value)) return; assetMetadataManagement_ = value; OnPropertyChanged("assetMetadataManagement"); } }
        private DockingLayout dockingLayout_;
        public DockingLayout dockingLayout { get { return dockingLayout_; } set { if (object.Equals(dockingLayout_, value)) return; dockingLayout_ = value; OnPropertyChanged("dockingLayout"); } }
        private EnvironmentManage environmentManage_;
        public EnvironmentManage environmentManage { get { return environmentManage_; } set { if (object.Equals(environmentManage_, value)) return; environmentManage_ = value; OnPropertyChanged("environmentManage"); } }
        private HDR hdr_;
        public HDR hdr { get { return hdr_; } set { if (object.Equals(hdr_, value)) return; hdr_ = value; OnPropertyChanged("hdr"); } }
        private Dolby dolby_;
        public Dolby dolby { get { return dolby_; } set { if (object.Equals(dolby_, value)) return; dolby_ = value; OnPropertyChanged("dolby"); } }
        private InstanceSync instanceSync_;
        public InstanceSync instanceSync { get { return instanceSync_; } set { if (object.Equals(instanceSync_, value)) return; instanceSync_ = value; OnPropertyChanged("instanceSync"); } }

        private CommonControls.Code.MainPlayer.Commands.MediaMatch mediaMatch_;
        public CommonControls.Code.MainPlayer.Commands.MediaMatch mediaMatch { get { return mediaMatch_; } set { if (object.Equals(mediaMatch_, value)) return; mediaMatch_ = value; OnPropertyChanged("mediaMatch"); } }

        /// <summary>
        /// Each group is built with the same controller and has InitCommandBinding called right
        /// after creation. GetCmdsDict runs only after all groups are assigned, because it reads
        /// the current property values; any property still null at that point would be left out of
        /// cmdsDict.
        /// </summary>
        public Commands(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;

            project = new Project(axPlayerController);
            project.InitCommandBinding();

            general = new General(axPlayerController);
            general.InitCommandBinding();

            videoControls = new VideoControls(axPlayerController);
            videoControls.InitCommandBinding();

            positionDisplayMode = new PositionDisplayMode(axPlayerController);
            positionDisplayMode.InitCommandBinding();

            displaySize = new DisplaySize(axPlayerController);
            displaySize.InitCommandBinding();

            screenOverlay = new ScreenOverlay(axPlayerController);
            screenOverlay.InitCommandBinding();

            audioControls = new AudioControls(axPlayerController);
            audioControls.InitCommandBinding();

            viewPanel = new ViewPanel(axPlayerController);
            viewPanel.InitCommandBinding();

            assetMetadataManagement = new AssetMetadataManagement(axPlayerController);
            assetMetadataManagement.InitCommandBinding();

            dockingLayout = new DockingLayout(axPlayerController);
            dockingLayout.InitCommandBinding();

            environmentManage = new EnvironmentManage(axPlayerController);
            environmentManage.InitCommandBinding();

            hdr = new HDR(axPlayerController);
            hdr.InitCommandBinding();

            dolby = new Dolby(axPlayerController);
            dolby.InitCommandBinding();

            instanceSync = new InstanceSync(axPlayerController);
            instanceSync.InitCommandBinding();

            mediaMatch = new CommonControls.Code.MainPlayer.Commands.MediaMatch(axPlayerController);
            mediaMatch.InitCommandBinding();

            // Fills cmdsDict once all groups exist. Without this call, the dictionary would stay
            // null until the first IsLogin change.
            GetCmdsDict();

            // reload keyboard shortcuts when the user account changes
            ExWeakEventManagerHelper.RemoveAndAddHandler<AnnotationProjectManager, PropertyChangedEventArgs>(Singleton<AnnotationProjectManager>.Instance, "PropertyChanged", new EventHandler<PropertyChangedEventArgs>(apm_PropertyChanged));
        }

        /// <summary>
        /// Called for every property change on the manager. It reacts only to IsLogin and ignores
        /// the sender.
        /// </summary>
        private void apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AnnotationProjectManager apm = Singleton<AnnotationProjectManager>.Instance;
            if (e.PropertyName == "IsLogin")
            {
                GetCmdsDict();
            }
        }

        /// <summary>
        /// Walks this type's public properties and keeps only those whose current value is a
        /// CommandBase. Null values and other types are skipped. For example, the videoControls
        /// group is stored under the key "videoControls" with the result of its
        /// GetShortcutKeysEditableCommands. The new dictionary is published only after it is
        /// complete.
        /// </summary>
        public void GetCmdsDict()
        {
            Dictionary<String, IEnumerable<RoutedUICommand>> d = new Dictionary<string, IEnumerable<RoutedUICommand>>();
            foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                CommandBase cmdInfos = propertyInfo.GetValue(this, null) as CommandBase;
                if (cmdInfos != null)
                {
                    d.Add(propertyInfo.Name, cmdInfos.GetShortcutKeysEditableCommands());
                }
            }
            cmdsDict = d;
        }

        /// <summary>
        /// For each public property with a non-null value, the value is read, set to null, then set
        /// back. This raises two PropertyChanged notifications per property, so bound UI such as
        /// shortcut gesture text is read again.
        /// </summary>
        public void RefreshForInputGestureText()
        {
            foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                Object x = propertyInfo.GetValue(this, null);
                if (x != null)
                {
                    // Setting the same object directly would hit the equality check in the setter
                    // and raise nothing, so the null assignment is what makes the change count.
                    // Between these two lines, listeners briefly see null.
                    propertyInfo.SetValue(this, null, null);
                    propertyInfo.SetValue(this, x, null);
                }
            }
        }
    }
}
