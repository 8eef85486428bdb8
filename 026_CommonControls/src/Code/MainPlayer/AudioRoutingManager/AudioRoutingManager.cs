/*
 * Holds the player's current audio routing profile and pushes it into the AXPlayerController's
 * output channels. Each profile maps output channel numbers to the data channels that feed them,
 * together with mute and solo flags. On construction it loads the local default profile and
 * applies it, and on application exit it saves a snapshot of the controller's channels as that
 * default. Every change reaches the controller through ApplyProfile, which does nothing while the
 * AUDIO_ROUTING feature is off, except when HandleForFeatures sets _applyWhileDisabled to reset
 * routing as the feature is switched off. ResetRouting builds a fresh layout from the mixer's
 * active mixing tracks and the free inputs, while ResetRoutingWhenAssetPackageChanged only fills
 * gaps in the live layout.
 */
using CommonClass.Applications;
using CommonControls.Controls.MainPlayer.AudioRouting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Windows;
using IXVELIO.WPF.Windows.RWindow;
using Setting = CommonControls.Code.MainPlayer.AudioRoutingManager.AudioRoutingProfile.Setting;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.Data;
using System.Windows.Documents;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;

namespace CommonControls.Code.MainPlayer.AudioRoutingManager
{
    public class AudioRoutingManager : Singleton<AudioRoutingManager>, INotifyPropertyChanged
    {
        public enum SourceType
        {
            LOCAL,
            ONLINE
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Profile whose settings were last pushed to the controller; the setter raises a change
        /// only when a different object is assigned, so edits made inside the same profile raise
        /// nothing here.
        /// </summary>
        AudioRoutingProfile _currentProfile;

        public AudioRoutingProfile currentProfile
        {
            get
            {
                return _currentProfile;
            }
            set
            {
                if (Equals(_currentProfile, value))
                {
                    return;
                }
                _currentProfile = value;
                OnPropertyChanged(nameof(currentProfile));
            }
        }

        ProfilesManager_Local _localMgr;

        public ProfilesManager_Local localMgr
        {
            get
            {
                return _localMgr;
            }
            set
            {
                if (Equals(_localMgr, value))
                {
                    return;
                }
                _localMgr = value;
                OnPropertyChanged(nameof(localMgr));
            }
        }

        ProfilesManager_Online _onlineMgr;

        public ProfilesManager_Online onlineMgr
        {
            get
            {
                return _onlineMgr;
            }
            set
            {
                if (Equals(_onlineMgr, value))
                {
                    return;
                }
                _onlineMgr = value;
                OnPropertyChanged(nameof(onlineMgr));
            }
        }


        /// <summary>
        /// Never assigned, so it always reads false; ApplyProfile raises a change under its name,
        /// and listeners react to that event rather than reading the value.
        /// </summary>
        public bool ProfileApplied { get; }

        /// <summary>
        /// True only while HandleForFeatures runs its reset, letting ApplyProfile push channels
        /// although AUDIO_ROUTING is disabled.
        /// </summary>
        bool _applyWhileDisabled;

