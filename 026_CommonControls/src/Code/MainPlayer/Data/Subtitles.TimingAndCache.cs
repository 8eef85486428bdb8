/*
 * Keeps subtitle timing and the player's subtitle tracks in step with the application settings,
 * the asset package and the subtitle cache. When settings are applied, changed offsets or timecode
 * options lead to a full recalculation: each loaded subtitle gets a combined offset, and the
 * player is then told to refresh. Tracks are written into a temporary AST file by ASTFileWriter.
 * That file is either loaded into the player or copied into the subtitle cache, and is deleted
 * afterwards. Routed-command handlers select tracks and teletext pages in
 * subtitleTrackDetailsList, where live tracks take the first NumLiveEmbeddedTracks slots and
 * pre-processed tracks follow them. Other methods clip paragraphs to a segment's time range and
 * remove the temp folders listed in tempLocationList.
 */
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties;
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties;
using CaptionsDecoderLibrary;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Commands;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using CommonControls.resources;
using CommonControls;
using Newtonsoft.Json.Linq;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using SubtitleConverter;
using SubtitleConverter.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using static Dorvorio.SubtitleEdit.Logic.TimeCode;
using Paragraph = Dorvorio.SubtitleEdit.Logic.Paragraph;
using SubtitleCache = CaptionsDecoderLibrary.SubtitleCache;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Writes one subtitle's start-offset settings into the current asset package and asks the
        /// project manager to save the package. Nothing happens unless a project is open, an asset
        /// package is loaded and the subtitle has an entry in
        /// subtitleToFileSequencePropertiesParams.
        /// </summary>
        public void ApplyOffsetToAssetPackage(Subtitle subtitle)
        {
            if (axPlayerController.annotations.currentProject != null)
            {
                if (axPlayerController.currentAssetPackage != null)
                {
                    if (subtitleToFileSequencePropertiesParams.ContainsKey(subtitle))
                    {
                        GetSubtitleTrackParam getSubtitleTrackParam = subtitleToFileSequencePropertiesParams[subtitle];
                        if (getSubtitleTrackParam == null)
                        {
                            // A null entry in the map is rebuilt here for this call only; the
                            // rebuilt value is not stored back into the dictionary. If it still
                            // comes back null, nothing is written.
                            getSubtitleTrackParam = GenerateFileSequencePropertyParams(subtitle);
                        }
                        if(getSubtitleTrackParam != null)
                        {
                            AssetPackage.SubtitleStartOffset subtitleStartOffset = new AssetPackage.SubtitleStartOffset();

                            // Only OffsetMilliseconds maps to Time; every other start-offset type
                            // is stored as Timecode.
                            if (subtitle.offsetSettings.startOffsetType == Subtitle.OffsetSettings.StartOffsetType.OffsetMilliseconds)
                            {
                                subtitleStartOffset.offsetType = StartOffsetType.Time;
                            }
                            else
                            {
                                subtitleStartOffset.offsetType = StartOffsetType.Timecode;
                            }
                            // The package keeps the sign in the millisecond value itself, so a
                            // startOffset of 500 with negativeOffset set is stored as -500.
                            if (subtitle.offsetSettings.negativeOffset)
                            {
                                subtitleStartOffset.offsetInMilliseconds = -subtitle.offsetSettings.startOffset;
                            }
                            else
                            {
                                subtitleStartOffset.offsetInMilliseconds = subtitle.offsetSettings.startOffset;
                            }
                            // The timecode part is copied whenever the subtitle has one, even when
                            // the offset type is Time, so the package carries both forms.
                            if (subtitle.offsetSettings.startOffsetTimecode != null)
                            {
                                if (subtitleStartOffset.offsetInTimecode == null)
                                {
                                    subtitleStartOffset.offsetInTimecode = new StartOffsetTimeCode();
                                }
                                subtitleStartOffset.offsetInTimecode.isNegative = subtitle.offsetSettings.startOffsetTimecode.isNegative;
                                // Each timecode field is narrowed to short to fit
                                // StartOffsetTimeCode.
                                subtitleStartOffset.offsetInTimecode.hour = (short)subtitle.offsetSettings.startOffsetTimecode.hour;
                                subtitleStartOffset.offsetInTimecode.min = (short)subtitle.offsetSettings.startOffsetTimecode.min;
                                subtitleStartOffset.offsetInTimecode.sec = (short)subtitle.offsetSettings.startOffsetTimecode.sec;
                                subtitleStartOffset.offsetInTimecode.frame = (short)subtitle.offsetSettings.startOffsetTimecode.frame;
                            }
                            // The offset is written first and the save is fired afterwards, so the
                            // database save picks up the new offset.
                            axPlayerController.currentAssetPackage.setSubtitleStartOffsetFromFileSequencesProperties(subtitle.fileSequenceIdentifier, getSubtitleTrackParam, subtitleStartOffset);
                            AnnotationProjectManager.Instance.projectManager.FireSaveAssetsPackageChangesToDB();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates one subtitle's paragraph times from the given offset in milliseconds. With
        /// bResetTimes false, the only possible effect is clearing UseTimeCode on a converted
        /// subtitle.
        /// </summary>
        public void UpdateSubtitleOffsets(Subtitle subtitle, double dblOffset, bool bResetTimes = false)
        {
        	AppSettings appsettings = AppSettingsManager.Instance.data;
            if (bResetTimes)
            {
                foreach (Paragraph p in subtitle.Paragraphs)
                {
                    // Only paragraphs that carry both a start and an end timecode are zeroed.
                    // Their times are rebuilt from the timecodes by the conversion below, while
                    // paragraphs without timecodes keep their current times.
                    if (p.StartTC != null && p.EndTC != null)
                    {
                        p.StartTime = new TimeCode(TimeSpan.FromSeconds(0));
                        p.EndTime = new TimeCode(TimeSpan.FromSeconds(0));
                    }
                }
            }
            // When neither TCR nor CTC timecode display is enabled, a subtitle that was converted
            // to timecode goes back to time-based display.
            if (appsettings.subtitle.useTCRtimecode == false && appsettings.subtitle.useCTCtimecode == false)
            {
                if (subtitle.ConvertedToTimeCode)
                {
                    subtitle.UseTimeCode = false;
                }
            }
            if (bResetTimes)
            {
                ConvertSubtitleTCRToTime(subtitle);
                // The fourth argument is true unless the lower-cased FriendlyName2 equals "timed
                // text 1.0"; a null name also gives true. The last argument is true for every
                // subtitle that is not EBU STL.
                UpdateTimedSubtitlesWithOffset(subtitle, dblOffset, axPlayerController.FrameRate, subtitle.FriendlyName2?.ToLower() != "timed text 1.0", !subtitle.isEBUSTL);
            }
        }
        /// <summary>
        /// Recomputes offsets for every loaded subtitle behind a loading overlay, with playback
        /// paused for the duration.
        /// </summary>
        public void UpdateSubtitleOffsets(bool bResetTimes = false)
        {
            // The play state is saved before Pause so that playback can be resumed at the end.
            long playState = (long)axPlayerController.playState;
            axPlayerController.Pause();
            axPlayerController.options_ShowLoading = true;
            axPlayerController.options_LoadingText = Strings.RecalculateSubtitleTimes;
            System.Windows.Application.Current.DoEvents();
            if (axPlayerController.subtitles != null)
            {
                if(axPlayerController.subtitles.m_subtitlesList.Count > 0)
                {
                    foreach (Subtitle subtitle in axPlayerController.subtitles.m_subtitlesList)
                    {
                        // The total offset is the timecode-derived offset plus the offset from the
                        // subtitle's own settings. Both are in milliseconds and use the player's
                        // frame rate and drop-frame flag.
                        double dblOffset = axPlayerController.GetOffsetFromTC(subtitle);
                        dblOffset += subtitle.GetOffsetMSFromSettings(axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        UpdateSubtitleOffsets(subtitle, dblOffset, bResetTimes);
                    }
                }
            }
            // The controller refresh runs even when no subtitles are loaded.
            axPlayerController.UpdateSubtitleOffsets(true);
            if (FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.LiveSubtitleViewer))
            {
                UpdateSubtitleWindows();
            }
            axPlayerController.options_ShowLoading = false;
            // Playback resumes only when the saved state value was above 2.
            if(playState > 2)
            {
                axPlayerController.Play();
            }
        }
        /// <summary>
        /// Handles the controller's settings-applied event. It compares the cached subtitleSettings
        /// and the m_ fields with the new AppSettings and recalculates offsets only if something
        /// relevant changed.
        /// </summary>
        private void axPlayerController_AppSettingsApplied(object sender, EventArgs e)
        {
            bool bOffsetChanged = false;
        	AppSettings appsettings = AppSettingsManager.Instance.data;
            // A change of offset type counts as a change by itself. Otherwise only the values that
            // belong to the current type are compared: milliseconds for Time, and the full
            // timecode including its sign for any other type.
            if (subtitleSettings.SubtitleOffsetType != appsettings.subtitle.startOffsetType)
            {
                bOffsetChanged = true;
            }
            else if (appsettings.subtitle.startOffsetType == StartOffsetType.Time)
            {
                if (subtitleSettings.SubtitleOffset != appsettings.subtitle.startOffset)
                {
                    bOffsetChanged = true;
                }
            }
            else
            {
                if (subtitleSettings.SubtitleOffsetHours != appsettings.subtitle.startOffsetTimecode.hour ||
                    subtitleSettings.SubtitleOffsetMinutes != appsettings.subtitle.startOffsetTimecode.min ||
                    subtitleSettings.SubtitleOffsetSeconds != appsettings.subtitle.startOffsetTimecode.sec ||
                    subtitleSettings.SubtitleOffsetFrames != appsettings.subtitle.startOffsetTimecode.frame ||
                    subtitleSettings.NegativeSubtitleOffsetTimeCode != appsettings.subtitle.startOffsetTimecode.isNegative)
                {
                    bOffsetChanged = true;
                }
            }
            // The CTC start fields are compared only when useCTCStartAsTCR is unchanged, because a
            // change of that flag already forces the update.
            if (subtitleSettings.useCTCStartAsTCR != appsettings.playback.controlTimeCodeStart.useCTCStartAsTCR)
            {
                bOffsetChanged = true;
            }
            else
            {
                if (subtitleSettings.controlTimeCodeStartHour != appsettings.playback.controlTimeCodeStart.hour ||
                    subtitleSettings.controlTimeCodeStartMin != appsettings.playback.controlTimeCodeStart.min ||
                    subtitleSettings.controlTimeCodeStartSec != appsettings.playback.controlTimeCodeStart.sec ||
                    subtitleSettings.controlTimeCodeStartFrames != appsettings.playback.controlTimeCodeStart.frame)
                {
                    bOffsetChanged = true;
                }
            }
            // SetSubtitleOffsets runs before the m_ fields below are refreshed and before the
            // recalculation at the end.
            if (bOffsetChanged)
            {
                SetSubtitleOffsets();
            }
            bool bUseCTCChanged = false;
            // m_bUseCTC and m_bUseTCR keep the last values applied, so each toggle is seen exactly
            // once.
            if (m_bUseCTC != appsettings.subtitle.useCTCtimecode)
            {
                m_bUseCTC = appsettings.subtitle.useCTCtimecode;
                bUseCTCChanged = true;
            }
            bool bUseTCRChanged = false;
            if (m_bUseTCR != appsettings.subtitle.useTCRtimecode)
            {
                m_bUseTCR = appsettings.subtitle.useTCRtimecode;
                bUseTCRChanged = true;
            }
            // m_controlTimeCodeOffset is then pointed at the settings' controlTimeCodeStart
            // object, and later calls compare against it. A change in the CTC start is counted
            // like a CTC toggle.
            if (m_controlTimeCodeOffset.hour != appsettings.playback.controlTimeCodeStart.hour ||
                m_controlTimeCodeOffset.min != appsettings.playback.controlTimeCodeStart.min ||
                m_controlTimeCodeOffset.sec != appsettings.playback.controlTimeCodeStart.sec ||
                m_controlTimeCodeOffset.frame != appsettings.playback.controlTimeCodeStart.frame)
            {
                m_controlTimeCodeOffset = appsettings.playback.controlTimeCodeStart;
                bUseCTCChanged = true;
            }
            // A single recalculation covers any combination of changes, without resetting
            // paragraph times.
            if (bUseCTCChanged || bOffsetChanged || bUseTCRChanged)
            {
                UpdateSubtitleOffsets();
            }
        }
        /// <summary>
        /// Builds a bit set of the settings that change decoded output: deepScan sets bit 1 and
        /// showHiddenSubtitle sets bit 2, so both together give 3. The result is passed to
        /// SubtitleCache with the file name, which keeps cached files made under different settings
        /// apart.
        /// </summary>
        private int GetCachedVersion()
        {
        	AppSettings settings = AppSettingsManager.Instance.data;
            int iCachedVersionFlags = 0;
            if (settings.subtitle.deepScan == true)
            {
                iCachedVersionFlags |= 1;
            }
            if (settings.subtitle.showHiddenSubtitle == true)
            {
                iCachedVersionFlags |= 2;
            }
            return iCachedVersionFlags;
        }
        /// <summary>
        /// Creates the folder of the given file if it is missing. Any exception is caught and
        /// ignored, so callers carry on even if creation failed.
        /// </summary>
        private void EnsurePathExists(string sASTFilename)
        {
            try
            {
                string sLocation = System.IO.Path.GetDirectoryName(sASTFilename);
                if (!System.IO.Directory.Exists(sLocation))
                {
                    System.IO.Directory.CreateDirectory(sLocation);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes the loaded tracks to a temporary AST file, copies it into the subtitle cache when
        /// caching is enabled, and deletes the temporary file at the end.
        /// </summary>
        public void CreateCachedASTFile(string sVideoFile)
        {
        	AppSettings settings = AppSettingsManager.Instance.data;
            string sASTFilename = GenerateASTFileName();
            EnsurePathExists(sASTFilename);
            ASTFileWriter astWriter = new ASTFileWriter(sASTFilename);
            // With no subtitles loaded, an AST with no track (null subtitle, index 1) is written
            // and cached only if the cache holds no file for this video and flag set yet. This
            // records an empty result.
            if (m_subtitlesList.Count == 0)
            {
                if (settings.subtitle.subtitleCache.enabled)
                {
                    string sSubtitleCacheLocation = settings.subtitle.subtitleCache.storageFolder;
                    int iCachedVersionFlags = GetCachedVersion();
                    // The cache name is stored in m_sCachedSubtitleFile even when the file already
                    // exists, and the later branch checks that field.
                    m_sCachedSubtitleFile = SubtitleCache.ConvertFileNameToSubtitleCacheFormat(sSubtitleCacheLocation, sVideoFile, iCachedVersionFlags, "ast");
                    if (m_sCachedSubtitleFile != null)
                    {
                        if (SubtitleCache.FileExistsInSubtitleCache(sSubtitleCacheLocation, sVideoFile, iCachedVersionFlags, "ast") == null)
                        {
                            astWriter.ConvertToAST(null, 1, false);
                            try
                            {
                                // A failed copy is ignored here and is not retried.
                                System.IO.File.Copy(sASTFilename, m_sCachedSubtitleFile, true);
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                }
            }
            else
            {
                // get the version of the cache
                int iCachedVersion = GetCachedVersion();

                // The loop counter runs from NumLiveEmbeddedTracks, but the list index removes
                // that offset again. With 2 live tracks and 3 subtitles, the counter goes 2, 3, 4
                // and the index goes 0, 1, 2.
                for (int iTrackCount = NumLiveEmbeddedTracks; iTrackCount < m_subtitlesList.Count + NumLiveEmbeddedTracks; iTrackCount++)
                {
                    int subtitleTrackIndex = iTrackCount - NumLiveEmbeddedTracks;
                    astWriter.ConvertToAST(m_subtitlesList[subtitleTrackIndex], subtitleTrackIndex, false);

                    if (m_subtitlesList[subtitleTrackIndex].IsEmbedded)
                    {
                        // The copy is made at the last embedded track of a run, that is, when the
                        // next track is not embedded or when this is the final track. The AST
                        // copied at that point holds the tracks written so far.
                        if ((subtitleTrackIndex < m_subtitlesList.Count-1 && !m_subtitlesList[subtitleTrackIndex + 1].IsEmbedded) || subtitleTrackIndex == m_subtitlesList.Count - 1)
                        {
                            // Once m_sCachedSubtitleFile is set, which also happens in the
                            // empty-list branch, no further copy is made for that value.
                            if (m_sCachedSubtitleFile == null)
                            {
                                if (sVideoFile != null)
                                {
                                    if (settings.subtitle.subtitleCache.enabled)
                                    {
                                        string sSubtitleCacheLocation = settings.subtitle.subtitleCache.storageFolder;
                                        if (sSubtitleCacheLocation != null)
                                        {
                                            if (sSubtitleCacheLocation != "")
                                            {
                                                bool bDone = false;
                                                // The copy is retried until it succeeds or the user
                                                // declines. A null cache name ends the loop without
                                                // copying.
                                                while (!bDone)
                                                {
                                                    try
                                                    {
                                                        m_sCachedSubtitleFile = SubtitleCache.ConvertFileNameToSubtitleCacheFormat(sSubtitleCacheLocation, sVideoFile, iCachedVersion, "ast");
                                                        if (m_sCachedSubtitleFile != null)
                                                        {
                                                            System.IO.File.Copy(sASTFilename, m_sCachedSubtitleFile, true);
                                                        }
                                                        bDone = true;
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                        // The prompt runs on the UI thread through
                                                        // Dispatcher.Invoke, which waits for it. bDone is
                                                        // therefore set before the loop checks it again.
                                                        // Outside GUI mode, a failure ends the loop at once.
                                                        System.Windows.Application.Current.Dispatcher.Invoke(delegate {
                                                            if (AXPlayerController.Instance().isGUIMode() == true)
                                                            {
                                                                if (System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, "The captions / subtitles cannot be written to the cache. You may need to free up some space in the captions / subtitles cache location. If you wish to resolve the issue manually and attempt a rewrite to the cache, then select Yes otherwise select No to continue.", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                                                {
                                                                    bDone = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bDone = true;
                                                            }
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            try
            {
                // The temporary AST is deleted on every path. Any error from the delete is
                // ignored.
                System.IO.File.Delete(sASTFilename);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns a unique path in m_sTempLocation, made from a random file name stem with the
        /// extension ".ast". The folder is created first so that the writer can open the file.
        /// </summary>
        private string GenerateASTFileName()
        {
            System.IO.Directory.CreateDirectory(m_sTempLocation);
            return System.IO.Path.Combine(m_sTempLocation, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName())) + ".ast";
        }
        /// <summary>
        /// Rebuilds the player's pre-processed subtitle tracks from m_subtitlesList through a fresh
        /// AST file, then restores the track selection and the play state.
        /// </summary>
        public void ReloadASTFiles()
        {
            string sASTFilename = GenerateASTFileName();
             	bool bDirCreated = false;
            string sTempDir = null;
            
            //create sub-directory if does not exist
            try
            {
				sTempDir = System.IO.Path.GetDirectoryName(sASTFilename);
            	// The flag records whether the folder existed before this call. Cleanup removes
            	// the folder only when it did not exist.
            	bDirCreated = System.IO.Directory.Exists(sTempDir);
            	
				if ( ! bDirCreated )
				{
					//this will throw if you dont have the permission, 
					//like you want to write to c:\windows\ or "program files" folder etc,.					
                    System.IO.Directory.CreateDirectory(sTempDir);
				}
            }
            catch(Exception){}

            ASTFileWriter astWriter = new ASTFileWriter(sASTFilename);
            AppSettings settings = AppSettingsManager.Instance.data;
            // isBusy stays true while tracks are removed and re-added, and is cleared only after
            // the temp file cleanup.
            axPlayerController.isBusy = true;
            long playState = (long)axPlayerController.playState; 
            axPlayerController.Pause();
            // Embedded subtitles move to the front (true sorts before false in descending order).
            // LINQ ordering is stable, so each group keeps its order. This also reorders
            // m_subtitlesList itself, so later index-based lookups see the new order.
            m_subtitlesList = m_subtitlesList.OrderByDescending(o=>o.IsEmbedded).ToList();
            for(int iTrackCount = NumLiveEmbeddedTracks; iTrackCount < m_subtitlesList.Count + NumLiveEmbeddedTracks; iTrackCount++)
            {
                int subtitleTrackId = iTrackCount - NumLiveEmbeddedTracks;
            	// The player's track named after the same index is removed before the track is
            	// written, so AddSubtitleTrack below does not duplicate it. Example: with 2 live
            	// tracks, the counter 2 gives index 0 and "Track_0".
            	axPlayerController.DeleteSubtitleTrack("Track_" + subtitleTrackId.ToString());
                astWriter.ConvertToAST(m_subtitlesList[subtitleTrackId], subtitleTrackId, false);
            }
            // Every converted track is loaded from the one AST file in a single call.
            axPlayerController.AddSubtitleTrack(sASTFilename);
            if(axPlayerController.subtitles.currentActiveWindow != -1)
            {
                // currentActiveWindow counts pre-processed tracks, so the live-track count is
                // added to reach the player's track number. With no active window, track 0 is
                // selected.
                axPlayerController.SubtitleTrack = axPlayerController.subtitles.currentActiveWindow + NumLiveEmbeddedTracks;
            }
            else
            {
                axPlayerController.SubtitleTrack = 0;
            }
            
            try
            {
                System.IO.File.Delete(sASTFilename);
                // The folder is deleted only when it was absent before, with a non-recursive
                // delete. Any error from this cleanup is ignored.
                if( ! bDirCreated && sTempDir != null)
                {
                	System.IO.Directory.Delete(sTempDir);
                }
            }
            catch (Exception e){}
            axPlayerController.isBusy = false;
            // As in UpdateSubtitleOffsets, playback resumes only when the saved state value was
            // above 2.
            if (playState > 2)
            {
                axPlayerController.Play();
            }
        }
        /// <summary>
        /// Creates a new RoutedUICommand with the same text, name and owner type, and a new gesture
        /// collection that holds the same gesture objects. The copy can then get its own bindings.
        /// </summary>
        public System.Windows.Input.RoutedUICommand CmdCopy(System.Windows.Input.RoutedUICommand targetCmd)
        {
            return new System.Windows.Input.RoutedUICommand(targetCmd.Text, targetCmd.Name, targetCmd.OwnerType, new System.Windows.Input.InputGestureCollection(targetCmd.InputGestures.OfType<System.Windows.Input.InputGesture>().ToList()));
        }
        /// <summary>
        /// Registers every binding as a class command binding for every type. When no types are
        /// given, CommandBase.DefaultTypes is used.
        /// </summary>
        public void RegisterCommandBinding(List<System.Windows.Input.CommandBinding> cmdBindings, IEnumerable<System.Type> types = null)
        {
            if (types == null)
            {
                types = Code.MainPlayer.Commands.CommandBase.DefaultTypes;
            }
            foreach (var type in types)
            {
                foreach (var cmdBinding in cmdBindings)
                {
                    System.Windows.Input.CommandManager.RegisterClassCommandBinding(type, cmdBinding);
                }
            }
        }
        /// <summary>
        /// iIndex counts pre-processed tracks only. With 2 live tracks, index 1 selects list entry
        /// 3. An index past the end is ignored.
        /// </summary>
        public void SelectPreProcessedSubtitles(int iIndex)
        {
            if (subtitleTrackDetailsList != null)
            {
                if (NumLiveEmbeddedTracks + iIndex < subtitleTrackDetailsList.Count)
                {
                    SubtitleTrackDetails subtitleTrackDetails = subtitleTrackDetailsList[NumLiveEmbeddedTracks + iIndex];
                    SelectTrack(subtitleTrackDetails);
                }
            }
        }
        public void SelectLiveTrack(int iIndex)
        {
            if (subtitleTrackDetailsList != null)
            {
                // Only indexes below NumLiveEmbeddedTracks are accepted, and only when the list
                // holds at least that many entries.
                if (iIndex < NumLiveEmbeddedTracks)
                {
                    if (NumLiveEmbeddedTracks <= subtitleTrackDetailsList.Count)
                    {
                        SubtitleTrackDetails subtitleTrackDetails = subtitleTrackDetailsList[iIndex];
                        SelectTrack(subtitleTrackDetails);
                    } 
                }
            }
        }
        /// <summary>
        /// Applies a track choice: it resets the pre-processed radio state, updates LiveTrackNumber
        /// and subtitleNumber, and raises the change notifications. A null track is ignored.
        /// </summary>
        private void SelectTrack(SubtitleTrackDetails subtitleTrackDetails)
        {
            if (subtitleTrackDetails != null)
            {
                if (preProcessedSubtitleTrackDetailsList != null)
                {
                    // Every pre-processed entry is cleared first, so at most one entry is marked
                    // as selected afterwards.
                    foreach (PreProcessedTracks preProcessedTrack in preProcessedSubtitleTrackDetailsList)
                    {
                        preProcessedTrack.Selected = false;
                    }
                }

                if (subtitleTrackDetails != null)
                {
                    // Only a track of type 0 that names a contained subtype marks the
                    // pre-processed entry whose TrackName matches that subtype.
                    if (subtitleTrackDetails.TrackType == 0 && subtitleTrackDetails.containsSubtype != null)
                    {
                        if (preProcessedSubtitleTrackDetailsList != null)
                        {
                            //set radio button.
                            PreProcessedTracks preProcessedTrack = preProcessedSubtitleTrackDetailsList.FirstOrDefault(x => x.TrackName == subtitleTrackDetails.containsSubtype);
                            if (preProcessedTrack != null)
                            {
                                preProcessedTrack.Selected = true;
                            }
                        }
                    }
                    // LiveTrackNumber changes only when the track has a number; otherwise the
                    // previous value stays.
                    if (subtitleTrackDetails.TrackNumber != null)
                    {
                        LiveTrackNumber = subtitleTrackDetails.TrackNumber.Value;
                    }
                    int iSelectedSubtitleTrackNumber = SelectSubtitleTrack(subtitleTrackDetails);
                    // A result of -1 from SelectSubtitleTrack leaves subtitleNumber unchanged.
                    if (iSelectedSubtitleTrackNumber > -1)
                    {
                        subtitleNumber = iSelectedSubtitleTrackNumber;
                    }
                }
                // The notification is raised even when nothing was changed, so bound menus refresh
                // after every selection.
                OnPropertyChanged("subtitleTrackDetailsList");
                axPlayerController.ChangedSubtitleTrackDetailsList();
            }
        }
        /// <summary>
        /// A parameter that is not SubtitleTrackDetails becomes null and is ignored by SelectTrack.
        /// The event is still marked handled.
        /// </summary>
        internal void SelectSubtitleTrack_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SubtitleTrackDetails subtitleTrackDetails = e.Parameter as SubtitleTrackDetails;
            SelectTrack(subtitleTrackDetails);
            e.Handled = true;
        }

        internal void SelectSubtitleType_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The parameter is converted to a short, so a null parameter gives format 0.
            SelectLiveSubtitleFormatByUser(Convert.ToInt16(e.Parameter));
            e.Handled = true;
        }

        /// <summary>
        /// Switches the live subtitle format to teletext before setting the page, then raises
        /// TeletextPageNumber by hand. Negative pages are ignored.
        /// </summary>
        public void SelectTeletextPage(int iPage)
        {
            if (iPage > -1)
            {
                axPlayerController.subtitles.SelectLiveSubtitleFormat((int)AXPlayerController.enumSubtitlesFormat.TELETEXT); // select teletext subtitle format
                axPlayerController.TeletextPageNumber = iPage;
                axPlayerController.OnPropertyChanged("TeletextPageNumber");
            }
        }
        internal void SelectTeletextPageCmd_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is TeletextPageNumber)
            {
                // PageNumber is converted to a short, so values above 32767 throw. Any other
                // parameter type is ignored, but the event is still marked handled.
                int iPage = Convert.ToInt16(((TeletextPageNumber)e.Parameter).PageNumber);
                if (iPage > -1)
                {
                    SelectTeletextPage(iPage);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Opens the custom teletext page dialog, seeded with the full page list. The collections
        /// are created first so that the dialog never receives null.
        /// </summary>
        internal void CustomTeletextPageCmd_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (allTeletextPageNumbers == null)
            {
                allTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            }
            if (defaultTeletextPageNumbers == null)
            {
                defaultTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            }
            AppSettings settings = AppSettingsManager.Instance.data;
            CustomTeletextPage dlg = null;
            dlg = new CustomTeletextPage();
            dlg.SetPageList(allTeletextPageNumbers);
            dlg.Owner = axPlayerController.mainWindowAsOwner;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The page lists change only when the dialog returns true. Cancel leaves them as they
            // were.
            if (dlg.ShowDialog() == true)
            {
                this.AddCustomPageNumbers(dlg.currentPageList);
                axPlayerController.ChangedTeletextPageNumbers();
            }
            e.Handled = true;
        }
        /// <summary>
        /// Rebuilds both page lists from the found pages plus the given numbers.
        /// allTeletextPageNumbers receives every found page and every new number, while
        /// defaultTeletextPageNumbers receives only the new numbers, each marked as not known.
        /// </summary>
        public void AddCustomPageNumbers(IEnumerable<int> pageNumbers)
        {
            ObservableCollection<TeletextPageNumber> allPageNumbers = new ObservableCollection<TeletextPageNumber>();
            ObservableCollection<TeletextPageNumber> defaultPageNumbers = new ObservableCollection<TeletextPageNumber>();
            foreach (var item in foundTeletextPageNumbers)
            {
                allPageNumbers.Add(item);
            }

            foreach (var pageNumber in pageNumbers)
            {
                // The check runs against the growing list, so numbers that were found already and
                // repeated input numbers are each added once. Example: found {100, 888} and input
                // {150, 100, 150} give all {100, 150, 888} and default {150}.
                if(allPageNumbers.FirstOrDefault(item => item.PageNumber == pageNumber) == null)
                {
                    allPageNumbers.Add(new TeletextPageNumber { PageNumber = pageNumber , isKnown = false});
                    defaultPageNumbers.Add(new TeletextPageNumber { PageNumber = pageNumber, isKnown = false });
                }

            }

            // Both lists are replaced by new collections sorted by page number.
            allTeletextPageNumbers = allPageNumbers.OrderBy(o => o.PageNumber).ToObservableCollection();
            defaultTeletextPageNumbers = defaultPageNumbers.OrderBy(o => o.PageNumber).ToObservableCollection();
        }
        internal void ToggleSubtitleViewer_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SubtitleTrackDetails subtitleTrackDetails = e.Parameter as SubtitleTrackDetails;
            ToggleSubtitleViewerWindow(subtitleTrackDetails);
            e.Handled = true;
        }

        /// <summary>
        /// The finalizer deletes the temp folders when the object is collected, in case
        /// RemoveTempFiles was not called earlier.
        /// </summary>
        ~Subtitles()
        {
            RemoveTempFiles();
        }
        /// <summary>
        /// Finds the first track whose TrackType equals the ID and calls SelectSubtitleTrack on it
        /// directly. This bypasses SelectTrack, so the radio state, LiveTrackNumber and the
        /// notifications are not updated. Returns the track, or null if no track matches.
        /// </summary>
        public SubtitleTrackDetails SelectTrackTypeByID(int iTrackTypeID)
        {
            SubtitleTrackDetails item=null;
            int i = 0;
            while (i < subtitleTrackDetailsList.Count && item==null)
            {
                SubtitleTrackDetails iItem = subtitleTrackDetailsList[i];
                if (iItem.TrackType == iTrackTypeID)
                {
                    item = iItem;
                }
                i++;
            }
            if (item != null)
            {
                SelectSubtitleTrack(item);
            }
            return item;
        }
        /// <summary>
        /// Returns the list index of the first track of type 0, or -1 if there is none. This is a
        /// position in subtitleTrackDetailsList, not a TrackNumber.
        /// </summary>
        private int GetFirstPreProcessedSubtitleTrackNumber()
        {
            int iTrackNumber = -1;
            int i = 0;
            while (i < this.subtitleTrackDetailsList.Count && iTrackNumber == -1 )
            {
                if (this.subtitleTrackDetailsList[i].TrackType == 0)
                {
                    iTrackNumber = i;
                }
                i++;
            }
            return iTrackNumber;
        }
        /// <summary>
        /// A null list stays null; otherwise the list is replaced by an empty collection.
        /// </summary>
        public void RemoveContextMenus()
        {
            if(this.subtitleTrackDetailsList != null)
            {
                this.subtitleTrackDetailsList = new ObservableCollection<SubtitleTrackDetails>();
            }
        }

        public void AddToTempDirList(string sTempLocation)
        {
            tempLocationList.Add(sTempLocation);
        }

        // True when the file lies inside one of this load's subtitle temp folders.
        public bool IsInTempDirList(string sFilename)
        {
            // Null entries in the list are skipped.
            return tempLocationList.Any(item => item != null && Controls.MainPlayer.QCResult.QCResultDialog.IsPathInsideFolder(sFilename, item));
        }

        /// <summary>
        /// Recursively deletes every listed folder that still exists, then clears the list. One try
        /// block covers the whole loop, so the first failure skips the remaining folders, yet the
        /// list is still cleared.
        /// </summary>
        public void RemoveTempFiles()
        {
            try
            {
                foreach (var item in tempLocationList)
                {
                    if (item != null)
                    {
                        if (System.IO.Directory.Exists(item))
                        {
                            System.IO.Directory.Delete(item, true);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            } 
            tempLocationList.Clear();
        }
        public static bool captionsDecoderProcess(CaptionsDecoderLibrary.CaptionsDecoderLibrary decoder)
        {
            // The decoder receives the GUI-mode flag, and its boolean result is returned
            // unchanged.
            return decoder.ProcessSubtitles(AXPlayerController.Instance().isGUIMode());
        }
        /// <summary>
        /// Shifts a timecoded paragraph by lOffsetFrame frames and returns false when its shifted
        /// span falls outside the frame range. Paragraphs without both timecodes, or whose
        /// timecodes both split into other than four parts, are left as they are and return true.
        /// </summary>
        bool UpdateParagraphTimeCode(Paragraph paragraph, double dblStartFrame, double dblEndFrame, Int64 lOffsetFrame, double dblFrameRate)
        {
            if (paragraph.StartTC != null && paragraph.EndTC != null)
            {
                {
                    string[] timeCodeStart = paragraph.StartTC.Split(new char[] { ';', ':' });
                    string[] timeCodeEnd = paragraph.EndTC.Split(new char[] { ';', ':' });
                    if (timeCodeStart.Length == 4 || timeCodeEnd.Length == 4)
                    {
                        // Both ends are shifted before the range check, so a paragraph that is
                        // kept has its timecodes updated in place.
                        paragraph.StartTC = VideoMaths.AddFramesToTimecode(lOffsetFrame, paragraph.StartTC, dblFrameRate);
                        paragraph.EndTC = VideoMaths.AddFramesToTimecode(lOffsetFrame, paragraph.EndTC, dblFrameRate);


                        bool bDrop = false;
                        // A ';' in a timecode marks drop-frame counting. This is checked for the
                        // start and the end separately.
                        if (paragraph.StartTC.Contains(';'))
                        {
                            bDrop = true;
                        }
                        else
                        {
                            bDrop = false;
                        }
                        long lParagraphStart = VideoMaths.ConvertTimeCodeToFrame(paragraph.StartTC, dblFrameRate, bDrop);
                        bDrop = false;
                        if (paragraph.EndTC.Contains(';'))
                        {
                            bDrop = true;
                        }
                        else
                        {
                            bDrop = false;
                        }
                        long lParagraphEnd = VideoMaths.ConvertTimeCodeToFrame(paragraph.EndTC, dblFrameRate, bDrop);

                        // Both bounds are inclusive. A start below the range or an end above it
                        // rejects the paragraph.
                        if (lParagraphStart < dblStartFrame || lParagraphEnd > dblEndFrame)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        void ConvertSubtitleTimeFromFrameNumber(Paragraph paragraph)
        {
            if (paragraph.StartTC != null && paragraph.EndTC != null)
            {
                
                string[] timeCodeStart = paragraph.StartTC.Split(new char[] { ';', ':' });
                string[] timeCodeEnd = paragraph.StartTC.Split(new char[] { ';', ':' });
                if (timeCodeStart.Length == 4)
                {

                }
                
            }
        }


        /// <summary>
        /// Fits each subtitle's paragraphs to a segment. Each paragraph is shifted by the segment's
        /// videoOffset, and paragraphs outside videoOffset plus startTime to videoOffset plus
        /// endTime are removed. Example: videoOffset 10 s, startTime 5 s and endTime 65 s give a
        /// range of 15000 to 75000 ms. A segment with no offsetAndRange leaves the subtitles
        /// untouched.
        /// </summary>
        void ConvertSubtitleTimes(List<Subtitle> subtitles, Segment segment ) 
        {
            if (segment.offsetAndRange != null)
            {
                double dblSegmentStartTimeMilliseconds = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.startTime) * 1000.0);
                double dblSegmentEndTimeMilliseconds = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.endTime) * 1000.0);
                
                foreach (Subtitle subtitle in subtitles)
                {
                    if (subtitle.UseTimeCode == true && subtitle.FrameRate != null)
                    {
                        // The same range in frames at the subtitle's frame rate: at 25 fps the
                        // example gives frames 375 to 1875, with an offset of 250 frames.
                        double dblSegmentStartTimeFrames = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.startTime) * (double)subtitle.FrameRate);
                        double dblSegmentEndTimeFrames = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.endTime) * (double)subtitle.FrameRate);
                        Int64 lOffsetFrame = (Int64)(segment.offsetAndRange.videoOffset * (double)subtitle.FrameRate);
                        // The list is walked backwards, so removing the current paragraph leaves
                        // the indexes still to be visited unchanged.
                        for (int i = subtitle.Paragraphs.Count - 1; i >= 0; i--)
                        {
                            Paragraph p = subtitle.Paragraphs[i];
                            if (UpdateParagraphTimeCode(p, dblSegmentStartTimeFrames, dblSegmentEndTimeFrames, lOffsetFrame, (double)subtitle.FrameRate) == false)
                            {
                                subtitle.Paragraphs.Remove(p);
                            }
                        }
                    }
                    else
                    {
                        for (int i = subtitle.Paragraphs.Count - 1; i >= 0; i--)
                        {
                            bool bEBUTimecode = false;
                            Paragraph p = subtitle.Paragraphs[i];
                            // A paragraph whose start and end are both 0 ms has no usable times,
                            // so its times come from frame numbers or timecodes. Without a frame
                            // rate it is removed.
                            if (p.StartTime.TotalMilliseconds == 0.0 && p.EndTime.TotalMilliseconds == 0.0)
                            {
                                if (subtitle.FrameRate != null)
                                {
                                    
                                    double dblSegmentStartTimeFrames = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.startTime) * (double)subtitle.FrameRate);
                                    double dblSegmentEndTimeFrames = ((segment.offsetAndRange.videoOffset + segment.offsetAndRange.endTime) * (double)subtitle.FrameRate);
                                    Int64 lOffsetFrame = (Int64)(segment.offsetAndRange.videoOffset * (double)subtitle.FrameRate);
                                    
                                    bool bValidTimeCodes = false;
                                    if(p.StartTC == null || p.EndTC == null)
                                    {
                                        bValidTimeCodes = true;
                                    }
                                    else
                                    {
                                        string[] timeCodeStart = p.StartTC.Split(new char[] { ';', ':' });
                                        string[] timeCodeEnd = p.EndTC.Split(new char[] { ';', ':' });
                                        // The frame-number path is chosen when neither timecode
                                        // splits into four parts. If either one does, the timecode
                                        // path below is used instead.
                                        if(timeCodeStart.Length != 4 && timeCodeEnd.Length != 4)
                                        {
                                            bValidTimeCodes = true;
                                        }
                                    }
                                    if(bValidTimeCodes)
                                    {
                                        // Frame numbers are turned into milliseconds: start frame
                                        // 50 at 25 fps gives 2.0 s, which is 2000 ms. The segment
                                        // shift and range check then apply as for timed
                                        // paragraphs.
                                        double dblStartTime = (double)p.StartFrameNumber / (double)subtitle.FrameRate;
                                        dblStartTime *= 1000.0;
                                        double dblEndTime = (double)p.EndFrameNumber / (double)subtitle.FrameRate;
                                        dblEndTime *= 1000.0;
                                        p.StartTime = new TimeCode(dblStartTime);
                                        p.EndTime = new TimeCode(dblEndTime);
                                        AdjustTimesForSegment(subtitle, p, segment, dblSegmentStartTimeMilliseconds, dblSegmentEndTimeMilliseconds);
                                    }
                                    else if (UpdateParagraphTimeCode(p, dblSegmentStartTimeFrames, dblSegmentEndTimeFrames, lOffsetFrame, (double)subtitle.FrameRate) == false)
                                    {
                                        subtitle.Paragraphs.Remove(p);
                                    }
                                }
                                else
                                {
                                    subtitle.Paragraphs.Remove(p);
                                }
                            }
                            else
                            {
                                // Paragraphs that already have times are shifted and range-checked
                                // directly.
                                AdjustTimesForSegment(subtitle, p, segment, dblSegmentStartTimeMilliseconds, dblSegmentEndTimeMilliseconds);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds videoOffset, converted to milliseconds, to both ends of the paragraph and removes
        /// it from the subtitle if it then starts before the range or ends after it. Example: 3000
        /// to 5000 ms with a 10 s offset becomes 13000 to 15000 ms, and is removed against a range
        /// that starts at 15000.
        /// </summary>
        private void AdjustTimesForSegment(Subtitle subtitle, Paragraph para, Segment segment, double dblSegmentStartTimeMilliseconds, double dblSegmentEndTimeMilliseconds)
        {
            para.StartTime.AddTime(segment.offsetAndRange.videoOffset * 1000.0);
            para.EndTime.AddTime(segment.offsetAndRange.videoOffset * 1000.0);
            if (para.StartTime.TotalMilliseconds < dblSegmentStartTimeMilliseconds ||
                para.EndTime.TotalMilliseconds > dblSegmentEndTimeMilliseconds)
            {
                subtitle.Paragraphs.Remove(para);
            }
        }

    }
}
