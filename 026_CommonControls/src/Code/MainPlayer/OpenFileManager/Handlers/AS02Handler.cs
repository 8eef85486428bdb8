/*
 * Recognizes an AS02 package by asking AS02Parser.Load to parse the path, and hands the parsed
 * asset package straight back to the caller. A null parse result becomes SKIP, so the caller can
 * go on to another handler. Otherwise the parser's package is returned as HANDLED, without the
 * settings-based defaults that GetNewAssetPackage applies.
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
using IXVELIO.DataTypeHandle;
using CommonControls.Code.PackageReader.Datas;
using CommonControls.Code.AS02;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class AS02Handler : BaseHandler
    {
        #region Public properties

        public override HandlerType Type { get => HandlerType.AS02; }
        public override bool ForOpeningAssets { get => true; }

        #endregion

        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            // extParams and openDirectly are not read, so the parser's result alone decides
            // whether the file is taken.
            var assetPackage = AS02Parser.Load(filePath);
            if (assetPackage == null)
            {
                ret.Status = HandlerResult.ReturnState.SKIP;
                return ret;
            }

            // The parser's package is used as it is, unlike DCPHandler and GeneralHandler, which
            // start from GetNewAssetPackage.
            ret.AssetPackage = assetPackage;
            ret.Status = HandlerResult.ReturnState.HANDLED;

            return ret;
        }

        #endregion
    }
}
