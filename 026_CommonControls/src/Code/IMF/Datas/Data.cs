/*
 * Holds an opened IMF package, meaning the base asset maps and CPLs plus OPL entries, and runs one
 * Photon validation task over its files. MissingAssetMapFilesAssetsCount and GetAllFileAsset walk
 * the same CPL, segment and asset hierarchy. The first checks each asset against asset-map ids and
 * the disk, and the second flattens the hierarchy for callers. The constructor wires
 * PhotonValidate in as the task body and PhotonValidateResultHandle as its callback. Running
 * photonValidateProcess therefore builds file lists from assetMapList and cplList, validates them
 * and then notifies the player controller.
 */
#region general

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern.Tasks;

#endregion

namespace CommonControls.Code.IMF.Datas
{
    public class Data : Code.PackageReader.Datas.Data<Code.PackageReader.Datas.AssetMap, CPL<Segment>>
    {
        private List<OPL> _oplList;

        /// <summary>
        /// 所有放置的 OPL file 的 ValueObject
        /// </summary>
        public List<OPL> oplList
        {
            get => _oplList;
            set
            {
                if (Equals(_oplList, value))
                    return;
                _oplList = value;
                OnPropertyChanged(nameof(oplList));
            }
        }

        private PhotonValidateProcess _photonValidateProcess;
        /// <summary>
        /// Photon Validate 的執行程序
        /// </summary>
        public PhotonValidateProcess photonValidateProcess
        {
            get => _photonValidateProcess;
            set
            {
                if (Equals(_photonValidateProcess, value))
                    return;
                _photonValidateProcess = value;
                OnPropertyChanged(nameof(photonValidateProcess));
            }
        }

        public Data()
        {
            oplList = new List<OPL>();
            photonValidateProcess = new PhotonValidateProcess(PhotonValidate, PhotonValidateResultHandle);
        }

        /// <summary>
        /// Counts an asset as missing when its id is in no asset map, or when GetAssetFilePath
        /// gives an empty path or a path with no file on disk. Example: three assets, one id absent
        /// from the maps and one resolved file deleted, give 2. With forHasMissingAssetMapFiles
        /// true, the loop returns 1 at the first missing asset, so the result then only says
        /// whether any asset is missing.
        /// </summary>
        public override int MissingAssetMapFilesAssetsCount(bool forHasMissingAssetMapFiles = false)
        {
            var assetList = new List<Code.PackageReader.Datas.AssetMap.Asset>();
            assetMapList
                .Select(l => l.AssetList)
                .ToList()
                .ForEach(l => { assetList.AddRange(l); });

            // A plain list, so each Contains call scans every collected id.
            var idList = assetList.Select(l => l.Id).ToList();

            var count = 0;
            foreach (var cpl in cplList)
            foreach (var segment in cpl.SegmentList)
            foreach (var mediaAsset in segment.allAssets)
            {
                // The flag becomes true when the asset counts as missing, in either branch below.
                var assetExists = false;
                if (!idList.Contains(mediaAsset.Id))
                {
                    assetExists = true;
                }
                else
                {
                    var filePath = this.GetAssetFilePath(mediaAsset.Id);
                    if (filePath.IsNullOrEmpty() || !File.Exists(filePath))
                        assetExists = true;
                }

                if (assetExists)
                {
                    count += 1;
                    if (forHasMissingAssetMapFiles)
                        return count;
                }
            }

            return count;
        }

        /// <summary>
        /// For each CPL, yields every segment's videos, then its audios, then its subtitles, and
        /// finally the CPL itself after all its segments; marker resources are not yielded.
        /// </summary>
        public override IEnumerable<Code.PackageReader.Datas.BaseFileAsset> GetAllFileAsset()
        {
            foreach (var cpl in cplList)
            {
                foreach (var segment in cpl.SegmentList)
                {
                    foreach (var video in segment.videos)
                        yield return video;

                    foreach (var audio in segment.audios)
                        yield return audio;

                    foreach (var subtitle in segment.subtitles)
                        yield return subtitle;
                }

                yield return cpl;
            }
        }

