/*
 * Opens a DCP package. It builds a DCP.Reader over the asset search locations from the
 * constructor's delegate, loads the path, waits for any missing-asset search to finish, and then
 * turns one chosen CPL into an AssetPackage of video, audio and subtitle assets. JSON options in
 * ExtendedParams pick a CPL by id or ask for the first one. With no choice and no openDirectly,
 * the result is HANDLED_BUT_WAITING_SELECTION, with the loaded data in ExtData. The last
 * validating reader is kept in prevReader, so a later non-validating open can call Quit on it.
 * Hash-validation state is forwarded to AnnotationProjectManager through a PropertyChanged
 * handler.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.Playlist;
using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zip;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.AnnotationProject;
using System.ComponentModel;
using System.Windows;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Windows.Documents;
using Xceed.Wpf.AvalonDock.Controls;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using System.Windows.Forms;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.PackageReader.Datas;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class DCPHandler : BaseHandler
    {
        #region Public classes

        /// <summary>
        /// JSON shape read from ExtendedParams.ParamsInJson. A non-empty CplID takes precedence
        /// over OpenFirstCpl and also turns validation off.
        /// </summary>
        public class TryOpenParams
        {
            public bool OpenFirstCpl { get; set; }
            public string CplID { get; set; }
            public bool DisableAllValidation { get; set; }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Stored in HandlerResult.HandlerResultCode. MissingAssetMapOrAssets is set next to
        /// whatever Status follows, including HANDLED_WITH_ERROR, when the loaded data reports
        /// missing asset-map files or assets.
        /// </summary>
        public enum ResultCode
        {
            Unknown,
            MissingAssetMapOrAssets
        }

        #endregion

        #region Public properties

        public override HandlerType Type { get => HandlerType.DCP; }
        public override bool ForOpeningAssets { get => true; }

        #endregion

        #region Constructor

        /// <summary>
        /// Reader from the most recent open that ran with validation on. A later open with
        /// validation off calls Quit on it and leaves this field pointing at it. A validating open
        /// replaces it.
        /// </summary>
        public DCP.Reader prevReader;

        /// <summary>
        /// Invoked on every TryOpen, so each new reader gets the search locations as they are at
        /// that moment.
        /// </summary>
        Func<ObservableCollection<string>> getAssetSearchLocationsFunc;

        public DCPHandler(Func<ObservableCollection<string>> inGetAssetSearchLocationsFunc)
        {
            getAssetSearchLocationsFunc = inGetAssetSearchLocationsFunc;
        }

        #endregion

        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            TryOpenParams tryOpenParams = null;

            // Params tagged for another handler type are ignored. tryOpenParams then stays null
            // and the defaults apply: validation on, and no CPL chosen unless openDirectly is set.
            if (extParams != null && extParams.HandlerType == this.Type)
            {
                try
                {
                    // Any deserialization exception is swallowed, including one from a null
                    // ParamsInJson. A null result, whether from an exception or from the JSON
                    // literal null, is then reported as HANDLED_WITH_ERROR.
                    tryOpenParams = JsonConvert.DeserializeObject<TryOpenParams>(extParams.ParamsInJson);
                }
                catch (Exception)
                {

                }

                if (tryOpenParams == null)
                {
                    ret.ErrMsgs.Add("Ext Params is not in a valid type");
                    ret.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;

                    return ret;
                }
            }

            var disableAllValidation = false;

            if (tryOpenParams != null)
            {
                disableAllValidation = tryOpenParams.DisableAllValidation;

                // Opening a specific CPL by id always runs without validation, whatever
                // DisableAllValidation says.
                if (!tryOpenParams.CplID.IsNullOrEmpty())
                {
                    disableAllValidation = true;
                }
            }

            var reader = new Code.DCP.Reader
            {
                locations = getAssetSearchLocationsFunc()
            };
            reader.PropertyChanged -= Reader_PropertyChanged;
            reader.PropertyChanged += Reader_PropertyChanged;

            {
                reader.disableAllValidation = disableAllValidation;

                // Only a validating reader is remembered. A non-validating open quits the
                // previously remembered reader instead of taking its place.
                if (disableAllValidation)
                {
                    if (prevReader != null)
                    {
                        prevReader.Quit();
                    }
                }
                else
                {
                    prevReader = reader;
                }
            }

            // A null result means the reader did not accept the path, so the caller may try other
            // handlers. The license check comes after this, so a non-DCP file never gets a license
            // error.
            var data = reader.Load(filePath);

            if (data == null)
            {
                ret.Status = HandlerResult.ReturnState.SKIP;
                return ret;
            }

            if (!Applications.LicenseMgr.Instance().HasFlag(CommonClass.Applications.LicenseFlag.DCP))
            {
                ret.ErrMsgs.Add(resources.Strings.LicenseRequired_DCP_MessageBoxContent);
                ret.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;

                return ret;
            }

            var satrt = DateTime.Now;
            // Polls every 100 ms while the reader is still searching for missing assets, blocking
            // this thread. After 60 seconds it stops waiting and carries on with the data as it
            // stands.
            while (data.searchingMissingAsset)
            {
                System.Threading.Thread.Sleep(100);

                if(DateTime.Now.Subtract(satrt).TotalSeconds >= 60)
                {
                    break;
                }
            }

            // Missing items only set the result code; the open itself continues.
            if (data.MissingAssetMapFilesAssetsCount(false) > 0)
            {
                ret.HandlerResultCode = ResultCode.MissingAssetMapOrAssets;
            }

            // From here on, ExtData holds the loaded data on every return path, errors and the
            // waiting-for-selection result included.
            ret.ExtData = data;

            if (data.cplList.IsNullOrEmpty())
            {
                ret.ErrMsgs.Add("Cannot find CPL inside this package.");
                ret.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;

                return ret;
            }

            PackageReader.Datas.CPL<DCP.Datas.Segment> cpl = null;
            if (tryOpenParams != null)
            {
                var existingCpls = data.cplList;
                // The id is trimmed before the lookup, so " abc " finds a CPL whose Id is "abc".
                // An id with no match is an error, not a fallback to the first CPL.
                var cplID = tryOpenParams.CplID?.Trim();
                if (!cplID.IsNullOrEmpty())
                {
                    cpl = existingCpls.FirstOrDefault(c => c.Id == cplID);

                    if (cpl == null)
                    {
                        ret.ErrMsgs.Add("Cannot find CPL with the cpl id.");
                        ret.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;

                        return ret;
                    }
                }
                else if (tryOpenParams.OpenFirstCpl)
                {
                    cpl = existingCpls.FirstOrDefault();
                }
            }

            // openDirectly falls back to the first CPL when the params chose none, for example
            // when no params were given or OpenFirstCpl was false.
            if(cpl == null & openDirectly)
            {
                cpl = cpl = data.cplList.FirstOrDefault();
            }

            if (cpl != null)
            {
                var assetPackage = GetNewAssetPackage(filePath);
                assetPackage.isOpenedFromPackage = true;
                assetPackage.type = AssetPackage.Type.DCP;

                var mediaAssets = new List<MediaAsset>();
                // Assets are collected segment by segment, with videos, then audios, then
                // subtitles taken from each segment. Each kind's list therefore follows the CPL's
                // segment order.
                foreach (var segment in cpl.SegmentList)
                {
                    mediaAssets.AddRange(segment.videos);
                    mediaAssets.AddRange(segment.audios);
                    mediaAssets.AddRange(segment.subtitles);
                }
                foreach (var ma in mediaAssets)
                {
                    // The CPL entry's Id is resolved to a file path through the loaded data, not
                    // through the CPL itself.
                    var assetFilePath = data.GetAssetFilePath(ma.Id);

                    string keyID = null;
                    // Key ids come from the DCP-specific asset types. A media asset of any other
                    // type gets a null keyID.
                    if (ma is DCP.Datas.Video v)
                    {
                        keyID = v.KeyId;
                    }
                    else if (ma is DCP.Datas.Audio a)
                    {
                        keyID = a.KeyId;
                    }
                    else if (ma is DCP.Datas.Subtitle s)
                    {
                        keyID = s.KeyId;
                    }

                    var dcpData = new CommonClass.Data.AssetPackage.Asset.DCPData
                    {
                        cplID = cpl.Id,
                        keyID = keyID
                    };

                    var firstAudioChannel = assetPackage.audioChannels.First();

                    // Video and subtitle timing is tagged FRAME and audio timing NO_OF_SAMPLES.
                    // Each keeps the asset's entry point, duration, edit rate and segment and
                    // sequence indexes unchanged.
                    if (ma is PackageReader.Datas.Video)
                    {
                        assetPackage.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset()
                        {
                            path = assetFilePath,
                            dcpData = dcpData,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                                entryPoint = ma.EntryPoint,
                                duration = ma.Duration,
                                editRate = ma.EditRate,
                                SegmentIndex = ma.SegmentIndex,
                                SequenceIndex = ma.SequenceIndex
                            }
                        });
                    }
                    else if (ma is PackageReader.Datas.Audio)
                    {
                        // All audio goes into the single channel that GetNewAssetPackage seeds, in
                        // collection order.
                        firstAudioChannel.audios.Add(new CommonClass.Data.AssetPackage.Asset()
                        {
                            path = assetFilePath,
                            dcpData = dcpData,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.NO_OF_SAMPLES,
                                entryPoint = ma.EntryPoint,
                                duration = ma.Duration,
                                editRate = ma.EditRate,
                                SegmentIndex = ma.SegmentIndex,
                                SequenceIndex = ma.SequenceIndex
                            }
                        });
                    }
                    else if (ma is PackageReader.Datas.Subtitle)
                    {
                        // Subtitles from a DCP always force a deep scan, whatever deep-scan
                        // setting was copied into the package from the app settings.
                        assetPackage.subtitles.Add(new AssetPackage.SubtitleAsset()
                        {
                            path = assetFilePath,
                            dcpData = dcpData,
                            compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                            {
                                valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                                entryPoint = ma.EntryPoint,
                                duration = ma.Duration,
                                editRate = ma.EditRate,
                                SegmentIndex = ma.SegmentIndex,
                                SequenceIndex = ma.SequenceIndex
                            },
                            forceSubtitleDeepScan = true
                        });
                    }
                }

                ret.AssetPackage = assetPackage;
                ret.Status = HandlerResult.ReturnState.HANDLED;

                return ret;
            }

            // Reached only when no CPL was chosen: either no params or OpenFirstCpl false with no
            // CplID, and openDirectly false. ExtData still holds the CPL list to choose from.
            ret.Status = HandlerResult.ReturnState.HANDLED_BUT_WAITING_SELECTION;
            return ret;
        }

        #endregion

        #region Private methods

        private void Reader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to isValidatingHashValue are forwarded. The reader's current value is
            // passed to ToggleUserTimeOutCheck each time it changes.
            if (e.PropertyName == nameof(Code.DCP.Reader.isValidatingHashValue))
            {
                var reader = sender as Code.DCP.Reader;
                AnnotationProjectManager.Instance.ToggleUserTimeOutCheck(reader.isValidatingHashValue);
            }
        }

        #endregion
    }
}
