/*
 * Keeps a saved list of mixing tracks in step with audio tracks on the player controller. It
 * creates, resizes, renames and deletes one player track per mixing, and applies each mixing's
 * input-channel levels through a handler chosen by output layout. It then routes the track's
 * channels into the player's output channel table. Mixings are read from application settings JSON
 * when the singleton is built and written back on application exit. Work is triggered by property
 * changes from the player controller, the routing manager, each MixingTrack and this manager
 * itself. Almost every operation returns early while the Audio_Mixer feature is disabled.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using CommonClass.Applications;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Serialization.JsonNet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AudioMixerManager
{
    /// <summary>
    /// Singleton that both raises PropertyChanged and listens to its own PropertyChanged, so
    /// setting a property here can start routing work through AudioMixerManager_PropertyChanged.
    /// </summary>
    public class AudioMixerManager : Singleton<AudioMixerManager>, INotifyPropertyChanged
    {
        public const double MIN_DB_VALUE = -80;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property setter below funnels through here; the constructor subscribes this
        /// manager to its own event, so a ListenMixingsOnly notification re-routes all mixings.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties

        private AXPlayerController _axPlayerController;
        /// <summary>
        /// Player controller that owns the real audio tracks and output channels; set once in the
        /// constructor from AXPlayerController.Instance() and used by every track and routing call.
        /// </summary>
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Mix handlers keyed by output layout; only MIX_2_0 and MIX_1 are registered, so
        /// GetMixingHandler yields null for any other layout.
        /// </summary>
        private Dictionary<MixingTrack.MixingOutputLayout, IMixingHandler> _mixingHandlers;
        private Dictionary<MixingTrack.MixingOutputLayout, IMixingHandler> mixingHandlers
        {
            get { return _mixingHandlers; }
            set
            {
                if (object.Equals(_mixingHandlers, value)) return;
                _mixingHandlers = value;
                OnPropertyChanged("mixingHandlers");
            }
        }

        private ProfilesManager _profilesManager;
        public ProfilesManager profilesManager
        {
            get { return _profilesManager; }
            set
            {
                if (object.Equals(_profilesManager, value)) return;
                _profilesManager = value;
                OnPropertyChanged("profilesManager");
            }
        }

        private ExObservableCollection<MixingTrack> _MixingTracks;
        /// <summary>
        /// Created lazily, so reading it never returns null even after Reset or a null assignment
        /// clears the backing field.
        /// </summary>
        public ExObservableCollection<MixingTrack> MixingTracks
        {
            get
            {
                if (_MixingTracks == null)
                {
                    _MixingTracks = new ExObservableCollection<MixingTrack>();
                }
                return _MixingTracks;
            }
            set
            {
                if (object.Equals(_MixingTracks, value)) return;
                _MixingTracks = value;
                OnPropertyChanged("MixingTracks");
            }
        }

        /// <summary>
        /// Reads false whenever the feature is disabled, whatever is stored in the state settings.
        /// </summary>
        public bool ListenMixingsOnly
        {
            get
            {
                if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) return false;

                return StateSettingsManager.Instance.data.audioMixer.ListenMixingsOnly;
            }
            // With the feature disabled the stored value is not written, yet the notification
            // still fires and the getter keeps returning false.
            set
            {
                if (ListenMixingsOnly == value) return;
                if (FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer))
                {
                    StateSettingsManager.Instance.data.audioMixer.ListenMixingsOnly = value;
                }
                // Raising this makes AudioMixerManager_PropertyChanged re-route every mixing.
                OnPropertyChanged("ListenMixingsOnly");
            }
        }

        private object _MixingTrackPropertyChanged;
        /// <summary>
        /// Change token: each OnMixingTrackPropertyChanged call assigns a fresh object, which never
        /// equals the old one, so listeners always get a notification after bulk edits made while
        /// the track's own handlers were detached.
        /// </summary>
        public object MixingTrackPropertyChanged
        {
            get { return _MixingTrackPropertyChanged; }
            set
            {
                if (object.Equals(_MixingTrackPropertyChanged, value)) return;
                _MixingTrackPropertyChanged = value;
                OnPropertyChanged("MixingTrackPropertyChanged");
            }
        }
        public void OnMixingTrackPropertyChanged()
        {
            MixingTrackPropertyChanged = new object();
        }
        #endregion

        /// <summary>
        /// Same lenient settings are used for both LoadMixings and SaveMixings, so malformed
        /// entries are skipped on load rather than failing the whole list.
        /// </summary>
        JsonSerializerSettings MixingsSerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(null);
        /// <summary>
        /// Order matters: the controller and the handler table must exist before LoadMixings,
        /// because later calls on loaded mixings look up handlers. LoadMixings only attaches change
        /// handlers; player tracks are created later by HandleCurrentAssetPackageChanged or Reload.
        /// </summary>
        public AudioMixerManager()
        {
            axPlayerController = AXPlayerController.Instance();
            profilesManager = new ProfilesManager(this);
            mixingHandlers = new Dictionary<MixingTrack.MixingOutputLayout, IMixingHandler>
            {
                {
                    MixingTrack.MixingOutputLayout.MIX_2_0,
                    new MixingHandler_MIX_2_0(axPlayerController)
                },
                {
                    MixingTrack.MixingOutputLayout.MIX_1,
                    new MixingHandler_MIX_1(axPlayerController)
                },
            };
            LoadMixings();
            if (axPlayerController != null)
            {
                // RemoveAndAddHandler keeps a single weak subscription, so the long-lived
                // controller does not hold this manager alive or call it twice.
                ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(axPlayerController, nameof(AXPlayerController.PropertyChanged), axPlayerController_PropertyChanged);
            }
            ExWeakEventManagerHelper.RemoveAndAddHandler<AudioMixerManager, PropertyChangedEventArgs>(this, nameof(PropertyChanged), AudioMixerManager_PropertyChanged);
            var audioRoutingManager = AudioRoutingManager.AudioRoutingManager.Instance;
            // Unsubscribing before subscribing prevents a duplicate handler on the routing manager
            // singleton.
            audioRoutingManager.PropertyChanged -= AudioRoutingManager_PropertyChanged;
            audioRoutingManager.PropertyChanged += AudioRoutingManager_PropertyChanged;
            // Hooking Application.Exit is deferred to the dispatcher queue, so it takes effect
            // only after the current UI work finishes; until then SaveMixings does not run on
            // exit.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Exit -= Current_Exit;
                Application.Current.Exit += Current_Exit;
            }));
        }

        /// <summary>
        /// Turning ListenMixingsOnly on goes through HandleAllRouting(false), which then sets every
        /// channel to no data; turning it off resets routing fully before mixings are routed again.
        /// </summary>
        private void AudioMixerManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ListenMixingsOnly))
            {
                if (ListenMixingsOnly)
                {
                    HandleAllRoutingWithoutResetRouting();
                }
                else
                {
                    HandleAllRouting();
                }
            }
        }

        /// <summary>
        /// After a routing profile is applied, mixings are re-routed on top of it without a reset,
        /// so the applied profile's channel assignments stay in place.
        /// </summary>
        private void AudioRoutingManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var audioRoutingManager = AudioRoutingManager.AudioRoutingManager.Instance;
            if (e.PropertyName == nameof(AudioRoutingManager.AudioRoutingManager.ProfileApplied))
            {
                HandleAllRoutingWithoutResetRouting();
            }
        }

        /// <summary>
        /// A new asset package rebuilds every player track, while a change in the input channel
        /// count only re-routes the existing tracks.
        /// </summary>
        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (axPlayerController == null) return;
            if (e.PropertyName == nameof(axPlayerController.currentAssetPackage))
            {
                HandleCurrentAssetPackageChanged();
            }
            else if (e.PropertyName == nameof(axPlayerController.audioInputChannelsCount))
            {
                HandleAllRoutingWithoutResetRouting();
            }
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            SaveMixings();
        }

        /// <summary>
        /// Dispatches on the changed property: mix-level properties re-apply the mix only, a layout
        /// change can alter the channel count so the player track is modified or re-added, an
        /// explicit route change re-routes all mixings because routes can conflict, and a rename
        /// renames the player track.
        /// </summary>
        private void MixingTrack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MixingTrack _sender = sender as MixingTrack;
            if (_sender == null) return;
            if (MixingTrack.PropertyNamesAffectMixing.Contains(e.PropertyName))
            {
                ApplyMix(_sender);
            }
            else if (e.PropertyName == nameof(MixingTrack.OutputLayout))
            {
                AddOrUpdateOCXTrack(_sender);
            }
            else if (e.PropertyName == nameof(MixingTrack.RouteOutputChannelNos))
            {
                HandleRoutingForAllMixingTracks();
            }
            else if (e.PropertyName == nameof(MixingTrack.Name))
            {
                HandleRenameMixing(_sender);
            }
        }

        /// <summary>
        /// Replaces the list from the JSON in application settings and attaches change handlers to
        /// each mixing; it does not touch player tracks.
        /// </summary>
        private void LoadMixings()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            var audioMixerSetting = AppSettingsManager.Instance.data.audioMixer;
            try
            {
                var mixings = JsonConvert.DeserializeObject<ExObservableCollection<MixingTrack>>(audioMixerSetting.mixingsInJSON, MixingsSerializeSetting);
                MixingTracks =mixings;
                MixingTracks.ForEach(m => AttachPropertyChangedHandlerToMixing(m));
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Serializes the whole list, including properties such as the player track ID, and saves
        /// the settings; it is called on application exit and can be called directly.
        /// </summary>
        public void SaveMixings()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            var settings = AppSettingsManager.Instance.data;
            var audioMixerSetting = settings.audioMixer;
            audioMixerSetting.mixingsInJSON = JsonConvert.SerializeObject(MixingTracks, MixingsSerializeSetting);
            settings.Save();
        }

        #region Mixing Handlers
        /// <summary>
        /// Returns null for a layout that has no registered handler; callers check for null before
        /// use.
        /// </summary>
        private IMixingHandler GetMixingHandler(MixingTrack.MixingOutputLayout outputLayout)
        {
            if (mixingHandlers.ContainsKey(outputLayout))
            {
                return mixingHandlers[outputLayout];
            }
            return default;
        }
        private IMixingHandler GetMixingHandler(MixingTrack mixing)
        {
            return GetMixingHandler(mixing.OutputLayout);
        }
        #endregion

        /// <summary>
        /// Clears each stored player track ID first so AddOrUpdateOCXTrack adds a fresh track in
        /// the new package instead of modifying an ID that belonged to the old one.
        /// </summary>
        private void HandleCurrentAssetPackageChanged()
        {
            MixingTracks.ForEach(m =>
            {
                m.TrackIDFromOCX = default;
                AddOrUpdateOCXTrack(m);
            });

            // Routing is reset after all tracks are rebuilt, so the reset sees the new track
            // channels.
            AudioRoutingManager.AudioRoutingManager.Instance.ResetRoutingWhenAssetPackageChanged();
        }

        /// <summary>
        /// Makes the player hold one track for this mixing with the channel count its layout needs,
        /// then applies the mix and routing. An unregistered layout asks for 0 channels.
        /// </summary>
        private void AddOrUpdateOCXTrack(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            if (!axPlayerController.isLoaded) return;

            var trackID = mixing.TrackIDFromOCX;
            var noOfOutCh = GetNoOfOutputChannels(mixing);
            // Example: a stored track has 1 channel but the handler now reports 2, so the track is
            // modified; if ModifyAudioTrack fails, the ID is dropped and a new track is added
            // below.
            if (trackID.HasValue)
            {
                var _noOfOutCh = axPlayerController.GetAudioTrackNoOfChannelsFromTrackID(trackID.Value);
                if (noOfOutCh != _noOfOutCh)
                {
                    if (!axPlayerController.ModifyAudioTrack(trackID.Value, mixing.Name, noOfOutCh))
                    {
                        mixing.TrackIDFromOCX = default;
                        trackID = default;
                    }
                }
            }

            if (!trackID.HasValue)
            {
                ulong _trackID = 0;
                // If adding fails, the ID stays empty, and ApplyMix and HandleRouting then return
                // without doing anything.
                if (axPlayerController.AddAudioTrack(mixing.Name, noOfOutCh, ref _trackID))
                {
                    mixing.TrackIDFromOCX = _trackID;
                }
            }
            ApplyMix(mixing);
            HandleRouting(mixing);
        }

        /// <summary>
        /// Deletes the player track only when an ID exists and clears the ID so a later
        /// AddOrUpdateOCXTrack starts fresh.
        /// </summary>
        private void RemoveOCXTrack(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            if (!axPlayerController.isLoaded) return;

            var trackID = mixing.TrackIDFromOCX;
            if (trackID.HasValue)
            {
                axPlayerController.DeleteAudioTrack(mixing.TrackIDFromOCX.Value);
                mixing.TrackIDFromOCX = default;
                axPlayerController.OnMixingChanged();
            }
        }

        private void HandleAllRoutingWithoutResetRouting()
        {
            HandleAllRouting(false);
        }
        /// <summary>
        /// Re-routes every mixing, optionally after resetting the routing manager.
        /// ListenMixingsOnly takes priority over resetRoutingRequired.
        /// </summary>
        private void HandleAllRouting(bool resetRoutingRequired = true)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (MixingTracks.IsNullOrEmpty()) return;
            var audioRoutingManager = AudioRoutingManager.AudioRoutingManager.Instance;
            // The handler is detached while the routing manager is changed so its own
            // notifications cannot re-enter AudioRoutingManager_PropertyChanged and start a nested
            // re-route.
            audioRoutingManager.PropertyChanged -= AudioRoutingManager_PropertyChanged;
            if (ListenMixingsOnly)
            {
                audioRoutingManager.SetAllChannelsToNoData();
            }
            else if (resetRoutingRequired)
            {
                audioRoutingManager.ResetRoutingWithoutMute();
            }
            audioRoutingManager.PropertyChanged += AudioRoutingManager_PropertyChanged;

            HandleRoutingForAllMixingTracks();
        }

        /// <summary>
        /// Splits the list so that mixings with explicit output channels are routed before those
        /// placed automatically, letting automatic placement see which channels are already
        /// claimed.
        /// </summary>
        private void HandleRoutingForAllMixingTracks()
        {
            //đoạn này để handle mixing nào có RouteOutputChannelNos thì sẽ xử lý trước vì các mixings kia có thể bị disable channel quan trọng
            var mixingsHaveRouteOutputChannelNos = new List<MixingTrack>();
            var mixingsHaveNoRouteOutputChannelNos = new List<MixingTrack>();
            foreach (var mixing in MixingTracks)
            {
                if (mixing.RouteOutputChannelNos.IsNullOrEmpty())
                {
                    mixingsHaveNoRouteOutputChannelNos.Add(mixing);
                }
                else
                {
                    mixingsHaveRouteOutputChannelNos.Add(mixing);
                }
            }
            mixingsHaveRouteOutputChannelNos.ForEach(mt1 =>
            {
                HandleRouting(mt1);
            });
            mixingsHaveNoRouteOutputChannelNos.ForEach(mt2 =>
            {
                HandleRouting(mt2);
            });
        }

        /// <summary>
        /// Routes one mixing into the player's output channels and enables or disables its player
        /// track. It also raises the controller's audioChannels notification. Conflicts are settled
        /// first: when this mixing is active with explicit routes, any other active mixing whose
        /// explicit routes overlap is deactivated and routed again, which disables its track.
        /// </summary>
        private void HandleRouting(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;

            if (mixing.IsActive && !mixing.RouteOutputChannelNos.IsNullOrEmpty())
            {
                MixingTracks.ForEach(m =>
                {
                    if (m == mixing) return;
                    if (!m.IsActive) return;
                    if (m.RouteOutputChannelNos.IsNullOrEmpty()) return;
                    var raoChannelNoIntersect = m.RouteOutputChannelNos.Intersect(mixing.RouteOutputChannelNos);
                    if (raoChannelNoIntersect.Any())
                    {
                        m.IsActive = false;
                        // The recursive call cannot loop, because the deactivated mixing fails the
                        // IsActive test at the top and skips the conflict scan.
                        HandleRouting(m);
                    }
                });
            }
            ulong trackID;
            var t = mixing.TrackIDFromOCX;
            // Without a player track there is nothing to route.
            if (!t.HasValue) return;


            trackID = t.Value;
            var arm = AudioRoutingManager.AudioRoutingManager.Instance;
            var inputChNos = axPlayerController.GetAudioChannelNosFromTrackID(trackID);
            // When the explicit route count does not match the track's channel count, the method
            // returns at once: the track is neither enabled nor disabled, and
            // ActualRouteOutputChannelNos keeps its old value.
            if (!mixing.RouteOutputChannelNos.IsNullOrEmpty() && mixing.RouteOutputChannelNos.Count != inputChNos.Count)
            {
                return;
            }
            var fromOutChannels = axPlayerController.audioChannelsForOutput;

            var maps = new Dictionary<int, int>();

            if (!mixing.IsActive)
            {
                axPlayerController.DisableAudioTrack(axPlayerController.GetAudioTrackNoFromTrackID(trackID));
            }
            else
            {
                // The explicit mapping pairs by position: the i-th channel of the track goes to
                // the i-th listed output channel.
                if (!mixing.RouteOutputChannelNos.IsNullOrEmpty())
                {
                    for (int i = 0; i < inputChNos.Count; i++)
                    {
                        int fromOutChannelNo = inputChNos[i];
                        int toOutChannelNo = mixing.RouteOutputChannelNos[i];
                        maps.Add(fromOutChannelNo, toOutChannelNo);
                    }
                }
                else
                {
                    // Automatic placement looks for consecutive output channels that can be taken.
                    // A channel can be taken if it carries no data, or if it carries exactly one
                    // of this track's own channels and is not claimed by an active mixing's
                    // explicit routes, or if all its data channel numbers are at or beyond
                    // audioInputAndMixedChannelsCount.
                    var numberOfChannels = inputChNos.Count; //n

                    List<int> unmapedIntelligentChannelRange = new List<int>();
                    if (numberOfChannels > 0)
                    {
                        int? startChannelNo = null;
                        int? endChannelNo = null;
                        var usedOutputChannelNos = new List<int>();
                        foreach (var mi in MixingTracks)
                        {
                            if (mi.IsActive && !mi.RouteOutputChannelNos.IsNullOrEmpty())
                            {
                                usedOutputChannelNos.AddRange(mi.RouteOutputChannelNos);
                            }
                        }
                        
                        // A run starts at the first free channel and is dropped on any channel
                        // that cannot be taken. Example with 2 track channels: output 0 carries
                        // input 0, so it cannot be taken; output 1 is empty, so start=1; output 2
                        // is empty and offset is 1, so end=2, and length 2 stops the scan, giving
                        // range [1,2].
                        foreach (var ch in fromOutChannels)
                        {
                            bool shouldMapToThisChannel = false;
                            if (ch.DataChannelNo.IsNullOrEmpty())
                            {
                                shouldMapToThisChannel = true;
                            }
                            else if (ch.DataChannelNo.Count == 1 && !usedOutputChannelNos.Contains(ch.ChannelNo) && inputChNos.Contains(ch.DataChannelNo[0]))
                            {
                                shouldMapToThisChannel = true;
                            }
                            else if (ch.DataChannelNo.All(n => n >= axPlayerController.audioInputAndMixedChannelsCount))
                            {
                                shouldMapToThisChannel = true;
                            }
                            if (shouldMapToThisChannel)
                            {
                                if (startChannelNo.HasValue)
                                {
                                    var offset = ch.ChannelNo - startChannelNo;
                                    if (offset != 1)
                                    {
                                        startChannelNo = ch.ChannelNo;
                                    }
                                    else
                                    {
                                        endChannelNo = ch.ChannelNo;
                                    }
                                }
                                else
                                {
                                    startChannelNo = ch.ChannelNo;
                                }
                                // A single-channel track takes the first free output channel at
                                // once.
                                if (numberOfChannels == 1)
                                {
                                    if (startChannelNo.HasValue)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    if (!endChannelNo.HasValue) continue;
                                    var l = endChannelNo - startChannelNo + 1;
                                    if (l == numberOfChannels)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                startChannelNo = default;
                            }
                        }
                        // A multi-channel track gets a range only when both ends were found;
                        // otherwise the range stays empty.
                        if (numberOfChannels == 1)
                        {
                            if (startChannelNo.HasValue)
                                unmapedIntelligentChannelRange.Add(startChannelNo.Value);
                        }
                        else if (startChannelNo.HasValue && endChannelNo.HasValue)
                        {
                            unmapedIntelligentChannelRange = Enumerable.Range(startChannelNo.Value, numberOfChannels).ToList();
                        }
                    }
                    // If there are fewer free channels than track channels, the whole map is
                    // cleared, so the track is enabled but nothing is rerouted and
                    // ActualRouteOutputChannelNos becomes an empty list.
                    bool errorNeedToClearMap = false;
                    for (int i = 0; i < inputChNos.Count; i++)
                    {
                        int fromOutChannelNo = inputChNos[i];
                        if (i >= unmapedIntelligentChannelRange.Count)
                        {
                            errorNeedToClearMap = true;
                            break;
                        }
                        int toOutChannelNo = unmapedIntelligentChannelRange[i];
                        maps.Add(fromOutChannelNo, toOutChannelNo);
                    }

                    if (errorNeedToClearMap)
                    {
                        maps.Clear();
                    }
                }

                axPlayerController.EnableAudioTrack(axPlayerController.GetAudioTrackNoFromTrackID(mixing.TrackIDFromOCX.Value));
            }
            if (mixing.IsActive)
            {
                // Each mapped track channel is first removed from every output channel that
                // carried it, so it is heard in one place only. The target output channel then
                // carries that track channel alone, dropping whatever it carried before.
                foreach (var map in maps)
                {
                    var fromInChannelNo = map.Key;
                    var toOutChannelNo = map.Value;

                    foreach (var fromOutChannel in fromOutChannels)
                    {
                        if (fromOutChannel.DataChannelNo.Contains(fromInChannelNo))
                        {
                            var remainingChannelNos = new List<int>(fromOutChannel.DataChannelNo);
                            remainingChannelNos.Remove(fromInChannelNo);
                            fromOutChannel.DataChannelNo = remainingChannelNos;
                        }
                    }

                    foreach (var toOutChannel in fromOutChannels)
                    {
                        if (toOutChannel.ChannelNo == toOutChannelNo)
                        {
                            toOutChannel.DataChannelNo = new List<int> { fromInChannelNo };
                        }
                    }
                }
                // Records the output channels actually used; an inactive mixing has none.
                mixing.ActualRouteOutputChannelNos = maps.Select(r => r.Value).ToList(); 
            }
            else
            {
                mixing.ActualRouteOutputChannelNos = null;
            }
            // Raised on every path that reaches this point, so views of the channel table refresh
            // even when nothing changed.
            axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannels));
        }

        /// <summary>
        /// Only a mixing that already has a player track is renamed there; otherwise the new name
        /// is used when the track is next added.
        /// </summary>
        private void HandleRenameMixing(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            if (!mixing.TrackIDFromOCX.HasValue) return;
            ulong trackID = mixing.TrackIDFromOCX.Value;
            axPlayerController.RenameAudioTrack(trackID, mixing.Name);
        }

        /// <summary>
        /// Returns 0 when the layout has no handler, which AddOrUpdateOCXTrack then passes on as
        /// the requested channel count.
        /// </summary>
        public int GetNoOfOutputChannels(MixingTrack mixing)
        {
            var mixingHandler = GetMixingHandler(mixing);
            if (mixingHandler == null)
            {
                return 0;
            }
            else
            {
                return mixingHandler.NoOfOutputChannels;
            }
        }

        /// <summary>
        /// Rebuilds the player track's mix from scratch: all mix entries are cleared, the channel
        /// count is corrected, and each input channel that should sound is handed to the layout
        /// handler. Then the master gain and normalize flag are set.
        /// </summary>
        private void ApplyMix(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            if (!mixing.TrackIDFromOCX.HasValue) return;
            var trackID = mixing.TrackIDFromOCX.Value;

            axPlayerController.ClearAllAudioMix(trackID);
            var noOfOutCh = GetNoOfOutputChannels(mixing);
            if (axPlayerController.GetAudioTrackNoOfChannelsFromTrackID(trackID) != noOfOutCh)
            {
                axPlayerController.ModifyAudioTrack(trackID, mixing.Name, noOfOutCh);
            }

            // Only the first audioInputChannelsCountFromData input channels are used, so extra
            // entries left from a larger source are ignored.
            var inputChannels = mixing.InputChannels.Take(axPlayerController.audioInputChannelsCountFromData);
            var mixingHandler = GetMixingHandler(mixing);
            if (mixing.OutputLayout == MixingTrack.MixingOutputLayout.MIX_2_0 || mixing.OutputLayout == MixingTrack.MixingOutputLayout.MIX_1)
            {
                // Solo wins over mute: with any solo present only soloed channels are mixed, even
                // if muted. Example: A is solo and muted, B is neither, so only A is applied; with
                // no solo, A would be skipped as muted and B applied.
                var hasAnyInputChannelSolo = inputChannels.Any(ic => ic.IsSolo);
                foreach (var inputChannel in inputChannels)
                {
                    if (inputChannel.ChannelNo >= axPlayerController.audioInputChannelsCountFromData) continue;
                    if (hasAnyInputChannelSolo && !inputChannel.IsSolo) continue;
                    if (!inputChannel.IsSolo && inputChannel.IsMute) continue;
                    var level = inputChannel.Level;

                    mixingHandler.ApplyMix(trackID, mixing, inputChannel);
                }

                axPlayerController.SetAudioMixMasterGain(trackID, mixing.MasterLevel);
            }

            // Normalization is applied for every layout, including ones that skip the per-channel
            // mix above.
            axPlayerController.SetAudioNormalize(trackID, mixing.Normalized);
            axPlayerController.OnMixingChanged();
        }

        /// <summary>
        /// Restores default master level, turns normalization off and clears the input channels.
        /// Handlers are detached during the edits so they do not each trigger ApplyMix, which then
        /// runs once after reattaching.
        /// </summary>
        public void ResetAllInputChannels(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            DetachPropertyChangedHandlerToMixing(mixing);

            mixing.Normalized = false;
            mixing.MasterLevel = 1.0d;
            mixing.InputChannels.Clear();

            // Clearing first and then PrepareMixing lets the mixing handle its input channel count
            // again from an empty list.
            PrepareMixing(mixing);
            AttachPropertyChangedHandlerToMixing(mixing);
            ApplyMix(mixing);
            OnMixingTrackPropertyChanged();
        }

        /// <summary>
        /// Mutes all input channels when none are muted and unmutes all otherwise. Example: 4
        /// channels with 1 muted gives 3 unmuted, not 4, so all become unmuted. An empty list
        /// counts as all unmuted, with nothing to change.
        /// </summary>
        public void ToggleAllInputChannelsMute(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;

            DetachPropertyChangedHandlerToMixing(mixing);

            var numberOfUnmutedRoutingTrack = mixing.InputChannels.Count(c => !c.IsMute);
            bool toMute = numberOfUnmutedRoutingTrack == mixing.InputChannels.Count;
            mixing.InputChannels.ForEach(c =>
            {
                c.IsMute = toMute;
            });
            AttachPropertyChangedHandlerToMixing(mixing);
            ApplyMix(mixing);

            OnMixingTrackPropertyChanged();
        }

        /// <summary>
        /// Deletes the current player tracks, reloads the list from settings, builds new tracks
        /// with a routing reset, and finally raises ListenMixingsOnly so the manager re-routes
        /// through its own handler.
        /// </summary>
        public void Reload()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            MixingTracks.ForEach(m =>
            {
                RemoveOCXTrack(m);
            });
            LoadMixings();
            HandleCurrentAssetPackageChanged();
            OnPropertyChanged(nameof(ListenMixingsOnly));
        }

        /// <summary>
        /// Flips the active state; on activation with explicit routes, other active mixings with
        /// overlapping routes are deactivated here. All mixings are then re-routed without a reset,
        /// which disables their tracks.
        /// </summary>
        public void ToggleMixingActive(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            mixing.IsActive = !mixing.IsActive;
            if (mixing.IsActive && !mixing.RouteOutputChannelNos.IsNullOrEmpty())
            {
                MixingTracks.ForEach(m =>
                {
                    if(m == mixing) return;
                    if (!m.RouteOutputChannelNos.IsNullOrEmpty())
                    {
                        if (m == mixing) return;
                        if (!m.IsActive) return;
                        var raoChannelNoIntersect = m.RouteOutputChannelNos.Intersect(mixing.RouteOutputChannelNos);
                        if (raoChannelNoIntersect.Any())
                        {
                            m.IsActive = false;
                        }
                    }
                });
            }
            HandleAllRoutingWithoutResetRouting();
        }
        /// <summary>
        /// Always uses the MIX_2_0 handler, whatever layout the channel's mixing has.
        /// </summary>
        public void ResetPanning(MixingInputChannel inputChannel)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            var mixingHandler = GetMixingHandler(MixingTrack.MixingOutputLayout.MIX_2_0);
            mixingHandler.ResetTargetChannels(inputChannel);
        }


        public bool CanAddMixedTrack()
        {
            return true;
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, so attaching twice in a row is
        /// harmless.
        /// </summary>
        public void AttachPropertyChangedHandlerToMixing(MixingTrack mixing)
        {
            mixing.PropertyChanged -= MixingTrack_PropertyChanged;
            mixing.PropertyChanged += MixingTrack_PropertyChanged;
            mixing.AttachPropertyChangedHandlers();
        }
        public void DetachPropertyChangedHandlerToMixing(MixingTrack mixing)
        {
            mixing.PropertyChanged -= MixingTrack_PropertyChanged;
            mixing.DetachPropertyChangedHandlers();
        }
        /// <summary>
        /// Hands the mixing its own input-channel preparation; called on new mixings, updates and
        /// resets before a mix is applied.
        /// </summary>
        public void PrepareMixing(MixingTrack mixing)
        {
            mixing.HandleNoOfInputChannelsChanged();
        }
        /// <summary>
        /// The name is trimmed before the empty check, and a failing name throws with a message
        /// meant for the user. The handlers are attached and the mixing is listed before the player
        /// track is made, so routing in AddOrUpdateOCXTrack can see it in MixingTracks.
        /// </summary>
        public void AddMixing(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;
            if (mixing.Name != null) mixing.Name = mixing.Name.Trim();
            if (mixing.Name.IsNullOrEmpty(true))
            {
                throw new Exception("Please enter track name.");
            }

            AttachPropertyChangedHandlerToMixing(mixing);
            MixingTracks.Add(mixing);

            AddOrUpdateOCXTrack(mixing);
        }

        /// <summary>
        /// Re-attaching is harmless for a mixing that is already attached; PrepareMixing runs
        /// before the track update so the mix uses current input channels.
        /// </summary>
        public void UpdateMixing(MixingTrack mixing)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return; }
            if (mixing == null) return;

            AttachPropertyChangedHandlerToMixing(mixing);
            PrepareMixing(mixing);

            AddOrUpdateOCXTrack(mixing);
        }

        /// <summary>
        /// The removal runs inside DoActionMayDisruptPlayback, and the result is true only if that
        /// action ran before the call returned. Remaining mixings are routed again one by one so
        /// they can use the freed output channels.
        /// </summary>
        public bool RemoveMixings(IEnumerable<MixingTrack> mixings)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return false; }

            var removed = false;
            Action action = () =>
            {
                mixings.ForEach(m =>
                {
                    RemoveOCXTrack(m);
                });


                MixingTracks.RemoveRange(mixings);

                //nếu hết sạch mixings thì bắn event audioChannels ngay
                if (MixingTracks.IsNullOrEmpty())
                {
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioChannels));
                }
                else
                {
                    MixingTracks.ForEach(m =>
                    {
                        HandleRouting(m);
                    });
                }
                removed = true;
            };
            axPlayerController.DoActionMayDisruptPlayback(action);
            return removed;
        }
        /// <summary>
        /// Picks a name "Mixing N" that is unused when compared after trimming and ignoring case,
        /// starting at N = count + 1 and trying up to 100 values. Example: with "Mixing 1" and
        /// "Mixing 3", "Mixing 3" is taken, so "Mixing 4" is used. If all are taken, the last tried
        /// name is kept. The mixing is returned but not added.
        /// </summary>
        public MixingTrack CreateMixing()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return null; }
            var index = 0;
            var salt = 100;
            var name = "";
            for (int i = 0; i < salt; i++)
            {
                index = i;
                name = "Mixing " + (MixingTracks.Count + 1 + index).ToString();
                if (!MixingTracks.Any(tc => string.Equals(tc.Name.Trim(), name, StringComparison.OrdinalIgnoreCase)))
                    break;
            }

            var newMixing = new MixingTrack(null)
            {
                Name = name,
                IsActive = true
            };
            PrepareMixing(newMixing);
            return newMixing;
        }
        /// <summary>
        /// Creates and adds a mixing inside the playback-guarded action; returns null when that
        /// action did not run before the call returned or the feature is disabled.
        /// </summary>
        public MixingTrack OpenAddNewMixingDialog()
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Audio_Mixer)) { return null; }
            var mixing = default(MixingTrack);
            Action action = () =>
            {
                mixing = CreateMixing();
                AddMixing(mixing);
            };
            axPlayerController.DoActionMayDisruptPlayback(action);
            return mixing;
        }
        /// <summary>
        /// Writes the backing field directly, so no MixingTracks notification fires, and player
        /// tracks and handlers of the old mixings are left as they are. Setting ListenMixingsOnly
        /// can trigger re-routing when the value changes.
        /// </summary>
        public void Reset()
        {
            _MixingTracks = null;
            ListenMixingsOnly = false;
        }

        /// <summary>
        /// Assigns each active mixing, in list order, a block of input channel numbers that starts
        /// right after the player's raw input channels. Example: 4 input channels with active A of
        /// 2 outputs and B of 1 output gives A [4,5] and B [6]. Inactive mixings take no numbers,
        /// and the result is empty when the player reports no mixed channels.
        /// </summary>
        public Dictionary<MixingTrack, List<int>> GetInputChannelNosForMixingTracks()
        {
            var result = new Dictionary<MixingTrack, List<int>>();
            var g = axPlayerController.audioInputChannelsCount;
            if (axPlayerController.audioMixedChannelsCount > 0)
            {
                for (int i = 0; i < MixingTracks.Count; i++)
                {
                    var nm = MixingTracks[i];
                    if (!nm.IsActive) continue;
                    var noOfOutCh = GetNoOfOutputChannels(nm);
                    var newInCh = Enumerable.Range(g, noOfOutCh).ToList();
                    result.Add(nm, newInCh);
                    g = g + noOfOutCh;
                }
            }
            return result;
        }
    }
}