        #region Photon Validate

        public class
            PhotonValidateProcess : TaskProcessWithSingleRun<PhotonValidateTaskResult>
        {
            public string uuid
            {
                get => _uuid;
                set
                {
                    if (string.Equals(_uuid, value))
                        return;

                    _uuid = value;
                    OnPropertyChanged(nameof(uuid));
                }
            }

            /// <summary>
            /// Each process instance gets its own id, formed as PhotonValidate_ followed by a new
            /// GUID.
            /// </summary>
            private string _uuid =
                $"{nameof(PhotonValidate)}_{Guid.NewGuid().ToString()}";
            public PhotonValidateProcess(Func<CancellationToken, PhotonValidateTaskResult> inAction,
                Action<PhotonValidateTaskResult> inResultCallback) :
                base(inAction, inResultCallback)
            {
            }
        }

        public class PhotonValidateTaskResult : TaskResult
        {
            /// <summary>
            /// NO_JAVA has the value 0, so a result whose code was never assigned reads as NO_JAVA.
            /// </summary>
            public enum ReturnCode
            {
                NO_JAVA = 0,
                PROCESS_FAIL = 1,
                VALIDATED = 2
            }

            private ReturnCode _returnCode;
            private PhotonValidator.Result _result;

            public ReturnCode returnCode
            {
                get => _returnCode;
                set
                {
                    if (_returnCode == value)
                        return;
                    _returnCode = value;
                    OnPropertyChanged(nameof(returnCode));
                }
            }

            public PhotonValidator.Result result
            {
                get => _result;
                set
                {
                    if (Equals(_result, value))
                        return;
                    _result = value;
                    OnPropertyChanged(nameof(result));
                }
            }
        }

        private PhotonValidateTaskResult PhotonValidate(CancellationToken cancelToken)
        {
            // Reaching the end sets status to SUCCESS even when no Java executable is detected, so
            // only returnCode tells the three outcomes apart.
            return TaskHelper.WrapperForTaskResult<PhotonValidateTaskResult>(rs =>
            {
                var folderPath = Path.GetDirectoryName(openFilePath);

                if (!PhotonValidator.JavaExeDetected)
                {
                    rs.returnCode = PhotonValidateTaskResult.ReturnCode.NO_JAVA;
                }
                else
                {
                    // Package folders are the directories of the asset maps, PKLs come from every
                    // packing list of every asset map, and CPLs come from each CPL's file path.
                    var files = new PhotonValidator.ValidateFiles()
                    {
                        packageFolders = assetMapList.Select(f => Path.GetDirectoryName(f.filePath)).ToList(),
                        assetMap = assetMapList.Select(f => f.filePath).ToList(),
                        pkl = assetMapList.SelectMany(f => f.packingLists.Select(p => p.filePath))
                            .ToList(),
                        cpl = cplList.Select(f => f.fileInformation.filePath).ToList()
                    };

                    rs.result = PhotonValidator.Validate(files, cancelToken);
                    // Checked right after validation so that a cancelled run throws instead of
                    // recording a code; a null result counts as PROCESS_FAIL.
                    cancelToken.ThrowIfCancellationRequested();
                    if (rs.result == null)
                        rs.returnCode = PhotonValidateTaskResult.ReturnCode.PROCESS_FAIL;
                    else
                        rs.returnCode = PhotonValidateTaskResult.ReturnCode.VALIDATED;
                }

                // This second check also covers the NO_JAVA branch, which never reaches the first
                // one.
                cancelToken.ThrowIfCancellationRequested();
                rs.status = TaskResult.Status.SUCCESS;
            }, null);
        }

        private void PhotonValidateResultHandle(PhotonValidateTaskResult rs)
        {
            // Passes the whole photonValidateProcess, not rs, to the controller singleton.
            Code.MainPlayer.Data.AXPlayerController.Instance().OnPackageReaderIMFPhotonValidationFinish(photonValidateProcess);
        }

        #endregion
    }
}
