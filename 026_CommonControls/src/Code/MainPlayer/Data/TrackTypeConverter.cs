/*
 * WPF value converters that filter a bound collection of subtitle track details.
 * TrackTypeConverter splits tracks by its parameter into extraction candidates or plain embedded
 * tracks. TrackTypeConverter608708 folds embedded tracks that share a subtype into one entry per
 * subtype, marked selected if any track of that subtype is selected. Both work one way only.
 */
namespace CommonControls.Code.MainPlayer.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows.Data;

	public class TrackTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
					  System.Globalization.CultureInfo culture)
		{
			ObservableCollection<SubtitleTrackDetails> subs = value as ObservableCollection<SubtitleTrackDetails>;
			// A null parameter converts to 0, which takes the plain embedded-track branch.
			int forExtraction = System.Convert.ToInt16(parameter);

			if (subs != null)
			{
				if(forExtraction == 1)
				{
					// A parameter of 1 keeps tracks with a positive type or those preprocessed
					// from an embedded track. Any other value keeps type-0 tracks with no subtype
					// that were not preprocessed.
					return subs.Where(x => x.TrackType > 0 || x.PreprocessedFromEmbeddedTrack == true);
				}
				else
				{
					return subs.Where(x => x.TrackType == 0 && x.containsSubtype == null && x.PreprocessedFromEmbeddedTrack == false);
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }

	public class TrackTypeConverter608708 : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
					  System.Globalization.CultureInfo culture)
		{
			ObservableCollection<SubtitleTrackDetails> subs = value as ObservableCollection<SubtitleTrackDetails>;

			if(subs != null)
			{
				IEnumerable<SubtitleTrackDetails> EmbeddedTracks = subs.Where(x => x.TrackType == 0 && x.containsSubtype != null);

				List<string> selectedTrackNames = new List<string>();

				if(EmbeddedTracks != null)
				{
					foreach(SubtitleTrackDetails s in EmbeddedTracks)
					{
						// Each selected subtype name is recorded once.
						if (s.Selected && selectedTrackNames.FirstOrDefault(x=> x == s.containsSubtype) == null)
							selectedTrackNames.Add(s.containsSubtype);
					}
				}

				// Only the first track of each subtype group supplies UserDefinedMetadata. For
				// example, two CC1 tracks where only the second is selected yield one CC1 entry
				// with Selected true and the first track's metadata.
				return subs.Where(x => x.containsSubtype != null && x.TrackType == 0).GroupBy(x => x.containsSubtype).Select(x => x.First()).
					Select(x => new PreProcessedTracks() { TrackName = x.containsSubtype , 
						Selected = (selectedTrackNames.FirstOrDefault(y=> y == x.containsSubtype) != null),
							UserDefinedMetadata = x.UserDefinedMetadata });
			}
			return null;
			 
		}

		public object ConvertBack(object value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
