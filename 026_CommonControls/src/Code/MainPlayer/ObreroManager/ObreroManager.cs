/*
 * Opens report files as one fixed report type. Every overload ends in a single list-based call: a
 * lone path is wrapped in an import parameter, that parameter is wrapped in a one-element list,
 * and the list goes to the shared report manager tagged as OBRERO_PULSAR. Callers therefore never
 * choose the report type themselves. The class is a singleton and also exposes a property-change
 * event.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ReportManager;
using IXVELIO.ProgramPattern;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.ObreroManager
{
    public class ObreroManager : Singleton<ObreroManager>, INotifyPropertyChanged
    {
        public ObreroManager()
        {
        }

        /// <summary>
        /// Only the path is set on the new import parameter, and its other fields keep their
        /// defaults; promptImported and assetPackage pass through unchanged.
        /// </summary>
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(string file, bool promptImported = false, AssetPackage assetPackage = null)
        {
            return OpenReportFile(new Import3rdPartyReportHelper.ImportReportParam() { path = file }, promptImported, assetPackage);
        }

        public ReportManager.ReportManager.OpenReportResult OpenReportFile(Import3rdPartyReportHelper.ImportReportParam file, bool promptImported = false, AssetPackage assetPackage = null)
        {
            return OpenReportFile(new List<Import3rdPartyReportHelper.ImportReportParam>() { file }, promptImported, assetPackage);
        }

        /// <summary>
        /// All overloads end here, and the result comes straight from the report manager's static
        /// OpenReportFile; an empty list is passed on as it is.
        /// </summary>
        public ReportManager.ReportManager.OpenReportResult OpenReportFile(List<Import3rdPartyReportHelper.ImportReportParam> files, bool promptImported = false, AssetPackage assetPackage = null)
        {
            return ReportManager.ReportManager.OpenReportFile(Import3rdPartyReportHelper.ImportDatas.ReportType.OBRERO_PULSAR, files, promptImported, assetPackage);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Checking for subscribers first avoids invoking a null delegate, which would throw
            // NullReferenceException.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
