/*
 * Handlers that open third-party QC report files. Each handler's TryOpen passes the file path and
 * its own report type to QCReportHelper.OpenQCReport. That method asks the report manager to open
 * the report and turns the manager's intercept result into a handler status. None of these
 * handlers opens assets, since ForOpeningAssets is false. The two Iris handlers also offer
 * TryOpenForProject, which imports the report directly, keeps the source file, and returns the
 * asset package built from it.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks;
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers.QCReportHandlers
{
    /// <summary>
    /// Iris XML reports: TryOpen goes through the report manager, while TryOpenForProject calls the
    /// XML import itself to obtain an asset package.
    /// </summary>
    public class IrisXmlReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.IrisXml;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public IrisXmlReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_XML);
        }

        /// <summary>
        /// Imports with getAssetPackage set and deleteAfterImport off, so the report file stays on
        /// disk. Returns HANDLED with the package only when the import yields one.
        /// </summary>
        public HandlerResult TryOpenForProject(string filePath, ExtendedParams extParams = null)
        {
            var result = new HandlerResult();
            // SKIP is the starting status, so both a null import result and an import without a
            // package end as SKIP.
            result.Status = HandlerResult.ReturnState.SKIP;
            var datas = Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.Import_IrisXml_Internal(
                new Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportReportParam()
                {
                    path = filePath,
                    deleteAfterImport = false,
                    getAssetPackage = true
                }
            );
            if (datas != null && datas.assetPackage != null)
            {
                result.Status = HandlerResult.ReturnState.HANDLED;
                result.AssetPackage = datas.assetPackage;
                return result;
            }
            return result;
        }
    }

    /// <summary>
    /// Same pattern as the Iris XML handler, but for Iris JSON reports and the JSON import.
    /// </summary>
    public class IrisJsonReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.IrisJson;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public IrisJsonReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.IRIS_JSON);
        }

        /// <summary>
        /// Mirrors the XML version: imports the JSON report without deleting it, and reports
        /// HANDLED only when an asset package comes back; otherwise the result stays SKIP.
        /// </summary>
        public HandlerResult TryOpenForProject(string filePath, ExtendedParams extParams = null)
        {
            var result = new HandlerResult();
            result.Status = HandlerResult.ReturnState.SKIP;
            var datas = Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.Import_IrisJson_Internal(
                new Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportReportParam()
                {
                    path = filePath,
                    deleteAfterImport = false,
                    getAssetPackage = true
                }
            );
            if (datas != null && datas.assetPackage != null)
            {
                result.Status = HandlerResult.ReturnState.HANDLED;
                result.AssetPackage = datas.assetPackage;
                return result;
            }
            return result;
        }
    }

    /// <summary>
    /// This and the handlers after it differ only in HandlerType and the ReportType passed to
    /// OpenQCReport, and they have no project import path.
    /// </summary>
    public class QScanReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.QScan;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public QScanReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.QSCAN);
        }
    }

    public class AuroraReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.Aurora;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public AuroraReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.AURORA);
        }
    }

    public class BatonReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.Baton;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public BatonReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.BATON);
        }
    }

    public class TelestreamCloudReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.TelestreamCloud;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public TelestreamCloudReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.TELESTREAM_CLOUD);
        }
    }

    public class ObreroReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.Obrero;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public ObreroReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            // This handler passes the OBRERO_PULSAR report type.
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.OBRERO_PULSAR);
        }
    }

    public class QuameroReportHandler : BaseHandler
    {
        public override HandlerType Type => HandlerType.Quamero;

        public override bool ForOpeningAssets => false;

        AXPlayerController axPlayerController = null;

        public QuameroReportHandler(AXPlayerController inAXPlayerController) => axPlayerController = inAXPlayerController;

        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            return QCReportHelper.OpenQCReport(filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType.QUAMERO);
        }
    }

    /// <summary>
    /// Shared opening path for every report handler's TryOpen.
    /// </summary>
    public class QCReportHelper
    {
        public static HandlerResult OpenQCReport(string filePath, CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportDatas.ReportType type)
        {
            var result = new HandlerResult();
            // The report manager takes a list of import params. A single entry carrying only the
            // path is passed, and every other option keeps its default.
            var reportImportParams = new List<CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportReportParam>()
            {
                new CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper.ImportReportParam()
                {
                    path = filePath
                }
            };
            var rt = Code.MainPlayer.ReportManager.ReportManager.OpenReportFile(type, reportImportParams);
            // Maps the manager's result to a status: HANDLED becomes HANDLED_ALREADY, QUIT becomes
            // HANDLED_ALREADY or HANDLED_WITH_ERROR, and anything else becomes SKIP.
            switch (rt.HandleInterceptResult)
            {
                // Any intercept result other than QUIT or HANDLED becomes SKIP.
                default:
                    result.Status = HandlerResult.ReturnState.SKIP;
                    break;
                case EditableAssetTracks.AddFileHandleInterceptResult.QUIT:
                    // A QUIT because a project must be opened first is reported as
                    // HANDLED_ALREADY, with no error messages added. Any other QUIT copies the
                    // manager's messages into the result as an error.
                    if (rt.ErrType == CommonControls.Code.MainPlayer.ReportManager.ReportManager.OpenReportResult.ErrorType.OpenProjectFirst)
                    {
                        result.Status = HandlerResult.ReturnState.HANDLED_ALREADY;
                    }
                    else
                    {
                        result.Status = HandlerResult.ReturnState.HANDLED_WITH_ERROR;
                        result.ErrMsgs.AddRange(rt.ErrMsgs);
                    }
                        
                    break;
                // The report manager has opened the report itself, so there is nothing more to open.
                case EditableAssetTracks.AddFileHandleInterceptResult.HANDLED:
                    result.Status = HandlerResult.ReturnState.HANDLED_ALREADY;
                    break;
            }
            // AssetPackage is never set here, so a report opened this way gives the caller a
            // status and possibly error messages, but no assets.
            return result;
        }
    }
}
