/*
 * Exposes a COM class that decodes caption and subtitle packets and turns them into AST text, with
 * separate state for each track identifier. Initialise must run first for a track, because every
 * other per-track method returns early for an unknown identifier. SetSubtitleMode then chooses
 * real-time or preprocessed mode and sets the cache folder, and ResetCDPProcessor fixes the track
 * type and name and prepares the DVB cache subfolder. CEA-608/708, Teletext and DVB bitmap packets
 * then go through ProcessCDP, ProcessTeletextPacket and ProcessDVBPacket. In real-time mode these
 * return AST fragments; in preprocessed mode results build up until WriteASTFiles writes one
 * folder per track.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Drawing;

using IXVELIO.Util;
using Captions_Decoder;
using Dorvorio.SubtitleEdit.Logic.TransportStream;

namespace CDPProcessor
{

    public static class Exports
    {
        /// <summary>
        /// Each call creates a new, independent processor instance and returns it to the unmanaged
        /// caller through the out parameter as the COM interface.
        /// </summary>
        public static void GetClass([MarshalAs(UnmanagedType.Interface)] out CDPProcessor_Interface pInterface)
        {
            pInterface = new CDPProcessor_Class();
        }
    }

    /// <summary>
    /// No class interface is generated, so COM clients reach the object only through
    /// CDPProcessor_Interface; events are sourced from CDPProcessor_Events.
    /// </summary>
    [ComSourceInterfaces(typeof(CDPProcessor_Events))]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C5F00175-F78C-4A42-8188-D65E27543FF4")]
    [ComVisible(true)]
    public class CDPProcessor_Class : CDPProcessor_Interface
    {
        #region Private Variables

        /// <summary>
        /// Used as the Language value in a DVB track header when the track name has no "(...)" part
        /// to take a language from.
        /// </summary>
        private const string sNoLanguage = "~~";
        /// <summary>
        /// Static, so it is shared by every instance and every track. SetSubtitleMode clears it,
        /// and the next ResetDVB outside preprocess mode fills it with a new random name. Later
        /// tracks reuse that name, so their caches sit under one common subfolder.
        /// </summary>
        private static string sDVBCacheSubfolder;

        /// <summary>
        /// One entry per track identifier, created by Initialise and removed by Close; the
        /// per-track methods look a track up here before doing anything.
        /// </summary>
        private Dictionary<ulong, CaptionsDecoderProperties> captionDecoderList = new Dictionary<ulong, CaptionsDecoderProperties>();
        /// <summary>
        /// Filled and reordered by DecodeMPGStream and read in order by GetNextCDP, so
        /// DecodeMPGStream has to run before GetNextCDP.
        /// </summary>
        private List<CaptionsDecoders.MPEGCDP> cdpList;
        /// <summary>
        /// Read position into cdpList; Initialise puts it back to 0 for the whole instance,
        /// whichever track it is called for.
        /// </summary>
        private int iCDPIndex;
        /// <summary>
        /// Holds the aspect ratio from the most recent Initialise call; it is shared across tracks
        /// and handed to each new CaptionsDecoders.
        /// </summary>
        private bool m_bAspectRation169;
        /// <summary>
        /// True only while ProcessPreProcessedCaptions is running, so the shared ProcessCDP can
        /// tell the decoder which mode the call came from.
        /// </summary>
        private bool m_bPreProcessed;

        /// <summary>
        /// Maps each track type to a display name; WriteASTFiles uses it when a track was given no
        /// explicit name.
        /// </summary>
        private Dictionary<SUBTRACK_TYPE, string> trackTypeToName = new Dictionary<SUBTRACK_TYPE, string>();

        /// <summary>
        /// Appended to the per-track cache folder to form the PNG path prefix, giving e.g.
        /// "&lt;cache&gt;\7\DVBImg120-0.png" for track 7, frame 120, region 0.
        /// </summary>
        private string DVBImageFileName = "\\DVBImg";
        /// <summary>
        /// DVBHorizontalPos, DVBVerticalPos and DVBPNGFiles are scratch lists shared by all tracks.
        /// ProcessDVBPacket clears them, SaveDVBPacketToFile fills them in parallel (one entry per
        /// region), and GenerateAST reads them by region index during the same call.
        /// </summary>
        private List<int> DVBHorizontalPos = new List<int>();
        private List<int> DVBVerticalPos = new List<int>();
        private List<string> DVBPNGFiles = new List<string>();
        /// <summary>
        /// Reused buffer for the real-time DVB output; ProcessDVBPacket clears it on every call
        /// before rebuilding it.
        /// </summary>
        private StringBuilder sResultantDVBAST = new StringBuilder();

        /// <summary>
        /// The low bits name the payload kind, and the 0x00010000 and 0x00020000 bits mark ANC and
        /// GXF carriage, so for example subtrack_type_anc_708cdp 0x00010001 is the ANC mask
        /// combined with video_708cdp 0x00000001. UNKNOWN (-1) is not such a combination and means
        /// the type has not been set yet.
        /// </summary>
        private enum SUBTRACK_TYPE
        {
            UNKNOWN = -1,
            subtrack_type_anc_mask = 0x00010000,        // ANC data analyzer mask per SMPTE 1641
            subtrack_type_gxf_rdd14_mask = 0x00020000,  // GXF ANC data analyzer mask per RDD14
            subtrack_type_ast = 0x00000000,	            // AnCillary text (AST)
            subtrack_type_video_708cdp = 0x00000001,    // CTA 708/CTA 608 closed captions (as CTA 708 CDP)
            subtrack_type_video_ga94 = 0x00000002,      // CTA 708/CTA 608 closed captions (as ATSC/A/53 GA94)
            subtrack_type_video_fcp = 0x00000004,       // Text ASCII CTA 608 closed captions from Flash Code Platform (FCP) payload (encoded as CTA 708)
            subtrack_type_video_scte20 = 0x00000008,    // CTA 608/CTA 708 closed captions from SMPTE334 VANC scte20 payload (encoded as CTA 708)
            subtrack_type_video_line21 = 0x00000010,    // CTA 608 closed captions on line 21 in /S334/Film_Path data or from Blackmagic card
            subtrack_type_ffmpeg = 0x00000020,
            subtrack_type_video_gxf_vbi_line21 = 0x00000040,
            subtrack_type_video_op47 = 0x00000080,		// WST OP-47 WebVTT encoded in UTF-8
            subtrack_type_video_etsi_en300472 = 0x00000100, // ETSI EN 300 472 encoded in UTF-8
            subtrack_type_anc_708cdp = 0x00010001,      // CTA 708/CTA 608 closed captions (as CTA 708 CDP) ANC Package D2 WebVTT encoded in UTF-8
            subtrack_type_anc_ga94 = 0x00010002,        // CTA 708/CTA 608 closed captions (as ATSC/A/53 GA94)
            subtrack_type_anc_fcp = 0x00010004,         // Text ASCII CTA 608 closed captions from Flash Code Platform (FCP) payload (encoded as CTA 708)
            subtrack_type_anc_scte20 = 0x00010008,      // CTA 608/CTA 708 closed captions from SMPTE334 VANC scte20 payload (encoded as CTA 708)
            subtrack_type_gxf_708cdp = 0x00020001,		// CTA 708/CTA 608 closed captions (as CTA 708 CDP)
            subtrack_type_anc_op47 = 0x00010080,		// WST OP-47 WebVTT encoded in UTF-8
            subtrack_type_anc_etsi_en300472 = 0x00010100	// ETSI EN 300 472 encoded in UTF-8
        }

        /// <summary>
        /// Bundles everything kept for one track: the CEA caption decoder, the Teletext decoder,
        /// the DVB state, and the type and name that ResetCDPProcessor records once.
        /// </summary>
        private class CaptionsDecoderProperties
        {
            public CaptionsDecoders captionDecoder { get; set; }
            public TeletextDecoder.TeletextAncillaryDecoder teletextDecoder { get; set; }
            public DVBData DVBdata { get; set; }

            public bool IsSCTE20 { get; set; }

            public SUBTRACK_TYPE trackType { get; set; }
            public string trackTypeName { get; set; }

            public CaptionsDecoderProperties()
            {
                // UNKNOWN works as a "not yet set" marker: ResetCDPProcessor assigns a type only
                // while the value is still UNKNOWN.
                this.trackType = SUBTRACK_TYPE.UNKNOWN;
            }
        }
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Gives a name to every one of the twenty enum values, so looking up a defined track type
        /// in WriteASTFiles always finds an entry.
        /// </summary>
        public CDPProcessor_Class()
        {
            trackTypeToName[SUBTRACK_TYPE.UNKNOWN] = "Unknown track type";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_mask] = "ANC Mask";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_gxf_rdd14_mask] = "GXF RDD 14 Mask";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_ast] = "AST";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_708cdp] = "Video 708 CDP";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_ga94] = "Video GA94";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_fcp] = "Video FCP";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_scte20] = "Video SCTE20";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_line21] = "Video Line 21";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_ffmpeg] = "ffmpeg";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_gxf_vbi_line21] = "Video GXF VBI Line 21";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_708cdp] = "ANC 708 CDP";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_ga94] = "ANC GA94";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_fcp] = "ANC FCP";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_scte20] = "ANC SCTE20";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_gxf_708cdp] = "GXF 708 CDP";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_op47] = "Video OP-47 WST";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_op47] = "ANC OP-47 WST";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_video_etsi_en300472] = "Video WST";
            trackTypeToName[SUBTRACK_TYPE.subtrack_type_anc_etsi_en300472] = "ANC WST";
        }

        ~CDPProcessor_Class()
        {
        }
        #endregion

        /// <summary>
        /// When the track already exists, its entry is kept but all three decoders are replaced, so
        /// decoded state is thrown away while the recorded type and name survive. The new DVBData
        /// has no cache folder yet, so ProcessDVBPacket returns null until SetSubtitleMode or
        /// ResetCDPProcessor supplies one.
        /// </summary>
        public void Initialise(bool bAspectRatio169, ulong iTrackIdentifier)
        {
            this.m_bAspectRation169 = bAspectRatio169;

            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
            {
                CaptionsDecoderProperties props = new CaptionsDecoderProperties();
                captionDecoderList[iTrackIdentifier] = props;
            }

            captionDecoderList[iTrackIdentifier].captionDecoder = new CaptionsDecoders(m_bAspectRation169, false);
            captionDecoderList[iTrackIdentifier].teletextDecoder = new TeletextDecoder.TeletextAncillaryDecoder();
            captionDecoderList[iTrackIdentifier].DVBdata = new DVBData();

            if(captionDecoderList[iTrackIdentifier].captionDecoder != null)
                captionDecoderList[iTrackIdentifier].captionDecoder.InitialiseRealTimeASTData();
            iCDPIndex = 0;

            // A null temp folder only clears the AST lists; the cache folder path is left unset.
            captionDecoderList[iTrackIdentifier].DVBdata.ResetDVB(iTrackIdentifier, null);
        }

        /// <summary>
        /// The cache folder is deleted only outside preprocess mode; in preprocess mode the AST
        /// text points at the PNG files inside it, so the files are kept. After the entry is
        /// removed, calls with this identifier return early until Initialise runs again.
        /// </summary>
        public void Close(ulong iTrackIdentifier)
        {
            if (captionDecoderList.ContainsKey(iTrackIdentifier))
            {
                if(captionDecoderList[iTrackIdentifier].captionDecoder != null && !captionDecoderList[iTrackIdentifier].captionDecoder.m_bPreProcess && captionDecoderList[iTrackIdentifier].DVBdata != null)
                    captionDecoderList[iTrackIdentifier].DVBdata.DeleteTempFolders();
                captionDecoderList.Remove(iTrackIdentifier);
            }
        }

        /// <summary>
        /// Per-track DVB state. The blocks built for the last packet wait in prevDVBASTList until
        /// the next packet supplies their end time, and preprocessed output accumulates in
        /// sDVBASTFile.
        /// </summary>
        private class DVBData
        {
            /// <summary>
            /// Timecode of the frame that produced prevDVBASTList; it becomes the start of the
            /// range written when those blocks are closed.
            /// </summary>
            public string prevDVBStartTime;
            /// <summary>
            /// Base cache path with a trailing backslash. SetSubtitleMode assigns it, ResetDVB
            /// extends it with the shared subfolder, and ProcessDVBPacket then appends the track
            /// identifier.
            /// </summary>
            public string sDVBCacheFolder;
            public ulong iTrackIdentifier;
            public bool bPreProcess;
            public DVBData()
            {
            }

            /// <summary>
            /// Deletes the folder and its contents recursively. Any exception is swallowed, and the
            /// method returns true only when a deletion actually happened.
            /// </summary>
            public bool DeleteTempFolders()
            {
                try
                {
                    if (sDVBCacheFolder != null && Directory.Exists(sDVBCacheFolder))
                    {
                        Directory.Delete(sDVBCacheFolder, true);
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }

            /// <summary>
            /// Clears both block lists, then, when a temp folder is given, builds the cache path.
            /// Outside preprocess mode the temp folder replaces the path; in preprocess mode the
            /// path set by SetSubtitleMode is kept. A backslash is added if missing, then the
            /// subfolder is appended. Example: "C:\Tmp" plus subfolder "k3j2a9xq0ab" gives
            /// "C:\Tmp\k3j2a9xq0ab\".
            /// </summary>
            public void ResetDVB(ulong iTrackIdentifier, string sTempFolder = null)
            {
                foreach (StringBuilder sb in currentASTList)
                    sb.Clear();
                currentASTList.Clear();
                foreach (StringBuilder sb in prevDVBASTList)
                    sb.Clear();
                prevDVBASTList.Clear();

                this.iTrackIdentifier = iTrackIdentifier;

                if (sTempFolder != null)
                {
                    if (bPreProcess == false)
                        sDVBCacheFolder = sTempFolder;
                    if (!sDVBCacheFolder.EndsWith("\\"))
                        sDVBCacheFolder += "\\";

                    if (bPreProcess == false && sDVBCacheSubfolder == null)
                    {
                        // Path.Combine with a single argument returns it unchanged. Removing the
                        // dot from the random 8.3 name leaves 11 characters usable as a folder
                        // name.
                        sDVBCacheSubfolder = Path.Combine(Path.GetRandomFileName());
                        sDVBCacheSubfolder = sDVBCacheSubfolder.Replace(".", "");
                    }
                    sDVBCacheFolder += sDVBCacheSubfolder + "\\";
                }
            }

            /// <summary>
            /// Blocks built for the current packet; ProcessDVBPacket copies them into
            /// prevDVBASTList so that later edits to the previous blocks leave these untouched.
            /// </summary>
            public List<StringBuilder> currentASTList = new List<StringBuilder>();
            public List<StringBuilder> prevDVBASTList = new List<StringBuilder>();
            /// <summary>
            /// Preprocessed DVB AST accumulated by ProcessPreProcessedDVBPacket; GenerateDVBAST
            /// writes it out when it is not empty.
            /// </summary>
            public StringBuilder sDVBASTFile = new StringBuilder();
        }



        #region AST PreProcess
        /// <summary>
        /// The string returned in preprocessed mode holds only the previous packet's blocks, each
        /// now prefixed with its "[start-end]" range. On a track's first packet there are no
        /// previous blocks, the result is null, and nothing is appended.
        /// </summary>
        public void ProcessPreProcessedDVBPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier)
        {
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return;

            string sResultantDVBAST = ProcessDVBPacket(pkt, iFrameNumber, dblFrameRate, true, iTrackIdentifier);
            if (sResultantDVBAST != null)
            {
                DVBData DVBdata = captionDecoderList[iTrackIdentifier].DVBdata;
                DVBdata.sDVBASTFile.AppendLine(sResultantDVBAST);
            }
        }

        /// <summary>
        /// Returns "" for an unknown track and null while no cache folder is set. Otherwise it
        /// parses the packet, builds one block per region, and closes the previous packet's blocks
        /// with an end time one frame before this packet. Real-time mode returns the closed blocks
        /// followed by the new open ones; preprocessed mode returns only the closed blocks.
        /// </summary>
        public string ProcessDVBPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, bool bIsPreProcessed, ulong iTrackIdentifier)
        {
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return "";

            DVBData DVBdata = captionDecoderList[iTrackIdentifier].DVBdata;
            if (DVBdata.sDVBCacheFolder == null)
                return null;

            // Each track gets its own subfolder named after its identifier, so PNG names that
            // match frame and region numbers on different tracks do not collide.
            string cacheFolder = DVBdata.sDVBCacheFolder + iTrackIdentifier.ToString();
            if (!Directory.Exists(cacheFolder))
                Directory.CreateDirectory(cacheFolder);

            string sDVBImageFilePath = cacheFolder + DVBImageFileName;

            string psPreProcessedAST = null;
            DVBHorizontalPos.Clear();
            DVBVerticalPos.Clear();
            DVBPNGFiles.Clear();

            int scaleX;
            int scaleY;
            bool bEndOfDisplaySegment = false;
            bool bFileSaved = SaveDVBPacketToFile(pkt, iFrameNumber, sDVBImageFilePath, DVBdata, DVBPNGFiles, DVBHorizontalPos, DVBVerticalPos, out scaleX, out scaleY, out bEndOfDisplaySegment);

            string sTime = VideoMaths.GetTimeFromFrame(iFrameNumber, dblFrameRate, true);
            // The new blocks get -1 in the end position, because their real end is written only
            // when the next packet closes them.
            string sTimeCode = "{" + sTime + "--1}" + Environment.NewLine + Environment.NewLine;
            string sDVBAST = null;

            if(DVBHorizontalPos != null)
            {
                foreach (StringBuilder sb in DVBdata.currentASTList)
                    sb.Clear();
                DVBdata.currentASTList.Clear();

                // When no region was found, a single block with position 0,0 and empty Text is
                // still produced, so every packet yields at least one block that closes the
                // previous ones.
                if (DVBHorizontalPos.Count > 0)
                {
                    for (int i = 0; i < DVBHorizontalPos.Count; i++)
                    {
                        StringBuilder sbDVBAST = GenerateAST(i, iFrameNumber, !bFileSaved, scaleX, scaleY);
                        DVBdata.currentASTList.Add(sbDVBAST);
                        sDVBAST = sDVBAST + sbDVBAST.ToString() + sTimeCode;
                    }
                }
                else
                {
                    StringBuilder  sbDVBAST = GenerateAST(0, iFrameNumber, !bFileSaved, scaleX, scaleY);
                    DVBdata.currentASTList.Add(sbDVBAST);
                    sDVBAST = sDVBAST + sbDVBAST.ToString() + sTimeCode;
                }

                sResultantDVBAST.Clear();
                if (DVBdata.prevDVBASTList != null && DVBdata.prevDVBASTList.Count > 0)
                {
                    foreach (StringBuilder sb in DVBdata.prevDVBASTList)
                    {
                        if (DVBdata.prevDVBStartTime != null)
                        {
                            // Example: the previous packet at frame 100 and this one at frame 150
                            // give the previous blocks the range from frame 100 to frame 149.
                            string sEndTime = VideoMaths.GetTimeFromFrame(iFrameNumber - 1, dblFrameRate, true);

                            // Preprocessed blocks get a "[start-end]" line inserted in front;
                            // real-time blocks get "{start-end}" appended after their properties.
                            if (bIsPreProcessed == true)
                                sb.Insert(0, "[" + DVBdata.prevDVBStartTime + "-" + sEndTime + "]" + Environment.NewLine);
                            else
                            {
                                sb.Append("{" + DVBdata.prevDVBStartTime + "-" + sEndTime + "}");
                                sb.Append(Environment.NewLine);
                            }
                        }

                        sResultantDVBAST.Append(sb);
                        if (bIsPreProcessed == true)
                            psPreProcessedAST += sb;
                        sResultantDVBAST.Append(Environment.NewLine);
                    }
                }
                sResultantDVBAST.Append(sDVBAST);

                // Copies, not references, are stored, so the next call's Insert or Append on the
                // previous blocks leaves currentASTList unchanged.
                DVBdata.prevDVBASTList.Clear();
                foreach (StringBuilder sb in DVBdata.currentASTList)
                    DVBdata.prevDVBASTList.Add(new StringBuilder(sb.ToString()));

                DVBdata.prevDVBStartTime = sTime;

                if (bIsPreProcessed == false)
                    psPreProcessedAST = sResultantDVBAST.ToString();

                return psPreProcessedAST;
            }

            return null;
        }

        /// <summary>
        /// Produces one region's key=value block, reading the shared scratch lists, so it is only
        /// valid right after SaveDVBPacketToFile in the same call. The ID joins two strings rather
        /// than adding numbers: frame 12, region 3 gives "12000" followed by "3", that is "120003".
        /// Missing regions fall back to position 0,0 and an empty Text.
        /// </summary>
        private StringBuilder GenerateAST(int iRegionNumber, int iFrameNumber, bool bEndOfDisplay, int iScaleX, int iScaleY)
        {
            StringBuilder sbDVBAST = new StringBuilder("ID=" + (iFrameNumber * 1000).ToString() + iRegionNumber.ToString());
            sbDVBAST.Append(Environment.NewLine);
            if (iRegionNumber < DVBHorizontalPos.Count)
                sbDVBAST.Append("Position=" + DVBHorizontalPos[iRegionNumber] + "," + DVBVerticalPos[iRegionNumber] + ",-1,-1");
            else
                sbDVBAST.Append("Position=0,0,-1,-1");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("UseGrid=0");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("UseSafeArea=0");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("PositionUnits=1");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("DisplayInGrid=0");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("Format=16");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("FontFamily=Courier New");
            sbDVBAST.Append(Environment.NewLine);
            if (iRegionNumber < DVBPNGFiles.Count())
                sbDVBAST.Append("Text=" + DVBPNGFiles[iRegionNumber]);
            else
                sbDVBAST.Append("Text=");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("Justify=1");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("DisplayAlign=1");
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("Graphics=0");
            sbDVBAST.Append(Environment.NewLine);
            // Scale comes from the display definition segment when there is one, otherwise from
            // the defaults 720 and 576.
            sbDVBAST.Append("BitmapScaleX=" + iScaleX.ToString());
            sbDVBAST.Append(Environment.NewLine);
            sbDVBAST.Append("BitmapScaleY=" + iScaleY.ToString());
            sbDVBAST.Append(Environment.NewLine);

            return sbDVBAST;
        }

        /// <summary>
        /// Skips to the first 0x0f sync byte and then walks the DVB subtitling segments, each a
        /// 6-byte header plus SegmentLength bytes. Each object data segment, together with the page
        /// composition seen so far, consumes the next page region in order: it records the region
        /// position and PNG path and writes the bitmap. The method returns true only when the page
        /// composition listed at least one region.
        /// </summary>
        private bool SaveDVBPacketToFile(byte[] buffer, int iFrameNumber, string sFilename, DVBData DVBdata, List<string> DVBPNGFiles, List<int> horizontalPos, List<int> verticalPos, out int iScaleX, out int iScaleY, out bool bEndOfDisplaySegment)
        {
            int idx = 0;
            bEndOfDisplaySegment = false;
            iScaleX = 720;
            iScaleY = 576;
            int iRegionIndex = 0;
            int iRegionCount = 0;

            for (; idx < buffer.Length && buffer[idx] != 0x0f; idx++)
            {
            }

            // With no sync byte anywhere in the buffer, no segment is parsed and the scale stays
            // at its defaults.
            if (idx == buffer.Length)
                return false;

            SubtitleSegment seg = new SubtitleSegment(buffer, idx);
            ClutDefinitionSegment cds = null;
            ObjectDataSegment ods = null;
            DisplayDefinitionSegment dds = null;
            PageCompositionSegment pcs = null;
            List<RegionCompositionSegment> regionCompositionSegments = new List<RegionCompositionSegment>();

            while (seg.SyncByte == 0x0f)
            {
                if (seg.ClutDefinition != null)
                    cds = seg.ClutDefinition;
                else if (seg.RegionComposition != null)
                    regionCompositionSegments.Add(seg.RegionComposition);
                else if (seg.PageComposition != null)
                    pcs = seg.PageComposition;
                else if (seg.ObjectData != null)
                    ods = seg.ObjectData;
                else if (seg.DisplayDefinition != null)
                {
                    dds = seg.DisplayDefinition;
                    iScaleX = seg.DisplayDefinition.DisplayWith;
                    iScaleY = seg.DisplayDefinition.DisplayHeight;
                }

                // Moves past the 6-byte header and the segment payload. Another segment is read
                // only if a full header fits in the remaining bytes.
                idx += 6 + seg.SegmentLength;
                if (idx + 6 <= buffer.Length)
                {
                    try
                    {
                        if (seg.ObjectData != null && regionCompositionSegments != null)
                        {
                            if (pcs != null && pcs.Regions != null)
                            {
                                iRegionCount = pcs.Regions.Count;
                                if (iRegionCount > 0)
                                {
                                    // iRegionIndex goes up once per object data segment, so the
                                    // first object maps to the first region in the page
                                    // composition, the second to the second, and so on.
                                    int iRegionID = pcs.Regions[iRegionIndex].RegionId;
                                    RegionCompositionSegment rcs = regionCompositionSegments.Find(x => x.RegionId == iRegionID);
                                    if (rcs != null && rcs.Objects != null && rcs.Objects.Count > 0)
                                    {
                                        // Only the last object listed in the region sets the
                                        // offset added to the region's address.
                                        RegionCompositionSegmentObject obj = rcs.Objects[rcs.Objects.Count - 1];
                                        if (obj != null)
                                        {
                                            // The screen position is the region address plus the
                                            // object offset plus any display window minimum.
                                            // Example: region at (100,400), object at (10,5) and a
                                            // window minimum of (0,20) give (110,425).
                                            int horizontalPosition = pcs.Regions[iRegionIndex].RegionHorizontalAddress + obj.ObjectHorizontalPosition;
                                            int verticalPosition = pcs.Regions[iRegionIndex].RegionVerticalAddress + obj.ObjectVerticalPosition;
                                            if (dds != null)
                                            {
                                                if (dds.DisplayWindowVerticalPositionMinimum.HasValue)
                                                    verticalPosition += dds.DisplayWindowVerticalPositionMinimum.Value;
                                                if (dds.DisplayWindowHorizontalPositionMinimum.HasValue)
                                                    horizontalPosition += dds.DisplayWindowHorizontalPositionMinimum.Value;
                                            }

                                            horizontalPos.Add(horizontalPosition);
                                            verticalPos.Add(verticalPosition);

                                            string sPNGFile = sFilename + iFrameNumber.ToString() + "-" + iRegionIndex.ToString() + ".png";
                                            DVBPNGFiles.Add(sPNGFile);
                                            iRegionIndex++;

                                            // A PNG already on disk for this frame and region is
                                            // reused without decoding again, so a repeated packet
                                            // for the same frame costs no new decode.
                                            if (!File.Exists(sPNGFile))
                                            {
                                                seg.ObjectData.DecodeImage(buffer, seg.ObjectData.BufferIndex, cds);
                                                Bitmap bmp = seg.ObjectData.Image;
                                                bmp.Save(sPNGFile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while locating, decoding or saving a region ends parsing
                        // with false, and the regions gathered so far stay in the lists.
                        return false;
                    }
                    seg = new SubtitleSegment(buffer, idx);
                }
                else
                {
                    // When no further header fits, the current segment is the last one: type 0x80
                    // sets the end-of-display flag, and forcing SyncByte away from 0x0f stops the
                    // loop.
                    if (seg.SegmentType == 0x80)
                        bEndOfDisplaySegment = true;
                    seg.SyncByte = 0xff;
                }
            }

            return iRegionCount > 0;
        }

        #endregion

        #region PreProcessed Captions

        /// <summary>
        /// The returned text is dropped; in this mode the Teletext decoder's results are written
        /// later by WriteASTFiles.
        /// </summary>
        public void ProcessPreProcessedTeletextPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, int iPageNumber, ulong iTrackIdentifier)
        {
            ProcessTeletextPacket(pkt, iFrameNumber, dblFrameRate, iPageNumber, iTrackIdentifier);
        }

        /// <summary>
        /// Returns "" for an unknown track, null for a null packet or an empty result, and
        /// otherwise the decoder's real-time AST text after this packet.
        /// </summary>
        public string ProcessTeletextPacket(byte[] pkt, int iFrameNumber, double dblFrameRate, int iPageNumber, ulong iTrackIdentifier)
        {
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return "";

            TeletextDecoder.TeletextAncillaryDecoder teletextDecoder = captionDecoderList[iTrackIdentifier].teletextDecoder;
            if (pkt != null && teletextDecoder != null)
            {
                teletextDecoder.DecodeTeletextPacket(pkt, iFrameNumber, dblFrameRate, iPageNumber);

                string s = teletextDecoder.GetRealTimeASTData();

                if (string.IsNullOrEmpty(s))
                    return null;
                else
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Decode CDP data
        /// </summary>
        /// <param name="cdp">Closed captions buffer to decode</param>
        /// <param name="iFrameNumber">Current frame number in the video AST file</param>
        /// <param name="dblFrameRate">Current frame rate</param>
        public string ProcessCDP(byte[] cdp, int i608Channel, int i708Service, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier)
        {
            // Returns "" for an unknown track and null when there is nothing new. The 0x10 bit of
            // i608Channel chooses the SCTE 20 parser; any other packet goes to the CDP parser
            // along with its frame timing.
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return "";

            CaptionsDecoders captionDecoder = captionDecoderList[iTrackIdentifier].captionDecoder;
            if (cdp != null && captionDecoder != null)
            {
                if ((i608Channel & 0x10) != 0)      // set by caller if packet has been decoded from SMPTE 2038- SCTE 20 not CTA708
                {
                    captionDecoder.ProcessCCDataPacketSCTE20(cdp);
                }
                else
                {
                    captionDecoder.ProcessCCDataPacket(cdp, iFrameNumber, dblFrameRate);
                }

                // The 0x20 bit is always ORed into the channel value passed to the decoder. The
                // instance-wide preprocess flag tells the decoder which entry point made the call.
                string sResultantCDPAST = captionDecoder.GetRealTimeASTData(i608Channel | 0x20, i708Service, dblFrameRate, this.m_bPreProcessed);
                if (string.IsNullOrEmpty(sResultantCDPAST))
                    return null;
                else
                    return sResultantCDPAST;
            }
            return null;
        }

        /// <summary>
        /// Raises the shared flag only for the length of one ProcessCDP call and throws the result
        /// away; in this mode the caption decoder's output is written later by WriteASTFiles.
        /// </summary>
        public void ProcessPreProcessedCaptions(byte[] cdp, int i608Channel, int i708Service, int iFrameNumber, double dblFrameRate, ulong iTrackIdentifier)
        {
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return;

            this.m_bPreProcessed = true;
            ProcessCDP(cdp, i608Channel, i708Service, iFrameNumber, dblFrameRate, iTrackIdentifier);
            this.m_bPreProcessed = false;
        }

        #endregion

        #region MPG 

        /// <summary>
        /// Return the next CDP packet
        /// </summary>
        /// <returns></returns>
        public byte[] GetNextCDP()
        {
            // Walks cdpList in the order DecodeMPGStream left it and returns null once the end is
            // reached; Initialise sets the position back to the start.
            if (iCDPIndex < cdpList.Count)
            {
                byte[] cdp = cdpList[iCDPIndex].SCTE128CTP;
                iCDPIndex++;
                return cdp;
            }
            return null;
        }

        /// <summary>
        /// Decode a captions data from a MPG file
        /// Retrieve the CDP from a MPG stream, create an array of results
        /// and allow the caller to retrieve it using GetNextCDP()
        /// </summary>
        public void DecodeMPGStream()
        {
            String inputFilePath = "K:\\UserPC_Windows7\\Desktop\\Videos Samples\\MOM_103014_SD.mpg";
            CaptionsDecoders captionDecoders = new CaptionsDecoders(inputFilePath, true, "c:\\Temp", false, false, false);

            if (captionDecoders != null)
            {
                // Decodes at 29.97 fps, then regroups the list. A new group starts at each entry
                // with FrameType 1, entries before the first such one form their own group, and
                // each group is sorted by SequenceNumber while the groups keep stream order.
                // Example: FrameTypes [1,2,2,1,2] with sequence numbers [0,5,3,0,2] become [0,3,5]
                // followed by [0,2]. OrderBy is stable, so equal sequence numbers keep their
                // stream order.
                cdpList = captionDecoders.DecodeMPGStream(29.97, -1, true);

                List<CaptionsDecoders.MPEGCDP> cdpListCopy = new List<CaptionsDecoders.MPEGCDP>();
                List<CaptionsDecoders.MPEGCDP> tempList = new List<CaptionsDecoders.MPEGCDP>();
                foreach (CaptionsDecoders.MPEGCDP cdp in cdpList)
                {
                    if (cdp.FrameType == 1)
                    {
                        if (tempList != null)
                        {
                            tempList = tempList.OrderBy(o => o.SequenceNumber).ToList();
                            cdpListCopy.AddRange(tempList);
                        }

                        tempList = new List<CaptionsDecoders.MPEGCDP>();
                    }
                    tempList.Add(cdp);
                }

                tempList = tempList.OrderBy(o => o.SequenceNumber).ToList();
                cdpListCopy.AddRange(tempList);

                cdpList = cdpListCopy;

                return;
            }
            throw new Exception("Cannot create captions decoder.");
        }
        #endregion

        /// <summary>
        /// Does nothing for an unknown track. The type and name are recorded only the first time
        /// they are missing, so later resets cannot change them. An integer that is not exactly one
        /// of the enum values, such as 0x00010003, leaves the type UNKNOWN. The decoders are then
        /// reset, and the DVB state is reset with the given temp folder.
        /// </summary>
        public void ResetCDPProcessor(bool bWideScreen, int iTrackType, string sTrackTypeName, ulong iTrackIdentifier, string sTempFolder)
        {
            if (!captionDecoderList.ContainsKey(iTrackIdentifier))
                return;

            if (captionDecoderList[iTrackIdentifier].trackType == SUBTRACK_TYPE.UNKNOWN)
            {
                if (Enum.IsDefined(typeof(SUBTRACK_TYPE), iTrackType))
                {
                    SUBTRACK_TYPE type = (SUBTRACK_TYPE)iTrackType;
                    captionDecoderList[iTrackIdentifier].trackType = type;

                    captionDecoderList[iTrackIdentifier].IsSCTE20 = (type == SUBTRACK_TYPE.subtrack_type_video_scte20 || type == SUBTRACK_TYPE.subtrack_type_anc_scte20);
                }
                else
                    captionDecoderList[iTrackIdentifier].trackType = SUBTRACK_TYPE.UNKNOWN;
            }

            if (captionDecoderList[iTrackIdentifier].trackTypeName == null)
                captionDecoderList[iTrackIdentifier].trackTypeName = sTrackTypeName;

            if (captionDecoderList[iTrackIdentifier].captionDecoder != null)
            {
                captionDecoderList[iTrackIdentifier].captionDecoder.Reset(bWideScreen);
                captionDecoderList[iTrackIdentifier].captionDecoder.InitialiseRealTimeASTData();
                
                // The Teletext decoder is reset only together with the caption decoder, inside the
                // same check.
                captionDecoderList[iTrackIdentifier].teletextDecoder.Reset();
            }

            captionDecoderList[iTrackIdentifier].DVBdata.ResetDVB(iTrackIdentifier, sTempFolder);
        }

        /// <summary>
        /// Numbers the tracks from 1 in the dictionary's enumeration order and writes each one
        /// under "&lt;sFolder&gt;\PreProcessed\Track&lt;N&gt;". A track with Teletext AST
        /// properties is written by the Teletext decoder, any other by the caption decoder, and a
        /// DVB file is added when DVB text was accumulated. An exception ends the loop silently, so
        /// the remaining tracks are not written.
        /// </summary>
        public void WriteASTFiles(string sFolder)
        {
            int iTrackNumber = 1;

            try
            {
                foreach (var entry in captionDecoderList)
                {
                    string sTrackTypeName;
                    if (entry.Value.trackTypeName == null)
                    {
                        if (Enum.IsDefined(typeof(SUBTRACK_TYPE), entry.Value.trackType))
                            sTrackTypeName = trackTypeToName[entry.Value.trackType];
                        else
                            sTrackTypeName = entry.Value.trackType.ToString();
                    }
                    else
                        sTrackTypeName = entry.Value.trackTypeName;

                    if (entry.Value.teletextDecoder.HasASTProperties() == true)
                        entry.Value.teletextDecoder.WriteASTProperties(sFolder + "\\PreProcessed\\Track" + iTrackNumber.ToString(), sTrackTypeName);
                    else
                        entry.Value.captionDecoder.WriteSCTE128CaptionsToASTFiles(sFolder + "\\PreProcessed\\Track" + iTrackNumber.ToString(), sTrackTypeName);

                    if (entry.Value.DVBdata.sDVBASTFile.Length > 0)
                        GenerateDVBAST(sFolder + "\\PreProcessed\\Track" + iTrackNumber.ToString(), sTrackTypeName, iTrackNumber, sTrackTypeName, entry.Value.DVBdata.sDVBASTFile);

                    iTrackNumber++;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits the name on its last "(" and last ")". "DVB (eng)" gives Type "DVB " (the
        /// trailing space is kept) and Language "eng", while a name without a bracket pair keeps
        /// the whole name as Type with Language "~~". The header is followed by the accumulated
        /// blocks and written as DVBTrack.ast; nothing is written when the folder is null or cannot
        /// be created.
        /// </summary>
        private void GenerateDVBAST(string sFolder, string sTrackTypeName, int iTrackNumber, string trackTypeName, StringBuilder sProcessedDVBAST)
        {

            StringBuilder sDVBAST = new StringBuilder();

            sDVBAST.Append("[Track_" + iTrackNumber.ToString() + "]");
            sDVBAST.Append(Environment.NewLine);

            int iLastBracketIndex = trackTypeName.LastIndexOf(')');
            int iFirstBracketIndex = trackTypeName.LastIndexOf('(');

            String sLanguage = sNoLanguage;
            string sTypeName = trackTypeName;

            if (iFirstBracketIndex > -1 && iLastBracketIndex > -1 && iFirstBracketIndex < iLastBracketIndex)
            {
                sLanguage = trackTypeName.Substring(iFirstBracketIndex + 1, iLastBracketIndex - iFirstBracketIndex - 1);
                sTypeName = trackTypeName.Substring(0, iFirstBracketIndex);
            }

            sDVBAST.Append("Type=" + sTypeName);
            sDVBAST.Append(Environment.NewLine);
            sDVBAST.Append("Language=" + sLanguage);
            sDVBAST.Append(Environment.NewLine);
            sDVBAST.Append("UseSafeArea=0");
            sDVBAST.Append(Environment.NewLine);
            sDVBAST.Append("UseGrid=0");
            sDVBAST.Append(Environment.NewLine);
            sDVBAST.Append("Graphics=0");
            sDVBAST.Append(Environment.NewLine);
            sDVBAST.Append(sProcessedDVBAST);

            if (sFolder == null)
                return;

            try
            {
                if (!Directory.Exists(sFolder))
                    Directory.CreateDirectory(sFolder);
            }
            catch (Exception)
            {
                return;
            }

            if (sTrackTypeName != null)
                File.WriteAllText(sFolder + "\\DVBTrack.ast", sDVBAST.ToString());
        }

        /// <summary>
        /// Applies only to tracks that have a caption decoder. It sets their mode and base cache
        /// folder and clears the shared subfolder name, so the next ResetCDPProcessor outside
        /// preprocess mode picks a new random subfolder. For that reason it is called before
        /// ResetCDPProcessor.
        /// </summary>
        public void SetSubtitleMode(bool bPreprocessed, string sCacheFolder)
        {
            foreach (var entry in captionDecoderList)
            {
                if (entry.Value != null && entry.Value.captionDecoder != null)
                {
                    entry.Value.captionDecoder.SetSubtitleMode(bPreprocessed);
                    entry.Value.DVBdata.bPreProcess = bPreprocessed;
                    entry.Value.DVBdata.sDVBCacheFolder = sCacheFolder;
                    sDVBCacheSubfolder = null;
                }
            }
        }
    }


}
