/*
 * Identifies the project a report belongs to by a numeric id and a name. Setters notify only on
 * change and compare the name ordinally; a new instance has id 0 and a null name.
 */
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class ProjectInfo : ObjectWithApplyDefaultValue
    {
        private int projectId;
        public int ProjectId
        {
            get => projectId;
            set
            {
                if (projectId == value)
                    return;

                projectId = value;
                OnPropertyChanged(nameof(ProjectId));
            }
        }

        private string projectName;
        public string ProjectName
        {
            get => projectName;
            set
            {
                if (string.Equals(projectName, value))
                    return;

                projectName = value;
                OnPropertyChanged(nameof(ProjectName));
            }
        }
    }
}
