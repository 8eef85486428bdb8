/*
 * Turns a composition playlist XDocument into a CPL<Segment>. ParseCPLXDoc reads the playlist
 * header and its edit rate, then turns each Reel in document order into a Segment whose videos,
 * audios and subtitles come from ParseMediaAssetNode. That method reads the shared asset fields,
 * falls back to the playlist edit rate and stamps each asset with its reel index. Time information
 * is refreshed only after every segment is added.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using CommonControls.Code.DCP.Datas;
using CommonControls.Code.PackageReader.Datas;
using Video = CommonControls.Code.DCP.Datas.Video;
using Audio = CommonControls.Code.DCP.Datas.Audio;
using Subtitle = CommonControls.Code.DCP.Datas.Subtitle;
using IXVELIO.XML;

namespace CommonControls.Code.DCP
{
    /// <summary>
    /// Reads DCP composition playlists (Interop and SMPTE): each reel becomes a segment holding its
    /// picture, sound and subtitle assets.
    /// </summary>
    public class Parser : CommonControls.Code.PackageReader.Parser<Data, AssetMap, CPL<Segment>>
    {
        /// <summary>
        /// Duration falls back to IntrinsicDuration minus EntryPoint when the reel gives none.
        /// </summary>
        private T ParseMediaAssetNode<T>(XElement xnode, int segmentIdx, double? cplEditRate) where T : MediaAsset, new()
        {
            // EntryPoint is read first because the duration fallback below subtracts it, e.g. an
            // IntrinsicDuration of 1440 with an EntryPoint of 24 gives a duration of 1416.
            long entryPoint = xnode.Element("EntryPoint").GetValue<long>(0);
            long? duration = xnode.Element("Duration").GetValue<long?>();
            if (duration == null)
                duration = xnode.Element("IntrinsicDuration").GetValue<long>(0) - entryPoint;

            T a = new T()
            {
                Id = xnode.Element("Id").GetValue<string>(null),
                Annotation = xnode.Element("AnnotationText").GetValue<string>(null),
                EditRate = ParseEditRate(xnode.Element("EditRate").GetValue<string>(null)) ?? cplEditRate,
                EntryPoint = entryPoint,
                Duration = duration.Value,
                SegmentIndex = segmentIdx,
                XmlElement = xnode.ToXmlNode(),
            };
            string keyId = xnode.Element("KeyId").GetValue<string>(null);
            // KeyId is copied only when T is one of these three types; for any other MediaAsset it
            // is dropped.
            if (a is Video v) v.KeyId = keyId;
            else if (a is Audio au) au.KeyId = keyId;
            else if (a is Subtitle s) s.KeyId = keyId;
            return a;
        }

        /// <summary>
        /// Returns null when the root is not CompositionPlaylist, and throws
        /// NotParsableCPLFormatException when it has no reels.
        /// </summary>
        public override CPL<Segment> ParseCPLXDoc(XDocument xdoc)
        {
            var xCPL = xdoc.XPathSelectElement("/CompositionPlaylist");
            // A document whose root is not CompositionPlaylist is rejected with null, while a
            // playlist without reels throws, so callers can tell the two cases apart.
            if (xCPL == null) return null;

            CPL<Segment> cpl = new CPL<Segment>();
            cpl.Unit = AData.UnitType.FRAME;
            cpl.Id = xCPL.Element("Id").GetValue<string>(null);
            cpl.Annotation = xCPL.Element("AnnotationText").GetValue<string>(null);
            cpl.ContentTitle = xCPL.Element("ContentTitleText").GetValue<string>(null);
            cpl.XmlElement = xCPL.ToXmlNode();
            double? cplEditRate = ParseEditRate(xCPL.Element("EditRate").GetValue<string>(null));

            var xreels = new List<XElement>(xCPL.XPathSelectElements("ReelList/Reel"));
            if (xreels.Count <= 0)
                throw new NotParsableCPLFormatException();

            // A zero-based reel index, stored on every asset so that each asset knows which
            // segment it came from.
            int segmentIdx = 0;
            foreach (var xreel in xreels)
            {
                Segment s = new Segment();
                s.Id = xreel.Element("Id").GetValue<string>(null);
                s.Annotation = xreel.Element("AnnotationText").GetValue<string>(null);
                s.XmlElement = xreel.ToXmlNode();

                var xassets = xreel.Element("AssetList");
                // A reel without an AssetList still becomes an empty segment, so segment positions
                // always match reel order.
                if (xassets != null)
                {
                    // Both plain and stereoscopic pictures count as videos, and all three caption
                    // element kinds are collected as subtitles, in document order.
                    foreach (var x in xassets.XPathSelectElements("MainPicture|MainStereoscopicPicture"))
                        s.videos.Add(ParseMediaAssetNode<Video>(x, segmentIdx, cplEditRate));
                    foreach (var x in xassets.XPathSelectElements("MainSound"))
                        s.audios.Add(ParseMediaAssetNode<Audio>(x, segmentIdx, cplEditRate));
                    foreach (var x in xassets.XPathSelectElements("MainSubtitle|MainClosedCaption|ClosedCaption"))
                        s.subtitles.Add(ParseMediaAssetNode<Subtitle>(x, segmentIdx, cplEditRate));
                }

                cpl.SegmentList.Add(s);
                segmentIdx++;
            }

            // Runs only after every segment is in the list.
            this.RefreshAllTimeInfo<Segment, Video, Audio, Subtitle>(cpl);
            return cpl;
        }
    }
}
