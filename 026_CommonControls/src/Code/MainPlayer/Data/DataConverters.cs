/*
 * WPF value converters and small data holders for the player's subtitle screens.
 * LiveSubtitlesUserDefineMetadataConverter builds a caption label from a track number and subtype,
 * looking the track up in the controller's current asset package. defaultTeletextPageConverter
 * merges one track's teletext pages into a shared list. ContainsPreProcessedTracksConverter
 * decides from track numbers and a track list whether preprocessed tracks exist. QuameRoer
 * classifies command-line arguments by whether report files were given and the asset package has
 * videos.
 */
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties;
using IXVELIO.DataTypeHandle;
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Type = System.Type;

namespace CommonControls.Code.MainPlayer.Data {
	public class LiveSubtitlesUserDefineMetadataConverter : IValueConverter {
		/// <summary>
		/// Maps each caption subtype to its display label and is filled in the constructor; Convert
		/// indexes it directly, so a subtype missing here raises KeyNotFoundException.
		/// </summary>
		public Dictionary<AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam.TrackSubType, string> trackSubTypeToString = new Dictionary<AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam.TrackSubType, string>();
		public LiveSubtitlesUserDefineMetadataConverter() {
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_608_CC1] = "CC1";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_608_CC2] = "CC2";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_608_CC3] = "CC3";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_608_CC4] = "CC4";

			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S1] = "Service 1";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S2] = "Service 2";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S3] = "Service 3";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S4] = "Service 4";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S5] = "Service 5";
			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.CC_708_S6] = "Service 6";

			trackSubTypeToString[GetSubtitleTrackParam.TrackSubType.XDS] = "XDS";
		}

		/// <summary>
		/// Takes the caption track number as the bound value and the subtype as a numeric
		/// parameter; if getMetadataDisplay returns "English" for the CC1 track, the result is
		/// "English  |  CC1", otherwise it is just "CC1".
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var trackNumber = System.Convert.ToInt16(value);
			var iSub = System.Convert.ToInt16(parameter);
			// The default label is looked up before the asset package check because it is the
			// fallback for every path below.
			var defaultText = trackSubTypeToString[(GetSubtitleTrackParam.TrackSubType)iSub];
			AXPlayerController axPlayerController = AXPlayerController.Instance();
			AssetPackage assetPackage = axPlayerController.currentAssetPackage;
			// With no asset package, no matching track or no user metadata, only the default label
			// is returned.
			if (assetPackage != null) {
				GetSubtitleTrackParam filter = new GetSubtitleTrackParam();
				filter.trackSubType = (GetSubtitleTrackParam.TrackSubType)iSub;
				SubtitleLogicalTrackBase trackFound = assetPackage.getSubtitleTrackFileSequencePropertiesByCaptionTrackNo(axPlayerController, trackNumber, filter);
				if (trackFound != null) {
					if (trackFound.userDefinedMetadata != null) {
						return trackFound.userDefinedMetadata.getMetadataDisplay() + "  |  " + defaultText;
					}
				}
			}
			return defaultText;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Expects three values: a track number, that track's page list and the combined page list.
	/// Pages of that track are removed from the combined list, the track's own list is unioned back
	/// in and the result is sorted by PageNumber. Any other count or non-collection input returns
	/// null.
	/// </summary>
	public class defaultTeletextPageConverter : IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			if (values != null) {
				if (values.Length == 3) {
					int iTrackNumber = System.Convert.ToInt16(values[0]);
					ObservableCollection<Subtitles.TeletextPageNumber> teletextPageNumberList1 = values[1] as ObservableCollection<Subtitles.TeletextPageNumber>;
					ObservableCollection<Subtitles.TeletextPageNumber> teletextPageNumberList2 = values[2] as ObservableCollection<Subtitles.TeletextPageNumber>;
					if (teletextPageNumberList2 != null && teletextPageNumberList1 != null) {
						// Dropping the track's old entries first lets its current list replace
						// them instead of piling up next to them.
						teletextPageNumberList2 = teletextPageNumberList2.Where(x => x.trackIndex != iTrackNumber).ToObservableCollection();
						return teletextPageNumberList2.Union(teletextPageNumberList1).ToObservableCollection<Subtitles.TeletextPageNumber>().OrderBy(o => o.PageNumber).ToObservableCollection();
					}
				}
			}
			return null;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Holds the control timecode start and the subtitle offset, both as a single value and as
	/// hours, minutes, seconds and frames with a sign flag.
	/// </summary>
	public class SubtitleSettings {
		public bool useCTCStartAsTCR { get; set; }
		public short controlTimeCodeStartHour  	{ get; set; }
		public short controlTimeCodeStartMin   { get; set; }
		public short controlTimeCodeStartSec   { get; set; }
		public short controlTimeCodeStartFrames { get; set; }

		public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType SubtitleOffsetType { get; set; }
		public Int64 SubtitleOffset { get; set; }

		public Int16 SubtitleOffsetHours { get; set; }
		public Int16 SubtitleOffsetMinutes { get; set; }
		public Int16 SubtitleOffsetSeconds { get; set; }
		public Int16 SubtitleOffsetFrames { get; set; }
		public bool NegativeSubtitleOffsetTimeCode { get; set; }

		public SubtitleSettings() {
			SubtitleOffset = 0;
			NegativeSubtitleOffsetTimeCode = false;
			SubtitleOffsetHours = 0;
			SubtitleOffsetMinutes = 0;
			SubtitleOffsetSeconds = 0;
			SubtitleOffsetFrames = 0;
		}
	}

	/// <summary>
	/// Returns true only when the track list holds at least one SubtitleWebTrack. When values[2] is
	/// not that collection, the result is true if either track number is above -1. It reads
	/// values[0] to values[2] directly, so it needs at least three values.
	/// </summary>
	public class ContainsPreProcessedTracksConverter : System.Windows.Data.IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			// An unset value from any binding yields false without converting anything.
			if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[2] != DependencyProperty.UnsetValue) {
				var iSubtitleTrackNumber = System.Convert.ToInt16(values[0]);
				var iPreProSelectedTrackNumber = System.Convert.ToInt16(values[1]);
				ObservableCollection<SubtitleTrackDetails> listPreproTrack = values[2] as ObservableCollection<SubtitleTrackDetails>;
				if (listPreproTrack != null) {
					var int_SubWebTrackCount = listPreproTrack.Where(x => x.TrackType == SubtitleTrackType.SubtitleWebTrack).Count();
					if (int_SubWebTrackCount == 0) {
						return false;
					}
					return true;
				} else {
					return iSubtitleTrackNumber > -1 || iPreProSelectedTrackNumber > -1;
				}
			}
			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}

	public class QuameRoer {
		public enum eArgsResult {
			QUAMEROER_NOT_REQUESTED,
			QUAMEROER_REQUESTED,
			NO_VIDEO,
		};

		
		/// <summary>
		/// Report files with no videos give NO_VIDEO, report files with videos give
		/// QUAMEROER_REQUESTED, and no report files give QUAMEROER_NOT_REQUESTED. For example, two
		/// report files and one video give QUAMEROER_REQUESTED.
		/// </summary>
		public static eArgsResult ValidateCommandLineArgs(Code.MainPlayer.Applications.CommandLineArgs args) {
			var result = eArgsResult.QUAMEROER_NOT_REQUESTED;

			if (args.QCReportFiles.Count > 0 && args.assetPackage.videos.Count == 0) {
				result = eArgsResult.NO_VIDEO;
			} else if (args.QCReportFiles.Count > 0 && args.assetPackage.videos.Count > 0) {
				result = eArgsResult.QUAMEROER_REQUESTED;
			}
			
			return result;
		}
	}

	/// <summary>
	/// Describes one report file: its path, whether it was missing and whether to delete it after
	/// import.
	/// </summary>
	public class QuameRoerFile {
		public string File { get; set; }
		public bool FileDoesNotExist { get; set; }
		public bool DeleteAfterImport { get; set; }
	};
}
