/*
 * Multi-value converter that builds tooltip text from the MixingTrack in the first bound value,
 * listing its output routing channels one-based after a label. For example, RouteOutputChannelNos
 * {0, 1} gives "Output Routing : Channel 1,2". Null values, a non-track first value or an empty
 * channel list give null, which leaves no text. ConvertBack throws, so the binding must be
 * one-way.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

using IXVELIO.DataTypeHandle;

using CommonControls.Code.MainPlayer.AudioMixerManager.Data;

namespace CommonControls.Controls.MainPlayer.AudioMixer
{
	/// <summary>
	///
	/// Convert Output channel numbers to string to display effectively
	///
	/// </summary>

	/////////////////////////////////////////////////////////////////////////////////////////
	#region class String_AudioMixerOutputRoutingTooltipConverter

public class String_AudioMixerOutputRoutingTooltipConverter : IMultiValueConverter
{
	///////////////////////////////////////////////////////////////////////////
	#region IValueConverter interface

    public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
        if (values.IsNullOrEmpty())
            return null;

        // Only the first bound value is used; any others are ignored.
        MixingTrack inMixingTrack = values[ 0 ] as MixingTrack;
        if (inMixingTrack == null)
            return null;

        ObservableCollection<int> outputChannelNos = inMixingTrack.RouteOutputChannelNos;
        if (outputChannelNos.IsNullOrEmpty())
            return null;

        var numsString = new System.Collections.Generic.List<string>();
        // Shifts each zero-based channel number up by one, so stored 0 reads as channel 1.
        outputChannelNos.ForEach(n => numsString.Add((n + 1).ToString()) );

        // Unlike the display converter, there are no brackets; the numbers follow a fixed label.
        return "Output Routing : Channel " + numsString.sJoin( "," );
	}

	public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
	{
		// Reading channels back from tooltip text is not supported.
		throw new NotImplementedException();
	}
	
	#endregion
	///////////////////////////////////////////////////////////////////////////
}

#endregion class String_AudioMixerOutputRoutingTooltipConverter
/////////////////////////////////////////////////////////////////////////////////////////
}
