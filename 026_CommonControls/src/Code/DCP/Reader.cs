/*
 * Builds the display tree for an opened DCP package from its parsed Data. PrepareTData uses only
 * the first asset map and returns one root node holding a node for each CPL (reels, then grouped
 * video, audio and subtitle assets, then the CPL's own XML details), followed by the packing lists
 * and the asset map's XML. When the package was opened from one CPL, only that CPL appears, and
 * the first CPL shown is the selected one.
 */
using System.Collections.Generic;
using System.Linq;
using CommonControls.Code.DCP.Datas;
using CommonControls.Code.PackageReader.Datas;
using Video = CommonControls.Code.DCP.Datas.Video;
using Audio = CommonControls.Code.DCP.Datas.Audio;
using Subtitle = CommonControls.Code.DCP.Datas.Subtitle;

namespace CommonControls.Code.DCP
{
    /// <summary>
    /// Couples the shared package reader with the DCP data types and the DCP Parser.
    /// </summary>
    public class Reader : CommonControls.Code.PackageReader.Reader<Data, AssetMap, CPL<Segment>, Parser>
    {
        /// <summary>
        /// Builds a single root node from the first asset map: the CPLs (only the target one when
        /// the package was opened from a CPL, the first preselected) with their reels, then the
        /// packing lists, then the asset map details.
        /// </summary>
        public List<TData> PrepareTData(Data d)
        {
            // Only the first asset map is used; an empty asset map list makes First throw.
            AssetMap oAssetMap = d.assetMapList.First();

            TData rootTD = new TData()
            {
                Header = "Package (" + oAssetMap.filePath + ")",
                Type = TData.NodeType.PACKAGE,
                data = d,
                isExpanded = true,
            };

            bool hasSelectedFirstCPL = false;
            foreach (CPL<Segment> cpl in d.cplList)
            {
                // With a target path set, only a CPL whose asset path equals it exactly is kept;
                // with no target, every CPL is shown.
                if (d.targetCPL_filePath != null && d.GetAssetFilePath(cpl.Id) != d.targetCPL_filePath)
                {
                    continue;
                }
                var cplTD = new TData()
                {
                    Header = "CPL (" + oAssetMap.GetAssetFilePath(cpl.Id) + ")",
                    Type = TData.NodeType.CPL,
                    data = cpl,
                    isExpanded = true,
                    isSelected = !hasSelectedFirstCPL
                };
                hasSelectedFirstCPL = true;
                foreach (Segment segment in cpl.SegmentList)
                {
                    var segmentTD = new TData()
                    {
                        Header = "Reel (" + segment.Id + ")",
                        Type = TData.NodeType.SEGMENT,
                        data = segment,
                        isExpanded = true
                    };
                    // These grouping nodes carry no data of their own; their children are the
                    // reel's assets of that kind.
                    var videoTD = new TData() { Header = "Videos", Type = TData.NodeType.RAW_XML, isExpanded = true };
                    var audioTD = new TData() { Header = "Audios", Type = TData.NodeType.RAW_XML, isExpanded = true };
                    var subTitleTD = new TData() { Header = "SubTitles", Type = TData.NodeType.RAW_XML, isExpanded = true };

                    videoTD.Children.AddRange(PrepareMediaAssetTData<Data, Video>(d, segment.videos));
                    audioTD.Children.AddRange(PrepareMediaAssetTData<Data, Audio>(d, segment.audios));
                    subTitleTD.Children.AddRange(PrepareMediaAssetTData<Data, Subtitle>(d, segment.subtitles));

                    segmentTD.Children.Add(videoTD);
                    segmentTD.Children.Add(audioTD);
                    segmentTD.Children.Add(subTitleTD);
                    cplTD.Children.Add(segmentTD);
                }
                // The details node is built from the CPL's raw XML, and the Filename entry is
                // inserted at index 0 so it is listed before the XML children.
                var cplmetaTD = TData.FromXmlElement(cpl.XmlElement);
                cplmetaTD.Header = "CPL Details";
                cplmetaTD.Children.Insert(0, new TData() { Header = "Filename", Type = TData.NodeType.RAW_XML, Value = d.GetAssetFilePath(cpl.Id), data = cpl });
                cplTD.Children.Add(cplmetaTD);

                rootTD.Children.Add(cplTD);
            }

            // Packing lists are added after all CPL nodes, each with its file name placed first.
            TData pklsTD = new TData() { Header = "Packing List Files", Type = TData.NodeType.RAW_XML };
            foreach (var pl in oAssetMap.packingLists)
            {
                var pklTD = TData.FromXmlElement(pl.XmlElement);
                pklTD.Header = "Packing List (" + pl.Id + ")";
                pklTD.Children.Insert(0, new TData() { Header = "Filename", Type = TData.NodeType.RAW_XML, Value = pl.filePath, data = pl });
                pklsTD.Children.Add(pklTD);
            }
            rootTD.Children.Add(pklsTD);

            // The asset map details come last under the root.
            var metaTD = TData.FromXmlElement(oAssetMap.XmlElement);
            metaTD.Header = "Asset Map Details";
            metaTD.Children.Insert(0, new TData() { Header = "Filename", Type = TData.NodeType.RAW_XML, Value = oAssetMap.filePath, data = oAssetMap });
            rootTD.Children.Add(metaTD);

            // The tree always has a single root, wrapped in a list.
            return new List<TData>() { rootTD };
        }
    }
}
