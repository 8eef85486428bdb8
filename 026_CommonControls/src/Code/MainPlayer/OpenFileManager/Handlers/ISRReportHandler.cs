/*
 * Hands a metadata XML file to the ISR report manager held by the injected AXPlayerController and
 * translates that manager's outcome into a HandlerResult. The manager opens the file itself, so
 * success is reported as HANDLED_ALREADY with no AssetPackage, and ForOpeningAssets is false. The
 * handler reports its Type as DolbyVisionMetaXml.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Encompass;
using CommonControls.Code.MainPlayer.ISRReport;
using CommonControls.Code.MainPlayer.Playlist;
using System;
using System.Collections.Generic;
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
    public class ISRReportHandler : BaseHandler
    {
        #region Private properties

        /// <summary>
        /// Set once by the constructor and used on every TryOpen, so it must be non-null before the
        /// first call.
        /// </summary>
        private AXPlayerController axPlayerController;

        #endregion

        #region Public properties

        public override HandlerType Type { get => HandlerType.DolbyVisionMetaXml; }
        public override bool ForOpeningAssets { get => false; }

        #endregion

        #region Constructor

        public ISRReportHandler(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
        }

        #endregion


        #region Public methods

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var ret = new HandlerResult();

            var result = axPlayerController.isrReportMgr.OpenMetadataXMLFile(filePath);
            // The manager's HANDLED maps to HANDLED_ALREADY, and its HANDLED_WITH_ERROR keeps the
            // manager's error messages. Any other status becomes SKIP, which lets the caller offer
            // the file to the next handler.
            if (result.Status == ISRReportManager.OpenXMLFileResult.ReturnStatus.HANDLED)
            {
                ret.Status = HandlerResult.ReturnState.HANDLED_ALREADY;
            }
            else if (result.Status == ISRReportManager.OpenXMLFileResult.ReturnStatus.HANDLED_WITH_ERROR)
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
}
