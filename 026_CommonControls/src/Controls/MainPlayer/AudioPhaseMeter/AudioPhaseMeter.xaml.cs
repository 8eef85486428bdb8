/*
 * Hosts the audio phase meter display and keeps its color profiles two-way bound to the
 * application settings. Assigning Profiles takes a snapshot clone and moves PropertyChanged
 * subscriptions from the old profiles to the new ones. An edit to one profile is checked against
 * that snapshot: a color already used by a profile with other channels is rolled back with a
 * warning, while any accepted edit is pushed to the settings, re-snapshotted, saved and reported
 * to the player controller.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PhaseProfile = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.AudioPhaseMeter.PhaseProfile;

namespace CommonControls.Controls.MainPlayer.AudioPhaseMeter
{
    #region Class AudioPhaseMeter
    public partial class AudioPhaseMeter : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Events
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion


        #region DPs
        #region Property : Profiles
        /// <summary>
        /// Changes made by the settings binding call SetValue directly and skip the CLR setter, so
        /// ProfilesPropertyChanged is where every new value is handled.
        /// </summary>
        public static readonly DependencyProperty ProfilesProperty = DependencyProperty.Register("Profiles"
            , typeof(ObservableCollection<PhaseProfile>)
            , typeof(AudioPhaseMeter)
            , new PropertyMetadata(null, new PropertyChangedCallback(ProfilesPropertyChanged))
        );
        private static void ProfilesPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var obj = element as AudioPhaseMeter;
            if (obj == null)
            { return; }


            // The old collection is needed only to unhook its items' handlers.
            var lastProfiles = e.OldValue as ObservableCollection<PhaseProfile>;
            var newProfiles = e.NewValue as ObservableCollection<PhaseProfile>;


            // previousProfiles를 업데이트 한다.
            obj.previousProfiles = newProfiles.CloneByJsonSerialization();


            // Property Changed Events
            obj.PreparePropertyChangedEvents(lastProfiles);
        }
        /// <summary>
        /// ObservableCollection does not override Equals, so this is a reference comparison;
        /// assigning the same instance again does nothing.
        /// </summary>
        [Bindable(true)]
        public ObservableCollection<PhaseProfile> Profiles
        {
            get { return (ObservableCollection<PhaseProfile>)GetValue(ProfilesProperty); }
            set
            {
                if (Equals(Profiles, value))
                { return; }


                SetValue(ProfilesProperty, value);
                OnPropertyChanged(nameof(Profiles));
            }
        }
        #endregion
        #endregion

        #region Attributes
        AXPlayerController axPlayerController = AXPlayerController.Instance();
        #endregion

        #region Previous Data
        ObservableCollection<PhaseProfile> _previousProfiles;
        /// <summary>
        /// Holds the profile values as of the last accepted edit; the color check compares new
        /// values against it.
        /// </summary>
        ObservableCollection<PhaseProfile> previousProfiles
        {
            get { return _previousProfiles; }
            set
            {
                if (Equals(_previousProfiles, value))
                { return; }

                _previousProfiles = value;
                OnPropertyChanged(nameof(previousProfiles));
            }
        }
        #endregion

        #region Constructors
        public AudioPhaseMeter()
        {
            // With an Explicit trigger, edits to Profiles never reach the settings on their own;
            // only the UpdateSource call in Profile_PropertyChanged writes them back.
            this.SetBinding(ProfilesProperty, new Binding("data.audioPhaseMeter.profiles")
            {
                Source = AppSettingsManager.Instance,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
            });

            InitializeComponent();

            // 메인 창 오른쪽 클릭 메뉴에 Handle Visibility 제어 메뉴 추가
            handleHost.AttachContextMenu(
                element: this
                , handleCreatedCallback: (c) => {
                    // Gives the player controller the handle of the hosted window once it exists.
                    axPlayerController.SetAudioPhaseWindowHandle(c.Handle);
                    axPlayerController.ApplyAppSettings_AudioPhaseMeter();// Overlay의 파형을 지워야 하므로, SetAudioPhaseWindowHandle을 설정한 다음에 호출한다.
                }
                , sizeChangedCallback: (c) => {
                    // Every size change of the host is forwarded so the controller's drawing area
                    // matches it.
                    axPlayerController.SetAudioPhaseWindowSize(c.Width, c.Height);
                }
            );
        }
        #endregion

        #region Methods
        /// <summary>
        /// Subscriptions are per item and made at assignment time; the collection's own add and
        /// remove events are not observed here.
        /// </summary>
        void PreparePropertyChangedEvents(ObservableCollection<PhaseProfile> previousData)
        {
            if (previousData != null)
            {
                foreach (var profile in previousData)
                { profile.PropertyChanged -= Profile_PropertyChanged; }
            }

            var profiles = this.Profiles;
            if (profiles != null)
            {
                foreach (var profile in profiles)
                { profile.PropertyChanged += Profile_PropertyChanged; }
            }
        }
        private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var profile = (PhaseProfile)sender;

            #region Color값 변경 시 : 중복 방지
            // Only color edits are checked; changes to any other property go straight to the
            // commit below.
            if (e.PropertyName == "color") // Color 값이 변경되면
            {
                // Example: snapshot holds A (channels 1/2, red) and B (3/4, blue). Setting B to
                // red finds A with different channels, so B gets blue back and a warning is shown;
                // setting B to green finds nothing and is committed.
                var lastProfile = previousProfiles.FirstOrDefault(p => p.color.EqualsARGB(profile.color));
                // A match with the same channel pair is treated as this profile's own earlier
                // entry, so nothing is flagged or saved.
                if (lastProfile != null && lastProfile.channelNo_1 == profile.channelNo_1 && lastProfile.channelNo_2 == profile.channelNo_2)
                { return; }

                if (lastProfile != null)
                {
                    // The position in Profiles also indexes the snapshot, because the snapshot was
                    // cloned from this collection in the same order.
                    var colorIndex = Profiles.FindIndex(p => p == profile);
                    profile.color = previousProfiles[colorIndex].color;
                    if (AXPlayerController.Instance().isGUIMode())
                    { MessageBox.Show(Strings.AudioPhaseMeter_SameColorIsUsedInOtherProfile, Strings.AudioPhaseMeter_SameColorIsUsedInOtherProfileHeader, MessageBoxButton.OK, MessageBoxImage.Warning); }
                    // Returning here skips the commit, so the settings keep the old color.
                    return;
                }
            }
            #endregion

            GetBindingExpression(ProfilesProperty).UpdateSource();


            this.previousProfiles = this.Profiles.CloneByJsonSerialization();
            Save();
            axPlayerController.ChangedAudioPhaseMeterProfiles();
        }

        /// <summary>
        /// Writes the settings to storage and has the controller reapply the phase meter settings.
        /// </summary>
        private void Save()
        {
            var __phaseMeters = AppSettingsManager.Instance.data.audioPhaseMeter;
            AppSettingsManager.Instance.data.Save();
            AXPlayerController.Instance().ApplyAppSettings_AudioPhaseMeter();
        }
        #endregion

        #region Class : Commands
        public class Commands
        {

        }
        #endregion
    }
    #endregion
}
