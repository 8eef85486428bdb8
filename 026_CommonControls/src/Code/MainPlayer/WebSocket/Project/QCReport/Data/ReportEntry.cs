/*
 * Carries a QC report entry's uuid, report name and file extension. Each setter returns early on
 * an equal value and otherwise stores the new value and raises the base class's OnPropertyChanged
 * with the property name.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.Data
{
    public class ReportEntry : ObjectWithApplyDefaultValue
    {
        private string _uuid;
        public string uuid
        {
            get { return _uuid; }
            set
            {
                // String == compares values ordinally, so assigning identical text, or null over
                // null, raises no change notification.
                if (_uuid == value) { return; }

                _uuid = value;
                OnPropertyChanged(nameof(uuid));
            }
        }



        private string _ReportName;
        [DefaultValue("QC Report")]
        public string ReportName { get { return _ReportName; } set { if (_ReportName == value) { return; } _ReportName = value; OnPropertyChanged(nameof(ReportName)); } }


        private string _Extension;
        public string Extension { get { return _Extension; } set { if (_Extension == value) { return; } _Extension = value; OnPropertyChanged(nameof(Extension)); } }

    }
}
