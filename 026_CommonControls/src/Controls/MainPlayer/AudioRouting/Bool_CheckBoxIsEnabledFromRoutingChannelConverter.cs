/*
 * Decides whether a routing channel's checkbox is enabled, from a channel and an optional mapping.
 * It returns false when there is no channel, when the mixer is in listen-mixings-only mode, or
 * when the channel has no mapped data. It also returns false when an active mixing track already
 * routes output to the channel's number. When a mapping is given, it returns false if that
 * mapping's position is used as an input channel by the mixing tracks. In every other case it
 * returns true.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.AudioRouting.AudioRouting;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    public class Bool_CheckBoxIsEnabledFromRoutingChannelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var channel = values[0] as RoutingChannel;
            if (channel == null) { return false; }

            var audioMixerManager = IXVELIO.ProgramPattern.Singleton<AudioMixerManager>.Instance;
            if (audioMixerManager.ListenMixingsOnly) { return false; }

            var mapping = values[1] as RoutingChannel.Mapping;
            if (channel.DataChannelMapped.IsNullOrEmpty()) { return false; }

            var axPlayerController = AXPlayerController.Instance();
            var routeOutputChannelNos = new List<int>();
            // Only active tracks with routed outputs contribute numbers, and duplicates do no harm
            // because the list is used only with Contains.
            audioMixerManager.MixingTracks.ForEach(m =>
            {
                if (!m.IsActive) { return; }

                var ouputChannelNos = m.ActualRouteOutputChannelNos;
                if(ouputChannelNos.IsNullOrEmpty()) { return; }

                routeOutputChannelNos.AddRange(ouputChannelNos);
            });

            if (routeOutputChannelNos.Contains(channel.ChannelNo)) { return false; }

            if (mapping != null)
            {
                // Flattens the input channel numbers of all mixing tracks into one list, whatever
                // track they belong to.
                var mappingChannels = audioMixerManager.GetInputChannelNosForMixingTracks().SelectMany(k => k.Value).ToList();
                if (!mappingChannels.IsNullOrEmpty())
                {
                    // The mapping's position in the channel's mapped list is compared with input
                    // channel numbers. For example, a mapping at position 2 is disabled when any
                    // mixing track takes input channel 2.
                    var mapIndex = channel.DataChannelMapped.IndexOf(mapping);
                    if (mappingChannels.Contains(mapIndex))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