        /// <summary>
        /// Both profile managers receive this instance and must exist before LoadDefault, which
        /// reads the default profile through localMgr.
        /// </summary>
        public AudioRoutingManager()
        {
            localMgr = new(this);
            onlineMgr = new(this);

            var featuresMgr = FeaturesMgr.Instance;

            var axController = AXPlayerController.Instance();
            // Removing before adding keeps the handler from being attached twice to the
            // controller.
            axController.PropertyChanged -= AudioRoutingManager_PropertyChanged;
            axController.PropertyChanged += AudioRoutingManager_PropertyChanged;

            ExWeakEventManagerHelper.RemoveAndAddHandler<FeaturesMgr, PropertyChangedEventArgs>(featuresMgr, nameof(featuresMgr.PropertyChanged), FeaturesMgr_PropertyChanged);

            // The Exit subscription is queued on the application's dispatcher, so it is attached
            // after this constructor has returned.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Exit += Current_Exit;
            }), Array.Empty<object>());
            // If AUDIO_ROUTING is off at startup, ApplyProfile returns early, but currentProfile
            // still holds the loaded default.
            LoadDefault();
        }

        private void AudioRoutingManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AXPlayerController.currentAudioTracksInfoHasChanged))
            {
            }
        }

        /// <summary>
        /// Only a change of featureFlags triggers a check; other FeaturesMgr property changes are
        /// ignored.
        /// </summary>
        private void FeaturesMgr_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var featuresMgr = FeaturesMgr.Instance;
            if (e.PropertyName == nameof(featuresMgr.featureFlags))
            {
                HandleForFeatures();
            }
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            SaveDefault();
        }

        /// <summary>
        /// Acts only when the feature turns off: routing is reset so that its result still reaches
        /// the controller. Turning the feature on reapplies nothing here. The finally block clears
        /// the flag even if the reset throws.
        /// </summary>
        void HandleForFeatures()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.AUDIO_ROUTING))
            {
                _applyWhileDisabled = true;
                try
                {
                    ResetRouting();
                }
                finally
                {
                    _applyWhileDisabled = false;
                }
            }
        }

        void LoadDefault()
        {
            currentProfile = localMgr.LoadDefaultProfile();
            ApplyProfile(currentProfile);
        }

        /// <summary>
        /// Any exception from saving is swallowed, so application exit and GetCurrentState carry on
        /// even when the default cannot be written.
        /// </summary>
        void SaveDefault()
        {
            try
            {
                localMgr.SaveDefaultProfile(GetCurrentAudioRoutingSetting());
            }
            catch (System.Exception)
            {

            }

        }


        /// <summary>
        /// Detached holder for a copy of a profile, filled by GetCurrentState and consumed by
        /// RestoreStateToCurrent.
        /// </summary>
        public class AudioRoutingCurrentState : INotifyPropertyChanged
        {
            AudioRoutingProfile _currentProfile;

            public AudioRoutingProfile currentProfile
            {
                get
                {
                    return _currentProfile;
                }
                set
                {
                    if (Equals(_currentProfile, value))
                    {
                        return;
                    }
                    _currentProfile = value;
                    OnPropertyChanged(nameof(currentProfile));
                }
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Round-trips through the local default: the controller's live channels are saved, read
        /// back and cloned. The state therefore reflects the controller rather than the
        /// currentProfile object, and the stored default is overwritten as a side effect. If
        /// loading yields null, the state holds no profile and a later restore does nothing.
        /// </summary>
        public AudioRoutingCurrentState GetCurrentState()
        {
            var state = new AudioRoutingCurrentState();

            SaveDefault();

            var profile = localMgr.LoadDefaultProfile();

            if (profile != null)
            {
                state.currentProfile = profile.Clone();
            }
            return state;
        }

        /// <summary>
        /// The stored profile is cloned so later edits to currentProfile cannot alter the saved
        /// state. A profile of any other subclass leaves currentProfile unchanged, and that
        /// existing profile is reapplied.
        /// </summary>
        public void RestoreStateToCurrent(AudioRoutingCurrentState state)
        {
            var profile = state.currentProfile;

            if (profile != null)
            {
                if (profile is AudioRoutingProfile_Local profile_Local)
                {
                    currentProfile = profile_Local.Clone();
                }
                else if (profile is AudioRoutingProfile_Online profile_Online)
                {
                    currentProfile = profile_Online.Clone();
                }
                ApplyProfile(currentProfile, true);
            }
        }

        /// <summary>
        /// Builds a new Setting from the controller's output channels; each DataChannelNo is copied
        /// into a new list, so later changes to the controller's lists do not show up in the
        /// snapshot.
        /// </summary>
        public Setting GetCurrentAudioRoutingSetting()
        {
            var axController = AXPlayerController.Instance();

            var channels = axController.audioChannelsForOutput;

            var profileSetting = new AudioRoutingProfile.Setting();

            foreach (var channel in channels)
            {
                profileSetting.audioChannels.Add(
                    new AudioRoutingProfile.Setting.AudioChannel()
                    {
                        OutputChannelNo = channel.ChannelNo,
                        IsMute = channel.IsMute,
                        IsSolo = channel.IsSolo,
                        DataChannelNo = new(channel.DataChannelNo)
                    }
                );
            }
            return profileSetting;
        }

        /// <summary>
        /// Writes each profile channel onto the controller's output channel with the same number,
        /// then raises one audioChannels notification and records the profile. A null profile, null
        /// settings or null channel list leave everything untouched.
        /// </summary>
        public void ApplyProfile(AudioRoutingProfile settingProfile, bool fireProfileAppliedEvent = true)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.AUDIO_ROUTING) && !_applyWhileDisabled)
            {
                return;
            }

            if (settingProfile is null)
            {
                return;
            }
            if (settingProfile.settings is null)
            {
                return;
            }
            if (settingProfile.settings.audioChannels is null)
            {
                return;
            }

            var axController = AXPlayerController.Instance();

            var channels = axController.audioChannelsForOutput;
            foreach (var ac in settingProfile.settings.audioChannels)
            {
                // Matching is by channel number, not list position, so the profile's entries may
                // come in any order.
                var channelToSet = channels.FirstOrDefault(cac => cac.ChannelNo == ac.OutputChannelNo);
                if (channelToSet is null)
                {
                    // This return ends the whole apply: channels written so far keep their new
                    // values, but no audioChannels notification is raised and currentProfile stays
                    // as it was.
                    return;
                }
                // A new list is given to the controller so that it does not share the profile's
                // list.
                channelToSet.DataChannelNo = new(ac.DataChannelNo);
                channelToSet.IsMute = ac.IsMute;
                channelToSet.IsSolo = ac.IsSolo;
            }
            axController.OnPropertyChanged(nameof(AXPlayerController.audioChannels));

            currentProfile = settingProfile;

            // ResetRouting and ResetRoutingWhenAssetPackageChanged pass false, so only explicit
            // loads, restores and SetAllChannelsToNoData raise ProfileApplied.
            if (fireProfileAppliedEvent)
            {
                OnPropertyChanged(nameof(ProfileApplied));
            }
        }

        /// <summary>
        /// Empties the data channel lists inside the current profile itself, without copying it,
        /// then reapplies that profile with the ProfileApplied event.
        /// </summary>
        public void SetAllChannelsToNoData()
        {
            // If there is no current profile, then do nothing
            if (currentProfile is null)
            {
                return;
            }
            if (currentProfile.settings is null)
            {
                return;
            }
            if (currentProfile.settings.audioChannels is null)
            {
                return;
            }

            var setting = currentProfile.settings;

            for (int i = 0; i < setting.audioChannels.Count; i++)
            {
                setting.audioChannels[i].DataChannelNo = [];
            }

            ApplyProfile(currentProfile);
        }

        public void ResetRoutingWithoutMute()
        {
            ResetRouting(true);
        }

        /// <summary>
        /// Rebuilds the current profile's channels as 16 outputs numbered 0 to 15. Active mixing
        /// tracks are placed first on their own route outputs. Plain inputs then take the lowest
        /// free outputs. Unrouted tracks get a run of consecutive free outputs, and any output
        /// still free gets the lowest unused data channel. The last two steps for plain and unused
        /// inputs are skipped when ListenMixingsOnly is true.
        /// </summary>
        public void ResetRouting(bool keepMuteSoloState = false)
        {
            // If there is no current profile, then do nothing
            if (currentProfile is null)
            {
                return;
            }
            if (currentProfile.settings is null)
            {
                return;
            }
            if (currentProfile.settings.audioChannels is null)
            {
                return;
            }

            var setting = currentProfile.settings;

            // Mute and solo flags are copied before the list is cleared, because the rebuilt
            // entries look them up by output number.
            ObservableCollection<Setting.AudioChannel>? savedSettingChannels = keepMuteSoloState ? setting.Clone().audioChannels : null;

            setting.audioChannels.Clear();

            AXPlayerController axController = AXPlayerController.Instance();

            // Number of plain input channels, numbered 0 upwards, that are placed on outputs
            // below.
            var cOutput = axController.audioInputChannelsCount;

            AudioMixerManager.AudioMixerManager mixingMgr = AudioMixerManager.AudioMixerManager.Instance;

            var audioInputChannelNosDict = mixingMgr.GetInputChannelNosForMixingTracks();

            var allMixingTracks = mixingMgr.MixingTracks.Where(mt1 => mt1.IsActive).ToList();

            List<MixingTrack> mixingTrackWithRouteChannels = new();
            List<MixingTrack> mixingTrackWithNoRouteChannels = new();

            // Keyed by output channel number, valued by the data channel feeding it, so each
            // output gets at most one data channel.
            Dictionary<int, int> dataToOutputDict = new();
            List<int> allOutputChannelNos = new();
            List<int> allDataChannelNos = new();

            foreach (var mixingTrack in allMixingTracks)
            {
                if (mixingTrack.RouteOutputChannelNos.IsNullOrEmpty())
                {
                    mixingTrackWithNoRouteChannels.Add(mixingTrack);
                }
                else
                {
                    mixingTrackWithRouteChannels.Add(mixingTrack);
                    List<int> usedChannelNos = new();

                    if (audioInputChannelNosDict.ContainsKey(mixingTrack))
                    {
                        var audioInputChannelNos = audioInputChannelNosDict[mixingTrack];
                        // Pairs the track's input channels with its route outputs by index, so
                        // RouteOutputChannelNos needs at least as many entries as there are
                        // inputs, and extra route outputs are ignored. Example: inputs [16, 17]
                        // with routes [4, 5, 9] give output 4 fed by 16 and output 5 fed by 17,
                        // and ActualRouteOutputChannelNos becomes [4, 5].
                        for (int i = 0; i < audioInputChannelNos.Count; i++)
                        {
                            var outputChannelNo = mixingTrack.RouteOutputChannelNos[i];
                            var dataChannelNo = audioInputChannelNos[i];
                            allDataChannelNos.Add(dataChannelNo);
                            allOutputChannelNos.Add(outputChannelNo);
                            // A later track routed to the same output overwrites the earlier
                            // assignment.
                            dataToOutputDict[outputChannelNo] = dataChannelNo;
                            usedChannelNos.Add(outputChannelNo);
                        }
                    }

                    // Update the out put channel num used to optimize these track
                    mixingTrack.ActualRouteOutputChannelNos = usedChannelNos;
                }
            }

            // Runs before unrouted tracks are placed, so plain inputs take precedence over them.
            // Example: with outputs 0 and 1 held by mixing tracks and three inputs, input 0 goes
            // to output 2, input 1 to output 3 and input 2 to output 4.
            if (mixingMgr.ListenMixingsOnly is false)
            {
                // Assign the rest source channels to the rest of the destination channels
                for (int i = 0; i < cOutput; i++)
                {
                    int rest_i = -1;

                    // Find the first open destination channel, in order: 1, 2, 3, ..., 16
                    for (int j = 0; j < 16; j++)
                    {
                        if (!dataToOutputDict.ContainsKey(j))
                        {
                            rest_i = j;
                            break;
                        }
                    }

                    // Once all 16 outputs are taken, rest_i stays -1 and the remaining inputs are
                    // not routed.
                    if (rest_i >= 0)
                    {
                        allDataChannelNos.Add(i);
                        dataToOutputDict[rest_i] = i;
                    }
                }
            }

            // Assign for each mixing that no route output channels
            foreach (var mixingTrackNoRoute in mixingTrackWithNoRouteChannels)
            {
                var actualRouteOutputChannelNos = new List<int>();
                if (audioInputChannelNosDict.ContainsKey(mixingTrackNoRoute))
                {
                    var audioInputChannelNos = audioInputChannelNosDict[mixingTrackNoRoute];
                    // Looks for i0 consecutive free outputs; a free output that is not adjacent to
                    // the last collected one restarts the run. Example: with free outputs 3, 4, 7,
                    // 8 and 9 and a track needing 3, the run 3, 4 is dropped at 7 and the result
                    // is 7, 8, 9.
                    var i0 = audioInputChannelNos.Count;
                    List<int> continuousChannelNos = [];
                    for (int j = 0; j < 16; j++)
                    {
                        if (!dataToOutputDict.ContainsKey(j))
                        {
                            if (continuousChannelNos.Count > 0
                                && j - continuousChannelNos.Last() != 1)
                            {
                                continuousChannelNos.Clear();
                            }
                            continuousChannelNos.Add(j);
                        }
                        if (continuousChannelNos.Count == i0)
                        {
                            break;
                        }
                    }

                    // Without a long enough run, the track's inputs stay unrouted and it gets an
                    // empty ActualRouteOutputChannelNos.
                    if (continuousChannelNos.Count == i0)
                    {
                        for (int i = 0; i < continuousChannelNos.Count; i++)
                        {
                            var dataChannelNo = audioInputChannelNos[i];
                            var outputChannelNo = continuousChannelNos[i];
                            allDataChannelNos.Add(dataChannelNo);
                            allOutputChannelNos.Add(outputChannelNo);
                            dataToOutputDict[outputChannelNo] = dataChannelNo;
                            actualRouteOutputChannelNos.Add(outputChannelNo);
                        }
                    }
                }
                mixingTrackNoRoute.ActualRouteOutputChannelNos = actualRouteOutputChannelNos;
            }

            if (mixingMgr.ListenMixingsOnly is false)
            {
                // Update inputs which are not asigned into outputs
                for (int i = 0; i < 16; i++)
                {
                    // Each output still empty gets the lowest data channel number from 0 to 1023
                    // that is not yet in allDataChannelNos. Example: with 0, 1, 2, 16 and 17 used,
                    // the next empty output gets 3.
                    if (!dataToOutputDict.ContainsKey(i))
                    {
                        int i_input = -1;
                        // Find the first open source channel Input 1, Input 2, Input 3, ...
                        for (int j = 0; j < 1024; j++)
                        {
                            if (!allDataChannelNos.Contains(j))
                            {
                                i_input = j;
                                break;
                            }
                        }

                        if (i_input >= 0)
                        {
                            allDataChannelNos.Add(i_input);
                            dataToOutputDict[i] = i_input;
                        }
                    }
                }
            }

            // dict1 is the mapping ordered by output number; the loop below looks it up by key, so
            // entries are found for outputs 0 to 15 whatever their order.
            var sortedAssignedDestChannels = dataToOutputDict.Keys.ToList();
            sortedAssignedDestChannels.Sort();

            Dictionary<int, int> dict1 = new(), dict2 = new();

            foreach (var destChannel in sortedAssignedDestChannels)
            {
                dict1.Add(destChannel, dataToOutputDict[destChannel]);
                dict2.Add(destChannel + 1, dataToOutputDict[destChannel] + 1);
            }

            // Always emits exactly 16 entries; an output with no mapping gets an empty data list.
            // Mute and solo are false unless they were kept from the saved copy.
            for (int i = 0; i < 16; i++)
            {
                bool savedIsMute = false, savedIsSolo = false;

                if (keepMuteSoloState)
                {
                    var savedChannel = savedSettingChannels?.FirstOrDefault(pac => pac.OutputChannelNo == i);
                    if (savedChannel is not null)
                    {
                        savedIsMute = savedChannel.IsMute;
                        savedIsSolo = savedChannel.IsSolo;
                    }
                }

                List<int> dataChannelNoList = new();
                if (dict1.ContainsKey(i))
                {
                    // first way
                    dataChannelNoList.Add(dict1[i]);
                }

                setting.audioChannels.Add(
                    new AudioRoutingProfile.Setting.AudioChannel()
                    {
                        DataChannelNo = dataChannelNoList,                        
                        OutputChannelNo = i, // SinkChannelNo
                        IsMute = savedIsMute,
                        IsSolo = savedIsSolo
                    }
                );
            }
            // The result reaches the controller only while the feature is on or
            // _applyWhileDisabled is set.
            ApplyProfile(currentProfile, false);
        }

        /// <summary>
        /// Replaces the profile's settings with the controller's live channels, then gives every
        /// empty or missing output among the first 16 a data channel, leaving existing assignments
        /// alone.
        /// </summary>
        public void ResetRoutingWhenAssetPackageChanged()
        {
            // If there is no current profile, then do nothing
            if (currentProfile is null)
            {
                return;
            }

            // update current all channels state
            currentProfile.settings = GetCurrentAudioRoutingSetting();

            // then do cleanup
            if (currentProfile.settings is null)
            {
                return;
            }
            if (currentProfile.settings.audioChannels is null)
            {
                return;
            }

            var axController = AXPlayerController.Instance();

            var outputChannelsCount = axController.audioOutputChannelsCount;

            var audioInputsChannelsCount = axController.audioInputAndMixedChannelsCount;

            var setting = currentProfile.settings;

            var dataChannelNosToHandle = new List<int>();
            // Collects, in ascending order, every data channel number from 0 to 1023 that no
            // channel currently uses.
            for (int i = 0; i < 1024; i++)
            {
                var foundMatch = false;
                foreach (var ac in setting.audioChannels)
                {
                    if (ac.DataChannelNo.Contains(i))
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                {
                    dataChannelNosToHandle.Add(i);
                }
            }

            for (int i = 0; i < 16; i++)
            {
                // Entries are addressed by list position, and entries past the end of the list are
                // appended with output i fed by data channel i.
                if (i < setting.audioChannels.Count)
                {
                    var ac = setting.audioChannels[i];
                    if (ac.DataChannelNo.IsNullOrEmpty())
                    {
                        // An empty entry takes the lowest unused data channel. Example: with data
                        // 0, 1 and 3 in use, the empty entry gets 2. Only when all 1024 numbers
                        // are in use does it fall back to its own index.
                        if (!dataChannelNosToHandle.IsNullOrEmpty())
                        {
                            ac.DataChannelNo = [dataChannelNosToHandle[0]];
                            dataChannelNosToHandle.RemoveAt(0);
                        }
                        else
                        {
                            ac.DataChannelNo = [i];
                        }
                    }
                }
                else
                {
                    setting.audioChannels.Add(
                        new AudioRoutingProfile.Setting.AudioChannel()
                        {
                            DataChannelNo = [i],
                            OutputChannelNo = i,
                            IsMute = false,
                            IsSolo = false
                        }
                    );
                }
            }

            ApplyProfile(currentProfile, false);
        }

        /// <summary>
        /// Shows the SaveAs view as a modal dialog over owner, at least 500 by 400, and blocks
        /// until it closes.
        /// </summary>
        public void OpenSaveAsDialog(Window owner)
        {
            var wrapper = RWindow.WindowWrapperForDialog(new SaveAs(), owner);

            wrapper.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wrapper.SizeToContent = SizeToContent.Manual;
            wrapper.Title = resources.Strings.AudioRouting_SaveCurrentSettingsToProfile_WindowTitle;
            wrapper.Width = 500;
            wrapper.MinWidth = 500;
            wrapper.Height = 400;
            wrapper.MinHeight = 400;
            wrapper.ShowDialog();
        }

        /// <summary>
        /// Same as OpenSaveAsDialog but shows the Load view with its own title.
        /// </summary>
        public void OpenLoadDialog(Window owner)
        {
            var wrapper = RWindow.WindowWrapperForDialog(new Load(), owner);

            wrapper.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wrapper.SizeToContent = SizeToContent.Manual;
            wrapper.Title = resources.Strings.AudioRouting_LoadProfile_WindowTitle;
            wrapper.Width = 500;
            wrapper.MinWidth = 500;
            wrapper.Height = 400;
            wrapper.MinHeight = 400;
            wrapper.ShowDialog();
        }
    }
}
