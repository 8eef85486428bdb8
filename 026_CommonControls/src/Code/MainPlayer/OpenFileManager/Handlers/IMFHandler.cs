/*
 * Opens an IMF package for playback. TryOpen reads optional JSON parameters, loads the package
 * with a Reader that searches the configured asset locations, and checks the IMF license. It then
 * waits for any missing-asset search, picks a CPL and flattens that CPL's video, audio and
 * subtitle assets into a new asset package. When no CPL is chosen, it returns the loaded data and
 * waits for a selection. prevReader and prevData keep the last load that ran with validation on.
 * The Reader's property changes drive the annotation manager's user time-out check.
 */
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.IMF;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class IMFHandler : BaseHandler
    {
        public override BaseHandler.HandlerType Type => HandlerType.IMF;
        public override bool ForOpeningAssets => true;

        /// <summary>
        /// Reader and data from the last load that ran with validation on. A later load with
        /// validation off stops this reader and cancels this data's validation process, and leaves
        /// both fields as they are.
        /// </summary>
        public Reader prevReader = null;
        public CommonControls.Code.IMF.Datas.Data prevData = null;

        /// <summary>
        /// Invoked on every TryOpen to give the new Reader its search locations, so the current
        /// locations are read at each open.
        /// </summary>
        Func<ObservableCollection<string>> getAssetSearchLocationsFunc;

        public IMFHandler(Func<ObservableCollection<string>> inGetAssetSearchLocationsFunc) => getAssetSearchLocationsFunc = inGetAssetSearchLocationsFunc;


        /// <summary>
        /// Deserialized from ExtendedParams.ParamsInJson. A non-empty CplID selects that CPL and
        /// also turns validation off. OpenFirstCpl is read only when CplID is empty.
        /// </summary>
        public class TryOpenParams
        {
            public bool OpenFirstCpl { get; set; }
            public string CplID { get; set; }
            public bool DisableAllValidation { get; set; }
        }

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var result = new HandlerResult();

            TryOpenParams tryOpenParam = null;
            // Params meant for another handler type are ignored. IMF params that throw while
            // deserializing, or that deserialize to null (for example the JSON text null), end the
            // open with an error.
            if (extParams != null && extParams.HandlerType == Type)
            {
                try
                {
                    tryOpenParam = JsonConvert.DeserializeObject<TryOpenParams>(extParams.ParamsInJson);
                }
                catch (Exception) { }
                if (tryOpenParam == null)
                {
                    result.ErrMsgs.Add("Ext Params is not in a valid type");
                    result.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                    return result;
                }
            }

            var disableAllValidation = false;
            if (tryOpenParam != null) 
            { 
                disableAllValidation = tryOpenParam.DisableAllValidation;
                // Opening a named CPL always skips validation, whatever DisableAllValidation
                // holds.
                if (!tryOpenParam.CplID.IsNullOrEmpty(false))
                    disableAllValidation = true;
            }

            var r = new Reader()
            {
                locations = getAssetSearchLocationsFunc.Invoke()
            };
            r.PropertyChanged -= Reader_PropertyChanged;
            // Subscribes this handler to the new reader so that changes to isValidatingHashValue
            // reach Reader_PropertyChanged.
            r.PropertyChanged += Reader_PropertyChanged;
            r.disableAllValidation = disableAllValidation;

            // A load with validation off does not replace prevReader; it stops the previous
            // validating reader, and the new reader r still performs the Load below.
            if (disableAllValidation)
            {
                prevReader?.Quit();
            }
            else
            {
                prevReader = r;
            }

            var data = r.Load(filePath);
            // A null result from Load ends the attempt with SKIP and no error message.
            if (data == null)
            {
                result.Status = HandlerResult.ReturnState.SKIP;
                return result;
            }
            

            if (disableAllValidation)
            {
                if (prevData != null && prevData.photonValidateProcess != null)
                {
                    prevData.photonValidateProcess.Cancel();
                }
            }
            else
            {
                prevData = data;
            }


            // The license is checked only after loading, so prevReader and prevData are already
            // updated when this error is returned.
            if (!LicenseMgr.Instance(null).HasFlag(CommonClass.Applications.LicenseFlag.IMF))
            {
                result.ErrMsgs.Add(Strings.LicenseRequired_IMF_MessageBoxContent);
                result.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                return result;
            }

            // Polls every 100 ms while the missing-asset search runs. After 60 seconds it gives up
            // and carries on with whatever the data holds at that point.
            var startTime = DateTime.Now;
            while (data.searchingMissingAsset)
            {
                System.Threading.Thread.Sleep(100);
                if (DateTime.Now.Subtract(startTime).TotalSeconds >= 60)
                {
                    break;
                }
            }

            // Missing asset maps or assets only set a result code, and the open continues.
            if (data.MissingAssetMapFilesAssetsCount(false) > 0)
            {
                result.HandlerResultCode = ResultCode.MissingAssetMapOrAssets;
            }

            // ExtData is set before the CPL checks, so the error results below and the
            // waiting-for-selection result still carry the loaded data.
            result.ExtData = data;
            if (data.cplList.IsNullOrEmpty())
            {
                result.ErrMsgs.Add("Cannot find CPL inside this package.");
                result.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                return result;
            }
            PackageReader.Datas.CPL<CommonControls.Code.IMF.Datas.Segment> cpl = null;
            if (tryOpenParam != null)
            {
                var cplList = data.cplList;
                // The trimmed ID is compared with == against each CPL's Id. An ID that matches no
                // CPL is an error rather than a fallback to the first CPL.
                var tempCplID = tryOpenParam.CplID?.Trim();
                if (!tempCplID.IsNullOrEmpty(false))
                {
                    cpl = cplList.FirstOrDefault(c => c.Id == tempCplID);
                    if (cpl == null)
                    {
                        result.ErrMsgs.Add("Cannot find CPL with the cpl id.");
                        result.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                        return result;
                    }
                }
                else if (tryOpenParam.OpenFirstCpl)
                {
                    cpl = cplList.FirstOrDefault();
                }
            }


            // When no CPL has been chosen, openDirectly falls back to the first CPL in the list.
            if (cpl == null && openDirectly)
                cpl = cpl ?? data.cplList.FirstOrDefault();

            if (cpl != null)
            {

                var package = BaseHandler.GetNewAssetPackage(filePath);
                package.isOpenedFromPackage = true;
                package.type = AssetPackage.Type.IMF;
                package.type_extData = new AssetPackage.ExtData_IMF() { cplID = cpl.Id };
                package.extData = data;

                // Assets are gathered segment by segment, and within each segment videos first,
                // then audios, then subtitles, so the package lists follow the CPL's segment
                // order.
                var iteratedMediaAssets = new List<PackageReader.Datas.MediaAsset>();
                foreach (var segment in cpl.SegmentList)
                {
                    iteratedMediaAssets.AddRange(segment.videos);
                    iteratedMediaAssets.AddRange(segment.audios);
                    iteratedMediaAssets.AddRange(segment.subtitles);
                }

                foreach (var asset in iteratedMediaAssets)
                {
                    var assetPath = data.GetAssetFilePath(asset.Id);
                    // All audio goes into the first audio channel of the new package; First throws
                    // if that package has no channel.
                    var channel = package.audioChannels.First();
                    // Video and subtitle timing is expressed in frames and audio timing in
                    // samples. Entry point, duration, edit rate and the segment and sequence
                    // indexes are copied unchanged.
                    if (asset is PackageReader.Datas.Video)
                    {
                        package.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset()
                        {
                            path = assetPath,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData()
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                                entryPoint = asset.EntryPoint,
                                duration = asset.Duration,
                                editRate = asset.EditRate,
                                SegmentIndex = asset.SegmentIndex,
                                SequenceIndex = asset.SequenceIndex
                            }
                        });
                    }
                    else if (asset is PackageReader.Datas.Audio)
                    {
                        channel.audios.Add(new CommonClass.Data.AssetPackage.Asset()
                        {
                            path = assetPath,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData()
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.NO_OF_SAMPLES,
                                entryPoint = asset.EntryPoint,
                                duration = asset.Duration,
                                editRate = asset.EditRate,
                                SegmentIndex = asset.SegmentIndex,
                                SequenceIndex = asset.SequenceIndex
                            }
                        });
                    }
                    else if (asset is PackageReader.Datas.Subtitle)
                    {
                        package.subtitles.Add(new AssetPackage.SubtitleAsset()
                        {
                            path = assetPath,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData()
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                                entryPoint = asset.EntryPoint,
                                duration = asset.Duration,
                                editRate = asset.EditRate,
                                SegmentIndex = asset.SegmentIndex,
                                SequenceIndex = asset.SequenceIndex
                            },
                            forceSubtitleDeepScan = true
                        });
                    }
                }
                result.AssetPackage = package;
                result.Status = HandlerResult.ReturnState.HANDLED;
                return result;
            }
            else
            {
                // No CPL was chosen. The caller has the loaded data in ExtData and must pick a
                // CPL, for example by calling again with CplID set.
                result.Status = HandlerResult.ReturnState.HANDLED_BUT_WAITING_SELECTION;
            }
            return result;
        }

        /// <summary>
        /// Reacts only to isValidatingHashValue and passes the sending reader's current value to
        /// ToggleUserTimeOutCheck.
        /// </summary>
        private void Reader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "isValidatingHashValue")
            {
                var reader = sender as Reader;
                IXVELIO.ProgramPattern.Singleton<AnnotationProject.AnnotationProjectManager>.Instance.ToggleUserTimeOutCheck(reader.isValidatingHashValue);
            }
        }


        /// <summary>
        /// Values for HandlerResultCode. TryOpen sets MissingAssetMapOrAssets when the package
        /// loaded with missing asset maps or assets.
        /// </summary>
        public enum ResultCode
        {
            Unknown,
            MissingAssetMapOrAssets
        }

    }
}
