/*
 * Finds captions and subtitles in video and caption files, extracts them with helper executables,
 * and turns the results into Subtitle objects. ProcessSubtitles drives a run: it sorts the input
 * paths, calls DecodeSubtitles for each video-like file, then ConvertSubtitles, then removes
 * temporary folders. DecodeSubtitles probes a file with mediainfo, starts helpers whose progress
 * lines fill m_sProgress, and waits while a WinForms timer reports progress. It then registers
 * each preprocessed .ast file with a label in m_subFilenameToSubType. ConvertSubtitles reads every
 * registered file through ReadCaptions on a worker thread, while the waits pump messages with
 * Application.DoEvents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using BidiSharp;
using Captions_Decoder;
using Dorvorio.SubtitleEdit.Forms;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO.DataTypeHandle;
using IXVELIO.Text;
using IXVELIO.Util;
using IXVELIO.XML;
using SubtitleConverter.Converters;
using SubtitleConverter.Converters.son;
using Path = System.IO.Path;


namespace CaptionsDecoderLibrary
{
    /// <summary>
    /// Holds the settings and results for a decode run. Use the constructor that takes arguments
    /// for the pipeline, because only Initialise creates m_subtitleNames and records the paths and
    /// frame rates that the later steps read.
    /// </summary>
    public class CaptionsDecoderLibrary
    {
        /// <summary>
        /// Lowercase match text. Mediainfo lines are lowercased before they are compared, so this
        /// value is searched for inside format values to spot DVB subtitle tracks.
        /// </summary>
        private const string DVB_SUBTITLE = "dvb subtitle";
        /// <summary>
        /// Prefix of Teletext .ast file names. Its length is cut off the file name to get the page
        /// label, so "Teletext888" gives "888".
        /// </summary>
        private const string sTeletext = "Teletext";
        private const string sDVB = "DVBTrack";
        /// <summary>
        /// Middle part of the label given to every DVBTrack*.ast file. It is public and static, so
        /// one value is shared by all instances.
        /// </summary>
        public static string m_sDVBSubtitle = "DVB Subtitle";
        private enum SubtitleStage { Extract, Convert };
        /// <summary>
        /// Result list, filled by ConvertSubtitleFiles in track order. Each Subtitle is added here
        /// and its display name to m_subtitleNames in the same step.
        /// </summary>
        public List<Subtitle> m_subtitlesList = new List<Subtitle>();

        /// <summary>
        /// m_subtitlesfile and m_sSubtitleSourceFiles are parallel '|'-joined lists: files to
        /// convert, and the source of each. AddSubtitlesFile and ConvertSubtitles keep them in
        /// step, so entry i of one belongs to entry i of the other, and ConvertSubtitleFiles pairs
        /// them by index.
        /// </summary>
        private string m_subtitlesfile = "";
        /// <summary>
        /// The caller's '|'-joined file list. ProcessSubtitles splits it,
        /// StartProcessSubtitlesTimer may swap TTML files into it or append them, and
        /// ConvertSubtitles appends it to both paired lists.
        /// </summary>
        private string m_extSubtitlesfile = "";
        /// <summary>
        /// Same paired layout as m_subtitlesfile, filled by AddCCExtractorSubtitlesFile.
        /// ConvertSubtitles only checks whether it is empty.
        /// </summary>
        private string m_sCCExtractorSubtitleSourceFiles = "";
        private string m_CCExtractorSubtitlesfile = "";
        private string m_sSubtitleSourceFiles = "";
        private string m_sLanguage = "";
        private bool m_bEncryptedDCPSubtitles = false;
        /// <summary>
        /// Frame rate passed to CaptionsDecoder.exe. process_MediaInfoDataReceived overwrites this
        /// default when it parses a video "Frame rate" line.
        /// </summary>
        private double m_dblFrameRate = 29.97;
        /// <summary>
        /// Two code page numbers, handed to Main whenever ReadCaptions creates the general subtitle
        /// reader.
        /// </summary>
        public class cPACCodePages
        {
            public int CodePage1 { get; set; }
            public int CodePage2 { get; set; }
        }
        private enum MediaInfoTagSearch { NONE, GENERAL, TEXT, VIDEO };

        /// <summary>
        /// Position in subtitleExtractProcesses of the helper started by each Decode method, or -1
        /// until that method runs. DecodeGXF also stores its index in m_iDecodeMPGProcessIndex.
        /// </summary>
        private int m_iPictureStreamProcessIndex = -1;
        private int m_iDecodeTSAVCProcessIndex = -1;
        private int m_iDecodeMPGProcessIndex = -1;
        private int m_iDecodeAXUtilitiesProcessIndex = -1;

        /// <summary>
        /// Last percentage reported through m_method. DisplayProgress never reports below it, and
        /// -1 means nothing has been shown yet.
        /// </summary>
        private int m_iLastPercentage = -1;
        /// <summary>
        /// Position and count of this instance's file within a batch. They scale progress and
        /// decide when the final messages are shown.
        /// </summary>
        private int m_iFileNumber = 0;
        private int m_iFileCount = 0;
        /// <summary>
        /// When m_bDecodeEmbeddedSubtitles is set and the temp drive has less free space than this,
        /// StartProcessSubtitlesTimer returns 2.
        /// </summary>
        private const long MinFreeDriveSpace = 1048576; // 1MB in bytes.

        /// <summary>
        /// Lower bound for the length of the array ConvertSubtitleFiles returns.
        /// </summary>
        private const int NUM_PREPROCESSED_FORMATS = 7;
        /// <summary>
        /// Highest service number that GenerateServiceNumberParam emits.
        /// </summary>
        private const int Max708SubtitleServiceNumber = 63;

        /// <summary>
        /// Maps a subtitle's FileName2 to the track numbers ConvertSubtitleFiles gave it.
        /// ProcessSubtitles recreates it, so it is null until that method gets past its
        /// preprocessing check.
        /// </summary>
        public Dictionary<string, List<int>> FileToSubtitleTracks { get; set; }
        private string m_videofile;
        /// <summary>
        /// Set to true by the mediainfo handler when a section header is exactly "video". Nothing
        /// in this class resets it.
        /// </summary>
        public bool IsVideo { get; set; }
        /// <summary>
        /// Separator between the entries of every joined file list here.
        /// </summary>
        private const char m_sFilenameSeparator = '|';
        /// <summary>
        /// When set, DecodeSubtitles skips the mediainfo probe and MXF split. Initialise registers
        /// it as the first subtitle file unless the input is an image sequence.
        /// </summary>
        private string m_sCachedSubtitleFile = null;
        private bool m_bDeepScan = false;
        private bool m_b169AspectRatio = false;
        private bool m_bShowHiddenCaptions = false;
        private bool m_bIgnorePositioning = false;
        private bool m_bCancelExtractingSubtitles = false;
        private bool m_bCancelConvertingSubtitles = false;

        /// <summary>
        /// One progress value per pre-process or helper, normally 0 to 100; an AXUtilities slot
        /// starts at -100. Helper output handlers write these values on thread-pool threads while
        /// DisplayProgress reads them.
        /// </summary>
        private List<int> m_sProgress;
        /// <summary>
        /// Helper processes started for the current input. DecodeSubtitles recreates the list and
        /// AllProcessesDone polls it.
        /// </summary>
        private List<Process> subtitleExtractProcesses;

        /// <summary>
        /// Number of progress slots added ahead of the per-track slots. SetSubtitleProgress adds it
        /// to a track number to find that track's slot.
        /// </summary>
        private int m_iPreSubtitleExtractProcesses = 0;
        /// <summary>
        /// Each of these builders keeps the first matching mediainfo format line for its kind; DVB
        /// lines are appended. process_MediaInfoDataReceived fills them and GetMediaInfo parses
        /// them. m_sMediaInfoTTML holds only the marker "ttml".
        /// </summary>
        private System.Text.StringBuilder m_sMediaInfo608 = new System.Text.StringBuilder();
        private System.Text.StringBuilder m_sMediaInfo708 = new System.Text.StringBuilder();
        private System.Text.StringBuilder m_sMediaInfoTTML = new System.Text.StringBuilder();
        /// <summary>
        /// Extensions of files that may carry embedded captions. ProcessSubtitles checks whether
        /// any entry contains a file's extension.
        /// </summary>
        public static List<string> VideoFormatExtensions = new List<string>() { ".mxf", ".avi", ".mov", ".dpx", ".mpg", ".mp4", ".m2t", ".m2ts", ".ts", ".gxf", ".wmv", ".m2v", ".m2p" };
        private System.Text.StringBuilder m_sTeletext = new System.Text.StringBuilder();
        private System.Text.StringBuilder m_sMediaInfoDVB = new System.Text.StringBuilder();
        /// <summary>
        /// Maps an extracted file path to the label "track type|track name|source folder", or to
        /// "TTML". ConvertSubtitleFiles reads these labels to name tracks and set track numbers.
        /// </summary>
        private Dictionary<string, string> m_subFilenameToSubType;
        private bool m_bDisplayEscapeToCancel = true;

        private bool m_bContainsEmbedded = false;
        private bool m_bIsGXF = false;
        private bool m_bIsMXF = false;
        private bool m_bIsAVC = false;
        private bool m_bIsMPEG4 = false;
        private bool m_bIsMPEGTS = false;
        private bool m_bIsMPEGVideo = false;
        private bool m_b608Subtitles = false;
        private bool m_b708Subtitles = false;

        private bool m_bTeletextSubtitles = false;
        private bool m_bContainsDVB = false;

        private string m_sAncillaryStreamFile = null;

        private bool m_bUseCaptionsDecoder = false;
        private string m_sPictureStreamFile;
        /// <summary>
        /// Only read by the low-space check at the end of StartProcessSubtitlesTimer.
        /// </summary>
        private bool m_bDecodeEmbeddedSubtitles = false;

        /// <summary>
        /// WinForms timer that ticks every 100 ms on the UI thread. Its ticks run only while the
        /// wait loop calls Application.DoEvents.
        /// </summary>
        private System.Windows.Forms.Timer m_progressTimer;
        private Action<string> m_method;
        /// <summary>
        /// Paths the caller should treat as sources. With preprocessing off this is the video
        /// alone; otherwise it holds each embedded input whose mediainfo output reported no TTML.
        /// </summary>
        public List<string> SubtitleFileSources;
        private bool m_bEnableEmbeddedSubtitles = false;
        private bool m_bIsImageSequence = false;

        /// <summary>
        /// Inputs sorted by ProcessSubtitles. Each embeddedCaptions entry is decoded into its own
        /// numbered temp folder, named after its index.
        /// </summary>
        private List<string> embeddedCaptions = new List<string>();
        private List<string> externalCaptions = new List<string>();
        private string sTempLocation;
        private bool m_bEnableSubtitlePreProcessing;
        private double m_dblVideoFrameRate;
        private bool m_bVideoIsDropFrame;
        private long m_lStartOffsetFrame;
        private ScenaristClosedCaption.SCCFrameRateData m_SCCFrameRate;
        private SONFrameRateData m_SONFrameRate;
        /// <summary>
        /// The mediainfo section the text output is in. Header lines set it, and each following
        /// key/value line is read against it.
        /// </summary>
        private MediaInfoTagSearch m_MediaInfoSearch;
        private Thread m_convertSubsThread;
        /// <summary>
        /// When this is true and the input is MXF, DecodeSubtitles splits the MXF and collects its
        /// essence files. The mediainfo handler also sets it when it sees a TTML track.
        /// </summary>
        private bool m_bForceAncillaryDeepscan;
        private string m_sProductInfoString;
        private int? m_minFramesToDisplayTextBeforeError;
        private cPACCodePages PACCodePages;
        /// <summary>
        /// CancelSubtitleConversion cancels this decoder if it is set.
        /// </summary>
        private son sonFile;

        /// <summary>
        /// Copies every setting into fields first. RemoveTempFiles then clears the extraction
        /// folder and its empty parent. m_videofile must already be set at that point, because
        /// AddSubtitlesFile pairs the cached file with it as its source.
        /// </summary>
        private void Initialise(string sCachedSubtitleFile,
            string videofile,
            string subtitlesfile,
            string sExtractionPath,
            bool bEnableEmbeddedSubtitles,
            bool bDeepScan,
            bool bShowHiddenCaptions, cPACCodePages codePages, bool bIgnorePositioning, bool bIsImageSequence, bool bEnableSubtitlePreProcessing, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame, string sLanguageOverride, ScenaristClosedCaption.SCCFrameRateData SCCFrameRate, SONFrameRateData SONFrameRate,
            Action<string> displayProgressMethod = null, bool bDisplayEscapeToCancel = true,int iFileNumber = 0, int iFileCount = 1, bool bEncryptedDCPSubtitles = false, bool bForceAncillaryDeepscan = false, string sProductInfoString = null,
            int? minFramesToDisplayTextBeforeError = null)
        {
            m_minFramesToDisplayTextBeforeError = minFramesToDisplayTextBeforeError;
            m_sProductInfoString = sProductInfoString;
            m_sLanguage = sLanguageOverride;
            m_bForceAncillaryDeepscan = bForceAncillaryDeepscan;
            m_bEncryptedDCPSubtitles = bEncryptedDCPSubtitles;
            m_iFileNumber = iFileNumber;
            m_iFileCount = iFileCount;
            m_bEnableSubtitlePreProcessing = bEnableSubtitlePreProcessing;
            m_bIsImageSequence = bIsImageSequence;
            m_method = displayProgressMethod;
            m_sCachedSubtitleFile = sCachedSubtitleFile;
            m_videofile = videofile;
            m_extSubtitlesfile = subtitlesfile;
            m_bEnableEmbeddedSubtitles = bEnableEmbeddedSubtitles;
            m_dblVideoFrameRate = dblVideoFrameRate;
            m_bVideoIsDropFrame = bVideoIsDropFrame;
            m_lStartOffsetFrame = lStartOffsetFrame;
            m_SCCFrameRate = SCCFrameRate;
            m_SONFrameRate = SONFrameRate;

            m_bDeepScan = bDeepScan;
            m_bShowHiddenCaptions = bShowHiddenCaptions;
            PACCodePages = codePages;
            m_bIgnorePositioning = bIgnorePositioning;
            sTempLocation = sExtractionPath;
            m_bDisplayEscapeToCancel = bDisplayEscapeToCancel;
            // This list is created only here, so the parameterless constructor leaves it null.
            m_subtitleNames = new List<string>();
            RemoveTempFiles();
            if (!m_bIsImageSequence && m_sCachedSubtitleFile != null)
            {
                AddSubtitlesFile(m_sCachedSubtitleFile);
            }
            
        }
        public List<Subtitle> GetSubtitlesList()
        {
            return m_subtitlesList;
        }

        public List<string> GetSubtitlesNames()
        {
            return m_subtitleNames;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries not yet visited. A subtitle with
        /// null or empty Paragraphs is dropped. m_subtitleNames is left as it is.
        /// </summary>
        public void RemoveSubtitlesWithNoText()
        {
            if (m_subtitlesList is object)
            {
                for (int i = m_subtitlesList.Count - 1;
                    i >= 0;
                    i -= 1)
                {
                    Subtitle subtitle = m_subtitlesList[i];
                    if (subtitle.Paragraphs == null || subtitle.Paragraphs.Count == 0)
                    {
                        m_subtitlesList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards every argument unchanged to Initialise. Apart from storing settings, clearing
        /// the extraction folder and registering a cached file, all work waits for
        /// ProcessSubtitles.
        /// </summary>
        public CaptionsDecoderLibrary(string sCachedSubtitleFile,
            string videofile,
            string subtitlesfile,
            string sExtractionPath,
            bool bEnableEmbeddedSubtitles,
            bool bDeepScan, 
            bool bShowHiddenCaptions,
            cPACCodePages codePages,
            bool bIgnorePositioning, 
            bool bIsImageSequence, 
            bool bEnableSubtitlePreProcessing,
            double dblVideoFrameRate, 
            bool bVideoIsDropFrame, 
            long lStartOffsetFrame, 
            string sLanguage,
            ScenaristClosedCaption.SCCFrameRateData SCCFrameRate, SONFrameRateData SONFrameRate,
            Action<string> displayProgressMethod = null, bool bDisplayEscapeToCancel = true,int iFileNumber = 0, int iFileCount = 1, 
            bool bEncryptedDCPSubtitles = false, bool bForceAncillaryDeepscan = false, string sProductInfoString = null, int? minFramesToDisplayTextBeforeError = null)
        {
            Initialise(sCachedSubtitleFile, videofile, subtitlesfile, sExtractionPath, bEnableEmbeddedSubtitles, bDeepScan, bShowHiddenCaptions, codePages, bIgnorePositioning, bIsImageSequence, bEnableSubtitlePreProcessing, dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame, 
                sLanguage,
                SCCFrameRate,SONFrameRate, 
                displayProgressMethod, bDisplayEscapeToCancel,iFileNumber, iFileCount, bEncryptedDCPSubtitles, bForceAncillaryDeepscan, sProductInfoString, minFramesToDisplayTextBeforeError);
        }

        /// <summary>
        /// return true if any embedded subtitles/captions were found.
        /// </summary>
        public bool ProcessSubtitles(bool bGUIMode)
        {
            // Returns true only if some DecodeSubtitles call set its out flag. That happens when
            // the forced MXF split renamed an image essence stream. Any exception ends the run
            // early and returns the flag as it stood then.
            bool bFoundEmbedded = false;
            try
            {
                SubtitleFileSources = new List<string>();

                // With preprocessing off, nothing is extracted or converted; only the video path
                // is listed as a source.
                if (!m_bEnableSubtitlePreProcessing)
                {
                    if (m_videofile != null)
                    {
                        SubtitleFileSources.Add(m_videofile);
                    }
                    return false;
                }

                embeddedCaptions = new List<string>();
                externalCaptions = new List<string>();
                FileToSubtitleTracks = new Dictionary<string, List<int>>();

                // Embedded scanning is switched on here whatever the constructor was given, so the
                // video file is queued whenever it is present.
                m_bEnableEmbeddedSubtitles = true;

                if (m_bEnableEmbeddedSubtitles && m_videofile != null)
                {
                    embeddedCaptions.Add(m_videofile);
                }

                if (m_extSubtitlesfile != null)
                {
                    // Empty segments from leading, trailing or doubled separators are skipped. A
                    // file goes to embeddedCaptions when any VideoFormatExtensions entry contains
                    // its extension. A name with no extension gives an empty string, which every
                    // entry contains, so it is also treated as embedded.
                    string[] subtitleFiles = m_extSubtitlesfile.Split(m_sFilenameSeparator);
                    for (int ii = 0; ii < subtitleFiles.Length; ii++)
                    {
                        string sSubtitleFile = subtitleFiles[ii];
                        if (sSubtitleFile != "")
                        {
                            if (VideoFormatExtensions.FirstOrDefault(x => x.Contains(Path.GetExtension(sSubtitleFile))) == null)
                            {
                                externalCaptions.Add(sSubtitleFile);
                            }
                            else
                            {
                                embeddedCaptions.Add(sSubtitleFile);
                            }
                        }
                    }
                }
                if (embeddedCaptions.Count > 0)
                {
                    for (int ii = 0; ii < embeddedCaptions.Count; ii++)
                    {
                        try
                        {
                            // Folder ii is the working folder for embedded input ii, used by
                            // DecodeSubtitles and the helpers. If it cannot be created, a message
                            // appears only in GUI mode, and the helpers later mark their own
                            // progress as complete.
                            Directory.CreateDirectory(Path.Combine(sTempLocation, ii.ToString()));
                        }
                        catch (Exception ex)
                        {
                            if (bGUIMode)
                            {
                                MessageBox.Show("The chosen temporary storage path cannot be created and the default OS temporary storage will be used. Please check the Captions/Subtitles temporary file storage settings in the options.");
                            }
                        }
                    } 
                }

                if (embeddedCaptions.Count > 0)
                {
                    m_subFilenameToSubType = new Dictionary<string, string>();
                    for (int ii = 0; ii < embeddedCaptions.Count; ii++)
                    {
                        bool bRes = false;
                        // Cleared for each file so the TTML check below reflects only that file's
                        // mediainfo output. Files with TTML are left out of SubtitleFileSources.
                        m_sMediaInfoTTML = new System.Text.StringBuilder();
                        DecodeSubtitles(embeddedCaptions[ii], ii, out bRes);
                        if (bRes)
                        {
                            bFoundEmbedded = true;
                        }
                        if (m_sMediaInfoTTML.Length == 0)
                        {
                            SubtitleFileSources.Add(embeddedCaptions[ii]);
                        }
                    }
                }
                if (!m_bCancelExtractingSubtitles)
                {
                    // Conversion is skipped after a cancel during extraction.
                    ConvertSubtitles();
                }

                // With the flag set, only the PreProcessed folders are removed and the numbered
                // folders stay. Otherwise the whole extraction folder is removed.
                RemoveTempFiles(bFoundEmbedded);
            }
            catch (Exception e)
            {
            }

            return bFoundEmbedded;
        }

        public CaptionsDecoderLibrary()
        {
    
        }
        /// <summary>
        /// Kills any helper that is still running when the object is collected.
        /// </summary>
        ~CaptionsDecoderLibrary()
        {
            KillSutitleExtractionProcesses();
        }

        /// <summary>
        /// Appends to both paired lists, with m_videofile as the source. Example: two calls with
        /// a.ast and b.ast while m_videofile is v.mxf give "a.ast|b.ast" and "v.mxf|v.mxf". A null
        /// m_videofile leaves an empty source segment, which ConvertSubtitleFiles reads as not
        /// embedded.
        /// </summary>
        public void AddSubtitlesFile(string sFile)
        {
            externalCaptions.Add(sFile);

            if (m_subtitlesfile == "")
            {
                m_subtitlesfile = sFile;
                m_sSubtitleSourceFiles = m_videofile;
            }
            else
            {
                m_subtitlesfile = m_subtitlesfile + m_sFilenameSeparator + sFile;
                m_sSubtitleSourceFiles = m_sSubtitleSourceFiles + m_sFilenameSeparator + m_videofile;
            }
        }

        /// <summary>
        /// Same pairing rule as AddSubtitlesFile, applied to the CCExtractor pair of lists.
        /// </summary>
        private void AddCCExtractorSubtitlesFile(string sFile)
        {
            if (m_CCExtractorSubtitlesfile == "")
            {
                m_CCExtractorSubtitlesfile = sFile;
                m_sCCExtractorSubtitleSourceFiles = m_videofile;
            }
            else
            {
                m_CCExtractorSubtitlesfile = m_CCExtractorSubtitlesfile + m_sFilenameSeparator + sFile;
                m_sCCExtractorSubtitleSourceFiles = m_sCCExtractorSubtitleSourceFiles + m_sFilenameSeparator + m_videofile;
            }
        }

        /// <summary>
        /// Deletes the extraction folder, or only the folders named PreProcessed beneath it. It
        /// then deletes the parent folder if that is left empty. All errors are ignored, so a
        /// locked file leaves its folder in place without any report.
        /// </summary>
        public void RemoveTempFiles(bool bDeletePreProcessedFolderOnly = false)
        {
            try
            {
                if (sTempLocation != null && Directory.Exists(sTempLocation))
                {

                    if (bDeletePreProcessedFolderOnly)
                    {
                        foreach (string dir in Directory.EnumerateDirectories(sTempLocation, "*", SearchOption.AllDirectories))
                        {
                            if (Path.GetFileName(dir) == "PreProcessed")
                            {
                                Directory.Delete(dir, true);
                            }
                        }
                    }
                    else
                    {
                        Directory.Delete(sTempLocation, true);
                    }
                    // The parent folder is also removed once it has no subfolders or files left.
                    var parent = Directory.GetParent(sTempLocation).FullName;
                    if (Directory.GetFileSystemEntries(parent).Length == 0)
                    {
                        Directory.Delete(parent, true);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }



        /// <summary>
        /// Kills one process if it is still running. Errors are ignored, including the one raised
        /// for a process that never started.
        /// </summary>
        private void KillProcess(Process process)
        {
            if (process != null)
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Kills every helper of the current input that is still running. It is called after the
        /// wait loop and from the finalizer.
        /// </summary>
        private void KillSutitleExtractionProcesses()
        {
            if (subtitleExtractProcesses != null)
            {
                foreach (Process process in subtitleExtractProcesses)
                {
                    if (process != null)
                    {
                        try
                        {
                            if (!process.HasExited)
                            {
                                process.Kill();
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds "1,2,...,63": every service number from 1 to Max708SubtitleServiceNumber,
        /// comma-separated, with no trailing comma.
        /// </summary>
        private string GenerateServiceNumberParam()
        {
            System.Text.StringBuilder retVal = new System.Text.StringBuilder();
            for (int ii = 1;
                ii <= Max708SubtitleServiceNumber;
                ii++)
            {
                if (ii != Max708SubtitleServiceNumber)
                {
                    retVal.Append(ii.ToString() + ",");
                }
                else
                {
                    retVal.Append(ii.ToString());
                }
            }

            return retVal.ToString();
        }


        /// <summary>
        /// Finished means the helper has exited and its progress slot reads 100. A null entry
        /// counts as finished, and an exception leaves the result true.
        /// </summary>
        private bool AXUtilitiesProcessFinished()
        {
            bool bFinished = true;
            var decodeProcess = subtitleExtractProcesses[m_iDecodeAXUtilitiesProcessIndex];

            if (decodeProcess != null)
            {
                try
                {
                    bFinished &= decodeProcess.HasExited && (m_sProgress[m_iDecodeAXUtilitiesProcessIndex] == 100);
                }
                catch (Exception ex)
                {
                }
            }

            return bFinished;

        }

        /// <summary>
        /// Returns the AND of HasExited over the non-null helpers, so an empty list counts as done.
        /// A process that was added but never started, because its folder could not be created,
        /// makes HasExited throw; the catch leaves it counted as done.
        /// </summary>
        private bool AllProcessesDone()
        {
            bool bFinished = true;
            foreach (var process in subtitleExtractProcesses)
            {
                if (process != null)
                {
                    try
                    {
                        bFinished &= process.HasExited;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return bFinished;
        }

        /// <summary>
        /// Blocks until every helper exits. Helpers that never started throw, and the catch skips
        /// them.
        /// </summary>
        private void EnsureProcessesExited()
        {
            if (subtitleExtractProcesses != null)
            {
                foreach (Process process in subtitleExtractProcesses)
                {
                    if (process != null)
                    {
                        try
                        {
                            process.WaitForExit();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs mediainfo with XML output and returns one CaptionInfo per Text track that has both
        /// a Format and an ID. No output gives an empty list. An ID containing '-' keeps its second
        /// part, so "1-200" gives "200".
        /// </summary>
        public static List<CaptionInfo> GetSubtitleDataFromMediaInfo(string sFilename)
        {
            List<CaptionInfo> result = new List<CaptionInfo>();
            var mediaInfo = ProcessHelper.RunProcess(System.Windows.Forms.Application.StartupPath + $@"\mediainfo.exe", $"--Output=XML \"{FileUtil.PrependStringForLongFilenames(sFilename)}\"", null, false, 20000, true, true);
            if (mediaInfo.output.IsNullOrEmpty())
            {
                return result;
            }

            XDocument doc = XDocument.Parse(mediaInfo.output);
            // Removing the namespaces lets the plain XPath below match element names.
            doc.StripNamespace();

            // Read from mediainfo.  Searching is tricky unless we get the namespace.
            var mediaTag = doc.XPathSelectElement(@"/MediaInfo/media");
            if (mediaTag != null)
            {
                var tracks = mediaTag.XPathSelectElements(@"track[@type=""Text""]");
                if (tracks != null)
                {
                    for (int ii = 0; ii < tracks.Count(); ii++)
                    {
                        var track = tracks.ElementAt(ii);
                        if (track != null)
                        {

                            bool bError = false;
                            var formatTag = track.Element("Format");
                            string sFormat = null;
                            string sID = null;
                            if (formatTag != null)
                            {
                                sFormat = formatTag.Value;
                            }
                            else
                            {
                                bError = true;
                            }
                            var idTag = track.Element("ID");
                            if (idTag != null)
                            {
                                sID = idTag.Value;
                                if (sID != null)
                                {
                                    string[] idParts = sID.Split('-');
                                    if (idParts != null && idParts.Length > 1)
                                    {
                                        sID = idParts[1];
                                    }
                                }
                            }
                            else
                            {
                                bError = true;
                            }
                            if (!bError)
                            {
                                CaptionInfo captionInfo = new CaptionInfo()
                                {
                                    Format = sFormat,
                                    ID = sID
                                };
                                result.Add(captionInfo);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resets all detection state, runs mediainfo in text mode, and lets
        /// process_MediaInfoDataReceived sort the output lines into the builders. It then sets each
        /// ref flag from the builders and sets m_bContainsEmbedded if any kind was found.
        /// </summary>
        public void GetMediaInfo(string sFilename, ref bool bContains608, ref bool bContains708, 
            ref bool bContainsTeletext, ref bool bContainsDVB)
        {
            bContains608 = false;
            bContains708 = false;
            bContainsTeletext = false;
            bContainsDVB = false;
            m_MediaInfoSearch = MediaInfoTagSearch.NONE;
            m_sMediaInfo608.Clear();
            m_sMediaInfo708.Clear();
            m_sMediaInfoTTML.Clear();
            m_sTeletext.Clear();
            m_sMediaInfoDVB.Clear();
            m_bContainsEmbedded = false;

            Process process = new Process();

            string sTempFilename = sFilename;

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            process.StartInfo.Arguments = "--File_Eia608_DisplayEmptyStream=1" +
                                          " --File_Eia708_DisplayEmptyStream=1" +
                                          " \"" + FileUtil.PrependStringForLongFilenames(sTempFilename) + "\"";

            process.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + $@"\mediainfo.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_MediaInfoDataReceived);

            process.Start();

            process.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the asynchronous output events to
            // finish, so every line is in the builders before they are parsed.
            EnsureProcessesExited();
            process.WaitForExit();

            // A builder holds a line such as "Format : EIA-608". The text after the first ':' is
            // trimmed, lowercased and compared, so that line sets bContains608.
            string[] sMediaInfo608 = m_sMediaInfo608.ToString().Split(':');
            string[] sMediaInfo708 = m_sMediaInfo708.ToString().Split(':');
            string[] sTeletext = m_sTeletext.ToString().Split(':');
            string[] sDVB = m_sMediaInfoDVB.ToString().Split('-');

            if (sMediaInfo608.Length > 1 && (sMediaInfo608[1].ToLower().Trim() == "eia-608"))
            {
                bContains608 = true;
            }
            if (sMediaInfo708.Length > 1 && (sMediaInfo708[1].ToLower().Trim() == "eia-708"))
            {
                bContains708 =  true;
            }
            if (sTeletext.Length > 1 && sTeletext[1].ToLower().Trim().Contains("teletext"))
            {
                bContainsTeletext =  true;
            }
            // DVB lines were joined with '-', so only the first one is split at ':' and checked
            // for DVB_SUBTITLE.
            if (sDVB.Length > 0)
            {
                string[] sDVBtmp = sDVB[0].Split(':');
                if (sDVBtmp.Length > 1 && (sDVBtmp[1].ToLower().Trim().Contains(DVB_SUBTITLE)))
                {
                    bContainsDVB = true;
                }
            }

            if (bContains608 || bContains708 || bContainsTeletext || bContainsDVB)
            {
                m_bContainsEmbedded = true;
            }
        }

        /// <summary>
        /// Starts mxfsplit.exe in the numbered folder and does not wait for it. Its "%NN" progress
        /// lines and a folder-creation failure both write progress slot 0, so that slot must
        /// already exist. No process index is recorded.
        /// </summary>
        private void ExtractAncillaryStream(string sVideofile,int iSubtitleFileNumber)
        {

            string sRunningPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            
            Process process = new Process();


            subtitleExtractProcesses.Add(process);


            var sOutputDir = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

            try
            {
                Directory.CreateDirectory(sOutputDir);
            }
            catch (Exception ex)
            {
                // Failed creating temp directory. Mark complete.
                m_sProgress[0] = 100;
                return;
            }

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = sOutputDir;

            process.StartInfo.Arguments = "-% -1 -q" +
                                        " \"" + FileUtil.PrependStringForLongFilenames(sVideofile) + "\"";

            process.StartInfo.FileName = sRunningPath + $@"\mxfsplit.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_ExtractAncillaryProgress);
            process.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);


            process.Start();

            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Clears m_sAncillaryStreamFile whenever the split helper raises an error-data event.
        /// </summary>
        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            m_sAncillaryStreamFile = null;
        }

        /// <summary>
        /// Lines are lowercased. A line starting with '%' carries the number after it, so "%42"
        /// stores 42 in slot 0.
        /// </summary>
        private void process_ExtractAncillaryProgress(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                string sData = e.Data.ToLower();
                if (sData.StartsWith("%"))
                {
                    m_sProgress[0] = Convert.ToInt32(sData.Substring(1));
                }
            }
        }


        /// <summary>
        /// Starts CaptionsDecoder.exe on the file without waiting and writes into the numbered
        /// folder. The index is read before the process is added, so it names the new entry. The
        /// arguments are the file, the 16:9 flag, the output folder, the frame rate, then fixed
        /// values and option flags. The value after the hidden-captions flag is 1 here, 2 in
        /// DecodeMPG and 3 in DecodeGXF.
        /// </summary>
        private void DecodeTSAVCStream(string sFilename, int iSubtitleFileNumber)
        {

            string sRunningPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Process process = new Process();

            m_iDecodeTSAVCProcessIndex = subtitleExtractProcesses.Count;

            subtitleExtractProcesses.Add(process);


            var sCaptionDir = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

            try
            {
                Directory.CreateDirectory(sCaptionDir);
            }
            catch (Exception ex)
            {
                // Failed creating temp directory. Mark complete.
                m_sProgress[m_iDecodeTSAVCProcessIndex] = 100;
                return;
            }

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = sCaptionDir;
            process.StartInfo.Arguments = " \"" + sFilename + "\" " +
                (m_b169AspectRatio ? 1 : 0).ToString() + " \"" + sCaptionDir + "\" " +
            m_dblFrameRate.ToString() + " 1 " +
                (m_bIgnorePositioning ? "1" : "0") + " " +
                (m_bShowHiddenCaptions ? "1" : "0") + " 1";

            process.StartInfo.FileName = sRunningPath + $@"\CaptionsDecoder.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_DecodeTSAVCStreamReceived);


            process.Start();

            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Expects "key=NN" followed by one more character. The part after the first '=' loses its
        /// last character and is parsed, so "key=42%" stores 42 in this helper's slot. A value that
        /// fails to parse calls RemoveTempFiles.
        /// </summary>
        private void process_DecodeTSAVCStreamReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {

                string[] sData = e.Data.Split('=');
                if (sData.Length > 1)
                {
                    string sProgress = sData[1].Substring(0, sData[1].Length - 1);
                    int iProgress = 0;
                    try
                    {
                        iProgress = Int32.Parse(sProgress);
                        m_sProgress[m_iDecodeTSAVCProcessIndex] = iProgress;
                    }
                    catch (Exception)
                    {
                        this.RemoveTempFiles();
                    }

                }
            }
        }


        /// <summary>
        /// Starts AXUtilities.exe without waiting. It passes the input, a DVBCache folder beside
        /// the extraction folder, the numbered output folder, this process's ID and
        /// m_sProductInfoString.
        /// </summary>
        private void DecodeAXUtilities(string sFilename, int iSubtitleFileNumber)
        {

            string runningPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Process process = new Process();

            m_iDecodeAXUtilitiesProcessIndex = subtitleExtractProcesses.Count;

            subtitleExtractProcesses.Add(process);

            var captionDir = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

            var cachedir = Directory.GetParent(sTempLocation).FullName + "\\DVBCache";

            try
            {
                Directory.CreateDirectory(captionDir);
            }
            catch (Exception ex)
            {
                // Failed creating temp directory. Mark complete.
                m_sProgress[m_iDecodeAXUtilitiesProcessIndex] = 100;
                return;
            }

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = captionDir;
            process.StartInfo.Arguments = $"/preprocesssubsfromfile=\"{sFilename}\" /cachedir=\"{cachedir}\" /outdir=\"{captionDir}\" /ParentProcessID={Process.GetCurrentProcess().Id} /ProductInfo=\"{m_sProductInfoString}\"";

            process.StartInfo.FileName = runningPath + $@"\AXUtilities.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_DecodeAXUtilitiesReceived);


            process.Start();

            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Parses progress like the other decoder handlers, but an empty value after '=' is ignored
        /// instead of parsed.
        /// </summary>
        private void process_DecodeAXUtilitiesReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {

                string[] sData = e.Data.Split('=');
                if (sData.Length > 1)
                {
                    if (!string.IsNullOrEmpty(sData[1]))
                    {
                        string sProgress = sData[1].Substring(0, sData[1].Length - 1);
                        int iProgress = 0;
                        try
                        {
                            iProgress = Int32.Parse(sProgress);
                            m_sProgress[m_iDecodeAXUtilitiesProcessIndex] = iProgress;
                        }
                        catch (Exception)
                        {
                            this.RemoveTempFiles();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Same as DecodeTSAVCStream, with 2 after the hidden-captions flag. The last argument is 5
        /// for a growing file and -1 otherwise.
        /// </summary>
        private void DecodeMPG(string sFilename,int iSubtitleFileNumber, bool bDecodingGrowingVideoFile)
        {

            string sRunningPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Process process = new Process();

            m_iDecodeMPGProcessIndex = subtitleExtractProcesses.Count;

            subtitleExtractProcesses.Add(process);

            var sCaptionDir = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

            try
            {
                Directory.CreateDirectory(sCaptionDir);
            }
            catch (Exception ex)
            {
                // Failed creating temp directory. Mark complete.
                m_sProgress[m_iDecodeMPGProcessIndex] = 100;
                return;
            }

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = sCaptionDir;
            process.StartInfo.Arguments = " \"" + sFilename + "\" " +
                (m_b169AspectRatio ? 1 : 0).ToString() + " \"" + sCaptionDir + "\" " +
            m_dblFrameRate.ToString() + " 1 " +
                (m_bIgnorePositioning ? "1" : "0") + " " +
                (m_bShowHiddenCaptions ? "1" : "0") + " 2 " +
                (bDecodingGrowingVideoFile ? "5" : "-1"); 

            process.StartInfo.FileName = sRunningPath + $@"\CaptionsDecoder.exe";

            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_DecodeMPGReceived);

            process.Start();

            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Same "key=NN%" parsing as process_DecodeTSAVCStreamReceived, written to the slot at
        /// m_iDecodeMPGProcessIndex.
        /// </summary>
        private void process_DecodeMPGReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {

                string[] sData = e.Data.Split('=');
                if (sData.Length > 1)
                {
                    string sProgress = sData[1].Substring(0, sData[1].Length - 1);
                    int iProgress = 0;
                    try
                    {
                        iProgress = Int32.Parse(sProgress);
                        m_sProgress[m_iDecodeMPGProcessIndex] = iProgress;
                    }
                    catch (Exception)
                    {
                        this.RemoveTempFiles();
                    }
                }
            }
        }


        /// <summary>
        /// Same as DecodeMPG with 3 in place of 2. It shares m_iDecodeMPGProcessIndex, so progress
        /// from either handler goes to the slot recorded by whichever of the two ran last.
        /// </summary>
        private void DecodeGXF(string sFilename, int iSubtitleFileNumber, bool bDecodingGrowingVideoFile)
        {
            string sRunningPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Process process = new Process();

            m_iDecodeMPGProcessIndex = subtitleExtractProcesses.Count;

            subtitleExtractProcesses.Add(process);

            var sCaptionDir = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

            try
            {
                Directory.CreateDirectory(sCaptionDir);
            }
            catch (Exception ex)
            {
                // Failed creating temp directory. Mark complete.
                m_sProgress[m_iDecodeMPGProcessIndex] = 100;
                return;
            }

            // Configure the process using the StartInfo properties.
            process.StartInfo.WorkingDirectory = sCaptionDir;
            process.StartInfo.Arguments = " \"" + sFilename + "\" " +
                (m_b169AspectRatio ? 1 : 0).ToString() + " \"" + sCaptionDir + "\" " +
            m_dblFrameRate.ToString() + " 1 " +
                (m_bIgnorePositioning ? "1" : "0") + " " +
                (m_bShowHiddenCaptions ? "1" : "0") + " 3 " +
                (bDecodingGrowingVideoFile ? "5" : "-1");

            process.StartInfo.FileName = sRunningPath + $@"\CaptionsDecoder.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += new DataReceivedEventHandler(process_DecodeGXFReceived);

            process.Start();

            process.BeginOutputReadLine();
        }

        private void process_DecodeGXFReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {

                string[] sData = e.Data.Split('=');
                if (sData.Length > 1)
                {
                    string sProgress = sData[1].Substring(0, sData[1].Length - 1);
                    int iProgress = 0;
                    try
                    {
                        iProgress = Int32.Parse(sProgress);
                        m_sProgress[m_iDecodeMPGProcessIndex] = iProgress;
                    }
                    catch (Exception)
                    {
                        this.RemoveTempFiles();
                    }
                }
            }
        }

        /// <summary>
        /// Reads mediainfo's text output one line at a time. A line with no ':' is a section
        /// header: "general…", "text…" or exactly "video" selects that section, and anything else
        /// selects none. Other lines are "key : value" pairs handled by section. Lines are trimmed
        /// and lowercased for matching, but the raw line is what goes into the builders.
        /// </summary>
        private void process_MediaInfoDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                var sData = e.Data.ToLower().Trim();
                string[] sDataSplit = sData.Split(':');
                if (sDataSplit.Length == 1)
                {
                    if (sData.StartsWith("general"))
                    {
                        m_MediaInfoSearch = MediaInfoTagSearch.GENERAL;
                    }
                    else if (sData.StartsWith("text"))
                    {
                        m_MediaInfoSearch = MediaInfoTagSearch.TEXT;
                    }
                    else if (sData == "video")
                    {
                        m_MediaInfoSearch = MediaInfoTagSearch.VIDEO;
                        IsVideo = true;
                    }
                    else
                    {
                        m_MediaInfoSearch = MediaInfoTagSearch.NONE;
                    }
                    return;
                }
                if (sDataSplit.Length > 1)
                {
                    string sID = sDataSplit[0].Trim();
                    if (sDataSplit.Length > 1)
                    {
                        if (m_MediaInfoSearch == MediaInfoTagSearch.GENERAL)
                        {
                            if (sID == "format")
                            {
                                // Each assignment overwrites its flag, so the last General format
                                // line decides. A value of "mpeg-ts" sets only m_bIsMPEGTS.
                                m_bIsMPEGTS = (sDataSplit[1].Trim() == "mpeg-ts");
                                m_bIsMPEG4 = (sDataSplit[1].Trim() == "mpeg-4");
                                m_bIsGXF = (sDataSplit[1].Trim() == "gxf");
                                m_bIsMXF = (sDataSplit[1].Trim() == "mxf");
                            }
                        }
                        else if (m_MediaInfoSearch == MediaInfoTagSearch.VIDEO)
                        {
                            if (sID ==  "frame rate")
                            {
                                // Example: "frame rate : 29.970 fps" has the value " 29.970 fps".
                                // Splitting at spaces gives "", "29.970" and "fps", and element 1
                                // parses to 29.97. A failed parse sets the field to 0.
                                var sFrameRate = sDataSplit[1].Split(' ');
                                if (sFrameRate.Length > 1)
                                {
                                    double.TryParse(sFrameRate[1], out m_dblFrameRate);
                                }
                            }
                            else if (sID == "format")
                            {
                                m_bIsAVC = (sDataSplit[1].Trim() == "avc");
                                m_bIsMPEGVideo = (sDataSplit[1].Trim() == "mpeg video");
                            }
                            else if (sID == "display aspect ratio")
                            {
                                // "16:9" was also split at its ':', so a 16:9 line has exactly
                                // three parts. The flag is only ever set here, never cleared.
                                if (sDataSplit.Length == 3 && 
                                    sDataSplit[1].Trim() == "16" &&
                                    sDataSplit[2].Trim() == "9")
                                {
                                    m_b169AspectRatio = true;
                                }
                            }
                        }
                        else if (m_MediaInfoSearch == MediaInfoTagSearch.TEXT)
                        {
                            if (sID == "format")
                            {
                                // Only the first 608, 708 and Teletext format lines are kept. A
                                // TTML or timed text format records the marker and forces the
                                // ancillary deep scan, so DecodeSubtitles splits the MXF. DVB
                                // lines are joined with '-' and kept only while no 608 line is
                                // stored.
                                if (sDataSplit[1].Contains("eia-608") && m_sMediaInfo608.Length == 0)
                                {
                                    m_sMediaInfo608.Append(e.Data);
                                    return;
                                }
                                if (sDataSplit[1].Contains("eia-708") && m_sMediaInfo708.Length == 0)
                                {
                                    m_sMediaInfo708.Append(e.Data);
                                    return;
                                }
                                if ((sDataSplit[1].Contains("ttml")) || (sDataSplit[1].Contains("timed text")))
                                {
                                        if (m_sMediaInfoTTML.Length == 0)
                                        {
                                            m_sMediaInfoTTML.Append("ttml");
                                            m_bForceAncillaryDeepscan = true;
                                            return;
                                        }
                                }
                                if (sDataSplit[1].Contains("teletext") && m_sTeletext.Length == 0)
                                {
                                    m_sTeletext.Append(e.Data);
                                    return;
                                }
                                if (sDataSplit[1].Contains(DVB_SUBTITLE) && m_sMediaInfo608.Length == 0)
                                {
                                    if (m_sMediaInfoDVB.Length > 0)
                                    {
                                        m_sMediaInfoDVB.Append('-');
                                    }
                                    m_sMediaInfoDVB.Append(e.Data);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display names in the form "Track N (format) - language", added in step with
        /// m_subtitlesList.
        /// </summary>
        private List<string> m_subtitleNames{ get; set; }
        private string m_sCurrentDecodedFile { get; set; }
        /// <summary>
        /// Handles one embedded input. It probes the file, may split an MXF, starts AXUtilities
        /// when captions may be present, and blocks in StartProcessSubtitlesTimer until the helpers
        /// finish. It returns that method's result: 0, or 2 when disk space is low. The out flag is
        /// true only when the MXF split found an image essence stream.
        /// </summary>
        public int DecodeSubtitles(string sVideoFile, int iSubtitleFileNumber, out bool bContainsExternalEssence)
        {
            m_sCurrentDecodedFile = sVideoFile;
            m_bCancelExtractingSubtitles = false;
            // When no source has been recorded yet, for example because m_videofile was null when
            // a file was added, the subtitle list is used as the source list.
            if (String.IsNullOrEmpty(m_sSubtitleSourceFiles))
            {
                m_sSubtitleSourceFiles = m_subtitlesfile;
            }
            // Fresh lists for each input, so indices stored by the Decode methods refer only to
            // this input's helpers.
            m_sProgress = new List<int>();
            subtitleExtractProcesses = new List<Process>();

            m_iPreSubtitleExtractProcesses = 0;
            bContainsExternalEssence = false;

            // Shown once, for the first embedded input of the first file in a batch.
            if (iSubtitleFileNumber == 0 && m_iFileNumber == 0)
            {
                if (m_method != null)
                {
                    m_method("Searching for captions/subtitles. Please wait...");
                }
            }

            if (m_sCachedSubtitleFile == null)
            {
                GetMediaInfo(sVideoFile, ref m_b608Subtitles, ref m_b708Subtitles, ref m_bTeletextSubtitles,  ref m_bContainsDVB);
                // mediainfo's General format comes first and the extension is only a fallback. A
                // flag left set by an earlier file stays set.
                if (!m_bIsMXF)
                {
                    m_bIsMXF = sVideoFile.Trim().ToLower().EndsWith(".mxf");
                }
                if (m_bIsMXF && m_bForceAncillaryDeepscan)
                {
                    m_bContainsEmbedded = true;
                }
                if (!m_bIsGXF)
                {
                    m_bIsGXF = sVideoFile.Trim().ToLower().EndsWith(".gxf");
                }
                // When mediainfo reported no caption kind, deep scan assumes every kind is present
                // so the helpers still run.
                if (!m_bContainsEmbedded && m_bDeepScan)
                {
                    m_bContainsEmbedded = true;
                    m_b608Subtitles = true;
                    m_b708Subtitles = true;
                    m_bTeletextSubtitles = true;
                    m_bContainsDVB = true;
                }
                // The split runs synchronously here. Its progress slot is counted in
                // m_iPreSubtitleExtractProcesses, so the per-track slots start after it.
                if (m_bForceAncillaryDeepscan && m_bIsMXF)
                {
                    m_sProgress.Add(0);
                    m_iPreSubtitleExtractProcesses++;
                    var MXFDecrypt = new SubtitleConverter.MXFDecrypt();
                    string executingProducts = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string sMXFDumpFile = System.IO.Path.Combine(sTempLocation, "dump.txt");
                    var outputFolder = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());
                    MXFDecrypt.ProcessMXFFile(Path.Combine(executingProducts, "mxfsplit.exe"),
                        Path.Combine(executingProducts, "mxfdump.exe"),
                        sMXFDumpFile,
                        sVideoFile,
                        outputFolder,
                        Path.Combine(executingProducts, "DCPDecrypt.exe"),"");
                    foreach (string sFilePath in Directory.GetFiles(outputFolder))
                    {
                        // Characters 1 to 4 of each output name are read as a hexadecimal stream
                        // number, so a name starting "x001f" gives 31. Only numbers that
                        // MXFDecrypt lists as subtitle or image essence are renamed.
                        if (Int32.TryParse(Path.GetFileName(sFilePath).Substring(1, 4), System.Globalization.NumberStyles.HexNumber, null, out int iSubFileNum))
                        {
                            if (MXFDecrypt.extractedEssenceIDs.SubtitleEssenceStreamID.ContainsKey(iSubFileNum))
                            {
                                string sNewFilename = MXFDecrypt.extractedEssenceIDs.SubtitleEssenceStreamID[iSubFileNum];
                                // A name in braces such as "{abc}" loses them and becomes "abc".
                                // CombineWithinFolder returns null for a name that would resolve
                                // outside the folder, and the file then keeps its split name.
                                if (sNewFilename.StartsWith("{") && sNewFilename.EndsWith("}"))
                                {
                                    sNewFilename = sNewFilename.Substring(1, sNewFilename.Length - 2);
                                }
                                string sTargetPath = CombineWithinFolder(Path.GetDirectoryName(sFilePath), sNewFilename);
                                if (sTargetPath != null)
                                {
                                    File.Move(sFilePath, sTargetPath);
                                }

                            }
                            else if (MXFDecrypt.extractedEssenceIDs.ImageEssenceStreamIDs.ContainsKey(iSubFileNum))
                            {
                                string sNewFilename = MXFDecrypt.extractedEssenceIDs.ImageEssenceStreamIDs[iSubFileNum];
                                if (sNewFilename.StartsWith("{") && sNewFilename.EndsWith("}"))
                                {
                                    sNewFilename = sNewFilename.Substring(1, sNewFilename.Length - 2);
                                }
                                // Only image essence sets the out flag that ProcessSubtitles
                                // returns.
                                bContainsExternalEssence = true;
                                string sTargetPath = CombineWithinFolder(Path.GetDirectoryName(sFilePath), sNewFilename);
                                if (sTargetPath != null)
                                {
                                    File.Move(sFilePath, sTargetPath);
                                }
                            }
                        }
                    }
                }
            }

            if (m_bContainsEmbedded)
            {
                if (File.Exists(sVideoFile))
                {
                    // Set the first "subtitles" file as the choosen video file,
                    // CaptionsDecoder will ignore this file on Windows but the C# wrapper will find it.
                    // This will keep Windows caption loading simple.
                    AddSubtitlesFile(sVideoFile);
                    m_sProgress.Add(-100); // Initialiser to -100 as this pre-preocess may not work for all video, say max 75% progress.
                    m_iPreSubtitleExtractProcesses++;
                    // Call this anyway.  AXDecoder will fail gracefully and is 
                    //still used by AX to indicate a video with captions/subtitles are available for the timeline 
                    // write out.
                    DecodeAXUtilities(sVideoFile, iSubtitleFileNumber);
                }
                // The timer's Tag carries the input number for progressTimer_Tick. Setting it
                // after Start is fine, because ticks run only when the wait loop pumps messages.
                m_progressTimer = new System.Windows.Forms.Timer();
                m_progressTimer.Interval = 100;
                m_progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
                m_progressTimer.Start();
                m_progressTimer.Tag = iSubtitleFileNumber;
            }

            return StartProcessSubtitlesTimer(iSubtitleFileNumber, sVideoFile);
        }

        /// <summary>
        /// Blocks the calling thread while the helpers run, pumping messages so the progress timer
        /// and cancellation can act. It then kills any leftover helpers and collects the
        /// preprocessed outputs into the subtitle list.
        /// </summary>
        private int StartProcessSubtitlesTimer(int iSubtitleFileNumber, string sVideoFile)
        {


            // Wait for captions/subtitles to load.

            if (m_progressTimer == null)
            {
                // Created here when DecodeSubtitles did not start a timer, so the Stop and Dispose
                // below have a timer to act on.
                m_progressTimer = new System.Windows.Forms.Timer();
                m_progressTimer.Tag = iSubtitleFileNumber;
                m_progressTimer.Interval = 100;
                m_progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
                m_progressTimer.Start();
            }

            // Sleep(1) keeps the loop from spinning at full speed between DoEvents calls.
            while (!AllProcessesDone() && !m_bCancelExtractingSubtitles)
            {
                System.Threading.Thread.Sleep(1);
                Application.DoEvents();
            }

            // Only the last embedded input of the last file in a batch runs the display up to 100.
            if (iSubtitleFileNumber == embeddedCaptions.Count - 1 &&
              m_iFileNumber == m_iFileCount - 1 && !m_bCancelExtractingSubtitles)
            {
                DisplayProgressTo100();
            }

            // Helpers still running after a cancel are killed here, before any output is read.
            KillSutitleExtractionProcesses();
            m_progressTimer.Stop();
            m_progressTimer.Dispose();


            if (!m_bCancelExtractingSubtitles)
            {
                var sTempLocation2 = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString());

                var sPreprocessedLocation = sTempLocation2 + "\\PreProcessed";

                // Each file from the MXF split is queued as TTML when mediainfo reported TTML.
                // Otherwise CaptionsDecoders decodes it into PreProcessed\Ancillary for the scan
                // below. Directory.GetFiles returns paths that include the folder, so when that
                // folder is absolute, Path.Combine with file returns file itself.
                if (m_bForceAncillaryDeepscan && m_bIsMXF)
                {
                    bool bFirstPreProcessedFile = true;
                    
                    foreach (var file in Directory.GetFiles(Path.Combine(sTempLocation, iSubtitleFileNumber.ToString())))
                    {
                        // When TTML was reported, each split file is queued as TTML. The first one
                        // replaces the video path in m_extSubtitlesfile when it is listed there;
                        // otherwise, and for later ones, the file is appended.
                        if (m_sMediaInfoTTML.ToString().ToLower().Contains("ttml"))
                        {
                            m_subFilenameToSubType[file] = "TTML";
                            if (bFirstPreProcessedFile && m_extSubtitlesfile != null && m_extSubtitlesfile.Contains(sVideoFile))
                            {
                                m_extSubtitlesfile = m_extSubtitlesfile.Replace(sVideoFile, Path.Combine(sTempLocation,iSubtitleFileNumber.ToString(),file));
                            }
                            else if (String.IsNullOrEmpty(m_extSubtitlesfile))
                            {
                                m_extSubtitlesfile = Path.Combine(sTempLocation, iSubtitleFileNumber.ToString(), file);
                            }
                            else
                            {
                                m_extSubtitlesfile = m_extSubtitlesfile + "|" + Path.Combine(sTempLocation,iSubtitleFileNumber.ToString(), file);
                            }
                            bFirstPreProcessedFile = false;

                        }
                        else
                        {
                            var captionsDecoders = new CaptionsDecoders(Path.Combine(sTempLocation, iSubtitleFileNumber.ToString(), file),true, sTempLocation2  + "\\PreProcessed\\Ancillary");
                            captionsDecoders.DecodeMXFAncillaryStream();
                        }

                    }
                }
                string[] sPreProcessedDirs = null;
                if (Directory.Exists(sPreprocessedLocation))
                {
                    try
                    {
                        sPreProcessedDirs = Directory.GetDirectories(sPreprocessedLocation);
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        // AXUtilities can create files that cannot be listed. Just ignore and make VLC work.

                    }
                }

                // Each subfolder of PreProcessed is scanned for known .ast names. Every file found
                // is added to the subtitle list and labelled in m_subFilenameToSubType.
                if (sPreProcessedDirs != null && sPreProcessedDirs.Length != 0)
                {
                    // If TTML was found, the other Ancillary data will just be junk.

                    if (!m_sMediaInfoTTML.ToString().ToLower().Contains("ttml"))
                    {
                        string sTracksDir = null;
                        string sAncillaryDir = null;

                        // Find the Track/Packet, and associated ancillary processed data if available.
                        // Remove the Track directory as this will be decoded with CaptionsDecoder()
                        foreach (var preProcessedDir in sPreProcessedDirs)
                        {
                            // When several folders match, the last one listed wins.
                            var preProcessedSubDirName = Path.GetFileName(preProcessedDir);
                            if (preProcessedSubDirName.StartsWith("Track"))
                            {
                                sTracksDir = preProcessedDir;
                            }
                            else if (preProcessedSubDirName.StartsWith("Ancillary"))
                            {
                                sAncillaryDir = preProcessedDir;
                            }
                        }
                        // If both a Track and an Ancillary folder exist and Ancillary has no
                        // TrackTypeName.txt yet, Ancillary is labelled "Ancillary" and the Track
                        // folder is deleted, so only Ancillary's files are found below. An
                        // existing label file leaves both folders in place.
                        if (sAncillaryDir != null && sTracksDir != null)
                        {
                            var sPreProcessedSTMFile = sAncillaryDir + "\\TrackTypeName.txt";

                            // Obscure bug, if the track has already been decoded, need to ensure Ancillary Typename is chosen.
                            try
                            {
                                if (!File.Exists(sPreProcessedSTMFile))
                                {
                                    File.WriteAllText(sPreProcessedSTMFile, "Ancillary");
                                    Directory.Delete(sTracksDir, true);
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                    foreach (var preProcessedDir in sPreProcessedDirs)
                    {
                        if (preProcessedDir != null)
                        {
                            // Many AST in each directory.
                            var sSourceSTMFile = preProcessedDir + "\\TrackTypeName.txt";

                            // sSourceDirName is the lowercase folder name, such as "track3".
                            // ConvertSubtitleFiles later parses it into track number 3.
                            int iLastSeparator = preProcessedDir.LastIndexOf('\\');
                            string sSourceDirName = preProcessedDir.Substring(iLastSeparator + 1).ToLower();

                            string sTrackType;

                            // File indicates the source type.
                            sTrackType = new DirectoryInfo(preProcessedDir).Name;
                            // The folder name is the track type unless TrackTypeName.txt exists,
                            // in which case the file's whole text is used.
                            if (File.Exists(sSourceSTMFile))
                            {
                                sTrackType = File.ReadAllText(sSourceSTMFile);
                            }


                            if (!String.IsNullOrEmpty(sTrackType))
                            {
                                 {
                                     // File names map to channels as follows: 608CC0Field1 is CC1,
                                     // 608CC1Field1 is CC2, 608CC0Field2 is CC3, and 608CC1Field2
                                     // is CC4.
                                     for (int ii = 0;
                                         ii < 2;
                                         ii++)
                                     {
                                         var field1 = preProcessedDir + $"\\608CC{ii}Field1.ast";
                                         if (File.Exists(field1))
                                         {
                                             AddSubtitlesFile(field1);
                                             if (ii == 0)
                                             {
                                                 m_subFilenameToSubType[field1] = $"{sTrackType}|EIA-608 CC1|{sSourceDirName}";
                                             }
                                             else
                                             {
                                                 m_subFilenameToSubType[field1] = $"{sTrackType}|EIA-608 CC2|{sSourceDirName}";
                                             }
                                         }
                                         var field2 = preProcessedDir + $"\\608CC{ii}Field2.ast";
                                         if (File.Exists(field2))
                                         {
                                             AddSubtitlesFile(field2);
                                             if (ii == 0)
                                             {
                                                 m_subFilenameToSubType[field2] = $"{sTrackType}|EIA-608 CC3|{sSourceDirName}";
                                             }
                                             else
                                             {
                                                 m_subFilenameToSubType[field2] = $"{sTrackType}|EIA-608 CC4|{sSourceDirName}";
                                             }
                                         }
                                     }
                                 }

                                 {
                                     // Files 7080.ast to 70814.ast become services 1 to 15.
                                     for (int ii = 0;
                                         ii < 15;
                                         ii++)
                                     {
                                         var sServiceNameFile = preProcessedDir + $"\\708{ii}.ast";
                                         if (File.Exists(sServiceNameFile))
                                         {
                                             AddSubtitlesFile(sServiceNameFile);
                                             m_subFilenameToSubType[sServiceNameFile] = $"{sTrackType}|EIA-708 Service {ii + 1}|{sSourceDirName}";
                                         }
                                     }
                                 }

                                // XDS and SCTE20 files get their own labels. ConvertSubtitleFiles
                                // gives XDS tracks font size 70.
                                var s608 = preProcessedDir + @"\XDS.ast";

                                if (File.Exists(s608))
                                {
                                    AddSubtitlesFile(s608);
                                    m_subFilenameToSubType[s608] = $"{sTrackType}|XDS|{sSourceDirName}";
                                }
                                s608 = preProcessedDir + @"\608CCSD20.ast";
                                if (File.Exists(s608))
                                {
                                    AddSubtitlesFile(s608);
                                    m_subFilenameToSubType[s608] = $"{sTrackType}|EIA-608 SCTE20|{sSourceDirName}";
                                }
                            }

                            // ensure specified order is reflected in dialog Open callback.

                            try
                            {

                                // Teletext and DVB files are also searched for in subfolders and
                                // sorted by path. They are registered even when the track type is
                                // empty, and a listing error skips only that kind.
                                var enteries = Directory.GetFiles(preProcessedDir, "Teletext*.ast", SearchOption.AllDirectories)
                                .OrderBy(path => path);
                                if (enteries != null)
                                {
                                    foreach (var file2 in enteries)
                                    {
                                        AddSubtitlesFile(file2);

                                        // The page label is the name after the "Teletext" prefix,
                                        // so Teletext888.ast becomes "Teletext Page 888".
                                        string sPageIndex = Path.GetFileNameWithoutExtension(Path.GetFileName(file2)).Substring(sTeletext.Length);
                                        m_subFilenameToSubType[file2] = $"{sTrackType}|Teletext Page {sPageIndex}|{sSourceDirName}";
                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                            try
                            {
                                var enteries = Directory.GetFiles(preProcessedDir, "DVBTrack*.ast", SearchOption.AllDirectories)
    .OrderBy(path => path);

                                if (enteries != null)
                                {
                                    foreach (var file2 in enteries)
                                    {
                                        AddSubtitlesFile(file2);

                                        m_subFilenameToSubType[file2] = $"{sTrackType}|{m_sDVBSubtitle}|{sSourceDirName}";
                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
            }
            // The first character of sTempLocation is taken as the drive letter for the free-space
            // check.
            if (m_bDecodeEmbeddedSubtitles && FileUtil.GetFreeDriveSpace(sTempLocation.Substring(0, 1)) < MinFreeDriveSpace)
            {
                // Exit subtitle extraction due to a serious lack of space on the drive.
                return 2;
            }
            return 0;
        }


        /// <summary>
        /// Accepts a line only when '%' is at index 3 and the first '|' is at index 6. For example,
        /// in "075%ab|..." the first three characters parse to 75. That value goes to the slot at
        /// the track number plus m_iPreSubtitleExtractProcesses. Other lines and parse failures are
        /// ignored.
        /// </summary>
        private void SetSubtitleProgress(int iSubtitleTrackNum, string sData)
        {
            if (sData != null)
            {
                int pcLocation = sData.IndexOf("%");
                int splitLocation = sData.IndexOf("|");
                // If error occurs, field check prevents circumstances where success is incorrectly hit.
                if (pcLocation == 3 && splitLocation == 6)
                {

                    string sProgress = sData.Substring(0, pcLocation);
                    int iProgress = 0;
                    try
                    {
                        iProgress = Int32.Parse(sProgress);
                        m_sProgress[iSubtitleTrackNum + m_iPreSubtitleExtractProcesses] = iProgress;
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

        private void LoadingDialog_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            SetSubtitleProgress(0, e.Data);
        }
        private void LoadingDialog_OutputDataReceived1(object sender, DataReceivedEventArgs e)
        {
            SetSubtitleProgress(1, e.Data);
        }
        private void LoadingDialog_OutputDataReceived2(object sender, DataReceivedEventArgs e)
        {
            SetSubtitleProgress(2, e.Data);
        }
        private void LoadingDialog_OutputDataReceived3(object sender, DataReceivedEventArgs e)
        {
            SetSubtitleProgress(3, e.Data);
        }
        /// <summary>
        /// Writes to track slot 0 when no 608 captions were detected, and to slot 4 otherwise.
        /// </summary>
        private void LoadingDialog_OutputDataReceived4(object sender, DataReceivedEventArgs e)
        {
            if (!m_b608Subtitles)
            {
                SetSubtitleProgress(0, e.Data);
            }
            else
            {
                SetSubtitleProgress(4, e.Data);
            }
        }

        /// <summary>
        /// Reports every whole percentage from the last shown value up to 100, pumping messages
        /// after each one. m_iLastPercentage is left unchanged.
        /// </summary>
        private void DisplayProgressTo100()
        {
            if (m_iLastPercentage < 100)
            {
                if (m_iLastPercentage == -1)
                {
                    m_iLastPercentage = 0;
                }
                string sMessage = "Extracting captions/subtitles ";
                if (m_bDeepScan)
                {
                    sMessage = "Performing deep scan ";
                }
                for (int ii = m_iLastPercentage;
                    ii <= 100;
                    ii++)
                {
                    if (m_method != null)
                    {
                        m_method((sMessage + ii.ToString() +
                                 (m_bDisplayEscapeToCancel ? "% completed.\nPress ESCAPE to cancel." : "% completed.")));
                        Application.DoEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Averages the progress slots that count, places the average within this input's share of
        /// the file, then places that within this file's share of the batch. Example: 2 inputs,
        /// input 1, two slots at 75. That gives 50*1 plus (int)(150/200*100/2) = 37, so 87, and a
        /// batch of one file shows 87.
        /// </summary>
        private void DisplayProgress(int iSubtitleFileNumber)
        {
            int iTotal = 0;
            int iNumMeasurements = 0;

            // Count subtitle tracks progress in the progress bar, alongside embedded and external preprocessed files.
            for (int iIndex = 0;
                    iIndex < m_sProgress.Count;
                    iIndex++)
            {
                // && binds tighter than ||, so a slot counts when its helper exists and is still
                // running, or when its value is above 0.
                if (iIndex < subtitleExtractProcesses.Count && !subtitleExtractProcesses[iIndex].HasExited || m_sProgress[iIndex] > 0)
                {
                    iNumMeasurements++;
                    iTotal += m_sProgress[iIndex];
                }
            }
            // Hack to fix progress problem in converting DCP to MXF
            if (iTotal == -100)
            {
                // A total of exactly -100, as when only a -100 starting slot is counted, becomes
                // 100 for every file after the first in a batch.
                if (m_iFileNumber > 0)
                {
                    iTotal = 100;
                }
            }


            // The (int) cast applies to 100.0/Count before the multiply, so with 3 inputs each
            // earlier input adds 33.
            int iTempPercentage =

                // Factor in number of subtitle tracks that will be decoded from CaptionsDecoder exe
                (int)(100.0 / embeddedCaptions.Count) * iSubtitleFileNumber +

                // Factor in progress for AXUtilities or CaptionsDecoder executable that displays progress.
                (int)(iTotal / (100.0 * iNumMeasurements) * 100.0 / embeddedCaptions.Count);

            iTempPercentage = (int)(iTempPercentage * (1.0 / m_iFileCount)) + (int)((100.0 / m_iFileCount) * (m_iFileNumber));
            // A negative result, from a -100 slot outweighing the others, shows the preparing
            // message instead of a number.
            if (iTempPercentage < 0)
            {
                if (m_method != null)
                {
                    m_method("Preparing preprocessed captions/subtitles. Please wait...\nPress ESCAPE to cancel.");
                }
            }
            else
            {
                // Progress never moves backwards, and every skipped value is reported in turn, so
                // a jump from 10 to 13 sends 11, 12 and 13.
                if (iTempPercentage < m_iLastPercentage)
                {
                    iTempPercentage = m_iLastPercentage;
                }
                string sMessage = "Extracting captions/subtitles ";
                if (m_bDeepScan)
                {
                    sMessage = "Performing deep scan ";
                }
                if (iTempPercentage != m_iLastPercentage)
                {
                    for (int ii = m_iLastPercentage + 1; ii <= iTempPercentage; ii++)
                    {
                        if (m_method != null)
                        {
                            m_method((sMessage + ii.ToString()) +
                                     (m_bDisplayEscapeToCancel ? "% completed.\nPress ESCAPE to cancel." : "% completed."));
                        }
                    }
                    m_iLastPercentage = iTempPercentage;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread at each tick. It reads the input number from the timer's Tag, or
        /// uses 0 if there is none, and refreshes progress only while helpers run and nothing is
        /// cancelled.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as System.Windows.Forms.Timer;
            int iSubtitleFileNumber = 0;
            if (timer != null && timer.Tag != null)
            {
                iSubtitleFileNumber = Convert.ToInt32(timer.Tag);
            }
            
            if (!AllProcessesDone() && !m_bCancelExtractingSubtitles)
            {
                DisplayProgress(iSubtitleFileNumber);
            }
        }

  


        /// <summary>
        /// True when either cancel flag is set.
        /// </summary>
        public bool Cancelled()
        {
            return m_bCancelExtractingSubtitles | m_bCancelConvertingSubtitles;
        }


        /// <summary>
        /// Sets both cancel flags so the wait loop and the conversion loop stop. It also cancels a
        /// stored son decoder and empties the name and result lists.
        /// </summary>
        public void CancelSubtitleConversion()
        {
            m_bCancelExtractingSubtitles = true;
            m_bCancelConvertingSubtitles = true;
            if (sonFile != null)
            {
                sonFile.Cancel();
            }
            sonFile = null;

            m_subtitleNames.Clear();
            m_subtitlesList.Clear();
        }

        /// <summary>
        /// Merges the caller's external list into the paired lists, with each file as its own
        /// source. It then runs conversion on a worker thread while the calling thread pumps
        /// messages. On cancel it waits for the thread to finish and empties the result list.
        /// </summary>
        private void ConvertSubtitles()
        {
            if (!String.IsNullOrEmpty(m_extSubtitlesfile))
            {
                // Example: m_subtitlesfile "a.ast" with sources "v.mxf" and external list "x.srt"
                // give "a.ast|x.srt" and "v.mxf|x.srt".
                if (m_subtitlesfile == "")
                {
                    m_subtitlesfile = m_extSubtitlesfile;
                    m_sSubtitleSourceFiles = m_extSubtitlesfile;
                }
                else
                {
                    m_subtitlesfile = m_subtitlesfile + "|" + m_extSubtitlesfile;
                    m_sSubtitleSourceFiles = m_sSubtitleSourceFiles + "|" + m_extSubtitlesfile;
                }
            }

            if (m_subtitlesfile != "" ||
                m_CCExtractorSubtitlesfile != "" ||
                m_bUseCaptionsDecoder)
            {
                if (m_iFileNumber == m_iFileCount - 1 && m_method != null)
                {
                    m_method("Converting captions/subtitles. Please wait..." + (m_bDisplayEscapeToCancel ? "\nPress ESCAPE to cancel." : ""));
                }
                m_convertSubsThread = new Thread(() => ConvertSubtitlesThread());
                m_convertSubsThread.Start();
                while (m_convertSubsThread.IsAlive)
                {
                    Application.DoEvents();
                    if (m_bCancelConvertingSubtitles)
                    {
                        m_convertSubsThread.Join();
                        m_subtitlesList.Clear();
                        return;
                    }
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Clears the conversion cancel flag first, so only a cancel made after this point stops
        /// ConvertSubtitleFiles. The CCExtractor list and m_bUseCaptionsDecoder only affect the
        /// outer test.
        /// </summary>
        private void ConvertSubtitlesThread()
        {
            m_bCancelConvertingSubtitles = false;
            if (m_subtitlesfile != "" ||
                m_CCExtractorSubtitlesfile != "" ||
                m_bUseCaptionsDecoder)
            {
                if (m_subtitlesfile != "")
                {
                    ConvertSubtitleFiles(m_subtitlesfile, m_sSubtitleSourceFiles,  m_dblVideoFrameRate, m_bVideoIsDropFrame, m_lStartOffsetFrame);
                }
            }
        }

        /// <summary>
        /// Picks a reader by extension: .ast, .cap, .m3u8, .scc, .son, .stl, and SMPTE4287 for
        /// anything else. When a specific reader yields nothing, it falls back to the general Main
        /// reader. If any paragraph or property text then holds a right-to-left character, all text
        /// is rewritten from logical to visual order.
        /// </summary>
        public List<Subtitle> ReadCaptions(string sFilename, double dblVideoFrameRate, bool bVideoIsDropFrame, long StartOffsetFrame)
        {

            var subtitles = new List<Subtitle>();

            if (sFilename.ToLower().EndsWith(".ast"))
            {
                var subs = new ASTFileReader(sFilename);
                subtitles.AddRange(subs.ReadAST());
            }
            else
            {
                bool SCCFound = false;
                // Videotronic CAP doesn't work at Open() because it requires SCC timing data.
                if (sFilename.Trim().ToLower().EndsWith(".cap"))
                {
                    // A .cap file that decodes with paragraphs skips every other reader. An empty
                    // result falls through to the readers chosen by extension.
                    var sub = new SubtitleConverter.Converters.VideotronCap.VideotronCap().Decode(sFilename.Trim());
                    if (sub.Paragraphs.Count > 0)
                    {
                        SCCFound = true;
                        subtitles.Add(sub);
                    }
                }
                if (!SCCFound)
                {
                    var sFilenameArg = sFilename.Trim();
                    if (sFilenameArg.ToLower().EndsWith(".m3u8"))
                    {
                        var m3u8 = new m3u8();
                        var sTempFilename = Path.GetFileName(Path.GetTempFileName()) + ".webvtt";
                        // The playlist is decoded into a WebVTT file in sTempLocation, using the
                        // language override. Path.GetTempFileName also creates an empty file in
                        // the system temp folder; only its name is reused here.
                        var sub = m3u8.Decode(sFilenameArg, Path.Combine(sTempLocation, sTempFilename), m_sLanguage, dblVideoFrameRate,bVideoIsDropFrame,StartOffsetFrame);
                        subtitles.Add(sub);
                    }
                    else if (sFilenameArg.ToLower().EndsWith(".scc"))
                    {
                        // The SCC reader uses the SCC frame-rate settings. The general reader is
                        // tried only when it returns null, and its result is added even when that
                        // is null.
                        var sccSub = new ScenaristClosedCaption().Decode(sTempLocation, sFilenameArg, m_SCCFrameRate, dblVideoFrameRate, m_minFramesToDisplayTextBeforeError);
                        if (sccSub == null)
                        {
                            var main = new Main(PACCodePages.CodePage1, PACCodePages.CodePage2);
                            try
                            {
                                sccSub = main.OpenSubtitleNonUIHelper(sFilenameArg, null, dblVideoFrameRate, bVideoIsDropFrame, StartOffsetFrame);
                            }
                            catch
                            {
                            }
                            try
                            {
                                main.Close();
                                main.Dispose();
                                main = null;
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        subtitles.Add(sccSub);
                    }
                    else
                    {
                        // Main is created with the PAC code pages and is closed and disposed
                        // afterwards, whatever happened in between.
                        var main = new Main(PACCodePages.CodePage1, PACCodePages.CodePage2);
                        try
                        {
                            Subtitle subtitle = null;
                            if (sFilenameArg.ToLower().EndsWith(".son"))
                            {
                                try
                                {
                                    // A non-null .son result is returned at once, so the
                                    // right-to-left pass below does not run on it. A null result
                                    // or an exception falls through to the general reader.
                                    subtitle = new son().Decode(sFilenameArg, sTempLocation, dblVideoFrameRate, bVideoIsDropFrame, m_SONFrameRate);                 
                                    if (subtitle != null)
                                    {
                                        subtitles.Add(subtitle);
                                        return subtitles;
                                    }
                                }
                                catch(Exception e) { };
                            }     
                            else if (sFilenameArg.ToLower().EndsWith(".stl"))
                            {
                                try
                                {
                                    subtitle = new SubtitleConverter.Converters.SpruceSTL.SpruceSTL().Decode(sFilenameArg);
                                }
                                catch (Exception e) { };
                            }
                            else
                            {
                                try
                                {
                                    subtitle = new SubtitleConverter.Converters.SMPTE.SMPTE4287().Decode(sFilenameArg);
                                }
                                catch (Exception e) { };
                            }


                            if (subtitle == null || subtitle.Paragraphs == null || subtitle.Paragraphs.Count == 0)
                            {
                                // MP4 input may give one Subtitle per track in main.MP4Subtitles.
                                // Each is added with TrackNumber set to its index and the name
                                // "TX3G", and subtitle is cleared so the single result is not
                                // added as well.
                                subtitle = main.OpenSubtitleNonUIHelper(sFilenameArg, null, dblVideoFrameRate, bVideoIsDropFrame, StartOffsetFrame);
                                // In the case of MP4, each subtitle can exist in a separate track.
                                if (main.MP4Subtitles != null && main.MP4Subtitles.Count > 0)
                                {
                                    for (int ii = 0;
                                        ii < main.MP4Subtitles.Count;
                                        ii++)
                                    {
                                        Subtitle subTrack = main.MP4Subtitles[ii];

                                        if (subTrack != null)
                                        {
                                            subTrack.TrackNumber = ii;
                                            subTrack.FriendlyName2 = "TX3G";
                                            subtitles.Add(subTrack);
                                            subTrack.SetTX3GDefaultPositioning();
                                        }
                                    }
                                    subtitle = null;
                                }
                            }
                            if (subtitle != null && subtitle.Paragraphs != null & subtitle.Paragraphs.Count > 0)
                            {
                                subtitles.Add(subtitle);
                            }

                        }
                        catch
                        {
                        }
                        try
                        {
                            main.Close();
                            main.Dispose();
                            main = null;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }
            bool bContainsRightToLeft = false;
            // Stops at the first right-to-left character found anywhere. RandALCat.isRandALCat
            // tests one character at a time.
            for (int iSub = 0; iSub < subtitles.Count && !bContainsRightToLeft; iSub++)
            {
                var sub = subtitles[iSub];
                if (sub != null && sub.Paragraphs != null)
                {
                    for (int iPar = 0; iPar < sub.Paragraphs.Count && !bContainsRightToLeft; iPar++)
                    {
                        var par = sub.Paragraphs[iPar];
                        if (par.Text != null)
                        {
                            bContainsRightToLeft = par.Text.Any(x => RandALCat.isRandALCat(x));
                        }
                        if (par.properties != null)
                        {
                            for (int iProp = 0; iProp < par.properties.Count && !bContainsRightToLeft; iProp++)
                            {
                                var prop = par.properties[iProp];
                                if (prop.Text != null)
                                {
                                    bContainsRightToLeft = prop.Text.Any(x => RandALCat.isRandALCat(x));
                                }
                            }
                        }
                    }
                }
            }
            // Each conversion has its own try block, so a paragraph or property that fails keeps
            // its logical text while the rest are converted.
            if (bContainsRightToLeft)
            {
                foreach(var sub in subtitles)
                {
                    if (sub.Paragraphs != null)
                    {
                        foreach(var par in sub.Paragraphs)
                        {
                            try
                            {
                                if (par.Text != null)
                                {
                                    par.Text = Bidi.LogicalToVisual(par.Text);
                                }
                            }
                            catch (Exception e)
                            {

                            }
                            if (par.properties != null)
                            {
                                foreach(var prop in par.properties)
                                {
                                    try
                                    {
                                        if (prop.Text != null)
                                        {
                                            prop.Text = Bidi.LogicalToVisual(prop.Text);
                                        }
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return subtitles;
        }



        /// <summary>
        /// Reads each existing file in the '|' list in order and appends every Subtitle to
        /// m_subtitlesList with a name and track number. Labelled files take their name and track
        /// from the label; other files are named from their format and marked not embedded. The
        /// returned flags are in reverse order, so with 3 files, file 0 sets element 2. Missing
        /// files set no flag.
        /// </summary>
        bool[] ConvertSubtitleFiles(string sSubFiles, string sSourceFiles, double dblVideoFrameRate, bool bVideoIsDropFrame, long lStartOffsetFrame, bool bUnknownLanguage = false)
        {

            string[] files = sSubFiles.Split(m_sFilenameSeparator);
            string[] sourceFiles = sSourceFiles.Split(m_sFilenameSeparator);
            bool[] subsLoaded = new bool[Math.Max(NUM_PREPROCESSED_FORMATS, files.Length)];

            bool bHit = false;
            int iFileNum = 0;
            int iSubTrack = 0;
            int iSubtitleCount = 0;
            for (int ii = 0; ii < files.Length && !bHit && !m_bCancelConvertingSubtitles; ii++)
            {
                if (File.Exists(files[ii]))
                {
                    var subs = ReadCaptions(files[ii], dblVideoFrameRate, bVideoIsDropFrame, lStartOffsetFrame);

                    if (subs != null)
                    {
                        foreach (var sub in subs)
                        {
                            if (m_bEncryptedDCPSubtitles && sub != null)
                            {
                                sub.EncryptedDCP = true;
                            }
                            if (sub != null)
                            {
                                iSubtitleCount++;
                                if (m_subFilenameToSubType != null && m_subFilenameToSubType.ContainsKey(files[ii]))
                                {
                                    // Grid layout for 608 and 708 caption files, and font size 70
                                    // for XDS.
                                    if (Path.GetFileName(files[ii]).StartsWith("608") || Path.GetFileName(files[ii]).StartsWith("708"))
                                    {
                                        sub.UseGrid = true;
                                    }
                                    else if (Path.GetFileName(files[ii]).StartsWith("XDS"))
                                    {
                                        sub.FontSize = 70;
                                    }
                                    // The source comes from the same index of the paired list.
                                    // When that entry is missing or empty, the external list is
                                    // used instead.
                                    if (ii < sourceFiles.Length)
                                    {
                                        sub.FileName2 = sourceFiles[ii];
                                    }
                                    if (String.IsNullOrEmpty(sub.FileName2))
                                    {
                                        sub.FileName2 = m_extSubtitlesfile;
                                    }
                                    // Labels look like "Ancillary|EIA-608 CC1|track3". The whole
                                    // label becomes FriendlyName2, part 1 becomes the embedded
                                    // track name, and a part 2 starting with "track" gives the
                                    // track number, here 3.
                                    string sExt = m_subFilenameToSubType[files[ii]];
                                    string[] sExtSplit = sExt.Split('|');

                                    if (sExt != null)
                                    {
                                        sub.FriendlyName2 = sExt;
                                        if (sExtSplit.Length > 1)
                                        {
                                            sub.EmbeddedTrackName = sExtSplit[1];
                                        }
                                        if (sExtSplit.Length > 2 && sExtSplit[2] != null && sExtSplit[2].ToLower().StartsWith("track"))
                                        {
                                            string trackString;
                                            trackString = sExtSplit[2].Substring("Track".Length);
                                            if (trackString != null)
                                            {
                                                int trackNumber;
                                                if (Int32.TryParse(trackString, out trackNumber))
                                                {
                                                    sub.TrackNumber = trackNumber;
                                                }
                                            }
                                        }
                                        // For an MXF split, the subtitle reports the MXF's file
                                        // name instead of the extracted file's name.
                                        if (m_bIsMXF && (sExt == "TTML" || m_bForceAncillaryDeepscan))
                                        {
                                            if (m_sCurrentDecodedFile != null)
                                            {
                                                sub.FileName2 = System.IO.Path.GetFileName(m_sCurrentDecodedFile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (sub.OriginalFormat != null)
                                        {
                                            sub.FriendlyName2 = sub.OriginalFormat.Name;
                                        }
                                        else
                                        {
                                            sub.FriendlyName2 = "";
                                        }
                                    }
                                    // An empty source entry marks the track as not embedded. An
                                    // index past the end of the source list counts as embedded.
                                    if (ii < sourceFiles.Length && String.IsNullOrEmpty(sourceFiles[ii]))
                                    {
                                        sub.IsEmbedded = false;
                                    }
                                    else
                                    {
                                        sub.IsEmbedded = true;
                                    }
                                }
                                else
                                {
                                    sub.FileName2 = files[ii];
                                    if (sub.FriendlyName2 == null)
                                    {
                                        if (sub.OriginalFormat != null)
                                        {
                                            sub.FriendlyName2 = sub.OriginalFormat.Name;
                                        }
                                        else
                                        {
                                            sub.FriendlyName2 = "";
                                        }
                                    }
                                    sub.IsEmbedded = false;
                                }

                                // The language override replaces the file's language unless the
                                // override is the empty string or bUnknownLanguage is set. In
                                // those cases a missing language becomes "unknown".
                                if (bUnknownLanguage || m_sLanguage == "")
                                {
                                    if (String.IsNullOrEmpty(sub.Language))
                                    {
                                        sub.Language = "unknown";
                                    }
                                }
                                else
                                {
                                    sub.Language = m_sLanguage;
                                }
                                m_subtitleNames.Add("Track " + iSubTrack.ToString() + " (" + sub.FriendlyName2 + ") - " + sub.Language);

                                if (!FileToSubtitleTracks.ContainsKey(sub.FileName2))
                                {
                                    List<int> tracks = new List<int>();
                                    tracks.Add(iSubTrack);
                                    FileToSubtitleTracks[sub.FileName2] = tracks;
                                }
                                else
                                {
                                    FileToSubtitleTracks[sub.FileName2].Add(iSubTrack);
                                }
                                // The track counter moves by one per subtitle added. Names and
                                // FileToSubtitleTracks entries use the pre-step value.
                                iSubTrack++; // Ensure Tracks are ordered the same as the for loops which fills in the subs.m_subtitleNames list.
                                sub.SegmentNumber = m_iFileNumber;
                                m_subtitlesList.Add(sub);
                                subsLoaded[files.Length - 1 - ii] = true;
                            }
                        }
                    }
                }
            }

            // After a cancel, the whole result list is emptied, including entries from earlier
            // calls on this instance. m_subtitleNames keeps its entries.
            if (m_bCancelConvertingSubtitles)
            {
                m_subtitlesList.Clear();
                iSubtitleCount = 0;
            }

            return subsLoaded;
        }
       
        /// <summary>
        /// Returns the full path of the name inside the folder, or null when it would resolve
        /// outside it; case is ignored. The base gets a trailing separator so a sibling such as
        /// C:\t\01 does not pass as inside C:\t\0. For example, folder C:\t\0 with "..\x" resolves
        /// to C:\t\x and yields null.
        /// </summary>
        private static string CombineWithinFolder(string sFolder, string sFileName)
        {
            string sBase = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string sTarget = Path.GetFullPath(Path.Combine(sFolder, sFileName));
            if (!sTarget.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return sTarget;
        }

        /// <summary>
        /// True when any paragraph has a start or end time with a nonzero hour, minute or second;
        /// frames and milliseconds are ignored. So a subtitle whose times all fall in the first
        /// second returns false, and so does null. In time-code mode the code must split at ';' or
        /// ':' into four parts, each compared with "0" as text.
        /// </summary>
        private bool ValidTimes(Subtitle subtitles)
        {
            bool bValidTimes = false;
            if (subtitles != null)
            {
                foreach (Paragraph Paragraph in subtitles.Paragraphs)
                {
                    if (subtitles.UseTimeCode)
                    {
                        string StartTC = Paragraph.StartTC;
                        string EndTC = Paragraph.EndTC;

                        if (StartTC != null)
                        {
                            string[] chars = StartTC.Split(';', ':');
                            if (chars.Length == 4)
                            {
                                if (chars[0] != "0" || chars[1] != "0" || chars[2] != "0")
                                {
                                    bValidTimes = true;
                                }
                            }
                        }
                        if (EndTC != null)
                        {
                            string[] chars2 = EndTC.Split(';', ':');
                            if (chars2.Length == 4 && (chars2[0] != "0" || chars2[1] != "0" || chars2[2] != "0"))
                            {
                                bValidTimes = true;
                            }
                        }
                    }
                    else
                    {
                        TimeCode StartTime = Paragraph.StartTime;
                        TimeCode EndTime = Paragraph.EndTime;
                        if (StartTime != null)
                        {
                            if (StartTime.Hours != 0 || StartTime.Minutes != 0 || StartTime.Seconds != 0)
                            {
                                bValidTimes = true;
                            }
                        }
                        if (EndTime != null)
                        {
                            if (EndTime.Hours != 0 || EndTime.Minutes != 0 || EndTime.Seconds != 0)
                            {
                                bValidTimes = true;
                            }
                        }
                    }
                }
            }
            return bValidTimes;
        }

    }
}
