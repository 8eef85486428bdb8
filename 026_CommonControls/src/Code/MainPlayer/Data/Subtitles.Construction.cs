/*
 * Builds and resets the subtitle state for a player, and turns loaded subtitle paragraphs into
 * display rows and export records. The controller-based constructor registers commands and
 * subscribes to player, layout and settings events. It then calls Initialise, which creates the
 * track-details collection and calls SetData; SetData clears prior state through Reset, stores the
 * options and picks and creates a fresh temporary folder. UpdateTimedSubtitlesWithOffset fills
 * each paragraph's offset start and end times, which CreateSubtitleRows reads to derive seconds
 * and frame numbers. The export method walks every loaded subtitle, builds rows per paragraph or
 * per positioning entry, and flags overlaps as each row is appended.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using static CommonControls.Code.MainPlayer.Data.AssetPackage.FileSequencesProperties;
using CommonClass;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using static CommonControls.Controls.MainPlayer.Dialog.Subtitles.SubtitlesViewer;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Diagnostics;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using IXVELIO.Util;
using Dorvorio.SubtitleEdit.Logic;
using Paragraph = Dorvorio.SubtitleEdit.Logic.Paragraph;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// handling of subtitles
    /// </summary>
    public partial class Subtitles : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Builds one viewer row from a paragraph, reading its offset times rather than its raw
        /// times, so UpdateTimedSubtitlesWithOffset must have run first. Returns null in timecode
        /// mode when either timecode string is not numeric-or-null.
        /// </summary>
        public SubtitlesViewer.SubtitleRow CreateSubtitleRows(Subtitle subtitles, Paragraph paragraph, int iIndex)
        {
            SubtitlesViewer.SubtitleRow dsr = null;
            if (!subtitles.UseTimeCode)
            {
                // The row shows the times as text, and the same values are also turned into
                // seconds for frame maths below.
                TimeCode tcTCR = new TimeCode(paragraph.OffsetStartTime.Hours, paragraph.OffsetStartTime.Minutes, paragraph.OffsetStartTime.Seconds, paragraph.OffsetStartTime.Milliseconds); // create a copy of the timecode as we do not to update the original time code -start
                TimeCode tcTCRo = new TimeCode(paragraph.OffsetEndTime.Hours, paragraph.OffsetEndTime.Minutes, paragraph.OffsetEndTime.Seconds, paragraph.OffsetEndTime.Milliseconds);

                // Seconds are rounded to three decimals only for the row; the frame numbers below
                // use the unrounded values.
                double dblInTime = paragraph.ConvertTimeToSeconds(tcTCR);
                double dblOutTime = paragraph.ConvertTimeToSeconds(tcTCRo);

                dsr = new SubtitlesViewer.SubtitleRow(iIndex, tcTCR.ToString(), tcTCRo.ToString(), paragraph.Text, Math.Round(dblInTime, 3), Math.Round(dblOutTime, 3), paragraph.ForcedSubtitle, "Pop On", -1, -1, -1, -1, -1, 0, 0, subtitles.SubtitleType, paragraph.displayTimeTooShort);
                // The cast truncates toward zero, so 10.5 s at 25 fps gives 262.5, stored as frame
                // 262.
                int iFrameIn = (int)(dblInTime * axPlayerController.FrameRate);
                int iFrameOut = (int)(dblOutTime * axPlayerController.FrameRate);
                dsr.iFrameIn = iFrameIn;
                dsr.iFrameOut = iFrameOut;
                // Uses a strict greater-than, so a frame equal to totalFrames is still accepted;
                // the in and out checks are independent and can both fire.
                if (iFrameIn > axPlayerController.totalFrames)
                {
                    dsr.invalidInTime = true;
                    dsr.inTimeErrorMsg = resources.Strings.TCOutOfRange;
                }
                if (iFrameOut > axPlayerController.totalFrames)
                {
                    dsr.invalidOutTime = true;
                    dsr.outTimeErrorMsg = resources.Strings.TCOutOfRange;
                }
            }
            else
            {
                // Timecode mode keeps the strings as given and does not set frame numbers or range
                // flags on the row.
                string sTCIn = paragraph.OffsetStartTC;
                string sTCOut = paragraph.OffsetEndTC;

                if (VideoMaths.TCIsNumericOrNull(sTCIn) && VideoMaths.TCIsNumericOrNull(sTCOut))
                {
                    double? dblInTime = null;
                    double? dblOutTime = null;

                    // If only one side is missing, both sides are replaced by the invalid marker
                    // and both times stay null, so the row never pairs one real time with a
                    // missing one.
                    if (sTCIn == null || sTCOut == null)
                    {
                        sTCIn = m_sInvalid;
                        sTCOut = m_sInvalid;
                    }
                    else
                    {
                        // Converts the timecode string to seconds at the player's frame rate,
                        // rounded to three decimals to match the other branch.
                        dblInTime = Math.Round(paragraph.ConvertTCToDouble(sTCIn, axPlayerController.FrameRate), 3);
                        dblOutTime = Math.Round(paragraph.ConvertTCToDouble(sTCOut, axPlayerController.FrameRate), 3);
                    }

                    dsr = new SubtitlesViewer.SubtitleRow(iIndex, sTCIn, sTCOut, paragraph.Text, dblInTime, dblOutTime, paragraph.ForcedSubtitle, "Pop On", -1, -1, -1, -1, -1, 0, 0, subtitles.SubtitleType, paragraph.displayTimeTooShort);
                }
            }

            return dsr;
        }
        /// <summary>
        /// Produces one export entry per item in m_subtitlesList, in list order. A null subtitle,
        /// or one without paragraphs, still adds an entry with an empty data list. If an exception
        /// occurs, the catch ends processing and the entries already added are returned.
        /// </summary>
        public List<IrisCloudSubtitles> getConvertedSubtitlesForIrisCloud()
        {
            List<IrisCloudSubtitles> list = new List<IrisCloudSubtitles>();
            try
            {
                foreach (var subtitles in m_subtitlesList)
                {
                    var irisCloudSubtitles = new IrisCloudSubtitles();
                    irisCloudSubtitles.SubtitleData = new List<IrisCloudSubtitleData>();

                    if (subtitles != null && subtitles.Paragraphs != null)
                    {
                        irisCloudSubtitles.SubtitleType = subtitles.SubtitleType;
                        // The track name combines the friendly name and the language through
                        // FormatSubtitleTypeText.
                        irisCloudSubtitles.TrackName = FormatSubtitleTypeText(subtitles.FriendlyName2, subtitles.Language);


                        irisCloudSubtitles.offsetSettings = subtitles.offsetSettings;

                        double dblTCOffset = axPlayerController.GetOffsetFromTC(subtitles);

                        // The total offset is the timecode-track offset plus the settings offset,
                        // computed with the player's frame rate and drop-frame flag.
                        irisCloudSubtitles.totalOffset = dblTCOffset + subtitles.GetOffsetMSFromSettings(axPlayerController.FrameRate, axPlayerController.isDropFrame);

                        int iIndex = 0;
                        var appSet = AppSettingsManager.Instance.data;
                        bool bMustRecalculateFollowingPositionings = false;
                        // The current position is read once per subtitle track and passed to every
                        // positioned-row call below; with an empty string it stays at frame 0.
                        string curTCStr = axPlayerController.GetCurrentTimecodeString(0, false);
                        long curentFrame = 0;
                        if (!string.IsNullOrEmpty(curTCStr))
                        {
                            // Splits on both ';' and ':' so drop-frame and non-drop timecode
                            // strings both parse into fields.
                            curentFrame = SMPTE12M.ConvertTimeStringToFrame(curTCStr.Split(new char[] { ';', ':' }), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        }
                        foreach (var paragraph in subtitles.Paragraphs)
                        {
                            // A paragraph with positioning properties yields one row per entry;
                            // the shared ref flag lets each call tell later calls to recalculate
                            // their positioning.
                            if (paragraph.properties != null)
                            {
                                foreach (var paragraphPosition in paragraph.properties)
                                {
                                    var subtitleRow = axPlayerController.subtitles.CreateSubtitleRows(subtitles, paragraph, paragraphPosition, iIndex, ref bMustRecalculateFollowingPositionings, curentFrame);
                                    if (subtitleRow != null)
                                    {
                                        var subtitleData = new IrisCloudSubtitleData
                                        {
                                            SubtitleType = subtitleRow.SubtitleType,
                                            TimeIn = subtitleRow.TimeIn,
                                            TimeOut = subtitleRow.TimeOut,
                                            SubtitleText = subtitleRow.SubtitleText,
                                            Display = subtitleRow.DisplayFormat,
                                            Origin = subtitleRow.Origin,
                                            Extent = subtitleRow.Extent,
                                            HAlign = subtitleRow.HPositioning,
                                            VAlign = subtitleRow.VPositioning,
                                            TimeInFrames = subtitleRow.InTime != null
                                                ? (long)(subtitleRow.InTime * axPlayerController.FrameRate)
                                                : 0,
                                            TimeOutFrames = subtitleRow.OutTime != null
                                                ? (long)(subtitleRow.OutTime * axPlayerController.FrameRate)
                                                : 0,
                                            invalidTimeIn = subtitleRow.invalidInTime,
                                            invalidTimeOut = subtitleRow.invalidOutTime,
                                            inTimeErrorMsg = subtitleRow.inTimeErrorMsg,
                                            outTimeErrorMsg = subtitleRow.outTimeErrorMsg


                                        };
                                        irisCloudSubtitles.SubtitleData.Add(subtitleData);
                                        // Checks only the row just added against the one before
                                        // it, so overlap detection depends on rows arriving in
                                        // time order.
                                        CheckSubtitleRowsForInvalidTimes(irisCloudSubtitles.SubtitleData);
                                    }

                                    // The index advances even when no row is produced, so indexes
                                    // track positions in the source rather than the number of
                                    // exported rows.
                                    iIndex++;
                                }
                            }
                            else
                            {
                                // A paragraph without properties goes through the simpler
                                // overload, which yields exactly one row.
                                var subtitleRow = axPlayerController.subtitles.CreateSubtitleRows(subtitles, paragraph,
                                    iIndex);
                                if (subtitleRow != null)
                                {
                                    // Unlike the positioned branch, this record leaves
                                    // SubtitleType and the error-message fields at their defaults.
                                    var subtitleData = new IrisCloudSubtitleData
                                    {
                                        TimeIn = subtitleRow.TimeIn,
                                        TimeOut = subtitleRow.TimeOut,
                                        SubtitleText = subtitleRow.SubtitleText,
                                        Display = subtitleRow.DisplayFormat,
                                        Origin = subtitleRow.Origin,
                                        Extent = subtitleRow.Extent,
                                        HAlign = subtitleRow.HPositioning,
                                        VAlign = subtitleRow.VPositioning,
                                        TimeInFrames = subtitleRow.InTime != null
                                            ? (long)(subtitleRow.InTime * axPlayerController.FrameRate)
                                            : 0,
                                        TimeOutFrames = subtitleRow.OutTime != null
                                            ? (long)(subtitleRow.OutTime * axPlayerController.FrameRate)
                                            : 0,
                                        invalidTimeIn = subtitleRow.invalidInTime,
                                        invalidTimeOut = subtitleRow.invalidOutTime

                                    };
                                    irisCloudSubtitles.SubtitleData.Add(subtitleData);
                                    CheckSubtitleRowsForInvalidTimes(irisCloudSubtitles.SubtitleData);
                                }

                                iIndex++;
                            }
                        }
                    }

                    list.Add(irisCloudSubtitles);
                }
            }
            catch (Exception ex)
            {

            }

            return list;
        }
        /// <summary>
        /// Compares only the last two items in the list. If the earlier item's TimeOut sorts after
        /// the newer TimeIn, and their TimeIn values differ, both sides of the overlap are flagged.
        /// The newest item is then flagged on both sides when its TimeIn is not before its TimeOut.
        /// </summary>
        private void CheckSubtitleRowsForInvalidTimes(List<IrisCloudSubtitleData> SubtitleData)
        {
            if (SubtitleData != null && SubtitleData.Count > 0)
            {
                var subtitleDataItem = SubtitleData[SubtitleData.Count - 1];
                if (subtitleDataItem != null)
                {
                    if (SubtitleData.Count > 1)
                    {
                        var subtitleDataItem2 = SubtitleData[SubtitleData.Count - 2];
                        // Requiring different TimeIn values skips rows that start together, such
                        // as several positioned rows from one paragraph, which would otherwise be
                        // flagged against each other.
                        if (subtitleDataItem2 != null
                            && subtitleDataItem2.TimeOut.CompareTo(subtitleDataItem.TimeIn) > 0 && subtitleDataItem2.TimeIn != subtitleDataItem.TimeIn)
                        {
                            subtitleDataItem2.invalidTimeOut = true;
                            subtitleDataItem.invalidTimeIn = true;
                        }
                    }

                    // A zero-length item, where TimeIn equals TimeOut, is treated as invalid as
                    // well as a reversed one.
                    if (subtitleDataItem.TimeIn.CompareTo(subtitleDataItem.TimeOut) >= 0)
                    {
                        subtitleDataItem.invalidTimeIn = true;
                        subtitleDataItem.invalidTimeOut = true;
                    }
                }
            }
        }

        private Dictionary<Subtitle, AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam> subtitleToFileSequencePropertiesParams = new Dictionary<Subtitle, AssetPackage.FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam>();
        /// <summary>
        /// File extensions treated as video or image-sequence sources, compared with their leading
        /// dot.
        /// </summary>
        private List<string> videoFileExts = new List<string>() { ".emxf", ".avi", ".mov", ".mkv", ".dpx", ".tif", ".tiff", ".exr", ".mpg", ".mp4", ".m2t", ".m2ts", ".ts", ".gxf", ".wmv", ".m2v", ".m2p", ".bmp", ".gif", ".jpg", ".png", ".tga", ".jp2", ".m3u8" };
        private List<Track> m_tracks = new List<Track>();
        /// <summary>
        /// Reset replaces these extraction collections and buffers with fresh instances on every
        /// SetData call.
        /// </summary>
        private List<string> m_CCExtractorSubtitlesfile = new List<string>();
        private StringBuilder m_sMediaInfo608 = new StringBuilder();
        private StringBuilder m_sMediaInfo708 = new StringBuilder();
        private List<string> m_sCCExtractorSubtitleSourceFiles = new List<string>();
        private List<Process> subtitleExtractProcesses = new List<Process>();
        private List<string> tempLocationList = new List<string>();
        private int m_iCurrentActiveWindow = -1;
        public SubtitleSettings subtitleSettings = new SubtitleSettings();
        private MainDockingManager dockingManager = MainDockingManager.Instance(null);
        private List<BackgroundWorker> listBackgroundWorkerLangDetect = new List<BackgroundWorker>();
        private List<TextLangDetectionResult> langDetectResultsHistory = new List<TextLangDetectionResult>();
        /// <summary>
        /// Six slots, each starting at -1.
        /// </summary>
        private int[] iSubtitlesIndex = new int[] { -1, -1, -1, -1, -1, -1 };

        /// <summary>
        /// Keeps the controller, creates copies of the shared commands and binds each one to its
        /// handler. It then wires events and finishes through Initialise, so the first load of data
        /// happens during construction.
        /// </summary>
        public Subtitles(AXPlayerController inAXPlayerController, string sTempFolder, string sCachedSubtitleFile, List<Track> tracks, bool bEnableSubtitles, string sExtractionPath, bool bDeepScan, bool bShowHiddenCaptions, bool bIgnorePositioning, bool bUseCTC, bool bUseTCR, AppSettings.Playback.ControlTimeCode controlTimeCodeOffset, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame)
        {
            axPlayerController = inAXPlayerController;

            SelectSubtitleTrackCmd = CmdCopy(cmd_SelectSubtitleTrack);
            SelectSubtitleTypeCmd = CmdCopy(cmd_SelectSubtitleType);
            SelectTeletextPageCmd = CmdCopy(cmd_SelectTeletextPage);
            ToggleSubtitleViewer = CmdCopy(cmd_ToggleSubtitleViewer);
            CustomTeletextPageCmd = CmdCopy(cmd_CustomTeletextPage);

            RegisterCommandBinding(new List<CommandBinding>() { new CommandBinding(SelectSubtitleTrackCmd, SelectSubtitleTrack_Executed) }, null);
            RegisterCommandBinding(new List<CommandBinding>() { new CommandBinding(SelectSubtitleTypeCmd, SelectSubtitleType_Executed) }, null);
            RegisterCommandBinding(new List<CommandBinding>() { new CommandBinding(SelectTeletextPageCmd, SelectTeletextPageCmd_Executed) }, null);
            RegisterCommandBinding(new List<CommandBinding>() { new CommandBinding(ToggleSubtitleViewer, ToggleSubtitleViewer_Executed) }, null);
            RegisterCommandBinding(new List<CommandBinding>() { new CommandBinding(CustomTeletextPageCmd, CustomTeletextPageCmd_Executed) }, null);

            subtitleWindowList = new List<MainDockingManager.AppDockPanel>();

            // Removing each handler before adding it keeps each handler subscribed only once.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            dockingManager.LayoutApplied -= Subtitles_LayoutApplied;
            dockingManager.LayoutApplied += Subtitles_LayoutApplied;
            axPlayerController.AppSettingsApplied -= axPlayerController_AppSettingsApplied;
            axPlayerController.AppSettingsApplied += axPlayerController_AppSettingsApplied;

            Initialise(sTempFolder, sCachedSubtitleFile, tracks, bEnableSubtitles, sExtractionPath, bDeepScan, bShowHiddenCaptions, bIgnorePositioning, bUseCTC, bUseTCR, controlTimeCodeOffset, bIsImageSequence, bEnableSubtitlePreProcessing, dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame);
        }

        private void Initialise(string sTempFolder, string sCachedSubtitleFile, List<Track> tracks, bool bEnableSubtitles, string sExtractionPath, bool bDeepScan, bool bShowHiddenCaptions, bool bIgnorePositioning, bool bUseCTC, bool bUseTCR, AppSettings.Playback.ControlTimeCode controlTimeCodeOffset, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame)
        {
            // The collection is created before SetData, which runs here during construction.
            subtitleTrackDetailsList = new ObservableCollection<SubtitleTrackDetails>();
            SetData(sTempFolder, sCachedSubtitleFile, tracks, bEnableSubtitles, sExtractionPath, bDeepScan, bShowHiddenCaptions, bIgnorePositioning, bUseCTC, bUseTCR, controlTimeCodeOffset, bIsImageSequence, bEnableSubtitlePreProcessing, dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame);
        }

        /// <summary>
        /// After a docking layout is applied, the open subtitle viewers are refreshed.
        /// </summary>
        private void Subtitles_LayoutApplied(object sender, EventArgs e)
        {
            RefreshSubtitleViewers();
        }

        /// <summary>
        /// Builds the track list from plain file paths, then initialises. This path registers no
        /// commands or event handlers and does not assign the player controller.
        /// </summary>
        public Subtitles(string sTempFolder, string sCachedSubtitleFile, string videofile, List<string> subtitlesfile, bool bEnableSubtitles, string sExtractionPath, bool bDeepScan, bool bShowHiddenCaptions, bool bIgnorePositioning, bool bUseCTC, bool bUseTCR, AppSettings.Playback.ControlTimeCode controlTimeCodeOffset, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame)
        {
            List<Track> tracks = SetTracks(videofile, subtitlesfile);
            Initialise(sTempFolder, sCachedSubtitleFile, tracks, bEnableSubtitles, sExtractionPath, bDeepScan, bShowHiddenCaptions, bIgnorePositioning, bUseCTC, bUseTCR, controlTimeCodeOffset, bIsImageSequence, bEnableSubtitlePreProcessing, dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame);
        }

        /// <summary>
        /// Routes player property changes by name. A package change stops language detection and,
        /// when the package becomes null, also removes context menus and subtitle windows. A
        /// timecode-track change recomputes offsets, and a live-format or track change updates the
        /// live captions viewers.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                StopLangDetection();
                if (axPlayerController.currentAssetPackage is null)
                {
                    RemoveContextMenus();
                    ClearSubtitleWindows();
                }
            }
            else if (e.PropertyName == "timeCodeTrack")
            {
                UpdateSubtitleOffsets(true);
            }
            else if (e.PropertyName == "LiveSubtitlesFormat" || e.PropertyName == "SubtitleTrack")
            {
                UpdateLiveCaptionsViewers(axPlayerController.LiveSubtitlesFormat, axPlayerController.SubtitleTrack);
            }
        }

        /// <summary>
        /// Returns extraction state, flags, the temp path and the subtitle index to empty or
        /// default values; SetData calls it first and then sets the flags again from its arguments.
        /// </summary>
        private void Reset()
        {
            m_decoder = null;
            m_CCExtractorSubtitlesfile = new List<string>();
            SubtitleFileSources = new List<string>();
            m_sMediaInfo608 = new StringBuilder();
            m_sMediaInfo708 = new StringBuilder();
            m_sCCExtractorSubtitleSourceFiles = new List<string>();
            subtitleExtractProcesses = new List<Process>();
            m_bDeepScan = false;
            m_bShowHiddenCaptions = false;
            m_sTempLocation = null;
            m_bUseCTC = false;
            m_bUseTCR = false;
            bSetSubtitles = false;
            subtitlesIndex = 0;
        }

        /// <summary>
        /// Reloads all settings for a new source and chooses a new temp folder. Reset runs first so
        /// nothing from the previous source survives. SetSubtitleOffsets runs after the
        /// control-timecode setting and the frame values are stored.
        /// </summary>
        public void SetData(string sTempFolder, string sCachedSubtitleFile, List<Track> tracks, bool bEnableSubtitles, string sExtractionPath, bool bDeepScan, bool bShowHiddenCaptions, bool bIgnorePositioning, bool bUseCTC, bool bUseTCR, AppSettings.Playback.ControlTimeCode controlTimeCodeOffset, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame)
        {
            Reset();
            m_tracks = tracks;
            m_bEnableSubtitlePreProcessing = bEnableSubtitlePreProcessing;
            m_sCachedSubtitleFile = sCachedSubtitleFile;
            m_dblVideoFrameRate = dblVideoFrameRate;
            m_bVideoIsDropFrame = bVideoIsDropFrame;
            m_lStartOffsetFrame = lStartOffsetFrame;
            m_bEnableSubtitles = bEnableSubtitles;
            subtitleNames = new List<string>();
            m_subtitlesList = new List<Subtitle>();
            m_bDeepScan = bDeepScan;
            m_bShowHiddenCaptions = bShowHiddenCaptions;
            m_bIgnorePositioning = bIgnorePositioning;
            m_bUseCTC = bUseCTC;
            m_bUseTCR = bUseTCR;
            m_controlTimeCodeOffset = controlTimeCodeOffset;
            m_bIsImageSequence = bIsImageSequence;
            SetSubtitleOffsets();

            // Removes the dot from the random file name, for example "abcd1234.xyz" becomes
            // "abcd1234xyz", so the folder name has no extension-like part.
            string sRandomFolderName = Path.GetRandomFileName().Replace(".", "");
            string sDefaultTempLocation = Path.Combine(Path.GetTempPath(), sRandomFolderName);

            // A null, empty or whitespace-only extraction path means the system temp path is used.
            if (sExtractionPath == null || sExtractionPath.Trim() == "")
            {
                Singleton<Log>.Instance.AddAccessToFile("Using default windows temp location");
                m_sTempLocation = sDefaultTempLocation;
            }
            else
            {
                Singleton<Log>.Instance.AddAccessToFile("Using user-specified temp location");
                string sPath = sExtractionPath.Trim();
                if (!sExtractionPath.EndsWith("\\"))
                {
                    sPath += "\\";
                }
                // A user path gets a "Subtitles" subfolder, then the random folder inside it.
                m_sTempLocation = Path.Combine(sPath, "Subtitles", sRandomFolderName);
            }
            Singleton<Log>.Instance.AddAccessToFile("Temp location set to " + m_sTempLocation);

            // Runs before the existence check, so the loop below sees the directory state after
            // it.
            RemoveTempFiles();

            int iAttempt = 1;
            string sBaseTempLocation = m_sTempLocation;
            Singleton<Log>.Instance.AddAccessToFile("If temp location already exists, will try to use another");
            // Each retry is a numbered child of the first candidate, such as base\1 and then
            // base\2, not a sibling. The loop stops at attempt 99 even if that folder exists.
            while (Directory.Exists(m_sTempLocation) && iAttempt < 100)
            {
                m_sTempLocation = Path.Combine(sBaseTempLocation, iAttempt.ToString());
                iAttempt++;
            }

            try
            {
                Singleton<Log>.Instance.AddAccessToFile("Trying to create the temp folder " + m_sTempLocation);
                Directory.CreateDirectory(m_sTempLocation);
                Singleton<Log>.Instance.AddAccessToFile("Successfully created the temp folder " + m_sTempLocation);
                // Only a successfully created folder is added to the temp directory list.
                AddToTempDirList(m_sTempLocation);
            }
            catch (Exception ex)
            {
                Singleton<Log>.Instance.AddAccessToFile("Could not create temp folder. The error is " + ex.Message);
                Singleton<Log>.Instance.AddAccessToFile("Could not create temp folder. The stacktrace is " + ex.StackTrace);
                Singleton<Log>.Instance.AddAccessToFile("Creating alternative folder '" + sTempFolder + "'");
                // On failure the path falls back to the OS temp location; a message box is shown
                // only in GUI mode.
                m_sTempLocation = sDefaultTempLocation;
                if (AXPlayerController.Instance(null, false, null).isGUIMode())
                {
                    MessageBox.Show("The chosen temporary storage path cannot be created and the default OS temporary storage will be used. Please check the Captions/Subtitles temporary file storage settings in the options.");
                }
            }
        }

        /// <summary>
        /// Always adds a video track, which has no segments when videofile is null. A subtitle
        /// track is added whenever the list is non-null, even if it is empty. For example, a null
        /// video and one subtitle path give two tracks: an empty video track and an
        /// external-subtitle track with one segment.
        /// </summary>
        private List<Track> SetTracks(string videofile, List<string> subtitlesfile)
        {
            List<Track> tracks = new List<Track>();

            List<Segment> videoSegments = new List<Segment>();
            if (videofile != null)
            {
                videoSegments.Add(new Segment() { offsetAndRange = null, subtitleSrc = videofile });
            }
            Track track = new Track() { segments = videoSegments, trackType = Track.TrackType.VIDEO };
            tracks.Add(track);

            List<Segment> subtitleSegments = new List<Segment>();
            if (subtitlesfile != null)
            {
                foreach (string sSubtitleFile in subtitlesfile)
                {
                    subtitleSegments.Add(new Segment() { offsetAndRange = null, subtitleSrc = sSubtitleFile });
                }
                track = new Track() { segments = subtitleSegments, trackType = Track.TrackType.EXTERNAL_SUBTITLE };
                tracks.Add(track);
            }

            return tracks;
        }

        /// <summary>
        /// Overload for plain file paths that turns them into tracks through SetTracks and then
        /// calls the track-based SetData.
        /// </summary>
        public void SetData(string sTempFolder, string sCachedSubtitleFile, string videofile, List<string> subtitlesfile, bool bEnableSubtitles, string sExtractionPath, bool bDeepScan, bool bShowHiddenCaptions, bool bIgnorePositioning, bool bUseCTC, bool bUseTCR, AppSettings.Playback.ControlTimeCode controlTimeCodeOffset, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame)
        {
            List<Track> tracks = SetTracks(videofile, subtitlesfile);
            SetData(sTempFolder, sCachedSubtitleFile, tracks, bEnableSubtitles, sExtractionPath, bDeepScan, bShowHiddenCaptions, bIgnorePositioning, bUseCTC, bUseTCR, controlTimeCodeOffset, bIsImageSequence, bEnableSubtitlePreProcessing, dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame);
        }

        /// <summary>
        /// Sets each paragraph's offset start and end as copies of its times plus dblOffset. The
        /// raw times are changed only when an overlap forces a later start. When bSort is set, the
        /// paragraph list is replaced by one ordered by start time, so the overlap check compares
        /// neighbours in time.
        /// </summary>
        public void UpdateTimedSubtitlesWithOffset(Subtitle subtitles, double dblOffset, double dblFrameRate, bool bCheckOverlappedTimes, bool bSort)
        {
            TimeCode tcPreviousStart = null;
            TimeCode tcPreviousEnd = null;

            if (!(subtitles is null) && subtitles.Paragraphs != null)
            {
                if (bSort)
                {
                    subtitles.Paragraphs = subtitles.Paragraphs.OrderBy(o => o.StartTime.TotalMilliseconds).ToList();
                }

                foreach (Paragraph paragraph in subtitles.Paragraphs)
                {
                    TimeCode tcStart = new TimeCode(paragraph.StartTime.Hours, paragraph.StartTime.Minutes, paragraph.StartTime.Seconds, paragraph.StartTime.Milliseconds);
                    TimeCode tcEnd = new TimeCode(paragraph.EndTime.Hours, paragraph.EndTime.Minutes, paragraph.EndTime.Seconds, paragraph.EndTime.Milliseconds);

                    // The first paragraph is never adjusted, because there is no previous time to
                    // compare with.
                    if (bCheckOverlappedTimes && !(tcPreviousStart is null) && !(tcPreviousEnd is null) && !(tcStart is null) && !(tcEnd is null))
                    {
                        // A paragraph whose start and end both equal the previous one's is left as
                        // a duplicate and not moved.
                        if (tcPreviousStart.TotalMilliseconds != tcStart.TotalMilliseconds || tcPreviousEnd.TotalMilliseconds != tcEnd.TotalMilliseconds)
                        {
                            // Moves the start to the frame after the paragraph's own start frame,
                            // not past the previous end, so a longer overlap is shortened by only
                            // one frame. The move is skipped if it would reach or pass the
                            // paragraph's end.
                            if (tcPreviousEnd.TotalMilliseconds >= tcStart.TotalMilliseconds)
                            {
                                long lStartFrame = VideoMaths.ConvertMSToFrame(paragraph.StartTime.TotalMilliseconds, dblFrameRate);
                                TimeCode tcNextFrame = new TimeCode(VideoMaths.ConvertFrameToMS(lStartFrame + 1, dblFrameRate));
                                if (tcNextFrame.TotalMilliseconds < paragraph.EndTime.TotalMilliseconds)
                                {
                                    tcStart = new TimeCode(VideoMaths.ConvertFrameToMS(lStartFrame + 1, dblFrameRate));
                                    paragraph.StartTime = tcStart;
                                }
                            }
                        }
                    }

                    // Fresh TimeCode instances are used so that AddTime below changes only the
                    // offset copies and not the raw start and end.
                    paragraph.OffsetStartTime = new TimeCode(tcStart.Hours, tcStart.Minutes, tcStart.Seconds, tcStart.Milliseconds);
                    paragraph.OffsetEndTime = new TimeCode(tcEnd.Hours, tcEnd.Minutes, tcEnd.Seconds, tcEnd.Milliseconds);
                    paragraph.OffsetStartTime.AddTime(dblOffset);
                    paragraph.OffsetEndTime.AddTime(dblOffset);

                    // The adjusted start is carried forward, so the next comparison uses the moved
                    // value.
                    tcPreviousStart = tcStart;
                    tcPreviousEnd = tcEnd;
                }
            }
        }
    }
}
