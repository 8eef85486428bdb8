/*
 * Manages the dockable subtitle viewer windows and the subtitle data shown in them. It copies
 * start-offset settings between subtitles, asset-package file sequences and logical track bases,
 * and merges or appends subtitle lists. It also validates edited STL paragraphs and builds each
 * window's title text. Track numbers are shared with the player controller: numbers below
 * NumLiveEmbeddedTracks are live embedded tracks that have no window, and higher numbers map to a
 * viewer window by subtracting that count. subtitleWindowList is padded with nulls to the length
 * of m_subtitlesList, and a null entry means that window is closed; the Hiding handler writes that
 * null back so the window can be reopened later.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using OxyPlot.Annotations;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using SubtitleConverter;
using Xceed.Wpf.AvalonDock.Layout;
using AppSettings = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using FileAttributes = System.IO.FileAttributes;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;


namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Set the Offset from file sequence identifier
        /// </summary>
		public void SetOffsetFromFileSequenceIdentifier(Subtitle subtitle, AssetPackage assetPackage) {

			// When no parameters can be generated for this subtitle, or the asset package reports
			// no start offset, the subtitle's existing offsetSettings are left untouched.
			GetSubtitleTrackParam fileSequencePropertyParams = GenerateFileSequencePropertyParams(subtitle);
			if (fileSequencePropertyParams != null) {
				var startOffset = assetPackage.getSubtitleStartOffsetFromFileSequencesProperties(subtitle.fileSequenceIdentifier, fileSequencePropertyParams);
				if (startOffset != null) {
					var offsetSettings = new Subtitle.OffsetSettings();
					// Maps the settings enum onto the subtitle's own enum; every value other than
					// Time becomes Timecode.
					offsetSettings.startOffsetType = (startOffset.offsetType == AppSettings.Subtitle.StartOffsetType.Time) ?  Subtitle.OffsetSettings.StartOffsetType.Time : Subtitle.OffsetSettings.StartOffsetType.Timecode;
					// negativeOffset is only ever set to true here, for example for an offset of
					// -500 ms; otherwise it keeps whatever value the freshly created settings
					// object starts with.
					if (startOffset.offsetInMilliseconds < 0) {
						offsetSettings.negativeOffset = true;
					}
					// The timecode parts are copied field by field into the new object's
					// startOffsetTimecode; with no timecode they keep their initial values.
					if (startOffset.offsetInTimecode != null) {
						offsetSettings.startOffsetTimecode.isNegative = startOffset.offsetInTimecode.isNegative;
						offsetSettings.startOffsetTimecode.hour = startOffset.offsetInTimecode.hour;
						offsetSettings.startOffsetTimecode.min = startOffset.offsetInTimecode.min;
						offsetSettings.startOffsetTimecode.sec = startOffset.offsetInTimecode.sec;
						offsetSettings.startOffsetTimecode.frame = startOffset.offsetInTimecode.frame;
					}
					offsetSettings.startOffset = startOffset.offsetInMilliseconds;
					// Replaces the whole settings object rather than editing the old one, so
					// earlier holders of the previous object do not see the change.
					subtitle.offsetSettings = offsetSettings;
				}
			}
		}

		/// <summary>
		/// Set the Offset from Logical Track-Base object
		/// </summary>
		private void SetOffsetFromLogicalTrackBase(SubtitleLogicalTrackBase logicalTrackbase, Subtitle.OffsetSettings startOffset) {
			// This is the inverse of GetOffsetFromLogicalTrackBase: each offset field is written
			// into the track base's subtitleStartOffset, and a non-Time type is stored as
			// Timecode.
			var              startOffsetRef = logicalTrackbase.subtitleStartOffset;
			startOffsetRef.offsetType           = startOffset.startOffsetType == Subtitle.OffsetSettings.StartOffsetType.Time ? AppSettings.Subtitle.StartOffsetType.Time : AppSettings.Subtitle.StartOffsetType.Timecode;
			startOffsetRef.offsetInMilliseconds = startOffset.startOffset;
			startOffsetRef.offsetInTimecode.isNegative = startOffset.startOffsetTimecode.isNegative;
			// The track base keeps the timecode parts as short, so each part is cast down on the
			// way in.
			startOffsetRef.offsetInTimecode.hour       = (short)startOffset.startOffsetTimecode.hour;
			startOffsetRef.offsetInTimecode.min        = (short)startOffset.startOffsetTimecode.min;
			startOffsetRef.offsetInTimecode.sec        = (short)startOffset.startOffsetTimecode.sec;
			startOffsetRef.offsetInTimecode.frame      = (short)startOffset.startOffsetTimecode.frame;

		}

		/// <summary>
        /// Get the Offset from Logical Track-Base object
        /// </summary>
        private Subtitle.OffsetSettings GetOffsetFromLogicalTrackBase(SubtitleLogicalTrackBase logicalTrackbase) {
	        var startOffset = logicalTrackbase.subtitleStartOffset;
	        // The nested initializer for startOffsetTimecode assigns fields on the timecode member
	        // the new object already holds; it does not construct a replacement.
	        return new Subtitle.OffsetSettings {
		        startOffsetType = (startOffset.offsetType == AppSettings.Subtitle.StartOffsetType.Time) ? Subtitle.OffsetSettings.StartOffsetType.Time : Subtitle.OffsetSettings.StartOffsetType.Timecode,
		        startOffset = startOffset.offsetInMilliseconds,
		        startOffsetTimecode = {
			        isNegative = startOffset.offsetInTimecode.isNegative,
			        hour       = startOffset.offsetInTimecode.hour,
			        min        = startOffset.offsetInTimecode.min,
			        sec        = startOffset.offsetInTimecode.sec,
			        frame      = startOffset.offsetInTimecode.frame
		        }
	        };
        }

		/// <summary>
        /// See if we have same named subtitle but in a different Segment
        /// </summary>
		private Subtitle FindSubtitle(List<Subtitle> subtitleList1, string sFriendlyName, int iSegmentNumber)
		{
			// The match ignores case by lower-casing both names, and it skips any subtitle in the
			// same segment. It returns the first match in list order, or null when the list is
			// null or nothing matches.
			Subtitle subtitleMatch = null;
			if (subtitleList1 != null) {
				foreach(Subtitle subtitle in subtitleList1) {
					if (sFriendlyName.ToLower() == subtitle.FriendlyName2.ToLower() && subtitle.SegmentNumber != iSegmentNumber) {
						subtitleMatch = subtitle;
						break;
					}
				}
			}
			return subtitleMatch;
		}

		/// <summary>
		/// Append the subtitles from one to the other and sort them into time order
		/// </summary>
		private void AppendSubtitles(Subtitle src, Subtitle dest, bool bMarkAsMerged) {
			// If either subtitle or either paragraph list is null, the call changes nothing.
			if (src != null && dest != null && src.Paragraphs != null && dest.Paragraphs != null) {
				foreach(Paragraph p in src.Paragraphs)
				{
					// A paragraph counts as a duplicate when its start (StartTC in timecode mode,
					// otherwise StartTime in milliseconds) and its text both equal those of an
					// existing paragraph; duplicates are skipped.
					if (dest.UseTimeCode) {
						if (dest.Paragraphs.Find(x => x.StartTC == p.StartTC && x.Text == p.Text) != null) {
							continue;

						}
					} else {
						if (dest.Paragraphs.Find(x => x.StartTime.TotalMilliseconds == p.StartTime.TotalMilliseconds && x.Text == p.Text) != null) {
							continue;
						}
					}
					// A new Paragraph is built from p rather than adding p itself to the
					// destination list.
					Paragraph newPara = new Paragraph(p);
					if (bMarkAsMerged) {
						// ForcedSubtitle is reused here as the marker for paragraphs that came
						// from a merge.
						newPara.ForcedSubtitle = true;
					}
					dest.Paragraphs.Add(newPara);
				}
				if (dest.UseTimeCode) {
					dest.Paragraphs.Sort((x, y) => x.StartTC.CompareTo(y.StartTC)); // Sort by StartTC
				} else {
					// This compares the text forms of StartTime, so the order follows how those
					// strings compare.
					dest.Paragraphs.Sort((x, y) => x.StartTime.ToString().CompareTo(y.StartTime.ToString())); // Sort by StartTime
					// Now search through and adjust the EndTime if necessary
					for(int i = 0; i < dest.Paragraphs.Count; i++) {
						// Trims any paragraph that runs past the start of the next one, so none
						// overlap: if one paragraph ends at 00:00:05 and the next starts at
						// 00:00:04, the first now ends at 00:00:04. The last paragraph has no
						// successor and is never changed.
						if (i < dest.Paragraphs.Count - 1 && dest.Paragraphs[i].EndTime.ToString().CompareTo(dest.Paragraphs[i + 1].StartTime.ToString()) > 0) {
							dest.Paragraphs[i].EndTime = dest.Paragraphs[i + 1].StartTime;
						}
					}
				}
			}
		}

		/// <summary>
		/// Merge one subtitle list into another - same Friendly Name in a different segment means
		///    we want to merge the two instances, otherwise we append the subtitle to the
		///    existing list.
		/// </summary>
		private void MergeSubtitleLists(List<Subtitle> subtitleList1, List<Subtitle> subtitleList2) {
			// For each incoming subtitle, a same-named subtitle from a different segment in the
			// first list receives its paragraphs, which are then re-sorted. Any other incoming
			// subtitle, including every embedded one, is added to the first list as a whole.
			// Unlike AppendSubtitles, this path does no duplicate check and no end-time trimming.
			// Subtitles added earlier in the loop can themselves be matched by later ones.
			foreach(Subtitle subtitle2 in subtitleList2) {
				Subtitle subtitle1 = FindSubtitle(subtitleList1, subtitle2.FriendlyName2, subtitle2.SegmentNumber);
				if (subtitle1 != null && subtitle2.EmbeddedTrackName == null /* We don't want to merge embedded subs */) {
					subtitle1.Paragraphs.AddRange(subtitle2.Paragraphs);
					// Sort the paragraphs into time order so they read nicely in the Subtitle Viewer
					if (subtitle1.UseTimeCode) {
						subtitle1.Paragraphs.Sort((x,y) => x.StartTC.CompareTo(y.StartTC)); // Sort by StartTC
					} else {
						subtitle1.Paragraphs.Sort((x,y) => x.StartTime.ToString().CompareTo(y.StartTime.ToString())); // Sort by StartTime
					}
				} else {
					subtitleList1.Add(subtitle2);
				}
			}
		}

        /// <summary>
        /// Check that the time out of each edited STL paragraph is not earlier than its time in
        /// and that its text does not exceed the maximum length.
        /// </summary>
        public bool ValidateEditedSTLSubtitles(Subtitle subtitles)
        {
            var iReturn = true;
            List<STLLine> listParagraphEdited = new List<STLLine>();

            // Sorted by TC In
            var sortedPara = subtitles.Paragraphs.OrderBy(o=> o.StartTC == null)
                .ThenBy(o => o.EndTC == null).ThenBy(o => o.StartTC).ThenBy(o => o.EndTC).ToList();

            var count = 1;
            foreach (var tempPara in sortedPara)
            {
                string sError="";
                // Timecodes are compared as strings, which works for fixed-width values: an in of
                // "00:00:10:00" with an out of "00:00:09:12" compares greater and fails.
                if (string.Compare(tempPara.StartTC, tempPara.EndTC) > 0)
                {
                    sError =  "The time out of " + tempPara.EndTC + " must not be earlier than the time in of " + tempPara.StartTC;
                    iReturn = false;
                }
                // The limit is the EBU STL maximum text length taken from SubtitleConverter.
                if (tempPara.Text.Length > SubtitleConverter.EBUSTL.MAX_TEXTLEN)
                {
                    // When a paragraph fails both checks, the two messages are joined by a blank
                    // line into one dialog.
                    if (sError != "")
                    {
                        sError += "\n\n";
                    }
                    sError += "The entered text '" + tempPara.Text + "' exceeds the maximum length of " +
                              SubtitleConverter.EBUSTL.MAX_TEXTLEN + " characters.";
                    iReturn = false;
                }
                // Checking stops at the first failing paragraph, so only one error dialog is shown
                // and the method returns false.
                if (!iReturn)
                {
                    ShowError(sError);
                    break;
                }

                count++;
            }
            return iReturn;
        }
        void ShowError(string sError)
        {
            // The dialog has no owner window and uses the product name as its caption.
            MessageBox.Show(null, sError, Config.ProductName);
        }

        /// <summary>
        /// Check the time offset that we should apply to the subtitles loaded for display
        /// in the Subtitle Viewer Window
        /// </summary>
        private string GetSubtitleOffset()
        {
			// Builds the offset text from the global application settings, not from any single
			// subtitle. In Time mode 250 becomes "Offset 250 ms".
			AppSettings appSettings = AppSettingsManager.Instance.data;
            if (appSettings.subtitle.startOffsetType == AppSettings.Subtitle.StartOffsetType.Time) {
                return "Offset " + appSettings.subtitle.startOffset + " ms";
            }
            else {
                var timecode = "+";
                if (appSettings.subtitle.startOffsetTimecode.isNegative) {
	                timecode = "-";
                }
                // Each part is padded to two digits, and the separator before the frames follows
                // the player's drop-frame state: a negative 0:0:5 frame 12 offset in drop-frame
                // gives "Offset -00:00:05;12".
                timecode += appSettings.subtitle.startOffsetTimecode.hour.ToString("D2") + ":" + appSettings.subtitle.startOffsetTimecode.min.ToString("D2") + ":" + appSettings.subtitle.startOffsetTimecode.sec.ToString("D2") + (axPlayerController.isDropFrame ? ';' : ':') + appSettings.subtitle.startOffsetTimecode.frame.ToString("D2");
                return "Offset " + timecode;
            }
        }

        /// <summary>
		/// Format the FriendlyName2
        /// </summary>
		private string FormatSubtitleTypeText(string sFriendlyNameUnformatted, string sLanguage) {
			string sType = "";
			// No language suffix is added when the language equals m_sNoLanguage. A non-empty
			// language yields " (Language: X) ", and a null or empty one yields the Unknown
			// suffix.
			if (sLanguage != m_sNoLanguage) {
				if (!sLanguage.IsNullOrEmpty(false)) {
					sType = " (Language: " + sLanguage + ") ";
				}
				else {
					if (sLanguage != m_sNoLanguage) {
						sType = " (Language: Unknown) ";   // Used when loading SCC that doesn't specify language in title
					}
				}
			}
			string sFriendlyName = "";
			if (sFriendlyNameUnformatted != null) {
				// Names of the form "number|description" become "Track number - description". Only
				// the first two pipe-separated parts are used, and a name without a pipe is kept
				// as is.
				string[] sSplit = sFriendlyNameUnformatted.Split('|');
				if (sSplit != null && sSplit.Length > 1) {
					// The description is cut to start at the first "cc", otherwise "service",
					// otherwise "xds", searching without regard to case: "1|Line21 CC1" becomes
					// "Track 1 - CC1".
					int iIndexOf = sSplit[1].ToLower().IndexOf("cc");
					if (iIndexOf <= -1) {
						iIndexOf = sSplit[1].ToLower().IndexOf("service");
						if (iIndexOf <= -1) {
							iIndexOf = sSplit[1].ToLower().IndexOf("xds");
						}
					}
					if (iIndexOf > -1) {
						sFriendlyName = "Track " + sSplit[0] + " - " + sSplit[1].Substring(iIndexOf);
					} else {
						sFriendlyName = "Track " + sSplit[0] + " - " + sSplit[1];
					}
				} else {
					sFriendlyName = sFriendlyNameUnformatted;
				}
			}
			// A trailing parenthesised part is removed from the name: "Track 1 - CC1 (English)"
			// becomes "Track 1 - CC1 " before the language suffix is appended.
			int iTypeIndex = sFriendlyName.LastIndexOf(')');
			int iLangIndex = sFriendlyName.LastIndexOf('(');
			if (iLangIndex > -1 && iTypeIndex > -1 && iLangIndex < iTypeIndex) {
				// Only when the language suffix equals m_sNoLanguage is it replaced by the text
				// found inside those parentheses.
				if (sType == m_sNoLanguage) {
					sType = sFriendlyName.Substring(iLangIndex + 1, iTypeIndex - iLangIndex - 1);
				}
				sFriendlyName = sFriendlyName.Substring(0, iLangIndex);
			}
			return sFriendlyName + sType;
		}

		/// <summary>
		/// A reset, an out-of-range index or a null subtitle gives the plain title of the viewers
		/// caption plus the 1-based window number. Otherwise the title also carries any user
		/// metadata text and the formatted subtitle name.
		/// </summary>
		private void SetTitle(int iWindowNumber, int iSubtitleIndex, MainDockingManager.AppDockPanel panel, bool bReset = false)
		{
			string title = null;
			if (bReset == false) {
				if (iWindowNumber < m_subtitlesList.Count && iSubtitleIndex < m_subtitlesList.Count && m_subtitlesList[iSubtitleIndex] != null) {
			        MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[iWindowNumber];
			        if (appDockPanel != null) {
				        SubtitlesViewer subtitleViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
				        Application.Current.Dispatcher.Invoke(() =>
				        {
					        // totalOffset is set synchronously on the UI thread. It is the
					        // subtitle's own offset settings converted with the player's frame
					        // rate and drop-frame flag, plus the offset the player derives from
					        // the subtitle's timecode.
					        subtitleViewer.totalOffset = m_subtitlesList[iSubtitleIndex].GetOffsetMSFromSettings(axPlayerController.FrameRate, axPlayerController.isDropFrame) + axPlayerController.GetOffsetFromTC(m_subtitlesList[iSubtitleIndex]);
				        });
			        }
					UserDefinedMetadata texasMetadata = null;
					if (m_subtitlesList[iSubtitleIndex].userDefinedMetaData != null) {
						// userDefinedMetaData holds JSON; when it is present, its display text
						// followed by a "  |   " separator is placed before the name.
						texasMetadata = JsonConvert.DeserializeObject<UserDefinedMetadata>(m_subtitlesList[iSubtitleIndex].userDefinedMetaData);
					}
					string sUserData = null;
					if (texasMetadata != null) {
						sUserData = texasMetadata.getMetadataDisplay() + "  |   ";
					}
					var sFriendlyName = FormatSubtitleTypeText(m_subtitlesList[iSubtitleIndex].FriendlyName2, m_subtitlesList[iSubtitleIndex].Language);
					title = CommonControls.resources.Strings.CaptionsAndSubtitleViewers +" " + (iWindowNumber + 1).ToString() +" - " + sUserData + sFriendlyName;
				}
				else {
					title = CommonControls.resources.Strings.CaptionsAndSubtitleViewers +" " + (iWindowNumber + 1).ToString();
				}
			} else {
				title = CommonControls.resources.Strings.CaptionsAndSubtitleViewers +" " + (iWindowNumber + 1).ToString();
			}
			// The title itself is applied asynchronously on the UI thread, so it may appear after
			// this method returns.
			Application.Current.Dispatcher.BeginInvoke((Action)(() => {
				panel.actualLayoutAnchorable.Title = title;		
			}));
		}

		/// <summary>
		/// Deselect all the live embedded subtitle tracks
		/// </summary>
		private void DeselectEmbeddedSubtitleContextMenus() {
	        // Live embedded tracks occupy the first NumLiveEmbeddedTracks entries of the track
	        // list, so only those entries are cleared.
	        for (int i = 0; i < subtitleTrackDetailsList.Count; i++) {
		        if (i < NumLiveEmbeddedTracks) {
			        subtitleTrackDetailsList[i].Selected = false; 
		        }
	        }
        }

		/// <summary>
		/// Like DeselectEmbeddedSubtitleContextMenus, but the entry at iExceptionSubtitleTrack
		/// keeps its selection.
		/// </summary>
		private void DeselectLiveSubtitleTracksExcept(int iExceptionSubtitleTrack)
		{
			for(int i = 0; i < subtitleTrackDetailsList.Count; i++)
			{
				if (i < NumLiveEmbeddedTracks && i != iExceptionSubtitleTrack) {
					subtitleTrackDetailsList[i].Selected = false;
				}
			}
		}

        /// <summary>
        /// Need to show the subtitle window either for Embedded (iTrackNumber doesn't map to SubtitleViewer)
        /// or showing a particular track's window
        /// </summary>
        public void ShowSubtitleViewerWindow(int iTrackNumber, bool bForceChange = false)
        {
	        // Nothing happens while the Subtitle feature is disabled.
	        if (!Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.Subtitle)) {
		        return;
	        }

	        // For an embedded track, every open viewer has its active-menu option re-enabled and
	        // no window stays active. The player's track is switched even when no window list
	        // exists yet.
	        if (iTrackNumber < NumLiveEmbeddedTracks) {
				// We clicked embedded track so need to close the subtitle windows
				if (subtitleWindowList != null) {
			        for (int i = 0; i < subtitleWindowList.Count; i++) {
				        MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[i];
				        if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(SubtitlesViewer)) {
					        SubtitlesViewer subtitleViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
					        subtitleViewer.EnableActiveMenu(true);
				        }
			        }

			        currentActiveWindow = -1;  // No longer have an active window
			        DeselectLiveSubtitleTracksExcept(iTrackNumber);
		        }

		        axPlayerController.SubtitleTrack = iTrackNumber;	// That automatically sets it active
	        }
	        else
	        {
		        // We clicked a window menu
		        int iActualWindowNumber = iTrackNumber - NumLiveEmbeddedTracks;
		        if (iActualWindowNumber >= 0 && iActualWindowNumber < m_subtitlesList.Count) {
			        // Pads the list with nulls so that every subtitle index has a slot, where null
			        // means the window is not open.
			        if (subtitleWindowList == null) {
				        subtitleWindowList = new List<MainDockingManager.AppDockPanel>();
				        for (int i = 0; i < m_subtitlesList.Count; i++) {
					        subtitleWindowList.Add(null);
				        }
			        }
			        else {
				        if (subtitleWindowList.Count < m_subtitlesList.Count) {
					        for (int i = subtitleWindowList.Count; i < m_subtitlesList.Count; i++) {
						        subtitleWindowList.Add(null);
					        }
				        }
			        }
			        
			        Application.Current.Dispatcher.Invoke(() =>
			        {
				        int  iActualSubtitleTrackNumber = iTrackNumber - NumLiveEmbeddedTracks;
				        // Only windows whose slot already holds a panel are handled; a null slot
				        // makes this call do nothing.
				        if (subtitleWindowList[iActualWindowNumber] != null) {
					        // A forced change repopulates and shows the window, makes it the
					        // active viewer, and switches the player to this track if it is not
					        // already selected.
					        if (bForceChange) {
						        MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[iActualWindowNumber];
						        if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(SubtitlesViewer)) {
							        SubtitlesViewer subtitleViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
							        PopulateSubtitleViewerWindow(iActualWindowNumber, iActualSubtitleTrackNumber);
							        dockingManager.ShowPanel(subtitleWindowList[iActualWindowNumber]);
							        if (subtitleViewer != null) {
								        subtitleViewer.SetActive();
								        if (axPlayerController.SubtitleTrack != iTrackNumber) {
									        axPlayerController.SubtitleTrack = iTrackNumber;
										}
							        }
						        }
						        
					        } else if (iActualWindowNumber < subtitleWindowList.Count && (SubtitlesViewer)subtitleWindowList[iActualWindowNumber].attachedFrameworkElement != null) {
								MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[iActualWindowNumber];
								if (appDockPanel != null) {
									// Removing the handler before adding it keeps exactly one
									// Hiding subscription however often the window is shown.
									appDockPanel.actualLayoutAnchorable.Hiding -= ActualLayoutAnchorable_Hiding;
									appDockPanel.actualLayoutAnchorable.Hiding += ActualLayoutAnchorable_Hiding;
									PopulateSubtitleViewerWindow(iActualWindowNumber, iActualSubtitleTrackNumber);
									dockingManager.ShowPanel(subtitleWindowList[iActualWindowNumber]);
								}
					        }
				        }
			        });
		        }
	        }
        }

		/// <summary>
		/// Loads the subtitle into the viewer, refreshes the title and offset, and records both the
		/// window number on the viewer and the subtitle index on the player controller.
		/// </summary>
		private void PopulateSubtitleViewerWindow(int iWindowNumber, int iSubtitleIndex)
		{
			SubtitlesViewer subtitlesViewer = (SubtitlesViewer)subtitleWindowList[iWindowNumber].attachedFrameworkElement;
			subtitlesViewer.SetSubtitles(m_subtitlesList[iSubtitleIndex], 0, true);
			SetTitle(iWindowNumber, iSubtitleIndex, subtitleWindowList[iWindowNumber], false);
			subtitlesViewer.windowNumber = iWindowNumber;
			axPlayerController.subtitles.subtitlesIndex = iSubtitleIndex;
		}
		private void UncheckEmbeddedSubtitles()
		{
			foreach(SubtitleTrackDetails subtitleTrackDetails in subtitleTrackDetailsList) {
				// Entries whose TrackType is 0 are deselected; null entries are skipped.
				if (subtitleTrackDetails != null && subtitleTrackDetails.TrackType == 0) { 
					subtitleTrackDetails.Selected = false;      // We may have to uncheck embedded if the last of the menu items gets disabled
				}
			}
		}

		/// <summary>
		/// When a viewer becomes active, every other open viewer re-enables its active-menu option
		/// while the active one disables it. The active window's track entry, at the window index
		/// plus NumLiveEmbeddedTracks, is then selected.
		/// </summary>
		private void subtitlesViewer_SetActiveEvent(object sender, SubtitlesViewer.SetActiveArgs e) {
			int count = subtitleWindowList.Count;
			for (int i = 0; i < count; i++) {
				MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[i];
				if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(SubtitlesViewer)) {
					SubtitlesViewer subtitlesViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
					subtitlesViewer.EnableActiveMenu(!(e.iActiveWindow == subtitlesViewer.windowNumber));
					if (e.iActiveWindow == subtitlesViewer.windowNumber) {
						int iTrackNumber = i + NumLiveEmbeddedTracks;
						if (iTrackNumber < subtitleTrackDetailsList.Count) {
							SelectSubtitleTrack(subtitleTrackDetailsList[iTrackNumber]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the panel's slot in the window list and offsets that slot by the first
		/// pre-processed track number. It returns null with iWindowIndex 0 when the panel is null
		/// or unknown, or when the track list is empty or too short.
		/// </summary>
		private SubtitleTrackDetails GetSubtitleTrackDetailsFromFromWindow(LayoutAnchorable window, out int iWindowIndex)
		{
			iWindowIndex = 0;
			if (window != null)
			{
				int iFirstSubtitleTrackNumber = GetFirstPreProcessedSubtitleTrackNumber();
				if (subtitleTrackDetailsList.Count > 0 && iFirstSubtitleTrackNumber > -1)
				{
			        int iIndex = subtitleWindowList.FindIndex(a=>a!=null && a.actualLayoutAnchorable == window);
			        if (iIndex > -1 && iFirstSubtitleTrackNumber + iIndex < subtitleTrackDetailsList.Count) {
				        SubtitleTrackDetails subtitleTrackDetails   = subtitleTrackDetailsList[iFirstSubtitleTrackNumber + iIndex];
				        iWindowIndex                                = iIndex;
				        return subtitleTrackDetails;
			        }
		        }
			}
			return null;
		}

		/// <summary>
		/// Make the panel visible or close it - other than when the application starts/finishes then the
		/// panel is available for the benefit of the AVDockingDE menu, it will be closed when closed and visible
		/// when visible. Therefore visibility is used with this code
		/// </summary>
		public void SetVisible(LayoutAnchorable panel, bool bVisible) {
			// When the panel is not tracked in the window list, its ContentId is used instead.
			// ShowSubtitleViewerWindow is called for both true and false, and its unforced path
			// only repopulates windows that are still open.
			if (panel != null)
			{
				if (subtitleTrackDetailsList.Count > 0)
				{
					SubtitleTrackDetails subtitleTrackDetails = GetSubtitleTrackDetailsFromFromWindow(panel, out int iWindowIndex);
					if (subtitleTrackDetails != null) {
						subtitleTrackDetails.IsVisible = bVisible;
						ShowSubtitleViewerWindow(iWindowIndex + NumLiveEmbeddedTracks, false);
						
					} else {
						string sContentId = ((LayoutContent)panel).ContentId;
						if (sContentId != null && sContentId.StartsWith("SubtitleViewer", StringComparison.Ordinal)) {
							try
							{
								// 14 is the length of the "SubtitleViewer" prefix, so
								// "SubtitleViewer3" gives 3 and track 3 plus
								// NumLiveEmbeddedTracks. Any parse failure is ignored and nothing
								// changes.
								int iIndex = int.Parse(sContentId.Substring(14));
								if (iIndex + NumLiveEmbeddedTracks < subtitleTrackDetailsList.Count) {
									subtitleTrackDetails = subtitleTrackDetailsList[iIndex + NumLiveEmbeddedTracks];
									subtitleTrackDetails.IsVisible = bVisible;
									ShowSubtitleViewerWindow(iIndex + NumLiveEmbeddedTracks, false);
								}
							} catch (Exception) {
							}
						}	
					}
				}
			}
		}

		/// <summary>
		/// Subtitle window has been closed - we need to reset the Windows array to allow the
		/// user to re-open the window
		/// </summary>
		private void ActualLayoutAnchorable_Hiding(object sender, CancelEventArgs e) {
			int     iIndex;
			// The hide is never cancelled. Clearing the slot makes later code treat the window as
			// closed so it can be opened again, and the track entry is marked not visible.
			SubtitleTrackDetails subtitleTrackDetails = GetSubtitleTrackDetailsFromFromWindow((LayoutAnchorable)sender, out iIndex);
			if (subtitleTrackDetails != null)
			{
				subtitleWindowList[iIndex] = null;
				subtitleTrackDetails.IsVisible = false;
			}
		}
		
		public event EventHandler<SubtitleArgs> SubtitleViewerClosedEvent;
		protected void OnSubtitleViewerClosed(SubtitleArgs args)
		{
			// The null-conditional call lets the event be raised when nobody has subscribed.
			SubtitleViewerClosedEvent?.Invoke(this, args);
		}

		/// <summary>
		/// Returns the number of windows open
		/// </summary>
		private int NumWindowsOpen() {
			// Counts slots that hold a panel, because a null slot is a closed window.
			int iCount = 0;
			for (int i = 0; i < subtitleWindowList.Count; i++) {
				if (subtitleWindowList[i] != null) {
					iCount++;
				}
			}
			return iCount;
		}
		
        /// <summary>
        /// Update the subtitle windows displayed since we have changed settings, frame-rate, dropframe etc
        /// </summary>
        public void UpdateSubtitleWindows()
        {
            // Rebuilding is left to the player controller, which is told that the subtitles have
            // changed.
            AXPlayerController.Instance(null, false, null).ChangedSubtitles();
        }

		/// <summary>
		/// Hide all the subtitle windows
		/// </summary>
		public void HideAllSubtitleWindows() {
			// The loop starts at NumLiveEmbeddedTracks because only those later tracks have viewer
			// windows.
			for (int i = NumLiveEmbeddedTracks; i < subtitleTrackDetailsList.Count; i++) {
				if (subtitleTrackDetailsList[i].IsVisible) {
					HideSubtitleViewerWindow(i);
				}
			}
		}

		public void ShowAllSubtitleWindows()
		{
			for (int i = NumLiveEmbeddedTracks; i < subtitleTrackDetailsList.Count; i++) {
				if (!subtitleTrackDetailsList[i].IsVisible) {
					ShowSubtitleViewerWindow(i, false);
				}
			}
		}

		public void HideSubtitleViewerWindow(int iTrackNumber)
		{
			// Embedded tracks have no viewer window, so there is nothing to hide.
			if (iTrackNumber < NumLiveEmbeddedTracks) {
				return;
			}
			int iWindowNumber = iTrackNumber - NumLiveEmbeddedTracks;
			if (subtitleWindowList != null && iWindowNumber >= 0 && iWindowNumber < subtitleWindowList.Count && subtitleWindowList != null)
			{
				MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[iWindowNumber];
				if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(SubtitlesViewer)) {
					dockingManager.HidePanel(appDockPanel);
				}	
			}
		}
		
		
		/// <summary>
		/// Set live-track #0 subtitles (if there is one) if current subtitles are pre-loaded.
		/// Used when closing a subtitle window from the MainPlayer to ensure the other subtitle
		/// window (if it exists) comes to the top
		/// </summary>
		private void SelectFirstLiveTrackSubtitlesIfPreLoadedSelected()
		{
			// Track 0 is below NumLiveEmbeddedTracks, so the forced show takes the embedded path:
			// it closes the active window state and switches the player to live track 0.
			if (subtitleTrackDetailsList.Count > 0 && NumLiveEmbeddedTracks > 0)
			{
				subtitleTrackDetailsList[0].Selected = true;
				ShowSubtitleViewerWindow(0, true);
			}
		}

		/// <summary>
		/// Return the index to the next subtitle window open (ignores embedded subtitle windows)
		/// </summary>
		private int? FindNextAvailableWindow(int iStartIndex) {
			// Scans forward from the slot after iStartIndex for an open window whose viewer holds
			// subtitles. With start 1 and slots 2 empty and 3 loaded, it returns 3, or null if
			// none qualifies.
			int iIndex = iStartIndex + 1;
			int? iResult = null;
			while (iIndex < subtitleWindowList.Count && iResult == null) {
				if (subtitleWindowList[iIndex] != null) {
					SubtitlesViewer subtitlesViewer = (SubtitlesViewer)subtitleWindowList[iIndex].attachedFrameworkElement;
					if (subtitlesViewer != null && subtitlesViewer.GetSubtitles() != null) {
						iResult = iIndex;
					}
				}
				iIndex++;
			}
			return iResult;
		}		
		
		/// <summary>
		/// Return the index to the previous subtitle window open (ignores embedded subtitle windows)
		/// </summary>
		private int? FindPrevAvailableWindow(int iStartIndex) {
			// This mirrors FindNextAvailableWindow, scanning backwards from the slot before
			// iStartIndex down to 0.
			int iIndex = iStartIndex -1;
			int? iResult = null;
			while (iIndex >= 0 && iResult == null) {
				if (subtitleWindowList[iIndex] != null) {
					SubtitlesViewer subtitlesViewer = (SubtitlesViewer)subtitleWindowList[iIndex].attachedFrameworkElement;
					if (subtitlesViewer != null && subtitlesViewer.GetSubtitles() != null) {
						iResult = iIndex;
					}
				}
				iIndex--;
			}
			return iResult;
		}

		/// <summary>
		/// Each open viewer is emptied on the UI thread and its title is reset to the plain
		/// numbered form. The slots keep their panels, so the windows stay open.
		/// </summary>
		public void ClearSubtitleWindows() {
			if (subtitleWindowList != null) {
				for (int i = 0; i < subtitleWindowList.Count; i++) {
					MainDockingManager.AppDockPanel appDockPanel = subtitleWindowList[i];
					if (appDockPanel != null) {
						if (appDockPanel.attachedFrameworkElement.GetType() == typeof(SubtitlesViewer)) {
							SubtitlesViewer subtitleViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
							Application.Current.Dispatcher.Invoke(() =>
							{
								subtitleViewer.SetSubtitles(null, 0, true);
							});	
						}
						SetTitle(i, i, subtitleWindowList[i], true);
					}
				}
			}
		}

    }
}
