/*
 * Builds the IMF view of a package for the tree display and adds IMF-specific file handling on top
 * of the shared package reader. PrepareTData turns a parsed Data into one root node. That root
 * holds a node per displayed CPL with its segments and media groups, a packing list group and the
 * asset map details. IsSupportedNonAssetMapFile extends the base check so Output Profile List
 * documents, recognised by GetOPLXDoc, can also be opened. LoadWhenFinish starts the Photon
 * validation once loading completes, unless validation is disabled.
 */
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.PackageReader;
using CommonControls.Code.PackageReader.Datas;
using IXVELIO.XML;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.IMF
{
    public class Reader : CommonControls.Code.PackageReader.Reader<Data, AssetMap, Datas.CPL<Segment>, Parser>
    {
        public List<TData> PrepareTData(Data d)
        {
            // First() throws when assetMapList is empty, so callers must pass data with at least
            // one asset map; only that first map is shown.
            AssetMap oAssetMap = d.assetMapList.First();

            TData rootTD = new TData()
            {
                Header = "Package (" + oAssetMap.filePath + ")",
                Type = TData.NodeType.PACKAGE,
                data = d,
                isExpanded = true,
            };

            // Only the first CPL that passes the filter is marked selected, so when a target CPL
            // is set, that target is the selected node.
            bool hasSelectedFirstCPL = false;

            foreach (CommonControls.Code.IMF.Datas.CPL<CommonControls.Code.IMF.Datas.Segment> cpl in d.cplList)
            {
                // When a target CPL path is set, any CPL whose asset path is not exactly equal to
                // it is skipped; string != is ordinal and case-sensitive.
                if (d.targetCPL_filePath != null)
                {
                    //display the target cpl only
                    string cplFilePath = d.GetAssetFilePath(cpl.Id);
                    if (cplFilePath != d.targetCPL_filePath)
                    {
                        continue;
                    }
                }
                bool isSelected = false;
                if (!hasSelectedFirstCPL)
                {
                    isSelected = true;
                    hasSelectedFirstCPL = true;
                }
                var cplTD = new TData()
                {
                    Header = "CPL (" + oAssetMap.GetAssetFilePath(cpl.Id) + ")",
                    Type = TData.NodeType.CPL,
                    data = cpl,
                    isExpanded = true,
                    isSelected = isSelected
                };
                foreach (Segment segment in cpl.SegmentList)
                {
                    var segmentTD = new TData()
                    {
                        Header = "Segment (" + segment.Id + ")",
                        Type = TData.NodeType.SEGMENT,
                        data = segment,
                        isExpanded = true
                    };

                    // These three group nodes are added for every segment, even when the segment
                    // has no media of that kind.
                    var videoTD = new TData()
                    {
                        Header = "Videos",
                        Type = TData.NodeType.RAW_XML,
                        isExpanded = true
                    };
                    var audioTD = new TData()
                    {
                        Header = "Audios",
                        Type = TData.NodeType.RAW_XML,
                        isExpanded = true
                    };
                    var subTitleTD = new TData()
                    {
                        Header = "SubTitles",
                        Type = TData.NodeType.RAW_XML,
                        isExpanded = true
                    };

                    videoTD.Children.AddRange(PrepareMediaAssetTData<Data, CommonControls.Code.IMF.Datas.Video>(d, segment.videos));
                    audioTD.Children.AddRange(PrepareMediaAssetTData<Data, CommonControls.Code.IMF.Datas.Audio>(d, segment.audios));
                    subTitleTD.Children.AddRange(PrepareMediaAssetTData<Data, CommonControls.Code.IMF.Datas.Subtitle>(d, segment.subtitles));

                    segmentTD.Children.Add(videoTD);
                    segmentTD.Children.Add(audioTD);
                    segmentTD.Children.Add(subTitleTD);

                    cplTD.Children.Add(segmentTD);
                }
                // Details come from the CPL's own XML; the Filename row goes in at index 0 so it
                // shows before the XML-derived children.
                var cplmetaTD = TData.FromXmlElement(cpl.XmlElement);
                cplmetaTD.Header = "CPL Details";
                cplmetaTD.Children.Insert(0, new TData()
                {
                    Header = "Filename",
                    Type = TData.NodeType.RAW_XML,
                    Value = d.GetAssetFilePath(cpl.Id),
                    data = cpl
                });
                cplTD.Children.Add(cplmetaTD);

                rootTD.Children.Add(cplTD);
            }

            TData pklsTD = new TData()
            {
                Header = "Packing List Files",
                Type = TData.NodeType.RAW_XML
            };
            foreach (var pl in oAssetMap.packingLists)
            {
                // Each packing list node is built from the packing list's own XML element.
                var pklTD = TData.FromXmlElement(pl.XmlElement);
                pklTD.Header = "Packing List (" + pl.Id + ")";
                pklTD.Children.Insert(0, new TData()
                {
                    Header = "Filename",
                    Type = TData.NodeType.RAW_XML,
                    Value = pl.filePath,
                    data = pl
                });
                pklsTD.Children.Add(pklTD);
            }
            rootTD.Children.Add(pklsTD);

            // Asset map details are added last, after every CPL node and the packing list group.
            var metaTD = TData.FromXmlElement(oAssetMap.XmlElement);
            metaTD.Header = "Asset Map Details";
            metaTD.Children.Insert(0, new TData()
            {
                Header = "Filename",
                Type = TData.NodeType.RAW_XML,
                Value = oAssetMap.filePath,
                data = oAssetMap
            });
            rootTD.Children.Add(metaTD);

            return new List<TData>() { rootTD };
        }

        /// <summary>
        /// Returns the loaded document only when its root element is OutputProfileList after
        /// namespaces are stripped; a load or parse failure also returns null. Stripping first lets
        /// the unprefixed XPath match a root that carried a namespace.
        /// </summary>
        public static XDocument GetOPLXDoc(string filepath)
        {

            try
            {
                XDocument xDoc = XDocument.Load(filepath);
                xDoc.StripNamespace();
                if (xDoc.XPathSelectElement("OutputProfileList") == null)
                {
                    return null;
                }
                else
                {
                    return xDoc;
                }
            }
            catch (System.Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// Defers to the base check first; only when that fails is the file tried as an Output
        /// Profile List, and a match is marked OTHER on the same result object the base returned.
        /// </summary>
        public override CommonControls.Code.PackageReader.AReader.OpenFromNonAssetMapFile IsSupportedNonAssetMapFile(string filepath)
        {
            var baseCheck = base.IsSupportedNonAssetMapFile(filepath);
            if (baseCheck.success)
            {
                return baseCheck;
            }

            var xDoc = GetOPLXDoc(filepath);
            if (xDoc == null)
            {
                return baseCheck;
            }

            baseCheck.success = true;
            baseCheck.type = AReader.OpenFromNonAssetMapFile.FileType.OTHER;
            return baseCheck;
        }

        /// <summary>
        /// Being async void, this hands control back to the caller at the first await, and the
        /// caller cannot observe when the validation finishes or whether it throws.
        /// </summary>
        public override async void LoadWhenFinish(Data d)
        {
            if (d == null)
            {
                return;
            }
            // When disableAllValidation is set, photonValidateProcess is never run for this Data.
            if (disableAllValidation)
            {
                return;
            }

            await d.photonValidateProcess.RunActionTaskAsync();
        }
    }
}
