/*
 * Turns IMF Composition Playlist XML into a CPL of Segments, and finds a CPL path through an
 * Output Profile List file. ParseCPLXDoc reads the CompositionPlaylist root in a fixed order:
 * essence descriptors with their WAVE PCM channel labels, extension properties, composition
 * timecode, and then each segment's marker, image, audio/IAB and subtitle sequences. Each Resource
 * element becomes one or more media-asset objects, tagged with the index of its segment and
 * sequence. RefreshAllTimeInfo runs only after every segment has been built.
 * ParseCPLFilePathFromOtherSupportedFile parses an OPL, resolves its composition playlist id to a
 * file path in the given Data, and records the OPL there.
 */
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.IMF.Datas.Descriptors;
using CommonControls.Code.IMF.Datas.Descriptors.Audio;
using static CommonControls.Code.PackageReader.AParser;
using static CommonControls.Code.PackageReader.AReader;
using IXVELIO.DataTypeHandle;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.IMF
{
    public class Parser : CommonControls.Code.PackageReader.Parser<Data, CommonControls.Code.PackageReader.Datas.AssetMap, CPL<Segment>>
    {
        /// <summary>
        /// Builds RepeatCount identical assets from one Resource element; with RepeatCount 3 the
        /// list holds three objects with equal fields, and an explicit 0 or negative count returns
        /// an empty list, so that Resource adds nothing.
        /// </summary>
        private List<T> ParseMediaAssetNode<T>(XElement xnode) where T : CommonControls.Code.PackageReader.Datas.MediaAsset, IMediaAsset, new()
        {
            List<T> results = new List<T>();

            var oRepeatCount = xnode.Element("RepeatCount").GetValue<int?>();      //Common reference trick: One video stream will be referred by multiple speaker, each speaker has its own MediaAsset-pointer. In the V2 SMPTE standard everything parsed here has a repeat count, which specifies the multiplicity of the referring MediaAsset-pointer.
            string trackFileId = xnode.Element("TrackFileId").GetValue<string>(null);
            string annotation = xnode.Element("Annotation").GetValue<string>(null);
            double? editRate = ParseEditRate(xnode.Element("EditRate").GetValue<string>(null));
            long entryPoint = xnode.Element("EntryPoint").GetValue<long>(0);
            long? sourceDuration = xnode.Element("SourceDuration").GetValue<long?>();
            long? intrinsicDuration = xnode.Element("IntrinsicDuration").GetValue<long?>();
            string sourceEncoding = xnode.Element("SourceEncoding").GetValue<string>(null);
            // Converted once outside the loop, so every repeated copy references the same XmlNode
            // instance.
            XmlNode xmlNode = xnode.ToXmlNode();

            // SourceDuration takes precedence over IntrinsicDuration: Source 240 and Intrinsic
            // 1000 gives 240, only Intrinsic 1000 gives 1000, and neither gives 0.
            long duration = 0;
            if (sourceDuration != null) duration = sourceDuration.Value;
            else if (intrinsicDuration != null) duration = intrinsicDuration.Value;

            // A missing RepeatCount means a single asset.
            if (oRepeatCount == null) oRepeatCount = 1;
            for (int i = 0; i < oRepeatCount; i++)
            {
                T a = new T()
                {
                    Id = trackFileId,
                    Annotation = annotation,
                    EditRate = editRate,
                    EntryPoint = entryPoint,
                    Duration = duration,
                    XmlElement = xmlNode,
                    SourceEncoding = sourceEncoding
                };

                results.Add(a);
            }

            return results;
        }
        /// <summary>
        /// Every Marker child is added to each repeated MarkerResource, each getting its own
        /// MarkerData object; RepeatCount 2 with 3 markers gives two resources holding 3 markers
        /// each.
        /// </summary>
        private List<MarkerResource> ParseMarkerResourceNode(XElement xnode)
        {
            List<MarkerResource> result = ParseMediaAssetNode<MarkerResource>(xnode);

            foreach (var xmarker in xnode.Elements("Marker"))
            {
                string annotation = xmarker.Element("Annotation").GetValue<string>(null);
                string label = xmarker.Element("Label").GetValue<string>(null);
                long? offset = xmarker.Element("Offset").GetValue<long?>();

                foreach (MarkerResource r in result)
                {
                    r.Markers.Add(new MarkerResource.MarkerData() {
                        Annotation = annotation,
                        Label = label,
                        Offset = offset
                    });
                }
            }

            return result;
        }
        /// <summary>
        /// Returns null when the node is absent or when any of drop-frame flag, rate or start
        /// address is missing or empty, so a partial timecode is discarded rather than filled with
        /// defaults.
        /// </summary>
        private CPL<Segment>.CompositionTimecode ParseCompositionTimecodeNode (XElement xnode)
        {
            if (xnode == null) return null;

            bool? timecodeDropFrame = null;
            string sxtimecodeDropFrame = xnode.Element("TimecodeDropFrame").GetValue<string>(null);
            // The flag stays null only when the element text is missing or empty; otherwise it is
            // trimmed and compared case-insensitively, so " TRUE " or "1" gives true and "0",
            // "false" or "yes" gives false.
            if (!sxtimecodeDropFrame.IsNullOrEmpty())
            {
                sxtimecodeDropFrame = sxtimecodeDropFrame.Trim();
                if (string.Equals(sxtimecodeDropFrame, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(sxtimecodeDropFrame, "1", StringComparison.OrdinalIgnoreCase))
                {
                    timecodeDropFrame = true;
                }
                else
                {
                    //默认(当字符串值不为1或者True时)全部判定为非标记模式
                    timecodeDropFrame = false;
                }
            }
            int? timecodeRate = xnode.Element("TimecodeRate").GetValue<int?>();
            string timecodeStartAddress = xnode.Element("TimecodeStartAddress").GetValue<string>(null);
            if (timecodeDropFrame == null) return null;
            if (timecodeRate == null) return null;
            if (timecodeStartAddress.IsNullOrEmpty()) return null;

            return new CPL<Segment>.CompositionTimecode()
            {
                TimecodeDropFrame = timecodeDropFrame.Value,
                TimecodeRate = timecodeRate.Value,
                TimecodeStartAddress = timecodeStartAddress
            };
        }
        /// <summary>
        /// Fills an existing asset in place; unlike the generic overload it ignores RepeatCount,
        /// IntrinsicDuration and SourceEncoding, and takes Duration from SourceDuration alone with
        /// 0 as the default.
        /// </summary>
        private void ParseMediaAssetNode(CommonControls.Code.PackageReader.Datas.MediaAsset a, XElement xnode)
        {
            a.Id = xnode.Element("TrackFileId").GetValue<string>(null);
            a.Annotation = xnode.Element("Annotation").GetValue<string>(null);
            a.EditRate = ParseEditRate(xnode.Element("EditRate").GetValue<string>(null));
            a.EntryPoint = xnode.Element("EntryPoint").GetValue<long>(0);
            a.Duration = xnode.Element("SourceDuration").GetValue<long>(0);
            a.XmlElement = xnode.ToXmlNode();
        }
        /// <summary>
        /// Returns null when the root is not CompositionPlaylist and throws
        /// NotParsableCPLFormatException when there are no segments; otherwise it returns a CPL
        /// whose timing has already been refreshed.
        /// </summary>
        public override CPL<Segment> ParseCPLXDoc(XDocument xdoc)
        {
            var xCPL = xdoc.XPathSelectElement("/CompositionPlaylist");
            if (xCPL == null) return null;

            CPL<Segment> cpl = new CPL<Segment>();
            // Times in this CPL are counted in edit-rate units, not seconds.
            cpl.Unit = CommonControls.Code.PackageReader.Datas.AData.UnitType.EDIT_RATE;
            cpl.Id = xCPL.Element("Id").GetValue<string>(null);
            // The list gives alternative element names, so both naming styles of the annotation
            // and title elements are read.
            cpl.Annotation = xCPL.GetElementValue<string>(new List<string>() { "Annotation", "AnnotationText" }, null);
            cpl.ContentTitle = xCPL.GetElementValue<string>(new List<string>() { "ContentTitle", "ContentTitleText" }, null);
            cpl.XmlElement = xCPL.ToXmlNode();

            // Every EssenceDescriptor is added, including those without a WAVEPCMDescriptor, whose
            // ContentDescriptor is then left unset.
            foreach (XElement xessenceDescriptor in xCPL.XPathSelectElements("EssenceDescriptorList/EssenceDescriptor"))
            {
                EssenceDescriptor essenceDescriptor = new EssenceDescriptor();
                essenceDescriptor.Id = xessenceDescriptor.Element("Id").GetValue<string>(null);
                var xwavesPcmDesc = xessenceDescriptor.Element("WAVEPCMDescriptor");
                if (xwavesPcmDesc != null)
                {
                    WAVEPCMDescriptor wave = new WAVEPCMDescriptor();
                    wave.InstanceID = xwavesPcmDesc.Element("InstanceID").GetValue<string>(null);
                    // One sub-descriptor per AudioChannelLabelSubDescriptor, kept in document
                    // order.
                    foreach (var xsub in xwavesPcmDesc.XPathSelectElements("SubDescriptors/AudioChannelLabelSubDescriptor"))
                    {
                        AudioChannelLabelSubDescriptor sub = new AudioChannelLabelSubDescriptor();
                        sub.InstanceID = xsub.Element("InstanceID").GetValue<string>(null);
                        sub.MCATagSymbol = xsub.Element("MCATagSymbol").GetValue<string>(null);
                        sub.MCATagName = xsub.Element("MCATagName").GetValue<string>(null);
                        sub.MCAChannelID = xsub.Element("MCAChannelID").GetValue<int?>();

                        wave.SubDescriptors.Add(sub);
                    }

                    essenceDescriptor.ContentDescriptor = wave;
                }
                cpl.essenceDescriptorList.Add(essenceDescriptor);
            }

            // Only the first ExtensionProperties element is read; MaxFALL and MaxCLL are assigned
            // only when their elements exist.
            XElement xextensionProperties = xCPL.XPathSelectElement("ExtensionProperties");
            if (xextensionProperties != null)
            {
                CPL<Segment>.ExtensionProperties extensionProperties = new CPL<Segment>.ExtensionProperties();

                var xmaxFall = xextensionProperties.XPathSelectElement("MaxFALL");
                if (xmaxFall != null)
                {
                    extensionProperties.MaxFALL = xmaxFall.GetValue<double?>();
                }
                var xmaxCll = xextensionProperties.XPathSelectElement("MaxCLL");
                if (xmaxCll != null)
                {
                    extensionProperties.MaxCLL = xmaxCll.GetValue<double?>();
                }

                cpl.extensionProperties = extensionProperties;

            }
            
            XElement xcompositionTimecode = xCPL.XPathSelectElement("CompositionTimecode");
            // A null result leaves cpl.compositionTimecode as it already was, so an incomplete
            // timecode node changes nothing.
            var sqlCompositionTimecode = ParseCompositionTimecodeNode(xcompositionTimecode);
            if (sqlCompositionTimecode!=null)
            {
                cpl.compositionTimecode = sqlCompositionTimecode;
            }
            

            var xsegments = xCPL.XPathSelectElements("SegmentList/Segment");
            if (xsegments.Count() <= 0)
                throw new NotParsableCPLFormatException();

            // Zero-based position of the segment; it is incremented right after the Add, so it
            // always equals the segment's index in cpl.SegmentList.
            int segmentIdx = 0;
            foreach (var xsegment in xsegments)
            {
                Segment s = new Segment();

                s.Id = xsegment.Element("Id").GetValue<string>(null);
                s.Annotation = xsegment.Element("Annotation").GetValue<string>(null);
                s.XmlElement = xsegment.ToXmlNode();

                var xsequences = xsegment.Element("SequenceList");
                foreach (var xresource in xsequences.XPathSelectElements("MarkerSequence/ResourceList/Resource"))
                {
                    var markResources = ParseMarkerResourceNode(xresource);
                    markResources.ForEach(r => r.SegmentIndex = segmentIdx);
                    s.markerResources.AddRange(markResources);
                }

                foreach(var xresource in xsequences.XPathSelectElements("MainImageSequence/ResourceList/Resource"))
                {
                    var videos = ParseMediaAssetNode<Video>(xresource);
                    videos.ForEach(r => r.SegmentIndex = segmentIdx);
                    s.videos.AddRange(videos);
                }

                // The union selects both element kinds in document order, so audio and IAB
                // sequences share one counter; MainAudioSequence, IABSequence, MainAudioSequence
                // get indexes 0, 1, 2.
                var xaudioSequence = xsequences.XPathSelectElements("MainAudioSequence|IABSequence");
                int seqIdx = 0;
                foreach (var xas in xaudioSequence)
                {
                    foreach (var xresource in xas.XPathSelectElements("ResourceList/Resource"))
                    {
                        var audios = ParseMediaAssetNode<Audio>(xresource);
                        audios.ForEach(r => {
                            r.SegmentIndex = segmentIdx; 
                            r.SequenceIndex = seqIdx;
                        });
                        s.audios.AddRange(audios);
                    }
                    // Incremented even for a sequence that has no resources, so indexes follow
                    // sequence positions, not asset counts.
                    seqIdx++;
                }

                // Reset so subtitle sequence indexes start at 0 independently of the audio count.
                seqIdx = 0;
                foreach (var xseq in xsequences.XPathSelectElements("MainSubtitleSequence|SubtitlesSequence"))
                {
                    foreach (var xresource in xseq.XPathSelectElements("ResourceList/Resource"))
                    {
                        var subtitles = ParseMediaAssetNode<Subtitle>(xresource);
                        subtitles.ForEach(r => {
                            r.SegmentIndex = segmentIdx;
                            r.SequenceIndex = seqIdx;
                        });
                        s.subtitles.AddRange(subtitles);
                    }
                    seqIdx++;
                }


                cpl.SegmentList.Add(s);
                segmentIdx++;

            }

            
            // Runs after the segment loop so it works on the complete lists of every segment.
            this.RefreshAllTimeInfo<Segment, Video, Audio, Subtitle>(cpl);

            // Read from an ExtensionProperties element nested inside another, wrapped in a
            // JALLETORMeta element and stored as a string.
            var oJALLETORMeta = xCPL.XPathSelectElement("ExtensionProperties/ExtensionProperties/JALLETORMetadataType");
            if (oJALLETORMeta != null)
            {
                cpl.JALLETORMetaXml = "<JALLETORMeta>" + oJALLETORMeta.OuterXml() + "</JALLETORMeta>";
            }

            


            return cpl;
        }

        /// <summary>
        /// Returns null when there is no open result or it was not successful, and throws when the
        /// OPL cannot be parsed or its playlist id does not resolve to a path.
        /// </summary>
        public override string ParseCPLFilePathFromOtherSupportedFile(Data d, OpenFromNonAssetMapFile openFromNonAssetMapFile)
        {
            OpenFromNonAssetMapFile f = openFromNonAssetMapFile;
            if (f == null || !f.success) return null;

            OPL opl = this.ParseOPLXDoc(f.filepath);
            if (opl == null)
                throw new NotParsableCPLFormatException();

            //This one is the real stuff
            string cplPath = d.GetAssetFilePath(opl.CompositionPlaylistId);
            if (cplPath.IsNullOrEmpty())
                throw new NotParsableCPLFormatException();

            // Added only after the path resolves, so a failed lookup leaves d.oplList unchanged.
            d.oplList.Add(opl);
            return cplPath;
        }

        /// <summary>
        /// Returns null for a missing document, a root other than OutputProfileList, or an empty
        /// composition playlist id; exceptions while reading elements also become null, but
        /// Reader.GetOPLXDoc is called outside the try, so its exceptions propagate.
        /// </summary>
        private OPL ParseOPLXDoc(string filepath)
        {
            XDocument xDocOPL = Reader.GetOPLXDoc(filepath);
            if (xDocOPL == null)
                return null;

            try
            {
                var xopl = xDocOPL.XPathSelectElement("/OutputProfileList");
                if (xopl == null) return null;

                OPL opl = new OPL();
                opl.ID = xopl.Element("Id").GetValue<string>(null);
                opl.Annotation = xopl.GetElementValue<string>(new List<string>() { "Annotation", "AnnotationText" }, null);
                // Accepts either the CompositionPlaylistId or the CompositionPlayListReference
                // element name.
                opl.CompositionPlaylistId = xopl.GetElementValue<string>(new List<string>() { "CompositionPlaylistId", "CompositionPlayListReference" }, null);

                if (opl.CompositionPlaylistId.IsNullOrEmpty())
                    return null;

                return opl;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
