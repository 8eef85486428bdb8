using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.Object;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport
{
    /// <summary>
    /// The QC reports opened on the player (ReportManager.OpenReportFile adds one per file), whose
    /// markers the timeline's QC report rows show; ReportsChanged is renewed on every change so a
    /// binding to it re-reads Reports.
    /// </summary>
    public partial class QCReportManager
    {
        public class ReportData : ObjectWithApplyDefaultValue
        {
            public string FilePath { get; set; }
            public ImportDatas.ReportType Type { get; set; }
            public ObservableCollection<TimelineMarker> TimelineMarkers { get; set; } = new ObservableCollection<TimelineMarker>();
        }

        public List<ReportData> Reports { get; } = new List<ReportData>();

        private object _ReportsChanged;
        public object ReportsChanged
        {
            get { return _ReportsChanged; }
            private set
            {
                _ReportsChanged = value;
                OnPropertyChanged(nameof(ReportsChanged));
            }
        }

        public void AddReport(ReportData reportData)
        {
            if (reportData == null)
                return;
            Reports.Add(reportData);
            ReportsChanged = new object();
        }
    }
}
