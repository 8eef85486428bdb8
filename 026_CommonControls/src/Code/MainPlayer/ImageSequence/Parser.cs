/*
 * Finds image sequences in folders and turns them into assets for playback.
 * ParseImageSequenceFolder visits directories through IOHelper.LoopThroughDirectory and runs
 * ParseAssetFromImageSequenceFolder on each. That keeps folders with image files, ordered by path.
 * The per-folder step picks a start file, parses its numbering pattern, checks which following
 * numbers exist, and records counts, status and messages. GetImageSequenceAssets then copies
 * enabled results into plain ImageSequenceAsset objects carrying the FFmpeg pattern and start
 * number.
 */
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.ImageSequence
{
    public class Parser
    {

        public static System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.Data.AssetPackage.ImageSequenceAsset> GetImageSequenceAssetsByParseImageSequenceFolder(string dir)
        {
            return GetImageSequenceAssets(ParseImageSequenceFolder(dir));
        }
        public static System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.Data.AssetPackage.ImageSequenceAsset> GetImageSequenceAssets(System.Collections.ObjectModel.ObservableCollection<ImageSequenceAssetWithAnalyze> datas)
        {
            var assets = new System.Collections.ObjectModel.ObservableCollection<CommonControls.Code.MainPlayer.Data.AssetPackage.ImageSequenceAsset>();
            // Disabled entries are left out; their analysis is not checked here.
            foreach (var s in datas.Where(a=>a.enable))
            {
                var asset = new CommonControls.Code.MainPlayer.Data.AssetPackage.ImageSequenceAsset();
                asset.dirPath = s.dirPath;
                asset.startFilename = s.startFilename;
                asset.dataForFFMpeg = new Data.AssetPackage.ImageSequenceAsset.DataForFFMpeg();

                asset.dataForFFMpeg.strFormat = s.analyze.stringPattern.strFormat;
                asset.dataForFFMpeg.startNumber = s.analyze.stringPattern.startNumber;
                assets.Add(asset);
            }
            return assets;
        }

        public static System.Collections.ObjectModel.ObservableCollection<ImageSequenceAssetWithAnalyze> ParseImageSequenceFolder(string dir) {
            System.Collections.ObjectModel.ObservableCollection<ImageSequenceAssetWithAnalyze> dataList = new System.Collections.ObjectModel.ObservableCollection<ImageSequenceAssetWithAnalyze>();
            // The callback returns true whether or not the folder held a sequence.
            IXVELIO.Util.IOHelper.LoopThroughDirectory(dir, (currentDir) => {
                var a = ParseAssetFromImageSequenceFolder(currentDir);
                if (a == null)
                {
                    return true;
                }
                dataList.Add(a);
                return true;
            });
            // Sorted by full folder path with the default string comparer.
            dataList = dataList.OrderBy(d => d.dirPath).ToObservableCollection();
            return dataList;
        }
        public static ImageSequenceAssetWithAnalyze ParseAssetFromImageSequenceFolder(System.IO.DirectoryInfo currentDir, string startFile = null)
        {

            ImageSequenceAssetWithAnalyze data = new ImageSequenceAssetWithAnalyze();
            data.dirPath = currentDir.FullName;
            List<System.IO.FileInfo> allImageFiles = new List<System.IO.FileInfo>();
            
            foreach (System.IO.FileInfo f in currentDir.GetFiles())
            {
                // Extensions are matched case-insensitively against the configured image list.
                if (CommonControls.Code.MainPlayer.ApplicationSettings.Config.FileDialogFilters.IMAGE_SEQUENCE_FILE_EXTENSIONS.Contains(f.Extension, StringComparer.OrdinalIgnoreCase))
                {
                    allImageFiles.Add(f);
                }
            }
            if (allImageFiles.Count <= 0)
            {
                return null;
            }
            // Sorted by name, so without a given start file the first name in that order starts
            // the sequence.
            var sortedImageFiles = allImageFiles.OrderBy(f=>f.Name);
            List<string> sortedImageFilenameList = sortedImageFiles.Select(f => f.Name).ToList();
            if (startFile == null)
            {
                startFile = sortedImageFiles.First().Name;
            }
            data.startFilename = startFile;

            var analyze = data.analyze;
            analyze.lastFilename = data.startFilename; //by default
            analyze.noOfFiles.total = sortedImageFiles.Count();
            // These defaults of 1 stay when the start name has no digits.
            analyze.noOfFiles.expected = 1;
            analyze.noOfFiles.valid = 1;

            analyze.status = ImageSequenceAssetWithAnalyze.Analyze.Status.VALID;
            // Parse keeps only the last path segment and its extension, so the folder part and
            // separator do not affect prefix or suffix.
            analyze.stringPattern.Parse(data.dirPath +"\\" + data.startFilename);;
            var sp = analyze.stringPattern;
			if(sp.isValid)
			{
                var textFormat = sp.prefix + sp.numberingFormat + sp.suffix;

                List<int> missingList = new List<int>();
                bool isAllValid = true;

                int lastIndex = sp.startNumber;
                // Checks numbers start+1 to start+total-1. Example: start 12 and 5 files found
                // (12, 13, 15, 16, 99) checks 13 to 16: 14 is missing, 15 follows the gap so
                // status becomes ERROR, lastIndex is 16, expected 5 and valid 14-12=2.
                for (int max = sp.startNumber + 1, i = max; i < sp.startNumber + analyze.noOfFiles.total; i++)
                {
                    string n = String.Format(textFormat, i);
                    var exist = sortedImageFilenameList.Any((f) => {
                        return f.Equals(n, StringComparison.OrdinalIgnoreCase);
                    });
					if(exist)
                    {
                        // Found names are removed so later lookups search a shorter list.
                        sortedImageFilenameList.Remove(n);
                    }
					if(exist)
					{
                        
						lastIndex = i;
                        // A gap is an error only when a later number is found after it; missing
                        // numbers only at the end are not.
                        if(isAllValid && missingList.Count > 0)
						{
                            isAllValid = false;
						}
					}
					else
					{
                        missingList.Add(i);
                    }
                }
                analyze.lastFilename = String.Format(textFormat, lastIndex);
                // missingList is ascending, so cutting at the first number past lastIndex drops
                // all trailing misses and keeps only real gaps.
                for (var i = 0; i < missingList.Count; i++)
                {
                    if(missingList[i] > lastIndex)
                    {
                        missingList.RemoveRange(i, missingList.Count -i);
                        break;
                    }
                }
                if (!isAllValid)
                {
                    analyze.status = ImageSequenceAssetWithAnalyze.Analyze.Status.ERROR;
                    analyze.errMsgs.Add(String.Format(resources.Strings.OpenAsset_ImageSequence_Analyze_MissingFiles, missingList.Select(m => String.Format(textFormat, m)).sJoin(",")));
                }
                analyze.noOfFiles.expected = (lastIndex - sp.startNumber + 1);
                if (missingList.Count > 0)
                {
                    // Files in a row from the start number up to the first gap.
                    analyze.noOfFiles.valid = missingList.First() - sp.startNumber;
                }
                else
                {
                    analyze.noOfFiles.valid = analyze.noOfFiles.expected;
                }

            }
            // More files than the numbered range, e.g. extra names or files past a trailing gap,
            // gives a warning; an ERROR status is kept.
            if(analyze.noOfFiles.total > analyze.noOfFiles.expected)
            {
                if(analyze.status == ImageSequenceAssetWithAnalyze.Analyze.Status.VALID)
                {
                    analyze.status = ImageSequenceAssetWithAnalyze.Analyze.Status.WARNING;
                }
                analyze.errMsgs.Add(resources.Strings.OpenAsset_ImageSequence_Analyze_NoOfFilesGreaterThanExpected);
            }
            return data;

        }


    }
}
