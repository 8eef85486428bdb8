/*
 * Turns the player's tracks into one list of decoded subtitle tracks, held in m_subtitlesList.
 * ProcessSubtitles first sorts every segment into video or external subtitle and counts them for
 * progress. It then sends each segment through PreProcess, which decrypts, validates, decodes on a
 * worker thread, and merges the result into a list for each track. Forced tracks are paired with
 * tracks of the same language, indexes are set for each file sequence, and TX3G tracks read from
 * the video file go to the front. The remaining public methods then link each subtitle to
 * asset-package track data through subtitleToFileSequencePropertiesParams.
 */
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using CaptionsDecoderLibrary;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Newtonsoft.Json;
using Npgsql.PostgresTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Interop;
using SubtitleConverter;
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties;
using GetSubtitleTrackParam = CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : IXVELIO.Object.ObjectWithNotifyChanges
    {
        /// <summary>
        /// Maps the configured SON frame-rate setting to a rate and drop-frame flag for the SON
        /// converter. A value outside the five cases gets the same result as FPS2997DF: 29.97002997
        /// with drop frame on.
        /// </summary>
        private SubtitleConverter.Converters.son.SONFrameRateData GetSONFrameRate()
        {
            // The settings singleton is read on every call, so a changed setting applies to the
            // next decode.
            AppSettings settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            SubtitleConverter.Converters.son.SONFrameRateData SONFrameRate = null;
            switch (settings.subtitle.sonFrameRate)
            {
                case AppSettings.Subtitle.SONFrameRate.FPS2398:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 23.976023976023978, dropFrame = false };
                    break;
                case AppSettings.Subtitle.SONFrameRate.FPS24:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 24.0, dropFrame = false };
                    break;
                case AppSettings.Subtitle.SONFrameRate.FPS25:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 25.0, dropFrame = false };
                    break;
                case AppSettings.Subtitle.SONFrameRate.FPS2997DF:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 29.97002997002997, dropFrame = true };
                    break;
                case AppSettings.Subtitle.SONFrameRate.FPS2997NDF:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 29.97002997002997, dropFrame = false };
                    break;
                default:
                    SONFrameRate = new SubtitleConverter.Converters.son.SONFrameRateData { SONFrameRate = 29.97002997002997, dropFrame = true };
                    break;
            }
            return SONFrameRate;
        }

        /// <summary>
        /// Writes every error, warning and info message of each decoded subtitle to the player log.
        /// Returns true only if some subtitle had at least one error, so warnings and info alone
        /// give false, and so does a null list.
        /// </summary>
        private bool LogSubtitles(List<Dorvorio.SubtitleEdit.Logic.Subtitle> subtitles)
        {
            bool ret = false;
            if (subtitles != null)
            {
                foreach (Dorvorio.SubtitleEdit.Logic.Subtitle subtitle in subtitles)
                {
                    if (subtitle.Errors != null && subtitle.Errors.Count > 0)
                    {
                        for (int i = 0; i < subtitle.Errors.Count; i++)
                        {
                            axPlayerController.AddLog(subtitle.Errors[i], IXVELIO.Util.Logger.LogState.e_Error);
                        }
                        ret = true;
                    }
                    if (subtitle.Warnings != null && subtitle.Warnings.Count > 0)
                    {
                        for (int i = 0; i < subtitle.Warnings.Count; i++)
                        {
                            axPlayerController.AddLog(subtitle.Warnings[i], IXVELIO.Util.Logger.LogState.e_Warning);
                        }
                    }
                    if (subtitle.Info != null && subtitle.Info.Count > 0)
                    {
                        for (int i = 0; i < subtitle.Info.Count; i++)
                        {
                            axPlayerController.AddLog(subtitle.Info[i], IXVELIO.Util.Logger.LogState.e_Info);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Decodes the subtitles of a single segment, passed as videoSegment or as
        /// externalSubtitleSegment, and merges them into subtitleList. Returns true only when
        /// decoding was cancelled. Returns false when it finished, and also when the file was set
        /// aside as an unresolved SCC or PAC file. Callers take true as a signal to abandon all
        /// processing.
        /// </summary>
        private bool PreProcess(List<Dorvorio.SubtitleEdit.Logic.Subtitle> subtitleList, Segment videoSegment, Segment externalSubtitleSegment, Action<string> displayProgressMethod, int iFileNumber, int iFileCount, SUBTITLE_TYPE subtitleType, string sLanguage, List<string> unresolvedSCCFiles, List<string> unresolvedPACFiles)
        {
            StringBuilder sSubtitleFiles = new StringBuilder();
            // Starts from the global setting. A supplied external or video segment then replaces
            // it with its own embeddedSubtitles flag, and the video segment is checked last, so it
            // wins.
            bool bEmbeddedSubtitles = m_bEnableSubtitles;
            List<string> extractedFilesToBeDeleted = new List<string>();
            bool bDecrypted = false;
            if (externalSubtitleSegment != null)
            {
                string sSubtitleSource = externalSubtitleSegment.subtitleSrc;
                try
                {
                    // A segment with a key is taken to be an encrypted MXF. It is split and
                    // decrypted into a new temp folder, and the extracted essence files are
                    // decoded in place of the source.
                    if (!string.IsNullOrEmpty(externalSubtitleSegment.encryptedKey))
                    {
                        bDecrypted = true;
                        SubtitleConverter.MXFDecrypt mxf = new SubtitleConverter.MXFDecrypt();
                        // m_sTempLocation is only reassigned here. For unencrypted sources, the
                        // decoder output path below uses whatever value the field already holds.
                        m_sTempLocation = Path.Combine(m_sTempFolder, Path.GetRandomFileName());
                        string sExePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        string dumpFile = Path.Combine(m_sTempLocation, "dump.txt");
                        // Create the temp directory for this subtitle
                        if (!Directory.Exists(m_sTempLocation))
                        {
                            Directory.CreateDirectory(m_sTempLocation);
                        }
                        AddToTempDirList(m_sTempLocation);

                        // The split, dump and decrypt tools are looked up in the folder of the
                        // executing assembly, and the dump is written into the new temp folder.
                        var err = mxf.ProcessMXFFile(Path.Combine(sExePath, "mxfsplit.exe"),
                            Path.Combine(sExePath, "mxfdump.exe"),
                            dumpFile,
                            externalSubtitleSegment.subtitleSrc,
                            m_sTempLocation, Path.Combine(sExePath, "DCPDecrypt.exe"), externalSubtitleSegment.encryptedKey);
                        // On any other error code nothing is appended, so sSubtitleFiles stays
                        // empty and the decoder receives an empty source list.
                        if (err == SubtitleConverter.MXFDecrypt.ERROR_CODES.SUCCESS)
                        {
                            foreach (KeyValuePair<int, String> essenceID in mxf.extractedEssenceIDs.SubtitleEssenceStreamID)
                            {
                                // Several extracted subtitle streams are passed as one string
                                // joined by '|', for example "a.xml|b.xml". Each one is also
                                // queued for deletion after decoding.
                                if (sSubtitleFiles.Length == 0)
                                {
                                    sSubtitleFiles.Append(essenceID.Value);
                                }
                                else
                                {
                                    sSubtitleFiles.Append("|" + essenceID.Value);
                                }
                                extractedFilesToBeDeleted.Add(essenceID.Value);

                            }
                        }
                    }
                    else
                    {
                        sSubtitleFiles.Append(sSubtitleSource);
                    }
                }
                catch (Exception ex2)
                {
                    // Any exception during decryption falls back to decoding the source path as it
                    // is.
                    sSubtitleFiles.Append(sSubtitleSource);
                }
                bEmbeddedSubtitles = externalSubtitleSegment.embeddedSubtitles;
            }
            string sVideoFile = null;
            if (videoSegment != null)
            {
                sVideoFile = videoSegment.subtitleSrc;
                bEmbeddedSubtitles = videoSegment.embeddedSubtitles;
            }
            Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData SCCFrameRate = new Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData();
            // Default SCC rate. It is used unless the segment properties or the GUI selector below
            // replace it.
            SCCFrameRate.SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30; ;
            AppSettings settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            string s = sSubtitleFiles.ToString().Trim();

            if (s != null)
            {
                // The SCC check runs only when the override setting is on. With files joined by
                // '|', only the extension of the last file is tested here and for PAC below.
                if (settings.subtitle.overrideSCCFrameRate && s.ToLower().EndsWith(".scc"))
                {
                    bool bTestForOldBadFormat301 = false;
                    bool bTestForDropFrameTimeCode = false;
                    Boolean validSCCFrameRateResult = Captions_Decoder.ScenaristClosedCaption.CheckFor2997TimeCode(s, ref bTestForOldBadFormat301, ref bTestForDropFrameTimeCode);
                    // The frame rate is truncated after scaling by 100, so 29.97002997 gives 2997
                    // and passes, while 30.0 gives 3000 and 25.0 gives 2500 and fail.
                    bool bVideoIs30fps = (Int32)(m_dblVideoFrameRate * 100) == 2997;
                    if (bTestForDropFrameTimeCode)
                    {
                        validSCCFrameRateResult = true;
                    }
                    // Example: a drop-frame video with a non-drop SCC file gives false here. The
                    // file is then rejected unless the old 301 format flag was set.
                    bool bTimeCodeFrameRateMatchesVideo = m_bVideoIsDropFrame == bTestForDropFrameTimeCode;
                    // The file is accepted when the video is 29.97, the timecode check passed and
                    // the drop-frame modes match, or when the old 301 format was detected. Any
                    // other case is recorded as unresolved.
                    if (!((bVideoIs30fps && validSCCFrameRateResult && bTimeCodeFrameRateMatchesVideo) || bTestForOldBadFormat301))
                    {
                        if (unresolvedSCCFiles != null)
                        {
                            unresolvedSCCFiles.Add(s);
                        }
                        // Returns false, not cancelled, so the caller moves on to the next
                        // segment.
                        return false;
                    }
                }
                else if (s.ToLower().EndsWith(".pac"))
                {
                    if (unresolvedPACFiles != null)
                    {
                        unresolvedPACFiles.Add(s);
                    }
                    // A source ending in .pac is never decoded here. It is always listed as
                    // unresolved, whatever the SCC override setting.
                    return false;
                }
            }

            // SCC rate priority: the segment's own property first, then in GUI mode with
            // pre-processing the interactive selector, otherwise the NTSC30 default set above.
            if (externalSubtitleSegment != null && externalSubtitleSegment.subtitleProperties != null && externalSubtitleSegment.subtitleProperties.SCCFrameRate.HasValue)
            {
                SCCFrameRate = new Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData();
                SCCFrameRate.SCCFrameRate = externalSubtitleSegment.subtitleProperties.SCCFrameRate.Value;
            }
            else if (axPlayerController.isGUIMode() && m_bEnableSubtitlePreProcessing)
            {
                // The selector runs through the WPF dispatcher because PreProcess may be called
                // from a non-UI thread, and Invoke blocks until it returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SCCFrameRate = SCCFrameRateSelectorFunction(m_dblVideoFrameRate, m_bVideoIsDropFrame, sSubtitleFiles.ToString());
                }));
            }

            int iCodePage1 = (int)(settings.subtitle.pacSubtitleCodePage);
            int iCodePage2 = (int)(settings.subtitle.pacSubtitleCodePage2);
            CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages cCodePage = new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages();
            cCodePage.CodePage1 = iCodePage1;
            cCodePage.CodePage2 = iCodePage2;
            // Only when either configured PAC code page equals 11, and only in GUI mode with
            // pre-processing, does the user pick the code pages. The selector's result replaces
            // both configured values.
            if (iCodePage1 == 11 || iCodePage2 == 11)
            {
                if (axPlayerController.isGUIMode() && m_bEnableSubtitlePreProcessing)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cCodePage = PACCodePageSelectorFunction(sSubtitleFiles.ToString());
                    }));
                }
            }
            // Output base path inside the temp folder. It gets an EMBEDDED_AST or EXTERNAL_AST
            // name, or is left as the bare folder path with a trailing backslash for any other
            // type.
            string sFile = m_sTempLocation + "\\";
            if (subtitleType == SUBTITLE_TYPE.EMBEDDED)
            {
                sFile += "EMBEDDED_AST";
            }
            else if (subtitleType == SUBTITLE_TYPE.EXTERNAL)
            {
                sFile += "EXTERNAL_AST";
            }

            SubtitleConverter.Converters.son.SONFrameRateData SONFrameRate = GetSONFrameRate();
            // Create the temp directory for this subtitle
            if (!Directory.Exists(m_sTempLocation))
            {
                Directory.CreateDirectory(m_sTempLocation);
            }
            // The product string has each double quote doubled before it is handed to the decoder.
            // The last argument is the minimum frame count for short SCC display times, or null
            // when that report is turned off.
            m_decoder = new CaptionsDecoderLibrary.CaptionsDecoderLibrary(m_sCachedSubtitleFile, sVideoFile, sSubtitleFiles.ToString(), sFile, bEmbeddedSubtitles, m_bDeepScan, m_bShowHiddenCaptions, cCodePage, m_bIgnorePositioning, m_bIsImageSequence, m_bEnableSubtitlePreProcessing, m_dblVideoFrameRate, m_bVideoIsDropFrame, m_lStartOffsetFrame, sLanguage, SCCFrameRate, SONFrameRate, displayProgressMethod, true, iFileNumber, iFileCount, bDecrypted, externalSubtitleSegment != null && externalSubtitleSegment.forceDeepScan, AXPlayerController.Instance().GenerateProductString().Replace("\"", "\"\"")
                , (settings.subtitle.reportSCCTextDisplayTimesTooShort ? settings.subtitle.minFramesWhereSCCTextDisplayTimesTooShort : null));

            // Cleared before the worker starts, so a cancel request from an earlier decode does
            // not stop this one.
            bCancelDecode = false;
            bool bDontDeleteTemp = false;
            // Decoding runs on a separate thread. Its return value decides below whether temp
            // files are kept.
            Thread t = new Thread(() =>
            {
                bDontDeleteTemp = captionsDecoderProcess(m_decoder);
            });
            t.Start();
            // Polls about every millisecond so a cancel request is noticed while decoding is still
            // running.
            while (t.IsAlive)
            {
                if (bCancelDecode)
                {
                    m_decoder.CancelSubtitleConversion();
                    t.Abort();
                    m_subtitlesList.Clear();
                    // On cancel the decoder is told to stop, the worker is aborted and the whole
                    // subtitle list is cleared. It returns at once, skipping cleanup and merging.
                    return true;
                }
                Thread.Sleep(1);
            }
            try
            {
                // Deletes the decrypted essence files. Deletion errors are ignored so they cannot
                // stop the merge.
                foreach (string delF in extractedFilesToBeDeleted)
                {
                    File.Delete(delF);
                }
            }
            catch (Exception)
            {
            }
            // Read once so that logging, time conversion and the merge decision all see the same
            // state.
            bool bDecoderCancelled = m_decoder.Cancelled();
            LogSubtitles(m_decoder.GetSubtitlesList());
            // Empty subtitles are removed after logging, so their messages still reach the log.
            m_decoder.RemoveSubtitlesWithNoText();
            if (videoSegment != null)
            {
                // Times are converted using whichever segment was decoded. The video segment is
                // checked first, matching how the two are passed by ProcessSubtitles.
                ConvertSubtitleTimes(m_decoder.GetSubtitlesList(), videoSegment);
            }
            else if (externalSubtitleSegment != null)
            {
                ConvertSubtitleTimes(m_decoder.GetSubtitlesList(), externalSubtitleSegment);
            }
            // A cancelled decode still has its times converted above, but nothing is merged into
            // subtitleList.
            if (!bDecoderCancelled)
            {
                List<Dorvorio.SubtitleEdit.Logic.Subtitle> l = m_decoder.GetSubtitlesList();
                if (externalSubtitleSegment != null)
                {
                    foreach (Dorvorio.SubtitleEdit.Logic.Subtitle s2 in l)
                    {
                        // Every track from an encrypted source keeps its key on the subtitle
                        // object.
                        s2.EncryptedKey = externalSubtitleSegment.encryptedKey;
                    }
                }
                MergeSubtitleLists(subtitleList, m_decoder.GetSubtitlesList());
                // subtitleNames is replaced by the names of this decode only, while
                // SubtitleFileSources accumulates across calls.
                subtitleNames = m_decoder.GetSubtitlesNames();
                SubtitleFileSources.AddRange(m_decoder.SubtitleFileSources);
            }
            // Temp files are removed unless the worker's captionsDecoderProcess asked to keep
            // them.
            m_decoder.RemoveTempFiles(bDontDeleteTemp);
            return bDecoderCancelled;
        }

        /// <summary>
        /// Compares the lower-cased extension, including its dot as in ".mp4", against
        /// videoFileExts. A path with no extension gives an empty string.
        /// </summary>
        private bool IS_SUPPORTED_VIDEO(string path)
        {
            string ext = Path.GetExtension(path).ToLower();
            return videoFileExts.Contains(ext);
        }

        /// <summary>
        /// True when any subtitle format filter lists the path's extension, compared without regard
        /// to case.
        /// </summary>
        public static bool IS_SUPPORTED_EXTERNAL_SUBTITLE(string path)
        {
            string sExt = Path.GetExtension(path).ToLower();
            return Config.FileDialogFilters.SUBTITLE_FORMATS.Any(f => f.exts.Contains(sExt, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads TX3G text tracks from a video file by way of the subtitle editor's main form.
        /// Returns null when any exception is thrown.
        /// </summary>
        public List<Dorvorio.SubtitleEdit.Logic.Subtitle> ProcessTX3G(string sVideoFile)
        {
            try
            {
                Dorvorio.SubtitleEdit.Forms.Main mainForm = null;
                // The form is created and later closed through the WPF dispatcher, while detection
                // itself runs on the calling thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (mainForm == null)
                    {
                        mainForm = new Dorvorio.SubtitleEdit.Forms.Main(0, 0);
                    }
                }));
                // Detection always uses 29.97 and the fixed flags shown, whatever the video's real
                // frame rate.
                List<Dorvorio.SubtitleEdit.Logic.Subtitle> tx3gList = mainForm.DetectTX3G(sVideoFile, 29.97, true, 0L, false);
                if (tx3gList != null && tx3gList.Count > 0)
                {
                    for (int i = 0; i < tx3gList.Count; i++)
                    {
                        Dorvorio.SubtitleEdit.Logic.Subtitle tx3g = tx3gList[i];
                        if (tx3g != null && tx3g.Paragraphs != null && tx3g.Paragraphs.Count > 0)
                        {
                            tx3g.FriendlyName2 = "TX3G";
                            // TrackNumber is the position in the detected list, so tracks left
                            // empty still use up an index. They are not removed here, and both
                            // callers drop them.
                            tx3g.TrackNumber = i;
                            tx3g.SetTX3GDefaultPositioning();
                        }
                    }
                }
                try
                {
                    // A failure while closing the form is ignored, so the detected tracks are
                    // still returned.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        mainForm.Close();
                        mainForm.Dispose();
                        mainForm = null;
                    }));
                }
                catch (Exception ex)
                {
                }
                return tx3gList;
            }
            catch (Exception ex2)
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds m_subtitlesList from m_tracks. Segments are classified and counted, then
        /// decoded track by track. A cancel returns with an empty list.
        /// </summary>
        public void ProcessSubtitles(string sVideoFile, Action<string> displayProgressMethod, AXPlayerController.UnresolvedSubtitleFiles unresolvedSubtitleFiles)
        {
            this.m_subtitlesList = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
            bool bTX3GAdded = false;
            if (m_tracks != null)
            {
                // 1 - work out number of files to process
                int videoFileCount = 0;
                int externalFileCount = 0;
                // Classification order matters. A video extension on a non-subtitle track wins
                // first, then a supported subtitle extension, then the track type. A segment
                // matching no branch keeps the fileType it already had.
                foreach (Track track in m_tracks)
                {
                    if (track.segments != null)
                    {
                        foreach (Segment s in track.segments)
                        {
                            if (track.trackType != Track.TrackType.EXTERNAL_SUBTITLE && s.subtitleSrc != null && IS_SUPPORTED_VIDEO(s.subtitleSrc))
                            {
                                s.fileType = Segment.FileType.VIDEO;
                                if (track.trackType == Track.TrackType.EXTERNAL_SUBTITLE)
                                {
                                    s.embeddedSubtitles = true;
                                }
                                videoFileCount++;
                            }
                            else if (s.subtitleSrc != null && IS_SUPPORTED_EXTERNAL_SUBTITLE(s.subtitleSrc))
                            {
                                s.fileType = Segment.FileType.EXTERNAL_SUBTITLE;
                                s.embeddedSubtitles = true;
                                // An external subtitle segment counts towards progress only when
                                // its extension appears in one of the decoder's video format
                                // extension entries. Others are still decoded, with numbers past
                                // this total.
                                if (CaptionsDecoderLibrary.CaptionsDecoderLibrary.VideoFormatExtensions.FirstOrDefault(x => x.Contains(Path.GetExtension(s.subtitleSrc))) != null)
                                {
                                    externalFileCount++;
                                }
                            }
                            else if (track.trackType == Track.TrackType.VIDEO)
                            {
                                s.fileType = Segment.FileType.VIDEO;
                                videoFileCount++;
                            }
                            else if (track.trackType == Track.TrackType.EXTERNAL_SUBTITLE)
                            {
                                s.fileType = Segment.FileType.EXTERNAL_SUBTITLE;
                                s.embeddedSubtitles = true;
                                if (CaptionsDecoderLibrary.CaptionsDecoderLibrary.VideoFormatExtensions.FirstOrDefault(x => x.Contains(Path.GetExtension(s.subtitleSrc))) != null)
                                {
                                    externalFileCount++;
                                }
                            }
                        }
                    }
                }
                int iVideoFileCount = 0;
                int iExternalSubtitleFileCount = 0;
                // Progress denominator. Example: two video segments and one counted external file
                // give 3.
                int iFileCount = videoFileCount + externalFileCount;

                List<Dorvorio.SubtitleEdit.Logic.Subtitle> forcedTracks = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();

                foreach (Track trk in m_tracks)
                {
                    // Collects every decoded track for this one track across all of its segments.
                    // PreProcess merges into it on each call.
                    List<Dorvorio.SubtitleEdit.Logic.Subtitle> subtitles = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                    // A track without a segment list has nothing to decode, as in the count above.
                    if (trk.segments == null) continue;

                    // iVideoFileCount is not reset between tracks, so video segment numbers keep
                    // rising through the whole run.
                    foreach (Segment s in trk.segments.Where(x => x.fileType == Segment.FileType.VIDEO))
                    {
                        bool bExit = PreProcess(subtitles, s, null, displayProgressMethod, iVideoFileCount, iFileCount, Subtitles.SUBTITLE_TYPE.EMBEDDED, "", unresolvedSubtitleFiles.unresolvedSCCFiles, unresolvedSubtitleFiles.unresolvedPACFiles);

                        // TX3G detection reads sVideoFile, the file passed to ProcessSubtitles,
                        // not the segment's own source, so its tracks are added only once, with
                        // the first video segment that reads them.
                        List<Dorvorio.SubtitleEdit.Logic.Subtitle> tx3gList = bTX3GAdded ? null : ProcessTX3G(sVideoFile);
                        if (tx3gList != null)
                        {
                            bTX3GAdded = true;
                            tx3gList.Reverse(); // To ensure the tracks stay in the same order as just passed in
                            foreach (Dorvorio.SubtitleEdit.Logic.Subtitle tx3gSubtitle in tx3gList)
                            {
                                if (tx3gSubtitle != null && tx3gSubtitle.Paragraphs != null && tx3gSubtitle.Paragraphs.Count > 0)
                                {
                                    subtitles.Insert(0, tx3gSubtitle);
                                }
                            }
                        }
                        foreach (Dorvorio.SubtitleEdit.Logic.Subtitle subtitle in subtitles)
                        {
                            subtitle.fileSequenceIdentifier = trk.fileSequenceIdentifier;
                        }

                        // The TX3G attempt and the identifier stamping above happen before this
                        // check, but the early return discards their results anyway.
                        if (bExit)
                        {
                            m_subtitlesList = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                            return;
                        }
                        iVideoFileCount++;
                    }

                    IEnumerable<Segment> segs = trk.segments.Where(x => x.fileType == Segment.FileType.EXTERNAL_SUBTITLE);

                    // External files of a track are numbered starting from the current video
                    // count. Example: after two video segments, the first external file is number
                    // 2.
                    iExternalSubtitleFileCount = iVideoFileCount;
                    foreach (Segment s in segs)
                    {
                        // For playlist tracks the decoder language label is the entry name, plus "
                        // - forced" when it is forced. Other tracks pass an empty string.
                        bool bExit = PreProcess(subtitles, null, s, displayProgressMethod, iExternalSubtitleFileCount, iFileCount, Subtitles.SUBTITLE_TYPE.EXTERNAL, trk.m3u8Data == null ? "" : trk.m3u8Data.name + (trk.m3u8Data != null && trk.m3u8Data.isForced ? " - forced" : ""), unresolvedSubtitleFiles.unresolvedSCCFiles, unresolvedSubtitleFiles.unresolvedPACFiles);
                        // Do not add TX3g - does not work with reference timecode offset so no point
                        foreach (Dorvorio.SubtitleEdit.Logic.Subtitle subtitle in subtitles)
                        {
                            subtitle.fileSequenceIdentifier = trk.fileSequenceIdentifier;
                        }
                        if (bExit)
                        {
                            m_subtitlesList = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                            return;
                        }
                        iExternalSubtitleFileCount++;
                    }
                    if (subtitles != null)
                    {
                        foreach (var subtitle in subtitles)
                        {
                            // Only tracks with at least one paragraph are kept. They take the
                            // language, forced and default flags from the owning track.
                            if (subtitle.Paragraphs.Count > 0)
                            {
                                subtitle.shortLang = trk.lang;
                                if (trk.m3u8Data != null)
                                {
                                    subtitle.forced = trk.m3u8Data.isForced;
                                    subtitle.isDefault = trk.m3u8Data.isDefault;
                                    if (trk.m3u8Data.isForced)
                                    {
                                        forcedTracks.Add(subtitle);
                                    }
                                }
                                m_subtitlesList.Add(subtitle);
                            }
                        }
                    }
                }

                // Each forced track is paired both ways with every other kept track of the same
                // short language. The last argument marks which side is the forced one.
                foreach (var f in forcedTracks)
                {
                    if (f != null)
                    {
                        var deF = f.Language;
                        foreach (var subtitle in m_subtitlesList)
                        {
                            if (subtitle != null && f != subtitle)
                            {
                                if (f.shortLang == subtitle.shortLang)
                                {
                                    AppendSubtitles(f, subtitle, true);
                                    AppendSubtitles(subtitle, f, false);
                                }
                            }
                        }
                    }
                }

                // Track indexes are assigned only after forced-track merging, so they reflect the
                // final list, and before any TX3G tracks are prepended below.
                SetTrackIndex(m_subtitlesList);
            }

            // This runs whether or not m_tracks is null, so TX3G tracks from sVideoFile that no
            // video segment has added already are put at the front of m_subtitlesList.
            List<Dorvorio.SubtitleEdit.Logic.Subtitle> tx3gSubtitles = bTX3GAdded ? null : ProcessTX3G(sVideoFile);
            if (tx3gSubtitles != null)
            {
                tx3gSubtitles.Reverse(); // To ensure the tracks stay in the same order as just passed in
                foreach (Dorvorio.SubtitleEdit.Logic.Subtitle tx3gSubtitle in tx3gSubtitles)
                {
                    if (tx3gSubtitle != null && tx3gSubtitle.Paragraphs != null && tx3gSubtitle.Paragraphs.Count > 0)
                    {
                        m_subtitlesList.Insert(0, tx3gSubtitle);
                    }
                }
            }
        }

        /// <summary>
        /// Gives each subtitle a trackIndex that counts from 0 within its file sequence. It reads
        /// m_subtitlesList rather than the argument, and the only call passes that same list.
        /// </summary>
        private void SetTrackIndex(List<Dorvorio.SubtitleEdit.Logic.Subtitle> subtitlesList)
        {
            Dictionary<string, List<Dorvorio.SubtitleEdit.Logic.Subtitle>> mappedLists = new Dictionary<string, List<Dorvorio.SubtitleEdit.Logic.Subtitle>>();
            // Subtitles with no fileSequenceIdentifier are left out of every group and get no
            // index.
            foreach (Dorvorio.SubtitleEdit.Logic.Subtitle subtitle in m_subtitlesList)
            {
                if (subtitle.fileSequenceIdentifier != null)
                {
                    if (!mappedLists.ContainsKey(subtitle.fileSequenceIdentifier))
                    {
                        mappedLists[subtitle.fileSequenceIdentifier] = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
                    }
                    mappedLists[subtitle.fileSequenceIdentifier].Add(subtitle);
                }
            }
            foreach (KeyValuePair<string, List<Dorvorio.SubtitleEdit.Logic.Subtitle>> pair in mappedLists)
            {
                int i = 0;
                Hashtable hash = new Hashtable();
                foreach (Dorvorio.SubtitleEdit.Logic.Subtitle subtitle in pair.Value)
                {
                    // Embedded tracks whose FriendlyName2 has the same first '|' part share one
                    // index. Example: "A|CC1", "A|CC2", an external track, then "B|x" get 0, 0, 1,
                    // 2.
                    if (subtitle.EmbeddedTrackName != null)
                    {
                        string name = "";
                        if (subtitle.FriendlyName2 != null)
                        {
                            string[] friendlyNames = subtitle.FriendlyName2.Split('|');
                            if (friendlyNames != null && friendlyNames.Length > 1)
                            {
                                name = friendlyNames[0];
                            }
                        }
                        // Embedded names without a '|' all map to the empty key, so within a group
                        // they share a single index.
                        if (!hash.ContainsKey(name))
                        {
                            hash[name] = i++;
                        }
                        subtitle.trackIndex = Convert.ToInt32(hash[name]);
                    }
                    else
                    {
                        // Each non-embedded track takes the next free number.
                        subtitle.trackIndex = i++;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the asset package's user metadata on each subtitle as JSON. A missing track
        /// serializes as null.
        /// </summary>
        public void SetSubtitleUserDefinedMetadata(AssetPackage assetPackage)
        {
            foreach (var s in m_subtitlesList)
            {
                // Only subtitles given parameters by GenerateFileSequencePropertyParams since the
                // last clear are updated. Any others keep their current metadata.
                if (subtitleToFileSequencePropertiesParams.ContainsKey(s))
                {
                    GetSubtitleTrackParam par = subtitleToFileSequencePropertiesParams[s];
                    SubtitleLogicalTrackBase thatTrack = assetPackage.getSubtitleTrackFromFileSequencesProperties(s.fileSequenceIdentifier, par);
                    s.userDefinedMetaData = JsonConvert.SerializeObject(thatTrack?.userDefinedMetadata);
                }
            }
        }

        public void SetSubtitleOffsetsFromAssetPackage(AssetPackage assetPackage)
        {
            // Clears the map first, so parameters from an earlier package or subtitle list do not
            // carry over.
            subtitleToFileSequencePropertiesParams.Clear();
            foreach (Dorvorio.SubtitleEdit.Logic.Subtitle s in this.m_subtitlesList)
            {
                if (s != null && s.fileSequenceIdentifier != null)
                {
                    SetOffsetFromFileSequenceIdentifier(s, assetPackage);
                }
            }
        }

        /// <summary>
        /// Builds the lookup key for a subtitle's track in the asset package from its trackIndex
        /// and the second '|' part of FriendlyName2. The key is also saved in
        /// subtitleToFileSequencePropertiesParams.
        /// </summary>
        private GetSubtitleTrackParam GenerateFileSequencePropertyParams(Dorvorio.SubtitleEdit.Logic.Subtitle subtitle)
        {
            GetSubtitleTrackParam par = new GetSubtitleTrackParam();
            // Registered before it is filled. Calling again for the same subtitle replaces the
            // earlier entry.
            subtitleToFileSequencePropertiesParams[subtitle] = par;

            // Relies on SetTrackIndex having run first, otherwise the trackID is whatever
            // trackIndex held before.
            par.trackID = subtitle.trackIndex;

            if (subtitle.EmbeddedTrackName != null && subtitle.FriendlyName2 != null)
            {
                string[] friendlyNames = subtitle.FriendlyName2.Split('|');
                if (friendlyNames.Length > 1)
                {
                    // Teletext is matched on both parts. Example: a second part "Page 801" gives
                    // page 801. A last word that is not numeric leaves the page number at its
                    // default.
                    if (friendlyNames[0].EndsWith("Teletext") && friendlyNames[1].Contains(' '))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.Teletext;
                        string pageNumber = friendlyNames[1].Split(' ').Last();
                        try
                        {
                            par.teletextPageNumber = Convert.ToInt32(pageNumber);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else if (friendlyNames[1] == CaptionsDecoderLibrary.CaptionsDecoderLibrary.m_sDVBSubtitle)
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.DVB;
                    }
                    else if (friendlyNames[1].EndsWith("CC1"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_608_CC1;
                    }
                    else if (friendlyNames[1].EndsWith("CC2"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_608_CC2;
                    }
                    else if (friendlyNames[1].EndsWith("CC3"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_608_CC3;
                    }
                    else if (friendlyNames[1].EndsWith("CC4"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_608_CC4;
                    }
                    else if (friendlyNames[1].EndsWith("Service 1"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S1;
                    }
                    else if (friendlyNames[1].EndsWith("Service 2"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S2;
                    }
                    else if (friendlyNames[1].EndsWith("Service 3"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S3;
                    }
                    else if (friendlyNames[1].EndsWith("Service 4"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S4;
                    }
                    else if (friendlyNames[1].EndsWith("Service 5"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S5;
                    }
                    else if (friendlyNames[1].EndsWith("Service 6"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.CC_708_S6;
                    }
                    else if (friendlyNames[1].EndsWith("XDS"))
                    {
                        par.trackSubType = GetSubtitleTrackParam.TrackSubType.XDS;
                    }
                }
            }

            // When no pattern matches, or the subtitle is not embedded, trackSubType keeps its
            // default value and only trackID is set.
            return par;
        }
    }
}
