using System.Collections.Generic;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.BatonManager
{
    /// <summary>
    /// Opens Baton QC reports through the report manager, as AuroraManager and QScanManager do
    /// for theirs (OpenAsset tries each report reader on a dropped file).
    /// </summary>
    public class BatonManager : Singleton<BatonManager>, INotifyPropertyChanged
    {
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(string file, bool promptImported = false, AssetPackage assetPackage = null) => OpenReportFile(new ImportReportParam { path = file }, promptImported, assetPackage);

        public ReportManager.ReportManager.OpenReportResult OpenReportFile(ImportReportParam file, bool promptImported = false, AssetPackage assetPackage = null) => OpenReportFile(new List<ImportReportParam> { file }, promptImported, assetPackage);

        public ReportManager.ReportManager.OpenReportResult OpenReportFile(List<ImportReportParam> files, bool promptImported = false, AssetPackage assetPackage = null) => ReportManager.ReportManager.OpenReportFile(ImportDatas.ReportType.BATON, files, promptImported, assetPackage);

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
