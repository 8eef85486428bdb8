using CommonControls;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.WebSocket;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using IXVELIO.Video;
using Dorvorio.SubtitleEdit.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonClass.Applications;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using System.ComponentModel;
using CommonClass.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        void Subtitles_StartSubtitleLangsDetectionEvent(object sender, Subtitles.StartSubtitleLangsDetectionEventArgs e)
        {
            if (subtitles == null) return;

            var subtitleTrackNumbers = e.trackNumbers;
            if (subtitleTrackNumbers.IsNullOrEmpty())
                return;

            var curExternalSubtitles = assetMetadata.externalSubtitles;

            var curExternalSubtitlesLanguageDetectionStates = externalSubtitlesLanguageDetectionStates;
            if (curExternalSubtitlesLanguageDetectionStates == null) // init
                curExternalSubtitlesLanguageDetectionStates = new List<ExternalSubtitlesLanguageDetectionState>();
            var eventArgs = new ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs()
            {
                LanguageDetectionResults = new List<ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs.LanguageDetectionResult>()
            }; // for sending notification to JavaScript frontend

            var didAnySubtitlesStartDetecting = false;
            foreach (var trackNo in subtitleTrackNumbers)
            {
                var state = curExternalSubtitlesLanguageDetectionStates.
                    FirstOrDefault(s => s.TrackNo == trackNo);

                if (state == null)
                {
                    state = new ExternalSubtitlesLanguageDetectionState()
                    {
                        TrackNo = trackNo
                    };
                    curExternalSubtitlesLanguageDetectionStates.Add(state);
                }

                state.State = LanguageDetectionState.STARTED;

                if (curExternalSubtitles != null && curExternalSubtitles.Count > trackNo)
                {
                    // just a note to developers:
                    // when the detection starts, we need to reset the language in assetMetadata first
                    curExternalSubtitles[trackNo].detectedLanguage = null;

                    // also send event to JS frontend
                    eventArgs.LanguageDetectionResults.Add(new ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs.LanguageDetectionResult()
                    {
                        TrackIdx = trackNo,
                        DetectedLanguage = curExternalSubtitles[trackNo].detectedLanguage
                    });
                }

                didAnySubtitlesStartDetecting = true;
            }

            externalSubtitlesLanguageDetectionStates = curExternalSubtitlesLanguageDetectionStates;

            // definitely send the following events only at the end once
            if (didAnySubtitlesStartDetecting)
            {
                onExternalSubtitlesLanguageDetectionStateChanged();
                onExternalSubtitlesLanguageDetectionInAssetMetadataChanged(eventArgs);
            }
        }

        void Subtitles_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (subtitles == null) return;
            if (e.PropertyName == "subtitleTrackDetailsList")
            {
                RefreshAssetMetadata_ExternalSubtitles();
                if (!notForMainInstance)
                {
                    ValidationManager.Instance.ValidateExternalSubtitles();
                }
                wampHostManager?.publisher?.AssetMetadataChanged(assetMetadata);
            }
        }

        void MainLoadingAssetDialog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "displayText")
            {
                var mainLoadingAssetDialog = sender as CommonControls.Controls.MainPlayer.Dialog.LoadingAsset.LoadingAsset;
                OnOpenAssetLoadingMessageChanged(mainLoadingAssetDialog.displayText);
            }
        }

        void RecentFiles_Add(AssetPackage assetPackage)
        {
            if (assetPackage.forFileCompare) return; // skip for compare files

            var path = assetPackage.availableOpenFilePath;

            if (path.IsNullOrEmpty())
            {
                var video = assetPackage.videos.FirstOrDefault();
                if (video != null)
                    path = video.path;
            }

            RecentFiles_Add(path);
        }

        public void RecentFiles_Add(string path)
        {
            if (path.IsNullOrEmpty()) return;

            var appSet = StateSettingsManager.Instance.data;
            var recentOpenFiles = appSet.history.recentOpenFiles;

            if (recentOpenFiles.Contains(path, StringComparer.OrdinalIgnoreCase))
                recentOpenFiles.Remove(path);
            recentOpenFiles.Insert(0, path);
            
            while (recentOpenFiles.Count > 10)
                recentOpenFiles.RemoveAt(recentOpenFiles.Count - 1);

            appSet.history.OnPropertyChanged("recentOpenFiles");
        }

        long? FindFrameMatchingTC(TimecodeData timecode)
        {
            if (timecode == null)
                return null;

            var iFoundFrame = FindFrameMatchingTC(0, timecode.getDisplayString);
            if (iFoundFrame == -1)
                return null;

            return iFoundFrame;
        }

        long FindFrameMatchingTC(long iStartFrame, string sMatchTC)
        {
            string sCurTimecode = null;
            bool bFound = false;
            long iFrame = iStartFrame;
            string sMatchTCFixed = sMatchTC.Replace(";", ":");

            while (!bFound && iFrame < totalFrames)
            {
                sCurTimecode = GetCurrentTimecodeString(iFrame, false);
                sCurTimecode = sCurTimecode.Replace(";", ":");

                if (sMatchTCFixed == sCurTimecode)
                {
                    bFound = true;
                }
                else
                {
                    iFrame++;
                }
            }
            if (!bFound)
                return -1;

            return iFrame;
        }

        public long CalculateFrameOffset(long iFrame, long lOffset)
        {
            return (long)(((iFrame / FrameRate * 1000.0) + lOffset) * FrameRate / 1000.0);
        }

        public string GetTimeCodeStringFromFrame(long frame)
        {
            var timeInSeconds = 0.001 + frame / FrameRate; // Allow some calculation error
            var seconds = (long)(timeInSeconds);
            var frames = (long)((timeInSeconds - seconds) * (double)(FrameRate));
            return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", (long)(timeInSeconds / (60 * 60)), (long)(timeInSeconds / 60) % 60, (long)(timeInSeconds) % 60, frames);
        }

        List<SubtitleTimeCode> ApplyOffsetsToSubtitles(Subtitle subtitles, bool bApplySort = true)
        {
            int iCount = 0;
            var subtitleTimeCodeList = new List<SubtitleTimeCode>();
            foreach (Paragraph p in subtitles.Paragraphs)
            {
                string sStartTC = p.StartTC;
                string sEndTC = p.EndTC;
                if (sStartTC != null && sEndTC != null)
                {
                    string[] sStartTcSplit = sStartTC.Split(';', ':');
                    string[] sEndTCSplit = sEndTC.Split(';', ':');

                    if (sStartTcSplit.Length == 4 && sEndTCSplit.Length == 4)
                    {
                        SubtitleTimeCode subtitleTimeCode = new SubtitleTimeCode(iCount, sStartTC, true);
                        subtitleTimeCodeList.Add(subtitleTimeCode);

                        subtitleTimeCode = new SubtitleTimeCode(iCount, sEndTC, false);
                        subtitleTimeCodeList.Add(subtitleTimeCode);

                        iCount++;
                    }
                }
            }

            if (bApplySort)
                subtitleTimeCodeList = subtitleTimeCodeList
                    .OrderBy(o => o.TC == null)
                    .ThenBy(o => o.TC).ToList();

            return subtitleTimeCodeList;
        }

        public void ChangedSubtitles()
        {
            OnPropertyChanged("subtitleChanged");
        }

        public void ChangedSubtitleTrackDetailsList()
        {
            OnPropertyChanged("subtitleTrackDetailsChanged");
        }

        public void ChangedTeletextPageNumbers()
        {
            OnPropertyChanged("teletextPageNumbersChanged");
        }

        public void ChangedAudioPhaseMeterProfiles()
        {
            OnPropertyChanged("audioPhaseMeterProfilesChanged");
        }

        public void ChangedLiveLoudnessData()
        {
            liveLoudnessData = new object();
        }

        public void ChangedLoudnessProfile()
        {
            loudnessProfile = new object();
        }

        public void TriggerResetLoudness()
        {
            loudnessReset = new object();
        }

        public void ResetLoudness()
        {
            if (notForMainInstance)
            {
                ResetAudioLoudness();
                return;
            }
           
            var manager = AudioLoudnessManager.AudioLoudnessManager.Instance;
            if (manager != null)
            {
                manager.ResetLoudness();
                ResetAudioLoudness();
            }
        }

        public void AnalyseLoudness()
        {
            if (notForMainInstance) return;

            if (currentAssetPackage != null)
            {
                var manager = AudioLoudnessManager.AudioLoudnessManager.Instance;
                if (manager != null)
                {
                    manager.StartEntireLoudnessCalculation(false);
                }
            }
        }

        void UpdateTimeCodedSubtitlesWithTimeOffsetSCC(Subtitle subtitles, double dblOffset)
        {
            double dblFrameRate = subtitles.FrameRate == null ? FrameRate : (double)subtitles.FrameRate;
            double dblPrevFrameRate = dblFrameRate;
            var appSet = AppSettingsManager.Instance.data;

            var subtitlesTC = ApplyOffsetsToSubtitles(subtitles);
            if (subtitlesTC != null && subtitlesTC.Count > 0)
            {
                long startFrame = 0;
                startFrame = VideoMaths.ConvertTimeCodeToFrame(GetCurrentTimecodeString(0, false), dblFrameRate, isDropFrame);
                foreach (SubtitleTimeCode st in subtitlesTC)
                {
                    var tst = st.TC.Split(';', ':');
                    if (tst.Length == 4)
                    {
                        var frame = 0;
                        if (!int.TryParse(tst[3], out frame))
                            continue;

                        double dblMSOffset = ((double)dblOffset / 1000) * dblFrameRate;
                        long lFrame = SMPTE12M.ConvertTimeStringToFrame(tst, dblPrevFrameRate, isDropFrame);

                        if (st.TC != null && st.TC.Length > 0)
                        {
                            if (FrameRate > SMPTE12M.SMPTE12M_FRAMERATE_LIMIT)
                                dblMSOffset = dblMSOffset + ((double)lFrame - (double)startFrame) * 2;
                            else
                                dblMSOffset = dblMSOffset + ((double)lFrame - (double)startFrame);
                        }

                        long lNewFrame = (long)(dblMSOffset);

                        var bCustomTimeCodeNeeded = timeCodeTrackCount > 1 && appSet.subtitle.useCTCtimecode == false;

                        // Export timecode for SCC for burn in subs feature
                        if (bCustomTimeCodeNeeded)
                        {

                            string strTCOffset = null;

                            double msFixArc = ((double)dblMSOffset / dblFrameRate) * 1000;
                            double frameFixArc = msFixArc / 1000 * FrameRate;
                            if (System.Math.Ceiling(frameFixArc) - frameFixArc <= 0.000001)
                                frameFixArc = System.Math.Ceiling(frameFixArc);

                            double newFrame = (double)frameFixArc + (double)startFrame;

                            if (appSet.subtitle.validateSubtitleTimecodes)
                            {
                                // use AXPlayerController:GetCurrentTimecodeString so it will use the offset
                                strTCOffset = GetCurrentTimecodeString((long)frameFixArc);
                            }
                            else
                            {
                                // VideoMaths:ConvertFrameToTimeWithModulus does not add offsets
                                if (isDropFrame)
                                {
                                    strTCOffset = VideoMaths.ConvertDropFrameToTimecode(Math.Abs((long)newFrame), FrameRate);
                                    if (newFrame < 0)
                                        strTCOffset = "-" + strTCOffset;
                                    if (!isDropFrame)
                                        strTCOffset = strTCOffset.Replace(';', ':');
                                }
                                else
                                {
                                    strTCOffset = VideoMaths.ConvertNonDropFrameToTimeCode(Math.Abs((long)newFrame), FrameRate);
                                    if (newFrame < 0)
                                        strTCOffset = "-" + strTCOffset;
                                    if (isDropFrame)
                                    {
                                        var newStrTCOffset = strTCOffset.Split(';', ':');
                                        if (newStrTCOffset != null && newStrTCOffset.Length == 4)
                                            strTCOffset = newStrTCOffset[0] + ':' + newStrTCOffset[1] + ':' + newStrTCOffset[2] + ';' + newStrTCOffset[3];
                                    }
                                }
                            }


                            if (st.IsStartTC)
                            {
                                subtitles.Paragraphs[st.Index].OffsetStartTC = strTCOffset;
                                subtitles.Paragraphs[st.Index].OffsetStartExtendedTC = strTCOffset;
                            }
                            else
                            {
                                subtitles.Paragraphs[st.Index].OffsetEndTC = strTCOffset;
                                subtitles.Paragraphs[st.Index].OffsetEndExtendedTC = strTCOffset;
                            }

                            TimeSpan t = TimeSpan.FromMilliseconds(msFixArc);
                            string str = string.Format("{0:D2}:{1:D2}:{2:D2},{3:D3}", t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
                            var hms = str.Split(';', ':', ',');
                            var hh = Convert.ToInt16(hms[0]);
                            var mm = Convert.ToInt16(hms[1]);
                            var ss = Convert.ToInt16(hms[2]);
                            var ff = Convert.ToInt16(hms[3]);

                            if (st.IsStartTC)
                                subtitles.Paragraphs[st.Index].OffsetStartTime = new TimeCode(hh, mm, ss, ff);
                            else
                                subtitles.Paragraphs[st.Index].OffsetEndTime = new TimeCode(hh, mm, ss, ff);
                        }
                        else
                        {
                            string strNewTCFull = "";
                            string strNewTCFull_ForDisplay = "";


                            strNewTCFull = GetCurrentControlTimecodeString((long)dblMSOffset);
                            strNewTCFull_ForDisplay = GetCurrentControlTimecodeString_ForCurrentDisplay((long)dblMSOffset);

                            if (st.IsStartTC)
                            {
                                subtitles.Paragraphs[st.Index].OffsetStartTC = strNewTCFull;
                                subtitles.Paragraphs[st.Index].OffsetStartExtendedTC = strNewTCFull_ForDisplay;
                            }
                            else
                            {
                                subtitles.Paragraphs[st.Index].OffsetEndTC = strNewTCFull;
                                subtitles.Paragraphs[st.Index].OffsetEndExtendedTC = strNewTCFull_ForDisplay;
                            }
                        }

                    }
                }

                if (!appSet.subtitle.useCTCtimecode)
                    subtitles.UseTimeCode = appSet.subtitle.useTCRtimecode;
            }
        }
        void UpdateTimeCodedSubtitlesWithTimeOffset(Subtitle subtitles, double dblOffset)
        {
            if (subtitles.FriendlyName2 != null && subtitles.FriendlyName2.ToLower() == "scenarist closed captions")
            {
                UpdateTimeCodedSubtitlesWithTimeOffsetSCC(subtitles, dblOffset);
                return;
            }

            double dblFrameRate = subtitles.FrameRate == null ? FrameRate : (double)subtitles.FrameRate;
            if (dblFrameRate == 0) return;

            double dblPrevFrameRate = dblFrameRate;
            var appSet = AppSettingsManager.Instance.data;

            var subtitlesTC = ApplyOffsetsToSubtitles(subtitles, !subtitles.isEBUSTL);
            if (subtitlesTC != null && subtitlesTC.Count > 0)
            {

                string[] startFrameStr = GetCurrentTimecodeString(0).Split(';', ':');

                // Get the first paragraph timecode which changes the subtitle frame numbers create by the SMPTE12M conversion
                long startFrame;
                bool dropFrame = false;
                if (subtitlesTC[0].TC.Contains(';'))
                    dropFrame = true;
                startFrame = SMPTE12M.ConvertTimeStringToFrame(startFrameStr, dblFrameRate, dropFrame);

                var ttc = subtitlesTC[0].TC.Split(';', ':');
                SMPTE12M.ConvertTimeStringToFrame(ttc, dblFrameRate, dropFrame);

                long prevLframe = -1;
                foreach (SubtitleTimeCode st in subtitlesTC)
                {
                    ttc = st.TC.Split(';', ':');
                    dropFrame = false;
                    if (st.TC.Contains(';'))
                        dropFrame = true;
                    if (ttc.Length == 4)
                    {
                        var frame = 0;
                        if (!int.TryParse(ttc[3], out frame))
                            continue;

                        // Get the time in seconds offset move it to a frame offset
                        long offset = VideoMaths.GetFrameNoFromTimeInSeconds((double)dblOffset / 1000, dblFrameRate);

                        // Now work out the off by 1 error that is as a result of the SMPTE12M conversion
                        long lframe = SMPTE12M.ConvertTimeStringToFrame(ttc, dblFrameRate, dropFrame);
                        offset += (lframe - startFrame);

                        long lNewFrame = offset;
                        if (!st.IsStartTC && offset < prevLframe)
                        {
                            subtitles.Paragraphs[st.Index].Exclude = true;
                        }

                        var bCustomTimeCodeNeeded = timeCodeTrackCount > 1 && appSet.subtitle.useCTCtimecode == false;

                        // Export timecode for SCTE128 for burn in subs feature
                        if (bCustomTimeCodeNeeded)
                        {

                            string strTCOffset = null;
                            string strTCOffsetExtended = null;

                            long lFinalFrame = lNewFrame;
                            if (!appSet.subtitle.useCTCtimecode)
                                lFinalFrame = lFinalFrame + startFrame;

                            if (appSet.subtitle.validateSubtitleTimecodes)
                            {
                                // use AXPlayerController:GetCurrentTimecodeString so it will use the offset
                                strTCOffset = GetCurrentTimecodeString(Math.Abs(offset));
                            }
                            else
                            {
                                // VideoMaths:ConvertFrameToTimeWithModulus does not add offsets
                                if (dropFrame)
                                {
                                    strTCOffset = VideoMaths.ConvertDropFrameToTimecode(Math.Abs(lFinalFrame), dblFrameRate);
                                    if (lFinalFrame < 0)
                                        strTCOffset = "-" + strTCOffset;
                                    if (!isDropFrame)
                                        strTCOffset = strTCOffset.Replace(';', ':');
                                }
                                else
                                {
                                    strTCOffset = VideoMaths.ConvertNonDropFrameToTimeCode(Math.Abs(lFinalFrame), dblFrameRate);
                                    if (lFinalFrame < 0)
                                        strTCOffset = "-" + strTCOffset;
                                    if (isDropFrame)
                                    {
                                        var newStrTCOffset = strTCOffset.Split(';', ':');
                                        if (newStrTCOffset != null && newStrTCOffset.Length == 4)
                                            strTCOffset = newStrTCOffset[0] + ':' + newStrTCOffset[1] + ':' + newStrTCOffset[2] + ';' + newStrTCOffset[3];
                                    }
                                }
                            }

                            strTCOffsetExtended = strTCOffset;

                            if (st.IsStartTC)
                            {
                                subtitles.Paragraphs[st.Index].OffsetStartTC = strTCOffset;
                                subtitles.Paragraphs[st.Index].OffsetStartExtendedTC = strTCOffsetExtended;
                            }
                            else
                            {
                                subtitles.Paragraphs[st.Index].OffsetEndTC = strTCOffset;
                                subtitles.Paragraphs[st.Index].OffsetEndExtendedTC = strTCOffsetExtended;
                            }
                        }
                        else
                        {
                            string strNewTCFull = "";
                            string strNewTCFull_ForDisplay = "";


                            strNewTCFull = GetCurrentControlTimecodeString(lNewFrame);
                            strNewTCFull_ForDisplay = GetCurrentControlTimecodeString_ForCurrentDisplay(lNewFrame);

                            if (st.IsStartTC)
                            {
                                subtitles.Paragraphs[st.Index].OffsetStartTC = strNewTCFull;
                                subtitles.Paragraphs[st.Index].OffsetStartExtendedTC = strNewTCFull_ForDisplay;
                            }
                            else
                            {
                                subtitles.Paragraphs[st.Index].OffsetEndTC = strNewTCFull;
                                subtitles.Paragraphs[st.Index].OffsetEndExtendedTC = strNewTCFull_ForDisplay;
                            }
                        }

                        prevLframe = offset;
                    }
                }
            }
        }

        public double GetOffsetFromTC(Subtitle subtitles)
        {
            var appSet = AppSettingsManager.Instance.data;
            if (appSet.subtitle.startOffsetType == AppSettings.Subtitle.StartOffsetType.Time)
            {
                return appSet.subtitle.startOffset;
            }
            else
            {
                long iTCOffset = VideoMaths.ConvertTimeToFrame((int)appSet.subtitle.startOffsetTimecode.hour,
                    (int)appSet.subtitle.startOffsetTimecode.min,
                    (int)appSet.subtitle.startOffsetTimecode.sec, (int)appSet.subtitle.startOffsetTimecode.frame, isDropFrame, FrameRate);
                if (appSet.subtitle.startOffsetTimecode.isNegative)
                {
                    iTCOffset = -iTCOffset;
                }
                return ((double)iTCOffset / (double)FrameRate) * 1000;
            }
        }

        public void UpdateSubtitleOffsets(bool bLoadAST = false)
        {
            try
            {
                if (subtitles != null && subtitles.m_subtitlesList.Count > 0)
                {
                    foreach (Subtitle s in subtitles.m_subtitlesList)
                    {
                        var dblOffset = GetOffsetFromTC(s);

                        // Add Msec offset (used for on screen feature to change subtitles in ms)
                        dblOffset += s.GetOffsetMSFromSettings(FrameRate, isDropFrame);
                        UpdateSubtitlesWithOffset(s, dblOffset);
                    }

                    // Need to do this so the ASTs are upto date
                    if (bLoadAST)
                    {
                        int currentSubtitleTrack = AXPlayerController.Instance().SubtitleTrack;
                        subtitles.ReloadASTFiles();
                        AXPlayerController.Instance().SubtitleTrack = currentSubtitleTrack;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void UpdateSubtitlesWithOffset(Subtitle subtitles, double dblOffset, bool doPause = true)
        {
            if (subtitles == null) return;

            var dblPrevPlayState = (long)playState;
            if (doPause)
                Pause();

            if (subtitles.FriendlyName2 != null && subtitles.FriendlyName2.ToLower() == "scenarist closed captions")
                subtitles.UseTimeCode = true;

            // Restore the subtitle info on the offset fields
            for (int i = 0; i < subtitles.Paragraphs.Count; i++)
            {
                Paragraph p = subtitles.Paragraphs[i];
                p.OffsetEndExtendedTC = null;
                p.OffsetEndTC = null;
                p.OffsetEndTime = null;
                p.OffsetStartExtendedTC = null;
                p.OffsetStartTC = null;
                p.OffsetStartTime = null;
            }

            if (!subtitles.UseTimeCode)
            {
                // Forcefully convert the SubRip/Webvtt subtitles that are not converted to timecode because
                // WPF Subtitle Plugin Manager supporting the new Subtitle type format functionality (written in JS) unlike AXPlayerFilters
                this.subtitles.ConvertSubtitleTCRToTime(subtitles);

                // CPE-2138 Transcoder sometimes break the subtitles with 0.0xx duration 
                // causing the WPF Player subtitle engine not be able to detect it
                this.subtitles.MergeTextWithSameStartTime(subtitles);

                var appSet = AppSettingsManager.Instance.data;

                // default use CTC timecode to default 24, so identifying multiple TC
                if (appSet.subtitle.useCTCtimecode || appSet.subtitle.useTCRtimecode)
                    this.subtitles.ConvertSubtitleTimesToTCR(subtitles);

                this.subtitles.RemoveExcludedSubtitles(subtitles);

                // SRT, WEBVTT, SCR
                this.subtitles.UpdateTimedSubtitlesWithOffset(subtitles, dblOffset, FrameRate, subtitles.FriendlyName2?.ToLower() != "timed text 1.0", !subtitles.isEBUSTL);
            }

            if (AppSettingsManager.Instance.data.subtitle.startOffsetType == AppSettings.Subtitle.StartOffsetType.Time)
            {
                UpdateTimeCodedSubtitlesWithTimeOffset(subtitles, dblOffset);
            }
            else
            {
                double totalOffset = dblOffset;

                UpdateTimeCodedSubtitlesWithTimeOffset(subtitles, totalOffset);
            }

            this.subtitles.RemoveExcludedSubtitles(subtitles);

            if (doPause)
            {
                if (dblPrevPlayState > (long)PlayState.Pause)
                    Play(1, 1, false);
            }
        }

        public void SetPositionDisplayMode(PositionDisplayMode inPositionDisplayMode)
        {
            this.positionDisplayMode = inPositionDisplayMode;
        }

        public void TogglePositionDisplayMode()
        {
            var values = ((PositionDisplayMode[])Enum.GetValues(typeof(PositionDisplayMode))).ToList();
            int curIdx = values.FindIndex(m => m == this.positionDisplayMode) + 1;
            if (curIdx >= values.Count) curIdx = 0;
            this.positionDisplayMode = values[curIdx];
        }

        public void SetDisplaySize(DisplaySize inDisplaySize)
        {
            this.displaySize = inDisplaySize;
        }

        public void SetDisplaySizeZoom(DisplaySizeZoom inDisplaySizeZoom)
        {
            this.displaySizeZoom = inDisplaySizeZoom;
        }

        public void ToggleFullScreenOnDefaultMonitor()
        {
            var appSet = AppSettingsManager.Instance.data;
            ToggleFullScreen(appSet.dvi_hdmi_fullscreen.defaultScreenAdapter);
        }

        public void ToggleFullScreen(int screenAdapterNo = 0)
        {
            if (this.playState == PlayState.UNINITIALISED)
                return;

            var adapterCount = graphicsAdaptersCount;
            if (screenAdapterNo >= adapterCount) return;

            if (!this.isFullScreen)
            {
                var result = MessageBoxResult.Yes;
                if (AppSettingsManager.Instance.data.dvi_hdmi_fullscreen.showWarningSwitchingToFullScreen && this.enableBluefish && this.isGUIMode())
                {
                    result = MessageBox.Show(resources.Strings.FullScreenWarning_MessageBoxContent, resources.Strings.FullScreenWarning_MessageBoxTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                }
                if (result == MessageBoxResult.Yes)
                {
                    this.fullScreenAdapter = screenAdapterNo;
                    SetFullScreen(true);
                }
            }
            else
            {
                if (fullScreenAdapter != screenAdapterNo)
                {
                    ExitFullScreen();
                    this.fullScreenAdapter = screenAdapterNo;
                    SetFullScreen(true);
                }
                else ExitFullScreen();
            }

            mainWindow.Focus();
        }

        public void SetFullScreen(bool value = true)
        {
            if (value) keyboardHook.HookKeyboard();
            else keyboardHook.UnHookKeyboard();
            this.isFullScreen = value;
        }

        public void ExitFullScreen()
        {
            SetFullScreen(false);
        }

        public bool IsImageOrTextOverlayDisabledByPermission
        {
            get
            {
                // Image/Media overlay hidden even for Admin at the management page
                if (annotations != null && annotations.loggedInUser != null)
                {
                    if (!CreateUser.CanEditImageOrTextOverlay(annotations.loggedInUser.rights))
                        return true;
                }

                return false;
            }
        }

        public override int direct3dOverlay
        {
            get => StateSettingsManager.Instance.data.direct3Doption.overlayDisplay;
            set
            {
                // Check backup setting
                var flag = getDirect3dOverlayUnderLicense(value);
                flag = getDirect3dOverlayBasedOnProduct(flag);

                if (!LicenseMgr.Instance(null).HasFlag(LicenseFlag.MNStandard))
                {
                    flag = OverlaySetValue(flag, OverlayFlag.LineRangeMarkers, false);
                }

                // hide feature not enabled from Management Access Module
                if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SCC))
                {
                    flag = OverlaySetValue(flag, OverlayFlag.LineRangeMarkers, false);
                }

#if !NOTFORMAINDISPLAY
                StateSettingsManager.Instance.data.direct3Doption.overlayDisplay = flag;
#endif

                flag = OverlaySetValue(flag, OverlayFlag.ForceWatermark, IsImageOrTextOverlayDisabledByPermission);

                _AXPlayer.Direct3dOverlay = flag;
                OnPropertyChanged("overlayFlag");
                OnPropertyChanged("isOverlayPositionEnabled");
                OnPropertyChanged("isOverlaySubtitleEnabled");
                OnPropertyChanged("direct3dOverlay");
            }
        }

        public void ScreenOverlayToggle(OverlayFlag inOverlayFlag)
        {
            OverlayToggle(inOverlayFlag);
        }
        public void ScreenOverlayPositionToggle()
        {
            OverlayPositionToggle();
        }

        public void SetVectorscopeColorMatrix(VectorscopeColorMatrix color_matrix)
        {
            vectorscopeColorMatrix = color_matrix;
            if (notForMainInstance == false)
            {
                appSet.vectorscope.colorMatrix = color_matrix;
                appSet.Save();
            }
        }

        public void SetVectorscopeColorRange(VectorscopeColorRange color_range)
        {
            vectorscopeColorRange = color_range;
            if (notForMainInstance == false)
            {
                appSet.vectorscope.colorRange = color_range;
                appSet.Save();
            }
        }
    }
}
