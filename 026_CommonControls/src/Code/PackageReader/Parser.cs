/*
 * Reads a package from its asset-map XML. The asset map becomes a T_AssetMap, and its packing-list
 * assets are loaded during that walk. The first chunk of every other asset is loaded as a CPL
 * through the virtual ParseCPLXDoc. An optional opening result can narrow CPL loading to one
 * target file, and RefreshAllTimeInfo separately lays segments and their assets end to end by
 * passing running offsets by ref to GetTimeInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using CommonControls.Code.PackageReader.Datas;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IXVELIO.XML;
using static CommonControls.Code.PackageReader.Datas.AssetMap;
using static CommonControls.Code.PackageReader.Datas.PackingList;

namespace CommonControls.Code.PackageReader
{
    public class Parser<T_Data, T_AssetMap, T_CPL> : AParser
        where T_Data : Data<T_AssetMap, T_CPL>, new()
        where T_AssetMap : AssetMap, new()
        where T_CPL : class, new()
    {
        /// <summary>
        /// Resolves a chunk path against the asset map's folder and falls back to the raw path when
        /// no file exists there; e.g. map C:\pkg\ASSETMAP.xml with chunk CPL_1.xml gives
        /// C:\pkg\CPL_1.xml, while an absolute chunk path fails the combined check and is returned
        /// unchanged.
        /// </summary>
        private string GetAssetFilePath(T_AssetMap am, string path)
        {
            string filepath = Path.GetDirectoryName(am.filePath) + "\\" + path;
            if (!File.Exists(filepath))
            {
                filepath = path;
            }
            return filepath;
        }


        /// <summary>
        /// Returns null when the file is missing or its root is not PackingList; otherwise each
        /// AssetList/Asset becomes a PackingAsset, and the stripped root is kept as XmlElement.
        /// </summary>
        private PackingList ParsePackingList(string filepath)
        {
            if (!File.Exists(filepath)) { return null; }//check if file path exists
            PackingList plist = new PackingList();
            plist.filePath = filepath;
            XDocument xdoc = XDocument.Load(filepath);
            xdoc.StripNamespace();//Strip namespace from docuement, to make reading it easier
            XElement xroot = xdoc.XPathSelectElement("/PackingList");
            if (xroot == null)
            {
                return null;
            }
            plist.Id = xroot.Element("Id").GetValue<string>();
            foreach (XElement xasset in xroot.XPathSelectElements("AssetList/Asset"))
            {
                PackingAsset pa = new PackingAsset();

                pa.Id = xasset.Element("Id").GetValue<string>();
                pa.Hash = xasset.Element("Hash").GetValue<string>();
                pa.Size = xasset.Element("Size").GetValue<long>();
                pa.Type = xasset.Element("Type").GetValue<string>();

                plist.AssetList.Add(pa);
            }

            plist.XmlElement = xroot.ToXmlNode(null);
            return plist;
        }
        /// <summary>
        /// Yields null for a missing file or an excluded extension, and callers skip such results;
        /// namespaces are stripped first so that ParseCPLXDoc can use plain element names.
        /// </summary>
        private T_CPL ParseCPL(string filepath)
        {

            if (!File.Exists(filepath)) { return null; }//check if file path exists
            if (IsExcluedParsableFileFormat(filepath)) return null;
            XDocument xdoc = XDocument.Load(filepath);
            xdoc.StripNamespace();//Strip namespace from docuement, to make reading it easier
            return ParseCPLXDoc(xdoc);
        }

        /// <summary>
        /// Returns a Data holding the one parsed asset map and the CPLs it lists, or
        /// default(T_Data) if any CPL throws NotParsableCPLFormatException, which discards
        /// everything already collected.
        /// </summary>
        public T_Data ParseXDoc(XDocument assetMap_XDoc, string assetMap_filePath, AReader.OpenFromNonAssetMapFile openFromNonAssetMapFile = null)
        {

            T_Data d = new T_Data();

            T_AssetMap wantedAssetMap = ParseAssetMapXDoc(assetMap_XDoc, assetMap_filePath);
            wantedAssetMap.filePath = assetMap_filePath;
            d.assetMapList.Add(wantedAssetMap);

            

            string targetCPL_filePath = null;
            
            // With no opening result, or an unsuccessful one, the target stays null and every CPL
            // is loaded; a CPL opening names the target directly, and any other type asks the
            // virtual resolver, whose base returns null.
            if(openFromNonAssetMapFile != null)
            {
                if (openFromNonAssetMapFile.success)
                {
                    if (openFromNonAssetMapFile.type == AReader.OpenFromNonAssetMapFile.FileType.CPL)
                    {
                        targetCPL_filePath = openFromNonAssetMapFile.filepath;
                    }
                    else
                    {
                        targetCPL_filePath = ParseCPLFilePathFromOtherSupportedFile(d, openFromNonAssetMapFile);
                    }
                }
                
            }
            d.targetCPL_filePath = targetCPL_filePath;

            //parse cpl

            foreach (Asset am in wantedAssetMap.AssetList)
            {
                // Only the first chunk of each asset is consulted, and assets with no chunks are
                // skipped.
                Asset.Chunk chunk = am.ChunkList.FirstOrDefault();
                if (chunk != null)
                {
                    string filepath = GetAssetFilePath(wantedAssetMap, chunk.Path);
                    if (!am.PackingList)//if this asset in assetmap is not the packing list -> the asset is a CPL
                    {
                        // The resolved path must equal the target string exactly, so a target
                        // written in any form other than the folder + "\\" + chunk result matches
                        // no asset and no CPL is loaded.
                        if ((d.targetCPL_filePath != null && filepath == d.targetCPL_filePath) || d.targetCPL_filePath == null)
                        {
                            try
                            {
                                T_CPL cpl = ParseCPL(filepath);
                                if (cpl != null)
                                {
                                    d.cplList.Add(cpl);
                                }
                            }
                            catch (NotParsableCPLFormatException)//if cpl file is broken -> return
                            {
                                return default(T_Data);
                            }
                        }

                    }
                }
            }
            return d;
        }

        /// <summary>
        /// Element names are matched without namespaces, so the document must already be
        /// namespace-stripped and must have an AssetMap root with an Id, since both are read
        /// without null checks. Packing lists are parsed during this walk and collected in
        /// packingLists.
        /// </summary>
        public T_AssetMap ParseAssetMapXDoc(XDocument xdoc, string filepath)
        {
            T_AssetMap assetMap = new T_AssetMap();
            assetMap.filePath = filepath;
            XElement xroot = xdoc.XPathSelectElement("/AssetMap");
            assetMap.Id = xroot.XPathSelectElement("Id").Value;
            foreach (XElement xasset in xroot.XPathSelectElements("AssetList/Asset"))
            {
                IEnumerable<XElement> xchunks = xasset.XPathSelectElements("ChunkList/Chunk");
                if(xchunks != null)
                {
                    Asset asset = new Asset();
                    asset.Id = xasset.Element("Id").GetValue<string>();
                    
                    bool packingList = false;
                    XElement packingListElement = xasset.Element("PackingList");
                    if (packingListElement != null)
                    {
                        // A PackingList element that is present but counts as empty marks the
                        // asset as the packing list; non-empty text is read as a bool with false
                        // as the fallback, and a missing element leaves false.
                        if (packingListElement.Value.ToString().IsNullOrEmpty(true))
                        {
                            packingList = true;
                        }
                        else
                        {
                            packingList = packingListElement.GetValue<bool>(false);
                        }

                    }
                    asset.PackingList = packingList;
                    foreach (XElement xchunk in xchunks)
                    {
                        Asset.Chunk chunk = new Asset.Chunk();

                        chunk.Path = xchunk.Element("Path").GetValue<string>();
                        if (chunk.Path.StartsWith("file:///"))
                        {
                            chunk.Path = chunk.Path.Substring("file:///".Length);
                        }
                        chunk.VolumeIndex = xchunk.Element("VolumeIndex").GetValue<int>();
                        chunk.Offset = xchunk.Element("Offset").GetValue<long?>();
                        chunk.Length = xchunk.Element("Length").GetValue<long?>();

                        asset.ChunkList.Add(chunk);
                        // Each chunk of a packing-list asset is resolved and parsed; files that
                        // are missing or lack a PackingList root give null and are left out.
                        if (asset.PackingList)
                        {
                            PackingList pl = ParsePackingList(GetAssetFilePath(assetMap, chunk.Path));
                            if (pl != null)
                            {
                                assetMap.packingLists.Add(pl);
                            }
                        }
                    }
                    assetMap.AssetList.Add(asset);
                }

            }

            assetMap.XmlElement = xroot.ToXmlNode(null);
            return assetMap;
        }

        public class TimeOffsetData
        {
            public double? videoTimeStartOffset = 0;
            public double? audioTimeStartOffset;
            public double? subtitleTimeStartOffset;
        }

        public double? ParseEditRate(string editRateStr)
        {
            if (editRateStr.IsNullOrEmpty())
            {
                return null;
            }
            string[] split = editRateStr.Split(' ');
            if (split.Length > 2 || split.Length == 0)
            {
                return null;
            }
            try
            {
                if (split.Length == 1)
                {
                    return Convert.ToDouble(split[0]);
                }
                else
                {
                    return Convert.ToDouble(split[0]) / Convert.ToDouble(split[1]);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Advances only the time offset, because the local frame offset is thrown away; with
        /// getFrameInfo false the asset's StartFrame and EndFrame stay unset.
        /// </summary>
        private void GetTimeInfoWithoutFrameInfo(MediaAsset a, ref double? timeStartOffset)
        {
            long? frameStartOffset = 0;
            GetTimeInfo(a, ref timeStartOffset, ref frameStartOffset, false);
        }


        /// <summary>
        /// Writes a fresh TimeInformation for the asset and moves the passed offsets past it, so
        /// the next call starts where this one ended. Null offsets start at 0. Without an EditRate
        /// no times are set and the time offset does not move. Frames are inclusive: start 0 with
        /// Duration 48 gives StartFrame 0 and EndFrame 47, and leaves the frame offset at 48.
        /// </summary>
        private void GetTimeInfo(MediaAsset a, ref double? timeStartOffset, ref long? frameStartOffset, bool getFrameInfo = true)
        {
            TimeInformation ti = new TimeInformation();

            if (!timeStartOffset.HasValue)//default value if not passed at start
            {
                timeStartOffset = 0;
            }
            if (getFrameInfo && !frameStartOffset.HasValue)//default value if not passed at start
            {
                frameStartOffset = 0;
            }

            if (a.EditRate.HasValue)
            {
                double? timeEndOffset = timeStartOffset +
                VideoMaths.GetTimeInSecondsFromEditRateAndNoOfDataPack(a.EditRate.Value, a.Duration); //get time as part of the edit rate and duration


                ti.StartTime = TimeSpan.FromSeconds(timeStartOffset.Value);
                ti.EndTime = TimeSpan.FromSeconds(timeEndOffset.Value);
                timeStartOffset = timeEndOffset;


            }

            if (getFrameInfo)
            {
                long? frameEndOffset = frameStartOffset + a.Duration;

                long? frameEnd = frameEndOffset - 1;

                ti.StartFrame = frameStartOffset;
                ti.EndFrame = frameEnd;

                frameStartOffset = frameEnd + 1;
            }
            a.TimeInfo = ti;

        }


        /// <summary>
        /// Walks segments in order and carries the previous segment's end time and end frame; each
        /// later segment starts one frame after that end. Videos play back to back and alone set a
        /// segment's end, while audio and subtitles are chained per SequenceIndex from the segment
        /// start. cpl.TimeInfo is written but not created here, so it must already exist.
        /// </summary>
        public void RefreshAllTimeInfo<T_Segment, T_Video, T_Audio, T_SubTitle>(CPL<T_Segment> cpl)
            where T_Segment : Segment<T_Video, T_Audio, T_SubTitle>
            where T_Video : MediaAsset
            where T_Audio : MediaAsset
            where T_SubTitle : MediaAsset
        {
            cpl.TotalTimeInfo = new TotalTimeInformation();
            long? globalFrameEndOffset = 0;
            double? globalTimeEndInSeconds = 0;

            for (int i = 0; i < cpl.SegmentList.Count; i++)
            {
                T_Segment segment = cpl.SegmentList[i];

                bool firstSegment = (i == 0);

                // E.g. two segments, each with one video of Duration 48, give frames 0-47 and
                // 48-95 and a CPL EndFrame of 95.
                long? frameStartOffset = globalFrameEndOffset;

                if (!firstSegment)
                {
                    frameStartOffset++;
                }

                double? timeStartOffset = globalTimeEndInSeconds;

                double? timeEndOffset = globalTimeEndInSeconds;

                long? frameEndOffset = globalFrameEndOffset + (firstSegment ? 0 : 1);

                double? mediaBlockVideo_TimeStartOffset = timeStartOffset;

                // Each sequence index gets its own running offset, seeded at the segment start the
                // first time that index appears, so parallel tracks overlap rather than follow one
                // another.
                Dictionary<int, double?> mediaBlockAudio_TimeStartOffsets = new Dictionary<int, double?>
                {
                    { 0, timeEndOffset }
                };
                Dictionary<int, long?> mediaBlockSE_FrameStartOffsets = new Dictionary<int, long?>()
                {
                    { 0, frameEndOffset }
                };
                Dictionary<int, double?> mediaBlockSE_TimeStartOffsets = new Dictionary<int, double?>()
                {
                    { 0, timeEndOffset }
                };


                segment.TimeInfo = new TimeInformation();
                segment.TotalTimeInfo = new TotalTimeInformation();

                segment.TimeInfo.StartTime = TimeSpan.FromSeconds(timeStartOffset.Value);
                segment.TimeInfo.StartFrame = frameStartOffset;

                double? segmentDuration_Start_Offset = mediaBlockVideo_TimeStartOffset;

                foreach (T_Video v in segment.videos)
                {
                    GetTimeInfo(v, ref timeStartOffset, ref frameStartOffset);
                }

                //Audios, Subtitles
                foreach (T_Audio a in segment.audios)
                {

                    int seqIndex = a.SequenceIndex;

                    if (!mediaBlockAudio_TimeStartOffsets.ContainsKey(seqIndex)) { mediaBlockAudio_TimeStartOffsets.Add(seqIndex, timeEndOffset); }

                    double? mediaBlockAudio_TimeStartOffset = mediaBlockAudio_TimeStartOffsets[seqIndex];

                    GetTimeInfoWithoutFrameInfo(a, ref mediaBlockAudio_TimeStartOffset);

                    mediaBlockAudio_TimeStartOffsets[seqIndex] = mediaBlockAudio_TimeStartOffset;
                }

                foreach (T_SubTitle s in segment.subtitles)
                {
                    int seqIndex = s.SequenceIndex;

                    if (!mediaBlockSE_TimeStartOffsets.ContainsKey(seqIndex)) { mediaBlockSE_TimeStartOffsets.Add(seqIndex, timeEndOffset); }
                    if (!mediaBlockSE_FrameStartOffsets.ContainsKey(seqIndex)) { mediaBlockSE_FrameStartOffsets.Add(seqIndex, frameEndOffset); }

                    double? mediaBlockSE_TimeStartOffset = mediaBlockSE_TimeStartOffsets[seqIndex];
                    long? mediaBlockSE_FrameStartOffset = mediaBlockSE_FrameStartOffsets[seqIndex];

                    GetTimeInfo(s, ref mediaBlockSE_TimeStartOffset, ref mediaBlockSE_FrameStartOffset);

                    mediaBlockSE_TimeStartOffsets[seqIndex] = mediaBlockSE_TimeStartOffset;
                    mediaBlockSE_FrameStartOffsets[seqIndex] = mediaBlockSE_FrameStartOffset;
                }


                // The offsets now point just past the last video; a segment without videos ends at
                // its own start, with EndFrame one below its StartFrame.
                segment.TimeInfo.EndTime = TimeSpan.FromSeconds(timeStartOffset.Value);
                segment.TimeInfo.EndFrame = frameStartOffset - 1;

                // A first segment without videos leaves -1 here, so the next segment still starts
                // at frame 0.
                globalFrameEndOffset = segment.TimeInfo.EndFrame;
                globalTimeEndInSeconds = timeStartOffset.Value;

                if (timeStartOffset != null)
                {
                    segment.TotalTimeInfo.Video = TimeSpan.FromSeconds((timeStartOffset - segmentDuration_Start_Offset).Value);//StartTime is EndTime of last segment
                }

            }

            if (globalTimeEndInSeconds != null)
            {
                cpl.TotalTimeInfo.Video = TimeSpan.FromSeconds(globalTimeEndInSeconds.Value);
            }

            cpl.TimeInfo.StartTime = TimeSpan.FromSeconds(0);//Const
            cpl.TimeInfo.EndTime = cpl.TotalTimeInfo.Video;
            cpl.TimeInfo.StartFrame = 0;
            // Math.Max keeps the CPL EndFrame at 0 or above, e.g. when the only segments have no
            // videos and the carried end is -1; an empty SegmentList gives EndFrame 0 and EndTime
            // zero.
            cpl.TimeInfo.EndFrame = Math.Max(globalFrameEndOffset.Value, 0);
        }

        /// <summary>
        /// The base returns a new empty T_CPL whatever the document holds; a
        /// NotParsableCPLFormatException thrown by an override makes ParseXDoc return
        /// default(T_Data).
        /// </summary>
        public virtual T_CPL ParseCPLXDoc(XDocument xdoc)
        {
            return new T_CPL();
        }

        /// <summary>
        /// The base returns null, which ParseXDoc treats as having no target, so every CPL listed
        /// in the asset map is loaded.
        /// </summary>
        public virtual string ParseCPLFilePathFromOtherSupportedFile(T_Data d, AReader.OpenFromNonAssetMapFile isSupportedFileResult)
        {
            return null;
        }

    }
}
