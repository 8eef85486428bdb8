namespace CommonControls.Code.MainPlayer.Data
{
	using static Captions_Decoder.ScenaristClosedCaption;


	using CaptionsDecoderLibrary;

	using static CommonClass.Data.AssetPackage.Asset;

	using CommonControls.Code.MainPlayer.ApplicationSettings;
	using CommonControls.Code.MainPlayer.Commands;
	using CommonControls.Code.MainPlayer.DataTypeHandle;
	using CommonControls.Code.MainPlayer.Diagnostics;
	using CommonControls.resources;
	using Microsoft.Win32;

	using Dorvorio.SubtitleEdit.Logic;

	using IXVELIO;
	using IXVELIO.DataTypeHandle;
	using IXVELIO.Object;
	using IXVELIO.ProgramPattern;
	using IXVELIO.Util;

	using SubtitleConverter.Converters;

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Input;

	using static SubtitleConverter.Converters.SubtitleUtilities;
	using SubtitleProperties = CommonClass.Data.AssetPackage.Asset.SubtitleProperties;

	public partial class Subtitles : ObjectWithNotifyChanges
	{
		static string m_sUnknown = "Unknown";
		static string m_sNoLanguage = "~~";

		// *** Public commands ***
		static int MAX_EXTERNAL_FILE_SIZE = 5 * 1024 * 1024;

		public static readonly RoutedUICommand cmd_SelectSubtitleTrack = new RoutedUICommand("Select Subtitle Track...", "SelectSubtitleTrackCmd", typeof(General));
		public static readonly RoutedUICommand cmd_ToggleSubtitleViewer = new RoutedUICommand("Toggle Subtitle Viewer...", "ToggleSubtitleViewer", typeof(General));
		public static readonly RoutedUICommand cmd_SelectSubtitleType = new RoutedUICommand("Select Subtitle Type...", "SelectSubtitleTypeCmd", typeof(General));
		public static readonly RoutedUICommand cmd_SelectTeletextPage = new RoutedUICommand("Select Teletext Page...", "SelectTeletextPageCmd", typeof(General));
		public static readonly RoutedUICommand cmd_CustomTeletextPage = new RoutedUICommand("Custom Teletext Page...", "CustomTeletextPageCmd", typeof(General));

		public static int Line21TrackType = 5;

		public class SubtitleLangsDetectedEventArgs : EventArgs
		{
			public List<TextLangDetectionResult> results { get; set; }
		}

		public class StartSubtitleLangsDetectionEventArgs : EventArgs
		{
			public List<int> trackNumbers { get; set; }
		}

		public class OpenExternalSubtitlesResults
		{
			public bool success { get; set; }
			public string invalidFiles { get; set; }
			public List<string> Info { get; set; }
			public List<string> Errors { get; set; }
			public List<string> Warnings { get; set; }
		}

		/// <summary>
		/// Lets the user pick one or more subtitle files and loads them with the error prompt
		/// enabled. Any exception while reading is swallowed, and the wait cursor is always cleared
		/// in the finally block.
		/// </summary>
		public void OpenExternalSubtitleDialogAndReadSubtitles()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.SetFilters(ApplicationSettings.Config.FileDialogFilters.SUPPORTED_SUBTITLE_FOR_DIALOG);
			ofd.Multiselect = true;

			if (ofd.ShowDialogWithoutException().GetValueOrDefault())
			{
				var appSettings = ApplicationSettings.AppSettingsManager.Instance.data;

				try
				{
					Mouse.OverrideCursor = Cursors.Wait;

					this.ReadExternalSubtitleFiles(ofd.FileNames.OfType<string>().ToList(), false, null, null, true);
					AXPlayerController.Instance().ChangedSubtitles();
				}
				catch (Exception e1)
				{

				}
				finally
				{
					Mouse.OverrideCursor = null;
				}
			}
		}

		/// <summary>
		/// Loads each file as one or more subtitle tracks. Files needing an SCC frame rate or a PAC
		/// code are only collected into the caller's lists, and only when those lists are non-null.
		/// Returns null for a null or empty list. Otherwise success is always true, even when some
		/// files were invalid.
		/// </summary>
		public OpenExternalSubtitlesResults ReadExternalSubtitleFiles(List<string> sFiles, bool bSelectFirstTrackOnLoad, List<string> unresolvedSCCFiles = null, List<string> unresolvedPACFiles = null, bool bPromptError = false, bool doPause = true, bool bVisible = true, bool bSelected = true, SCCFrameRateData OverrideFrameRate = null, int? OverridePACCode = null, int? OverridePACCode2 = null)
		{
			this.bCancelDecode = false;

			OpenExternalSubtitlesResults results = new OpenExternalSubtitlesResults();  

			if (sFiles.IsNullOrEmpty())
			{
				Singleton<Log>.Instance.AddErrorAndWriteToFile(Strings.NoFilesToLoad);
				results.success = false;
				// Callers must handle a null result here, not an object with success set to false.
				return null;
			}

			//Store current state
			var currPlayState = this.axPlayerController.playState;
            
			// Pause
			if (doPause)
				this.axPlayerController.Pause();
			
			bool bReadFiles = false;
			bool bInvalidSubtitle = false;
			StringBuilder sbSubtitleFiles = new StringBuilder();

			bool bErrors = false;

			foreach (string sSubFile in sFiles)
			{
				bool unresolvedSCC, unresolvedPAC;
				string sErrorMessage = string.Format(Strings.ReadingFile, sSubFile);
				Singleton<Log>.Instance.AddAccessToFile(sErrorMessage);

				List<Subtitle> subtitles = ReadCaptions(sSubFile, this.axPlayerController.FrameRate,
					this.axPlayerController.isDropFrame, out unresolvedSCC, out unresolvedPAC,
					OverrideFrameRate, OverridePACCode,OverridePACCode2);

				// SCC is checked before PAC, so a file flagged as both is reported only as
				// unresolved SCC.
				if (unresolvedSCC)
				{
					if (unresolvedSCCFiles != null)
						unresolvedSCCFiles.Add(sSubFile.Trim());
				}
				else if (unresolvedPAC)
				{
					if (unresolvedPACFiles != null)
						unresolvedPACFiles.Add(sSubFile.Trim());
				}
				else if (subtitles != null)
				{
					sErrorMessage = string.Format(Strings.NumExtSubtitlesToProcess, subtitles.Count);
					Singleton<Log>.Instance.AddAccessToFile(sErrorMessage);
					foreach (Subtitle subtitle in subtitles)
					{
						// The first subtitle's lists are adopted rather than copied, so later
						// AddRange calls also grow that subtitle's own Errors, Warnings and Info.
						if (results.Errors == null)
							results.Errors = subtitle.Errors;
						else
							results.Errors.AddRange(subtitle.Errors);

						if (results.Warnings == null)
							results.Warnings = subtitle.Warnings;
						else
							results.Warnings.AddRange(subtitle.Warnings);

						if (results.Info == null)
							results.Info = subtitle.Info;
						else
							results.Info.AddRange(subtitle.Info);

						if (subtitle != null)
						{
							// Each call overwrites bErrors, so the warning box below reflects only
							// the last subtitle logged.
							bErrors = LogSubtitles(new List<Subtitle>() { subtitle });
						}

						if (subtitle != null)
						{
							// Ancillary tracks and tracks without paragraphs are skipped, so they
							// never become a track or set bReadFiles.
							if ((subtitle.FriendlyName2 == null || !subtitle.FriendlyName2.ToLower().Contains("ancillary")) && subtitle.Paragraphs != null && subtitle.Paragraphs.Count > 0)
							{
								var offset = this.axPlayerController.GetOffsetFromTC(subtitle);
								this.axPlayerController.UpdateSubtitlesWithOffset(subtitle, offset, doPause);

								//Make sure a FriendlyName is set as this is used when adding a subtitle if no name is available
								if (subtitle.OriginalFormat != null && subtitle.FriendlyName2 == null)
								{
									subtitle.FriendlyName2 = subtitle.OriginalFormat.Name;
								}
								else if (subtitle.FriendlyName2 == null)
								{
									subtitle.FriendlyName2 = "";
								}

								// AddSubtitle fills this by ref with the new stream index; zero is
								// only the starting value.
								Int32 iNewStreamIndex = 0;

								// *** Add the subtitle track ***
								string sSubFormatFilename = AddSubtitle(subtitle, ref iNewStreamIndex, bVisible, bSelected);

								bReadFiles = true;

								// Delete the temp file
								try
								{
									// AddSubtitle returns a temporary format file that is no
									// longer needed once the track is added. A failed delete is
									// ignored so loading can continue.
									File.Delete(sSubFormatFilename);
								}
								catch (Exception)
								{
								}
							}
						}
					}

					// Raised once per file, after all of that file's tracks are added.
					this.OnPropertyChanged("subtitleTrackDetailsList");
				}
				else
				{
					// Unreadable files are joined with commas, both for the error box and for
					// results.invalidFiles.
					if (sbSubtitleFiles.Length > 0)
						sbSubtitleFiles.Append(",");
					sbSubtitleFiles.Append(sSubFile);
					bInvalidSubtitle = true;
				}
			}

			// The non-short-circuit & gives the same result as && here, because both operands are
			// plain bools.
			if (((bInvalidSubtitle) & (bPromptError)) && AXPlayerController.Instance().isGUIMode())
				MessageBox.Show(Strings.ListOfInvalidSubtitleFiles + sbSubtitleFiles.ToString(),
						Strings.InvalidSubtitleFormat,
						MessageBoxButton.OK,
						MessageBoxImage.Error);

			if (bErrors && AXPlayerController.Instance().isGUIMode())
			{
				MessageBox.Show(Strings.ErrorsInSubtitleFiles,
					ApplicationSettings.Config.ProductName,
					MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			if (bReadFiles)
			{
				if (bSelectFirstTrackOnLoad)
					this.CheckSubtitleTrack(0);

				this.axPlayerController.OnPropertyChanged("filePropertyList");
			}

			// Restore the state
			if (doPause && currPlayState > AXPlayerWrapper.PlayState.Pause)
			{
				this.axPlayerController.Play(1, 1);
			}

			if (bInvalidSubtitle)
			{
				results.invalidFiles = sbSubtitleFiles.ToString();
			}

			results.success = true;

			return results;
		}

		/// <summary>
		/// Fills StartTC and EndTC by converting each paragraph's times to frames and adding the
		/// player's current timecode as an offset. SCC and frame-based subtitles get no offset.
		/// Explicit frame numbers, meaning values of zero or more, win over times.
		/// </summary>
		public void ConvertSubtitleTimesToTCR(Subtitle subtitle)
		{
			var reference = axPlayerController.GetCurrentTimecodeString(0);
			// The subtitle's own frame rate wins; the player's rate is only the fallback.
			double frameRate = subtitle.FrameRate.HasValue == false ? axPlayerController.FrameRate : (double)subtitle.FrameRate.Value;

			long tcr = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame(reference.Split(';', ':'), frameRate, axPlayerController.isDropFrame);

			if(subtitle.FriendlyName2 != null)
			{
				if (subtitle.FriendlyName2.ToLower() == "scenarist closed captions" || subtitle.FrameBasedTiming)
					tcr = 0;
			}
			
			for (int i = 0; i < subtitle.Paragraphs.Count; i++)
			{
				Paragraph paragraph = subtitle.Paragraphs[i];

				long StartFrames;
				if (paragraph.StartFrameNumber > -1)
					StartFrames = paragraph.StartFrameNumber;
				else
				{
					var startFrame = VideoMaths.ConvertTimeToFrames(paragraph.StartTime.ToString(), frameRate);
					// Rounds away from zero so that partial frames never move a caption earlier.
					// At 25 fps, 1.04 s is 26.0 frames and 1.05 s is 26.25, which becomes 27;
					// -0.05 s is -1.25, which becomes -2.
					if (paragraph.StartTime.TotalMilliseconds < 0)
						StartFrames = (long)Math.Floor(startFrame);
					else
						StartFrames = (long)Math.Ceiling(startFrame);
				}

				long EndFrames;
				if (paragraph.EndFrameNumber > -1)
					EndFrames = paragraph.EndFrameNumber;
				else
				{
					var endframe = VideoMaths.ConvertTimeToFrames(paragraph.EndTime.ToString(), frameRate);
					if (paragraph.EndTime.TotalMilliseconds < 0)
						EndFrames = (long)Math.Floor(endframe);
					else
						EndFrames = (long)Math.Ceiling(endframe);
				}

				// Whether drop-frame applies is decided by the player, not the subtitle, even when
				// the subtitle's frame rate is used.
				if(axPlayerController.isDropFrame)
				{
					paragraph.StartTC = VideoMaths.ConvertDropFrameToTimecode(StartFrames + tcr, frameRate);
					paragraph.EndTC = VideoMaths.ConvertDropFrameToTimecode(EndFrames + tcr, frameRate);
				}
				else
				{
					paragraph.StartTC = VideoMaths.ConvertNonDropFrameToTimeCode(StartFrames + tcr, frameRate);
					paragraph.EndTC = VideoMaths.ConvertNonDropFrameToTimeCode(EndFrames + tcr, frameRate);
				}
				
			}

			subtitle.UseTimeCode = true;
			subtitle.ConvertedToTimeCode = true;
		}

		public void ConvertSubtitleTCRToTime(Subtitle subtitle)
		{
			SubtitleUtilities.ConvertSubtitleTCRToTime(subtitle, axPlayerController.FrameRate, axPlayerController.isDropFrame, axPlayerController.GetCurrentTimecodeString(0));			
		}

		/// <summary>
		/// Paragraphs with an explicit frame number, or already excluded, are never merged. A run
		/// is detected by comparing the StartTime string with the previous entry of the sorted
		/// list. Only the properties of a merged paragraph survive in the first one of its run; its
		/// own Text is dropped.
		/// </summary>
		public void MergeTextWithSameStartTime(Subtitle subtitle)
		{
			//This method turns many [subtitle.Paragrpahs] with same start time to single paragraph for each start time,
			//with other paragraphs as positionandstyle records

			//order by start timecodes, and by Start Time
			var sortedParagraphs= subtitle.Paragraphs.OrderBy(o => o.OffsetStartTC == null).
				ThenBy(o => o.OffsetEndTC == null).
				ThenBy(o => o.OffsetStartTC).
				ThenBy(o => o.OffsetEndTC).ToList();			

			Paragraph mainParagraph=null;
			
			//go throug sorted timecodes, and merge parag have same startTime
			for (int i=0;i< sortedParagraphs.Count;i++) 
			{
				Paragraph currentParagraph = sortedParagraphs[i];
				if (currentParagraph.StartFrameNumber == -1 && !currentParagraph.Exclude) 
                {					
					bool isSameParag = false;
					
					if (mainParagraph!= null && mainParagraph.StartTime.ToString()==currentParagraph.StartTime.ToString())
					{
						isSameParag = true;  
					}
					else if (mainParagraph == null && i > 0 && 
						currentParagraph.StartTime.ToString() == sortedParagraphs[i - 1].StartTime.ToString())
					{
						//if this is not the first paragraph, and there is a paragraph before with same time_start
						mainParagraph = sortedParagraphs[i - 1];
						isSameParag = true;
					}
					else 
					{
						//not Main, and not same as Main                       
						mainParagraph = null;
					}

					if (isSameParag && mainParagraph!= null) 
					{
						//add custom position of Current_paragraph inside Main_paragraph;

						if (currentParagraph.properties != null)
						{
							// If the first paragraph of the run has no properties list yet, its
							// own text becomes the first, unpositioned record of a new list.
							if (mainParagraph.properties == null)
								mainParagraph.properties = new List<PositionAndStyle> { new PositionAndStyle { Text = mainParagraph.Text } };
							foreach (PositionAndStyle prop in currentParagraph.properties)
							{
								mainParagraph.properties.Add(prop);
							}
						}

						//mark this as "excluded", will be removed later
						currentParagraph.Exclude = true;						
					}
				}
			}

			//delete all selected paragraphs
			for (int i = sortedParagraphs.Count - 1; i >= 0; i--) {
				Paragraph paragraph = sortedParagraphs[i];
				if (paragraph.Exclude)
				{
					subtitle.Paragraphs.Remove(paragraph);
				}
				else 
				{
					//remove duplicates in positionandstyle, if there are multiple staying in same posX-posY
                    if (paragraph.StartFrameNumber == -1) {
						PositionAndStyle prevPnS = null;
						if (paragraph.properties != null)
						{
							for (int j=0;j< paragraph.properties.Count;j++) {
								PositionAndStyle curProp = paragraph.properties[j];
								bool isSamePnS = false; 
								// Only unpositioned records, with X and Y both -1, are joined.
								// Consecutive ones collapse into the first of the run, their texts
								// separated by CRLF.
								if (prevPnS != null && prevPnS.X == -1 && prevPnS.Y == -1 && 
									curProp.X == -1 && curProp.Y == -1)
								{ 
									isSamePnS =true;
                                }
								else if (prevPnS==null && j > 0 && curProp.X == -1 && curProp.Y == -1 &&
									paragraph.properties[j-1].X == -1 && paragraph.properties[j-1].Y== -1)
								{
									//if not first PnS, and not same as Prev
									prevPnS = paragraph.properties[j - 1]; 									
									isSamePnS = true;
								}
								else
								{
									//not same as prev, not same as previous prev
									prevPnS = null;
								}

								//merge PnS.text to one record
								if (isSamePnS && prevPnS!=null)
								{									
									prevPnS.Text = prevPnS.Text + "\r\n" + curProp.Text;									
									curProp.Exclude = true;									
								}							
							}

							//forget all items with exclude = true;
							for (int j = paragraph.properties.Count-1; j >=0; j--)
							{
								PositionAndStyle curProp = paragraph.properties[j];
								if (curProp.Exclude) 
								{
									paragraph.properties.Remove(curProp);								
								}								
							}
                           
                        }
                    }
                }
			}



		}
		
		/// <summary>
		/// Removes paragraphs flagged Exclude, walking from the end so removal does not skip
		/// entries.
		/// </summary>
		public void RemoveExcludedSubtitles(Subtitle subtitle)
        {			
			List<Paragraph> sortedParagraphs = subtitle.Paragraphs;			

			//delete all selected paragraphs
			for (int i = sortedParagraphs.Count - 1; i >= 0; i--)
			{
				Paragraph paragraph = sortedParagraphs[i];
				if (paragraph.Exclude)
				{	
					subtitle.Paragraphs.Remove(paragraph);                   
				}
			}
		}

		#region Subtitles

		/// <summary>
		/// Seeks to a time such as H:M:S.mmm, after applying the optional pre-roll. Anything that
		/// does not split into exactly four fields is ignored.
		/// </summary>
		public void GoToSubtitleTime(string sSubtitlePosition, bool bRoundUpFrameNumber)
		{
			// -> TCR
			string reference = sSubtitlePosition;

			var appSettings = ApplicationSettings.AppSettingsManager.Instance.data;
			if(appSettings.subtitle.applyPreRoll)
			{
				try
				{
					// If the pre-roll cannot be applied, the unshifted time is used rather than
					// aborting the seek.
					reference = VideoMaths.AddToTime(reference, appSettings.subtitle.preRollValue);
				}
				catch (Exception)
				{
					//Just use the reference
				}
			}

			// Accepts '.', ';', ':' and ',' as separators, so both 00:01:02.500 and 00:01:02,500
			// split into four fields.
			string[] searchParam = reference.Split('.', ';', ':', ',');

			// Allow min of H:M:S:F, in case H:M:S.MMM
			if (searchParam.Length == 4)
			{
				// Record the original play state so we can put it back to this state after it is complete
				var iOrigPlayState = axPlayerController.playState;
				
				if(appSettings.subtitle.useCTCtimecode)
				{
					long frames = VideoMaths.ConvertTimeToFramesWithRounding(reference, bRoundUpFrameNumber, axPlayerController.FrameRate);
					axPlayerController.Pause();

					//Go there playing/stopped dont check pause as this would mean also having to play when
					//a video is paused
					axPlayerController.PlayIfStoppedAndGoToPosition(frames, false);
				}
				else
				{
					// Convert.ToInt16 throws on values above 32767 or non-numeric fields; nothing
					// here catches that.
					axPlayerController.Search(
						Convert.ToInt16(searchParam[0]),
						Convert.ToInt16(searchParam[1]),
						Convert.ToInt16(searchParam[2]),
						Convert.ToInt16(searchParam[3]),
						AXPlayerWrapper.SearchTC_Mode.TIME_BLOCKING,
						null);
				}
				
				//Don't use IsPaused as if stopped this doesn't work so check against PlayState
				if (iOrigPlayState == AXPlayerWrapper.PlayState.PlayNormal)
					axPlayerController.Play(1, 1);
			}
		}
				
		/// <summary>
		/// Seeks to a timecode H:M:S:F. Negative timecodes are ignored.
		/// </summary>
		public void GoToSubtitleTC(string sTC)
		{
			//If TC starts with '-' then do nothing
			if (sTC.StartsWith("-") == false)
			{
				// Record the original play state so we can put it back to this state after it is complete
				
				// -> TCR
				// Parse a searchable timecode, if the reference offset by the current track / file length
				string reference = sTC;

				var appSettings = ApplicationSettings.AppSettingsManager.Instance.data;
				if(appSettings.subtitle.applyPreRoll)
				{
					try
					{
						//Work out time in seconds to convert to frames
						long curFrameTime = VideoMaths.ConvertTimeCodeToFrame(reference, axPlayerController.FrameRate);
						// This is a frame count despite the name. A preRollValue of 2000 ms at 25
						// fps gives 50 frames, and the result is clamped at zero.
						double preRollSeconds = (appSettings.subtitle.preRollValue / 1000d) * axPlayerController.FrameRate;
						long calcFrame = curFrameTime - (long)preRollSeconds;

						if (calcFrame < 0)
							calcFrame = 0;

						reference = VideoMaths.ConvertFrameToTimecode(calcFrame, axPlayerController.FrameRate, axPlayerController.isDropFrame);
					}
					catch(Exception)
					{
						//Just use the reference
					}
				}

				// Only ';' and ':' separate fields, so a drop-frame timecode such as 01:00:00;02
				// still parses.
				string[] timecode = reference.Split(';', ':');

				//Convert string args into integers.
				if (timecode.Length == 4)
				{
					var iOrigPlayState = axPlayerController.playState;

					// If more than 1 timecode track is presented, pass the tcr decimal-timecode (e.g. PAL/NTSC)
					// Otherwise always pass the drop-frame decimal-timecode
					if (axPlayerController.timeCodeTrackCount > 1 && !appSettings.subtitle.useCTCtimecode)
					{
						axPlayerController.Search(
							Convert.ToInt16(timecode[0]),
							Convert.ToInt16(timecode[1]),
							Convert.ToInt16(timecode[2]),
							Convert.ToInt16(timecode[3]),
							AXPlayerWrapper.SearchTC_Mode.TCR_BLOCKING,
							null);
					}
					else
					{
						axPlayerController.Search(
							Convert.ToInt16(timecode[0]),
							Convert.ToInt16(timecode[1]),
							Convert.ToInt16(timecode[2]),
							Convert.ToInt16(timecode[3]),
							AXPlayerWrapper.SearchTC_Mode.CTC_BLOCKING,
							null);
					}

					//Don't use IsPaused as if stopped this doesn't work so check against PlayState
					if (iOrigPlayState == AXPlayerWrapper.PlayState.PlayNormal)
						axPlayerController.Play(1, 1);
				}
			}
		}

		public class TeletextPageNumbers
		{
			public ObservableCollection<TeletextPageNumber> pageNumbers { get; set; }
			public int CurrentTrackIndex { get; set; }
		}

		public class TeletextPageNumber
		{
			public TeletextPageNumber()
			{
				trackIndex = -1;
			}

			public int PageNumber { get; set; }
			public bool isKnown { get; set; }
			public int trackIndex { get; set; }
		}

		#endregion

		#region Subtitle Types

		#region Enumerations

		public enum E_CCTYPES {
			NONE = -1,

			// This is not the actual CC near the end of the CC track, but an index number into the list of all CC Types. e.g. CC1 is @ 0, CC2 @ 1...
			CC1,
			CC2,
			CC3,
			CC4,

			Service_1,
			Service_2,
			Service_3,
			Service_4,
			Service_5,
			Service_6,

			XDS,
			WST,

			// Line 21 indexes, same as CCx
			LINE21_CC1,
			LINE21_CC2,
			LINE21_CC3,
			LINE21_CC4,

			IMAGE
		};

		public enum E_TRACKTYPES {
			AST 		= 0,
			CDP708		= 1,
			GA94 		= 2,
			SCTE20 		= 3,
			FCP 		= 4,
			LINE21 		= 5,
			OP47 		= 6,
			EN300472 	= 7,
			DVB 		= 8, //matrox capture card subtitle or DVB subtitle extraction
			TX3G		= 20
		};

		private enum MediaInfoTagSearch
		{
			NONE,
			GENERAL,
			TEXT,
			VIDEO
		}

		public enum SUBTITLE_TYPE
		{
			EMBEDDED 		= (1<<0),
			EXTERNAL 		= (1<<1)
		}

		private enum SubtitleStage
		{
			Extract,
			Convert
		}

		#endregion

		#region Track, Segment

		public class Track
		{
			public enum TrackType
			{
				VIDEO,
				EXTERNAL_SUBTITLE
			}

			public TrackType trackType { get; set; }
			public List<Segment> segments { get; set; }
			public string lang { get; set; }

			public M3U8Data m3u8Data { get; set; }

			// Used when there are multiple source files with the same track number.
			public string fileSequenceIdentifier { get; set; }
		}

		public class Segment
		{
			public class OffsetAndRange
			{
				public double videoOffset { get; set; }
				public double startTime { get; set; }
				public double endTime { get; set; }
			}

			public enum FileType
			{
				VIDEO,
				EXTERNAL_SUBTITLE
			}

			public bool embeddedSubtitles { get; set; }
			public string subtitleSrc { get; set; }
			public string encryptedKey { get; set; }
			public FileType fileType { get; set; }
			public OffsetAndRange offsetAndRange { get; set; }
			public bool forceDeepScan { get; set; }
			public SubtitleProperties subtitleProperties { get; set; }
		}
		
		#endregion

		#region "Tracks"

		public class SubtitleArgs : EventArgs
		{
			public int iWindowNumber;
		}

		#endregion

		#endregion
	}

}
