/*
 * Specialises package data for DCP content made of asset maps and CPLs with DCP segments. It
 * counts CPL-referenced media assets that cannot be resolved through the asset maps or found on
 * disk, and it enumerates every file asset across all CPLs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonControls.Code.PackageReader.Datas;
using IXVELIO.DataTypeHandle;
namespace CommonControls.Code.DCP.Datas
{
    public class Data : CommonControls.Code.PackageReader.Datas.Data<AssetMap, CPL<Segment>>
    {
        /// <summary>
        /// Gathers every asset map's Ids into one list, then checks each media asset of every
        /// segment of every CPL against it. An asset counts as missing if its Id is absent, or if
        /// its resolved path is empty or is not an existing file. Repeated references count each
        /// time, so one absent asset used by two CPLs gives 2. With forHasMissingAssetMapFiles set,
        /// the method returns 1 at the first miss, which works as a yes/no test.
        /// </summary>
        public override int MissingAssetMapFilesAssetsCount(bool forHasMissingAssetMapFiles = false)
        {
            List<AssetMap.Asset> assetList = new List<AssetMap.Asset>();

            assetMapList.Select(l =>
            {
                return l.AssetList;
            }).ToList().ForEach(l =>
            {
                assetList.AddRange(l);
            });

            List<string> assetIdString = assetList.Select(l =>
            {
                return l.Id;
            }).ToList();

            int count = 0;
            foreach (CPL<Segment> cpl in cplList)
            {
                foreach (Segment segment in cpl.SegmentList)
                {
                    foreach (MediaAsset asset in segment.allAssets)
                    {
                        bool missing = false;
                        if (!assetIdString.Contains(asset.Id))
                        {
                            missing = true;
                        }
                        else
                        {
                            string assetFilePath = GetAssetFilePath(asset.Id);
                            if (assetFilePath.IsNullOrEmpty() || !System.IO.File.Exists(assetFilePath))
                            {
                                missing = true;
                            }
                        }

                        if (missing)
                        {
                            count += 1;
                            if (forHasMissingAssetMapFiles)
                            {
                                return count;
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Runs lazily as it is enumerated. For each CPL, it yields each segment's videos, audios
        /// and subtitles in turn, then the CPL itself after all its segments.
        /// </summary>
        public override IEnumerable<BaseFileAsset> GetAllFileAsset()
        {
            foreach (CPL<Segment> cpl in cplList)
            {
                foreach (Segment segment in cpl.SegmentList)
                {
                    foreach (Video video in segment.videos)
                    {
                        yield return video;
                    }

                    foreach (Audio audio in segment.audios)
                    {
                        yield return audio;
                    }

                    foreach (Subtitle subtitle in segment.subtitles)
                    {
                        yield return subtitle;
                    }
                }

                yield return cpl;
            }
        }
    }
}
