/*
 * Provides multi-value converters for the audio routing view. AudioRoutingDataConverter copies the
 * player's channel collection into routing-model channels, keeping only channel numbers below 16.
 * It listens to each copy so that mute, solo and data-channel edits flow back to the player
 * channel held in ExtData, and mute and solo also reach the current profile's settings. It keeps
 * the last list it built so it can unhook those listeners on the next conversion. The two Bool
 * converters test a channel number or a mapping index against the controller's input and mixed
 * channel counts. All three throw from ConvertBack.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using CommonControls.Code.MainPlayer.AudioRoutingManager;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using AXPlayerWrapper = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using RoutingModel = CommonControls.Controls.AudioRouting.AudioRouting;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    /// <summary>
    /// Each Convert call replaces both collection fields, so later change handling works on the
    /// most recent source collection.
    /// </summary>
    public class AudioRoutingDataConverter : IMultiValueConverter
    {
        ObservableCollection<AXPlayerWrapper.Channel> audioChannels;
        ObservableCollection<RoutingModel.Channel> previousData;
        AXPlayerController axPlayerController = AXPlayerController.Instance();
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the player channel collection. Anything else returns null before
            // the earlier copies are unhooked.
            audioChannels = values[0] as ObservableCollection<AXPlayerWrapper.Channel>;
            if (audioChannels == null)
                return null;
            // Handlers are removed from the previous copies first, so edits on stale rows no
            // longer reach the player.
            if (previousData != null)
            {
                foreach (var ch in previousData)
                {
                    ch.PropertyChanged -= channel_PropertyChanged;
                }
            }
            var newData = new ObservableCollection<RoutingModel.Channel>();
            var p = axPlayerController.isLoaded;
            foreach (var _ch in audioChannels)
            {
                //濾除 16 以後的項目
                if (_ch.ChannelNo >= 16)
                    continue;
                // Each copy links back to its source through ExtData. The handler is attached only
                // after the copy is filled in, so the initial assignments never reach
                // channel_PropertyChanged.
                var ch = new RoutingModel.Channel();
                ch.ChannelNo = _ch.ChannelNo;
                ch.DataChannelNo = _ch.DataChannelNo;
                ch.ExtData = _ch;
                ch.IsMute = _ch.IsMute;
                ch.IsSolo = _ch.IsSolo;
                ch.IsActive = _ch.IsActive;
                newData.Add(ch);
                ch.PropertyChanged += channel_PropertyChanged;
            }
            previousData = newData;
            return newData;
        }
        /// <summary>
        /// Clears the level readings, then raises the two named change notifications on the
        /// controller.
        /// </summary>
        void HandleAudioChannelsChanged()
        {
            ClearDbValueToPreventPeakDecaying();
            axPlayerController.OnPropertyChanged("audioChannelsDbValueChanged");
            axPlayerController.OnPropertyChanged("audioChannelsStateChanged");
        }
        /// <summary>
        /// The profile setting is found by matching its OutputChannelNo to the copy's ChannelNo.
        /// With no current profile, no settings or no match, only the player channel is updated.
        /// </summary>
        void channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var mgr = IXVELIO.ProgramPattern.Singleton<AudioRoutingManager>.Instance;
            var profile = mgr.currentProfile;
            var acSettings = profile?.settings?.audioChannels;
            if (e.PropertyName == nameof(RoutingModel.Channel.IsMute))
            {
                var currentCh = sender as RoutingModel.Channel;
                if (acSettings != null && currentCh != null)
                {
                    var selectedFlagged = acSettings.FirstOrDefault(a => a.OutputChannelNo == currentCh.ChannelNo);
                    if (selectedFlagged != null && currentCh != null)
                    {
                        selectedFlagged.IsMute = currentCh.IsMute;
                    }
                }
                // Invoke blocks until the player-side write and the notifications have run on the
                // UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    (currentCh.ExtData as AXPlayerWrapper.Channel).IsMute = currentCh.IsMute;
                    HandleAudioChannelsChanged();
                });
            }
            else
            if (e.PropertyName == nameof(RoutingModel.Channel.IsSolo))
            {
                var currentCh = sender as RoutingModel.Channel;
                if (acSettings != null && currentCh != null)
                {
                    var selectedFlagged = acSettings.FirstOrDefault(a => a.OutputChannelNo == currentCh.ChannelNo);
                    if (selectedFlagged != null && currentCh != null)
                    {
                        selectedFlagged.IsSolo = currentCh.IsSolo;
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    (currentCh.ExtData as AXPlayerWrapper.Channel).IsSolo = currentCh.IsSolo;
                    HandleAudioChannelsChanged();
                });
            }
            else
            if (e.PropertyName == nameof(RoutingModel.Channel.DataChannelNo))
            {
                var currentCh = sender as RoutingModel.Channel;
                if (currentCh != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        (currentCh.ExtData as AXPlayerWrapper.Channel).DataChannelNo = currentCh.DataChannelNo;
                        HandleAudioChannelsChanged();
                    });
                }
            }
        }

        /// <summary>
        /// Sets DbValue to null on every source channel, including those at 16 and above that were
        /// not copied.
        /// </summary>
        void ClearDbValueToPreventPeakDecaying()
        {
            foreach (var ch in audioChannels)
            {
                ch.DbValue = null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True when the number lies in the mixed range that follows the inputs. With 8 inputs and 4
    /// mixed channels, numbers 8 to 11 are true. A missing or non-int value gives false.
    /// </summary>
    public class Bool_IsMixedChannelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var acNo = values[0] as int?;
            if (!acNo.HasValue)
                return false;
            var ax = AXPlayerController.Instance();
            return acNo >= ax.audioInputChannelsCount && acNo < ax.audioInputChannelsCount + ax.audioMixedChannelsCount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// True when the mapping's position in DataChannelMapped is below the input-channel count. A
    /// mapping not found in the list gives index -1, which passes the test. A null routing channel,
    /// an empty mapping list or a null mapping gives false.
    /// </summary>
    public class Bool_IsValidInputChannelFromRoutingChannelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var routingCh = values[0] as RoutingModel.RoutingChannel;
            if (routingCh == null) return false;
            if (routingCh.DataChannelMapped.IsNullOrEmpty()) return false;
            var dataChMapping = values[1] as RoutingModel.RoutingChannel.Mapping;
            if (dataChMapping == null) return false;
            var ax = AXPlayerController.Instance();
            return routingCh.DataChannelMapped.IndexOf(dataChMapping) < ax.audioInputChannelsCount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
