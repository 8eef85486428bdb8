/*
 * Multi-value converter that turns the MixingTrack in the first bound value into a bracketed,
 * comma-separated list of its output routing channels, shown one-based. For example,
 * RouteOutputChannelNos {0, 3} becomes "[1,4]". It returns null when the values are null or empty,
 * the first value is not a track, or the channel list is empty. ConvertBack throws, so only
 * one-way bindings can use it.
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
	#region class String_AudioMixerOutputRoutingDisplayConverter

public class String_AudioMixerOutputRoutingDisplayConverter : IMultiValueConverter
{
	///////////////////////////////////////////////////////////////////////////
	#region IValueConverter interface

    public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
        if (values.IsNullOrEmpty())
            return null;

        // Only values[0] is read; any further bound values do not affect the text.
        MixingTrack inMixingTrack = values[ 0 ] as MixingTrack;
        if (inMixingTrack == null)
            return null;

        ObservableCollection<int> outputChannelNos = inMixingTrack.RouteOutputChannelNos;
        if (outputChannelNos.IsNullOrEmpty())
            return null;

        var numsString = new System.Collections.Generic.List<string>();
        // Stored channel numbers are zero-based, so adding 1 gives the displayed numbering: stored
        // 2 is shown as 3.
        outputChannelNos.ForEach(n => numsString.Add((n + 1).ToString()) );

        return "[" + numsString.sJoin( "," ) + "]";
	}

	public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
	{
		// Conversion back from text to channels is not supported.
		throw new NotImplementedException();
	}
	
	#endregion
	///////////////////////////////////////////////////////////////////////////
}

#endregion class String_AudioMixerOutputRoutingDisplayConverter
/////////////////////////////////////////////////////////////////////////////////////////
}
