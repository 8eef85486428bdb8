/*
 * Fallback handler that accepts any path. It builds a default asset package with
 * GetNewAssetPackage, adds the file as its only video asset and always returns HANDLED. Because it
 * never returns SKIP, it can serve as the last handler tried after the specific ones.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.Playlist;
using System;
using Ionic.Zip;
using Newtonsoft.Json;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.AnnotationProject;
using System.Windows;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Xceed.Wpf.AvalonDock.Controls;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock;
using System.Windows.Forms;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class GeneralHandler : BaseHandler
    {
        #region Public properties

        public override HandlerType Type { get => HandlerType.General; }
        public override bool ForOpeningAssets { get => true; }

        #endregion

        #region Public methods

        /// <summary>
        /// extParams and openDirectly are not read, and the file's existence and format are not
        /// checked here.
        /// </summary>
        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();
            var assetPackage = GetNewAssetPackage(filePath);

            // Only path is set. Composition data and the other video asset fields keep their
            // defaults.
            assetPackage.videos.Add(new CommonClass.Data.AssetPackage.VideoAsset()
            {
                path = filePath
            });

            ret.AssetPackage = assetPackage;
            ret.Status = HandlerResult.ReturnState.HANDLED;
            return ret;
        }

        #endregion
    }
}
