/*
 * Builds a tooltip string for an audio channel from a bound channel number. It lists the symbol
 * and description of each matching data channel in the player's current audio channel info. In
 * DATA mode the number is used directly as a data channel. In OUTPUT mode it is mapped through the
 * player's output channel table to the data channels that output carries. Missing input, no
 * matching channels or an empty result all give null instead of a string.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    public class AudioChannelTooltipConverter : IMultiValueConverter
    {
        public enum ChannelNoSource
        {
            DATA,
            OUTPUT,
        }

        public ChannelNoSource Source { get; set; } = ChannelNoSource.DATA;
        public bool IsDisplayChannelNo { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() <= 0)
                return null;

            var channelNo = values[0] as int?;
            if (channelNo == null)
                return null;

            // With IsDisplayChannelNo set, the bound number is treated as one-based and shifted
            // down before lookup, e.g. 3 becomes 2.
            if(IsDisplayChannelNo)
                channelNo = channelNo - 1;

            var dataChannelNo = new List<int>();
            var player = AXPlayerController.Instance();
            if(Source == ChannelNoSource.DATA)
                dataChannelNo.Add(channelNo.Value);
            else if (Source == ChannelNoSource.OUTPUT)
            {
                var OutputChannels = player.audioChannelsForOutput;
                if(OutputChannels.IsNullOrEmpty())
                    return null;
                var outputChannelNo = channelNo.Value;
                // Every output entry with that channel number contributes all of its data channel
                // numbers, so one output can map to several data channels.
                var targetDataChannelNo = OutputChannels.Where(a => a.ChannelNo == outputChannelNo).SelectMany(a => a.DataChannelNo);
                dataChannelNo.AddRange(targetDataChannelNo);
            }

            if (dataChannelNo.Count <= 0)
                return null;

            var tip = player.currentAudioChannelsInfo.channels;
            if (tip.IsNullOrEmpty())
                return null;

            // Each entry is "symbol - description", or only the description when the symbol is
            // empty, and the entries are passed to sJoin with a comma separator.
            var str = tip.Where(c => dataChannelNo.Contains(c.channelNo))
                .Select(c => { var s = c.symbol; if (!s.IsNullOrEmpty()) s += " - "; return s + c.description; })
                .sJoin(",", "", "", "");
            if (str.IsNullOrEmpty())
                str = null;

            return str;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }
}
