/*
 * Passes report files to the shared ReportManager import under the ImportDatas.ReportType.QSCAN
 * report type, as a singleton that can also raise property-change notifications. The three
 * OpenReportFile overloads narrow into one another: a bare path is wrapped in an
 * ImportReportParam, that parameter is wrapped in a one-item list, and the list overload forwards
 * everything to ReportManager.OpenReportFile unchanged.
 */
using System.Collections.Generic;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.QScanManager
{
    public class QScanManager : Singleton<QScanManager>, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the path field of the new ImportReportParam is filled in, so any other import
        /// options keep their defaults; callers that need them use the ImportReportParam overload.
        /// </summary>
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(string file, bool promptImported = false, AssetPackage assetPackage = null) => OpenReportFile(new ImportReportParam { path = file }, promptImported, assetPackage);
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(ImportReportParam file, bool promptImported = false, AssetPackage assetPackage = null) => OpenReportFile(new List<ImportReportParam> { file }, promptImported, assetPackage);
        /// <summary>
        /// 用來將 QScan 的 report 內容抓下來轉置到 qcdialog 裡面
        /// </summary>
        /// <param name="files"></param>
        /// <param name="promptImported">
        /// default 是 false
        /// 
        /// 若是確認要做導入 report 的動作之前，先詢問使用者是否要繼續動作
        /// </param>
        /// <returns></returns>
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(List<ImportReportParam> files, bool promptImported = false, AssetPackage assetPackage = null) => ReportManager.ReportManager.OpenReportFile(ImportDatas.ReportType.QSCAN, files, promptImported, assetPackage);

        #region ================== Events / Handlers ==================
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when a handler is attached, because invoking a null delegate
        /// would throw.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion //================== Events / Handlers ==================
    }
}
