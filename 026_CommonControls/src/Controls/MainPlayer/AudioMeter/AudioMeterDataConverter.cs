/*
 * Turns the player's channel list into the meter channels an audio meter control shows, limited to
 * the visible window set in the app settings. Convert builds a new collection on each call and
 * keeps the latest source list and controller in fields. Each meter channel it makes is wired to
 * channel_PropertyChanged, which uses those fields to push a mute toggle back to the player
 * channel and ask the controller to refresh. ConvertBack is not supported.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Controls.AudioMeter;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel;

namespace CommonControls.Controls.MainPlayer.AudioMeter
{
    public class AudioMeterDataConverter : IMultiValueConverter
    {
        /// <summary>
        /// Source list from the latest Convert call; the mute handler clears DbValue across all of
        /// it.
        /// </summary>
        ObservableCollection<CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.Channel> audioChannels;

        AXPlayerController axPlayerController;

        #region IMultiValueConverter Members

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be the player's channel collection and values[1] the controller;
            // without a channel list the result is null and the meter gets no channels.
            axPlayerController = values[1] as AXPlayerController;
            audioChannels = values[0] as ObservableCollection<Code.MainPlayer.Data.AXPlayerWrapper.Channel>;
            if (audioChannels == null)
                return null;


            AppSettings.AudioMeter audioMeter = AppSettingsManager.Instance.data.audioMeter;

            int noOfAudioChannels = audioChannels.Count;
            // When the meter reads from input, the input channel count replaces the output count
            // as the limit for showing dB values.
            int noOfAudioOutputChannels = axPlayerController.audioOutputChannelsCount;
            bool isAudioMeterSourceFromInput = axPlayerController.audioMeterSourceFromInput;
            if (isAudioMeterSourceFromInput)
                noOfAudioOutputChannels = axPlayerController.audioInputChannelsCount;

            ObservableCollection<CommonControls.Controls.AudioMeter.AudioMeter.Channel> audioMeterChannels = new ObservableCollection<CommonControls.Controls.AudioMeter.AudioMeter.Channel>();

            bool isLoaded = axPlayerController.isLoaded;

            // Walks the visible window and stops at the list's end: with start 4, 8 visible
            // channels and 10 channels in the list, channels 4 to 9 give six entries.
            for (int i = audioMeter.visibleChannelStartNo; i < audioMeter.visibleChannelStartNo + audioMeter.noOfVisibleChannels; i++)
            {
                if (i >= noOfAudioChannels)
                    break;

                var audioChannel = audioChannels[i];

                CommonControls.Controls.AudioMeter.AudioMeter.Channel my_audioChannel = new CommonControls.Controls.AudioMeter.AudioMeter.Channel();
                // Input-sourced meters never show a channel as active.
                my_audioChannel.IsActive = isAudioMeterSourceFromInput ? false : audioChannel.IsActive;
                my_audioChannel.DbValue = audioChannel.DbValue;
                my_audioChannel.ExtData = audioChannel;
                my_audioChannel.IsMute = audioChannel.IsMute;
                my_audioChannel.DataChannelNo = audioChannel.ChannelNo;
                // With a limit of 2, ChannelNo 0 and 1 show a dB value and ChannelNo 3 does not.
                my_audioChannel.DisplayDbValue = audioChannel.ChannelNo < noOfAudioOutputChannels ? true : false;

                audioMeterChannels.Add(my_audioChannel);

                // Update channel mute state
                my_audioChannel.PropertyChanged += channel_PropertyChanged;
            }


            return audioMeterChannels;
        }

        void channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var channel = sender as CommonControls.Controls.AudioMeter.AudioMeter.Channel;

            if (e.PropertyName == "IsMute")
            {
                var axPlayerChannel = channel.ExtData as CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.Channel;
                // Mute is written back only for output channels, checked against the output count
                // even when the meter reads from input.
                if (axPlayerChannel.ChannelNo < axPlayerController.audioOutputChannelsCount)
                    axPlayerChannel.IsMute = channel.IsMute;
                // Clears the dB level of every source channel, then raises both notifications so
                // bound views reread levels and state.
                foreach (var ch in audioChannels)
                    ch.DbValue = null;
                axPlayerController.OnPropertyChanged("audioChannelsDbValueChanged");
                axPlayerController.OnPropertyChanged("audioChannelsStateChanged");
            }
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
