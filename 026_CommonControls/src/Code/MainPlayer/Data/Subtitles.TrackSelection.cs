/*
 * Manages the player's subtitle and caption tracks: it registers decoded subtitles as tracks,
 * switches between live caption streams and subtitle viewer windows, and reads caption files
 * through the captions decoder. Every track lives in subtitleTrackDetailsList, and its position
 * there decides how it is shown. Entries below NumLiveEmbeddedTracks are live or embedded tracks
 * driven through axPlayerController.LiveSubtitlesFormat. Entries at or above it are external
 * tracks shown in the viewer window numbered index minus NumLiveEmbeddedTracks. ReadCaptions may
 * return null with an unresolved flag set, leaving the SCC frame rate or PAC code pages to be
 * passed in as overrides on a later call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Threading;
using System.Windows.Input;

using CommonControls.Code.MainPlayer.Diagnostics;
using AxIrisVideoPlayerLib;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using Captions_Decoder;
using static Captions_Decoder.ScenaristClosedCaption;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;

#region SubtitleViewers
namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : IXVELIO.Object.ObjectWithNotifyChanges
    {
        #region Properties

        /// <summary>
        /// The sub container.
        /// </summary>
        /// <param name="iSubtitleFormat">
        /// The i subtitle format.
        /// </param>
        /// <returns>
        /// The IViewer name of the window based on the subtitle format
        /// </returns>
        private AppDockPanel.PanelID? GetLiveCCCaptionsViewer(int iSubtitleFormat)
        {
            // Maps each live caption or subtitle stream value to its own terminal dock panel, so
            // CC1 to CC4, S1 to S6 and XDS each get a separate panel.
            switch (iSubtitleFormat)
            {
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream1:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowCC1;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream2:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowCC2;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream3:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowCC3;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream4:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowCC4;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream1:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS1;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream2:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS2;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream3:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS3;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream4:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS4;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream5:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS5;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.SubtitleStream6:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowS6;
                    }
                case (int)AppSettings.CaptionSettings.LiveCaptionStreams.xDSStream1:
                    {
                        return AppDockPanel.PanelID.CaptionsTerminalWindowXDS;
                    }
            }
            // Any stream value without a dedicated terminal panel, such as a teletext format,
            // falls through to null, so callers must handle a missing panel.
            return null;
        }

        /// <summary>
        /// String used to display source location string in context menu
        /// </summary>
        /// <returns></returns>
        private string GetSubtitleSrcFile(Dorvorio.SubtitleEdit.Logic.Subtitle subtitle)
        {
            // For an encrypted DCP no file part is shown. Otherwise only the file name in brackets
            // is returned, so "C:\subs\movie.srt" gives "[movie.srt]".
            if (subtitle.EncryptedDCP)
                return "";
            else
                return "[" + Path.GetFileName(subtitle.FileName2) + "]";
        }

        /// <summary>
        /// Adds a subtitle to the subtitle lists and the context menu
        /// - The first item added to the context menu is none = index 0; 
        /// - The second item is the first external/embedded Subtitle = index 1, 
        /// - scc, cea-non-embedded etc, external captions take the end of the list.
        /// - All Items will be hidden
        /// </summary>
        /// <param name="subtitle">
        /// The subtitle.
        /// </param>
        /// <returns>
        /// Returns the subtitle AST file: System.String
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Cannot add subtitle to context menu!
        /// </exception>
        public string AddSubtitle(Dorvorio.SubtitleEdit.Logic.Subtitle subtitle, ref int iTrackID, bool bVisible = true, bool bSelected = true)
        {
            string sASTFilename;

            // A null subtitle, a subtitle with no paragraphs, or a missing details list is
            // rejected with the exception below, and none of the lists are changed.
            if (subtitleTrackDetailsList != null && subtitle != null && subtitle.Paragraphs != null && subtitle.Paragraphs.Count > 0)
            {
                // subtitleNames _must_ index match with AST file id
                iTrackID = m_subtitlesList.Count;;

                // The track ID is the count taken before the add, so it equals the new subtitle's
                // position in m_subtitlesList and subtitleNames. With two subtitles already
                // loaded, the new one gets ID 2 and the name "Track 2 (<friendly name>) -
                // <language>".
                subtitleNames.Add("Track " + iTrackID + " (" + subtitle.FriendlyName2 + ")" + " - " + subtitle.Language);
                m_subtitlesList.Add(subtitle);                

                SubtitleTrackDetails subtitleTrackDetails = new SubtitleTrackDetails();

                string sTrackDescription;

                // A subtitle with an embedded track name gets "External - " prefixed to its
                // FriendlyName2. Note that this changes the stored subtitle object itself, not
                // just the text shown.
                if (subtitle.EmbeddedTrackName != null)
                {
                    subtitle.FriendlyName2 = "External" + " - " + subtitle.FriendlyName2;

                    // Split on '|' keeps the part before the first bar as the main name. "External
                    // - Italian (Italy) | ac3" yields "External - Italian (Italy) ", and a name
                    // without a bar stays whole.
                    string[] splitFriendlyName = subtitle.FriendlyName2.Split('|'); // in the format External - Italian (Italy) (6 Channels) | ac3 (5.1) (EN Dialogue Soft Subs Italian)

                    string mainFriendlyName = null;
                    if (splitFriendlyName != null && splitFriendlyName.Length > 1)
                    {
                        mainFriendlyName = splitFriendlyName[0];
                    }
                    else
                    {
                        mainFriendlyName = subtitle.FriendlyName2;
                    }

                    var sTrackDescriptionTemp = mainFriendlyName + " (Language : " + subtitle.Language + ") " + GetSubtitleSrcFile(subtitle);
                    // Only names that contain a bar get TrackName set here, to the full prefixed
                    // name, and then go through SetTrackName. In both cases the built description
                    // is stored in containsSubtype.
                    if (splitFriendlyName.Length > 1)
                    {
                        subtitleTrackDetails.TrackName = subtitle.FriendlyName2;
                        SetTrackName(subtitleTrackDetails);
                    }
                    
                    subtitleTrackDetails.containsSubtype = sTrackDescriptionTemp;                    
                }
                else
                {
                    sTrackDescription = subtitle.FriendlyName2 + " (Language : " + subtitle.Language + ") " + GetSubtitleSrcFile(subtitle);
                    subtitleTrackDetails.TrackName = sTrackDescription;
                }

                // set track type
                subtitleTrackDetails.TrackType = (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream1;
                // The new entry starts unselected and hidden. This lets the later toggle move it
                // to visible, and keeps SelectSubtitleTrack from returning early because the entry
                // already counts as selected.
                subtitleTrackDetails.Selected = false;
                subtitleTrackDetails.IsVisible = false;
                // UserDefinedMetadata and fullPath carry the subtitle's metadata and source file
                // name on the track entry.
                subtitleTrackDetails.UserDefinedMetadata = subtitle.userDefinedMetaData;

                subtitleTrackDetails.fullPath = subtitle.FileName2;

                // Appending puts the entry at the end of subtitleTrackDetailsList. Its index there
                // later decides whether it is treated as live or embedded, or mapped to a viewer
                // window.
                subtitleTrackDetailsList.Add(subtitleTrackDetails);

                // The AST file is created under its generated name and written with the track ID
                // before its path is handed to the player controller as a new subtitle track.
                sASTFilename = GenerateASTFileName();
                EnsurePathExists(sASTFilename);

                // write out ast file (useful to have during the viewing process)
                SubtitleConverter.Converters.ASTFileWriter astFileWriter = new SubtitleConverter.Converters.ASTFileWriter(sASTFilename);
                astFileWriter.ConvertToAST(subtitle, iTrackID, false);

                axPlayerController.AddSubtitleTrack(sASTFilename);

                if (bVisible)
                {
                    // Both calls return a viewer number or -1. When both flags are set,
                    // subtitleNumber keeps the value returned by the selection.
                    subtitleNumber = ToggleSubtitleViewerWindow(subtitleTrackDetails);
                }
                if (bSelected)
                {
                    subtitleNumber = SelectSubtitleTrack(subtitleTrackDetails);
                }

                // notify AXPlayerController that subtitle metadata is changed
                axPlayerController.ChangedSubtitleTrackDetailsList();

                // The player is told that the track metadata changed before language detection
                // runs over the updated lists.
                DetectSubtitleLanguage();

                return sASTFilename;
            }

            else
            {
                throw new InvalidOperationException("Cannot add subtitle to context menu!");
            }
        }

        /// <summary>
        /// The toggle subtitle viewer window.
        /// </summary>
        /// <param name="subtitleTrackDetails">
        /// The subtitle track details.
        /// </param>
        /// <returns>
        /// The subtitle viewer track number
        /// </returns>
        public int ToggleSubtitleViewerWindow(SubtitleTrackDetails subtitleTrackDetails)
        {
            // With the subtitle viewers feature off, nothing is toggled and -1 is returned.
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SubtitleViewers))
                return -1;

            bool bPrevVisibilityValue = subtitleTrackDetails.IsVisible;
            // The entry is looked up with ==. A track that is not in the list leaves its
            // visibility unchanged and returns -1.
            int iIndex = subtitleTrackDetailsList.FindIndex(
                delegate (SubtitleTrackDetails a)
                {
                    return a == subtitleTrackDetails;
                });

            if (iIndex > -1)
            {
                if (subtitleTrackDetails.IsVisible == true)
                    HideSubtitleViewerWindow(iIndex);
                else
                    ShowSubtitleViewerWindow(iIndex);

                // The flag is flipped from the value saved before the window call, so it always
                // ends opposite to what it was on entry.
                subtitleTrackDetails.IsVisible = !bPrevVisibilityValue;

                // Gives the viewer number, not the list index. With 3 live or embedded tracks,
                // list index 5 returns viewer 2.
                return (iIndex - NumLiveEmbeddedTracks);
            }

            return -1;
        }

        /// <summary>
        /// This suggests to the IA which selection index to select for non-treminal AXCaption.
        /// For example, each signlanguage INSTANCE can open and have its own selection
        /// </summary>
        /// <param name="iIndex">AXCaption selection index</param>
        /// <param name="iViewerNumber">SubtitleViewer index</param>
        public void IASelectSubtitleIndexForSubtitleViewer(int iIndex, int iViewerNumber)
        {
            // Viewer numbers outside iSubtitlesIndex are ignored, and the stored selections stay
            // as they were.
            if (iViewerNumber < iSubtitlesIndex.Length && iViewerNumber >= 0)
            {
                iSubtitlesIndex[iViewerNumber] = iIndex;
            }
        }

        /// <summary>
        /// Returns which subtitle selection to start with for non-treminal AXCaption.
        /// </summary>
        /// <param name="iViewerNumber">SubtitleViewer index</param>
        public int IAGetSubtitleIndexForSubtitleViewer(int iViewerNumber)
        {
            // An out-of-range viewer number gets selection 0 instead of an exception.
            if (iViewerNumber < iSubtitlesIndex.Length && iViewerNumber >= 0)
                return iSubtitlesIndex[iViewerNumber];
            else
                return 0;
        }

        public void SelectLiveSubtitleFormatByUser(int iSubtitleType)
        {
            // This is the user-driven entry point: the same format change also saves the last
            // selected live caption track.
            SelectLiveSubtitleFormat(iSubtitleType, true);
        }

        public void SelectLiveSubtitleFormat(int iSubtitleType, bool setByUser = false)
        {
            // The format is set first, then the property change is raised, so listeners read the
            // new value. The last selected track is saved only when the change came from the user.
            axPlayerController.LiveSubtitlesFormat = iSubtitleType;

            axPlayerController.OnPropertyChanged("LiveSubtitlesFormat");

            if (setByUser)
                axPlayerController.SaveLastSelectedLiveCaptionTrack();
        }

        /// <summary>
        /// The select subtitle track.
        /// </summary>
        /// <param name="subtitleTrackDetails">
        /// The subtitle track details. If null, then no track will be loaded (=none)
        /// </param>
        /// <returns>
        /// subtitle native index. returns -1 if there is exception
        /// </returns>
        public int SelectSubtitleTrack(SubtitleTrackDetails subtitleTrackDetails)
        {
            // A null entry, or one already selected, returns -1 and changes nothing.
            if (subtitleTrackDetails == null || subtitleTrackDetails.Selected)
                return -1;
            else
            {
                // set new subtitle
                CheckSubtitleTrack(subtitleTrackDetails);

                // find the index of current subtitle track
                int iIndex = subtitleTrackDetailsList.FindIndex(
                    delegate (SubtitleTrackDetails a)
                    {
                        return a == subtitleTrackDetails;
                    });

                // turn off captions
                if (iIndex >= NumLiveEmbeddedTracks || subtitleTrackDetails.TrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.DefaultSubtitleFormat)
                {
                    if (axPlayerController.LiveSubtitlesFormat > (int)AppSettings.CaptionSettings.LiveCaptionStreams.NoCaptionsFormat)
                        m_iPrevLiveSubtitleTrack = axPlayerController.LiveSubtitlesFormat;

                    SelectLiveSubtitleFormat((int)AppSettings.CaptionSettings.LiveCaptionStreams.NoCaptionsFormat);
                }
                // even if captions are turned off, we should still deactivate previous subtitle viewers window
                if (iIndex < NumLiveEmbeddedTracks || subtitleTrackDetails.TrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.DefaultSubtitleFormat)
                {
                    if (axPlayerController.subtitles != null)
                    {
                        // inactive all subtitle viewer windows
                        for (int i = 0; i < subtitleWindowList.Count; i++)
                        {
                            AppDockPanel appDockPanel = subtitleWindowList[i];
                            if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(CommonControls.Controls.MainPlayer.Dialog.Subtitles.SubtitlesViewer))
                            {
                                var subtitleViewer = (SubtitlesViewer)appDockPanel.attachedFrameworkElement;
                                // The viewer is a UI element, so its menu is changed through the
                                // application dispatcher rather than directly on the calling
                                // thread.
                                Application.Current.Dispatcher.Invoke(() => { subtitleViewer.EnableActiveMenu(true); });
                            }
                        }

                        axPlayerController.subtitles.currentActiveWindow = -1;
                    }
                }

                // subtitle viewers exists and visible viewer exists
                if (subtitleTrackDetails.TrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.DefaultSubtitleFormat)
                {
                    // A default-format track is played through the player's own subtitle track at
                    // its list index, and no viewer number is returned.
                    axPlayerController.SubtitleTrack = iIndex;

                    return -1;
                }

                // then subtitle track is display through subtitle viewer
                if (iIndex >= NumLiveEmbeddedTracks)
                {
                    // select corresponding subtitle viewer
                    axPlayerController.subtitles.currentActiveWindow = iIndex - NumLiveEmbeddedTracks;

                    // show subtitle viewer
                    if (axPlayerController.subtitleViewerManager.SubtitleViewersEnabled && FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SubtitleViewers))
                    {
                        // The window is shown on the UI thread and the entry is marked visible
                        // only when viewers are enabled in both the viewer manager and the feature
                        // manager.
                        Application.Current.Dispatcher.Invoke(() => { ShowSubtitleViewerWindow(iIndex, true); });

                        subtitleTrackDetails.IsVisible = true;
                    }
                    // The active window index is checked against subtitleWindowList before the
                    // highlight is applied, so a viewer number without a window is skipped.
                    if (axPlayerController.subtitles.currentActiveWindow != -1 && // -1 means no subtitle viewer
                        axPlayerController.subtitles.currentActiveWindow < subtitleWindowList.Count) // sanity check index into list
                    {
                        // select border
                        AppDockPanel appDockPanel = subtitleWindowList[axPlayerController.subtitles.currentActiveWindow];
                        if (appDockPanel != null && appDockPanel.attachedFrameworkElement.GetType() == typeof(CommonControls.Controls.MainPlayer.Dialog.Subtitles.SubtitlesViewer))
                        {
                            ((SubtitlesViewer)appDockPanel.attachedFrameworkElement).SetActive();
                        }
                    }
                    return (iIndex - NumLiveEmbeddedTracks);
                }

            }
            // or activate live subtitles track when it has special caption types
            if ((CurrentLiveSubtitleTrackType > 2) &&
                (CurrentLiveSubtitleTrackType < 5)
                && (axPlayerController.LiveSubtitlesFormat > (int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream4))
            {
                SelectLiveSubtitleFormat((int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream1);
            }
            else if (CurrentLiveSubtitleTrackType <= 5)
            {
                SelectLiveSubtitleFormat((int)AppSettings.CaptionSettings.LiveCaptionStreams.CaptionsStream1);
            }
            else if ((CurrentLiveSubtitleTrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.TeletextHearingImpaired) ||
                    (CurrentLiveSubtitleTrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.TeletextSubtitles))
            {
                SelectLiveSubtitleFormat((int)AppSettings.CaptionSettings.LiveCaptionStreams.Teletext);
            }
            else if (CurrentLiveSubtitleTrackType == 8)
            {
                SelectLiveSubtitleFormat((int)AppSettings.CaptionSettings.LiveCaptionStreams.MHEG5Subtitles);
            }
            else if (axPlayerController.LiveSubtitlesFormat == (int)AppSettings.CaptionSettings.LiveCaptionStreams.NoCaptionsFormat)
            {
                SelectLiveSubtitleFormat(m_iPrevLiveSubtitleTrack);
            }

            // Live selections always return -1, since they have no viewer number.
            return -1;
        }

        /// <summary>
        /// The uncheck subtitle track.
        /// </summary>
        /// <param name="subtitleTrackDetails">
        /// The subtitle track details.
        /// </param>
        private void UncheckSubtitleTrack(SubtitleTrackDetails subtitleTrackDetails)
        {
            int iIndex = subtitleTrackDetailsList.FindIndex(
                delegate (SubtitleTrackDetails a)
                {
                    return a == subtitleTrackDetails;
                });

            // Nothing is unchecked when viewers are disabled or when the entry is live or
            // embedded, so those tracks keep their Selected flag.
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SubtitleViewers))
                return;

            if (iIndex < NumLiveEmbeddedTracks)
                return;

            subtitleTrackDetails.Selected = false;

            // Only external tracks reach here, so the index passed on maps to a subtitle viewer
            // window.
            HideSubtitleViewerWindow(iIndex);
        }

        /// <summary>
        /// The check subtitle track.
        /// </summary>
        /// <param name="subtitleTrackDetails">
        /// The subtitle track details.
        /// </param>
        private void CheckSubtitleTrack(SubtitleTrackDetails subtitleTrackDetails)
        {
            // find index
            int iIndex = subtitleTrackDetailsList.FindIndex(
                delegate (SubtitleTrackDetails a)
                {
                    return a == subtitleTrackDetails;
                });

            // select menu
            if (subtitleTrackDetails.Selected)
                return;

            // Clearing every entry before setting this one keeps at most one entry selected.
            foreach (SubtitleTrackDetails details in subtitleTrackDetailsList)
            {
                details.Selected = false;
            }

            subtitleTrackDetails.Selected = true;

            // The list index is sent as the player's subtitle track. A track not in the list sends
            // -1.
            axPlayerController.SubtitleTrack = iIndex;

            if ((subtitleTrackDetails.TrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.TeletextHearingImpaired) ||
                (subtitleTrackDetails.TrackType == (int)AppSettings.CaptionSettings.LiveCaptionStreams.TeletextSubtitles))
            {
                if (foundTeletextPageNumbers != null)
                {
                    // Teletext pages are filtered to those tagged with this track's index or with
                    // -1, which applies to any track. The first match is selected. Without a
                    // match, the first default page is used, and if there is none the page is left
                    // as it is.
                    ObservableCollection<TeletextPageNumber> subtitleTrackTeletextPageNumbers = foundTeletextPageNumbers
                        .Where(x => x.trackIndex == iIndex || x.trackIndex == -1).ToObservableCollection();

                    if (subtitleTrackTeletextPageNumbers != null && subtitleTrackTeletextPageNumbers.Count > 0)
                    {
                        //select first subtitle
                        SelectTeletextPage(subtitleTrackTeletextPageNumbers[0].PageNumber);
                    }
                    else if (defaultTeletextPageNumbers != null && defaultTeletextPageNumbers.Count > 0)
                    {
                        SelectTeletextPage(defaultTeletextPageNumbers[0].PageNumber);
                    }
                }
                else if (defaultTeletextPageNumbers != null && defaultTeletextPageNumbers.Count > 0)
                {
                    SelectTeletextPage(defaultTeletextPageNumbers[0].PageNumber);
                }
            }

            // The track type is recorded for every track, not only teletext ones, and
            // SelectSubtitleTrack uses it to pick the live format.
            CurrentLiveSubtitleTrackType = subtitleTrackDetails.TrackType;
        }


        /// <summary>
        /// Shows the checked subtitle
        /// </summary>
        /// <param name="iTrackNumber"></param>
        /// <param name="subtitleTrackDetails"></param>
        /// <returns>bool value indicating if nothing needs to be done</returns>
        private bool CheckSubtitleTrack2(int iTrackNumber, SubtitleTrackDetails subtitleTrackDetails)
        {
            // select menu
            if (subtitleTrackDetails.Selected)
                return true;

            // Does the same single-selection update as CheckSubtitleTrack, but with an explicit
            // track number and no teletext page handling. It returns true when the entry was
            // already selected, so the caller can stop.
            foreach (SubtitleTrackDetails details in subtitleTrackDetailsList)
            {
                details.Selected = false;
            }

            subtitleTrackDetails.Selected = true;

            axPlayerController.SubtitleTrack = iTrackNumber;


            CurrentLiveSubtitleTrackType = subtitleTrackDetails.TrackType;
            return false;
        }

        /// <summary>
        /// The check subtitle track.
        /// </summary>
        /// <param name="iTrackNumber">
        /// The i track number.
        /// </param>
        private void CheckSubtitleTrack(int iTrackNumber)
        {
            // Track numbers past the end of the list are ignored.
            if (iTrackNumber >= subtitleTrackDetailsList.Count)
                return;

            SubtitleTrackDetails subtitleTrackDetails = subtitleTrackDetailsList[iTrackNumber];

            // With viewers disabled, selection goes through CheckSubtitleTrack2 and stops if the
            // track was already selected. With viewers enabled, only this entry's Selected flag is
            // set, and other entries keep theirs.
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SubtitleViewers))
            {
                if (CheckSubtitleTrack2(iTrackNumber, subtitleTrackDetails))
                    return;
            }

            subtitleTrackDetails.Selected = true;

            // The viewer window is shown, and the entry marked visible, only when the viewer
            // manager has viewers enabled.
            if (axPlayerController.subtitleViewerManager.SubtitleViewersEnabled)
            {
                subtitleTrackDetails.IsVisible = true;
                ShowSubtitleViewerWindow(iTrackNumber, true);
            }
        }

        public SCCFrameRateData SCCFrameRateSelectorFunction(double dblVideoFrameRate, bool bVideoIsDropFrame, string sFilename)
        {
            string sTmpFilenameScc = sFilename.Trim();
            // Only file names ending in ".scc", ignoring case and surrounding spaces, are handled.
            // Any other file returns null.
            if (sTmpFilenameScc.ToLower().EndsWith(".scc"))
            {
                // When the override setting is off, no dialog is shown: the SCC is read at the
                // NTSC 30 rate with the video's drop-frame flag.
                if (AppSettingsManager.Instance.data.subtitle.overrideSCCFrameRate == false)
                {
                    SCCFrameRateData sccFrameRateData = new SCCFrameRateData();
                    sccFrameRateData.SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30;
                    sccFrameRateData.dropFrame = bVideoIsDropFrame;

                    return sccFrameRateData;
                }
                else
                {
                    bool b23_98tc = false;
                    bool bDropFrameTC = false;
                    // The SCC file's timecode is inspected, which also reports whether it uses a
                    // 23.98 timecode (b23_98tc) and drop-frame timecode (bDropFrameTC).
                    bool bDropFrameTCIfNeeded_23_98_Video = ScenaristClosedCaption.CheckFor2997TimeCode(sTmpFilenameScc, ref b23_98tc, ref bDropFrameTC);

                    // The rate is truncated after multiplying by 100. So 29.97002997 gives 2997
                    // and is true, while 23.976 gives 2397 and is false.
                    bool b23_98 = ((int)(dblVideoFrameRate * 100) == 2997);

                    // treat 29.97DF as DF TC
                    if (bDropFrameTC == true)
                        bDropFrameTCIfNeeded_23_98_Video = true;

                    // This is true when the video's drop-frame flag matches the SCC's, for example
                    // both drop-frame or both non-drop-frame.
                    bool bVideoDropFrameType = (bVideoIsDropFrame == bDropFrameTC);

                    SCCFrameRateData sccFrameRateData;
                    // A 29.97 video with SCC timecode that needs drop-frame and matching flags, or
                    // any 23.98 SCC timecode, is accepted without asking. Only SCCFrameRate is set
                    // on the result.
                    if (b23_98 && bDropFrameTCIfNeeded_23_98_Video && bVideoDropFrameType || b23_98tc)
                    {
                        sccFrameRateData = new SCCFrameRateData();
                        sccFrameRateData.SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30;
                    }
                    else
                    {
                        SCCFrameRateSelector sccFrameRateSelector = null;
                        string sMessage = "";
                        bool bShowVideoDFNDF = true;

                        // A 29.97 video whose drop-frame flag differs from the SCC's gets a
                        // message naming the mismatch and hides the video DF/NDF option. Every
                        // other case gets the "not 29.97" message.
                        if (b23_98 && bDropFrameTCIfNeeded_23_98_Video && !bVideoDropFrameType)
                        {
                            if (bVideoIsDropFrame)
                                sMessage = CommonControls.resources.Strings.VideoIsDF_SCCIsNDF;
                            else
                                sMessage = CommonControls.resources.Strings.VideoIsNDF_SCCIsDF;

                            bShowVideoDFNDF = false;
                        }
                        else
                            sMessage = CommonControls.resources.Strings.SCCNot2997;

                        sccFrameRateSelector = new SCCFrameRateSelector(sMessage, dblVideoFrameRate, bVideoIsDropFrame, bShowVideoDFNDF);

                        sccFrameRateSelector.Owner = axPlayerController.mainWindowAsOwner;
                        sccFrameRateSelector.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                        sccFrameRateSelector.SetFilename(sFilename);

                        var dialogResult = sccFrameRateSelector.ShowDialog();
                        // Closing or cancelling the dialog returns null, which the caller treats
                        // as "do not load this file".
                        if (dialogResult == null || dialogResult == false)
                            return null;

                        sccFrameRateData = sccFrameRateSelector.GetSelectedFrameRate();
                    }

                    return sccFrameRateData;
                }
            }
            else
                return null;
        }



        public CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages PACCodePageSelectorFunction(string sFilename)
        {
            // For a ".pac" file the dialog enables each code page selector only when its setting
            // is OnDemand, and shows the saved pages as defaults.
            if (sFilename.Trim().ToLower().EndsWith(".pac"))
            {
                var subtitle = AppSettingsManager.Instance.data.subtitle;

                PACCodePageSelector pacCodePageSelector = new PACCodePageSelector();
                pacCodePageSelector.EnablePacCodeSelectors(subtitle.pacSubtitleCodePage == AppSettings.Subtitle.PACSubtitleCodePage.OnDemand,
                    subtitle.pacSubtitleCodePage2 == AppSettings.Subtitle.PACSubtitleCodePage.OnDemand);
                pacCodePageSelector.SetDefaultCodePages(subtitle.pacSubtitleCodePage, subtitle.pacSubtitleCodePage2);

                pacCodePageSelector.Owner = axPlayerController.mainWindowAsOwner;
                pacCodePageSelector.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                pacCodePageSelector.SetFilename(sFilename);

                // The dialog result is not checked, so whatever GetPacCode reports after it closes
                // is returned.
                pacCodePageSelector.ShowDialog();

                return pacCodePageSelector.GetPacCode();
            }

            // Any non-PAC file gets code pages 0 and 0.
            return new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages
            {
                CodePage1 = 0,
                CodePage2 = 0
            };
        }

        public static double FrameRateStringToNumber(string sFrameRate)
        {
            if (sFrameRate != null)
            {
                switch (sFrameRate)
                {
                    // The two NTSC labels map to the exact rates 24000/1001 and 30000/1001, since
                    // parsing "23.98" would lose the fraction.
                    case "23.98":
                        return 23.976023976023978;  // all should be in driver : dblFrameRateNTSC_23_98;
                    case "29.97":
                        return 29.97002997002997;  // all should be in driver : dblFrameRateNTSC;
                    default:
                        // Other strings are parsed with the invariant culture, so "25" gives 25.0
                        // and "25.0" gives 25.0. Text that is not a number throws a
                        // FormatException.
                        return Convert.ToDouble(sFrameRate, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // A null string defaults to the 30000/1001 NTSC rate.
            return 29.97002997002997; // all should be in driver : dblFrameRateNTSC;
        }

        /// <summary>
        /// Reads the captions of the given file through the captions decoder.
        /// Returns null when the SCC frame rate or the PAC code pages still have to be resolved.
        /// </summary>
        /// <returns>
        /// The subtitle list
        /// </returns>
        public List<Dorvorio.SubtitleEdit.Logic.Subtitle> ReadCaptions(string sFilename, double dblVideoFrameRate, bool bVideoIsDropFrame,
            out bool bUnresolvedSCC, out bool bUnresolvedPAC, SCCFrameRateData OverrideFrameRate = null, int? OverridePACCode = null, int? OverridePACCode2 = null)
        {
            // Both unresolved flags start false, so a null return with neither flag set cannot
            // come from the checks below.
            bUnresolvedSCC = false;
            bUnresolvedPAC = false;
            string sTmpFilename = sFilename.Trim();
            // This check only runs when OverrideFrameRate is still null.
            if (AppSettingsManager.Instance.data.subtitle.overrideSCCFrameRate && OverrideFrameRate == null && sTmpFilename.ToLower().EndsWith(".scc"))
            {
                bool b23_98tc = false;
                bool bDropFrameTC = false;
                bool bDropFrameTCIfNeeded_23_98_Video = ScenaristClosedCaption.CheckFor2997TimeCode(sTmpFilename, ref b23_98tc, ref bDropFrameTC);
                // This check uses the stored fields m_dblVideoFrameRate and m_bVideoIsDropFrame,
                // not the dblVideoFrameRate and bVideoIsDropFrame parameters used in
                // SCCFrameRateSelectorFunction.
                bool b23_98 = (int)(m_dblVideoFrameRate * 100) == 2997;

                // treat 29.97DF as DF TC
                if (bDropFrameTC == true)
                    bDropFrameTCIfNeeded_23_98_Video = true;

                bool bVideoDropFrameType = m_bVideoIsDropFrame == bDropFrameTC;

                if (b23_98 && bDropFrameTCIfNeeded_23_98_Video && bVideoDropFrameType ||
                    b23_98tc)
                {
                    //no need to ask
                }
                else
                {
                    // Combinations that would need a choice from the user return null with
                    // bUnresolvedSCC set, leaving the frame rate to be passed in through
                    // OverrideFrameRate.
                    bUnresolvedSCC = true;
                    return null;
                }
            }
            // An SCC file that passed the check, or was read with the override setting off, gets
            // the NTSC 30 rate with the video's drop-frame flag as its override.
            if (OverrideFrameRate == null && sTmpFilename.ToLower().EndsWith(".scc"))
            {
                OverrideFrameRate = new SCCFrameRateData();
                OverrideFrameRate.SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30;
                OverrideFrameRate.dropFrame = bVideoIsDropFrame;
            }

            // A ".pac" file read without both code page overrides returns null with bUnresolvedPAC
            // set. So PAC files that go on to decoding always carry both overrides.
            if ((OverridePACCode == null) || (OverridePACCode2 == null))
            {
                if (sTmpFilename.ToLower().EndsWith(".pac"))
                {
                    bUnresolvedPAC = true;
                    return null;
                }
            }

            // Non-SCC files still pass a frame rate object to the decoder, set to the NTSC 30
            // rate.
            SCCFrameRateData sccFrameRateData = new SCCFrameRateData();
            sccFrameRateData.SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30;

            if (sTmpFilename.ToLower().EndsWith(".scc"))
            {
                if (OverrideFrameRate != null)
                {
                    sccFrameRateData = OverrideFrameRate;
                }
                else
                {
                    Cursor OldCursor = System.Windows.Input.Mouse.OverrideCursor;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    /// GUI
                    SCCFrameRateData sccFrameRateData2 = (axPlayerController.isGUIMode()) ?
                        SCCFrameRateSelectorFunction(dblVideoFrameRate, bVideoIsDropFrame, sFilename) : null;

                    System.Windows.Input.Mouse.OverrideCursor = OldCursor;

                    if (sccFrameRateData2 == null)
                    {
                        // return an empty list (just like the PAC reader)
                        //      when it has been selected for it not to be loaded, via the SCCFrameRateData window
                        return new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                    }
                    else
                    {
                        if (axPlayerController.isGUIMode() && sccFrameRateData2 != null)
                        {
                            sccFrameRateData = sccFrameRateData2;
                        }
                    }
                }
            }

            // The file being processed is logged as a file access before decoding starts.
            string sProcessingSubtitleFile = string.Format(CommonControls.resources.Strings.ProcessingSubtitleFile, sTmpFilename);

            Log.Instance.AddAccessToFile(sProcessingSubtitleFile);

            /// read in settings that are used by the Captions_Decoder library,
            ///     particularly the PAC codepage selector
            var settings = AppSettingsManager.Instance.data;
            // The code pages saved in the settings are the starting point, and they are replaced
            // by the overrides or the on-demand dialog below.
            int iPacCodePage = (int)settings.subtitle.pacSubtitleCodePage;
            int iPacCodePage2 = (int)settings.subtitle.pacSubtitleCodePage2;
            CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages pacCodePages = new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages
            {
                CodePage1 = iPacCodePage,
                CodePage2 = iPacCodePage2
            };
            // An explicit override replaces CodePage1, and CodePage2 when a second override is
            // given.
            if (OverridePACCode != null)
            {
                pacCodePages.CodePage1 = (int)OverridePACCode;
                if (OverridePACCode2 != null)
                    pacCodePages.CodePage2 = (int)OverridePACCode2;
            }
            else
                // allow changing only for on-demand, if either track is set for on-demand
                if ((iPacCodePage == (int)AppSettings.Subtitle.PACSubtitleCodePage.OnDemand) ||
                (iPacCodePage2 == (int)AppSettings.Subtitle.PACSubtitleCodePage.OnDemand))
            {
                Cursor OldCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = null;
                var pacCodes = (axPlayerController.isGUIMode()) ? PACCodePageSelectorFunction(sFilename) : null;
                System.Windows.Input.Mouse.OverrideCursor = OldCursor;

                pacCodePages = pacCodes;
            }
            // A null result from the on-demand step falls back to code pages 0 and 0, so the
            // decoder never gets null.
            if (pacCodePages == null)
            {
                pacCodePages = new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages
                {
                    CodePage1 = 0,
                    CodePage2 = 0
                };
            }

            // The MXF flag is taken from the untrimmed-then-trimmed file extension and passed to
            // the decoder.
            bool bIsMXF = false;
            if (sFilename.Trim().ToLower().EndsWith(".mxf"))
                bIsMXF = true;

            var sonFrameRate = GetSONFrameRate();
            // The temporary folder is created first because the decoder writes to its "\External"
            // subfolder. CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(m_sTempLocation);

            // The decoder is given the cached subtitle file, the source file, the chosen code
            // pages and SCC rate, the stored video frame rate and start offset, and the product
            // string with each double quote doubled. The minimum frame count for short SCC display
            // times is passed only when that report is enabled, and null otherwise.
            var captionsDecoder = new CaptionsDecoderLibrary.CaptionsDecoderLibrary(
                m_sCachedSubtitleFile, null, sFilename, m_sTempLocation + "\\External",
                false, false, false,
                pacCodePages, m_bIgnorePositioning, false,
                true,
                m_dblVideoFrameRate, bVideoIsDropFrame,
                m_lStartOffsetFrame,
                "", sccFrameRateData, sonFrameRate, null,
                false, 0, 0, false, bIsMXF,
                AXPlayerController.Instance(null, false, null).GenerateProductString().Replace("\"", "\"\""), settings.subtitle.reportSCCTextDisplayTimesTooShort ? settings.subtitle.minFramesWhereSCCTextDisplayTimesTooShort : (int?)null
            );

            void captionsDecoderProcess(CaptionsDecoderLibrary.CaptionsDecoderLibrary decoder)
            {
                decoder.ProcessSubtitles(AXPlayerController.Instance().isGUIMode());
            }
            // Decoding runs on a separate thread while this thread polls it every millisecond. The
            // method therefore blocks until decoding ends, and an exception thrown on the worker
            // thread is not caught here.
            var thread = new Thread(() => captionsDecoderProcess(captionsDecoder));
            thread.Start();
            while (thread.IsAlive)
                Thread.Sleep(1);

            // The list is read only after the worker thread has finished, so the decoder is not
            // touched while it is still processing.
            return captionsDecoder.GetSubtitlesList();
        }

        /// <summary>
        /// The set subtitle offsets.
        /// </summary>
        public void SetSubtitleOffsets()
        {
            // Copies the control timecode start and the subtitle start offset from the application
            // settings into subtitleSettings. The hour, minute, second and frame of the control
            // start are narrowed to short by a cast.
            var settings = AppSettingsManager.Instance.data;

            subtitleSettings.useCTCStartAsTCR = settings.playback.controlTimeCodeStart.useCTCStartAsTCR;
            subtitleSettings.controlTimeCodeStartHour = (short)settings.playback.controlTimeCodeStart.hour;
            subtitleSettings.controlTimeCodeStartMin = (short)settings.playback.controlTimeCodeStart.min;
            subtitleSettings.controlTimeCodeStartSec = (short)settings.playback.controlTimeCodeStart.sec;
            subtitleSettings.controlTimeCodeStartFrames = (short)settings.playback.controlTimeCodeStart.frame;
            subtitleSettings.SubtitleOffsetType = settings.subtitle.startOffsetType;
            subtitleSettings.NegativeSubtitleOffsetTimeCode = settings.subtitle.startOffsetTimecode.isNegative;
            subtitleSettings.SubtitleOffset = settings.subtitle.startOffset;
            subtitleSettings.SubtitleOffsetHours = settings.subtitle.startOffsetTimecode.hour;
            subtitleSettings.SubtitleOffsetMinutes = settings.subtitle.startOffsetTimecode.min;
            subtitleSettings.SubtitleOffsetSeconds = settings.subtitle.startOffsetTimecode.sec;
            subtitleSettings.SubtitleOffsetFrames = settings.subtitle.startOffsetTimecode.frame;
        }
        #endregion
    }
}
#endregion
