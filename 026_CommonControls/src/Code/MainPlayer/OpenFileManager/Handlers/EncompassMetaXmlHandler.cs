using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.Playlist;
using System;
using System.Collections.Generic;
using System.IO;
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
    /// <summary>
    /// Opens Encompass metadata XML through its manager; it adds no assets to play.
    /// </summary>
    public class EncompassMetaXmlHandler : BaseHandler
    {
        #region Private properties

        private AXPlayerController axPlayerController;

        #endregion

        #region Public properties

        public override HandlerType Type { get => HandlerType.Encompass; }
        public override bool ForOpeningAssets { get => false; }

        #endregion

        #region Constructor

        public EncompassMetaXmlHandler(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
        }

        #endregion


        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            // On success the manager has already loaded the file, so nothing is returned for the
            // caller to open.
            var result = axPlayerController.encompassMgr.OpenMetadataXMLFile(filePath);
            if (result.Status == EncompassManager.OpenXMLFileResult.ReturnStatus.HANDLED)
            {
                ret.Status = HandlerResult.ReturnState.HANDLED_ALREADY; 
            }
            else if (result.Status == EncompassManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR)
            {
                ret.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                ret.ErrMsgs.AddRange(result.ErrMsgs);
            }
            else
            {
                ret.Status = HandlerResult.ReturnState.SKIP;
            }

            return ret;
        }

        #endregion
    }

    /// <summary>
    /// Opens HDR metadata XML and returns the parsed result for the current asset.
    /// </summary>
    public class DolbyVisionMetaXmlHandler : BaseHandler
    {
        #region Private properties

        private AXPlayerController axPlayerController;

        #endregion

        #region Public properties

        public override HandlerType Type { get => HandlerType.DolbyVisionMetaXml; }
        public override bool ForOpeningAssets { get => false; }

        #endregion

        #region Constructor

        public DolbyVisionMetaXmlHandler(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
        }

        #endregion


        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            var result = axPlayerController.dolbyVisionMgr.OpenXMLFile(filePath); 
            if (result.Status == DolbyVisionManager.OpenXMLFileResult.ReturnStatus.HANDLED)
            {
                // Built from the controller's current asset metadata and frame rate once the XML
                // has been loaded.
                ret.ExtData = AXPlayerControllerService.DolbyVisionDataAfterParsedResult.Create(axPlayerController.assetMetadata, axPlayerController.FrameRate);
                ret.Status = HandlerResult.ReturnState.HANDLED_ALREADY; 
            }
            else if (result.Status == DolbyVisionManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR)
            {
                // Status is not set here, so it stays at the default HANDLED while carrying error
                // messages.
                ret.ErrMsgs.AddRange(result.ErrMsgs);
            }
            // XML that is not Dolby Vision metadata (NOT_HANDLED) goes on to the next handler.
            else if (result.Status == DolbyVisionManager.OpenXMLFileResult.ReturnStatus.SKIP
                || result.Status == DolbyVisionManager.OpenXMLFileResult.ReturnStatus.NOT_HANDLED)
            {
                ret.Status = HandlerResult.ReturnState.SKIP;
            }

            return ret;
        }

        #endregion
    }
}
