/*
 * Holds a QC outcome as two free-text strings, a status and comments, both null at first. Each
 * setter compares ordinally and case-sensitively and calls OnPropertyChanged only when the text
 * differs.
 */
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class QCResult : ObjectWithApplyDefaultValue
    {
        private string status;
        public string Status
        {
            get => status;
            set
            {
                if (string.Equals(status, value))
                    return;

                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private string comments;
        public string Comments
        {
            get => comments;
            set
            {
                if (string.Equals(comments, value))
                    return;

                comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }
    }
}
