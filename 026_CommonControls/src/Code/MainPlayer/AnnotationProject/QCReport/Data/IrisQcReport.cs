/*
 * Top-level QC report that inherits every media and metadata section from ProjectData and adds
 * user, project, package and QC result information. ProjectData's constructor runs first; this
 * constructor then creates empty LoggedInUserInfo, ProjectInfo and AssetPackageInfo objects. All
 * of these are therefore non-null on a new report, while QCResult and QCResultSettings start null.
 */
using System.Xml.Serialization;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class IrisQcReport : ProjectData
    {
        private LoggedInUserInfo loggedInUserInfo;
        public LoggedInUserInfo LoggedInUserInfo
        {
            get => loggedInUserInfo;
            set
            {
                if (Equals(loggedInUserInfo, value))
                    return;

                loggedInUserInfo = value;
                OnPropertyChanged(nameof(LoggedInUserInfo));
            }
        }

        private ProjectInfo projectInfo;
        public ProjectInfo ProjectInfo
        {
            get => projectInfo;
            set
            {
                if (Equals(projectInfo, value))
                    return;

                projectInfo = value;
                OnPropertyChanged(nameof(ProjectInfo));
            }
        }

        private AssetPackageInfo assetPackageInfo;
        public AssetPackageInfo AssetPackageInfo
        {
            get => assetPackageInfo;
            set
            {
                if (Equals(assetPackageInfo, value))
                    return;

                assetPackageInfo = value;
                OnPropertyChanged(nameof(AssetPackageInfo));
            }
        }

        /// <summary>
        /// Typed as object, so any result shape can be stored here. The setter's Equals check uses
        /// the stored value's own Equals override if its type has one.
        /// </summary>
        private object qcResult;
        
        /// <summary>
        /// Left out of XmlSerializer output, unlike QCResultSettings below, which is serialized.
        /// </summary>
        [XmlIgnore]
        public object QCResult
        {
            get => qcResult;
            set
            {
                if (Equals(qcResult, value))
                    return;

                qcResult = value;
                OnPropertyChanged(nameof(QCResult));
            }
        }

        /// <summary>
        /// The constructor does not create this, so it stays null on a new report until assigned.
        /// </summary>
        private QCResultManager.QCResultManager.QCResult_Settings qcResultSettings;
        public QCResultManager.QCResultManager.QCResult_Settings QCResultSettings
        {
            get => qcResultSettings;
            set
            {
                if (Equals(qcResultSettings, value))
                    return;

                qcResultSettings = value;
                OnPropertyChanged(nameof(QCResultSettings));
            }
        }

        public IrisQcReport()
        {
            LoggedInUserInfo = new LoggedInUserInfo();
            ProjectInfo = new ProjectInfo();
            AssetPackageInfo = new AssetPackageInfo();
        }
    }
}
